/*
 * Keeps the effect alive for 0.25 seconds from entry, measured by its own timer, then moves it to
 * EffectObjectState_Dying.
 */
using UnityEngine;
using System;


public class EffectObjectState_Alive : DelivererObjectState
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
    }

    public override Type OnState()
    {
        m_Timer += Time.deltaTime;

        if( m_Timer >= 0.25F )
        {
            return typeof( EffectObjectState_Dying );
        }

        return null;
    }

    #endregion
}
