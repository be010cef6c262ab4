/*
 * Runs the battle scene as a cycle of town preparation, a march, and a result screen. Init (from
 * Start, once managers exist) either shows the opening or calls StartPrepare. StartMarch then
 * creates the hero, the global buffs and a new saved battle result. Each frame, Update advances
 * that result, moves the camera with the hero and spawns an enemy village whenever the run meter
 * nears m_NextVillageAt; SetNextVillage picks the next spot and whether it carries a map-point
 * boss. Victory, GameOver and Retreat halt progress and lead to the result panel, whose
 * AcceptResult returns to StartPrepare.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

using UI = UnityEngine.UI;

/** This is for BattleScene. */
public class BattleManager : MonoBehaviour
{
    public GameObject m_WorldRoot;
    
    [SerializeField]
    private Camera m_BattleCamera;
    /// <summary>
    /// Set by the CameraPosition setter only when the position really changes and cleared in
    /// LateUpdate, so it reads true only between that move and the end of the same frame.
    /// </summary>
    private bool m_IsCameraPositionChanged;
    
    /// <summary>
    /// True in town and on the result screen; while set, Update only refreshes the resource labels
    /// and FollowCamera pins the camera to the town view.
    /// </summary>
    public bool m_IsPreparing = true;
    /// <summary>
    /// Assigned in StartMarch; Update and FollowCamera read it once m_IsPreparing is false, so they
    /// depend on StartMarch having run.
    /// </summary>
    public BattleObject m_MyHero;
    public TutorialController m_TutorialController;
    
    [SerializeField]
    private GameObject m_ResultPanelObject;
    [SerializeField]
    private ResultPanelController m_ResultController;
    
    [SerializeField]
    private UILabel m_CurrentIronLabel;
    [SerializeField]
    private UILabel m_CurrentWheatLabel;
    [SerializeField]
    private GameObject m_MenuPopup;
    [SerializeField]
    private UISprite m_SkyBox;
    [SerializeField]
    private GameObject m_OpeningPanel;
    [SerializeField]
    private MapController m_MapController;
    [SerializeField]
    private InBattleUIController m_InBattleUIController;
    [SerializeField]
    private HeroListController m_HeroList;
    [SerializeField]
    private UnitListController m_UnitList;
    [SerializeField]
    private UIPopupList m_LanguagePopupList;
    [SerializeField]
    private GameObject m_WarningPopup;
    [SerializeField]
    private UILocalizedLabel m_WarningContentLabel;
    [SerializeField]
    private UIWidget m_AdvertiseArea;
    
    [SerializeField]
    private LastBattleResultController m_LastBattleResultController;
    [SerializeField]
    private OpeningController m_OpeningController;
    [SerializeField]
    private UIPopupList m_ModePopupList;
    
    /// <summary>
    /// Cleared in StartPrepare and set in StartMarch, so Update runs no battle logic between the
    /// two calls.
    /// </summary>
    private bool m_HeroInitialized;
    private bool m_InTutorialMode;
    /// <summary>
    /// Selects how map points arise: story mode reads them from the map profile table, and infinite
    /// mode makes one every 250 meters. StartPrepare, OnModeChanged and the StoryMode setter change
    /// it.
    /// </summary>
    private bool m_InStoryMode = true;
    /// <summary>
    /// Set in StartMarch and cleared by Victory, GameOver and Retreat; Update stops at this flag,
    /// so the battle freezes once it is false.
    /// </summary>
    private bool m_BattleProgress;
    private bool m_PuzzleProgress;
    private bool m_IsInGraveTutorial;
    
    public bool m_IsHeroDead;
    public bool m_IsVictory;
    
    private bool m_IsMenuOpened;
    /** for cheatmenu open and pause */
    private bool m_IsCheatOpened;
    
    /// <summary>
    /// These three keep a running mean of how long each village takes to clear; OnEnemyCleared
    /// updates them and StartMarch zeroes them.
    /// </summary>
    private float m_ThisPointBattleTime;
    private float m_AverageBattleTime;
    private int m_AverageCounts;
    
    /// <summary>
    /// Villages spawned in this run, counted in Update just before MakeEnemyVillage; the wall size,
    /// squad size and warrior count all grow from it.
    /// </summary>
    private int m_SpawnCount;
    /// <summary>
    /// Enemy indices allowed in the village squads: StartMarch resets it to 104 and
    /// MakeEnemyVillage adds 105 at the sixth village.
    /// </summary>
    private List<int> m_SpawnCandidates = new List<int>();
    
    /// <summary>
    /// Hit-flash state: a short timer, the random camera shake offset, and a sky alpha that bounces
    /// between 0 and 1 in the direction held by m_FlagManWarningColorDirection.
    /// </summary>
    private bool m_IsHeroUnderAttack;
    private float m_HeroUnderAttackTimer;
    private Vector3 m_ShakeCamPos = Vector3.zero;
    private float m_FlagManWarningColor;
    private int m_FlagManWarningColorDirection = 1;
    
    private bool m_OpeningPlayed;
    private bool m_TutorialPlayed;
    
    private bool m_ModePopupInitialized;
    private bool m_ForceToPlayTutorial;
    
    private bool m_LastStageCleared;
    public bool LastStageCleared { get { return m_LastStageCleared; } }
    public bool StoryMode { set { m_InStoryMode = value; } }
    
    private bool m_LanguageInitialized;
    /// <summary>
    /// Levels passed to every spawned enemy. A run starts them at 0 in story mode and 128 in
    /// infinite mode, and OnEnemyCleared raises them after each cleared map point.
    /// </summary>
    private int m_EnemyHpLevel;
    private int m_EnemyStrLevel;
    /// <summary>
    /// Block bosses still alive, keyed by the encounter number they were spawned under; Update
    /// removes defeated ones and grants a buff for each.
    /// </summary>
    private Dictionary<int, BattleObject> m_BlockBossList = new Dictionary<int, BattleObject>();
    private int m_BossEncounterCount;
    
    private float m_Timer;
    /// <summary>
    /// Run-meter position of the next village's center; SetNextVillage advances it and may snap it
    /// back onto a map point.
    /// </summary>
    private float m_NextVillageAt;
    
    /// <summary>
    /// In story mode this is the key of the next map point in the profile table; in infinite mode
    /// it is the next point number, which triggers at index × 250 meters.
    /// </summary>
    private int m_CurrentMapPointIndex = 1;
    /// <summary>
    /// Map point spawned with the latest village, or -1 for a plain village; OnEnemyCleared gives
    /// rewards only when it is above 0.
    /// </summary>
    private int m_LastSpawnedMapPointIndex = -1;
    private MapPointProfile m_CurrentMapPoint;
    /// <summary>
    /// Set by SetNextVillage when the upcoming village holds a map point, read by MakeEnemyVillage
    /// to add the boss from m_SpawnInfo, and cleared by OnEnemyCleared.
    /// </summary>
    private bool m_ToSpawnMapPoint;
    private MapPointProfile m_SpawnInfo;
    private bool m_VillageSpawnStarted;
    
    /// <summary>
    /// Maps a column size of 1 to 5 to the y lanes used, in fill order, so partial columns stay
    /// centered; a column of 3 uses lanes 2, 0 and 4.
    /// </summary>
    private Dictionary<int, List<float>> m_SpawnY = new Dictionary<int, List<float>>();
    
    private Dictionary<GlobalBuffType, GlobalBuff> m_GlobalBuffs = new Dictionary<GlobalBuffType, GlobalBuff>();
    
    /// <summary>
    /// Per enemy index, the most units one squad may hold before MakeEnemyVillage halves it into
    /// stronger units; indices not listed also default to 5.
    /// </summary>
    private Dictionary<int, int> m_MaxCounts = new Dictionary<int, int>();
    
    public bool m_AutoSpawnTest = false;
    public bool m_AutoSpwanChaser = false;
    float m_AutoSpawnTimer = 0f;
    float m_AutoBlockBossTimer = 0;
    
    public bool IsInTutorial { get { return m_InTutorialMode; } }
    
    /// <summary>
    /// False while the menu, cheat flag, tutorial or grave tutorial is open, or after the hero
    /// dies. Update does not read this property; it tests its own smaller set of flags.
    /// </summary>
    public bool CanBattleProgress
    {
        get
        {
            if (m_IsMenuOpened) return false;
            if(m_IsCheatOpened) return false;
            if (m_InTutorialMode) return false;
            if (m_IsInGraveTutorial) return false;
            if (m_IsHeroDead) return false;
            return m_BattleProgress;
        }
    }
    /// <summary>
    /// Unlike CanBattleProgress, this ignores the tutorial flags and hero death and only pauses for
    /// the menu or cheat flag.
    /// </summary>
    public bool CanPuzzleProgress
    {
        get
        {
            if (m_IsMenuOpened) return false;
            if(m_IsCheatOpened) return false;
            return m_PuzzleProgress;
        }
    }
    
    /// <summary>
    /// Does nothing when no battle result exists, so calls outside a run are dropped.
    /// </summary>
    public void AddSpawnCount(int amount)
    {
        if (DataManagerEssential.Saves.m_BattleResult != null)
            DataManagerEssential.Saves.m_BattleResult.m_SpawnCount += amount;
    }
    
    public int BossEncounterCount { get { return m_BossEncounterCount; } set { m_BossEncounterCount = value; } }
    public int EnemyHpLevel { get { return m_EnemyHpLevel; } }
    public int EnemyStrLevel { get { return m_EnemyStrLevel; } }
    
    private int m_SelectedHero = 1;
    /// <summary>
    /// The getter falls back to hero 1 when the stored hero is not owned. The setter checks
    /// ownership the same way, saves the choice to PlayerPrefs and refreshes the portrait if the UI
    /// controller is present.
    /// </summary>
    public int SelectedHero
    {
        get 
        {
            if (!DataManagerEssential.Saves.HasHero(m_SelectedHero))
                m_SelectedHero = 1;
            return m_SelectedHero;
        }
        set 
        {
            if (DataManagerEssential.Saves.HasHero(value))
                m_SelectedHero = value;
            else
                m_SelectedHero = 1;
            
            PlayerPrefs.SetInt("SelectedHero", m_SelectedHero);
            if (m_InBattleUIController != null)
                m_InBattleUIController.UpdateHeroPortrait();
        }
    }
    
    /// <summary>
    /// Returns -1 when no battle result exists; SetNextVillage treats a negative meter as the start
    /// of a run.
    /// </summary>
    public float RunMeter
    {
        get
        {
            if (DataManagerEssential.Saves.m_BattleResult == null)
                return -1;
            return DataManagerEssential.Saves.m_BattleResult.m_ProgressMeter;
        }
        
        set
        {
            if (DataManagerEssential.Saves.m_BattleResult != null)
                DataManagerEssential.Saves.m_BattleResult.m_ProgressMeter = value;
        }
    }
    
    /// <summary>
    /// The setter returns early on an equal value, so m_IsCameraPositionChanged goes up only on a
    /// real move.
    /// </summary>
    public Vector3 CameraPosition
    {
        get { return m_BattleCamera.transform.localPosition; }
        set
        {
            if(m_BattleCamera.transform.localPosition == value)
                return;
            
            m_BattleCamera.transform.localPosition = value;
            m_IsCameraPositionChanged = true;
        }
    }
    
    public bool IsCameraPositionChanged
    {
        get { return m_IsCameraPositionChanged; }
    }
    
    public float CamCenter { get { return m_BattleCamera.transform.localPosition.x; } }
    
    /// <summary>
    /// Reads 0 with no battle result, while Glory reads -1 in that case. The setters write and
    /// refresh the earning labels only while a result exists.
    /// </summary>
    public float Iron
    {
        get
        {
            if (DataManagerEssential.Saves.m_BattleResult == null)
                return 0;
            return DataManagerEssential.Saves.m_BattleResult.m_IronGain;
        }
        
        set
        {
            if (DataManagerEssential.Saves.m_BattleResult != null) {
                DataManagerEssential.Saves.m_BattleResult.m_IronGain = value;
                m_InBattleUIController.UpdateEarningResourceLabels();
            }
        }
    }
    public float Glory
    {
        get
        {
            if (DataManagerEssential.Saves.m_BattleResult == null)
                return -1;
            return DataManagerEssential.Saves.m_BattleResult.m_WheatGain;
        }
        
        set
        {
            if (DataManagerEssential.Saves.m_BattleResult != null) {
                DataManagerEssential.Saves.m_BattleResult.m_WheatGain = value;
                m_InBattleUIController.UpdateEarningResourceLabels();
            }
        }
    }
    
    /// <summary>
    /// The setter only ever raises the stored peak: setting 7 over a stored 9 keeps 9.
    /// </summary>
    public int MaxArmy
    {
        get
        {
            if (DataManagerEssential.Saves.m_BattleResult == null)
                return -1;
            return DataManagerEssential.Saves.m_BattleResult.m_MaxAliveCount;
        }
        
        set
        {
            if (value > DataManagerEssential.Saves.m_BattleResult.m_MaxAliveCount)
                DataManagerEssential.Saves.m_BattleResult.m_MaxAliveCount = value;
        }
    }
    
    /// <summary>
    /// StartMarch fills the buff table with one entry per GlobalBuffType. Before the first march
    /// the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public GlobalBuff GetGlobalBuff(GlobalBuffType type) { return m_GlobalBuffs[type]; }
    
    /// <summary>
    /// Integer Random.Range excludes its upper bound, so this returns 1 or 2.
    /// </summary>
    public int EnemyWeaponIndex { get {
            int randIndex = UnityEngine.Random.Range(1, 3);
            // randombly choose a weapon
            return randIndex;
        } }
    
    public int VillageSpawnCount { get { return m_SpawnCount; } }
    
    void Start()
    {
        if (!ManagerEssential.IsInitialized())
            return;
            
        Init();
    }
    
    /// <summary>
    /// Spawns the boss 2 units behind the summon point left of the camera center, with both levels
    /// equal to the encounter number. It records the boss under that number and then increments it.
    /// A duplicate key is logged and overwritten. Update later detects its defeat and rolls a
    /// global buff.
    /// </summary>
    public void SpawnBlockBoss()
    {
        BattleObject blockBoss = ManagerEssential.Entity.CreateBattleObject(GameConstants.ENEMY_BOSS_INDEX, BattleOwner.Enemy, CamCenter - 
            GameConstants.FIELD_SUMMON_POINT - 2f, 2f, m_BossEncounterCount, m_BossEncounterCount);
        if(m_BlockBossList.ContainsKey(m_BossEncounterCount))
        {
            Debug.Log("Boss Count Confused");
            m_BlockBossList[m_BossEncounterCount] = blockBoss;
        }
        else
            m_BlockBossList.Add(m_BossEncounterCount, blockBoss);
        
        ++m_BossEncounterCount;
        
        m_InBattleUIController.StartBlockBossAppearCinematic();
    }
    
    public void Init()
    {
        // Rebuilds the lane table from scratch, so calling Init again does not stack entries.
        m_SpawnY.Clear();
        for (int j = 1; j <= 5; j++)
            m_SpawnY.Add(j, new List<float>());
        
        m_SpawnY[1].Add(2);
        m_SpawnY[2].Add(1);
        m_SpawnY[2].Add(3);
        m_SpawnY[3].Add(2);
        m_SpawnY[3].Add(0);
        m_SpawnY[3].Add(4);
        m_SpawnY[4].Add(0);
        m_SpawnY[4].Add(1);
        m_SpawnY[4].Add(3);
        m_SpawnY[4].Add(4);
        m_SpawnY[5].Add(2);
        m_SpawnY[5].Add(0);
        m_SpawnY[5].Add(4);
        m_SpawnY[5].Add(1);
        m_SpawnY[5].Add(3);
        
        // Caps archers (104) and armor (105) at 5 per squad, the same as the default in
        // MakeEnemyVillage.
        m_MaxCounts.Clear();
        m_MaxCounts.Add(104, 5);
        m_MaxCounts.Add(105, 5);
        
        m_TutorialController.gameObject.SetActive(false);
        
        HideAd();
        
        // Goes through the SelectedHero setter, so a stored hero that is no longer owned is
        // replaced by 1 and written back.
        SelectedHero = PlayerPrefs.GetInt("SelectedHero", 1);
        
        // CountryCode is used as the index into the popup items, and LanguageChanged maps the
        // value back the same way. The flag is raised only after the assignment, so any change
        // callback fired by it is ignored.
        m_LanguagePopupList.value = m_LanguagePopupList.items[ManagerEssential.CountryCode];
        m_LanguageInitialized = true;
        
        m_CurrentIronLabel.text = String.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, DataManagerEssential.Saves.Iron);
        m_CurrentWheatLabel.text = String.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, DataManagerEssential.Saves.Glory);
        
        // A pending result is shown and processed only when it gained iron or glory; an empty one
        // is just hidden here.
        if(DataManagerEssential.Saves.HasUnprocessedResult)
        {
            int showIron = DataManagerEssential.Saves.m_BattleResult.ResultIron;
            int showGlory = DataManagerEssential.Saves.m_BattleResult.ResultWheat;
            
            if(showIron > 0 || showGlory > 0)
            {
                m_LastBattleResultController.gameObject.SetActive(true);
                m_LastBattleResultController.Show(showGlory, showIron);
                DataManagerEssential.Saves.ProcessResult();
            }
            else
                m_LastBattleResultController.gameObject.SetActive(false);
        }
        else
            m_LastBattleResultController.gameObject.SetActive(false);

        m_HeroList.Init();
        m_UnitList.Init();
        
        int openingPlayed = PlayerPrefs.GetInt("OpeningPlayed", 0);
        m_OpeningPlayed = openingPlayed > 0;
        int tutorialPlayed = PlayerPrefs.GetInt("TutorialPlayed", 0);
        m_TutorialPlayed = tutorialPlayed > 0;
        
        m_LastStageCleared = DataManagerEssential.Saves.IsStageCleared(GameConstants.LAST_STAGE_INDEX);
        
        // On first launch the opening panel takes over, and OnSkipOpening later hides it and calls
        // StartPrepare.
        if (!m_OpeningPlayed)
        {
            m_OpeningPanel.SetActive(true);
            m_OpeningController.Init();
        }
        else
        {
            m_OpeningPanel.SetActive(false);
            StartPrepare();
        }
    }
    
    public void OnLastResultConfirmed()
    {
        m_LastBattleResultController.gameObject.SetActive(false);
    }
    
    public void HideAd()
    {
        // Moves the top anchor of the ad area to 60 when ads are removed and 180 otherwise.
        m_AdvertiseArea.topAnchor.absolute = ManagerEssential.IsAdRemoved ? 60 : 180;
    }
    
    #region GAME_PROGRESS
    /// <summary>
    /// Resets the scene to town before each run. The mode popup appears only once the tutorial has
    /// been played. Its items are tutorial, story, and infinite (only once the last stage is
    /// cleared). Infinite is then preselected and m_InStoryMode is cleared; otherwise m_InStoryMode
    /// keeps its current value.
    /// </summary>
    public void StartPrepare()
    {
        if(!m_TutorialPlayed)
        {
            m_ModePopupList.gameObject.SetActive(false);
        }
        else
        {
            // Cleared while the items and value are rewritten, so OnModeChanged ignores the change
            // events these assignments may raise.
            m_ModePopupInitialized = false;
            m_ModePopupList.gameObject.SetActive(true);
            m_ModePopupList.items.Clear();
            m_ModePopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_TUTORIAL_MODE));
            m_ModePopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_STORY_MODE));
            m_ForceToPlayTutorial = false;
            
            m_ModePopupList.value = DataManagerEssential.Profiles.GetString(GameConstants.TEXT_STORY_MODE);
            
            if (m_LastStageCleared)
            {
                m_InStoryMode = false;
                m_ModePopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_INFINITE_MODE));
                m_ModePopupList.value = DataManagerEssential.Profiles.GetString(GameConstants.TEXT_INFINITE_MODE);
            }
            
            m_ModePopupInitialized = true;
        }
        
        DataManagerEssential.Saves.CheckStarterPack();
        DataManagerEssential.Saves.RefreshStageStatus();
        
        m_InBattleUIController.Prepare();
        m_MapController.UpdateRecord();
        m_HeroList.UpdateLists();
        m_UnitList.UpdateLists();
        
        ManagerEssential.Audio.StartBGM("Town");
        ManagerEssential.Entity.InitBattleEntity();
        Manager.Puzzle.StartPrepare();
        
        m_ShakeCamPos = Vector3.zero;
        m_HeroUnderAttackTimer = 0;
        // With m_IsPreparing set and the hero marked uninitialized, Update goes back to label
        // refresh only.
        m_IsPreparing = true;
        m_HeroInitialized = false;
        
        DataManagerEssential.Saves.ClearResult();
        
        // Runs with m_IsPreparing set, so it places the camera at the fixed town view.
        FollowCamera();
    }
    
    /// <summary>
    /// Matches the popup value against the localized mode names, so it must use the same strings
    /// StartPrepare added. Tutorial is story mode with the tutorial forced.
    /// </summary>
    public void OnModeChanged()
    {
        if(!m_ModePopupInitialized)
            return;
        
        if(UIPopupList.current.value == DataManagerEssential.Profiles.GetString(GameConstants.TEXT_TUTORIAL_MODE))
        {
            m_InStoryMode = true;
            m_ForceToPlayTutorial = true;
        }
        else if (UIPopupList.current.value == DataManagerEssential.Profiles.GetString(GameConstants.TEXT_STORY_MODE))
        {
            m_InStoryMode = true;
            m_ForceToPlayTutorial = false;
        }
        else if(UIPopupList.current.value == DataManagerEssential.Profiles.GetString(GameConstants.TEXT_INFINITE_MODE))
        {
            m_InStoryMode = false;
            m_ForceToPlayTutorial = false;
        }
    }
    
    public void StartMarch()
    {
        m_AutoSpawnTimer = 0;
        m_AutoBlockBossTimer = 0;
        
        // Fresh buffs for every enum value at grade start, so buffs earned in one run do not carry
        // into the next.
        m_GlobalBuffs.Clear();
        foreach (GlobalBuffType type in Enum.GetValues(typeof(GlobalBuffType)))
        {
            m_GlobalBuffs.Add(type, new GlobalBuff(type));
        }
        
        m_InBattleUIController.StartBattle();
        m_SpawnCandidates.Clear();
        m_SpawnCandidates.Add(104);
        
        m_VillageSpawnStarted = false;
        
        m_InBattleUIController.ShowSpotName(false, -1);
        m_SpawnInfo = null;
        m_ToSpawnMapPoint = false;
        
        m_NextVillageAt = 0;
        
        SelectedHero = PlayerPrefs.GetInt("SelectedHero", 1);
        
        int playCount = 0;
        String startAnalyticsKey = "Start_Story";
        // Story mode starts at map point 2 and takes its profile; if the key is missing
        // TryGetValue leaves it null and SetNextVillage then never snaps to a point. Infinite mode
        // starts at point 1 with enemies at level 128.
        if(m_InStoryMode)
        {
            playCount = PlayerPrefs.GetInt("StoryModePlayCount", 0);
            ++playCount;
            PlayerPrefs.SetInt("StoryModePlayCount", playCount);
        
            m_CurrentMapPointIndex = 2;
            DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(m_CurrentMapPointIndex, out m_CurrentMapPoint);
            
            m_EnemyHpLevel = 0;
            m_EnemyStrLevel = 0;
        }
        else
        {
            playCount = PlayerPrefs.GetInt("InfiniteModePlayCount", 0);
            ++playCount;
            PlayerPrefs.SetInt("InfiniteModePlayCount", playCount); 
        
            m_CurrentMapPointIndex = 1;
            startAnalyticsKey = "Start_Infinite";
            
            m_EnemyHpLevel = 128;
            m_EnemyStrLevel = 128;
        }
        
        //Analytics
        Analytics.CustomEvent(startAnalyticsKey, new Dictionary<string, object>
        {
            { "BattleSeq", playCount },
            { "HeroIndex", SelectedHero }
        });
        
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "BattleStart", startAnalyticsKey, 1, false);
        
        // Creates the result before SetNextVillage and the hero, because RunMeter, the resource
        // setters and Update all read it.
        DataManagerEssential.Saves.CreateNewBattleResult(playCount);
        m_IsPreparing = false;
    
        if(m_BlockBossList == null)
            m_BlockBossList = new Dictionary<int, BattleObject>();
        m_BlockBossList.Clear();
        m_BossEncounterCount = 0;
        
        // Resets the battle entities again before spawning the hero, so nothing from town stays in
        // the field.
        ManagerEssential.Entity.InitBattleEntity();
        
        m_MyHero = ManagerEssential.Entity.CreateHeroObject(SelectedHero, BattleOwner.Player, GameConstants.FIELD_HERO_SPAWN_POSITION, 2f);
        
        HeroProfile heroProfile = DataManagerEssential.Profiles.Hero(SelectedHero);
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "SelectedHero", heroProfile.m_Name, -1, false);
        
        m_MyHero.m_IsHero = true;
        
        m_HeroInitialized = true;
        m_IsHeroDead = false;
        m_IsVictory = false;
        m_BattleProgress = true;
        m_PuzzleProgress = true;
        m_SpawnCount = 0;
        
        // With m_NextVillageAt reset to 0, the first village is set ENEMY_VILLAGE_GAP ahead,
        // whether RunMeter reads -1 or a real meter.
        SetNextVillage();
        
        // Runs when the tutorial was never finished or was picked in the mode popup. The active
        // controller also blocks village spawning in Update until OnValidInput closes it.
        if ((!m_TutorialPlayed) || m_ForceToPlayTutorial)
        {
            m_TutorialController.gameObject.SetActive(true);
            m_TutorialController.StartFirstTutorial();
            m_InTutorialMode = true;
        }
        
        ManagerEssential.Audio.StartBGM("Run");
        
        m_ThisPointBattleTime = 0;
        m_AverageBattleTime = 0;
        m_AverageCounts = 0;
        
        Manager.Puzzle.StartMarch();
    }
    
    public void StartGraveTutorial()
    {
        m_TutorialController.gameObject.SetActive(true);
        m_TutorialController.StartGraveTutorial();
        m_IsInGraveTutorial = true;
    }
    
    /// <summary>
    /// Lays out rawCount columns of 5 units, one per lane 0–4, each column 0.5 further behind the
    /// summon point from the current run meter.
    /// </summary>
    private void StressTestSpawner(int rawCount)
    {
        for(int i = 0; i < rawCount; ++i)
        {
            for(int j = 0; j < 5; ++j)
            {
                ManagerEssential.Entity.CreateBattleObject(Manager.Puzzle.GetWeaponIndex(), BattleOwner.Player, RunMeter - 
                    GameConstants.FIELD_SUMMON_POINT - 0.5f * i, j);
            }
        }
    }
    #endregion

    public void ResourceValueChanged()
    {
        m_HeroList.UpdateLists();
        m_UnitList.UpdateLists();
    }
    
    #region INPUT_FEEDBACK
    
    /// <summary>
    /// Tutorial indices below 100 belong to the first tutorial and 100 and above to the grave
    /// tutorial. ProceedTutorial returning false means the last step is done, so the mode is closed
    /// and its completion saved to PlayerPrefs.
    /// </summary>
    public void OnValidInput()
    {
        if (m_TutorialController.isActiveAndEnabled && m_TutorialController.Index >= 0)
        {
            if (m_TutorialController.Index < 100)
            {
                bool isTutorialProceeded = m_TutorialController.ProceedTutorial();
                
                if (!isTutorialProceeded)
                {
                    m_InTutorialMode = false;
                    m_TutorialController.gameObject.SetActive(false);
                
                    //Can immediately spawn
                    SetNextVillage();
                    // Saving this flag makes later marches skip the tutorial unless it is forced
                    // from the mode popup.
                    m_TutorialPlayed = true;
                    PlayerPrefs.SetInt("TutorialPlayed", 1);
                }
            }
            else
            {
                bool isTutorialProceeded = m_TutorialController.ProceedTutorial();
                
                if (!isTutorialProceeded)
                {
                    PlayerPrefs.SetInt("GraveTutorialInformed", 1);
                    m_IsInGraveTutorial = false;
                    Manager.Puzzle.m_PuzzleBoard.m_GraveTutorialPlayed = true;
                    m_TutorialController.gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Steps m_NextVillageAt forward one gap and decides whether that village holds a map point.
    /// Story example: if the step lands at 130 and the point sits at 120, the village snaps to 120,
    /// takes that profile as m_SpawnInfo and moves to the next point, or null when none follows.
    /// </summary>
    private void SetNextVillage()
    {
        if (RunMeter < 0)
            m_NextVillageAt = GameConstants.ENEMY_VILLAGE_GAP;
        else
            m_NextVillageAt += GameConstants.ENEMY_VILLAGE_GAP;
        
        if(m_InStoryMode)
        {
            if (m_CurrentMapPoint != null
                && m_NextVillageAt > m_CurrentMapPoint.m_RunMeter)
            {
                m_ToSpawnMapPoint = true;
                
                m_SpawnInfo = m_CurrentMapPoint;
                
                m_NextVillageAt = m_CurrentMapPoint.m_RunMeter;
                
                m_CurrentMapPointIndex = DataManagerEssential.Profiles.GetNextMapPoint(m_CurrentMapPointIndex);
                if(!DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(m_CurrentMapPointIndex, out m_CurrentMapPoint))
                    m_CurrentMapPoint = null;
            }
        }
        else
        {
            // Infinite example: with index 1, a step reaching 260 passes 250, so the village snaps
            // to 250 with a random boss (integer Random.Range excludes Count, so any list entry
            // can come up) and the next point waits at 500.
            if(m_NextVillageAt >= m_CurrentMapPointIndex * 250f)
            {
                m_ToSpawnMapPoint = true;
                
                m_SpawnInfo = new MapPointProfile();
                m_SpawnInfo.m_Index = m_CurrentMapPointIndex;
                m_SpawnInfo.m_BossIndex = GameConstants.BOSS_INDICES[UnityEngine.Random.Range(0, GameConstants.BOSS_INDICES.Count)];
                
                m_NextVillageAt = m_CurrentMapPointIndex * 250f;
                
                ++m_CurrentMapPointIndex;
            }
        }
        
    }
    
    public void OnSkipOpening()
    {
        m_OpeningPanel.SetActive(false);
        StartPrepare();
    }
    
    /// <summary>
    /// Order per frame: elapsed time, hit flash, death check, camera, village-clear check,
    /// next-village spawn, then block-boss cleanup. GameOver clears m_BattleProgress, so the rest
    /// of this frame still runs but later frames stop early.
    /// </summary>
    void Update()
    {
        if (!ManagerEssential.IsInitialized())
            return;
        
        if (m_IsPreparing)
        {
            m_CurrentIronLabel.text = String.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, DataManagerEssential.Saves.Iron);
            m_CurrentWheatLabel.text = String.Format(GameConstants.STRING_FORMAT_SIMPLE_NUMBER, DataManagerEssential.Saves.Glory);
            return;
        }
        
        if (!m_HeroInitialized)
            return;
        if (m_IsMenuOpened)
            return;
        if (m_IsCheatOpened)
            return;
        if (!m_BattleProgress)
            return;
        
        // Only reached after StartMarch has created the battle result.
        DataManagerEssential.Saves.m_BattleResult.m_ElapsedTime += Time.deltaTime;
        
        if (m_IsHeroUnderAttack)
        {
            // The flash alpha moves 10 per second and bounces at 0 and 1. After the 0.3 second
            // timer from SetHeroUnderAttack runs out, the alpha and direction reset.
            m_HeroUnderAttackTimer -= Time.deltaTime;
            
            m_ShakeCamPos = new Vector3(UnityEngine.Random.Range(-.3f, .3f), UnityEngine.Random.Range(-.1f, .1f), 0);
            
            m_FlagManWarningColor += m_FlagManWarningColorDirection * Time.deltaTime * 10;
            if(m_FlagManWarningColor < 0)
            {
                m_FlagManWarningColorDirection *= -1;
                m_FlagManWarningColor = 0;
            }
            if(m_FlagManWarningColor > 1)
            {
                m_FlagManWarningColorDirection *= -1;
                m_FlagManWarningColor = 1;
            }
            
            if(m_HeroUnderAttackTimer < 0)
            {
                m_IsHeroUnderAttack = false;
                
                m_FlagManWarningColor = 0;
                m_FlagManWarningColorDirection = 1;
            }
            // The red sky tint peaks at 26% alpha.
            m_SkyBox.color = new Color(1, 0, 0, m_FlagManWarningColor * .26f);
        }
        
        if(!m_MyHero.IsValidTarget)
        {
            GameOver();
        }
        
        FollowCamera();
        
        // Checked only after a village has spawned, so an empty field between villages does not
        // count as a clear.
        if (m_VillageSpawnStarted)
        {
            int enemyRemaining = ManagerEssential.Entity.GetBattleObjectsByOwner(BattleOwner.Enemy, false).Count;
            m_ThisPointBattleTime += Time.deltaTime;
            
            if (enemyRemaining == 0)
                OnEnemyCleared();
        }
        
        // Spawns the village once the meter is within FIELD_RIGHT_END + 3 of its center, and never
        // while the tutorial controller is active. SetNextVillage runs afterwards, so the
        // map-point state it sets applies to the following village.
        if (!m_TutorialController.isActiveAndEnabled && RunMeter >= m_NextVillageAt - 
            GameConstants.FIELD_RIGHT_END - 3f)
        {
            m_SpawnCount++;
            
            MakeEnemyVillage(m_NextVillageAt);
            ManagerEssential.Entity.BuildSearchList(2, true);
            SetNextVillage();
        }
        
        // Defeated bosses are collected first and removed afterwards, since a Dictionary cannot be
        // modified while it is enumerated.
        List<int> removeIndex = new List<int>();
        
        foreach(KeyValuePair<int, BattleObject> pair in m_BlockBossList)
        {
            if(!pair.Value.IsValidTarget)
                removeIndex.Add(pair.Key);
        }
        
        for(int i = 0; i < removeIndex.Count; i++)
        {
            // Reads the boss position before removing it from the table, so the effect appears 50
            // units above where it fell.
            Vector3 effectPos = m_MyHero.Visual.GetNGUIPosition(m_BlockBossList[removeIndex[i]].Position) + Vector3.up * 50;
            m_BlockBossList.Remove(removeIndex[i]);
            
            #region GLOBAL_BUFF
            // Picks a random integer from 0 up to the number of buff types, casts it to the enum,
            // and upgrades that buff.
            int maxIndex = Enum.GetValues(typeof(GlobalBuffType)).Length;
            int globalBuffTypeIndex = UnityEngine.Random.Range(0, maxIndex);
            GlobalBuffType globalBuffType = (GlobalBuffType)globalBuffTypeIndex;
            m_GlobalBuffs[globalBuffType].AddGrade();
            #endregion
            
            m_InBattleUIController.StartBlockBossVictoryCinematic(effectPos, globalBuffType);
        }
    }
    
    /// <summary>
    /// Each hit restarts the 0.3 second flash instead of adding to it.
    /// </summary>
    public void SetHeroUnderAttack()
    {
        m_IsHeroUnderAttack = true;
        m_HeroUnderAttackTimer = .3f;
    }
    
    /// <summary>
    /// Builds one village from its center rightward: a wall, squads, warrior camps and, for a map
    /// point, a boss at the end. villageX advances past each block so blocks never overlap.
    /// m_ThisPointBattleTime restarts for the clear timing.
    /// </summary>
    public void MakeEnemyVillage(float villageCenter)
    {
        m_VillageSpawnStarted = true;
        float villageX = villageCenter;
        
        #region WALL_OF_ENEMY
        // Wall example: the 1st village gives size 1 and 5 units; the 6th gives ceil(1.2) = 2 and
        // 15 units. Units fill columns of 10 at 0.5 spacing, and the first half (3 of 5) use index
        // 101, the rest 102.
        int wallSize = Mathf.CeilToInt(m_SpawnCount * 0.2f);
        int wallCount = wallSize * 10 - 5;
        
        for (int i = 0; i < wallCount; ++i)
        {
            int index = i < wallCount * .5f ? 101 : 102;
            ManagerEssential.Entity.CreateBattleObject(index, BattleOwner.Enemy, villageX + (i / 10) * .5f, 
                (i % 10) * .5f, EnemyHpLevel, EnemyStrLevel);
        }
        
        villageX += Mathf.CeilToInt(wallCount / 10f) * .5f;
        
        #endregion
        
        // Squad size example: the 1st village gives ceil(0.33)·2−1 = 1; the 6th gives
        // ceil(1.98)·2−1 = 3, split into round(2.1) = 2 archers and round(0.9) = 1 armor once 105
        // joins the candidates.
        int enemyCount = Mathf.CeilToInt(m_SpawnCount * 0.33f) * 2 - 1;
        int archerIndex = 104;
        int armorIndex = 105;
        
        if (m_SpawnCount == 6)
            m_SpawnCandidates.Add(armorIndex);
        
        Dictionary<int, int> enemySpawn = new Dictionary<int, int>();
        
        if (m_SpawnCandidates.Contains(armorIndex))
        {
            enemySpawn.Add(archerIndex, Mathf.RoundToInt(enemyCount * .7f));
            enemySpawn.Add(armorIndex, Mathf.RoundToInt(enemyCount * .3f));
        }
        else
            enemySpawn.Add(archerIndex, enemyCount);
        
        List<int> listSort = new List<int>(enemySpawn.Keys);
        // Sorts ascending so archers are placed before armor; the comparator never returns 0,
        // which works here because the keys are distinct.
        listSort.Sort((x, y) => x < y ? -1 : 1);
        
        foreach (int keyIndex in listSort)
        {
            int wave = enemySpawn[keyIndex];
            int addMeter = 0;
            
            int maxCount;
            if (!m_MaxCounts.TryGetValue(keyIndex, out maxCount))
                maxCount = 5;
            
            // Oversized squads shrink but gain strength: 12 becomes 7, then 4, with +4 levels.
            // Each halving adds 2 to both levels.
            while (wave > maxCount)
            {
                wave /= 2;
                wave++;
                addMeter += 2;
            }

            // Units fill columns of 5 spaced 2 apart. The last partial column uses the lane set
            // for its size: wave 7 fills lanes 2,0,4,1,3, then places two units in lanes 1 and 3
            // at +2, and villageX moves ceil(7/5)·2 = 4.
            for (int j = 0; j < wave; ++j)
            { 
                int col = 5;
                if (j >= wave / 5 * 5)
                    col = wave % 5;
                if (col == 0) col = 5;
                
                int sortedIndex = j % 5;
                ManagerEssential.Entity.CreateBattleObject(keyIndex, BattleOwner.Enemy, villageX + (j / 5) * 2f, m_SpawnY[col][sortedIndex],
                    EnemyHpLevel + addMeter, EnemyStrLevel + addMeter);
            }
            
            villageX += Mathf.CeilToInt(wave/5f) * 2;
        }
        
        // Half the village count, rounded down and capped at 10 warriors, laid out like the squads
        // but without the level bonus.
        int warriorCampCount = Mathf.FloorToInt(m_SpawnCount * .5f);
        if (warriorCampCount > 10)
            warriorCampCount = 10;
        
        int warriorIndex = 106;
        for (int i = 0; i < warriorCampCount; ++i)
        {
            int col = 5;
            if (i >= warriorCampCount / 5 * 5)
                col = warriorCampCount % 5;
            if (col == 0) col = 5;
            int sortedIndex = i % 5;
            ManagerEssential.Entity.CreateBattleObject(warriorIndex, BattleOwner.Enemy, villageX + (i / 5) * 2f, m_SpawnY[col][sortedIndex],
                EnemyHpLevel, EnemyStrLevel);
        }
        villageX += Mathf.CeilToInt(warriorCampCount / 5f) * 2;
        
        // Reset first so a plain village leaves -1 and OnEnemyCleared grants no map-point reward.
        m_LastSpawnedMapPointIndex = -1;
        if (m_ToSpawnMapPoint)
        {
            m_LastSpawnedMapPointIndex = m_SpawnInfo.m_Index;
            
            if (m_InStoryMode)
                m_InBattleUIController.ShowSpotName(true, m_SpawnInfo.m_PointNameIndex);
            else
            {
                // Infinite points have no profile, so their name comes from string 70 formatted
                // with the point number.
                string pointNameString = String.Format(DataManagerEssential.Profiles.GetString(70),
                    m_LastSpawnedMapPointIndex);
                m_InBattleUIController.ShowSpotName(true, pointNameString);
            }
                
            ManagerEssential.Entity.CreateBattleObject(m_SpawnInfo.m_BossIndex, BattleOwner.Enemy, villageX, 2, EnemyHpLevel, EnemyStrLevel);
        }
        
        m_ThisPointBattleTime = 0;
    }
    
    /// <summary>
    /// Apart from town, this is where RunMeter is written: hero x minus the spawn position. The
    /// camera looks ahead by the weapon's max range, so hero x 10 with range 3 gives camera x 13;
    /// it is kept at 0 or above, then the shake offset is added.
    /// </summary>
    public void FollowCamera()
    {
        if (m_IsPreparing)
        {
            CameraPosition = new Vector3(0f, 4f, -100f);
            return;
        }
        
        RunMeter = m_MyHero.Position.x - GameConstants.FIELD_HERO_SPAWN_POSITION;
        
        Vector3 cam = new Vector3(0, 4f, -100f);
        cam.x = m_MyHero.Position.x + m_MyHero.m_WeaponProfile.m_AttackRangeMax;
        
        if (cam.x < 0)
            cam.x = 0;

        CameraPosition = cam + m_ShakeCamPos;
    }
    
    /// <summary>
    /// m_IsMenuOpened pauses Update and both progress properties while the popup is shown.
    /// </summary>
    public void ToggleMenu()
    {
        bool toShow = !m_MenuPopup.activeSelf;
        m_MenuPopup.SetActive(toShow);
        
        m_IsMenuOpened = toShow;
        
        if (toShow)
            m_MenuPopup.GetComponent<MenuUIController>().OnOpen();
    }
    
    public void ToggleCheatMenu(bool toShow)
    {
    }
    
    /// <summary>
    /// Stops both battle and puzzle progress and goes straight to the result panel.
    /// </summary>
    public void Victory()
    {
        m_PuzzleProgress = false;
        m_BattleProgress = false;
        m_IsVictory = true;
        
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "GameEnd", "Victory", (int)RunMeter, false);
        
        SetShowResult();
    }
    /// <summary>
    /// Unlike Victory it does not open the result panel itself; it clears the sky tint and starts
    /// the death cinematic at the hero's UI position.
    /// </summary>
    public void GameOver()
    {
        m_PuzzleProgress = false;
        m_BattleProgress = false;
        m_IsHeroDead = true;
        
        m_SkyBox.color = new Color(1, 0, 0, 0);
        
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "GameEnd", "GameOver", (int)RunMeter, false);
        
        Vector3 heroPos = m_MyHero.Visual.GetNGUIPosition(m_MyHero.Position);
        m_InBattleUIController.StartHeroDeathCinematic(heroPos);
    }
    
    /// <summary>
    /// Setting m_IsPreparing stops battle updates while the panel is open.
    /// </summary>
    public void SetShowResult()
    {
        m_SkyBox.color = new Color(1, 0, 0, 0);
        m_IsPreparing = true;
        m_ResultPanelObject.SetActive(true);
        
        m_ResultController.Show(DataManagerEssential.Saves.m_BattleResult);
    }
    
    /// <summary>
    /// Commits the result before StartPrepare, which clears it.
    /// </summary>
    public void AcceptResult()
    {
        m_ResultPanelObject.SetActive(false);
        
        DataManagerEssential.Saves.ProcessResult();
        
        StartPrepare();
    }
    
    /// <summary>
    /// ConfirmDoubled runs only when the video ad finishes; a skipped, failed or unready ad does
    /// nothing.
    /// </summary>
    public void DoubleResult()
    {
        PlayUnityVideoAd(m_ResultController.ConfirmDoubled);
    }
    
    /// <summary>
    /// Running mean example: an average of 10 over 2 clears plus a 16 second clear gives (20 + 16)
    /// / 3 = 12. Map-point rewards follow, and clearing the last story stage calls Victory.
    /// </summary>
    public void OnEnemyCleared()
    {
        m_VillageSpawnStarted = false;
        
        if (m_AverageCounts == 0)
        {
            m_AverageBattleTime = m_ThisPointBattleTime;
            m_AverageCounts++;
        }
        else
        {
            m_AverageBattleTime *= m_AverageCounts;
            m_AverageBattleTime += m_ThisPointBattleTime;
            m_AverageCounts++;
            m_AverageBattleTime /= m_AverageCounts;
        }
        
        if (m_LastSpawnedMapPointIndex > 0)
        {
            m_InBattleUIController.ShowSpotName(false, -1);
            
            if (m_InStoryMode)
            {
                MapPointProfile mapPointProfile;
                if (DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(m_LastSpawnedMapPointIndex, out mapPointProfile))
                {
                    m_InBattleUIController.StartPointVictoryCinematic(mapPointProfile.m_PointNameIndex, mapPointProfile.m_RewardWheat);
                    DataManagerEssential.Saves.StageClear(m_LastSpawnedMapPointIndex);
                    
                    if (m_LastSpawnedMapPointIndex == GameConstants.LAST_STAGE_INDEX)
                    {
                        Victory();
                    }
                }
            }
            else
            {
                string pointNameString = String.Format(DataManagerEssential.Profiles.GetString(70),
                    m_LastSpawnedMapPointIndex);
                // Infinite points pay 10 glory per point number, so point 3 pays 30, through the
                // Glory setter.
                m_InBattleUIController.StartPointVictoryCinematic(pointNameString, m_LastSpawnedMapPointIndex * 10);
                Manager.Battle.Glory += m_LastSpawnedMapPointIndex * 10;
            }
            
            // Enemy levels grow only after map points: from 0 they go 1, 3, 5; from 128 they go to
            // round(129 · 1.3) = 168.
            m_EnemyStrLevel = Mathf.RoundToInt((m_EnemyStrLevel + 1) * 1.3f);
            m_EnemyHpLevel = Mathf.RoundToInt((m_EnemyHpLevel + 1) * 1.3f);
            
            m_ToSpawnMapPoint = false;
        }
    }
    
    #region Network Features
    public void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) 
    {
        // Unsubscribes itself first, so each subscription runs this handler only once.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
    
        if(result.isSuccess) 
        {
            Debug.Log("IAP_Manager: Connected");
        } 
        else 
        {
            Debug.Log("IAP_Manager: Failed to connect");
        }
    }
    
    /// <summary>
    /// Shows a rewarded video when the zone is ready; onFinished runs only for ShowResult.Finished,
    /// and skipped or failed results call nothing.
    /// </summary>
    static bool PlayUnityVideoAd (Action onFinished)
    {
        if(Advertisement.IsReady (GameConstants.UNITY_ADS_VIDEOREWARD_ZONE))
        {
            bool resultBool = true;
            
            Advertisement.Show (GameConstants.UNITY_ADS_VIDEOREWARD_ZONE, new ShowOptions {
                resultCallback = result =>
                {
                    switch (result)
                    {
                        case ShowResult.Finished:
                            resultBool = true;
                            onFinished();
                            break;
                            
                        case ShowResult.Skipped:
                            resultBool = false;
                            break;
                            
                        case ShowResult.Failed:
                            resultBool = false;
                            break;
                    }
                }
            });
            
            return resultBool;
        }
        else
            return false;
    }
    #endregion
    
    #region WARNING
    /// <summary>
    /// The popup text is set by localization key instead of a literal string.
    /// </summary>
    public void ShowWarningPopup(string key)
    {
        m_WarningPopup.SetActive(true);
        m_WarningContentLabel.SetKey(key);
    }
    
    public void CloseWarningPopup()
    {
        m_WarningPopup.SetActive(false);
    }
    #endregion
    
    /// <summary>
    /// Inverse of the mapping in Init: the chosen item's position becomes the country code. Events
    /// before Init finishes are ignored.
    /// </summary>
    public void LanguageChanged()
    {
        if(!m_LanguageInitialized)
            return;
        
        ManagerEssential.CountryCode = m_LanguagePopupList.items.IndexOf(m_LanguagePopupList.value);
    }
    
    /// <summary>
    /// ToggleMenu flips the popup, so when the menu is open this closes it and clears
    /// m_IsMenuOpened. The tutorial is then reset and the current result shown.
    /// </summary>
    public void Retreat()
    {
        ToggleMenu();
        m_PuzzleProgress = false;
        m_BattleProgress = false;
        
        m_TutorialController.ResetTutorial();
        m_TutorialController.gameObject.SetActive(false);
        m_InTutorialMode = false;
        
        GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "GameEnd", "Retreat", (int)RunMeter, false);
        SetShowResult();
    }
    
    /// <summary>
    /// Runs after all Update calls, so the camera-moved flag lasts only for the frame in which the
    /// move happened.
    /// </summary>
    private void LateUpdate()
    {
        m_IsCameraPositionChanged = false;
    }
}
