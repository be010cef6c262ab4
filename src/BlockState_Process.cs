/*
 * Moves a block toward its own m_Target, copied on entry, at the combine speed, then switches to
 * BlockState_ReadyToRemove. While this state is current, NGUIBlockVisual also shrinks the block's
 * scale each frame.
 */
using UnityEngine;
using System;

public class BlockState_Process : BlockState {
    public Vector2 m_TargetPos;
    public bool m_Destory = true;
    public override void OnBegin()
    {
        base.OnBegin();
        m_Destory = true;
        m_TargetPos = m_Block.m_Target;
        m_Block.m_Visual.HideAllConnectors();
    }

    public override Type OnState()
    {
        m_Block.Position = Vector2.MoveTowards(m_Block.Position, m_TargetPos, GameConstants.BLOCK_COMBINE_SPEED * Time.deltaTime);
        if (m_Block.Position == m_TargetPos)
            return typeof(BlockState_ReadyToRemove);
        
        return null;
    }
}
