/*
 * Displays and performs upgrades of one upgrade type for one gear entry. SetIndex picks the gear
 * and draws the labels, and OnClick spends through the save data and redraws on success. Update
 * polls the saved upgrade level each frame and redraws whenever it changes, so upgrades made
 * elsewhere also show up here.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearUpgradeButton : MonoBehaviour
{
    private int m_GearIndex;
    public UpgradeType m_Type;

    public bool IsAvailable
    {
        get { return DataManagerEssential.Saves.CanUpgradeGear(m_GearIndex, m_Type); }
    }

    public UILabel m_CurrentValueLabel;
    public UILabel m_NextValueLabel;
    public UILabel m_CostLabel;

    void Awake()
    {
        if(!ManagerEssential.IsInitialized())
        {
            return;
        }
    }

    public void SetIndex(int index)
    {
        m_GearIndex = index;

        UpdateForChange();
    }
    
    public void UpdateForChange()
    {
        GearProfile gearProfile = DataManagerEssential.Profiles.Gear(m_GearIndex);
        if(null == gearProfile)
        {
            return;
        }

        // Only the hit point and strength types write the current value; any other type leaves the
        // label as it was.
        switch(m_Type)
        {
            case UpgradeType.GearHitPoint:
            {
                m_CurrentValueLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.GearMaxHitPoint(m_GearIndex, 0));
            } break;
            case UpgradeType.GearStrength:
            {
                m_CurrentValueLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.GearStrength(m_GearIndex, 0));
            } break;
        }

        // The cost text gets an NGUI color tag that turns it red whenever the save data says this
        // upgrade cannot be bought now.
        string color = "";
        if(!DataManagerEssential.Saves.CanUpgradeGear(m_GearIndex, m_Type))
        {
            color = "[ff0000]";
        }
        m_CostLabel.text = string.Format(color + GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.GetUpgradeCost(m_GearIndex, m_Type));
    }

    public void OnClick()
    {
        if(DataManagerEssential.Saves.DoUpgradeGear(m_GearIndex, m_Type))
        {
            UpdateForChange();
        }
        else
        {
            Manager.Battle.ShowWarningPopup("TEXT_NOT_ENOUGH_IRON");
        }
    }

    /// <summary>
    /// Starts at -1, so the first Update always differs from the stored level and forces a redraw.
    /// </summary>
    private int m_LastGearLv = -1;
    void Update()
    {
        Dictionary<int, int> dict = DataManagerEssential.Saves.GetGearUpgradeState(m_GearIndex);

        int lv = 0;
        // If the type has no entry, the out parameter leaves lv at 0.
        dict.TryGetValue((int)m_Type, out lv);

        if(m_LastGearLv != lv)
        {
            m_LastGearLv = lv;

            UpdateForChange();
        }
    }
}
