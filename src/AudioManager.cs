/*
 * Plays background music and sound effects through two AudioSources: one for music, and one shared
 * by one-shot and looping effects. Awake builds the music lookup from the inspector list and
 * restores both volumes from PlayerPrefs. The volume setters write each new value to the source
 * and to PlayerPrefs. Effect names map to clips by position in the m_AudioNames and m_AudioClips
 * lists. A per-frame counter, which Update clears, limits how often one name can sound in a single
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BGMItem
{
    public string m_Key;
    public AudioClip m_Clip;
}

public class AudioManager : MonoBehaviour
{

    /// <summary>
    /// Filled by Awake; a repeated m_Key in m_BGMItems makes Dictionary.Add throw.
    /// </summary>
    Dictionary<string, AudioClip> m_BGMDicts = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Counts the plays requested for each effect name during the current frame; it is emptied
    /// every Update.
    /// </summary>
    Dictionary<string, int> m_PlayKeys = new Dictionary<string, int>();

    public AudioSource m_BGMSource;
    public AudioSource m_AudioSource;
    public List<BGMItem> m_BGMItems;
    public List<string> m_AudioNames;
    public List<AudioClip> m_AudioClips;

    /// <summary>
    /// -1 means the volume has not yet been read from PlayerPrefs; Awake replaces it, defaulting to
    /// 1 when nothing is stored.
    /// </summary>
    float m_BGMVolume = -1;
    float m_SFXVolume = -1;

    private void Awake()
    {
        if (m_BGMDicts == null)
            m_BGMDicts = new Dictionary<string, AudioClip>();

        m_BGMDicts.Clear();

        for (int i = 0; i < m_BGMItems.Count; i++)
        {
            m_BGMDicts.Add(m_BGMItems[i].m_Key, m_BGMItems[i].m_Clip);
        }

        if (m_BGMVolume < 0)
        {
            m_BGMVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);
            m_BGMSource.volume = m_BGMVolume;
        }

        if (m_SFXVolume < 0)
        {
            m_SFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
            m_AudioSource.volume = m_SFXVolume;
        }
    }

    public float BGMVolume
    {
        get { return m_BGMVolume; }
        set 
        { 
            m_BGMVolume = value;
            m_BGMSource.volume = m_BGMVolume;
            PlayerPrefs.SetFloat("BGMVolume", m_BGMVolume);
        }
    }
    public float SFXVolume
    {
        get { return m_SFXVolume; }
        set
        {
            m_SFXVolume = value;
            m_AudioSource.volume = m_SFXVolume;
            PlayerPrefs.SetFloat("SFXVolume", m_SFXVolume);
        }
    }

    public void PlayOneShot(string audioName)
    {
        // Returns before the counter is touched, so muted calls do not count toward the per-frame
        // limit.
        if (SFXVolume == 0)
        {
            return; //	Mute
        }

        if (!m_PlayKeys.ContainsKey(audioName))
        {
            m_PlayKeys.Add(audioName, 0);
        }

        int count = m_PlayKeys[audioName];

        // Only the first five calls for a name in one frame play: counts 0 to 4 pass, so a sixth
        // call in that frame is counted but silent.
        if (count < 5)
        {
            // The matched position indexes m_AudioClips, so both lists must stay in the same
            // order.
            int index = m_AudioNames.FindIndex(obj => obj == audioName);

            if (index >= 0)
                m_AudioSource.PlayOneShot(m_AudioClips[index]);
            else
                Debug.Log(string.Format("There is no Audio {0}", audioName));
        }

        m_PlayKeys[audioName]++;
    }

    public void PlayLoop(string audioName)
    {
        int index = m_AudioNames.FindIndex(obj => obj == audioName);
        if (index >= 0)
        {
            m_AudioSource.Stop();
            // Loops share m_AudioSource with one-shots. PlayOneShot leaves the loop playing.
            m_AudioSource.loop = true;
            m_AudioSource.clip = m_AudioClips[index];
            m_AudioSource.Play();
        }
        else
        {
            Debug.Log(string.Format("There is no Audio {0}", audioName));
        }
    }

    /// <summary>
    /// A key not in the music lookup is ignored, and the current track keeps playing.
    /// </summary>
    public void StartBGM(string bgmKey)
    {
        AudioClip bgmClip;
        if (m_BGMDicts.TryGetValue(bgmKey, out bgmClip))
        {
            m_BGMSource.Stop();
            m_BGMSource.clip = bgmClip;
            m_BGMSource.Play();
        }
    }

    public void StopBGM()
    {
        m_BGMSource.Stop();
    }
    
    /// <summary>
    /// Sets the pitch on the shared effects source, so it applies to the loop and to later
    /// one-shots until set again.
    /// </summary>
    public void ChangePitch(float targetPitch = 1f)
    {
        m_AudioSource.pitch = targetPitch;
    }

    public void StopClip()
    {
        m_AudioSource.Stop();
    }

    public void Update()
    {
        m_PlayKeys.Clear();
    }

}
