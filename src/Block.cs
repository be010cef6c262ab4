/*
 * Holds one puzzle block's logical state: grid position, type, colour, content index, connection
 * flags and the list of summons it carries. Setting Type, Color or Index pushes an update straight
 * to the attached NGUIBlockVisual, so m_Visual must be assigned before any of them is set. Init
 * puts the block into BlockState_Init. The Stable state calls CheckConnectivity every frame, and
 * the visual reads m_ConnectionCode to draw connectors.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonData
{
    public int m_GearIndex = 2;
}

public class Block : LogicObject
{
    public NGUIBlockVisual m_Visual;

    protected Vector2 m_Position;
    public Vector2 m_Target;

    protected BlockType m_BlockType;
    protected BlockColor m_BlockColor;
    protected int m_ContentIndex;

    public int m_ConnectionCode;

    protected bool m_PositionChanged = false;


    /// <summary>
    /// -1 marks a block no grave spread has reached yet. BlockState_TurnToGrave stamps it with
    /// PuzzleBoard.m_GraveTick so the same spread skips blocks it has already handled.
    /// </summary>
    public int m_LastGraveTick = -1;



    //For Army可以
    public List<SummonData> m_SummonData = new List<SummonData>();

    public bool IsDirectlyConnected
    {
        get
        {
            // True when any connection flag is set, except when the code is exactly 0x10.
            return m_ConnectionCode > 0 && m_ConnectionCode != 0x10;
        }
    }

    public bool IsPositionChanged
    {
        get { return m_PositionChanged; }
        set { m_PositionChanged = value; }
    }

    public int Index
    {
        get { return m_ContentIndex; }
        set 
        { 
            m_ContentIndex = value;
            m_Visual.UpdateIcon();
        }
    }

    public BlockColor Color
    {
        get
        {
            return m_BlockColor;
        }

        set
        {
            m_BlockColor = value;
            m_Visual.UpdateColor();
        }
        
    }

    public BlockType Type
    {
        get { return m_BlockType; }
        set 
        {
            m_BlockType = value;

            // The new type is stored before Color is set, so the colour update already sees it.
            // Weapon, Farmer and Empty keep whatever colour they had.
            if (value == BlockType.Army)
                Color = BlockColor.Army;
            if (value == BlockType.Ingot)
                Color = BlockColor.Ingot;
            if (value == BlockType.Camp)
                Color = BlockColor.Camp;
            if (value == BlockType.Boss)
                Color = BlockColor.Boss;
            if (value == BlockType.Grave)
            {
                Color = BlockColor.Grave;
                // UpdateIcon has no Grave case, so this only resets the stored index.
                Index = 0;

                //清一次就好，怕万一
                m_SummonData.Clear();
            }

            m_Visual.UpdateType();
        }
    }

    public Vector2 Position
    {
        get { return m_Position; }
        set
        {
            // Only a real change raises the flag; NGUIBlockVisual.Update redraws and then clears
            // it.
            if (m_Position == value)
                return;
            m_Position = value;
            m_PositionChanged = true;
        }
    }

    public override void Init()
    {
        base.Init(); 
        
        SetState(typeof(BlockState_Init), true);
    }

    public void CheckConnectivity()
    {
        // The cast truncates toward zero, so a block partway through a fall is checked from the
        // cell it is leaving.
        int x = (int)Position.x;
        int y = (int)Position.y;
        bool leftConnect = Manager.Puzzle.m_PuzzleBoard.CheckValue(x, y, x - 1, y);
        bool rightConnect = Manager.Puzzle.m_PuzzleBoard.CheckValue(x, y, x + 1, y);
        bool topConnect = Manager.Puzzle.m_PuzzleBoard.CheckValue(x, y, x, y + 1);
        bool bottomConnect = Manager.Puzzle.m_PuzzleBoard.CheckValue(x, y, x, y - 1);
        // The diagonal is checked only when both right and top connect, so 0x10 never appears
        // without 2 and 4.
        bool rightTopConnect = rightConnect && topConnect && Manager.Puzzle.m_PuzzleBoard.CheckValue(x, y, x + 1, y + 1);

        // Flags add up as bits. For example, left plus top gives 1+4=5, and right plus top plus
        // the diagonal gives 2+4+16=22.
        m_ConnectionCode = 0;
        if (leftConnect)
            m_ConnectionCode += 1;
        if (rightConnect)
            m_ConnectionCode += 2;
        if (topConnect)
            m_ConnectionCode += 4;
        if (bottomConnect)
            m_ConnectionCode += 8;
        if (rightTopConnect)
            m_ConnectionCode += 0x10;

    }
}
