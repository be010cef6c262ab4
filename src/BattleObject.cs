/*
 * Holds the battle state of one unit: position, side, weapon, stats, current target and the units
 * attacking it. It also implements targeting, attacking and taking damage. The layer-0 state
 * decides whether the unit can be targeted. Attack states use FindTarget, IsTargetInRange and
 * ExecuteSkillEffect, which hits directly through ApplyDamage, damages a circle, or launches a
 * DelivererObject that applies damage on arrival. DeclareAttack keeps each target's m_Attackers
 * list in step with who targets it, and a position change raises a flag that BattleVisual
 * consumes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random    = UnityEngine.Random;

public class BattleObject : LogicObject
{
    #region Member Variable

    /// <summary>
    /// Stays -1 until assigned; BattleObjectState_ReadyToRemove passes this index back when
    /// returning the visual.
    /// </summary>
    public int          m_ProfileIndex  = -1;
    protected BattleVisual  m_Visual;

    protected Vector2   m_Position      = Vector2.zero;
    /// <summary>
    /// Set by Position only when the value actually changes, and cleared by BattleVisual after it
    /// moves the transform.
    /// </summary>
    protected bool      m_PositionChanged;

    public WeaponProfile    m_WeaponProfile;

    /// <summary>
    /// Owner 1 maps to EnemyCode Enemy and faces right by default; any other value is treated as
    /// the opposite side. FindTarget searches owner 2 for owner 1 and owner 1 for everything else.
    /// </summary>
    public int          m_Owner;

    public float    m_MoveSpeed;
    public int      m_WeaponIndex;
    public int      m_HatIndex;

    public bool     m_IsHero    = false;

    public bool             m_CanAttack     = true;
    public bool             m_CanMove       = true;
    public float            m_AggroMultiplier   = 1;
    /// <summary>
    /// Kept in step with the target's m_Attackers through DeclareAttack. IsLookRight may clear it
    /// once the target stops being valid.
    /// </summary>
    public BattleObject     m_Target;
    public Vector2          m_TargetPosition = Vector2.zero;
    /// <summary>
    /// Time.time of the last ExecuteSkillEffect; CanAttackNow adds the weapon's animation time to
    /// it.
    /// </summary>
    public float            m_LastAttackTime;

    public float            m_Strength      = 1;
    public float            m_Constitution  = 1;

    public List<BattleObject>   m_CollidingObjects = new List<BattleObject>();
    /// <summary>
    /// Units currently targeting this one, without duplicates; CalcAggro reads its count.
    /// </summary>
    protected List<BattleObject>   m_Attackers = new List<BattleObject>();


    #endregion


    #region Property


    public BattleVisual Visual
    {
        get { return m_Visual; }
        // The setter also links the visual back to this object, which BattleVisual.Update needs
        // before it does anything.
        set
        {
            m_Visual    = value;
            m_Visual.m_Object = this;
        }
    }

    public bool IsPositionChanged
    {
        get { return m_PositionChanged; }
        // Any assignment clears the flag, whatever value is passed.
        set { m_PositionChanged = false; }
    }

    public Vector2 Position
    {
        get { return m_Position; }
        set
        {
            // Assigning an equal position leaves the changed flag alone, so the visual is not
            // repositioned needlessly.
            if( m_Position == value )
            {
                return;
            }

            m_Position          = value;
            m_PositionChanged   = true;
        }
    }

	public bool IsLookRight // GETTER ONLY.
    {
		// Checks in this order: a dash in state layer 1 faces right; an immobile unit, or one
		// without a valid target, faces by owner (owner 1 faces right); otherwise the unit faces
		// toward the target's x. As a side effect an invalid target is dropped here, and
		// BattleVisual reads this every frame.
		get {
            if( CurrentState(1) == typeof( BattleAliveState_Dash ) )
            {
                return true;
            }
            if( m_CanMove == false )
            {
                return( m_Owner == 1 );
            }
            
			if( m_Target == null )
            {
				return ( m_Owner == 1 );
            }

            if( m_Target.IsValidTarget == false )
            {
                m_Target    = null;
            }

            if( m_Target == null )
            {
                return( m_Owner == 1 );
            }

            return( Position.x < m_Target.Position.x );
		}
	}

    public bool CanAttackNow
    {
        get
        {
            if( m_Target == null )
            {
                return false;
            }

            if( m_Target.IsValidTarget == false )
            {
                return false;
            }
            // True once a full animation time has passed since the last attack. With animation
            // time 1.0 and a last attack at 5.0, this turns true only after Time.time exceeds 6.0.
            return( m_LastAttackTime + m_WeaponProfile.m_AnimationTime < Time.time );
        }
    }

	public bool IsTargetInRange // GETTER ONLY.
    {
		get {
			if( m_Target == null )
            {
				return false;
            }

            if( m_Target.IsValidTarget == false )
            {
                return false;
            }
            
            float dist  = Vector2.Distance( Position, m_Target.Position );
            
            // The range is half-open: with the defaults 6 and 12, a target at distance 6 counts
            // and one at 12 does not.
            return( dist >= m_WeaponProfile.m_AttackRangeMin && dist < m_WeaponProfile.m_AttackRangeMax );
		}
	}

    public bool IsInVisibleField
    {
        get
        {
            // Strict bounds: a unit counts only if its x lies strictly within
            // FIELD_ENEMY_SHOW_RANGE of the camera centre on either side.
            return( Position.x > Manager.Battle.CamCenter - GameConstants.FIELD_ENEMY_SHOW_RANGE && Position.x < Manager.Battle.CamCenter + GameConstants.FIELD_ENEMY_SHOW_RANGE );
        }
    }

    public bool IsValidTarget
    {
        get
        {
            // Units still in Init count as targetable, so a newly spawned unit can be chosen
            // before it turns Alive.
            return( CurrentState(0) == typeof( BattleObjectState_Alive) || CurrentState(0) == typeof( BattleObjectState_Init ) );
        }
    }

    public BattleOwner EnemyCode
    {
        get {
            return( m_Owner == 1 ? BattleOwner.Enemy : BattleOwner.Player );
        }
    }
    public float MoveSpeed
    {
        get { return m_MoveSpeed; }
    }


    #endregion


    #region Logic Function

    public override void Init()
    {
        base.Init();

        // The visual must already be assigned through Visual before Init, because it is
        // initialised here.
        m_Visual.Init();

        if( m_CollidingObjects == null )
        {
            m_CollidingObjects  = new List<BattleObject>();
        }
        m_CollidingObjects.Clear();

        // Every initialisation starts in BattleObjectState_Init, whose first update moves the unit
        // to Alive.
        SetState( typeof( BattleObjectState_Init ), false );
    }

    public void DeclareAttack( BattleObject attacker, bool toAttack = true )
    {
        // Adding skips duplicates and removing an absent attacker changes nothing, so repeated
        // declarations are harmless.
        if( toAttack )
        {
            if( m_Attackers.Contains( attacker ) == false )
            {
                m_Attackers.Add( attacker );
            }
        }
        else
        {
            m_Attackers.Remove( attacker );
        }
    }

    public void EquipWeapon( int index )
    {
        // Unknown indexes are ignored, leaving the previous weapon and index in place.
        if( DataManagerEssential.Profiles.m_WeaponProfileDicts.ContainsKey( index ) )
        {
            m_WeaponIndex   = index;
            m_WeaponProfile = DataManagerEssential.Profiles.m_WeaponProfileDicts[ index ];
        }
    }

    public float GetDamage()
    {
        float   damageMin       = m_WeaponProfile.m_DamageMin;
        float   damageMax       = m_WeaponProfile.m_DamageMax;

        // Random.Range with floats includes both ends. With damage 0.9 to 1.1 and strength 10, the
        // result lies between 9 and 11.
        float   damageAmount    = Random.Range( damageMin, damageMax );

        damageAmount    *= m_Strength;

        return damageAmount;
    }

    public void DoArealDamage( Vector2 target, float radius, float damage )
    {
        // Effect 1 is spawned at the impact point before damage is applied.
        ManagerEssential.Entity.CreateEffect( 1, target );

        List<BattleObject>  inArea  = ManagerEssential.Entity.GetBattleObjectInCircle( EnemyCode, target, radius );
        int count   = inArea.Count;

        // Only the first MAX_AREAL_TARGETCOUNT units, in the order the query returns them, are
        // hit; the rest of the circle takes no damage.
        if( count > GameConstants.MAX_AREAL_TARGETCOUNT )
        {
            count   = GameConstants.MAX_AREAL_TARGETCOUNT;
        }

        for( int i = 0; i < count; ++i )
        {
            inArea[ i ].ApplyDamage( damage );
        }
    }

    public void ExecuteSkillEffect()
    {
        // Stamped first so CanAttackNow sees the attack even when the branch below returns early.
        m_LastAttackTime    = Time.time;

        // Weapon index 1001 spawns a unit instead of dealing damage. Object 101 or 102 is queued
        // at this unit's position with the battle's enemy HP and strength levels; Random.Range
        // with ints excludes its upper bound.
        if( m_WeaponIndex == 1001 )
        {
            List<BattleObject>  playerObjects   = ManagerEssential.Entity.GetBattleObjectsByOwner( BattleOwner.Player, false );
            List<BattleObject>  enemyObjects    = ManagerEssential.Entity.GetBattleObjectsByOwner( BattleOwner.Enemy, true );
            enemyObjects.RemoveAll( obj => { return ( obj.m_CanMove == false ); } );

            int playerCount = playerObjects.Count;
            int enemyCount  = enemyObjects.Count;

            // The spawn is skipped when players trail movable enemies by more than seven. With 10
            // such enemies, 2 players skip the spawn (2 < 3) but 3 players still spawn.
            if( playerCount < ( enemyCount  - 7 ) )
            {
                return;
            }

            int objectIndex = ( 101 + Random.Range( 0, 2 ) );
            ManagerEssential.Entity.AddCreateQueue( objectIndex, m_Owner, Position, Manager.Battle.EnemyHpLevel, Manager.Battle.EnemyStrLevel );

            return;
        }

        // A deliverer carries the damage and applies it on arrival. Only owner 1's deliverers are
        // scaled by the Projectile buff multiplier.
        if( m_WeaponProfile.m_IsUseDeliverer )
        {
            DelivererObject deliverer   = ManagerEssential.Entity.CreateDeliverer( this );

            if( m_Owner == 1 )
            {
                deliverer.m_DeliveringDamage    *= Manager.Battle.GetGlobalBuff( GlobalBuffType.Projectile ).GetMultiplier();
            }

            if( m_WeaponProfile.m_IsAreaDamage )
            {
                deliverer.m_IsAreal     = true;
                deliverer.m_ArealRadius = m_WeaponProfile.m_AreaRadius;
            }
            else
            {
                deliverer.m_IsAreal = false;
            }
        }
        else
        {
            float damage    = GetDamage();
            // Direct hits roll GetDamage at once, and owner 1 scales them by the Melee buff
            // multiplier.
            if( m_Owner == 1 )
            {
                damage  *= Manager.Battle.GetGlobalBuff( GlobalBuffType.Melee ).GetMultiplier();
            }

            if( m_WeaponProfile.m_IsAreaDamage )
            {
                // Area hits centre on m_TargetPosition, which the attack state refreshes just
                // before calling this method.
                DoArealDamage( m_TargetPosition, m_WeaponProfile.m_AreaRadius, damage );
            }
            else
            {
                m_Target.ApplyDamage( damage );
            }
        }
    }

    /// <summary>
    /// Scores a candidate, and FindTarget picks the lowest score. The squared horizontal distance
    /// is one term. The target's attacker count, leaving this unit out, adds a term from
    /// AggroPointByAttackers. A target that cannot attack adds a fixed penalty, and the whole sum
    /// is scaled by the target's aggro multiplier.
    /// </summary>
    public float CalcAggro( BattleObject target )
    {
        float dX        = Position.x - target.Position.x;
        float dY        = ( Position.y - target.Position.y ) * GameConstants.AGGRO_Y_PENALTY;
        
        float dX2       = dX * dX;
        float dY2       = dY + dY;

        int attackCount = target.m_Attackers.Count;

        if( target.m_Attackers.Contains( this ) )
        {
            attackCount --;
        }

        float aggro     = dX2 + dY2;
        aggro   += GameFormula.AggroPointByAttackers( attackCount );

        float blockAggro    = ( target.m_CanAttack ) ? 0f : GameConstants.AGGRO_CANNOT_ATTACK_PENALTY;

        aggro   += blockAggro;
        aggro   *= target.m_AggroMultiplier;

        return aggro;
    }

    /// <summary>
    /// Returns true only when m_Target changes. It returns false when no candidate qualifies or
    /// when the best one is already the target. When minDist is positive, candidates nearer than
    /// minDist are dropped first.
    /// </summary>
    public bool FindTarget( float minDist = 0f )
    {
        if( m_CanAttack == false )
        {
            return false;
        }

        int enemyOwner  = ( m_Owner == 1 ) ? 2 : 1;
        List<BattleObject>  targets     = ManagerEssential.Entity.GetBattleObjectsByOwner( enemyOwner, true );

        if( minDist > 0 )
        {
            targets.RemoveAll( obj => { return ( Vector2.Distance( Position, obj.Position ) < minDist ); } );
        }

        if( targets.Count == 0 )
        {
            return false;
        }

        int bestIdx     = -1;

        // Heroes ignore aggro. They take the nearest target strictly beyond the weapon's minimum
        // range, or, only if there is none, the nearest target of all.
        if( m_IsHero )
        {
            float minDist2  = float.MaxValue;
            for( int i = 0; i < targets.Count; ++ i )
            {
                float dist  = Vector2.Distance( Position, targets[ i ].Position );

                if( dist < minDist2 && dist > m_WeaponProfile.m_AttackRangeMin )
                {
                    minDist2    = dist;
                    bestIdx     = i;
                }
            }

            if( bestIdx == -1 )
            {
                for( int i = 0; i < targets.Count; ++ i )
                {
                    float dist  = Vector2.Distance( Position, targets[ i ].Position );

                    if( dist < minDist2 )
                    {
                        minDist2    = dist;
                        bestIdx     = i;
                    }
                }
            }
        }
        else
        {
            // Despite its name, this tracks the lowest aggro seen; the first candidate always
            // beats float.MaxValue.
            float maxAggro  = float.MaxValue;

            for( int i = 0; i < targets.Count; ++ i )
            {
                float aggro = CalcAggro( targets[ i ] );
                
                if( maxAggro > aggro )
                {
                    maxAggro    = aggro;
                    bestIdx     = i;
                }
            }
        }

        if( bestIdx < 0 )
        {
            return false;
        }

        // Switching targets withdraws the declaration from the old target before declaring on the
        // new one, so both attacker lists stay accurate.
        if( m_Target != null )
        {
            if( m_Target != targets[ bestIdx ] )
            {
                m_Target.DeclareAttack( this, false );
                m_Target    = targets[ bestIdx ];
                m_Target.DeclareAttack( this, true );

                return true;
            }
        }
        else
        {
            m_Target    = targets[ bestIdx ];
            m_Target.DeclareAttack( this, true );

            return true;
        }

        return false;
    }

    public void ApplyDamage( float amount )
    {
        // Only owner 1 gets the Defence buff: its multiplier minus one is subtracted as a flat
        // amount, and the result never drops below 1. At grade 2 the multiplier is 1.3, so a
        // 5-point hit becomes 4.7 and a 1.2-point hit becomes 1.
        if( m_Owner == 1 )
        {
            float   resistance  = Manager.Battle.GetGlobalBuff( GlobalBuffType.Defence ).GetMultiplier();
            resistance  --;

            amount  -= resistance;

            if( amount < 1 )
            {
                amount  = 1;
            }
        }

        // Hit points may go below zero here; BattleObjectState_Alive notices values under 1 and
        // moves the unit to Dying.
        m_HitPoint  -= amount;
        
        if( m_IsHero )
        {
            Manager.Battle.SetHeroUnderAttack();
        }
    }

    #endregion
}
