/*
 * Init loads the current profile asset and creates and initialises a fresh save asset; it has to
 * run before either is read.
 */
using UnityEngine;


public class DataManager : DataManagerEssential
{
    #region Data Function

    #region Common

    public static void Init()
    {
        m_ProfileAssets = ProfileDataAsset.Current();

        m_SaveAssets    = new SaveDataAsset();
        m_SaveAssets.Init();
    }
    #endregion

    #endregion
}
