/*
 * Defines block kinds, colours, connector shapes and battle owners.
 */
using UnityEngine;

public enum BlockType
{
    Empty = 0,
    Weapon = 1,
    Farmer = 2,
    Army = 3,
    Ingot = 4,
    Camp = 5,
    Grave = 6,
    Boss = 7
}

public enum BlockConnectorKey
{
    RightConnector,
    TopConnector,
    RightTopCorner,
    RightBottomCorner,
    LeftTopCorner,
    LeftBottomCorner,
    SquareConnector
}

/// <summary>
/// Only Blue is pinned; the rest count up from it, so Boss is 7.
/// </summary>
public enum BlockColor
{
    Blue = 0,
    Green,
    Red,
    Ingot,
    Camp,
    Army,
    Grave,
    Boss
}
public enum BattleOwner
{
    Player = 1,
    Enemy
}
