/*
 * Weapon data for the attack loop: the seconds to the hit and to the end of a swing, the half-open
 * attack range, a damage roll scaled by strength, and whether damage travels by projectile or
 * covers an area.
 */
using System;
using UnityEngine;


[Serializable]
public class WeaponProfile : Profile
{
    public bool     m_IsUseDeliverer;
    public bool     m_IsAreaDamage;

    public string   m_AnimationName     = "Attack";
    public float    m_DamagePoint       = 0.5F;
    public float    m_AnimationTime     = 1.0F;

    public float    m_TotalCoolTime     = 1.0F;

    public float    m_AttackRangeMin    = 6;
    public float    m_AttackRangeMax    = 12F;

    public float    m_DamageMin         = 0.9F;
    public float    m_DamageMax         = 1.1F;

    public int      m_DelivererIndex    = -1;
    public Vector2  m_LaunchPoint       = Vector2.zero;

    /// <summary>
    /// Radius of the circle that BattleObject.ExecuteSkillEffect uses for area hits, both direct
    /// and through a deliverer.
    /// </summary>
    public float    m_AreaRadius        = 3;
}
