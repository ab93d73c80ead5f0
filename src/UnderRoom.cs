/*
 * Side room reached through a portal. It runs a quest whose state goes from Inactived to OnGoing,
 * then to Completed or Failed. Entering wakes resident NPCs, and with IfDirectStart it starts the
 * quest at once: this closes the portal, drops the speed buff, hides the map and starts battle
 * passives. Completion or failure reopens the portal, restores the buff, map and teleporters, and
 * stops the passives. An optional countdown runs in Update and fires a one-shot callback at its
 * target. Midway saves keep the linked room, quest state and each NPC's own save, and a restore
 * replays the completed-room effects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MMMobile;


/*
 * 功能：地牢中的地下房
 */
public class UnderRoom : DungeonRoom, IMidwaySaveable {
    public delegate void OnTimeOverHandle();

    [System.Serializable]
    public class UnderRoomSaveData : DungeonRoomSaveData {
        /// <summary>
        /// Holds the first two coordinate values of the room the portal leads to, copied at save
        /// time.
        /// </summary>
        public int[] LinkedRoomCoord = new int[2];
        public int LinkedId;
        public StateOfQuest State;
        public List<SaveDataContainer> NpcSaveDataContainers;

        public UnderRoomSaveData(UnderRoom _room) : base(_room) {
            if (_room == null) {
                return;
            }
            LinkedRoomCoord[0] = _room.URPortal.LinkedRoom.Coordinate[0];
            LinkedRoomCoord[1] = _room.URPortal.LinkedRoom.Coordinate[1];
            LinkedId = _room.URPortal.LinkedRoom.DungRoomID;
            State = _room.QuestState;
            // Holds one container per NPC in list order. RedoMidway pairs them back by index, so
            // the NPC list must keep the same order and length between save and restore.
            NpcSaveDataContainers = _room.RelativeNPCList.Select(n => n.ExtractMidway()).ToList();
        }
    }

	[HeaderAttribute("UnderRoom")]
	
	[Pixeye.Unity.Foldout("UnderRoom基础相关", true)] [Tooltip("是否可在不同关卡再次出现")] public bool CanAppearAgainAmongLv = true;
	[SerializeField] protected UNDER_ROOM_TYPE m_UnderRoomType;
	public UNDER_ROOM_TYPE UnderRoomType { get => m_UnderRoomType; }
	[Tooltip("进入房间后是否直接启用房间（同时决定了进入房间后是否关闭小地图传送器）")] public bool IfDirectStart = true;
	[Tooltip("开始任务时是否移除非战斗状态速度buff")] public bool RemoveSpdExtrBuffWhenQS = true;
	/// <summary>
	/// Countdown length in seconds, used by StartToTime and the countdown in Update.
	/// </summary>
	[Tooltip("倒计时目标时间")] public float TimerTargetTime = 30f;
	
	[Pixeye.Unity.Foldout("UnderRoom基础相关", false)] [Tooltip("")] public bool ChangeIconOnceComplete = true;
	
	public StateOfQuest QuestState;

    [Tooltip("")] public bool LinkLootActAfterMidSave;

	[Tooltip("")] public bool IfHasTimer;
	
	[HideInInspector] public float PassedTime;
	public float RemainTime;//倒计时时直接显示剩余那个

	[HideInInspector] public bool TimerFlag;

	public OnTimeOverHandle OnTimeOverEvent;

	[Tooltip("原住民NPC")]
	public List<BasicNPC> RelativeNPCList;

	//////////////////////////////SpecialAction//////////////////////////////////////////////////////////
	[Pixeye.Unity.Foldout("地下房的一些特殊action", false)]
	[Tooltip("给玩家添加特殊的被动")]
	public List<RoomActions.RAct_AddPAbToPlayer> AddPAbToPlayerRActList;


    public override SaveDataContainer ExtractMidway() {
        return new SaveDataContainer(new UnderRoomSaveData(this));
    }

    public override void RedoMidway(SaveDataContainer _container) {
        base.RedoMidway(_container);
        UnderRoomSaveData _dataBlock = _container.Unbox<UnderRoomSaveData>();

        // Only a completed quest changes anything here. Other states leave the room as the base
        // restore and ResetMidway left it.
        if (_dataBlock.State != StateOfQuest.Completed) return;
        
        // 开门
        URPortal.OpenThePortal();
        if (MainLevelScene.PlayerSc.SpdUpAfterClear && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff == null) {
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<Player>(OutBattleSpdBuffPre, MainLevelScene.PlayerSc, OutBattleSpdBuffV);
            MainLevelScene.PlayerSc.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
        }

        if (ChangeIconOnceComplete) {
            LittleMapManager.ChangeMapIcon(URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }

        // NPC state is restored only on the completed path: each NPC is first reset, then redone,
        // from its own container.
        for (int _i = 0; _i < RelativeNPCList.Count; _i++) {
            RelativeNPCList[_i].ResetMidway(_dataBlock.NpcSaveDataContainers[_i]);
            RelativeNPCList[_i].RedoMidway(_dataBlock.NpcSaveDataContainers[_i]);
        }
    }

    /// <summary>
    /// Copies the saved quest state before the base reset runs, so the room's QuestState matches
    /// the save.
    /// </summary>
    public override void ResetMidway(SaveDataContainer _container) {
        UnderRoomSaveData _dataBlock = _container.Unbox<UnderRoomSaveData>();

        QuestState = _dataBlock.State;
        base.ResetMidway(_container);
    }

    /// <summary>
    /// When LinkLootActAfterMidSave is set, rebinds a box's loot callback by its class. Equipment
    /// and currency boxes get the loot manager's extra actions; boxes of other classes keep their
    /// current callback.
    /// </summary>
    public virtual void AfterLinkBox(RoomLootBox box) {
        if (LinkLootActAfterMidSave) {
            switch (box.LootBoxClass) {
                case LootManager.ClassOfLoot.Equipment:
                    box.LootAction = LootManager.LootMngIns.AdditGearLootAct;
                    break;
                case LootManager.ClassOfLoot.Currency:
                    box.LootAction = LootManager.LootMngIns.AdditSMLootAct;
                    break;
            }
        }
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        RoomClass = ClassOfRoom.UnderRoom;
	}

    public override void InitRoomData() {
        base.InitRoomData();
        for (int _i = 0; _i < RelativeNPCList.Count; _i++) {
            RelativeNPCList[_i].InitTheNPC();
            RelativeNPCList[_i].AssignRelativeRoom(this);
        }
    }

    protected override void InitRoomActions() {
        base.InitRoomActions();
        for (int _i = 0; _i < AddPAbToPlayerRActList.Count; _i++) {
            AddPAbToPlayerRActList[_i].InitRoomAction(this);
        }
    }

	public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        // This room's teleporter toggle and every discovered room's get true when the room does
        // not start on entry or was cleared at the start. Otherwise they get false, which holds
        // while the quest runs.
        ToggleMyRoomTPM(!IfDirectStart || IfClearedAtBegin);//IfClearedAtBegin为true一定已通关
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(!IfDirectStart || IfClearedAtBegin);
        for (int _i = 0; _i < RelativeNPCList.Count; _i++) {
            RelativeNPCList[_i].ActiveNPC();
        }
        // A room cleared at the start whose quest never began is completed straight away. A
        // following StartRoomQuest then finds the state is no longer Inactived and only hides the
        // tips.
        if (IfClearedAtBegin && QuestState == StateOfQuest.Inactived) {
	    	RoomQuestComplete();
        }
        if (IfDirectStart) {//进入房间后直接启用房间
            StartRoomQuest();
        }

	    // Armory and map tips show whenever no quest is running, for example after completion or
	    // failure, or with IfDirectStart false.
	    if (QuestState != StateOfQuest.OnGoing) {
			MachineLabUI.Instance.ToggleArmoryTip(true);
			MachineLabUI.Instance.ToggleMapTip(true);
	    } else {
			MachineLabUI.Instance.ToggleArmoryTip(false);
			MachineLabUI.Instance.ToggleMapTip(false);
		}
    }

	public override void OnExitRoom()
	{
        base.OnExitRoom();
        for (int _i = 0; _i < RelativeNPCList.Count; _i++) {
            RelativeNPCList[_i].InactiveNPC();
        }
	}


    //首选重载只为Timer
    protected override void Update()
    {
        base.Update();
        // Example: TimerTargetTime is 30 and 29.99 s have passed. A 0.02 s frame gives PassedTime
        // 30.01 and RemainTime -0.01; StopTiming then pins them to 30 and 0. OnTimerEveryTick
        // still runs once on that final frame.
        if (TimerFlag)
        { //时间增加
            PassedTime += Time.deltaTime;
            RemainTime = TimerTargetTime - PassedTime;
            if (PassedTime >= TimerTargetTime)
            { //到达目标时间，停止计时
                StopTiming();
            }
            OnTimerEveryTick();
        }
    }
    
    /// <summary>
    /// Restarts from zero on every call, so calling it mid-count resets the countdown.
    /// </summary>
    public void StartToTime()
    {
        TimerFlag = true;
        PassedTime = 0;
        RemainTime = TimerTargetTime;
    }

    protected virtual void OnTimerEveryTick() { }

    protected virtual void StopTiming()
    {
        TimerFlag = false;
        PassedTime = TimerTargetTime;
        RemainTime = 0;
        // The callback fires once and is then cleared, so each new countdown needs its handler
        // attached again.
        if (OnTimeOverEvent != null)
        {
            OnTimeOverEvent();
            OnTimeOverEvent = null;
        }
    }

    protected override void AddKilledEnemyCount(Enemy theEnemy)
    {
        // Kills count toward the room only while the quest is running. Enemies killed before the
        // start or after the end are ignored.
        if(QuestState != StateOfQuest.OnGoing)
        {
            return;
        }
        base.AddKilledEnemyCount(theEnemy);
    }

    //开始任务
    public virtual void StartRoomQuest()
    {
        // Only an Inactived quest starts, so repeated calls, or calls after the quest ends, do
        // nothing but hide the tips.
        if (QuestState == StateOfQuest.Inactived)
        {//要是当前未进行则开启任务
            QuestState = StateOfQuest.OnGoing;
            DecideTotalEnemyWaveByCurWaveLv();
            QuestStartFunc();
            // The background music is restored only when the room has special waves.
            if (SpawnSpecWaveEActList.Count > 0 )
            {
                AudioManager.AudioMngIns.RecoverCurBGMToOrigin();
            }
        }
		MachineLabUI.Instance.ToggleArmoryTip(false);
		MachineLabUI.Instance.ToggleMapTip(false);
	}

    //在任务开启时候执行的一些函数
    protected virtual void QuestStartFunc()
    {
        //关门
        URPortal.ClosePortal();
        // The speed buff is removed only when three things hold: the player has the clear-speed
        // feature, this room allows removal, and a buff is recorded. The shared slot is then
        // emptied so a later clear can grant it again.
        if (MainLevelScene.PlayerSc.SpdUpAfterClear && RemoveSpdExtrBuffWhenQS && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff != null)
        {
            MainLevelScene.PlayerSc.RemoveBuffByIns(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff, Buff.TypeOfEnding.NaturalEnding);
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = null;
        }
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        //如果有波数则生成波数
        if (DecidedSpawnWaveEActList.Count > 0)
        {
            // Passives start only when the wave count decided in StartRoomQuest is not zero.
            ThePlayer.StartOnRoomInBattlePAb();
        }
    }

    //完成任务
    public virtual void RoomQuestComplete()
    {
        // Marks the room cleared and undoes the quest start: the portal opens, the speed buff is
        // granted again if absent, the map is allowed again, teleporters turn on, passives stop,
        // and the player is flagged out of combat.
        QuestState = StateOfQuest.Completed;
        IsCleared = true;
        //开门
        URPortal.OpenThePortal();
        if (MainLevelScene.PlayerSc.SpdUpAfterClear && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff == null)
        {
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<Player>(OutBattleSpdBuffPre, MainLevelScene.PlayerSc, OutBattleSpdBuffV);
            MainLevelScene.PlayerSc.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
        }

        //地图
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);

        //提示波次完成
        if (SpawnSpecWaveEActList.Count > 0)
        {
            UIManager.ShowRoomCompTip();
        }

        //开启传送
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(true);

        if (ChangeIconOnceComplete)
        {
            LittleMapManager.ChangeMapIcon(URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }

        //切换BGM的LFPass
        AudioManager.AudioMngIns.SetCurBGMLFPass_AfterBattle();
        //移除房间时的被动行为
        ThePlayer.StopOnRoomInBattlePAb();

        MMDungeonGenerator.MMDGIns.ReduceURoomPAbRemainTimes();

		MachineLabUI.Instance.ToggleArmoryTip(true);
		MachineLabUI.Instance.ToggleMapTip(true);
		MainLevelScene.PlayerSc.TriggerOnOutOfCombat();
    }

    //任务失败
    public virtual void RoomQuestFail()
    {
        // Failure runs the same teardown as completion and also sets IsCleared, but shows no
        // completion tip.
        QuestState = StateOfQuest.Failed;
        IsCleared = true;
        //开门
        URPortal.OpenThePortal();
        if (MainLevelScene.PlayerSc.SpdUpAfterClear && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff == null)
        {
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<Player>(OutBattleSpdBuffPre, MainLevelScene.PlayerSc, OutBattleSpdBuffV);
            MainLevelScene.PlayerSc.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
        }

        //地图
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);

        //开启传送
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(true);

        if (ChangeIconOnceComplete)
        {
            LittleMapManager.ChangeMapIcon(URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }

        //切换BGM的LFPass
        AudioManager.AudioMngIns.SetCurBGMLFPass_AfterBattle();
        //移除房间时的被动行为
        ThePlayer.StopOnRoomInBattlePAb();

        MMDungeonGenerator.MMDGIns.ReduceURoomPAbRemainTimes();

        MachineLabUI.Instance.ToggleArmoryTip(true);
        MachineLabUI.Instance.ToggleMapTip(true);
        MainLevelScene.PlayerSc.TriggerOnOutOfCombat();
    }

    /// <summary>
    /// Overridden with no body, so the last kill does not run the base room's last-kill handling.
    /// The quest ends through RoomQuestComplete or RoomQuestFail instead.
    /// </summary>
    protected override void OnTheLastEnemyKilled()
    { }

    //镜头还原及恢复角色操作权限
    public void BackCameraAndRecoverPlayerAction(float camBackTime)
    {
        StartCoroutine(CamBackAndRecoverPlayerActPermission(camBackTime));
    }

    protected IEnumerator CamBackAndRecoverPlayerActPermission(float camBackTime)
    {
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(camBackTime);
        // Waits the camera return time plus 0.2 s before giving back control. For example, a
        // camBackTime of 1 restores actions and camera follow after 1.2 s.
        yield return new WaitForSeconds(camBackTime + 0.2f);
        ThePlayer.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
    }

    //掉落战利品，在成功完成任务或地图中的原住民死亡时
    protected IEnumerator DelayDropAllLoot(float time)
    {
        // The coroutine belongs to this room, so the loot drop is lost if the room's object is
        // deactivated during the wait.
        yield return new WaitForSeconds(time);
        DecideAndDropAllLoot();
    }

    /// <summary>
    /// 检查货币是否够
    /// </summary>
    /// <param name="type">货币种类</param>
    /// <param name="targetNum">目标数目</param>
    /// <returns>条件</returns>
    public bool CheckIfHasEnoughCurrency(CurrencyMng.TypeOfCurrency type, int targetNum)
    {
        // Unlisted currency types keep theVal at 0, so they pass only when targetNum is 0 or less.
        // Example: SynMetalNum 50 with targetNum 50 returns true; with 51 it returns false.
        bool result = false;

        int theVal = 0;//存储货币量
        switch (type)
        {
            case CurrencyMng.TypeOfCurrency.SyntheticMetal:
                theVal = CurrencyMng.CurrencyMngIns.SynMetalNum;
                break;
            case CurrencyMng.TypeOfCurrency.SecrectData:
                theVal = CurrencyMng.CurrencyMngIns.SecDataNum;
                break;
            case CurrencyMng.TypeOfCurrency.HammondEmblem:
                theVal = CurrencyMng.CurrencyMngIns.HammondEmblemNum;
                break;
        }

        if(theVal >= targetNum)
        {
            result = true;
        }

        return result;
    }

    public void AddSpecPAbToPlayer(int rActIndex)
    {
        // Indexes past the end of the list and null entries are skipped with no effect.
        if(rActIndex >= AddPAbToPlayerRActList.Count)
        {
            return;
        }

        if(AddPAbToPlayerRActList[rActIndex] == null)
        {
            return;
        }

        AddPAbToPlayerRActList[rActIndex].AddSpecPAbToPlayer();
    }

    public enum StateOfQuest {
        Inactived, OnGoing, Completed, Failed
    }

    public enum UNDER_ROOM_TYPE
	{
        NULL,
        EVENT,//是事件型房间
		COMBAT//是战斗型房间
    }
}
