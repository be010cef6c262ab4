/*
 * Keeps one save record and a dictionary of records in a single save file, each stored under its
 * own tag through ES2. Init loads whichever tagged entries exist, then AdjustSaveFileToProfile
 * fills anything still missing with empty values, so later code can rely on both being non-null.
 * Save writes both entries and sends a custom analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class SampleSaveDataAsset : ISaveDataAsset
{
    const string SAVEFILENAME = "SavefileName.save";
    const string SAMPLE_TAG = "?tag=Samples";
    const string SAMPLE_DICT_TAG = "?tag=Dicts";

    SaveRecord m_SaveRecord;

    Dictionary<int, SaveRecord> m_SaveRecordDicts;

    public void Init()
    {
        if (ES2.Exists(SAVEFILENAME))
        {
            try
            {
                if (ES2.Exists(SAVEFILENAME + SAMPLE_TAG))
                {
                    m_SaveRecord = ES2.Load<SaveRecord>(SAVEFILENAME + SAMPLE_TAG);
                }

                if (ES2.Exists(SAVEFILENAME + SAMPLE_DICT_TAG))
                {
                    m_SaveRecordDicts = ES2.LoadDictionary<int, SaveRecord>(SAVEFILENAME + SAMPLE_DICT_TAG);
                }
            }
            catch ( ES2InvalidDataException e )
            {
                // Unreadable data deletes the whole save file, and the records start over empty.
                Debug.Log(e.ToString());
				ES2.Delete(SAVEFILENAME);
                AdjustSaveFileToProfile();
            }
        }

        AdjustSaveFileToProfile();
    }

    /// <summary>
    /// Only fills fields that are null; loaded data is left as is.
    /// </summary>
    public void AdjustSaveFileToProfile()
    {
        if (m_SaveRecord == null)
        {
            m_SaveRecord = new SaveRecord();
        }
        if (m_SaveRecordDicts == null)
        {
            m_SaveRecordDicts = new Dictionary<int, SaveRecord>();
        }
    }

    public void Save()
    {
		AdjustSaveFileToProfile();

		ES2.Save<SaveRecord>(m_SaveRecord, SAVEFILENAME + SAMPLE_TAG);
		ES2.Save<int, SaveRecord>(m_SaveRecordDicts, SAVEFILENAME + SAMPLE_DICT_TAG);

		Analytics.CustomEvent("Game_Save", new Dictionary<string, object>{
			{ "GameSaved", 0 },
		});
    }
}

public class SaveRecord
{
    public int m_Index;
}
