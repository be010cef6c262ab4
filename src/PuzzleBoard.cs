/*
 * Runs the tap-to-merge puzzle grid: it builds the grid of slots at Init, refills row 4 every
 * frame, and checks whether any move remains once every slot is stable. A press flood-fills the
 * stable, same-colour neighbours of the pressed slot. The pressed block's colour and the block
 * types in the group then decide the outcome. The group may merge into the pressed slot as an
 * army, camp, ingot or boss, or a full single block may be collected for resources or summoned.
 * When no block is connected and nothing full waits, the last refilled slot becomes a grave and
 * presses are ignored until only graves and bosses remain. m_BoardInitialized gates Update: Init
 * sets it and SetPrepare clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleBoard : MonoBehaviour
{
    /// <summary>
    /// Indexed [x, y], with x below BOARD_WIDTH and y below BOARD_HEIGHT; every init method puts a
    /// slot in each cell, but a slot may hold no block.
    /// </summary>
    public PuzzleSlot[,] m_PuzzleSlots = new PuzzleSlot[GameConstants.BOARD_WIDTH,GameConstants.BOARD_HEIGHT];

    #region ANIMATIONS
    public Animation m_ColorAnim;
    #endregion

    /// <summary>
    /// Set last by Init and cleared by SetPrepare; Update does nothing while it is false.
    /// </summary>
    private bool m_BoardInitialized;

    #region PROCESS
    public Color m_ActivatedColor = Color.white;
    public float m_ActivatedAlpha = 1.0f;
    /// <summary>
    /// Colour of the pressed block, stored by PressAt before the fill and used to pick the merge
    /// branch.
    /// </summary>
    protected BlockColor m_FloodFillColor;
    /// <summary>
    /// Last slot Update refilled in row 4; CheckConnections turns this slot into a grave when no
    /// block is connected.
    /// </summary>
    private Vector2 m_LastFilledPosition = Vector2.zero;
    /// <summary>
    /// Grid position of the pressed block; RecursiveFloodFill tests every candidate against it
    /// through CheckValue.
    /// </summary>
    protected Vector2 m_TargetBlock; 
    public Vector2 ProcessTargetPostion { get { return m_TargetBlock; } }
    /// <summary>
    /// Rewritten by CheckStability each frame the puzzle can progress; true only when every slot
    /// holds a block in BlockState_Stable.
    /// </summary>
    public bool m_IsStable = false;
    /// <summary>
    /// Slots of the current press in visit order; index 0 is always the pressed slot, so every
    /// merge loop starts at 1.
    /// </summary>
    protected List<PuzzleSlot> m_FloodFillSlots = new List<PuzzleSlot>();
    /// <summary>
    /// Recursion depth at which each slot was reached, kept in the same order as m_FloodFillSlots.
    /// </summary>
    protected List<int> m_FloodFillGrades = new List<int>();
    protected List<Block> m_SingleFloodFillList = new List<Block>();
    #endregion

    #region GRAVE
    /// <summary>
    /// Static, so it is shared by every board; Init resets it to -1 and CheckConnections sets it to
    /// the entity tick when a grave is made.
    /// </summary>
    public static int m_GraveTick = -1;
    /// <summary>
    /// While true PressAt ignores input; CheckConnections sets it when it makes a grave and clears
    /// it only once every block is a Grave or Boss type.
    /// </summary>
    private bool m_TurningToGrave;
    public bool m_GraveTutorialPlayed;
    #endregion

    #region RESOURCE ICON
    [SerializeField] GameObject m_ResourceIconPrefab;
    /// <summary>
    /// Pool of inactive icons; PressAt dequeues one per collection, creating one when the pool is
    /// empty, and ReturnResourceIcon puts it back.
    /// </summary>
    private Queue<ResourceIcon> m_ResourceIconQueue = new Queue<ResourceIcon>();
    #endregion

    /// <summary>
    /// Resets the per-battle flags, then builds the grid; Update stays idle until this has run,
    /// because m_BoardInitialized is set only at the end.
    /// </summary>
    public void Init()
    {
        m_GraveTick = -1;
        m_IsStable = false;
        m_TurningToGrave = false;
        
        // A stored value of 1 means the grave tutorial was already shown; any other value or a
        // missing key leaves the flag false.
        m_GraveTutorialPlayed = PlayerPrefs.GetInt("GraveTutorialInformed", 0) == 1;

        if(Manager.Battle.IsInTutorial)
        {
            TutorialInit();
            // Forced false in the tutorial, so the grave tutorial starts there regardless of the
            // stored preference.
            m_GraveTutorialPlayed = false;
        }
        else
        {
            // Normal play creates slots with no blocks; the only refill here is Update's row 4.
            NormalInit();
        }
        m_BoardInitialized = true; 
    }

    public void SetPrepare()
    {
        m_BoardInitialized = false;
    }

    /// <summary>
    /// Checkerboard layout: cells where x and y share parity get a blue weapon with an index from
    /// Manager.Puzzle, the rest green farmers; e.g. (0,0) and (1,1) are weapons, (1,0) is a farmer.
    /// </summary>
    private void GraveTestInit()
    {
        for (int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            for (int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                m_PuzzleSlots[j, i] = ManagerEssential.Entity.CreatePuzzleSlot(j, i);
                if (j % 2 == (i % 2))
                {
                    m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Blue, BlockType.Weapon, Manager.Puzzle.GetWeaponIndex());
                }
                else
                {
                    m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Green, BlockType.Farmer);
                }
            }
        }
    }

    /// <summary>
    /// Row-based layout: each of rows 0 to 4 gets one fixed colour and type across its whole width;
    /// any row past 4 gets a slot with no block.
    /// </summary>
    private void ArmyTestInit()
    {
        for (int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            for (int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                m_PuzzleSlots[j, i] = ManagerEssential.Entity.CreatePuzzleSlot(j, i);

                switch (i)
                {
                    case 0:
                        m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Blue, BlockType.Weapon, Manager.Puzzle.GetWeaponIndex());
                        break;
                    case 1:
                        m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Blue, BlockType.Farmer);
                        break;
                    case 2:
                        m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Green, BlockType.Weapon, Manager.Puzzle.GetWeaponIndex());
                        break;
                    case 3:
                        m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Green, BlockType.Farmer);
                        break;
                    case 4:
                        m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, BlockColor.Blue, BlockType.Farmer);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Column-based layout with every block at index 1: column 0 holds weapons (blue in rows 0 and
    /// 1, red above), column 4 holds farmers (green in rows 0 and 1, red above), and columns 1 to 3
    /// alternate weapon and farmer by row parity; a column past 4 keeps the green farmer default.
    /// </summary>
    private void TutorialInit()
    {
        for (int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            for (int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                m_PuzzleSlots[j, i] = ManagerEssential.Entity.CreatePuzzleSlot(j, i);
                BlockColor color = BlockColor.Green;
                BlockType type = BlockType.Farmer;
                switch(j)
                {
                    case 0:
                        color = i < 2 ? BlockColor.Blue : BlockColor.Red;
                        type = BlockType.Weapon;
                        break;
                    case 1:
                        color = BlockColor.Green;
                        type = i % 2 == 0 ? BlockType.Weapon : BlockType.Farmer;
                        break;
                    case 2:
                        color = BlockColor.Red;
                        type = i % 2 == 0 ? BlockType.Weapon : BlockType.Farmer;
                        break;
                    case 3:
                        color = BlockColor.Blue;
                        type = i % 2 == 0 ? BlockType.Farmer : BlockType.Weapon;
                        break;
                    case 4:
                        color = i < 2 ? BlockColor.Green : BlockColor.Red;
                        type = BlockType.Farmer;
                        break;
                }
                m_PuzzleSlots[j, i].m_ReservedBlock = ManagerEssential.Entity.CreateBlock(j, i, color, type, 1);
            }
        }
    }

    private void NormalInit()
    {
        for (int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            for (int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                m_PuzzleSlots[j, i] = ManagerEssential.Entity.CreatePuzzleSlot(j, i);
            }
        }
    }

    /// <summary>
    /// True when the slot at y - 1 is empty; row 0 never falls. Only y is range-checked here.
    /// </summary>
    public bool IsStartFall(int a_x, int a_y)
    {
        if (a_y <= 0)
            return false;

        return m_PuzzleSlots[a_x, a_y - 1].IsEmpty;
    }

    /// <summary>
    /// Decides whether block b may join a's group. The same cell always passes, even off the board.
    /// Otherwise both cells must be on the board and hold blocks, and b must be stable. Neither
    /// block may be a full army, a camp or ingot at index 5 or more, or a boss, and the colours
    /// must match. Block a itself need not be stable.
    /// </summary>
    public bool CheckValue(int a_x, int a_y, int b_x, int b_y)
    {
        if (a_x == b_x && a_y == b_y)
            return true;
        if (a_x < 0 || a_x >= GameConstants.BOARD_WIDTH)
            return false;
        if (a_y < 0 || a_y >= GameConstants.BOARD_HEIGHT)
            return false;
        if (b_x < 0 || b_x >= GameConstants.BOARD_WIDTH)
            return false;
        if (b_y < 0 || b_y >= GameConstants.BOARD_HEIGHT)
            return false;

        if (m_PuzzleSlots[a_x, a_y] == null)
            return false;
        if (m_PuzzleSlots[b_x, b_y] == null)
            return false;

        if (m_PuzzleSlots[a_x, a_y].m_ReservedBlock == null)
            return false;
        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock == null)
            return false;

        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock.CurrentState(0) != typeof(BlockState_Stable))
            return false;

        // Because full blocks are rejected here, a press on one always yields a one-slot fill,
        // which PressAt treats as a summon or a collection.
        if (m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Type == BlockType.Army && m_PuzzleSlots[a_x, a_y].m_ReservedBlock.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
            return false;
        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Type == BlockType.Army && m_PuzzleSlots[b_x, b_y].m_ReservedBlock.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
            return false;

        // Index 5 is the cap that CreateCamp and CreateIngot clamp to, so 5 or more means full.
        if (m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Type == BlockType.Ingot && m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Index >= 5)
            return false;
        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Type == BlockType.Ingot && m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Index >= 5)
            return false;

        if (m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Type == BlockType.Camp && m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Index >= 5)
            return false;
        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Type == BlockType.Camp && m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Index >= 5)
            return false;
        
        // A pressed block of Boss type therefore fills only its own slot.
        if (m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Type == BlockType.Boss)
            return false;
        if (m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Type == BlockType.Boss)
            return false;

        return m_PuzzleSlots[a_x, a_y].m_ReservedBlock.Color == m_PuzzleSlots[b_x, b_y].m_ReservedBlock.Color;
    }

    /// <summary>
    /// Walks down from y - 1 while slots are empty and returns the row just above the first
    /// occupied one, or 0. E.g. from y = 3 with rows 2 and 1 empty and row 0 filled: 2, 1, then 0
    /// stops, giving 1. If row 2 is filled, the result is y itself.
    /// </summary>
    public int GetCollapseTarget(int x, int y)
    {
        int retVal = y - 1;

        for (; retVal >= 0 && m_PuzzleSlots[x, retVal].IsEmpty; retVal--) ;

        retVal += 1;

        return retVal;
    }

    /// <summary>
    /// Only drops the slot's block reference; the block's state is left as it was.
    /// </summary>
    public void ReleaseAt(int x, int y)
    {
        m_PuzzleSlots[x, y].Clear();
    }

    public void PressAt(Vector2 pos)
    {
        // Float coordinates are truncated toward zero by the int casts.
        PressAt((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Handles one tap. It runs the guards, reports valid input and flood-fills the pressed group,
    /// then applies exactly one rule chosen by the pressed block's colour.
    /// </summary>
    public void PressAt(int x, int y)
    {
        // Any failed guard returns before OnValidInput, so the tap is not reported: the puzzle
        // cannot progress, the cell is off the board or empty, the block is not stable, or a grave
        // is in progress.
        if (!Manager.Battle.CanPuzzleProgress)
            return;

        if (x < 0 || x >= GameConstants.BOARD_WIDTH || y < 0 || y >= GameConstants.BOARD_HEIGHT)
            return;

        if (m_PuzzleSlots[x, y].IsEmpty)
            return;

        if (m_PuzzleSlots[x, y].m_ReservedBlock.CurrentState(0) != typeof(BlockState_Stable))
            return;

        if (m_TurningToGrave)
            return;

        Manager.Battle.OnValidInput();

        // Both lists are fields reused by every press, so they must be emptied before the fill.
        m_FloodFillSlots.Clear();
        m_FloodFillGrades.Clear();
        
        m_FloodFillColor = m_PuzzleSlots[x, y].m_ReservedBlock.Color;
        // Stored before the fill, because RecursiveFloodFill checks each candidate against this
        // position.
        m_TargetBlock = new Vector2(x, y);
        RecursiveFloodFill(x, y, 0);

        switch (m_FloodFillColor)
        {
            // A single army slot acts only when full, by summoning. Larger groups pour every other
            // army's summon data into the pressed slot, where CreateArmy trims anything past
            // MAX_ARMY_ON_BLOCK.
            case BlockColor.Army:
                // 한개짜리 병사 블럭이 눌린 상태라면 소환!
                if (m_FloodFillSlots.Count == 1)
                {
                    if (m_PuzzleSlots[x, y].m_ReservedBlock.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
                    {
                        m_PuzzleSlots[x, y].SummonArmy();
                        ManagerEssential.Audio.PlayOneShot("Army@Collect");
                    }
                }
                else
                {
                    for (int i = 1; i < m_FloodFillSlots.Count; i++)
                    {
                        int target_x = m_FloodFillSlots[i].x;
                        int target_y = m_FloodFillSlots[i].y;
                        m_PuzzleSlots[x, y].CreateArmy(m_PuzzleSlots[target_x, target_y].m_ReservedBlock.m_SummonData);
                        m_PuzzleSlots[target_x, target_y].CombineTo();
                    }

                    // The sound depends on whether the merged army reached the cap.
                    if (m_PuzzleSlots[x, y].m_ReservedBlock.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
                        ManagerEssential.Audio.PlayOneShot("Army@Complete");
                    else
                        ManagerEssential.Audio.PlayOneShot("Army@Combine");
                }
                break;
            // Camp indices add up and are clamped to 5 by CreateCamp. E.g. a pressed camp of 2
            // with neighbours of 1 and 3 becomes 3, then 6, which is clamped to 5.
            case BlockColor.Camp:
                // 한개짜리 병영 블럭이 눌린 상태라면 자원으로 회수함!
                if (m_FloodFillSlots.Count == 1)
                {
                    // A single camp below index 5 ignores the press, though the input was already
                    // reported.
                    if (m_PuzzleSlots[x, y].m_ReservedBlock.Index >= 5)
                    {
                        // The pool grows by one deactivated icon only when it is empty, so the
                        // Dequeue below always has an item.
                        if(m_ResourceIconQueue.Count == 0)
                        {
                            GameObject icon = NGUITools.AddChild(gameObject, m_ResourceIconPrefab);
                            m_ResourceIconQueue.Enqueue(icon.GetComponent<ResourceIcon>());
                            icon.SetActive(false);
                        }

                        ResourceIcon resourceIcon = m_ResourceIconQueue.Dequeue();
                        resourceIcon.gameObject.SetActive(true);
                        // The second argument is 0 for camp collections and 1 for ingot
                        // collections.
                        resourceIcon.Init(m_PuzzleSlots[x, y].m_ReservedBlock.m_Visual.transform.localPosition, 0);

                        Manager.Battle.Glory++;
                        ManagerEssential.Audio.PlayOneShot("House@Collect");
                        // DestroyBlock marks the block for removal and empties the slot at once.
                        m_PuzzleSlots[x, y].DestroyBlock();
                    }
                }
                else
                {
                    ManagerEssential.Audio.PlayOneShot("House@Combine");
                    for (int i = 1; i < m_FloodFillSlots.Count; i++)
                    {
                        int target_x = m_FloodFillSlots[i].x;
                        int target_y = m_FloodFillSlots[i].y;
                        m_PuzzleSlots[x, y].CreateCamp(m_PuzzleSlots[target_x, target_y].m_ReservedBlock.Index);
                        m_PuzzleSlots[target_x, target_y].CombineTo();
                    }
                }
                break;
            // Mirrors the camp branch, using CreateIngot, Iron and the iron sounds.
            case BlockColor.Ingot:
                // 한개짜리 제련소 블럭이 눌린 상태라면 자원으로 회수함!
                if (m_FloodFillSlots.Count == 1)
                {
                    if (m_PuzzleSlots[x, y].m_ReservedBlock.Index >= 5)
                    {
                        if (m_ResourceIconQueue.Count == 0)
                        {
                            GameObject icon = NGUITools.AddChild(gameObject, m_ResourceIconPrefab);

                            m_ResourceIconQueue.Enqueue(icon.GetComponent<ResourceIcon>());
                            icon.SetActive(false);
                        }

                        ResourceIcon resourceIcon = m_ResourceIconQueue.Dequeue();
                        resourceIcon.gameObject.SetActive(true);
                        resourceIcon.Init(m_PuzzleSlots[x, y].m_ReservedBlock.m_Visual.transform.localPosition, 1);

                        Manager.Battle.Iron++;
                        ManagerEssential.Audio.PlayOneShot("Iron@Collect");
                        m_PuzzleSlots[x, y].DestroyBlock();
                    }
                }
                else
                {
                    ManagerEssential.Audio.PlayOneShot("Iron@Combine");
                    for (int i = 1; i < m_FloodFillSlots.Count; i++)
                    {
                        int target_x = m_FloodFillSlots[i].x;
                        int target_y = m_FloodFillSlots[i].y;
                        m_PuzzleSlots[x, y].CreateIngot(m_PuzzleSlots[target_x, target_y].m_ReservedBlock.Index);
                        m_PuzzleSlots[target_x, target_y].CombineTo();
                    }
                }
                break;
            // The pressed block becomes a Boss type, and every other block of the group is
            // combined away.
            case BlockColor.Grave:
                m_PuzzleSlots[x, y].BossAppear();
                for (int i = 1; i < m_FloodFillSlots.Count; i++)
                {
                    int target_x = m_FloodFillSlots[i].x;
                    int target_y = m_FloodFillSlots[i].y;
                    m_PuzzleSlots[target_x, target_y].CombineTo();
                }
                break;
            // Boss presses never merge; the block is switched to its boss state.
            case BlockColor.Boss:
                ManagerEssential.Audio.PlayOneShot("Boss@Collect");
                m_PuzzleSlots[x, y].SummonBoss();
                break;
            // Ordinary colours: the group is split by block type into empty, weapon and farmer
            // slots. The mix picks between making an army, a camp or an ingot, or moving a type
            // onto an empty pressed block.
            default:
                List<PuzzleSlot> emptyBlocks = m_FloodFillSlots.FindAll(delegate (PuzzleSlot obj) { return obj.m_ReservedBlock.Type == BlockType.Empty; });
                List<PuzzleSlot> weaponBlocks = m_FloodFillSlots.FindAll(delegate (PuzzleSlot obj) { return obj.m_ReservedBlock.Type == BlockType.Weapon; });
                List<PuzzleSlot> farmerBlocks = m_FloodFillSlots.FindAll(delegate (PuzzleSlot obj) { return obj.m_ReservedBlock.Type == BlockType.Farmer; });

                // A mixed group gets one summon entry per farmer that has a weapon to pair with,
                // so the army receives min(farmers, weapons) entries. E.g. 3 farmers and 2 weapons
                // give 2 entries, using the gear indices of weapons 0 and 1.
                if (farmerBlocks.Count > 0 && weaponBlocks.Count > 0)
                {
                    // Orders farmers by Index, highest first.
                    farmerBlocks.Sort(delegate (PuzzleSlot a, PuzzleSlot b)
                    {
                        return a.m_ReservedBlock.Index > b.m_ReservedBlock.Index ? -1 : 1;
                    });

                    List<SummonData> armyData = new List<SummonData>();
                    for (int i = 0; i < farmerBlocks.Count; i++)
                    {
                        if (i < weaponBlocks.Count)
                        {
                            SummonData data = new SummonData();
                            data.m_GearIndex = weaponBlocks[i].m_ReservedBlock.Index;
                            armyData.Add(data);
                        }
                        else
                            continue;
                    }
                    m_PuzzleSlots[x, y].CreateArmy(armyData);

                    for (int i = 1; i < m_FloodFillSlots.Count; i++)
                    {
                        int target_x = m_FloodFillSlots[i].x;
                        int target_y = m_FloodFillSlots[i].y;
                        m_PuzzleSlots[target_x, target_y].CombineTo();
                    }

                    if (m_PuzzleSlots[x, y].m_ReservedBlock.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
                        ManagerEssential.Audio.PlayOneShot("Army@Complete");
                    else
                        ManagerEssential.Audio.PlayOneShot("Army@Birth");
                }
                else
                {
                    // A group made only of empty-type blocks changes nothing.
                    if (weaponBlocks.Count == 0 && farmerBlocks.Count == 0)
                        return;

                    // Farmers only: a single farmer copies its type and index onto an empty-type
                    // pressed block and absorbs the group's empties, while several farmers make a
                    // camp.
                    if (weaponBlocks.Count == 0)
                    {
                        if (farmerBlocks.Count == 1)
                        {
                            if (m_PuzzleSlots[x, y].m_ReservedBlock.Type == BlockType.Empty)
                            {
                                m_PuzzleSlots[x, y].m_ReservedBlock.Type = farmerBlocks[0].m_ReservedBlock.Type;
                                m_PuzzleSlots[x, y].m_ReservedBlock.Index = farmerBlocks[0].m_ReservedBlock.Index;
                            }

                            if (emptyBlocks.Count > 0)
                            {
                                for (int i = 1; i < m_FloodFillSlots.Count; i++)
                                {
                                    int target_x = m_FloodFillSlots[i].x;
                                    int target_y = m_FloodFillSlots[i].y;
                                    m_PuzzleSlots[target_x, target_y].CombineTo();
                                }
                            }
                        }
                        else
                        {
                            // Camp size is the whole group count, including empties and the
                            // pressed slot. E.g. 3 farmers and 1 empty give index 4, since
                            // CreateCamp starts a new camp from 0.
                            m_PuzzleSlots[x, y].CreateCamp(m_FloodFillSlots.Count);
                            for (int i = 1; i < m_FloodFillSlots.Count; i++)
                            {
                                int target_x = m_FloodFillSlots[i].x;
                                int target_y = m_FloodFillSlots[i].y;
                                m_PuzzleSlots[target_x, target_y].CombineTo();
                            }

                            // Index 5 after the clamp means the camp is already full.
                            if (m_PuzzleSlots[x, y].m_ReservedBlock.Index >= 5)
                                ManagerEssential.Audio.PlayOneShot("House@Complete");
                            else
                                ManagerEssential.Audio.PlayOneShot("House@Birth");
                        }
                    }
                    else if (farmerBlocks.Count == 0)
                    {
                        // Weapons only: a single weapon acts only when empties are in the group;
                        // without them the press changes nothing.
                        if (weaponBlocks.Count == 1)
                        {
                            if (emptyBlocks.Count > 0)
                            {
                                if (m_PuzzleSlots[x, y].m_ReservedBlock.Type == BlockType.Empty)
                                {
                                    m_PuzzleSlots[x, y].m_ReservedBlock.Type = weaponBlocks[0].m_ReservedBlock.Type;
                                    m_PuzzleSlots[x, y].m_ReservedBlock.Index = weaponBlocks[0].m_ReservedBlock.Index;
                                }

                                for (int i = 1; i < m_FloodFillSlots.Count; i++)
                                {
                                    int target_x = m_FloodFillSlots[i].x;
                                    int target_y = m_FloodFillSlots[i].y;
                                    m_PuzzleSlots[target_x, target_y].CombineTo();
                                }                            
                            }
                        }
                        else
                        {
                            // Sized as in the camp case: the group count feeds CreateIngot and is
                            // clamped to 5.
                            m_PuzzleSlots[x, y].CreateIngot(m_FloodFillSlots.Count);
                            for (int i = 1; i < m_FloodFillSlots.Count; i++)
                            {
                                int target_x = m_FloodFillSlots[i].x;
                                int target_y = m_FloodFillSlots[i].y;
                                m_PuzzleSlots[target_x, target_y].CombineTo();
                            }

                            if (m_PuzzleSlots[x, y].m_ReservedBlock.Index >= 5)
                                ManagerEssential.Audio.PlayOneShot("Iron@Complete");
                            else
                                ManagerEssential.Audio.PlayOneShot("Iron@Birth");
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Deactivates a finished icon and returns it to the pool that PressAt draws from.
    /// </summary>
    public void ReturnResourceIcon(ResourceIcon icon)
    {
        icon.gameObject.SetActive(false);
        m_ResourceIconQueue.Enqueue(icon);
    }

    /// <summary>
    /// Returns the neighbours at x + 1, x - 1, y + 1 and y - 1, in that order, that CheckValue
    /// accepts as group partners of (x, y).
    /// </summary>
    public List<Block> GetNearMatchingBlocks(int x, int y)
    {
        List<Block> retVal = new List<Block>();

        if (CheckValue(x, y, x + 1, y))
            retVal.Add(m_PuzzleSlots[x + 1, y].m_ReservedBlock);
        if (CheckValue(x, y, x - 1, y))
            retVal.Add(m_PuzzleSlots[x - 1, y].m_ReservedBlock);
        if (CheckValue(x, y, x, y + 1))
            retVal.Add(m_PuzzleSlots[x, y + 1].m_ReservedBlock);
        if (CheckValue(x, y, x, y - 1))
            retVal.Add(m_PuzzleSlots[x, y - 1].m_ReservedBlock);

        return retVal;
    }

    /// <summary>
    /// Same four neighbours, filtered only by CheckInBoard, so colour and block state are ignored.
    /// </summary>
    public List<Block> GetNearBlocks(int x, int y)
    {
        List<Block> retVal = new List<Block>();

        if (CheckInBoard(x + 1, y))
            retVal.Add(m_PuzzleSlots[x + 1, y].m_ReservedBlock);

        if (CheckInBoard(x - 1, y))
            retVal.Add(m_PuzzleSlots[x - 1, y].m_ReservedBlock);

        if (CheckInBoard(x, y + 1))
            retVal.Add(m_PuzzleSlots[x, y + 1].m_ReservedBlock);

        if (CheckInBoard(x, y - 1))
            retVal.Add(m_PuzzleSlots[x, y - 1].m_ReservedBlock);

        return retVal;
    }

    /// <summary>
    /// Also false for an on-board cell whose slot holds no block.
    /// </summary>
    public bool CheckInBoard(int x, int y)
    {
        if (x < 0 || x >= GameConstants.BOARD_WIDTH)
            return false;

        if (y < 0 || y >= GameConstants.BOARD_HEIGHT)
            return false;

        if (m_PuzzleSlots[x, y].m_ReservedBlock == null)
            return false;

        return true;
    }

    /// <summary>
    /// Depth-first fill over the four neighbours. A cell is added once, and only if it is on the
    /// board, holds a stable block, is not yet listed and is accepted by CheckValue against the
    /// pressed position. Recursion depth is bounded by the number of slots.
    /// </summary>
    private void RecursiveFloodFill(int x, int y, int value)
    {
        if (x < 0)
            return;
        if (x >= GameConstants.BOARD_WIDTH)
            return;

        if (y < 0)
            return;
        if (y >= GameConstants.BOARD_HEIGHT)
            return;

        if (m_PuzzleSlots[x, y].IsEmpty)
            return;

        if (m_PuzzleSlots[x, y].m_ReservedBlock.CurrentState(0) != typeof(BlockState_Stable))
            return;

        // Prevents revisits; without this check two neighbours would recurse into each other
        // without end.
        if (m_FloodFillSlots.Contains(m_PuzzleSlots[x, y]))
            return;

        if (!CheckValue((int)m_TargetBlock.x, (int)m_TargetBlock.y, x, y))
            return;

        // The grade and the slot are added together, so both lists keep matching indices.
        m_FloodFillGrades.Add(value);
        m_FloodFillSlots.Add(m_PuzzleSlots[x, y]);

        RecursiveFloodFill(x + 1, y, value + 1);
        RecursiveFloodFill(x - 1, y, value + 1);
        RecursiveFloodFill(x, y - 1, value + 1);
        RecursiveFloodFill(x, y + 1, value + 1);
    }

    /// <summary>
    /// Stops at the first missing slot or unstable block; an empty slot also fails, because its
    /// State is null.
    /// </summary>
    public void CheckStability()
    {
        m_IsStable = true;
        for(int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            if (!m_IsStable)
            {
                i = GameConstants.BOARD_HEIGHT;
                break;
            }

            for(int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                if (!m_IsStable)
                    break;

                if (m_PuzzleSlots[j, i] == null)
                {
                    m_IsStable = false;
                    break;
                }
                if (m_PuzzleSlots[j, i].State != typeof(BlockState_Stable))
                    m_IsStable = false;
            }
        }
    }

    /// <summary>
    /// Runs only on a stable board, so every slot holds a block here. It finds whether any block is
    /// directly connected, whether any block is full, and whether all blocks are graves or bosses.
    /// It then toggles panic mode or makes a grave.
    /// </summary>
    public void CheckConnections()
    {
        bool anyActive = false;
        bool onAlert = false;
        bool noMatch = true;

        for (int i = 0; i < GameConstants.BOARD_HEIGHT; i++)
        {
            for (int j = 0; j < GameConstants.BOARD_WIDTH; j++)
            {
                Block block = m_PuzzleSlots[j, i].m_ReservedBlock;
                anyActive = anyActive | block.IsDirectlyConnected;

                switch(block.Type)
                {
                    case BlockType.Camp:
                        onAlert = onAlert | (block.Index >= 5);
                        break;
                    case BlockType.Ingot:
                        onAlert = onAlert | (block.Index >= 5);
                        break;
                    case BlockType.Army:
                        onAlert = onAlert | (block.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK);
                        break;
                }
                // noMatch stays true only if every block is a Grave or Boss type.
                if (block.Type != BlockType.Grave && block.Type != BlockType.Boss)
                    noMatch = false;
            }
        }

        if(m_TurningToGrave && noMatch)
        {
            m_TurningToGrave = false;
        }

        // With no connected block, a full block waiting for collection raises panic mode.
        // Otherwise, unless the board is all graves and bosses, the last refilled slot turns to a
        // grave and presses are blocked. With nothing connected, nothing full and only graves and
        // bosses, panic mode is left as it was.
        if (!anyActive)
        {
            if (onAlert)
            {
                Manager.Puzzle.SetPanicMode(true);
            }
            else if(!noMatch)
            {
                int x = (int)m_LastFilledPosition.x;
                int y = (int)m_LastFilledPosition.y;

                m_TurningToGrave = true;
                m_PuzzleSlots[x, y].TurnToGrave();
                m_GraveTick = ManagerEssential.Entity.CurrentTick;

                // The tutorial starts only while it is not marked as played.
                if(!m_GraveTutorialPlayed)
                    Manager.Battle.StartGraveTutorial();
            }
        }
        else
        {
            Manager.Puzzle.SetPanicMode(false);
        }
    }

    /// <summary>
    /// Each frame the puzzle can progress, empty slots in row 4 are refilled and stability is
    /// checked; connections are checked only on a stable board.
    /// </summary>
    private void Update()
    {
        if (!ManagerEssential.IsInitialized())
            return;
        if (!m_BoardInitialized)
            return;
        if (Manager.Battle.CanPuzzleProgress)
        {
            // Only row 4 is refilled, and null slots are skipped.
            int j = 4;
            for (int i = 0; i < GameConstants.BOARD_WIDTH; i++)
            {
                if (m_PuzzleSlots[i, j] == null) continue;

                if (m_PuzzleSlots[i, j].IsEmpty)
                {
                    m_LastFilledPosition = new Vector2(i, j);
                    m_PuzzleSlots[i, j].Fill();
                }
            }

            CheckStability();
            if (m_IsStable)
            {
                CheckConnections();
            }
        }
    }
}
