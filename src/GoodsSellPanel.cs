/*
 * Merchant shop panel that wires the close button and four refresh buttons, one per gear type, and
 * runs a paid refresh of the goods list through an animation. A refresh click checks the price and
 * the drop limit, spends the metal and shows RefreshEvent. That event's open-complete callback
 * calls ActuRefresh to regenerate the goods, and its recycle callback hides the animation and, for
 * controller input, selects the first slot again. Refresh prices are read again and recoloured in
 * CheckAllRefreshButtonShow after each change. As an IUIModuleSwitcher, the panel hooks InputCheck
 * onto the UI manager's module action while it is active and swaps selection, cursor and
 * controller tips when the input device changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class GoodsSellPanel : MonoBehaviour, IUIModuleSwitcher
{
    [Header("相关按钮")]
    [Tooltip("关闭商店页面按钮")]
    public CustomButton_TMPText CloseButton;

    [Tooltip("黑色叠底")]
    public Image BlackMask;

    [Tooltip("刷新按钮上层背景图")]
    public RectTransform ButtonTopBanner;

    [Tooltip("刷新用动画事件")]
    public BoxUIAnimEvent RefreshEvent;

    [Tooltip("刷新文本提示")]
    public UnityEngine.UI.Text Lab_Refresh;

    [Tooltip("武器标签文本")]
    public TMP_Text Lab_Weapon;

    [Tooltip("装甲标签文本")]
    public TMP_Text Lab_Armor;

    [Tooltip("引擎标签文本")]
    public TMP_Text Lab_Engine;

    [Tooltip("核心标签文本")]
    public TMP_Text Lab_Core;

    [Tooltip("关闭提示操作文本")]
    [SerializeField]
    protected TMP_Text m_Lab_Close;

    [Tooltip("武器刷新按钮")]
    public CustomButton_TMPText WeaponRefreshButton;
    [Tooltip("身体刷新按钮")]
    public CustomButton_TMPText ArmorRefreshButton;
    [Tooltip("引擎刷新按钮")]
    public CustomButton_TMPText EngineRefreshButton;
    [Tooltip("核心刷新按钮")]
    public CustomButton_TMPText CoreRefreshButton;

    //点击刷新时的刷新类型
    protected LootManager.LimitTypeOfGearDrop CurGearLimitType;

    //四个刷新按钮各自的价格
    protected int WeaponRefreshCost;
    /// <summary>
    /// These stay 0 until CheckAllRefreshButtonShow first fills them, which OnOpenComplete does on
    /// every open.
    /// </summary>
    protected int ArmorRefreshCost;
    protected int EngineRefreshCost;
    protected int CoreRefreshCost;

    //当前刷新按钮对应的刷新价格
    protected int CurRefreshCost;

    [HideInInspector]
    public MerchantNPC RelMerchant;

    [Header("按键提示相关")]
    [Tooltip("")]
    public Text Lab_ConfirmBuy;
    [Tooltip("")]
    public Text Lab_DetailPanel;
    [Tooltip("")]
    public List<GameObject> ControllerTipsList;

    //是否开启详细面板
    private bool _showDetailPanel;

    /// <summary>
    /// Assigned from outside through CurSelectedGoodsBtn and read by ToggleDetailPanel, AfterSell
    /// and both input-mode switches, none of which check it for null.
    /// </summary>
    protected EGoodsButton m_CurSelectedGoodsBtn;

    // Start is called before the first frame update
    void Start()
    {
        CloseButton.OnPointerClickEvent_Confirm += CloseButtonClickEvent;
        // Indices 1–4 match the cases in RefreshGearList and the L1, R1, L2 and R2 mapping in
        // InputCheck.
        WeaponRefreshButton.OnPointerClickEvent_Confirm +=()=>{ RefreshGearList(1);};
        ArmorRefreshButton.OnPointerClickEvent_Confirm += () => { RefreshGearList(2); };
        EngineRefreshButton.OnPointerClickEvent_Confirm += () => { RefreshGearList(3); };
        CoreRefreshButton.OnPointerClickEvent_Confirm += () => { RefreshGearList(4); };

        UpdateText();

        // UpdateText also runs on every language change, so the labels follow the current
        // language.
        UITextManager.Instance.OnLangChangeEvent += UpdateText;

        //购物界面面板缩放在为0时，移动UI顶部刷新按钮显示
        ButtonTopBanner.localScale = new Vector3(0, 1f, 1);
        // Open-complete performs the actual regeneration; recycle ends the refresh and restores
        // focus.
        RefreshEvent.OnOpenCompleteEvent += ActuRefresh;
        RefreshEvent.OnRecycleEvent += OnRefreshAnimComplete;
    }

    protected void UpdateText()
    {
        Lab_Weapon.text = UITextManager.WeaponBox;
        Lab_Armor.text = UITextManager.ArmorBox;
        Lab_Core.text = UITextManager.CoreBox;
        Lab_Engine.text = UITextManager.EngineBox;
        Lab_Refresh.text = UITextManager.Refresh;
        Lab_ConfirmBuy.text = UITextManager.Confirm;
        Lab_DetailPanel.text = UITextManager.DetailInfor;
        m_Lab_Close.text = UITextManager.UITip_Close;
    }

    public void ToggleButtons(bool toggleFlag)
    {
        CloseButton.gameObject.SetActive(toggleFlag);
        BlackMask.enabled = toggleFlag;
    }

    public void CloseButtonClickEvent()
    {
        RelMerchant.CloseSellPanel();
    }

    public void OnOpenComplete()
    {
        // With a controller, the first goods slot takes focus and the virtual cursor is hidden;
        // GoodsButtonList[0] is indexed directly, so the list must hold at least one slot here.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            LootManager.LootMngIns.LootInfoMng.GoodsButtonList[0].Select();
            VirtualCursorManager.ToggleCursorVisible(false);

            for (int i = 0; i < ControllerTipsList.Count; i++)
            {
                ControllerTipsList[i].SetActive(true);
            }
        }

        ButtonTopBanner.localScale = new Vector3(1f, 1f, 1);
        ToggleRefreshButton(true);
        // The refresh prices and colours are brought up to date on every open.
        CheckAllRefreshButtonShow();
    }

    //点击刷新按钮堆栈更新函数，点击后调用商人管理类刷新方法，刷新界面列表
    public void RefreshGearList(int gearTypeIndex)
    {
        // Refresh requests are dropped while a dialog is open, before anything is charged.
        if (DialogManager.IsInDialog)
        {
            return;
        }

        CustomButton_TMPText callCustomButton = null;

        switch (gearTypeIndex)
        {
            case 1:
                // A button locked by an earlier refresh returns here, leaving the pending type and
                // cost unchanged.
                if (!WeaponRefreshButton.interactable)
                {
                    return;
                }

                CurGearLimitType = LootManager.LimitTypeOfGearDrop.Weapon;
                CurRefreshCost = WeaponRefreshCost;
                callCustomButton = WeaponRefreshButton;
                break;

            case 2:
                if (!ArmorRefreshButton.interactable)
                {
                    return;
                }

                CurGearLimitType = LootManager.LimitTypeOfGearDrop.Armor;
                CurRefreshCost = ArmorRefreshCost;
                callCustomButton = ArmorRefreshButton;
                break;

            case 3:
                if (!EngineRefreshButton.interactable)
                {
                    return;
                }

                CurGearLimitType = LootManager.LimitTypeOfGearDrop.Engine;
                CurRefreshCost = EngineRefreshCost;
                callCustomButton = EngineRefreshButton;
                break;

            case 4:
                if (!CoreRefreshButton.interactable)
                {
                    return;
                }

                CurGearLimitType = LootManager.LimitTypeOfGearDrop.Core;
                CurRefreshCost = CoreRefreshCost;
                callCustomButton = CoreRefreshButton;
                break;

                //不可用
            case 5:
                CurGearLimitType = LootManager.LimitTypeOfGearDrop.AnyType;
                CurRefreshCost = WeaponRefreshCost;
                //E类型未定，凭空出现所以行为不明，如果指定对应刷新价到全产品是不对的
                break;
        }

        // Cost is checked before the drop limit: with 30 metal held and a price of 40, the
        // merchant plays the fail animation and reports not enough cash, even if that type is also
        // exhausted.
        if (CurRefreshCost <= CurrencyMng.CurrencyMngIns.SynMetalNum)
        {
            // Metal is spent only when LootManager still allows a drop of the chosen type.
            if (LootManager.LootMngIns.CheckIfCanDropEquip(CurGearLimitType))
            {
                //转场展示的UI物体开启显示
                RefreshEvent.gameObject.SetActive(true);

                CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, CurRefreshCost);

                //刷新所有物品刷新按钮点击权限
                CheckAllRefreshButtonShow();

                //已经刷新过的按钮刷新不可用到达次数上限前保持不可用状态
                if (callCustomButton)
                {
                    // The used button stays non-interactable until OnLvChange enables it again,
                    // and its hover and chosen highlights are cleared.
                    callCustomButton.interactable = false;
                    callCustomButton.interactable = false;
                    callCustomButton.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_ENTER, false);
                    callCustomButton.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_CHOOSEN, false);
                }

                //生成装备移动动画出现后，后续经由RefreshEvent回调执行
            }
            else
            {
                // When the type has no drops left, no metal is spent and the merchant shows the
                // no-more-goods message.
                RelMerchant.ArticleDisplay(MerchantNPC.TypeOfArticle.NoMoreGoods, RelMerchant.ErrorIcon);
                //达到刷新上限的刷新按钮转变为不可用状态，达到当前此类型刷新上限
                CheckAllRefreshButtonShow();
            }
        }
        else
        {
            RelMerchant.PlayFailActionAnim();
            RelMerchant.ArticleDisplay(MerchantNPC.TypeOfArticle.NotEnoughCash, RelMerchant.ErrorIcon);
        }
    }

    //刷新界面实际更新函数，会被回调方法Action事件第一个调用
    protected void ActuRefresh()
    {
        // Uses the type stored by the most recent successful RefreshGearList call.
        RelMerchant.RefreshItem(CurGearLimitType);
        //刷新所有物品刷新按钮点击权限
        CheckAllRefreshButtonShow();
    }

    //动画执行完毕，刷新动画事件调用
    protected void OnRefreshAnimComplete()
    {
        // The animation object is hidden so that the next refresh can activate it again.
        RefreshEvent.gameObject.SetActive(false);
        RelMerchant.ArticleDisplay(MerchantNPC.TypeOfArticle.Refresh, RelMerchant.DialogIcon);
        if (InputManager.TypeOfInputEquipment.Controller == InputManager.Ins.InputEquipmentType)
        {
            LootManager.LootMngIns.LootInfoMng.GoodsButtonList[0].Select();
        }
    }

    //检查所有刷新按钮可刷新资格(价格)
    public void CheckAllRefreshButtonShow()
    {
        // Prices are fetched again on each call, so they follow whatever CurrencyMng currently
        // charges.
        WeaponRefreshCost = CurrencyMng.CurrencyMngIns.GetGearRefreshPrice(Equipment.EquipmentType.Weapon);
        ArmorRefreshCost = CurrencyMng.CurrencyMngIns.GetGearRefreshPrice(Equipment.EquipmentType.Armor);
        EngineRefreshCost = CurrencyMng.CurrencyMngIns.GetGearRefreshPrice(Equipment.EquipmentType.Engine);
        CoreRefreshCost = CurrencyMng.CurrencyMngIns.GetGearRefreshPrice(Equipment.EquipmentType.Core);
        CheckRefreshButtonShow(Equipment.EquipmentType.Weapon);
        CheckRefreshButtonShow(Equipment.EquipmentType.Armor);
        CheckRefreshButtonShow(Equipment.EquipmentType.Engine);
        CheckRefreshButtonShow(Equipment.EquipmentType.Core);
    }

    public void CheckRefreshButtonShow(Equipment.EquipmentType eType)
    {
        CustomButton_TMPText callButton = WeaponRefreshButton;
        int callCost = 0;
        switch (eType)
        {
            case Equipment.EquipmentType.Weapon:
                callButton = WeaponRefreshButton;
                callCost = WeaponRefreshCost;
                break;

            case Equipment.EquipmentType.Armor:
                callButton = ArmorRefreshButton;
                callCost = ArmorRefreshCost;
                break;

            case Equipment.EquipmentType.Engine:
                callButton = EngineRefreshButton;
                callCost = EngineRefreshCost;
                break;

            case Equipment.EquipmentType.Core:
                callButton = CoreRefreshButton;
                callCost = CoreRefreshCost;
                break;
        }

        // Example: with 120 metal and a price of 150, the text shows 150 in red and ON_CHOOSEN is
        // set to true; at 150 metal or more it turns green and the state is cleared.
        if (CurrencyMng.CurrencyMngIns.SynMetalNum >= callCost)
        {
            callButton.RelText.text = "<color=\"green\">" + callCost.ToString() + "</color>";
            callButton.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_CHOOSEN, false);
        }
        else
        {
            callButton.RelText.text = "<color=\"red\">" + callCost.ToString() + "</color>";
            callButton.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_CHOOSEN, true);
        }
    }

    protected void ToggleRefreshButton(bool trigger)
    {
        // All four refresh buttons are shown or hidden together, when the panel opens and when it
        // is left.
        WeaponRefreshButton.gameObject.SetActive(trigger);
        ArmorRefreshButton.gameObject.SetActive(trigger);
        EngineRefreshButton.gameObject.SetActive(trigger);
        CoreRefreshButton.gameObject.SetActive(trigger);
    }

    public void ExitMerchantPanel()
    {
        // Leaving closes the panel through the merchant, hides the controller tips, shows the
        // cursor again and hides the refresh buttons.
        CloseButtonClickEvent();
        ToggleControllerTips(false);
        VirtualCursorManager.ToggleCursorVisible(true);
        ToggleRefreshButton(false);
    }

    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    protected void InputCheck()
    {

        // Only one refresh fires per frame; L1 wins over R1, R1 over L2, and L2 over R2.
        if (InputManager.GetButtonDown("L1"))
        {
            RefreshGearList(1);
        }
        else if (InputManager.GetButtonDown("R1"))
        {
            RefreshGearList(2);
        }
        else if (InputManager.GetButtonDown("L2"))
        {
            RefreshGearList(3);
        }
        else if (InputManager.GetButtonDown("R2"))
        {
            RefreshGearList(4);
        }

        // Exit and the detail toggle check for a dialog here; the refresh buttons rely on the
        // check inside RefreshGearList.
        if (InputManager.GetButtonDown("Start") && !DialogManager.IsInDialog)
        {
            ExitMerchantPanel();
        }

        if (InputManager.GetButtonDown("DetailPanel") && !DialogManager.IsInDialog)
        {
            ToggleDetailPanel();
        }

        if (InputManager.GetButtonDown("SwitchWeaponInfor") || InputManager.GetButtonDown("Select"))
        {
            if (!DialogManager.IsInDialog)
            {
                LootManager.LootMngIns.LootInfoMng.ChangeCompareWeaponIndex();
            }
        }
    }

    public bool ShowDetailPanel => _showDetailPanel;

    protected void ToggleDetailPanel()
    {
        // The flag flips on every press, but the panels open only when the selected goods button
        // is still interactable, so pressing on a sold slot leaves the flag true with the panels
        // closed.
        _showDetailPanel = !_showDetailPanel;
        if (_showDetailPanel && m_CurSelectedGoodsBtn.interactable)
        {
            LootManager.LootMngIns.LootInfoMng.EquippedEDteailPanel.gameObject.SetActive(true);
            LootManager.LootMngIns.LootInfoMng.MerDetailBoxRootNode.gameObject.SetActive(true);
        }
        else
        {
            LootManager.LootMngIns.LootInfoMng.EquippedEDteailPanel.gameObject.SetActive(false);
            LootManager.LootMngIns.LootInfoMng.MerDetailBoxRootNode.gameObject.SetActive(false);
        }
    }

    public EGoodsButton CurSelectedGoodsBtn
    {
        get => m_CurSelectedGoodsBtn;
        set
        {
            m_CurSelectedGoodsBtn = value;
        }
    }

    public void AfterSell()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            // After a purchase with a controller, focus is given back to the currently stored
            // goods button.
            m_CurSelectedGoodsBtn.Select();
        }
    }

    void IUIModuleSwitcher.OnEnterThisModule()
    {
        // InputCheck runs only while this module is entered; leaving removes the same delegate.
        UIManager.UIMInstance.ModuleAction += InputCheck;
    }

    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        UIManager.UIMInstance.ModuleAction -= InputCheck;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        //先触发当前选中对象退出事件，后取消选中状态(顺序需要控制)
        //触发当前光标对应按钮退出事件
        if (TotalMMManager.WorkingEventSystem.currentSelectedGameObject && m_CurSelectedGoodsBtn)
        {
            m_CurSelectedGoodsBtn.PointerFunc_PExit();
        }
        //取消当前选中按钮
        StandardInputModule.ClearCurPEnterObj(-1);
        ToggleControllerTips(true);
        VirtualCursorManager.ToggleCursorVisible(false);
        // When the module is not active, the mode still switches, but no slot is selected.
        if (!activeModule)
        {
            return;
        }
        LootManager.LootMngIns.LootInfoMng.GoodsButtonList[0].Select();
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        //先触发当前选中对象退出事件，后取消选中状态(顺序需要控制)
        //触发当前光标对应按钮退出事件
        if (TotalMMManager.WorkingEventSystem.currentSelectedGameObject && m_CurSelectedGoodsBtn)
        {
            m_CurSelectedGoodsBtn.PointerFunc_PExit();
        }
        //取消当前选中按钮
        StandardInputModule.ClearCurSelectObj();

        ToggleControllerTips(false);
        // Clearing the event system's selection leaves no button highlighted for the mouse, and
        // both detail panels are closed.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
        
        LootManager.LootMngIns.LootInfoMng.EquippedEDteailPanel.gameObject.SetActive(false);
        LootManager.LootMngIns.LootInfoMng.MerDetailBoxRootNode.gameObject.SetActive(false);
        VirtualCursorManager.ToggleCursorVisible(true);
    }

    protected void ToggleControllerTips(bool toggle)
    {
        for (int i = 0; i < ControllerTipsList.Count; i++)
        {
            ControllerTipsList[i].SetActive(toggle);
        }
    }

    public void OnLvChange()
    {
        //已经刷新过的按钮刷新不可用到达次数上限前保持不可用状态
        //换等级清除每10关重置一次的武器刷新按钮时才开启交互锁定
        WeaponRefreshButton.interactable = true;
        // Re-enables all four refresh buttons that RefreshGearList locked after use.
        ArmorRefreshButton.interactable = true;
        CoreRefreshButton.interactable = true;
        EngineRefreshButton.interactable = true;
        WeaponRefreshButton.interactable = true;
        ArmorRefreshButton.interactable = true;
        CoreRefreshButton.interactable = true;
        EngineRefreshButton.interactable = true;
    }
}
