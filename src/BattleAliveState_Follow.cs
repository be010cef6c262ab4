/*
 * Chases the object's current target, re-running the target search every half second, and returns
 * the idle or attack state type when the chase ends. Mobile objects back away when closer than the
 * weapon's minimum range and close in otherwise; immobile ones search with that minimum range and
 * go idle when the target is out of range.
 */
using UnityEngine;
using System;

public class BattleAliveState_Follow : BattleAliveState
{
    float m_RecalcTimer;

    public BattleAliveState_Follow() : base() { }

    public override void OnBegin()
    {
        base.OnBegin();
        m_RecalcTimer = 0;
        m_Object.Visual.SetAnimState("walk", true);
    }

    public override Type OnState()
    {
        // The timer restarts at zero on each OnBegin, so the first search runs half a second after
        // entering this state.
        m_RecalcTimer += Time.deltaTime;
        if (m_RecalcTimer > 0.5f)
        {
            m_RecalcTimer = 0;
            // Immobile objects pass the weapon's minimum attack range to FindTarget; the stored
            // target position changes only when a search succeeds.
            if (!m_Object.m_CanMove)
            {
                bool findTarget = m_Object.FindTarget(m_Object.m_WeaponProfile.m_AttackRangeMin);
                if (findTarget == true)
                {
                    m_Object.m_TargetPosition = m_Object.m_Target.Position;
                }
            }
            else
            {
                bool findTarget = m_Object.FindTarget();
                if (findTarget == true)
                {
                    m_Object.m_TargetPosition = m_Object.m_Target.Position;
                }
            }
            
        }

        // Checked every frame, not only after a search, because m_Target may already be set when
        // this state begins.
        if(m_Object.m_Target == null)
        {
            return typeof(BattleAliveState_Idle);
        }

        if(m_Object.m_Target.IsValidTarget == false)
        {
            return typeof(BattleAliveState_Idle);
        }

        Vector2 targetPosition = m_Object.Position;
        float dist = Vector2.Distance(m_Object.Position, m_Object.m_Target.Position);
        if(m_Object.IsTargetInRange)
        {
            // In range but unable to attack yet: the object stands still and stays in this state.
            if (m_Object.CanAttackNow)
            {
                return typeof(BattleAliveState_Attack);
            }
        }
        else
        {
            if (m_Object.m_CanMove)
            {
                if (dist < m_Object.m_WeaponProfile.m_AttackRangeMin)
                {
                    // Too close: retreat toward a point 12 units behind its facing, at 0.75 of
                    // move speed.
                    Vector2 diff = m_Object.IsLookRight ? Vector2.left * 12 : Vector2.right * 12;
                    targetPosition = m_Object.Position + diff;

                    // Prevent drifting
                    targetPosition.x = Mathf.Round(targetPosition.x);
                    targetPosition.y = Mathf.Round(targetPosition.y);

                    m_Object.Position = Vector2.MoveTowards(m_Object.Position, targetPosition, m_Object.MoveSpeed * 0.75f * Time.deltaTime);
                }
                else
                {
                    targetPosition = m_Object.m_Target.Position;

                    // Prevent drifting
                    targetPosition.x = Mathf.Round(targetPosition.x);
                    targetPosition.y = Mathf.Round(targetPosition.y);

                    m_Object.Position = Vector2.MoveTowards(m_Object.Position, targetPosition, m_Object.MoveSpeed * 1.25f * Time.deltaTime);
                }
            }
            else
            {
                return typeof(BattleAliveState_Idle);
            }
        }

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_Object.Visual.SetAnimState("walk", false);
    }
}
