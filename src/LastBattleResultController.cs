/*
 * Counts up the glory and iron totals on the result panel. Show zeroes both labels and starts a
 * coroutine that animates glory to its target first and iron after it.
 */
using UnityEngine;
using System.Collections;
public class LastBattleResultController : MonoBehaviour 
{
	[SerializeField] UILabel m_GloryValueLabel;
	[SerializeField] UILabel m_IronValueLabel;

	float m_ShowGlory;
	float m_ShowIron;

	float m_TargetGlory;
	float m_TargetIron;

	public void Show(float gloryValue, float ironValue)
	{
		m_ShowGlory = 0;
		m_ShowIron = 0;
		m_TargetGlory = gloryValue;
		m_TargetIron = ironValue;
		m_GloryValueLabel.text = string.Format (GameConstants.STRING_FORMAT_RESOURCE,0);
		m_IronValueLabel.text = string.Format (GameConstants.STRING_FORMAT_RESOURCE,0);
		StartCoroutine ("StartValueChange");
	}

	IEnumerator StartValueChange()
	{
		while (m_ShowGlory<m_TargetGlory) {
			// Each frame adds a tenth of the remaining gap, but at least 0.5, clamped at the
			// target. For a target of 100 the shown value goes 10, 19, 27.1 and so on, ending in
			// half-unit steps.
			float gloryGap = (m_TargetGlory - m_ShowGlory)*0.1f;
			m_ShowGlory +=  Mathf.Max(gloryGap, 0.5f);
			if (m_ShowGlory>m_TargetGlory){
				m_ShowGlory = m_TargetGlory;
			}
			m_GloryValueLabel.text = string.Format (GameConstants.STRING_FORMAT_RESOURCE,Mathf.FloorToInt(m_ShowGlory));
			
			yield return new WaitForEndOfFrame();
		}
		
		while (m_ShowIron<m_TargetIron) {
			float ironGap = (m_TargetIron - m_ShowIron)*0.1f;
			m_ShowIron +=  Mathf.Max(ironGap, 0.5f);
			if (m_ShowIron>m_TargetIron){
				m_ShowIron = m_TargetIron;
			}
			m_IronValueLabel.text = string.Format (GameConstants.STRING_FORMAT_RESOURCE,Mathf.FloorToInt(m_ShowIron));
			
			yield return new WaitForEndOfFrame();
		}
	}

	void OnClickClose()
	{
		// Setting the shown values equal to the targets makes both loop conditions false at their
		// next check.
		m_ShowGlory = m_TargetGlory;
		m_ShowIron = m_TargetIron;
	}
}
