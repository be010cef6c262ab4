/*
 * Static access point to the profile data and the save data, which Init creates together. The
 * Profiles and Saves getters fetch them lazily, calling DataManager.Init while their field is
 * still null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataManagerEssential
{
    protected static ProfileDataAssetEssential m_ProfileAssets;
    protected static ISaveDataAsset m_SaveAssets;

    public static ProfileDataAsset Profiles
    {
        get
        {
            if (m_ProfileAssets == null)
            {
                DataManager.Init();
                // The as cast yields null if the loaded asset is not a ProfileDataAsset.
                return m_ProfileAssets as ProfileDataAsset;
            }
            else
            {
                return m_ProfileAssets as ProfileDataAsset;
            }
        }
    }

    public static SaveDataAsset Saves
    {
        get
        {
            if (m_SaveAssets == null)
            {
                DataManager.Init();
            }
            return m_SaveAssets as SaveDataAsset;
        }
    }

    /// <summary>
    /// Replaces the save data with a fresh SaveDataAsset without calling its Init.
    /// </summary>
    public static void CrearSaveAsset()
    {
        m_SaveAssets = new SaveDataAsset();
    }

    /// <summary>
    /// Returns one more than the largest key, counting from 0: keys {3, 7} give 8, and an empty
    /// collection gives 1.
    /// </summary>
    public static int GetNewKey<T>(Dictionary<int, T>.KeyCollection key)
    {
        int[] keys = new int[key.Count];
        key.CopyTo(keys, 0);

        int maxKey = 0;
        for (int i = 0; i < keys.Length; i++)
        {
            maxKey = Mathf.Max(maxKey, keys[i]);
        }
        maxKey++;

        return maxKey;
    }

    public static void Init()
    {
        m_ProfileAssets = ProfileDataAssetEssential.Current();
        m_SaveAssets = new SaveDataAsset();

        m_SaveAssets.Init();
    }

    public void Save()
    {
        m_SaveAssets.Save();
    }
}
