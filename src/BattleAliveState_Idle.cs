/*
 * Decides what a standing living object does by checking whether the opposing owner (1 versus 2)
 * has any battle objects. Without enemies, only owner 1 acts, testing once per second whether to
 * advance; with enemies, owner 2 moves or dashes back toward the field, an owner 1 object outside
 * the visible field moves, and otherwise a target search runs and Follow is chosen.
 */
using UnityEngine;
using System;

public class BattleAliveState_Idle : BattleAliveState
{
    float m_Timer;

    public BattleAliveState_Idle() : base() { }

    public override void OnBegin()
    {
        base.OnBegin();
        m_Timer = 0;
    }

    public override Type OnState()
    {
        int targetOwner = m_Object.m_Owner == 1 ? 2 : 1;
        var list = ManagerEssential.Entity.GetBattleObjectsByOwner(targetOwner);
        //0. no enemy, auto move
        if(list.Count == 0)
        {
            if(m_Object.m_Owner == 1)
            {
                m_Timer += Time.deltaTime;
                if (m_Timer > 1)
                {
                    m_Timer = 0;
                    // Example: CamCenter 20, minimum range 3 and safe range 2 give a threshold of
                    // 19, so an object at x 18 switches to Move.
                    if (m_Object.Position.x < Manager.Battle.CamCenter - m_Object.m_WeaponProfile.m_AttackRangeMin + GameConstants.FIELD_SAFE_RANGE)
                        return typeof(BattleAliveState_Move);
                }
            }
        }
        //1. have enemy, go attack
        else
        {
            m_Timer = 0;
            //enemy
            if(m_Object.m_Owner == 2)
            {
                if(m_Object.Position.x > Manager.Battle.CamCenter + GameConstants.FIELD_RIGHT_END)
                {
                    return typeof(BattleAliveState_Move);
                }
                else if (m_Object.Position.x < Manager.Battle.CamCenter - GameConstants.FIELD_SUMMON_POINT)
                {
                    return typeof(BattleAliveState_Dash);
                }
            }
            //player
            else if(!m_Object.IsInVisibleField)
            {
                return typeof(BattleAliveState_Move);
            }
            bool findTarget = m_Object.FindTarget();
            if (findTarget == true)
            {
                m_Object.m_TargetPosition = m_Object.m_Target.Position;
            }
            // Follow is returned even if no target was found; Follow itself returns Idle when
            // m_Target is null.
            return typeof(BattleAliveState_Follow);
        }

        return null;
    }
}
