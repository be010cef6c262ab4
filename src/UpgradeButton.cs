/*
 * Shows one hero stat, chosen by m_Type, together with its upgrade cost. On click it spends the
 * upgrade and refreshes the labels, or warns about glory when the upgrade fails.
 */
using UnityEngine;

public class UpgradeButton : MonoBehaviour {

	public UpgradeType m_Type;
	
	public UIButton m_Button;
	
	public UILabel m_CurrentValueLabel;
	
	public UILabel m_NextValueLabel;
	
	public UILabel m_CostLabel;
	
	// 영웅 스탯에 대한 것임
	private int m_LastHeroIndex = -1;
	
	public bool IsAvailable {
		get {
			return DataManagerEssential.Saves.CanUpgradeHero(m_LastHeroIndex, m_Type);
		}
	}
	
	void Awake() {
		if(!ManagerEssential.IsInitialized()) {
			return;
		}
	}
	
	/// <summary>
	/// Until this is called the hero index is -1, which IsAvailable and OnClick pass on as is.
	/// </summary>
	public void SetIndex(int index) {
		m_LastHeroIndex = index;
		
		UpdateForChange();
	}
	
	public void UpdateForChange() {
		switch(m_Type) {
		case UpgradeType.HeroHitPoint:
			m_CurrentValueLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.HeroMaxHitPoint(0, m_LastHeroIndex));
			break;
		case UpgradeType.HeroStrength:
			m_CurrentValueLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.HeroStrength(0, m_LastHeroIndex));
			break;
		case UpgradeType.HeroConstitution:
			// Constitution is shown as the regeneration value it yields, through a localized
			// format string.
			m_CurrentValueLabel.text = string.Format(Localization.Get(GameFormula.GetStringKey(13)), GameFormula.GetRegenValue(GameFormula.HeroConstitution(0, m_LastHeroIndex)));
			break;
		}
		
		string color = string.Empty;
		if(!DataManagerEssential.Saves.CanUpgradeHero(m_LastHeroIndex, m_Type)) {
			color = "[ff0000]";
		}
		
		// The NGUI color tag is prepended to the format string, so the whole cost turns red when
		// the upgrade is not allowed.
		m_CostLabel.text = string.Format(color + GameConstants.STRING_FORMAT_SIMPLE_NUMBER, GameFormula.GetUpgradeCost(m_LastHeroIndex, m_Type));
	}
	
	public void OnClick() {
		if(DataManagerEssential.Saves.DoUpgradeHero(m_LastHeroIndex, m_Type)) {
			UpdateForChange();
		} else {
			Manager.Battle.ShowWarningPopup("TEXT_NOT_ENOUGH_GLORY");
		}
	}
}
