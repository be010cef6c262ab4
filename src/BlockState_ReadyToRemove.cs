/*
 * On entry, if the block has a visual with a live game object, the visual returns itself and
 * detaches from the block; otherwise nothing happens.
 */
using UnityEngine;

public class BlockState_ReadyToRemove : BlockState 
{
    public override void OnBegin()
    {
        base.OnBegin();

        if (m_Block.m_Visual == null)
            return;

        if (m_Block.m_Visual.gameObject == null)
            return;

        m_Block.m_Visual.ReturnObject();

    }
}
