/*
 * Builds the dungeon map UI from the generator's placed upper rooms. It spawns one pooled map room
 * per DungeonRoom on a grid relative to the origin room, then keeps visibility, icons and centring
 * in step with exploration. Icon requests arrive through the static ChangeMapIcon and are recorded
 * per dungeon room even before a map exists; GenerateLittleMap replays them when it builds the
 * rooms. The same room content is reparented between the mini-map root and the whole-map root as
 * the full map opens and closes. The ban list, m_MiniMapOn and HasShownMap together decide whether
 * the mini-map panel is visible.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 小地图管理：按地牢房间坐标生成小地图房间，显示已探索房间与房间图标，切换小地图/完整地图及地图界面页签
/// </summary>
public class LittleMapManager : MonoBehaviour
{
    /// <summary>
    /// Icons a room can carry on top of its class icon. LootBox has its own slot, while UnderRoom
    /// and UnderRoom_Complete share the door slot, so only one of those two is on screen at a time.
    /// </summary>
    public enum RoomIconType
    {
        LootBox,
        UnderRoom,
        UnderRoom_Complete
    }

    /// <summary>
    /// ChangeMapIcon turns Add into a true add flag for ChangeRoomIcon and Remove into false.
    /// </summary>
    public enum ActionType
    {
        Add,
        Remove
    }

    /// <summary>
    /// ToggleMap resets this to LittleMap when the map opens; on closing it hides the scan tab only
    /// if this is Inventory.
    /// </summary>
    public enum ModuleOfLMapInterface
    {
        LittleMap,
        Inventory
    }

    [Header("地图界面")]
    [Tooltip("小地图界面")]
    public GameObject MiniMapObj;
    [Tooltip("完整地图界面")]
    public GameObject WholeMapObj;
    [Tooltip("小地图中地图内容的父节点")]
    public Transform MiniMapRoot;
    [Tooltip("完整地图中地图内容的父节点")]
    public Transform WholeMapRoot;
    [Tooltip("地图页签")]
    public GameObject MapTabObj;
    [Tooltip("背包(扫描信息)页签")]
    public GameObject ScanModeTabObj;

    [Header("房间")]
    [Tooltip("初始房间位置，全部小地图房间的父节点")]
    public Transform OriginRoomPos;
    [Tooltip("小地图房间预制体")]
    public GameObject LMRoomPre;
    [Tooltip("相邻房间在地图上的间距")]
    public float RoomCellSize = 60f;

    /// <summary>
    /// True while the whole map is open; RefreshMiniMapShow hides the mini-map panel while it is
    /// set.
    /// </summary>
    [HideInInspector] public bool HasShownMap;
    [HideInInspector] public ModuleOfLMapInterface LMapModule;

    /// <summary>
    /// Handlers registered for one tab switch. ExecuteTabChangeAct runs all hide handlers before
    /// all show handlers and then drops both, so each registration fires at most once.
    /// </summary>
    public event Action ActiveTabEvent;
    public event Action HideTabEvent;

    /// <summary>
    /// Pool named "LittleMap" that every map room and icon is spawned from; null until CreateLMPool
    /// and again after CleanLMPool.
    /// </summary>
    protected SpawnPool m_LMPool;
    /// <summary>
    /// One map room per dungeon room, filled only by GenerateLittleMap; icon updates and centring
    /// find a room's UI object through it.
    /// </summary>
    protected Dictionary<DungeonRoom, LittleMapRoom> m_LMRoomDic = new Dictionary<DungeonRoom, LittleMapRoom>();
    // 各房间需显示的图标（地图生成前记录的也保留）
    protected Dictionary<DungeonRoom, HashSet<RoomIconType>> m_RoomIconDic = new Dictionary<DungeonRoom, HashSet<RoomIconType>>();
    // 禁止显示地图的来源
    protected List<GameObject> m_BanShowList = new List<GameObject>();
    /// <summary>
    /// Player switch for the mini-map, on by default, combined with HasShownMap and the ban list in
    /// RefreshMiniMapShow.
    /// </summary>
    protected bool m_MiniMapOn = true;
    /// <summary>
    /// When set, ShowExploredRoom marks every unexplored room as UnExplored instead of hiding the
    /// ones not next to an explored room.
    /// </summary>
    protected bool m_ShowWholeMap;

    #region 对象池与数据
    /// <summary>
    /// Creates the pool only once, so GenerateLittleMap can call this on every rebuild.
    /// </summary>
    public void CreateLMPool()
    {
        if (m_LMPool == null)
        {
            m_LMPool = PoolManager.Pools.Create("LittleMap");
        }
    }

    public void CleanLMPool()
    {
        // Rooms are despawned first because DespawnAllLMRoom skips the despawning when the pool is
        // already null.
        DespawnAllLMRoom();
        if (m_LMPool != null)
        {
            PoolManager.Pools.Destroy(m_LMPool.poolName);
            m_LMPool = null;
        }
    }

    public void CleanCurMapData()
    {
        // Resets per-map state (rooms, recorded icons, whole-map flag) and closes the full map;
        // the pool and the ban list are kept.
        DespawnAllLMRoom();
        m_RoomIconDic.Clear();
        m_ShowWholeMap = false;
        ToggleMap(false);
    }

    public void CleanLMapShowLimit()
    {
        // Lifts every ban at once and re-evaluates whether the mini-map panel may show.
        m_BanShowList.Clear();
        RefreshMiniMapShow();
    }

    protected void DespawnAllLMRoom()
    {
        foreach (LittleMapRoom lmRoom in m_LMRoomDic.Values)
        {
            // Without a pool nothing is despawned, but the dictionary is still emptied after the
            // loop.
            if (lmRoom == null || m_LMPool == null)
            {
                continue;
            }
            DespawnIcon(ref lmRoom.SpawnedLootBoxIcon);
            DespawnIcon(ref lmRoom.SpawnedDoorIcon);
            //房间类型图标
            for (int i = lmRoom.RoomTypeIconRootParent.childCount - 1; i >= 0; i--)
            {
                // Counting down from the last child keeps the loop valid if despawning removes a
                // child from this parent; DespawnIcon leaves children that are not spawned from
                // this pool in place.
                Transform icon = lmRoom.RoomTypeIconRootParent.GetChild(i);
                DespawnIcon(ref icon);
            }
            m_LMPool.Despawn(lmRoom.transform);
        }
        m_LMRoomDic.Clear();
    }
    #endregion

    #region 生成与显示
    /// <summary>
    /// 按当前地牢的房间坐标生成小地图房间（以初始房间为原点）
    /// </summary>
    public void GenerateLittleMap()
    {
        // Clears the previous map first, so calling this again rebuilds instead of duplicating
        // rooms.
        DespawnAllLMRoom();
        MMDungeonGenerator generator = MMDungeonGenerator.MMDGIns;
        if (generator == null || generator.OriginDungRoom == null || LMRoomPre == null || OriginRoomPos == null)
        {
            // Returns with the map already cleared when the generator, its origin room, the prefab
            // or the root is missing.
            return;
        }
        CreateLMPool();
        // Coordinates are measured from the origin room so that it lands at local (0,0); only the
        // first two components are used, as x and y.
        int[] origin = generator.OriginDungRoom.Coordinate;
        foreach (DungeonRoom room in generator.PlacedUpperRoomsList)
        {
            // Null entries and rooms listed twice are skipped, keeping one map room per dungeon
            // room.
            if (room == null || m_LMRoomDic.ContainsKey(room))
            {
                continue;
            }
            Transform trans = m_LMPool.Spawn(LMRoomPre, OriginRoomPos);
            LittleMapRoom lmRoom = trans.GetComponent<LittleMapRoom>();
            // An instance without LittleMapRoom goes straight back to the pool and that room gets
            // no map entry.
            if (lmRoom == null)
            {
                m_LMPool.Despawn(trans);
                continue;
            }
            trans.localScale = Vector3.one;
            trans.localPosition = new Vector3((room.Coordinate[0] - origin[0]) * RoomCellSize, (room.Coordinate[1] - origin[1]) * RoomCellSize, 0);
            lmRoom.InitData(room, this);
            m_LMRoomDic.Add(room, lmRoom);
            SpawnRoomTypeIcon(lmRoom);
            HashSet<RoomIconType> icons;
            // Replays icons recorded before this map existed, for example a loot box flagged
            // before generation.
            if (m_RoomIconDic.TryGetValue(room, out icons))
            {
                foreach (RoomIconType icon in icons)
                {
                    UpdateRoomIcon(lmRoom, icon, true);
                }
            }
        }
        // Visibility and centring run after the loop because both look up rooms in the completed
        // dictionary.
        ShowExploredRoom();
        ResetLittleMapPos();
    }

    /// <summary>
    /// Only Origin, BossRoom, EndRoom and MerchantRoom rooms get a class icon; any other class
    /// returns without spawning.
    /// </summary>
    protected void SpawnRoomTypeIcon(LittleMapRoom lmRoom)
    {
        GameObject iconPre;
        switch (lmRoom.RelativeDungRoom.RoomClass)
        {
            case DungeonRoom.ClassOfRoom.Origin:
                iconPre = IconManager.GetIconPre(IconManager.RoomMapIcon.OriginRoom);
                break;
            case DungeonRoom.ClassOfRoom.BossRoom:
                iconPre = IconManager.GetIconPre(IconManager.RoomMapIcon.Boss);
                break;
            case DungeonRoom.ClassOfRoom.EndRoom:
                iconPre = IconManager.GetIconPre(IconManager.RoomMapIcon.EndRoom);
                break;
            case DungeonRoom.ClassOfRoom.MerchantRoom:
                iconPre = IconManager.GetIconPre(IconManager.RoomMapIcon.MerchantRoom);
                break;
            default:
                return;
        }
        if (iconPre != null && lmRoom.RoomTypeIconRootParent != null)
        {
            m_LMPool.Spawn(iconPre, lmRoom.RoomTypeIconRootParent).localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 已探索的房间正常显示，与其相连的未探索房间显示为未探索，其余隐藏（显示全图时全部可见）
    /// </summary>
    public void ShowExploredRoom()
    {
        // For example, an unexplored room linked to an explored one shows as UnExplored, while one
        // two links away stays HideAll unless the whole-map flag is set; an explored room shows
        // PlayerInside only while the player is in it.
        foreach (KeyValuePair<DungeonRoom, LittleMapRoom> pair in m_LMRoomDic)
        {
            DungeonRoom room = pair.Key;
            if (room.HasBeenExplored)
            {
                pair.Value.ChangeRoomState(room.CurIfPlayerInRoom ? LittleMapRoom.StateOfRoom.PlayerInside : LittleMapRoom.StateOfRoom.Normal);
            }
            else if (m_ShowWholeMap || IsNextToExploredRoom(room))
            {
                pair.Value.ChangeRoomState(LittleMapRoom.StateOfRoom.UnExplored);
            }
            else
            {
                pair.Value.ChangeRoomState(LittleMapRoom.StateOfRoom.HideAll);
            }
        }
    }

    protected bool IsNextToExploredRoom(DungeonRoom room)
    {
        // A null link array counts as having no neighbours; otherwise any non-null explored link
        // is enough.
        if (room.LinkedDungRoomArray == null)
        {
            return false;
        }
        foreach (DungeonRoom linked in room.LinkedDungRoomArray)
        {
            if (linked != null && linked.HasBeenExplored)
            {
                return true;
            }
        }
        return false;
    }

    public void ShowWholeMap()
    {
        // Only the flag changes and the rooms are redrawn; the map panel is neither opened nor
        // closed.
        m_ShowWholeMap = true;
        ShowExploredRoom();
    }

    public void HideUnexploredRoom()
    {
        m_ShowWholeMap = false;
        ShowExploredRoom();
    }

    public void UpdateMiniMap()
    {
        // Redraws visibility after exploration changes but does not recentre.
        ShowExploredRoom();
    }

    /// <summary>
    /// 地图内容移动到以玩家所在房间为中心
    /// </summary>
    public void ResetLittleMapPos()
    {
        // Nothing moves if the root or player is missing, or the player's room has no map room.
        if (OriginRoomPos == null || MainLevelScene.PlayerSc == null)
        {
            return;
        }
        LittleMapRoom lmRoom;
        DungeonRoom curRoom = MainLevelScene.PlayerSc.RelativeDungRoom;
        if (curRoom != null && m_LMRoomDic.TryGetValue(curRoom, out lmRoom))
        {
            // Shifting the parent by the negative of the room's offset puts that room at the
            // parent's origin: a room at (120,-60) moves the content to (-120,60).
            OriginRoomPos.localPosition = -lmRoom.transform.localPosition;
        }
    }
    #endregion

    #region 房间图标
    public static void ChangeMapIcon(DungeonRoom room, RoomIconType iconType, ActionType actionType)
    {
        // Requests are dropped when the room or the UI manager's map manager is absent.
        if (room == null || UIManager.UIMInstance == null || UIManager.UIMInstance.LMapManager == null)
        {
            return;
        }
        UIManager.UIMInstance.LMapManager.ChangeRoomIcon(room, iconType, actionType == ActionType.Add);
    }

    protected void ChangeRoomIcon(DungeonRoom room, RoomIconType iconType, bool add)
    {
        HashSet<RoomIconType> icons;
        // The record is kept even with no map built, so GenerateLittleMap can replay it later.
        if (!m_RoomIconDic.TryGetValue(room, out icons))
        {
            icons = new HashSet<RoomIconType>();
            m_RoomIconDic.Add(room, icons);
        }
        if (add)
        {
            icons.Add(iconType);
            // 事件房完成后替换未完成的图标
            if (iconType == RoomIconType.UnderRoom_Complete)
            {
                icons.Remove(RoomIconType.UnderRoom);
            }
        }
        else
        {
            icons.Remove(iconType);
        }
        LittleMapRoom lmRoom;
        // The spawned icon is only updated when this room already has a map room.
        if (m_LMRoomDic.TryGetValue(room, out lmRoom))
        {
            UpdateRoomIcon(lmRoom, iconType, add);
        }
    }

    protected void UpdateRoomIcon(LittleMapRoom lmRoom, RoomIconType iconType, bool add)
    {
        // Each call first despawns the slot's current icon, so repeated adds never stack icons.
        if (iconType == RoomIconType.LootBox)
        {
            DespawnIcon(ref lmRoom.SpawnedLootBoxIcon);
            if (add)
            {
                lmRoom.SpawnedLootBoxIcon = SpawnIcon(IconManager.RoomMapIcon.LootBox, lmRoom.RoomLootIconRootParent);
            }
            return;
        }
        // Removing either door type clears the door slot, whichever door icon it holds.
        DespawnIcon(ref lmRoom.SpawnedDoorIcon);
        if (add)
        {
            // Any door type other than UnderRoom maps to the completed portal icon.
            IconManager.RoomMapIcon icon = iconType == RoomIconType.UnderRoom ? IconManager.RoomMapIcon.UnderRoomPortal : IconManager.RoomMapIcon.UnderRoomPortalComplete;
            lmRoom.SpawnedDoorIcon = SpawnIcon(icon, lmRoom.RoomTypeIconRootParent);
        }
    }

    protected Transform SpawnIcon(IconManager.RoomMapIcon icon, Transform parent)
    {
        GameObject iconPre = IconManager.GetIconPre(icon);
        // Returns null when the prefab, parent or pool is missing, leaving the slot empty.
        if (iconPre == null || parent == null || m_LMPool == null)
        {
            return null;
        }
        Transform trans = m_LMPool.Spawn(iconPre, parent);
        trans.localScale = Vector3.one;
        return trans;
    }

    protected void DespawnIcon(ref Transform icon)
    {
        // IsSpawned guards against returning an object twice; the ref slot is cleared in every
        // case.
        if (icon != null && m_LMPool != null && m_LMPool.IsSpawned(icon))
        {
            m_LMPool.Despawn(icon);
        }
        icon = null;
    }
    #endregion

    #region 地图开关
    /// <summary>
    /// 打开/关闭完整地图
    /// </summary>
    public void ToggleMap(bool toggle)
    {
        // Opening is refused while any ban source is registered; closing always goes ahead.
        if (toggle && m_BanShowList.Count > 0)
        {
            return;
        }
        HasShownMap = toggle;
        if (WholeMapObj)
        {
            WholeMapObj.SetActive(toggle);
        }
        // Moves the shared room content under the root of the view being shown, keeping its local
        // position; skipped if that root is unassigned.
        if (OriginRoomPos && (toggle ? WholeMapRoot : MiniMapRoot))
        {
            OriginRoomPos.SetParent(toggle ? WholeMapRoot : MiniMapRoot, false);
        }
        UIManager ui = UIManager.UIMInstance;
        if (toggle)
        {
            // Opening always starts on the map page, redraws, recentres and claims the MapScroll
            // UI module.
            LMapModule = ModuleOfLMapInterface.LittleMap;
            ShowMapTab();
            ShowExploredRoom();
            ResetLittleMapPos();
            if (ui)
            {
                ui.AssignCurUITotalModule(UIManager.TotalModuleOfUI.MapScroll);
            }
        }
        else if (ui && ui.CurUITotalModule == UIManager.TotalModuleOfUI.MapScroll)
        {
            if (LMapModule == ModuleOfLMapInterface.Inventory)
            {
                HideMLabScanMode();
            }
            ui.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        }
        // Runs on both paths, so the mini-map panel hides while the full map is open and returns
        // once it closes.
        RefreshMiniMapShow();
    }

    public void ToggleWholeScroll()
    {
        ToggleMap(!HasShownMap);
    }

    public void ToggleMiniMap(bool toggle)
    {
        m_MiniMapOn = toggle;
        RefreshMiniMapShow();
    }

    protected void RefreshMiniMapShow()
    {
        if (MiniMapObj)
        {
            // Shown only when all three hold: switched on, full map closed and no ban registered.
            MiniMapObj.SetActive(m_MiniMapOn && !HasShownMap && m_BanShowList.Count == 0);
        }
    }

    /// <summary>
    /// 由某物体允许/禁止显示地图（全部允许后才可显示）
    /// </summary>
    public void ToggleLMapShowPermission(bool toggle, GameObject go)
    {
        // Each GameObject counts once, since a repeated ban is ignored and one allow removes it;
        // the map stays blocked until every source has allowed. Banning does not close an open
        // full map, which CloseMapAndBanShow also does.
        if (toggle)
        {
            m_BanShowList.Remove(go);
        }
        else if (!m_BanShowList.Contains(go))
        {
            m_BanShowList.Add(go);
        }
        RefreshMiniMapShow();
    }

    public void CloseMapAndBanShow(GameObject go)
    {
        ToggleMap(false);
        ToggleLMapShowPermission(false, go);
    }

    /// <summary>
    /// 通过地图传送时关闭完整地图
    /// </summary>
    public void OnTransport()
    {
        ToggleMap(false);
    }
    #endregion

    #region 地图界面页签
    public void ShowMapTab()
    {
        if (MapTabObj)
        {
            MapTabObj.SetActive(true);
        }
    }

    public void HideMapTab()
    {
        if (MapTabObj)
        {
            MapTabObj.SetActive(false);
        }
    }

    public void ShowMLabScanMode()
    {
        // Shows the scan tab and puts the lab UI into scan mode; HideMLabScanMode undoes both.
        if (ScanModeTabObj)
        {
            ScanModeTabObj.SetActive(true);
        }
        if (MachineLabUI.Instance)
        {
            MachineLabUI.Instance.SwitchMode(MachineLabUI.ModeOfMLab.ScanInfo);
        }
    }

    public void HideMLabScanMode()
    {
        if (ScanModeTabObj)
        {
            ScanModeTabObj.SetActive(false);
        }
        if (MachineLabUI.Instance)
        {
            MachineLabUI.Instance.SwitchMode(MachineLabUI.ModeOfMLab.Null);
        }
    }

    /// <summary>
    /// 执行本次页签切换登记的隐藏/显示事件，然后清空
    /// </summary>
    public void ExecuteTabChangeAct()
    {
        // Hide handlers run before show handlers, then both lists are cleared so the next switch
        // starts empty.
        HideTabEvent?.Invoke();
        ActiveTabEvent?.Invoke();
        HideTabEvent = null;
        ActiveTabEvent = null;
    }

    public void AdditCheckForMapTag()
    {
        // Refresh for entering the map tab: redraw visibility, then recentre on the player.
        ShowExploredRoom();
        ResetLittleMapPos();
    }

    public void AdditCheckForInventTag()
    {
        if (MachineLabUI.Instance)
        {
            MachineLabUI.Instance.EnterScanInforByMap();
        }
    }
    #endregion
}
