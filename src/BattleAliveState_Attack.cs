/*
 * Runs one attack loop per weapon cycle. The timer counts from the start of each swing. The skill
 * effect fires once when the timer reaches the weapon's damage point, and the next swing starts
 * once it passes the animation time. The out-of-range check to idle only runs between swings, so a
 * target that walks out of range mid-swing still takes the pending hit. A null target drops to
 * idle at once.
 */
using UnityEngine;
using System;

public class BattleAliveState_Attack : BattleAliveState
{
    #region Member Variable

    private float   m_Timer;
    private bool    m_Attacked;

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        m_Timer     = 0.0F;
        m_Attacked  = false;

        m_Object.Visual.SetAnimState( "attack", true );
        // OnBegin reads the target's position, so entering this state requires a non-null
        // m_Target.
        m_Object.m_TargetPosition   = m_Object.m_Target.Position;
    }

    public override Type OnState()
    {
        if( m_Object.m_Target == null )
        {
            return typeof( BattleAliveState_Idle );
        }

        if( m_Attacked == false )
        {
            m_Timer += Time.deltaTime;
            
            // With the default profile values (damage point 0.5, animation time 1.0), the hit
            // lands at 0.5 s and the next swing begins just after 1.0 s, because m_Timer is not
            // reset at the hit.
            if( m_Timer >= m_Object.m_WeaponProfile.m_DamagePoint )
            {
                // Refreshing the aim point right before the effect makes area damage land where
                // the target stands at impact, not where it stood when the swing began.
                m_Object.m_TargetPosition   = m_Object.m_Target.Position;
                m_Object.ExecuteSkillEffect();

                m_Attacked  = true;
                
                m_Object.Visual.SetAnimState( "attack", false );
            }
        }
        else
        {
            m_Timer += Time.deltaTime;

            if( m_Timer > m_Object.m_WeaponProfile.m_AnimationTime )
            {    
                m_Attacked  = false;
                m_Timer     = 0;
                
                // Clearing the "attack" bool at the hit and setting it again here lets the
                // animator restart the attack animation for the next cycle.
                m_Object.Visual.SetAnimState( "attack", true );

                if( m_Object.IsTargetInRange == false )
                {
                    return typeof( BattleAliveState_Idle );
                }
            }
        }

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_Object.Visual.SetAnimState( "attack", false );
    }
    #endregion
}
