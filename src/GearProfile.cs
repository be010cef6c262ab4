/*
 * Profile data for a gear item: text indexes, sprite and achievement names, a unit index and an
 * iron cost.
 */
using System;
using UnityEngine;


[Serializable]
public class GearProfile : Profile
{
    public int      m_NameTextIndex;
    public int      m_DescriptionTextIndex;
    public string   m_SpriteName;
    public string   m_ArchivementName;

    public int      m_UnitIndex;
    public int      m_IronCost = 100;
}
