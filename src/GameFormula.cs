/*
 * Derives upgrade costs and hero or gear stats from the upgrade levels saved in
 * DataManagerEssential and from unit profiles. Every stat method looks up the save record and adds
 * lvGap to the stored level, so a caller can preview a later level. It then reads the base value
 * and per-level bonus from the unit profile behind the hero or gear profile. A missing save record
 * yields -1 for stats and int.MaxValue for costs.
 */
using UnityEngine;
using System.Collections.Generic;
public class GameFormula
{
    static List<int> m_UpgradeCostList;


    public static int GetUpgradeCost(int index, UpgradeType type)
    {
        // The three hero upgrade types read hero saves; every other type is treated as a gear
        // upgrade keyed by gear id.
        if (type == UpgradeType.HeroConstitution || type == UpgradeType.HeroHitPoint || type == UpgradeType.HeroStrength )
        {
            int heroId = index;
            HeroSaveRecord record;
            if (DataManagerEssential.Saves.m_Heroes.TryGetValue(heroId, out record))
            {
                int lv = record.GetUpgradeLv(type);
                return UpgradeCostFormula(lv);
            }
        }
        else
        {
            int gearId = index;
            GearSaveRecord record;
            if (DataManagerEssential.Saves.m_Gears.TryGetValue(gearId, out record))
            {
                int lv = record.GetUpgradeLv(type);
                return UpgradeCostFormula(lv);
            }
        }
        return int.MaxValue;
    }

    /// <summary>
    /// Costs are cached in a static list that is extended up to lv on demand, so each level is
    /// computed once. With c = i / STEP, cost(i) = (i+1)(c+1) - STEP*(1+...+c). Levels 0 to 4 cost
    /// 1 to 5, level 5 costs 6*2-5 = 7, level 9 costs 15 and level 10 costs 11*3-15 = 18, so the
    /// increase per level grows by one every five levels.
    /// </summary>
    public static int UpgradeCostFormula(int lv)
    {
        if (m_UpgradeCostList == null)
        {
            m_UpgradeCostList = new List<int>();
        }
        if (m_UpgradeCostList.Count <= lv)
        {
            for (int i = m_UpgradeCostList.Count; i <= lv; i++)
            {
                int cycle = i / GameConstants.UPGRADE_COST_STEP;
                int upgradePoint = 0;
                for (int j = 1; j <= cycle; j++)
                {
                    upgradePoint += j;
                }
                m_UpgradeCostList.Add((i + 1) * (cycle + 1) - upgradePoint * GameConstants.UPGRADE_COST_STEP);
            }
        }
        return m_UpgradeCostList[lv];
    }

    public static float HeroMaxHitPoint(int lvGap = 0, int heroId = -1)
    {
        // A negative heroId falls back to the hero selected in Manager.Battle.
        if (heroId < 0)
        {
            heroId = Manager.Battle.SelectedHero;
        }
        int level = 0;
        HeroSaveRecord record;
        if (DataManagerEssential.Saves.m_Heroes.TryGetValue(heroId, out record))
        {
            level = record.GetUpgradeLv(UpgradeType.HeroHitPoint) + lvGap;
            HeroProfile profile = DataManagerEssential.Profiles.Hero(heroId);
            UnitProfile unitProfile = DataManagerEssential.Profiles.Unit(profile.m_UnitIndex);
            // For example, a profile with 100 max hit points and a bonus of 10, at stored level 3
            // with lvGap 1, gives 100 + 10*4 = 140.
            return unitProfile.m_HitpointMax + unitProfile.m_HitpointBonus * level;
        }
        return -1f;
    }

    public static float GearMaxHitPoint(int gearId, int lvGap = 0)
    {
        int level = 0;
        GearSaveRecord record;
        if (DataManagerEssential.Saves.m_Gears.TryGetValue(gearId, out record))
        {
            level = record.GetUpgradeLv(UpgradeType.GearHitPoint) + lvGap;
            GearProfile profile = DataManagerEssential.Profiles.Gear(gearId);
            UnitProfile unitProfile = DataManagerEssential.Profiles.Unit(profile.m_UnitIndex);
            return unitProfile.m_HitpointMax + unitProfile.m_HitpointBonus * level;
        }
        return -1f;
    }

    public static float HeroStrength(int lvGap = 0, int heroId = -1)
    {
        if (heroId < 0)
        {
            heroId = Manager.Battle.SelectedHero;
        }
        int level = 0;
        HeroSaveRecord record;
        if (DataManagerEssential.Saves.m_Heroes.TryGetValue(heroId, out record))
        {
            level = record.GetUpgradeLv(UpgradeType.HeroStrength) + lvGap;
            HeroProfile profile = DataManagerEssential.Profiles.Hero(heroId);
            UnitProfile unitProfile = DataManagerEssential.Profiles.Unit(profile.m_UnitIndex);
            return unitProfile.m_Strength + unitProfile.m_StrengthBonus * level;
        }
        return -1;
    }

    public static float GearStrength(int gearId, int lvGap = 0)
    {
        int level = 0;
        GearSaveRecord record;
        if (DataManagerEssential.Saves.m_Gears.TryGetValue(gearId, out record))
        {
            level = record.GetUpgradeLv(UpgradeType.GearStrength) + lvGap;
            GearProfile profile = DataManagerEssential.Profiles.Gear(gearId);
            UnitProfile unitProfile = DataManagerEssential.Profiles.Unit(profile.m_UnitIndex);
            return unitProfile.m_Strength + unitProfile.m_StrengthBonus * level;
        }
        return -1;
    }

    public static float HeroConstitution(int lvGap = 0, int heroId = -1)
    {
        int level;
        if (heroId < 0)
        {
            heroId = Manager.Battle.SelectedHero;
        }
        HeroSaveRecord record;
        if (DataManagerEssential.Saves.m_Heroes.TryGetValue(heroId, out record))
        {
            level = record.GetUpgradeLv(UpgradeType.HeroConstitution) + lvGap;
            HeroProfile profile = DataManagerEssential.Profiles.Hero(heroId);
            UnitProfile unitProfile = DataManagerEssential.Profiles.Unit(profile.m_UnitIndex);
            return unitProfile.m_Constitution + unitProfile.m_ConstitutionBonus * level;
        }
        return -1;
    }

    /// <summary>
    /// Regeneration is a tenth of constitution, so 50 constitution gives 5.
    /// </summary>
    public static float GetRegenValue(float con)
    {
        return con * 0.1f;
    }
    /// <summary>
    /// Aggro grows with the square of the attacker pair count, so 3 pairs give 9.
    /// </summary>
    public static float AggroPointByAttackers(int pairCount)
    {
        return pairCount * pairCount;
    }

    public static string GetStringKey(int index)
    {
        // Returns the string stored at this index in the profile key table;
        // UILocalizedLabel.SetKey then uses it as a localization key.
        return DataManagerEssential.Profiles.m_KeyDicts[index];
    }
}
