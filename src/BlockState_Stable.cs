/*
 * Resting state: it updates the block's connection flags on entry and every frame. It switches to
 * BlockState_Collapse as soon as the board reports that the block's floored cell should start
 * falling.
 */
using UnityEngine;
using System;

public class BlockState_Stable : BlockState 
{

    public BlockState_Stable()
    {
        
    }

    public override void OnBegin()
    {
        base.OnBegin();
        // Computing the flags on entry means the visual can draw connectors before the first
        // OnState runs.
        m_Block.CheckConnectivity();
    }
    
    public override Type OnState()
    {
        int x = Mathf.FloorToInt(m_Block.Position.x);
        int y = Mathf.FloorToInt(m_Block.Position.y);
        if (Manager.Puzzle.m_PuzzleBoard.IsStartFall(x, y))
        {
            return typeof(BlockState_Collapse);
        }

        m_Block.CheckConnectivity();
  
        return null;
    }
}
