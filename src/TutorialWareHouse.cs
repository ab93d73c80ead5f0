/*
 * Tutorial warehouse room: it registers itself with TutorialManager, runs the first-visit flow in
 * the BaseIntro phase, and spawns a one-time talent-cost box in the TalentCostGet phase.
 * SpawnAllGearLoot drops each loot act's box and records its first equipment ID.
 * CheckIfGotAllGears then collects picked-up IDs. Once every recorded ID is held during
 * LootWeapons, it notifies the manager and opens the right-hand door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 教程仓库房
/// </summary>
public class TutorialWareHouse : BasicTutorialRoom
{
    [Header("教程 仓库房")]
    public List<int> AllLootGearIDList = new List<int>();
    public List<int> CurGotGearIDList = new List<int>();

    protected bool HasSpawnTalentCost;
    public RActSpawnLoot TalentBox;

    //需要提前在仓库房放置几把普通武器和箱子(Lv1-3武器)
    public override void InitRoomData()
    {
        base.InitRoomData();
        TutorialManager.TutorialMngIns.AssignMyWareHouse(this);
        // Both ID lists start empty; only SpawnAllGearLoot fills the expected list.
        AllLootGearIDList.Clear();
        CurGotGearIDList.Clear();

        // TalentBox is initialised with this room here, ahead of any SpawnTalentCost call on
        // entering the room.
        TalentBox.InitRoomAction(this);
    }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.BaseIntro:
                {
                    StartCoroutine(TutorialManager.TutorialMngIns.OnEnterWarehouseFirstly());
                    // The NPC cannot be interacted with during the first warehouse visit.
                    TutorialRob.CanInteract = false;
                    break;
                }
            case TutorialManager.PhaseOfTutorial.TalentCostGet:
                {
                    // Re-entering in this phase runs BeforeGetCoin and the intro dialog again, but
                    // the box itself spawns only once.
                    SpawnTalentCost();
                    TutorialManager.TutorialMngIns.BeforeGetCoin();
                    DialogManager.StartNPCDialog(TutorialRob.Lv4Intro, TutorialRob, TutorialRob.DialogIcon);
                    break;
                }
        }
    }
    public void SetLootGearID(int id1, int id2)
    {
        // Writes the first equipment ID of loot acts 0 and 1, which SpawnAllGearLoot records as
        // the expected pickups.
        RoomLootActList[0].LootEquipmentIDList[0] = id1;
        RoomLootActList[1].LootEquipmentIDList[0] = id2;
    }
    private delegate void AfterLootSpawned();
    private event AfterLootSpawned OnLootSpawned;
    IEnumerator MoveCamThenSpawnLoot(int lootIndex, float camTime)
    {
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(RoomLootActList[lootIndex].LootBoxDropPos.position, camTime);
        yield return new WaitForSeconds(camTime);
        RoomLootActList[lootIndex].SpawnDecidedLoot();

        yield return new WaitForSeconds(0.3f);
        if (OnLootSpawned != null)
        {
            OnLootSpawned();
        };
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(camTime);
        yield return new WaitForSeconds(camTime);

        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
    }
    public void SpawnAllGearLoot()
    {
        // The expected list gets one entry per loot act, in act order.
        AllLootGearIDList.Clear();
        for (int i = 0; i < RoomLootActList.Count; i++)
        {
            RoomLootActList[i].SpawnDecidedLoot();
            AllLootGearIDList.Add(RoomLootActList[i].LootEquipmentIDList[0]);
        }
    }
    public void CheckIfGotAllGears(int eid)
    {
        bool flag = false;
        // Duplicate pickups are ignored. Example: acts with IDs {7, 9}: picking up 7 gives count
        // 1; picking up 9 gives count 2 with both matching, so the weapon-loot flow continues.
        if (!CurGotGearIDList.Contains(eid))
        {
            CurGotGearIDList.Add(eid);
        }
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
            //触发后续对话
            if (TutorialManager.TutorialMngIns.TutorialPhase == TutorialManager.PhaseOfTutorial.LootWeapons)
            {
                TutorialManager.TutorialMngIns.OnLootAllWeapons();
                OpenRoomDirectionDoor(Door.DirOfDoor.Right);
            }
        }
    }

    /// <summary>
    /// 在进入仓库房后，需要生成一个宝箱，里面有天赋素材的东西
    /// </summary>
    public void SpawnTalentCost()
    {
        if (HasSpawnTalentCost == false)
        {
            TalentBox.SpawnDecidedLoot();
            HasSpawnTalentCost = true;
        }
    }
}
