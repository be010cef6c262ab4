/*
 * Applies the projectile's damage once on entry, along with the dead animation, and after 0.1
 * seconds moves it to ReadyToRemove.
 */
using UnityEngine;
using System;

public class DelivererObjectState_Dying : DelivererObjectState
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
        m_Object.ExecuteSkillEffect();
    }

    public override Type OnState()
    {
        m_Timer += Time.deltaTime;

        if( m_Timer > 0.1F )
        {
            return typeof( DelivererObjectState_ReadyToRemove );
        }

        return null;
    }
    #endregion
}
