/*
 * Timed event room: the quest opens every cage door, spawns the decided wave 1.5 s later and
 * starts the timer, updating a progress bar on each tick. The last enemy dying goes through
 * StopTiming, which completes the quest and hides the bar. The loot-drop coroutine is started at
 * most once per spawn of the room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 四面牢笼房间
/// </summary>
public class UR_QuartetCage : UnderRoom
{
    [Header("四面牢笼")]
    [Tooltip("")]
    public List<BasicGizmos> CageDoorList;

    protected ProcessBarUI m_CurProcessBar;
    protected Coroutine m_LootAllCoro;

    public override void RedoMidway(MMMobile.SaveDataContainer _container)
    {
        base.RedoMidway(_container);
        if (QuestState == StateOfQuest.Completed)
        {
            for (int i = 0; i < RelativeNPCList.Count; i++)
            {
                RelativeNPCList[i].HideNPC();
            }
        }
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Clearing the handle on despawn lets a respawned room drop its loot again.
        m_LootAllCoro = null;
    }

    protected override void OnTimerEveryTick()
    {
        base.OnTimerEveryTick();
        // The fill is the elapsed fraction: for example, 15 s passed of a 60 s target gives 0.25.
        // QuestStartFunc must already have created m_CurProcessBar.
        m_CurProcessBar.UpdateProcess(ProcessBarUI.ProcessbarType.LeftToRight, PassedTime / TimerTargetTime);
    }
    protected override void QuestStartFunc()
    {
        base.QuestStartFunc();
        m_CurProcessBar = BattleInfoShowMng.BIMInstance.ShowProcessBar(ProcessBarUI.ProcessbarType.LeftToRight, 0, -1, false);
        StartCoroutine(OpenDoorAndCallEnemy());
        MainLevelScene.PlayerSc.TriggerOnStartEventRoomBattle();
    }

    protected IEnumerator OpenDoorAndCallEnemy()
    {
        for (int i = 0; i < CageDoorList.Count; i++)
        {
            CageDoorList[i].GizAnimator.SetBool("OpenDoor", true);
        }
        yield return new WaitForSeconds(1.5f);
        //召唤整波敌人
        DecidedSpawnWaveEActList[0].SpawnTheWaveEnemyByEffect();

        //开始计时
        StartToTime();
    }
    //时间倒计时，中止一些计时
    protected override void StopTiming()
    {
        base.StopTiming();
        //计时过程中，敌人都死了，也会被视为完成了任务
        RoomQuestComplete();

        BattleInfoShowMng.BIMInstance.HideProcessBar(m_CurProcessBar);
    }

    public override void RoomQuestComplete()
    {
        SuspendSpawningEnemy();
        StopAllEnemyWorking();
        ClearThisRoom();
        base.RoomQuestComplete();
        QuestState = StateOfQuest.Completed;
        //敌人都死了，掉落箱子
        if (m_LootAllCoro == null)
        {
            // The handle guard means repeated completion calls drop the loot only once, 1.5 s
            // after the first call.
            m_LootAllCoro = StartCoroutine(DelayDropAllLoot(1.5f));
        }
    }
    protected override void OnTheLastEnemyKilled()
    {
        StopTiming();
    }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        Debug.Log($"enter : {this.gameObject.name}, isClear {IsCleared}");
    }
}
