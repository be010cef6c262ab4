/*
 * Profile data for a hero: text indexes, sprite names, battle sprite, iron cost, unit index and a
 * stage requirement that defaults to -1.
 */
using System;
using UnityEngine;


[Serializable]
public class HeroProfile : Profile
{
    public int      m_NameTextIndex;
    public int      m_DescriptionTextIndex;
    public string   m_SpriteName;
    public string   m_ArchivementName;

    public Sprite   m_BattleSprite;

    public int      m_IronCost = 100;
    public int      m_UnitIndex = 1000;

    public int      m_RequireStageClear = -1;
}
