/*
 * Ordinary combat room. It marks itself Normal on spawn and opens its doors automatically once
 * cleared. On entry it starts enemy waves unless it is already cleared. SpawnFirstWaveEnemy sets
 * the wave count from the current level, spawns wave 0 and starts the player's in-room battle
 * passives. ClearThisRoom stops those passives and lowers a generator-wide count.
 */
using UnityEngine;

/*
 *功能：一般的地牢房间
 */
public class NormalDungRoom : DungeonRoom
{

    protected override void OnSpawned()
    {
        base.OnSpawned();
        RoomClass = ClassOfRoom.Normal;
    }

    public override void InitRoomData()
    {
        base.InitRoomData();
        IfAutoOpenDoorOnCleared = true;
    }

    public override void OnPlayerEnterRoom()
    {
        // Re-entry guard: when the player is already tied to this room, the base entry logic and
        // enemy spawning are skipped so waves do not start twice.
        if (MainLevelScene.PlayerSc.RelativeDungRoom == this)
        {
            return;
        }
        base.OnPlayerEnterRoom();
        //针对非通关状态进行敌人生成
        if (!IsCleared)
        {
            SpawnFirstWaveEnemy();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ClearEnemyLink();
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        ClearEnemyLink();
    }

    //清除敌人的连接
    protected void ClearEnemyLink()
    {
    }

    //生成首波敌人
    protected virtual void SpawnFirstWaveEnemy()
    {
        if (IsCleared)
        {//已清除则跳过
            return;
        }

        if (RoomClass == ClassOfRoom.Normal)
        {//要是普通房间
            IsCleared = false;
            HasBeenExplored = false;
            //首先根据当前线路等级来定出总波数
            DecideTotalEnemyWaveByCurWaveLv();
            //生成第一波敌人，注意序列从0开始
            DecidedSpawnWaveEActList[0].SpawnTheWaveEnemyByEffect();
            CurEnemyWaveIndex = 0;

            //增加在房间时的被动行为
            ThePlayer.StartOnRoomInBattlePAb();
        }

    }

    public override void ClearThisRoom()
    {
        base.ClearThisRoom();
        //移除房间时的被动行为
        ThePlayer.StopOnRoomInBattlePAb();

        MMDungeonGenerator.MMDGIns.ReduceURoomPAbRemainTimes();
    }

}
