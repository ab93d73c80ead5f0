/*
 * Decides, spawns and tracks loot for a dungeon run: gear boxes, talent chip boxes, currency drops
 * and the extra drops given after rooms and bosses. One instance registers itself in Awake as
 * LootMngIns, and the static room-counter properties and the static equipment helpers read through
 * that field. Start loads equipment prefabs and a genre table into per-genre talent and equipment
 * ID lists, which seed the undropped pools. PrepareWorkBeforeDropLoot ranks the player's genres,
 * picks a genre rule and rolls a quality, and the ID draws then read those results and move each
 * drawn ID from an undropped list to a dropped list. Room counters and every live loot box are
 * written into midway save data and rebuilt from it after a load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using MMMobile;
using PathologicalGames;

public class LootManager : MonoBehaviour, IMidwaySaveable {    
    /// <summary>
    /// Set in Awake. Every static accessor below dereferences it, so none of them can be used
    /// before Awake has run.
    /// </summary>
    public static LootManager LootMngIns;
    #region Public Variable
    [Tooltip("")]
    public LootInfoListMng LootInfoMng;
    [Tooltip("")]
    public GameObject ELootBoxPre;//装备箱预制体
    [Tooltip("")]
    public GameObject PAbLootBoxPre;//天赋箱预制体
    [Tooltip("")]
    public GameObject CurrLootBoxPre;//货币掉落预制体
    [Tooltip("")]
    public GameObject GearBoxPre_WeaponOnly;//武器箱预制体
    [Tooltip("")]
    public GameObject GearBoxPre_ExcludeWeapon;//除武器预制体
    /// <summary>
    /// Pool taken from MainLevelScene in Start. SpawnLootBox and RecycleLootBox both go through it,
    /// so boxes cannot be spawned before Start.
    /// </summary>
    protected SpawnPool ItaObjPool;
    #endregion
    #region MyRegion
    #region 初始化设置

    /// <summary>
    /// 读档重进游戏时重置战斗正常情况下创建的物体
    /// </summary>
    /// <param name="_container"></param>
    public virtual void ResetMidway(SaveDataContainer _container) {
    }

    /// <summary>
    /// 读档重进游戏时基于读档数据激活必要数据
    /// </summary>
    /// <param name="_container"></param>
    public virtual void RedoMidway(SaveDataContainer _container) {
        // RedoMidway only starts the coroutine. The boxes appear later, once the dungeon resources
        // have finished loading.
        this.StartCoroutine(this.WaitDungeonRebuildComplete(_container));
    }
    /// <summary>
    /// Polls DataPreLoad.DungeonResLoadComplete once per frame, then yields one more frame before
    /// rebuilding, so the restore never runs in the same frame the flag turns true.
    /// </summary>
    protected IEnumerator WaitDungeonRebuildComplete(SaveDataContainer _container) {
        while (!DataPreLoad.DungeonResLoadComplete) {
            yield return null;
        }
        yield return null;
        this.ActuReSpawnLootBox(_container);
    }
    protected void ActuReSpawnLootBox(SaveDataContainer _container) {
        // The counters go straight back into the fields. m_LastDropRoom and m_LastDropRoomExpW are
        // not part of the save data and keep whatever value they already hold.
        var _lootmanagerSaveData = _container.Unbox<LootManagerSaveData>();

        // 正常关卡下箱子触发参数
        this.m_passedRoomCountForOnlyWeaponBox = _lootmanagerSaveData.PassedRoomCount;
        this.m_passedRoomCountExpW = _lootmanagerSaveData.PassedRoomCountExpW;
        this.m_ClearedNormalRoom = _lootmanagerSaveData.ClearedNormalRoom;
        this.m_ClearedNormalRoomExpW = _lootmanagerSaveData.ClearedNormalRoomExpW;
        this.m_DropedThisTime = _lootmanagerSaveData.DropedThisTime;
        this.m_DropedThisTimeExpW = _lootmanagerSaveData.DropedThisTimeExpW;

        // Pairs each saved box container with its unboxed RoomLootBox data, so the loot class and
        // position can be read while the container itself is still handed to the box.
        var _allDatas = _lootmanagerSaveData.LootBoxSaveContainers
            .Select(n => (_container: n, _data: n.Unbox<RoomLootBox.RoomLootBoxSaveData>()))
            .ToList();

        for (var i = 0; i < _allDatas.Count; ++i) {
            // Every restored box uses the ALL_GEAR limit, so an equipment box comes back from
            // ELootBoxPre even if it was first spawned from the weapon-only or no-weapon prefab.
            // SpawnLootBox also adds the box to CurLootBoxThisGame, so it is saved again next
            // time.
            var _spawnedBox = this.SpawnLootBox(_allDatas[i]._data.LootClass, _allDatas[i]._data.Pos.ToVector(), DROP_GEAR_ACTION_LIM.ALL_GEAR);
            // The box resets first and then re-applies its own saved state, the same two-step
            // order this manager's ResetMidway and RedoMidway follow.
            _spawnedBox.ResetMidway(_allDatas[i]._container);
            _spawnedBox.RedoMidway(_allDatas[i]._container);
            var _roomOnLoad = _spawnedBox.RelativeDungRoom;
            // For a box in an UnderRoom whose portal links to another room, the icon goes on the
            // linked room. Every other box marks its own room.
            if (_roomOnLoad.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom && _roomOnLoad.URPortal && _roomOnLoad.URPortal.LinkedRoom) {
                LittleMapManager.ChangeMapIcon(_roomOnLoad.URPortal.LinkedRoom, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Add);
            } else { 
                LittleMapManager.ChangeMapIcon(_roomOnLoad, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Add);
            }
            // The loot behaviour is reattached by room and class. UnderRoom boxes go back through
            // AfterLinkBox, equipment boxes get the shared AdditGearLootAct, and talent and random
            // chip boxes get the shared chip action. Currency boxes get no action here.
            if (_spawnedBox.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom) {
                (_spawnedBox.RelativeDungRoom as UnderRoom).AfterLinkBox(_spawnedBox);
            } else if(_spawnedBox.LootBoxClass == ClassOfLoot.Equipment) {
                _spawnedBox.LootAction = this.AdditGearLootAct;
            } else if(_spawnedBox.LootBoxClass == ClassOfLoot.PAb || _spawnedBox.LootBoxClass == ClassOfLoot.RandomChip) {
                _spawnedBox.LootAction = this.m_GenericRandomChipLootAction;
            }
            
        }
        
    }
    /// <summary>
    /// 主动提取存储数据
    /// </summary>
    /// <returns></returns>
    public virtual SaveDataContainer ExtractMidway() {
        // Snapshot of the room counters and of every box in CurLootBoxThisGame, built by the
        // LootManagerSaveData constructor.
        var _saveDataContainer = new SaveDataContainer(new LootManagerSaveData(this));
        return _saveDataContainer;
    }

    /// <summary>
    /// 存储数据：当前关卡通关房间数量
    /// </summary>
    public class LootManagerSaveData {
        /// <summary>
        /// Saved from m_passedRoomCountForOnlyWeaponBox and restored into it by ActuReSpawnLootBox.
        /// </summary>
        public int PassedRoomCount;//当前掉落箱子通关房间数
        public bool DropedThisTime;
        public bool DropedThisTimeExpW;
        public int PassedRoomCountExpW;
        public int ClearedNormalRoom;
        public int ClearedNormalRoomExpW;
        /// <summary>
        /// Stays empty when the constructor receives null, and the counters then keep their default
        /// values of zero and false.
        /// </summary>
        public List<SaveDataContainer> LootBoxSaveContainers = new List<SaveDataContainer>();
        public LootManagerSaveData(LootManager _lootMng) {
            if (_lootMng == null) {
                return;
            }
            // Box state comes from the instance passed in, but the counters below come from the
            // static properties, which read LootMngIns. The two sources agree only when the saved
            // instance is the registered one.
            LootBoxSaveContainers = _lootMng
                .CurLootBoxThisGame
                .Select(n => n.ExtractMidway())
                .ToList();

            PassedRoomCount = LootManager.PassedRoomCount;
            PassedRoomCountExpW = LootManager.PassedRoomCountExpW;
            DropedThisTime = LootManager.DropedThisTime;
            DropedThisTimeExpW = LootManager.DropedThisTimeExpW;
            ClearedNormalRoom = LootManager.ClearedNormalRoom;
            ClearedNormalRoomExpW = LootManager.ClearedNormalRoomExpW;
        }
    }
    /// <summary>
    /// The ExpW fields form a second, independent counter set used when CheckIfCanDropGearBox gets
    /// expWeapon true. The unsuffixed fields serve the false case.
    /// </summary>
    protected int m_passedRoomCountExpW;
    protected bool m_DropedThisTimeExpW;
    /// <summary>
    /// Last room counted by each branch. A repeat call for the same room returns false without
    /// advancing any counter.
    /// </summary>
    protected NormalDungRoom m_LastDropRoomExpW;
    protected int m_ClearedNormalRoomExpW;
    protected int m_passedRoomCountForOnlyWeaponBox;
    protected bool m_DropedThisTime;
    protected NormalDungRoom m_LastDropRoom;
    protected int m_ClearedNormalRoom;
    /// <summary>
    /// 14.武器箱掉落经验值（到达次数）
    /// </summary>
    public static int PassedRoomCountExpW {
        get {
            return LootMngIns.m_passedRoomCountExpW;
        }
    }
    /// <summary>
    /// 当前已掉落
    /// </summary>
    public static bool DropedThisTimeExpW {
        get {
            return LootMngIns.m_DropedThisTimeExpW;
        }
    }
    /// <summary>
    /// 当前已经过房间
    /// </summary>
    public static int ClearedNormalRoomExpW {
        get {
            return LootMngIns.m_ClearedNormalRoomExpW;
        }
    }

    /// <summary>
    /// 16.武器箱掉落经验值（到达次数）
    /// </summary>
    public static int PassedRoomCount {
        // Backed by m_passedRoomCountForOnlyWeaponBox, the counter of the expWeapon false branch.
        get {
            return LootMngIns.m_passedRoomCountForOnlyWeaponBox;
        }
    }
    /// <summary>
    /// 当前已掉落
    /// </summary>
    public static bool DropedThisTime {
        get {
            return LootMngIns.m_DropedThisTime;
        }
    }
    /// <summary>
    /// 当前已经过房间
    /// </summary>
    public static int ClearedNormalRoom {
        get {
            return LootMngIns.m_ClearedNormalRoom;
        }
    }
    #endregion

    #region 掉落箱设定
    /// <summary>
    /// 
    /// 还真就武器啦
    /// </summary>
    /// <param name="lastDropRoom"></param>
    /// <returns></returns>
    public bool CheckIfCanDropGearBox(NormalDungRoom lastDropRoom, bool expWeapon) {
        // Each branch counts distinct rooms in groups, of m_DropRoomGroupWeaponOnly (4) rooms for
        // false and m_DropRoomGroupExpW (6) rooms for true, and allows at most one drop per group.
        if (!expWeapon) {
            // Calling twice for the same room returns false and leaves every counter unchanged.
            if (lastDropRoom == m_LastDropRoom) {
                return false;
            } else {
                m_LastDropRoom = lastDropRoom;
            }
            // The group resets on the call after it fills, not when it fills. With a group of 4,
            // the fifth new room sets the counter back to 0, clears the drop flag, and then counts
            // itself as 1.
            if (m_passedRoomCountForOnlyWeaponBox == m_DropRoomGroupWeaponOnly) {
                m_passedRoomCountForOnlyWeaponBox = 0;
                m_DropedThisTime = false;
            }
            m_passedRoomCountForOnlyWeaponBox++;
            // m_ClearedNormalRoom never wraps with the group. Only OnLevelChange sets it back to
            // zero.
            m_ClearedNormalRoom++;
            if (!m_DropedThisTime) {
                // When the cleared count equals MMDungeonGenerator.NormalRoomNum, the drop is
                // forced, as long as this group has not dropped yet.
                if (MMDungeonGenerator.NormalRoomNum == m_ClearedNormalRoom) {
                    //本局的最后一个房间，必掉
                    m_DropedThisTime = true;
                    return true;
                } else if (m_passedRoomCountForOnlyWeaponBox == m_DropRoomGroupWeaponOnly || UnityEngine.Random.value > m_DropRate) {
                    //最大房间数量保底
                    m_DropedThisTime = true;
                    // Otherwise a drop happens at the group's last room or when Random.value
                    // exceeds m_DropRate. Awake sets m_DropRate to 1/4, so the roll succeeds about
                    // three times in four. Example: rooms 1 to 3 fail their rolls, room 4 drops
                    // through the guarantee, and rooms 5 to 8 form a new group.
                    return true;
                }
            }
            // Reached when this group has already dropped or when no rule fired.
            return false;
        } else {
            // Same scheme with the ExpW fields, a group of 6 and m_DropRateExpW. A roll above
            // 0.167 succeeds about 83 times in 100.
            if (lastDropRoom == m_LastDropRoomExpW) {
                return false;
            } else {
                m_LastDropRoomExpW = lastDropRoom;
            }
            if (m_passedRoomCountExpW == m_DropRoomGroupExpW) {
                m_passedRoomCountExpW = 0;
                m_DropedThisTimeExpW = false;
            }
            m_passedRoomCountExpW++;
            m_ClearedNormalRoomExpW++;
            if (!m_DropedThisTimeExpW) {
                if (MMDungeonGenerator.NormalRoomNum == m_ClearedNormalRoom) {
                    //本局的最后一个房间，必掉
                    m_DropedThisTimeExpW = true;
                    return true;
                } else if (m_passedRoomCountExpW == m_DropRoomGroupExpW || UnityEngine.Random.value > m_DropRateExpW) {
                    //最大房间数量保底
                    m_DropedThisTimeExpW = true;
                    return true;
                }
            }
            return false;
        }
    }

    #region Additional Drop Setting
    /// <summary>
    /// Shared spawn actions. Each call below rewrites their room, position and first currency entry
    /// before spawning, so their settings always reflect the latest call.
    /// </summary>
    [Tooltip("追加红币掉落用行为")]
    public RActSpawnLoot AdditHELootAct;
    [Tooltip("追加蓝币掉落用行为")]
    public RActSpawnLoot AdditSDLootAct;
    [Tooltip("追加黄币掉落行为")]
    public RActSpawnLoot AdditSMLootAct;
    [Tooltip("追加装备掉落行为")]
    public RActSpawnLoot AdditGearLootAct;
    /// <summary>
    /// Drop position for non-boss extra drops, which also set DropNearPlayer.
    /// </summary>
    [Tooltip("追加红币用掉落判断点")]
    public Transform AdditHEPos;
    //追加掉落的最大数量，可以通过运气再加几个
    protected const int m_MaxAdditDropNum = 1;
    /// <summary>
    /// 特殊红币追加掉落
    /// </summary>
    /// <param name="relRoom">关联房间</param>
    /// <param name="isBossType">boss房间则附加给小怪血量第一属性</param>
    public void AdditionHEDrop(DungeonRoom relRoom, bool isBossType) {
        // The gain node is truncated to an int, then one more is added when Random.value is at or
        // below the ExHEEffectRate node. Example: a node value of 2.7 with a rate of 0.3 gives 2,
        // or 3 when the roll is 0.3 or less.
        int SumHEValue = (int)PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_HEGainNum").NodeValue;
        SumHEValue = (UnityEngine.Random.value <= PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExHEEffectRate").NodeValue ? SumHEValue + 1 : SumHEValue);

        // The boss branch always spawns. relRoom must be a BasicBossRoom, because the result of
        // the as-cast is dereferenced for the drop position.
        if (isBossType) {//BOSS追加
            SumHEValue += (int)PlayerExtraData.GetValueNode<float>("ExBossHEGainNum").NodeValue;
            AdditHELootAct.RelativeRoom = relRoom;
            // The first currency entry is read, edited and stored back at index 0. A level outside
            // 1 to 4 leaves CurrencyNum as the previous call set it.
            RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo01 = AdditHELootAct.LootCurrencyList[0];
            switch (MainLevelScene.Instance.CurLevel) {
                case 1:
                    // Random.Range with ints excludes the upper bound, so the offset runs from -3
                    // to 2 and level 1 yields 7 to 12 before bonuses. Example: offset -1, AdditHM
                    // 0 and SumHEValue 2 give 11.
                    thisLootBoxInfo01.CurrencyNum = 10 + UnityEngine.Random.Range(-3, 3) + LevelAdjuster.AdditHM + SumHEValue;
                    break;
                case 2:
                    thisLootBoxInfo01.CurrencyNum = 12 + UnityEngine.Random.Range(-3, 3) + LevelAdjuster.AdditHM + SumHEValue;
                    break;
                case 3:
                    thisLootBoxInfo01.CurrencyNum = 15 + UnityEngine.Random.Range(-3, 3) + LevelAdjuster.AdditHM + SumHEValue;
                    break;
                case 4:
                    // Level 4 draws 20 to 24 instead of using a fixed base with an offset.
                    thisLootBoxInfo01.CurrencyNum = UnityEngine.Random.Range(20, 25) + LevelAdjuster.AdditHM + SumHEValue;
                    break;
            }
            AdditHELootAct.LootCurrencyList[0] = thisLootBoxInfo01;
            AdditHELootAct.LootBoxDropPos = (relRoom as BasicBossRoom).AdditHELootPos;
            AdditHELootAct.DropNearPlayer = false;
            AdditHELootAct.SpawnDecidedLoot();

        } else {//普通怪物
            // Normal rooms drop only when Random.value is at most m_AdditHERate (0.4). Every level
            // then gives 1 + AdditHM + SumHEValue, spawned near the player at AdditHEPos.
            if (UnityEngine.Random.value <= m_AdditHERate) {
                AdditHELootAct.RelativeRoom = relRoom;
                RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo01 = AdditHELootAct.LootCurrencyList[0];
                switch (MainLevelScene.Instance.CurLevel) {
                    case 1:
                        thisLootBoxInfo01.CurrencyNum = 1 + LevelAdjuster.AdditHM + SumHEValue;
                        break;
                    case 2:
                        thisLootBoxInfo01.CurrencyNum = 1 + LevelAdjuster.AdditHM + SumHEValue;
                        break;
                    case 3:
                        thisLootBoxInfo01.CurrencyNum = 1 + LevelAdjuster.AdditHM + SumHEValue;
                        break;
                    case 4:
                        thisLootBoxInfo01.CurrencyNum = 1 + LevelAdjuster.AdditHM + SumHEValue;
                        break;
                }
                AdditHELootAct.LootCurrencyList[0] = thisLootBoxInfo01;
                AdditHELootAct.DropNearPlayer = true;
                AdditHELootAct.LootBoxDropPos = AdditHEPos;
                AdditHELootAct.SpawnDecidedLoot();
            }
        }
    }
    /// <summary>
    /// Static read-only view of the constant m_MaxAdditDropNum, which is 1.
    /// </summary>
    public static int MaxAdditDropNum {
        get {
            return m_MaxAdditDropNum;
        }
    }
    /// <summary>
    /// 装备追加掉落是否触发，根据装备掉落类型限制追加内容
    /// </summary>
    public void AdditionGearDrop(DROP_GEAR_ACTION_LIM _dropActionLimit, DungeonRoom _relRoom, bool _isBossType, int _maxLoopDrop = 1) {//limit只掉落武器，非武器和所有装备通用
        // Maps the action limit onto the enum that AdditGearLootAct uses. An unknown value leaves
        // the previous GearDropType in place.
        switch (_dropActionLimit) {
            case DROP_GEAR_ACTION_LIM.ALL_GEAR:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.AnyType;
                break;
            case DROP_GEAR_ACTION_LIM.EXPECT_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.ExpectWeapon;
                break;
            case DROP_GEAR_ACTION_LIM.ONLY_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.Weapon;
                break;
            default:
                break;
        }
        // With the count fixed at 1, the loop below runs once.
        var _dropMgrAddNum = 1;// 装备掉落可以获得更多的掉落量 不行
        AdditGearLootAct.IsBossType = _isBossType;
        // Boss drops skip the drop check and land at the boss room's AdditGearLootPos, so _relRoom
        // must be a BasicBossRoom when _isBossType is true. Other drops land near the player at
        // AdditHEPos.
        AdditGearLootAct.DropWithoutCheck = _isBossType;
        if (_isBossType) {
            AdditGearLootAct.DropNearPlayer = false;
            AdditGearLootAct.LootBoxDropPos = (_relRoom as BasicBossRoom).AdditGearLootPos;
        } else {
            AdditGearLootAct.DropNearPlayer = true;
            AdditGearLootAct.LootBoxDropPos = AdditHEPos;
        }
        // The room is bound before DecideTheLoot, and the loot is decided before it is spawned.
        // _maxLoopDrop goes to SpawnDecidedLoot unchanged.
        AdditGearLootAct.InitRoomAction(_relRoom);
        for (var i = 0; i < _dropMgrAddNum; ++i) {
            AdditGearLootAct.DecideTheLoot();
            AdditGearLootAct.SpawnDecidedLoot(_dropActionLimit, _maxLoopDrop);
        }
    }
    /// <summary>
    /// 使用自定义品阶进行追加装备掉落
    /// </summary>
    /// <param name="_dropActionLimit"></param>
    /// <param name="_relRoom"></param>
    /// <param name="_lootQuality"></param>
    public void AdditionGearDrop(DROP_GEAR_ACTION_LIM _dropActionLimit, DungeonRoom _relRoom, LootManager.LvOfLootQuality _lootQuality) {//limit只掉落武器，非武器和所有装备通用
        // Forced-quality variant. It is never a boss drop, it always drops without the check near
        // the player at AdditHEPos, and the given quality goes to DecideTheLoot.
        switch (_dropActionLimit) {
            case DROP_GEAR_ACTION_LIM.ALL_GEAR:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.AnyType;
                break;
            case DROP_GEAR_ACTION_LIM.EXPECT_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.ExpectWeapon;
                break;
            case DROP_GEAR_ACTION_LIM.ONLY_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.Weapon;
                break;
            default:
                break;
        }
        var _dropMgrAddNum = 1;// 装备掉落可以获得更多的掉落量 不行
        AdditGearLootAct.IsBossType = false;
        AdditGearLootAct.DropWithoutCheck = true;
        AdditGearLootAct.DropNearPlayer = true;
        AdditGearLootAct.LootBoxDropPos = AdditHEPos;

        AdditGearLootAct.InitRoomAction(_relRoom);
        for (var i = 0; i < _dropMgrAddNum; ++i) {
            AdditGearLootAct.DecideTheLoot(_lootQuality);
            // Passes 0 as the loop count, where the first overload defaults to 1.
            AdditGearLootAct.SpawnDecidedLoot(_dropActionLimit, 0);
        }
    }
    /// <summary>
    /// 使用自定义品阶进行追加装备掉落
    /// </summary>
    /// <param name="_dropActionLimit"></param>
    /// <param name="_relRoom"></param>
    /// <param name="_lootQuality"></param>
    public void AdditionGearDrop(DROP_GEAR_ACTION_LIM _dropActionLimit, DungeonRoom _relRoom, LootManager.LvOfLootQuality _lootQuality, Vector3 _lootPos) {//limit只掉落武器，非武器和所有装备通用
        // Same as the previous overload, except that _lootPos goes to SpawnDecidedLoot.
        // LootBoxDropPos is still set to AdditHEPos.
        switch (_dropActionLimit) {
            case DROP_GEAR_ACTION_LIM.ALL_GEAR:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.AnyType;
                break;
            case DROP_GEAR_ACTION_LIM.EXPECT_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.ExpectWeapon;
                break;
            case DROP_GEAR_ACTION_LIM.ONLY_WEAPON:
                AdditGearLootAct.GearDropType = LootManager.LimitTypeOfGearDrop.Weapon;
                break;
            default:
                break;
        }
        var _dropMgrAddNum = 1;// 装备掉落可以获得更多的掉落量 不行
        AdditGearLootAct.IsBossType = false;
        AdditGearLootAct.DropWithoutCheck = true;
        AdditGearLootAct.DropNearPlayer = true;
        AdditGearLootAct.LootBoxDropPos = AdditHEPos;

        AdditGearLootAct.InitRoomAction(_relRoom);
        for (var i = 0; i < _dropMgrAddNum; ++i) {
            AdditGearLootAct.DecideTheLoot(_lootQuality);
            AdditGearLootAct.SpawnDecidedLoot(_dropActionLimit, _lootPos, 0);
        }
    }
    /// <summary>
    /// 追加额外的黄币和绿币，和Boss追加那个没有绝对联系
    /// </summary>
    /// <param name="relRoom">引用的房间</param>
    /// <param name="isBossType">boss附加是多个数量，只针对绿币黄币</param>
    public void AdditionSMNSDDrop(DungeonRoom relRoom, bool isBossType) {
        // Starts at 2 batches, but every level case from 1 to 4 sets it to 1, so two batches spawn
        // only on levels outside that range.
        var SumDropBatchBySD = 2;
        if (isBossType) {//Boss多倍追加绿币黄币
            AdditSDLootAct.RelativeRoom = relRoom;
            AdditSMLootAct.RelativeRoom = relRoom;
            RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo = AdditSDLootAct.LootCurrencyList[0];
            RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo1 = AdditSMLootAct.LootCurrencyList[0];
            switch (MainLevelScene.Instance.CurLevel) {
                case 1:
                    // The SD amount takes a base with a -3 to 2 offset, scales it by 1 +
                    // AdditSDRate and by the player's ExSDGainRate node, then rounds up. Example:
                    // offset 0, AdditSDRate 0.2 and a node of 1.0 give CeilToInt(10 × 1.2) = 12.
                    // The SM amount draws 35 to 55 and scales by 1 + AdditSMRate.
                    thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt((10 + UnityEngine.Random.Range(-3,3)) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                    thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35,56) * (1f + LevelAdjuster.AdditSMRate));
                    SumDropBatchBySD = 1;
                    break;
                case 2:
                    thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt((12 + UnityEngine.Random.Range(-3, 3)) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                    thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSMRate));
                    SumDropBatchBySD = 1;
                    break;
                case 3:
                    thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt((15 + UnityEngine.Random.Range(-3, 3)) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                    thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSMRate));
                    SumDropBatchBySD = 1;
                    break;
                case 4:
                    thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(20, 25) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                    thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSMRate));
                    SumDropBatchBySD = 1;
                    break;
            }
            // On level 4 the amounts are computed, but the method returns before spawning, so a
            // level-4 boss gives no extra SD or SM here.
            if (MainLevelScene.Instance.CurLevel == 4) {
                return;
            }
            for (var i = 0; i < SumDropBatchBySD; ++i) {
                AdditSDLootAct.LootCurrencyList[0] = thisLootBoxInfo;
                AdditSDLootAct.DropNearPlayer = false;
                // Both boss spawns use fixed positions taken from the boss room, so relRoom must
                // be a BasicBossRoom.
                AdditSDLootAct.LootBoxDropPos = (relRoom as BasicBossRoom).AdditSDLootPos;
                AdditSDLootAct.SpawnDecidedLoot();
            }
            for (var i = 0; i < SumDropBatchBySD; ++i) {
                AdditSMLootAct.LootCurrencyList[0] = thisLootBoxInfo1;
                AdditSMLootAct.DropNearPlayer = false;
                AdditSMLootAct.LootBoxDropPos = (relRoom as BasicBossRoom).AdditSMLootPos;
                AdditSMLootAct.SpawnDecidedLoot();
            }            
        } else {//普通房追加
            // m_AdditSDRate is 1.0 and Random.value never exceeds 1, so with that value this
            // branch runs on every normal-room call.
            if (UnityEngine.Random.value <= m_AdditSDRate) {
                AdditSDLootAct.RelativeRoom = relRoom;
                AdditSMLootAct.RelativeRoom = relRoom;
                RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo = AdditSDLootAct.LootCurrencyList[0];
                RActSpawnLoot.LootCurrencyInfo thisLootBoxInfo1 = AdditSMLootAct.LootCurrencyList[0];
                switch (MainLevelScene.Instance.CurLevel) {
                    case 1:
                        // Normal rooms draw 35 to 55 on every level, then scale and round up the
                        // amount as the boss case does.
                        thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                        thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35,56) * (1f + LevelAdjuster.AdditSDRate));
                        SumDropBatchBySD = 1;
                        break;
                    case 2:
                        thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                        thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate));
                        SumDropBatchBySD = 1;
                        break;
                    case 3:
                        thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                        thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate));
                        SumDropBatchBySD = 1;
                        break;
                    case 4:
                        thisLootBoxInfo.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate) * PlayerExtraData.GetValueNode<float>("ExCurrencyGainData_ExSDGainRate").NodeValue);
                        thisLootBoxInfo1.CurrencyNum = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(35, 56) * (1f + LevelAdjuster.AdditSDRate));
                        SumDropBatchBySD = 1;
                        break;
                }
                // Both spawns land near the player at AdditHEPos, one batch each.
                for (var i = 0; i < SumDropBatchBySD; ++i) {
                    AdditSDLootAct.LootCurrencyList[0] = thisLootBoxInfo1;
                    AdditSDLootAct.DropNearPlayer = true;
                    AdditSDLootAct.LootBoxDropPos = AdditHEPos;
                    AdditSDLootAct.SpawnDecidedLoot();
                }                
                // 因为正常过图的绿币毕竟难挣点，所以黄币也需要相同几率掉落
                for (var i = 0; i < SumDropBatchBySD; ++i) {
                    AdditSMLootAct.LootCurrencyList[0] = thisLootBoxInfo;
                    AdditSMLootAct.DropNearPlayer = true;
                    AdditSMLootAct.LootBoxDropPos = AdditHEPos;
                    AdditSMLootAct.SpawnDecidedLoot();
                }
            }
        }
    }
    #endregion

    #region Random Chip Drop
    /// <summary>
    /// Shared action used for every random chip drop, including boxes rebuilt from a save.
    /// </summary>
    [UnityEngine.SerializeField] private RActSpawnLoot m_GenericRandomChipLootAction;
    /// <summary>
    /// Added to the rate after each request that does not drop.
    /// </summary>
    [UnityEngine.SerializeField] private float m_RandomChipDropRateIncrease = 0.2f;

    /// <summary>
    /// Unscaled accumulator. Reads go through CurrentRandomChipDropRate, which multiplies it by
    /// RandomChipDropRateFactor.
    /// </summary>
    private float m_CurrentRawRandomChipDropRate;
    /// <summary> 当前每回合获得芯片的几率，经过随机因子作用 </summary>
    public float CurrentRandomChipDropRate {
        get {
            return this.m_CurrentRawRandomChipDropRate * this.RandomChipDropRateFactor;
        }
        // The setter stores its value as the raw rate, so += reads the scaled value and writes it
        // back unscaled, folding the factor into the raw value on every step. With factor 1 the
        // rate goes 0, 0.2, 0.4 and so on. With factor 0.5 the raw rate goes 0, 0.2, 0.3, 0.35 and
        // levels off below 0.4, so the scaled rate stays under 0.2.
        set {
            this.m_CurrentRawRandomChipDropRate = value;
        }
    }

    /// <summary>
    /// 玩家拿野芯的随机缩放因子
    /// </summary>
    [HideInInspector]
    public float RandomChipDropRateFactor = 1.0f;

    /// <summary>
    /// 请求野芯掉落，返回是否发生掉落
    /// </summary>
    /// <param name="_room"></param>
    public bool RequsetDropRandomChipLoot(DungeonRoom _room) {
        // A drop happens only once the scaled rate reaches 1, and the raw rate is then zeroed.
        // Otherwise the rate grows and false is returned, so with factor 1 roughly every sixth
        // request drops.
        if (this.CurrentRandomChipDropRate >= 1.0f) {
            // Binds the room, decides the loot, then spawns it, the same order the gear actions
            // use.
            this.m_GenericRandomChipLootAction.InitRoomAction(_room);
            this.m_GenericRandomChipLootAction.DecideTheLoot();
            this.m_GenericRandomChipLootAction.SpawnDecidedLoot();
            this.CurrentRandomChipDropRate = 0.0f;
            return true;
        } else {
            this.AccumulativeRandomChipDropRate();
            return false;
        }
    }
    void AccumulativeRandomChipDropRate() {
        this.CurrentRandomChipDropRate += this.m_RandomChipDropRateIncrease;
    }
    #endregion

    /// <summary>
    /// Per-genre ID lists filled by OrganizePerGenreData, talent IDs in the PAb lists and equipment
    /// IDs in the EID lists. The dictionaries built in StatisticsEIDAndPAbID hold these same list
    /// objects, so later Add and Remove calls on the lists show up through the dictionaries too.
    /// </summary>
    public List<int> HeatDissPAbIDList = new List<int>();
    private List<int> HeatDissEIDList = new List<int>();
    public List<int> HeatPowerPAbIDList = new List<int>();
    private List<int> HeatPowerEIDList = new List<int>();
    public List<int> ElecPAbIDList = new List<int>();
    private List<int> ElecEIDList = new List<int>();
    public List<int> AmPAbIDList = new List<int>();
    private List<int> AmEIDList = new List<int>();
    public List<int> FortressPAbIDList = new List<int>();
    private List<int> FortressEIDList = new List<int>();
    /// <summary>
    /// 高级天赋掉落率
    /// </summary>
    public List<int> GeneralPAbIDList = new List<int>();
    private List<int> GeneralEIDList = new List<int>();
    protected float m_RandomGearRate = 0.4f;
    protected List<int> m_baseGearList = new List<int>();

    /// <summary>
    /// Group sizes and roll thresholds for CheckIfCanDropGearBox. Awake replaces m_DropRate with 1
    /// / m_DropRoomGroupWeaponOnly, so its 0.3 initializer stops mattering once Awake runs.
    /// </summary>
    protected int m_DropRoomGroupExpW = 6; // 大于6的除数
    protected float m_DropRateExpW = 0.167f;// 大约16%几率掉落；
    protected int m_DropRoomGroupWeaponOnly = 4;
    protected float m_DropRate = 0.3f;//大约30%几率掉落
    /// <summary>
    /// Roll limits for the normal-room extra drops. A roll at or below the value drops.
    /// </summary>
    protected float m_AdditHERate = 0.4f;//大约40%几率追加掉绿币
    protected float m_AdditSDRate = 1.0f;
    /// <summary>
    /// Maps each genre name to its ID list, under the keys HeatDiss, HeatPower, Elec, Am, Fortress
    /// and General. The same names are set in InitPlayerGenreInfo and must match, or the lookup by
    /// DecidedGenreName fails.
    /// </summary>
    private Dictionary<string, List<int>> GenrePAbIDDic = new Dictionary<string, List<int>>();
    private Dictionary<string, List<int>> GenreEIDDic = new Dictionary<string, List<int>>();
    [HideInInspector]
    public List<PlayerGenreInfo> GenreInfoRankList = new List<PlayerGenreInfo>();
    /// <summary>
    /// Working copy reused by DecideEquipmentIDFromTheGenre and cleared at the start of each call.
    /// </summary>
    private List<int> DecidedGenreEIDList = new List<int>();
    public List<int> DecidedPAbIDList = new List<int>();
    public List<int> AllEIDList = new List<int>();
    /// <summary>
    /// IDs move between the dropped and undropped lists. A drawn ID is added to the dropped list
    /// and removed from the undropped one, and the Ban and Recover methods do the same by hand.
    /// </summary>
    private List<int> DropedEIDList = new List<int>();
    public List<int> HasnotDropedEIDList = new List<int>();
    /// <summary>
    /// Unlocked and locked equipment IDs. Locked IDs are filtered out of every genre draw and
    /// skipped when ResetAllLootSituation rebuilds the undropped list.
    /// </summary>
    [HideInInspector]
    public List<int> CurUnlockedEIDList = new List<int>();
    [HideInInspector]
    public List<int> CurLockedEIDList = new List<int>();
    protected List<int> AllPAbIDList = new List<int>();
    protected List<int> DropedPAbIDList = new List<int>();
    [HideInInspector]
    public List<int> HasnotDropedPAbIDList = new List<int>();
    /// <summary>
    /// Only ever appended to, from CanUseRandomPAbList, by StatisticsEIDAndPAbID and
    /// ResetHasNotDropList.
    /// </summary>
    protected List<int> AllRandomPAbIDList = new List<int>();
    /// <summary>
    /// Undropped talent IDs split by their first digit, 2 into the random pool and 3 into the chip
    /// pool. ClassifyUnDropedPAbList rebuilds both.
    /// </summary>
    private List<int> CanUseRandomPAbList = new List<int>();
    private List<int> CanUseChipPAbList = new List<int>();
    /// <summary>
    /// Weapon IDs still allowed when a weapon drop is limited to the melee sub type.
    /// </summary>
    protected int[] m_MeleeWeaponIDs = new int[] { 1001610, 1001620, 1001730, 1001740, 1002720, 1002730, 1002820 };
    /// <summary>
    /// Quality thresholds. DecideTheLootQualityLv overwrites them for each drop type and level
    /// before they are read.
    /// </summary>
    protected float QuaLv2DecisionValue = 0.6f;
    protected float QuaLv3DecisionValue = 0.85f;
    protected float QuaLv4DecisionValue = 0.95f;

    /// <summary>
    /// Null has no prefab in SpawnLootBox, which then returns null without spawning.
    /// </summary>
    public enum ClassOfLoot {
        Null,
        Equipment,
        PAb,
        Currency,
        RandomChip
    }

    #region About Currency Loot
    /// <summary>
    /// Four base ranges each for SM, SD and HE currency, filled by InitCurrencyLootData.
    /// </summary>
    public List<CurrencyLootRange> NRoomSMLootBaseValueList = new List<CurrencyLootRange>();
    public List<CurrencyLootRange> NRoomSDLootBaseValueList = new List<CurrencyLootRange>();
    public List<CurrencyLootRange> NRoomHELootBaseValueList = new List<CurrencyLootRange>();
    /// <summary>
    /// Every box spawned through SpawnLootBox and not yet recycled or dropped by OnLevelChange.
    /// ExtractMidway saves this list.
    /// </summary>
    [HideInInspector]
    public List<RoomLootBox> CurLootBoxThisGame = new List<RoomLootBox>();
    #endregion
    #region Load Equipment Prefabs Resources
    protected string EqPrefabPath_Head = "Equipment/InUse";
    [HideInInspector]
    public List<GameObject> AllEqPrefabList = new List<GameObject>();
    /// <summary>
    /// Maps each equipment ID to its prefab, keeping the first prefab found per ID. Filled in
    /// Start.
    /// </summary>
    public Dictionary<int, GameObject> AllEquipmentDict = new Dictionary<int, GameObject>();
    #endregion
    #region RuleData
    /// <summary>
    /// The draws map each member to its own number and compare that number with
    /// GearData.GetGearType. ExpectWeapon (5) instead means every type except 1.
    /// </summary>
    public enum LimitTypeOfGearDrop {
        AnyType = 0,
        Weapon = 1,
        Armor = 2,
        Engine = 3,
        Core = 4,
        ExpectWeapon = 5
    }
    /// <summary>
    /// 对装备和物品掉落设置限定品阶
    /// </summary>
    public enum LvOfLootQuality {
        /// <summary>
        /// Any turns the quality filter off. NULL only marks, inside DecideQualityWithoutAllRate,
        /// that no threshold was met.
        /// </summary>
        Any = 0,
        Lv1 = 1,
        Lv2 = 2,
        Lv3 = 3,
        Lv4 = 4,
        NULL = 5
    }
    /// <summary>
    /// A value type, so the copies stored in GenreInfoRankList do not follow later changes to the
    /// source fields.
    /// </summary>
    [System.Serializable]
    public struct PlayerGenreInfo {
        public string Name;
        public int Count;
    }
    /// <summary>
    /// Selects the threshold table used by DecideTheLootQualityLv.
    /// </summary>
    public enum DROP_QUALITY_TYPE {
        NORMAL_ROOM = 0,
        BOSS_ROOM,
        MERCHANT,
        ALL_QUALITY
    }
    /// <summary>
    /// ONLY_WEAPON, EXPECT_WEAPON and ALL_GEAR select the weapon-only, no-weapon and general box
    /// prefabs in SpawnLootBox.
    /// </summary>
    public enum DROP_GEAR_ACTION_LIM {
        ONLY_WEAPON = 0,
        EXPECT_WEAPON,
        ALL_GEAR
    }
    /// <summary>
    /// Chosen per drop in DecideDropFromWhichGenre. AllAverage draws from every undropped ID, while
    /// the other rules weight the ranked genres.
    /// </summary>
    public enum RuleOfCurrentDrop {
        AllAverage = 0,
        Rule01,
        Rule02,
        Rule03
    }
    #endregion    

    #region TestData for Statistics
    /// <summary>
    /// Statistics only, updated by StatisticsDropData.
    /// </summary>
    [System.Serializable]
    public struct TestDropData {
        public string GenreName;
        public int DropedNum;
        public float DropRate;
    }
    public List<TestDropData> TestDropDataList = new List<TestDropData>();
    private TestDropData HeatDissTestDropData;
    private TestDropData HeatPowerTestDropData;
    private TestDropData ElecTestDropData;
    private TestDropData AmTestDropData;
    private TestDropData FortressTestDropData;
    private TestDropData GeneralTestDropData;
    private int CurTotalDropedNum;
    #endregion
    #endregion
    #region External Calling Function

    /// <summary>
    /// Registers the singleton and derives the drop rate from the group size: 1 / 4 = 0.25.
    /// </summary>
    private void Awake() {
        LootMngIns = this;
        m_DropRate = 1.0f / m_DropRoomGroupWeaponOnly;
        this.m_CurrentRawRandomChipDropRate = 0.0f;
        this.RandomChipDropRateFactor = 1.0f;
    }
    /// <summary>
    /// The order matters. The pool and prefabs come first, then the table is read, the six genres
    /// are split into lists, and only then are those lists placed in the dictionaries and pools.
    /// InitAllData runs separately and must run before player genres can be counted.
    /// </summary>
    private void Start() {
        ItaObjPool = MainLevelScene.Instance.InteractObjPool;
        LoadEquipmentPrefabResources();
        ReadGenreCSV("CSV/BaseData/GenreTable");
        // Six genres of three columns each, so genre i starts at column 3·i: 0, 3, 6, 9, 12 and
        // 15, the cases OrganizePerGenreData handles.
        for (int i = 0; i < 6; i++) {
            int ColumnIndex01 = i * 3;
            OrganizePerGenreData(ColumnIndex01);
        }
        StatisticsEIDAndPAbID();
        InitPlayerGenreInfo();
        InitCurrencyLootData();
        InitTestDropData();
    }

    #endregion

    #region 方法区
    #region 掉落物品清单建立
    [HideInInspector]
    public Player ThePlayer;
    /// <summary>
    /// 用作组件同步前提数据
    /// </summary>
    public void InitAllData() {
        // Sets the player read by the genre checks. Until this runs, those checks return without
        // counting anything.
        ThePlayer = MainLevelScene.PlayerSc;
        GetOriginArmorMass();
    }
    private string[][] GenreDataArray;
    private string[] GenreLineArray;
    private string[] CurrentGDataArray;
    public void ReadGenreCSV(string path) {
        // Lines are split on carriage return only, so every line after the first keeps a leading
        // line feed. Rows 0 and 1 and the last piece after the final break are skipped, so slots 0
        // and 1 of GenreDataArray stay null, and each row's cells are split on the bar character.
        var _textDataReadIn = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        GenreLineArray = _textDataReadIn.text.Split('\r');
        GenreDataArray = new string[GenreLineArray.Length - 1][];
        //第三行开始读取
        for (int i = 2; i < GenreLineArray.Length - 1; i++) {
            GenreDataArray[i] = GenreLineArray[i].Split('|');
        }
    }
    /// <summary>
    /// 根据CSV表中的类型几率，将天赋技能ID和装备ID摘出来
    /// </summary>
    /// <param name="ColumnIndex01"></param>
    public void OrganizePerGenreData(int ColumnIndex01) {
        // Reads column ColumnIndex01 as a talent ID and ColumnIndex01 + 1 as an equipment ID for
        // every data row, skipping empty cells.
        List<int> TPDataList = new List<int>();
        List<int> EquipDataList = new List<int>();
        int takenOutValue = 0;
        //第三行开始读取
        for (int i = 2; i < GenreLineArray.Length - 1; i++) {
            CurrentGDataArray = GenreDataArray[i];
            string checkNullString = $"";
            // Column 0 is the first cell of its line and carries the leading line feed from the
            // split, so an empty first cell reads as a lone line feed rather than an empty string.
            // For non-empty cells, int.Parse accepts that line feed as leading whitespace.
            if (ColumnIndex01 == 0) {
                checkNullString = $"\n";
            }
            if (CurrentGDataArray[ColumnIndex01] != checkNullString) {
                TPDataList.Add(int.Parse(CurrentGDataArray[ColumnIndex01]));
            }
            if (CurrentGDataArray[ColumnIndex01+1] != "") {
                takenOutValue = int.Parse(CurrentGDataArray[ColumnIndex01 + 1]);
                EquipDataList.Add(takenOutValue);
            }
        }
        // The new lists replace the genre fields outright, so this must run before
        // StatisticsEIDAndPAbID places them in the dictionaries. An index other than the six
        // handled multiples of 3 builds lists that are discarded.
        switch (ColumnIndex01) {
            case 0:
                HeatDissPAbIDList = TPDataList;
                HeatDissEIDList = EquipDataList;
                break;
            case 3:
                HeatPowerPAbIDList = TPDataList;
                HeatPowerEIDList = EquipDataList;
                break;
            case 6:
                ElecPAbIDList = TPDataList;
                ElecEIDList = EquipDataList;
                break;
            case 9:
                AmPAbIDList = TPDataList;
                AmEIDList = EquipDataList;
                break;
            case 12:
                FortressPAbIDList = TPDataList;
                FortressEIDList = EquipDataList;
                break;
            case 15:
                GeneralPAbIDList = TPDataList;
                GeneralEIDList = EquipDataList;
                break;
        }
    }
    /// <summary>
    /// 预先储存类型和对应ID的关系表
    /// </summary>
    private void StatisticsEIDAndPAbID() {
        // Cleared before adding, because Dictionary.Add throws on a key that already exists.
        GenrePAbIDDic.Clear();
        GenrePAbIDDic.Add("HeatDiss", HeatDissPAbIDList);
        GenrePAbIDDic.Add("HeatPower", HeatPowerPAbIDList);
        GenrePAbIDDic.Add("Elec", ElecPAbIDList);
        GenrePAbIDDic.Add("Am", AmPAbIDList);
        GenrePAbIDDic.Add("Fortress", FortressPAbIDList);
        GenrePAbIDDic.Add("General", GeneralPAbIDList);
        GenreEIDDic.Clear();
        GenreEIDDic.Add("HeatDiss", HeatDissEIDList);
        GenreEIDDic.Add("HeatPower", HeatPowerEIDList);
        GenreEIDDic.Add("Elec", ElecEIDList);
        GenreEIDDic.Add("Am", AmEIDList);
        GenreEIDDic.Add("Fortress", FortressEIDList);
        GenreEIDDic.Add("General", GeneralEIDList);
        // AllPAbIDList keeps duplicates when a talent ID appears under several genres, while
        // AllEIDList below skips repeats.
        AllPAbIDList.Clear();
        foreach (var TPData in GenrePAbIDDic) {
            
            for (int i=0;i< TPData.Value.Count; i++) {
                AllPAbIDList.Add(TPData.Value[i]);
            }
        }
        HasnotDropedPAbIDList.Clear();
        foreach (var TPdata in AllPAbIDList) {
            HasnotDropedPAbIDList.Add(TPdata);
        }
        // Unlocked talents that appear in no genre column still become droppable here.
        foreach(var TPdata in TalentData.Ins.CurAllUnlockedTalentIDList) {
            // 如果不包含，那么添加
            // 讲道理，理论上是不包含的，
            // 就算包含了，其实不包含也无所谓反正也掉不出来
            if (!HasnotDropedPAbIDList.Contains(TPdata)) {
                HasnotDropedPAbIDList.Add(TPdata);
            }
        }
        AllEIDList.Clear();
        foreach (var EData in GenreEIDDic) {
            for (int i = 0; i < EData.Value.Count; i++) {
                if (!AllEIDList.Contains(EData.Value[i])) {
                    AllEIDList.Add(EData.Value[i]);
                }
            }
        }
        HasnotDropedEIDList.Clear();
        foreach (var EData in AllEIDList) {
            HasnotDropedEIDList.Add(EData);
        }
        // Splits the undropped talents into the random and chip pools before the random pool is
        // copied.
        ClassifyUnDropedPAbList();
        var SumNum = CanUseRandomPAbList.Count;
        for (int j = 0; j < SumNum; j++) {
            AllRandomPAbIDList.Add(CanUseRandomPAbList[j]);
        }
    }
    /// <summary>
    /// 每次进入备战室发生的请求
    /// </summary>
    public void ResetHasNotDropList() {
        // Rebuilds the undropped talents from the genre dictionary plus the unlocked talents, as
        // at start-up. The equipment lists and DropedPAbIDList are left untouched.
        AllPAbIDList.Clear();
        foreach (var TPData in GenrePAbIDDic) {
            for (int i = 0; i < TPData.Value.Count; i++) {
                AllPAbIDList.Add(TPData.Value[i]);
            }
        }
        HasnotDropedPAbIDList.Clear();
        foreach (var TPdata in AllPAbIDList) {
            HasnotDropedPAbIDList.Add(TPdata);
        }
        foreach (var TPdata in TalentData.Ins.CurAllUnlockedTalentIDList) {
            // 如果不包含，那么添加
            // 讲道理，理论上是不包含的，
            // 就算包含了，其实不包含也无所谓反正也掉不出来
            if (!HasnotDropedPAbIDList.Contains(TPdata)) {
                HasnotDropedPAbIDList.Add(TPdata);
            }
        }
        ClassifyUnDropedPAbList();
        var SumNum = CanUseRandomPAbList.Count;
        for (int j = 0; j < SumNum; j++) {
            AllRandomPAbIDList.Add(CanUseRandomPAbList[j]);
        }
    }
    /// <summary>
    /// 排除战斗EquipmentManager上锁的装备ID
    /// </summary>
    /// <param name="lockedEquipmentID"></param>
    public void ExpectLockedEquipID(List<int> lockedEquipmentID) {
        // Removes each locked ID once from the undropped equipment list.
        for (int i = 0; i < lockedEquipmentID.Count; i++) {
            if (HasnotDropedEIDList.Contains(lockedEquipmentID[i])) {
                HasnotDropedEIDList.Remove(lockedEquipmentID[i]);
            }
        }
    }
    /// <summary>
    /// 对剩余的没有掉落过的PAb进行分类
    /// </summary>
    private void ClassifyUnDropedPAbList() {
        CanUseRandomPAbList.Clear();
        CanUseChipPAbList.Clear();
        for (int i=0;i< HasnotDropedPAbIDList.Count; i++) {
            int number = HasnotDropedPAbIDList[i];
            // Sorts by the first digit of the decimal ID, 2 into the random pool and 3 into the
            // chip pool. Any other leading digit lands in neither pool.
            switch (number.ToString()[0].ToString()) {
                case "2":
                    CanUseRandomPAbList.Add(HasnotDropedPAbIDList[i]);
                    break;
                case "3":
                    CanUseChipPAbList.Add(HasnotDropedPAbIDList[i]);
                    break;
            }
        }
    }
    /// <summary>
    /// 除去已上锁的高级天赋
    /// </summary>
    /// <param name="lockedAdvTalentID"></param>
    public void ExceptLockedAdvPAbID(List<int> lockedAdvTalentID) {
        int parseFormat = 0;
        for (int i = 0; i < lockedAdvTalentID.Count; i++) {
            // The thousands digit picks the genre list: 0 General, 1 HeatDiss, 2 HeatPower, 3
            // Elec, 4 Am, 5 Fortress. Example: 21234 % 10000 = 1234, and 1234 / 1000 = 1, which is
            // HeatDiss.
            parseFormat = lockedAdvTalentID[i] % 10000 / 1000;
            switch (parseFormat) {
                case 0:
                    GeneralPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
                case 1:
                    HeatDissPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
                case 2:
                    HeatPowerPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
                case 3:
                    ElecPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
                case 4:
                    AmPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
                case 5:
                    FortressPAbIDList.Remove(lockedAdvTalentID[i]);
                    break;
            }
            // Removed from the undropped list whatever its digit, and the pools are then rebuilt.
            HasnotDropedPAbIDList.Remove(lockedAdvTalentID[i]);
        }
        ClassifyUnDropedPAbList();
    }
    /// <summary>
    /// 玩家解锁了某个高级天赋这个行为被触发
    /// </summary>
    /// <param name="id"></param>
    public void OnUnlockAdvPAb(int id) {
        // Ignores IDs that are already droppable and IDs whose ten-thousands part is not 2, such
        // as 31234.
        if (HasnotDropedPAbIDList.Contains(id)) {
            return;
        }
        int parseFormat01 = id / 10000;
        if (parseFormat01 != 2) {
            return;
        }
        // Same thousands-digit mapping as ExceptLockedAdvPAbID. The pools are not reclassified
        // here, so the new ID reaches CanUseRandomPAbList only at the next
        // ClassifyUnDropedPAbList.
        int parseFormat02 = id % 10000 / 1000;
        switch (parseFormat02) {
            case 0:
                GeneralPAbIDList.Add(id);
                break;
            case 1:
                HeatDissPAbIDList.Add(id);
                break;
            case 2:
                HeatPowerPAbIDList.Add(id);
                break;
            case 3:
                ElecPAbIDList.Add(id);
                break;
            case 4:
                AmPAbIDList.Add(id);
                break;
            case 5:
                FortressPAbIDList.Add(id);
                break;
        }
        HasnotDropedPAbIDList.Add(id);
    }
    /// <summary>
    /// 该装备当前是否仍可掉落
    /// </summary>
    /// <param name="EID"></param>
    /// <returns></returns>
    public static bool CheckEquipIfAvail(int EID) {
        // True only while the ID is still in the undropped equipment list.
        if (LootMngIns.HasnotDropedEIDList.Contains(EID)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 判断指定类型的装备是否还有可掉落的
    /// </summary>
    /// <param name="limitType"></param>
    /// <returns></returns>
    public bool CheckIfCanDropEquip(LimitTypeOfGearDrop limitType) {
        // limI mirrors the enum value and is compared against GearData.GetGearType below.
        int limI = 0;
        switch (limitType) {
            case LimitTypeOfGearDrop.AnyType:
                limI = 0;
                break;
            case LimitTypeOfGearDrop.Weapon:
                limI = 1;
                break;
            case LimitTypeOfGearDrop.Armor:
                limI = 2;
                break;
            case LimitTypeOfGearDrop.Engine:
                limI = 3;
                break;
            case LimitTypeOfGearDrop.Core:
                limI = 4;
                break;
            case LimitTypeOfGearDrop.ExpectWeapon:
                limI = 5;
                break;
        }
        List<int> availableEList = new List<int>();
        if (HasnotDropedEIDList.Count > 0) {
            // ExpectWeapon keeps every type but 1, the other limits keep their exact type, and
            // AnyType keeps everything. The method only reports whether the filtered list is
            // non-empty.
            if (limI == 5) {
                for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                    if (GearData.GetGearType(HasnotDropedEIDList[i]) != 1) {
                        availableEList.Add(HasnotDropedEIDList[i]);
                    }
                }
            } else if (limI != 0) {
                for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                    if (GearData.GetGearType(HasnotDropedEIDList[i]) == limI) {
                        availableEList.Add(HasnotDropedEIDList[i]);
                    }
                }
            } else {
                for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                    availableEList.Add(HasnotDropedEIDList[i]);
                }
            }
        }
        if (availableEList.Count == 0) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 解锁装备，加入可掉落列表
    /// </summary>
    /// <param name="eID"></param>
    public static void UnlockEquipment(int eID) {
        // Adds the ID to the undropped list without a duplicate check and moves it from the locked
        // list to the unlocked list.
        LootMngIns.HasnotDropedEIDList.Add(eID);
        LootMngIns.CurUnlockedEIDList.Add(eID);
        LootMngIns.CurLockedEIDList.Remove(eID);
    }
    /// <summary>
    /// 加载全部装备预设体
    /// </summary>
    protected void LoadEquipmentPrefabResources() {
        AllEquipmentDict.Clear();
        // AllEqPrefabList is appended to, not cleared, before the scan.
        foreach (var eqPreSource in DataPreLoad.EquipmentPreList) {
            AllEqPrefabList.Add(eqPreSource);
        }
        List<GameObject> eqPreNeedToRemove = new List<GameObject>();
        Equipment _sameEquipIDData = null;
        for (int i = 0; i < AllEqPrefabList.Count; i++) {
            _sameEquipIDData = AllEqPrefabList[i].GetComponent<Equipment>();
            if (_sameEquipIDData) {
                // The first prefab seen for an EquipmentID is kept. Later prefabs with the same ID
                // stay in the list but are left out of the dictionary.
                if (!AllEquipmentDict.ContainsKey(_sameEquipIDData.EquipmentID)) {
                    //这种情况下这个装备没有加载
                    AllEquipmentDict.Add(_sameEquipIDData.EquipmentID, AllEqPrefabList[i]);
                }
            } else {
                // Prefabs without an Equipment component are collected here and removed after the
                // loop, so the removal does not shift the indices being walked.
                eqPreNeedToRemove.Add(AllEqPrefabList[i]);
            }
        }
        for (int i = 0; i < eqPreNeedToRemove.Count; i++) {
            AllEqPrefabList.Remove(eqPreNeedToRemove[i]);
        }
    }
    #endregion
    #region 判断玩家的类型
    /// <summary>
    /// 获取初始的基础整备值
    /// </summary>
    public void GetOriginArmorMass() {
        OriginArmorMass = GearData.GetMass(GearData.OriginArmor);
    }
    [HideInInspector]
    public int OriginArmorMass;
    private PlayerGenreInfo HeatDissGInfo;
    private PlayerGenreInfo HeatPowerGInfo;
    private PlayerGenreInfo ElecGInfo;
    private PlayerGenreInfo AmGInfo;
    private PlayerGenreInfo FortressGInfo;
    private PlayerGenreInfo GeneralGInfo;
    /// <summary>
    /// 初始化阵营信息
    /// </summary>
    private void InitPlayerGenreInfo() {
        // Counts restart at zero each time TotalCheckPlayerGenre runs.
        HeatDissGInfo.Name = "HeatDiss";
        HeatDissGInfo.Count = 0;
        HeatPowerGInfo.Name = "HeatPower";
        HeatPowerGInfo.Count = 0;
        ElecGInfo.Name = "Elec";
        ElecGInfo.Count = 0;
        AmGInfo.Name = "Am";
        AmGInfo.Count = 0;
        FortressGInfo.Name = "Fortress";
        FortressGInfo.Count = 0;
        GeneralGInfo.Name = "General";
        GeneralGInfo.Count = 0;
    }
    /// <summary>
    /// An ID listed under several genres adds one to each of them.
    /// </summary>
    private void CheckEBelongToWhichGenre(int EID) {
        if (HeatDissEIDList.Contains(EID)) {
            HeatDissGInfo.Count++;
        }
        if (HeatPowerEIDList.Contains(EID)) {
            HeatPowerGInfo.Count++;
        }
        if (ElecEIDList.Contains(EID)) {
            ElecGInfo.Count++;
        }
        if (AmEIDList.Contains(EID)) {
            AmGInfo.Count++;
        }
        if (FortressEIDList.Contains(EID)) {
            FortressGInfo.Count++;
        }
        if (GeneralEIDList.Contains(EID)) {
            GeneralGInfo.Count++;
        }
    }
    private void CheckPAbBelongToWhichGenre(int PAbID) {
        if (HeatDissPAbIDList.Contains(PAbID)) {
            HeatDissGInfo.Count++;
        }
        if (HeatPowerPAbIDList.Contains(PAbID)) {
            HeatPowerGInfo.Count++;
        }
        if (ElecPAbIDList.Contains(PAbID)) {
            ElecGInfo.Count++;
        }
        if (AmPAbIDList.Contains(PAbID)) {
            AmGInfo.Count++;
        }
        if (FortressPAbIDList.Contains(PAbID)) {
            FortressGInfo.Count++;
        }
        if (GeneralPAbIDList.Contains(PAbID)) {
            GeneralGInfo.Count++;
        }
    }
    private void CheckPlayerEquipmentGenre() {
        if (!ThePlayer) {
            return;
        }
        // Armor and engine are read without a null check, so the player must have both. Core and
        // weapons are optional.
        CheckEBelongToWhichGenre(ThePlayer.ArmorMode.EquipmentID);
        if (ThePlayer.CoreMode) {
            CheckEBelongToWhichGenre(ThePlayer.CoreMode.EquipmentID);
        }
        CheckEBelongToWhichGenre(ThePlayer.EngineMode.EquipmentID);
        if (ThePlayer.Weapon01) {
            CheckEBelongToWhichGenre(ThePlayer.Weapon01.EquipmentID);
        }
        if (ThePlayer.Weapon02) {
            CheckEBelongToWhichGenre(ThePlayer.Weapon02.EquipmentID);
        }
    }
    private void CheckPlayerTalentGenre() {
        if (!ThePlayer) {
            return;
        }
        // Counts the talents active in the machine lab's pool, one point for each genre they
        // belong to.
        List<int> walkList = MachineLabUI.Instance.TalentPoolManager.ActivedPAbIDList;
        for (int i = 0; i < walkList.Count; i++) {
            CheckPAbBelongToWhichGenre(walkList[i]);
        }
    }
    public void TotalCheckPlayerGenre() {
        InitPlayerGenreInfo();
        CheckPlayerEquipmentGenre();
        CheckPlayerTalentGenre();
        // The structs are copied into the list only after counting, so the list holds the final
        // counts.
        GenreInfoRankList.Clear();
        GenreInfoRankList.Add(HeatDissGInfo);
        GenreInfoRankList.Add(HeatPowerGInfo);
        GenreInfoRankList.Add(ElecGInfo);
        GenreInfoRankList.Add(AmGInfo);
        GenreInfoRankList.Add(FortressGInfo);
        GenreInfoRankList.Add(GeneralGInfo);
        // 随机值排序
        PlayerGenreInfo temp;
        int randomIndex;
        // Swaps each slot with a random one, then sorts by count. LINQ's OrderByDescending is
        // stable, so genres with equal counts keep their shuffled order and ties break at random.
        // Example: HeatDiss 3, Elec 3 and the rest 0 put HeatDiss and Elec first, in either order.
        for (int i = 0; i < GenreInfoRankList.Count; i++) {
            randomIndex = UnityEngine.Random.Range(0, GenreInfoRankList.Count);
            temp = GenreInfoRankList[i];
            GenreInfoRankList[i] = GenreInfoRankList[randomIndex];
            GenreInfoRankList[randomIndex] = temp;
        }
        GenreInfoRankList =
            GenreInfoRankList.OrderByDescending(i => i.Count).ToList();
    }
    #endregion
    #region 设定当前掉落的默认元素及属性
    /// <summary>
    /// 根据玩家当前使用的元素属性来进行掉落计算
    /// 出现一个最优元素的情况下，掉落该元素装备的几率达到50%
    ///                 两个，最优和次优       55%和25%
    ///                 两个以上，            40%
    /// 通用掉落装备的几率与玩家装备元素无关，达到总装备掉落的40%以上
    /// 
    /// 现在通过CSV定义了玩家某一元素属性点装备与侍魂间的掉落关系         DataQueryManager进行查询
    /// 增加了通用元素属性类，大幅提升通用装备和侍魂掉落率。               删除
    /// 不受星级影响，当前所有装备均可被掉落                           还得受
    /// </summary>
    /// <param name="fullRandomRateEffect">传入false进行掉落计算，即相当于进行了最优迭代</param>
    /// <returns></returns>
    public void PrepareWorkBeforeDropLoot(DROP_QUALITY_TYPE dropQualityType, bool fullRandomRateEffect, bool fullRandom) {
        // The three steps must run in this order: rank the genres, pick a genre and rule, then
        // roll the quality that the later ID draw reads from DecidedQualityLv.
        TotalCheckPlayerGenre();
        DecideDropFromWhichGenre(fullRandomRateEffect, fullRandom);
        DecideTheLootQualityLv(dropQualityType);
    }

    public RuleOfCurrentDrop CurrentDropRule;
    private string DecidedGenreName;
    public void DecideDropFromWhichGenre(bool fullRandomRateEffect, bool fullRandom) {
        // The weighted rules apply only when General is not ranked first, fullRandom is false, and
        // either fullRandomRateEffect is false or Random.value is at least 0.5. Otherwise the drop
        // uses AllAverage.
        if (GenreInfoRankList[0].Name != "General") {
            if ((fullRandomRateEffect == false || UnityEngine.Random.value >= 0.5f) && !fullRandom) {
                // With a top count of 2 or less the drop still uses AllAverage. Above that, the
                // counts at ranks 1 and 2 choose the rule. Example: HeatDiss 4, Elec 1 and all
                // others 0 give Rule02.
                if (GenreInfoRankList[0].Count <= 2) {
                    CurrentDropRule = RuleOfCurrentDrop.AllAverage;
                } else if (GenreInfoRankList[1].Count > 0 && GenreInfoRankList[2].Count > 0) {
                    CurrentDropRule = RuleOfCurrentDrop.Rule01;
                } else if (GenreInfoRankList[1].Count > 0 && GenreInfoRankList[2].Count == 0) {
                    CurrentDropRule = RuleOfCurrentDrop.Rule02;
                } else {
                    CurrentDropRule = RuleOfCurrentDrop.Rule03;
                }
            } else {
                CurrentDropRule = RuleOfCurrentDrop.AllAverage;
            }
        } else {
            CurrentDropRule = RuleOfCurrentDrop.AllAverage;
        }
        int randomIndex;
        float randomValue = UnityEngine.Random.Range(0f, 1f);
        switch (CurrentDropRule) {
            case RuleOfCurrentDrop.AllAverage:
                // AllAverage picks a random genre name, but the ID draws ignore it and use the
                // whole undropped list instead.
                randomIndex = UnityEngine.Random.Range(0, GenreInfoRankList.Count);
                DecidedGenreName = GenreInfoRankList[randomIndex].Name;
                break;
            case RuleOfCurrentDrop.Rule01:
                // Rule01 takes the top genre below 0.4, the second from 0.4 to 0.55, the third
                // from 0.55 to 0.7, and from 0.7 a random genre among ranks 3 to 5, since int
                // Random.Range excludes the upper bound.
                if (randomValue < 0.7f) {
                    if (randomValue < 0.4f) {
                        DecidedGenreName = GenreInfoRankList[0].Name;
                    } else {
                        if (randomValue >= 0.4f && randomValue < 0.55f) {
                            DecidedGenreName = GenreInfoRankList[1].Name;
                        } else {
                            DecidedGenreName = GenreInfoRankList[2].Name;
                        }
                    }
                } else {
                    randomIndex = UnityEngine.Random.Range(3, GenreInfoRankList.Count);
                    DecidedGenreName = GenreInfoRankList[randomIndex].Name;
                }
                break;
            case RuleOfCurrentDrop.Rule02:

                // Rule02 takes the top genre 40% of the time, the second 20%, and a random genre
                // from rank 2 on for the remaining 40%.
                if (randomValue < 0.6f) {
                    if (randomValue < 0.4f) {
                        DecidedGenreName = GenreInfoRankList[0].Name;
                    } else {
                        DecidedGenreName = GenreInfoRankList[1].Name;
                    }
                } else {
                    randomIndex = UnityEngine.Random.Range(2, GenreInfoRankList.Count);
                    DecidedGenreName = GenreInfoRankList[randomIndex].Name;
                }
                break;
            case RuleOfCurrentDrop.Rule03:
                // Rule03 takes the top genre half the time and any other rank otherwise.
                if (randomValue < 0.5f) {
                    DecidedGenreName = GenreInfoRankList[0].Name;
                } else {
                    randomIndex = UnityEngine.Random.Range(1, GenreInfoRankList.Count);
                    DecidedGenreName = GenreInfoRankList[randomIndex].Name;
                }
                break;
        }
    }
    #endregion
    #region 设定当前掉落的品质等级
    [HideInInspector]
    public LvOfLootQuality DecidedQualityLv;
    protected float m_RandomQuaLvValue;
    protected float QuaLv1DecisionValue;
    /// <summary>
    /// 新的品质等级计算规则，根据剩余百分比节点进行分层判断
    /// 不传递玩家数据进行计算，传递给DataQueryManager
    /// </summary>
    public void DecideTheLootQualityLv(DROP_QUALITY_TYPE dropQualityType) {
        // Each case fills the four thresholds, then DecideQualityWithoutAllRate rolls against
        // them. A threshold of 2 cannot be reached unless m_ExRate lifts the roll above 1.
        switch (dropQualityType) {
            case DROP_QUALITY_TYPE.NORMAL_ROOM:
                // Normal rooms use the dungeon generator's level index. Example for level 1: a
                // roll of 0.7 passes 0 and 0.6 but not 2, giving Lv2.
                switch (MMDungeonGenerator.MMDGIns.CurLevelIndex) {
                    case 1:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.6f;
                        QuaLv3DecisionValue = 2f;
                        QuaLv4DecisionValue = 2f;
                        break;
                    case 2:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.1f;
                        QuaLv3DecisionValue = 0.7f;
                        QuaLv4DecisionValue = 2f;
                        break;
                    case 3:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.05f;
                        QuaLv3DecisionValue = 0.35f;
                        QuaLv4DecisionValue = 2f;
                        break;
                    case 4:
                        QuaLv1DecisionValue = 2f;
                        QuaLv2DecisionValue = 0f;
                        QuaLv3DecisionValue = 0.1f;
                        QuaLv4DecisionValue = 0.9f;
                        break;
                    // Level 5 leaves QuaLv1DecisionValue as the previous call set it.
                    case 5:
                        QuaLv2DecisionValue = 0.4f;
                        QuaLv3DecisionValue = 0.5f;
                        QuaLv4DecisionValue = 0.65f;
                        break;
                }
                DecideQualityWithoutAllRate();
                break;
            case DROP_QUALITY_TYPE.BOSS_ROOM:
                // A level index without a case keeps whatever thresholds the last call left.
                switch (MMDungeonGenerator.MMDGIns.CurLevelIndex) {
                    case 1:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.35f;
                        QuaLv3DecisionValue = 0.95f;
                        QuaLv4DecisionValue = 2f;
                        break;
                    case 2:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.05f;
                        QuaLv3DecisionValue = 0.65f;
                        QuaLv4DecisionValue = 2f;
                        break;
                    case 3:
                        QuaLv1DecisionValue = 2f;
                        QuaLv2DecisionValue = 0f;
                        QuaLv3DecisionValue = 0.3f;
                        QuaLv4DecisionValue = 0.9f;
                        break;
                }
                DecideQualityWithoutAllRate();
                break;
            case DROP_QUALITY_TYPE.MERCHANT:
                // The merchant table lowers its thresholds by the player's ExHighRateGoodsRate
                // node, which makes higher tiers likelier. Example on level 2 with 0.1: Lv2 starts
                // at 0.4 and Lv3 at 0.89, so a roll of 0.9 gives Lv3.
                switch (MainLevelScene.Instance.CurLevel) {
                    case 1:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.6f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv3DecisionValue = 2f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv4DecisionValue = 2f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        break;
                    case 2:
                        QuaLv1DecisionValue = 0f;
                        QuaLv2DecisionValue = 0.5f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv3DecisionValue = 0.99f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv4DecisionValue = 2f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        break;
                    case 3:
                        QuaLv1DecisionValue = 2f;
                        QuaLv2DecisionValue = 0f;
                        QuaLv3DecisionValue = 0.8f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv4DecisionValue = 2f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        break;
                    case 4:
                        QuaLv1DecisionValue = 2f;
                        QuaLv2DecisionValue = 0f;
                        QuaLv3DecisionValue = 0.7f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        QuaLv4DecisionValue = 0.9f - PlayerExtraData.GetValueNode<float>("ExHighRateGoodsRate").NodeValue;
                        break;
                }
                DecideQualityWithoutAllRate();
                break;
            case DROP_QUALITY_TYPE.ALL_QUALITY:
                // Fixed split of 25% Lv1, 55% Lv2, 18% Lv3 and 2% Lv4, without using m_ExRate.
                float random_quality_value = UnityEngine.Random.value;
                if (random_quality_value >= 0.98f)
                    DecidedQualityLv = LvOfLootQuality.Lv4;
                else if (random_quality_value >= 0.8f)
                    DecidedQualityLv = LvOfLootQuality.Lv3;
                else if (random_quality_value >= 0.25f)
                    DecidedQualityLv = LvOfLootQuality.Lv2;
                else
                    DecidedQualityLv = LvOfLootQuality.Lv1;
                break;
        }

        // The extra rate is cleared after every decision, so UpdateExRate affects only the next
        // one.
        m_ExRate = 0f;
    }
    void DecideQualityWithoutAllRate() {
        // Random.Range(0f, 1f) can return 1, and m_ExRate is added on top, shifting the roll
        // upward.
        m_RandomQuaLvValue = UnityEngine.Random.Range(0f, 1f) + m_ExRate;
        DecidedQualityLv = LvOfLootQuality.NULL;
        // Every threshold is checked, so the last tier whose threshold is at or below the roll
        // wins even when the thresholds are out of order. A roll below all of them falls back to
        // Lv1. Example on normal level 4: thresholds 2, 0, 0.1 and 0.9 make a roll of 0.5 Lv3, and
        // Lv1 cannot occur.
        if (m_RandomQuaLvValue >= QuaLv1DecisionValue) {
            DecidedQualityLv = LvOfLootQuality.Lv1;
        }
        if (m_RandomQuaLvValue >= QuaLv2DecisionValue) {
            DecidedQualityLv = LvOfLootQuality.Lv2;
        }
        if (m_RandomQuaLvValue >= QuaLv3DecisionValue) {
            DecidedQualityLv = LvOfLootQuality.Lv3;
        }
        if (m_RandomQuaLvValue >= QuaLv4DecisionValue) {
            DecidedQualityLv = LvOfLootQuality.Lv4;
        }
        if (DecidedQualityLv == LvOfLootQuality.NULL) {
            DecidedQualityLv = LvOfLootQuality.Lv1;
        }
    }
    /// <summary>
    /// 设置额外品阶倍率
    /// </summary>
    /// <param name="exRate"></param>
    public void UpdateExRate(float exRate) {
        // Only the next DecideTheLootQualityLv call sees this value, and that call resets it.
        m_ExRate = exRate;
    }
    /// <summary>
    /// 直接设定品质
    /// </summary>
    /// <param name="qualityLv"></param>
    public void AssignQualityLvByManual(LvOfLootQuality qualityLv) {
        // Overrides DecidedQualityLv until the next quality decision.
        DecidedQualityLv = qualityLv;
    }
    protected float m_ExRate;
    #endregion
    #region 对武器类型设置的返回
    protected Weapon.BasicWeapon.TypeOfWeapon m_SubWeaponType;
    /// <summary>
    /// 限定武器子类类型
    /// </summary>
    /// <param name="_weaponType"></param>
    public void LimWeaponSubType(Weapon.BasicWeapon.TypeOfWeapon _weaponType){
        // Stays in effect for every later weapon-limited draw until it is changed.
        m_SubWeaponType = _weaponType;
    }
    #endregion
    #region 对元素类型筛选出来的数据进行再次筛选，传递出结果
    /// <summary>
    /// 生成具体某一装备的掉落数据
    /// </summary>
    /// <param name="limitType"></param>
    /// <returns></returns>
    public int DecideEquipmentIDFromTheGenre(LimitTypeOfGearDrop limitType) {
        int DecidedEID = 0;
        int limI = 0;
        // The dictionary lookup throws if DecidedGenreName has not been set by
        // DecideDropFromWhichGenre, even when AllAverage then swaps in the undropped list.
        List<int> EIDList = GenreEIDDic[DecidedGenreName];
        if (CurrentDropRule == RuleOfCurrentDrop.AllAverage) {
            EIDList = HasnotDropedEIDList;
        }
        // The source list is copied so that the filters below never change the genre list or the
        // undropped list.
        DecidedGenreEIDList.Clear();
        for (int i = 0; i < EIDList.Count; i++) {
            DecidedGenreEIDList.Add(EIDList[i]);
        }
        List<int> RemoveThem = new List<int>();
        // Dropped and locked IDs are collected first and removed in a second pass, since removing
        // entries while walking the list would skip some.
        for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
            if (DropedEIDList.Contains(DecidedGenreEIDList[i])
                || CurLockedEIDList.Contains(DecidedGenreEIDList[i])
            ) {
                RemoveThem.Add(DecidedGenreEIDList[i]);
            }
        }
        for (int i = 0; i < RemoveThem.Count; i++) {
            DecidedGenreEIDList.Remove(RemoveThem[i]);
        }
        limI = 0;
        switch (limitType) {
            case LimitTypeOfGearDrop.AnyType:
                limI = 0;
                break;
            case LimitTypeOfGearDrop.Weapon:
                limI = 1;
                break;
            case LimitTypeOfGearDrop.Armor:
                limI = 2;
                break;
            case LimitTypeOfGearDrop.Engine:
                limI = 3;
                break;
            case LimitTypeOfGearDrop.Core:
                limI = 4;
                break;
            case LimitTypeOfGearDrop.ExpectWeapon:
                limI = 5;
                break;
        }
        // ExpectWeapon drops type 1. A weapon limit with the melee sub type keeps only type-1 IDs
        // listed in m_MeleeWeaponIDs. Any other limit keeps its exact type.
        if (limI == 5) {
            RemoveThem.Clear();
            for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
                if (GearData.GetGearType(DecidedGenreEIDList[i]) == 1) {
                    RemoveThem.Add(DecidedGenreEIDList[i]);
                }
            }
            for (int i = 0; i < RemoveThem.Count; i++) {
                DecidedGenreEIDList.Remove(RemoveThem[i]);
            }
        }else if (limI == 1 && m_SubWeaponType == Weapon.BasicWeapon.TypeOfWeapon.Melee) {
            RemoveThem.Clear();
            for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
                if (GearData.GetGearType(DecidedGenreEIDList[i]) != limI
                    || !m_MeleeWeaponIDs.Contains(DecidedGenreEIDList[i])
                    ) {
                    RemoveThem.Add(DecidedGenreEIDList[i]);
                }
            }

            for (int i = 0; i < RemoveThem.Count; i++) {
                DecidedGenreEIDList.Remove(RemoveThem[i]);
            }
        }
        else if (limI != 0) {
            RemoveThem.Clear();
            for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
                if (GearData.GetGearType(DecidedGenreEIDList[i]) != limI) {
                    RemoveThem.Add(DecidedGenreEIDList[i]);
                }
            }
            
            for (int i = 0; i < RemoveThem.Count; i++) {
                DecidedGenreEIDList.Remove(RemoveThem[i]);
            }
        }

        // Fallback candidates: undropped IDs of the limited type from any genre.
        List<int> otherTypeEList = new List<int>();
        if (HasnotDropedEIDList.Count > 0) {
            if (limI != 0) {
                for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                    if (GearData.GetGearType(HasnotDropedEIDList[i]) == limI) {
                        otherTypeEList.Add(HasnotDropedEIDList[i]);
                    }
                }
            } else {
                for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                    otherTypeEList.Add(HasnotDropedEIDList[i]);
                }
            }
        }
        // The genre list is tried first, with the fallback list passed along. The fallback list is
        // used alone only when the genre list is empty. An ID of 0 means nothing was found.
        if (DecidedGenreEIDList.Count > 0) {
            DecidedEID = SelectIDFromListByLvRule(DecidedGenreEIDList, otherTypeEList, DecidedQualityLv, ClassOfLoot.Equipment);
        } else if(otherTypeEList.Count > 0) {
            DecidedEID = SelectIDFromListByLvRule(otherTypeEList, DecidedQualityLv, ClassOfLoot.Equipment);
        }
        // A drawn ID moves from the undropped list to the dropped list, so it cannot be drawn
        // again until a reset.
        if (DecidedEID != 0) {
            DropedEIDList.Add(DecidedEID);
            HasnotDropedEIDList.Remove(DecidedEID);
        }
        return DecidedEID;
    }
    /// <summary>
    /// 生成具体某一等级，某一种类的技能的掉落数据
    /// </summary>
    /// <param name="_lootClass"></param>
    /// <returns></returns>
    public int DecidePAbIDFromTheGenre(ClassOfLoot _lootClass) {
        // Talent boxes draw from the chip pool and random chip boxes from the random pool. Any
        // other class returns 0.
        switch (_lootClass) {
            case ClassOfLoot.PAb:
                return DecidePAbIDFromTheGenre(TalentPAbPoolManager.ClassOfPAbPool.ChipPool);
            case ClassOfLoot.RandomChip:
                return DecidePAbIDFromTheGenre(TalentPAbPoolManager.ClassOfPAbPool.RandomPool);
            default:
                break;
        }
        return 0;
    }
    /// <summary>
    /// 生成未掉落过的武器列表
    /// </summary>
    /// <param name="limitType"></param>
    /// <param name="qualityLv"></param>
    /// <returns></returns>
    public int DecideEquipmentIDFromTheGenre(LimitTypeOfGearDrop limitType, params int[] qualityLv) {
        // Variant that takes a set of allowed quality numbers instead of DecidedQualityLv. Limits
        // without a case here, such as ExpectWeapon, leave limI at 0, so no type filter applies,
        // and there is no melee filter.
        int DecidedEID = 0;
        int limI = 0;
        switch (limitType) {
            case LimitTypeOfGearDrop.AnyType:
                limI = 0;
                break;
            case LimitTypeOfGearDrop.Weapon:
                limI = 1;
                break;
            case LimitTypeOfGearDrop.Armor:
                limI = 2;
                break;
            case LimitTypeOfGearDrop.Engine:
                limI = 3;
                break;
            case LimitTypeOfGearDrop.Core:
                limI = 4;
                break;
        }
        List<int> EIDList = GenreEIDDic[DecidedGenreName];
        if (CurrentDropRule == RuleOfCurrentDrop.AllAverage) {
            EIDList = HasnotDropedEIDList;
        }
        DecidedGenreEIDList.Clear();
        for (int i = 0; i < EIDList.Count; i++) {
            DecidedGenreEIDList.Add(EIDList[i]);
        }
        List<int> RemoveThem = new List<int>();
        for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
            if (DropedEIDList.Contains(DecidedGenreEIDList[i])
                || CurLockedEIDList.Contains(DecidedGenreEIDList[i])
            ) {
                RemoveThem.Add(DecidedGenreEIDList[i]);
            }
        }
        for (int i = 0; i < RemoveThem.Count; i++) {
            DecidedGenreEIDList.Remove(RemoveThem[i]);
        }
        RemoveThem.Clear();
        if (limI != 0) {
            for (int i = 0; i < DecidedGenreEIDList.Count; i++) {
                if (GearData.GetGearType(DecidedGenreEIDList[i]) != limI) {
                    RemoveThem.Add(DecidedGenreEIDList[i]);
                }
            }
        }
        for (int i = 0; i < RemoveThem.Count; i++) {
            DecidedGenreEIDList.Remove(RemoveThem[i]);
        }

        List<int> otherTypeEList = new List<int>();
        if (HasnotDropedEIDList.Count > 0) {
            for (int i = 0; i < HasnotDropedEIDList.Count; i++) {
                // limI 0 accepts every undropped ID.
                if (limI == 0 || GearData.GetGearType(HasnotDropedEIDList[i]) == limI) {
                    otherTypeEList.Add(HasnotDropedEIDList[i]);
                }
            }
        }
        if (DecidedGenreEIDList.Count > 0) {
            DecidedEID = SelectIDFromListByLvRule(DecidedGenreEIDList, otherTypeEList, ClassOfLoot.Equipment, qualityLv);
        } else if(otherTypeEList.Count > 0) {
            DecidedEID = SelectIDFromListByLvRule(otherTypeEList, ClassOfLoot.Equipment, qualityLv);
        }
        if (DecidedEID != 0) {
            DropedEIDList.Add(DecidedEID);
            HasnotDropedEIDList.Remove(DecidedEID);
        }

        return DecidedEID;
    }
    /// <summary>
    /// 生成具体某一等级，某一种类的技能的掉落数据
    /// 
    /// 仅由武器类型限定
    /// </summary>
    /// <param name="poolClass"></param>
    /// <returns></returns>
    public int DecidePAbIDFromTheGenre(TalentPAbPoolManager.ClassOfPAbPool poolClass) {
        int DecidedPAbID = 0;
        int limI = 0;
        // Same precondition on DecidedGenreName as the equipment draw.
        List<int> PAbIDList = GenrePAbIDDic[DecidedGenreName];
        if (CurrentDropRule == RuleOfCurrentDrop.AllAverage) {
            PAbIDList = HasnotDropedPAbIDList;
        }
        DecidedPAbIDList.Clear();
        for (int i = 0; i < PAbIDList.Count; i++) {
            DecidedPAbIDList.Add(PAbIDList[i]);
        }
        List<int> RemoveThem = new List<int>();
        for (int i = 0; i < DecidedPAbIDList.Count; i++) {
            for (int j = 0; j < DropedPAbIDList.Count; j++) {
                if (DecidedPAbIDList[i] == DropedPAbIDList[j]) {
                    RemoveThem.Add(DecidedPAbIDList[i]);
                }
            }
        }
        for (int i = 0; i < RemoveThem.Count; i++) {
            DecidedPAbIDList.Remove(RemoveThem[i]); 
        }

        // Filters the pool by first digit, "2" for the random pool and "3" otherwise.
        string filterPoolNumFormat = "3";
        switch (poolClass) {
            case TalentPAbPoolManager.ClassOfPAbPool.RandomPool:
                filterPoolNumFormat = "2";
                break;
            case TalentPAbPoolManager.ClassOfPAbPool.ChipPool:
                filterPoolNumFormat = "3";
                break;
        }
        RemoveThem.Clear();
        for (int i = 0; i < DecidedPAbIDList.Count; i++) {
            if (DecidedPAbIDList[i].ToString()[0].ToString() != filterPoolNumFormat) {
                RemoveThem.Add(DecidedPAbIDList[i]);
            }
        }
        for (int i = 0; i < RemoveThem.Count; i++) {
            DecidedPAbIDList.Remove(RemoveThem[i]);
        }
        // When the genre filter leaves nothing, a uniform pick from the matching CanUse pool is
        // taken, with no quality rule.
        if (DecidedPAbIDList.Count > 0) {
            DecidedPAbID = SelectIDFromListByLvRule(DecidedPAbIDList, DecidedQualityLv, ClassOfLoot.PAb);
        } else {
            switch (poolClass) {
                case TalentPAbPoolManager.ClassOfPAbPool.RandomPool:
                    if (CanUseRandomPAbList.Count > 0) {
                        limI = UnityEngine.Random.Range(0, CanUseRandomPAbList.Count);
                        DecidedPAbID = CanUseRandomPAbList[limI];
                    }
                    break;
                case TalentPAbPoolManager.ClassOfPAbPool.ChipPool:
                    if (CanUseChipPAbList.Count > 0) {
                        limI = UnityEngine.Random.Range(0, CanUseChipPAbList.Count);
                        DecidedPAbID = CanUseChipPAbList[limI];
                    }
                    break;
            }
        }
        // A success is added to the dropped list and removed from both the undropped list and its
        // pool.
        if (DecidedPAbID != 0) {//掉落完成之后额外操作
            DropedPAbIDList.Add(DecidedPAbID);
            HasnotDropedPAbIDList.Remove(DecidedPAbID);
            switch (poolClass) {
                case TalentPAbPoolManager.ClassOfPAbPool.RandomPool:
                    CanUseRandomPAbList.Remove(DecidedPAbID);
                    break;
                case TalentPAbPoolManager.ClassOfPAbPool.ChipPool:
                    CanUseChipPAbList.Remove(DecidedPAbID);
                    break;
            }
        }
        return DecidedPAbID;
    }
    #endregion    
    /// <summary>
    /// Quality fallback. It keeps IDs of exactly the wanted quality and, if none match, retries one
    /// tier lower, ending at Any, which takes every ID. Example: asking for Lv3 when only Lv1 items
    /// exist tries Lv3, Lv2 and Lv1, and returns a Lv1 ID. The retry's single result becomes the
    /// only candidate.
    /// </summary>
    protected int SelectIDFromListByLvRule(List<int> lootIDList, LootManager.LvOfLootQuality qualityLv, LootManager.ClassOfLoot lootClass) {
        int sIFLR_DecidedLootID = 0;
        if (lootIDList.Count == 0) {
            return sIFLR_DecidedLootID;
        }
        List<int> sIFLR_AvailableLootIDList = new List<int>();
        int levelOfQ = 1;
        switch (qualityLv) {
            case LvOfLootQuality.Any:
                levelOfQ = 0;
                break;
            case LvOfLootQuality.Lv1:
                levelOfQ = 1;
                break;
            case LvOfLootQuality.Lv2:
                levelOfQ = 2;
                break;
            case LvOfLootQuality.Lv3:
                levelOfQ = 3;
                break;
            case LvOfLootQuality.Lv4:
                levelOfQ = 4;
                break;
        }
        for (int i = 0; i < lootIDList.Count; i++) {
            if (levelOfQ != 0) {
                switch (lootClass) {
                    
                    case ClassOfLoot.Equipment:
                        if (GearData.GetQuality(lootIDList[i]) == levelOfQ) {
                            sIFLR_AvailableLootIDList.Add(lootIDList[i]);
                        }
                        break;
                    case ClassOfLoot.PAb:
                        var findTalentTablePoint = TalentData.GetTalentPointDataByID(lootIDList[i]);
                        // Talent quality is read from column 3 of the talent table row. A talent
                        // without a row never matches a tier, only Any.
                        if (findTalentTablePoint != null && int.Parse(findTalentTablePoint[3]) == levelOfQ) {
                            sIFLR_AvailableLootIDList.Add(lootIDList[i]);
                        }
                        break;
                }
            } else {
                sIFLR_AvailableLootIDList.Add(lootIDList[i]);
            }            
        }
        if (sIFLR_AvailableLootIDList.Count == 0) {
            switch (qualityLv) {
                case LvOfLootQuality.Any:
                    // Any has already added every ID above, so this branch needs an empty list,
                    // and an empty list already returned 0.
                    sIFLR_AvailableLootIDList.Add(0);
                    break;
                case LootManager.LvOfLootQuality.Lv1:
                    sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, LvOfLootQuality.Any, lootClass));
                    break;
                case LootManager.LvOfLootQuality.Lv2:
                    sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, LvOfLootQuality.Lv1, lootClass));
                    break;
                case LootManager.LvOfLootQuality.Lv3:
                    sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, LvOfLootQuality.Lv2, lootClass));
                    break;
                case LootManager.LvOfLootQuality.Lv4:
                    sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, LvOfLootQuality.Lv3, lootClass));
                    break;
            }
        }
        // Random.Range with ints excludes the count, so every index can be chosen.
        sIFLR_DecidedLootID = sIFLR_AvailableLootIDList[UnityEngine.Random.Range(0, sIFLR_AvailableLootIDList.Count)];
        return sIFLR_DecidedLootID;
    }
    /// <summary>
    /// Accepts several quality numbers at once and, on a miss, lowers each by one, dropping
    /// negatives. Example: {3, 4} misses, then {2, 3}, {1, 2}, {0, 1} and {0} are tried. If even
    /// {0} misses, the set becomes empty and 0 is returned.
    /// </summary>
    protected int SelectIDFromListByLvRule(List<int> lootIDList, LootManager.ClassOfLoot lootClass, params int[] qualityLvs) {
        int sIFLR_DecidedLootID = 0;
        if (lootIDList.Count == 0) {
            return sIFLR_DecidedLootID;
        }
        List<int> sIFLR_AvailableLootIDList = new List<int>();
        int levelOfQ = 1;
        for (int i = 0; i < lootIDList.Count; i++) {
            switch (lootClass) {
                case ClassOfLoot.Equipment:
                    levelOfQ = GearData.GetQuality(lootIDList[i]);
                    if (qualityLvs.Contains(levelOfQ)) {
                        sIFLR_AvailableLootIDList.Add(lootIDList[i]);
                    }
                    break;
                case ClassOfLoot.PAb:
                    var findTalentTablePoint = TalentData.GetTalentPointDataByID(lootIDList[i]);
                    if (findTalentTablePoint != null) {
                        levelOfQ = int.Parse(findTalentTablePoint[3]);
                        if (qualityLvs.Contains(levelOfQ)) {
                            sIFLR_AvailableLootIDList.Add(lootIDList[i]);
                        }
                    }
                    break;
            }
        }
        if (sIFLR_AvailableLootIDList.Count == 0) {
            List<int> newLvList = new List<int>();
            int newLv = 0;
            for (int i = 0; i < qualityLvs.Length; i++) {
                newLv = qualityLvs[i] - 1;
                if (newLv >= 0) {
                    newLvList.Add(newLv);
                }
            }
            if (newLvList.Count == 0) {
                //没有新的规则了
            } else {
                int[] newLvIArray = new int[newLvList.Count];
                int nextSerach = 0;
                for (int i = 0; i < newLvList.Count; i++) {
                    newLvIArray[i] = newLvList[i];
                }
                nextSerach = SelectIDFromListByLvRule(lootIDList, lootClass, newLvIArray);
                if (nextSerach != 0) {
                    sIFLR_AvailableLootIDList.Add(nextSerach);
                }
            }
        }
        if (sIFLR_AvailableLootIDList.Count > 0) {
            sIFLR_DecidedLootID = sIFLR_AvailableLootIDList[UnityEngine.Random.Range(0, sIFLR_AvailableLootIDList.Count)];
        } else {
            sIFLR_DecidedLootID = 0;
        }
        return sIFLR_DecidedLootID;
    }
    /// <summary>
    /// Like the first overload, but with a second pool. If no primary ID has the wanted quality,
    /// matching IDs from otherTypeIDList are used before the quality is lowered. Only Equipment is
    /// filtered by quality here, so any other class with a tier other than Any matches nothing and
    /// falls back down to Any.
    /// </summary>
    protected int SelectIDFromListByLvRule(List<int> lootIDList, List<int> otherTypeIDList, LootManager.LvOfLootQuality qualityLv, LootManager.ClassOfLoot lootClass) {
        int sIFLR_DecidedLootID = 0;
        if (lootIDList.Count == 0) {
            return sIFLR_DecidedLootID;
        }
        List<int> sIFLR_AvailableLootIDList = new List<int>();
        List<int> sIFLR_OtherAvailableLootIDList = new List<int>();
        int levelOfQ = 1;
        switch (qualityLv) {
            case LvOfLootQuality.Any:
                levelOfQ = 0;
                break;
            case LvOfLootQuality.Lv1:
                levelOfQ = 1;
                break;
            case LvOfLootQuality.Lv2:
                levelOfQ = 2;
                break;
            case LvOfLootQuality.Lv3:
                levelOfQ = 3;
                break;
            case LvOfLootQuality.Lv4:
                levelOfQ = 4;
                break;
        }
        for (int i = 0; i < lootIDList.Count; i++) {
            if (levelOfQ != 0) {
                if (lootClass == ClassOfLoot.Equipment && GearData.GetQuality(lootIDList[i]) == levelOfQ) {
                    sIFLR_AvailableLootIDList.Add(lootIDList[i]);
                }
            } else {
                sIFLR_AvailableLootIDList.Add(lootIDList[i]);
            }
        }
        for (int i = 0; i < otherTypeIDList.Count; i++) {
            if (levelOfQ != 0) {
                if (lootClass == ClassOfLoot.Equipment && GearData.GetQuality(otherTypeIDList[i]) == levelOfQ) {
                    sIFLR_OtherAvailableLootIDList.Add(otherTypeIDList[i]);
                }
            } else {
                sIFLR_OtherAvailableLootIDList.Add(otherTypeIDList[i]);
            }
        }
        if (sIFLR_AvailableLootIDList.Count == 0) {
            if (sIFLR_OtherAvailableLootIDList.Count != 0) {
                // The recursion passes the matching other-pool IDs as the primary list at the same
                // quality, so it succeeds on its first pass.
                sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(sIFLR_OtherAvailableLootIDList, otherTypeIDList, qualityLv, lootClass));
            } else {
                switch (qualityLv) {
                    case LvOfLootQuality.Any:
                        sIFLR_AvailableLootIDList.Add(0);
                        break;
                    case LootManager.LvOfLootQuality.Lv1:
                        sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, otherTypeIDList, LvOfLootQuality.Any, lootClass));
                        break;
                    case LootManager.LvOfLootQuality.Lv2:
                        sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, otherTypeIDList, LvOfLootQuality.Lv1, lootClass));
                        break;
                    case LootManager.LvOfLootQuality.Lv3:
                        sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, otherTypeIDList, LvOfLootQuality.Lv2, lootClass));
                        break;
                    case LootManager.LvOfLootQuality.Lv4:
                        sIFLR_AvailableLootIDList.Add(SelectIDFromListByLvRule(lootIDList, otherTypeIDList, LvOfLootQuality.Lv3, lootClass));
                        break;
                }
            }

        }
        sIFLR_DecidedLootID = sIFLR_AvailableLootIDList[UnityEngine.Random.Range(0, sIFLR_AvailableLootIDList.Count)];
        return sIFLR_DecidedLootID;
    }
    /// <summary>
    /// Params form of the two-pool fallback. Quality is always read with GearData.GetQuality,
    /// whatever lootClass says, and an exhausted search returns 0.
    /// </summary>
    protected int SelectIDFromListByLvRule(List<int> lootIDList, List<int> otherTypeIDList, LootManager.ClassOfLoot lootClass, params int[] qualityLvs) {
        int sIFLR_DecidedLootID = 0;
        if (lootIDList.Count == 0) {
            return sIFLR_DecidedLootID;
        }
        List<int> sIFLR_AvailableLootIDList = new List<int>();
        List<int> sIFLR_OtherAvailableLootIDList = new List<int>();
        int levelOfQ = 1;
        for (int i = 0; i < lootIDList.Count; i++) {
            levelOfQ = GearData.GetQuality(lootIDList[i]);
            if (qualityLvs.Contains(levelOfQ)) {
                sIFLR_AvailableLootIDList.Add(lootIDList[i]);
            }
        }
        for (int i = 0; i < otherTypeIDList.Count; i++) {
            levelOfQ = GearData.GetQuality(otherTypeIDList[i]);
            if (qualityLvs.Contains(levelOfQ)) {
                sIFLR_OtherAvailableLootIDList.Add(otherTypeIDList[i]);
            }
        }
        if (sIFLR_AvailableLootIDList.Count == 0) {
            if (sIFLR_OtherAvailableLootIDList.Count != 0) {
                var tempId = SelectIDFromListByLvRule(sIFLR_OtherAvailableLootIDList, otherTypeIDList, lootClass, qualityLvs);
                if (tempId != 0) {
                    sIFLR_AvailableLootIDList.Add(tempId);
                }
            } else {
                List<int> newLvList = new List<int>();
                int newLv = 0;
                for (int i = 0; i < qualityLvs.Length; i++) {
                    newLv = qualityLvs[i] - 1;
                    if (newLv >= 0) {
                        newLvList.Add(newLv);
                    }
                }
                if (newLvList.Count == 0) {
                    //没有新的规则了
                } else {
                    int[] newLvIArray = new int[newLvList.Count];
                    int nextSerach = 0;
                    for (int i = 0; i < newLvList.Count; i++) {
                        newLvIArray[i] = newLvList[i];
                    }
                    // A 0 from the retry is stored and then picked, which also yields 0.
                    nextSerach = SelectIDFromListByLvRule(lootIDList, otherTypeIDList, lootClass, newLvIArray);
                    sIFLR_AvailableLootIDList.Add(nextSerach);
                }
            }

        }
        if (sIFLR_AvailableLootIDList.Count == 0) {
            sIFLR_DecidedLootID = 0;
        }else {
            sIFLR_DecidedLootID = sIFLR_AvailableLootIDList[UnityEngine.Random.Range(0, sIFLR_AvailableLootIDList.Count)];
        }
        
        return sIFLR_DecidedLootID;
    }
    /// <summary>
    /// 技能ID从所有技能中进行随机获取返回（防止种类规则教降低）
    /// </summary>
    /// <returns></returns>
    public int RandomPAbFromAllHasntDroped() {
        // Uniform pick from every undropped talent, ignoring genre, quality and pool.
        // CanUseRandomPAbList and CanUseChipPAbList are not updated.
        int DecidedPAbID = 0;
        if (HasnotDropedPAbIDList.Count > 0) {
            int RandomIndex = UnityEngine.Random.Range(0, HasnotDropedPAbIDList.Count);
            DecidedPAbID = HasnotDropedPAbIDList[RandomIndex];
        }
        if (DecidedPAbID != 0) {//掉落完成之后额外操作
            DropedPAbIDList.Add(DecidedPAbID);
            HasnotDropedPAbIDList.Remove(DecidedPAbID);
        }
        return DecidedPAbID;
    }
    /// <summary>
    /// 当被动是道具化的被动时，将不允许刷出来基于该被动的装备 
    /// </summary>
    /// <param name="PAbId"></param>
    public void BanPAbDropPerPermission(int PAbId) {
        // Removes the talent from the undropped list and from its pool by first digit, but does
        // not add it to the dropped list.
        Debug.Log($"banid : {PAbId}");
        if (HasnotDropedPAbIDList.Contains(PAbId)) {
            HasnotDropedPAbIDList.Remove(PAbId);
        }
        switch (PAbId.ToString()[0].ToString()) {
            case "2":
                if (this.CanUseRandomPAbList.Contains(PAbId)) {
                    this.CanUseRandomPAbList.Remove(PAbId);
                }
                break;
            case "3":
                if (CanUseChipPAbList.Contains(PAbId)) {
                    CanUseChipPAbList.Remove(PAbId);
                }
                break;
        }
    }
    /// <summary>
    /// 恢复
    /// </summary>
    /// <param name="PAbId"></param>
    public void RecoverPAbDropPermission(int PAbId) {
        // Undoes a ban or an earlier drop: clears the talent from the dropped list and puts it
        // back in the undropped list and its pool, each without duplicates.
        if (DropedPAbIDList.Contains(PAbId)) {
            DropedPAbIDList.Remove(PAbId);
        }
        if (!HasnotDropedPAbIDList.Contains(PAbId)) {
            HasnotDropedPAbIDList.Add(PAbId);
        }
        switch (PAbId.ToString()[0].ToString()) {
            case "2":
                if (!this.CanUseRandomPAbList.Contains(PAbId)) {
                    this.CanUseRandomPAbList.Add(PAbId);
                }
                break;
            case "3":
                if (!CanUseChipPAbList.Contains(PAbId)) {
                    CanUseChipPAbList.Add(PAbId);
                }
                break;
        }
    }
    /// <summary>
    /// 当与技能成套的遗物卸下时，解除装备的禁止刷出状态
    /// </summary>
    /// <param name="EID"></param>
    public void RecoverGearDropPermission(int EID) {
        // Returns the equipment to the undropped list and takes it out of the dropped list,
        // without duplicates.
        if (DropedEIDList.Contains(EID)) {
            DropedEIDList.Remove(EID);
        }
        if (!HasnotDropedEIDList.Contains(EID)) {
            HasnotDropedEIDList.Add(EID);
        }
    }
    /// <summary>
    /// 当装备套装的技能拥有时，则不允许刷出该套装上的装备了
    /// </summary>
    /// <param name="EID"></param>
    public void BanGearDropPermission(int EID) {
        // Marks the equipment as dropped, so every draw filters it out.
        if (!DropedEIDList.Contains(EID)) {
            DropedEIDList.Add(EID);
        }
        if (HasnotDropedEIDList.Contains(EID)) {
            HasnotDropedEIDList.Remove(EID);
        }
    }
    /// <summary>
    /// 生成掉落的箱子
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="lootType"></param>
    public RoomLootBox SpawnLootBox(ClassOfLoot lootType, Vector3 pos, DROP_GEAR_ACTION_LIM _gearTypeLimit = DROP_GEAR_ACTION_LIM.ALL_GEAR) {
        GameObject _relPrefab = null;
        // Equipment boxes choose a prefab by gear limit, and talent and random chip boxes share
        // PAbLootBoxPre. Null, or a prefab that is not set, makes the method return null without
        // spawning.
        switch (lootType) {
            case ClassOfLoot.Equipment:
                switch (_gearTypeLimit) {
                    case DROP_GEAR_ACTION_LIM.ONLY_WEAPON:
                        _relPrefab = GearBoxPre_WeaponOnly;
                        break;
                    case DROP_GEAR_ACTION_LIM.EXPECT_WEAPON:
                        _relPrefab = GearBoxPre_ExcludeWeapon;
                        break;
                    case DROP_GEAR_ACTION_LIM.ALL_GEAR:
                        _relPrefab = ELootBoxPre;
                        break;
                }
                break;
            case ClassOfLoot.PAb:
            case ClassOfLoot.RandomChip:
                _relPrefab = PAbLootBoxPre;
                break;
            case ClassOfLoot.Currency:
                _relPrefab = CurrLootBoxPre;
                break;
            default:
                break;
        }
        if(_relPrefab == null) {
            return null;
        }
        // Spawned from the pool, so the box may be a reused instance. The Contains check keeps
        // repeats out of CurLootBoxThisGame.
        var _sacnObj = ItaObjPool.Spawn(_relPrefab).GetComponent<RoomLootBox>();
        _sacnObj.transform.position = pos;
        if (!CurLootBoxThisGame.Contains(_sacnObj)) {
            CurLootBoxThisGame.Add(_sacnObj);
        }        
        return _sacnObj;
    }
    /// <summary>
    /// 根据回调的物品箱失效
    /// </summary>
    /// <param name="requestBox"></param>
    public void RecycleLootBox(RoomLootBox requestBox) {
        // Both steps are guarded, so a box that is already untracked or already despawned is
        // skipped at that step.
        if (CurLootBoxThisGame.Contains(requestBox)) {
            CurLootBoxThisGame.Remove(requestBox);
        }
        if (ItaObjPool.IsSpawned(requestBox.transform)) {
            ItaObjPool.Despawn(requestBox.transform);
        }

    }
    #region 物品列表
    #region 掉落表UI启用
    /// <summary>
    /// 启用LootListInfo功能
    /// </summary>
    /// <param name="EIDList"></param>
    /// <param name="RequestBox"></param>
    public void OpenELootListUI(List<int> EIDList, RoomLootBox RequestBox) {
        LootInfoMng.OpenELootList(EIDList, RequestBox);
    }
    public void CloseELootListUI() {
        LootInfoMng.CloseElootList();
    }
    public void OpenPAbLootListUI(List<int> PAbIDList, RoomLootBox RequestBox) {
        LootInfoMng.OpenPAbLootList(PAbIDList, RequestBox);
    }
    public void ClosePAbLootListUI() {
        LootInfoMng.ClosePAblootList();
    }
    #endregion
    #region 初始化货币掉落数据
    protected  void InitCurrencyLootData() {
        // CurrencyLootRange is a struct, so reusing one local and adding it copies each range.
        // Each list receives four entries in order.
        CurrencyLootRange thisRange;
        NRoomSMLootBaseValueList.Clear();
        NRoomSDLootBaseValueList.Clear();
        NRoomHELootBaseValueList.Clear();
        thisRange.LowerLim = 40;
        thisRange.UpperLim = 70;
        NRoomSMLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 70;
        thisRange.UpperLim = 100;
        NRoomSMLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 100;
        thisRange.UpperLim = 140;
        NRoomSMLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 140;
        thisRange.UpperLim = 180;
        NRoomSMLootBaseValueList.Add(thisRange);
        //
        thisRange.LowerLim = 12;
        thisRange.UpperLim = 24;
        NRoomSDLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 20;
        thisRange.UpperLim = 36;
        NRoomSDLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 32;
        thisRange.UpperLim = 50;
        NRoomSDLootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 46;
        thisRange.UpperLim = 64;
        NRoomSDLootBaseValueList.Add(thisRange);
        //
        thisRange.LowerLim = 1;
        thisRange.UpperLim = 4;
        NRoomHELootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 1;
        thisRange.UpperLim = 4;
        NRoomHELootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 4;
        thisRange.UpperLim = 7;
        NRoomHELootBaseValueList.Add(thisRange);
        thisRange.LowerLim = 7;
        thisRange.UpperLim = 10;
        NRoomHELootBaseValueList.Add(thisRange);
    }
    #endregion
    #region 商人
    public void OpenMerchantListUI(List<int> EIDList, MerchantNPC merchantThisTime, bool isRefreshAction) {
        // A refresh only reloads the goods list. The first open also locks player action, camera
        // follow, the weapon HUD and the map, and switches the UI module to MachineLab.
        if (!isRefreshAction) {
            MainLevelScene.Instance.TogglePlayerActionPermit(false, this.gameObject);
            MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
            BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, this.gameObject);
            UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(this.gameObject);
            UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.MachineLab);
        }
        LootInfoMng.OpenEGoodsList(EIDList, merchantThisTime, isRefreshAction);
        IsMerchantOpened = true;
    }
    public void CloseMerchantListUI() {
        // Undoes each lock from OpenMerchantListUI, using this GameObject as the same key, then
        // closes the list.
        MainLevelScene.Instance.TogglePlayerActionPermit(true, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, this.gameObject);
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, this.gameObject);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        LootInfoMng.CloseMerList();
        IsMerchantOpened = false;
    }
    [HideInInspector]
    public bool IsMerchantOpened = false;
    #endregion
    /// <summary>
    /// 结算时把当前存在的箱子全部清除
    /// 装备和技能的抽取记录重置
    /// </summary>
    public void ResetAllLootSituation() {
        // The boxes are copied first because RecycleLootBox removes each one from
        // CurLootBoxThisGame, which would shift the list under the loop.
        List<RoomLootBox> tempBoxList = new List<RoomLootBox>();
        for (int i = 0; i < CurLootBoxThisGame.Count; i++) {
            tempBoxList.Add(CurLootBoxThisGame[i]);
        }
        for (int i = 0; i < tempBoxList.Count; i++) {
            RecycleLootBox(tempBoxList[i]);
        }
        CurLootBoxThisGame.Clear();
        DropedEIDList.Clear();
        HasnotDropedEIDList.Clear();
        // Undropped equipment is rebuilt from AllEIDList minus the locked IDs, without repeats.
        foreach (var EData in AllEIDList) {
            if (!CurLockedEIDList.Contains(EData)
                && !HasnotDropedEIDList.Contains(EData)
                ) {
                HasnotDropedEIDList.Add(EData);
            }
        }
        HasnotDropedPAbIDList.Clear();
        DropedPAbIDList.Clear();
        // Undropped talents are rebuilt only from the unlocked talent list, not from the genre
        // table as in ResetHasNotDropList.
        for (int i=0;i< TalentData.Ins.CurAllUnlockedTalentIDList.Count; i++) {
            HasnotDropedPAbIDList.Add(TalentData.Ins.CurAllUnlockedTalentIDList[i]);
        }
        ClassifyUnDropedPAbList();
        IsMerchantOpened = false;
        LootInfoMng.CloseMerList();
        LootInfoMng.CloseElootList();
        LootInfoMng.ClosePAblootList();
    }
    /// <summary>
    /// 初始化统计用的掉落数据
    /// </summary>
    private void InitTestDropData() {
        HeatDissTestDropData.GenreName = "HeatDiss";
        HeatPowerTestDropData.GenreName = "HeatPower";
        ElecTestDropData.GenreName = "Elec";
        AmTestDropData.GenreName = "Am";
        FortressTestDropData.GenreName = "Fortress";
        GeneralTestDropData.GenreName = "General";
    }
    /// <summary>
    /// 统计各类型的掉落次数和比例
    /// </summary>
    /// <param name="GName"></param>
    private void StatisticsDropData(string GName) {
        // The total is raised first, so the divisions below never divide by zero. Example: after
        // drops of Elec, Elec and Am, the Elec rate is 2 / 3.
        CurTotalDropedNum++;
        switch (GName) {
            case "HeatDiss":
                HeatDissTestDropData.DropedNum++;
                break;
            case "HeatPower":
                HeatPowerTestDropData.DropedNum++;
                break;
            case "Elec":
                ElecTestDropData.DropedNum++;
                break;
            case "Am":
                AmTestDropData.DropedNum++;
                break;
            case "Fortress":
                FortressTestDropData.DropedNum++;
                break;
            case "General":
                GeneralTestDropData.DropedNum++;
                break;
        }
        HeatDissTestDropData.DropRate = (float)HeatDissTestDropData.DropedNum / CurTotalDropedNum;
        HeatPowerTestDropData.DropRate = (float)HeatPowerTestDropData.DropedNum / CurTotalDropedNum;
        ElecTestDropData.DropRate = (float)ElecTestDropData.DropedNum / CurTotalDropedNum;
        AmTestDropData.DropRate = (float)AmTestDropData.DropedNum / CurTotalDropedNum;
        FortressTestDropData.DropRate = (float)FortressTestDropData.DropedNum / CurTotalDropedNum;
        GeneralTestDropData.DropRate = (float)GeneralTestDropData.DropedNum / CurTotalDropedNum;
        // The entries are value types, so the list is rebuilt from the fields after each update to
        // show the new counts.
        TestDropDataList.Clear();
        TestDropDataList.Add(HeatDissTestDropData);
        TestDropDataList.Add(HeatPowerTestDropData);
        TestDropDataList.Add(ElecTestDropData);
        TestDropDataList.Add(AmTestDropData);
        TestDropDataList.Add(FortressTestDropData);
        TestDropDataList.Add(GeneralTestDropData);
    }
    /// <summary>
    /// 切换关卡时重置房间计数
    /// </summary>
    public void OnLevelChange() {
        // Only the expWeapon false counters are zeroed, and both last-drop rooms are cleared. The
        // ExpW counters and both drop flags carry over, so a group that has already dropped stays
        // blocked until its counter wraps.
        m_passedRoomCountForOnlyWeaponBox = 0;
        m_ClearedNormalRoom = 0;
        m_LastDropRoom = null;
        m_LastDropRoomExpW = null;
        // Runs only when both LootInfoMng and its MerchantThisTime exist.
        if (LootInfoMng && LootInfoMng.MerchantThisTime) {
            LootInfoMng.MerchantThisTime.RecoverDropPermissionOnLevelChange();
        }
        // Boxes are forgotten here without being despawned, unlike in ResetAllLootSituation.
        CurLootBoxThisGame.Clear();
    }

    public struct CurrencyLootRange {
        public int LowerLim;
        public int UpperLim;
    }

    #endregion
    #endregion
    #endregion
}
