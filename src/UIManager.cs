/*
 * Coordinates the in-game UI from a single scene instance. Each frame it routes input to whichever
 * top-level UI mode is current (CurUITotalModule). It also keeps a last-in-first-out stack of
 * IUIModuleSwitcher modules, where only the top one has focus. It runs the machine lab enter and
 * leave sequences: panels move between origin and end anchor transforms, delayed coroutines reveal
 * the lab, and the minimap, currency, buff and battle HUD are toggled around it. Static helpers
 * reach the instance through UIMInstance, set in Awake, and play the screen damage, shutdown and
 * room-complete effects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System;
using Rewired;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Events;
using Pixeye.Unity;
using static MachineLabUI;
using static LittleMapManager;
using static UIManager;

public class UIManager : MonoBehaviour
{
    #region ConstVal

    [Tooltip("换装界面 UI移动时间")]
    public float MachineLabUIMoveTime = 0.5f;

    #endregion

    #region PublicVarible
    /// <summary>
    /// Singleton reference assigned in Awake. WorkingModuleCount returns 0 while it is unset, but
    /// the other static helpers dereference it directly, so they must run after Awake.
    /// </summary>
    public static UIManager UIMInstance;

    public Canvas UICanvas;

    [HideInInspector]
    public PathologicalGames.SpawnPool UIPool;

    /// <summary>
    /// RescaleUI writes its scaleFactor from the current screen width.
    /// </summary>
    public CanvasScaler CurCanvasScaler;

    [Tooltip("系统UI的Cam")]
    public Camera UICamera;

    [Tooltip("战斗信息的Cam")]
    public Camera BattleInfoCam;

    public List<Tweener> CurWorkingAnim = new List<Tweener>();

    /// <summary>
    /// Update switches on this value to decide which key handlers run each frame.
    /// AssignCurUITotalModule sets it and also toggles the weapon rotation HUD.
    /// KeyFunc_TogglePropertyPanel assigns it directly, so that path leaves the HUD as it was.
    /// </summary>
    public TotalModuleOfUI CurUITotalModule;

    [Tooltip("虚拟光标的UI父节点")]
    public Transform VCursorParent;

    [HideInInspector]
    public Vector3 CursorCanvasPos;

    [Tooltip("小地图管理")]
    public LittleMapManager LMapManager;

    [Tooltip("公告板模块")]
    public AnnouncementBoardMng AnnBoardMng;

    /// <summary>
    /// Null means no top-level UI is open, and only then are the global hotkeys read. Update has a
    /// case for every value, but TutorialBook, TechUpgrade, HardLevelSelect and OTHER run no key
    /// handlers there.
    /// </summary>
    public enum TotalModuleOfUI
    {
        Null = 0, System = 1, MachineLab = 2, MapScroll = 3, TutorialBook = 4,
        TalentUnlock = 5, EquipmentUnlock = 6, TechUpgrade = 7, AnnouncementBoard = 8,
        Loot = 9, Merchant = 10, HardLevelSelect =11, PropertyPanel = 12, OTHER = 13
    }
    #endregion

    #region Outside Information

    #region Delegate

    public delegate void OnCheckArmorHandel();
    public delegate void OnCheckEngineHandel();
    public delegate void OnCheckWeapon01Handel();
    public delegate void OnCheckWeapon02Handel();

    /// <summary>
    /// The events are static, so a subscription belongs to the class rather than to any one
    /// UIManager instance and lasts across scene instances.
    /// </summary>
    public static event OnCheckEngineHandel CheckEngineEvent;
    public static event OnCheckArmorHandel CheckArmorEvent;
    public static event OnCheckWeapon01Handel CheckWeapon01Event;
    public static event OnCheckWeapon02Handel CheckWeapon02Event;
    #endregion

    [HideInInspector]
    public Player MyPlayer;

    [HideInInspector]
    public bool IsShowProperty;
    #endregion

    #region SelectableBox

    //generalModule
    public GameObject PropertyValueBox;

    [Tooltip("MachineLab界面上方标签")]
    public GameObject MachineLabTagBox;

    [Tooltip("物品栏列表框")]
    public GameObject InventoryPanel;

    [Tooltip("属性条框")]
    public GameObject PropertyBarBox;

    [Tooltip("电力条框")]
    public GameObject ElecBarBox;

    [Tooltip("已装备的装备面板")]
    public GameObject EquippedGearPanel;

    [Tooltip("装甲片操作面板")]
    public GameObject ShieldActPanel;

    [Tooltip("通用的纯文字提示面板")]
    public PureTextTipBox GeneralPureTextTipBox;

    [Tooltip("完成确认按钮")]
    public GameObject CompleteButton;

    #endregion

    #region BarPositions
    /// <summary>
    /// Each box has an origin anchor and an end anchor. InitBoxPosition and the leave methods put
    /// the boxes at the origin anchors, while DelayShowMachineLabUI and TransformModuleOnStage move
    /// them to the end anchors.
    /// </summary>
    [Foldout("部分框体起终点位置", true), Tooltip("MachineLab标签框起始位置")]
    public Transform OriginPos_MLTagBox;

    [Tooltip("物品栏初始位置")]
    public Transform OriginPos_EListBox;

    [Tooltip("属性条初始位置")]
    public Transform OriginPos_HPBarBox;

    [Tooltip("电力条初始位置")]
    public Transform OriginPos_ElecBarBox;

    [Tooltip("已装备栏初始位置")]
    public Transform OriginPos_EquippedBox;

    [Tooltip("装甲片操作框初始位置")]
    public Transform OriginPos_ShieldActBox;

    public Transform EndPos_MLTagBox;

    public Transform EndPos_HPBarBox;

    public Transform EndPos_ElecBarBox;

    public Transform EndPos_EquippedBox;

    [Foldout("部分框体起终点位置")]
    public Transform EndPos_ShieldActBox;
    #endregion

    #region inGame Effect

    /// <summary>
    /// ToggleComplexTipBoxUI raises or lowers this curtain with the same flag it uses for the tip
    /// box.
    /// </summary>
    [Tooltip("伴随提示框出现的底部幕布")]
    public GameObject CurtainImageUnderTipBox;

    [Tooltip("视野遮罩遮罩图片 ")]
    public GameObject EyeSightMaskImage;

    [Tooltip("")]
    public Image ScreenBlur;

    #endregion

    #region Machine Lab special
    //moduleShare
    public MachineLabUI.ModuleOfMachineLab CurTargetModule;


    #endregion

    #region BattleUI
    [Foldout("战斗UI 相关", true)]
    public WeaponStateBoxManager WeaponStateBoxMng;

    public BodyEAbBoxManager AAbStateBoxMng;

    
    /// <summary>
    /// ShowRoomCompTip scales this to one and rebinds it, which replays the animation from its
    /// start.
    /// </summary>
    [Tooltip("房间完成提示")]
    public Animator RoomCompleteTip;

    [Foldout("战斗UI 相关", false)]
    [Tooltip("战斗信息管理")]
    public BattleInfoShowMng BattleInfoMng;


    #endregion

    #region 额外测试模块相关 

    [Header("额外测试"), Tooltip("测试用按钮界面")]
    public TestButtonMng TestButtonGroup;

    [Tooltip("")]
    public BossRoomSelector BossRoomSel;

    public FilterTemplateMng TemplateMoudle;
    #endregion

    #region 教程书相关
    [Header("教程相关"), Tooltip("")]
    public TutorialBookMng TutorBookMng;
    #endregion

    #region Buff层级提示相关
    [Header("Buff层级提示相关"), Tooltip("玩家buff/被动 提示Icon根节点")]
    public RectTransform PlayerBuffStateRoot;

    [Tooltip("玩家Debuff 提示Icon根节点")]
    public RectTransform PlayerDebuffStateRoot;

    [Tooltip("玩家技能CD 提示Icon根节点")]
    public RectTransform PlayerPAbCDStateRoot;

    [Tooltip("提示UI预制体")]
    public PlayerBuffStateNode PlayerBuffStateNodePre;

    #endregion

    #region 货币相关

    [Foldout("货币相关", true), Tooltip("货币显示组件")]
    public RectTransform CurrencyObj;

    [Tooltip("通常情况位置")]
    public RectTransform CurrencyNormalPos;

    [Tooltip("组装及小地图位置")]
    public RectTransform CurrencyTipPos;

    [Tooltip("合成金属显示Text")]
    public Text SyntheticMetal;

    [Tooltip("机密数据显示Text")]
    public Text SecrectData;

    [Foldout("货币相关", false)]
    [Tooltip("")]
    public Text MrX;

    #endregion

    #region 特殊状态及受伤屏幕提示
    [Foldout("特殊状态及受伤屏幕提示",true), Tooltip("装甲值伤害特效")]
    public Animator ShieldDamageEffect;

    [Tooltip("结构值伤害特效")]
    public Animator StructDamageEffect;

    [Tooltip("低结构值警告特效")]
    public Animator LowStructCautionEffect;

    [Tooltip("")]
    public GameObject ShutdownEffect;
    [Tooltip("")]
    public Animator ShutdownEffect_Up;
    [Tooltip("")]
    public Animator ShutdownEffect_Left;
    [Tooltip("")]
    public Animator ShutdownEffect_Right;
    [Foldout("特殊状态及受伤屏幕提示", false)]
    [Tooltip("")]
    public Animator ShutdownEffect_Down;
    #endregion

    #region 依赖UI界面的模块
    [Foldout("模块跳转相关", true)]
    [Tooltip("")]
    public MachineLabUI MacLabUI;

    [Foldout("模块跳转相关",false)]
    [Tooltip("")]
    public ShieldAction ShieldActUI;

    #endregion

    [Header("")]
    [SerializeField]
    protected AutoQuitTip m_AutoQuitTip;

    #region debug
    [Header(""), Tooltip("")]
    public GameObject ControllerMask;
    #endregion
    #region 模块跳转相关
    //使用手柄/键盘指引按键
    public GameObject[] ControllerTipsList;
    /// <summary>
    /// ChangeHUDTips activates one of these two arrays and deactivates the other. SetActive is
    /// called on every element, so no slot may be left empty.
    /// </summary>
    public GameObject[] KnMTipsList;
    //模块相关
    public Action ModuleAction;

    [Header(""), Tooltip("")]
    public GameObject Blackmask;

    [Tooltip("")]
    public Text Lab_EndStory;

    /// <summary>
    /// Set to true by KeyFunc_ToggleMapScroll when a vertical or horizontal axis is non-zero at the
    /// moment the Map button is pressed.
    /// </summary>
    public bool MapWithDefKeyInput;

    /// <summary>
    /// Returns the live list itself. Changing it through this property skips the OnEnter and
    /// OnLeave callbacks that EnterNewModule and LeaveCurModule make.
    /// </summary>
    public LinkedList<IUIModuleSwitcher> WorkingModuleList 
    {
        get { return m_WorkingModuleList; }
    }

    /// <summary>
    /// Static so that callers without a reference can ask how deep the module stack is. It returns
    /// 0 before Awake has assigned the instance.
    /// </summary>
    public static int WorkingModuleCount
    {
        get
        {
            if(UIMInstance)
            {
                return UIMInstance.m_WorkingModuleList.Count;
            }
            return 0;
        }
    }
    /// <summary>
    /// Used as a stack: Last is the focused module, and the nodes before it are suspended modules
    /// waiting to regain focus.
    /// </summary>
    protected LinkedList<IUIModuleSwitcher> m_WorkingModuleList = new LinkedList<IUIModuleSwitcher>();
    #endregion


    /// <summary>
    /// LateUpdate invokes ModuleAction every frame while the game is Ongoing. Setting it to null
    /// stops those calls, and AbandonAllModule also does this.
    /// </summary>
    public void ClearModuleAction()
    {
        ModuleAction = null;
    }

    /// <summary>
    /// Pushes a module and gives it focus. Example: with stack [A], EnterNewModule(B) calls
    /// A.OnLeaveThisModule, leaves A in the list, appends B, then calls B.OnEnterThisModule. If the
    /// stack was empty, the virtual cursor manager is told a UI module has started instead. Adding
    /// a module that is already on top calls OnLeave and then OnEnter on it, and stores it twice.
    /// </summary>
    public void EnterNewModule(IUIModuleSwitcher newModule)
    {
        if(m_WorkingModuleList.Last != null)
        {
            m_WorkingModuleList.Last.Value.OnLeaveThisModule();
        }
        else
        {
            VirtualCursorManager.VCursorMngIns.EnterUIModule();
        }
        m_WorkingModuleList.AddLast(newModule);
        m_WorkingModuleList.Last.Value.OnEnterThisModule();
    }

    /// <summary>
    /// Pops the focused module. With an empty stack it only clears the event system selection.
    /// Example: [A, B] calls B.OnLeaveThisModule, removes B and re-enters A. [A] calls
    /// A.OnLeaveThisModule, tells the cursor manager UI has ended, and resets the main camera
    /// follow type to the cursor's move type.
    /// </summary>
    public void LeaveCurModule()
    {
        if(m_WorkingModuleList.Last == null)
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            return;
        }
        m_WorkingModuleList.Last.Value.OnLeaveThisModule();
        m_WorkingModuleList.RemoveLast();

        if (m_WorkingModuleList.Last != null)
        {
            m_WorkingModuleList.Last.Value.OnEnterThisModule();
        }
        else
        {
            VirtualCursorManager.VCursorMngIns.LeaveUIModule();
        }

        // Runs only after the last module has been popped, so the camera returns to gameplay
        // following.
        if (m_WorkingModuleList.Count == 0)
        {
            MainLevelScene.Instance.MainCamControl.ChangeFollowType(VirtualCursorManager.VCursorMngIns.MoveType);
        }
    }

    /// <summary>
    /// Pops only when curModule is the module on top. If it is lower in the stack or absent,
    /// nothing is removed. The camera follow reset below still runs whenever the stack ends up
    /// empty, including when it was already empty.
    /// </summary>
    public void LeaveCurModule(IUIModuleSwitcher curModule)
    {
        if (m_WorkingModuleList.Last != null && m_WorkingModuleList.Last.Value == curModule)
        {
            m_WorkingModuleList.Last.Value.OnLeaveThisModule();
            m_WorkingModuleList.RemoveLast();
            if (m_WorkingModuleList.Last != null)
            {
                m_WorkingModuleList.Last.Value.OnEnterThisModule();
            }
            else
            {
                VirtualCursorManager.VCursorMngIns.LeaveUIModule();
            }
        }
        if (m_WorkingModuleList.Count == 0)
        {
            MainLevelScene.Instance.MainCamControl.ChangeFollowType(VirtualCursorManager.VCursorMngIns.MoveType);
        }
    }

    /// <summary>
    /// Applies the current input device to the UI. With no modules open it only adjusts the cursor
    /// and HUD: a controller makes the virtual cursor visible and calls ChangeHUDTips(false), while
    /// keyboard and mouse call ChangeHUDTips(true). With modules open, the axes are reset and every
    /// module switches mode.
    /// </summary>
    public void ChangeControlFunction()
    {
        if(m_WorkingModuleList.Count == 0)
        {
            if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                VirtualCursorManager.ToggleCursorVisible(true);
                ChangeHUDTips(false);
            }
            else
            {
                ChangeHUDTips(true);
            }
            return;
        }
        InputManager.ResetInputAxes();
        // Walks from the top of the stack downward through Previous. Only the focused module
        // receives true, and each suspended module below it receives false.
        LinkedListNode<IUIModuleSwitcher> curNode = m_WorkingModuleList.Last;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            curNode.Value.ChangeToControllerMode(true);
            curNode = curNode.Previous;
            while(curNode != null)
            {
                curNode.Value.ChangeToControllerMode(false);
                curNode = curNode.Previous;
            }
            ChangeHUDTips(true);
        }
        else
        {
            curNode.Value.ChangeToKeyboradNMouseMode(true);
            curNode = curNode.Previous;
            while (curNode != null)
            {
                curNode.Value.ChangeToKeyboradNMouseMode(false);
                curNode = curNode.Previous;
            }
            ChangeHUDTips(false);
        }
    }

    /// <summary>
    /// true shows the controller tips and hides the keyboard-and-mouse tips; false does the
    /// reverse.
    /// </summary>
    public void ChangeHUDTips(bool toggleController)
    {
        void ToggleTips(bool toggle, GameObject[] targetList)
        {
            for (int i = 0; i < targetList.Length; i++)
            {
                targetList[i].SetActive(toggle);
            }
        }

        if(toggleController)
        {
            ToggleTips(true, ControllerTipsList);
            ToggleTips(false, KnMTipsList);
        }
        else
        {
            ToggleTips(false, ControllerTipsList);
            ToggleTips(true, KnMTipsList);
        }

    }

    /// <summary>
    /// Calls OnLeaveThisModule on the top module only and clears ModuleAction. The list contents
    /// are left as they are.
    /// </summary>
    public void AbandonAllModule()
    {
        if (m_WorkingModuleList.Count > 0)
        {
            m_WorkingModuleList.Last.Value.OnLeaveThisModule();
        }

        ClearModuleAction();
    }

    
    public AutoQuitTip QuitTip
    {
        get { return m_AutoQuitTip; }
    }

    /// <summary>
    /// Scales the canvas by screen width against a 1920 base, so 1280 gives about 0.667 and 3840
    /// gives 2. Height is not taken into account.
    /// </summary>
    public void RescaleUI()
    {
        float newScaleFac = Screen.width/1920f;
        CurCanvasScaler.scaleFactor = newScaleFac;
    }

    void Awake()
    {
        // The controller mask starts hidden. The singleton is assigned in Awake so that other
        // objects' Start methods can already use it.
        ControllerMask.gameObject.SetActive(false);
        UIMInstance = this;
    }

    private void Start()
    {
        // InitBoxPosition calls into MachineLabUI.Instance, so that instance must exist by the
        // time this Start runs.
        InitBoxPosition();
        RescaleUI();
    }

    public void InitAllUIData()
    {
        // The talent pool is initialised before the player is cached. After that, the same player
        // reference is handed to MachineLabUI, BattleInfoMng and, when one is assigned,
        // TestButtonGroup.
        MachineLabUI.Instance.TalentPoolManager.InitTalentPool();
        MyPlayer = MainLevelScene.PlayerSc;
        MachineLabUI.Instance.InitOutsideData(MyPlayer);
        UICamera.gameObject.SetActive(true);
        BattleInfoMng.InitExtraData(MyPlayer);
        if(TestButtonGroup)
        {
            TestButtonGroup.InitTestButtonMng(MyPlayer);
        }
    }

    /// <summary>
    /// Creates the minimap pools. CleanRelativePools releases them, so the two calls are meant to
    /// be used as a pair.
    /// </summary>
    public void CreateRelativePools()
    {
        LMapManager.CreateLMPool();
    }

    public void CleanRelativePools()
    {
        LMapManager.CleanLMPool();
    }

    /// <summary>
    /// The system UI camera and the battle info camera are always switched together.
    /// </summary>
    public void ToggleUICamera(bool toggle)
    {
        UICamera.gameObject.SetActive(toggle);
        BattleInfoCam.gameObject.SetActive(toggle);
    }

    /// <summary>
    /// true moves the currency display to its normal anchor. false moves it to the anchor used
    /// while the lab or map is open, which is what both ActiveMachineLab overloads pass.
    /// </summary>
    public static void SetCurrencyTipPos(bool flag)
    {
        if(flag)
        {
            UIMInstance.CurrencyObj.position = UIMInstance.CurrencyNormalPos.position;
        }
        else
        {
            UIMInstance.CurrencyObj.position = UIMInstance.CurrencyTipPos.position;
        }
    }

    /// <summary>
    /// The weapon rotation HUD is shown only for Null. This object is passed as the requester of
    /// the change.
    /// </summary>
    public void AssignCurUITotalModule(TotalModuleOfUI module)
    {
        CurUITotalModule = module;
        if(CurUITotalModule == TotalModuleOfUI.Null)
        {
            BattleInfoMng.ToggleWeaponRotHUDByGo(true,gameObject);
        }
        else
        {
            BattleInfoMng.ToggleWeaponRotHUDByGo(false, gameObject);
        }
    }

    /// <summary>
    /// Closes the current top-level mode for MachineLab, MapScroll, System, TutorialBook and
    /// TalentUnlock. Any other mode is left unchanged. The MachineLab case goes through
    /// LeaveMachineLab, which during the tutorial keeps the mode as MachineLab.
    /// </summary>
    public void LeaveCurUIModule()
    {
        switch (CurUITotalModule)
        {
            case TotalModuleOfUI.MachineLab:
                LeaveMachineLab();
                break;

            case TotalModuleOfUI.MapScroll:
                LMapManager.ToggleMap(false);
                AssignCurUITotalModule(TotalModuleOfUI.Null);
                break;
            case TotalModuleOfUI.System:
                MainPauseMenu.CallbackMenu();
                AssignCurUITotalModule(TotalModuleOfUI.Null);
                break;

            case TotalModuleOfUI.TutorialBook:
                TutorBookMng.ToggleTutorialBookPanel(false);
                AssignCurUITotalModule(TotalModuleOfUI.Null);
                break;

            case TotalModuleOfUI.TalentUnlock:
                MachineLabUI.Instance.TalentPoolManager.CloseTalentUnlockPanel();
                AssignCurUITotalModule(TotalModuleOfUI.Null);
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // No UI input is handled unless the game state is Ongoing.
        if(MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        switch (CurUITotalModule)
        {
            case TotalModuleOfUI.Null:
                // A visible general tip box blocks the map, pause, armory and property panel
                // hotkeys until it closes.
                if(!GeneralPureTextTipBox.gameObject.activeInHierarchy)
                {
                    KeyFunc_ToggleMapScroll();
                    KeyFunc_DisplayPauseMenu();
                    KeyFunc_ToggleBackpack();
                    KeyFunc_TogglePropertyPanel();
                }
                break;

            case TotalModuleOfUI.MachineLab:
                // Only the Transform and TalentPool lab sub-modules have key handlers. In any
                // other sub-module the lab reads no keys here.
                switch (MachineLabUI.Instance.CurMachineLabModule)
                {
                    case ModuleOfMachineLab.Transform:
                        KeyFunc_DetailPanelScrollKeepUp();
                        KeyFunc_DetailPanelScrollKeepDown();
                        KeyFunc_ScrollInventoryPanel();
                        KeyFunc_ScrollPropertyPanel();
                        KeyFunc_ShowTutorBookInMLab();
                        break;

                    case ModuleOfMachineLab.TalentPool:
                        KeyFunc_ScrollBaseTalentPoolPanel();
                        KeyFunc_ScrollPropertyPanel();
                        break;
                }
                break;

            case TotalModuleOfUI.MapScroll:
                // The lab sub-panels scroll on the map only in ScanInfo mode, which
                // ShowMLabByLMapTag switches to.
                if(MachineLabUI.Instance.MLabMode == MachineLabUI.ModeOfMLab.ScanInfo)
                {
                    KeyFunc_DetailPanelScrollKeepUp();
                    KeyFunc_DetailPanelScrollKeepDown();
                    KeyFunc_ScrollInventoryPanel();
                    KeyFunc_ScrollPropertyPanel();
                }
                break;

            case TotalModuleOfUI.System:
                KeyFunc_HidePauseMenu();
                break;

            case TotalModuleOfUI.TalentUnlock:
                KeyFunc_ScrollTalentUnlockPanel();
                break;

            case TotalModuleOfUI.EquipmentUnlock:
                KeyFunc_UnlockDetailPanelScrollKeepUp();
                KeyFunc_UnlockDetailPanelScrollKeepDown();
                KeyFunc_EquipPanelScroll();
                break;

            case TotalModuleOfUI.AnnouncementBoard:
                KeyFunc_ExitAnnBoard();
                break;

            case TotalModuleOfUI.Loot:
                KeyFunc_ScrollLootPanel();
                break;

            case TotalModuleOfUI.Merchant:
                KeyFunc_ScrollMerchantPanel();
                break;
            case TotalModuleOfUI.PropertyPanel:
                // The same handler is used for opening. Here the panel is open, so it takes the
                // closing branch.
                KeyFunc_TogglePropertyPanel();
                break;
            case TotalModuleOfUI.TutorialBook:
                break;
            case TotalModuleOfUI.TechUpgrade:
                break;
            case TotalModuleOfUI.HardLevelSelect:
                break;
            case TotalModuleOfUI.OTHER:
                break;

        }

    }

    private void LateUpdate()
    {
        // Runs before the game state check whenever a player object exists. UpdateBarPosition
        // performs its own Ongoing check.
        if (MainLevelScene.Instance.PlayerObj)
        {
            UpdateBarPosition();
        }
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        // The per-frame callback installed by the active module, cleared by ClearModuleAction.
        if (ModuleAction != null)
        {
            ModuleAction();
        }
    }
    
    /// <summary>
    /// Returns true if any one of three conditions holds: the game is at the born place; the player
    /// is in a dungeon room that is cleared; or the player is in an under room whose quest state is
    /// not OnGoing. A cleared boss room counts only when CurLevel is not 4. Example: a cleared
    /// normal room in the dungeon gives true, while a cleared boss room with CurLevel 4 gives
    /// false. Without a MainLevelScene instance, all three flags stay false.
    /// </summary>
    public static bool AbleToSaveWhenQuit()
    {
        //主要是为了放置按R秒杀boss的bug
        MainLevelScene mainScene = MainLevelScene.Instance;
        bool isAtBornPlace = false;
        bool isInDunNCleared = false;
        bool isInUnderOnGoing = false;
        if (mainScene)
        {
            if (MainLevelScene.PlayerSc.RelativeDungRoom && MainLevelScene.PlayerSc.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom)
            {
                // Despite the flag's name, it becomes true when the under room quest is not
                // OnGoing.
                if((MainLevelScene.PlayerSc.RelativeDungRoom as UnderRoom).QuestState == UnderRoom.StateOfQuest.OnGoing)
                {
                    isInUnderOnGoing = false;
                }
                else
                {
                    isInUnderOnGoing = true;
                }
            }
            isAtBornPlace = MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.AtBornPlace;
            isInDunNCleared = (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InDungeon)
                && MainLevelScene.PlayerSc && MainLevelScene.PlayerSc.RelativeDungRoom;
            // The flag is first used only to confirm the player has a room in the dungeon. It is
            // then recomputed from that room's cleared state.
            if(isInDunNCleared)
            {
                isInDunNCleared = false;
                if(MainLevelScene.PlayerSc.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.BossRoom)
                {
                    if ((MainLevelScene.Instance.CurLevel != 4 && MainLevelScene.PlayerSc.RelativeDungRoom.IsCleared))
                    {
                        isInDunNCleared = true;
                    }
                }
                else if(MainLevelScene.PlayerSc.RelativeDungRoom.IsCleared)
                {
                    isInDunNCleared = true;
                }
            }

        }

        return isAtBornPlace || isInDunNCleared || isInUnderOnGoing;
    }


    #region 玩家状态相关的UI模块

    /// <summary>
    /// Opens the map scroll only if it is not already showing and no dialog is running. The ability
    /// state box is refreshed after the map is toggled.
    /// </summary>
    private void KeyFunc_ToggleMapScroll()
    {
        if ((InputManager.GetButtonDown("Map")) && !LMapManager.HasShownMap && !DialogManager.IsInDialog)
        {
            if(InputManager.GetAxis("Vertical") != 0 || InputManager.GetAxis("Horizontal") != 0)
            {
                MapWithDefKeyInput = true;
            }
            LMapManager.ToggleWholeScroll();
            AAbStateBoxMng.UpdateAAbStateBox();
        }
    }

    public void KeyFunc_TogglePropertyPanel()
    {
        // The opening branch requires several things: no dialog, no transport, no other top-level
        // mode, a save-safe position (AbleToSaveWhenQuit), and being in the dungeon.
        if (!MachineLabUI.Instance.ScanInfoManager.IsPropertyPanelOpen)
        {
            bool isInTutorial = MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial;
            bool isDebugMode = TutorialManager.TutorialMngIns.CheckArmory; //测试教程内提前打开结构面板的debug模式
            if ((InputManager.GetButtonDown("PropertyPanelInNonUI")) 
                && !DialogManager.IsInDialog && !MainLevelScene.PlayerOnTransport
                && CurUITotalModule == TotalModuleOfUI.Null && AbleToSaveWhenQuit()
                && MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InDungeon)
            {
                MachineLabUI.Instance.ScanInfoManager.ShowPropertyPanelOutside();
                // Assigned directly rather than through AssignCurUITotalModule, so the weapon
                // rotation HUD is not toggled when the property panel opens or closes.
                CurUITotalModule = TotalModuleOfUI.PropertyPanel;
            }

        }
        else
        {
            // Start closes the panel as well as its own button does.
            if (InputManager.GetButtonDown("PropertyPanelInNonUI") || InputManager.GetButtonDown("Start"))
            {
                MachineLabUI.Instance.ScanInfoManager.ClosePropertyPanelOutside();
                CurUITotalModule = TotalModuleOfUI.Null;
            }
        }
    }

    private void KeyFunc_ToggleBackpack()
    {
        // This flag is true only in the tutorial when the tutorial manager's CheckArmory is set.
        // In that case it allows opening the armory regardless of the save check.
        bool isDebugMode = MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial; //测试教程内提前打开装备室的debug模式
        isDebugMode &= TutorialManager.TutorialMngIns.CheckArmory;
        if ((InputManager.GetButtonDown("Armory")) && !DialogManager.IsInDialog
            && !MainLevelScene.PlayerOnTransport && MainLevelScene.PlayerSc.PlayerTotalActPermitState != Player.PlayerTotalActPermit.BanAll
            && CurUITotalModule == TotalModuleOfUI.Null)
        {
            // The born place passes AbleToSaveWhenQuit but is excluded here, so the armory cannot
            // be opened there through this key.
            if ((AbleToSaveWhenQuit() && MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.AtBornPlace) || isDebugMode)
            {
                OpenMachineLabByBackpack();
            }
        }
    }
    #endregion

    #region UI操作逻辑
    #region MachineLab的键盘输入
    private void KeyFunc_DetailPanelScrollKeepUp()
    {
        // The 0.2 threshold acts as a dead zone. Because Update calls this every frame, the panel
        // keeps scrolling for as long as the axis is held.
        if (InputManager.GetAxis("Vertical") > 0.2f)
        {
            MachineLabUI.Instance.DetailPanelScrollKeepUp();
        }
    }

    private void KeyFunc_DetailPanelScrollKeepDown()
    {
        if (InputManager.GetAxis("Vertical") < -0.2f)
        {
            MachineLabUI.Instance.DetailPanelScrollKeepDown();
        }
    }

    private void KeyFunc_ScrollInventoryPanel()
    {
        // Only the sign of the wheel matters: any positive value scrolls one step with 1 and any
        // negative value with -1. A value of zero does nothing.
        if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            MachineLabUI.Instance.EquipGearPanle.ScrollInventoryPanel(1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            MachineLabUI.Instance.EquipGearPanle.ScrollInventoryPanel(-1);
        }
    }

    //UIManager 专用的关闭模块代码
    protected void LeaveMachineLab()
    {
        // During the tutorial, Exit is handed to the tutorial book or the tutorial manager and the
        // function returns early. The top-level mode therefore stays MachineLab.
        if(MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
        {
            if(TutorBookMng.TutoBookMode == TutorialBookMng.ModeOfTutoBook.TempMode)
            {
                TutorBookMng.TemporarilyToggleBookPanel(false);
            }
            else
            {
                TutorialManager.TutorialMngIns.DealOnPressExitInMLab();
            }
            return;
        }
        MachineLabUI.Instance.LeaveMachineLab();
        AssignCurUITotalModule(TotalModuleOfUI.Null);
    }

    #region 教程内按键接入
    private void KeyFunc_ShowTutorBookInMLab()
    {
        if (InputManager.GetButtonDown("ShowTutorBookInMLab"))
        {
            ShowTutorialBookInMLab();
        }
    }

    public void ShowTutorialBookInMLab()
    {
        // The book opens only during the tutorial and only while the book is in its temporary
        // mode. Otherwise the key has no effect.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial && TutorBookMng.TutoBookMode == TutorialBookMng.ModeOfTutoBook.TempMode)
        {
            TutorBookMng.TemporarilyToggleBookPanel(true);
        }
    }
    #endregion
    #endregion

    #region UI的滚动
    #region 天赋面板相关
    private void KeyFunc_ScrollBaseTalentPoolPanel()
    {
        // Follows the same sign-to-step rule as the inventory scroll, applied to the basic talent
        // panel.
        if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            MachineLabUI.Instance.TalentPoolManager.ScrollBasicTalentPanel(-1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            MachineLabUI.Instance.TalentPoolManager.ScrollBasicTalentPanel(1);
        }
    }

    private void KeyFunc_ScrollPropertyPanel()
    {
        if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            MachineLabUI.Instance.ScrollPropertyPanel(-1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            MachineLabUI.Instance.ScrollPropertyPanel(1);
        }
    }
    #endregion

    #region 暂停菜单
    private void KeyFunc_DisplayPauseMenu()
    {
        // The pause menu opens only with no dialog running, the scene curtain's generate icon
        // hidden and an empty module stack. The event system selection is cleared first, so that
        // no stale UI element stays selected under the menu.
        if (InputManager.GetButtonDown("Start") && MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing
            && !DialogManager.IsInDialog && !SceneCurtainCtrl.CurtainCtrlIns.GenerateIcon.activeInHierarchy && m_WorkingModuleList.Count == 0)
        {
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            MainPauseMenu.CalloutMenu();
        }
    }

    private void KeyFunc_HidePauseMenu()
    {
        // Either Start or Cancel closes the menu.
        if (InputManager.GetButtonDown("Start") || InputManager.GetButtonDown("Cancel"))
        {
            MainPauseMenu.CallbackMenu();
        }
    }
    #endregion

    #region 特质解锁相关
    private void KeyFunc_ScrollTalentUnlockPanel()
    {
        // Scrolls the talent unlock panel that is currently open, one step per wheel direction.
        if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            MachineLabUI.Instance.TalentPoolManager.CurTalentUnlockPanel.ScrollMyPanel(-1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            MachineLabUI.Instance.TalentPoolManager.CurTalentUnlockPanel.ScrollMyPanel(1);
        }
    }
    #endregion

    #region LootSystem
    public void KeyFunc_UnlockDetailPanelScrollKeepUp()
    {
        // Uses the same 0.2 dead zone as the lab detail panel, applied to the equipment unlock
        // detail panel of the loot system.
        if (InputManager.GetAxis("Vertical") > 0.2f)
        {
            LootManager.LootMngIns.LootInfoMng.EUnlockPanel.EDetailPanel.KeepScrollUp();
        }
    }

    public void KeyFunc_UnlockDetailPanelScrollKeepDown()
    {
        if (InputManager.GetAxis("Vertical") < -0.2f)
        {
            LootManager.LootMngIns.LootInfoMng.EUnlockPanel.EDetailPanel.KeepScrollDown();
        }
    }

    public void KeyFunc_EquipPanelScroll()
    {
        // A positive wheel value scrolls the unlock panel up and a negative one scrolls it down.
        if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            LootManager.LootMngIns.LootInfoMng.EUnlockPanel.KeepScrollUp();
        }
        else if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            LootManager.LootMngIns.LootInfoMng.EUnlockPanel.KeepScrollDown();
        }
    }
    #endregion

    #region 公告板
    public void KeyFunc_ExitAnnBoard()
    {
        // Start is the only key that closes the board here.
        if (InputManager.GetButtonDown("Start"))
        {
            AnnBoardMng.CloseAnnBoard();
        }
    }
    #endregion
    #endregion
    #region LootSystem
    protected void KeyFunc_ScrollLootPanel()
    {
        // One wheel step scrolls both the current-equipment rect and the loot item list in the
        // same direction.
        if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            LootManager.LootMngIns.LootInfoMng.ScrollCurEqRect(-1);
            LootManager.LootMngIns.LootInfoMng.ScrollLootItem(-1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            LootManager.LootMngIns.LootInfoMng.ScrollCurEqRect(1);
            LootManager.LootMngIns.LootInfoMng.ScrollLootItem(1);
        }
    }

    protected void KeyFunc_ScrollMerchantPanel()
    {
        // Same pattern as the loot panel, with the merchant rect scrolled alongside the
        // current-equipment rect.
        if (InputManager.GetAxis("MouseScrollWheel") < 0)
        {
            LootManager.LootMngIns.LootInfoMng.ScrollCurEqRect(-1);
            LootManager.LootMngIns.LootInfoMng.ScrollMerRect(-1);
        }
        else if (InputManager.GetAxis("MouseScrollWheel") > 0)
        {
            LootManager.LootMngIns.LootInfoMng.ScrollCurEqRect(1);
            LootManager.LootMngIns.LootInfoMng.ScrollMerRect(1);
        }
    }
    #endregion
    #endregion

    #region 受伤特效
    /// <summary>
    /// Non-null while a damage flash is playing. Shield and structure hits share it, so any hit
    /// within the 0.35 s window is ignored, whatever its type.
    /// </summary>
    private Coroutine m_onlineDmgTimer;

    /// <summary>
    /// Shows the matching overlay by scaling it to one, enabling its animator and calling Rebind so
    /// the animation restarts from its first frame. It then starts the timer that hides the overlay
    /// again.
    /// </summary>
    public static void OnDamageEffect(bool isShieldHurt)
    {
        if (UIMInstance.m_onlineDmgTimer == null)
        {
            if (isShieldHurt)
            {
                UIMInstance.ShieldDamageEffect.transform.localScale = Vector3.one;
                UIMInstance.ShieldDamageEffect.enabled = true;
                UIMInstance.ShieldDamageEffect.Rebind();
                UIMInstance.m_onlineDmgTimer = UIMInstance.StartCoroutine(UIMInstance.DamageEffectTimer(isShieldHurt));
            }
            else
            {
                UIMInstance.StructDamageEffect.transform.localScale = Vector3.one;
                UIMInstance.StructDamageEffect.enabled = true;
                UIMInstance.StructDamageEffect.Rebind();
                UIMInstance.m_onlineDmgTimer = UIMInstance.StartCoroutine(UIMInstance.DamageEffectTimer(isShieldHurt));

            }
            
        }
    }


    /// <summary>
    /// Cached and reused by every DamageEffectTimer run, so no new wait object is created per hit.
    /// </summary>
    WaitForSeconds m_DmgTimerBreak = new WaitForSeconds(0.35f);

    /// <summary>
    /// After 0.35 s it hides the overlay by scaling it to zero and disables the animator. It also
    /// clears the handle, which re-enables OnDamageEffect.
    /// </summary>
    IEnumerator DamageEffectTimer(bool isShieldHurt)
    {
        yield return m_DmgTimerBreak;

            if (isShieldHurt)
            {
                ShieldDamageEffect.transform.localScale = Vector3.zero;
                m_onlineDmgTimer = null;
                UIMInstance.ShieldDamageEffect.enabled = false;
            }
            else
            {
                StructDamageEffect.transform.localScale = Vector3.zero;
                m_onlineDmgTimer = null;
                UIMInstance.StructDamageEffect.enabled = false;
            }
        
    }
    #endregion

    #region 低能源/结构值特效
    /// <summary>
    /// true restarts all four edge animators and shows their root by scaling it to one. There is no
    /// guard against repeats, so a second true call restarts them. false scales the root to zero
    /// and disables the animators.
    /// </summary>
    public static void ToggleShutdownEffect(bool flag)
    {
        if(flag)
        {
            UIMInstance.ShutdownEffect.transform.localScale = Vector3.one;
            UIMInstance.ShutdownEffect_Up.enabled = true;
            UIMInstance.ShutdownEffect_Up.Rebind();
            UIMInstance.ShutdownEffect_Left.enabled = true;
            UIMInstance.ShutdownEffect_Left.Rebind();
            UIMInstance.ShutdownEffect_Right.enabled = true;
            UIMInstance.ShutdownEffect_Right.Rebind();
            UIMInstance.ShutdownEffect_Down.enabled = true;
            UIMInstance.ShutdownEffect_Down.Rebind();
        }
        else
        {
            UIMInstance.ShutdownEffect.transform.localScale = Vector3.zero;
            UIMInstance.ShutdownEffect_Up.enabled = false;
            UIMInstance.ShutdownEffect_Left.enabled = false;
            UIMInstance.ShutdownEffect_Right.enabled = false;
            UIMInstance.ShutdownEffect_Down.enabled = false;
        }
    }
    #endregion

    #region 装甲/引擎蓄力条特效
    /// <summary>
    /// The animator is enabled and rebound only when it is currently disabled, so repeated calls do
    /// not restart a running animation. Equipment types other than Armor and Engine are ignored.
    /// </summary>
    public static void ToggleSkillDisAnimTip(Equipment.EquipmentType eType)
    {
        switch(eType)
        {
            case Equipment.EquipmentType.Armor:
                if (!UIMInstance.AAbStateBoxMng.ArmorSkillDisAnim.enabled)
                {
                    UIMInstance.AAbStateBoxMng.ArmorSkillDisAnim.enabled = true;
                    UIMInstance.AAbStateBoxMng.ArmorSkillDisAnim.Rebind();
                }
                break;
            case Equipment.EquipmentType.Engine:
                if (!UIMInstance.AAbStateBoxMng.EngineSkillDisAnim.enabled)
                {
                    UIMInstance.AAbStateBoxMng.EngineSkillDisAnim.enabled = true;
                    UIMInstance.AAbStateBoxMng.EngineSkillDisAnim.Rebind();
                }
                break;
        }

    }
    #endregion

    #region UI详情面板位置设置
    /// <summary>
    /// 世界位置转canvas局部位置
    /// </summary>
    public Vector3 ConvertWPosToUIScreenLPos(Transform targetParentTrans, Vector3 pos)
    {
        Vector3 tempWPoint;

        // Needs a camera tagged as main. Its screen point has its depth replaced by the canvas
        // plane distance, so the UI camera unprojects the point onto the canvas plane. The result
        // is then expressed in targetParentTrans local space.
        tempWPoint = Camera.main.WorldToScreenPoint(pos);
        tempWPoint = new Vector3(tempWPoint.x, tempWPoint.y, UICanvas.planeDistance);
        tempWPoint = UICamera.ScreenToWorldPoint(tempWPoint);

        return targetParentTrans.worldToLocalMatrix.MultiplyPoint(tempWPoint);
    }

    /// <summary>
    /// 设置详情面板出现位置, 0->优先出现在右边 1->优先出现在左边
    /// </summary>
    public void SetDetailPanelPosBesideAnBox(Transform panelTrans, Transform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        // First the panel is reset to its parent's origin and moved horizontally to the box's
        // world x. Then baseYPos is added as a local y offset.
        panelTrans.localPosition = Vector3.zero;

        float xOffset = baseBox.position.x - panelTrans.position.x;
        panelTrans.position += new Vector3(xOffset, 0, 0);
        panelTrans.localPosition += new Vector3(0, baseYPos, 0);


        // The gap between the centres is half of each width plus offsetX. Example: a box 200 wide,
        // a panel 300 wide and offsetX 10 give 100 + 150 + 10 = 260.
        float xDist = Mathf.Abs(baseBox.GetComponent<RectTransform>().sizeDelta.x / 2)
            + Mathf.Abs(panelTrans.GetComponent<RectTransform>().sizeDelta.x / 2);

        xDist += offsetX;

        Vector3 offset = Vector3.zero;

        // For towardIndex 0 (right preferred), the panel moves right only if its far edge stays
        // inside half the screen width. With a 1920-wide screen and the example above, local x 500
        // gives 500 + 260 + 150 = 910 < 960, so it goes right. Local x 600 gives 1010, so it goes
        // left. Canvas-local x is compared against pixel screen width here.
        if (towardIndex == 0)
        {
            if (panelTrans.localPosition.x + xDist + Mathf.Abs(panelTrans.GetComponent<RectTransform>().sizeDelta.x / 2)
                < Screen.width / 2f)
            {
                offset = offset + new Vector3(xDist, 0, 0);
            }
            else
            {
                offset = offset - new Vector3(xDist, 0, 0);
            }
        }
        else
        {
            // Any other towardIndex prefers the left side. Example: local x -500 gives |-500 - 260
            // - 150| = 910 < 960, so the panel goes left, and otherwise it flips to the right.
            if (Mathf.Abs(panelTrans.localPosition.x - xDist - Mathf.Abs(panelTrans.GetComponent<RectTransform>().sizeDelta.x / 2))
                < Screen.width / 2f)
            {
                offset = offset - new Vector3(xDist, 0, 0);
            }
            else
            {
                offset = offset + new Vector3(xDist, 0, 0);

            }
        }

        panelTrans.localPosition += offset;

    }

    public void SetDetailPanelPosBesideAnBoxWithDely(Transform panelTrans, Transform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        // Same placement, deferred one frame so the measurement uses the sizes and positions
        // present on the next frame.
        StartCoroutine(SetDetailPosDely(panelTrans, baseBox, towardIndex, baseYPos, offsetX));
    }

    protected IEnumerator SetDetailPosDely(Transform panelTrans, Transform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        yield return null;
        SetDetailPanelPosBesideAnBox( panelTrans,  baseBox,  towardIndex,  baseYPos,  offsetX);
    }
    #endregion

    #region 换装界面
    /// <summary>
    /// Handle to the pending DelayShowMachineLabUI run. CancelEnterMachineLab stops it, and the
    /// coroutine clears it when it finishes.
    /// </summary>
    protected Coroutine m_EnterLabCoro;

    /// <summary>
    /// Handle to DelyShowEnterAnim. Both leave paths stop it, so it cannot reactivate the enter
    /// animation after the lab has closed.
    /// </summary>
    protected Coroutine m_EnterAnimCoro;

    /// <summary>
    ///根据选择类型 重设 一些UI框 的位置
    /// </summary>
    public void InitBoxPosition()
    {
        // Puts all six boxes at their origin anchors, then lets the talent pool and scan info
        // managers reset their own positions.
        MachineLabTagBox.transform.position = OriginPos_MLTagBox.position;
        InventoryPanel.transform.position = OriginPos_EListBox.position;
        PropertyBarBox.transform.position = OriginPos_HPBarBox.position;
        ElecBarBox.transform.position = OriginPos_ElecBarBox.position;
        EquippedGearPanel.transform.position = OriginPos_EquippedBox.position;
        ShieldActPanel.transform.position = OriginPos_ShieldActBox.position;
        MachineLabUI.Instance.TalentPoolManager.InitUIPos();
        MachineLabUI.Instance.ScanInfoManager.InitUIPos();
    }

    public void ShowPropertyBox()
    {
        
    }

    public void UpdatePropertyScan()
    {
        // The scan box is refreshed only while the lab or the map scroll is the current mode.
        // UpdatePropertyScanByMechanical refreshes it without this check.
        if(CurUITotalModule != TotalModuleOfUI.MachineLab && CurUITotalModule != TotalModuleOfUI.MapScroll)
        {
            return;
        }

        MachineLabUI.Instance.ScanInfoManager.UpdatePropTotalScanBox();
    }

    public void UpdatePropertyScanByMechanical()
    {
        MachineLabUI.Instance.ScanInfoManager.UpdatePropTotalScanBox();
    }

    public void TransformModuleOnStage()
    {
        // Activates the inventory, equipped and shield panels. Only the equipped and shield panels
        // are moved to their end anchors here.
        ToggleTransformModuleElements(true);

        EquippedGearPanel.transform.position = EndPos_EquippedBox.position;
        ShieldActPanel.transform.position = EndPos_ShieldActBox.position;

        MachineLabUI.Instance.KeyActionTipMng.SwitchKeyTipForLabMoudle(MachineLabUI.ModuleOfMachineLab.Transform);
    }

    public void TransformModuleOffStage()
    {
        // Hides the three panels and returns two of them to their origin anchors. It also closes
        // both detail panels, so none stays open over hidden lists.
        ToggleTransformModuleElements(false);

        EquippedGearPanel.transform.position = OriginPos_EquippedBox.position;

        ShieldActPanel.transform.position = OriginPos_ShieldActBox.position;

        MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
        MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
    }

    protected void ToggleTransformModuleElements(bool toggle)
    {
        InventoryPanel.SetActive(toggle);
        EquippedGearPanel.SetActive(toggle);
        ShieldActPanel.SetActive(toggle);
    }

    /// <summary>
    /// 地图Tag激活 强化界面一些东西
    /// </summary>
    public void ShowMLabByLMapTag()
    {
        // Opens a scan-only lab view from the map: the inventory is hidden, the equipped panel is
        // shown at its end anchor, the enter animation is hidden and ScanInfo mode is selected.
        // The weapon and ability boxes are hidden for the duration.
        InventoryPanel.SetActive(false);
        EquippedGearPanel.SetActive(true);
        MachineLabUI.Instance.EnterAnim.gameObject.SetActive(false);
        EquippedGearPanel.transform.position = EndPos_EquippedBox.position;
        MachineLabUI.Instance.SwitchMode(MachineLabUI.ModeOfMLab.ScanInfo);
        MachineLabUI.Instance.ScanInfoManager.UpdatePropTotalScanBox();
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
        MachineLabUI.Instance.WeightBarObj.transform.position = MachineLabUI.Instance.OnTransformWeightPos.position;
        MachineLabUI.Instance.WeightBarObj.SetActive(true);
        ShowBattleStateBox(false, false);
    }
    /// <summary>
    /// 关闭地图Tag激活 强化界面一些东西
    /// </summary>
    public void ExitMLabByMapTag()
    {
        // Reverses the map-tag view. Setting CurMachineLabModule to Null also makes any later
        // LeaveMachineLabByBackpack call return early.
        InventoryPanel.SetActive(false);
        EquippedGearPanel.SetActive(false);
        InventoryPanel.transform.position = OriginPos_EListBox.position;
        EquippedGearPanel.transform.position = OriginPos_EquippedBox.position;
        MachineLabUI.Instance.KeyActionTipMng.CloseAllKeyTip();
        if (MachineLabUI.Instance.ScanInfoManager.IsPropertyPanelOpen)
        {
            MachineLabUI.Instance.ScanInfoManager.TogglePropertyPanel(false);
        }
        MachineLabUI.Instance.CurMachineLabModule = ModuleOfMachineLab.Null;
        MachineLabUI.Instance.ToggleActPermission(false, gameObject);
        MachineLabUI.Instance.WeightBarObj.SetActive(false);
        ShowBattleStateBox(true, true);
    }

    public static void ToggleBuffState(bool flag)
    {
        // Only the buff root is switched here. The debuff and cooldown roots are left as they are,
        // while the ability box key tip follows the same flag.
        UIMInstance.PlayerBuffStateRoot.gameObject.SetActive(flag);
        UIMInstance.AAbStateBoxMng.ToggleKeyTip(flag);
    }

    /// <summary>
    /// 从背包打开装备室
    /// </summary>
    public void OpenMachineLabByBackpack()
    {
        // Plays the lab sound and suspends the player, then runs the shared entry sequence in
        // ActiveMachineLab.
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.InterWithMachineLab);
        UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
        MainLevelScene.PlayerSc.SuspendAllBehaviour();
        ActiveMachineLab();
    }

    public void ActiveMachineLab()
    {
        // Stops the input device type from changing while the lab opens. Footstep sound is stopped
        // only if the player is walking.
        InputManager.AbleToChangeInputGearType = false;
        if (MainLevelScene.PlayerSc.PlayerMoveState == Player.StateOfPlayerMove.Walk)
        {
            MainLevelScene.PlayerSc.StopMovingSE();
        }

        UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        MainLevelScene.PlayerSc.EnterEquipmentActionModeByBackpack();

        UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
        MainLevelScene.PlayerSc.SuspendAllBehaviour();
        LMapManager.ToggleMiniMap(false);
        // When the map scroll was the current mode, the map is closed and the ability box comes
        // back while the weapon box stays hidden.
        if (CurUITotalModule == TotalModuleOfUI.MapScroll)
        {
            LMapManager.ToggleMap(false);
            UIMInstance.ShowBattleStateBox(false,true);
        }
        SetCurrencyTipPos(false);
        ToggleBuffState(false);
        MachineLabUI.Instance.OnceEnterLabByBackpack();
        MachineLabUI.Instance.SwitchMode(MachineLabUI.ModeOfMLab.Normal);
        // The mode becomes MachineLab immediately, so Update routes lab keys from this point on.
        // The panels themselves only slide in after the 0.2 s wait in DelayShowMachineLabUI.
        AssignCurUITotalModule(TotalModuleOfUI.MachineLab);
        m_EnterLabCoro = StartCoroutine(DelayShowMachineLabUI());
        ShieldActPanel.GetComponent<ShieldActionManager>().AdjustActionAvailable();
        MachineLabUI.Instance.AfterEnterMLabUIByMachine();
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
    }

    public void LeaveMachineLabByBackpack()
    {
        // CurMachineLabModule becomes Transform only inside DelayShowMachineLabUI. A call made
        // before that coroutine's 0.2 s wait ends therefore returns without restoring anything,
        // and so does a call after ExitMLabByMapTag.
        if (MachineLabUI.Instance.CurMachineLabModule == ModuleOfMachineLab.Null)
        {
            return;
        }
        // Undoes the entry steps: buff icons, minimap and the normal currency anchor return, the
        // mode goes back to Null, and the bars, ability box and tag box return to their origins.
        ToggleBuffState(true);
        LMapManager.ToggleMiniMap(true);
        SetCurrencyTipPos(true);
        AssignCurUITotalModule(TotalModuleOfUI.Null);
        PropertyBarBox.transform.position = OriginPos_HPBarBox.position;
        ElecBarBox.transform.position = OriginPos_ElecBarBox.position;
        AAbStateBoxMng.gameObject.SetActive(true);
        MachineLabTagBox.transform.position = OriginPos_MLTagBox.position;
        MachineLabUI.Instance.ExecuteExitCurModuleUIEvent();
        MainLevelScene.PlayerSc.ExitEquipmentActionModeByBackpack();
        MachineLabUI.Instance.WeightBarObj.transform.position = MachineLabUI.Instance.OnTransformWeightPos.position;
        if(m_EnterAnimCoro != null)
        {
            StopCoroutine(m_EnterAnimCoro);
            m_EnterAnimCoro = null;
        }
    }

    #region 换装台的换装系统
    public void ActiveMachineLab(MachineLabMachine mlm)
    {
        // Entry through a lab machine. In place of the backpack's player suspension it fades in
        // the eye-sight mask and the screen blur over 0.35 s, and it hands the machine to
        // MachineLabUI. The rest mirrors the backpack entry.
        LMapManager.ToggleMiniMap(false);
        if (CurUITotalModule == TotalModuleOfUI.MapScroll)
        {
            LMapManager.ToggleMap(false);
            UIMInstance.ShowBattleStateBox(false,true);
        }
        SetCurrencyTipPos(false);
        EyeSightMaskImage.gameObject.SetActive(true);
        EyeSightMaskImage.GetComponent<Image>().DOFade(1, 0.35f);
        EyeSightMaskImage.gameObject.SetActive(true);
        ScreenBlur.gameObject.SetActive(true);
        ScreenBlur.DOFade(1, 0.35f);
        ToggleBuffState(false);
        MachineLabUI.Instance.OnceEnterLabByMlm(mlm);
        MachineLabUI.Instance.SwitchMode(MachineLabUI.ModeOfMLab.Normal);
        AssignCurUITotalModule(TotalModuleOfUI.MachineLab);
        m_EnterLabCoro = StartCoroutine(DelayShowMachineLabUI());
        ShieldActPanel.GetComponent<ShieldActionManager>().AdjustActionAvailable();
        MachineLabUI.Instance.AfterEnterMLabUIByMachine();
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
    }

    public void CancelEnterMachineLab()
    {
        // Stops only the delayed reveal. Everything ActiveMachineLab already did synchronously,
        // including setting the mode to MachineLab, stays in effect.
        if (m_EnterLabCoro != null)
        {
            StopCoroutine(m_EnterLabCoro);
            m_EnterLabCoro = null;
        }
    }

    /// <summary>
    /// A coroutine, so callers must start it with StartCoroutine. The UI is restored at once and
    /// the blur object is deactivated when its fade-out completes. The player leaves equipment
    /// action mode 0.2 s later.
    /// </summary>
    public IEnumerator LeaveMachineLab(MachineLabMachine mlm)
    {
        ToggleBuffState(true);
        LMapManager.ToggleMiniMap(true);
        SetCurrencyTipPos(true);
        EyeSightMaskImage.GetComponent<Image>().DOFade(0, 0.35f);
        ScreenBlur.DOFade(0, 0.35f).OnComplete(() => { ScreenBlur.gameObject.SetActive(false); });
        AssignCurUITotalModule(TotalModuleOfUI.Null);
        PropertyBarBox.transform.position = OriginPos_HPBarBox.position;
        ElecBarBox.transform.position = OriginPos_ElecBarBox.position;
        AAbStateBoxMng.gameObject.SetActive(true);
        MachineLabTagBox.transform.position = OriginPos_MLTagBox.position;
        MachineLabUI.Instance.ExecuteExitCurModuleUIEvent();
        yield return new WaitForSeconds(0.2f);
        MainLevelScene.PlayerSc.ExitEquipmentActionMode(mlm.gameObject);
        MachineLabUI.Instance.WeightBarObj.transform.position = MachineLabUI.Instance.OnTransformWeightPos.position;
        if (m_EnterAnimCoro != null)
        {
            StopCoroutine(m_EnterAnimCoro);
            m_EnterAnimCoro = null;
        }
    }
    #endregion
    /// <summary>
    /// 延时显示机械装备（在背包或者机械装备的动画后）
    /// </summary>
    protected IEnumerator DelayShowMachineLabUI()
    {
        // Waits 0.2 s after entry, then moves the bars and tag box to their end anchors and hides
        // the ability box. It also selects the Transform sub-module, which enables the Transform
        // key handlers in Update.
        yield return new WaitForSeconds(0.2f);

        PropertyBarBox.transform.position = EndPos_HPBarBox.position;
        ElecBarBox.transform.position = EndPos_ElecBarBox.position;
        AAbStateBoxMng.gameObject.SetActive(false);
        MachineLabUI.Instance.CurMachineLabModule = MachineLabUI.ModuleOfMachineLab.Transform;
        MachineLabUI.Instance.KeyActionTipMng.SwitchKeyTipForLabMoudle(MachineLabUI.ModuleOfMachineLab.Transform);
        MachineLabTagBox.transform.position = EndPos_MLTagBox.position;
        TransformModuleOnStage();
        m_EnterAnimCoro = StartCoroutine(DelyShowEnterAnim());

        MachineLabUI.Instance.OnEnterComplete();
        MachineLabUI.Instance.ModuleTagManager.AutoFirstTagChosen();
        // During the tutorial's MLab_W phase, the tutorial book is opened temporarily on top of
        // the lab.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial && TutorialManager.TutorialMngIns.TutorialPhase == TutorialManager.PhaseOfTutorial.MLab_W)
        {
            StartCoroutine(TutorBookMng.TempOpenForMLabTuotorial());
        }

        // Cleared once the reveal is done, so a later CancelEnterMachineLab has nothing to stop.
        m_EnterLabCoro = null;
    }

    public IEnumerator DelyShowEnterAnim()
    {
        // With a controller, the equipped armor box is selected so that navigation has a starting
        // point.
        if(InputManager.TypeOfInputEquipment.Controller == InputManager.Ins.InputEquipmentType)
        {
            MachineLabUI.Instance.EquipGearPanle.EquippedArBox.Select();
        }
        // The enter animation is hidden, shown again after 0.2 s and restarted with Rebind. Its
        // animator is disabled after a further 1 s, while the object stays active, so the whole
        // run takes 1.2 s.
        MachineLabUI.Instance.EnterAnim.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        MachineLabUI.Instance.EnterAnim.gameObject.SetActive(true);
        MachineLabUI.Instance.EnterAnim.enabled = true;
        MachineLabUI.Instance.EnterAnim.Rebind();
        yield return new WaitForSeconds(1f);
        MachineLabUI.Instance.EnterAnim.enabled = false;
        m_EnterAnimCoro = null;
    }
    #endregion

    #region 提示界面

    public void ShowOverWeightTip()
    {
        // Each tip method sets the message on the tip box's PureTextTipForMachineLab component,
        // then shows the box, which also raises the curtain.
        GeneralPureTextTipBox.GetComponent<PureTextTipForMachineLab>().OverWeightTip();
        ToggleComplexTipBoxUI(GeneralPureTextTipBox, true);
    }

    public void ShowCantEquipTip()
    {
        GeneralPureTextTipBox.GetComponent<PureTextTipForMachineLab>().CantEquipTip();
        ToggleComplexTipBoxUI(GeneralPureTextTipBox, true);
    }

    public void ShowContainerNoSpaceTip()
    {
        GeneralPureTextTipBox.GetComponent<PureTextTipForMachineLab>().NoSpaceTip();
        ToggleComplexTipBoxUI(GeneralPureTextTipBox, true);
    }

    /// <summary>
    /// In this class only ShowCustomTip sets this to true.
    /// </summary>
    public bool IsTipsShowing
    {
        get;set;
    }

    public void ShowCustomTip(string str)
    {
        GeneralPureTextTipBox.GetComponent<PureTextTipForMachineLab>().CustomTip(str);
        ToggleComplexTipBoxUI(GeneralPureTextTipBox, true);
        IsTipsShowing = true;
    }
    #endregion

    #region 条相关
    public void UpdateBarPosition()
    {
        // Returns unless the game state is Ongoing, as Update does.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        // Reads MyPlayer, so it needs InitAllUIData to have run first. LateUpdate calls it
        // whenever a player object exists.
        Vector3 tempWPoint = Camera.main.WorldToScreenPoint(MyPlayer.HeatBarTrans.position);
        tempWPoint = new Vector3(tempWPoint.x, tempWPoint.y, UICanvas.planeDistance);
    }

    public void ShowBattleStateBox(bool toggleWeapon, bool togglePAb)
    {
        // Both boxes are toggled and then re-initialised. The weapon box is set to the player's
        // current weapon index.
        AAbStateBoxMng.gameObject.SetActive(togglePAb);
        WeaponStateBoxMng.ToggleWeaponBox(toggleWeapon);
        AAbStateBoxMng.InitAbStateBox();
        WeaponStateBoxMng.InitWeaponBoxState(MyPlayer.CurrentWeaponIndex);
    }

    #endregion

    #region 提示框的弹出和隐藏
    public void ToggleComplexTipBoxUI(BasicComplexBoxUI boxUI, bool toggle)
    {
        // There is a single shared curtain, so hiding any tip box also hides the curtain, even if
        // another box is still showing.
        ToggleCurtain(toggle);
        if (toggle)
        {
            boxUI.EnterThisBox();
        }
        else
        {
            boxUI.ExitThisBox();
        }
    }

    public void ToggleCurtain(bool toggle)
    {
        CurtainImageUnderTipBox.SetActive(toggle);
    }
    #endregion

    #region 其他

    public static void ShowRoomCompTip()
    {
        // Makes the tip visible by scaling it to one and restarts its animation with Rebind. This
        // method does not reset the scale.
        UIMInstance.RoomCompleteTip.transform.localScale = Vector3.one;
        UIMInstance.RoomCompleteTip.Rebind();
    }

    public void ToggleTestButtonGroup(bool toggle)
    {
        TestButtonGroup.gameObject.SetActive(toggle);
    }

    public void UpdateVerLab(string curVer)
    {
        // Writes the version string both to the test button group and to LabVer.
        TestButtonGroup.UpdateVer(curVer);
        LabVer.text = curVer;
    }

    public Text LabVer;

    public void EnterTemplateFilterMoudle(GameObject theMachine)
    {
        // Passes the machine object on to the template filter module, which opens its interface
        // for that machine.
        TemplateMoudle.OnEnterTemplateInterface(theMachine);
    }
    public void ToggleAdditVerLab(bool flag)
    {
        LabVer.gameObject.SetActive(flag);
    }
    #endregion
}
