/*
 * Spreads graves across the board. On entry the block is stamped with the current grave tick and,
 * unless it is a Boss, becomes a Grave. Once the timer passes 0.1 seconds, every neighbour that is
 * neither stamped this tick nor already a Grave is sent into this state too, and the block returns
 * to Stable. Each step of the spread therefore waves outward about one ring of blocks every tenth
 * of a second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlockState_TurnToGrave : BlockState {
    private float m_Timer = 0.0f;
    public override void OnBegin()
    {
        base.OnBegin();
        m_Block.m_LastGraveTick = PuzzleBoard.m_GraveTick;
        m_Timer = 0.0f;
        if (m_Block.Type == BlockType.Boss)
        {
            // A Boss keeps its type and starts past the threshold, so it passes the spread on in
            // its first update.
            m_Timer = 1.0f;
            return;
        }

        m_Block.Type = BlockType.Grave;
    }

    public override Type OnState()
    {
        
        m_Timer += Time.deltaTime;
        if (m_Timer > 0.1f)
        {
            List<Block> nears = Manager.Puzzle.m_PuzzleBoard.GetNearBlocks((int)m_Block.Position.x, (int)m_Block.Position.y);
            for (int i = 0; i < nears.Count; ++i)
            {
                // Blocks stamped this tick are skipped, which stops the spread from bouncing back
                // to blocks it has already reached.
                if (nears[i].m_LastGraveTick == PuzzleBoard.m_GraveTick)
                    continue;

                if (nears[i].Type != BlockType.Grave)
                    nears[i].SetState(typeof(BlockState_TurnToGrave), true);
            }
            
            return typeof(BlockState_Stable);
        }
        return null;
    }
}
