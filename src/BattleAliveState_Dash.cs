/*
 * Runs the object rightward at double move speed and double animation speed until it is within 5
 * units of the camera center, then returns the idle state type; OnEnd resets the walk animation
 * and its speed to 1.
 */
using UnityEngine;
using System;

public class BattleAliveState_Dash : BattleAliveState
{
    public BattleAliveState_Dash() : base() { }

    public override void OnBegin()
    {
        base.OnBegin();
        m_Object.Visual.SetAnimState("walk", true);
        m_Object.Visual.SetAnimSpeed(2);
    }

    public override Type OnState()
    {
        Vector3 targetPosition = m_Object.Position + Vector2.right * 10;
        // Example: with CamCenter 20, stepping stops once x reaches 15.
        if (m_Object.Position.x < Manager.Battle.CamCenter - 5)
        {
            m_Object.Position = Vector2.MoveTowards(m_Object.Position, targetPosition, m_Object.MoveSpeed * 2.0f * Time.deltaTime);
        }
        else
        {
            return typeof(BattleAliveState_Idle);
        }

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_Object.Visual.SetAnimState("walk", false);
        m_Object.Visual.SetAnimSpeed(1);
    }
}
