/*
 * Profile data for a unit type: on-board prefab, base stats with matching bonus values, move
 * speed, enemy budget, attack ability, colour tint options, aggro multiplier and default weapon.
 */
using System;
using UnityEngine;


[Serializable]
public class UnitProfile : Profile
{
    public bool         m_IsBuilding;               // Is Building?
    public GameObject   m_OnBoardPrefab;            // In-Game Visual

    public string       m_SpriteName;

    /// <summary>
    /// Each stat comes as a base value paired with a bonus value.
    /// </summary>
    public float        m_HitpointMax       = 100;
    public float        m_HitpointBonus     = 10;

    public float        m_Strength          = 10;
    public float        m_StrengthBonus     = 3;

    public float        m_Constitution      = 10;
    public float        m_ConstitutionBonus = 3;

    public float        m_MoveSpeed         = 4;

    public int          m_EnemyBudget       = -1;   // Enemy Budget 

    public bool         m_CanAttack         = true;
    public bool         m_ColorRandomVariation  = true;
    public Color        m_ForceTintColor    = Color.white;

    public float        m_AggroMultiplier       = 1;
    public int          m_DefaultWeaponIndex    = 1;
}
