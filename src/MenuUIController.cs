/*
 * Controls the in-game menu: tabbed content panels opened by top buttons, BGM and SFX volume
 * sliders, leaderboard and achievement buttons, and share buttons. Awake loads the saved volumes
 * into the sliders. OnOpen picks the battle or share widget and closes all panels, and the slider
 * callbacks write changes back to the audio manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuUIController : MonoBehaviour
{
	public const string DEFAULT_MESSAGE_KEY = "TEXT_SHARE_DEFAULT_MESSAGE";
	public const string PUZZLE_SIEGE_URL = "http://onelink.to/gc6cjy";

	[SerializeField] List<UIButton> m_TopButtons;
	[SerializeField] List<GameObject> m_Contents;

	[SerializeField] UISlider m_BGMVolumeBar;
	[SerializeField] UISlider m_SFXVolumeBar;

	[SerializeField] Texture2D m_PuzzleSiegeLogo;

	[SerializeField] UILabel m_IAPCostLabel;

	bool m_BGMInitialized;
	bool m_SFXInitilaized;

	public GameObject m_InBattleWidget;
	public GameObject m_ShareWidget;
	public GameObject m_ServerConnectMask;

	void Awake()
	{
		if (ManagerEssential.IsInitialized()==false){
			return;
		}
		// The flags stay false if Awake returns early or a slider is missing, and the change
		// handlers ignore input until they are set.
		m_BGMInitialized = false;
		m_SFXInitilaized = false;

		if (m_BGMVolumeBar != null){
			// Each slider gets its saved value before its flag is set, so a change callback raised
			// by that assignment does not write the value back.
			m_BGMVolumeBar.value = ManagerEssential.Audio.BGMVolume;
			m_BGMInitialized = true;
		}

		if (m_SFXVolumeBar != null){
			m_SFXVolumeBar.value = ManagerEssential.Audio.SFXVolume;
			m_SFXInitilaized = true;
		}
	}

	public void OnOpen()
	{
		m_InBattleWidget.SetActive(!Manager.Battle.m_IsPreparing);
		m_ShareWidget.SetActive(Manager.Battle.m_IsPreparing);
		
		for (int i=0;i<m_Contents.Count;i++){
			m_Contents[i].SetActive(false);
		}
	}

	public void OnClickTopButton()
	{
		// Top buttons and content panels are parallel lists: the pressed button's position picks
		// the panel, and a button not in the list does nothing.
		int index = m_TopButtons.FindIndex (obj => obj == UIButton.current);
		if (index >= 0) {
			m_Contents[index].SetActive (true);
		}
	}
	
	public void CloseContents()
	{
		(UIButton.current.transform.parent).gameObject.SetActive(false);
	}

	public void OnBGMVolumeChanged()
	{
		if (m_BGMInitialized ==false){
			return;
		}
		float value = UIProgressBar.current.value;
		ManagerEssential.Audio.BGMVolume = value;
	}
	
	public void OnSFXVolumeChanged()
	{
		if (m_SFXInitilaized ==false){
			return;
		}
		float value = UIProgressBar.current.value;
		ManagerEssential.Audio.SFXVolume = value;
	}
	
	public void ShowLeaderBoard()
	{
		// When not connected this only starts connecting, and the leaderboard is not shown on the
		// same tap.
		if (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
			SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(GameConstants.RUN_LEADERBOARD);

		}else{
			SA_Singleton<UM_GameServiceManager>.Instance.Connect();
		}
	}
	
	public void ShowArchievement()
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
			SA_Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
		}else{
			SA_Singleton<UM_GameServiceManager>.Instance.Connect();
		}
	}

	#region SHARE
	public void OnClickDungeonWarfare()
	{
		// Each share or link handler logs an analytics event before opening its target.
		GoogleAnalytics.Client.SendEventHit("InternalAd", "DungeonWarfare", "Steam", -1, false);
		Application.OpenURL("http://store.steampowered.com/app/355980");
	}

	public void ShareOnFacebook()
	{
		GoogleAnalytics.Client.SendEventHit("InternalAd", "PuzzleSiege", "Facebook", -1, false);
		UM_ShareUtility.FacebookShare(PUZZLE_SIEGE_URL);
	}
	
	public void ShareOnTwitter()
	{
		GoogleAnalytics.Client.SendEventHit("InternalAd", "PuzzleSiege", "Twitter", -1, false);
		// The post text is the localized default message, a line break, then the link constant,
		// with the logo texture attached.
		UM_ShareUtility.TwitterShare(Localization.Get(DEFAULT_MESSAGE_KEY) + "\n"+PUZZLE_SIEGE_URL, m_PuzzleSiegeLogo);
	}
	#endregion
}
