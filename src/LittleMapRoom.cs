/*
 * Minimap room widget that follows the SpawnPool spawn and despawn callbacks. OnSpawned rebuilds
 * LinkList from LinkObjParent's children, and OnDespawned hides everything. InitData binds the
 * widget to its DungeonRoom and manager, initializes the transfer button and records the open link
 * directions 0 to 3. ChangeRoomState decides which images, links, icon roots and transfer button
 * are visible and stores RoomState. ShowLink and HideLink use the recorded directions as indexes
 * into LinkList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;


public class LittleMapRoom : MonoBehaviour
{
    //-------------小地图房间图像，需对应脚本和rect---------------//
    public enum StateOfRoom
    {
        UnExplored,
        Normal,
        PlayerInside,
        //一般用于脚本反复开启关闭小地图时用
        HideAll
    }

    [HideInInspector] public LittleMapManager MyManager;
    [HideInInspector] public DungeonRoom RelativeDungRoom;
    
    //--------------------因地图展示而顺便获取的额外数据----------------------//
    [HideInInspector]
    #region 小地图给地图房间额外添加的数据
    public Transform SpawnedLootBoxIcon;

    [HideInInspector]
    public Transform SpawnedDoorIcon;
    
    //-------------额外的UI衍生物---------------//
    [Tooltip("新区域父节点")]
    public Transform LinkObjParent;
    [HideInInspector]
    public List<Transform> LinkTransList;
    /// <summary>
    /// Filled in sibling order from LinkObjParent, so direction index n switches the n-th child.
    /// </summary>
    [HideInInspector]
    public List<GameObject> LinkList;
    #endregion
    
    //--------------不同状态图示--------------//
    [Tooltip("房间主体")]
    public GameObject NormalImg;

    [Tooltip("未探索图示")]
    public GameObject UnExploredImg;

    [Tooltip("普通房用_为探索状态下问号图标")]
    public GameObject UnExploredIcon4NromalRoom;
        
    [Tooltip("玩家进入图示")]
    public GameObject PlayerInsideImg;
    
    [Tooltip("对应的小地图传送器")]
    public LMTransfer MyLMTransfer;
    
    
    //-----------------小地图缩放内容-------------//
    [Tooltip("房间对应RectTransform")]
    public RectTransform RelRectTran;
    
    //-----------------额外的附加_有关玩家探索、房间类型参数-----------//
    [Tooltip("用于房间类型小地图标识的UI父物体")]
    public Transform RoomTypeIconRootParent;
    
    [Tooltip("用于有无战利品的小地图标识UI父物体")]
    public Transform RoomLootIconRootParent;
    public GridLayoutGroup RoomLootIconLayout;
    
    /// <summary>
    /// Open direction indexes; as a set, a direction listed twice in CurOpenedLinkIndex is stored
    /// only once.
    /// </summary>
    protected HashSet<byte> m_AvilLink=new HashSet<byte>();

    public LittleMapRoom.StateOfRoom RoomState;
    
    /// <summary>
    /// The lists are cleared first so a reused instance does not keep entries from its previous
    /// use.
    /// </summary>
    protected virtual void OnSpawned(SpawnPool pool)
    {
        LinkTransList.Clear();
        LinkList.Clear();
        m_AvilLink.Clear();
        for (int index = 0; index < LinkObjParent.childCount; index++)
        {
            LinkList.Add(LinkObjParent.GetChild(index).gameObject);
        }
    }
    
    protected virtual void OnDespawned()
    {
        // The HideAll case below overwrites this, so a despawned room ends with RoomState HideAll.
        RoomState = StateOfRoom.UnExplored;
        ChangeRoomState(StateOfRoom.HideAll);
        RoomLootIconLayout.childAlignment = TextAnchor.MiddleCenter;
    }
    

    //----------------------LayoutElement----------------//
    public LittleMapRoad[] LinkedLMRoadArray=new LittleMapRoad[4];
    
    //----------------------行为---------------//
    /// <summary>
    /// 由生成地图的管理器生成，初始化数据
    /// </summary>
    /// <param name="relativeRoom"></param>
    /// <param name="manager"></param>
    public void InitData(DungeonRoom relativeRoom, LittleMapManager manager)
    {
        RelativeDungRoom = relativeRoom;
        MyManager = manager;
        // A fresh four-slot array on every init, so no road references carry over.
        LinkedLMRoadArray=new LittleMapRoad[4];
        MyLMTransfer.InitData(this);
        
        //这里由房间对象给小地图房间对象设定路劲_方向对的上的时候(即路优先选右不选左)
        for (int a = 0; a < RelativeDungRoom.CurOpenedLinkIndex.Count; a++)
        {
            switch (RelativeDungRoom.CurOpenedLinkIndex[a])
            {
                case 0:
                    m_AvilLink.Add(0);
                    break;
                case 1:
                    m_AvilLink.Add(1);
                    break;
                case 2:
                    m_AvilLink.Add(2);
                    break;
                case 3:
                    m_AvilLink.Add(3);
                    break;
            }
        }
    }

    /// <summary>
    /// 仅切换自身显示
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleShowSelf(bool toggle)
    {
        // Open links are switched on whatever the argument is; only NormalImg follows it.
        foreach (var index in m_AvilLink)
        {
            LinkList[index].SetActive(true);
        }
        NormalImg.SetActive(toggle);
    }
    
    /// <summary>
    /// 指定局部激活
    /// </summary>
    /// <param name="linkIndex"></param>
    public void ShowSpecificLink(int linkIndex)
    {
        // Turns on one link by index, which must be below LinkList's count, and leaves the others
        // untouched.
        LinkList[linkIndex].SetActive(true);
    }
    /// <summary>
    /// 由初始状态开始，以此激活相关规定路劲提供给其他房间对象使用
    /// </summary>
    public void ShowLink()
    {
        // Closed links are not switched off here; they keep whatever state they had.
        foreach (var index in m_AvilLink)
        {
            LinkList[index].SetActive(true);
        }
        RoomLootIconRootParent.gameObject.SetActive(true);
        RoomTypeIconRootParent.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// 由初始状态开始，关闭所有连接路线
    /// </summary>
    public void HideLink()
    {
        //--关闭路线--//
        for (int i = 0; i < LinkList.Count; i++)
        {
            LinkList[i].SetActive(false);
        }
        
        RoomTypeIconRootParent.gameObject.SetActive(false);
        RoomLootIconRootParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 为适配地图中效果和信息机制，根据状态自行切换显示
    /// </summary>
    /// <param name="targetRoomState"></param>
    public void ChangeRoomState(StateOfRoom targetRoomState)
    {
        // Normal and PlayerInside differ only in the player marker; both show links, icons and the
        // transfer button.
        switch (targetRoomState)
        {
            case StateOfRoom.Normal:
                NormalImg.SetActive(true);
                UnExploredImg.SetActive(false);
                UnExploredIcon4NromalRoom.SetActive(false);
                PlayerInsideImg.SetActive(false);
                ShowLink();
                MyLMTransfer.gameObject.SetActive(true);
                RoomTypeIconRootParent.gameObject.SetActive(true);
                RoomLootIconRootParent.gameObject.SetActive(true);
                RoomState = StateOfRoom.Normal;
                break;
            
            case StateOfRoom.PlayerInside:
                NormalImg.SetActive(true);
                UnExploredImg.SetActive(false); 
                UnExploredIcon4NromalRoom.SetActive(false);
                PlayerInsideImg.SetActive(true);
                MyLMTransfer.gameObject.SetActive(true);
                RoomTypeIconRootParent.gameObject.SetActive(true);
                RoomLootIconRootParent.gameObject.SetActive(true);
                ShowLink();
                

                RoomState = StateOfRoom.PlayerInside;
                break;
            
            case StateOfRoom.UnExplored:
                // A room already in Normal ignores this request; rooms in PlayerInside, HideAll or
                // UnExplored switch.
                if (RoomState != StateOfRoom.Normal)
                {
                    NormalImg.SetActive(false);
                    UnExploredImg.SetActive(true);
                    PlayerInsideImg.SetActive(false);
                    MyLMTransfer.gameObject.SetActive(false);
                    RoomTypeIconRootParent.gameObject.SetActive(true);
                    RoomLootIconRootParent.gameObject.SetActive(true);

                    RoomState = StateOfRoom.UnExplored;
                    // Boss and end rooms never get the question-mark icon.
                    if (RelativeDungRoom.RoomClass != DungeonRoom.ClassOfRoom.BossRoom && RelativeDungRoom.RoomClass != DungeonRoom.ClassOfRoom.EndRoom)
                    {
                        UnExploredIcon4NromalRoom.SetActive(true);
                    }
                }
                break;

            case StateOfRoom.HideAll:
                //便于管理,只控制正主显示
                NormalImg.SetActive(false);
                UnExploredImg.SetActive(false);
                UnExploredIcon4NromalRoom.SetActive(false);
                PlayerInsideImg.SetActive(false);
                MyLMTransfer.gameObject.SetActive(false);

                RoomState = StateOfRoom.HideAll;
                
                // HideLink already turns off both icon roots, so the two lines after it only
                // repeat that.
                HideLink();
                RoomTypeIconRootParent.gameObject.SetActive(false);
                RoomLootIconRootParent.gameObject.SetActive(false);

                break;
        }
    }

    public void ShutdwonHighlight()
    {
        // Hides the transfer's outline image.
        MyLMTransfer.OutlineImage.SetActive(false);
    }
}
