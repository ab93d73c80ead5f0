/*
 * Drives the machine lab's talent-pool screen, which has three tabs: fixed, random and chip pools.
 * Each tab holds BasicTalentPAbBoxUI boxes that install passive abilities on the player. Fixed
 * boxes are collected once from scene children into AllFixPAbBoxList and FixPAbDict. Random and
 * chip boxes are loaded from Resources by ID, spawned through the shared UIPool, and moved between
 * the offered, installed and recycle parents. RandomUpdateTalent charges a growing cost and starts
 * an animation whose recycle event calls DelyUpdateTalent to draw new IDs from LootManager. For
 * controller play, per-tab input checks are subscribed to UIManager.ModuleAction, and explicit
 * navigation is rebuilt whenever a list changes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using Pixeye.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IUIModuleSwitcher so the UI manager can call OnEnter/OnLeave and the input-device
/// switches, and IMidwaySaveable for the mid-run snapshot. Most spawning methods assume
/// InitTalentPool and InitOutsideData have already run, so UIPool and MyPlayer are set.
/// </summary>
public class TalentPAbPoolManager : MonoBehaviour, IUIModuleSwitcher, IMidwaySaveable
{
    /// <summary>
    /// Assigned in Awake; when several instances wake, the last one wins.
    /// </summary>
    public static              TalentPAbPoolManager   Instance;
    [HideInInspector]          public Player          MyPlayer;
    /// <summary>
    /// Shared spawn pool taken from MainLevelScene in InitTalentPool; random and chip boxes are
    /// spawned from it and despawned back into it.
    /// </summary>
    [HideInInspector]          public SpawnPool       UIPool;
    [Tooltip("天赋Icon")]      public Image           TalentCostIcon;
    /// <summary>
    /// Rebuilt by GetAllFixPAbPoolElements from the children of FixPAbGroupList, in group order and
    /// then child order; entry 0 is the box that controller mode selects first.
    /// </summary>
    [HideInInspector] public   List<BasicTalentPAbBoxUI> AllFixPAbBoxList = new List<BasicTalentPAbBoxUI>();
    /// <summary>
    /// Same boxes keyed by RelativePAbID. ActiveFixTalent and the save snapshot look up levels
    /// through it, so an ID that is not present throws KeyNotFoundException.
    /// </summary>
    [HideInInspector] public   Dictionary<int, BasicTalentPAbBoxUI> FixPAbDict = new Dictionary<int, BasicTalentPAbBoxUI>();
    /// <summary>
    /// Normalized scroll amount per second; ScrollBasicTalentPanel multiplies it by the frame time
    /// and the direction.
    /// </summary>
    protected                  float                  BasicTalentPanelScrollSpd = 1.5f;
    protected                  int                    m_FixPAbReturnParam       = 1;
    /// <summary>
    /// IDs drawn for the current random offer. DelyUpdateTalent fills it, or RedoMidway restores
    /// it, before boxes are spawned from it.
    /// </summary>
    protected                  List<int>              PickedPAbIDThisTime       = new List<int>();

    [Header("")]
    [Tooltip("固定与随机按钮管理")]                                       public TagButtonManager TotalTagManager;
    [Tooltip("右侧整体天赋池框体")]                                       public GameObject               WholePoolPanel;
    [Tooltip("被动信息框体")]                                           public PAbDetailInfoBox         PAbInfoBox;
    [Tooltip("固定天赋面板")]                                           public GameObject               FixTalentPanel;
    [Tooltip("固定池的ScrollRect")]                                        public ScrollRect               FixPoolScrollRect;
    [Tooltip("固定天赋池文本")]                                           public Text                     FixPoolTypeText;
    [Tooltip("随机天赋面板")]                                           public GameObject               RandomTalentPanel;
    [Tooltip("芯片池面板")]                                            public GameObject               ChipPoolPanel;
    /// <summary>
    /// The panel is moved to these transforms instantly by position assignment, not tweened.
    /// </summary>
    [Tooltip("天赋面板登场位置")]                                          public Transform                TalentPoolOnStagePos;
    [Tooltip("天赋面板退场位置")]                                          public Transform                TalentPoolOffStagePos;
    [Tooltip("信息框登场位置")]                                           public Transform                InfoBoxOnStagePos;
    [Tooltip("信息框退场位置")]                                           public Transform                InfoBoxOffStagePos;
    [Tooltip("所有的固定天赋组")]                                          public List<RectTransform>      FixPAbGroupList;
    [Tooltip("")]                                                    public RectTransform            DesTextGroup;

    [Header("基础天赋相关")]
    [Tooltip("")] public Text                                                  GenText;
    [Tooltip("")] public Text                                                  HeatDissText;
    [Tooltip("")] public Text                                                  HeatPower;
    [Tooltip("")] public Text                                                  Elec;
    [Tooltip("")] public Text                                                  Automata;
    [Tooltip("")] public Text                                                  Fortress;

    /// <summary>
    /// Root Resources folder for random boxes; the category folder from randomPAbPath02 and the ID
    /// are appended to it.
    /// </summary>
    private string randomPAbPath01 = "UI/TalentPool/RandomPool/";
    [Header("进阶天赋相关")]
    [Tooltip("随机天赋加点限制数量")]                                                                             public int                             RandomTalentLimitNum = 12;
    [Tooltip("天赋被锁定状态图片Pre")]                                                                           public GameObject                      BeLockedImagePre;
                                                                                                           /// <summary>
                                                                                                           /// Count of installed random boxes.
                                                                                                           /// MoveThePAbBoxToSelectedArea increments it,
                                                                                                           /// recycling an installed box decrements it, and
                                                                                                           /// ResetAllTalentChoose sets it to zero.
                                                                                                           /// </summary>
                                                                                                           [HideInInspector] public int                             CurSelectedRandomPAbNum;
    [Tooltip("随机内容框父节点")]                                                                                  public Transform                       RandomPAbBoxParent;
    /// <summary>
    /// Animation image whose recycle and open-complete events are wired to the reroll in Start.
    /// </summary>
    [Tooltip("刷新动画Image")]                                                                                    public BoxUIAnimEvent                  RefreshAnimImage;
    [Tooltip("已选择的天赋区域")]                                                                                  public Transform                       SelectedPAbArea;
    [Tooltip("已选择的区域的卷轴组件")]                                                                            public ScrollRect                      SelectedPAbAreaScroll;
    /// <summary>
    /// Parent for despawned random boxes.
    /// </summary>
    [Tooltip("回收的天赋的父节点")]                                                                                 public Transform                       RecycleTrans;
    [Tooltip("确认是否移除天赋的确认框")]                                                                           public ConfirmActionTalentBox          ConfirmRemoveBox;
    /// <summary>
    /// Base cost of one reroll. The current cost is this value times (1 + RefreshTime / 5) using
    /// integer division, capped at m_MaxRefreshCost.
    /// </summary>
    [Tooltip("刷新天赋开销")]                                                                                    protected int                             m_RefreshCost       = 50;
    [Tooltip("")]                                                                                            public  Text                                   Lab_RandomRefreshCost;
    /// <summary>
    /// Cost shown on Lab_RandomRefreshCost and charged by the next RandomUpdateTalent.
    /// </summary>
    protected                                                                                                        int                                     m_CurRefreshCost;
    /// <summary>
    /// Number of rerolls paid for so far; saved in the midway snapshot and reset by ClearStoreData.
    /// </summary>
    protected                                                                                                        int                                     m_RefreshTime;
    /// <summary>
    /// Ceiling on m_RefreshTime. At 20 the formula already gives 50 × 5 = 250, above the 200 cap,
    /// so counting higher would not change the cost.
    /// </summary>
    protected                                                                                                        int                                     m_MaxCountRefreshTime = 20;
    protected                                                                                                        int                                     m_MaxRefreshCost      = 200;
    [Tooltip("刷新按钮")]                                                                                              public BasicSingleButton                RefreshButton;
    /// <summary>
    /// Category folder chosen from the second digit of an ID. Because it is a field, a digit
    /// outside 0 to 5 leaves the folder from the previous call in place.
    /// </summary>
    private string randomPAbPath02;
    /// <summary>
    /// Every random box spawned by the last roll or restore. After DelyUpdateTalent or RedoMidway,
    /// RemainRandomPAbBoxList refers to this same list object.
    /// </summary>
    public                                                                                                           List<BasicTalentPAbBoxUI>               CurSpawnedRandomPAbList = new List<BasicTalentPAbBoxUI>();
    /// <summary>
    /// Offered random boxes not yet installed. MoveThePAbBoxToSelectedArea takes boxes out of it,
    /// and RecycleFreshedPAbInRandomPool despawns whatever is left.
    /// </summary>
    public                                                                                                           List<BasicTalentPAbBoxUI>               RemainRandomPAbBoxList  = new List<BasicTalentPAbBoxUI>();
    [SerializeField]
    protected                                                                                                        List<BasicTalentPAbBoxUI>               m_InstalledRandomPAbList  = new List<BasicTalentPAbBoxUI>();

    [Header("芯片池相关")]
    [Tooltip("可装备芯片被动最大数量")]                public int                   MaxChipPAbNum     = 1;
    [Tooltip("芯片池被动存放父节点")]                  public Transform             ChipPoolPAbParent;
    /// <summary>
    /// Parent for despawned chip boxes.
    /// </summary>
    [Tooltip("芯片被动回收父节点")]                    public Transform             ChipRecycleParent;
    /// <summary>
    /// EquipedChipPAbList, EquipedChipPAbIDList and EquipedChipPAbDict are kept in step:
    /// AddChipPAbToChipPool and RecycleChipPAb add to and remove from all three together.
    /// </summary>
    [HideInInspector]         public List<BasicTalentPAbBoxUI> EquipedChipPAbList       = new List<BasicTalentPAbBoxUI>();
    [HideInInspector]         public List<int>                 EquipedChipPAbIDList     = new List<int>();
    [HideInInspector]         public Dictionary<int, BasicTalentPAbBoxUI> EquipedChipPAbDict = new Dictionary<int, BasicTalentPAbBoxUI>();
    /// <summary>
    /// Root Resources folder for chip boxes, combined with chipPAbPath02 and the ID in the same way
    /// as the random path.
    /// </summary>
    private string chipPAbPath01 = "UI/TalentPool/ChipPool/";
    private string chipPAbPath02;
    /// <summary>
    /// Box under the pointer or selection, set by ReceiveCurPEnterBox and cleared by
    /// CleanCurPEnterBox. In keyboard and mouse mode it decides whether the info box may show.
    /// </summary>
    [HideInInspector]         public BasicTalentPAbBoxUI       CurPEnterPAbBox          = null;
    [HideInInspector]         public int                       ExtraTotalWeight;

    /// <summary>
    /// Boxes currently active on the player. ResetAllTalentChoose empties it, and GetActivePAbValue
    /// sums the fixed-pool entries.
    /// </summary>
    [HideInInspector]         public List<BasicTalentPAbBoxUI> ActivedPAbList    = new List<BasicTalentPAbBoxUI>();
    [HideInInspector]         public List<int>                 ActivedPAbIDList  = new List<int>();
    /// <summary>
    /// Tweens for the panel; TalentPoolUIIsFinish reports done only when this list is empty.
    /// </summary>
    [HideInInspector]         public List<DG.Tweening.Tweener> CurWorkingAnim    = new List<DG.Tweening.Tweener>();

    [Header("解锁天赋相关")]
    [Tooltip("解锁天赋面板")]                                    public TalentUnlockPanel         CurTalentUnlockPanel;
    [Tooltip("天赋池背景图片")]                                  public GameObject                TalentBackgroundImg;
    public GameObject TalentBackgroundImgMask;

    //滑动视图向上和向下按钮
    [Tooltip("")]                                            public EventSingleButton         UpScrollBtn;
    [Tooltip("")]                                            public EventSingleButton         DownScrollBtn;
    [Pixeye.Unity.Foldout("音效相关", true)]
    [Tooltip("操作天赋时按住的音效")]                           public GameObject               TalentHoldSFXPre;
    /// <summary>
    /// Hold sound currently playing; null means the next PlayHoldTalentSFX spawns a new one.
    /// </summary>
    protected                SoundEffectObj          TalentHoldSFX;
    [Tooltip("天赋添加音效")]                                  public GameObject               TalentAddSFXPre;
    [Pixeye.Unity.Foldout("音效相关", false)]
    [Tooltip("天赋移除音效")]                                  public GameObject               TalentRemoveSFXPre;
    [Tooltip("按住音效音高变化速度")]                           public float HoldSFXPithSpd = 1.2f;

    /// <summary>
    /// Detail panel flag used in controller mode, flipped by TogglePAbDetailPanel.
    /// </summary>
    protected bool m_ShowPAbDetailPanel;

    public List<GameObject> ControllerTipsList;
    public List<GameObject> KnMTipsList;
    public List<Text>       Lab_DetailInforList;
    public Text             Lab_ChangeSide;

    /// <summary>
    /// Index into each TalentTextData entry's per-language array, taken from the game language
    /// enum.
    /// </summary>
    protected int m_LanguageIdx;

    /// <summary>
    /// Which random-pool side has controller focus: true for the installed grid, false for the
    /// offered row.
    /// </summary>
    private bool _isLeftSide;

    #region 中期存储。

    /// <summary>
    /// Wraps a fresh TalentPAbPoolManagerSaveData snapshot of this manager in a save container.
    /// </summary>
    public virtual MMMobile.SaveDataContainer ExtractMidway()
    {
        return new MMMobile.SaveDataContainer(new TalentPAbPoolManagerSaveData(this)); 
    }
    
    /// <summary>
    /// Empty body, so a reset request leaves this manager unchanged.
    /// </summary>
    public virtual void ResetMidway(MMMobile.SaveDataContainer _save){ }

    /// <summary>
    /// Plain snapshot of the talent pool: fixed levels, installed random levels, offered random IDs
    /// and the reroll count. RedoMidway reads it back.
    /// </summary>
    public class TalentPAbPoolManagerSaveData
    {
        public int                  RefreshTime;
        public List<int>            EquipedChipPAbIds     = new List<int>();
        public Dictionary<int, int> ModifiedFixTalentIdToLv = new Dictionary<int, int>();
        public Dictionary<int, int> RandomTalentIdToLv      = new Dictionary<int, int>();
        public List<int>            LastRandomPAbList     = new List<int>();

        /// <summary>
        /// Fills the snapshot from MachineLabUI.Instance.TalentPoolManager, except RefreshTime,
        /// which comes from _mng. A null _mng leaves every collection empty and RefreshTime at 0.
        /// </summary>
        public TalentPAbPoolManagerSaveData( TalentPAbPoolManager _mng )
        {
            if( _mng == null ){ return; }
            // Every fixed box is written, including those at level 0, which ActiveFixTalent later
            // skips.
            foreach( int key in MachineLabUI.Instance.TalentPoolManager.FixPAbDict.Keys )
            {
                ModifiedFixTalentIdToLv.Add(key, MachineLabUI.Instance.TalentPoolManager.FixPAbDict[key].CurPAbLevel);
            }
                
            // Dictionary.Add throws ArgumentException if two installed random boxes share a
            // RelativePAbID.
            for( int i = 0; i < MachineLabUI.Instance.TalentPoolManager.m_InstalledRandomPAbList.Count; i++ )
            {
                RandomTalentIdToLv.Add(MachineLabUI.Instance.TalentPoolManager.m_InstalledRandomPAbList[i].RelativePAbID, MachineLabUI.Instance.TalentPoolManager.m_InstalledRandomPAbList[i].CurPAbLevel);
            }
            // Only IDs are kept for offered boxes; RedoMidway respawns them in their initial
            // state.
            for( int i = 0; i < MachineLabUI.Instance.TalentPoolManager.RemainRandomPAbBoxList.Count; i++ )
            {
                LastRandomPAbList.Add(MachineLabUI.Instance.TalentPoolManager.RemainRandomPAbBoxList[i].RelativePAbID);
            }
            
            RefreshTime = _mng.m_RefreshTime;
        }
    }
    
    /// <summary>
    /// Restores in this order: reroll count and cost, fixed levels, installed random talents, then
    /// the offered row, and finally left/right navigation for that row.
    /// </summary>
    public virtual void RedoMidway(MMMobile.SaveDataContainer _save)
    {
        var data = _save.Unbox<TalentPAbPoolManagerSaveData>();
        MachineLabUI.Instance.TalentPoolManager.m_RefreshTime = data.RefreshTime;
        // Integer division makes the cost rise in steps: a count of 7 gives 50 × (1 + 1) = 100,
        // and a count of 12 gives 50 × 3 = 150.
        m_CurRefreshCost = m_RefreshCost * (1 + (m_RefreshTime / 5));
        if( m_CurRefreshCost >= m_MaxRefreshCost )
        {
            m_CurRefreshCost = m_MaxRefreshCost;
        }
        // The count is clamped after the cost is computed, so the clamp only limits the stored
        // count and leaves this cost unchanged.
        if (m_RefreshTime >= m_MaxCountRefreshTime)
        {
            m_RefreshTime = m_MaxCountRefreshTime;
        }
        // The label shows the cost of the next reroll.
        Lab_RandomRefreshCost.text = m_CurRefreshCost.ToString();
        // ActiveRandomTalent spawns and installs each saved random box and bans its ID from
        // further loot drops.
        MachineLabUI.Instance.TalentPoolManager.ActiveFixTalent(data.ModifiedFixTalentIdToLv);
        MachineLabUI.Instance.TalentPoolManager.ActiveRandomTalent(data.RandomTalentIdToLv);
        
        // Both lists are cleared before respawning, so the offered row holds only the saved IDs.
        CurSpawnedRandomPAbList.Clear();
        PickedPAbIDThisTime.Clear();
        for (int i = 0; i < data.LastRandomPAbList.Count; i++)
        {
            PickedPAbIDThisTime.Add(data.LastRandomPAbList[i]);
            AddRandomTalent(data.LastRandomPAbList[i]);
        }
        // From here on both fields point to one list, so a later Clear on either empties both.
        RemainRandomPAbBoxList = CurSpawnedRandomPAbList;
        
        // Links each offered box to its neighbours. At the ends the link points back to the box
        // itself: with three boxes, box 0's left is box 0 and box 2's right is box 2. Up and down
        // keep whatever the box already had.
        for (int i = 0; i < CurSpawnedRandomPAbList.Count; i++)
        {
            // Navigation is a struct, so it is copied out, edited and written back; editing only
            // the copy would change nothing.
            Navigation _btnNav = CurSpawnedRandomPAbList[i].navigation;
            _btnNav.mode = Navigation.Mode.Explicit;
            int tempIndex = i - 1;
            _btnNav.selectOnLeft = tempIndex > -1
                ? CurSpawnedRandomPAbList[tempIndex]
                : CurSpawnedRandomPAbList[0];
            tempIndex = i + 1;
            _btnNav.selectOnRight = tempIndex < CurSpawnedRandomPAbList.Count
                ? CurSpawnedRandomPAbList[tempIndex]
                : CurSpawnedRandomPAbList[CurSpawnedRandomPAbList.Count - 1];

            CurSpawnedRandomPAbList[i].navigation = _btnNav;
        }
    }
    
    #endregion

    /// <summary>
    /// Read-only view of m_FixPAbReturnParam; nothing in this class changes it from 1.
    /// </summary>
    public int FixPAbReturnParam
    {
        get { return m_FixPAbReturnParam; }
    }

    /// <summary>
    /// True once installed random talents reach RandomTalentLimitNum, for example 12 of 12.
    /// </summary>
    public bool IfRandomTalentFull
    {
        get { return CurSelectedRandomPAbNum >= RandomTalentLimitNum; }
    }

    public List<BasicTalentPAbBoxUI> InstalledRandomPAbList
    {
        get { return m_InstalledRandomPAbList; }
    }

    public bool ShowPAbDetailPanel
    {
        get { return m_ShowPAbDetailPanel; }
    }


    #region 生命周期.

    /// <summary>
    /// Registers the singleton in Awake, which runs before Start, so other components can reach
    /// Instance from their Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Subscribes UpdateUIText to language changes and runs it once so labels are filled
    /// immediately. It then shows the fixed tab and wires the refresh animation and the scroll
    /// buttons.
    /// </summary>
    private void Start()
    {
        SetDefaultLanguage();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
        UpdateUIText();

        SwitchTotalTagContent(0);
        TotalTagManager.AutoFirstTagChosen();
        // The refresh animation drives the reroll. Its recycle event performs the draw, and its
        // open-complete event hides the image and re-enables the refresh button that
        // RandomUpdateTalent disabled.
        RefreshAnimImage.OnRecycleEvent += () => { DelyUpdateTalent(); };
        RefreshAnimImage.OnOpenCompleteEvent += () =>
                                    {
                                        RefreshButton.ToggleInteractPermit(true);
                                        RefreshAnimImage.gameObject.SetActive(false);
                                    };

        // Scroll buttons are optional. A click moves one fixed-step amount; a hold moves at 1.5
        // times the unscaled rate on each call.
        if (UpScrollBtn)
        {
            UpScrollBtn.OnClickEvent += ()=> ScrollBasicTalentPanel(1);
            UpScrollBtn.OnHoldClickEvent += () => ScrollBasicTalentPanel(1, 1.5f);
        }

        if (DownScrollBtn)
        {
            DownScrollBtn.OnClickEvent += () => ScrollBasicTalentPanel(-1);
            DownScrollBtn.OnHoldClickEvent += () => ScrollBasicTalentPanel(-1, 1.5f);
        }
        
        // Shows the base cost rather than m_CurRefreshCost; RedoMidway or the first reroll
        // replaces it.
        Lab_RandomRefreshCost.text = m_RefreshCost.ToString();
    }

    /// <summary>
    /// Copies the localized strings into the labels; it runs from Start and on every language
    /// change.
    /// </summary>
    protected void UpdateUIText()
    {
        GenText.text      = UITextManager.Gen;
        HeatDissText.text = UITextManager.HeatDiss;
        HeatPower.text    = UITextManager.HeatPower;
        Elec.text         = UITextManager.Skill;
        Automata.text     = UITextManager.Automata;
        Fortress.text     = UITextManager.Fortess;

        for (int i = 0; i < Lab_DetailInforList.Count; i++)
        {
            Lab_DetailInforList[i].text = UITextManager.DetailInfor;
        }
        
        Lab_ChangeSide.text = UITextManager.ChangeSide;
    }
    #endregion


    #region 行为方法.

    /// <summary>
    /// Makes every fixed box run RecheckCurrency; UpdateRandomPAbCostTip does the same for
    /// installed and offered random boxes.
    /// </summary>
    public void UpdateAllFixedPAbCostText()
    {
        for (int i = 0; i < AllFixPAbBoxList.Count; i++)
        {
            AllFixPAbBoxList[i].RecheckCurrency();
        }
    }

    public void UpdateRandomPAbCostTip()
    {
        for (int i = 0; i < m_InstalledRandomPAbList.Count; i++)
        {
            m_InstalledRandomPAbList[i].RecheckCurrency();
        }
        
        for (int i = 0; i < RemainRandomPAbBoxList.Count; i++)
        {
            RemainRandomPAbBoxList[i].RecheckCurrency();
        }
    }

    protected void SetDefaultLanguage()
    {
        m_LanguageIdx = (int)TotalMMManager.TotalMMMng.GameLanguage;
    }

    /// <summary>
    /// Refreshes m_LanguageIdx before the boxes update, so their lookups through GetTalentDesByID
    /// use the new language. When CurSpawnedRandomPAbList and RemainRandomPAbBoxList are the same
    /// list, its boxes are updated twice.
    /// </summary>
    public void UpdateAllPAbText()
    {
        SetDefaultLanguage();
        for (int i = 0; i < AllFixPAbBoxList.Count; i++)
        {
            AllFixPAbBoxList[i].UpdateUIText();
        }

        for (int i = 0; i < CurSpawnedRandomPAbList.Count; i++)
        {
            CurSpawnedRandomPAbList[i].UpdateUIText();
        }

        for (int i = 0; i < RemainRandomPAbBoxList.Count; i++)
        {
            RemainRandomPAbBoxList[i].UpdateUIText();
        }

        for (int i = 0; i < EquipedChipPAbList.Count; i++)
        {
            EquipedChipPAbList[i].UpdateUIText();
        }

        for (int i = 0; i < ActivedPAbList.Count; i++)
        {
            ActivedPAbList[i].UpdateUIText();
        }
    }

    /// <summary>
    /// Prepares the pool for a run. It takes the shared UIPool, shows the fixed tab, rebuilds the
    /// fixed box list and dictionary, initialises each fixed box, parks the panel off stage and
    /// clears the info box. Random and chip spawning both need UIPool, so this must run first.
    /// </summary>
    public void InitTalentPool()
    {
        UIPool = MainLevelScene.Instance.UIPool;

        SwitchTotalTagContent(0);

        // This also runs CheckEveryPAbBoxInteractPermit, before the InitPAbBoxData loop below.
        GetAllFixPAbPoolElements();

        for (int i = 0; i < AllFixPAbBoxList.Count; i++)
        {
            AllFixPAbBoxList[i].InitPAbBoxData();
        }

        // The panel starts off stage; TalentPoolUIOnStage moves it in.
        WholePoolPanel.transform.position = TalentPoolOffStagePos.position;

        PAbInfoBox.ClearAllBoxInfo();
        TalentData.UpdateTalentUnlockSitu();
    }

    public void InitUIPos()
    {
        WholePoolPanel.transform.position = TalentPoolOffStagePos.position;
    }

    /// <summary>
    /// Puts the panel on stage and shows the tips and cursor for the current input device; any
    /// other device type leaves tips and cursor as they are.
    /// </summary>
    public void TalentPoolUIOnStage()
    {
        WholePoolPanel.transform.position = TalentPoolOnStagePos.position;
        WholePoolPanel.gameObject.SetActive(true);
        TotalTagManager.gameObject.SetActive(true);
        MachineLabUI.Instance.KeyActionTipMng.SwitchKeyTipForLabMoudle(MachineLabUI.ModuleOfMachineLab.TalentPool);
        TalentBackgroundImg.SetActive(true);
        TalentBackgroundImgMask.SetActive(true);
        PAbInfoBox.gameObject.SetActive(false);

        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                ToggleTips(false, ControllerTipsList);
                ToggleTips(true,  KnMTipsList);
                VirtualCursorManager.ToggleCursorVisible(true);

                break;
            case InputManager.TypeOfInputEquipment.Controller:
                ToggleTips(true,  ControllerTipsList);
                ToggleTips(false, KnMTipsList);
                VirtualCursorManager.ToggleCursorVisible(false);
                break;
        }
    }

    /// <summary>
    /// Reverses TalentPoolUIOnStage for the panels and backgrounds; tips and cursor are left as
    /// they are.
    /// </summary>
    public void TalentPoolUIOffStage()
    {
        WholePoolPanel.transform.position = TalentPoolOffStagePos.position;

        WholePoolPanel.gameObject.SetActive(false);
        TotalTagManager.gameObject.SetActive(false);
        TalentBackgroundImg.SetActive(false);
        TalentBackgroundImgMask.SetActive(false);
        PAbInfoBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// True only when CurWorkingAnim holds no tweens.
    /// </summary>
    public bool TalentPoolUIIsFinish()
    {
        if (CurWorkingAnim.Count != 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Plays each tracked tween backwards; the list itself is not cleared here.
    /// </summary>
    public void TalentPoolUICancel()
    {
        for (int i = 0; i < CurWorkingAnim.Count; i++)
        {
            CurWorkingAnim[i].PlayBackwards();
        }
    }

    /// <summary>
    /// Returns the pool to its empty state: tab 0, no selected random talents, every active talent
    /// removed, chips uninstalled with their three collections emptied, and the offered random row
    /// despawned.
    /// </summary>
    public void ResetAllTalentChoose()
    {
        SwitchTotalTagContent(0);
        TotalTagManager.AutoFirstTagChosen();
        CurSelectedRandomPAbNum = 0;

        while (ActivedPAbList.Count > 0)
        {
            if (ActivedPAbList[0].HasBeenInstalled)
            {
                ActivedPAbList[0].ForceToRemove();
            }
        }

        // RemoveAt(0) after each ForceToRemove makes the loop advance by at least one entry per
        // pass.
        while (EquipedChipPAbList.Count > 0)
        {
            EquipedChipPAbList[0].ForceToRemove();
            EquipedChipPAbList.RemoveAt(0);
        }

        EquipedChipPAbDict.Clear();
        EquipedChipPAbIDList.Clear();
        // Despawns the offered row; the Clear that follows also covers CurSpawnedRandomPAbList
        // when it is a separate list.
        RecycleFreshedPAbInRandomPool();
        CurSpawnedRandomPAbList.Clear();
    }

    public void ResetAllUIDisplay()
    {
        PAbInfoBox.ClearAllBoxInfo();
    }

    /// <summary>
    /// Starts a fresh run: zero rerolls, the base cost back on the label, the archive saved and the
    /// installed random list emptied.
    /// </summary>
    public void ClearStoreData()
    {
        m_RefreshTime  = 0;
        m_CurRefreshCost = m_RefreshCost;
        // The archive is written before m_InstalledRandomPAbList is cleared.
        BackupDataForNextTurn();
        
        //刷新天赋的花费
        Lab_RandomRefreshCost.text = m_CurRefreshCost.ToString();
        
        m_InstalledRandomPAbList.Clear();

    }

    public void BackupDataForNextTurn()
    {
        Debug.Log("<color=yellow> save </color>");
        MMArchiveManager.ArchiveMngIns.SaveArchive();
    }

    /// <summary>
    /// Copies each installed random talent's ID and LevelBeforeUnload into the scene's
    /// LastActiveRandomPAb; Add throws on a repeated ID.
    /// </summary>
    public void BackupLastActiveRandomPAb()
    {
        Debug.Log("<color=yellow> backup </color>");
        MainLevelScene.Instance.LastActiveRandomPAb.Clear();
        for (int i = 0; i < m_InstalledRandomPAbList.Count; i++)
        {
            MainLevelScene.Instance.LastActiveRandomPAb.Add(m_InstalledRandomPAbList[i].RelativePAbID, m_InstalledRandomPAbList[i].LevelBeforeUnload);
        } 
    }

    /// <summary>
    /// Looks up the text container for an ID in the current language; returns null when the ID has
    /// no entry.
    /// </summary>
    public TalentTextData.TalentTextContainer GetTalentDesByID(int id)
    {
        if (TotalMMManager.TotalMMMng.TalentTextData.data.ContainsKey(id))
        {
            return TotalMMManager.TotalMMMng.TalentTextData.data[id][m_LanguageIdx];
        }

        return null;
    }

    /// <summary>
    /// Shows one of three panels: 0 fixed, 1 random, 2 chip. Any other index changes nothing.
    /// </summary>
    public void SwitchTotalTagContent(int tagIndex)
    {
        switch (tagIndex)
        {
            case 0:
                RandomTalentPanel.SetActive(false);
                FixTalentPanel.SetActive(true);
                ChipPoolPanel.SetActive(false);
                break;
            case 1:
                RandomTalentPanel.SetActive(true);
                FixTalentPanel.SetActive(false);
                ChipPoolPanel.SetActive(false);
                break;
            case 2:
                FixTalentPanel.SetActive(false);
                RandomTalentPanel.SetActive(false);
                ChipPoolPanel.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Drops hover state from the tabs, the current box and the refresh button. It then sets the
    /// tab index to -1, so the next OnEnterThisModule falls into its default case and picks tab 0.
    /// </summary>
    public void ClearPEnterState()
    {
        foreach (var _eachTagBtn in TotalTagManager.TagButtonList)
        {
            _eachTagBtn.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        }

        if (CurPEnterPAbBox)
        {
            CurPEnterPAbBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        }

        RefreshButton.ChangeButtonActionState(1, false);

        // A non-interactable refresh button means a reroll animation is under way. The image is
        // hidden, the draw the recycle event would trigger is run now, and the button is
        // re-enabled.
        if (RefreshButton.MyButtonComp)
        {
            if (!RefreshButton.MyButtonComp.interactable)
            {
                RefreshAnimImage.gameObject.SetActive(false);
                DelyUpdateTalent();
                RefreshButton.ToggleInteractPermit(true);
            }
        }

        TotalTagManager.CurChosenTagIndex = -1;
    }

    /// <summary>
    /// Stores the player and hands it to every fixed box. Random and chip boxes receive MyPlayer
    /// when spawned, so this must run before any of them.
    /// </summary>
    public void InitOutsideData(Player player)
    {
        MyPlayer = player;

        for (int i = 0; i < AllFixPAbBoxList.Count; i++)
        {
            AllFixPAbBoxList[i].InitOutsideData(player);
        }

        CurPEnterPAbBox = null;
    }

    /// <summary>
    /// Clears and refills the fixed box list and dictionary from the direct children of each group.
    /// Children without BasicTalentPAbBoxUI are skipped, and two boxes with the same RelativePAbID
    /// make FixPAbDict.Add throw.
    /// </summary>
    private void GetAllFixPAbPoolElements()
    {
        AllFixPAbBoxList.Clear();
        FixPAbDict.Clear();

        for (int i = 0; i < FixPAbGroupList.Count; i++)
        {
            for (int j = 0; j < FixPAbGroupList[i].childCount; j++)
            {
                var getPAbCom = FixPAbGroupList[i].GetChild(j).GetComponent<BasicTalentPAbBoxUI>();

                if (getPAbCom)
                {
                    AllFixPAbBoxList.Add(getPAbCom);
                    FixPAbDict.Add(getPAbCom.RelativePAbID, getPAbCom);

                }
            }
        }

        CheckEveryPAbBoxInteractPermit();
    }

    /// <summary>
    /// Waits one frame, then moves the given scroll view to its top (normalized y of 1).
    /// </summary>
    IEnumerator DelayAdjustScrollRectView(ScrollRect rect)
    {
        yield return null;
        rect.normalizedPosition = new Vector2(0, 1);
    }

    /// <summary>
    /// Records the hovered box. With a controller on the fixed tab and the unlock panel closed, it
    /// also scrolls FixPoolScrollRect to bring the box into view, passing fixed offsets to
    /// ControllerScrollMove.
    /// </summary>
    public void ReceiveCurPEnterBox(BasicTalentPAbBoxUI box)
    {
        CurPEnterPAbBox = box;

        if( InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller )
        {
            if (TotalTagManager.CurChosenTagIndex == 0)
            {
                if (!CurTalentUnlockPanel.gameObject.activeInHierarchy)
                {
                    ControllerScrollMove.OnInveItemChange( box.GetComponent<RectTransform>(), FixPoolScrollRect, 76, 196, true);
                }
            }
        }
    }

    public void CleanCurPEnterBox(BasicTalentPAbBoxUI box)
    {
        CurPEnterPAbBox = null;
    }

    public void ToggleAndPositionPAbInfoBox()
    {

    }

    /// <summary>
    /// Passes the lines straight to the info box.
    /// </summary>
    public void UpdatePAbInfoBox(List<string> infoList)
    {
        PAbInfoBox.AssignTextBoxValue(infoList);
    }

    /// <summary>
    /// Enables each fixed box whose click condition passes and disables the rest.
    /// </summary>
    public void CheckEveryPAbBoxInteractPermit()
    {
        for (int i = 0; i < AllFixPAbBoxList.Count; i++)
        {
            if (AllFixPAbBoxList[i].CheckIfPassClickCondition())
            {
                AllFixPAbBoxList[i].ToggleInteractPermit(true);
            }
            else
            {
                AllFixPAbBoxList[i].ToggleInteractPermit(false);
            }
        }
    }

    /// <summary>
    /// Click step. Any toward other than 1 becomes -1, and the normalized y moves by 1.5 × toward ×
    /// fixedDeltaTime. With the default fixed step of 0.02 s that is 0.03, about 3% of the range.
    /// The step is ignored while the property panel is open.
    /// </summary>
    public void ScrollBasicTalentPanel(int toward)
    {
        if (MachineLabUI.Instance.ScanInfoManager.IsPropertyPanelOpen)  return;
        
        if( toward != 1 )
        {
            toward = -1;
        }

        FixPoolScrollRect.normalizedPosition = FixPoolScrollRect.normalizedPosition +
                                                    new Vector2(0, BasicTalentPanelScrollSpd * toward * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Hold variant. It uses unscaledDeltaTime, so timeScale does not affect it, and multiplies by
    /// spdParam. At 60 fps with spdParam 1.5, each call moves 1.5 × 1.5 / 60 ≈ 0.0375.
    /// </summary>
    public void ScrollBasicTalentPanel(int toward, float spdParam)
    {
        if (MachineLabUI.Instance.ScanInfoManager.IsPropertyPanelOpen) return;
        
        if( toward != 1 )
        {
            toward = -1;
        }

        FixPoolScrollRect.normalizedPosition = FixPoolScrollRect.normalizedPosition +
                                               new Vector2(0, BasicTalentPanelScrollSpd * toward * Time.unscaledDeltaTime * spdParam);
    }

    /// <summary>
    /// Applies saved fixed levels. A level of 0 is skipped and 1 installs the box; higher values
    /// install it and then raise it, so {ID: 3} installs and calls UpdateMyPAbToLvEffect(3). Every
    /// key must exist in FixPAbDict.
    /// </summary>
    public void ActiveFixTalent(Dictionary<int, int> targetDic)
    {
        foreach( var _key in targetDic.Keys )
        {
            if( targetDic[_key] > 0 )
            {
                Debug.Log( "install : " + _key );

                FixPAbDict[_key].InstallMyPAbToPlayer();

                if( targetDic[_key] > 1 )
                {
                    FixPAbDict[_key].UpdateMyPAbToLvEffect(targetDic[_key]);
                }
            }
        }
    }

    #region SpawnTalent

    /// <summary>
    /// Values follow the first digit of an ID, so FixedPool is 1, RandomPool 2 and ChipPool 3.
    /// </summary>
    public enum ClassOfPAbPool
    {
        FixedPool = 1,
        RandomPool,
        ChipPool
    }

    /// <summary>
    /// Classifies an ID by its first decimal digit: 2105 starts with '2' and is RandomPool. Any
    /// other first character, including '-' for a negative ID, throws NotImplementedException.
    /// </summary>
    public static ClassOfPAbPool AnalyzPoolClass(int _id)
    {

        switch (_id.ToString()[0])
        {
            case '1': return ClassOfPAbPool.FixedPool;
            case '2': return ClassOfPAbPool.RandomPool;
            case '3': return ClassOfPAbPool.ChipPool;
            default: throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Adds one given random ID to the offered row. It rejects non-random IDs and builds the
    /// Resources path from the second digit. It checks the prefab's own ID, spawns through UIPool
    /// under RandomPAbBoxParent and initialises the box, then schedules the controller selection
    /// refresh.
    /// </summary>
    public void PickUpRandomTalent(int _id)
    {
        if (AnalyzPoolClass(_id) != ClassOfPAbPool.RandomPool)
        {
            Debug.LogError("TalentPAbPoolManager::PickUpRandomTalent -- 传入错误的 ID：应为随机天赋 ID --");
            return;
        }

        // The second digit picks the category folder: for 2312 it is '3', giving
        // UI/TalentPool/RandomPool/Elec/RanPAbBox_2312. A one-digit ID throws
        // IndexOutOfRangeException here.
        switch (_id.ToString()[1])
        {
            case '0':
                randomPAbPath02 = "General/RanPAbBox_";
                break;
            case '1':
                randomPAbPath02 = "HeatDiss/RanPAbBox_";
                break;
            case '2':
                randomPAbPath02 = "HeatPower/RanPAbBox_";
                break;
            case '3':
                randomPAbPath02 = "Elec/RanPAbBox_";
                break;
            case '4':
                randomPAbPath02 = "Am/RanPAbBox_";
                break;
            case '5':
                randomPAbPath02 = "Fortress/RanPAbBox_";
                break;
        }

        var getPrePAbBox = Resources.Load<Transform>(randomPAbPath01 + randomPAbPath02 + _id.ToString());

        if (getPrePAbBox != null)
        {
            // A prefab whose RelativePAbID differs from the requested ID is logged, and nothing is
            // spawned.
            if (getPrePAbBox.GetComponent<BasicTalentPAbBoxUI>().RelativePAbID != _id)
            {
                Debug.Log("!=======天赋框体中ID不对应实际");
                return;
            }

            Transform tempPAb = UIPool.Spawn(getPrePAbBox);
            tempPAb.SetParent(RandomPAbBoxParent, false);
            Debug.Log("1");
            tempPAb.localPosition = Vector3.zero;
            tempPAb.localScale    = Vector3.one;
            var newPAbBoxCom = tempPAb.GetComponent<BasicTalentPAbBoxUI>();
            newPAbBoxCom.InitOutsideData(MyPlayer);
            newPAbBoxCom.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.RandomPoolBox;
            newPAbBoxCom.InitPAbBoxData();
            CurSpawnedRandomPAbList.Add(newPAbBoxCom);
            // When RemainRandomPAbBoxList is the same object as CurSpawnedRandomPAbList, the box
            // is already in it after the Add above, so this check keeps it from appearing twice.
            if (!RemainRandomPAbBoxList.Contains(newPAbBoxCom))
            {
                RemainRandomPAbBoxList.Add(newPAbBoxCom);
            }
            PAbInfoBox.ClearAllBoxInfo();
        }
        else
        {
            Debug.LogError("资源中无该天赋 : " + randomPAbPath01 + randomPAbPath02 + _id.ToString());
        }

        // Both follow-ups run even when the prefab was not found.
        CheckRandomPoolInLimitNum();
        CheckSelectAfterRefreshRandom();
    }

    /// <summary>
    /// Pays for a reroll and starts the refresh animation; DelyUpdateTalent draws the new offers
    /// later from the animation's recycle event. The charge is based on the count before this
    /// reroll, and the next cost is computed after the count rises.
    /// </summary>
    public void RandomUpdateTalent()
    {
        // With 4 rerolls done the charge is 50 × (1 + 0) = 50; after this one the count is 5, and
        // the label then shows 100.
        m_CurRefreshCost = m_RefreshCost * (1 + (m_RefreshTime / 5));
        if (m_CurRefreshCost >= m_MaxRefreshCost)
        {
            m_CurRefreshCost = m_MaxRefreshCost;
        }

        // Needs enough of the currency in SecDataNum and MachineLabUI.CanAct. Otherwise a cancel
        // sound plays, the not-enough-cash tip is shown and nothing is spent; the same tip also
        // appears when CanAct is false.
        if (m_CurRefreshCost <= CurrencyMng.CurrencyMngIns.SecDataNum && MachineLabUI.Instance.CanAct)
        {
            m_RefreshTime++;

            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
            CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_CurRefreshCost);

            RefreshAnimImage.gameObject.SetActive(true);
            // Plays the Refresh state from normalized time 0 on layer 0, so a replay always starts
            // at the beginning.
            RefreshAnimImage.RelAnim.Play( "Refresh", 0, 0f );

            // Stays disabled until the animation's open-complete event; ClearPEnterState also
            // treats a disabled button as a reroll in progress.
            RefreshButton.ToggleInteractPermit(false);

            m_CurRefreshCost = m_RefreshCost * (1 + (m_RefreshTime / 5));

            if (m_CurRefreshCost >= m_MaxRefreshCost)
            {
                m_CurRefreshCost = m_MaxRefreshCost;
            }

            if (m_RefreshTime >= m_MaxCountRefreshTime)
            {
                m_RefreshTime = m_MaxCountRefreshTime;
            }

            Lab_RandomRefreshCost.text = m_CurRefreshCost.ToString();
        }
        else
        {
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUICancel);
            RefreshButton.ChangeButtonActionState(1, false);

            UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
        }
    }

    /// <summary>
    /// Performs the reroll: despawns the offered row, draws up to four random-pool IDs from
    /// LootManager and spawns a box for each. It then makes RemainRandomPAbBoxList the same list as
    /// CurSpawnedRandomPAbList. A draw of 0 is skipped, so fewer than four boxes can appear.
    /// </summary>
    protected void DelyUpdateTalent()
    {
        RecycleFreshedPAbInRandomPool();

        PickedPAbIDThisTime.Clear();

        for (int i = 0; i < 4; i++ )
        {
            // The loot state is prepared before each of the four draws, not once for all of them.
            LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.ALL_QUALITY, true, true);
            int getPickID = LootManager.LootMngIns.DecidePAbIDFromTheGenre(TalentPAbPoolManager.ClassOfPAbPool.RandomPool);

            if (getPickID != 0)
            {
                PickedPAbIDThisTime.Add(getPickID);
            }
        }

        CurSpawnedRandomPAbList.Clear();

        for (int i = 0; i < PickedPAbIDThisTime.Count; i++)
        {
            AddRandomTalent(PickedPAbIDThisTime[i]);
        }

        RemainRandomPAbBoxList = CurSpawnedRandomPAbList;

        CheckRandomPoolInLimitNum();
        CheckSelectAfterRefreshRandom();
    }

    /// <summary>
    /// Spawns an offered random box for targetID the same way as PickUpRandomTalent. It skips the
    /// pool check, the Remain list update and the follow-up selection, which the callers handle.
    /// </summary>
    protected void AddRandomTalent(int targetID)
    {
        switch (targetID.ToString()[1])
        {
            case '0':
                randomPAbPath02 = "General/RanPAbBox_";
                break;
            case '1':
                randomPAbPath02 = "HeatDiss/RanPAbBox_";
                break;
            case '2':
                randomPAbPath02 = "HeatPower/RanPAbBox_";
                break;
            case '3':
                randomPAbPath02 = "Elec/RanPAbBox_";
                break;
            case '4':
                randomPAbPath02 = "Am/RanPAbBox_";
                break;
            case '5':
                randomPAbPath02 = "Fortress/RanPAbBox_";
                break;
        }

        // A prefab that is not found is logged, and nothing is added.
        var getPrePAbBox = Resources.Load<Transform>(randomPAbPath01 + randomPAbPath02 + targetID.ToString());

        if (getPrePAbBox)
        {
            if (getPrePAbBox.GetComponent<BasicTalentPAbBoxUI>().RelativePAbID != targetID)
            {
                Debug.Log("!=======天赋框体中ID不对应实际");
                return;
            }

            Transform tempPAb = UIPool.Spawn(getPrePAbBox);
            tempPAb.SetParent(RandomPAbBoxParent, false);
            tempPAb.localPosition = Vector3.zero;
            tempPAb.localScale    = Vector3.one;
            var newPAbBoxCom = tempPAb.GetComponent<BasicTalentPAbBoxUI>();
            newPAbBoxCom.InitOutsideData(MyPlayer);
            newPAbBoxCom.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.RandomPoolBox;
            newPAbBoxCom.InitPAbBoxData();
            CurSpawnedRandomPAbList.Add(newPAbBoxCom);
            PAbInfoBox.ClearAllBoxInfo();
        }
        else
        {
            Debug.LogError("资源中无该天赋 : " + randomPAbPath01 + randomPAbPath02 + targetID.ToString());
        }
    }

    /// <summary>
    /// Despawns every offered box. RecycleThePAbBoxToArea does not remove from
    /// RemainRandomPAbBoxList, so the loop walks a stable list and the Clear afterwards empties it.
    /// When it is the same list as CurSpawnedRandomPAbList, that empties both.
    /// </summary>
    private void RecycleFreshedPAbInRandomPool()
    {
        if (RemainRandomPAbBoxList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < RemainRandomPAbBoxList.Count; i++)
        {
            RecycleThePAbBoxToArea(RemainRandomPAbBoxList[i]);
        }

        RemainRandomPAbBoxList.Clear();
    }

    /// <summary>
    /// Returns a random box to UIPool and parks it under RecycleTrans; an installed box also lowers
    /// CurSelectedRandomPAbNum. Its ID regains drop permission and it leaves the installed list.
    /// Both navigation layouts are rebuilt, and SwitchSubModule reapplies the last requested tab.
    /// </summary>
    public void RecycleThePAbBoxToArea(BasicTalentPAbBoxUI thePAbBox)
    {
        UIPool.Despawn(thePAbBox.transform);
        thePAbBox.transform.SetParent(RecycleTrans, false);

        thePAbBox.transform.localPosition = Vector3.zero;

        if( thePAbBox.HasBeenInstalled )
        {
            CurSelectedRandomPAbNum--;
            CheckRandomPoolInLimitNum();
        }

        // Lets LootManager offer this ID again; it is the counterpart of BanPAbDropPerPermission
        // in ActiveRandomTalent.
        LootManager.LootMngIns.RecoverPAbDropPermission(thePAbBox.RelativePAbID);

        if (m_InstalledRandomPAbList.Contains(thePAbBox))
        {
            m_InstalledRandomPAbList.Remove(thePAbBox);
        }

        UpdateRandomTalnebBtnNavi_LeftSide();
        UpdateRandomTalentBtnNavi_RightSide();
        
        // Uses the stored _targetIndex: while it is still -1 nothing happens; otherwise the tab at
        // that index is chosen again and its default box selected.
        SwitchSubModule();
    }

    private void CheckRandomPoolInLimitNum()
    {
    }

    /// <summary>
    /// Installs an offered box into the left grid. The box is appended to m_InstalledRandomPAbList,
    /// reparented to SelectedPAbArea, removed from the offered list and counted. Navigation for
    /// both sides is then rebuilt and the last requested tab reapplied.
    /// </summary>
    public void MoveThePAbBoxToSelectedArea(BasicTalentPAbBoxUI thePAbBox)
    {
        m_InstalledRandomPAbList.Add(thePAbBox);
        thePAbBox.transform.SetParent(SelectedPAbArea, false);
        thePAbBox.transform.localPosition = Vector3.zero;

        if (RemainRandomPAbBoxList.Contains(thePAbBox))
        {
            RemainRandomPAbBoxList.Remove(thePAbBox);
        }

        CurSelectedRandomPAbNum++;
        
        CheckRandomPoolInLimitNum();


        UpdateRandomTalnebBtnNavi_LeftSide();
        UpdateRandomTalentBtnNavi_RightSide();
        
        SwitchSubModule();
    }

    /// <summary>
    /// Restores installed random talents from an ID-to-level map. Each ID is loaded, spawned under
    /// RandomPAbBoxParent, initialised, installed and set to its level. It is then added to
    /// CurSpawnedRandomPAbList and banned from future drops. Concatenating _ID gives the same path
    /// as its ToString.
    /// </summary>
    public void ActiveRandomTalent(Dictionary<int, int> targetDic)
    {
        foreach (var _ID in targetDic.Keys)
        {
            switch (_ID.ToString()[1])
            {
                case '0':
                    randomPAbPath02 = "General/RanPAbBox_";
                    break;
                case '1':
                    randomPAbPath02 = "HeatDiss/RanPAbBox_";
                    break;
                case '2':
                    randomPAbPath02 = "HeatPower/RanPAbBox_";
                    break;
                case '3':
                    randomPAbPath02 = "Elec/RanPAbBox_";
                    break;
                case '4':
                    randomPAbPath02 = "Am/RanPAbBox_";
                    break;
                case '5':
                    randomPAbPath02 = "Fortress/RanPAbBox_";
                    break;
            }

            var getPrePAbBox = Resources.Load<Transform>(randomPAbPath01 + randomPAbPath02 + _ID);

            var tempPAb = UIPool.Spawn(getPrePAbBox);
            tempPAb.SetParent(RandomPAbBoxParent, false);
            Debug.Log("3");
            tempPAb.localPosition = Vector3.zero;
            tempPAb.localScale    = Vector3.one;
            var newPAbBoxCom = tempPAb.GetComponent<BasicTalentPAbBoxUI>();
            newPAbBoxCom.InitOutsideData(MyPlayer);
            newPAbBoxCom.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.RandomPoolBox;
            newPAbBoxCom.InitPAbBoxData();
            CurSpawnedRandomPAbList.Add(newPAbBoxCom);

            newPAbBoxCom.InstallMyPAbToPlayer();
            newPAbBoxCom.UpdateMyPAbToLvEffect( targetDic[_ID] );

            // Keeps LootManager from offering an ID the player already has; RecycleThePAbBoxToArea
            // gives the permission back.
            LootManager.LootMngIns.BanPAbDropPerPermission(_ID);
        }

        PAbInfoBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// Single-ID form of the map overload above, with _layer defaulting to level 1.
    /// </summary>
    public void ActiveRandomTalent(int _pabID, int _layer = 1)
    {
        string _pabIdStr = _pabID.ToString();
        switch (_pabIdStr[1])
        {
            case '0':
                randomPAbPath02 = "General/RanPAbBox_";
                break;
            case '1':
                randomPAbPath02 = "HeatDiss/RanPAbBox_";
                break;
            case '2':
                randomPAbPath02 = "HeatPower/RanPAbBox_";
                break;
            case '3':
                randomPAbPath02 = "Elec/RanPAbBox_";
                break;
            case '4':
                randomPAbPath02 = "Am/RanPAbBox_";
                break;
            case '5':
                randomPAbPath02 = "Fortress/RanPAbBox_";
                break;
        }

        var getPrePAbBox = Resources.Load<Transform>(randomPAbPath01 + randomPAbPath02 + _pabIdStr);

        var tempPAb = UIPool.Spawn(getPrePAbBox);
        tempPAb.SetParent(RandomPAbBoxParent, false);
        Debug.Log("4");
        tempPAb.localPosition = Vector3.zero;
        tempPAb.localScale    = Vector3.one;
        var newPAbBoxCom = tempPAb.GetComponent<BasicTalentPAbBoxUI>();
        newPAbBoxCom.InitOutsideData(MyPlayer);
        newPAbBoxCom.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.RandomPoolBox;
        newPAbBoxCom.InitPAbBoxData();
        CurSpawnedRandomPAbList.Add(newPAbBoxCom);
        
        newPAbBoxCom.InstallMyPAbToPlayer();
        newPAbBoxCom.UpdateMyPAbToLvEffect( _layer );

        LootManager.LootMngIns.BanPAbDropPerPermission(_pabID);

        PAbInfoBox.gameObject.SetActive(false);
    }

    #endregion

    #region 芯片池方法

    /// <summary>
    /// Loads, spawns and installs a chip box for pabID unless the chip pool is full, then records
    /// it in all three chip collections. Paths follow the random scheme: 3105 gives
    /// UI/TalentPool/ChipPool/HeatDiss/ChipPAbBox_3105.
    /// </summary>
    public void AddChipPAbToChipPool(int pabID)
    {
        if (CheckIfChipPoolIfFull())
        {
            return;
        }

        string id = pabID.ToString();
        switch (id[1])
        {
            case '0':
                chipPAbPath02 = "General/ChipPAbBox_";
                break;
            case '1':
                chipPAbPath02 = "HeatDiss/ChipPAbBox_";
                break;
            case '2':
                chipPAbPath02 = "HeatPower/ChipPAbBox_";
                break;
            case '3':
                chipPAbPath02 = "Elec/ChipPAbBox_";
                break;
            case '4':
                chipPAbPath02 = "Am/ChipPAbBox_";
                break;
            case '5':
                chipPAbPath02 = "Fortress/ChipPAbBox_";
                break;
        }

        var getPrePAbBox = Resources.Load<Transform>(chipPAbPath01 + chipPAbPath02 + pabID.ToString());

        if (getPrePAbBox)
        {
            // An ID mismatch between the prefab and the request is logged, and the method stops
            // before spawning.
            if (getPrePAbBox.GetComponent<BasicTalentPAbBoxUI>().RelativePAbID != pabID)
            {
                ColorDef.LogColoredString("return", Color.red);
                return;
            }

            Transform tempPAb = UIPool.Spawn(getPrePAbBox);
            tempPAb.SetParent(ChipPoolPAbParent, false);
            tempPAb.localPosition = Vector3.zero;
            tempPAb.localScale    = Vector3.one;
            var newPAbBoxCom = tempPAb.GetComponent<BasicTalentPAbBoxUI>();
            newPAbBoxCom.InitOutsideData(MyPlayer);
            newPAbBoxCom.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.ChipPoolBox;
            newPAbBoxCom.InitPAbBoxData();
            // Chip boxes are installed as soon as they spawn, unlike offered random boxes.
            newPAbBoxCom.InstallMyPAbToPlayer();

            if (!EquipedChipPAbList.Contains(newPAbBoxCom))
            {
                EquipedChipPAbList.Add(newPAbBoxCom);
                EquipedChipPAbIDList.Add(newPAbBoxCom.RelativePAbID);
                // Dictionary.Add throws ArgumentException if a box with the same ID is already
                // equipped.
                EquipedChipPAbDict.Add(newPAbBoxCom.RelativePAbID, newPAbBoxCom);
            }
        }
        else
        {
            Debug.Log("Cant Find pre " + chipPAbPath01 + chipPAbPath02 + pabID.ToString());
        }
    }

    /// <summary>
    /// Despawns a chip box and restores its drop permission; the three chip collections drop it
    /// only when it was installed.
    /// </summary>
    public void RecycleChipPAb(BasicTalentPAbBoxUI thePAbBox)
    {
        UIPool.Despawn(thePAbBox.transform);
        thePAbBox.transform.SetParent(ChipRecycleParent, false);
        thePAbBox.transform.localPosition = Vector3.zero;

        if (thePAbBox.HasBeenInstalled)
        {
            if (EquipedChipPAbList.Contains(thePAbBox))
            {
                EquipedChipPAbList.Remove(thePAbBox);
                EquipedChipPAbIDList.Remove(thePAbBox.RelativePAbID);
                EquipedChipPAbDict.Remove(thePAbBox.RelativePAbID);
            }
        }
        LootManager.LootMngIns.RecoverPAbDropPermission(thePAbBox.RelativePAbID);
    }

    /// <summary>
    /// True when the equipped chip count reaches MaxChipPAbNum.
    /// </summary>
    public bool CheckIfChipPoolIfFull()
    {
        if (EquipedChipPAbList.Count >= MaxChipPAbNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only opens the confirmation box for an uninstall; the chip stays until that box acts.
    /// </summary>
    public void RemoveChipPAb(BasicTalentPAbBoxUI thePAbBox)
    {
        ConfirmRemoveBox.InitComfirmBox
                        (
                         thePAbBox,
                         BasicTalentPAbBoxUI.TypeOfAction.Uninstall,
                         ConfirmActionTalentBox.TypeOfContent.NormalConfirm
                        );
        UIManager.UIMInstance.ToggleComplexTipBoxUI(ConfirmRemoveBox, true);
    }

    /// <summary>
    /// Scratch state shared by the navigation builders and tab switching. _targetIndex starts at
    /// -1, which SwitchSubModule treats as no tab.
    /// </summary>
    private int _targetIndex = -1;
    private int _tempIndex;
    private int _range;
    private Navigation _btnNav;

    /// <summary>
    /// Lays chips out as a three-column grid: left and right step by 1, up and down by 3, with null
    /// at the edges. With five chips, chip 1 gets left 0, right 2, down 4 and no up.
    /// </summary>
    public void UpdateChipNav()
    {
        _range = EquipedChipPAbList.Count;
        for (int i = 0; i < _range; i++)
        {
            _tempIndex = i - 1;
            _btnNav.selectOnLeft = _tempIndex > -1 ? EquipedChipPAbList[_tempIndex] : null;
            _tempIndex         = i + 1;
            _btnNav.selectOnRight = _tempIndex < (_range) ? EquipedChipPAbList[_tempIndex] : null;
            _tempIndex = i + 3;
            _btnNav.selectOnDown = _tempIndex < (_range) ? EquipedChipPAbList[_tempIndex] : null;
            _tempIndex = i - 3;
            _btnNav.selectOnUp = _tempIndex > -1 ? EquipedChipPAbList[_tempIndex] : null;
            _btnNav.mode = Navigation.Mode.Explicit;
            EquipedChipPAbList[i].navigation = _btnNav;
        }
    }

    public void PlayAddTalentSFX()
    {
        AudioManager.PlaySoundEffectWithOverride(TalentAddSFXPre, MyPlayer.transform.position);
    }

    public void PlayRemoveTalentSFX()
    {
        AudioManager.PlaySoundEffectWithOverride(TalentRemoveSFXPre, MyPlayer.transform.position);
    }

    /// <summary>
    /// The first call spawns the hold sound. Later calls set its pitch from OriginSEPitch: actType
    /// 1 raises it by 1.2 × deltaTime (about 0.02 at 60 fps), 2 lowers it, and any other value sets
    /// it back to OriginSEPitch.
    /// </summary>
    public void PlayHoldTalentSFX(int actType)
    {
        if (TalentHoldSFX)
        {
            float _curPitch = TalentHoldSFX.OriginSEPitch;

            switch (actType)
            {
                case 1:
                    _curPitch = _curPitch + HoldSFXPithSpd * Time.deltaTime;
                    break;

                case 2:
                    _curPitch = _curPitch - HoldSFXPithSpd * Time.deltaTime;
                    break;
            }

            TalentHoldSFX.UpdateSEPitch(_curPitch);
        }
        else
        {
            TalentHoldSFX = AudioManager.PlaySoundEffectWithOverride(TalentHoldSFXPre, MyPlayer.transform.position);
        }
    }

    /// <summary>
    /// Stops and despawns the hold sound and clears the reference, so the next PlayHoldTalentSFX
    /// starts a new one; it does nothing when no sound is playing.
    /// </summary>
    public void StopHoldTalentSFX()
    {
        if (TalentHoldSFX == null)
        {
            return;
        }

        TalentHoldSFX.StopAndDespawnSFX();
        TalentHoldSFX = null;
    }

    #region 测试相关

    /// <summary>
    /// Adds a random talent at a given level directly through the loaded prefab's component,
    /// without spawning a box or touching any list.
    /// </summary>
    public void AddARandomTalentToPlayer(int pabID, int lv)
    {
        string id = pabID.ToString();
        switch (id[1])
        {
            case '0':
                randomPAbPath02 = "General/RanPAbBox_";
                break;
            case '1':
                randomPAbPath02 = "HeatDiss/RanPAbBox_";
                break;
            case '2':
                randomPAbPath02 = "HeatPower/RanPAbBox_";
                break;
            case '3':
                randomPAbPath02 = "Elec/RanPAbBox_";
                break;
            case '4':
                randomPAbPath02 = "Am/RanPAbBox_";
                break;
            case '5':
                randomPAbPath02 = "Fortress/RanPAbBox_";
                break;
        }

        var getPrePAbBox = Resources.Load<Transform>(randomPAbPath01 + randomPAbPath02 + pabID.ToString());

        if (getPrePAbBox)
        {
            var newPAbBoxCom = getPrePAbBox.GetComponent<BasicTalentPAbBoxUI>();
            newPAbBoxCom.InitOutsideData(MyPlayer);

            newPAbBoxCom.Test_AddPAbToPlayer(lv);
        }
    }

    #endregion

    #endregion

    #region 解锁天赋相关

    /// <summary>
    /// The three unlock methods forward to CurTalentUnlockPanel.
    /// </summary>
    public void OpenTalentUnlockPanel()
    {
        CurTalentUnlockPanel.OpenTalentUnlockPanel();
    }

    public void CloseTalentUnlockPanel()
    {
        CurTalentUnlockPanel.CloseTalentUnlockPanel();
    }

    public void UnlockATalent(int id)
    {
        CurTalentUnlockPanel.UnlockATalent(id);
    }

    #endregion

    /// <summary>
    /// 对外开放：模块切换行为判定接口
    /// </summary>
    public void OnLeaveThisModule()
    {
        // Removes every handler this module may have added, including all three per-tab checks, so
        // leaving from any tab leaves none behind. Removing a handler that is not subscribed has
        // no effect.
        UIManager.UIMInstance.ModuleAction        -= SwitchSubModuleCheck;
        UIManager.UIMInstance.ModuleAction        -= SubCheckInFixTalent;
        UIManager.UIMInstance.ModuleAction        -= SubCheckInRandomTalent;
        UIManager.UIMInstance.ModuleAction        -= SubCheckInChip;
        UIManager.UIMInstance.ModuleAction        -= SwitchMainModuleCheck;
        UIManager.UIMInstance.ModuleAction        -= MachineLabUI.Instance.PropertyPanelCheck;
        UIManager.UIMInstance.ModuleAction        -= MachineLabUI.Instance.CheckLeaveMachineLab;
    }

    /// <summary>
    /// 对外开放：模块切换行为判定接口
    /// </summary>
    public void OnEnterThisModule()
    {
        // Subscribes the always-on checks, closes the property panel, then adds the handler for
        // the current tab. Index -1, set by ClearPEnterState, falls to the default case, which
        // chooses tab 0.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.MachineLab);
        UIManager.UIMInstance.ModuleAction        += SwitchSubModuleCheck;
        UIManager.UIMInstance.ModuleAction+= SwitchMainModuleCheck;
        UIManager.UIMInstance.ModuleAction+= MachineLabUI.Instance.PropertyPanelCheck;
        UIManager.UIMInstance.ModuleAction+= MachineLabUI.Instance.CheckLeaveMachineLab;

        MachineLabUI.Instance.ClosePropertyPanel();

        switch (TotalTagManager.CurChosenTagIndex)
        {
            case 0:
                if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
                {
                    // In controller mode focus starts on the first fixed box, so AllFixPAbBoxList
                    // must not be empty.
                    AllFixPAbBoxList[0].Select();
                }
                UIManager.UIMInstance.ModuleAction += SubCheckInFixTalent;
                break;
            case 1:
                UIManager.UIMInstance.ModuleAction += SubCheckInRandomTalent;
                CheckAndSetDefSelectInRandomTalent();
                break;
            case 2:
                UIManager.UIMInstance.ModuleAction += SubCheckInChip;
                UpdateChipNav();
                CheckAndSetDefSelectInChip();
                break;
            default:
                TotalTagManager.ChooseTagByIndex(0);
                TotalTagManager.AutoFirstTagChosen();
                if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
                {
                    AllFixPAbBoxList[0].Select();
                }
                UIManager.UIMInstance.ModuleAction+= SubCheckInFixTalent;
                break;
        }
    }

    /// <summary>
    /// Returns the GameObject name.
    /// </summary>
    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    /// <summary>
    /// Clears selection and hover, shows controller tips and hides the cursor. When the module is
    /// active it selects a default box for the current tab, applying the same side rule to tab 1 as
    /// CheckAndSetDefSelectInRandomTalent.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        StandardInputModule.ClearCurSelectObj();
        StandardInputModule.ClearCurPEnterObj();
        ToggleTips(true, ControllerTipsList);
        ToggleTips(false, KnMTipsList);
        VirtualCursorManager.ToggleCursorVisible(false);
        PAbInfoBox.WhenChangeInputDevice();

        if (activeModule)
        {
            switch (TotalTagManager.CurChosenTagIndex)
            {
                case 0:
                    if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
                    {
                        AllFixPAbBoxList[0].Select();
                    }
                    break;
                case 1:
                    if (_isLeftSide || (m_InstalledRandomPAbList.Count > 0 && RemainRandomPAbBoxList.Count == 0))
                    {
                        if (m_InstalledRandomPAbList.Count > 0)
                        {
                            m_InstalledRandomPAbList[0].Select();
                            m_InstalledRandomPAbList[0].UpdatePAbInfoBoxByCurSituation();
                            m_InstalledRandomPAbList[0].SetInfoBoxBesideThisBoxDely();
                        }
                    }
                    else
                    {
                        if (RemainRandomPAbBoxList.Count > 0)
                        {
                            RemainRandomPAbBoxList[0].Select();
                            RemainRandomPAbBoxList[0].UpdatePAbInfoBoxByCurSituation();
                            RemainRandomPAbBoxList[0].SetInfoBoxBesideThisBoxDely();
                        }
                        else
                        {
                            PAbInfoBox.gameObject.SetActive(false);
                        }
                    }

                    break;
                case 2:
                    if (EquipedChipPAbList.Count > 0)
                    {
                        EquipedChipPAbList[0].Select();
                        EquipedChipPAbList[0].UpdatePAbInfoBoxByCurSituation();
                        EquipedChipPAbList[0].SetInfoBoxBesideThisBox();
                    }
                    else
                    {
                        PAbInfoBox.gameObject.SetActive(false);
                    }
                    UpdateChipNav();
                    break;
            }
        }
    }

    /// <summary>
    /// Clears selection in both the input module and the EventSystem, shows keyboard and mouse tips
    /// with the cursor, and hides the info box.
    /// </summary>
    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        StandardInputModule.ClearCurSelectObj();
        StandardInputModule.ClearCurPEnterObj();
        ToggleTips(false, ControllerTipsList);
        ToggleTips(true,  KnMTipsList);
        VirtualCursorManager.ToggleCursorVisible(true);
        PAbInfoBox.gameObject.SetActive(false);
        PAbInfoBox.WhenChangeInputDevice();
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// L2 and R2 request the previous or next tab. SwitchSubModule ignores indexes outside the tab
    /// list, so L2 on tab 0 gives -1 and does nothing.
    /// </summary>
    protected void SwitchSubModuleCheck()
    {
        if (InputManager.GetButtonDown("L2"))
        {
            _targetIndex = TotalTagManager.CurChosenTagIndex - 1;
            SwitchSubModule();
        }
        else if (InputManager.GetButtonDown("R2"))
        {
            _targetIndex = TotalTagManager.CurChosenTagIndex + 1;
            SwitchSubModule();
        }
    }

    /// <summary>
    /// Switches to _targetIndex when it is a valid tab. The old tab's handler is removed before the
    /// tab changes and the new tab's handler added after, so the old tab's check stops running.
    /// </summary>
    protected void SwitchSubModule()
    {
        if (_targetIndex < TotalTagManager.TagButtonList.Count && _targetIndex>=0)
        {
            MachineLabUI.Instance.ClosePropertyPanel();
            switch (TotalTagManager.CurChosenTagIndex)
            {
                case 0:
                    UIManager.UIMInstance.ModuleAction -= SubCheckInFixTalent;
                    break;
                case 1:
                    UIManager.UIMInstance.ModuleAction -= SubCheckInRandomTalent;
                    break;
                case 2:
                    UIManager.UIMInstance.ModuleAction -= SubCheckInChip;
                    break;
            }
            TotalTagManager.ChooseTagByIndex(_targetIndex);
            switch (_targetIndex)
            {
                case 0:
                    // Tab 0 selects its first box here whatever the input device, then reapplies
                    // the detail panel state.
                    AllFixPAbBoxList[0].Select();
                    AllFixPAbBoxList[0].UpdatePAbInfoBoxByCurSituation();
                    AllFixPAbBoxList[0].SetInfoBoxBesideThisBox();
                    UIManager.UIMInstance.ModuleAction += SubCheckInFixTalent;

                    CheckAndTryToShowPAbDeatilPanel(m_ShowPAbDetailPanel);
                    break;
                case 1:
                    UIManager.UIMInstance.ModuleAction += SubCheckInRandomTalent;
                    CheckAndSetDefSelectInRandomTalent();
                    break;
                case 2:
                    UpdateChipNav();
                    UIManager.UIMInstance.ModuleAction += SubCheckInChip;
                    CheckAndSetDefSelectInChip();
                    break;
            }
        }
    }

    /// <summary>
    /// Controller only. Focus goes to the installed grid when _isLeftSide is set or when only
    /// installed boxes exist; otherwise it goes to the first offered box. With nothing offered, the
    /// info box and selection are cleared.
    /// </summary>
    protected void CheckAndSetDefSelectInRandomTalent()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if (_isLeftSide || (m_InstalledRandomPAbList.Count > 0 && RemainRandomPAbBoxList.Count == 0))
            {
                if (m_InstalledRandomPAbList.Count > 0)
                {
                    m_InstalledRandomPAbList[0].Select();
                    m_InstalledRandomPAbList[0].UpdatePAbInfoBoxByCurSituation();
                    m_InstalledRandomPAbList[0].SetInfoBoxBesideThisBoxDely();
                }
            }
            else
            {
                if (RemainRandomPAbBoxList.Count > 0)
                {
                    RemainRandomPAbBoxList[0].Select();
                    RemainRandomPAbBoxList[0].UpdatePAbInfoBoxByCurSituation();
                    RemainRandomPAbBoxList[0].SetInfoBoxBesideThisBoxDely();
                }
                else
                {
                    PAbInfoBox.gameObject.SetActive(false);
                    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                }
            }
        }
    }

    /// <summary>
    /// Controller only: selects the first equipped chip, or clears the selection and hides the info
    /// box.
    /// </summary>
    protected void CheckAndSetDefSelectInChip()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if (EquipedChipPAbList.Count > 0)
            {
                EquipedChipPAbList[0].Select();
                EquipedChipPAbList[0].UpdatePAbInfoBoxByCurSituation();
                EquipedChipPAbList[0].SetInfoBoxBesideThisBox();
            }
            else
            {
                PAbInfoBox.gameObject.SetActive(false);
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            }
        }
    }

    /// <summary>
    /// L1 switches the machine lab to its transform tab.
    /// </summary>
    protected void SwitchMainModuleCheck()
    {
        if (InputManager.GetButtonDown("L1"))
        {
            MachineLabUI.Instance.SwitchMainTag(MachineLabUI.MACHINELAB_TAG.TRANSFORM);
        }
    }

    protected void SubCheckInFixTalent()
    {
        if (InputManager.GetButtonDown("DetailPanel"))
        {
            TogglePAbDetailPanel();
        }
    }

    /// <summary>
    /// Refresh input works only while the refresh button is interactable, that is, while no reroll
    /// animation is running. It hides the info box, plays the button's confirm action and rerolls.
    /// </summary>
    protected void SubCheckInRandomTalent()
    {
        if (InputManager.GetButtonDown("RefreshRandomTalent") && RefreshButton.MyButtonComp.interactable)
        {
            PAbInfoBox.gameObject.SetActive(false);
            RefreshButton.ExePFunc_ConfirmButtonClick();
            RandomUpdateTalent();
        }

        if (InputManager.GetButtonDown("ChangeTalentSide"))
        {
            SwitchSide();
        }

        if (InputManager.GetButtonDown("DetailPanel"))
        {
            TogglePAbDetailPanel();
        }
    }

    protected void SubCheckInChip()
    {
        if (InputManager.GetButtonDown("DetailPanel"))
        {
            TogglePAbDetailPanel();
        }
    }

    /// <summary>
    /// Defers selection and navigation by one frame through DelyRefresh.
    /// </summary>
    protected void CheckSelectAfterRefreshRandom()
    {
        StartCoroutine(DelyRefresh());
    }

    /// <summary>
    /// After one frame, in controller mode on the random tab, selects the first installed box when
    /// the left side is active, otherwise the first offered box. It then rebuilds both navigation
    /// layouts.
    /// </summary>
    protected IEnumerator DelyRefresh()
    {
        yield return null;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if (TotalTagManager.CurChosenTagIndex == 1)
            {
                if (_isLeftSide && m_InstalledRandomPAbList.Count > 0)
                {
                    m_InstalledRandomPAbList[0].Select();
                }
                else if (RemainRandomPAbBoxList.Count > 0)
                {
                    RemainRandomPAbBoxList[0].Select();
                }
            }
        }
        
        UpdateRandomTalentBtnNavi_RightSide();
        UpdateRandomTalnebBtnNavi_LeftSide();
    }

    /// <summary>
    /// Offered-row navigation is a single horizontal line: left and right go to neighbours, null at
    /// the ends, with no up or down. The struct is read from the first box and rewritten for each
    /// box.
    /// </summary>
    protected void UpdateRandomTalentBtnNavi_RightSide()
    {
        _range = RemainRandomPAbBoxList.Count;
        for (int i = 0; i < _range; i++)
        {
            _btnNav = RemainRandomPAbBoxList[0].navigation;
            _btnNav.mode           = Navigation.Mode.Explicit;
            _btnNav.selectOnUp     = null;
            _btnNav.selectOnDown   = null;
            _tempIndex             = i + 1;
            _btnNav.selectOnRight  = _tempIndex < _range ? RemainRandomPAbBoxList[_tempIndex] : null;
            _tempIndex             = i - 1;
            _btnNav.selectOnLeft   = _tempIndex > -1 ? _btnNav.selectOnLeft = RemainRandomPAbBoxList[_tempIndex] : null;
            RemainRandomPAbBoxList[i].navigation = _btnNav;
        }
    }

    /// <summary>
    /// Installed-grid navigation uses four columns: up and down step by 4, left and right by 1,
    /// with null past the edges. With six boxes, box 1 goes down to box 5 and has no up.
    /// </summary>
    protected void UpdateRandomTalnebBtnNavi_LeftSide()
    {
        for (int i = 0; i < m_InstalledRandomPAbList.Count; i++)
        {
            _btnNav = m_InstalledRandomPAbList[0].navigation;

            _tempIndex           = i - 4;
            _btnNav.selectOnUp   = _tempIndex > -1 ? m_InstalledRandomPAbList[_tempIndex] : null;
            _tempIndex           = i + 4;
            _btnNav.selectOnDown = _tempIndex < m_InstalledRandomPAbList.Count ? m_InstalledRandomPAbList[_tempIndex] : null;
            _tempIndex           = i + 1;
            _btnNav.selectOnRight= _tempIndex < m_InstalledRandomPAbList.Count ? m_InstalledRandomPAbList[_tempIndex] : null;
            _tempIndex           = i - 1;
            _btnNav.selectOnLeft = _tempIndex > -1 ? _btnNav.selectOnLeft = m_InstalledRandomPAbList[_tempIndex] : null;
            _btnNav.mode = Navigation.Mode.Explicit;
            m_InstalledRandomPAbList[i].navigation = _btnNav;
        }
    }

    /// <summary>
    /// Flips controller focus between the installed grid and the offered row. If the side flipped
    /// to is empty, the flag flips back and focus stays where it was.
    /// </summary>
    protected void SwitchSide()
    {
        _isLeftSide = !_isLeftSide;
        if (_isLeftSide)
        {
            if (m_InstalledRandomPAbList.Count > 0)
            {
                m_InstalledRandomPAbList[0].Select();
            }
            else
            {
                _isLeftSide = !_isLeftSide;
            }
        }
        else
        {
            if (RemainRandomPAbBoxList.Count > 0)
            {
                RemainRandomPAbBoxList[0].Select();
            }
            else
            {
                _isLeftSide = !_isLeftSide;
            }
        }
    }

    /// <summary>
    /// Runs after a random talent is removed. With a controller, no installed boxes left and offers
    /// remaining, focus moves to the first offer and the side becomes the right one; otherwise the
    /// info box is hidden.
    /// </summary>
    public void AfterRemoveRandomTalent()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller
            && m_InstalledRandomPAbList.Count == 0 && RemainRandomPAbBoxList.Count != 0)
        {
            RemainRandomPAbBoxList[0].Select();
            RemainRandomPAbBoxList[0].UpdatePAbInfoBoxByCurSituation();
            _isLeftSide = false;
        }
        else
        {
            PAbInfoBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the detail panel flag and matches the info box to it; nothing changes while no object
    /// is selected.
    /// </summary>
    protected void TogglePAbDetailPanel()
    {
        if (!TotalMMManager.WorkingEventSystem.currentSelectedGameObject)
        {
            return;
        }
        m_ShowPAbDetailPanel = !m_ShowPAbDetailPanel;
        PAbInfoBox.gameObject.SetActive(m_ShowPAbDetailPanel ? true : false);
    }

    /// <summary>
    /// Decides whether the info box shows. Keyboard and mouse hide it unless an active hovered box
    /// exists, then always show it; a controller follows targetBool. On the random tab it stays
    /// hidden when both the installed and offered lists are empty.
    /// </summary>
    public void CheckAndTryToShowPAbDeatilPanel(bool targetBool)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
        {
            if (CurPEnterPAbBox == null || !CurPEnterPAbBox.gameObject.activeInHierarchy)
            {
                PAbInfoBox.gameObject.SetActive(false);
                return;
            }
        }
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller ? targetBool : true)
        {
            if (RandomTalentPanel.gameObject.activeInHierarchy)
            {
                if (InstalledRandomPAbList.Count == 0 && RemainRandomPAbBoxList.Count == 0)
                {
                    PAbInfoBox.gameObject.SetActive(false);
                }
                else
                {
                    PAbInfoBox.gameObject.SetActive(true);
                }
            }
            else
            {
                PAbInfoBox.gameObject.SetActive(true);
            }
        }
        else
        {
            PAbInfoBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets every object in the list active or inactive.
    /// </summary>
    public void ToggleTips(bool toggle, List<GameObject> targetList)
    {
        for (int i = 0; i < targetList.Count; i++)
        {
            targetList[i].SetActive(toggle);
        }
    }

    #region 工具方法

    /// <summary>
    /// Sums PAbValueForRecycle for active boxes that belong to the fixed pool; random and chip
    /// boxes add nothing. Two active fixed boxes worth 30 and 20 give 50.
    /// </summary>
    public int GetActivePAbValue()
    {
        int value = 0;

        for (int i = 0; i < ActivedPAbList.Count; i++)
        {
            if (AllFixPAbBoxList.Contains(ActivedPAbList[i]))
            {
                value += ActivedPAbList[i].PAbValueForRecycle;
            }
        }

        return value;
    }

    #endregion

    #endregion
}
