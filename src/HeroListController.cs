/*
 * Builds a scrolling list with one HeroUpgradeBox per hero profile and keeps a badge showing how
 * many boxes are clickable. Init must run before UpdateLists, which refreshes every box and then
 * recounts.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroListController : MonoBehaviour {

    [SerializeField]
    private TweenPosition m_LabelTween;
    [SerializeField]
    private UILabel m_BadgeLabel;
    [SerializeField]
    protected GameObject m_HeroItemPrefab;
    [SerializeField]
    protected GameObject m_ScrollPanel;

	private List<HeroUpgradeBox> m_Contents = new List<HeroUpgradeBox>();

	public void Init() {
		// Nothing is cleared first, so each call to Init adds another box for every hero profile
		// key.
		foreach (int index in DataManagerEssential.Profiles.m_HeroProfileDicts.Keys) {
            GameObject hItem = NGUITools.AddChild(m_ScrollPanel, m_HeroItemPrefab);
			HeroUpgradeBox box = hItem.GetComponent<HeroUpgradeBox>();
			box.SetIndex(index);
			m_Contents.Add(box);
		}
        UIScrollView view = m_ScrollPanel.GetComponent<UIScrollView>();
        view.UpdatePosition();
        view.ResetPosition();
        view.UpdateScrollbars();
	}

    public void UpdateLists() {
        int badgeCount = 0;
		for (int i = 0; i < m_Contents.Count; i++) {
			m_Contents[i].UpdateChanges();
            // Any positive IsClickable counts as one, so the badge shows a count of boxes. The
            // label tween is hidden when that count is 0.
            badgeCount += m_Contents[i].IsClickable > 0 ? 1 : 0;
		}
        m_BadgeLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, badgeCount);
        m_LabelTween.gameObject.SetActive(badgeCount > 0);
    }
}
