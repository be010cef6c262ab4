/*
 * Flies a resource icon from a start point to a fixed counter position along a sideways bowed
 * path, then hands itself back to the puzzle board.
 */
using UnityEngine;

public class ResourceIcon : MonoBehaviour {
	
	private const float SPEED = 120f;
	
	[SerializeField]
	private UISprite m_Sprite;
	
	private Vector3 m_GloryPosition = new Vector3(372, 1680, 0);
	private Vector3 m_IronPosition = new Vector3(163, 1680, 0);
	
	private Vector3 m_Target;
	
	private Vector3 m_Center;
	private float m_TotalDistance;
	
	private bool m_Visible;
	
	/// <summary>
	/// A code of 0 sends a wheat icon to the glory position; any other code sends an ingot icon to
	/// the iron position.
	/// </summary>
	public void Init(Vector3 startPosition, int code = 0) {
		m_Center = startPosition;
		transform.localPosition = m_Center;
		
		if(code == 0) {
			m_Target = m_GloryPosition;
			m_Sprite.spriteName = "Wheat_5";
		} else {
			m_Target = m_IronPosition;
			m_Sprite.spriteName = "Ingot_5";
		}
		
		m_Sprite.MakePixelPerfect();
		m_Sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		m_Sprite.height = 120;
		
		m_TotalDistance = Vector3.Distance(startPosition, m_Target);
		
		m_Visible = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(m_Visible) {
			// 현재 거리로 원을 그리자
			float currentDistance = Vector3.Distance(m_Center, m_Target);
			float percent = currentDistance / m_TotalDistance;
			
			Vector3 v = m_Target - m_Center;
			v.Normalize();
			// percent is the share of the trip still left, measured before this frame's step, so
			// the bow is zero at both ends and peaks at 80 units halfway, where sin(π·0.5) is 1.
			v *= Mathf.Sin(Mathf.PI * percent) * 80f;
			m_Center = Vector3.MoveTowards(m_Center, m_Target, SPEED);
			
			Vector3 sinV = new Vector3(v.y, v.x, 0);
			transform.localPosition = m_Center + sinV;
			
			if(m_Center == m_Target) {
				m_Visible = false;
				Manager.Puzzle.m_PuzzleBoard.ReturnResourceIcon(this);
			}
		}
	}
}
