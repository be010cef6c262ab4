/*
 * Plays the ending text as a typewriter effect. Init stops the music and loads the first localized
 * key. Update then reveals one more character of that text on each tick. Once the full text has
 * been held on screen long enough, it advances to the next key. Touching the ending closes it only
 * after every key has been passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EndingController : UnityEngine.MonoBehaviour
{
    private const float TEXT_TIME = 0.04f;
    private const float TEXT_HOLDTIME = 1.5f;

    [SerializeField]
    private UnityEngine.Animation m_EndingAnimation;

    [SerializeField]
    private UILabel m_EndingTextLabel;

    private float m_TextTimer;
    private int m_TextLength;
    private float m_TextHoldTimer;
    private int m_StageCount;
    private int m_CurrentStep = -1;

    [SerializeField]
    private List<string> m_KeyLists = new List<string>();

    [SerializeField]
    private List<string> m_AnimLists = new List<string>();

    private string m_ShowText = string.Empty;
    private string m_TargetText = string.Empty;

    public EndingController()
    {
    }

    /// <summary>
    /// Must run before any text appears, since Update does nothing while the target text is empty.
    /// </summary>
    public void Init()
    {
        this.m_StageCount = 0;
        ManagerEssential.Audio.StopBGM();
        this.m_TargetText = Localization.Get(this.m_KeyLists[this.m_StageCount]);
        this.m_EndingTextLabel.text = string.Empty;
        this.m_TextHoldTimer = 0f;
        this.m_TextTimer = 0f;
    }

    private void ShowNextText()
    {
        // Past the last key nothing changes here. Update keeps holding the final text and calling
        // ProceedNextText, which pushes the stage count further.
        if(m_StageCount < m_KeyLists.Count)
        {
            this.m_TextLength = 0;
            this.m_ShowText = string.Empty;
            this.m_TargetText = Localization.Get(m_KeyLists[m_StageCount]);
        }
    }

    private void Update()
    {
        if (string.IsNullOrEmpty(this.m_TargetText))
        {
            return;
        }
        // The timer is reset to TEXT_TIME rather than carrying over the remainder, so at most one
        // character is revealed per frame.
        this.m_TextTimer -= Time.deltaTime;
        if (this.m_TextTimer < 0f)
        {
            this.m_TextTimer = TEXT_TIME;
            this.m_TextLength++;
            if (this.m_TargetText.Length >= this.m_TextLength)
            {
                this.m_ShowText = this.m_TargetText.Substring(0, this.m_TextLength);
                this.m_EndingTextLabel.text = this.m_ShowText;
            }
            else
            {
                // Hold time grows by TEXT_TIME once per tick after the text is complete, so it
                // passes TEXT_HOLDTIME after about 38 ticks (38 × 0.04 = 1.52).
                this.m_TextHoldTimer += TEXT_TIME;
                if (this.m_TextHoldTimer > TEXT_HOLDTIME)
                {
                    this.ProceedNextText();
                    this.m_TextHoldTimer = 0f;
                }
            }
        }
    }

    /// <summary>
    /// The stage count reaches the key count only after the last text's hold, so earlier touches
    /// are ignored.
    /// </summary>
    public void OnTouchEnding()
    {
        if (this.m_StageCount >= this.m_KeyLists.Count)
        {
            Manager.Battle.OnCloseEnding();
        }
    }

    public void ProceedNextText()
    {
        this.m_StageCount++;
        this.ShowNextText();
    }
}
