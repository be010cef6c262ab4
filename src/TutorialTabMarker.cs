/*
 * Highlights a target block during the battle tutorial. Show places the marker, picks its arrows
 * and sets a 1.2-second deadline; Update then follows the block and times arrows and circle from
 * that deadline, hiding the marker once it passes or the block goes inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTabMarker : MonoBehaviour
{
	[SerializeField]
	private UIWidget m_SelfWidget;
	[SerializeField]
	private UISprite m_Circle;
	[SerializeField]
	private Animation m_ArrowAnimation;
	[SerializeField]
	private List<GameObject> m_Arrows;

	private float m_Timer;
	private bool m_ArrowShowing = true;
	private List<bool> m_ShowArrows;

	private NGUIBlockVisual m_TargetBlock;

	public void Show(NGUIBlockVisual targetBlock,List<bool> showArrow)
	{
		m_TargetBlock = targetBlock;
		transform.localPosition = m_TargetBlock.transform.localPosition;
		m_SelfWidget.alpha = 1f;

		m_ArrowShowing = true;
		// Relative to Show, arrows hide after 0.9 s and the circle starts filling after 0.1 s.
		m_Timer = Time.time + 1.2f;

		m_Circle.fillAmount = 0f;

		m_ShowArrows = showArrow;
		// m_Arrows needs at least showArrow.Count entries.
		for(int i=0;i<showArrow.Count;i++)
		{
			m_Arrows[i].SetActive(m_ShowArrows[i]);
		}

		m_ArrowAnimation.Play();
	}

	private void Update()
	{
		if (Manager.Battle == null) {
			return;
		}
		if (!Manager.Battle.IsInTutorial) {
			gameObject.SetActive (false);
			return;
		}

		if (m_Timer < Time.time) {
			m_SelfWidget.alpha = 0f;
			m_Circle.fillAmount = 0f;
			m_ArrowAnimation.Stop ();
		} else if (!m_TargetBlock.gameObject.activeSelf) {
			m_SelfWidget.alpha = 0f;
			m_Circle.fillAmount = 0f;
			m_ArrowAnimation.Stop ();
		} else {
			transform.localPosition = m_TargetBlock.transform.localPosition;

			if (m_ArrowShowing && m_Timer < Time.time + 0.3f) {
				for (int i = 0; i < m_ShowArrows.Count; i++) {
					m_Arrows [i].SetActive (false);
				}
				m_ArrowShowing = false;
			}

			if (m_Timer < Time.time + 1.1f) {
				// At 3 per second, the fill grows by 1 in about a third of a second.
				m_Circle.fillAmount += Time.deltaTime * 3f;
			}
		}
	}

}
