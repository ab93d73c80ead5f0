/*
 * Runs the tutorial shooting-range room: it spawns the target wave for the current tutorial phase,
 * tracks the live targets and tells TutorialManager when the last one falls, then drops gear boxes
 * and watches for the player picking up every expected item. InitRoomData registers the room with
 * the manager. OnPlayerEnterRoom subscribes to a wave's spawn-completed event so that
 * OnEnemySpawnCompleted fills TargetEList_Combat after SpawnEnemyForCombat runs.
 * CheckIfCleanAllEnemy then removes targets until none are left. The Set methods write the first
 * equipment ID of loot acts 0 to 2, and the Drop methods read those IDs back as the expected
 * pickups for CheckIfGetTheGear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
///<summary>
/// 教学关 靶场房间类
///</summary>
public class TutorialRangeRoom : BasicTutorialRoom
{
    [Header("靶场房相关")]
    [Tooltip("第一次战斗生成的敌人act")]
    public RoomActions.SpawnSpecificWaveEnemy EnemyWave_Combat01;
    [Tooltip("第二次战斗生成的敌人act")]
    public RoomActions.SpawnSpecificWaveEnemy EnemyWave_Combat02;
    /// <summary>
    /// Wave act whose spawned enemies become the targets; it starts as the first wave and
    /// SpawnEnemyForCombat switches it per phase.
    /// </summary>
    protected RoomActions.SpawnSpecificWaveEnemy curEnemyWaveAct;
    public List<TutorialTargetEnemy> TargetEList_Combat = new List<TutorialTargetEnemy>();    //存放战斗中的靶子

    /// <summary>
    /// First equipment IDs of the loot acts dropped by the last Drop call; CheckIfGetTheGear
    /// compares pickups against this list.
    /// </summary>
    protected List<int> AllLootGearIDList = new List<int>();
    protected List<int> CurGotGearIDList = new List<int>();
    protected void OnDestroy()
    {
        TargetEList_Combat.Clear();
    }
    public override void InitRoomData()
    {
        base.InitRoomData();
        TutorialManager.TutorialMngIns.AssignMyRangeRoom(this);
        curEnemyWaveAct = EnemyWave_Combat01;
        TargetEList_Combat.Clear();
        // With this off, clearing the range room does not open its doors by itself.
        IfAutoOpenDoorOnCleared = false;
    }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();

        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.Combat01:
                //也许战斗中途退出的情况，那么退出战斗后再进入，应该不再有进房——》播对话——》开战过程
                if (TutorialManager.TutorialMngIns.HasEnterRangeRoomInCombat01P && TutorialManager.TutorialMngIns.CurTaskExeState != TutorialManager.ExeStateOfCurTask.Fail)
                    return;

                // Subscribing here lets OnEnemySpawnCompleted rebuild the target list once this
                // wave finishes spawning.
                EnemyWave_Combat01.OnSpawnCompletedEvent += OnEnemySpawnCompleted;
                StartCoroutine(TutorialManager.TutorialMngIns.OnEnterRangeRoomInCombat01P());
                break;
            case TutorialManager.PhaseOfTutorial.Combat02:
                //也许战斗中途退出的情况，那么退出战斗后再进入，应该不再有进房——》播对话——》开战过程
                if (TutorialManager.TutorialMngIns.HasEnterRangeRoomInCombat02P && TutorialManager.TutorialMngIns.CurTaskExeState != TutorialManager.ExeStateOfCurTask.Fail)
                    return;

                EnemyWave_Combat02.OnSpawnCompletedEvent += OnEnemySpawnCompleted;
                StartCoroutine(TutorialManager.TutorialMngIns.OnEnterRangeRoomInCombat02P());
                break;
            // TalentBattle reuses the second wave, so it listens to that act, has no first-entry
            // guard, and plays the start dialog again only after a failed attempt.
            case TutorialManager.PhaseOfTutorial.TalentBattle:
                EnemyWave_Combat02.OnSpawnCompletedEvent += OnEnemySpawnCompleted;
                if (TutorialManager.TutorialMngIns.CurTaskExeState == TutorialManager.ExeStateOfCurTask.Fail)
                {
                    DialogManager.StartNPCDialog(TutorialRob.StartLv4Battle, TutorialRob, TutorialRob.DialogIcon);
                }
                break;
        }
    }
    public override void OnExitRoom()
    {
        base.OnExitRoom();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.Combat01:
            case TutorialManager.PhaseOfTutorial.Combat02:
                // In both combat phases, leaving the range puts the tutorial NPC back at the lab
                // room's first stand position.
                TutorialRob.transform.position = TutorialManager.TutorialMngIns.MyLabRoom.TutoNPCStandPosList[0].position;
                break;
        }
    }

    protected void OnEnemySpawnCompleted()
    {
        // The list is rebuilt rather than appended to, so it holds only the wave just spawned,
        // read from curEnemyWaveAct.
        TargetEList_Combat.Clear();
        for (int i = 0; i < curEnemyWaveAct.SpawnedEnemyThisWave.Count; i++)
        {
            TargetEList_Combat.Add(curEnemyWaveAct.SpawnedEnemyThisWave[i].GetComponent<TutorialTargetEnemy>());
        }
    }
    //战斗中，被击破的靶子，将不在作为索引目标
    public void RemoveTargetFromList(TutorialTargetEnemy target, List<TutorialTargetEnemy> eList)
    {
        if (eList.Contains(target))
        {
            eList.Remove(target);
        }
    }

    protected override void CheckIfNextWaveOrCleared()
    {
        //不继续刷出下一波了
    }
    public void SpawnEnemyForCombat()
    {
        // Grants spawn permission and leaves the chosen act as the only entry in
        // DecidedSpawnWaveEActList.
        SpawnNewEnemyPermission = true;
        DecidedSpawnWaveEActList.Clear();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.Combat01:
                curEnemyWaveAct = EnemyWave_Combat01;
                break;
            case TutorialManager.PhaseOfTutorial.Combat02:
                curEnemyWaveAct = EnemyWave_Combat02;
                break;
            // TalentBattle reuses the second combat wave; any other phase keeps whichever act was
            // set last.
            case TutorialManager.PhaseOfTutorial.TalentBattle:
                curEnemyWaveAct = EnemyWave_Combat02;
                break;
            default:
                break;
        }
        DecidedSpawnWaveEActList.Add(curEnemyWaveAct);
        curEnemyWaveAct.SpawnTheWaveEnemyByEffect();
        // After spawning, the TPM toggle of every discovered room is switched off.
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(false);
    }

    public void CheckIfCleanAllEnemy(TutorialTargetEnemy enemy)
    {
        // Kills count only while the current task is Running, so a removal after a fail or a
        // finished task never clears the room. Example: with three targets, the third counted kill
        // brings the count to zero and calls OnTheLastEnemyKilled.
        if (TutorialManager.TutorialMngIns.CurTaskExeState != TutorialManager.ExeStateOfCurTask.Running)
            return;
        TargetEList_Combat.Remove(enemy);
        if (TargetEList_Combat.Count == 0)
        {
            OnTheLastEnemyKilled();
        }
    }
    protected override void OnTheLastEnemyKilled()
    {
        ClearThisRoom();
        TutorialManager.TutorialMngIns.OnClearAllTargetEnemy();
    }
    public void DropArmorAndCoreLootBox()
    {
        DecideAndDropLootByIndex(0);
        DecideAndDropLootByIndex(1);
        // Expected pickups are the first equipment IDs of loot acts 0 and 1, and the collected
        // list is reset so pickups from an earlier round do not count.
        AllLootGearIDList.Clear();
        AllLootGearIDList.Add(RoomLootActList[0].LootEquipmentIDList[0]);
        AllLootGearIDList.Add(RoomLootActList[1].LootEquipmentIDList[0]);
        CurGotGearIDList.Clear();
    }
    //拿到靶场房的两箱掉落后
    public void CheckIfGetTheGear(int eid)
    {
        bool flag = false;
        // Each ID is recorded once, so picking up the same item twice does not raise the count.
        if (!CurGotGearIDList.Contains(eid))
        {
            CurGotGearIDList.Add(eid);
        }
        // Completion needs as many distinct pickups as expected IDs, with every expected ID among
        // them. Example: expected {101, 205}; picking up 101 gives count 1, so nothing happens;
        // picking up 205 gives count 2 and sum 2, so flag is set.
        if (CurGotGearIDList.Count == AllLootGearIDList.Count)
        {

            int sum = 0;
            for (int i = 0; i < AllLootGearIDList.Count; i++)
            {
                for (int j = 0; j < CurGotGearIDList.Count; j++)
                {
                    if (CurGotGearIDList[j] == AllLootGearIDList[i])
                    {
                        sum += 1;
                        break;
                    }
                }
            }
            if (sum == AllLootGearIDList.Count)
            {
                flag = true;
            }
        }
        if (flag)
        {
            // Only MLab_AC and MLab_E react; MLab_AC also sets CheckMap after queuing the delayed
            // dialog.
            switch (TutorialManager.TutorialMngIns.TutorialPhase)
            {
                case TutorialManager.PhaseOfTutorial.MLab_AC:
                    TutorialManager.TutorialMngIns.HasLootAandC = true;
                    StartCoroutine(DelayTalkAfterLootGears(TutorialManager.TutorialMngIns.TutorialRob.ShowTutorBook_Transport));
                    TutorialManager.TutorialMngIns.CheckMap = true;
                    break;
                case TutorialManager.PhaseOfTutorial.MLab_E:
                    TutorialManager.TutorialMngIns.HasLootE = true;
                    StartCoroutine(DelayTalkAfterLootGears(TutorialManager.TutorialMngIns.TutorialRob.EnginePartInto));
                    break;
            }
        }
    }
    protected IEnumerator DelayTalkAfterLootGears(GraphSpace.DialogueGraph talkNode)
    {
        yield return new WaitForSeconds(1.5f);
        // The phase is read again after the 1.5 s wait, and the matching manager step runs before
        // the dialog starts.
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.MLab_AC:
                TutorialManager.TutorialMngIns.AfterGetArmorAndCore();
                break;
            case TutorialManager.PhaseOfTutorial.MLab_E:
                TutorialManager.TutorialMngIns.AfterGetEngine();
                break;
        }
        DialogManager.StartNPCDialog(talkNode, TutorialManager.TutorialMngIns.TutorialRob, TutorialRob.DialogIcon);
    }
    public void DropEngineLootBox()
    {
        // Same pattern as DropArmorAndCoreLootBox, but for loot act 2 alone, so a single matching
        // pickup completes the check.
        DecideAndDropLootByIndex(2);
        AllLootGearIDList.Clear();
        AllLootGearIDList.Add(RoomLootActList[2].LootEquipmentIDList[0]);
        CurGotGearIDList.Clear();
    }
    public void OnPlayerFailedInCombat()
    {
        for (int i = 0; i < TargetEList_Combat.Count; i++)
        {
            TargetEList_Combat[i].Death();
        }
        TargetEList_Combat.Clear();

    }
    public void SetLootAromorAndCoreID(int id1, int id2)
    {
        // Only the first slot of each act's equipment list is written, and that slot is what the
        // Drop methods read as the expected pickup.
        RoomLootActList[0].LootEquipmentIDList[0] = id1;
        RoomLootActList[1].LootEquipmentIDList[0] = id2;
    }
    public void SetLootEngineID(int id)
    {
        RoomLootActList[2].LootEquipmentIDList[0] = id;
    }
}
