/*
 * Plays the death animation and, after a fixed delay counted from OnBegin, moves the unit to
 * ReadyToRemove: 3.5 seconds for heroes and 0.55 seconds for other units.
 */
using UnityEngine;
using System;

public class BattleObjectState_Dying : BattleObjectState
{
    #region Member Variable

    private float   m_Timer;

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        m_Timer = 0;

        m_Object.Visual.SetAnimState( "dead", true );
    }

    public override Type OnState()
    {
        m_Timer += Time.deltaTime;

        if( m_Object.m_IsHero )
        {
            if( m_Timer > 3.5f )
            {
                return typeof( BattleObjectState_ReadyToRemove );
            }
        }
        else
        {
            if( m_Timer > 0.55f )
            {
                return typeof( BattleObjectState_ReadyToRemove );
            }
        }


        return null;
    }
    #endregion
}
