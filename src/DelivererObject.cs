/*
 * Projectile logic. A BattleObject creates a DelivererObject, which flies toward a target position
 * in DelivererObjectState_Alive. On arrival its Dying state calls ExecuteSkillEffect, which
 * applies the carried damage to one target or to every enemy in a circle around the landing point.
 * m_Owner sets both its facing and which side takes area damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelivererObject : LogicObject
{
    #region Member Variable

    public int  m_ProfileIndex  = -1;
    protected DelivererVisual  m_Visual;

    public Vector2  m_Position;
    /// <summary>
    /// Damage applied on impact; the creator may scale it, as BattleObject does with the Projectile
    /// buff.
    /// </summary>
    public float  m_DeliveringDamage            = 1;

    public int          m_Owner;

    public float    m_MoveSpeed;
    public float    m_FlyHeight;

	public BattleObject m_Target;
    public Vector2      m_TargetPosition = Vector2.zero;

    /// <summary>
    /// Starting height of the arc and the distance used to normalise flight progress; the Alive
    /// state only ever increases m_InitialLength.
    /// </summary>
    public float m_InitialHeight    = 1;
    public float m_InitialLength    = 0.1f;

    /// <summary>
    /// Height above m_Position for the current frame, written by the Alive state and read by the
    /// visual.
    /// </summary>
    public float    m_CurrentHeight;

    public bool     m_IsAreal;
    public float    m_ArealRadius   = 2f;

    /// <summary>
    /// When true, the Alive state keeps steering toward the target's live position; otherwise it
    /// flies to the fixed m_TargetPosition.
    /// </summary>
    public bool     m_UpdateTarget  = true;
    #endregion


    #region Property

    public DelivererVisual Visual
    {
        get { return m_Visual; }
        set
        {
            m_Visual    = value;
            m_Visual.m_Object = this;
        }
    }

    public bool IsLookRight
    {
        get
        {
            return m_Owner == 1;
        }
    }

    public BattleOwner EnemyCode
    {
        get {
            return( m_Owner == 1 ? BattleOwner.Enemy : BattleOwner.Player );
        }
    }

    public bool IsValid
    {
        get
        {
            // Valid only while in flight; Init, Dying and ReadyToRemove all report false.
            return( CurrentState( 0 ) == typeof( DelivererObjectState_Alive) );
        }
    }
    #endregion


    #region Logic Function

    public override void Init()
    {
        base.Init();
        m_Visual.Init();

        if( m_IsAreal )
        {
            m_UpdateTarget  = false;
        }

        m_UpdateTarget  = false;
        SetState( typeof( DelivererObjectState_Init ), false );
    }

    public void DoArealDamage( Vector2 target, float radius, float damage )
    {
        // Unlike BattleObject.DoArealDamage, this hits every object the circle query returns and
        // spawns no effect.
        List<BattleObject>  inArea  = ManagerEssential.Entity.GetBattleObjectInCircle( EnemyCode, target, radius );
        
        for( int i = 0; i < inArea.Count; ++i )
        {
            inArea[ i ].ApplyDamage( damage );
        }
    }

    public void ExecuteSkillEffect()
    {
        if( m_IsAreal )
        {
            DoArealDamage( m_Position, m_ArealRadius, m_DeliveringDamage );
        }
        else if( m_Target != null )
        {
            m_Target.ApplyDamage( m_DeliveringDamage );
        }
    }

    #endregion
}
