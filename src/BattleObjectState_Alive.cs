/*
 * Keeps a living unit regenerating and watches for death. OnBegin resets the dead animation and
 * the collision list and starts the movement sub-state. Each update heals the unit and checks its
 * hit points, and OnEnd withdraws the unit from its target's attacker list.
 */
using UnityEngine;
using System;

public class BattleObjectState_Alive : BattleObjectState
{
    #region Member Variable

    private bool    m_LastHit;

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        m_Object.Visual.SetAnimState( "dead", false );

        m_Object.m_CollidingObjects.Clear();
        m_LastHit   = false;

        m_Object.SetState( typeof( BattleAliveState_Move ), false );
    }

    public override Type OnState()
    {
        // Heals Constitution × 0.1 hit points per second, capped at the maximum; constitution 10
        // heals 1 HP per second.
        m_Object.m_HitPoint += m_Object.m_Constitution * 0.1F * Time.deltaTime;
        m_Object.m_HitPoint = Mathf.Min( m_Object.m_HitPoint, m_Object.m_MaxHitPoint );

        if( m_LastHit )
        {
            return typeof( BattleObjectState_Dying );
        }

        // Death takes two updates: this one sets the flag, and the next returns Dying even if
        // regeneration lifted hit points back above 1.
        if( m_Object.m_HitPoint < 1 )
        {
            m_LastHit   = true;
        }

        return null;
    }

    public override void OnEnd()
    {
        if( m_Object.m_Target != null && m_Object.m_Target.IsValidTarget )
        {
            m_Object.m_Target.DeclareAttack( m_Object, false );
        }
    }
    #endregion
}
