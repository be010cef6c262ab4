/*
 * Runs the in-battle HUD: hero portrait and HP bar, run-distance meter, global buff icons, timed
 * popups and the hero-death hole effect. m_PopupObjects and m_PopupTimers are parallel lists, and
 * slots 0 to 3 are used by the point-reached, point-victory, boss-appear and boss-victory popups.
 * Each Start* method shows its popup and sets its timer to 2 seconds, and Update counts the timer
 * down and hides the popup. Prepare resets the HUD before a run and StartBattle shows it. The
 * death effect shrinks a hole sprite each frame and then asks the battle manager to show the
 * result.
 */
using UnityEngine;
using System.Collections.Generic;

public class InBattleUIController : MonoBehaviour 
{
	[SerializeField] GameObject m_PointReachedWidget;
	[SerializeField] UILabel m_PointReachedLabel;
	[SerializeField] GameObject m_PointVictoryWidget;
	[SerializeField] UILabel m_PointVictoryNameLabel;
	[SerializeField] UILabel m_PointVictoryRewardLabel;

	[SerializeField] GameObject m_BlockBossAppearWidget;
	[SerializeField] GameObject m_BlockBossVictoryWidget;
	[SerializeField] NewGainBuff m_NewGainBuff;
	[SerializeField] UISprite m_BlockBossVictoryBuff;
	[SerializeField] UILabel m_BlockBossRewardLabel;

	[SerializeField] UISprite m_HeroPortraitSprite;
	[SerializeField] UIProgressBar m_HeroHpBar;
	[SerializeField] UIProgressBar m_FactionPowerBar;
	[SerializeField] GameObject m_BuffIconPrefab;

	[SerializeField] UILabel m_RunMeterLabel;

	[SerializeField] GameObject m_SpotNameWidget;
	[SerializeField] UILocalizedLabel m_SpotNameLabel;

	[SerializeField] UILabel m_FPSLabel;

	[SerializeField] GameObject m_HeroDeathCinematic;
	[SerializeField] UISprite m_HeroHole;

	[SerializeField] GameObject m_InBattleUI;

	[SerializeField] UIGrid m_BuffGrids;

	[SerializeField] UILabel m_EarnIronLabel;
	[SerializeField] UILabel m_EarnGloryLabel;

	[SerializeField] UISpriteAnimation m_SelectedHeroAnim;

	[SerializeField] UIGrid m_GlobalBuffGrid;
	[SerializeField] List<GlobalBuffIcon> m_GlobalBuffIcons;

	/// <summary>
	/// Holds one countdown in seconds for each entry of m_PopupObjects; a value at or below zero
	/// means that popup is idle.
	/// </summary>
	List<float> m_PopupTimers = new List<float>();
	[SerializeField] List<GameObject> m_PopupObjects = new List<GameObject>();

	/// <summary>
	/// Indices into the profile string table for the format strings of the point-reached and
	/// point-victory popups.
	/// </summary>
	const int m_MapPointAlertFormatIndex = 50;
	const int m_MapPointVictoryFormatIndex = 63;

	const int HeroHoleSizeTarget = 486;
	const int HeroHoleLargeSize = 1920;
	/// <summary>
	/// Current hole sprite size. StartHeroDeathCinematic sets it to HeroHoleLargeSize, and 0 marks
	/// the effect as idle.
	/// </summary>
	float m_HeroHoleSize;
	float m_HeroHoleTimer;

	int m_FrameCount;
	float m_DeltaTime;

	void Start()
	{
		// Pads the timer list with zeros so each popup slot has a timer; extra timers are not
		// removed.
		while(m_PopupTimers.Count<m_PopupObjects.Count){
			m_PopupTimers.Add(0);
		}

		m_FPSLabel.gameObject.SetActive(false);
	}

	public void Prepare()
	{
		UpdateHeroPortrait();
		m_RunMeterLabel.text = "0m";
		ShowSpotName(false);
		m_PointReachedWidget.SetActive(false);
		m_HeroHpBar.value = 1.0f;

		// The HUD stays hidden until StartBattle.
		m_InBattleUI.SetActive(false);

		for (int i=0;i<m_PopupTimers.Count;i++){
			m_PopupTimers[i] = 0;
			m_PopupObjects[i].SetActive(false);
		}
	}

	public void StartBattle()
	{
		m_InBattleUI.SetActive(true);

		// Icon i is paired with GlobalBuffType i by cast, so the icon list must follow the enum
		// order. An icon is hidden when its multiplier is exactly 1.
		for (int i=0;i<m_GlobalBuffIcons.Count;i++){
			GlobalBuff globalBuff = Manager.Battle.GetGlobalBuff((GlobalBuffType)i);
			float mult = globalBuff.GetMultiplier ();
			m_GlobalBuffIcons [i].gameObject.SetActive (mult != 1f);
			m_GlobalBuffIcons[i].UpdateContents(globalBuff);
		}
	}

	void Update()
	{
		if(Manager.Battle==null){
			return;
		}
		if (Manager.Battle.CanBattleProgress==true){
			UpdateHeroHPBar();
			SetRunMeterLabel(DataManagerEssential.Saves.m_BattleResult.ShowMeter);

			// Popup countdowns pause while the battle cannot progress, so popups stay on screen
			// through such pauses.
			for (int i=0;i<m_PopupTimers.Count;i++){
				if (m_PopupTimers[i]>0){
					m_PopupTimers[i] -= Time.deltaTime;
					if (m_PopupTimers[i]<=0){
						m_PopupObjects[i].SetActive (false);
					}
				}
			}
		}

		// The shrink step is 2% of the remaining gap, rounded up, once per frame and not scaled by
		// deltaTime. From 1920 the first step is ceil(1434 * 0.02) = 29, which gives 1891. Once
		// the size drops below 487 it snaps to 486.
		if (m_HeroHoleSize>HeroHoleSizeTarget){
			float gap = (m_HeroHoleSize-HeroHoleSizeTarget)*0.02f;
			m_HeroHoleSize -= Mathf.CeilToInt(gap);
			if (m_HeroHoleSize<(HeroHoleSizeTarget+1)){
				m_HeroHoleSize = HeroHoleSizeTarget;
			}
			int holeSize = Mathf.CeilToInt(m_HeroHoleSize);
			m_HeroHole.width = holeSize;
			m_HeroHole.height = holeSize;
		}
		// After reaching the target the hole waits just over one second. It then resets the size
		// to 0 so this branch runs only once, hides the effect and requests the result screen.
		if (m_HeroHoleSize == HeroHoleSizeTarget){
			m_HeroHoleTimer += Time.deltaTime;
			if (m_HeroHoleTimer>1){
				m_HeroHoleSize = 0;
				m_HeroDeathCinematic.SetActive(false);
				
				Manager.Battle.SetShowResult();
			}
		}
	}

	public void ShowSpotName(bool toShow, int strKey=-1)
	{
		m_SpotNameWidget.SetActive(toShow);
		// Only keys above zero set the label, while StartPointReachedCinematic rejects only
		// negative keys. The default of -1 therefore toggles the widget without a popup.
		if (strKey>0){
			m_SpotNameLabel.SetKey(strKey);
		}

		if (toShow==true){
			StartPointReachedCinematic(strKey);
		}else{
			m_PointReachedWidget.SetActive(toShow);
		}
	}

	public void ShowSpotName(bool toShow, string content)
	{
		m_SpotNameWidget.SetActive(toShow);
		// With null or empty content only the spot-name widget is toggled, and the point-reached
		// widget is left as it was.
		if (string.IsNullOrEmpty(content)==false){
			m_SpotNameLabel.ForceContent(content);

			if (toShow==true){
				StartPointReachedCinematic(content);
			}else{
				m_PointReachedWidget.SetActive(toShow);
			}
		}
	}

	public void StartPointReachedCinematic(int strKey)
	{
		if (strKey<0){
			return;
		}

		m_PopupObjects[0].SetActive(true);
		m_PopupTimers[0] = 2;
		// The label fills the point-reached format string with the spot name looked up in the same
		// string table.
		m_PointReachedLabel.text = string.Format(DataManagerEssential.Profiles.GetString (m_MapPointAlertFormatIndex),DataManagerEssential.Profiles.GetString (strKey));
	}

	public void StartPointReachedCinematic(string content)
	{
		if (string.IsNullOrEmpty(content)==true){
			return;
		}
		
		m_PopupObjects[0].SetActive(true);
		m_PopupTimers[0] = 2;
		m_PointReachedLabel.text = string.Format(DataManagerEssential.Profiles.GetString (m_MapPointAlertFormatIndex),content);
	}

	public void StartPointVictoryCinematic(int strKey, int reward)
	{
		if (strKey<0){
			return;
		}
		m_PopupObjects[1].SetActive(true);
		m_PopupTimers[1] = 2;
		m_PointVictoryNameLabel.text = string.Format(DataManagerEssential.Profiles.GetString (m_MapPointVictoryFormatIndex),DataManagerEssential.Profiles.GetString (strKey));
		m_PointVictoryRewardLabel.text = string.Format (GameConstants.STRING_FORMAT_SIMPLE_NUMBER,reward);
	}

	public void StartPointVictoryCinematic(string infiniteName, int reward)
	{
		m_PopupObjects[1].SetActive(true);
		m_PopupTimers[1] = 2;
		m_PointVictoryNameLabel.text = string.Format(DataManagerEssential.Profiles.GetString (m_MapPointVictoryFormatIndex),infiniteName);
		m_PointVictoryRewardLabel.text = string.Format (GameConstants.STRING_FORMAT_SIMPLE_NUMBER,reward);
	}

	public void StartBlockBossAppearCinematic()
	{
		m_PopupObjects[2].SetActive(true);
		m_PopupTimers[2] = 2;
	}

	public void StartBlockBossVictoryCinematic(Vector3 startPos, GlobalBuffType type)
	{
		// The margin of the gained buff, times 100, is passed to m_NewGainBuff with the buff's
		// sprite. The animation flies from startPos to the icon for that buff type, or to the
		// first icon if none matches.
		GlobalBuff globalBuff = Manager.Battle.GetGlobalBuff (type);
		float mult = globalBuff.GetMargin ();
		Transform gainIconTransform = m_GlobalBuffIcons[0].transform;
		Vector3 targetPos = Vector3.zero;

		m_PopupObjects[3].SetActive(true);
		m_PopupTimers[3] = 2;

		for (int i=0;i<m_GlobalBuffIcons.Count;i++){
			GlobalBuff iconBuff = Manager.Battle.GetGlobalBuff ((GlobalBuffType)i);
			float mult2 = iconBuff.GetMultiplier ();

			if (mult2 == 1f) {
				m_GlobalBuffIcons [i].gameObject.SetActive (false);
			}else{
				m_GlobalBuffIcons [i].gameObject.SetActive (true);
			}

			m_GlobalBuffIcons[i].UpdateContents(iconBuff);
			if (iconBuff.m_Type == type){
				gainIconTransform = m_GlobalBuffIcons[i].transform;
			}
		}
		// The grid is repositioned before the icon position is read, so the target reflects icons
		// shown or hidden in this call.
		m_GlobalBuffGrid.Reposition();

		targetPos.x = -480 + gainIconTransform.localPosition.x;
		targetPos.y = 522 + 1;

		m_NewGainBuff.SetValue(startPos,targetPos,globalBuff.GetSpriteName(), mult*100);
	}

	public void StartHeroDeathCinematic(Vector3 posGap)
	{
		// posGap places the hole. The size starts at HeroHoleLargeSize and Update shrinks it
		// toward HeroHoleSizeTarget.
		m_HeroHole.transform.localPosition = posGap;
		m_HeroDeathCinematic.SetActive(true);
		m_HeroHoleSize = HeroHoleLargeSize;
		m_HeroHoleTimer = 0;
	}

	public void SetRunMeterLabel(float amount)
	{
		m_RunMeterLabel.text = string.Format(GameConstants.STRING_FORMAT_PROGRESS_METER,amount);
	}

	public void UpdateHeroPortrait()
	{
		int usedHero = Manager.Battle.SelectedHero;
		HeroProfile heroProfile;
		if (DataManagerEssential.Profiles.m_HeroProfileDicts.TryGetValue (usedHero, out heroProfile)==true){
			UnitProfile unitProfile = DataManagerEssential.Profiles.Unit (heroProfile.m_UnitIndex);
			// The portrait uses the unit's sprite name with "1" appended, and the animation plays
			// frames whose names start with that sprite name. An unknown hero leaves both
			// unchanged.
			m_HeroPortraitSprite.spriteName = unitProfile.m_SpriteName+"1";
			m_SelectedHeroAnim.namePrefix = unitProfile.m_SpriteName;
			m_HeroPortraitSprite.MakePixelPerfect();
			m_SelectedHeroAnim.Play();
		}
	}

	public void UpdateEarningResourceLabels()
	{
		m_EarnGloryLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE,Manager.Battle.Glory);
		m_EarnIronLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE,Manager.Battle.Iron);
	}

	public void UpdateHeroHPBar()
	{
		// With no hero the bar keeps its last value, which is 1 after Prepare.
		if (Manager.Battle.m_MyHero==null){
			return;
		}
		m_HeroHpBar.value = Manager.Battle.m_MyHero.m_HitPoint / Manager.Battle.m_MyHero.m_MaxHitPoint;
	}
}
