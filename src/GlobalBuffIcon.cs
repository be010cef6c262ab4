/*
 * Shows one global buff as its icon plus its bonus in percent; a multiplier of 1.25 displays as
 * "+25%".
 */
using UnityEngine;

public class GlobalBuffIcon : MonoBehaviour
{
    [SerializeField]
    private UISprite m_IconSprite;
    [SerializeField]
    private UILabel m_ValueLabel;

    public void UpdateContents(GlobalBuff buff)
    {
        float multiply = buff.GetMultiplier();

        m_IconSprite.spriteName = buff.GetSpriteName();
        m_ValueLabel.text = string.Format("+{0:##0}%", (multiply - 1f) * 100);
    }
}
