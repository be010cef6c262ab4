/*
 * Scene view of a BattleObject. Each frame it copies position, facing, state names and animator
 * speed from its linked object, and it does nothing until BattleObject.Visual links one.
 */
using UnityEngine;

public class BattleVisual : ObjectVisual
{
    #region Member Variable

    public BattleObject m_Object;
    
    public SpriteRenderer   m_HPBarFg;

    #endregion


    #region Constructor

    #endregion


    #region Visual Function

    /// <summary>
    /// Clears all three animation bools and restarts "Idle" from its first frame, so a reused
    /// visual shows no leftover animation.
    /// </summary>
    public void Init()
    {
        SetAnimState( "walk", false );
        SetAnimState( "attack", false );
        SetAnimState( "dead", false );

        if( m_Animator != null )
        {
            m_Animator.Play( "Idle", -1, 0f );
        }
    }

    public void PlaySFX( string sfxName )
    {
        ManagerEssential.Audio.PlayOneShot( sfxName );
    }

    #endregion


    #region UnityFunc Function

    private void Update()
    {
        if( m_Object == null )
        {
            return;
        }

        // Repositions only when the unit or the camera moved, then clears the unit's flag.
        if( m_Object.IsPositionChanged || Manager.Battle.IsCameraPositionChanged )
        {
            transform.localPosition = GetWorldPosition( m_Object.Position );
            m_Object.IsPositionChanged  = false;
        }

        m_States    = m_Object.StateString;

        // Facing left mirrors x: one plus twice left gives a scale of (-1, 1, 1).
        transform.localScale    = m_Object.IsLookRight ? Vector3.one : Vector3.one + Vector3.left * 2;

        // While the battle cannot progress the animator is frozen, unless the hero is dead, in
        // which case it plays at normal speed.
        if( Manager.Battle.CanBattleProgress == false )
        {
            if( Manager.Battle.m_IsHeroDead )
            {
                m_Animator.speed    = 1;
            }
            else
            {
                m_Animator.speed    = 0;
            }
        }
        else
        {
            m_Animator.speed    = 1;
        }
    }

    #endregion
}
