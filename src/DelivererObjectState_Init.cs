/*
 * Pass-through state: the first update moves the projectile to DelivererObjectState_Alive.
 */
using UnityEngine;
using System;

public class DelivererObjectState_Init : DelivererObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override Type OnState()
    {
        return typeof( DelivererObjectState_Alive );
    }

    #endregion
}
