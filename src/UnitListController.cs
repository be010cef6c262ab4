/*
 * Builds a scrolling list with one upgrade box per gear profile and keeps a badge counting how
 * many actions are available across all boxes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitListController : MonoBehaviour
{
    [SerializeField]
    private TweenPosition m_LabelTween;
    [SerializeField]
    private UILabel m_BadgeLabel;

    [SerializeField]
    protected GameObject m_UnitItemPrefab;
    [SerializeField]
    protected GameObject m_ScrollPanel;

    private List<UnitUpgradeBox> m_Contents = new List<UnitUpgradeBox>();

    public void Init()
    {
        m_Contents.Clear();

        // Creates one box per key in the gear profile dictionary and passes that key to the box as
        // its index.
        foreach(int idx in DataManagerEssential.Profiles.m_GearProfileDicts.Keys)
        {
            GameObject go = NGUITools.AddChild(m_ScrollPanel, m_UnitItemPrefab);
            UnitUpgradeBox script = go.GetComponent<UnitUpgradeBox>();
            script.SetIndex(idx);

            m_Contents.Add(script);
        }

        m_ScrollPanel.GetComponent<UIScrollView>().UpdatePosition();
        m_ScrollPanel.GetComponent<UIScrollView>().ResetPosition();
        m_ScrollPanel.GetComponent<UIScrollView>().UpdateScrollbars();
    }

    /// <summary>
    /// Refreshes every box and sums their IsClickable counts. The badge label shows the total, and
    /// its tweened object is shown only while the total is above zero.
    /// </summary>
    public void UpdateLists()
    {
        int enableCount = 0;
        for(int i = 0; i < m_Contents.Count; i++)
        {
            m_Contents[i].UpdateChanges();
            enableCount += m_Contents[i].IsClickable;
        }

        m_BadgeLabel.text = string.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, enableCount);
        m_LabelTween.gameObject.SetActive(enableCount > 0);
    }
}
