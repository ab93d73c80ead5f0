/*
 * Runs three modal UI flows on one Selectable: picking equipment loot from a room box, picking
 * chip (PAb) loot from a room box, and browsing a merchant's goods. Each flow sets m_LootType
 * before registering this object with UIManager as the current module, and the IUIModuleSwitcher
 * callbacks use that type to attach or detach the per-frame input handler on
 * UIManager.ModuleAction. Loot buttons are taken from MainLevelScene's UIPool while hidden, then
 * shown by the BoxUIAnimEvent open-complete callbacks wired in Start; the close callbacks clear
 * the lists and give back player control, camera follow, HUD and map. Sell totals are summed when
 * a list opens and paid out when the sell confirmation is accepted. Detail panels compare the
 * offered item with the piece the player has equipped in the same slot.
 */
using System.Collections;
using System.Collections.Generic;
using Pixeye.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IUIModuleSwitcher so UIManager can tell it about entering or leaving a module and
/// about input-device changes; each of those callbacks branches on m_LootType.
/// </summary>
public class LootInfoListMng : Selectable, IUIModuleSwitcher
{
    [Tooltip("装备解锁面板")]
    public EquipmentUnlockPanel EUnlockPanel;
    
    /// <summary>
    /// NULL is assigned after a pick, on chip list close and on merchant close, so module callbacks
    /// that switch on this value then take no branch.
    /// </summary>
    protected enum LOOT_TYPE
    {
        EQUIPMENT,
        MERCHANT,
        CHIP,
        NULL,
    }

    /// <summary>
    /// Set to Actived when either loot list opens and to Inactive when it closes; the merchant flow
    /// leaves it unchanged.
    /// </summary>
    public enum StateOfInterface
    {
        Inactive,
        Actived,
    }

    public StateOfInterface InterfaceState;
    protected LOOT_TYPE m_LootType;

    protected string[] tempEqData;

    protected WeaponDataForUI TempWeaponData;
    protected ArmorDataForUI TempArmorData;
    protected EngineDataForUI TempEngineData;
    protected CoreDataForUI TempCoreData;

    [Tooltip("购买成功特效")]
    public GameObject RecycleEffect;
    [Tooltip("")]
    public GameObject DestroyEffect;
    #region 装备Loot相关
    [Header("装备Loot相关")] [Tooltip("整体装备loot界面")]
    public GameObject TotalELootPanel;
    [Tooltip("")]
    public BoxUIAnimEvent TotalELootUIAnim;

    [Tooltip("武器Loot框Pre")]
    public GameObject WLootButtonPre; //装备Loot框Pre
    [Tooltip("")]
    public GameObject ALootButtonPre;
    [Tooltip("")]
    public GameObject ELootButtonPre;
    [Tooltip("")]
    public GameObject CLootButtonPre;
    [HideInInspector]
    public List<ELootButton> CurrentELootList = new List<ELootButton>(); //当前物件list
    [Tooltip("装备Loot按钮 父节点")]
    public Transform LootEListTrans; //装备loot按钮父节点
    [Tooltip("全部出售后合成金属收入文本")]
    public Text EquipSellSMReward; //全部出售按钮获取合成金属的收入
    [Tooltip("全部出售后机密数据收入文本")]
    public Text EquipSellSDReward;

    [Tooltip("装备详细信息框")]
    public EquipmentDetailPanel EDetailPanel; //武器的详细信息框
    [Tooltip("装备出售按钮")]
    public EventSingleButton EquipSellButton;
    [Tooltip("装备出售确认面板")]
    public GameObject SellConfirmPanel_ELoot;
    [Tooltip("确认出售文本")]
    public Text Lab_ConfirmSell;
    [Tooltip("装备出售确认按钮")]
    public EventSingleButton Btn_ConfirmSell_ELoot;
    [Tooltip("装备出售取消按钮")]
    public EventSingleButton Btn_CancelSell_ELoot;

    /// <summary>
    /// Distance moved per scroll step, converted to normalized scroll units by dividing by the
    /// content height in the Scroll methods.
    /// </summary>
    [Tooltip("")]
    public float ScrollDis = 120;
    /// <summary>
    /// Button whose details were shown last; the controller detail toggle and the cancel path of
    /// the recycle confirm both use it again.
    /// </summary>
    protected ELootButton m_CurSelectedELootBtn;

    [Header("")]
    [Tooltip("")] public Text Lab_GetGear;
    [Tooltip("")] public Text Lab_DetailPanel_Gear;
    [Tooltip("")] public Text Lab_RecycleGear;
    [Tooltip("")] public List<GameObject> ControllerTipsList_Gear;

    #endregion

    #region 快速对比已装备的装备的相关
    [Tooltip("当前已安装装备的详细信息框")]
    public EquipmentDetailPanel EquippedEDteailPanel; //武器的详细信息框

    [Tooltip("当前装备信息面板")]
    public ScrollRect SR_EquipPanel;

    [Tooltip("战利品用 当前已安装装备信息框位置")]
    public RectTransform LootBoxCompRectTran;

    [Tooltip("商店用 当前已安装装备信息框位置")]
    public RectTransform MerCompRectTran;
    #endregion

    [Header("")]
    [Header("PAb Loot相关")]
    #region 天赋Loot相关
    [Tooltip("")]
    public BoxUIAnimEvent TotalPAbLootUIAnim;
    [Tooltip("整体被动loot界面")]
    public GameObject TotalPAbLootPanel; //整体被动界面

    [Tooltip("被动选择框Pre")]
    public GameObject LootPAbButtonPre; //被动选择按钮Pre

    [Tooltip("被动List父节点")]
    public Transform LootPAbListTrans; //被动选择框List父节点

    [Tooltip("Loot详细信息面板")]
    public ScrollRect SR_LootInforPanel;

    [Tooltip("")]
    public PAbDetailInfoBox PAbLootDetailBox; //被动详细信息框

    /// <summary>
    /// Chip loot buttons spawned for the current box, in spawn order; index 0 gets the first
    /// controller selection and is the left neighbour of the first review button.
    /// </summary>
    protected List<PAbLootButton> CurrentPAbLootList = new List<PAbLootButton>(); //当前被动Loot列表
    [Tooltip("被动全部出售后收入文本")]
    public Text PAbSellReward; //被动兑换合成金属获得的奖励
    [Tooltip("")]
    public Text PAbSellText; //被动兑换数值显示

    [Tooltip("用于防止多次选择的透明遮罩")]
    public Image ControlInterMask;

    [Tooltip("终止替换行为按钮")]
    public EventSingleButton CancelReplaceButton; //终止替换行为按钮
    
    [Tooltip("天赋出售按钮")]
    public EventSingleButton PAbSellButton; //被动兑换按钮

    [Tooltip("")] 
    public Text Lab_ConfirmSell_PAb;
    [Tooltip("芯片出售确认面板")]
    public Transform SellConfirmPanel_PAbLoot;
    [Tooltip("芯片出售确认按钮")]
    public CustomButton Btn_ConfirmSell_PAb;
    [Tooltip("芯片出售取消按钮")]
    public CustomButton Btn_CancelSell_PAb;
    [HideInInspector]
    public PAbLootButton CurChosenLootPAb; //目前被选中的要强制替换的loot被动
    [HideInInspector]
    public CustomButton CurChosenPAbButton; //目前被选中的按钮对象

    /// <summary>
    /// Copy of the equipped chip IDs, rebuilt every time the review panel opens; a non-empty list
    /// tells the next open that review buttons must be despawned first.
    /// </summary>
    protected List<int> PlayersChipPAbIDList = new List<int>(); 
    
    [Tooltip("芯片池回顾面板")]
    public GameObject ChipPoolReviewPanel;

    [Tooltip("回顾芯片按钮的父节点")]
    public Transform ChipPAbListParent;
    [Foldout("改造相关")] [Tooltip("回顾芯片按钮prefab")]
    public GameObject ChipPAbReviewBoxPre;
    protected RoomLootBox m_CurLootBox; //当前爆出的箱子
    /// <summary>
    /// Review buttons spawned for the equipped chips, in grid order; OpenChipPoolReviewPanel builds
    /// their navigation from these indices.
    /// </summary>
    private List<CustomButton> _spawnedEquippedPAbBtnList = new List<CustomButton>();
    #endregion

    [Header("手柄提示相关")]
    [Tooltip("")] public Text Lab_GetPAb;
    [Tooltip("")] public Text Lab_DetailPanel_PAb;
    [Tooltip("")] public Text Lab_RecyclePAb;
    [Tooltip("")] public List<GameObject> ControllerTipsList_PAb;

    [Header("")]
    [Header("商店相关")]
    #region 商店用
    [Tooltip("商品用按钮")]
    public GameObject EGoodsButtonPre;
    [Tooltip("商店用面板")]
    public GameObject GoodsPanel; //商店用面板
    [HideInInspector]
    public GoodsSellPanel GoodsSellPanelScript; //商店总面板

    [Tooltip("商品按钮根节点")]
    public Transform GoodsListNode;
    [HideInInspector]
    public MerchantNPC MerchantThisTime; //当前所在的商店

    [Tooltip("商品详细信息框根节点")]
    public EquipmentDetailPanel MerDetailBoxRootNode; //商品详细信息框

    [Tooltip("武器Loot的详细信息框")]
    public EquipmentDetailTextBox MerWLootDetailBox; //Loot武器的详细信息框

    [Tooltip("商品信息面板")]
    public ScrollRect SR_MerInforPanel;

    [Tooltip("")]
    public List<EGoodsButton> GoodsButtonList;

    [Tooltip("")]
    public BoxUIAnimEvent MerchantUIEvent;
    
    #endregion
    
    /// <summary>
    /// Visibility decided for the current detail panel: it follows a detail toggle when a
    /// controller is in use and is otherwise true.
    /// </summary>
    protected bool m_ShowDetailPanelFialRes;
    /// <summary>
    /// Which equipped weapon slot the comparison panel shows; ChangeCompareWeaponIndex only acts on
    /// the values 1 and 2 and switches between them.
    /// </summary>
    private int m_curEquippedWpDetailBoxIndex = 0;

    /// <summary>
    /// Scratch values shared by the navigation builders; Navigation is a struct, so assigning it to
    /// a button copies it and the same variable can be reused for the next button.
    /// </summary>
    private UnityEngine.UI.Navigation _btnNav;
    private int _targetIndex = 0;

    /// <summary>
    /// Totals of the two recycle currencies for the open list; the chip flow stores its sell total
    /// in m_sellSMReward too.
    /// </summary>
    protected int m_sellSMReward;
    protected int m_sellSDReward;
    protected bool m_ShowPAbDetailPanel;
    protected PAbLootButton m_CurSelectPAbBtn;
    /// <summary>
    /// Number of spawned review buttons, used as the upper bound of the grid navigation.
    /// </summary>
    private int _range;
    /// <summary>
    /// Scratch for one item's recycle price: element 0 is added to the synthetic-metal total and
    /// element 1 to the secret-data total.
    /// </summary>
    protected int[] m_RewardRes = new int[2];

    protected override void Start()
    {
        // Base Selectable setup runs first; after that the detail panel is hidden and the goods
        // panel script is cached, so merchant methods need Start to have run.
        base.Start();

        EDetailPanel.gameObject.SetActive(false);
        GoodsSellPanelScript = GoodsPanel.GetComponent<GoodsSellPanel>();

        // Sell buttons open a confirmation first; only the confirm buttons pay out.
        EquipSellButton.OnClickEvent += ShowSellConfirmPanel_ELoot;
        Btn_ConfirmSell_ELoot.OnClickEvent += SellLoot;
        Btn_CancelSell_ELoot.OnClickEvent += CloseSellConfirmPanel_ELoot;

        PAbSellButton.OnClickEvent += ShowSellConfirmPanel_PAbLoot;
        // The chip confirm button sells on both a pointer click and a submit press, so mouse and
        // controller reach the same SellPAb.
        Btn_ConfirmSell_PAb.OnPointerClickEvent_Confirm += SellPAb;
        Btn_CancelSell_PAb.OnPointerClickEvent_Confirm += CloseSellConfirmPanel_PAbLoot;
        Btn_ConfirmSell_PAb.OnSubmitDownEvent += SellPAb;
        Btn_CancelSell_PAb.OnPointerClickEvent_Confirm += CloseSellConfirmPanel_PAbLoot;
        
        // Subscribing and then calling once fills the labels now and again after every language
        // change.
        UITextManager.Instance.OnLangChangeEvent += InitialText;
        InitialText();
        
        // After the open animation the hidden loot buttons are shown; in the tutorial the sell
        // button and reward texts stay hidden, which also blocks the Cancel shortcut in
        // InputCheckInELoot because it needs the sell button active.
        TotalELootUIAnim.OnOpenCompleteEvent += () =>
        {
            for (int i = 0; i < CurrentELootList.Count; i++)
            {
                CurrentELootList[i].gameObject.SetActive(true);
            }
            if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
            {
                EquipSellButton.gameObject.SetActive(false);
                EquipSellSMReward.gameObject.SetActive(false);
                EquipSellSDReward.gameObject.SetActive(false);
            }
            else
            {
                EquipSellButton.gameObject.SetActive(true);
                EquipSellSMReward.gameObject.SetActive(true);
                EquipSellSMReward.text = m_sellSMReward.ToString();
                EquipSellSDReward.gameObject.SetActive(true);
                EquipSellSDReward.text = m_sellSDReward.ToString();
            }

            // With a controller the first button is selected so navigation has a start point; with
            // no buttons nothing is selected and no tips are shown.
            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                if (CurrentELootList.Count > 0)
                {
                    CurrentELootList[0].Select();
                    ToggleTips(true, ControllerTipsList_Gear);
                }
            }
        };
        // Runs once the close animation ends: re-enables the sell button that a pick or a sale
        // disabled, then CloseElootList undoes what OpenELootList set.
        TotalELootUIAnim.OnCloseBoxEvent += () =>
        {
            EquipSellSMReward.gameObject.SetActive(false);
            EquipSellSDReward.gameObject.SetActive(false);
            TotalELootPanel.SetActive(false);
			EquipSellButton.ToggleInteractPermit(true);
            CloseElootList();
        };
        
        // Shows the hidden chip buttons and the sell total that OpenPAbLootList computed.
        TotalPAbLootUIAnim.OnOpenCompleteEvent += () =>
        {
            for (int i = 0; i < CurrentPAbLootList.Count; i++)
            {
                CurrentPAbLootList[i].gameObject.SetActive(true);
            }
            PAbSellReward.gameObject.SetActive(true);
            PAbSellReward.text = m_sellSMReward.ToString();
            PAbSellButton.gameObject.SetActive(true);

            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                if (CurrentPAbLootList.Count != 0)
                {
                    ToggleTips(true, ControllerTipsList_PAb);
                    CurrentPAbLootList[0].Select();
                }
            }
        };
        
        // Chip counterpart of the equipment close handler; ClosePAblootList does the teardown.
        TotalPAbLootUIAnim.OnCloseBoxEvent += () =>
        {
            PAbSellReward.gameObject.SetActive(false);
            PAbSellButton.gameObject.SetActive(false);
            PAbSellButton.ToggleInteractPermit(true);
            ClosePAblootList();
        };
        
        // When the merchant panel has opened, the goods slots and buttons are shown and
        // GoodsSellPanel gets its own open-complete call.
        MerchantUIEvent.OnOpenCompleteEvent += (() =>
        {
            GoodsSellPanelScript.ToggleButtons(true);
            PAbSellText.gameObject.SetActive(true);
            for (int i = 0; i < GoodsButtonList.Count; i++)
            {
                GoodsButtonList[i].gameObject.SetActive(true);
            }
            GoodsSellPanelScript.OnOpenComplete();
        });
        // The merchant panel is only deactivated after its close animation, which CloseMerList
        // starts.
        MerchantUIEvent.OnCloseBoxEvent += (() =>
        {
            GoodsPanel.SetActive(false);
        });
    }

    private void InitialText()
    {
        // Each button gets the same string for its normal label and its pointer-enter label so
        // hovering doesn't change the text.
        Lab_ConfirmSell.text = UITextManager.NormalDestroyAlter;
        Lab_ConfirmSell_PAb.text = UITextManager.NormalDestroyAlter;
        
        Btn_ConfirmSell_ELoot.RelText.text = UITextManager.Confirm;
        Btn_ConfirmSell_ELoot.RelTextOnPEnter.text = UITextManager.Confirm;
		
        Btn_ConfirmSell_PAb.RelText.text = UITextManager.Confirm;
        Btn_ConfirmSell_PAb.RelTextOnPEnter.text = UITextManager.Confirm;
        
        Btn_CancelSell_ELoot.RelText.text = UITextManager.Cancel;
        Btn_CancelSell_ELoot.RelTextOnPEnter.text = UITextManager.Cancel;
		
        Btn_CancelSell_PAb.RelText.text = UITextManager.Cancel;
        Btn_CancelSell_PAb.RelTextOnPEnter.text = UITextManager.Cancel;
        
        Lab_GetGear.text = UITextManager.Confirm;
        Lab_DetailPanel_Gear.text = UITextManager.DetailInfor;
        Lab_RecycleGear.text = UITextManager.Recycle;
        
    }

    #region 装备Loot
    public void ScrollCurEqRect(int direction)
    {
        // Moves the scroll view by ScrollDis as a share of the content height: with ScrollDis 120
        // and content 600 high, direction +1 adds 0.2 and -1 subtracts 0.2.
        SR_EquipPanel.verticalNormalizedPosition += direction * (ScrollDis / SR_EquipPanel.content.rect.height);
    }

    /// <summary>
    /// 装备战利品的列表系列方法
    /// </summary>
    /// <param name="EIDList"></param>
    /// <param name="curBox"></param>
    public void OpenELootList(List<int> EIDList, RoomLootBox curBox)
    {
        // m_LootType is set before the module is entered because OnEnterThisModule reads it to
        // attach InputCheckInELoot.
        m_LootType = LOOT_TYPE.EQUIPMENT;
        
        UIManager.UIMInstance.EnterNewModule(this);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Loot);
            
        // These toggles take this.gameObject as the requester, and CloseElootList passes the same
        // object back to restore them.
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false,this.gameObject);
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(this.gameObject);
        
        // Totals restart at zero and add each ID's price: prices [10,1] and [5,0] give 15
        // synthetic metal and 1 secret data. Every ID is priced, including one for which
        // SpawnLootEButton creates no button.
        m_sellSMReward = 0;
        m_sellSDReward = 0;
        InterfaceState = StateOfInterface.Actived;
        m_CurLootBox = curBox;
        MainLevelScene.Instance.TogglePlayerActionPermit(false,this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        TotalELootPanel.SetActive(true);
        // Returns buttons left from an earlier list to the pool before new ones are spawned.
        ClearCurELootList();
        for (int i = 0; i < EIDList.Count; i++)
        {
            SpawnLootEButton(EIDList[i]);
            m_RewardRes = CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(EIDList[i]);
            m_sellSMReward += m_RewardRes[0];
            m_sellSDReward += m_RewardRes[1];
        }
        
        // Links the new buttons left and right in spawn order for controller navigation.
        UpdateLootListNav(CurrentELootList);
        
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            VirtualCursorManager.ToggleCursorVisible(false);
        }

    }

    public void CloseElootList()
    {
        // Called from the close-animation handler; it reverses each change made by OpenELootList
        // and gives the requester key this.gameObject back to the toggles that took it.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, this.gameObject);
        InterfaceState = StateOfInterface.Inactive;
        EquippedEDteailPanel.gameObject.SetActive(false);
        EDetailPanel.gameObject.SetActive(false);
        ClearCurELootList();
        MainLevelScene.Instance.TogglePlayerActionPermit(true,this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        // Unity's object bool check skips the call-back when the box is null or already destroyed.
        if (m_CurLootBox)
        {
            m_CurLootBox.CallBackTheBox();
        }
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, this.gameObject);

        ToggleTips(false, ControllerTipsList_Gear);
        
        VirtualCursorManager.ToggleCursorVisible(true);
    }

    protected void ClearCurELootList()
    {
        // Each button's entered state is cleared before despawning so that a pooled instance
        // doesn't come back highlighted.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            CurrentELootList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            MainLevelScene.Instance.UIPool.Despawn(CurrentELootList[i].transform);
        }
        CurrentELootList.Clear();
    }

    /// <summary>
    /// Picks the prefab from the first decimal digit of the ID: 1023 starts with "1" and gets
    /// WLootButtonPre, 2, 3 and 4 map to ALootButtonPre, ELootButtonPre and CLootButtonPre. An ID
    /// with no gear data or any other first character spawns nothing.
    /// </summary>
    protected void SpawnLootEButton(int EID)
    {
        GameObject g = null;
        if (GearData.GetEDataByID(EID) == null)
        {
            return;
        }
        switch (EID.ToString()[0].ToString())
        {
            case "1":
                g = WLootButtonPre;
                break;
            case "2":
                g = ALootButtonPre;
                break;
            case "3":
                g = ELootButtonPre;
                break;
            case "4":
                g = CLootButtonPre;
                break;
        }

        if (g == null)
        {
            return;
        }

        // Pooled instances may keep the transform values they had before, so parent, scale and
        // position are reset before InitLootButton fills the button.
        ELootButton b = MainLevelScene.Instance.UIPool.Spawn(g).GetComponent<ELootButton>();
        b.transform.SetParent(LootEListTrans);
        b.transform.localScale = Vector3.one;
        b.ButtonRectTrans.localPosition = Vector3.zero;
        b.InitLootButton(EID);
        CurrentELootList.Add(b);
        // Spawned hidden; the open-complete handler in Start shows the whole list at once.
        b.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Controller-only detail switch, flipped by the DetailPanel button in InputCheckInELoot; with
    /// a mouse the details always show.
    /// </summary>
    protected bool _ShowELootDetail = false;
    ///显示装备的详细信息
    public void ShowELootDetailInfo(ELootButton theButton)
    {
        // With a mouse this is always true; with a controller the panels only appear after the
        // DetailPanel toggle is on, but they are filled either way.
        m_ShowDetailPanelFialRes = (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller) ? _ShowELootDetail : true;
        m_CurSelectedELootBtn = theButton;
        // The equipped panel is shared with the merchant view, which places it at MerCompRectTran,
        // so it is moved to the loot-box anchor each time.
        EquippedEDteailPanel.GetComponent<RectTransform>().position = LootBoxCompRectTran.position;

        EDetailPanel.gameObject.SetActive(m_ShowDetailPanelFialRes);
        EDetailPanel.ShowEqDetailInfo(theButton.MyEquipmentID, theButton.EType);

        // 0 means no equipped piece was found for this slot, and the else branch below handles
        // that case.
        int TheEquippedComponentID = 0;
        switch (theButton.EType)
        {
            case Equipment.EquipmentType.Weapon:
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CurrentWeapon)
                {
                    TheEquippedComponentID = MainLevelScene.PlayerSc.CurrentWeapon.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(true);
                    // Remembers the current weapon slot so ChangeCompareWeaponIndex knows which
                    // other slot to switch to.
                    m_curEquippedWpDetailBoxIndex = MainLevelScene.PlayerSc.CurrentWeaponIndex;
                }
                break;
            case Equipment.EquipmentType.Armor:
                TheEquippedComponentID = MainLevelScene.PlayerSc.ArmorMode.EquipmentID;
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(true);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                break;
            case Equipment.EquipmentType.Engine:
                TheEquippedComponentID = MainLevelScene.PlayerSc.EngineMode.EquipmentID;
                break;
            case Equipment.EquipmentType.Core:
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CoreMode)
                {
                    TheEquippedComponentID = MainLevelScene.PlayerSc.CoreMode.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(true);
                }
                break;
        }

        // Both branches fill and compare the equipped panel; with nothing equipped ShowAllPositive
        // is also called for the type.
        if (TheEquippedComponentID != 0)
        {
            EquippedEDteailPanel.gameObject.SetActive(m_ShowDetailPanelFialRes);
            EquippedEDteailPanel.ShowEqDetailInfo(TheEquippedComponentID, theButton.EType);
            EDetailPanel.CompareProperty(TheEquippedComponentID, theButton.EType);
        }
        else
        {
            EquippedEDteailPanel.gameObject.SetActive(m_ShowDetailPanelFialRes);
            EquippedEDteailPanel.ShowEqDetailInfo(TheEquippedComponentID, theButton.EType);
            EDetailPanel.CompareProperty(TheEquippedComponentID, theButton.EType);
            EDetailPanel.ShowAllPositive(theButton.EType);
        }
        
        // Every other button shows its lock image while one is inspected; CloseELootDetailInfo
        // hides them all again.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            if (CurrentELootList[i] != theButton)
            {
                CurrentELootList[i].ChosenLockImg.gameObject.SetActive(true);
            }
        }
    }

    ///关闭显示信息框
    public void CloseELootDetailInfo(ELootButton theButton)
    {
        // Clears the lock images of all buttons, then clears and hides both panels.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            CurrentELootList[i].ChosenLockImg.gameObject.SetActive(false);
        }

        EDetailPanel.CleanDetailPanel();
        EDetailPanel.gameObject.SetActive(false);
        EquippedEDteailPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 使用战利品之后关闭当前面板
    /// </summary>
    public void AfterChoseELoot(ELootButton chosenOne)
    {
        // Every button except the chosen one plays its abandon behaviour.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            if (CurrentELootList[i] != chosenOne)
            {
                CurrentELootList[i].OnBeAbandoned();
            }
        }
		
        // Disables selling so the list can't be recycled during the 0.65 s before the close
        // animation starts.
        EquipSellButton.ToggleInteractPermit(false);
        StartCoroutine(DelayCloseELootPanel(0.65f));
        // Needs m_CurLootBox to be set, since the sound plays at its position.
        AudioManager.AudioMngIns.PlayLootGetSE(LootManager.ClassOfLoot.Equipment,m_CurLootBox.transform.position);
        // The input handler is removed and the type set to NULL before leaving the module, so
        // OnLeaveThisModule takes no branch and input stops at once.
        UIManager.UIMInstance.ModuleAction -= InputCheckInELoot;
        m_LootType = LOOT_TYPE.NULL;
        CloseELootDetailInfo(m_CurSelectedELootBtn);
        UIManager.UIMInstance.LeaveCurModule();
    }
    
    IEnumerator DelayCloseELootPanel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Setting the animator's Close bool starts the panel's closing; the OnCloseBoxEvent
        // handler wired in Start then does the teardown.
        TotalELootUIAnim.RelAnim.SetBool("Close",true);
    }

    ///打开出售确认框
    private void ShowSellConfirmPanel_ELoot()
    {
        // The confirmation is shown by setting its scale to one and hidden by setting it to zero,
        // so the object stays active the whole time.
        SellConfirmPanel_ELoot.transform.localScale = Vector3.one;
    }

    //关闭出售确认框
    private void CloseSellConfirmPanel_ELoot()
    {
        SellConfirmPanel_ELoot.transform.localScale = Vector3.zero;
    }

    ///出售当前装备
    private void SellLoot()
    {
        // Pays both totals computed on open and shows each as floating text near the box;
        // synthetic metal is offset 0..1 right and 1.5..2 up, secret data 0..1 left and 0.5..1 up.
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, m_sellSMReward);
        Vector3 spawnCurrencyPos = m_CurLootBox.transform.position + new Vector3(Random.Range(0f, 1f),Random.Range(1.5f, 2.0f), 0);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency.SyntheticMetal, m_sellSMReward,spawnCurrencyPos);
        
        
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSDReward);
        spawnCurrencyPos = m_CurLootBox.transform.position + new Vector3(Random.Range(-1f, 0f), Random.Range(0.5f, 1f), 0);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSDReward, spawnCurrencyPos);
        EquipSellButton.ToggleInteractPermit(false);
        // Drop permission is handed back for each item before ClearCurELootList empties the list
        // that holds their IDs.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            LootManager.LootMngIns.RecoverGearDropPermission(CurrentELootList[i].MyEquipmentID);
            CurrentELootList[i].SpawnOnDestroyedEffect();
        }
        ClearCurELootList();
        CloseSellConfirmPanel_ELoot();
        TotalELootUIAnim.RelAnim.SetBool("Recycle", true);
        // m_LootType is still EQUIPMENT here, so OnLeaveThisModule removes InputCheckInELoot and
        // clears the selection.
        UIManager.UIMInstance.LeaveCurModule();
        AudioManager.PlayerDecomposeGear();
    }

    public void ScrollLootItem(int direction)
    {
        // Same step rule as ScrollCurEqRect, applied to the loot detail scroll view.
        SR_LootInforPanel.verticalNormalizedPosition += direction * (ScrollDis / SR_LootInforPanel.content.rect.height);
    }

    /// <summary>
    /// 在装备池的界面内不断检测输入
    /// </summary>
    protected void InputCheckInELoot()
    {
        // Runs on each ModuleAction tick while the equipment module is active. Cancel opens the
        // recycle confirmation only when the sell button is active, so nothing happens in the
        // tutorial or before the open animation finishes.
        if (EquipSellButton.gameObject.activeInHierarchy && InputManager.GetButtonDown("Cancel"))
        {
            CloseELootDetailInfo(null);
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            ShowSellConfirmPanel_ELoot();
            // Hands input to the confirmation handler so Submit and Cancel now answer the dialog
            // instead of the list.
            UIManager.UIMInstance.ModuleAction -= InputCheckInELoot;
            UIManager.UIMInstance.ModuleAction += SubInputCheckInELootRecyclePanel;
        }

        if (InputManager.GetButtonDown("DetailPanel"))
        {
            // Each press flips the controller detail flag; turning it on shows the last inspected
            // button again.
            _ShowELootDetail = !_ShowELootDetail;
            if (_ShowELootDetail)
            {
                ShowELootDetailInfo(m_CurSelectedELootBtn);
            }
            else
            {
                CloseELootDetailInfo(null);
            }
        }

        if (_ShowELootDetail)
        {
            // Weapon-slot switching only works while details are shown.
            if (InputManager.GetButtonDown("SwitchWeaponInfor"))
            {
                ChangeCompareWeaponIndex();
            }
        }
    }

    /// <summary>
    /// 在战利品面板重新做输入检测
    /// </summary>
    protected void SubInputCheckInELootRecyclePanel()
    {
        // Submit sells everything; SellLoot already leaves the module, and removing a handler that
        // isn't attached does nothing to a C# delegate.
        if (InputManager.GetButtonDown("Submit"))
        {
            CloseSellConfirmPanel_ELoot();
            SellLoot();
            CloseELootDetailInfo(this.m_CurSelectedELootBtn);
            UIManager.UIMInstance.ModuleAction -= SubInputCheckInELootRecyclePanel;
            UIManager.UIMInstance.ModuleAction -= InputCheckInELoot;

        }
        else if (InputManager.GetButtonDown("Cancel"))
        {
            // Cancel hides the dialog, gives input back to the list handler and selects and shows
            // the last inspected button again, so m_CurSelectedELootBtn must be set by then.
            CloseSellConfirmPanel_ELoot();
            UIManager.UIMInstance.ModuleAction -= SubInputCheckInELootRecyclePanel;
            UIManager.UIMInstance.ModuleAction += InputCheckInELoot;
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_CurSelectedELootBtn.gameObject);
            ShowELootDetailInfo(this.m_CurSelectedELootBtn);

        }
    }
    #endregion
    #region 被动Loot

    /// <summary>
    /// 完成被动loot界面的开启流程
    /// </summary>
    public void OpenPAbLootList(List<int> PAbIDList, RoomLootBox curLootBox)
    {
        // CHIP is set before entering the module so OnEnterThisModule attaches
        // InputCheckInMainPAbLootPanel.
        m_LootType = LOOT_TYPE.CHIP;
        UIManager.UIMInstance.EnterNewModule(this);
        
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false,this.gameObject);
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(this.gameObject);

        // One total for the whole chip list, taken from CurrencyMng and shown at once in
        // PAbSellReward.
        m_sellSMReward = CurrencyMng.CurrencyMngIns.GetAListChipSellPrice(PAbIDList);
        PAbSellReward.text = m_sellSMReward.ToString();

        InterfaceState = StateOfInterface.Actived;
        m_CurLootBox = curLootBox;
        MainLevelScene.Instance.TogglePlayerActionPermit(false,this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        TotalPAbLootPanel.SetActive(true);

        ClearCurPAbLootList();
        for (int i = 0; i < PAbIDList.Count; i++)
        {
            SpawnPAbLootButton(PAbIDList[i]);
        }

        // Cancelling a replacement closes the review panel, makes the loot chips clickable again
        // and clears the entered state of CurChosenPAbButton, which must be set by then.
        CancelReplaceButton.OnClickEvent += () =>
        {
            ChipPoolReviewPanel.SetActive(false);
            ToggleLootPAbClickPermission(true);
            CurChosenPAbButton.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            for (int i = 0; i < CurrentPAbLootList.Count; i++)
            {
                CurrentPAbLootList[i].ToggleInteractPermit(true);
            }
        };
        
        // Chains the chip buttons left and right in spawn order, the same way as the equipment
        // list.
        UpdateLootListNav(CurrentPAbLootList); 
        
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            VirtualCursorManager.ToggleCursorVisible(false);
        }
    }

    public void ClosePAblootList()
    {
        // Sets NULL first so module callbacks that come later take no branch for this object.
        m_LootType = LOOT_TYPE.NULL;
        // Also clears the equipment lock images and detail panels through the equipment close
        // method.
        CloseELootDetailInfo(this.m_CurSelectedELootBtn);
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, this.gameObject);
        InterfaceState = StateOfInterface.Inactive;
        CurChosenLootPAb = null;
        TotalPAbLootPanel.SetActive(false);
        ChipPoolReviewPanel.SetActive(false);
        ClearCurPAbLootList();
        MainLevelScene.Instance.TogglePlayerActionPermit(true, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        if (m_CurLootBox)
        {
            m_CurLootBox.CallBackTheBox();
        }
        PAbLootDetailBox.gameObject.SetActive(false);
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, this.gameObject);

        ToggleTips(false, ControllerTipsList_Gear);
        
        VirtualCursorManager.ToggleCursorVisible(true);
    }
    protected void ClearCurPAbLootList()
    {
        // Same pooled cleanup as ClearCurELootList, applied to the chip buttons.
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            CurrentPAbLootList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            MainLevelScene.Instance.UIPool.Despawn(CurrentPAbLootList[i].transform);
        }
        CurrentPAbLootList.Clear();
    }

    /// <summary>
    /// Unlike SpawnLootEButton no ID check is made, so every ID in the list gets a button, spawned
    /// hidden until the open animation ends.
    /// </summary>
    public void SpawnPAbLootButton(int PAbID)
    {
        PAbLootButton newButton = MainLevelScene.Instance.UIPool.Spawn(LootPAbButtonPre).GetComponent<PAbLootButton>();
        newButton.transform.SetParent(LootPAbListTrans);
        newButton.transform.localScale = Vector3.one;
        newButton.ButtonRectTrans.localPosition = Vector3.zero;
        newButton.InitLootPAbButton(PAbID);
        CurrentPAbLootList.Add(newButton);
        newButton.gameObject.SetActive(false);
    }

    public void OpenPAbLootDetailPanel()
    {
        // Shows or hides the box by the same rule as ShowPAbLootDetailInfo, with no button change;
        // used after the sell confirmation is cancelled.
        m_ShowDetailPanelFialRes = (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller) ? m_ShowPAbDetailPanel : true;
        PAbLootDetailBox.gameObject.SetActive(m_ShowDetailPanelFialRes);
    }

    public void ShowPAbLootDetailInfo(PAbLootButton theButton)
    {
        // The box is filled by the button's FillDetailInfo even when it stays hidden, so turning
        // the controller toggle on later shows current data.
        m_ShowDetailPanelFialRes = (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller) ? m_ShowPAbDetailPanel : true;
        PAbLootDetailBox.gameObject.SetActive(m_ShowDetailPanelFialRes);
        m_CurSelectPAbBtn = theButton;
        theButton.FillDetailInfo();
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            if (CurrentPAbLootList[i] != theButton)
            {
                CurrentPAbLootList[i].ChosenLockImg.gameObject.SetActive(true);
            }
        }
    }


    public void ClosePAbLootDetailInfo()
    {
        // Hides the detail box and every lock image that ShowPAbLootDetailInfo turned on.
        PAbLootDetailBox.gameObject.SetActive(false);
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            CurrentPAbLootList[i].ChosenLockImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 选中一个Loot被动后舍弃其它Loot被动的函数
    /// </summary>
    public void AfterChoseLootPAb(PAbLootButton chosenOne)
    {
        // Clears detail and locks first, then abandons every button except the chosen one and
        // starts the delayed close.
        ClosePAbLootDetailInfo();
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            if (CurrentPAbLootList[i] != chosenOne)
            {
                CurrentPAbLootList[i].OnBeAbandoned();
            }
        }
        
        PAbSellButton.ToggleInteractPermit(false);
        StartCoroutine(DelayClosePAbLootPanel());
        AudioManager.AudioMngIns.PlayLootGetSE(LootManager.ClassOfLoot.PAb, m_CurLootBox.transform.position);
        // m_LootType is still CHIP, so OnLeaveThisModule removes the main chip input handler.
        UIManager.UIMInstance.LeaveCurModule();
    }
    /// <summary>
    /// 延时关闭当前天赋loot界面
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayClosePAbLootPanel()
    {
        // Same 0.65 s pause as the equipment flow before the Close bool starts the close
        // animation.
        yield return new WaitForSeconds(0.65f);
        TotalPAbLootUIAnim.RelAnim.SetBool("Close", true);
    }

    //开启或者关闭Loot按钮点击开关
    //关闭会导致透明度发生变化
    public void ToggleLootPAbClickPermission(bool toggle)
    {
        // Sets both the click permission and the interactable state of every chip loot button
        // together.
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            CurrentPAbLootList[i].ToggleClickPermission(toggle);
            CurrentPAbLootList[i].ToggleInteractPermit(toggle);
        }
    }

    /// <summary>
    /// 直接出售，回收
    /// </summary>
    public void SellPAb()
    {
        // Pays the total computed in OpenPAbLootList and shows it as floating text within ±1
        // horizontally and 0.5..1 above the box.
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSMReward);
        Vector3 spawnCurrencyPos = m_CurLootBox.transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(0.5f, 1f), 0);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSMReward, spawnCurrencyPos);
        // All chips are abandoned and play their destroy effect before ClearCurPAbLootList returns
        // them to the pool.
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            CurrentPAbLootList[i].OnBeAbandoned();
        }

        PAbSellButton.ToggleInteractPermit(false);
        for (int i = 0; i < CurrentPAbLootList.Count; i++)
        {
            CurrentPAbLootList[i].SpawnOnDestroyedEffect();
        }
        ClearCurPAbLootList();
        TotalPAbLootUIAnim.RelAnim.SetBool("Recycle", true);
        // Leaving while the type is still CHIP detaches InputCheckInMainPAbLootPanel.
        UIManager.UIMInstance.LeaveCurModule();
    }

    #region 芯片池查看相关
    /// <summary>
    /// 开启PAb芯片替换查看相关
    /// </summary>
    public void OpenChipPoolReviewPanel()
    {
        // Rebuilds the review grid from the currently equipped chips. It needs at least one loot
        // chip, at least one equipped chip and CurChosenPAbButton set, since index 0 of both lists
        // and that button are used without checks.
        _spawnedEquippedPAbBtnList.Clear();
        ChipPoolReviewPanel.SetActive(true);
        ControlInterMask.raycastTarget = false;

        // Old review buttons are despawned only when the previous open recorded some IDs; with an
        // empty earlier list none were spawned.
        if (PlayersChipPAbIDList.Count != 0)
        {
            for (int i = 0; i < ChipPAbListParent.childCount; i++)
            {
                MainLevelScene.Instance.UIPool.Despawn(ChipPAbListParent.GetChild(i));
            }
        }
        PlayersChipPAbIDList.Clear();

        var tmpEquippedPAbIDList = MachineLabUI.Instance.TalentPoolManager.EquipedChipPAbIDList;
        foreach (var chipPAbID in tmpEquippedPAbIDList)
        {
            PlayersChipPAbIDList.Add(chipPAbID);
        }

        for (int i = 0; i < PlayersChipPAbIDList.Count; i++)
        {
            var box = MainLevelScene.Instance.UIPool.Spawn(ChipPAbReviewBoxPre).GetComponent<ChipPAbReviewButton>();
            box.transform.SetParent(ChipPAbListParent);
            box.transform.localPosition = Vector3.zero;
            box.transform.localScale = Vector3.one;
            box.InitLootPAbButton(PlayersChipPAbIDList[i]);
            _spawnedEquippedPAbBtnList.Add(box);
        }

        // The loot chip being swapped in stays in its entered state while the player picks which
        // equipped chip to replace.
        CurChosenPAbButton.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);

        // Navigation is copied from the first loot chip, pointed right at the first review button
        // and written back; the copy is then reused as the start for review button 0.
        _btnNav = CurrentPAbLootList[0].navigation;
        _btnNav.selectOnRight = _spawnedEquippedPAbBtnList[0];
        CurrentPAbLootList[0].navigation = _btnNav;

        _range = _spawnedEquippedPAbBtnList.Count;

        // Review button 0 leads left back to the loot chip, right to index 1 and down to index 3;
        // with one review button both are null.
        _btnNav.selectOnLeft = CurrentPAbLootList[0];
        _targetIndex = 1;
        _btnNav.selectOnRight = (_range > _targetIndex) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
        _targetIndex = 3;
        _btnNav.selectOnDown = (_range > _targetIndex) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
        _btnNav.selectOnUp = null;
        _btnNav.mode = Navigation.Mode.Explicit;
        _spawnedEquippedPAbBtnList[0].navigation = _btnNav;

        // Buttons form a grid three wide by index: for i = 4, up is 1, down is 7, left is 3 and
        // right is 5, and a link outside 0.._range-1 becomes null. Left and right follow the flat
        // index, so from 3 left goes to 2.
        for (int i = 1; i < _spawnedEquippedPAbBtnList.Count; i++)
        {
            _targetIndex = i - 3;
            _btnNav.selectOnUp = ( _targetIndex > -1) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
            _targetIndex = i + 3;
            _btnNav.selectOnDown = (_targetIndex < _range) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
            _targetIndex = i - 1;
            _btnNav.selectOnLeft = (_targetIndex > -1) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
            _targetIndex = i + 1;
            _btnNav.selectOnRight = (_targetIndex < _range) ? _spawnedEquippedPAbBtnList[_targetIndex] : null;
            _btnNav.mode = Navigation.Mode.Explicit;
            _spawnedEquippedPAbBtnList[i].navigation = _btnNav;
        }
        _spawnedEquippedPAbBtnList[0].Select();

        // Detaches the list and sell-confirm handlers so only UI navigation and clicks act while
        // the review panel is open.
        InputCheckInPAbReviewPanel();
    }
    /// <summary>
    /// 用战利品的被动替换玩家所装备的被动（前端）
    /// </summary>
    public void ChooseChipInsteadPlayersChip(BasicTalentPAbBoxUI tobeRemovedChip)
    {
        //如果没有预获取到的被动，就不继续进行替换机制了
        if (CurChosenLootPAb == null)
        {
            StartCoroutine(DelayClosePAbLootPanel());
            return;
        }
        //一旦选择了要替换的装备进行替换，立即收回所有过去装备在身上的被动
        tobeRemovedChip.UninstallMyPAbFromPlayer();
        //将战利品芯片加入到芯片池中
        MachineLabUI.Instance.TalentPoolManager.AddChipPAbToChipPool(CurChosenLootPAb.RelativePAbID);
        // AfterChoseLootPAb leaves the module and abandons the other chips; the installed chip was
        // already removed and the loot chip added to the pool.
        AfterChoseLootPAb(CurChosenLootPAb);

        // Turning raycasts on for the mask again blocks more clicks while the panel closes.
        ControlInterMask.raycastTarget = true;
        // A recycle effect is placed over the chosen loot button by copying its offsets and
        // position; the cast needs CurChosenPAbButton to be a PAbLootButton.
        var LossVFX = MainLevelScene.Instance.UIPool.Spawn(RecycleEffect).GetComponent<RectTransform>();
        LossVFX.SetParent(this.transform.parent);
        LossVFX.offsetMin = (CurChosenPAbButton as PAbLootButton).ButtonRectTrans.offsetMin;
        LossVFX.offsetMax = (CurChosenPAbButton as PAbLootButton).ButtonRectTrans.offsetMax;
        LossVFX.position = (CurChosenPAbButton as PAbLootButton).ButtonRectTrans.position;
        LossVFX.localScale = Vector3.one;
        (CurChosenPAbButton as PAbLootButton).IconImage.enabled = true;
        StartCoroutine(DelayClosePAbLootPanel());
    }
    #endregion
    
    /// <summary>
    /// 在被动Loot界面内不断检测输入
    /// </summary>
    protected void InputCheckInMainPAbLootPanel()
    {
        // Runs on each tick while the chip module is active; unlike the equipment handler, Cancel
        // opens the sell confirmation without checking whether the sell button is shown.
        if (InputManager.GetButtonDown("DetailPanel"))
        {
            TogglePAbDetailPanel();
        }
        else if (InputManager.GetButtonDown("Cancel"))
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            ClosePAbLootDetailInfo();
            // Swaps to the confirmation handler so the next Submit or Cancel answers the dialog.
            UIManager.UIMInstance.ModuleAction -= InputCheckInMainPAbLootPanel;
            UIManager.UIMInstance.ModuleAction += InputCheckInSellPAbComfirmPanel;
            ShowSellConfirmPanel_PAbLoot();
        }
    }
    
    /// <summary>
    /// 在战利品面板重新做输入检测
    /// </summary>
    protected void InputCheckInSellPAbComfirmPanel()
    {
        // Submit detaches this handler before selling, so later ticks don't run it.
        if (InputManager.GetButtonDown("Submit"))
        {
            CloseSellConfirmPanel_PAbLoot();
            UIManager.UIMInstance.ModuleAction -= InputCheckInSellPAbComfirmPanel;
            SellPAb();
        }
        else if (InputManager.GetButtonDown("Cancel"))
        {
            // Cancel returns to the list handler, selects the first chip (the list must not be
            // empty) and restores the detail box by the controller toggle.
            CloseSellConfirmPanel_PAbLoot();
            UIManager.UIMInstance.ModuleAction -= InputCheckInSellPAbComfirmPanel;
            UIManager.UIMInstance.ModuleAction += InputCheckInMainPAbLootPanel;
            CurrentPAbLootList[0].Select();
            OpenPAbLootDetailPanel();
        }
    }
    
    /// <summary>
    /// 在处理哪个PAb需要被替换的时候使用的输入检测机制
    /// </summary>
    protected void InputCheckInPAbReviewPanel()
    {
        // Detaches both chip list handlers; removing one that isn't attached does nothing.
        UIManager.UIMInstance.ModuleAction -= InputCheckInSellPAbComfirmPanel;
        UIManager.UIMInstance.ModuleAction -= InputCheckInMainPAbLootPanel;
    }

    /// <summary>
    /// 显示隐藏被动详细信息相关
    /// </summary>
    protected void TogglePAbDetailPanel()
    {
        // Flips the controller detail flag; turning it off also clears the lock images through
        // ClosePAbLootDetailInfo.
        m_ShowPAbDetailPanel = !m_ShowPAbDetailPanel;
        if (m_ShowPAbDetailPanel)
        {
            PAbLootDetailBox.gameObject.SetActive(true);
        }
        else
        {
            ClosePAbLootDetailInfo();
        }
    }

    ///打开出售确认框
    private void ShowSellConfirmPanel_PAbLoot()
    {
        // Shown and hidden by scale, like the equipment confirmation.
        SellConfirmPanel_PAbLoot.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// 关闭天赋出售确认面板
    /// </summary>
    private void CloseSellConfirmPanel_PAbLoot()
    {
        SellConfirmPanel_PAbLoot.transform.localScale = Vector3.zero;
    }
    #endregion
    #region 商店相关
    /// <summary>
    /// Uses the same ID checks as SpawnLootEButton, but the prefab only decides validity; the goods
    /// fill the fixed slot at index, and IDs beyond the slot count are dropped: with 4 slots the
    /// fifth ID is ignored.
    /// </summary>
    protected void SpawnGoodsButton(int EID, int index)
    {
        GameObject g = null;
        if (GearData.GetEDataByID(EID) == null)
        {
            return;
        }
        switch (EID.ToString()[0].ToString())
        {
            case "1":
                g = WLootButtonPre;
                break;
            case "2":
                g = ALootButtonPre;
                break;
            case "3":
                g = ELootButtonPre;
                break;
            case "4":
                g = CLootButtonPre;
                break;
        }

        if (g == null)
        {
            return;
        }

        if (index > GoodsButtonList.Count - 1)
        {
            return;
        }
        GoodsButtonList[index].ToggleInteractPermit(true);
        GoodsButtonList[index].InitLootButton(EID);
        CurrentELootList.Add(GoodsButtonList[index]);
    }

    /// <summary>
    /// Buying: marks that the merchant sold something this visit, tells it to sell the item, takes
    /// the slot out of CurrentELootList, clears it and closes the detail panels. MerchantThisTime
    /// must have been set by OpenEGoodsList.
    /// </summary>
    public void RecycleEGoodsButton(EGoodsButton button)
    {
        MerchantThisTime.BuyAnythingThisTime = true;
        MerchantThisTime.SellItem(button.MyEquipmentID);
        CurrentELootList.Remove(button);
        button.ClearButton();
        EquippedEDteailPanel.gameObject.SetActive(false);
        CloseMerELootDetailInfo();
        LootManager.LootMngIns.LootInfoMng.MerchantThisTime.PlayThxAnim();
    }

    ///显示装备的详细信息
    public void ShowMerELootDetailInfo(EGoodsButton theButton)
    {
        // Visibility also needs the button to be interactable, so slots that ToggleInteractPermit
        // has disabled show no details.
        m_ShowDetailPanelFialRes = ((InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
                                       ? GoodsSellPanelScript.ShowDetailPanel
                                       : true) && theButton.interactable;
        GoodsSellPanelScript.CurSelectedGoodsBtn = theButton;
        // Moves the shared equipped-item panel to the merchant anchor; the loot view moves it back
        // to its own anchor.
        EquippedEDteailPanel.GetComponent<RectTransform>().position = MerCompRectTran.position;

        MerDetailBoxRootNode.gameObject.SetActive(m_ShowDetailPanelFialRes);
        MerDetailBoxRootNode.ShowEqDetailInfo(theButton.MyEquipmentID, theButton.EType);
        int TheEquippedComponentID = 0;
        switch (theButton.EType)
        {
            case Equipment.EquipmentType.Weapon:
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CurrentWeapon)
                {
                    TheEquippedComponentID = MainLevelScene.PlayerSc.CurrentWeapon.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(true);
                    m_curEquippedWpDetailBoxIndex = MainLevelScene.PlayerSc.CurrentWeaponIndex;
                }
                break;
            case Equipment.EquipmentType.Armor:
                TheEquippedComponentID = MainLevelScene.PlayerSc.ArmorMode.EquipmentID;
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(true);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                break;
            case Equipment.EquipmentType.Engine:
                TheEquippedComponentID = MainLevelScene.PlayerSc.EngineMode.EquipmentID;
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(true);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                break;
            case Equipment.EquipmentType.Core:
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CoreMode)
                {
                    TheEquippedComponentID = MainLevelScene.PlayerSc.CoreMode.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(true);
                }
                break;
        }

        // Same comparison as in the loot view, against the merchant detail panel instead of
        // EDetailPanel.
        if (TheEquippedComponentID != 0)
        {
            EquippedEDteailPanel.gameObject.SetActive(m_ShowDetailPanelFialRes);
            EquippedEDteailPanel.ShowEqDetailInfo(TheEquippedComponentID, theButton.EType);
            MerDetailBoxRootNode.CompareProperty(TheEquippedComponentID, theButton.EType);
        }
        else
        {
            EquippedEDteailPanel.gameObject.SetActive(m_ShowDetailPanelFialRes);
            EquippedEDteailPanel.ShowEqDetailInfo(TheEquippedComponentID, theButton.EType);
            MerDetailBoxRootNode.CompareProperty(TheEquippedComponentID, theButton.EType);
            MerDetailBoxRootNode.ShowAllPositive(theButton.EType);
        }
    }

    /// <summary>
    /// Static so callers without a reference can use it; it reaches the merchant through
    /// LootManager's LootInfoMng.
    /// </summary>
    public static void DisplayNotEnoughCash()
    {
        LootManager.LootMngIns.LootInfoMng.MerchantThisTime.PlayFailActionAnim();
        LootManager.LootMngIns.LootInfoMng.MerchantThisTime.ArticleDisplay(MerchantNPC.TypeOfArticle.NotEnoughCash,LootManager.LootMngIns.LootInfoMng.MerchantThisTime.ErrorIcon);
    }

    ///关闭显示信息框
    public void CloseMerELootDetailInfo()
    {
        // Hides the merchant and equipped panels but doesn't clean them; CloseMerList cleans both.
        MerDetailBoxRootNode.gameObject.SetActive(false);
        EquippedEDteailPanel.gameObject.SetActive(false);
    }


    public void BeforeOpenMerchant()
    {
        // With MERCHANT set, OnEnterThisModule enters GoodsSellPanelScript as a second module, so
        // two modules are on the stack while the shop is open.
        m_LootType = LOOT_TYPE.MERCHANT;
        UIManager.UIMInstance.EnterNewModule(this);
    }
    
    /// <summary>
    /// 打开商店的商品列表
    /// </summary>
    public void OpenEGoodsList(List<int> EIDList, MerchantNPC merchantNPC, bool isRefreshAction)
    {
        // Every slot is cleared before the new goods fill slots 0..n-1 in list order;
        // CurrentELootList is cleared, not despawned, because the slots are fixed objects.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Merchant);
        MerchantThisTime = merchantNPC;
        GoodsPanel.SetActive(true);
        GoodsSellPanelScript.RelMerchant = merchantNPC;
        GoodsSellPanelScript.CheckAllRefreshButtonShow();
        for (int i = 0; i < GoodsButtonList.Count; i++)
        {
            GoodsButtonList[i].ClearButton();
        }

        CurrentELootList.Clear();
        for (int i = 0; i < EIDList.Count; i++)
        {
            SpawnGoodsButton(EIDList[i], i);
        }
    }

    public void CloseMerList()
    {
        // NULL is set before leaving, so this object's OnLeaveThisModule takes no branch; the two
        // LeaveCurModule calls match the two modules BeforeOpenMerchant entered.
        m_LootType = LOOT_TYPE.NULL;
        UIManager.UIMInstance.LeaveCurModule();
        UIManager.UIMInstance.LeaveCurModule();
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        for (int i = 0; i < GoodsButtonList.Count; i++)
        {
            GoodsButtonList[i].ClearButton();
            GoodsButtonList[i].gameObject.SetActive(false);
        }

        CurrentELootList.Clear();
        EquippedEDteailPanel.CleanDetailPanel();
        EquippedEDteailPanel.gameObject.SetActive(false);
        MerDetailBoxRootNode.CleanDetailPanel();
        MerDetailBoxRootNode.gameObject.SetActive(false);
        GoodsSellPanelScript.ToggleButtons(false);
        PAbSellText.gameObject.SetActive(false);
        // The Close bool starts the close animation, and its OnCloseBoxEvent handler in Start
        // deactivates GoodsPanel.
        MerchantUIEvent.RelAnim.SetBool("Close", true);
    }

    public void ScrollMerRect(int direction)
    {
        // Same step rule as ScrollCurEqRect, applied to the merchant scroll view.
        SR_MerInforPanel.verticalNormalizedPosition += direction * (ScrollDis / SR_MerInforPanel.content.rect.height);
    }

    /// <summary>
    /// 在卖出之后调用的方法
    /// </summary>
    public void AfterSell()
    {
        GoodsSellPanelScript.AfterSell();
    }

    #endregion

    #region 批量处理导航

    /// <summary>
    /// Builds an explicit left/right chain in list order with no up, down or wrap: for three items,
    /// 0 links right to 1, 1 links to 0 and 2, and 2 links left to 1. An empty list changes
    /// nothing, and each assignment copies the struct.
    /// </summary>
    public void UpdateLootListNav<T>(List<T> targetList) where T : Selectable
    {
        _btnNav = new UnityEngine.UI.Navigation();
        _btnNav.mode = Navigation.Mode.Explicit;
        for (int i = 0; i < targetList.Count; i++)
        {
            _btnNav.selectOnUp = null;
            _btnNav.selectOnDown = null;
            _targetIndex = i - 1;
            _btnNav.selectOnLeft = (_targetIndex > -1) ? targetList[_targetIndex] : null;
            _targetIndex = i + 1;
            _btnNav.selectOnRight = (_targetIndex < targetList.Count) ? targetList[_targetIndex] : null;
            targetList[i].navigation = _btnNav;
        }
    }

    #endregion
    #region 相关于比较机制的功能实现
    //在装备对比面板之间切换武器
    public void ChangeCompareWeaponIndex()
    {
        // In the loot view it only switches while the weapon box of the equipped panel is active,
        // moving between slot 1 and slot 2 only when the other weapon exists; any other index
        // value changes nothing.
        if (TotalELootPanel.activeInHierarchy && EquippedEDteailPanel.DetailBoxList[0].gameObject.activeInHierarchy)
        {
            switch (m_curEquippedWpDetailBoxIndex)
            {
                case 1:
                    if (MainLevelScene.PlayerSc.Weapon02 != null)
                    {
                        m_curEquippedWpDetailBoxIndex = 2;
                        EquippedEDteailPanel.ShowEqDetailInfo(MainLevelScene.PlayerSc.Weapon02.EquipmentID, Equipment.EquipmentType.Weapon);
                        EDetailPanel.CompareProperty(MainLevelScene.PlayerSc.Weapon02.EquipmentID, Equipment.EquipmentType.Weapon);
                    }
                    break;
                case 2:
                    if (MainLevelScene.PlayerSc.Weapon01 != null)
                    {
                        m_curEquippedWpDetailBoxIndex = 1;
                        EquippedEDteailPanel.ShowEqDetailInfo(MainLevelScene.PlayerSc.Weapon01.EquipmentID, Equipment.EquipmentType.Weapon);
                        EDetailPanel.CompareProperty(MainLevelScene.PlayerSc.Weapon01.EquipmentID, Equipment.EquipmentType.Weapon);
                    }
                    break;
            }
        }

        else if (GoodsPanel.activeInHierarchy && MerWLootDetailBox.gameObject.activeInHierarchy)
        {
            switch (m_curEquippedWpDetailBoxIndex)
            {
                case 1:
                    if(MainLevelScene.PlayerSc.Weapon02 != null && MainLevelScene.PlayerSc.Weapon02.EquipmentID != 0)
                    {
                        m_curEquippedWpDetailBoxIndex = 2;
                        EquippedEDteailPanel.ShowEqDetailInfo(MainLevelScene.PlayerSc.Weapon02.EquipmentID, Equipment.EquipmentType.Weapon);
                        MerDetailBoxRootNode.CompareProperty(MainLevelScene.PlayerSc.Weapon02.EquipmentID, Equipment.EquipmentType.Weapon);
                    }
                    break;
                case 2:
                    if (MainLevelScene.PlayerSc.Weapon01 != null && MainLevelScene.PlayerSc.Weapon01.EquipmentID != 0)
                    {
                        m_curEquippedWpDetailBoxIndex = 1;
                        EquippedEDteailPanel.ShowEqDetailInfo(MainLevelScene.PlayerSc.Weapon01.EquipmentID, Equipment.EquipmentType.Weapon);
                        MerDetailBoxRootNode.CompareProperty(MainLevelScene.PlayerSc.Weapon01.EquipmentID, Equipment.EquipmentType.Weapon);
                    }
                    break;
            }
        }

    }

    #endregion
    
    void IUIModuleSwitcher.OnEnterThisModule()
    {
        // Attaches the input handler for the current loot type; the merchant type enters the goods
        // panel module instead.
        switch (m_LootType)
        {
            case LOOT_TYPE.EQUIPMENT:
                UIManager.UIMInstance.ModuleAction += InputCheckInELoot;
                break;
            case LOOT_TYPE.MERCHANT:
                UIManager.UIMInstance.EnterNewModule(GoodsSellPanelScript);
                break;
            case LOOT_TYPE.CHIP:
                UIManager.UIMInstance.ModuleAction += InputCheckInMainPAbLootPanel;
                break;
        }
    }

    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        // Detaches the handler attached on enter and clears the UI selection; the merchant type
        // only clears the selection.
        switch (m_LootType)
        {
            case LOOT_TYPE.EQUIPMENT:
                UIManager.UIMInstance.ModuleAction -= InputCheckInELoot;
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                break;
            case LOOT_TYPE.MERCHANT:
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                break;
            case LOOT_TYPE.CHIP:
                UIManager.UIMInstance.ModuleAction -= InputCheckInMainPAbLootPanel;
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                break;
        }
    }

    string IUIModuleSwitcher.GetName()
    {
        return this.name;
    }
    
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        // activeModule only gates selecting the first button; the tips and the cursor change apply
        // either way. The merchant and NULL types do nothing here.
        switch (m_LootType)
        {
            case LOOT_TYPE.EQUIPMENT:
                if (CurrentELootList.Count > 0 && activeModule)
                {
                    CurrentELootList[0].Select();
                }
                ToggleTips(true, ControllerTipsList_Gear);
                
                VirtualCursorManager.ToggleCursorVisible(false);
                break;

            case LOOT_TYPE.CHIP:
                if (CurrentPAbLootList.Count != 0 && activeModule)
                {
                    CurrentPAbLootList[0].Select();
                }
                ToggleTips(true, ControllerTipsList_PAb);
                
                VirtualCursorManager.ToggleCursorVisible(false);
                break;
        }
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        // The selection is cleared for every loot type, then tips and detail panels for the
        // current type are hidden because mouse mode shows details on hover.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
        switch (m_LootType)
        {
            case LOOT_TYPE.EQUIPMENT:
                ToggleTips(false, ControllerTipsList_Gear);
                EDetailPanel.gameObject.SetActive(false);
                EquippedEDteailPanel.gameObject.SetActive(false);
                
                VirtualCursorManager.ToggleCursorVisible(true);
                break;
            
            case LOOT_TYPE.CHIP:
                ToggleTips(false, ControllerTipsList_PAb);
                PAbLootDetailBox.gameObject.SetActive(false);
                VirtualCursorManager.ToggleCursorVisible(true);
                break;
        }
    }

    protected void ToggleTips(bool toggle, List<GameObject> tipList)
    {
        // Sets every object in the list to the same active state.
        for (int i = 0; i < tipList.Count; i++)
        {
            tipList[i].SetActive(toggle);
        }
    }
}
