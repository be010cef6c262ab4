/*
 * Starts the dead animation on entry and after 0.1 seconds moves the effect to
 * EffectObjectState_ReadyToRemove.
 */
using UnityEngine;
using System;

public class EffectObjectState_Dying : EffectObjectState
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

        if( m_Timer > 0.1F )
        {
            return typeof( EffectObjectState_ReadyToRemove );
        }

        return null;
    }
    #endregion
}
