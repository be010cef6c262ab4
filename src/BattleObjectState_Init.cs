/*
 * Pass-through state: the first update after entry moves the unit to BattleObjectState_Alive.
 */
using UnityEngine;
using System;

public class BattleObjectState_Init : BattleObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override Type OnState()
    {
        return typeof( BattleObjectState_Alive );
    }

    #endregion
}
