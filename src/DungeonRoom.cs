/*
 * Runs one pooled room of a grid dungeon: it keeps the room's grid cell, its links to the four
 * neighbours and which of the four directions (0 up, 1 down, 2 left, 3 right) are opened, still
 * free or blocked. When spawned from a pool it gathers its door areas, sortable objects, animated
 * gizmos and traps from configured parent transforms, then waits for the generator to call
 * GetAroundCoordinate, OpenTheWay per opened direction, and InitRoomData once every direction is
 * final. Player entry and exit switch render sorting, animators, traps, doors, minimap and music.
 * Enemy deaths drive a wave check that either starts the next wave or clears the room, and
 * clearing drops loot picked from actions grouped by loot class. A nested save class snapshots id,
 * coordinate, position, opened directions and cleared/explored flags; ResetMidway restores them
 * and RedoMidway reapplies the cleared state.
 */
using MMMobile;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AddressableAssets;

//地牢房间 -- 两格大（地板 墙 门 NewArea 等所有元素）
public class DungeonRoom: MonoBehaviour, IMidwaySaveable
{
    #region AssessmentSection
    /// <summary>
    /// Filled from MainLevelScene.PlayerSc in InitWhenSpawned; ClearThisRoom uses it to give the
    /// speed buff and to place the clear sound.
    /// </summary>
    [HideInInspector]
    public Player ThePlayer;
    #endregion

    #region PrefabSetting
    //房间大小
    public enum SizeTypeOfRoom
    {
        /// <summary>
        /// DecideTotalEnemyWaveByCurWaveLv maps Small, Middle and Large to wave-list indexes 0, 1
        /// and 2; Null or any other value falls back to index 1, the Middle list.
        /// </summary>
        Null = 0,
        Small = 1,
        Middle = 2,
        Large = 3
    }
    //房间分类
    public enum ClassOfRoom
    {
        /// <summary>
        /// Normal is the only class whose waves are filtered by the current wave level, whose last
        /// kill clears the room through OnTheLastEnemyKilled, and that accepts an under-room portal
        /// in AssignMyURPortal and OpenMyURPortal.
        /// </summary>
        Null = 0,
        Normal = 1,
        Origin = 2,
        UnderRoom = 3,
        BossRoom = 4,
        EndRoom = 5,
        MerchantRoom = 6,    
        TutorialRoom = 7
    }

    [Header("总设定相关")]
    [Tooltip("房间ID")]
    public int DungRoomID;
    [Tooltip("房间类别")]
    public ClassOfRoom RoomClass = ClassOfRoom.Null;
    [HideInInspector]
    public SpawnPool RoomComponentPool;
    [HideInInspector]
    public SpawnPool EnemyPool;
    [HideInInspector]
    public SpawnPool EnemyProjectilePool;
    protected CameraController MainCamera;

    [Tooltip("房间尺寸")]
    public SizeTypeOfRoom RoomSizeType = SizeTypeOfRoom.Null;
    #endregion

    #region RelationRoom
    /// <summary>
    /// Grid cell as [x, y]. GetAroundCoordinate derives the four neighbour cells from it, and save
    /// data stores this same array reference.
    /// </summary>
    [HideInInspector]
    public int[] Coordinate = new int[2];
    [HideInInspector]
    public int[] Coord_Up = new int[2];
    [HideInInspector]
    public int[] Coord_Down = new int[2];
    [HideInInspector]
    public int[] Coord_Left = new int[2];
    [HideInInspector]
    public int[] Coord_Right = new int[2];
    [HideInInspector]
    public int[] SortIndex = new int[2];
    [HideInInspector]
    public int PathCostToOriginRoom = 0;
    #endregion

    #region RoomAreas
    [Tooltip("门口原区域父节点")]
    public Transform DoorOriAreaParent;
    [Tooltip("门口新区域父节点")]
    public Transform DoorNewAreaParent;
    /// <summary>
    /// Indexed by direction, so the children of DoorOriAreaParent must be ordered up, down, left,
    /// right; OpenTheWay and InitRoomData read entries 0 to 3 directly.
    /// </summary>
    [HideInInspector]
    public List<GameObject> DoorOriginAreaGoList = new List<GameObject>();
    /// <summary>
    /// Same direction ordering as DoorOriginAreaGoList; OpenTheWay reads the RoomNewArea component
    /// from the entry it activates.
    /// </summary>
    [HideInInspector]
    public List<GameObject> DoorNewAreaGoList = new List<GameObject>();
    #endregion
    #region Door
    /// <summary>
    /// Appears only in the error log when no door prefab is found; the prefab itself comes from
    /// DataPreLoad.GetDoor.
    /// </summary>
    protected string DoorPrefabPath = @"Dungeon/RoomComponents/Doors/";
    [Tooltip("所有门父节点")]
    public Transform DoorTransParent;
    /// <summary>
    /// These four are set only when DoorTransParent has exactly four children, taken in the order
    /// up, down, left, right; PlaceTheDoor parents each new door under one of them.
    /// </summary>
    protected Transform UpDoorTrans;
    protected Transform DownDoorTrans;
    protected Transform LeftDoorTrans;
    protected Transform RightDoorTrans;
    [HideInInspector]
    public Door UpDoor;
    [HideInInspector]
    public Door DownDoor;
    [HideInInspector]
    public Door LeftDoor;
    [HideInInspector]
    public Door RightDoor;
    //Boss房通道门
    [HideInInspector]
    public BossRoomDoorPortal MyBossRoomPortal;
    [HideInInspector]
    public DungeonRoom LinkedUpRoom;
    [HideInInspector]
    public DungeonRoom LinkedDownRoom;
    [HideInInspector]
    public DungeonRoom LinkedLeftRoom;
    [HideInInspector]
    public DungeonRoom LinkedRightRoom;
    /// <summary>
    /// Directions that now have a passage. OpenTheWay and PlaceBossRoomPortal add to it,
    /// InitRoomData uses it to pick which original areas stay active, and it is saved as
    /// OpenDirections.
    /// </summary>
    [HideInInspector]
    public List<int> CurOpenedLinkIndex = new List<int>();
    /// <summary>
    /// Directions that could still receive a passage. Opening a direction removes it, and
    /// CheckCanLinkDirection also removes any direction whose neighbour cell already holds a room.
    /// </summary>
    [HideInInspector]
    public List<int> CurCanLinkIndexList = new List<int>() { 0, 1, 2, 3 };
    /// <summary>
    /// Four slots by direction index, reallocated on every spawn; AssignLinkedNewArea,
    /// AddLinkedRoom and PlaceBossRoomPortal fill them.
    /// </summary>
    [HideInInspector]
    public DungeonRoom[] LinkedDungRoomArray;
    [HideInInspector]
    public RoadGroup[] ExpandedRoadArray;
    [HideInInspector]
    public RoadGroup[] AllLinkedRoadArray;
    //展开道路索引0 - 上， 1 - 下 ， 2 - 左， 3 - 右
    //展开进路索引0 - 下侧进， 1 - 上侧进， 2 - 右侧进， 3 - 左侧进
    //双向链接索引对应上左右下，0，2分别生成横纵向通道
    #endregion
    #region RenderSortRoomObj
    [Tooltip("原始需排序物体的父节点List")]
    public List<Transform> OriSortObjParentGroup = new List<Transform>();
    /// <summary>
    /// Built on spawn from OriSortObjParentGroup, then extended in InitRoomData with vertical doors
    /// and the objects of each active area; room entry and exit toggle sorting on every entry.
    /// </summary>
    [HideInInspector]
    public List<BasicObj> NeedSortRenderObjList = new List<BasicObj>();
    /// <summary>
    /// Holds only up and down doors; PlaceTheDoor adds them, and left and right doors are never
    /// added here.
    /// </summary>
    [HideInInspector]
    public List<BasicObj> VDoorList = new List<BasicObj>();
    #endregion
    #region Gizmos
    [Tooltip("原始场景带动画的Gizmos父节点List")]
    public List<Transform> OriAnimedGizParentGroup = new List<Transform>();
    [HideInInspector]
    public List<BasicGizmos> RoomAnimedGizmosList = new List<BasicGizmos>();
    #endregion
    #region BasicTraps
    [Tooltip("所有陷阱父节点List")]
    public List<Transform> TrapParentGroup = new List<Transform>();
    [HideInInspector]
    public List<BasicTrap> RoomTrapList = new List<BasicTrap>();
    #endregion
    #region GroundSetting
    [Tooltip("房间地面判定Collider组")]
    public List<Collider> RoomGroundCollList = new List<Collider>();
    /// <summary>
    /// Sorting orders rise from the first ground tile at -15 through walls and shadow to the up
    /// door at -7, so each layer draws over the one before; the top wall at 501 draws above all of
    /// them.
    /// </summary>
    protected int m_GroundTile01RdSort = -15;
    protected int m_GroundTile02RdSort = -14;
    protected int m_GroundTile03RdSort = -13;
    protected int m_GroundTile04RdSort = -12;
    protected int m_GorundThingRdSort = -11;
    protected int m_UpWallRdSort = -10;
    protected int m_UpWallThingRdSort = -9;
    protected int m_ShadowRdSort = -8;
    protected int m_UpDoorRdSort = -7;
    protected int m_TopWallRdSort = 501;
    #endregion
    #region ActiveAreaInfo
    [HideInInspector]
    public List<RoomNewArea> ActivedNewAreaList = new List<RoomNewArea>();
    [HideInInspector]
    public RoomNewArea ActivedUpNewArea;
    [HideInInspector]
    public RoomNewArea ActivedDownNewArea;
    [HideInInspector]
    public RoomNewArea ActivedLeftNewArea;
    [HideInInspector]
    public RoomNewArea ActivedRightNewArea;

    [HideInInspector]
    public List<ChangableRoomArea> ActivedRoomAreaList = new List<ChangableRoomArea>();
    #endregion

    #region Enemy Set
    [Tooltip("房间一开始是否就处于Clear状态")]
    public bool IfClearedAtBegin = false;
    [Tooltip("房间清理完毕时是否自动开门")]
    public bool IfAutoOpenDoorOnCleared = true;
    /// <summary>
    /// Its count decides clearing and wave advance; OnMyEnemyDie removes entries, and
    /// KillAllAliveEnemy works on a copy of it.
    /// </summary>
    [HideInInspector]
    public List<Enemy> CurRoomAliveEnemyList = new List<Enemy>();
    /// <summary>
    /// Checked before the next wave is triggered; ClearThisRoom, ClearRoomFunctionally,
    /// SuspendSpawningEnemy and RedoMidway set it false.
    /// </summary>
    [HideInInspector]
    public bool SpawnNewEnemyPermission = true;
    [HideInInspector]
    public bool HasBeenExplored = false;
    public bool IsCleared = false;
    [HideInInspector]
    public bool CurIfPlayerInRoom = false;
    #endregion
    #region InitalPosFinder
    /// <summary>
    /// Attempt cap for the sampling loop in RandomGetRoomGroundPos; after 50 tries the loop stops
    /// even without a valid point.
    /// </summary>
    protected int m_maxDecideTimes = 50;
    protected float m_CenterExpandRadius = 15f;
    /// <summary>
    /// The ground ray starts this far back along -z from the candidate point and is cast forward
    /// over the same distance, so it ends at the candidate's depth.
    /// </summary>
    protected float m_GroundDetectHeight = 20f;
    protected Vector3 RandomRoomGroundPos;
    /// <summary>
    /// Both masks are assigned in OnSpawned; until then they are empty and the physics checks below
    /// would match nothing.
    /// </summary>
    protected LayerMask ObstacleLayer;
    protected LayerMask WalkableLayer;
    protected int m_curDecideTimes;

    protected float m_GroundPosCollRadius;
    #endregion

    #region Machine Lab

    [Tooltip("所有交互物体父节点")]
    public Transform AllInteractObjParent;
    [Tooltip("传送器")]
    public TransportMachine MyTPM;
    protected GameObject OutBattleSpdBuffPre;
    /// <summary>
    /// Filled from BuffPrefabBase on spawn and passed as the buff value when ClearThisRoom grants
    /// the out-of-battle speed buff.
    /// </summary>
    protected float OutBattleSpdBuffV = 0f;
    #endregion

    #region UnderRoom
    [Tooltip("地下房的传送器")]
    public UnderRoomPortal URPortal;
    [SerializeField]
    protected Transform URPos;
    #endregion


    [Header("生成敌人Action")]
    [Tooltip("生成各波次指定敌人的Action")]
    public List<RoomActions.SpawnSpecificWaveEnemy> SpawnSpecWaveEActList;
    /// <summary>
    /// Waves chosen for this run by DecideTotalEnemyWaveByCurWaveLv; CheckIfNextWaveOrCleared steps
    /// through them by CurEnemyWaveIndex.
    /// </summary>
    [HideInInspector]
    public List<RoomActions.SpawnSpecificWaveEnemy> DecidedSpawnWaveEActList = new List<RoomActions.SpawnSpecificWaveEnemy>();
    /// <summary>
    /// -1 means no wave has started; CheckIfNextWaveOrCleared only advances waves when the index is
    /// at least 0 and below the last index.
    /// </summary>
    [HideInInspector]
    public int CurEnemyWaveIndex = -1;
    public GameObject SpawnPosGroup;
    [Tooltip("是否从外部WaveGroup预制体读取波次配置")]
    public bool ExternalWaveSetting;
    /// <summary>
    /// These counters grow only while the room is not cleared, so enemies killed by
    /// KillAllAliveEnemy during clearing are not counted.
    /// </summary>
    [HideInInspector]
    public int TotalKilledEnemyNum = 0;
    [HideInInspector]
    public int TotalKilledEliEnemyNum = 0;
    [HideInInspector]
    public int TotalKilledNorEnemyNum = 0;
    #region LootDrop
    public enum TypeOfLootDropNum
    {
        ByWaveLv,
        DropAll
    }

    
    [Tooltip("房间所有可用的战利品生成action")]
    public List<RActSpawnLoot> RoomLootActList;

    [Tooltip("掉落数量决定方式")]
    public TypeOfLootDropNum LootDropNumType = TypeOfLootDropNum.ByWaveLv;

    /// <summary>
    /// Originals are grouped by OriginLootClass in InitRoomActions; DecideAllLoot copies the first
    /// N of each group into the matching Decided list and into DecidedLootActList.
    /// </summary>
    protected List<RActSpawnLoot> m_OriEqLootActList = new List<RActSpawnLoot>();
    protected List<RActSpawnLoot> m_OriCurrLootActList = new List<RActSpawnLoot>();
    protected List<RActSpawnLoot> m_OriPAbLootActList = new List<RActSpawnLoot>();
    protected List<RActSpawnLoot> m_DecidedEqLootActList = new List<RActSpawnLoot>();
    protected List<RActSpawnLoot> m_DecidedCurrLootActList = new List<RActSpawnLoot>();
    protected List<RActSpawnLoot> m_DecidedPAbLootActList = new List<RActSpawnLoot>();
    public List<RActSpawnLoot> DecidedLootActList = new List<RActSpawnLoot>();
    #endregion


    #region Others
    [Header("")]
    [Tooltip("不在当前房间时的遮罩相关")]
    public GameObject RoomMask = null;
    [HideInInspector]
    public int LootBoxNum;
    #endregion
    /// <summary>
    /// Applied after loading: a cleared room stops spawning, kills any remaining enemies and opens
    /// its doors. The under-room portal reopens only when it belongs to a normal room, is in use
    /// and has a linked room.
    /// </summary>
    public virtual void RedoMidway(SaveDataContainer _container)
    {
        if (IsCleared)
        {
            SpawnNewEnemyPermission = false;
            KillAllAliveEnemy();
            OpenRoomAllDoors();
            if (URPortal && URPortal.PortalOwnerType == UnderRoomPortal.OwnerOfPortal.NormalRoom && URPortal.IfSetInUse)
            {
                if (URPortal.LinkedRoom)
                {
                    OpenMyURPortal();
                    URPortal.OpenThePortal();
                    LittleMapManager.ChangeMapIcon(this, LittleMapManager.RoomIconType.UnderRoom, LittleMapManager.ActionType.Add);
                }

            }
        }
    }
    /// <summary>
    /// Order matters here: position and coordinate are set before InitRoomData, and the cleared and
    /// explored flags are set after it, because InitRoomData overwrites IsCleared with
    /// IfClearedAtBegin and HasBeenExplored with false.
    /// </summary>
    public virtual void ResetMidway(SaveDataContainer _container)
    {
        DungeonRoomSaveData _data = _container.Unbox<DungeonRoomSaveData>();
        transform.position = _data.Pos.ToVector();
        Coordinate = _data.Coord;
        DungRoomID = _data.Id;
        InitRoomData();
        IsCleared = _data.IsCleared;
        HasBeenExplored = _data.IsExplored;
    }

    public virtual SaveDataContainer ExtractMidway()
    {
        // The snapshot is wrapped in a SaveDataContainer, and ResetMidway later unboxes the same
        // DungeonRoomSaveData type.
        return new SaveDataContainer(new DungeonRoomSaveData(this));
    }

    [System.Serializable]
    public class DungeonRoomSaveData
    {
        public int Id;
        public int[] Coord;
        public float[] Pos;
        public int[] OpenDirections;
        public bool IsCleared;
        public bool IsExplored;
        /// <summary>
        /// A null room returns early, so every field keeps its default: 0, null arrays and false
        /// flags.
        /// </summary>
        public DungeonRoomSaveData(DungeonRoom _room)
        {
            if (_room == null)
            {
                return;
            }
            Id = _room.DungRoomID;
            // Array assignment copies the reference, so Coord is the room's own Coordinate array
            // and not a separate copy.
            Coord = _room.Coordinate;
            Pos = _room.transform.position.ToArray();
            // ToArray takes a snapshot, so later changes to CurOpenedLinkIndex do not change the
            // saved directions.
            OpenDirections = _room.CurOpenedLinkIndex.ToArray();
            IsCleared = _room.IsCleared;
            IsExplored = _room.HasBeenExplored;
        }
    }
    protected virtual void OnSpawned()
    {
        // Bit masks that each select a single physics layer, 11 for obstacles and 18 for walkable
        // ground, used by the CheckSphere and Raycast calls below.
        ObstacleLayer = 1 << 11;
        WalkableLayer = 1 << 18;
        // The mask stays on until the player enters; OnPlayerEnterRoom turns it off and OnExitRoom
        // turns it back on.
        ToggleRoomMask(true);
        InitWhenSpawned();
        

    }

    protected virtual void OnDespawned()
    {
        // Runs when the pool takes the room back: the portal tip is hidden first, then OnExitRoom
        // resets every player-present state.
        if (URPortal)
        {
            URPortal.ClosePosTip();
        }
        OnExitRoom();
    }

    protected virtual void OnDestroy()
    {
        // Drops the references to the alive enemies when the room object is destroyed.
        CurRoomAliveEnemyList.Clear();
    }

    public virtual void AssignRenderSortIndex()
    {

    }

    #region RoomInitial

    /// <summary>
    /// Resets the pooled instance and gathers everything it needs from its children. Because
    /// instances are reused, each list and direction field is cleared first so nothing is left over
    /// from an earlier spawn.
    /// </summary>
    protected virtual void InitWhenSpawned()
    {
        ThePlayer = MainLevelScene.PlayerSc;
        RoomComponentPool = MMDungeonGenerator.MMDGIns.RoomComponentPool;
        EnemyPool = MainLevelScene.Instance.EnemyPool;
        EnemyProjectilePool = MainLevelScene.Instance.EnermyProjectilePool;
        MainCamera = MainLevelScene.Instance.MainCamControl;
        #region Init Gameobject List
        DoorOriginAreaGoList.Clear();
        DoorNewAreaGoList.Clear();
        ActivedNewAreaList.Clear();
        ActivedRoomAreaList.Clear();
        ActivedUpNewArea = null;
        ActivedDownNewArea = null;
        ActivedLeftNewArea = null;
        ActivedRightNewArea = null;
        UpDoor = null;
        DownDoor = null;
        LeftDoor = null;
        RightDoor = null;
        VDoorList.Clear();
        NeedSortRenderObjList.Clear();
        RoomAnimedGizmosList.Clear();
        if (DoorOriAreaParent)
        {
            for (int i = 0; i < DoorOriAreaParent.childCount; i++)
            {
                DoorOriginAreaGoList.Add(DoorOriAreaParent.GetChild(i).gameObject);
                // Each child must carry a ChangableRoomArea; GetComponent returns null otherwise
                // and setting MyDungRoom then throws.
                DoorOriAreaParent.GetChild(i).GetComponent<ChangableRoomArea>().MyDungRoom = this;
            }
        }
        if (DoorNewAreaParent)
        {
            for (int i = 0; i < DoorNewAreaParent.childCount; i++)
            {
                DoorNewAreaGoList.Add(DoorNewAreaParent.GetChild(i).gameObject);
                DoorNewAreaParent.GetChild(i).GetComponent<ChangableRoomArea>().MyDungRoom = this;
            }
        }
        #region 门口位置获取
        // With any child count other than four, the door transforms keep their earlier values,
        // which are null on a first spawn.
        if (DoorTransParent && DoorTransParent.childCount == 4)
        {
            UpDoorTrans = DoorTransParent.GetChild(0);
            DownDoorTrans = DoorTransParent.GetChild(1);
            LeftDoorTrans = DoorTransParent.GetChild(2);
            RightDoorTrans = DoorTransParent.GetChild(3);
        }
        #endregion
        #region 需渲染排序物体获取
        if (OriSortObjParentGroup.Count > 0)
        {
            for (int i = 0; i < OriSortObjParentGroup.Count; i++)
            {
                for (int j = 0; j < OriSortObjParentGroup[i].childCount; j++)
                {
                    // The pattern match skips children that have no BasicObj, so non-sortable
                    // children can sit under the same parents.
                    if (OriSortObjParentGroup[i].GetChild(j).GetComponent<BasicObj>() is BasicObj tempObj)
                    {
                        NeedSortRenderObjList.Add(tempObj);
                        tempObj.AssignRelativeRoom(this);
                    }
                }
            }
        }

        #endregion
        #region 动画Gizmos获取
        if (OriAnimedGizParentGroup.Count > 0)
        {
            for (int i = 0; i < OriAnimedGizParentGroup.Count; i++)
            {
                for (int j = 0; j < OriAnimedGizParentGroup[i].childCount; j++)
                {
                    if (OriAnimedGizParentGroup[i].GetChild(j).GetComponent<BasicGizmos>() is BasicGizmos tempGiz)
                    {
                        RoomAnimedGizmosList.Add(tempGiz);
                    }
                }
            }
        }

        #endregion
        #region 陷阱设置
        if (TrapParentGroup.Count > 0)
        {
            for (int i = 0; i < TrapParentGroup.Count; i++)
            {
                for (int j = 0; j < TrapParentGroup[i].childCount; j++)
                {
                    if (TrapParentGroup[i].GetChild(j).GetComponent<BasicTrap>() is BasicTrap tempTrap)
                    {
                        // RoomTrapList is not cleared on spawn, so the Contains check keeps traps
                        // from being added twice when the pooled room is spawned again.
                        if (!RoomTrapList.Contains(tempTrap))
                        {
                            RoomTrapList.Add(tempTrap);
                            tempTrap.AssignRelativeRoom(this);
                        }

                    }
                }
            }
        }
        #endregion
        // Fresh four-slot arrays, so links and roads from an earlier dungeon layout do not survive
        // a respawn.
        LinkedDungRoomArray = new DungeonRoom[4];
        ExpandedRoadArray = new RoadGroup[4];
        AllLinkedRoadArray = new RoadGroup[4];

        CurOpenedLinkIndex.Clear();
        // A new list with all four directions restores full availability before OpenTheWay and
        // CheckCanLinkDirection narrow it again.
        CurCanLinkIndexList = new List<int>() { 0, 1, 2, 3 };
        PathCostToOriginRoom = 0;
        #endregion
        // Starting state: every original door area is shown and every new area hidden; OpenTheWay
        // swaps the pair for each direction it opens.
        for (int i = 0; i < DoorOriginAreaGoList.Count; i++)
        {
            DoorOriginAreaGoList[i].SetActive(true);
        }
        for (int i = 0; i < DoorNewAreaGoList.Count; i++)
        {
            DoorNewAreaGoList[i].SetActive(false);
        }

        if (MyTPM)
        {
            MyTPM.AssignRelativeRoom(this);
        }
        if (URPortal)
        {
            URPortal.AssignRelativeRoom(this);
        }

        // The prefab and value are read once per spawn and then used when ClearThisRoom grants the
        // speed buff.
        OutBattleSpdBuffPre = BuffPrefabBase.Instance.OutBattleSpdBuffPre.Asset as GameObject;
        OutBattleSpdBuffV = BuffPrefabBase.Instance.OutBattleSpdBuffValue;
        // Runs last, after all lists are reset, so the wave and loot actions are initialised
        // against this room's current state.
        InitRoomActions();
    }

    /// <summary>
    /// Must run after every OpenTheWay call for the room, because it reads ActivedNewAreaList and
    /// CurOpenedLinkIndex to build the active areas and the sort list.
    /// </summary>
    public virtual void InitRoomData()
    {
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            ActivedNewAreaList[i].InitNewArea(this);
        }
        // Up and down doors placed by PlaceTheDoor join the sort list here, so they are sorted
        // with the room's other objects.
        for (int i = 0; i < VDoorList.Count; i++)
        {
            NeedSortRenderObjList.Add(VDoorList[i]);
        }

        //将当前活跃区域列表清空
        //并重新生成以Changeable为基础的活跃列表
        List<int> ActiveIndexList = new List<int>() { 0, 1, 2, 3 };
        // Leaves the directions that have no passage. With opened directions {0, 3}, the result is
        // {1, 2}, so the down and left original areas stay active alongside the new up and right
        // areas.
        for (int i = 0; i < CurOpenedLinkIndex.Count; i++)
        {
            if (ActiveIndexList.Contains(CurOpenedLinkIndex[i]))
            {
                ActiveIndexList.Remove(CurOpenedLinkIndex[i]);
            }
        }
        // With no original areas the loop is skipped; otherwise each remaining direction must have
        // an entry in DoorOriginAreaGoList.
        if (DoorOriginAreaGoList.Count != 0)
        {
            for (int i = 0; i < ActiveIndexList.Count; i++)
            {
                ActivedRoomAreaList.Add(DoorOriginAreaGoList[ActiveIndexList[i]].GetComponent<ChangableRoomArea>());
            }
        }

        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            ActivedRoomAreaList.Add(ActivedNewAreaList[i]);
        }
        #region 为活跃ChangableRoomArea指定渲染排序物体
        // Null entries are skipped. Each active area first fills its own lists, which are then
        // merged into the room-wide sort and gizmo lists.
        for (int i = 0; i < ActivedRoomAreaList.Count; i++)
        {
            if (ActivedRoomAreaList[i])
            {
                ActivedRoomAreaList[i].AssignRenderSortObj();
                for (int j = 0; j < ActivedRoomAreaList[i].NeedRenderSortObjList.Count; j++)
                {
                    NeedSortRenderObjList.Add(ActivedRoomAreaList[i].NeedRenderSortObjList[j]);
                }
                for (int j = 0; j < ActivedRoomAreaList[i].AreaAnimedGizmosList.Count; j++)
                {
                    RoomAnimedGizmosList.Add(ActivedRoomAreaList[i].AreaAnimedGizmosList[j]);
                }
            }
        }
        #endregion

        // Reset on every init; ResetMidway restores the saved value after this call.
        HasBeenExplored = false;


        #region Init Activation
        IsCleared = IfClearedAtBegin;
        #endregion
    }
    /// <summary>
    /// Gives every wave and loot action this room as owner, then sorts the loot actions into
    /// equipment, currency and PAb groups.
    /// </summary>
    protected virtual void InitRoomActions()
    {
        for (int i = 0; i < SpawnSpecWaveEActList.Count; i++)
        {
            SpawnSpecWaveEActList[i].InitRoomAction(this);
        }

        m_OriEqLootActList.Clear();
        m_OriCurrLootActList.Clear();
        m_OriPAbLootActList.Clear();

        // Loot actions of any other class are initialised but join no group, so DecideAllLoot
        // never picks them; only DecideAndDropLootByIndex can drop them.
        for (int i = 0; i < RoomLootActList.Count; i++)
        {
            RoomLootActList[i].InitRoomAction(this);
            switch (RoomLootActList[i].OriginLootClass)
            {
                case LootManager.ClassOfLoot.Equipment:
                    m_OriEqLootActList.Add(RoomLootActList[i]);
                    break;
                case LootManager.ClassOfLoot.Currency:
                    m_OriCurrLootActList.Add(RoomLootActList[i]);
                    break;
                case LootManager.ClassOfLoot.PAb:
                    m_OriPAbLootActList.Add(RoomLootActList[i]);
                    break;
            }
        }

    }

    /// <summary>
    /// Builds DecidedSpawnWaveEActList. With ExternalWaveSetting the room first replaces its wave
    /// actions with the generator's list for the selected difficulty and room size.
    /// </summary>
    public virtual void DecideTotalEnemyWaveByCurWaveLv()
    {
        if (ExternalWaveSetting)
        {
            SpawnSpecWaveEActList.Clear();
            List<List<RoomActions.SpawnSpecificWaveEnemy>> tempList;
            // Selected levels 0 to 3 choose the normal, hard, challenge and hardcore lists; any
            // other value uses the normal list.
            switch (MainLevelScene.Instance.CurSelectLv)
            {
                case 0:
                    tempList = MMDungeonGenerator.MMDGIns.NormalActionList;
                    break;

                case 1:
                    tempList = MMDungeonGenerator.MMDGIns.HardActionList;
                    break;

                case 2:
                    tempList = MMDungeonGenerator.MMDGIns.ChallengeList;
                    break;

                case 3:
                    tempList = MMDungeonGenerator.MMDGIns.HardcoreList;
                    break;

                default:
                    tempList = MMDungeonGenerator.MMDGIns.NormalActionList;
                    break;

            }
            int index;
            switch (RoomSizeType)
            {
                case SizeTypeOfRoom.Small:
                    index = 0;
                    break;
                case SizeTypeOfRoom.Middle:
                    index = 1;
                    break;
                case SizeTypeOfRoom.Large:
                    index = 2;
                    break;
                default:
                    index = 1;
                    break;
            }
            SpawnSpecWaveEActList.Clear();
            // The generator's shared action objects are re-initialised for this room with
            // SpawnPosGroup as their spawn parent, so SpawnPosGroup must be set when
            // ExternalWaveSetting is on.
            for (int i = 0; i < tempList[index].Count; i++)
            {
                SpawnSpecWaveEActList.Add(tempList[index][i]);
                tempList[index][i].InitRoomAction(this, SpawnPosGroup.transform);
            }
        }

        DecidedSpawnWaveEActList.Clear();
        for (int i = 0; i < SpawnSpecWaveEActList.Count; i++)
        {
            // Normal rooms keep only the waves whose NeedOfCurWaveLv equals the current wave
            // level; other room classes keep every wave. At level 1 with wave levels {0, 1, 1}, a
            // normal room keeps two waves.
            if (SpawnSpecWaveEActList[i].NeedOfCurWaveLv == MMDungeonGenerator.MMDGIns.CurEnemyWaveLevel || RoomClass != ClassOfRoom.Normal)
            {
                DecidedSpawnWaveEActList.Add(SpawnSpecWaveEActList[i]);
            }
        }
    }
    #endregion
    /// <summary>
    /// Sets the object's room, adds or removes it without creating duplicates, and then switches
    /// its own render sorting to match.
    /// </summary>
    public virtual void UpdateNeedRenderSortObjList(BasicObj obj, bool toggle)
    {
        obj.RelativeDungRoom = this;
        if (toggle)
        {
            if (!NeedSortRenderObjList.Contains(obj))
            {
                NeedSortRenderObjList.Add(obj);
            }
        }
        else
        {
            if (NeedSortRenderObjList.Contains(obj))
            {
                NeedSortRenderObjList.Remove(obj);
            }
        }
        obj.ToggleRenderSort(toggle);
    }

    public void ToggleRoomMask(bool toggle)
    {
        if (RoomMask)
        {
            RoomMask.SetActive(toggle);
        }
    }

    /// <summary>
    /// Runs every frame only while the player is in this room, letting each alive enemy decide
    /// whether to show its off-screen position tip.
    /// </summary>
    protected virtual void Update()
    {
        if (CurIfPlayerInRoom)
        {
            if (CurRoomAliveEnemyList.Count > 0)
            {
                for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
                {
                    CurRoomAliveEnemyList[i].CheckIfShowPosTip();
                }
            }
        }
    }

    /// <summary>
    /// Neighbour cells use y+1 for up and x+1 for right: for Coordinate (3, 5) this gives up (3,
    /// 6), down (3, 4), left (2, 5) and right (4, 5). OpenTheWay, CheckCanLinkDirection and
    /// PlaceTheDoor read these arrays, so this must run first.
    /// </summary>
    public void GetAroundCoordinate()
    {
        Coord_Up = new int[] { Coordinate[0], Coordinate[1] + 1 };
        Coord_Down = new int[] { Coordinate[0], Coordinate[1] - 1 };
        Coord_Left = new int[] { Coordinate[0] - 1, Coordinate[1] };
        Coord_Right = new int[] { Coordinate[0] + 1, Coordinate[1] };
    }
    #region RoomDesign
    /// <summary>
    /// Turns direction toward into a passage: swaps the original area for the new one, records the
    /// new area for that direction, marks the direction opened, updates link availability with the
    /// neighbours and places a door.
    /// </summary>
    public virtual void OpenTheWay(int toward)
    {
        DoorOriginAreaGoList[toward].SetActive(false);
        DoorNewAreaGoList[toward].SetActive(true);
        RoomNewArea tempArea = DoorNewAreaGoList[toward].GetComponent<RoomNewArea>();
        ActivedNewAreaList.Add(tempArea);
        switch (toward)
        {
            case 0:
                ActivedUpNewArea = tempArea;
                break;
            case 1:
                ActivedDownNewArea = tempArea;
                break;
            case 2:
                ActivedLeftNewArea = tempArea;
                break;
            case 3:
                ActivedRightNewArea = tempArea;
                break;
        }

        CurOpenedLinkIndex.Add(toward);
        if (CurCanLinkIndexList.Contains(toward))
        {
            CurCanLinkIndexList.Remove(toward);
        }
        // PlaceTheDoor reads the neighbour room's class, so a room must already exist at the
        // neighbour cell of this direction.
        CheckCanLinkDirection();
        PlaceTheDoor(toward);
    }

    /// <summary>
    /// Needs OpenTheWay on both rooms first: it reads this room's new area for the direction and
    /// the neighbour's new area on the opposite side.
    /// </summary>
    public void AssignLinkedNewArea(int selfNewAreaDir)
    {
        //该调用来源于RoadGroup控制的扩展区生成
        //为将要进行生成的新区域指定最终生成后的所属房间以及进入坐标
        RoomNewArea tempNewArea = null;
        int[] tempCoord = new int[2];
        switch (selfNewAreaDir)
        {
            case 0:
                tempNewArea = ActivedUpNewArea;
                tempCoord = Coord_Up;
                break;
            case 1:
                tempNewArea = ActivedDownNewArea;
                tempCoord = Coord_Down;
                break;
            case 2:
                tempNewArea = ActivedLeftNewArea;
                tempCoord = Coord_Left;
                break;
            case 3:
                tempNewArea = ActivedRightNewArea;
                tempCoord = Coord_Right;
                break;
        }
        // The neighbour comes from the generator's grid at the cell for selfNewAreaDir.
        tempNewArea.LinkedRoom = MMDungeonGenerator.MMDGIns.GetARoomByCoordinate(tempCoord);
        RoomNewArea tempLinkArea = null;
        switch (selfNewAreaDir)
        {
            case 0:
                // The paired area is always the neighbour's opposite side: up pairs with its down
                // area, down with up, left with right and right with left.
                tempLinkArea = tempNewArea.LinkedRoom.ActivedDownNewArea;
                LinkedUpRoom = tempNewArea.LinkedRoom;
                LinkedDungRoomArray[0] = tempNewArea.LinkedRoom;
                break;
            case 1:
                tempLinkArea = tempNewArea.LinkedRoom.ActivedUpNewArea;
                LinkedDownRoom = tempNewArea.LinkedRoom;
                LinkedDungRoomArray[1] = tempNewArea.LinkedRoom;
                break;
            case 2:
                tempLinkArea = tempNewArea.LinkedRoom.ActivedRightNewArea;
                LinkedLeftRoom = tempNewArea.LinkedRoom;
                LinkedDungRoomArray[2] = tempNewArea.LinkedRoom;
                break;
            case 3:
                tempLinkArea = tempNewArea.LinkedRoom.ActivedLeftNewArea;
                LinkedRightRoom = tempNewArea.LinkedRoom;
                LinkedDungRoomArray[3] = tempNewArea.LinkedRoom;
                break;
        }
        // The new area stores where the player should enter the neighbouring room, taken from that
        // room's facing area.
        tempNewArea.LinkedPos = tempLinkArea.PosForEnterRoom;

    }

    //双向连接：检查与自身相连的那个房间的可用方向，并同步删掉相应的可用方向索引
    public void CheckCanLinkDirection()
    {
        // For each still-free direction whose neighbour cell holds a room, the direction is
        // dropped here and the opposite one on the neighbour. With free {1, 2} and a room to the
        // left, 2 is removed here and 3 from that left room.
        int[] tempCoord = new int[2];
        List<int> DelList = new List<int>();
        int LinkIndex = 0;
        for (int i = 0; i < CurCanLinkIndexList.Count; i++)
        {
            switch (CurCanLinkIndexList[i])
            {
                case 0:
                    tempCoord = Coord_Up;
                    LinkIndex = 1;
                    break;
                case 1:
                    tempCoord = Coord_Down;
                    LinkIndex = 0;
                    break;
                case 2:
                    tempCoord = Coord_Left;
                    LinkIndex = 3;
                    break;
                case 3:
                    tempCoord = Coord_Right;
                    LinkIndex = 2;
                    break;
            }
            if (MMDungeonGenerator.MMDGIns.IfTheCoordHasARoom(tempCoord))
            {
                DelList.Add(CurCanLinkIndexList[i]);
                DungeonRoom tempRoom = MMDungeonGenerator.MMDGIns.GetARoomByCoordinate(tempCoord);
                if (tempRoom.CurCanLinkIndexList.Contains(LinkIndex))
                {
                    tempRoom.CurCanLinkIndexList.Remove(LinkIndex);
                }
            }
        }
        // Removal is deferred to this second loop because the first one iterates over
        // CurCanLinkIndexList itself.
        for (int i = 0; i < DelList.Count; i++)
        {
            if (CurCanLinkIndexList.Contains(DelList[i]))
            {
                CurCanLinkIndexList.Remove(DelList[i]);
            }
        }
    }

    public List<int> FindAroundUnLinkedDir()
    {//寻找四周未被封死的方向
        // The result holds the directions that are neither free nor opened. With free {1} and
        // opened {0}, the result is {2, 3}.
        List<int> fullTowardIndexList = new List<int>() { 0, 1, 2, 3 };
        for (int i = 0; i < CurCanLinkIndexList.Count; i++)
        {
            fullTowardIndexList.Remove(CurCanLinkIndexList[i]);
        }
        for (int i = 0; i < CurOpenedLinkIndex.Count; i++)
        {
            fullTowardIndexList.Remove(CurOpenedLinkIndex[i]);
        }
        return fullTowardIndexList;
    }

    /// <summary>
    /// Spawns the door for one opened direction from the room pool, parents it to that direction's
    /// door transform and records it by direction.
    /// </summary>
    protected void PlaceTheDoor(int towardIndex)
    {
        #region Get Optimized Coord And Parent Transform of Door By Index
        int[] particalCoord = new int[2];
        Transform targetDoorParent = null;
        DataPreLoad.DOOR_POSITION doorPosition = DataPreLoad.DOOR_POSITION.UP;
        switch (towardIndex)
        {
            //Up
            case 0:
                particalCoord = Coord_Up;
                targetDoorParent = UpDoorTrans;
                doorPosition = DataPreLoad.DOOR_POSITION.UP;
                break;
            //Down
            case 1:
                particalCoord = Coord_Down;
                targetDoorParent = DownDoorTrans;
                doorPosition = DataPreLoad.DOOR_POSITION.DOWN;
                break;
            //Left
            case 2:
                particalCoord = Coord_Left;
                targetDoorParent = LeftDoorTrans;
                doorPosition = DataPreLoad.DOOR_POSITION.LEFT;
                break;
            //Right
            case 3:
                particalCoord = Coord_Right;
                targetDoorParent = RightDoorTrans;
                doorPosition = DataPreLoad.DOOR_POSITION.RIGHT;
                break;
        }

        // A boss-room neighbour gets the boss door type; every other neighbour class gets a normal
        // door.
        DungeonRoom targetRoom = MMDungeonGenerator.MMDGIns.GetARoomByCoordinate(particalCoord);
        Door.TypeOfDoor TargetDoorType = Door.TypeOfDoor.NormalDoor;
        if (targetRoom.RoomClass == ClassOfRoom.BossRoom)
        {
            TargetDoorType = Door.TypeOfDoor.BossDoor;
        }
        #endregion
        GameObject DoorPrefab = DataPreLoad.GetDoor(doorPosition, TargetDoorType);
        if (DoorPrefab == null)
        {
            Debug.LogError("-----未找到门Prefab: " + DoorPrefabPath);
            return;
        }
        // A missing Door component is only logged; the following lines still use tempDoor.
        Door tempDoor = RoomComponentPool.Spawn(DoorPrefab).GetComponent<Door>();
        if (!tempDoor)
        {
            Debug.Log(DoorPrefab.gameObject.name + " | " + TargetDoorType.ToString() + " | " + gameObject.name);
        }
        tempDoor.transform.SetParent(targetDoorParent);
        tempDoor.transform.localPosition = Vector3.zero;
        tempDoor.InitDoor();

        #region Record this Door        
        // Up and down doors also join VDoorList so their render sorting can be toggled together.
        switch (towardIndex)
        {
            case 0:
                UpDoor = tempDoor;
                tempDoor.DoorDirectionType = Door.DirOfDoor.Up;
                VDoorList.Add(tempDoor);
                break;
            case 1:
                DownDoor = tempDoor;
                tempDoor.DoorDirectionType = Door.DirOfDoor.Down;
                VDoorList.Add(tempDoor);
                break;
            case 2:
                LeftDoor = tempDoor;
                tempDoor.DoorDirectionType = Door.DirOfDoor.Left;
                break;
            case 3:
                RightDoor = tempDoor;
                tempDoor.DoorDirectionType = Door.DirOfDoor.Right;
                break;
        }
        #endregion
    }

    /// <summary>
    /// Only the room the generator marked as linked to the boss room places the portal, and only
    /// when a boss room exists.
    /// </summary>
    public void PlaceBossRoomPortal(int towardIndex)
    {
        if (MMDungeonGenerator.MMDGIns.NRoomLinkedBossRoom != this)
        {
            return;
        }
        BasicBossRoom bossRoom = MMDungeonGenerator.MMDGIns.CurBossRoom;
        if (bossRoom == null)
        {
            return;
        }
        CurCanLinkIndexList.Remove(towardIndex);
        // The portal is placed at the original area's position for that direction and parented
        // under AllInteractObjParent, not under a door transform.
        Transform where = DoorOriginAreaGoList[towardIndex].transform;
        GameObject DoorPrefab = null;
        switch (towardIndex)
        {
            case 0:
                DoorPrefab = DataPreLoad.GetDoor(DataPreLoad.DOOR_POSITION.UP, Door.TypeOfDoor.BossDoor);
                break;
            case 1:
                DoorPrefab = DataPreLoad.GetDoor(DataPreLoad.DOOR_POSITION.DOWN, Door.TypeOfDoor.BossDoor);
                break;
            case 2:
                DoorPrefab = DataPreLoad.GetDoor(DataPreLoad.DOOR_POSITION.LEFT, Door.TypeOfDoor.BossDoor);
                break;
            case 3:
                DoorPrefab = DataPreLoad.GetDoor(DataPreLoad.DOOR_POSITION.RIGHT, Door.TypeOfDoor.BossDoor);
                break;
        }
        if (DoorPrefab == null)
        {
            Debug.LogError("-----未找到Boss门Prefab: " + towardIndex.ToString());
            return;
        }
        MyBossRoomPortal = RoomComponentPool.Spawn(DoorPrefab).GetComponent<BossRoomDoorPortal>();
        MyBossRoomPortal.transform.position = where.position;
        MyBossRoomPortal.transform.parent = AllInteractObjParent;
        Door.DirOfDoor tempEnumDir = Door.DirOfDoor.Up;
        int bossRoomLinkIndex = 0;
        // The boss room's link index is the opposite direction: placing toward 0 (up) links the
        // boss room on 1 (down), and 2 (left) pairs with 3 (right).
        switch (towardIndex)
        {
            case 0:
                tempEnumDir = Door.DirOfDoor.Up;
                bossRoomLinkIndex = 1;
                break;
            case 1:
                tempEnumDir = Door.DirOfDoor.Down;
                bossRoomLinkIndex = 0;
                break;
            case 2:
                tempEnumDir = Door.DirOfDoor.Left;
                bossRoomLinkIndex = 3;
                break;
            case 3:
                tempEnumDir = Door.DirOfDoor.Right;
                bossRoomLinkIndex = 2;
                break;
        }
        MyBossRoomPortal.InitBossRoomDoorPortal(this, tempEnumDir);

        // Links are written on both sides, and each side records its direction as opened so that
        // direction counts as a passage.
        AddLinkedRoom(bossRoom, towardIndex);
        CurOpenedLinkIndex.Add(towardIndex);

        bossRoom.AddLinkedRoom(this, bossRoomLinkIndex);
        bossRoom.CurOpenedLinkIndex.Add(bossRoomLinkIndex);
    }

    //对四个方向邻居房间的获取，输入参数为房间间道路状态索引
    public DungeonRoom GetRoomByLinkToward(int towardIndex)
    {
        // An index outside 0 to 3 leaves tempCoord as [0, 0], so the lookup uses that cell.
        int[] tempCoord = new int[2];
        switch (towardIndex)
        {
            case 0:
                tempCoord = Coord_Up;
                break;
            case 1:
                tempCoord = Coord_Down;
                break;
            case 2:
                tempCoord = Coord_Left;
                break;
            case 3:
                tempCoord = Coord_Right;
                break;
        }
        return MMDungeonGenerator.MMDGIns.GetARoomByCoordinate(tempCoord);
    }
    public virtual void AddLinkedRoom(DungeonRoom targetLinkRoom, int linkTypeIndex)
    {
        // Overwrites the slot for that direction; linkTypeIndex must be 0 to 3.
        LinkedDungRoomArray[linkTypeIndex] = targetLinkRoom;
    }
    public virtual void AddAllLinkedRoad(RoadGroup road, int linkTypeIndex)
    {
        AllLinkedRoadArray[linkTypeIndex] = road;
    }
    public virtual void AddExpandRoad(RoadGroup road, int linkTypeIndex)
    {
        ExpandedRoadArray[linkTypeIndex] = road;
    }
    #endregion

    #region RoomWork
    #region RenderSort
    public void ToggleVDoorRenderSort(bool toggle)
    {
        for (int i = 0; i < VDoorList.Count; i++)
        {
            // Applies to the up and down doors only, because only those are in VDoorList.
            VDoorList[i].ToggleRenderSort(toggle);
        }

    }

    #endregion
    #region Gizmos
    public virtual void SetRoomGizmos()
    {
        
    }
    #endregion
    #region Player Action

    ///当玩家进入房间时，进行如下操作
    ///  [玩家-房间] 设定玩家所属房间为本房间, 且玩家在此房间时为遮罩子对象状态，一开始为开启
    ///  激活所有的陷阱进入作用条件
    ///  激活房间物体的动画状态
    ///  渲染排序动态物体
    ///  开启门编辑箭头
    /// 
    ///当再次进入已探索过的房间时，进行如下操作
    ///  开启门组件位置提示
    ///  开启位置提示UI —— 物体出现在屏幕外时实现
    /// 
    public virtual void OnPlayerEnterRoom()
    {
        // Re-entering the room the player already belongs to does nothing, so the steps below run
        // once per entry.
        Player playerSc = MainLevelScene.PlayerSc;
        if (playerSc.RelativeDungRoom == this)
        {
            return;
        }
        ToggleRoomMask(false);
        // The previous room's exit runs before this room claims the player, so its sorting, traps
        // and tips are switched off first.
        if (playerSc.RelativeDungRoom)
        {
            playerSc.RelativeDungRoom.OnExitRoom();
        }
        playerSc.RelativeDungRoom = this;
        CurIfPlayerInRoom = true;

        playerSc.AmActionOnOwnerEnterNewRoom();
        UIManager.UIMInstance.LeaveMachineLabByBackpack();
        ToggleRoomObjRenderSort(true);
        ToggleRoomGizmosAnimator(true);
        AllTrapEnterWork();
        // First visits only: the room is recorded as discovered and the unexplored-room trigger
        // fires, plus the event-room trigger for under rooms.
        if (!HasBeenExplored)
        {
            HasBeenExplored = true;
            MMDungeonGenerator.MMDGIns.RecordDiscoveredRoom(this);
            playerSc.TriggerOnEnterUnexpRoomPAb();
            if (RoomClass == ClassOfRoom.UnderRoom)
            {
                playerSc.TriggerOnEnterNewEventRoom();
            }
        }

        MachineLabUI.Instance.ToggleArmoryTip(IsCleared);
        MachineLabUI.Instance.ToggleMapTip(IsCleared);
        // An uncleared room other than an under room locks the player in: teleporters go off,
        // doors close, any out-of-battle speed buff is removed and the minimap hides.
        if (!IsCleared)
        {
            if (RoomClass != ClassOfRoom.UnderRoom)
            {
                MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(false);
                CloseRoomAllDoors();
                if (BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff != null)
                {
                    playerSc.RemoveBuffByIns(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff, Buff.TypeOfEnding.NaturalEnding);
                    BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = null;
                }
                UIManager.UIMInstance.LMapManager.ToggleMiniMap(false);
            }
        }
        else
        {
            // A cleared room enables its teleporter, opens the doors if set to, reopens a linked
            // under-room portal and shows the minimap.
            ToggleMyRoomTPM(true);
            if (IfAutoOpenDoorOnCleared == true)
            {
                OpenRoomAllDoors();
            }
            if (URPortal && URPortal.PortalOwnerType == UnderRoomPortal.OwnerOfPortal.NormalRoom && URPortal.IfSetInUse)
            {
                if (URPortal.LinkedRoom)
                {
                    URPortal.OpenThePortal();
                    LittleMapManager.ChangeMapIcon(this, LittleMapManager.RoomIconType.UnderRoom, LittleMapManager.ActionType.Add);
                }

            }
            UIManager.UIMInstance.LMapManager.ToggleMiniMap(true);
        }
        UIManager.UIMInstance.LMapManager.ResetLittleMapPos();
        UIManager.UIMInstance.LMapManager.UpdateMiniMap();
        // Music follows the room class; normal and boss rooms switch tracks only when a different
        // one is playing, then pick the filter from the cleared state.
        switch (RoomClass)
        {
            case ClassOfRoom.Normal:
                if (AudioManager.AudioMngIns.CurBGMType != AudioManager.TypeOfBGM.Combat_Normal)
                {
                    AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Combat_Normal, AudioManager.TypeOfBGMLinkUp.Immediately);
                }                
                if (!IsCleared)
                {
                    AudioManager.AudioMngIns.RecoverCurBGMToOrigin();
                }
                else
                {
                    AudioManager.AudioMngIns.SetCurBGMLFPass_AfterBattle();
                }                
                break;
            case ClassOfRoom.BossRoom:
                if (AudioManager.AudioMngIns.CurBGMType != AudioManager.TypeOfBGM.Combat_Boss)
                {
                    AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Combat_Boss, AudioManager.TypeOfBGMLinkUp.Immediately);
                }
                if (!IsCleared)
                {
                    AudioManager.AudioMngIns.RecoverCurBGMToOrigin();
                }                    
                else
                {
                    AudioManager.AudioMngIns.SetCurBGMLFPass_TotalPeace();
                }                    
                break;
            case ClassOfRoom.UnderRoom:
                AudioManager.AudioMngIns.StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
                break;
            case ClassOfRoom.Origin:
                AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.BornPlace, AudioManager.TypeOfBGMLinkUp.Immediately);
                break;
        }

        // The portal's render sorting is enabled only while it is active in the hierarchy;
        // OnExitRoom has the matching check.
        if (URPortal && URPortal.gameObject.activeInHierarchy)
        {
            URPortal.ToggleRenderSort(true);
        }
    }

    ///当玩家离开房间时，进行如下操作
    ///  [玩家-房间] 玩家所属房间为空
    ///  关闭所有的陷阱进入作用条件
    ///  关闭房间物体的动画状态
    ///  渲染排序动态物体
    ///  关闭门编辑箭头
    /// 
    /// 当玩家离开一个已探索过的房间时，进行如下操作
    ///  关闭门组件位置提示
    ///  关闭位置提示UI
    ///  
    protected virtual bool CheckRoomIfCleared()
    {
        // Cleared means no alive enemies; waves that are still spawning are not considered here.
        bool cleared = true;
        if (CurRoomAliveEnemyList.Count > 0)
        {
            cleared = false;
        }
        return cleared;
    }

    /// <summary>
    /// Boss rooms always report a battle; normal rooms only while enemies are alive; every other
    /// class reports none.
    /// </summary>
    public virtual bool CheckRoomIfHasBattle()
    {
        if (RoomClass == ClassOfRoom.Normal)
        {
            if (CurRoomAliveEnemyList.Count > 0)
            {
                return true;
            }
            return false;
        }
        else if (RoomClass == ClassOfRoom.BossRoom)
        {
            return true;
        }
        return false;
        
    }

    public virtual void GetCurEnemyReady()
    {
        for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
        {
            CurRoomAliveEnemyList[i].ActiveAndGetReady();
        }
    }
    public virtual void OnExitBattle()
    {
        
    }

    public virtual void CloseRoomAllDoors()
    {
        // Closing forces vertical door sorting on before the doors of the active new areas shut.
        ToggleVDoorRenderSort(true);
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            if (ActivedNewAreaList[i].RelativeDoor)
            {
                ActivedNewAreaList[i].RelativeDoor.CloseTheDoor();
            }
        }
    }

    public virtual void OpenRoomAllDoors()
    {
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            if (ActivedNewAreaList[i].RelativeDoor)
            {
                ActivedNewAreaList[i].RelativeDoor.OpenTheDoor();
            }
        }
        // The boss portal opens together with the doors, so a cleared room releases both exits.
        if (MyBossRoomPortal)
        {
            MyBossRoomPortal.OpenPortal();
        }
    }

    /// <summary>
    /// Only the first active area whose door faces dir is closed, then the method returns.
    /// </summary>
    public virtual void CloseRoomDirectionDoor(Door.DirOfDoor dir)
    {
        ToggleVDoorRenderSort(true);
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            if (ActivedNewAreaList[i].RelativeDoor && 
                ActivedNewAreaList[i].RelativeDoor.DoorDirectionType == dir)
            {
                ActivedNewAreaList[i].RelativeDoor.CloseTheDoor();
                return;
            }
        }
    }

    public virtual void OpenRoomDirectionDoor(Door.DirOfDoor dir)
    {
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            if (ActivedNewAreaList[i].RelativeDoor &&
                ActivedNewAreaList[i].RelativeDoor.DoorDirectionType == dir)
            {
                ActivedNewAreaList[i].RelativeDoor.OpenTheDoor();
                return;
            }
        }
    }

    /// <summary>
    /// No null check here, so every active new area must have a RelativeDoor before this is called.
    /// </summary>
    public void SetRoomAllDoorsClosed()
    {
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            ActivedNewAreaList[i].RelativeDoor.SetDoorClosed();
        }
    }

    public void SetRoomAllDoorsOpened()
    {
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            ActivedNewAreaList[i].RelativeDoor.SetDoorOpened();
        }
    }

    /// <summary>
    /// Undoes room entry: sorting, vertical doors, animators and traps switch off, the mask
    /// returns, and every position tip is hidden.
    /// </summary>
    public virtual void OnExitRoom()
    {
        CurIfPlayerInRoom = false;
        ToggleRoomObjRenderSort(false);
        ToggleVDoorRenderSort(false);
        ToggleRoomGizmosAnimator(false);
        AllTrapQuitWork();
        if (RoomMask)
        {
            RoomMask.SetActive(true);
            // Movement sound stops only when a mask exists and the player object is present.
            if (MainLevelScene.PlayerSc)
            {
                MainLevelScene.PlayerSc.StopMovingSE();
            }
        }

        if (URPortal)
        {
            URPortal.ClosePosTip();
        }
        BattleInfoShowMng.BIMInstance.DespawnAllEnemyPosTip();
        for (int i = 0; i < ActivedNewAreaList.Count; i++)
        {
            if (ActivedNewAreaList[i].RelativeDoor)
            {
                ActivedNewAreaList[i].RelativeDoor.CloseDoorPosTip();
            }
        }
        if (MyBossRoomPortal)
        {
            MyBossRoomPortal.CloseTip();
        }
        if (URPortal && URPortal.gameObject.activeInHierarchy)
        {
            URPortal.ToggleRenderSort(false);
        }
    }

    #endregion
    #region Others
    public virtual void ToggleRoomObjRenderSort(bool toggle)
    {
        // Alive enemies are toggled along with the static sort list, so enemies spawned in this
        // room follow the same sorting state.
        for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
        {
            CurRoomAliveEnemyList[i].ToggleRenderSort(toggle);
        }
        for (int i = 0; i < NeedSortRenderObjList.Count; i++)
        {
            NeedSortRenderObjList[i].ToggleRenderSort(toggle);
        }
    }

    public virtual void ToggleRoomGizmosAnimator(bool toggle)
    {
        for (int i = 0; i < RoomAnimedGizmosList.Count; i++)
        {
            RoomAnimedGizmosList[i].ToggleMyAnimator(toggle);
        }
    }

    /// <summary>
    /// Only traps flagged IfEnterWorkOnRoomActive start on entry, while AllTrapQuitWork stops every
    /// trap on exit.
    /// </summary>
    protected void AllTrapEnterWork()
    {
        for (int i = 0; i < RoomTrapList.Count; i++)
        {
            if (RoomTrapList[i].IfEnterWorkOnRoomActive)
            {
                RoomTrapList[i].EnterWork();
            }
        }
    }

    protected void AllTrapQuitWork()
    {
        for (int i = 0; i < RoomTrapList.Count; i++)
        {
            RoomTrapList[i].QuitWork();
        }
    }
    /// <summary>
    /// On a failed run the enemies stay in place but their behaviour trees stop running.
    /// </summary>
    public virtual void OnPlayFailedInTheRoom()
    {
        StopAllEnemyBehav();
    }
    #endregion
    #endregion

    #region EnemySection
    public virtual void CheckPassedClearCondition()
    {

    }
    /// <summary>
    /// Iterates a copy so the loop stays stable if Death leads to OnMyEnemyDie removing entries
    /// from the live list.
    /// </summary>
    public void KillAllAliveEnemy()
    {
        List<Enemy> TempList = new List<Enemy>();
        for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
        {
            TempList.Add(CurRoomAliveEnemyList[i]);
        }
        for (int i = 0; i < TempList.Count; i++)
        {
            TempList[i].Death();
        }
    }
    public virtual void OnMyEnemySpawn(Enemy theEnemy)
    {

    }
    /// <summary>
    /// Called for each enemy that dies here: removes it, counts the kill and then checks for the
    /// next wave or the clear.
    /// </summary>
    public virtual void OnMyEnemyDie(Enemy theEnemy)
    {
        if (CurRoomAliveEnemyList.Contains(theEnemy))
        {
            CurRoomAliveEnemyList.Remove(theEnemy);
        }
        AddKilledEnemyCount(theEnemy);
        CheckIfNextWaveOrCleared();
    }

    /// <summary>
    /// Enemies of any other strength class raise only the total kill count.
    /// </summary>
    protected virtual void AddKilledEnemyCount(Enemy theEnemy)
    {
        if (!IsCleared)
        {
            TotalKilledEnemyNum += 1;
            switch (theEnemy.EnemyStrengthClass)
            {
                case Enemy.StrengthOfEnemy.Normal:
                    TotalKilledNorEnemyNum += 1;
                    break;
                case Enemy.StrengthOfEnemy.Elite:
                    TotalKilledEliEnemyNum += 1;
                    break;
            }
        }
    }

    /// <summary>
    /// While any wave is still spawning, nothing happens. Otherwise the next wave starts once alive
    /// enemies drop to the current wave's threshold; for example, with 3 waves, index 0, threshold
    /// 2 and 2 alive, wave 1 spawns.
    /// </summary>
    protected virtual void CheckIfNextWaveOrCleared()
    {
        int spawningCount = 0;
        for (int i = 0; i < DecidedSpawnWaveEActList.Count; i++)
        {
            if (DecidedSpawnWaveEActList[i].IsSpawning == true)
            {
                spawningCount += 1;
            }
        }
        if (spawningCount > 0)
        {
            return;
        }
        if (SpawnNewEnemyPermission == true && DecidedSpawnWaveEActList.Count > 0 
            && CurEnemyWaveIndex > -1 && CurEnemyWaveIndex < DecidedSpawnWaveEActList.Count - 1 && CurRoomAliveEnemyList.Count <= DecidedSpawnWaveEActList[CurEnemyWaveIndex].TriggerNextWaveEnemyNum)
        {
            DecidedSpawnWaveEActList[CurEnemyWaveIndex + 1].SpawnTheWaveEnemyByEffect();
        }

        if (CurRoomAliveEnemyList.Count == 0)
        {
            spawningCount = 0;
            for (int i = 0; i < DecidedSpawnWaveEActList.Count; i++)
            {
                if (DecidedSpawnWaveEActList[i].IsSpawning == true)
                {
                    spawningCount += 1;
                }
            }

            if (spawningCount == 0)
            {
                // The clear needs no alive enemies, nothing spawning, and either the last wave
                // reached or a list of zero or one waves.
                if (DecidedSpawnWaveEActList.Count == 1 || CurEnemyWaveIndex == DecidedSpawnWaveEActList.Count - 1 || DecidedSpawnWaveEActList.Count == 0)
                {
                    OnTheLastEnemyKilled();
                }
            }
        }        
    }

    /// <summary>
    /// Only normal rooms clear here, and clearing also despawns every enemy projectile.
    /// </summary>
    protected virtual void OnTheLastEnemyKilled()
    {
        if (RoomClass == ClassOfRoom.Normal)
        {
            ClearThisRoom();
            MainLevelScene.Instance.EnermyProjectilePool.DespawnAll();
        }
        
    }

    /// <summary>
    /// The IsCleared guard makes repeated calls do nothing, so loot and rewards are given once.
    /// </summary>
    public virtual void ClearThisRoom()
    {
        if (IsCleared)
        {
            return;
        }
        MachineLabUI.Instance.ToggleArmoryTip(true);
        MachineLabUI.Instance.ToggleMapTip(true);
        SpawnNewEnemyPermission = false;
        IsCleared = true;
        KillAllAliveEnemy();
        if (IfAutoOpenDoorOnCleared)
        {
            OpenRoomAllDoors();
        }
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(true);
        // Normal and boss rooms run the same drops and differ only in the boolean passed to the
        // extra drops; other classes drop nothing here.
        switch (RoomClass)
        {
            case ClassOfRoom.Normal:
                DecideAndDropAllLoot();
                LootManager.LootMngIns.AdditionHEDrop(this, false);
                LootManager.LootMngIns.AdditionSMNSDDrop(this, false);
                LootManager.LootMngIns.AdditionGearDrop(LootManager.DROP_GEAR_ACTION_LIM.ONLY_WEAPON, this, false, 1);
                LootManager.LootMngIns.AdditionGearDrop(LootManager.DROP_GEAR_ACTION_LIM.EXPECT_WEAPON, this, false, 1);
                break;
            case ClassOfRoom.BossRoom:
                DecideAndDropAllLoot();
                LootManager.LootMngIns.AdditionHEDrop(this, true);
                LootManager.LootMngIns.AdditionSMNSDDrop(this, true);
                LootManager.LootMngIns.AdditionGearDrop(LootManager.DROP_GEAR_ACTION_LIM.ONLY_WEAPON, this, true, 1);
                LootManager.LootMngIns.AdditionGearDrop(LootManager.DROP_GEAR_ACTION_LIM.EXPECT_WEAPON, this, true, 1);
                break;
        }
        //引導第一個戰鬥房間的特殊機制
        if (MainLevelScene.PlayerSc.SpdUpAfterClear == true && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff == null)
        {
            // The buff is kept in BuffPrefabBase, so only one exists at a time; entering an
            // uncleared room removes it and sets the reference back to null.
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = ThePlayer.SpawnAndAssignBuff<Player>(OutBattleSpdBuffPre, ThePlayer, OutBattleSpdBuffV);
            ThePlayer.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
        }
        if (URPortal && URPortal.PortalOwnerType == UnderRoomPortal.OwnerOfPortal.NormalRoom && URPortal.IfSetInUse)
        {
            if (URPortal.LinkedRoom)
            {
                URPortal.OpenThePortal();
                LittleMapManager.ChangeMapIcon(this, LittleMapManager.RoomIconType.UnderRoom, LittleMapManager.ActionType.Add);
                // The portal sound plays one second later, through the coroutine below.
                StartCoroutine(DelySEEventPortalShow());
            }

        }
        // Setting HasBeenExplored here also covers rooms cleared without ever being entered.
        MMDungeonGenerator.MMDGIns.OnPlayerClearARoom(this);

        AudioManager.AudioMngIns.PlayClearRoomSE(ThePlayer.transform.position);
        AudioManager.AudioMngIns.SetCurBGMLFPass_AfterBattle();
        UIManager.ShowRoomCompTip();
        UIManager.UIMInstance.LMapManager.ToggleMiniMap(true);

        HasBeenExplored = true;
        MainLevelScene.PlayerSc.TriggerOnOutOfCombat();
        if (PlayerAimPos.instance != null)
            PlayerAimPos.instance.ClearAllEnterData();
    }

    /// <summary>
    /// Waits one second after the portal opens, then plays its sound at the portal position.
    /// </summary>
    protected IEnumerator DelySEEventPortalShow()
    {
        yield return new WaitForSeconds(1f);
        AudioManager.AudioMngIns.PlayEventPortalShowSE(URPortal.transform.position);
    }
    /// <summary>
    /// Marks the room cleared and opens it without loot, audio, UI or rewards; unlike ClearThisRoom
    /// it has no IsCleared guard.
    /// </summary>
    public virtual void ClearRoomFunctionally()
    {
        SpawnNewEnemyPermission = false;
        IsCleared = true;
        KillAllAliveEnemy();
        if (IfAutoOpenDoorOnCleared)
        {
            OpenRoomAllDoors();
        }
        MMDungeonGenerator.MMDGIns.ToggleAllDiscoveredRoomTPM(true);
    }
    /// <summary>
    /// Stops every decided wave, forbids new spawns and empties the wave list, so
    /// CheckIfNextWaveOrCleared treats the room as having no waves left.
    /// </summary>
    public virtual void SuspendSpawningEnemy()
    {
        for (int i = 0; i < DecidedSpawnWaveEActList.Count; i++)
        {
            DecidedSpawnWaveEActList[i].StopSpawnEnemy();
        }
        SpawnNewEnemyPermission = false;
        DecidedSpawnWaveEActList.Clear();
        CurEnemyWaveIndex = -1;
    }
    public virtual void StopAllEnemyWorking()
    {
        for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
        {
            CurRoomAliveEnemyList[i].StopWorking();
        }
    }
    /// <summary>
    /// Enemies stay alive and listed; only their behaviour-tree main part is turned off, with this
    /// room object as the caller.
    /// </summary>
    public virtual void StopAllEnemyBehav()
    {
        for (int i = 0; i < CurRoomAliveEnemyList.Count; i++)
        {
            CurRoomAliveEnemyList[i].ToggleExeBTMainPartPermission(false, gameObject);
        }
    }
    #endregion
    #region LootSection
    /// <summary>
    /// Deciding must come first, because DropAllLoot only spawns what DecidedLootActList holds.
    /// </summary>
    public void DecideAndDropAllLoot()
    {
        DecideAllLoot();
        DropAllLoot();
    }
    /// <summary>
    /// Takes the first N actions of each group, with N from DecideLootActListNum. PAb loot is
    /// decided only in under and origin rooms; otherwise m_DecidedPAbLootActList keeps its earlier
    /// contents but adds nothing to DecidedLootActList.
    /// </summary>
    protected virtual void DecideAllLoot()
    {
        
        DecidedLootActList.Clear();

        int decideEqLootActNum = DecideLootActListNum(LootManager.ClassOfLoot.Equipment);

        #region Decide Equipment Drops
        m_DecidedEqLootActList.Clear();
        for (int i = 0; i < decideEqLootActNum; i++)
        {
            m_DecidedEqLootActList.Add(m_OriEqLootActList[i]);
            DecidedLootActList.Add(m_OriEqLootActList[i]);
        }
        #endregion

        #region Decide Currency Drops
        int decideCurrLootActNum = DecideLootActListNum(LootManager.ClassOfLoot.Currency);
        m_DecidedCurrLootActList.Clear();
        for (int i = 0; i < decideCurrLootActNum; i++)
        {
            m_DecidedCurrLootActList.Add(m_OriCurrLootActList[i]);
            DecidedLootActList.Add(m_OriCurrLootActList[i]);
        }
        #endregion

        #region Decide PAb Drops
        if (RoomClass == ClassOfRoom.UnderRoom || RoomClass == ClassOfRoom.Origin)
        {
            int decidePAbLootActNum = DecideLootActListNum(LootManager.ClassOfLoot.PAb);
            m_DecidedPAbLootActList.Clear();
            for (int i = 0; i < decidePAbLootActNum; i++)
            {
                m_DecidedPAbLootActList.Add(m_OriPAbLootActList[i]);
                DecidedLootActList.Add(m_OriPAbLootActList[i]);
            }
        }
        #endregion
        for (int i = 0; i < DecidedLootActList.Count; i++)
        {
            DecidedLootActList[i].DecideTheLoot();
        }
    }

    /// <summary>
    /// Counts how many actions of one class to use. With two or fewer actions: level below 2 gives
    /// 1, otherwise all. With three or more: levels 0, 1, 2 give 1, 2, 3 (or 2, 3, 4 with four or
    /// more), level 3 gives all, and any other level gives 0.
    /// </summary>
    protected int DecideLootActListNum(LootManager.ClassOfLoot type)
    {
        int LootActNum = 0;
        int targetActNumI = 0;
        switch (type)
        {
            case LootManager.ClassOfLoot.Equipment:
                targetActNumI = m_OriEqLootActList.Count;
                break;
            case LootManager.ClassOfLoot.Currency:
                targetActNumI = m_OriCurrLootActList.Count;
                break;
            case LootManager.ClassOfLoot.PAb:
                targetActNumI = m_OriPAbLootActList.Count;
                break;
        }
        if (targetActNumI > 0)
        {
            switch (LootDropNumType)
            {
                case TypeOfLootDropNum.ByWaveLv:
                    // The cast truncates the wave level to an int before the switch below compares
                    // it.
                    int curWaveLv = (int)(MMDungeonGenerator.MMDGIns.CurEnemyWaveLevel);
                    if (targetActNumI <= 2)
                    {
                        if (curWaveLv < 2)
                        {
                            LootActNum = 1;
                        }
                        else
                        {
                            LootActNum = targetActNumI;
                        }
                    }
                    else
                    {
                        switch (curWaveLv)
                        {
                            case 0:
                                if (targetActNumI >= 4)
                                {
                                    LootActNum = 2;
                                }
                                else
                                {
                                    LootActNum = 1;
                                }
                                break;

                            case 1:
                                if (targetActNumI >= 4)
                                {
                                    LootActNum = 3;
                                }
                                else
                                {
                                    LootActNum = 2;
                                }
                                break;

                            case 2:
                                if (targetActNumI >= 4)
                                {
                                    LootActNum = 4;
                                }
                                else
                                {
                                    LootActNum = 3;
                                }
                                break;

                            case 3:
                                LootActNum = targetActNumI;
                                break;
                        }
                    }
                    break;
                case TypeOfLootDropNum.DropAll:
                    LootActNum = targetActNumI;
                    break;
            }
        }
        else
        {
            LootActNum = 0;
        }
        return LootActNum;
    }

    protected virtual void DropAllLoot()
    {
        for (int i = 0; i < DecidedLootActList.Count; i++)
        {
            // Every decided action spawns with argument 0.
            DecidedLootActList[i].SpawnDecidedLoot(0);
        }
    }

    protected void DecideAndDropLootByIndex(int lootActIndex)
    {
        // An index at or past the end of RoomLootActList drops nothing.
        if (RoomLootActList.Count < lootActIndex + 1)
        {
            return;
        }
        RoomLootActList[lootActIndex].DecideTheLoot();
        RoomLootActList[lootActIndex].SpawnDecidedLoot(0);
    }
    #endregion
    #region UnderRoom

    public void ToggleMyRoomTPM(bool toggle)
    {
        // Rooms without a teleporter ignore the toggle.
        if (MyTPM == null)
        {
            return;
        }
        if (toggle)
        {
            MyTPM.ActiveTPMachine();
        }
        else
        {
            MyTPM.CloseTPMachine();
        }
    }

    /// <summary>
    /// Only normal rooms accept a portal. Any existing one is despawned if the pool owns it,
    /// otherwise hidden, and a new one is spawned under URPos, set up and linked to the under room.
    /// </summary>
    public virtual void AssignMyURPortal(UnderRoom theUR)
    {
        if (RoomClass != ClassOfRoom.Normal)
        {
            return;
        }
        if (URPortal)
        {
            if (MMDungeonGenerator.MMDGIns.RoomComponentPool.IsSpawned(URPortal.transform))
            {
                MMDungeonGenerator.MMDGIns.RoomComponentPool.Despawn(URPortal.transform);
            }
            else
            {
                URPortal.gameObject.SetActive(false);
            }
        }
        UnderRoomPortal TheURPortal;
        switch (theUR.UnderRoomType)
        {
            // EVENT and any unlisted under-room type use the event portal prefab; only COMBAT uses
            // the combat one.
            case UnderRoom.UNDER_ROOM_TYPE.EVENT:
            default:
                TheURPortal = MMDungeonGenerator.MMDGIns.RoomComponentPool.Spawn(DataPreLoad.UnderRoomPortal_Event_Up).GetComponent<UnderRoomPortal>();
                break;
            case UnderRoom.UNDER_ROOM_TYPE.COMBAT:
                TheURPortal = MMDungeonGenerator.MMDGIns.RoomComponentPool.Spawn(DataPreLoad.UnderRoomPortal_Combat_Up).GetComponent<UnderRoomPortal>();
                break;
        }
        TheURPortal.transform.SetParent(URPos);
        TheURPortal.transform.localPosition = Vector3.zero;
        URPortal = TheURPortal;
        URPortal.Initial();
        URPortal.AssignRelativeRoom(this);
        URPortal.ToggleRenderSort(true);
        URPortal.BuildLinkWithRelativeRoom(theUR);
    }
    public virtual void AbandonURPortal()
    {
        // Pool-spawned portals return to the pool; a portal placed in the scene is only
        // deactivated, and the reference is cleared either way.
        if (URPortal)
        {
            if (MMDungeonGenerator.MMDGIns.RoomComponentPool.IsSpawned(URPortal.transform))
            {
                MMDungeonGenerator.MMDGIns.RoomComponentPool.Despawn(URPortal.transform);
            }
            else
            {
                URPortal.gameObject.SetActive(false);
            }
        }
        URPortal = null;
    }

    public virtual void OpenMyURPortal()
    {
        // Non-normal rooms return early; a normal room must have a URPortal when this is called.
        if(RoomClass != ClassOfRoom.Normal)
        {
            return;
        }
        URPortal.OpenThePortal();
    }
    #endregion
    #region Others Future
    /// <summary>
    /// Samples up to 50 points around targetPos until one is clear of obstacles and over one of
    /// this room's ground colliders. The x and y offsets come from two separate random points, so
    /// each axis stays within expandRadius.
    /// </summary>
    public Vector3 RandomGetRoomGroundPos(Vector3 targetPos, float expandRadius, float collRadius)
    {
        bool ifCheckTimesMax = true;
        m_curDecideTimes = 0;
        RandomRoomGroundPos = targetPos;
        while (ifCheckTimesMax && m_curDecideTimes < m_maxDecideTimes)
        {
            m_curDecideTimes += 1;
            Vector3 ranPosAdd = new Vector3(Random.insideUnitCircle.x * expandRadius, Random.insideUnitCircle.y * expandRadius, 0);
            RandomRoomGroundPos = targetPos + ranPosAdd;
            //首先检测是否与其他物理碰撞体碰撞
            if (Physics.CheckSphere(RandomRoomGroundPos, collRadius * 1.1f, ObstacleLayer))
            {
                // Blocked by an obstacle: retry, and on the last attempt fall back to targetPos.
                ifCheckTimesMax = true;
                if (m_curDecideTimes >= m_maxDecideTimes)
                {
                    ifCheckTimesMax = false;
                    RandomRoomGroundPos = targetPos;
                }
            }
            else
            {
                // The ray runs from m_GroundDetectHeight behind the point up to its depth and must
                // hit a collider of this room's ground, not ground from another room.
                if (Physics.Raycast(RandomRoomGroundPos + new Vector3(0, 0, -m_GroundDetectHeight), Vector3.forward,out RaycastHit hit,m_GroundDetectHeight, WalkableLayer))
                {
                    if (RoomGroundCollList.Contains(hit.collider))
                    {
                        ifCheckTimesMax = false;
                    }
                    else
                    {
                        // On the last attempt this branch keeps the final random point instead of
                        // falling back to targetPos.
                        ifCheckTimesMax = true;
                        if (m_curDecideTimes >= m_maxDecideTimes)
                        {
                            ifCheckTimesMax = false;
                        }
                    }
                }
                else
                {
                    // No ground under the point: retry, and on the last attempt fall back to
                    // targetPos.
                    ifCheckTimesMax = true;
                    if (m_curDecideTimes >= m_maxDecideTimes)
                    {
                        ifCheckTimesMax = false;
                        RandomRoomGroundPos = targetPos;
                    }
                }
            }
        }
        return RandomRoomGroundPos;
    }
    /// <summary>
    /// Ignores collradius and samples the scene's whole navigation mesh, not just this room. It
    /// reads three consecutive index entries from a random start and blends their vertices with two
    /// random weights.
    /// </summary>
    public Vector3 RandomGetRoomGroundPos(float collradius)
    {
        UnityEngine.AI.NavMeshTriangulation navMesh = UnityEngine.AI.NavMesh.CalculateTriangulation();
        int vertexIndex = Random.Range(0, navMesh.indices.Length - 3);
        Vector3 centroid = Vector3.Lerp(Vector3.Lerp(navMesh.vertices[navMesh.indices[vertexIndex]], navMesh.vertices[navMesh.indices[vertexIndex + 1]], Random.value), navMesh.vertices[navMesh.indices[vertexIndex + 2]], Random.value);
        return centroid;
    }

    /// <summary>
    /// Runs the same obstacle and own-ground checks once for a single point; it also overwrites
    /// RandomRoomGroundPos with centerPos.
    /// </summary>
    public bool IsRoomPosAvailable(Vector3 centerPos, float collRadius)
    {
        bool posAvailable = false;
        RandomRoomGroundPos = centerPos;
        //首先检测是否与其他物理碰撞体碰撞
        if (Physics.CheckSphere(RandomRoomGroundPos, collRadius * 1.1f, ObstacleLayer))
        {
            posAvailable = false;           
        }
        else
        {
            if (Physics.Raycast(RandomRoomGroundPos + new Vector3(0, 0, -m_GroundDetectHeight), Vector3.forward, out RaycastHit hit, m_GroundDetectHeight, WalkableLayer))
            {
                if (RoomGroundCollList.Contains(hit.collider))
                {
                    posAvailable = true;
                }
                else
                {
                    posAvailable = false;
                }
            }
            else
            {
                posAvailable = false;
            }
        }

        return posAvailable;
    }

    /// <summary>
    /// Empty in this class; the virtual method lets subclasses spawn an enemy when an effect ends.
    /// </summary>
    public virtual void SpawnEnemyAtEndOfEffect(GameObject enermyPre, Transform trans)
    {

    }
    #endregion
}
