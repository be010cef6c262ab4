/*
 * A state machine with hit points that start at 100 and are refilled to the maximum whenever a
 * profile is set.
 */
using UnityEngine;
using System;
public class LogicObject : StateMachine
{
    public Type m_InitialType;
    public float m_HitPoint;
    public float m_MaxHitPoint;

    public LogicObject()
    {
        m_HitPoint = 100f;
        m_MaxHitPoint = 100f;
    }

    public override void ProfileAfterWorks()
    {
    }

    public virtual void SetProfile(int index)
    {
        m_HitPoint = m_MaxHitPoint;
    }
}
