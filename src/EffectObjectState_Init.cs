/*
 * Pass-through state: the first update moves the effect to EffectObjectState_Alive.
 */
using UnityEngine;
using System;

public class EffectObjectState_Init : EffectObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override Type OnState()
    {
        return typeof( EffectObjectState_Alive );
    }

    #endregion
}
