/*
 * Drives the sandbox tutorial as a chain of serialized steps. Each step is found in the step list
 * by its index and points to the next step through its next index. Starting or proceeding selects
 * a step, and UpdateTutorialContents pushes that step's keys and sprites into the quest popup.
 * Each frame, Update compares the battle or entity progress for the step's quest type against its
 * target and, once the target is reached, swaps the quest popup for the mask popup. The mask
 * popup's handlers then either advance to the next step, ending tutorial mode when none is left,
 * or reset the board and resources and repeat the current step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialSandbox : UnityEngine.MonoBehaviour
{
    private const int FIRST_TUTORIAL_START_INDEX = 0;
    private const int GRAVE_TUTORIAL_START_INDEX = 100;

    [SerializeField]
    private List<UISprite> m_TableIcons;

    [SerializeField]
    private UISprite m_TargetResourceIcon;

    [SerializeField]
    private UILocalizedLabel m_TitleLabel;

    [SerializeField]
    private UILocalizedLabel m_QuestTitleLabel;

    [SerializeField]
    private UILabel m_QuestProgressLabel;

    [SerializeField]
    private UILocalizedLabel m_Descriptions;

    [SerializeField]
    private UnityEngine.GameObject m_PairLabel;

    [SerializeField]
    private UILocalizedLabel m_QuestCompleteLabel;

    [SerializeField]
    private UnityEngine.GameObject m_QuestPopup;

    [SerializeField]
    private UnityEngine.GameObject m_MaskPopup;

    [SerializeField]
    private UnityEngine.GameObject m_TutorialDeathArea;

    [SerializeField]
    private TutorialTabMarker m_TabMarker;

    /// <summary>
    /// Static copy of the serialized marker, published by StartFirstTutorial so other code can
    /// reach it through TabMarker. It stays null until that call.
    /// </summary>
    private static TutorialTabMarker m_StaticTabMarker;

    public UnityEngine.GameObject m_TutorialPopup;

    private UnityEngine.Vector2 m_HolePosition = new Vector2(1, 0);

    private TutorialSandboxInfo m_CurrentTutorialInfo;

    [SerializeField]
    private List<TutorialSandboxInfo> m_TutorialInformations;

    public TutorialSandbox()
    {
    }

    public static TutorialTabMarker TabMarker => m_StaticTabMarker;
    /// <summary>
    /// Index and QuestType both return -1 while no step is selected, which Update and the mask
    /// popup handlers treat as no active quest.
    /// </summary>
    public int Index
    {
        get
        {
            if (this.m_CurrentTutorialInfo == null)
            {
                return -1;
            }
            return this.m_CurrentTutorialInfo.m_Index;
        }
    }

    public int QuestType
    {
        get
        {
            if (this.m_CurrentTutorialInfo == null)
            {
                return -1;
            }
            return this.m_CurrentTutorialInfo.m_QuestType;
        }
    }

    /// <summary>
    /// Requires a selected step; a null current step throws here. Showing the quest popup also
    /// hides the mask popup, so this call also serves as the reset after a retry.
    /// </summary>
    public void SetContents()
    {
        this.m_QuestPopup.SetActive(true);
        this.m_MaskPopup.SetActive(false);

        // Only icons with a matching sprite name are updated. For example, with four icons and two
        // names, icons 2 and 3 keep whatever sprite they showed before.
        for (int i = 0; i < m_TableIcons.Count; i++)
        {
            if(m_CurrentTutorialInfo.m_SpriteNames.Count > i)
            {
                m_TableIcons[i].spriteName = m_CurrentTutorialInfo.m_SpriteNames[i] ;
            }
        }
        this.m_PairLabel.SetActive(m_CurrentTutorialInfo.m_ToShowPair);
        this.m_TitleLabel.SetKey(this.m_CurrentTutorialInfo.m_TitleTextKey);
        this.m_QuestTitleLabel.SetKey(this.m_CurrentTutorialInfo.m_QuestTextKey);
        this.m_Descriptions.SetKey(this.m_CurrentTutorialInfo.m_DescriptionKey);
        this.m_QuestCompleteLabel.SetKey(this.m_CurrentTutorialInfo.m_CompletedKey);
        // Quest types other than 0, 1 and 2 leave the target resource icon unchanged.
        switch (this.m_CurrentTutorialInfo.m_QuestType)
        {
            case 0:
                {
                    this.m_TargetResourceIcon.spriteName = "Ingot5_Tutorial";
                    break;
                }
            case 1:
                {
                    this.m_TargetResourceIcon.spriteName = "House5_Tutorial";
                    break;
                }
            case 2:
                {
                    this.m_TargetResourceIcon.spriteName = "Soldier5_Tutorial";
                    break;
                }
        }
    }

    public void HideAll()
    {
        this.m_QuestPopup.SetActive(false);
        this.m_MaskPopup.SetActive(false);
        this.m_TutorialDeathArea.SetActive(false);
    }
    public void ShowTabMarker()
    {
    }

    /// <summary>
    /// Clearing the step makes QuestType -1, so Update stops checking progress and the next
    /// ProceedTutorial starts again from index 0.
    /// </summary>
    public void ResetTutorial()
    {
        this.m_CurrentTutorialInfo = null;
    }

    /// <summary>
    /// Publishes the marker to the static TabMarker before the step lookup. If no step has index 0,
    /// the contents update throws.
    /// </summary>
    public void StartFirstTutorial()
    {
        m_StaticTabMarker = this.m_TabMarker;
        this.m_TabMarker.gameObject.SetActive(true);
        this.m_CurrentTutorialInfo = this.m_TutorialInformations.Find((TutorialSandboxInfo obj) => {
            return obj.m_Index == 0;

        });//0
        this.m_TutorialDeathArea.SetActive(true);
        this.UpdateTutorialContents();
    }

    /// <summary>
    /// Needs a step with index GRAVE_TUTORIAL_START_INDEX; otherwise Find returns null and
    /// UpdateTutorialContents dereferences it. Unlike StartFirstTutorial, it leaves the death area
    /// and tab marker as they are.
    /// </summary>
    public void StartGraveTutorial()
    {
        this.m_CurrentTutorialInfo = this.m_TutorialInformations.Find((TutorialSandboxInfo obj) => {
            return obj.m_Index == GRAVE_TUTORIAL_START_INDEX;

        });
        this.UpdateTutorialContents();
    }

    public void UpdateTutorialContents()
    {
        this.m_TitleLabel.SetKey(this.m_CurrentTutorialInfo.m_TitleTextKey);
        this.SetContents();
    }

    /// <summary>
    /// Returns false without changing the step when the next index is below -1. When no step has
    /// the next index, it returns false and leaves the current step null; this covers -1 unless
    /// some step uses that index. For example, a step whose next index is 5 moves to step 5 if one
    /// exists.
    /// </summary>
    public bool ProceedTutorial()
    {
        bool isMoveSuccess = true;
        int nextIndex = -1;
        if (this.m_CurrentTutorialInfo == null)
        {
            nextIndex = 0;
        }
        else
        {
            nextIndex = this.m_CurrentTutorialInfo.m_NextIndex;
        }

        if (nextIndex < -1)
        {
            return false;
        }

        this.m_CurrentTutorialInfo = this.m_TutorialInformations.Find((TutorialSandboxInfo obj) =>
        {
            return obj.m_Index == nextIndex;
        });
        
        if (this.m_CurrentTutorialInfo == null)
        {
            return false;
        }

        // Quest types 0 and 1 enable the death area; type 2 and above disable it.
        if (this.QuestType < 2)
        {
            this.m_TutorialDeathArea.SetActive(true);
        }
        else
        {
            m_TutorialDeathArea.SetActive(false);
        }
        this.UpdateTutorialContents();
        return isMoveSuccess;
    }

    public void RepeatTutorial()
    {
        this.UpdateTutorialContents();
    }

    /// <summary>
    /// Converts the board for the finished quest before advancing. A false result from
    /// ProceedTutorial means the chain has ended, so tutorial mode is closed.
    /// </summary>
    public void OnClickMaskPopup()
    {
        switch (this.QuestType)
        {
            case 0:
                {
                    Manager.Puzzle.m_PuzzleBoard.ChangeAllBlockToMan();
                    break;
                }
            case 1:
                {
                    Manager.Puzzle.m_PuzzleBoard.ChangeAllBlockToArmyTutorial();
                    break;
                }
        }
        this.m_MaskPopup.SetActive(false);
        if (!this.ProceedTutorial())
        {
            Manager.Battle.OnTutorialModeEnded();
        }
    }

    /// <summary>
    /// Undoes the quest's progress so it can be replayed. Resources drop to 0.25, which shows as 0
    /// in the progress label. For the battle quest, every non-hero tutorial object is set to be
    /// removed before the tutorial army is reset.
    /// </summary>
    public void OnRetryMaskPopup()
    {
        switch (this.QuestType)
        {
            case 0:
                {
                    Manager.Battle.Iron = 0.25f;
                    Manager.Puzzle.m_PuzzleBoard.ChangeAllBlockToAnvil();
                    break;
                }
            case 1:
                {
                    Manager.Battle.Glory = 0.25f;
                    Manager.Puzzle.m_PuzzleBoard.ChangeAllBlockToMan();
                    break;
                }
            case 2:
                {
                    List<BattleObject> fieldObjects = ManagerEssential.Entity.TutorialFieldObjects;
                    for (int i = 0; i < fieldObjects.Count; i++)
                    {
                        if (!fieldObjects[i].m_IsHero)
                        {
                            fieldObjects[i].SetState(typeof(BattleObjectState_ReadyToRemove), true);
                        }
                    }
                    ManagerEssential.Entity.ResetTutorialArmy();
                    Manager.Puzzle.m_PuzzleBoard.ChangeAllBlockToArmyTutorial();
                    break;
                }
        }
        this.m_MaskPopup.SetActive(false);
        // Keeps the same step and shows the quest popup again through SetContents.
        this.RepeatTutorial();
    }

    /// <summary>
    /// Runs every frame, so while the target stays reached the mask popup is activated again on
    /// each frame.
    /// </summary>
    private void Update()
    {
        switch (this.QuestType)
        {
            case 0:
                {
                    // The "#0" format prints the value with no decimals; for example, Iron 4.6
                    // shows as 5.
                    this.m_QuestProgressLabel.text = String.Format("{0:#0} / {1}", Manager.Battle.Iron, this.m_CurrentTutorialInfo.m_TargetCount);
                    if (Manager.Battle.Iron >= this.m_CurrentTutorialInfo.m_TargetCount)
                    {
                        this.m_QuestPopup.SetActive(false);
                        this.m_MaskPopup.SetActive(true);
                    }
                    break;
                }
            case 1:
                {
                    this.m_QuestProgressLabel.text = String.Format("{0:#0} / {1}", Manager.Battle.Glory, this.m_CurrentTutorialInfo.m_TargetCount);
                    if (Manager.Battle.Glory >= this.m_CurrentTutorialInfo.m_TargetCount)
                    {
                        this.m_QuestPopup.SetActive(false);
                        this.m_MaskPopup.SetActive(true);
                    }
                    break;
                }
            case 2:
                {
                    // Both the count and the target are shown divided by five. A target of 15
                    // displays as 3 and a count of 12 as 2, while completion still compares the
                    // raw values.
                    this.m_QuestProgressLabel.text = String.Format("{0:#0} / {1}", ManagerEssential.Entity.TutorialBattleFieldCounts/5, this.m_CurrentTutorialInfo.m_TargetCount/5);
                    if (ManagerEssential.Entity.TutorialBattleFieldCounts >= this.m_CurrentTutorialInfo.m_TargetCount)
                    {
                        this.m_QuestPopup.SetActive(false);
                        this.m_MaskPopup.SetActive(true);
                    }
                    break;
                }
            // With no step selected (QuestType -1) or an unrecognized quest type, nothing is
            // updated.
            default:
                {
                    return;
                }
        }
    }
}
