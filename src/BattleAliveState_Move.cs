/*
 * Walks a living object across the field, owner 1 to the right and owner 2 to the left, while
 * non-hero objects steer away from nearby objects found by a circle query. The target point is
 * clamped to an x band ending at the camera center and a y range of 0 to 4. Reaching that point,
 * or seeing enemies while visible, returns Idle, and an owner 2 object outside the visible field
 * returns Dash.
 */
using UnityEngine;
using System;

public class BattleAliveState_Move : BattleAliveState
{
    int m_MyMoveIndex = -1;

    /// <summary>
    /// Shared by all Move instances; each entry takes the counter modulo 4, so objects refresh
    /// their neighbour lists on different ticks.
    /// </summary>
    static int m_MoveCounter = 0;

    public BattleAliveState_Move() : base() { }

    public override void OnBegin()
    {
        base.OnBegin();
        m_Object.Visual.SetAnimState("walk", true);
        // Fills the neighbour list up front, so OnState has one before its first staggered
        // refresh.
        m_Object.m_CollidingObjects = ManagerEssential.Entity.GetBattleObjectInCircle((BattleOwner)m_Object.m_Owner, m_Object.Position, GameConstants.COLLIDING_SIZE);
        ++m_MoveCounter;
        m_MyMoveIndex = m_MoveCounter % 4;
    }

    public override Type OnState()
    {
        if (m_Object.IsInVisibleField)
        {
            int targetOwner = m_Object.m_Owner == 1 ? 2 : 1;
            var list = ManagerEssential.Entity.GetBattleObjectsByOwner(targetOwner);
            //1. have enemy, go attack
            if (list.Count > 0)
            {
                return typeof(BattleAliveState_Idle);
            }
        }
        //2. enemy out of screen
        else if (m_Object.m_Owner == 2)
        {
            return typeof(BattleAliveState_Dash);
        }

        int directionX = m_Object.m_Owner == 1 ? 1 : -1;
        Vector2 targetPosition = m_Object.Position + Vector2.right * directionX * 100;

        // Update the list of surrounding objects
        if (ManagerEssential.Entity.CurrentTick % 4 == m_MyMoveIndex)
        {
            m_Object.m_CollidingObjects = ManagerEssential.Entity.GetBattleObjectInCircle((BattleOwner)m_Object.m_Owner, m_Object.Position, GameConstants.COLLIDING_SIZE);
        }
        if (m_Object.m_IsHero)
        {
            targetPosition.y = 2;
        }
        else if (m_Object.m_CollidingObjects.Count > 0) 
        {
            // The small rightward seed keeps the average non-zero when no neighbour is valid or
            // the offsets cancel, so Normalize yields a usable direction.
            Vector2 avgPos = Vector2.right * 0.1f;
            int avgNorm = 0;
            for (int i = 0; i < m_Object.m_CollidingObjects.Count; i++)
            {
                if(!m_Object.m_CollidingObjects[i].IsValidTarget) { continue; }
                Vector2 diff = m_Object.Position - m_Object.m_CollidingObjects[i].Position;
                avgPos += diff;
                avgNorm++;
            }
            // Avoids dividing by zero when every neighbour was skipped.
            if (avgNorm == 0) { avgNorm = 1; }
            avgPos /= avgNorm;
            avgPos.Normalize();
            targetPosition = m_Object.Position + avgPos * m_Object.MoveSpeed;
            
        }

        float leftCenter = Manager.Battle.CamCenter - GameConstants.FIELD_SAFE_RANGE - m_Object.m_WeaponProfile.m_AttackRangeMax;
        float rightCenter = Manager.Battle.CamCenter;

        targetPosition.x = Mathf.Clamp(targetPosition.x, leftCenter, rightCenter);
        // Assume we are playing a 2D plane game
        targetPosition.y = Mathf.Clamp(targetPosition.y, 0.0f, 4);

        m_Object.Position = Vector2.MoveTowards(m_Object.Position, targetPosition, m_Object.MoveSpeed * Time.deltaTime);
        // Example: with the target clamped to CamCenter, the object stops there and goes Idle.
        if (m_Object.Position == targetPosition)
        {
            return typeof(BattleAliveState_Idle);
        }

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_Object.Visual.SetAnimState("walk", false);
    }
}
