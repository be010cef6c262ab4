/*
 * Plays the opening sequence. Each stage pairs an animation name with a localization key, and the
 * stage's text is typed out one character every TEXT_TIME. A click first finishes the typing and
 * then advances the stage, and a click past the last stage ends the opening through the battle
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;
public class OpeningController : MonoBehaviour 
{
	const float TEXT_TIME = 0.03f;
	[SerializeField] Animation m_OpeningAnimation;
	[SerializeField] UILocalizedLabel m_OpeningTextLabel;
	[SerializeField] List<string> m_KeyLists = new List<string>();
	[SerializeField] List<string> m_AnimLists = new List<string>();
	string m_ShowText = string.Empty;
	string m_TargetText = string.Empty;
	float m_TextTimer;
	int m_TextLength;
	int m_StageCount;
	int m_CurrentStep = -1;

	public void Init()
	{
		m_StageCount = 0;

		ManagerEssential.Audio.StopBGM ();

		// play animation now
		PlayNextAnim ();
		ShowNextText ();
	}

	void PlayNextAnim()
	{
		if (m_StageCount < m_AnimLists.Count) {
			if (string.IsNullOrEmpty(m_AnimLists[m_StageCount])==false){
				// A "Pass" entry keeps the current animation running, and an empty entry stops it.
				if (m_AnimLists[m_StageCount] == "Pass"){
					
				}else{
					m_OpeningAnimation.Play(m_AnimLists[m_StageCount]);
				}
			}else{
				m_OpeningAnimation.Stop();
			}
		}
	}

	void ShowNextText()
	{
		if (m_StageCount < m_KeyLists.Count) {
			m_TextLength = 0;
			m_ShowText = string.Empty;

			m_TargetText = Localization.Get (m_KeyLists[m_StageCount]);
		}
	}

	void Update()
	{
		if (string.IsNullOrEmpty (m_TargetText) == true) {
			return;
		}

		m_TextTimer -= Time.deltaTime;
		if (m_TextTimer<0){
			m_TextTimer = TEXT_TIME;
			m_TextLength ++;

			if (m_TargetText.Length>=m_TextLength){
				m_ShowText = m_TargetText.Substring(0,m_TextLength);
				m_OpeningTextLabel.text = m_ShowText;
			}
		}
	}

	public void OnClickOpening()
	{
		// Setting the length one short of the full text lets the next Update tick reveal all of
		// it.
		if (m_TextLength<(m_TargetText.Length - 1)){
			m_TextLength = m_TargetText.Length - 1;
			return;
		}

		// The check runs before the increment. With three keys, the click on stage 2 moves to
		// stage 3, where no new text loads, and the next click ends the opening.
		if (m_StageCount >= m_KeyLists.Count) {
			Manager.Battle.OnSkipOpening();
		}
		m_StageCount ++;
		PlayNextAnim ();
		ShowNextText ();
	}
}
