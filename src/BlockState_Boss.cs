/*
 * On entry asks the battle manager to spawn the block boss, then leaves for
 * BlockState_ReadyToRemove on the first update. On exit it calls GetBattleObjectsByOwner for the
 * enemy side.
 */
using UnityEngine;
using System;

public class BlockState_Boss : BlockState
{
    public override void OnBegin()
    {
        base.OnBegin();

        Manager.Battle.SpawnBlockBoss();        
    }

    public override Type OnState()
    {
        return typeof(BlockState_ReadyToRemove);
    }

    public override void OnEnd()
    {
        base.OnEnd();
        
        ManagerEssential.Entity.GetBattleObjectsByOwner(BattleOwner.Enemy, false);

    }
}
