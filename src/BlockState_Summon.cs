/*
 * Turns an Army block's summon list into player battle units in waves. Each wave spawns at most
 * five units, one per lane, spaced 0.25 seconds apart. When every entry has been handled, the
 * state moves to ReadyToRemove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlockState_Summon : BlockState
{
    float m_Timer = 0.0f;
    public override void OnBegin()
    {
        m_Timer = 0.0f;
        // Works from a copy, so changes to the block's list during summoning do not affect this
        // run.
        m_SummonData = new List<SummonData> (m_Block.m_SummonData);
        m_SummonedCount = 0;
    }

    List<SummonData> m_SummonData;
    int m_SummonedCount = 0;
    public override Type OnState()
    {
        // The timer starts at 0, so the first wave spawns on the first update.
        m_Timer -= Time.deltaTime;
        if (m_Timer > 0)
            return null;
        
        m_Timer = 0.25f;
        // Slot i sends its unit to a fixed lane: 0→2, 1→4, 2→0, 3→1, 4→3. With 7 entries, the
        // first wave uses lanes 2, 4, 0, 1 and 3, the second uses lanes 2 and 4, and the state
        // then ends.
        for (int i = 0; i < 5; ++i)
        {
            //Make Army
            if (m_SummonData.Count <= m_SummonedCount)
                continue;

            SummonData _data = m_SummonData[m_SummonedCount];
            float xDirStartPosition = 2.0f;
            switch (i)
            {
                case 0: xDirStartPosition = 2.0f; break;
                case 1: xDirStartPosition = 4.0f; break;
                case 2: xDirStartPosition = 0.0f; break;
                case 3: xDirStartPosition = 1.0f; break;
                default: xDirStartPosition = 3.0f; break;
            }

            GearProfile gearProfile;
            // An entry with an unknown gear still counts as summoned but spawns nothing.
            if (DataManagerEssential.Profiles.m_GearProfileDicts.TryGetValue(_data.m_GearIndex, out gearProfile))
            {
                Dictionary<int, int> gearUpgradeState;
                gearUpgradeState = DataManagerEssential.Saves.GetGearUpgradeState(_data.m_GearIndex);
                // A missing upgrade key leaves the level at 0.
                int lvUp = 0; gearUpgradeState.TryGetValue((int)UpgradeType.Weapon, out lvUp);
                int armorUp = 0; gearUpgradeState.TryGetValue((int)UpgradeType.Armor, out armorUp);



                ManagerEssential.Entity.CreateBattleObject(
                    gearProfile.m_UnitIndex,
                    BattleOwner.Player,
                    Manager.Battle.CamCenter - GameConstants.FIELD_SUMMON_POINT,
                    xDirStartPosition,
                    lvUp,
                    armorUp);

                Manager.Battle.AddSpawnCount(1);
            }

            m_SummonedCount++;
        }

        // An empty list meets this on the first update.
        if (m_SummonData.Count <= m_SummonedCount)
            return typeof(BlockState_ReadyToRemove);

        return null;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        ManagerEssential.Entity.GetBattleObjectsByOwner(BattleOwner.Player, false);

    }
}
