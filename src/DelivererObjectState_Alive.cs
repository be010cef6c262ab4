/*
 * Moves the projectile toward its target position along an arc each frame and switches to Dying
 * once it is within 0.01 units.
 */
using UnityEngine;
using System;


public class DelivererObjectState_Alive : DelivererObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        if( m_Object.m_Target != null && m_Object.m_Target.IsValidTarget )
        {
            m_Object.m_TargetPosition   = m_Object.m_Target.Position;
        }
    }

    public override Type OnState()
    {
        if( m_Object.m_UpdateTarget && m_Object.m_Target != null && m_Object.m_Target.IsValidTarget )
        {
            m_Object.m_TargetPosition   = m_Object.m_Target.Position;
            m_Object.m_InitialLength    = Mathf.Max( m_Object.m_InitialLength, Vector2.Distance( m_Object.m_Position, m_Object.m_Target.Position ) );
        }

        float dist  = Vector2.Distance( m_Object.m_Position, m_Object.m_TargetPosition );

        if( dist < 0.01F )
        {
            return typeof( DelivererObjectState_Dying );
        }

        // ratio is the share of the flight still remaining: 1 at launch and 0 on arrival.
        float ratio         = Mathf.Clamp( dist / m_Object.m_InitialLength, 0, 1 );
        float curPower      = Mathf.Sin( ( 1 - ratio ) * Mathf.PI );

        // Height falls from the initial height to zero and adds a sine bump that peaks mid-flight.
        // With initial height 1 and fly height 2, ratio 0.5 gives 0.5 + 2 = 2.5.
        m_Object.m_CurrentHeight    =  m_Object.m_InitialHeight * ratio + m_Object.m_FlyHeight * curPower;

        // The speed factor is 1.0 at both ends and falls to 0.875 at ratio 0.5, so the projectile
        // slows slightly near the top of the arc.
        float speedMultiplier           = ( ratio < 0.5f ) ? ( 1 - ratio ) : ( ratio );
        speedMultiplier                 = 0.75f + speedMultiplier * 0.25f;
        // MoveTowards never overshoots, so the arrival check above eventually fires.
        m_Object.m_Position             = Vector2.MoveTowards( m_Object.m_Position, m_Object.m_TargetPosition, m_Object.m_MoveSpeed * speedMultiplier * Time.deltaTime );

        return null;
    }

    #endregion
}
