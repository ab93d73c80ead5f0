/*
 * Builds and rebuilds a grid-based dungeon level from pooled room prefabs, and tracks per-run
 * gameplay state: cleared-room counts, enemy wave level, per-level enemy ID pools, and passive
 * abilities granted by under rooms. Rooms sit on an integer grid keyed by "x,y" strings in
 * PlaceSituationDict. GenerateTheDungeon places an origin room, a twisting main path ending in a
 * boss room, a merchant room, extra branch rooms and links, then a separate block of under rooms
 * joined to normal rooms by portals. Directions are encoded 0 up, 1 down, 2 left, 3 right, and
 * every way is opened on both rooms. A nested snapshot class records counters, room save
 * containers and ability data; restoring resets counters and abilities first, then a coroutine
 * loads level resources and replays the saved layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MMMobile;
using PathologicalGames;
using Pixeye.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;

/// <summary>
/// Midway save support works in three steps: ExtractMidway takes a snapshot, ResetMidway restores
/// counters and re-equips abilities, and RedoMidway starts the coroutine that rebuilds rooms. The
/// static MMDGIns reference is what the snapshot and restore code actually reads and writes.
/// </summary>
public class MMDungeonGenerator : MonoBehaviour,IMidwaySaveable
{
    #region MMDungeonGenerator存读档

    /// <summary>
    /// Serializable snapshot of one generator, built by the constructor from a live generator.
    /// ResetMidway and ActuReGenDungeon later unbox it to restore counters, abilities and the room
    /// layout.
    /// </summary>
    [Serializable]
    public class MMDungeonGeneratorSaveData
    {
        /// <summary>
        /// Record stored per under-room ability, keyed by prefab name. It holds the effect layer
        /// the ability was raised to and how many more rooms it stays active.
        /// </summary>
        [Serializable]
        public struct UnderRoomPAbData
        {
            public int EffectLayer;
            public int RemainRoomCount;
        }

        /// <summary>
        /// The four clear counters are copied as-is. ResetMidway writes them back after
        /// RefreshGameplayData has zeroed them.
        /// </summary>
        public int PlayerHasClearedRoomNum;
        public int PlayerHasCleardNormalRoomNum;
        public int PlayerHasClearedBossRoomNum;
        public int PlayerHasClearedUnderRoomNum;
        
        /// <summary>
        /// Grid coordinate of the normal room carrying the boss portal. The rebuild looks it up to
        /// re-place the portal and to skip that room when reopening ways. It is the room's own
        /// array, because an array assignment shares the reference rather than copying it.
        /// </summary>
        public int[] EndRoomEntryRoomCoord;
        public SaveDataContainer BeginRoomSaveContainer;
        public SaveDataContainer EndRoomSaveContainer;
        public SaveDataContainer MerchantRoomSaveContainer;


        public int CurrentLevelIndex;
        /// <summary>
        /// Each normal room's own midway container, in TotalNormalRoomList order. ActuReGenDungeon
        /// keys rooms by the unboxed data, so order does not matter on load.
        /// </summary>
        public List<SaveDataContainer> NormalRoomSaveContainers = new List<SaveDataContainer>();
        public List<SaveDataContainer> UnderRoomSaveContainers = new List<SaveDataContainer>();
        /// <summary>
        /// Maps ability ID to remaining room count. ResetMidway reads it only when UnderRoomPAbDic
        /// is empty, rebuilding the working list by matching IDs against the player's ability
        /// lists.
        /// </summary>
        public Dictionary<int,int> UnderRoomPAbIdToReaminCount = new Dictionary<int, int>();
        
        /// <summary>
        /// Keyed by the ability object's name up to its first '('. ResetMidway uses that key to
        /// find the prefab again and re-instantiate the ability.
        /// </summary>
        public Dictionary<string,UnderRoomPAbData> UnderRoomPAbDic = new Dictionary<string, UnderRoomPAbData>();
        
        /// <summary>
        /// Copies counters, room containers and ability data from the given generator. The room
        /// containers come from each room's own ExtractMidway, so the origin, boss, boss-entry and
        /// merchant rooms must all exist when a snapshot is taken.
        /// </summary>
        public MMDungeonGeneratorSaveData(MMDungeonGenerator _source)
        {
            // When CurLvProp is missing, it is repaired from CurLevelIndex (1 to 4 map to the four
            // level property sets) before anything is copied. A null source only logs and returns,
            // leaving every field at its default.
            if (_source == null || _source.CurLvProp == null)
            {
                if (!_source)
                {
                    Debug.Log("<color=\"red\">_source is null</color>");
                    return;
                }
                
                if (!_source.CurLvProp)
                {
                    Debug.LogError("_source.CurLvProp is null");
                    switch (_source.CurLevelIndex)
                    {
                        case 1:
                            _source.CurLvProp = _source.AbdLabLvProp;
                            break;

                        case 2:
                            _source.CurLvProp = _source.FactoryLvProp;
                            break;
                        
                        case 3:
                            _source.CurLvProp = _source.HQLvProp;
                            break;
                        
                        case 4:
                            _source.CurLvProp = _source.CyberSpaceLvProp;
                            break;
                    }
                }
            }
            PlayerHasClearedRoomNum = _source.PlayerHasClearedRoomNum;
            PlayerHasCleardNormalRoomNum = _source.PlayerHasClearedNormalRoomNum;
            PlayerHasClearedBossRoomNum = _source.PlayerHasClearedBossRoomNum;
            PlayerHasClearedUnderRoomNum = _source.PlayerHasClearedUnderRoomNum;
            
            // ToDictionary throws if two working abilities share an ID, so each ability is
            // expected to appear once in WorkingURoomPAbList.
            UnderRoomPAbIdToReaminCount = _source.WorkingURoomPAbList.ToDictionary(n => n.PAb.ID, n => n.RemainRoomNum);
            
            // Each room serializes itself; the generator only collects the returned containers.
            BeginRoomSaveContainer = _source.OriginDungRoom.ExtractMidway();
            EndRoomSaveContainer = _source.CurBossRoom.ExtractMidway();
            EndRoomEntryRoomCoord = _source.NRoomLinkedBossRoom.Coordinate;
            // Under rooms and normal rooms are captured in list order, and the rebuild matches
            // them back by ID and coordinate rather than position.
            UnderRoomSaveContainers = _source.PlacedUnderRoomList.Select(n => n.ExtractMidway()).ToList();
            MerchantRoomSaveContainer = _source.TheMerchantRoom.ExtractMidway();
            NormalRoomSaveContainers = _source.TotalNormalRoomList.Select(n => n.ExtractMidway()).ToList();
            CurrentLevelIndex = _source.CurLevelIndex;

            

            for (int i = 0; i < _source.WorkingURoomPAbList.Count; i++)
            {
                // Text before the first '(' is kept, so a suffix such as Unity's "(Clone)" is
                // dropped and the key matches the prefab's name.
                var perKeyString = _source.WorkingURoomPAbList[i].PAb.name.Split('(')[0];
                UnderRoomPAbData perData = new UnderRoomPAbData();
                perData.EffectLayer = _source.WorkingURoomPAbList[i].EffectLayer;
                perData.RemainRoomCount = _source.WorkingURoomPAbList[i].RemainRoomNum;
                
                // Dictionary.Add throws on a repeated key, so two working abilities with the same
                // base name would abort the snapshot.
                UnderRoomPAbDic.Add(perKeyString,perData);
            }
        }
    }


    /// <summary>
    /// Snapshots the static MMDGIns rather than this component, so the saved data always reflects
    /// the instance that won registration in Awake.
    /// </summary>
    public virtual SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new MMDungeonGeneratorSaveData(MMDGIns));
    }

    /// <summary>
    /// First half of restoring. It clears room bookkeeping and zeroes counters, copies the saved
    /// counters back, then re-creates and re-equips each under-room ability on the player. The room
    /// layout itself is rebuilt later by RedoMidway's coroutine, which fills the lists this call
    /// left empty.
    /// </summary>
    public virtual void ResetMidway(SaveDataContainer _container)
    {
        var saveData = _container.Unbox<MMDungeonGeneratorSaveData>();
        // RefreshDungeonData runs before RefreshGameplayData. Its wave-level update therefore sees
        // the counter from before the reset, and the saved counters are assigned only after both
        // have run.
        RefreshDungeonData();
        RefreshGameplayData();
        PlayerHasClearedRoomNum = saveData.PlayerHasClearedRoomNum;
        PlayerHasClearedNormalRoomNum = saveData.PlayerHasCleardNormalRoomNum;
        PlayerHasClearedBossRoomNum = saveData.PlayerHasClearedBossRoomNum;
        PlayerHasClearedUnderRoomNum = saveData.PlayerHasClearedUnderRoomNum;

        foreach (string key in saveData.UnderRoomPAbDic.Keys)
        {
            // The preloaded prefab is preferred. The Resources path is a fallback that uses the
            // same name key, so a prefab renamed after saving resolves in neither place.
            GameObject pabPre = PAbPreLoader.GetPAbPre(key);
            pabPre = pabPre ? pabPre : Resources.Load<GameObject>("GamePlayComponents/Abilities/UnderRoomPAb/" + key);
            var tempPab = ActiveRelativePAb(pabPre.GetComponent<BasicPassiveAbility>());
            // The effect layer is applied before recording, so the working list stores an ability
            // already at its saved strength.
            tempPab.UpdatePAbToLvEffect(saveData.UnderRoomPAbDic[key].EffectLayer);
            // Registration goes through MMDGIns and not this instance. RecordNewPAbFromUnderRoom
            // ignores an ability object that is already in the list.
            MMDGIns.RecordNewPAbFromUnderRoom(tempPab, saveData.UnderRoomPAbDic[key].RemainRoomCount,
                saveData.UnderRoomPAbDic[key].EffectLayer);
        }

        // Fallback for snapshots that hold only the ID map. In that case the abilities are not
        // re-instantiated; the already-equipped ones are found by ID, and their effect layer stays
        // at its default of zero.
        if (saveData.UnderRoomPAbIdToReaminCount.Count != 0 && saveData.UnderRoomPAbDic.Count == 0)
        {
            WorkingURoomPAbList = saveData.UnderRoomPAbIdToReaminCount.Select(n =>
            {
                var playerSc = MainLevelScene.PlayerSc;
                // First throws if no equipped tool or weapon ability has the saved ID, which
                // aborts the restore.
                var thePAb = playerSc.AllTPAbList.Concat(playerSc.AllLTWPAbList).First(m => m.ID == n.Key);
                return new WorkingURoomPAbStruct
                {
                    PAb = thePAb,
                    RemainRoomNum = n.Value
                };
            }).ToList();
        }

        // Instantiates an ability from the prefab for the player, attaches it and runs its equip
        // hook, in that order, so the returned object is live before its level is changed.
        BasicPassiveAbility ActiveRelativePAb(BasicPassiveAbility thePAb)
        {
            BasicPassiveAbility newPAb = thePAb.InstanPAb(MainLevelScene.PlayerSc);
            newPAb.AttachToOwner(true);
            newPAb.OnEquipedFunc();
            return newPAb;
        }
    }

    /// <summary>
    /// Sets the level index on both the scene and the generator, asks DataPreLoad for that level's
    /// assets and picks the matching property set. It then polls once per frame until loading
    /// reports done, and only then rebuilds rooms. A level index outside 1 to 4 starts no load and
    /// leaves CurLvProp unchanged.
    /// </summary>
    protected IEnumerator LoadLvResources(SaveDataContainer _container)
    {
        var saveData = _container.Unbox<MMDungeonGeneratorSaveData>();
        MainLevelScene.Instance.DirChangeCurLevelIndex(saveData.CurrentLevelIndex);
        MMDGIns.CurLevelIndex = saveData.CurrentLevelIndex;
        switch (saveData.CurrentLevelIndex)
        {
            case 1:
                DataPreLoad.InsPreData.LoadLevelResources(DataPreLoad.TARGET_LEVEL.LV1);
                CurLvProp = AbdLabLvProp;
                break;
                       
            case 2:
                DataPreLoad.InsPreData.LoadLevelResources(DataPreLoad.TARGET_LEVEL.LV2);
                CurLvProp = FactoryLvProp;
                break;

            case 3:
                DataPreLoad.InsPreData.LoadLevelResources(DataPreLoad.TARGET_LEVEL.LV3);
                CurLvProp = HQLvProp;
                break;
            
            case 4:
                DataPreLoad.InsPreData.LoadLevelResources(DataPreLoad.TARGET_LEVEL.LV4);
                CurLvProp = CyberSpaceLvProp;
                break;
        }
        // Rebuilding needs the room prefab lists from DataPreLoad, so the coroutine yields a frame
        // at a time until the flag is set.
        while (!DataPreLoad.DungeonResLoadComplete)
            yield return null;
        
        ActuReGenDungeon(saveData);
    }

    /// <summary>
    /// Replays a saved layout. It spawns normal rooms at their saved coordinates, re-creates the
    /// origin, boss, merchant and under rooms, reopens ways from each room's saved open directions,
    /// then restores every room's state. Rooms are added to lists and the coordinate dictionary
    /// without clearing them first, so they must start empty, as RefreshDungeonData leaves them.
    /// </summary>
    protected void ActuReGenDungeon(MMDungeonGeneratorSaveData _container)
    {
        CreateDungeonPool();
        SelectLevelIndex(_container.CurrentLevelIndex);
        GetCurLvRoomPrefabAssets();
        DungeonRoom.DungeonRoomSaveData endRoomSavePair; 
        
        #region 初始化房间字典
        
        // ToDictionary with only a key selector maps each unboxed room data to its own container.
        // The keys drive spawning, and the values are fed back into each room's ResetMidway and
        // RedoMidway.
        var normalRoomSaveDatas = _container.NormalRoomSaveContainers.ToDictionary(n => n.Unbox<DungeonRoom.DungeonRoomSaveData>());
        
        if (_container.NormalRoomSaveContainers == null) Debug.Log("NormalRoomSaveContainers is null");
        if (_container.BeginRoomSaveContainer == null) Debug.Log("beginRoomSaveContainer is null");
        else Debug.Log("beginRoomSaveContainer is not null");
        if (_container.EndRoomSaveContainer == null) Debug.Log("endRoomSavePair is null");
        if (_container.MerchantRoomSaveContainer == null) Debug.Log("MerchantRoomSaveContainer is null");
        if (_container.UnderRoomSaveContainers == null) Debug.Log("UnderRoomSaveContainers is null");
        
        var beginRoomSavePair = _container.BeginRoomSaveContainer.Unbox<DungeonRoom.DungeonRoomSaveData>();
        endRoomSavePair = _container.EndRoomSaveContainer.Unbox<DungeonRoom.DungeonRoomSaveData>();
        var merchantRoomSavePair = _container.MerchantRoomSaveContainer.Unbox<DungeonRoom.DungeonRoomSaveData>();
        var underRoomSavePairs = _container.UnderRoomSaveContainers.ToDictionary(n => n.Unbox<UnderRoom.UnderRoomSaveData>());

        // Each normal room comes from the prefab registered under its saved ID and is placed at
        // its saved grid coordinate. Rooms saved as cleared go straight into the discovered list
        // so their teleport markers and map entries show.
        foreach (var normalRoomDicPari in normalRoomSaveDatas.Keys)
        {
            var genedRoom = DungRoomPool.Spawn(NormalRoomPrefabDict[normalRoomDicPari.Id]).GetComponent<DungeonRoom>();
            SetRoomCoordAndAddtoDict(normalRoomDicPari.Coord, genedRoom);
            TotalNormalRoomList.Add(genedRoom);
            if (normalRoomDicPari.IsCleared)
            {
                HasDiscoveredRoomList.Add(genedRoom);
            }
        }
        
        //初始房
        SetOriginRoom();
        
        //初代房
        DungeonRoom endEntryRoom = GetARoomByCoordinate(_container.EndRoomEntryRoomCoord);
        // The boss room's first open direction points back toward its entry room, so the entry
        // room's portal faces the opposite way. For example, a boss room open downward (1) gives
        // the entry room a portal facing up (0).
        int endEntryDir= endRoomSavePair.OpenDirections[0]switch
        {
            0 => 1,
            1 => 0,
            2 => 3,
            3 => 2,
            _ => -1,
        };
        NRoomLinkedBossRoom = endEntryRoom;
        // The boss prefab is found by saved ID among the still-unused boss prefabs and removed, as
        // PlaceBossRoom does for a new level.
        var bossRoomPre = CanUseBossRoomPreList.Find(n=>n.GetComponent<DungeonRoom>().DungRoomID==endRoomSavePair.Id);
        CanUseBossRoomPreList.Remove(bossRoomPre);
        CurBossRoom = DungRoomPool.Spawn(bossRoomPre).gameObject.GetComponent<BasicBossRoom>();
        SetRoomCoordAndAddtoDict(endRoomSavePair.Coord,CurBossRoom);
        if (endRoomSavePair.IsCleared)
        {
            HasDiscoveredRoomList.Add(CurBossRoom);
        }
        
        //商人房
        TheMerchantRoom = DungRoomPool.Spawn(DataPreLoad.MerchantRoomPre).gameObject
            .GetComponent<MerchantRoom>();
        // State is restored before registration because the merchant room's Coordinate comes from
        // its saved data and is needed to key it in the dictionary. Both calls repeat near the
        // end, once its ways exist.
        TheMerchantRoom.ResetMidway(_container.MerchantRoomSaveContainer);
        TheMerchantRoom.RedoMidway(_container.MerchantRoomSaveContainer);
        SetRoomCoordAndAddtoDict(TheMerchantRoom.Coordinate, TheMerchantRoom);

        //PAB房
        List<DungeonRoom> expectUpperRoom = new List<DungeonRoom>();
        List<DungeonRoom> exploredBudEndPointLList = new List<DungeonRoom>();
        // General and level-specific under-room prefabs are merged by ID. ToDictionary throws if
        // the two sets share an ID.
        var underRoomPreTrans = GeneralUnderRoomPreDict.Concat(LvSpecUnderRoomPreDict).ToDictionary(n => n.Key,
            n => n.Value);
        foreach (var underRoomPair in underRoomSavePairs.Keys)
        {
            var genedRoom = DungRoomPool.Spawn(underRoomPreTrans[underRoomPair.Id])
                .gameObject
                .GetComponent<UnderRoom>();
            PlacedUnderRoomList.Add(genedRoom);
            var linkedRoom =default(DungeonRoom);

            // A saved link coordinate other than (0,0) finds the upper room directly. Otherwise
            // the first upper room with the saved ID not yet used is taken, so two under rooms
            // linked to rooms sharing an ID go to different rooms.
            linkedRoom = underRoomPair.LinkedRoomCoord != null && (underRoomPair.LinkedRoomCoord[0] !=0 || underRoomPair.LinkedRoomCoord[1] !=0)
                ? PlacedUpperRoomsList.Find(n => n.Coordinate[0] == underRoomPair.LinkedRoomCoord[0] && n.Coordinate[1] == underRoomPair.LinkedRoomCoord[1])
                : PlacedUpperRoomsList.Find(n => n.DungRoomID == underRoomPair.LinkedId && !expectUpperRoom.Contains(n));
            // Every linked upper room is remembered, both to exclude it from later ID matches and
            // so its portal can be abandoned if restoring under-room state fails.
            expectUpperRoom.Add(linkedRoom);

            linkedRoom.AssignMyURPortal(genedRoom);
            genedRoom.URPortal.BuildLinkWithRelativeRoom(linkedRoom);
            
            exploredBudEndPointLList.Add(linkedRoom);
            BeLinkedNormalRooms.Add(linkedRoom);
        }



        //生成主房间
        foreach (var n in normalRoomSaveDatas.Keys)
        {
            //不与初代房
            if (!n.Coord.SequenceEqual(_container.EndRoomEntryRoomCoord))
            {
                // The boss-entry room is skipped. Its saved directions include the boss cell,
                // which is occupied and would otherwise get a plain corridor. Its ways to normal
                // neighbours are still opened when those neighbours process their own directions.
                var thisRoom = GetARoomByCoordinate(n.Coord);
                BuildWayBtwRooms(thisRoom, n.OpenDirections);
            }
        }
        
        //连接初始房
        BuildWayBtwRooms(this.OriginDungRoom,new int[]{beginRoomSavePair.OpenDirections[0]});
        this.OriginDungRoom.ToggleMyRoomTPM(true);

        // The boss room's world position comes from its save data, since it is not placed through
        // PlaceRoomInDirOfBaseRoom on reload.
        CurBossRoom.transform.position = endRoomSavePair.Pos.ToVector();
        //初代房初代点
        NRoomLinkedBossRoom.PlaceBossRoomPortal(endEntryDir);

        //商人房联动
        BuildWayBtwRooms(TheMerchantRoom, new int[] { merchantRoomSavePair.OpenDirections[0] });
                
        // All teleport markers are hidden, then only discovered rooms get theirs back, matching
        // what the player had seen before saving.
        ToggleAllRoomTPM(false);
        ToggleAllDiscoveredRoomTPM(true);
        UIManager.UIMInstance.LMapManager.GenerateLittleMap();


        
        //各个房间状态
        foreach (var n in normalRoomSaveDatas.Keys)
        {
            // Room state is restored only after every way is built, so each room's saved data is
            // applied to its final connections.
            var thisRoom = GetARoomByCoordinate(n.Coord);
            thisRoom.ResetMidway(normalRoomSaveDatas[n]);
            thisRoom.RedoMidway(normalRoomSaveDatas[n]);
        }
        
        List<UnderRoom> expectRoom = new List<UnderRoom>();
        // Under-room restore is guarded. On any exception, all placed under rooms are deactivated
        // and their upper-room portals abandoned, so loading continues without under rooms instead
        // of stopping halfway.
        try
        {
            if (underRoomSavePairs == null)
            {
                throw new Exception(" underRoomSavePairs is null");
            }
            foreach (var save in underRoomSavePairs.Keys)
            {
                // Under rooms are matched the same way their upper rooms were: by linked
                // coordinate when one other than (0,0) was saved, otherwise by linked room ID,
                // skipping rooms already restored.
                var thisRoom = save.LinkedRoomCoord != null && (save.LinkedRoomCoord[0] !=0 || save.LinkedRoomCoord[1] !=0)
                    ? PlacedUnderRoomList.Find(n => n.URPortal.LinkedRoom.Coordinate[0] ==save.LinkedRoomCoord[0] && n.URPortal.LinkedRoom.Coordinate[1] == save.LinkedRoomCoord[1])
                    : PlacedUnderRoomList.Find(n => n.URPortal.LinkedRoom.DungRoomID == save.LinkedId && !expectRoom.Contains(n));
                expectRoom.Add(thisRoom);
                if (underRoomSavePairs[save] == null)
                {
                    throw new Exception(" save is null "+ thisRoom.gameObject.name + " ");
                }
                thisRoom.ResetMidway(underRoomSavePairs[save]);
                
                thisRoom.RedoMidway(underRoomSavePairs[save]);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error report start ");
            Debug.Log("Find error \n " + e.Message + " ");
            Debug.Log("-----------");
            
            foreach (UnderRoom item in PlacedUnderRoomList)
            {
                item.gameObject.SetActive(false);
            }

            foreach (DungeonRoom item in expectUpperRoom)
            {
                item.AbandonURPortal();
            }
            Debug.LogError("Error report end ");
            
        }
        
        OriginDungRoom.ResetMidway(_container.BeginRoomSaveContainer);
        OriginDungRoom.RedoMidway(_container.BeginRoomSaveContainer);
        CurBossRoom.ResetMidway(_container.EndRoomSaveContainer);
        CurBossRoom.RedoMidway(_container.EndRoomSaveContainer);
        
        
        //boss房的CabinToNextLv数据
        if (CurBossRoom && CurBossRoom.IsCleared)
        {
            var tempCab = CurBossRoom.CabinToNextLv;
            tempCab.gameObject.SetActive(true);
            tempCab.BodyAnim.SetTrigger("Fall");
            tempCab.OpenCabinDoor();
        }
        
        UIManager.UIMInstance.LMapManager.ShowExploredRoom();
        
        // Enemy ID pools depend on CurLevelIndex, which LoadLvResources set before this rebuild
        // started.
        UpdateEnemyJobIDByCurLv();
        
        #endregion
        // The second merchant restore runs after ways and the map exist. Its marker is switched on
        // only if it had been explored.
        TheMerchantRoom.ResetMidway(_container.MerchantRoomSaveContainer);
        TheMerchantRoom.RedoMidway(_container.MerchantRoomSaveContainer);
        if (TheMerchantRoom.HasBeenExplored)TheMerchantRoom.ToggleMyRoomTPM(true);

        // Opens each listed direction toward an existing neighbour, skipping directions this room
        // already has open so a way built from the other side is not opened twice. Directions
        // pointing at an empty cell are ignored.
        void BuildWayBtwRooms(DungeonRoom _room, int[] _dirs)
        {
            foreach (int dir in _dirs)
            {
                if (_room.CurOpenedLinkIndex.Contains(dir))
                {
                    continue;
                }

                int[] targetCoord = dir switch
                {
                    0 => _room.Coord_Up,
                    1 => _room.Coord_Down,
                    2 => _room.Coord_Left,
                    3 => _room.Coord_Right,
                    _ => null,
                };
                if (IfTheCoordHasARoom(targetCoord))
                {
                    int oppositeDir = dir switch
                    {
                        0 => 1,
                        1 => 0,
                        2 => 3,
                        3 => 2,
                        _ => -1,
                    };
                    this.BuildWayBtwRooms(_room, dir, GetARoomByCoordinate(targetCoord), oppositeDir);
                }
            }
        }
    }
    
    /// <summary>
    /// Second half of restoring: starts the coroutine that loads level assets and then rebuilds the
    /// layout from the same container.
    /// </summary>
    public virtual void RedoMidway(SaveDataContainer _container)
    {
        Debug.Log("-----------------------   load ");
        StartCoroutine(LoadLvResources(_container));
    }


    #endregion

    
    /// <summary>
    /// Set in Awake by the first instance only, and read by static helpers and the save code.
    /// </summary>
    public static MMDungeonGenerator MMDGIns;

    #region 主体房间放置相关
    [Tooltip("Dungeon总节点")]
    public Transform DungeonPoolRootTrans;
    /// <summary>
    /// Pool names used with PoolManager. CreateDungeonPool creates these pools once and
    /// DestroyAllDungeonObj destroys them by the same names.
    /// </summary>
    string DungRoomPoolName = "DungRoom";
    string RoomComponentPoolName = "RoomComponent";
    [Header("主体房间放置相关")]
    [Tooltip("每房间所给最大宽度")]
    public int PerCellWidth = 100;
    [Tooltip("每房间所给最大高度")]
    public int PerCellHeight = 100;
    [Tooltip("每个最小单元格的长度")]
    public int PerUnit = 1;
    [HideInInspector]
    public PathologicalGames.SpawnPool DungRoomPool;
    [HideInInspector]
    public PathologicalGames.SpawnPool RoomComponentPool;
    public LevelOfDungeon DungeonLevelType;
    [HideInInspector]
    public string CurLvName = "Lv01_AbdLab";
    [HideInInspector]
    public int CurLevelIndex;
    [Tooltip("初始房放置锚点")]
    public Transform RoomOriginTrans;
    [HideInInspector]
    public OriginDungRoom OriginDungRoom;
    [HideInInspector]
    public MerchantRoom TheMerchantRoom;
    /// <summary>
    /// Target count of normal rooms for the current level: the level property plus the
    /// LevelAdjuster offset. AddExtraNormalRoom fills toward it.
    /// </summary>
    protected int NormalRoomTargetNum;

    /// <summary>
    /// Scratch coordinate written by the placement helpers just before registering a room.
    /// </summary>
    protected int[] roomCoordThisTime = new int[2];

    /// <summary>
    /// Prefab lookup by room ID. The first prefab seen for an ID wins, and save data refers to
    /// rooms through these IDs.
    /// </summary>
    protected Dictionary<int, GameObject> NormalRoomPrefabDict = new Dictionary<int, GameObject>();
    protected Dictionary<int, GameObject> BossRoomPrefabDict = new Dictionary<int, GameObject>();
    protected Dictionary<int, GameObject> GeneralUnderRoomPreDict = new Dictionary<int, GameObject>();
    protected Dictionary<int, GameObject> LvSpecUnderRoomPreDict = new Dictionary<int, GameObject>();
    
    /// <summary>
    /// Pools of prefabs still unused in this level. Picks remove entries, and
    /// SelectNormalRoomPrefab refills the normal pool from its dictionary once it runs dry.
    /// </summary>
    protected List<GameObject> CanUseNormalRoomPreList = new List<GameObject>();
    protected List<GameObject> CanUseBossRoomPreList = new List<GameObject>();
    protected List<GameObject> CanUseGenUnderRoomPreList = new List<GameObject>();
    protected List<GameObject> CanUseLvSpecUnderRoomPreList = new List<GameObject>();
    
    /// <summary>
    /// Grid occupancy keyed by ConvertCoordToString. Every occupancy test and neighbour lookup goes
    /// through it, so a room not registered here is invisible to placement.
    /// </summary>
    public Dictionary<string, DungeonRoom> PlaceSituationDict = new Dictionary<string, DungeonRoom>();
    /// <summary>
    /// Every room registered on the grid, including origin, boss and merchant rooms, in placement
    /// order. Marker toggles and InitAllRoomData iterate it.
    /// </summary>
    public List<DungeonRoom> PlacedUpperRoomsList = new List<DungeonRoom>();
    [HideInInspector]
    public List<DungeonRoom> MainPath1RoomList = new List<DungeonRoom>();
    /// <summary>
    /// Normal rooms only, in placement order: the main path first, then extras. The merchant room
    /// uses the first half of this list, and under-room links skip the first fifth.
    /// </summary>
    public List<DungeonRoom> TotalNormalRoomList = new List<DungeonRoom>();
    [HideInInspector]
    public List<DungeonRoom> ExtraNormalRoomList = new List<DungeonRoom>();
    
    [Header("BossRoom放置相关")]
    [Tooltip("Boss房放置的锚点")]
    public Transform BossRoomSetAnchor;
    public BasicBossRoom CurBossRoom;
    [HideInInspector]
    public DungeonRoom NRoomLinkedBossRoom;

    /// <summary>
    /// Out-values of the random placement helpers, reset at the start of each call.
    /// </summary>
    protected bool HasFindDirToPlace = false;
    protected int SelectedDirIndexToPlace = 0;
     
    protected GameObject DecidedRoomPreThisTime;
    [HideInInspector]
    public DungeonRoom MainPath1EndRoom;
    [HideInInspector]
    public DungeonRoom BranchPath2EndRoom;
    [HideInInspector]
    public DungeonRoom BranchPath3EndRoom;

    /// <summary>
    /// Out-values of SelectStartRoomForLength: the chosen base room, or null when none was found,
    /// and the direction to build in.
    /// </summary>
    protected DungeonRoom tempStartRoom;
    protected int tempStartDirIndex;

    [Header("UnderRoom放置相关")]
    [Tooltip("UnderRoom放置初始锚点")]
    public Transform UnderRoomOriginAnchor;
    [Tooltip("通用型UnderRoom Prefab总个数")]
    public int TotalNumOfGenURPre;
    [Tooltip("UnderRoom互相间隔的宽和高")]
    public int URoomCellLength = 60;
    /// <summary>
    /// Under rooms are laid out three per row in their own area below UnderRoomOriginAnchor.
    /// </summary>
    protected int URoomMaxNumInARaw = 3;
    protected string UnderRoomPrePath01 = "Dungeon/LevelRooms/GeneralUnderRooms/UnderRoom_G";
    /// <summary>
    /// Under rooms in placement order. PlaceUnderRoom's grid position depends on the count at
    /// insertion.
    /// </summary>
    public List<UnderRoom> PlacedUnderRoomList = new List<UnderRoom>();
    public List<DungeonRoom> BeLinkedNormalRooms = new List<DungeonRoom>();
    /// <summary>
    /// Rooms the player has seen. ToggleAllDiscoveredRoomTPM and AssignTransferAsArrived act only
    /// on these.
    /// </summary>
    public List<DungeonRoom> HasDiscoveredRoomList = new List<DungeonRoom>();

    /// <summary>
    /// Loop count used by PlaceAllUnderRooms for both the level-specific and the general under-room
    /// passes.
    /// </summary>
    private int _curLvSpecURNum = 0;
    #endregion

    #region 游戏进行时相关
    [Header("游戏进行时相关")]
    [Tooltip("敌人生成时的特效")]
    public GameObject EnemySpawnEffectPre;
    [Tooltip("敌人传送走的特效")]
    public GameObject EnemyTransportEffect;
    [Tooltip("不使用的房间存放处")]
    public Transform UnUseRoomTrans;

    /// <summary>
    /// 各关卡数据
    /// </summary>
    #region 各关卡数据
    [Foldout("各关卡生成数据相关", true)]
    public PropertyForPlacingRoom AbdLabLvProp;
    public PropertyForPlacingRoom FactoryLvProp;
    public PropertyForPlacingRoom HQLvProp;
    public PropertyForPlacingRoom CyberSpaceLvProp;
    [SerializeField]
    protected PropertyForPlacingRoom CurLvProp;
    #endregion

    /// <summary>
    /// 教程关卡数据
    /// </summary>
    #region 教程关卡房间相关
    [Foldout("教程关卡房间相关", true)]
    [Tooltip("教程预备房Pre")]
    public GameObject TutorialPreRoomPre;
    [Tooltip("教程仓库房Pre")]
    public GameObject TutorialWareHousePre;
    [Tooltip("教程配装房Pre")]
    public GameObject TutorialLabRoomPre;
    [Tooltip("教程靶场房Pre")]
    public GameObject TutorialRangeRoomPre;
    [Foldout("教程关卡房间相关", false)]
    [Tooltip("教程陷阱房Pre")]
    public GameObject TutorialTrapRoomPre;

    protected TutorialPreRoom TutoPreRoom;
    protected TutorialWareHouse WareHouseRoom;
    protected TutorialLabRoom TutoLabRoom;
    protected TutorialRangeRoom TutoRangeRoom;
    #endregion

    [Foldout("敌人生成相关", true)]
    [Tooltip("地当前怪物生成波次级数")]
    public RoomActions.SpawnSpecificWaveEnemy.LevelOfWave CurEnemyWaveLevel;
    /// <summary>
    /// Clear counters. The total drives the wave level, and the per-class counters are incremented
    /// by OnPlayerClearARoom.
    /// </summary>
    public int PlayerHasClearedRoomNum = 0;
    public int PlayerHasClearedNormalRoomNum = 0;
    public int PlayerHasClearedBossRoomNum = 0;
    public int PlayerHasClearedUnderRoomNum = 0;
    /// <summary>
    /// Cleared-room thresholds for wave levels 2, 3 and 4. At 200 for level 4, normal play stays at
    /// level 3 unless a level-4 dungeon presets the counter.
    /// </summary>
    protected int ClearRoomNumForWaveLv2 = 4;
    protected int ClearRoomNumForWaveLv3 = 7;
    protected int ClearRoomNumForWaveLv4 = 200;
    
    [Tooltip("生物型 死亡特效")]
    public AssetReferenceGameObject EnemyDeathEffect_Bio;
    [Foldout("敌人生成相关", false)]
    [Tooltip("机械型 死亡特效")]
    public AssetReferenceGameObject EnemyDeathEffect_Mac;

    /// <summary>
    /// Per-level enemy ID pools, copied from EnemyData by UpdateEnemyJobIDByCurLv and chosen from
    /// by GetEnemyIDByAssginedJob.
    /// </summary>
    private List<int> CurLvLightMeleeEneIDList = new List<int>();
    private List<int> CurLvHeavyMeleeEnemyIDList = new List<int>();
    private List<int> CurLvLightRangeEnemyIDList = new List<int>();
    private List<int> CurLvHeavyRangeEnemyIDList = new List<int>();
    private List<int> CurLvTankEnemyIDList = new List<int>();
    private List<int> CurLvFireSupEnemyIDList = new List<int>();
    private List<int> CurLvFuncSupEnemyIDList = new List<int>();
    private List<int> _curLvConsumableT1 = new List<int>();
    private List<int> _curLvConsumableT2 = new List<int>();
    private List<int> _curLvConsumableT3 = new List<int>();
    [HideInInspector]
    public List<int> CurBackupEnemyIDList = new List<int>();
    public Dictionary<int, GameObject> EnemyPrefabDict = new Dictionary<int, GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyDeadPiecesList_BioSmall = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyDeadPiecesList_BioLarge = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyDeadPiecesList_MacSmall = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyDeadPiecesList_MacLarge = new List<GameObject>();
    
    public int TestUnderRoomIndex = 0;


    /// <summary>
    /// One active under-room ability. It is a struct, so list entries must be copied out, changed
    /// and written back.
    /// </summary>
    public struct WorkingURoomPAbStruct
    {
        public BasicPassiveAbility PAb;
        public int EffectLayer;
        public int RemainRoomNum;
    }

    [HideInInspector]
    public List<WorkingURoomPAbStruct> WorkingURoomPAbList = new List<WorkingURoomPAbStruct>();
    
    public GameObject RoomExtraSpawnAction;
    /// <summary>
    /// The constructor argument is capacity only. The lists start empty, and AccessEnemySpawnData
    /// adds the three inner lists that are indexed later.
    /// </summary>
    public List<List<RoomActions.SpawnSpecificWaveEnemy>> NormalActionList = new List<List<RoomActions.SpawnSpecificWaveEnemy>>(3);
    public List<List<RoomActions.SpawnSpecificWaveEnemy>> HardActionList = new List<List<RoomActions.SpawnSpecificWaveEnemy>>(3);
    public List<List<RoomActions.SpawnSpecificWaveEnemy>> ChallengeList = new List<List<RoomActions.SpawnSpecificWaveEnemy>>(3);
    public List<List<RoomActions.SpawnSpecificWaveEnemy>> HardcoreList = new List<List<RoomActions.SpawnSpecificWaveEnemy>>(3);
    
    protected Transform m_SpawnedSpawnAction;
    /// <summary>
    /// 得到某个级数的房间对应的怪物波次动作
    /// </summary>
    protected void AccessEnemySpawnData()
    {
        // Instantiates the wave-action prefab. Child i of the clone fills the i-th difficulty set
        // (normal, hard, challenge, hardcore), and any further child feeds the normal set. Within
        // each child, grandchildren 0 to 2 supply the wave actions for inner lists 0 to 2. Each
        // child must have at least three children or GetChild throws.
        m_SpawnedSpawnAction = Instantiate(RoomExtraSpawnAction).transform;
        RoomActions.SpawnSpecificWaveEnemy[] temp;
        
        // Three inner lists are appended per set. Only indices 0 to 2 are filled, so these lists
        // must be empty when this runs.
        for(int i = 0; i < 3; i++)
        {
            NormalActionList.Add(new List<RoomActions.SpawnSpecificWaveEnemy>());
            HardActionList.Add(new List<RoomActions.SpawnSpecificWaveEnemy>());
            ChallengeList.Add(new List<RoomActions.SpawnSpecificWaveEnemy>());
            HardcoreList.Add(new List<RoomActions.SpawnSpecificWaveEnemy>());
        }
        int length = m_SpawnedSpawnAction.childCount;
        for(int i = 0;i < length;i++)
        {
            List<List<RoomActions.SpawnSpecificWaveEnemy>> tempList;

            switch (i)
            {
                case 0:
                    tempList = NormalActionList;
                    break;
                
                case 1:
                    tempList = HardActionList;
                    break;
                
                case 2:
                    tempList = ChallengeList;
                    break;
                
                case 3:
                    tempList = HardcoreList;
                    break;
                
                default:
                    tempList = NormalActionList;
                    break;
            }

            temp = m_SpawnedSpawnAction.transform.GetChild(i).GetChild(0).GetComponentsInChildren<RoomActions.SpawnSpecificWaveEnemy>();
            for (int j = 0; j < temp.Length; j++)
            {
                tempList[0].Add(temp[j]);
            }

            temp = m_SpawnedSpawnAction.transform.GetChild(i).GetChild(1).GetComponentsInChildren<RoomActions.SpawnSpecificWaveEnemy>();
            for (int j = 0; j < temp.Length; j++)
            {
                tempList[1].Add(temp[j]);
            }
            
            temp = m_SpawnedSpawnAction.transform.GetChild(i).GetChild(2).GetComponentsInChildren<RoomActions.SpawnSpecificWaveEnemy>();
            for (int j = 0; j < temp.Length; j++)
            {
                tempList[2].Add(temp[j]);
            }
        }
    }
    #endregion

    #region 生命周期函数

    /// <summary>
    /// Starts Addressable loads of the two death effects if their assets are not loaded yet, and
    /// registers the first instance as MMDGIns. A later instance does not replace it.
    /// </summary>
    void Awake()
    {
        if (!EnemyDeathEffect_Bio.Asset)
        {
            EnemyDeathEffect_Bio.LoadAssetAsync();
        }
        if (!EnemyDeathEffect_Mac.Asset)
        {
            EnemyDeathEffect_Mac.LoadAssetAsync();
        }
        if (MMDGIns == null)
        {
            MMDGIns = this;
        }
    }
    
    
    /// <summary>
    /// Clears dungeon and gameplay state, then loads general under-room prefabs, enemy job data,
    /// enemy prefabs and death pieces from DataPreLoad. Spawn-wave data is read one frame later.
    /// </summary>
    protected virtual void Start()
    {
        RefreshDungeonData();
        RefreshGameplayData();
        GetGeneralUnderRoomPreAssets();
        EnemyData.InitEnemyJobData();
        LoadEnemyPrefabResources();
        LoadEnemyRelativeResources();

        StartCoroutine(DelyAccessSpawnInfor());
    }

    /// <summary>
    /// Waits a single frame before reading spawn waves, so the prefab is instantiated after the
    /// Start of every component in the scene has run.
    /// </summary>
    protected IEnumerator DelyAccessSpawnInfor()
    {
        yield return null;
        AccessEnemySpawnData();
    }

    protected virtual void Update()
    {

    }

    #endregion

    /// <summary>
    /// Reads the target from the static instance, so it reflects the level most recently generated
    /// by MMDGIns.
    /// </summary>
    public static int NormalRoomNum => MMDGIns.NormalRoomTargetNum;

    #region 逻辑函数

    #region 地牢数据更新部分

    /// <summary>
    /// 刷新地牢数据状态
    /// </summary>
    public void RefreshDungeonData()
    {
        // Empties the grid, room lists, room references and prefab pools, then recomputes the wave
        // level from the current clear counter. Under-room prefab pools and BeLinkedNormalRooms
        // are left as they are.
        PlaceSituationDict.Clear();
        PlacedUpperRoomsList.Clear();
        MainPath1RoomList.Clear();
        TotalNormalRoomList.Clear();
        ExtraNormalRoomList.Clear();
        OriginDungRoom = null;
        TheMerchantRoom = null;
        CurBossRoom = null;
        NRoomLinkedBossRoom = null;
        tempStartRoom = null;
        MainPath1EndRoom = null;
        BranchPath2EndRoom = null;
        BranchPath3EndRoom = null;

        CanUseNormalRoomPreList.Clear();
        NormalRoomPrefabDict.Clear();
        DecidedRoomPreThisTime = null;

        BossRoomPrefabDict.Clear();
        CanUseBossRoomPreList.Clear();

        PlacedUnderRoomList.Clear();
        UpdateEnemyWaveLvByClearRoomNum();
    }

    /// <summary>
    /// 刷新游戏性质状态信息
    /// </summary>
    private void RefreshGameplayData()
    {
        // Zeroes all clear counters and forgets discovered rooms. It does not recompute the wave
        // level.
        HasDiscoveredRoomList.Clear();
        PlayerHasClearedRoomNum = 0;
        PlayerHasClearedNormalRoomNum = 0;
        PlayerHasClearedBossRoomNum = 0;
        PlayerHasClearedUnderRoomNum = 0;
    }

    #endregion

    #region 地牢生成部分
    /// <summary>
    /// 重置目前关卡的数据情况
    /// </summary>
    public void RecoverLevelDataToOrigin()
    {
        // Refills the general under-room pool from its dictionary, undoing removals made by
        // PlaceAllUnderRooms.
        CanUseGenUnderRoomPreList.Clear();
        foreach (var item in GeneralUnderRoomPreDict)
        {
            CanUseGenUnderRoomPreList.Add(item.Value);
        }
    }


    /// <summary>
    /// 创建房间对象池
    /// </summary>
    public void CreateDungeonPool()
    {
        //储存所有房间的对象池
        if(DungRoomPool==null)
        {
            // Each pool is created once and parented under DungeonPoolRootTrans, so repeated
            // generation reuses it.
            DungRoomPool = PoolManager.Pools.Create(DungRoomPoolName);
            DungRoomPool.transform.parent = DungeonPoolRootTrans;
        }

        //储存各个房间内组件用的对象池
        if (RoomComponentPool == null)
        {
            RoomComponentPool = PoolManager.Pools.Create(RoomComponentPoolName);
            RoomComponentPool.transform.parent = DungeonPoolRootTrans;
            // Components spawned into this pool keep their current parent instead of being moved
            // under the pool.
            RoomComponentPool.dontReparent = true;
        }        
    }

    public void SelectLevelIndex(int lvIndex)
    {
        // Maps 1 to 4 to the four dungeon levels. Any other value leaves DungeonLevelType
        // unchanged.
        switch (lvIndex)
        {
            case 1:
                DungeonLevelType = LevelOfDungeon.AbdLab;
                break;
            
            case 2:
                DungeonLevelType = LevelOfDungeon.Factory;
                break;
            
            case 3:
                DungeonLevelType = LevelOfDungeon.HQ;
                break;
            
            case 4:
                DungeonLevelType = LevelOfDungeon.CyberSpace;
                break;
            
            default:
                return;
        }
    }
    
    /// <summary>
    /// 生成目前关卡的整个地牢
    /// </summary>
    public void GenerateTheDungeon()
    {
        // Null and tutorial types generate nothing here. The tutorial has its own builder,
        // GenerateTutorialLevel.
        if (DungeonLevelType == LevelOfDungeon.Null || DungeonLevelType == LevelOfDungeon.TutorialLevel) //Q:目的是为了测试教程关卡的时候，不需要额外再生成别的关卡
        {
            return;
        }
        // The order matters: state is cleared and prefab pools filled before placement, the origin
        // must exist before the main path, the boss and merchant rooms come out of the main path,
        // and rooms get InitRoomData before under rooms are linked to them.
        RefreshDungeonData();
        CreateDungeonPool();
        GetCurLvRoomPrefabAssets();

        switch (DungeonLevelType)
        {
            case LevelOfDungeon.AbdLab:
                // Each level sets its index and properties and presets the wave level. The
                // overload also forces the clear counter to that wave's threshold, for example 7
                // on the third level.
                CurLevelIndex = 1;
                CurLvProp = AbdLabLvProp;
                UpdateEnemyWaveLvByClearRoomNum(RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1);
                break;

            case LevelOfDungeon.Factory:
                CurLevelIndex = 2;
                CurLvProp = FactoryLvProp;
                UpdateEnemyWaveLvByClearRoomNum(RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv2);

                break;
            
            case LevelOfDungeon.HQ:
                CurLevelIndex = 3;
                CurLvProp = HQLvProp;
                UpdateEnemyWaveLvByClearRoomNum(RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv3);

                break;
            
            case LevelOfDungeon.CyberSpace:
                CurLevelIndex = 4;
                CurLvProp = CyberSpaceLvProp;
                UpdateEnemyWaveLvByClearRoomNum(RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv4);

                break;
            
            default:
                Debug.LogError("unknow DungeonLevelType");
                break;
        }

        // An unset level property stops generation after pools and prefabs are prepared but before
        // any room is placed.
        if (CurLvProp == null)
        {
            return;
        }
        
        CurLvProp.CheckProp();
        
        CorrectProperty();
        // LevelAdjuster offsets are added to the designer values. The same applies to main-path
        // length, twist and level-specific under-room count below.
        NormalRoomTargetNum = CurLvProp.NormalRoomTargetNum + LevelAdjuster.NormalRoomParam;

        SetOriginRoom();
        MakeMainPath1(CurLvProp.MainPath1Length + LevelAdjuster.MainPathParam, CurLvProp.Path1TwistValue + LevelAdjuster.Path1TwistValueParam);
        AddExtraNormalRoom();
        AddExtraWay();
        PlaceAllUnderRooms();
        InitAllRoomData();
        ToggleAllRoomTPM(false);
        // Linking happens after InitAllRoomData, so portals are assigned to rooms that are already
        // initialised.
        LinkUnderRoomWithUpperRoom();
        
        UIManager.UIMInstance.LMapManager.GenerateLittleMap();
        
        UpdateEnemyJobIDByCurLv();
    }

    /// <summary>
    /// 修正设计师输入的数据，使得数据能合理
    /// </summary>
    protected void CorrectProperty()
    {

    }

    protected void GetCurLvRoomPrefabAssets()
    {
        // Rebuilds the normal and boss prefab pools from DataPreLoad. The first prefab per room ID
        // is kept, and a later prefab with the same ID is skipped in both the dictionary and the
        // pool.
        NormalRoomPrefabDict.Clear();
        BossRoomPrefabDict.Clear();
        LvSpecUnderRoomPreDict.Clear();

        CanUseNormalRoomPreList.Clear();
        CanUseBossRoomPreList.Clear();
        CanUseLvSpecUnderRoomPreList.Clear();
        
        DungeonRoom tempCom;

        var allKeyCode = DataPreLoad.NormalRoomList;
        for (int i = 0; i < allKeyCode.Count; i++)
        {
            tempCom = allKeyCode[i].GetComponent<DungeonRoom>();
            if (!NormalRoomPrefabDict.ContainsKey(tempCom.DungRoomID))
            {
                NormalRoomPrefabDict.Add(tempCom.DungRoomID, allKeyCode[i]);
                CanUseNormalRoomPreList.Add(allKeyCode[i]);
            }
        }

        allKeyCode = DataPreLoad.BossRoomList;
        for (int i = 0; i < allKeyCode.Count; i++)
        {
            tempCom = allKeyCode[i].GetComponent<DungeonRoom>();
            if (!BossRoomPrefabDict.ContainsKey(tempCom.DungRoomID))
            {
                BossRoomPrefabDict.Add(tempCom.DungRoomID, allKeyCode[i]);
                CanUseBossRoomPreList.Add(allKeyCode[i]);
            }
        }
    }

    protected void GetGeneralUnderRoomPreAssets()
    {
        // The dictionary keeps the first prefab per ID. The pool also takes later prefabs that
        // share an ID, as long as they are distinct objects, so a general under-room prefab can be
        // picked even when its ID is a duplicate.
        GeneralUnderRoomPreDict.Clear();
        CanUseGenUnderRoomPreList.Clear();

        DungeonRoom tempCom;
        for (int i = 0; i < DataPreLoad.GenUnderRoomGroup.Count; i++)
        {
            tempCom = DataPreLoad.GenUnderRoomGroup[i].GetComponent<DungeonRoom>();
            if (!GeneralUnderRoomPreDict.ContainsKey(tempCom.DungRoomID))
            {
                GeneralUnderRoomPreDict.Add(tempCom.DungRoomID, DataPreLoad.GenUnderRoomGroup[i]);
                CanUseGenUnderRoomPreList.Add(DataPreLoad.GenUnderRoomGroup[i]);
            }
            if (!CanUseGenUnderRoomPreList.Contains(DataPreLoad.GenUnderRoomGroup[i]))
            {
                CanUseGenUnderRoomPreList.Add(DataPreLoad.GenUnderRoomGroup[i]);
            }
        }
    }

    

    /// <summary>
    /// 设置主角放置的初始房
    /// </summary>
    protected virtual void SetOriginRoom()
    {
        // Spawns the origin room at RoomOriginTrans and registers it at grid (0,0). Every other
        // coordinate is relative to it.
        if (DataPreLoad.OriginRoomPre == null)
        {
            Debug.LogError("未找到该关卡的初始房 : " + CurLvName);
            return;
        }

        OriginDungRoom = DungRoomPool.Spawn(DataPreLoad.OriginRoomPre).gameObject
            .GetComponent<OriginDungRoom>();
        if (!OriginDungRoom)
        {
            Debug.Log("cant find : "+DataPreLoad.OriginRoomPre.gameObject.name);
        }
        OriginDungRoom.transform.position = RoomOriginTrans.position;

        int[] coordThisTime = new int[2] { 0, 0 };
        SetRoomCoordAndAddtoDict(coordThisTime, OriginDungRoom);
        // Link directions are computed after registration, so the grid already holds this room.
        OriginDungRoom.CheckCanLinkDirection();
    }

    /// <summary>
    /// 通过坐标位置信息得到处在这个坐标的房间信息
    /// </summary>
    /// <param name="coord"></param>
    /// <returns></returns>
    public DungeonRoom GetARoomByCoordinate(int[] coord)
    {
        // Returns null for an empty cell rather than throwing.
        string coordString = ConvertCoordToString(coord);
        if (!PlaceSituationDict.ContainsKey(coordString))
        {
            return null;
        }

        return PlaceSituationDict[coordString];
    }

    /// <summary>
    /// 检查指定的房间是否有能生成房间的空余空间
    /// </summary>
    /// <param name="baseRoom"></param>
    /// <returns></returns>
    public bool CheckHasSpaceAroundARoom(DungeonRoom baseRoom)
    {
        // Refreshes the room's linkable directions first, so the answer reflects rooms placed
        // since the last check.
        baseRoom.CheckCanLinkDirection();
        if (baseRoom.CurCanLinkIndexList.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 在指定房间的制定方向填放一个房间
    /// </summary>
    /// <param name="baseRoom"></param>
    /// <param name="newRoomPre"></param>
    /// <param name="directIndex"></param>
    /// <returns></returns>
    public virtual DungeonRoom PlaceRoomInDirOfBaseRoom(DungeonRoom baseRoom, GameObject newRoomPre, int directIndex)
    {
        // Spawns a room one cell away in the given direction, registers it, and opens a way on
        // both rooms. The new room's way faces back: placing up (0) opens down (1) on the new
        // room. The target cell is not checked here, so callers must pass a free direction.
        Vector3 posThisTime = baseRoom.transform.position;
        int currLinkVertIndex = 0;
        switch (directIndex)
        {
            case 0:
                posThisTime += Vector3.up * PerCellHeight;
                currLinkVertIndex = 1;
                roomCoordThisTime = baseRoom.Coord_Up;
                break;
            case 1:
                posThisTime += Vector3.down * PerCellHeight;
                currLinkVertIndex = 0;
                roomCoordThisTime = baseRoom.Coord_Down;

                break;
            case 2:
                posThisTime += Vector3.left * PerCellWidth;
                currLinkVertIndex = 3;
                roomCoordThisTime = baseRoom.Coord_Left;

                break;
            case 3:
                posThisTime += Vector3.right * PerCellWidth;
                currLinkVertIndex = 2;
                roomCoordThisTime = baseRoom.Coord_Right;
                break;
            default:
                break;
        }

        DungeonRoom genedRoom = DungRoomPool.Spawn(newRoomPre).gameObject.GetComponent<DungeonRoom>();
        genedRoom.transform.position = posThisTime;
        SetRoomCoordAndAddtoDict(roomCoordThisTime, genedRoom);
        BuildWayBtwRooms(baseRoom, directIndex, genedRoom, currLinkVertIndex);
        return genedRoom;
    }

    protected void BuildWayBtwRooms(DungeonRoom baseRoom, int baseRoomWayDir, DungeonRoom newRoom, int newRoomWayDir)
    {
        // Both rooms are opened before either is linked, so each side's link step sees the other
        // side already open.
        baseRoom.OpenTheWay(baseRoomWayDir);
        newRoom.OpenTheWay(newRoomWayDir);
        baseRoom.AssignLinkedNewArea(baseRoomWayDir);
        newRoom.AssignLinkedNewArea(newRoomWayDir);
    }

    protected DungeonRoom PlaceRoomInRandomDir(DungeonRoom baseRoom, GameObject newRoomPre, int limitedAroundRoomNum)
    {
        HasFindDirToPlace = false;
        // The neighbour limit is clamped to 1 to 3. A target cell has at most three neighbours
        // besides the base room.
        if (limitedAroundRoomNum <= 0)
        {
            limitedAroundRoomNum = 1;
        }
        if (limitedAroundRoomNum > 3)
        {
            limitedAroundRoomNum = 3;
        }

        baseRoom.CheckCanLinkDirection();
        List<int> usableLinkVertIndex = new List<int>();
        for (int i = 0; i < baseRoom.CurCanLinkIndexList.Count; i++)
        {
            usableLinkVertIndex.Add(baseRoom.CurCanLinkIndexList[i]);
        }

        if (usableLinkVertIndex.Count == 0)
        {
            HasFindDirToPlace = false;
            return null;
        }

        int selectedIndex;
        int checkLoopTime = 0;
        // Up to three attempts. Each attempt picks a random linkable direction and drops it if the
        // target cell already has more neighbours than the limit. The result may be null even when
        // directions remain.
        while (usableLinkVertIndex.Count > 0 && checkLoopTime < 3 && !HasFindDirToPlace)
        {
            checkLoopTime++;
            selectedIndex = Random.Range(0, usableLinkVertIndex.Count);
            int selectedDirIndex = usableLinkVertIndex[selectedIndex];

            // Example: with a limit of 1, a target cell already touching rooms above and to its
            // right counts 2 and is rejected.
            if(CheckRoomNumAroundRoom(baseRoom, selectedDirIndex) > limitedAroundRoomNum)
            {
                usableLinkVertIndex.Remove(selectedDirIndex);
            }
            else
            {
                SelectedDirIndexToPlace = selectedDirIndex;
                HasFindDirToPlace = true;
            }
            
        }
        if (HasFindDirToPlace)
        {
            return PlaceRoomInDirOfBaseRoom(baseRoom, newRoomPre, SelectedDirIndexToPlace);
        }
        return null;
    }

    protected DungeonRoom PlaceRoomByTwistBaseDir(DungeonRoom baseRoom, GameObject newRoomPre, int baseDirIndex, float twistValue, int limitedAroundRoomNum)
    {
        HasFindDirToPlace = false;
        if(limitedAroundRoomNum <= 0)
        {
            limitedAroundRoomNum = 1;
        }
        if(limitedAroundRoomNum > 3)
        {
            limitedAroundRoomNum = 3;
        }

        // Like PlaceRoomInRandomDir, but biased toward baseDirIndex. Each attempt keeps the base
        // direction when a random draw exceeds the adjusted twist value, and otherwise picks
        // another linkable direction.
        baseRoom.CheckCanLinkDirection();
        List<int> usableLinkVertIndex = new List<int>();
        for(int i = 0;i < baseRoom.CurCanLinkIndexList.Count; i++)
        {
            usableLinkVertIndex.Add(baseRoom.CurCanLinkIndexList[i]);
        }
        
        if(usableLinkVertIndex.Count == 0)
        {
            HasFindDirToPlace = false;
            return null;
        }

        // canTwist turns false once the base direction was unavailable or a pick was rejected.
        // Later attempts then only try directions other than the base one.
        bool canTwist = true;

        int selectedIndex;
        int checkLoopTime = 0;
        while(usableLinkVertIndex.Count > 0 && checkLoopTime < 3 && !HasFindDirToPlace)
        {
            checkLoopTime++;
            // The adjustment compounds across attempts. A twist of 0.8 becomes 0.65, then 0.575,
            // then 0.5375, so the chance of going straight grows each retry.
            twistValue = TwistValueAdjust(twistValue);
            int selectedDirIndex = 0;
            float chanceValue_01 = Random.Range(0, 1.0f);
            if(canTwist && chanceValue_01 > twistValue)
            {
                if (usableLinkVertIndex.Contains(baseDirIndex))
                {
                    selectedDirIndex = baseDirIndex;
                }
                else
                {
                    canTwist = false;
                    selectedDirIndex = usableLinkVertIndex[Random.Range(0, usableLinkVertIndex.Count)];
                }
            }
            else
            {
                // With the base direction removed and nothing else left, the base direction is
                // tried anyway. It then faces the neighbour limit like any other pick.
                if (usableLinkVertIndex.Contains(baseDirIndex))
                {
                    usableLinkVertIndex.Remove(baseDirIndex);
                }
                if (usableLinkVertIndex.Count > 0)
                {
                    selectedIndex = Random.Range(0, usableLinkVertIndex.Count);
                    selectedDirIndex = usableLinkVertIndex[selectedIndex];
                }
                else
                {
                    selectedDirIndex = baseDirIndex;
                }
            }

            if (CheckRoomNumAroundRoom(baseRoom, selectedDirIndex) > limitedAroundRoomNum)
            {
                usableLinkVertIndex.Remove(selectedDirIndex);
                canTwist = false;
            }
            else
            {
                SelectedDirIndexToPlace = selectedDirIndex;
                HasFindDirToPlace = true;
            }
        }
        if (HasFindDirToPlace)
        {
            return PlaceRoomInDirOfBaseRoom(baseRoom, newRoomPre, SelectedDirIndexToPlace);
        }
        return null;
    }

    /// <summary>
    /// 选择一个普通房间的prefab
    /// </summary>
    protected void SelectNormalRoomPrefab()
    {
        // Prefabs are drawn without replacement until the pool empties, then it is refilled from
        // the dictionary. A level with more rooms than prefabs therefore repeats a prefab only
        // after all have been used.
        if (CanUseNormalRoomPreList.Count == 0)
        {
            foreach (KeyValuePair<int, GameObject> item in NormalRoomPrefabDict)
            {
                CanUseNormalRoomPreList.Add(item.Value);
            }
        }
        // With no normal prefabs at all, DecidedRoomPreThisTime keeps its previous value.
        if (CanUseNormalRoomPreList.Count == 0)
        {
            return;
        }
        int index = Random.Range(0, CanUseNormalRoomPreList.Count);

        DecidedRoomPreThisTime = CanUseNormalRoomPreList[index];
        CanUseNormalRoomPreList.Remove(DecidedRoomPreThisTime);
    }

    /// <summary>
    /// 将计算扭曲概率的值进行修正和调整 ：当originV大于一个值之后，扭曲的概率会被降低
    /// </summary>
    /// <param name="originV"></param>
    /// <returns></returns>
    protected float TwistValueAdjust(float originV)
    {
        float resultV = originV;
        // Values of 0.5 and above are halved toward 0.5: 0.5 stays 0.5, 0.8 becomes 0.65, and 1.0
        // becomes 0.75. Values below 0.5 pass through, so 0.3 stays 0.3.
        if (originV >= 0.5f)
        {
            resultV = 0.5f * originV + 0.25f;
        }
        return resultV;
    }

    /// <summary>
    /// 将房间坐标信息转化为字符串
    /// </summary>
    /// <param name="coord"></param>
    /// <returns></returns>
    protected string ConvertCoordToString(int[] coord)
    {
        // Example: [-1, 2] becomes "-1,2". The comma keeps [1, 12] and [11, 2] distinct.
        return coord[0].ToString() + "," + coord[1].ToString();
    }

    /// <summary>
    /// 在对应的坐标信息处放置指定的房间并添加到已放置的房间列表中
    /// </summary>
    /// <param name="coord"></param>
    /// <param name="room"></param>
    protected void SetRoomCoordAndAddtoDict(int[] coord, DungeonRoom room)
    {
        string coordString = ConvertCoordToString(coord);
        // The room holds the caller's array, not a copy.
        room.Coordinate = coord;
        // A second room at an occupied cell only logs an error. The dictionary keeps the first
        // room, while the newcomer still gets the coordinate and joins PlacedUpperRoomsList.
        if (PlaceSituationDict.ContainsKey(coordString))
        {
            Debug.LogError("already contains : " + coordString + " | " + room.name);
        }
        else
        {
            PlaceSituationDict.Add(coordString, room);
        }
        PlacedUpperRoomsList.Add(room);

        // Neighbour coordinates are computed last, after Coordinate is set.
        room.GetAroundCoordinate();
    }

    /// <summary>
    /// 把默认数据表中的房间替换为指定的房间，主要用于替换boss房以及商店房
    /// </summary>
    /// <param name="oriRoom"></param>
    /// <param name="newRoom"></param>
    protected void ReplaceRoomInTheDict(DungeonRoom oriRoom, DungeonRoom newRoom)
    {
        string coordString = ConvertCoordToString(oriRoom.Coordinate);
        // The new room takes over the old room's dictionary key and list slot, so placement order
        // is preserved.
        PlaceSituationDict[coordString] = newRoom;

        //去掉已经放置的列表中的房间
        for (int i = 0; i < PlacedUpperRoomsList.Count; i++)
        {
            if (PlacedUpperRoomsList[i] == oriRoom)
            {
                PlacedUpperRoomsList[i] = newRoom;
                break;
            }
        }

        // Both rooms then share one coordinate array, because array assignment copies the
        // reference.
        newRoom.Coordinate = oriRoom.Coordinate;
        newRoom.GetAroundCoordinate();
    }

    /// <summary>
    /// 判断指定坐标处有没有房间
    /// </summary>
    /// <param name="coordinate"></param>
    /// <returns></returns>
    public bool IfTheCoordHasARoom(int[] coordinate)
    {
        bool result = false;
        string coordString = ConvertCoordToString(coordinate);
        // Occupancy is a dictionary key check, so only rooms registered through
        // SetRoomCoordAndAddtoDict or ReplaceRoomInTheDict count.
        if (PlaceSituationDict.ContainsKey(coordString))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// 检查某个方向的房间的四周有多少个房间
    /// </summary>
    /// <param name="baseRoom"></param>
    /// <param name="dirIndex"></param>
    /// <returns></returns>
    protected int CheckRoomNumAroundRoom(DungeonRoom baseRoom, int dirIndex)
    {
        int aroundRoomNum = 0;
        // Counts occupied cells around the target cell in the given direction, leaving out the
        // side facing back to the base room, so the result is 0 to 3.
        int[] coord = new int[2];
        switch (dirIndex)
        {
            case 0:
                coord = baseRoom.Coord_Up;
                break;
            case 1:
                coord = baseRoom.Coord_Down;
                break;
            case 2:
                coord = baseRoom.Coord_Left;
                break;
            case 3:
                coord = baseRoom.Coord_Right;
                break;
        }

        // The second coordinate grows upward and the first grows to the right.
        int[] upCoord = new int[] { coord[0], coord[1] + 1 };
        int[] downCoord = new int[] { coord[0], coord[1] - 1 };
        int[] leftCoord = new int[] { coord[0] - 1, coord[1] };
        int[] rightCoord = new int[] { coord[0] + 1, coord[1] };
        // Example: for direction 3 with a target at (x+1, y), the cells checked are (x+1, y+1),
        // (x+1, y-1) and (x+2, y).
        switch (dirIndex)
        {
            //当前房间上方有房间
            case 0:
                if (IfTheCoordHasARoom(upCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(leftCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(rightCoord))
                {
                    aroundRoomNum += 1;
                }
                break;

            //当前房间下方有房间
            case 1:
                if (IfTheCoordHasARoom(downCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(leftCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(rightCoord))
                {
                    aroundRoomNum += 1;
                }
                break;

            //当前房间左侧有房间
            case 2:
                if (IfTheCoordHasARoom(upCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(downCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(leftCoord))
                {
                    aroundRoomNum += 1;
                }
                break;

            //当前房间右侧有房间
            case 3:
                if (IfTheCoordHasARoom(upCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(downCoord))
                {
                    aroundRoomNum += 1;
                }
                if (IfTheCoordHasARoom(rightCoord))
                {
                    aroundRoomNum += 1;
                }
                break;
        }
        return aroundRoomNum;
    }

    protected bool CheckIfBlankInDirOfARoom(DungeonRoom baseRoom, int dirIndex, int targetCheckNum)
    {
        int thisNum = 0;
        int[] baseRoomCoord = baseRoom.Coordinate;
        int[] thisCheckCoord = new int[2];
        // Walks targetCheckNum cells in a straight line starting at the adjacent cell and returns
        // true only if all are empty. The count is raised to at least 1.
        if (targetCheckNum < 1)
        {
            targetCheckNum = 1;
        }
        List<int[]> toCheckCoordLis = new List<int[]> ();
        // Example: direction 2 with a count of 3 checks the left neighbour and the two cells
        // beyond it.
        switch (dirIndex)
        {
            //房间基于上方来检查
            case 0:
                for (int i = 0; i < targetCheckNum; i++)
                {
                    thisCheckCoord = new int[2] { baseRoom.Coord_Up[0], baseRoom.Coord_Up[1] + i };
                    toCheckCoordLis.Add(thisCheckCoord);
                }
                break;
            //房间基于下方来检查
            case 1:
                for (int i = 0; i < targetCheckNum; i++)
                {
                    thisCheckCoord = new int[2] { baseRoom.Coord_Down[0], baseRoom.Coord_Down[1] - i };
                    toCheckCoordLis.Add(thisCheckCoord);
                }
                break;

            //房间基于左侧方来检查
            case 2:
                for (int i = 0; i < targetCheckNum; i++)
                {
                    thisCheckCoord = new int[2] { baseRoom.Coord_Left[0] - i, baseRoom.Coord_Left[1] };
                    toCheckCoordLis.Add(thisCheckCoord);
                }
                break;

            //房间基于右侧方来检查
            case 3:
                for (int i = 0; i < targetCheckNum; i++)
                {
                    thisCheckCoord = new int[2] { baseRoom.Coord_Right[0] + i, baseRoom.Coord_Right[1] };
                    toCheckCoordLis.Add(thisCheckCoord);
                }
                break;

            default:
                break;
        }

        // The first occupied cell ends the scan, since one hit is enough to return false.
        for (int i = 0; i < toCheckCoordLis.Count; i++)
        {
            if (IfTheCoordHasARoom(toCheckCoordLis[i]))
            {
                thisNum++;
                break;
            }
        }

        if (thisNum == 0)
        {
            return true;
        }
        return false; ;
    }


    #endregion

    #region 主路径生成函数
    /// <summary>
    /// 放置主路径上的DungeonRoom
    /// </summary>
    /// <param name="targetPathLength"></param>
    public void MakeMainPath1(int targetPathLength, float twistValue)
    {
        if (OriginDungRoom == null)
        {
            return;
        }

        // Paths shorter than six are raised to six.
        if (targetPathLength < 6)
        {
            targetPathLength = 6;
        }

        DungeonRoom lastRoom = OriginDungRoom;
        // The first room goes in a random direction from the origin without neighbour checks. That
        // direction then becomes the bias for the rest of the path.
        int startDirIndex = Random.Range(0, 4);
        int loopTime = 0;
        MainPath1RoomList.Clear();
        TotalNormalRoomList.Clear();
        
        //放置第一个房间
        SelectNormalRoomPrefab();
        // The origin's free directions are not checked, so this relies on the origin being alone
        // on the grid.
        DungeonRoom newRoom = PlaceRoomInDirOfBaseRoom(lastRoom, DecidedRoomPreThisTime, startDirIndex);
        newRoom.PathCostToOriginRoom = 1;
        MainPath1RoomList.Add(newRoom);
        TotalNormalRoomList.Add(newRoom);
        lastRoom = newRoom;

        //放置主路径上剩余的房间
        for(; loopTime < targetPathLength - 2; loopTime++)
        {
            SelectNormalRoomPrefab();
            DungeonRoom newRoom2 = PlaceRoomByTwistBaseDir(lastRoom, DecidedRoomPreThisTime,
                startDirIndex, twistValue, 1);
            
            if (newRoom2)
            {
                // Distance from the origin counts steps along the path: the first room is 1, the
                // next 2, and so on.
                newRoom2.PathCostToOriginRoom = lastRoom.PathCostToOriginRoom + 1;
                MainPath1RoomList.Add(newRoom2);
                TotalNormalRoomList.Add(newRoom2);
                lastRoom = newRoom2;
            }
        }

        // The boss room hangs off the last room actually placed, and the merchant room is placed
        // next.
        PlaceBossRoom(lastRoom);

        //放置商店房间
        PlaceMerchantRoom();
    }

    /// <summary>
    /// 放置BossRoom
    /// </summary>
    /// <param name="baseRoom"></param>
    protected void PlaceBossRoom(DungeonRoom baseRoom)
    {
        CurBossRoom = null;
        NRoomLinkedBossRoom = baseRoom;
        // A random unused boss prefab is consumed. The list must be non-empty or Random.Range
        // gives 0 and indexing throws.
        GameObject toUseBossRoomPre = CanUseBossRoomPreList[Random.Range(0, CanUseBossRoomPreList.Count)];
        CanUseBossRoomPreList.Remove(toUseBossRoomPre);

        int selectedDirIndex = 0; 
        // The direction comes from the base room's cached linkable list, which
        // CheckCanLinkDirection fills.
        selectedDirIndex = NRoomLinkedBossRoom.CurCanLinkIndexList[
            Random.Range(0, NRoomLinkedBossRoom.CurCanLinkIndexList.Count)];
        if (toUseBossRoomPre)
        {
            Vector3 pos = baseRoom.transform.position;
            switch (selectedDirIndex)
            {
                case 0:
                    pos += Vector3.up * PerCellHeight;
                    roomCoordThisTime = baseRoom.Coord_Up;
                    break;
                case 1:
                    pos += Vector3.down * PerCellHeight;
                    roomCoordThisTime = baseRoom.Coord_Down;
                    break;
                case 2:
                    pos += Vector3.left * PerCellWidth;
                    roomCoordThisTime = baseRoom.Coord_Left;
                    break;
                case 3:
                    pos += Vector3.right * PerCellWidth;
                    roomCoordThisTime = baseRoom.Coord_Right;
                    break;
            }
            CurBossRoom = DungRoomPool.Spawn(toUseBossRoomPre).gameObject.GetComponent<BasicBossRoom>();
            CurBossRoom.transform.position = pos;
            SetRoomCoordAndAddtoDict(roomCoordThisTime, CurBossRoom);
            // No way is opened to the boss room. The entry room gets a boss portal in that
            // direction instead.
            NRoomLinkedBossRoom.PlaceBossRoomPortal(selectedDirIndex);
        }
    }

    /// <summary>
    /// 放置商店房
    /// </summary>
    protected void PlaceMerchantRoom()
    {
        List<DungeonRoom> standbyRoomList = new List<DungeonRoom>();
        int checkNum = TotalNormalRoomList.Count;
        // Candidates are the first half of the normal rooms, which on a fresh level are the
        // main-path rooms nearest the origin. Seven rooms give (int)3.5, so indices 0 to 2.
        checkNum = (int)(TotalNormalRoomList.Count * 0.5f);
        for(int i = 0; i < checkNum; i++)
        {
            if(checkNum <= TotalNormalRoomList.Count)
            {
                standbyRoomList.Add(TotalNormalRoomList[i]);
            }
        }
        SelectStartRoomForLength(standbyRoomList, 1);
        // If no early room has a free adjacent cell, every normal room is tried.
        if (!tempStartRoom)
        {
            standbyRoomList.Clear();
            for(int i = 0; i < TotalNormalRoomList.Count; i++)
            {
                standbyRoomList.Add(TotalNormalRoomList[i]);
            }
            SelectStartRoomForLength(standbyRoomList, 1);
        }
        if (tempStartRoom)
        {
            DungeonRoom genedRoom = PlaceRoomInDirOfBaseRoom(tempStartRoom, DataPreLoad.MerchantRoomPre, tempStartDirIndex);
            TheMerchantRoom = genedRoom.GetComponent<MerchantRoom>();
            // The merchant room joins MainPath1RoomList but not TotalNormalRoomList.
            MainPath1RoomList.Add(TheMerchantRoom);
        }
        // The shop's goods panel is told the level changed, whether or not a merchant room was
        // placed.
        LootManager.LootMngIns.LootInfoMng.GoodsSellPanelScript.OnLvChange();
    }

    /// <summary>
    /// 从给定的房间列表中挑选一个起始放置点，该放置点需要在朝向有所属朝向的空房间，以方便在商店处执行挑选
    /// </summary>
    /// <param name="checkLength"></param>
    /// <returns></returns>
    protected void SelectStartRoomForLength(List<DungeonRoom> standbyRoomList, int checkLength)
    {
        // Tries rooms in random order, and each of a room's linkable directions in random order,
        // until one has a free straight run. The result goes to tempStartRoom and
        // tempStartDirIndex, and tempStartRoom stays null when nothing fits.
        tempStartRoom = null;
        tempStartDirIndex = 0;
        bool hasFindThePlace = false;
        List<DungeonRoom> usableRoomList = new List<DungeonRoom>();
        List<int> usabelDir = new List<int>();
        for (int i = 0; i < standbyRoomList.Count; i++)
        {
            usableRoomList.Add(standbyRoomList[i]);
        }


        while (!hasFindThePlace && usableRoomList.Count > 0)
        {
            DungeonRoom tempRoom = usableRoomList[Random.Range(0, usableRoomList.Count)];
            usableRoomList.Remove(tempRoom);
            usabelDir.Clear();
            for (int i = 0; i < tempRoom.CurCanLinkIndexList.Count; i++)
            {
                usabelDir.Add(tempRoom.CurCanLinkIndexList[i]);
            }

            while (!hasFindThePlace && usabelDir.Count > 0)
            {
                int tempDirIndex = usabelDir[Random.Range(0, usabelDir.Count)];
                // The run length is checkLength minus the room's path cost, raised to at least 1.
                // With checkLength 1 every room checks only its adjacent cell.
                int forLength = checkLength - tempRoom.PathCostToOriginRoom;
                if (forLength < 1)
                {
                    forLength = 1;
                }
                if (CheckIfBlankInDirOfARoom(tempRoom, tempDirIndex, forLength))
                {
                    hasFindThePlace = true;
                    tempStartRoom = tempRoom;
                    tempStartDirIndex = tempDirIndex;
                }
                usabelDir.Remove(tempDirIndex);
            }
        }
    }

    /// <summary>
    /// 根据总房间的值，不断的往剆随机位置增加新的房间
    /// </summary>
    protected void AddExtraNormalRoom()
    {
        // Adds rooms until the target is reached, or until the attempts run out. Each iteration
        // uses one attempt even when no spot is found, so the level can end short of the target.
        if (TotalNormalRoomList.Count >= NormalRoomTargetNum)
        {
            return;
        }
        int extraNum = NormalRoomTargetNum - TotalNormalRoomList.Count;

        bool canContinue = true;
        List<DungeonRoom> standbyRoomList = new List<DungeonRoom>();
        while (canContinue)
        {
            standbyRoomList.Clear();
            // Before any extras exist, all normal rooms are candidates. Afterwards extras are used
            // 60% of the time, which favours extending branches.
            if(ExtraNormalRoomList.Count == 0)
            {
                for (int i = 0; i < TotalNormalRoomList.Count; i++)
                {
                    standbyRoomList.Add(TotalNormalRoomList[i]);
                }
            }
            else if(Random.Range(0,1.0f) < 0.6f)
            {
                for (int i = 0; i < ExtraNormalRoomList.Count; i++)
                {
                    standbyRoomList.Add(ExtraNormalRoomList[i]);
                }
            }
            else
            {
                for (int i = 0; i < TotalNormalRoomList.Count; i++)
                {
                    standbyRoomList.Add(TotalNormalRoomList[i]);
                }
            }

            // The merchant room can grow branches. The boss-entry room is always excluded, so
            // nothing but the boss portal grows from it.
            if (TheMerchantRoom && !standbyRoomList.Contains(TheMerchantRoom))
            {
                standbyRoomList.Add(TheMerchantRoom);
            }
            if (NRoomLinkedBossRoom && standbyRoomList.Contains(NRoomLinkedBossRoom))
            {
                standbyRoomList.Remove(NRoomLinkedBossRoom);
            }
            SelectStartRoomForLength(standbyRoomList, 1);
            if (tempStartRoom)
            {
                SelectNormalRoomPrefab();
                DungeonRoom genedRoom = PlaceRoomInDirOfBaseRoom(tempStartRoom, DecidedRoomPreThisTime, tempStartDirIndex);
                ExtraNormalRoomList.Add(genedRoom);
                TotalNormalRoomList.Add(genedRoom);
            }
            // The attempt count drops whether or not a room was placed.
            extraNum -= 1;
            canContinue = extraNum > 0;
        }
    }

    /// <summary>
    /// 将地图中散点状的路联通起来（增加地图的路）
    /// </summary>
    protected void AddExtraWay()
    {
        // Only extra (branch) rooms start new links. At most two links are added, and each
        // candidate room is tried once.
        List<DungeonRoom> standbyRoomList = new List<DungeonRoom>();
        for (int i = 0; i < ExtraNormalRoomList.Count; i++)
        {
            standbyRoomList.Add(ExtraNormalRoomList[i]);
        }

        int addedWayNum = 0;
        DungeonRoom tempRoom;
        List<int> usableUnlinkedDir = new List<int>();
        while (addedWayNum < 2 && standbyRoomList.Count > 0)
        {
            tempRoom = standbyRoomList[Random.Range(0, standbyRoomList.Count)];
            standbyRoomList.Remove(tempRoom);
            usableUnlinkedDir = tempRoom.FindAroundUnLinkedDir();
            if (usableUnlinkedDir.Count > 0)
            {
                DungeonRoom targetRoom;
                int[] coord = new int[0];
                int dir = 0;
                bool linkBreak = false;
                while(!linkBreak && usableUnlinkedDir.Count > 0)
                {
                    int index = usableUnlinkedDir[Random.Range(0, usableUnlinkedDir.Count)];
                    usableUnlinkedDir.Remove(index);
                    switch (index)
                    {
                        case 0:
                            coord = tempRoom.Coord_Up;
                            dir = 1;
                            break;
                        case 1:
                            coord = tempRoom.Coord_Down;
                            dir = 0;
                            break;
                        case 2:
                            coord = tempRoom.Coord_Left;
                            dir = 3;
                            break;
                        case 3:
                            coord = tempRoom.Coord_Right;
                            dir = 2;
                            break;
                    }
                    targetRoom = GetARoomByCoordinate(coord);
                    float chanceValue = Random.Range(0, 1.0f);
                    bool checkResult = true;
                    // In 65% of tries the neighbour must itself be a branch room. Otherwise any
                    // neighbour qualifies, but the boss, origin and boss-entry rooms are always
                    // refused.
                    if (chanceValue < 0.65f)
                    {
                        checkResult = ExtraNormalRoomList.Contains(targetRoom);
                    }
                    else
                    {
                        checkResult = true;
                    }
                    if (targetRoom == CurBossRoom)
                    {
                        checkResult = false;
                    }
                    if(targetRoom == OriginDungRoom)
                    {
                        checkResult = false;
                    }
                    if(targetRoom == NRoomLinkedBossRoom)
                    {
                        checkResult = false;
                    }

                    if (checkResult)
                    {
                        // One successful link ends the search for this room, so each room adds at
                        // most one link.
                        BuildWayBtwRooms(tempRoom, index, targetRoom, dir);
                        addedWayNum++;
                        linkBreak = true;
                    }
                }
            }
        }
    }
    #endregion
    #region 放置UnderRoom相关
    
    protected void PlaceAllUnderRooms()
    {
        // Level-specific rooms are placed first, then general ones. Both loops run _curLvSpecURNum
        // times; its final value is assigned by Random.Range(2,4), which returns 2 or 3 because
        // the integer upper bound is exclusive.
        _curLvSpecURNum = CurLvProp.LvSpecURNum + LevelAdjuster.LvSpecURNumParam;
        if(CurLvProp.GeneralURNum > CanUseGenUnderRoomPreList.Count)
        {
            _curLvSpecURNum = CanUseGenUnderRoomPreList.Count;
        }_curLvSpecURNum = Random.Range(2,4);

        for (int i = 0; i < _curLvSpecURNum; i++)
        {
            if (CanUseLvSpecUnderRoomPreList.Count == 0)
            {
                break;
            }
            int selectIndex = Random.Range(0, CanUseLvSpecUnderRoomPreList.Count);
            GameObject prefab = CanUseLvSpecUnderRoomPreList[selectIndex];
            if (prefab)
            {
                CanUseLvSpecUnderRoomPreList.Remove(prefab);
                PlaceUnderRoom(prefab);
            }
        }

        List<GameObject> cachedObj = new List<GameObject>();
        for (int i = 0; i < _curLvSpecURNum; i++)
        {
            if (CanUseGenUnderRoomPreList.Count == 0)
            {
                break;
            }
            int selectIndex = Random.Range(0, CanUseGenUnderRoomPreList.Count);
            GameObject prefab = CanUseGenUnderRoomPreList[selectIndex];
            if (prefab)
            {
                CanUseGenUnderRoomPreList.Remove(prefab);
                // Prefabs marked as reappearable are set aside, even though they are removed here,
                // and added back to the pool after the loop, so they stay available to later
                // levels.
                if (prefab.GetComponent<UnderRoom>().CanAppearAgainAmongLv && !cachedObj.Contains(prefab))
                {
                    cachedObj.Add(prefab);
                }
                PlaceUnderRoom(prefab);
            }
        }
        //注，上一个循环等于是把生成过的普通型UnderRoom从待生成列表里面移除了，但有几个Pre是可以再生成的
        //在下面的循环中，把允许再重新生成的Pre重新放回生成列表里面
        //缺点：允许再生成的普通型UnderRoom在生成列表的的最后（要实现无规则的话，再考虑如何插入）
        for (int i = 0; i < cachedObj.Count; i++)
        {
            CanUseGenUnderRoomPreList.Add(cachedObj[i]);
        }
    }

    /// <summary>
    /// 放置UnderRoom
    /// </summary>
    /// <param name="roomPrefab"></param>
    protected void PlaceUnderRoom(GameObject roomPrefab)
    {
        // Under rooms are laid out on their own grid, three per row, counted from the anchor.
        // Example with 60-unit cells: the 1st goes at offset (0,0), the 3rd at (120,0) and the 4th
        // at (0,-60).
        UnderRoom genedRoom = DungRoomPool.Spawn(roomPrefab).gameObject.GetComponent<UnderRoom>();
        genedRoom.transform.position = UnderRoomOriginAnchor.position;

        PlacedUnderRoomList.Add(genedRoom);
        int rawIndex = 0;
        int rowIndex = 0;
        // The count includes the room just added, so it is 1-based. A remainder of 0 means the
        // room fills the last column of the previous row.
        int nowRawNum = PlacedUnderRoomList.Count / URoomMaxNumInARaw;
        int leftNum = PlacedUnderRoomList.Count % URoomMaxNumInARaw;
        if (leftNum == 0)
        {
            if (nowRawNum >= 1)
            {
                rawIndex = nowRawNum - 1;
            }
        }
        else
        {
            rawIndex = nowRawNum;
        }
        if (PlacedUnderRoomList.Count > 0 && leftNum == 0)
        {
            rowIndex = URoomMaxNumInARaw;
        }
        else
        {
            rowIndex = leftNum;
        }
        Vector3 newPos = UnderRoomOriginAnchor.position + new Vector3((rowIndex - 1) * URoomCellLength, -rawIndex * URoomCellLength, 0);
        genedRoom.transform.position = newPos;
    }

    /// <summary>
    /// 将UnderRoom和已生成的大厅房间进行连接
    /// </summary>
    protected void LinkUnderRoomWithUpperRoom()
    {
        List<DungeonRoom> standbyRoomList = new List<DungeonRoom>();
        // The first fifth of the normal rooms, rounded, is skipped, along with the boss-entry
        // room. With 10 rooms the candidates start at index 2.
        for (int i = Mathf.RoundToInt(TotalNormalRoomList.Count * 0.2f); i < TotalNormalRoomList.Count; i++)
        {
            if(TotalNormalRoomList[i] != NRoomLinkedBossRoom)
            {
                standbyRoomList.Add(TotalNormalRoomList[i]);
            }
        }
        // If there are too few candidates for one room each, every normal room becomes a candidate
        // again, including the early rooms and the boss-entry room.
        if(standbyRoomList.Count < PlacedUnderRoomList.Count)
        {
            standbyRoomList.Clear();
            for (int i = 0;i < TotalNormalRoomList.Count;i++)
            {
                standbyRoomList.Add(TotalNormalRoomList[i]);
            }
        }

        BeLinkedNormalRooms.Clear();
        for (int i = 0; i < PlacedUnderRoomList.Count; i++)
        {
            DungeonRoom linkedRoom;
            if (standbyRoomList.Count > 0)
            {
                linkedRoom = standbyRoomList[Random.Range(0, standbyRoomList.Count)];
                // Only under rooms that have a portal are linked. Each linked upper room is
                // removed from the candidates, so no upper room gets two under rooms here.
                if (PlacedUnderRoomList[i].URPortal)
                {
                    linkedRoom.AssignMyURPortal(PlacedUnderRoomList[i]);
                    PlacedUnderRoomList[i].URPortal.BuildLinkWithRelativeRoom(linkedRoom);
                    standbyRoomList.Remove(linkedRoom);
                    BeLinkedNormalRooms.Add(linkedRoom);
                }
            }
        }
    }

    #endregion

    #region 房间扩展操作功能函数
    /// <summary>
    /// 返回一个已放置房间和它的路相反的方向
    /// </summary>
    /// <param name="towardIndex"></param>
    /// <returns></returns>
    public int GetTheOppositeTowardIndex(int towardIndex)
    {
        // Maps 0↔1 and 2↔3. Any other value returns 0.
        int oppositeTowardIndex = 0;
        switch (towardIndex)
        {
            case 0:
                oppositeTowardIndex = 1;
                break;
            case 1:
                oppositeTowardIndex = 0;        
                break;
            case 2:
                oppositeTowardIndex = 3;
                break;
            case 3:
                oppositeTowardIndex = 2;
                break;
        }
        return oppositeTowardIndex;
    }

    /// <summary>
    /// 将指定房间的prefab用另一个prefab替换掉
    /// </summary>
    /// <param name="oriRoom"></param>
    /// <param name="newRoomPre"></param>
    public DungeonRoom ReplaceRoomWithAnother(DungeonRoom oriRoom, GameObject newRoomPre)
    {
        //记录旧的房间的位置
        Vector3 oriPos = oriRoom.transform.position;
        //把旧的房间放置到对象池中
        DungRoomPool.Despawn(oriRoom.transform);
        // The despawned room is moved under UnUseRoomTrans when that is set, and keeps its state
        // so its open directions can be copied below.
        if (UnUseRoomTrans)
        {
            oriRoom.transform.SetParent(UnUseRoomTrans);
            oriRoom.transform.localPosition = Vector3.zero;
        }

        //把新的房间放到旧的房间的位置上
        DungeonRoom newRoom = DungRoomPool.Spawn(newRoomPre).GetComponent<DungeonRoom>();
        newRoom.transform.position = oriPos;
        // Dictionary and list entries are swapped first, so the new room has its coordinate and
        // neighbour coordinates before its ways are reopened.
        ReplaceRoomInTheDict(oriRoom, newRoom);
        //让新的房间获取旧的房间打开的所有的路
        for (int i = 0; i < oriRoom.CurOpenedLinkIndex.Count; i++)
        {
            // Every way the old room had is reopened on the new room, and the neighbour on that
            // side is linked back in the opposite direction.
            newRoom.OpenTheWay(oriRoom.CurOpenedLinkIndex[i]);
            //新的房间的位置上的房间还要对旧的房间的位置上开路
            newRoom.GetRoomByLinkToward(oriRoom.CurOpenedLinkIndex[i]).AssignLinkedNewArea(GetTheOppositeTowardIndex(oriRoom.CurOpenedLinkIndex[i]));
            newRoom.AssignLinkedNewArea(oriRoom.CurOpenedLinkIndex[i]);
        }

        // The new room is initialised only after its ways exist.
        newRoom.InitRoomData();
        return newRoom;
    }

    /// <summary>
    /// 将指定的bossRoom替换掉
    /// </summary>
    /// <param name="newBossRoomPre"></param>
    public void ReplaceBossRoomWithAssigned(GameObject newBossRoomPre)
    {
        // Without a current boss room nothing is replaced. Otherwise the new room takes the old
        // one's grid slot, position and ways.
        if (CurBossRoom)
        {
            CurBossRoom = ReplaceRoomWithAnother(CurBossRoom, newBossRoomPre).GetComponent<BasicBossRoom>();
        }
    }
    #endregion

    #region 整体生成地牢销毁逻辑部分
    /// <summary>
    /// 销毁所有已放置的房间，进行垃圾清理
    /// </summary>
    public void DestroyAllDungeonObj()
    {
        RefreshDungeonData();
        RefreshGameplayData();
        // Room state is cleared first, then every pooled object is despawned and both pools are
        // destroyed by name.
        if (DungRoomPool)
        {
            DungRoomPool.DespawnAll();
            PoolManager.Pools.Destroy(DungRoomPool.poolName);
        }

        if (RoomComponentPool)
        {
            RoomComponentPool.DespawnAll();
            PoolManager.Pools.Destroy(RoomComponentPool.poolName);
        }
    }
    #endregion

    #region 生成后 各个已放置的房间初始化相关方法
    public void InitAllRoomData()
    {
        // Initialises every grid room, then the boss room again, then all under rooms. Under rooms
        // are not on the grid, so they need their own pass.
        for (int i = 0; i < PlacedUpperRoomsList.Count; i++)
        {
            PlacedUpperRoomsList[i].InitRoomData();
        }

        if (CurBossRoom)
        {
            CurBossRoom.InitRoomData();
        }

        for (int i = 0; i < PlacedUnderRoomList.Count; i++)
        {
            PlacedUnderRoomList[i].InitRoomData();
        }
    }

    public void RecordDiscoveredRoom(DungeonRoom room)
    {
        // Adding a room twice is ignored, so the list holds each discovered room once.
        if (!HasDiscoveredRoomList.Contains(room))
        {
            HasDiscoveredRoomList.Add(room);
        }
    }

    public void ToggleAllRoomTPM(bool toggle)
    {
        for (int i = 0; i < PlacedUpperRoomsList.Count; i++)
        {
            PlacedUpperRoomsList[i].ToggleMyRoomTPM(toggle);
        }
    }

    public void ToggleAllDiscoveredRoomTPM(bool toggle)
    {
        for (int i = 0; i < HasDiscoveredRoomList.Count; i++)
        {
            HasDiscoveredRoomList[i].ToggleMyRoomTPM(toggle);
        }
    }

    public void AssignTransferAsArrived(int[] sortIndex)
    {
        //先迭代所有已经找到的房间，找到对应索引的房间，给他的传送门认可等待状态
        for (int i = 0; i < HasDiscoveredRoomList.Count; i++)
        {
            // SortIndex is compared with ==, which for arrays means the same array object, so the
            // caller must pass the room's own array.
            if (HasDiscoveredRoomList[i].SortIndex == sortIndex)
            {
                HasDiscoveredRoomList[i].MyTPM.Approaching();
            }
            else
            {
                if (HasDiscoveredRoomList[i].MyTPM)
                {
                    HasDiscoveredRoomList[i].MyTPM.ReturnIdleState();
                }
            }
        }
        //然后除了对应的房间外，其它所有房间的传送门状态回归到普通的开启状态（可以传送）

        ToggleAllTransferActionPermit(false);
    }

    /// <summary>
    /// Sets the interaction permission of every grid room's teleport marker, passing this
    /// generator's GameObject as the requester.
    /// </summary>
    public void ToggleAllTransferActionPermit(bool toggle)
    {
        for (int i = 0; i < PlacedUpperRoomsList.Count; i++)
        {
            if (PlacedUpperRoomsList[i].MyTPM)
            {
                PlacedUpperRoomsList[i].MyTPM.ToggleInteractPermit(toggle, gameObject);
            }
        }
    }
    #endregion

    #region 游戏进行中数据变化情况

    public void OnPlayerClearARoom(DungeonRoom room)
    {
        // The total counts every class, while the per-class counters cover only normal, under and
        // boss rooms. The wave level is not recomputed here.
        PlayerHasClearedRoomNum++;
        switch (room.RoomClass)
        {
            case DungeonRoom.ClassOfRoom.Normal:
                PlayerHasClearedNormalRoomNum++;
                break;
            
            case DungeonRoom.ClassOfRoom.UnderRoom:
                PlayerHasClearedUnderRoomNum++;
                break;
            
            case DungeonRoom.ClassOfRoom.BossRoom:
                PlayerHasClearedBossRoomNum++;
                break;
        }
    }

    //玩家正常在探索过程中的怪物波次更新
    public void UpdateEnemyWaveLvByClearRoomNum()
    {
        // The checks run in ascending order, so the highest threshold reached wins. With 5 rooms
        // cleared the level is Lv2, and with 7 it is Lv3.
        if(PlayerHasClearedRoomNum < ClearRoomNumForWaveLv2)
        {
            CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1;
        }
        if (PlayerHasClearedRoomNum >= ClearRoomNumForWaveLv2)
        {
            CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv2;
        }

        if (PlayerHasClearedRoomNum >= ClearRoomNumForWaveLv3)
        {
            CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv3;
        }

        if (PlayerHasClearedRoomNum >= ClearRoomNumForWaveLv4)
        {
            CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv4;
        }

    }

    /// <summary>
    /// 直接将怪物的波次指定为某个等级（生成地牢的时候用）
    /// </summary>
    /// <param name="targetLv"></param>
    protected void UpdateEnemyWaveLvByClearRoomNum(RoomActions.SpawnSpecificWaveEnemy.LevelOfWave targetLv)
    {
        // Sets the clear counter to the chosen wave's threshold, so later
        // UpdateEnemyWaveLvByClearRoomNum calls start from that wave instead of falling back to
        // Lv1.
        switch (targetLv)
        {
            case RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1:
                PlayerHasClearedRoomNum = 0;
                CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1;
                break;
            case RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv2:
                PlayerHasClearedRoomNum = ClearRoomNumForWaveLv2;
                CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv2;
                break;
            case RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv3:
                PlayerHasClearedRoomNum = ClearRoomNumForWaveLv3;
                CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv3;
                break;
            case RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv4:
                PlayerHasClearedRoomNum = ClearRoomNumForWaveLv4;
                CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv4;
                break;

            default:
                PlayerHasClearedRoomNum = 0;
                CurEnemyWaveLevel = RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1;
                break;
        }
    }


    #endregion

    #region 地牢敌人生成相关

    protected void UpdateEnemyJobIDByCurLv()
    {
        // EnemyData pools are indexed from zero, so the first level reads row 0. Each list is
        // copied, so later changes here leave EnemyData untouched.
        int levelIndex = CurLevelIndex - 1;
        CurLvLightMeleeEneIDList.Clear();
        for (int i = 0; i < EnemyData.LightMeleeEnemyIDList[levelIndex].Count; i++)
        {
            CurLvLightMeleeEneIDList.Add(EnemyData.LightMeleeEnemyIDList[levelIndex][i]);
        }

        CurLvHeavyMeleeEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.HeavyMeleeEnemyIDList[levelIndex].Count; i++)
        {
            CurLvHeavyMeleeEnemyIDList.Add(EnemyData.HeavyMeleeEnemyIDList[levelIndex][i]);
        }

        CurLvLightRangeEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.LightRangeEnemyIDList[levelIndex].Count; i++)
        {
            CurLvLightRangeEnemyIDList.Add(EnemyData.LightRangeEnemyIDList[levelIndex][i]);
        }

        CurLvHeavyRangeEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.HeavyRangeEnemyIDList[levelIndex].Count; i++)
        {
            CurLvHeavyRangeEnemyIDList.Add(EnemyData.HeavyRangeEnemyIDList[levelIndex][i]);
        }

        CurLvTankEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.TankEnemyIDList[levelIndex].Count; i++)
        {
            CurLvTankEnemyIDList.Add(EnemyData.TankEnemyIDList[levelIndex][i]);
        }

        CurLvFireSupEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.FireSupEnemyIDList[levelIndex].Count; i++)
        {
            CurLvFireSupEnemyIDList.Add(EnemyData.FireSupEnemyIDList[levelIndex][i]);
        }

        CurLvFuncSupEnemyIDList.Clear();
        for (int i = 0; i < EnemyData.FuncSupEnemyIDList[levelIndex].Count; i++)
        {
            CurLvFuncSupEnemyIDList.Add(EnemyData.FuncSupEnemyIDList[levelIndex][i]);
        }
        
        _curLvConsumableT1.Clear();
        for (int i = 0; i<EnemyData.ConsumableT1IDList[levelIndex].Count; i++)
        {
            _curLvConsumableT1.Add(EnemyData.ConsumableT1IDList[levelIndex][i]);
        }
        
        _curLvConsumableT2.Clear();
        for (int i = 0; i<EnemyData.ConsumableT2IDList[levelIndex].Count; i++)
        {
            _curLvConsumableT2.Add(EnemyData.ConsumableT2IDList[levelIndex][i]);
        }
        
        _curLvConsumableT3.Clear();
        for (int i = 0; i<EnemyData.ConsumableT3IDList[levelIndex].Count; i++)
        {
            _curLvConsumableT3.Add(EnemyData.ConsumableT3IDList[levelIndex][i]);
        }
        
    }


    public int GetEnemyIDByAssginedJob(Enemy.JobOfEnemy job, Enemy.StrengthOfEnemy enemyClass)
    {
        // Returns a random enemy ID of the given job from the current level's pools, preferring
        // the requested strength. It returns 0 when the chosen pool is empty.
        int id = 0;
        List<int> usableEnemyIDList = new List<int>();
        List<int> luckyOutEnemyIDList = new List<int>();
        switch (job)
        {
            case Enemy.JobOfEnemy.LightMelee:
                usableEnemyIDList = CurLvLightMeleeEneIDList;
                break;
            
            case Enemy.JobOfEnemy.HeavyMelee:
                usableEnemyIDList = CurLvHeavyMeleeEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.LightRange:
                usableEnemyIDList = CurLvLightRangeEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.HeavyRange:
                usableEnemyIDList = CurLvHeavyRangeEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.Tank:
                usableEnemyIDList = CurLvTankEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.FireSupport:
                usableEnemyIDList = CurLvFireSupEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.FuncSupport:
                usableEnemyIDList = CurLvFuncSupEnemyIDList;
                break;
            
            case Enemy.JobOfEnemy.ConsumableT1:
                usableEnemyIDList = _curLvConsumableT1;
                break;
            
            case Enemy.JobOfEnemy.ConsumableT2:
                usableEnemyIDList = _curLvConsumableT2;
                break;
            
            case Enemy.JobOfEnemy.ConsumableT3:
                usableEnemyIDList = _curLvConsumableT3;
                break;
        }

        // A Null job picks one of the seven combat pools at random, since Random.Range(1, 8)
        // returns 1 to 7.
        if (job == Enemy.JobOfEnemy.Null)
        {
            switch (Random.Range(1, 8))
            {
                case 1:
                    usableEnemyIDList = CurLvLightMeleeEneIDList;
                    break;

                case 2:
                    usableEnemyIDList = CurLvHeavyMeleeEnemyIDList;
                    break;

                case 3:
                    usableEnemyIDList = CurLvLightRangeEnemyIDList;
                    break;

                case 4:
                    usableEnemyIDList = CurLvHeavyRangeEnemyIDList;
                    break;

                case 5:
                    usableEnemyIDList = CurLvTankEnemyIDList;
                    break;

                case 6:
                    usableEnemyIDList = CurLvFireSupEnemyIDList;
                    break;

                case 7:
                    usableEnemyIDList = CurLvFuncSupEnemyIDList;
                    break;
                
                case 8:
                    usableEnemyIDList = _curLvConsumableT1;
                    break;
                
                case 9:
                    usableEnemyIDList = _curLvConsumableT2;
                    break;
                
                case 10:
                    usableEnemyIDList = _curLvConsumableT3;
                    break;
            }
        }

        // The pool is copied first, so filtering never removes IDs from the level's own lists.
        for (int i = 0; i < usableEnemyIDList.Count; i++)
        {
            luckyOutEnemyIDList.Add(usableEnemyIDList[i]);
        }
        List<int> needReMoveEnemyIDList = new List<int>();
        int enemyClassInt = (int)enemyClass;
        // The strength filter applies only to class values up to 3. Higher values keep the whole
        // pool.
        if (enemyClassInt <= 3)
        {
            for (int i = 0; i < luckyOutEnemyIDList.Count; i++)
            {
                if (EnemyData.GetEnemyDataByID(luckyOutEnemyIDList[i]).Strength != enemyClassInt)
                {
                    needReMoveEnemyIDList.Add(luckyOutEnemyIDList[i]);
                }
            }
        }
        // Filtering is skipped if it would remove everything. For example, with two candidates of
        // strength 1 and 2: asking for 2 keeps only the second, and asking for 3 keeps both.
        if (needReMoveEnemyIDList.Count < luckyOutEnemyIDList.Count)
        {
            for (int i = 0; i < needReMoveEnemyIDList.Count; i++)
            {
                luckyOutEnemyIDList.Remove(needReMoveEnemyIDList[i]);
            }
        }

        CurBackupEnemyIDList = luckyOutEnemyIDList;
        if(luckyOutEnemyIDList.Count > 0)
        {
            id = luckyOutEnemyIDList[Random.Range(0, luckyOutEnemyIDList.Count)];
        }
        return id;
    }

    /// <summary>
    /// 清空敌人字典数据
    /// </summary>
    public void ClearEnemyDic()
    {
        EnemyPrefabDict.Clear();
    }

    /// <summary>
    /// 加载敌人资源
    /// </summary>
    public void LoadEnemyPrefabResources()
    {
        // Nothing is loaded until both prefab lists exist. Regular enemies are read before fixed
        // ones, so for a shared ID the regular prefab wins.
        if(DataPreLoad.EnemyPreList == null || DataPreLoad.FixedEnemyPreList == null)
        {
            return;
        }

        EnemyPrefabDict.Clear();
        Enemy enemy;
        for (int i = 0; i < DataPreLoad.EnemyPreList.Count; i++)
        {
            enemy = DataPreLoad.EnemyPreList[i].GetComponent<Enemy>();
            if (enemy && !EnemyPrefabDict.ContainsKey(enemy.EnermyID))
            {
                EnemyPrefabDict.Add(enemy.EnermyID, DataPreLoad.EnemyPreList[i]);
            }
        }
        for (int i = 0; i < DataPreLoad.FixedEnemyPreList.Count; i++)
        {
            enemy = DataPreLoad.FixedEnemyPreList[i].GetComponent<Enemy>();
            if (enemy&& !EnemyPrefabDict.ContainsKey(enemy.EnermyID))
            {
                EnemyPrefabDict.Add(enemy.EnermyID, DataPreLoad.FixedEnemyPreList[i]);
            }
        }
        
        // Loading enemy prefabs also forgets discovered rooms. Start runs it after
        // RefreshGameplayData has already done so.
        HasDiscoveredRoomList.Clear();
    }

    protected void LoadEnemyRelativeResources()
    {
        // Copies the four death-piece lists from DataPreLoad, so later changes here do not touch
        // the preloaded lists.
        EnemyDeadPiecesList_BioSmall.Clear();
        EnemyDeadPiecesList_BioLarge.Clear();
        EnemyDeadPiecesList_MacSmall.Clear();
        EnemyDeadPiecesList_MacLarge.Clear();

        foreach (GameObject item in DataPreLoad.DeadPieceList_BioSmall)
        {
            EnemyDeadPiecesList_BioSmall.Add(item);
        }
        foreach (GameObject item in DataPreLoad.DeadPieceList_BioLarge)
        {
            EnemyDeadPiecesList_BioLarge.Add(item);
        }
        foreach (GameObject item in DataPreLoad.DeadPieceList_MacSmall)
        {
            EnemyDeadPiecesList_MacSmall.Add(item);
        }
        foreach (GameObject item in DataPreLoad.DeadPieceList_MacLarge)
        {
            EnemyDeadPiecesList_MacLarge.Add(item);
        }
    }
    #endregion

    #region 教程关卡的生成
    public void GenerateTutorialLevel()
    {
        // All five tutorial prefabs are required. If any is missing, nothing is built.
        if(TutorialPreRoomPre == null || TutorialWareHousePre == null || TutorialLabRoomPre == null || TutorialRangeRoomPre == null || TutorialTrapRoomPre == null)
        {
            return;
        }
        DungeonLevelType = LevelOfDungeon.TutorialLevel;
        RefreshDungeonData();
        CreateDungeonPool();
        GetCurLvRoomPrefabAssets();
        TutorialManager.TutorialMngIns.BeforeGenerateTutorialLv();

        //试炼制作房
        int[] coord_Pre = new int[2] { 0, 0 };
        // The tutorial is a straight chain: the prep room at grid (0,0), then each following room
        // one cell to the right (direction 3) of the previous one, giving the warehouse, lab,
        // range and trap room at x = 1 to 4.
        PlaceTutoLabRoomAtSpecCoord(TutorialPreRoomPre, coord_Pre);
        //仓库
        WareHouseRoom = PlaceRoomInDirOfBaseRoom(TutoPreRoom, TutorialWareHousePre, 3).gameObject.GetComponent<TutorialWareHouse>();
        //试炼制作车间
        TutoLabRoom = PlaceRoomInDirOfBaseRoom(WareHouseRoom, TutorialLabRoomPre, 3).gameObject.GetComponent<TutorialLabRoom>();
        //靶场
        TutoRangeRoom = PlaceRoomInDirOfBaseRoom(TutoLabRoom, TutorialRangeRoomPre, 3).gameObject.GetComponent<TutorialRangeRoom>();
        //陷阱房
        PlaceRoomInDirOfBaseRoom(TutoRangeRoom, TutorialTrapRoomPre, 3);
        // Rooms are initialised before TutorialManager sets up the tutorial, and markers are
        // hidden before the map is drawn.
        InitAllRoomData();
        TutorialManager.TutorialMngIns.InitTutorial();
        ToggleAllRoomTPM(false);
        UIManager.UIMInstance.LMapManager.GenerateLittleMap();
    }

    /// <summary>
    /// 在特定的位置放置特定的东西
    /// </summary>
    protected void PlaceTutoLabRoomAtSpecCoord(GameObject roomPre,int[] coord)
    {
        TutoPreRoom = DungRoomPool.Spawn(roomPre).gameObject.GetComponent<TutorialPreRoom>();
        // World position is grid coordinate times cell size. At (0,0) that is the world origin,
        // not RoomOriginTrans.
        Vector3 pos = new Vector3(PerCellWidth * coord[0], PerCellHeight * coord[1], 0);
        TutoPreRoom.transform.position = pos;
        SetRoomCoordAndAddtoDict(coord, TutoPreRoom);
        TutoPreRoom.CheckCanLinkDirection();
    }

    #endregion

    #region UnderRoom PAB的计算
    public void RecordNewPAbFromUnderRoom(BasicPassiveAbility pab,int maxRoomCount,int pabEffectLv)
    {
        bool usableLogic = true;
        // An ability object already in the working list is ignored. Matching is by object
        // reference, so a new instance of the same ability is still added.
        for (int i = 0; i < WorkingURoomPAbList.Count; i++)
        {
            if(WorkingURoomPAbList[i].PAb == pab)
            {
                usableLogic = false;
                break;
            }
        }

        if (!usableLogic)
        {
            return;
        }
        WorkingURoomPAbStruct workStruct = new WorkingURoomPAbStruct();
        workStruct.PAb = pab;
        workStruct.EffectLayer = pabEffectLv;
        workStruct.RemainRoomNum = maxRoomCount;
        WorkingURoomPAbList.Add(workStruct);

    }
    public void ReduceURoomPAbRemainTimes()
    {
        // Called once per room step. Each active ability loses one remaining room, and abilities
        // reaching 0 are removed and shut down. One with 1 room left expires on the next call.
        List<WorkingURoomPAbStruct> abandonList = new List<WorkingURoomPAbStruct>();
        List<int> abandonIndex = new List<int>();
        WorkingURoomPAbStruct workingPAbStruct;
        for (int i = 0; i < WorkingURoomPAbList.Count; i++)
        {
            workingPAbStruct = WorkingURoomPAbList[i];
            // The struct copy is decremented and written back, because changing a struct taken
            // from a List element does not change the list.
            workingPAbStruct.RemainRoomNum--;
            WorkingURoomPAbList[i] = workingPAbStruct;

            if (WorkingURoomPAbList[i].RemainRoomNum <= 0)
            {
                abandonIndex.Add(i);
                abandonList.Add(WorkingURoomPAbList[i]);
            }
        }
        // Removal runs from the highest index down, so removing one entry does not shift the
        // indices still to be removed.
        for (int i = abandonIndex.Count - 1; i >= 0; i--)
        {
            WorkingURoomPAbList.RemoveAt(abandonIndex[i]);
        }

        for (int i=0;i <abandonList.Count; i++)
        {
            // Expired abilities are failed and detached only after they have left the list.
            abandonList[i].PAb.TotalFailureAbility();
            abandonList[i].PAb.DetachFromOwner();
        }
    }

    #endregion

    /// <summary>
    /// Levels 1 to 4 line up with CurLevelIndex and the switch statements on it. Null and
    /// TutorialLevel make GenerateTheDungeon return early.
    /// </summary>
    public enum LevelOfDungeon
    {
        Null = -1,
        TutorialLevel = 0,
        AbdLab = 1,
        Factory = 2,
        HQ = 3,
        CyberSpace = 4,
    }
    #endregion
}
