/*
 * Holds static auto-spawn and chaser intervals in seconds, 10 and 90 by default, plus references
 * to a cheat popup panel, an auto animation and two toggles. Its public methods are UI event
 * handlers whose shown bodies change no state.
 */
using UnityEngine;

public class ResetCheat : MonoBehaviour {

	/// <summary>
	/// Static, so every instance and other classes read the same values without a reference.
	/// </summary>
	public static float m_AutoSpawnSec = 10f;
	public static float m_AutoChaserSec = 90f;
	
	public UISpriteAnimation m_AutoAnimation;
	public GameObject m_CheatPopupPanel;
	[SerializeField] private UIToggle m_AutoSpawnToggle;
	[SerializeField] private UIToggle m_AutoChaserToggle;

	private bool m_AutoSpawnInitialized = false;

	public void OnClickCheat()
	{
	}

	public void OnClickAuto()
	{
	}

	public void OnOpenCheatMenu()
	{
	}

	public void OnCloseCheatMenu()
	{
	}

	public void SetGloryZero()
	{
	}
	public void MinusGlory()
	{
	}
	public void AddGlory100()
	{
	}
	public void AddGlory10000()
	{
	}
	
	public void SetIronZero()
	{
	}
	public void MinusIron()
	{
	}
	public void AddIron100()
	{
	}
	public void AddIron10000()
	{
	}

	public void UnlockAllStage()
	{
	}

	public void ResetAllSaveFile()
	{
	}

	public void OnSpawnToggleChanged()
	{
	}

	public void OnChaserToggleChanged()
	{
	}

	public void OnSpawnPerSecChanged()
	{
	}

	public void OnChaserSecChanged()
	{
	}

	void Start()
	{

	}

	void Update()
	{
	}
}
