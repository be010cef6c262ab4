/*
 * Holds the game's profile lists, loaded as a Resources asset, and builds index-keyed lookups and
 * localized string tables from them. Current loads the asset in play mode and runs Init. Init
 * turns each list into a dictionary keyed by m_Index and fills three language tables from the
 * string profiles; in play mode it also registers each string with Localization.dictionary.
 * GetString reads those tables for the current country code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileDataAssetEssential : ScriptableObject
{
    protected const string m_ResourcesPath = "Assets/Resources/";
    protected const string m_EditorAssetPath = "Assets/Resources/ProfileData.asset";
    /// <summary>
    /// Path passed to Resources.Load: relative to a Resources folder and given without a file
    /// extension.
    /// </summary>
    protected const string m_RuntimeAssetPath = "ProfileData";

    public static ProfileDataAssetEssential m_Current;

    public List<AudioProfile> m_AudioProfiles = new List<AudioProfile>();
    public Dictionary<int, AudioProfile> m_AudioDicts = new Dictionary<int, AudioProfile>();

    public List<Profile> m_SampleProfiles;
    public Dictionary<int, Profile> m_SampleProfileDicts;
	public List<StringProfile> m_StringProfiles = new List<StringProfile>();
	public Dictionary<int, StringProfile> m_StringProfileDicts;
	public Dictionary<int, string> m_KeyDicts = new Dictionary<int, string>();
	public Dictionary<int, Dictionary<int, string>> m_LocalizedStringDictionary;

    /// <summary>
    /// When several entries share an m_Index, the first one in the list is kept and the rest are
    /// skipped.
    /// </summary>
    public void BuildDicts<T>(List<T> list, out Dictionary<int, T> dict) where T : Profile
    {
        dict = new Dictionary<int, T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (!dict.ContainsKey(list[i].m_Index))
            {
                dict.Add(list[i].m_Index, list[i]);
            }
        }
    }

    public virtual void Init()
    {
		BuildDicts(m_SampleProfiles, out m_SampleProfileDicts);

		BuildDicts(m_AudioProfiles, out m_AudioDicts);
		BuildDicts(m_StringProfiles, out m_StringProfileDicts);

		if (m_LocalizedStringDictionary == null)
			m_LocalizedStringDictionary = new Dictionary<int, Dictionary<int, string>>();

		m_LocalizedStringDictionary.Clear();
		// Table keys 0, 1 and 2 hold English, Korean and Japanese text in that order, matching the
		// order of the values array below.
		m_LocalizedStringDictionary.Add(0, new Dictionary<int, string>());
		m_LocalizedStringDictionary.Add(1, new Dictionary<int, string>());
		m_LocalizedStringDictionary.Add(2, new Dictionary<int, string>());

		for (int i = 0; i < m_StringProfiles.Count; i++)
		{
			StringProfile tempProfile = m_StringProfiles [i];
			string key = string.Format (GameConstants.STRING_FORMAT_LOCALIZATION_KEY, tempProfile.m_Index);
			string[] values = new string[] { tempProfile.m_English, tempProfile.m_Korean, tempProfile.m_Japanese };

			// In play mode, Localization.dictionary keeps the first values added for a key, while
			// m_KeyDicts is overwritten with the latest key for each index.
			if (Application.isPlaying)
			{
				if (!Localization.dictionary.ContainsKey (key))
				{
					Localization.dictionary.Add (key, values);
				}
				if (!m_KeyDicts.ContainsKey (tempProfile.m_Index))
				{
					m_KeyDicts.Add (tempProfile.m_Index, key);
				}
				else
				{
					m_KeyDicts [tempProfile.m_Index] = key;
				}
			}
			// 로컬라이징하면 꼭 넣어줘야 한다.
			if (!m_LocalizedStringDictionary[0].ContainsKey(m_StringProfiles[i].m_Index))
			{
				m_LocalizedStringDictionary[0].Add(m_StringProfiles[i].m_Index, m_StringProfiles[i].m_English);
			}
			if (!m_LocalizedStringDictionary[1].ContainsKey(m_StringProfiles[i].m_Index))
			{
				m_LocalizedStringDictionary[1].Add(m_StringProfiles[i].m_Index, m_StringProfiles[i].m_Korean);
			}
			if (!m_LocalizedStringDictionary[2].ContainsKey(m_StringProfiles[i].m_Index))
			{
				m_LocalizedStringDictionary[2].Add(m_StringProfiles[i].m_Index, m_StringProfiles[i].m_Japanese);
			}
		}
    }

	/// <summary>
	/// Looks first in the table for ManagerEssential.CountryCode, then in the table for
	/// CountryCode.English; if neither has the index it returns a placeholder, e.g. index 42 gives
	/// "Unknown_String42".
	/// </summary>
	public string GetString(int index)
	{
		string tempstr;
		if (m_LocalizedStringDictionary[ManagerEssential.CountryCode].TryGetValue(index, out tempstr))
		{
			return tempstr;
		}
		if (m_LocalizedStringDictionary[(int)CountryCode.English].TryGetValue(index, out tempstr))
		{
			return tempstr;
		}
		return "Unknown_String" + index;
	}

    /// <summary>
    /// In play mode, every call reloads the asset and reruns Init; outside play mode it returns
    /// whatever m_Current already holds.
    /// </summary>
    public static ProfileDataAssetEssential Current()
    {
        if (Application.isPlaying)
        {
            m_Current = Resources.Load<ProfileDataAssetEssential>(m_RuntimeAssetPath);
            m_Current.Init();
        }
        return m_Current;
    }
}

[Serializable]
public class Profile
{
    public int m_Index;
    public string m_Name;
    public GameObject m_Prefab;
}

[Serializable]
public class AudioProfile : Profile
{
    public AudioClip m_Clip;
}
[Serializable]
public class StringProfile : Profile
{
    public string m_Korean;
    public string m_English;
    public string m_Japanese;
}
