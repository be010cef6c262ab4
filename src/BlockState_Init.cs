/*
 * Entry state that Block.Init sets; on its first update it moves straight to BlockState_Stable.
 */
using UnityEngine;
using System;

public class BlockState_Init : BlockState {

    public override Type OnState()
    {
        return typeof(BlockState_Stable);
    }

}
