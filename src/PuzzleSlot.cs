/*
 * Wraps one grid cell at (x, y) that holds at most one Block, and turns board decisions into block
 * changes. Merges rewrite the block's type and index. Summon, boss, grave, combine, process and
 * removal put the block into a named state. The slot's own state machine runs PuzzleSlotState on
 * layer 0, which drops the block once it reaches BlockState_ReadyToRemove.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleSlot : LogicObject
{
    public int x;
    public int y;
    public Block m_ReservedBlock = null;
    protected System.Type m_LastState;

    /// <summary>
    /// State of the held block on layer 0, or null for an empty slot.
    /// </summary>
    public System.Type State { get
        {
            if (m_ReservedBlock == null)
                return null;
            return m_ReservedBlock.CurrentState(0);
        }
    }
    public bool IsEmpty
    {
        get
        {
            return (m_ReservedBlock == null);
        }
    }
    /// <summary>
    /// Reading this property records the current state, so a second read with no state change in
    /// between returns false.
    /// </summary>
    public bool IsChanged
    {
        get
        {
            bool changed = true;
            if (m_ReservedBlock == null)
            {
                changed = (m_LastState != null);
                m_LastState = null;

                return changed;
            }

            changed = (m_ReservedBlock.CurrentState(0) != m_LastState);

            m_LastState = m_ReservedBlock.CurrentState(0);

            return changed;
        }
    }

    public void Fill()
    {
        // 초기 튜토리얼 보드 판을 위한 기능
        if(Manager.Battle.IsInTutorial)
        {
            // Tutorial refills put a blue weapon at index 1 in columns 2 and 4.
            if(x == 2 || x == 4)
            {
                m_ReservedBlock = ManagerEssential.Entity.CreateBlock(x, y, BlockColor.Blue, BlockType.Weapon, 1);
            }
            else
                m_ReservedBlock = ManagerEssential.Entity.CreateBlock(x, y);
        }
        else
            m_ReservedBlock = ManagerEssential.Entity.CreateBlock(x, y);
    }

    public void SummonArmy()
    {
        m_ReservedBlock.SetState(typeof(BlockState_Summon), true);
    }

    public void SummonBoss()
    {
        m_ReservedBlock.SetState(typeof(BlockState_Boss), true);
    }

    /// <summary>
    /// Appends the data, then trims from the end down to MAX_ARMY_ON_BLOCK, keeping the earliest
    /// entries.
    /// </summary>
    public void CreateArmy(List<SummonData> armyData)
    {
        if (m_ReservedBlock == null)
            return;

        m_ReservedBlock.Type = BlockType.Army;
        m_ReservedBlock.m_SummonData.AddRange(armyData);

        while (m_ReservedBlock.m_SummonData.Count > GameConstants.MAX_ARMY_ON_BLOCK)
            m_ReservedBlock.m_SummonData.RemoveAt(m_ReservedBlock.m_SummonData.Count - 1);

        m_ReservedBlock.m_Visual.HideAllConnectors();
    }

    public void CreateIngot(int count)
    {
        if (m_ReservedBlock == null)
            return;

        // A block that is not yet an ingot starts from 0, so its old index is not added. E.g. a
        // farmer given 3 becomes ingot 3, while ingot 4 given 3 is clamped to 5.
        if (m_ReservedBlock.Type != BlockType.Ingot)
            m_ReservedBlock.Index = 0;

        m_ReservedBlock.Type = BlockType.Ingot;
        m_ReservedBlock.Index = Mathf.Clamp(m_ReservedBlock.Index + count, 1, 5);

        m_ReservedBlock.m_Visual.HideAllConnectors();
    }

    public void CreateCamp(int count)
    {
        if (m_ReservedBlock == null)
            return;

        // Same reset as CreateIngot, so a new camp's index equals count clamped to 1..5.
        if (m_ReservedBlock.Type != BlockType.Camp)
            m_ReservedBlock.Index = 0;

        m_ReservedBlock.Type = BlockType.Camp;
        m_ReservedBlock.Index = Mathf.Clamp(m_ReservedBlock.Index + count, 1, 5);

        m_ReservedBlock.m_Visual.HideAllConnectors();
    }

    public void BossAppear()
    {
        if (m_ReservedBlock == null)
            return;

        if (m_ReservedBlock.Type != BlockType.Boss)
            m_ReservedBlock.Index = 0;

        m_ReservedBlock.Type = BlockType.Boss;
        m_ReservedBlock.m_Visual.HideAllConnectors();
    }

    public void ProcessBlock(int code)
    {
        if (m_ReservedBlock == null)
            return;

        // Code 0 picks the first target; any other code picks the second.
        m_ReservedBlock.m_Target = code == 0 ? new Vector2(3.5f, 4) : new Vector2(4, 4);
        m_ReservedBlock.SetState(typeof(BlockState_Process), true);
    }

    public void TurnToGrave()
    {
        if (m_ReservedBlock == null)
            return;

        // A block already of Grave type is left unchanged.
        if (m_ReservedBlock.Type != BlockType.Grave)
           m_ReservedBlock.SetState(typeof(BlockState_TurnToGrave), true);
    }

    public void CombineTo()
    {
        if (m_ReservedBlock == null)
            return;
        m_ReservedBlock.SetState(typeof(BlockState_CombineTo), true);
    }

    public void DestroyBlock()
    {
        // The block is marked for removal, and the slot reads empty at once.
        m_ReservedBlock.SetState(typeof(BlockState_ReadyToRemove), true);
        m_ReservedBlock = null;
    }

    public void Clear()
    {
        m_ReservedBlock = null;
    }
    public override void Init()
    {
        base.Init();
        SetState(typeof(PuzzleSlotState), true);
    }
}

public class PuzzleSlotState : State
{
    public PuzzleSlot m_Slot;
    public PuzzleSlotState()
    {
        m_Layer = 0;
    }
    public override void SetParent(StateMachine stateMachine)
    {
        base.SetParent(stateMachine);
        m_Slot = stateMachine as PuzzleSlot;
    }

    /// <summary>
    /// Empties the slot as soon as the held block reports BlockState_ReadyToRemove.
    /// </summary>
    public override System.Type OnState()
    {
        if(m_Slot.State == typeof(BlockState_ReadyToRemove))
        {
            m_Slot.Clear();
        }

        return null;
    }
}
