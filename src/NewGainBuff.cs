/*
 * Animates a floating "+N%" gain badge that SetValue restarts. For half a second Update grows it
 * from half to full scale while it drifts upward. For the next half it shrinks and slides toward
 * the target, and after that it sits at the target with zero scale.
 */
using UnityEngine;

public class NewGainBuff : MonoBehaviour {
	
	[SerializeField]
	private UISprite m_IconSprite;
	
	[SerializeField]
	private UILabel m_ValueLabel;
	
	private Vector3 m_TargetPos;

	private float m_Timer = 0f;
	
	public void SetValue(Vector3 startPos, Vector3 targetPos, string spriteName, float value) {
		m_Timer = 0f;
		transform.localPosition = startPos;
		transform.localScale = Vector3.one * 0.5f;
		m_TargetPos = targetPos;
		m_IconSprite.spriteName = spriteName;
		// The "##0" pattern rounds away the decimals, so 12.6 shows as "+13%".
		m_ValueLabel.text = string.Format("+{0:##0}%", value);
	}

	void Update () {
		m_Timer += Time.deltaTime;

		if(m_Timer < 0.5f) {
			float scale = m_Timer * 2f;
			transform.localPosition += Vector3.up * 100f * 0.7f * Time.deltaTime;
			transform.localScale = Vector3.one * (scale * 0.5f + 0.5f);
		} else if(m_Timer < 1f) {
			float backScale = (m_Timer - 0.5f) * 0.66667f;
			transform.localScale = Vector3.one * (1f - backScale);
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_TargetPos, 400f * Time.deltaTime);
		} else {
			transform.localPosition = m_TargetPos;
			transform.localScale = Vector3.zero;
		}
	}
}
