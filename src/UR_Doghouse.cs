/*
 * Event room whose quest opens a door and spawns the first specific wave 1.5 s later. The quest
 * completes when the last enemy dies: spawning is suspended, enemies are stopped, the room is
 * cleared, and all loot is decided and dropped 0.8 s afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 小狗屋房间
/// </summary>
public class UR_Doghouse : UnderRoom
{
    [Tooltip("")]
    public BasicGizmos Door;

    public override void RedoMidway(MMMobile.SaveDataContainer _container)
    {
        base.RedoMidway(_container);
        //如果已经完成了，则小宝藏猎人收进去
        if (QuestState == StateOfQuest.Completed)
        {
            for (int i = 0; i < RelativeNPCList.Count; i++)
            {
                RelativeNPCList[i].HideNPC();
            }
        }
    }
    protected override void QuestStartFunc()
    {
        base.QuestStartFunc();
        StartCoroutine(OpenTheDoor());
        MainLevelScene.PlayerSc.TriggerOnStartEventRoomBattle();
    }


    protected override void OnTheLastEnemyKilled()
    {
        base.OnTheLastEnemyKilled();

        RoomQuestComplete();
    }
    public override void RoomQuestComplete()
    {
        base.RoomQuestComplete();
        // RedoMidway hides the related NPCs whenever this state reads Completed.
        QuestState = StateOfQuest.Completed;
        SuspendSpawningEnemy();
        StopAllEnemyWorking();
        ClearThisRoom();

        //延迟生成
        StartCoroutine(DelayDropLoot());
    }

    protected IEnumerator OpenTheDoor()
    {
        Door.GizAnimator.SetBool("OpenDoor", true);
        yield return new WaitForSeconds(1.5f);
        SpawnSpecWaveEActList[0].SpawnTheWaveEnemyByEffect();
    }
    protected IEnumerator DelayDropLoot()
    {
        yield return new WaitForSeconds(0.8f);
        DecideAllLoot();
        DropAllLoot();
    }
}
