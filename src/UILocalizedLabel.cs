/*
 * An NGUI label filled from a localization key, from a numeric index that GameFormula maps to a
 * key, or from raw text that clears the key.
 */
using UnityEngine;

[RequireComponent(typeof(UILocalize))]
public class UILocalizedLabel : UILabel
{
    public UILocalize m_Localize;

    private string m_Format;

    private object[] m_Arguments;   

    protected override void OnStart()
    {
        base.OnStart();
        m_Localize = NGUITools.AddMissingComponent<UILocalize>(gameObject);
    }

    public void ForceContent(string content)
    {
        m_Localize.key = string.Empty;
        text = content;
    }

    public void SetKey( string newKey )
    {
        if (m_Localize == null)
        {
            m_Localize = gameObject.GetComponent<UILocalize>();
        }
        // Keys missing from the loaded dictionary are ignored, leaving the key and the text
        // unchanged.
        if (Localization.dictionary.ContainsKey(newKey))
        {
            m_Localize.key = newKey;
            m_Localize.OnLocalize();
        }
    }

    public void SetKey(int intKey)
    {
        SetKey(GameFormula.GetStringKey(intKey));
    }
}
