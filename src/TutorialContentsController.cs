/*
 * Fills a tutorial page with icon sprites, optional block overlays and a localized description.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialContentsController : MonoBehaviour
{
    [SerializeField]
    private List<UISprite> m_ChangeIcons;
    [SerializeField]
    private List<UISprite> m_InterIcons;

    [SerializeField]
    private List<GameObject> m_BlockSprite;

    [SerializeField]
    private UILocalizedLabel m_Descriptions;

    public int m_ContentsIndex = 2;

    /// <summary>
    /// Only indices present in both lists are applied; icon sprites past the end of icons keep
    /// their previous sprite.
    /// </summary>
    public void SetContents(List<string> icons, int descKey)
    {
        for(int i = 0; i < m_ChangeIcons.Count; i++)
        {
            if((icons.Count) > i) m_ChangeIcons[i].spriteName = icons[i];
        }

        m_Descriptions.SetKey(descKey);
    }

    /// <summary>
    /// Like the other overload, but it also resizes each icon to its sprite and toggles the block
    /// overlay at each index showBlock covers. Within the range of m_ChangeIcons, m_BlockSprite
    /// must be at least as long as showBlock.
    /// </summary>
    public void SetContents(List<string> icons, List<bool> showBlock, string descKey)
    {
        for(int i = 0; i < m_ChangeIcons.Count; i++)
        {
            if((icons.Count) > i) { m_ChangeIcons[i].spriteName = icons[i]; m_ChangeIcons[i].MakePixelPerfect(); }
            if((showBlock.Count) > i) m_BlockSprite[i].SetActive(showBlock[i]);
        }
        
        m_Descriptions.SetKey(descKey);
    }
}
