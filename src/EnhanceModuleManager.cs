/*
 * Keeps track of which enhancement-module nodes are unlocked and at what level, and turns unlocked
 * nodes into spawned enhancement instances that fire on gameplay events. The static
 * TreeUnlockState holds one level-count array per tree level; AddUnlockedNodeToApplyList builds it
 * from the database shortly after Start and instantiates enhancements for nonzero nodes.
 * CheckEnhanceTypeAndStore sorts each instance into a list by its trigger type. Entering the
 * dungeon applies the normal list and hooks the player's events, and returning to the born place
 * undoes both. The curse and event-room counters are saved midway and replayed when the player
 * next enters the dungeon.
 */
using MMMobile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class EnhanceModuleManager : MonoBehaviour, IMidwaySaveable
{
    /// <summary>
    /// Midway snapshot of the two run counters and the player's current shield and structure
    /// values; if the manager is null, all four stay at 0.
    /// </summary>
    protected class EnhanceModuleSaveData
    {
        public int GotCurseThisTime;
        public int MetEventRoomThisTime;
        public int PlayerShieldValue;
        public int PlayerStructVaule;
        public EnhanceModuleSaveData(EnhanceModuleManager _manager)
        {
            if (!_manager) { return; }
            GotCurseThisTime = _manager.GotCurseThisTime;
            MetEventRoomThisTime = _manager.MetEventRoomThisTime;
            // Shield and structure are read from the player, not from the manager, and on restore
            // they wait in m_PlayerShieldValue and m_PlayerStructValue until OnPlayerEnterDungeon
            // uses them.
            PlayerShieldValue = MainLevelScene.PlayerSc.ShieldValue;
            PlayerStructVaule = MainLevelScene.PlayerSc.StructValue;
        }
    }

    #region Member
    /// <summary>
    /// The outer index is the tree and the inner list is its levels. Each entry's int array stores
    /// one level per node, where 0 means locked. Because the field is static it outlives this
    /// component, and it is only rebuilt from scratch when it is empty.
    /// </summary>
    public static List<List<TreeDataInLevel>> TreeUnlockState = new();
    /// <summary>
    /// Incremented by OnGetCurse, scaled into values by EnhanceModCurseCountModifier, and zeroed on
    /// death or, when recovery is allowed, at the born place.
    /// </summary>
    public int GotCurseThisTime { get; protected set; } 
    public int MetEventRoomThisTime { get; protected set; }
    /// <summary>
    /// Packs the current counters and the player's shield and structure into a container for a
    /// midway save.
    /// </summary>
    public MMMobile.SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new EnhanceModuleSaveData(this));
    }
    public void RedoMidway(MMMobile.SaveDataContainer _save)
    {
    }
    /// <summary>
    /// Restores the counters right away; the shield and structure values take effect only on the
    /// next dungeon entry that does not recover to best.
    /// </summary>
    public void ResetMidway(MMMobile.SaveDataContainer _save)
    {
        if (_save == null)
        {
            UnityEngine.Debug.Log("save is null");
        }
        EnhanceModuleSaveData data = _save.Unbox<EnhanceModuleSaveData>();
        GotCurseThisTime = data.GotCurseThisTime;
        MetEventRoomThisTime = data.MetEventRoomThisTime;
        m_PlayerShieldValue = data.PlayerShieldValue;
        m_PlayerStructValue = data.PlayerStructVaule;
    }
   
    /// <summary>
    /// Set in Awake, and every static member below dereferences it, so none of them can be used
    /// before this component has awoken.
    /// </summary>
    public static EnhanceModuleManager Instan { get; private set; }

    protected int m_PlayerShieldValue;
    protected int m_PlayerStructValue;

    private EnhanceModuleDatabase _dataBase;
    private EnhanceModuleUIResources _uiResources;
    /// <summary>
    /// Enhancements that fire when the player gets a curse, filled by CheckEnhanceTypeAndStore and
    /// re-applied by OnGetCurse.
    /// </summary>
    protected List<EnhanceModEnhancement> m_SpawnedCurseUpdateTypes = new();
    /// <summary>
    /// Enhancements that fire when the player enters a new event room, re-applied by
    /// OnEnterNewEventRoom.
    /// </summary>
    protected List<EnhanceModEnhancement> m_SpawnedEnterNewEventRoomTypes = new();
    /// <summary>
    /// Enhancements that fire when an event-room battle starts, re-applied by
    /// OnStartEventRoomBattle.
    /// </summary>
    protected List<EnhanceModEnhancement> m_SpawnedEventBattleStartTypes = new();
    /// <summary>
    /// Enhancements that fire when the player leaves combat inside an UnderRoom, re-applied by
    /// OnEndEventRoomBattle.
    /// </summary>
    protected List<EnhanceModEnhancement> m_SpawnedEvetnBattleEndTypes = new();
    [SerializeField]
    protected List<LevelEnhancement> m_SpawnedEnhancesNormalTypes = new();
    /// <summary>
    /// Enhancements counted by combat; each time the player leaves combat they tick once and are
    /// removed when LifeCountDown reports they are finished.
    /// </summary>
    protected List<EnhanceModEnhancement> m_CombatCountDownEnhances = new();
    /// <summary>
    /// Maps each unlocked node to its current level; GetCurNodeEffectValue multiplies by this
    /// level.
    /// </summary>
    protected Dictionary<EnhanceModuleLeafNode, int> m_EffectNodeToEffectLevel = new();
 
    /// <summary>
    /// True between dungeon entry and the return to the born place, so the normal enhancements are
    /// applied only once per visit.
    /// </summary>
    protected bool m_EnhanceEffected = false;
    /// <summary>
    /// When false, the next dungeon entry restores the saved shield and structure instead of
    /// recovering to best, and the born place keeps the counters.
    /// </summary>
    protected bool m_AbleToRecoverToBest = false;
    #endregion
    #region Method
    /// <summary>
    /// Called on each OnOutOfCombat, it ticks every combat-counted enhancement once.
    /// </summary>
    protected void UpdateCombatTypeEnhanceLifeCount()
    {
        //遍历所有种类效果，若 updateResult 返回 true， 则代表生命周期内相关操作已完结，可以将其移除
        for (int i = 0; i < m_CombatCountDownEnhances.Count; i++)
        {
            if (m_CombatCountDownEnhances[i].LifeCountDown())
            {
                m_CombatCountDownEnhances.RemoveAt(i);
                // Stepping back after RemoveAt keeps the next element from being skipped: removing
                // index 1 of 3 moves the old index 2 down to 1, which is then checked.
                i--;
            }
        }
    }
    private void Awake()
    {
        Instan = this;
    }
    protected void Start()
    {
        // A continued start sets this to false so that the first dungeon entry uses the saved
        // shield and structure values.
        m_AbleToRecoverToBest = !TotalMMManager.StartByContinue;//初始化，之前的读取游戏会让其置为false
        MainLevelScene.Instance.OnPlayerEnteredDungeon += OnPlayerEnterDungeon;
        MainLevelScene.Instance.OnEnterBornPlace += OnPlayerEnterBornPlace;

        _dataBase = DataPreLoad.EnhanModuleData;
        _uiResources = DataPreLoad.EnhanceUIRes;
        // Builds the state about 0.02 s later instead of in Start; until then TreeUnlockState may
        // be empty, and static lookups that index it would throw.
        Invoke(nameof(AddUnlockedNodeToApplyList), 0.02f);
    }

    /// <summary>
    /// 强化模组解锁某强化内容的方法
    /// </summary>
    /// <param name="_treeIdx">强化模组树的索引</param>
    /// <param name="levelIdx">对应树的层的索引</param>
    /// <param name="_nodeIdx">对应树的层的结点索引</param>
    public static void UnlockNode(int _treeIdx, int levelIdx, int _nodeIdx)
    {
        //若其已经解锁，以跳出
        if (TreeUnlockState[_treeIdx][levelIdx].TreeUnlockState[_nodeIdx] >= Instan._dataBase.GetNode(_treeIdx, levelIdx, _nodeIdx).NodeMaxLevel) return;
        else TreeUnlockState[_treeIdx][levelIdx].TreeUnlockState[_nodeIdx]++;

        // The counter goes up on every level raise, not just on first unlock, so with
        // NumToUnlockNextLv of 3 a single node raised to level 3 is enough to open the next level.
        TreeUnlockState[_treeIdx][levelIdx].CurUnlockedCount++;//增加其大类中解锁数量
        EnhanceModuleLeafNode _node = Instan._dataBase.GetNode(_treeIdx, levelIdx, _nodeIdx);
        // Assumes the node has at least one related enhancement; an empty array throws here.
        Debug.Log(_node.RelEnhancement[0].gameObject.name);
        // Only the first unlock instantiates enhancements. Later raises just overwrite the stored
        // level, which GetCurNodeEffectValue reads.
        if (!Instan.m_EffectNodeToEffectLevel.ContainsKey(_node))
        {
            Debug.Log($"解锁 : {GetName(_treeIdx, levelIdx, _nodeIdx)}" +
                $" | cost : {GetCost(_treeIdx, levelIdx, _nodeIdx)}");
            Instan.m_EffectNodeToEffectLevel.Add(_node, TreeUnlockState[_treeIdx][levelIdx].TreeUnlockState[_nodeIdx]);
            foreach (LevelEnhancement _enhancePre in _node.RelEnhancement)
            {
                Instan.CheckEnhanceTypeAndStore(_enhancePre, _treeIdx, levelIdx, _nodeIdx);
            }
           
        }
        else
        {
            Debug.Log($"升级 : {GetName(_treeIdx, levelIdx, _nodeIdx)}");
            Instan.m_EffectNodeToEffectLevel[_node] = TreeUnlockState[_treeIdx][levelIdx].TreeUnlockState[_nodeIdx];
        }
        //比较当前左右对应大类解锁的小类数量，若增加后足够，解锁下一个大类
        if (TreeUnlockState[_treeIdx][levelIdx].CurUnlockedCount >= Instan._dataBase.GetTreeLevel(_treeIdx, levelIdx).NumToUnlockNextLv)
        {
            Debug.Log("<color=red>通知ui对下一阶段进行解锁</color>");
            // From here on, levelIdx means the next level. Its HasUnlockedThisLevel flag makes
            // sure rewards and the panel unlock happen only once for that level.
            levelIdx++;
            //nextIdx < EnhanceModuleDatabase.Tree[_treeIdx].Levels.Length 只有在还未解锁到最后一层的时候才会被添加
            if (levelIdx < Instan._dataBase.GetTree(_treeIdx).Levels.Length && !TreeUnlockState[_treeIdx][levelIdx].HasUnlockedThisLevel)
            {
                //通知下一层树已解锁

                //并解锁相关涂装，加入custumeManager管理
                foreach(int rewardID in Instan._dataBase.GetLevelRewardID(_treeIdx, levelIdx))
                {
                    // Reward IDs equal to 0 are skipped rather than passed to LootManager.
                    if(rewardID != 0)
                        LootManager.UnlockEquipment(rewardID);
                }

                TreeUnlockState[_treeIdx][levelIdx].HasUnlockedThisLevel = true;
                EnhanceModulePanel.Instance.UnlockLevel(levelIdx);
                // Returns so that AddUnlockedPoint is not called. If the threshold is met but the
                // next level is already open or does not exist, the method ends without updating
                // the panel.
                return;
            }
        }
        //若没有解锁完大类，则对下一个小类进行判断是否已解锁
        else if (levelIdx + 1 < TreeUnlockState[_treeIdx].Count)
            EnhanceModulePanel.Instance.AddUnlockedPoint(levelIdx + 1);
    }
    /// <summary>
    /// Vector3Int overload: x is the tree index, y the level index and z the node index.
    /// </summary>
    public static void UnlockNode(Vector3Int _idx)
    {
        UnlockNode(_idx.x, _idx.y, _idx.z);
    }
    /// <summary>
    /// 获取强化模组中对应强化节点的当前强化数值。
    /// <para>Eg.根据大类1小类1强化内容1对应的一级强化数据，装填玩家1级强化下的属性</para>
    /// </summary>
    /// <param name="_treeIdx">大类下标</param>
    /// <param name="_levelIdx">小类下标</param>
    /// <param name="_nodeIdx">强化内容下标</param>
    /// <param name="_valueIdx">具体同一组数据中的序列值</param>
    public static float GetCurNodeEffectValue(int _treeIdx, int _levelIdx, int _nodeIdx, int _valueIdx)
    {
        EnhanceModuleLeafNode _cur = Instan._dataBase.GetNode(_treeIdx, _levelIdx, _nodeIdx);
        // Scales the per-level value by the node's current level, so 0.1 at level 3 gives 0.3. A
        // node that was never unlocked has no key, and the indexer throws KeyNotFoundException.
        return _cur.EffectValue[_valueIdx] * Instan.m_EffectNodeToEffectLevel[_cur];
    }
    #endregion

    #region EnhanceModules Managment
    /// <summary>
    /// 初始化list，以确保list能存下足够的数量
    /// </summary>
    protected void AddUnlockedNodeToApplyList()
    {
        // Reached only if the static field was set to null somewhere else, since its initializer
        // creates the list.
        if (TreeUnlockState == null)
                TreeUnlockState = new List<List<TreeDataInLevel>>();
        // When there is no loaded state, builds an all-zero structure in the database's shape,
        // with one int per node.
        if (TreeUnlockState.Count == 0)
        {
            for (int i = 0; i < _dataBase.Tree.Length; ++i)
            {
                List<TreeDataInLevel> levelList = new();
                for (int j = 0; j < _dataBase.Tree[i].Levels.Length; ++j)
                {
                    levelList.Add(new TreeDataInLevel
                    {
                        CurUnlockedCount = 0
                        , HasUnlockedThisLevel = false,
                        TreeUnlockState = new int[_dataBase.Tree[i].Levels[j].TreeNode.Length]
                    });
                }
                TreeUnlockState.Add(levelList);
            }
        }
        // Clearing first keeps Add from running into keys left by an earlier build.
        m_EffectNodeToEffectLevel.Clear();
        for (int i = 0; i < TreeUnlockState.Count; ++i)
        {
            for(int j = 0; j < TreeUnlockState[i].Count; ++j)
            {
                for (int k = 0; k < TreeUnlockState[i][j].TreeUnlockState.Length; ++k)
                {
                    // Only nodes at level 1 or above get registered and have their enhancements
                    // spawned.
                    if (TreeUnlockState[i][j].TreeUnlockState[k] != 0)
                    {
                        m_EffectNodeToEffectLevel.Add(_dataBase.GetNode(i, j, k), TreeUnlockState[i][j].TreeUnlockState[k]);
                        //加入到spawnList
                        foreach (LevelEnhancement _enhancePre in _dataBase.GetNode(i, j, k).RelEnhancement)
                        {
                            CheckEnhanceTypeAndStore(_enhancePre, i, j, k);
                        }
                        // Any unlocked node marks its level as opened, which IsLevelUnlocked and
                        // UnlockNode's next-level check both read.
                        TreeUnlockState[i][j].HasUnlockedThisLevel = true;
                    }

                }
            }
        }


        //为超出_dataBase存档的部分添加ModuleList
        if (TreeUnlockState.Count < _dataBase.Tree.Length)
        {
            // Trees in the database beyond those in the loaded state get zeroed entries, so
            // indexing by tree stays within range.
            for (int i = TreeUnlockState.Count; i < _dataBase.Tree.Length; ++i)
            {
                List<TreeDataInLevel> levelList = new();
                for (int j = 0; j < _dataBase.Tree[i].Levels.Length; ++j)
                {
                    levelList.Add(new TreeDataInLevel
                    {
                        CurUnlockedCount = 0
                        ,
                        HasUnlockedThisLevel = false,
                        TreeUnlockState = new int[_dataBase.Tree[i].Levels[j].TreeNode.Length]
                    });
                }
                TreeUnlockState.Add(levelList);
            }
        }

        // Tells the panel to set its default state now that TreeUnlockState and the spawned lists
        // are ready.
        EnhanceModulePanel.Instance.SetPanelDefState();
    }
    protected void OnPlayerEnterDungeon()
    {
        // Repeated entries without a born-place visit in between do nothing, so enhancements are
        // not applied twice.
        if (m_EnhanceEffected) return;
        foreach (LevelEnhancement _enhancement in m_SpawnedEnhancesNormalTypes)
        {
            _enhancement.Apply();
            // Mod enhancements with a combat-counted life are also put on the countdown list.
            if (_enhancement is EnhanceModEnhancement _modEnhancement)
            {
                StoreEnhanceByLifeType(_modEnhancement);
            }
        }
        // A fresh run at level 1 recovers fully. Otherwise the saved shield and structure are
        // applied, and the flag is set so later level-1 entries recover.
        if (m_AbleToRecoverToBest && MainLevelScene.Instance.CurLevel == 1) {
            MainLevelScene.PlayerSc.RecoverToBestState(true);
        }
        else
        {
            MainLevelScene.PlayerSc.AdjustCurShieldV(m_PlayerShieldValue); //存档中记录的剩余护盾恢复
            MainLevelScene.PlayerSc.AdjustCurStructV(m_PlayerStructValue); //存档中记录的剩余结构恢复

            m_AbleToRecoverToBest = true;
        }
        //进行对应的角色关键事件钩子的订阅
        MainLevelScene.PlayerSc.OnOutOfCombat += UpdateCombatTypeEnhanceLifeCount;
        MainLevelScene.PlayerSc.OnEnterNewEventRoom += OnEnterNewEventRoom;
        MainLevelScene.PlayerSc.OnStartEventRoomBattle += OnStartEventRoomBattle;
        // OnOutOfCombat gets two handlers: the countdown tick and the event-room battle-end check.
        MainLevelScene.PlayerSc.OnOutOfCombat += OnEndEventRoomBattle;
        MainLevelScene.PlayerSc.OnGetCurse += OnGetCurse;
        m_EnhanceEffected = true;

        // Replaying a saved count: the decrement cancels the increment inside OnGetCurse, so a
        // saved 2 goes to 1 and back to 2 while the curse enhancements are applied once.
        if(GotCurseThisTime != 0)
        {
            GotCurseThisTime--;
            OnGetCurse();
        }
        if(MetEventRoomThisTime != 0)
        {
            MetEventRoomThisTime--;
            // The same replay for event rooms: the count comes out unchanged and the room
            // enhancements are applied once.
            OnEnterNewEventRoom();
        }
    }
    protected void CheckEnhanceTypeAndStore(LevelEnhancement _enhancePre, int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        //实例化存入
        LevelEnhancement enhance = Instantiate(_enhancePre).GetComponent<LevelEnhancement>();
        // Compares exact runtime types, so a subclass of either type matches neither branch and
        // its instance is not stored.
        Type typeOf = enhance.GetType();

        if (typeOf == typeof(GamePlayEnhancement))
            m_SpawnedEnhancesNormalTypes.Add(enhance);
        else if (typeOf == typeof(EnhanceModEnhancement))
        {
            EnhanceModEnhancement modEnhance = enhance as EnhanceModEnhancement;
            // Gives the instance its node indices before it goes into a trigger list.
            modEnhance.InitEnhanceModuleInfor(_treeIdx, _levelIdx, _nodeIdx);
            // A trigger type with no case here leaves the instance unstored.
            switch (modEnhance.EnhanceModTriggerType)
            {
                case ENHANCE_MODULE_TRIGGER_TYPE.ON_ENTER_DUNGEON:
                    m_SpawnedEnhancesNormalTypes.Add(modEnhance);
                    return;
                case ENHANCE_MODULE_TRIGGER_TYPE.ON_ENTER_NEW_EVENT_ROOM:
                    m_SpawnedEnterNewEventRoomTypes.Add(modEnhance);
                    return;
                case ENHANCE_MODULE_TRIGGER_TYPE.ON_START_EVENT_ROOM_BATTLE:
                    m_SpawnedEventBattleStartTypes.Add(modEnhance);
                    return;
                case ENHANCE_MODULE_TRIGGER_TYPE.ON_END_EVENT_ROOM_BATTLE:
                    m_SpawnedEvetnBattleEndTypes.Add(modEnhance);
                    return;
                case ENHANCE_MODULE_TRIGGER_TYPE.ON_GET_CURSE:
                    m_SpawnedCurseUpdateTypes.Add(modEnhance);
                    return;
            }
        }
    }
    protected void StoreEnhanceByLifeType(EnhanceModEnhancement _enhance)
    {
        ENHANCE_LIFE_TYPE lifeType = _enhance.EnhanceLifeType;
        switch (lifeType)
        {
            case ENHANCE_LIFE_TYPE.COUNT_BY_COMBAT:
                // The trigger handlers call this on every re-apply, so the Contains check keeps an
                // enhancement from being queued more than once.
                if (!m_CombatCountDownEnhances.Contains(_enhance))
                    m_CombatCountDownEnhances.Add(_enhance);
                break;
        }
        
    }
    protected void OnPlayerEnterBornPlace()
    {
        // Unapplies only if the dungeon entry actually applied; the unsubscriptions below run
        // either way.
        if (m_EnhanceEffected)
        {
            foreach (LevelEnhancement _enhancement in m_SpawnedEnhancesNormalTypes)
            {
                _enhancement.Unapply();
            }
        }
        //取消对应的角色关键事件钩子的订阅
        MainLevelScene.PlayerSc.OnOutOfCombat -= UpdateCombatTypeEnhanceLifeCount;
        MainLevelScene.PlayerSc.OnEnterNewEventRoom -= OnEnterNewEventRoom;
        MainLevelScene.PlayerSc.OnStartEventRoomBattle -= OnStartEventRoomBattle;
        MainLevelScene.PlayerSc.OnOutOfCombat -= OnEndEventRoomBattle;
        MainLevelScene.PlayerSc.OnGetCurse -= OnGetCurse;
        m_EnhanceEffected = false;

        // On a continued start, the flag is still false before the first dungeon entry, so the
        // restored counters survive until they are replayed.
        if (m_AbleToRecoverToBest)
        {
            GotCurseThisTime = 0;
            MetEventRoomThisTime = 0;
        } 
    }
    protected void OnEnterNewEventRoom()
    {
        MetEventRoomThisTime++;
        foreach (EnhanceModEnhancement _enhancement in m_SpawnedEnterNewEventRoomTypes)
        {
            // Each trigger unapplies an active instance before applying it again, so the new Apply
            // sees the counter just incremented above.
            if (_enhancement.Applyed)
            {
                _enhancement.Unapply();
            }
            _enhancement.Apply();
            StoreEnhanceByLifeType(_enhancement);
        }
    }
    protected void OnGetCurse() 
    {
        GotCurseThisTime++;
        Debug.Log($"curseTime : {GotCurseThisTime}");
        foreach(EnhanceModEnhancement _enhancement in m_SpawnedCurseUpdateTypes)
        {
            if (_enhancement.Applyed)
            {
                _enhancement.Unapply();
            }
            Debug.Log("apply");
            _enhancement.Apply();
            StoreEnhanceByLifeType(_enhancement);
        }
    }
    protected void OnStartEventRoomBattle()
    {
        foreach (EnhanceModEnhancement _enhancement in m_SpawnedEventBattleStartTypes)
        {
            if (_enhancement.Applyed)
            {
                _enhancement.Unapply();
            }
            _enhancement.Apply();
            StoreEnhanceByLifeType(_enhancement);
        }
    }
    protected void OnEndEventRoomBattle()
    {
        //若退出时处于事件房间当中，则调用对应apply和unaple
        if (MainLevelScene.PlayerSc.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom)
        {
            foreach (EnhanceModEnhancement _enhancement in m_SpawnedEvetnBattleEndTypes)
            {
                if (_enhancement.Applyed)
                {
                    _enhancement.Unapply();
                }
                _enhancement.Apply();
                StoreEnhanceByLifeType(_enhancement);
            }
        }
    }


    /// <summary>
    /// Zeroes both counters, so the count modifiers that read them return 0 until the next curse or
    /// room.
    /// </summary>
    public static void OnPlayerDead()
    {
        //死亡后归零，等效于减益被净化
        Instan.GotCurseThisTime = 0;
        Instan.MetEventRoomThisTime = 0;
    }
    #endregion

    #region Get UI Information

    /// <summary>
    /// 根据语言获取行索引
    /// </summary>
    private static int ConvertLanguageToIndex()
    {
        // The returned index selects from each node's Name and Description arrays; any language
        // not listed throws NotImplementedException.
        TotalMMManager.LanguageOfGame tart = TotalMMManager.TotalMMMng.GameLanguage;
        return tart switch
        {
            TotalMMManager.LanguageOfGame.Chinese => 0,
            TotalMMManager.LanguageOfGame.English => 1,
            TotalMMManager.LanguageOfGame.Japanese => 2,
            TotalMMManager.LanguageOfGame.Italy => 3,
            TotalMMManager.LanguageOfGame.Spain => 4,
            TotalMMManager.LanguageOfGame.Portugal => 5,
            TotalMMManager.LanguageOfGame.Germany => 6,
            TotalMMManager.LanguageOfGame.France => 7,
            TotalMMManager.LanguageOfGame.SouthKorea => 8,
            _ => throw new NotImplementedException(),
        };
    }


    /// <summary>
    /// 基于 指定树， 指定层，节点 索引的方式对 节点名进行查询
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static string GetName(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
       int _langIdx  = ConvertLanguageToIndex();
     // The index follows the current game language, so the Name array must have a slot for that
     // language.
     return  Instan._dataBase.GetNode(_treeIdx, _levelIdx, _nodeIdx).Name[_langIdx];
    }
    /// <summary>
    /// 基于 指定树，指定层，结点  索引的方式对 节点描述进行查询
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static string GetDescription(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        int _langIdx = ConvertLanguageToIndex();
        return Instan._dataBase.GetNode(_treeIdx, _levelIdx, _nodeIdx).Description[_langIdx];
    }
    /// <summary>
    /// 基于 指定树 ， 指定层， 结点 索引的形式对  消耗 进行查询
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static int GetCost(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        // Install cost comes straight from the node asset and does not change with the node's
        // level.
        return Instan._dataBase.GetNode(_treeIdx, _levelIdx, _nodeIdx).InstallCost;
    }
    public static int GetCost(Vector3Int _idx)
    {
        return GetCost(_idx.x, _idx.y, _idx.z);
    }
    public static int GetLevelUnlockCount(int _treeIdx, int _levelIdx)
    {
        // Counts every level raise in this level, including upgrades, which is the value compared
        // against NumToUnlockNextLv.
        return TreeUnlockState[_treeIdx][_levelIdx].CurUnlockedCount;
    }
    /// <summary>
    /// 基于 指定树 ， 指定层， 结点 索引的形式对 当前强化等级进行查询
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static int GetNodeUnlockCount(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        // Returns the node's current level, where 0 means locked; the upper bound is the node's
        // NodeMaxLevel.
        return TreeUnlockState[_treeIdx][_levelIdx].TreeUnlockState[_nodeIdx];
    }
    public static int GetNodeUnlockCount(Vector3Int _idx)
    {
        return GetNodeUnlockCount(_idx.x, _idx.y, _idx.z);
    }
    /// <summary>
    /// 获取 指定树
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <returns></returns>
    public static EnhanceModuleTree GetTree(int _treeIdx)
    {
        return Instan._dataBase.GetTree(_treeIdx);
    }
    /// <summary>
    /// 获取 指定 层
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <returns></returns>
    public static EnhanceModuleTree.TreeLevel GetLevel(int _treeIdx, int _levelIdx)
    {
        return Instan._dataBase.GetTreeLevel(_treeIdx, _levelIdx);
    }
    /// <summary>
    /// 获取 指定 节点
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static EnhanceModuleLeafNode GetNode(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        return Instan._dataBase.GetNode(_treeIdx, _levelIdx, _nodeIdx);
    }
    public static EnhanceModuleLeafNode GetNode(Vector3Int _idx)
    {
        return GetNode(_idx.x, _idx.y, _idx.z);
    }

    /// <summary>
    /// 获取 指定 层是否被解锁
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <returns></returns>
    public static bool IsLevelUnlocked(int _treeIdx, int _levelIdx)
    {
        // Set when a node in the level is unlocked or when UnlockNode opens this level from the
        // one before it.
        return TreeUnlockState[_treeIdx][_levelIdx].HasUnlockedThisLevel;
    }
    public static bool IsLevelUnlocked(Vector2Int _idx)
    {
        return IsLevelUnlocked(_idx.x, _idx.y);
    }
    /// <summary>
    /// 获取 引用的节点预制
    /// </summary>
    public static GameObject NodePre
    {
        get { return Instan._uiResources.NodeBtnPre; }
    }
    /// <summary>
    /// 获取 指定树 下 指定层 的 面板
    /// </summary>
    /// <param name="_levelIdx"></param>
    /// <returns></returns>
    public static EnhanceModuleLevelPanel GetLevelPanel(int _levelIdx)
    {
        // Only the level index is used; the panel does not depend on the tree.
        return Instan._uiResources.GetLevelPanel(_levelIdx);
    }
    /// <summary>
    /// 获取 指定 层 的 强化模组 节点对应的 图标资源
    /// </summary>
    /// <param name="_treeIdx"></param>
    /// <param name="_levelIdx"></param>
    /// <param name="_nodeIdx"></param>
    /// <returns></returns>
    public static (Sprite Ready, Sprite Inactivate) GetNodeIcon(int _treeIdx, int _levelIdx, int _nodeIdx)
    {
        // Returns a pair of sprites, one for the ready state and one for the inactive state.
        return Instan._uiResources.GetNodeIcon(_treeIdx, _levelIdx, _nodeIdx);
    }
    public static (Sprite Ready, Sprite Inactivate) GetNodeIcon(Vector3Int _idx)
    {
        return GetNodeIcon(_idx.x, _idx.y, _idx.z);
    }
    /// <summary>
    /// 获取 强化模组解锁节点时播放的特效预制
    /// </summary>
    public static GameObject LevelPanelUnlockEffect
    {
        get { return Instan._uiResources.LevelPanelUnlockEffect; }
    }
    /// <summary>
    /// 获取 强化模组解锁节点时播放的音效预制
    /// </summary>
    public static GameObject LevelPanelUnlockSFX
    {
        get { return Instan._uiResources.LevelPanelUnlockSFX; }
    }
    /// <summary>
    /// 获取 强化模组安装节点时播放的音效预制
    /// </summary>
    public static GameObject NodeInstallSFX
    {
        get { return Instan._uiResources.NodeInstallSFX; }
    }
    /// <summary>
    /// 获取 强化模组中节点引导菜单的模板
    /// </summary>
    public static GameObject UnlockPoint
    {
        get { return Instan._uiResources.UnlockPoint; }
    }

    /// <summary>
    /// 获取 强化模组中升级预览的物品项
    /// </summary>
    public static GameObject RewardItem {
        get { return Instan._uiResources.RewardItem; }
    }
    /// <summary>
    /// 获取 强化模组中解锁奖励行的模板
    /// </summary>
    public static GameObject TotalPanelRewardLineItem {
        get { return Instan._uiResources.RewardLineItem; } 
    }

    public static Color ActiveIconColor {
        get { return Instan._uiResources.ActiveItem_IconColor; }
    }

    public static Color ActiveTitleColor { 
        get { return Instan._uiResources.ActiveItem_TitleColor;} 
    }

    public static Color InactiveIconColor {
        get { return Instan._uiResources.InactiveItem_IconColor; }
    }

    public static Color InactiveTitleColor {
        get { return Instan._uiResources.InactiveItem_TitleColor; }
    }

    public static Sprite LockedRewardBoundray {
        get { return Instan._uiResources.LockedRewardBoundray; }
    }
    public static Sprite UnlockedRewardBoundray {
        get { return Instan._uiResources.UnlockedRewardBoundary; }
    }

    #endregion
}
