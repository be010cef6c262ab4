/*
 * Shared base for the unit, projectile and effect views. It wraps an optional Animator and maps
 * field coordinates to scene and NGUI positions relative to the battle camera's centre.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random    = UnityEngine.Random;

public class ObjectVisual : MonoBehaviour
{
    #region Member Variable
    
    public List<string>     m_States;

    [SerializeField]
    protected Animator      m_Animator;

    #endregion


    #region Constructor

    #endregion


    #region ObjectVisual Function

    /// <summary>
    /// Each overload forwards to the Animator setter for its value type and does nothing when no
    /// Animator is assigned.
    /// </summary>
    public void SetAnimState( string tag, bool value )
    {
        if( m_Animator == null )
        {
            return;
        }

        m_Animator.SetBool( tag, value );
    }

    public void SetAnimState( string tag, int value )
    {
        if( m_Animator == null )
        {
            return;
        }

        m_Animator.SetInteger( tag, value );
    }

    public void SetAnimState( string tag, float value )
    {
        if( m_Animator == null )
        {
            return;
        }

        m_Animator.SetFloat( tag, value );
    }

    public void SetAnimSpeed( float speed = 1 )
    {
        if( m_Animator == null )
        {
            return;
        }

        m_Animator.speed    = speed;
    }

    /// <summary>
    /// x is skewed by y in proportion to the distance from the camera centre, and z grows with y
    /// and slightly with x. With CamCenter 10 and position (14, 2), offsetX is −2 ×
    /// FIELD_LENGTH_COEFFICIENT, x is 14 − 4 × that coefficient, y is 2 and z is 0.04 + 2 = 2.04.
    /// </summary>
    public Vector3 GetWorldPosition( Vector2 position )
    {
        float   myDistance  = Manager.Battle.CamCenter - position.x;
        float   offsetX     = myDistance * GameConstants.FIELD_LENGTH_COEFFICIENT * 0.5f;

        float   weight      = ( position.x - Manager.Battle.CamCenter ) * 0.01f + position.y;
        Vector3 currentPos  = new Vector3( position.x + position.y * offsetX, position.y, weight );

        return currentPos;
    }

    public Vector3 GetNGUIPosition( Vector2 position )
    {
        Vector3  worldPos  = GetWorldPosition( position );

        float    halfPixelX = 35;
        float    halfPixelY = 35;

        // Uses 35-pixel half units: world (12, 1) with CamCenter 10 maps to (140, 195), since 250
        // / 2 is the integer 125.
        float    x  = ( worldPos.x - Manager.Battle.CamCenter) * 2 * halfPixelX;
        float    y  = ( worldPos.y ) * halfPixelY * 2 + 250 / 2;

        return( new Vector3( x, y, 0 ) );
    }


    #endregion


    #region UnityFunc Function

    #endregion
}
