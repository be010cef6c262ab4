/*
 * Draws a DelivererObject at its ground position raised by its current height and, while it is
 * flying, turns it to face its direction of travel.
 */
using UnityEngine;

public class DelivererVisual : ObjectVisual
{
    #region Member Variable

    public DelivererObject    m_Object;

    protected Vector3   m_LastPosition;

    #endregion


    #region Constructor

    #endregion


    #region Visual Function

    public void Init()
    {
        SetAnimState( "dead", false );

        if( m_Animator != null )
        {
            m_Animator.Play( "Birth", -1, 0f );
        }
    }
    #endregion


    #region UnityFunc Function

    private void Update()
    {
        if( m_Object == null )
        {
            return;
        }

        m_States    = m_Object.StateString;

        Vector3     worldPosition       = GetWorldPosition( m_Object.m_Position + Vector2.up * m_Object.m_CurrentHeight );
        // Offset by -0.01 on z from the depth that GetWorldPosition computes.
        transform.localPosition         = worldPosition + Vector3.forward * -0.01f;

        if( m_Object.CurrentState( 0 ) == typeof( DelivererObjectState_Alive ) )
        {
            // Direction comes from the change since the last frame; with no movement Atan2(0, 0)
            // yields 0, so the sprite faces along +x.
            Vector3 delta   = transform.localPosition - m_LastPosition;
			
            float angle	    = Mathf.Atan2( delta.y, delta.x ) * Mathf.Rad2Deg;
            transform.localRotation     = Quaternion.Euler( Vector3.forward * angle );
        }

        // Stored every frame, even outside flight, so the first flying frame has a previous
        // position.
        m_LastPosition      = transform.localPosition;
    }

    #endregion
}
