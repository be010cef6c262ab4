/*
 * Drops a block down its column: on entry it takes a target row from the board, reserves that
 * slot, and hides connectors on this block and its matching neighbours. Each frame it moves the
 * block toward the target. When the block arrives it switches to Stable, and on exit it releases
 * the starting slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlockState_Collapse : BlockState
{

    int m_StartX;
    int m_StartY;
    int m_TargetY;
    Vector2 m_TargetVector;
    
    public override void OnBegin()
    {
        base.OnBegin();
        
        int x = Mathf.FloorToInt(m_Block.Position.x);
        int y = Mathf.FloorToInt(m_Block.Position.y);

        m_StartX = x;
        m_StartY = y;
        // Coordinates are floored here, unlike the truncating cast in Block.CheckConnectivity.
        m_TargetY = Manager.Puzzle.m_PuzzleBoard.GetCollapseTarget(x, y);
        m_TargetVector = new Vector2(m_Block.Position.x, m_TargetY);

        // The destination slot is claimed before the block moves there, and the start slot is
        // released only in OnEnd.
        Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots[x, m_TargetY].m_ReservedBlock = m_Block;

        // The matching neighbours are looked up at the starting cell, because those are the links
        // breaking as this block falls.
        List<Block> connectBlocks= Manager.Puzzle.m_PuzzleBoard.GetNearMatchingBlocks(m_StartX, m_StartY);
        m_Block.m_Visual.HideAllConnectors();
        for (int i = 0; i < connectBlocks.Count; ++i)
            connectBlocks[i].m_Visual.HideAllConnectors();
    }

    public override Type OnState()
    {
        // MoveTowards never overshoots, so the exact equality check below is eventually met.
        m_Block.Position = Vector2.MoveTowards(m_Block.Position, m_TargetVector, GameConstants.BLOCK_FALLING_SPEED * Time.deltaTime);
        if (m_Block.Position == m_TargetVector)
            return typeof(BlockState_Stable);

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        Manager.Puzzle.m_PuzzleBoard.ReleaseAt(m_StartX, m_StartY);
        // Setting the cached code back to -1 makes JoinUpdate redraw the connectors next frame,
        // even if the new code equals the old one.
        m_Block.m_Visual.ResetConnector();



    }
}
