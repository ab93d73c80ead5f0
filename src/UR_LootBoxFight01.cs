/*
 * Event room where the player defends locked loot boxes from a thief enemy. On first entry,
 * SpawnAllLootFightBox places a random loot box at each position and locks it. Starting the quest
 * pans the camera to the thief, spawns it, and hands it the boxes and matching unlock points.
 * After its fake unlock show, the first enemy wave arrives WaitingTimeForFirstWave seconds later.
 * The quest completes when the last enemy dies, or when the thief dies with no enemies alive;
 * completion unlocks every tracked box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 第一个补给箱争夺房间
/// </summary>
public class UR_LootBoxFight01 : UnderRoom
{
    [Header("补给箱争夺")]
    [Tooltip("单独生成开锁怪的Act")]
    public RoomActions.SpawnSpecificWaveEnemy SpawnThiefAct;
    protected LootBoxThief MyThief;
    protected float PassedWaitingTime;
    protected bool WaitingFirstWaveFlag;
    [Tooltip("三个箱子摆放位置")]
    public List<Transform> LootBoxPosList;
    [Tooltip("争夺的三个补给箱")]
    public List<RoomLootBox> FightLootBoxList;
    [Tooltip("三个开锁点位(顺序需和箱子位置对应)")]
    public List<Transform> UnlockPosList;

    [Tooltip("开锁进度条预制体")]
    public GameObject UnlockProcessBarPre;
    protected ProcessBarUI m_UnlockProcessBar;

    [Tooltip("演出用的假箱子")]
    public FakeLootBox TheLootBoxForShow;

    /// <summary>
    /// Set once the fight boxes exist, so re-entering the room does not spawn a second set; cleared
    /// when the room is despawned.
    /// </summary>
    protected bool m_IsBoxSpawned;
    [Tooltip("生成第一波敌人的等待时间")]
    public float WaitingTimeForFirstWave = 5f;
    public override void RedoMidway(MMMobile.SaveDataContainer _container)
    {
        base.RedoMidway(_container);
        // The box list is emptied on reload, and AfterLinkBox adds boxes back.
        FightLootBoxList.Clear();
        if (QuestState == StateOfQuest.Completed)
        {
            for (int i = 0; i < RelativeNPCList.Count; i++)
            {
                RelativeNPCList[i].HideNPC();
            }
        }
    }
    public override void AfterLinkBox(RoomLootBox box)
    {
        //为这个补给箱上一个锁定组件
        m_IsBoxSpawned = true;

        FightLootBoxList.Add(box);
        box.LootAction = LootManager.LootMngIns.AdditGearLootAct;
        // A completed quest leaves a linked box usable; otherwise the box gets a lock effect and
        // interaction stays off until RoomQuestComplete.
        if (QuestState == StateOfQuest.Completed)
        {
            box.CanInteract = true;
        }
        else
        {
            box.SpawnMyLockEffect();

            box.ToggleInteractPermit(false, box.gameObject);
        }

    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        m_IsBoxSpawned = false;
        if (TheLootBoxForShow)
        {
            TheLootBoxForShow.DireDespawnLockEffect();
        }
    }
    public override void InitRoomData()
    {
        base.InitRoomData();
        // The thief act and the show box are set up only while the quest is unfinished; a
        // completed room hides the show box.
        if (QuestState != StateOfQuest.Completed)
        {
            SpawnThiefAct.InitRoomAction(this);
            SpawnThiefAct.OnSpawnCompletedEvent += OnThiefSpawned;
            TheLootBoxForShow.AssignRelativeRoom(this);
            TheLootBoxForShow.SpawnMyLockEffect();
        }
        else
        {
            TheLootBoxForShow.gameObject.SetActive(false);
        }
    }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        if (!m_IsBoxSpawned && QuestState != StateOfQuest.Completed)
        {
            SpawnAllLootFightBox();
            m_IsBoxSpawned = true;
        }

    }
    protected void SpawnAllLootFightBox()
    {
        FightLootBoxList.Clear();
        List<int> TempIndex = new List<int>();
        for (int i = 0; i < LootBoxPosList.Count; i++)
        {
            // Each position draws a loot act at random, so one act can serve several positions; it
            // is re-pointed at the current position before deciding and spawning.
            int indexOfLoot = Random.Range(0, RoomLootActList.Count);
            RActSpawnLoot tempLootAct = RoomLootActList[indexOfLoot];
            tempLootAct.LootBoxDropPos = LootBoxPosList[i];
            tempLootAct.DecideTheLoot();
            tempLootAct.SpawnDecidedLoot();
            if (tempLootAct.SpawnedLootBox)
            {
                // Boxes stay non-interactive after appearing until the quest completes.
                tempLootAct.SpawnedLootBox.CanInteractAfterAppear = false;
                FightLootBoxList.Add(tempLootAct.SpawnedLootBox);
                tempLootAct.SpawnedLootBox.SpawnMyLockEffect();
            }
            else
            {
                TempIndex.Add(i);
            }

        }
        // Positions that got no box lose their unlock point, so the remaining unlock points still
        // line up with FightLootBoxList by index. Removing from the highest index down keeps the
        // lower indices valid. Example: boxes missing at 0 and 2 remove index 2, then index 0.
        for (int i = TempIndex.Count - 1; i >= 0; i--)
        {
            UnlockPosList.RemoveAt(TempIndex[i]);
        }
    }

    protected override void QuestStartFunc()
    {
        base.QuestStartFunc();
        StartCoroutine(SpawnTheThief());
        MainLevelScene.PlayerSc.TriggerOnStartEventRoomBattle();
    }
    protected virtual IEnumerator SpawnTheThief()
    {
        ThePlayer.TogglePlayerActionPermit(false, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        // Player input and camera follow are taken over while the camera pans to the thief's spawn
        // point for 1.25 s; the spawn waits 1.3 s so the pan finishes first.
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(SpawnThiefAct.SpawnInfoByWaveLv[0].SpawnPos.position, 1.25f);
        yield return new WaitForSeconds(1.3f);
        SpawnThiefAct.SpawnTheWaveEnemyByEffect();
    }
    protected void OnThiefSpawned()
    {
        // Only the first spawned enemy of the thief act is used as the thief.
        if (SpawnThiefAct.SpawnedEnemyThisWave.Count == 0)
            return;
        MyThief = SpawnThiefAct.SpawnedEnemyThisWave[0].GetComponent<LootBoxThief>();
        MyThief.GetLootBoxList(FightLootBoxList, UnlockPosList);
        MyThief.DoFakeUnlockAction();


    }
    public void AfterThiefFakeUnlockShow()
    {
        StartCoroutine(WaitToSpawnFirstWaveEnemy());
        BackCameraAndRecoverPlayerAction(1f);
    }
    protected IEnumerator WaitToSpawnFirstWaveEnemy()
    {
        WaitingFirstWaveFlag = true;
        yield return new WaitForSeconds(WaitingTimeForFirstWave);
        // RoomQuestComplete clears this flag, so if the quest completes during the wait, no wave
        // spawns.
        if (WaitingFirstWaveFlag)
        {
            WaitingFirstWaveFlag = false;
            SpawnSpecWaveEActList[0].SpawnTheWaveEnemyByEffect();
        }
    }
    protected override void OnTheLastEnemyKilled()
    {
        base.OnTheLastEnemyKilled();

        RoomQuestComplete();
    }
    public void OnThiefDieCheck()
    {
        SuspendSpawningEnemy();
        // A thief death ends the quest at once only when no enemies are alive; otherwise the last
        // kill completes it through OnTheLastEnemyKilled.
        if (CurRoomAliveEnemyList.Count == 0)
        {
            RoomQuestComplete();
        }

    }
    public void OnAllLootBoxHasBeenStolen()
    {
        SuspendSpawningEnemy();
    }

    public override void RoomQuestComplete()
    {
        base.RoomQuestComplete();
        WaitingFirstWaveFlag = false;
        StopCoroutine(WaitToSpawnFirstWaveEnemy());
        // Every tracked box becomes interactive and shows its unlocked state.
        for (int i = 0; i < FightLootBoxList.Count; i++)
        {
            FightLootBoxList[i].ToggleInteractPermit(true, FightLootBoxList[i].gameObject);
            FightLootBoxList[i].SetLockEffectUnlocked();
        }
    }

    public void ShowUnlockProcessBar(float maxTime)
    {
        // The bar runs left to right from 0 to maxTime.
        m_UnlockProcessBar = BattleInfoShowMng.BIMInstance.ShowProcessBar(ProcessBarUI.ProcessbarType.LeftToRight, UnlockProcessBarPre, 0, maxTime, false);
    }
    public void CloseUnlockProcessBar()
    {
        BattleInfoShowMng.BIMInstance.HideProcessBar(m_UnlockProcessBar);
    }
}
