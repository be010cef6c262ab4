/*
 * Holds the game's tuning numbers, string formats and service identifiers as constants, plus a
 * lazily built list of boss indices. UPGRADE_COST_STEP drives the upgrade cost curve in
 * GameFormula, and the format strings are meant for string.Format, some wrapping the value in NGUI
 * label color tags.
 */
using System.Collections.Generic;

public class GameConstants
{
    public const int BOARD_WIDTH = 5;
    public const int BOARD_HEIGHT = 5;
    /// <summary>
    /// Equals BOARD_WIDTH times BOARD_HEIGHT but is written as a literal, so changing either
    /// dimension means updating this too.
    /// </summary>
    public const int BOARD_COUNT = 25;
    
    public const int STARTER_GLORY = 1000;
    public const int STARTER_IRON = 2500;
    /// <summary>
    /// Every this many levels, the per-level cost increase in GameFormula.UpgradeCostFormula grows
    /// by one.
    /// </summary>
    public const int UPGRADE_COST_STEP = 5;
    public const float ENEMY_VILLAGE_GAP = 51f;



    /// <summary>
    /// Zero-pads the index to six digits, so 42 gives a key ending in _000042.
    /// </summary>
    public const string STRING_FORMAT_LOCALIZATION_KEY = "Moonshine_{0:000000}";
    /// <summary>
    /// Shows at most one decimal, so 12.34 formats as 12.3 and 5 formats as 5, inside a colored tag
    /// pair.
    /// </summary>
    public const string STRING_FORMAT_HP_BONUS = "[000000]HP +{0:#0.#}%[-]";
    public const string STRING_FORMAT_BLACK_ONE = "[000000]{0}[-]";
    public const string STRING_FORMAT_BLACK_INT = "[000000]{0:0}[-]";
    /// <summary>
    /// Groups thousands and drops decimals, so 12345.6 gives 12,346m; the separator follows the
    /// current culture.
    /// </summary>
    public const string STRING_FORMAT_PROGRESS_METER = "{0:#,0}m";
    public const string STRING_FORMAT_PROGRESS_METER_WITH_NAME = "{0:#,0}m ({1})";
    public const string STRING_FORMAT_RESOURCE = "{0:#,##0}";
    public const string STRING_FORMAT_RED_RESOURCE = "[ff0000]{0:#,##0}[-]";
    public const string STRING_FORMAT_SIMPLE_NUMBER = "{0:0}";

    public const int ENEMY_BOSS_INDEX = 103;

    static List<int> m_BossIndices = new List<int>();
    public static List<int> BOSS_INDICES
    {
        get 
        {
            // The list is filled on first access only while it is empty. The shared list itself is
            // returned, so any change a caller makes is seen by all later readers.
            if (m_BossIndices.Count == 0)
            {
                m_BossIndices.Add(107);
                m_BossIndices.Add(110);
                m_BossIndices.Add(111);
                m_BossIndices.Add(112);
                m_BossIndices.Add(113);
                m_BossIndices.Add(114);
                m_BossIndices.Add(115);
                m_BossIndices.Add(116);
                m_BossIndices.Add(117);
                m_BossIndices.Add(118);
            }

            return m_BossIndices; 
        }
    }
    

    public const float COLLIDING_SIZE = 0.25f;
    public const float TILE_WIDTH = 200f;
    public const float TILE_HEIGHT = 200f;
    
    public const float AGGRO_Y_PENALTY = 0f;
    public const float AGGRO_CANNOT_ATTACK_PENALTY = 100f;
    public const float FARMER_BLOCK_RATIO = 0.32f;
    public const int MAX_ARMY_ON_BLOCK = 5;
    public const int MAX_AREAL_TARGETCOUNT = 8;

    public const float BLOCK_FALLING_SPEED = 20f;
    public const float BLOCK_COMBINE_SPEED = 15f;

    public const float FIELD_HERO_SPAWN_POSITION = -7f;
    public const float FIELD_SAFE_RANGE = 4f;
    public const float FIELD_ENEMY_SHOW_RANGE = 9f;
    public const float FIELD_SUMMON_POINT = 10f;
    public const float FIELD_RIGHT_END = 10f;
    public const float FIELD_LENGTH_COEFFICIENT = 0.125f;
    
    public const string UNITY_ADS_DEFAULT_ZONE = "defaultZone";
    public const string UNITY_ADS_VIDEOREWARD_ZONE = "rewardedVideoZone";

    public const int TEXT_TUTORIAL_MODE = 67;
    public const int TEXT_STORY_MODE = 68;
    public const int TEXT_INFINITE_MODE = 69;

    public const int LAST_STAGE_INDEX = 13;

    public const string IAP_DOUBLER_INDEX = "Doubler";
    public const string IAP_STARTER_PACK_INDEX = "StarterPack";

    public const string RUN_LEADERBOARD = "FurthestRun";

    public const string GAMESERVICE_AVAILABLE = "GameServiceAvailable";


    // GoogleAnalytics categories.
    public const string GA_CATEGORY_GAME = "GameProgress";
    public const string GA_CATEGORY_RESOURCE = "Resources";
    public const string GA_CATEGORY_UPGRADE = "Upgrades";
    public const string GA_CATEGORY_PUZZLE = "Puzzle";
    public const string GA_CATEGORY_MONETIZE = "Monetize";

}
