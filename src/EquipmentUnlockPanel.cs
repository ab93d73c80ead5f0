/*
 * Runs the gear unlock screen. UpdateEquipmentData sorts every known equipment ID into per-type
 * lists and rebuilds LootManager's locked list, minus anything already unlocked. Page switches
 * then pool-spawn one UnlockBox per initially locked ID of that type and link them into a
 * controller navigation grid. The boxes call back through OnPEnter, UnlockIt and
 * UpdateUnlockProcess. While the panel is the active UI module, InputCheck is hooked onto
 * UIManager's ModuleAction. It handles L1/R1 page stepping, the detail-panel toggle and closing.
 * UpdateEquipmentData must run before any page switch, because page switching dereferences
 * m_LastChosenBtn, which only that method assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static InputManager;

public class EquipmentUnlockPanel : MonoBehaviour, IUnlockFunction, IUIModuleSwitcher
{
    [Tooltip("装备框预制体")]
    public UnlockBox UIBoxPre;

    [Tooltip("初始锁定装备用根节点")]
    public RectTransform Root_OriLockParent;

    [Header("标签按钮")]
    [Tooltip("装甲标签按钮")]
    public EventSingleButton Btn_Armor;
    [Tooltip("引擎标签按钮")]
    public EventSingleButton Btn_Engine;
    [Tooltip("核心标签按钮")]
    public EventSingleButton Btn_Core;
    [Tooltip("武器标签按钮")]
    public EventSingleButton Btn_Weapon;

    [Tooltip("总标题")]
    public Text TitleText;


    [Tooltip("装备说明面板")]
    public EquipmentDetailPanel EDetailPanel;

    [Tooltip("解锁进度条")]
    public Image UnlockProcessBar;

    [Tooltip("每装等解锁金额")]
    public int CostEachLv;
    
    public System.Action OnGearUnlockClose;


    [Tooltip("解锁操作提示")]
    public Text[] Lab_UnlockKeyTip;


    [Tooltip("")]
    public ScrollRect ContentScroll;
    /// <summary>
    /// Cached in Start from ContentScroll; the scroll-speed calculation reads the RectTransform
    /// again rather than using this.
    /// </summary>
    protected RectTransform m_ContentScrollRect;


    [Tooltip("")]
    public EventSingleButton Btn_ContentUp;
    [Tooltip("")]
    public EventSingleButton Btn_ContentDown;
    [Tooltip("")]
    public float ScrollPix;
    /// <summary>
    /// Normalized scroll change per second, recomputed after each list spawn as ScrollPix divided
    /// by the scroll view's height.
    /// </summary>
    protected float m_ScrollSpd;

    /// <summary>
    /// Tab button whose page is currently shown; SwitchToTargetPage compares against it to skip
    /// respawning the same page.
    /// </summary>
    protected EventSingleButton m_LastChosenBtn;


    [Tooltip("test only")]
    public Button Btn_LockAllBtn;

    /// <summary>
    /// Boxes currently taken from the UI pool for the visible page, in display order; this order
    /// defines the navigation grid.
    /// </summary>
    protected List<CustomButton> m_SpawnedItemList = new List<CustomButton>();

    /// <summary>
    /// Filled by UpdateEquipmentData with every ID that needs unlocking; only IDs in this list get
    /// a box on any page.
    /// </summary>
    public List<int> OriLockedEquipList = new List<int>();


    protected List<int> m_ArmorIDList = new List<int>();
    protected List<int> m_EngineIDList = new List<int>();
    protected List<int> m_CoreIDList = new List<int>();
    protected List<int> m_WeaponIDList = new List<int>();

    /// <summary>
    /// Page index 0–3 (armor, engine, core, weapon), shared by the tab buttons and the L1/R1
    /// stepping in InputCheck.
    /// </summary>
    protected int m_CurPageIndex;

    [Tooltip("")]
    public Text Lab_DetailInfor;


    [Tooltip("手柄操作提示")]
    public GameObject[] ControllerTipsList;     //when user is using controller, we actiave those gameobjects in the list
    [Tooltip("")]
    public GameObject[] KnMTipsGroup;           //when user is using K&M, we activate those gameobjects in the list

    private Navigation _btnNav;
    private int _targetIndex;
    /// <summary>
    /// Box last entered by pointer or selection, reused to restore controller focus and to send a
    /// pointer exit when switching to mouse.
    /// </summary>
    private UnlockBox _curSelectBox;
    /// <summary>
    /// Only governs detail-panel visibility in controller mode; with keyboard and mouse OnPEnter
    /// always shows the panel.
    /// </summary>
    private bool _showDetailPanel;
    /// <summary>
    /// Boxes per grid row, used for up/down navigation: index 9 links up to 1 and down to 17.
    /// </summary>
    private int _lineCellNum = 8;


    void Start()
    {
        Btn_Armor.OnClickEvent += STArmorPage;
        Btn_Engine.OnClickEvent += STEnginePage;
        Btn_Core.OnClickEvent += STCorePage;
        Btn_Weapon.OnClickEvent += STWeaponPage;

        UpdateUIText();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;

        // Start relies on UpdateEquipmentData having set m_LastChosenBtn to the engine tab, so
        // this call actually spawns the armor boxes instead of returning early.
        STArmorPage();

        Btn_LockAllBtn.onClick.AddListener(() =>
        {
            // Wiping every unlock and then rebuilding re-adds all needs-unlock IDs to the locked
            // list; saving persists that reset. The rebuild also resets m_LastChosenBtn, so the
            // following armor switch respawns the boxes.
            LootManager.LootMngIns.CurUnlockedEIDList.Clear();
            UpdateEquipmentData();
            MMArchiveManager.ArchiveMngIns.SaveArchive();
            STArmorPage();
        });


        //content scroll btn
        Btn_ContentUp.OnClickEvent += KeepScrollUp;
        // Click and hold both drive the scroll, so holding the button keeps moving the content
        // each time the hold event fires.
        Btn_ContentUp.OnHoldClickEvent += KeepScrollUp;

        Btn_ContentDown.OnClickEvent += KeepScrollDown;
        Btn_ContentDown.OnHoldClickEvent += KeepScrollDown;

        if (ContentScroll)
            m_ContentScrollRect = ContentScroll.GetComponent<RectTransform>();
    }

    protected void UpdateUIText()
    {
        TitleText.text = UITextManager.UnlockEquip_Title;

        // Each tab has three labels (normal, pointer-enter, chosen) that all get the same
        // localized string; tempText only chains the assignment.
        var tempText = Btn_Armor.RelText.text = Btn_Armor.RelTextOnPEnter.text = Btn_Armor.RelTextOnChoose.text = UITextManager.ArmorBox;

        tempText = Btn_Engine.RelText.text = Btn_Engine.RelTextOnChoose.text = Btn_Engine.RelTextOnPEnter.text = UITextManager.EngineBox;

        tempText = Btn_Core.RelText.text = Btn_Core.RelTextOnPEnter.text = Btn_Core.RelTextOnChoose.text = UITextManager.CoreBox;

        tempText = Btn_Weapon.RelText.text = Btn_Weapon.RelTextOnPEnter.text = Btn_Weapon.RelTextOnChoose.text = UITextManager.WeaponBox;

        for (int i = 0; i < Lab_UnlockKeyTip.Length; i++)
            Lab_UnlockKeyTip[i].text = UITextManager.UnlockPAb_KeyTip;


        Lab_DetailInfor.text = UITextManager.DetailInfor;
    }

    public void UpdateEquipmentData()
    {
        // The locked list is rebuilt from scratch each call. OriLockedEquipList and the per-type
        // lists are only appended to; the per-type lists skip IDs they already hold.
        LootManager.LootMngIns.CurLockedEIDList.Clear();



        int count = LootManager.LootMngIns.AllEIDList.Count;
        for (int i = 0; i < count; i++)
        {
            // IDs without gear data are skipped entirely, so they are neither locked nor shown on
            // any page.
            if (GearData.GetEDataByID(LootManager.LootMngIns.AllEIDList[i]) != null)
            {
                if (GearData.GetNeedUnlock(LootManager.LootMngIns.AllEIDList[i]))
                {
                    LootManager.LootMngIns.CurLockedEIDList.Add(LootManager.LootMngIns.AllEIDList[i]);
                    OriLockedEquipList.Add(LootManager.LootMngIns.AllEIDList[i]);
                }
                
                
                switch (GearData.GetGearType(LootManager.LootMngIns.AllEIDList[i]))
                {
                    case (int)Equipment.EquipmentType.Weapon:
                        if (!m_WeaponIDList.Contains(LootManager.LootMngIns.AllEIDList[i]))
                            m_WeaponIDList.Add(LootManager.LootMngIns.AllEIDList[i]);
                        break;

                    case (int)Equipment.EquipmentType.Armor:
                        if (!m_ArmorIDList.Contains(LootManager.LootMngIns.AllEIDList[i]))
                            m_ArmorIDList.Add(LootManager.LootMngIns.AllEIDList[i]);
                        break;

                    case (int)Equipment.EquipmentType.Engine:
                        if (!m_EngineIDList.Contains(LootManager.LootMngIns.AllEIDList[i]))
                            m_EngineIDList.Add(LootManager.LootMngIns.AllEIDList[i]);
                        break;

                    case (int)Equipment.EquipmentType.Core:
                        if (!m_CoreIDList.Contains(LootManager.LootMngIns.AllEIDList[i]))
                            m_CoreIDList.Add(LootManager.LootMngIns.AllEIDList[i]);
                        break;
                }
            }
        }


        // Stale unlocked IDs are collected first and removed afterwards, so removing them does not
        // shift the index of the loop scanning the same list.
        List<int> tempOutOfDate = new List<int>();
        for (int i = 0; i < LootManager.LootMngIns.CurUnlockedEIDList.Count; i++)
        {
            if (!LootManager.LootMngIns.CurLockedEIDList.Contains(LootManager.LootMngIns.CurUnlockedEIDList[i]))
            {
                tempOutOfDate.Add(LootManager.LootMngIns.CurUnlockedEIDList[i]);
            }
        }
        for (int i = 0; i < tempOutOfDate.Count; i++)
        {
            LootManager.LootMngIns.CurUnlockedEIDList.Remove(tempOutOfDate[i]);
        }


        // Example: needs-unlock IDs {5,6} and saved unlocks {6,9}. The previous step dropped 9
        // from the unlocks, and this loop removes 6 from the locked list, leaving {5}.
        int unlockEIDListCount = LootManager.LootMngIns.CurUnlockedEIDList?.Count ?? 0;

        for (int i = 0; i < unlockEIDListCount; i++)
        {
            if (LootManager.LootMngIns.CurLockedEIDList.Contains(LootManager.LootMngIns.CurUnlockedEIDList[i]))
            {
                LootManager.LootMngIns.CurLockedEIDList.Remove(LootManager.LootMngIns.CurUnlockedEIDList[i]);
            }
        }




        LootManager.LootMngIns.ExpectLockedEquipID(LootManager.LootMngIns.CurLockedEIDList);

        // Set to a tab other than armor so the next STArmorPage call does not hit the same-tab
        // early return and does spawn the armor boxes.
        m_LastChosenBtn = Btn_Engine;
    }

    public void OpenUnlockPanel()
    {
        UIManager.UIMInstance.EnterNewModule(this);
        // Player actions are switched off while the panel is open; CloseUnlockPanel switches them
        // back on.
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, gameObject);
        gameObject.SetActive(true);

        STArmorPage();


        //for default
        if (InputManager.Ins.InputEquipmentType == TypeOfInputEquipment.Controller)
        {
            ToggleControllerTips(true);
            ToggleKnMTips(false);


            // In controller mode the first box gets focus at once, so the pad has a starting point
            // in the grid.
            if (m_SpawnedItemList.Count > 0)
                m_SpawnedItemList[0].Select();
            VirtualCursorManager.ToggleCursorVisible(false);
        }

        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.EquipmentUnlock);
    }

    public void CloseUnlockPanel()
    {
        //for clear tooltip things
        _curSelectBox = null;


        MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, gameObject);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        // All four tabs are reset on close. state 1 is cleared here, while page switches toggle
        // state 2.
        Btn_Armor.ChangeButtonActionState(1, false);
        Btn_Engine.ChangeButtonActionState(1, false);
        Btn_Core.ChangeButtonActionState(1, false);
        Btn_Weapon.ChangeButtonActionState(1, false);

        gameObject.SetActive(false);
        EDetailPanel.gameObject.SetActive(false);
        UIManager.UIMInstance.LeaveCurModule();

        // Clears any half-filled unlock progress so a reopened panel starts at an empty bar.
        UpdateUnlockProcess(0);

        // The close callback is one-shot: it is invoked and then cleared, so each opener must
        // assign it again.
        if (OnGearUnlockClose != null)
        {
            OnGearUnlockClose();
            OnGearUnlockClose = null;
        }
    }

    public void KeepScrollUp()
    {
        if (ContentScroll == null) return;

        // Frame-rate independent and unaffected by time scale, so scrolling still works while the
        // game is paused. Example: m_ScrollSpd 2 at 0.016 s adds 0.032.
        ContentScroll.normalizedPosition += new Vector2(0, m_ScrollSpd) * Time.unscaledDeltaTime;
    }

    public void KeepScrollDown()
    {
        if (ContentScroll == null) return;

        ContentScroll.normalizedPosition += new Vector2(0, -m_ScrollSpd) * Time.unscaledDeltaTime;
    }


    protected void STArmorPage()
    {
        SwitchToTargetPage(0);
    }

    protected void STEnginePage()
    {
        SwitchToTargetPage(1);
    }

    protected void STCorePage()
    {
        SwitchToTargetPage(2);
    }

    protected void STWeaponPage()
    {
        SwitchToTargetPage(3);
    }

    protected void SwitchToTargetPage(int pageIndex)
    {
        // Any page change resets the progress bar, even when the same page is requested and the
        // method returns early.
        UpdateUnlockProcess(0);

        switch (pageIndex)
        {
            case 0:
                // The index is stored before the same-tab check, so L1/R1 stepping stays in sync
                // even when no respawn happens.
                m_CurPageIndex = 0;
                if (m_LastChosenBtn == Btn_Armor)
                    return;


                // Clears state 2 on the old tab before swapping; the shared line after the switch
                // sets it on the new tab.
                m_LastChosenBtn.ChangeButtonActionState(2, false);
                m_LastChosenBtn = Btn_Armor;
                SpawnAndDisplayEqList(m_ArmorIDList);
                break;

            case 1:
                m_CurPageIndex = 1;
                if (m_LastChosenBtn == Btn_Engine)
                    return;

                m_LastChosenBtn.ChangeButtonActionState(2, false);
                SpawnAndDisplayEqList(m_EngineIDList);
                m_LastChosenBtn = Btn_Engine;
                break;

            case 2:
                m_CurPageIndex = 2;
                if (m_LastChosenBtn == Btn_Core)
                    return;

                m_LastChosenBtn.ChangeButtonActionState(2, false);
                SpawnAndDisplayEqList(m_CoreIDList);
                m_LastChosenBtn = Btn_Core;
                break;

            case 3:
                m_CurPageIndex = 3;
                if (m_LastChosenBtn == Btn_Weapon)
                    return;

                m_LastChosenBtn.ChangeButtonActionState(2, false);
                SpawnAndDisplayEqList(m_WeaponIDList);
                m_LastChosenBtn = Btn_Weapon;
                break;
        }

        m_LastChosenBtn.ChangeButtonActionState(2, true);
    }

    protected void SpawnAndDisplayEqList(List<int> IDList)
    {
        int i;
        int _toalNum;


        // Each old box is moved back under this panel before it is despawned, so the pooled object
        // no longer sits in the content root.
        i = m_SpawnedItemList.Count;
        for (int j = 0; j < i; j++)
        {
            m_SpawnedItemList[j].transform.SetParent(this.transform);
            MainLevelScene.Instance.UIPool.Despawn(m_SpawnedItemList[j].transform);
        }
        m_SpawnedItemList.Clear();


        _toalNum = IDList.Count;
        for (i = 0; i < _toalNum; i++)
        {
            // Only IDs that needed unlocking when data was built get a box. Whether it shows
            // locked or unlocked comes from the current locked list.
            if (OriLockedEquipList.Contains(IDList[i]))
            {
                UnlockBox tempBox = MainLevelScene.Instance.UIPool.Spawn(UIBoxPre.transform, Root_OriLockParent).GetComponent<UnlockBox>();
                var _price = CurrencyMng.CurrencyMngIns.GetGearUnlockPrice(IDList[i]);
                tempBox.InitBox(IDList[i], IconManager.GetEquipIcon(IDList[i]), this, _price);

                if (LootManager.LootMngIns.CurLockedEIDList.Contains(IDList[i]))
                {
                    tempBox.SetLockState(UnlockBox.StateOfUnlock.Locked);
                }
                else
                {
                    tempBox.SetLockState(UnlockBox.StateOfUnlock.Unlocked);
                }

                // Zeroes the local z a spawned box may carry, keeping it flat in the UI plane.
                tempBox.transform.localPosition = new Vector3(tempBox.transform.localPosition.x, tempBox.transform.localPosition.y, 0);
                m_SpawnedItemList.Add(tempBox);
            }
        }


        for (i = 0; i < m_SpawnedItemList.Count; i++)
        {
            // Each box gets an explicit grid. Left and right follow list order, so they wrap
            // between rows: index 8's left is 7. Up and down jump by _lineCellNum, and edges get
            // null.
            _btnNav.mode = Navigation.Mode.Explicit;

            _targetIndex = i - 1;
            _btnNav.selectOnLeft = _targetIndex > -1 ? m_SpawnedItemList[_targetIndex] : null;

            _targetIndex = i + 1;
            _btnNav.selectOnRight = _targetIndex < m_SpawnedItemList.Count ? m_SpawnedItemList[_targetIndex] : null;

            _targetIndex = i + _lineCellNum;
            _btnNav.selectOnDown = _targetIndex < m_SpawnedItemList.Count ? m_SpawnedItemList[_targetIndex] : null;

            _targetIndex = i - _lineCellNum;
            _btnNav.selectOnUp = _targetIndex > -1 ? m_SpawnedItemList[_targetIndex] : null;

            m_SpawnedItemList[i].navigation = _btnNav;
        }


        // Auto-select is skipped for an empty page, so no stale selection is forced.
        if (InputManager.Ins.InputEquipmentType == TypeOfInputEquipment.Controller && m_SpawnedItemList.Count > 0)
        {
            //auto select
            m_SpawnedItemList[0].Select();
        }

        m_ScrollSpd = ScrollPix / ContentScroll.GetComponent<RectTransform>().rect.height;
    }

    public void SetDetailPanelPosBesideAnBox(Transform panelTrans, Transform baseBox, float baseYPos, float offsetX)
    {
        // Positioning runs as a coroutine so it can wait a frame; OnPEnter only calls this while
        // the panel is active in the hierarchy, because an inactive object cannot start
        // coroutines.
        StartCoroutine(ActuSetPosAct(panelTrans, baseBox, baseYPos, offsetX));
    }

    protected IEnumerator ActuSetPosAct(Transform panelTrans, Transform baseBox, float baseYPos, float offsetX)
    {
        // Waits one frame before reading world positions, so they reflect this frame's changes.
        yield return null;

        // Starts from the parent's origin so the offset below is absolute and does not build up
        // across repeated hovers.
        panelTrans.localPosition = Vector3.zero;

        // World-space x distance from the panel's centered position to the box. The next line
        // scales it by 10 and adds half the box width to shift the panel sideways.
        var _moveDir = baseBox.position.x - panelTrans.position.x;

        panelTrans.localPosition += new Vector3(_moveDir * 10 + Mathf.Abs(baseBox.GetComponent<RectTransform>().rect.width / 2f), 0, 0);

        panelTrans.localPosition += new Vector3(0, baseYPos, 0);
    }

    public void UnlockIt(UnlockBox box)
    {
        // Saved immediately after each unlock, so the unlock persists even if the panel is closed
        // without further action.
        LootManager.UnlockEquipment(box.RelID);
        MMArchiveManager.ArchiveMngIns.SaveArchive();
    }

    public void OnPEnter(UnlockBox box)
    {
        // Only the four gear types open the detail view; any other type leaves it unchanged but
        // still writes the cost below.
        switch (GearData.GetGearType(box.RelID))
        {
            case (int)Equipment.EquipmentType.Weapon:
                EDetailPanel.ShowEqDetailInfo(box.RelID, Equipment.EquipmentType.Weapon);
                break;

            case (int)Equipment.EquipmentType.Armor:
                EDetailPanel.ShowEqDetailInfo(box.RelID, Equipment.EquipmentType.Armor);
                break;

            case (int)Equipment.EquipmentType.Engine:
                EDetailPanel.ShowEqDetailInfo(box.RelID, Equipment.EquipmentType.Engine);
                break;

            case (int)Equipment.EquipmentType.Core:
                EDetailPanel.ShowEqDetailInfo(box.RelID, Equipment.EquipmentType.Core);
                break;
        }
        EDetailPanel.RecycleSMText.text = box.UnlockCost.ToString();
        // With a controller the panel follows the toggle kept in _showDetailPanel; with keyboard
        // and mouse hovering always shows it.
        EDetailPanel.gameObject.SetActive(InputManager.Ins.InputEquipmentType == TypeOfInputEquipment.Controller ? _showDetailPanel : true);


        if (gameObject.activeInHierarchy)
            SetDetailPanelPosBesideAnBox(EDetailPanel.transform, box.transform, -540, 0);


        //for right state
        _curSelectBox = box;
    }

    public void OnPExit(UnlockBox box)
    {
        EDetailPanel.gameObject.SetActive(false);
    }

    public void UpdateUnlockProcess(float fillamount)
    {
        UnlockProcessBar.fillAmount = fillamount;
    }

    public void LockIt(UnlockBox box)
    {
    }

    public void UpdateLockProcess(float fillAmout)
    {
    }



    #region controller input and ui module tooltip events
    //part of UI module tooltip events 
    protected void InputCheck()
    {
        if (InputManager.GetButtonDown("L1"))         //L1 button
        {
            _targetIndex = m_CurPageIndex - 1;
            // Stepping is clamped to pages 0–3 without wrapping. L1 on page 0 stays at 0, and
            // SwitchToTargetPage then returns early.
            m_CurPageIndex = (_targetIndex > -1 ? _targetIndex : m_CurPageIndex);

            SwitchToTargetPage(m_CurPageIndex);
        }
        else if (InputManager.GetButtonDown("R1"))    //R1 button
        {
            _targetIndex = m_CurPageIndex + 1;
            m_CurPageIndex = (_targetIndex < 4 ? _targetIndex : m_CurPageIndex);

            SwitchToTargetPage(m_CurPageIndex);
        }

        if (InputManager.GetButtonDown("DetailPanel"))
        {
            ToggleDetailPanel();
        }


        // Start closes the panel only when no dialog is open, so the button is left to the dialog.
        if (!DialogManager.IsInDialog && InputManager.GetButtonDown("Start"))       //start按钮
            LootManager.LootMngIns.LootInfoMng.EUnlockPanel.CloseUnlockPanel();
    }

    /// <summary>
    /// Flips the remembered visibility; the same flag decides visibility on the next controller
    /// hover in OnPEnter.
    /// </summary>
    protected void ToggleDetailPanel()
    {
        _showDetailPanel = !_showDetailPanel;

        EDetailPanel.gameObject.SetActive(_showDetailPanel);
    }

    protected void ToggleDetailPanel(bool toggle)
    {
        _showDetailPanel = toggle;

        EDetailPanel.gameObject.SetActive(_showDetailPanel);
    }

    void IUIModuleSwitcher.OnEnterThisModule()
    {
        // Subscribed on enter and removed on leave; the two must stay paired or InputCheck would
        // run more than once per ModuleAction or keep running after leaving.
        UIManager.UIMInstance.ModuleAction += InputCheck;

        switch (InputManager.Ins.InputEquipmentType)
        {
            case TypeOfInputEquipment.KeyboardAndMouse:
                ChangeToKeyboradNMouseMode(true);

                break;

            case TypeOfInputEquipment.Controller:
                ChangeToControllerMode(true);


                break;
        }
    }

    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        UIManager.UIMInstance.ModuleAction -= InputCheck;

        // Clears the event-system selection so no box keeps controller focus after the module is
        // left.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);

        VirtualCursorManager.ToggleCursorVisible(true);
    }

    string IUIModuleSwitcher.GetName()
    {
        return gameObject.name;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        ChangeToControllerMode(activeModule);
    }

    protected void ChangeToControllerMode(bool activeModule)
    {
        ToggleControllerTips(true);
        ToggleKnMTips(false);

        VirtualCursorManager.ToggleCursorVisible(false);

        if (!activeModule)
            return;


        // The previously selected CustomButton is explicitly deselected with pointer data for ID
        // -1 before focus moves, so it drops its highlighted state.
        if (TotalMMManager.WorkingEventSystem.currentSelectedGameObject)
        {
            var _customBtn = TotalMMManager.WorkingEventSystem.currentSelectedGameObject.GetComponent<CustomButton>();

            if (_customBtn)
                _customBtn.OnDeselect(StandardInputModule.GetPointerEventData(-1));
        }

        if (m_SpawnedItemList.Count != 0)
        {
            // Focus returns to the last hovered or selected box if there is one, otherwise to the
            // first box.
            if (_curSelectBox)
            {
                _curSelectBox.Select();
            }
            else
                m_SpawnedItemList[0].Select();
        }



    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        // Always passes true; the protected overload does not read the flag either way.
        ChangeToKeyboradNMouseMode(true);
    }

    protected void ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ToggleControllerTips(false);
        ToggleKnMTips(true);

        // Sends a pointer exit to the remembered box so its hover state and detail panel close
        // when a controller hands over to the mouse.
        if (_curSelectBox)
        {
            _curSelectBox.OnPointerExit(StandardInputModule.GetPointerEventData(-1));
        }

        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);

        VirtualCursorManager.ToggleCursorVisible(true);
    }

    protected void ToggleControllerTips(bool toggle)
    {
        var _count = ControllerTipsList.Length;

        for (int i = 0; i < _count; i++)
        {
            ControllerTipsList[i].SetActive(toggle);
        }
    }

    protected void ToggleKnMTips(bool toggle)
    {
        var _count = KnMTipsGroup.Length;

        for (int i = 0; i < _count; i++)
        {
            KnMTipsGroup[i].SetActive(toggle);
        }
    }
    #endregion



}
