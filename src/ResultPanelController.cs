/*
 * Runs the end-of-battle result panel as a step machine driven from Update. Show resets the
 * counters, clears the boss row and starts a coroutine that adds one DeadBossIcon every 0.25
 * seconds. Step 0 counts up the distance, 1 counts up iron and wheat, 2 waits for the reward to be
 * doubled, 3 waits briefly after any ad closes, 4 counts up to the doubled amounts, and 5 is
 * finished. A click skips ahead from steps 0, 1 and 4, and UpdateResult snaps skipped counts to
 * their targets on the next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultPanelController : MonoBehaviour
{
    /// <summary>
    /// Fraction of the remaining gap added per frame, with a minimum of 1. Counting from 0 to 1000
    /// first adds 20; once the gap is below 50, it adds 1 per frame.
    /// </summary>
    const float NUMBER_SPEED = 0.02f;

    private BattleResult m_Result = null;

    [SerializeField]
    private GameObject m_BossScrollPanel;
    [SerializeField]
    private GameObject m_BossIconPrefab;
    [SerializeField]
    private GameObject m_PosAnchorPrefab;

    [SerializeField]
    private UILabel m_Distances;
    [SerializeField]
    private UILabel m_MaxArmyLabel;

    [SerializeField]
    private UILabel m_InitialIronLabel;
    [SerializeField]
    private UILabel m_InitialWheatLabel;
    
    [SerializeField]
    private GameObject m_DistanceContents;
    [SerializeField]
    private GameObject m_ResourcesContents;
    [SerializeField]
    private GameObject m_ButtonsContents;
    public UIWidget m_WatchAdButtons;
    public UIWidget m_DoubledButtons;
    public UIWidget m_AfterDoubled;
    public UIButton m_MakeDoubleButton;
    public UILocalizedLabel m_MakeDoubleButtonLabel;
    public UILocalizedLabel m_WatchVideoLabel;

    private int m_ShowDistance = 0;
    private int m_TargetDistance = 0;
    
    private int m_ShowIron = 0;
    private int m_TargetIron = 0;
    
    /// <summary>
    /// The glory counters hold the result's wheat gain.
    /// </summary>
    private int m_ShowGlory = 0;
    private int m_TargetGlory = 0;

    private int m_Step = 0;
    private int m_LastStep = 0;

    private float m_DoubleTimer = 0f;

    public void Show(BattleResult result)
    {
        m_Result = result;

        m_DoubleTimer = 0f;

        m_Step = 0;
        m_LastStep = 0;
        
        m_ShowDistance = 0;
        m_TargetDistance = (int)result.ShowMeter;
        
        m_ShowIron = 0;
        m_TargetIron = Mathf.FloorToInt(result.m_IronGain);
        
        m_ShowGlory = 0;
        m_TargetGlory = Mathf.FloorToInt(result.m_WheatGain);
        
        NGUITools.DestroyChildren(m_BossScrollPanel.transform);
        
        // After the old icons are cleared, an anchor object is placed at x -415, left of
        // DeadBossIcon's first slot at -350.
        GameObject leftPosObj = NGUITools.AddChild(m_BossScrollPanel, m_PosAnchorPrefab);
        leftPosObj.transform.localPosition = Vector3.left * 415f;

        m_AfterDoubled.gameObject.SetActive(false);
        // With ads removed, the watch and doubled buttons keep whatever state they had; step 2
        // then confirms the doubling automatically.
        if(!ManagerEssential.IsAdRemoved)
        {
            m_WatchAdButtons.gameObject.SetActive(true);
            m_DoubledButtons.gameObject.SetActive(false);
        }

        m_DistanceContents.SetActive(true);
        m_ResourcesContents.SetActive(false);
        m_ButtonsContents.SetActive(false);
        
        StartCoroutine("CreateClearedBossIcons");
    }

    /// <summary>
    /// Records the doubling in analytics, tagged by whether ads are removed, and flags the result
    /// as doubled. Step 2 polls this flag each frame.
    /// </summary>
    public void ConfirmDoubled()
    {
        string builder = ManagerEssential.IsAdRemoved ? "Removed" : "Real";
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_MONETIZE, "VideoAds", builder, -1, false);
        if(m_Result != null)
        {
            m_Result.m_Doubled = true;
        }
    }

    /// <summary>
    /// Adds one icon per cleared boss with a 0.25 second pause between them, resetting the scroll
    /// view after each so the row stays aligned while icons slide in.
    /// </summary>
    private IEnumerator CreateClearedBossIcons()
    {
        UIScrollView scrollView = m_BossScrollPanel.GetComponent<UIScrollView>();

        for (int i = 0; i < m_Result.m_ClearedBoss.Count; i++)
        {
            GameObject newGo = NGUITools.AddChild(m_BossScrollPanel, m_BossIconPrefab);
            DeadBossIcon bossIcon = newGo.GetComponent<DeadBossIcon>();
            bossIcon.SetIndex(m_Result.m_ClearedBoss[i]);
                
            scrollView.UpdatePosition();
            scrollView.ResetPosition();

            yield return new WaitForSeconds(0.25f);
        }
        scrollView.UpdatePosition();
        scrollView.ResetPosition();
        
        yield return null;
    }

    private void UpdateResult()
    {
        // When the step has moved past a count since the last frame, by click or by finishing,
        // that count's shown values jump to their targets and the next content appears. A click
        // during step 0 therefore shows the full distance and the resources block.
        if(m_Step > m_LastStep)
        {
            if(m_Step > 0 && m_LastStep == 0)
            {
                m_ShowDistance = m_TargetDistance;
                
                m_ResourcesContents.SetActive(true);
            }
            if(m_Step > 1 && m_LastStep <= 1)
            {
                m_ShowIron = m_TargetIron;
                m_ShowGlory = m_TargetGlory;

                m_ButtonsContents.SetActive(true);
            }
            // Leaving step 4 early jumps the numbers to the doubled targets set in step 2.
            if(m_Step > 4 && m_LastStep <= 4)
            {
                m_ShowIron = m_TargetIron;
                m_ShowGlory = m_TargetGlory;
            }
        }
        m_LastStep = m_Step;

        switch(m_Step)
        {
            case 0:
            {
                if(m_ShowDistance < m_TargetDistance)
                {
                    m_ShowDistance += (int)Mathf.Max(1f, (m_TargetDistance - m_ShowDistance) * NUMBER_SPEED);
                }
                if(m_ShowDistance > m_TargetDistance)
                {
                    m_ShowDistance = m_TargetDistance;
                }

                if(m_ShowDistance == m_TargetDistance)
                    m_Step++;   
            } break;
            case 1:
            {
                if(m_ShowIron < m_TargetIron)
                {
                    m_ShowIron += (int)Mathf.Max(1f, (m_TargetIron - m_ShowIron) * NUMBER_SPEED);
                }
                if(m_ShowIron > m_TargetIron)
                {
                    m_ShowIron = m_TargetIron;
                }
            
                if(m_ShowGlory < m_TargetGlory)
                {
                    m_ShowGlory += (int)Mathf.Max(1f, (m_TargetGlory - m_ShowGlory) * NUMBER_SPEED);
                }
                if(m_ShowGlory > m_TargetGlory)
                {
                    m_ShowGlory = m_TargetGlory;
                }

                if(m_ShowIron == m_TargetIron && m_ShowGlory == m_TargetGlory)
                    m_Step++;
            } break;
            case 2:
            {
                // With ads removed, the reward is doubled for free, so step 2 passes through in a
                // single frame.
                if(ManagerEssential.IsAdRemoved)
                {
                    ConfirmDoubled();
                }
                
                // The machine waits here until m_Doubled is set; clicks do not advance steps 2 or
                // 3. Once set, the targets are recomputed from the raw gains, so 37.6 iron becomes
                // 75.
                if(m_Result.m_Doubled)
                {
                    m_TargetIron = Mathf.FloorToInt(m_Result.m_IronGain * 2f);
                    m_TargetGlory = Mathf.FloorToInt(m_Result.m_WheatGain * 2f);

                    m_WatchAdButtons.gameObject.SetActive(false);
                    m_DoubledButtons.gameObject.SetActive(true);

                    m_Step++;
                    break;    
                }
            } break;    
            case 3:
            {
                // Waits while an ad is showing. After it closes, the doubled content appears after
                // 0.05 seconds and the step advances after 0.66 seconds.
                if(!UnityEngine.Advertisements.Advertisement.isShowing)
                {
                    m_DoubleTimer += Time.deltaTime;
                    if(m_DoubleTimer > 0.05f)
                    {
                        m_AfterDoubled.gameObject.SetActive(true);
                    }
                    if(m_DoubleTimer > 0.66f)
                    {
                        m_Step++;
                    }
                }         
            } break;
            case 4:
            {
                if(m_ShowIron < m_TargetIron)
                {
                    m_ShowIron += (int)Mathf.Max(1f, (m_TargetIron - m_ShowIron) * NUMBER_SPEED);
                }
                if(m_ShowIron > m_TargetIron)
                {
                    m_ShowIron = m_TargetIron;
                }
                
                if(m_ShowGlory < m_TargetGlory)
                {
                    m_ShowGlory += (int)Mathf.Max(1f, (m_TargetGlory - m_ShowGlory) * NUMBER_SPEED);
                }
                if(m_ShowGlory > m_TargetGlory)
                {
                    m_ShowGlory = m_TargetGlory;
                }
                
                if(m_ShowIron == m_TargetIron && m_ShowGlory == m_TargetGlory)
                    m_Step++;
            } break; 
        }
        
        m_Distances.text = string.Format(GameConstants.STRING_FORMAT_PROGRESS_METER, m_ShowDistance);

        // From step 4 on, the numbers use the red resource format.
        if(m_Step >= 4)
        {
            m_InitialIronLabel.text = string.Format(GameConstants.STRING_FORMAT_RED_RESOURCE, m_ShowIron);
            m_InitialWheatLabel.text = string.Format(GameConstants.STRING_FORMAT_RED_RESOURCE, m_ShowGlory);
        }
        else
        {
            m_InitialIronLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE, m_ShowIron);
            m_InitialWheatLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE, m_ShowGlory);
        }
    }

    void Update()
    {
        UpdateResult();

        // The click is applied after UpdateResult, so the snap happens on the following frame.
        if(Input.GetMouseButtonDown(0))
        {
            if(m_Step < 2)
            {
                m_Step++;
            }
            if(m_Step > 3 && m_Step < 5)
            {
                m_Step++;
            }
        }

        // The double button accepts taps only while Unity Ads is initialized and the reward video
        // placement is ready; otherwise the labels switch to their unavailable texts.
        if(!UnityEngine.Advertisements.Advertisement.isInitialized || !UnityEngine.Advertisements.Advertisement.IsReady(GameConstants.UNITY_ADS_VIDEOREWARD_ZONE))
        {
            m_MakeDoubleButton.GetComponent<BoxCollider>().enabled = false;
            m_MakeDoubleButtonLabel.SetKey("TEXT_BUTTON_MAKEDOUBLE_UNABLE");
            m_WatchVideoLabel.SetKey("TEXT_FULLLENGTH_WATCH_AD_UNABLED");
        }
        else
        {
            m_MakeDoubleButton.GetComponent<BoxCollider>().enabled = true;
            m_MakeDoubleButtonLabel.SetKey("TEXT_BUTTON_MAKEDOUBLE");
            m_WatchVideoLabel.SetKey("TEXT_FULLLENGTH_WATCH_AD");
        }
    }
}
