// Stand-in for NGUI's Localization and UILocalize: the text table read from Resources/Localization.csv, and labels that show its entries.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The text table. Localization.csv's header "KEY,English,Korean,..." names the languages; every
/// other row is a key and its text in each language. Loaded on first use.
/// </summary>
public static class Localization
{
    static Dictionary<string, string[]> mDictionary;
    static string[] mLanguages;
    static string mLanguage;
    static int mLanguageIndex;

    /// <summary>Key -> text per language (in knownLanguages order). Others may add entries.</summary>
    public static Dictionary<string, string[]> dictionary
    {
        get
        {
            Load();
            return mDictionary;
        }
    }

    /// <summary>The languages of the table's header, or null when there is no table.</summary>
    public static string[] knownLanguages
    {
        get
        {
            Load();
            return mLanguages;
        }
    }

    /// <summary>The language in use (the first known one until set). Setting it relocalizes: every active object gets the OnLocalize message.</summary>
    public static string language
    {
        get
        {
            Load();
            if (mLanguage == null && mLanguages != null && mLanguages.Length > 0)
            {
                return mLanguages[0];
            }
            return mLanguage;
        }
        set
        {
            Load();
            mLanguage = value;
            mLanguageIndex = mLanguages == null ? 0 : Math.Max(0, Array.IndexOf(mLanguages, value));
            HashSet<GameObject> notified = new HashSet<GameObject>();
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                GameObject go = behaviour.gameObject;
                if (go.activeInHierarchy && notified.Add(go))
                {
                    go.SendMessage("OnLocalize", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>The key's text in the current language, else in the first language; the key itself when the table has no such key.</summary>
    public static string Get(string key)
    {
        string[] values;
        if (key == null || !dictionary.TryGetValue(key, out values))
        {
            return key;
        }
        if (mLanguageIndex < values.Length && !string.IsNullOrEmpty(values[mLanguageIndex]))
        {
            return values[mLanguageIndex];
        }
        return values.Length > 0 ? values[0] : key;
    }

    /// <summary>Forgets the table and the language, so the next use loads Localization.csv again (for hosts and tests).</summary>
    public static void Reset()
    {
        mDictionary = null;
        mLanguages = null;
        mLanguage = null;
        mLanguageIndex = 0;
    }

    static void Load()
    {
        if (mDictionary != null)
        {
            return;
        }
        mDictionary = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            return;
        }
        List<List<string>> rows = ParseCsv(asset.text);
        if (rows.Count == 0)
        {
            return;
        }
        mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
        for (int i = 1; i < rows.Count; i++)
        {
            List<string> row = rows[i];
            if (row.Count < 2 || string.IsNullOrEmpty(row[0]))
            {
                continue;
            }
            mDictionary[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
        }
    }

    /// <summary>RFC 4180 style: fields split by commas, quoted fields may hold commas, line breaks and "" for a quote.</summary>
    static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                row.Add(field.ToString());
                field.Clear();
                if (row.Count > 1 || row[0].Length > 0)
                {
                    rows.Add(row);
                }
                row = new List<string>();
            }
            else
            {
                field.Append(c);
            }
        }
        row.Add(field.ToString());
        if (row.Count > 1 || row[0].Length > 0)
        {
            rows.Add(row);
        }
        return rows;
    }
}

/// <summary>Shows the text of key on the UILabel of its object, at Start and on every OnLocalize.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;

    void Start()
    {
        OnLocalize();
    }

    public void OnLocalize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key))
        {
            label.text = Localization.Get(key);
        }
    }
}
