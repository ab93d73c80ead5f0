/*
 * Runs the machine lab's equipped-gear page: five equipped slots (armor, core, engine and two
 * weapons) and a pooled, scrollable inventory of stored gear. Selecting a slot docks the inventory
 * list beside it and filters it to that slot's type. Selecting an inventory box previews the
 * expected weight and payload and fills two detail panels for comparison. Equip, unload and
 * hold-to-decompose run through key handlers that OnEnterThisModule adds to UIManager's
 * ModuleAction. OnEquipComplete and OnUnloadComplete then refresh the slots, the inventory and the
 * focus. Stored gear is tracked in parallel lists and dictionaries that StoreTheEquipment fills
 * and the Remove methods empty. InitPanel must run before any slot field is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;


/// <summary>
/// Besides the UI, the class saves and restores inventory state through IMidwaySaveable, using the
/// nested EquippedGearSaveData.
/// </summary>
public class EquippedGearPanel : MonoBehaviour, IUIModuleSwitcher, IMidwaySaveable
{
    [Tooltip("已装备区 面板")]
    public GameObject CurEquippedGearPanel;
    [Tooltip("所有已装备框父节点")]
    public Transform EquippedEBoxParent;
    /// <summary>
    /// Filled by InitPanel from the children of EquippedEBoxParent. The slot fields below are taken
    /// from it by position: 0 armor, 1 core, 2 engine, 3 weapon 1, 4 weapon 2.
    /// </summary>
    [HideInInspector] public List<EquippedGearBox> EquippedEBoxList = new List<EquippedGearBox>();
    [Tooltip("当前装甲框体")]
    public EquippedGearBox EquippedArBox;
    [Tooltip("当前核心框体")]
    public EquippedGearBox EquippedCoreBox;
    [Tooltip("当前引擎框体")]
    public EquippedGearBox EquippedEngBox;
    [Tooltip("当前武器框体1")]
    public EquippedGearBox EquippedWpBox01;
    [Tooltip("当前武器框体2")]
    public EquippedGearBox EquippedWpBox02;
    [Tooltip("")]
    public CustomButton Btn_ShieldAct;
    /// <summary>
    /// Either 1 or 2: which weapon slot the equipped detail panel is describing. It is set by
    /// OnSelectEleOfInventory, OnSelectEquippedEBox and SwitchEquippedDetailByWeaponIndex, and read
    /// by the switch key to flip to the other slot.
    /// </summary>
    protected int m_CurEquippedWpDetailBoxIndex = 1;
    public int CurEquippedWpDetailBoxIndex {
        get{ return m_CurEquippedWpDetailBoxIndex; }
    }
    [Tooltip("当前已回收装备框名称")]
    public Text CurRecycleBoxName;
    [Tooltip("库存栏独立父节点")]
    public Transform InventoryIndieParent;
    [Tooltip("物品栏左边点位 Y轴")]
    public float InventoryLeftPos_Y = 54;
    [Tooltip("物品栏右边点位 Y轴")]
    public float InventoryRightPos_Y = 54;
    [Tooltip("库存栏ScrollRect")]
    public ScrollRect InventoryScrollRect;
    protected InventoryPanel m_InventPanel;
    [Tooltip("内容上滚按钮")] public EventSingleButton UpScrollButton;
    [Tooltip("内容下滚按钮")] public EventSingleButton DownScrollButton;
    /// <summary>
    /// Measured in screen heights per second. ScrollInventoryPanel converts it into normalized
    /// scroll units by dividing by the content height.
    /// </summary>
    protected float InventoryScrollSpd = 10f; //in screen height
    [Tooltip("左滚动条点位")]
    public Transform LeftScrollPos;
    [Tooltip("右滚动条点位")]
    public Transform RightScrollPos;

    protected List<EquipmentSelectBoxUI> AllContainerList = new List<EquipmentSelectBoxUI>();
    /// <summary>
    /// Holds every spawned inventory box of every type, including boxes hidden by the current type
    /// filter. StoreTheEquipment adds to it; RemoveEBoxFromInventory and RemoveEquipmentInStore
    /// take from it.
    /// </summary>
    [HideInInspector] public List<EquipmentSelectBoxUI> CurContainerList = new List<EquipmentSelectBoxUI>(); //for reference
    /// <summary>
    /// Rebuilt on each ShowInventoryEleByEType call. It holds the boxes that have equipment and
    /// match UIEType, and only these are activated.
    /// </summary>
    [HideInInspector] public List<EquipmentSelectBoxUI> PickedESelectBoxList = new List<EquipmentSelectBoxUI>();
    [HideInInspector] public int MaxContainerListNum = 20;
    /// <summary>
    /// When an ID is added twice, the first box is kept, because AddElemToInventoryUIDict skips
    /// keys that are already present.
    /// </summary>
    [HideInInspector] public Dictionary<int, EquipmentSelectBoxUI> InventoryEBoxDict = new Dictionary<int, EquipmentSelectBoxUI>();  //当前界面可供选择的装备ID对应装备框
    /// <summary>
    /// The list, the ID list and the dictionary below describe the same stored gear.
    /// StoreTheEquipment adds to all three together, and RemoveGearFromInventory removes from all
    /// three.
    /// </summary>
    protected List<Equipment> m_StoredEquipmentList = new List<Equipment>();    //储存所有在储物区的装备
    protected List<int> m_StoredEIDList = new List<int>();
    protected Dictionary<int, Equipment> m_StoredEquipmentDict = new Dictionary<int, Equipment>();
    public Dictionary<int, WeaponDataForUI> WeaponUIDataDic = new Dictionary<int, WeaponDataForUI>();
    public Dictionary<int, ArmorDataForUI> ArmorUIDataDic = new Dictionary<int, ArmorDataForUI>();
    public Dictionary<int, EngineDataForUI> EngineUIDataDic = new Dictionary<int, EngineDataForUI>();
    public Dictionary<int, CoreDataForUI> CoreUIDataDic = new Dictionary<int, CoreDataForUI>();
    /// <summary>
    /// Holds every piece of equipment ever passed to AddToEDic, equipped gear included. Entries
    /// leave only through RemoveFromDic, ConfirmToDestroyE or ResetInventoryToOrigin.
    /// </summary>
    public Dictionary<int, Equipment> AllEverSpawnedEDict = new Dictionary<int, Equipment>();
    /// <summary>
    /// Sets how long the destroy key must be held. With 2.5 seconds, each frame adds 0.4 ×
    /// deltaTime to the progress, which reaches 1 after about 2.5 seconds of holding.
    /// </summary>
    [Tooltip("分解装备所需按住按键时间")] public float DecomposeHoldKeyTime = 2.5f;
    /// <summary>
    /// These three flags gate the decompose, unload and equip keys. Selecting an inventory box
    /// enables equip and decompose. Selecting a slot enables unload. Losing focus, or starting an
    /// action, clears all three.
    /// </summary>
    protected bool m_CanDecomposeFlag;
    protected bool m_CanUnloadFlag;
    protected bool m_CanEquipFlag;
    /// <summary>
    /// Sets whether detail panels open automatically on selection. InitPanel turns it off for
    /// controllers, and ToggleEquipDetailPanel flips it.
    /// </summary>
    protected bool m_ShowEquipDetailPanel = true;
    [Tooltip("物品栏装备的详细信息面板")]
    public EquipmentDetailPanel InventoryDetailPanel;
    [Tooltip("已装备的装备详细信息面板")]
    public EquipmentDetailPanel EquippedGearDetailPanel;
    [Tooltip("装备详细框体Y轴固定位置")] public float EDetailPanelLocPos_Y = 40;
    [Tooltip("悬浮窗口距离其基础点位框体水平距离")]
    public float FloatPanelDeltaDis_H = 56;
    /// <summary>
    /// Stays set after OnLostFocusOnEquippedBox. EquipAction and OnEquipComplete rely on it to know
    /// which slot to fill and to refocus afterwards.
    /// </summary>
    protected EquippedGearBox m_CurSelectedEquippedBox; //当前已装备框
    public EquippedGearBox CurSelectedEquippedBox {
        get{ return m_CurSelectedEquippedBox; }
        set{ m_CurSelectedEquippedBox = value; }
    }
    [HideInInspector] public EquipmentSelectBoxUI CurSelectedInvenBox;  //当前已选中的获取品框
    /// <summary>
    /// Copied from CurSelectedInvenBox when EquipAction starts. OnEquipComplete uses this copy to
    /// remove the equipped item's box, because the live selection is cleared in between.
    /// </summary>
    [HideInInspector] public EquipmentSelectBoxUI RecordedSelectedEBox;
    [HideInInspector] public Equipment CurSelectInventoryEq;  //当前已选中的获取装备
    [HideInInspector] public CustomButton LastSelectedEBUI;  //最后一次确定ui装备按钮
    protected Equipment m_ConfirmedEToEquip;
    [HideInInspector] public Equipment CurSelectedEquippedE;  //当前已装备选中装备
    [HideInInspector] public int CurSelectedInvenEID;  //当前物品栏选中装备ID
    [HideInInspector] public MachineLabUI.UIEquipmentType UIEType;

    /// <summary>
    /// Rebuilt by OrderSort: the active boxes that hold equipment, in ascending EID order.
    /// UpdateInventoryNav and DelyToTryToSelectSameIndex index into it by grid position.
    /// </summary>
    List<EquipmentSelectBoxUI> _tempSortedList = new List<EquipmentSelectBoxUI>();
    List<EquipmentSelectBoxUI> _noneEBoxList = new List<EquipmentSelectBoxUI>();
    [Tooltip("当前装备列表能容纳的上限数")] public int ContainerCurLimNum;
    [Tooltip("ContainerList父节点")] public Transform ContainerParent;
    [Tooltip("Despawned装备框父节点")] public Transform DespawnedEBoxTrans;

    #region 音频
    [Tooltip("分解装备按住时音效")] public GameObject DecomposeGearHoldSFXPre;
    protected SoundEffectObj DecomposeHoldSFX;
    [Tooltip("分解装备完成时音效")] public GameObject DecomposeGearCompSFXPre;
    #endregion
    #region 动画
    [Tooltip("销毁时生成的特效")] public EffectAnimObj DestroyEffectPre;
    #endregion

    [Tooltip("储存区的装备框Prefab")] public GameObject ESelectBoxUIPre;
    /// <summary>
    /// Decompose progress from 0 to 1. HoldKeyToDestroyGear advances it each frame the key is held;
    /// StopHoldingKeyToDestroyGear resets it.
    /// </summary>
    protected float m_CurDecomposeProgress;
    /// <summary>
    /// Records the weapon slot (1 or 2) that EquipAction aimed at, so OnEquipComplete can fill the
    /// same slot. Other gear types leave it unchanged.
    /// </summary>
    [HideInInspector] public int SelectedWSort;

    public EquippedGearPanel()
    {}
    public virtual void ResetMidway(MMMobile.SaveDataContainer _container)
    {
    }
    /// <summary>
    /// Restores a saved inventory. The first loop regenerates each saved gear ID that is not stored
    /// yet, adds it back through MachineLabUI with its saved new-mark, bans that ID from loot drops
    /// and hides the scene object. The second loop writes saved structure values back into armor
    /// found among the current boxes.
    /// </summary>
    public virtual void RedoMidway(MMMobile.SaveDataContainer _container)
    {
        EquippedGearSaveData _gearData = _container.Unbox<EquippedGearSaveData>();
        foreach(var pair in _gearData.GearIdToIsOnNewMark)
        {
            // Skipping IDs already in storage keeps a repeated restore from adding the same gear
            // twice.
            if (!m_StoredEIDList.Contains(pair.Key))
            {
                Equipment e = MainLevelScene.Instance.GenerateEquipmentByID(pair.Key);
                if (e != null )
                {
                    MachineLabUI.Instance.AddRecycledEquipment(e, pair.Value);
                    LootManager.LootMngIns.BanGearDropPermission(pair.Key);
                    e.BeHidden(3);
                }
            }
        }
        foreach(var pair in _gearData.ArmorIdToStruct)
        {
            // Finds the inventory box with the saved ID. The cast yields null when its equipment
            // is not armor, and then nothing is written.
            BasicArmor _armor = (CurContainerList.Find(n => n.EID == pair.Key).StoredEquipment as BasicArmor);
            if (_armor != null)
                _armor.currentStructV = pair.Value;
        }
    }
    public virtual MMMobile.SaveDataContainer ExtractMidway()
    {
        // Takes a snapshot of the current boxes through the EquippedGearSaveData constructor.
        return new MMMobile.SaveDataContainer(new EquippedGearSaveData(this));
    }
    /// <summary>
    /// Clears both detail panels and sets the info label. Subscribing to OnLangChangeEvent keeps
    /// the label in step with later language switches.
    /// </summary>
    void Start()
    {
        InventoryDetailPanel.CleanDetailPanel();
        EquippedGearDetailPanel.CleanDetailPanel();
        OnLangChange();
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
    }
    protected void OnLangChange()
    {
        Lab_InforPanel.text = UITextManager.DetailInfor;
    }
    /// <summary>
    /// Equips only when the lab is in Normal mode, actions are allowed, and an inventory box
    /// holding equipment has been selected (that selection is what sets m_CanEquipFlag).
    /// </summary>
    protected void EquipKeyFunc()
    {
        if (MachineLabUI.Instance.MLabMode != MachineLabUI.ModeOfMLab.Normal) return;
        if (!MachineLabUI.Instance.CanAct) return;
        if (!m_CanEquipFlag) return;
        if (CurSelectInventoryEq == null) return;
        EquipAction();
    }
    /// <summary>
    /// Same gating as EquipKeyFunc, but requires a selected slot. m_CanUnloadFlag is cleared for
    /// empty slots and slots holding origin gear.
    /// </summary>
    protected void UnloadKeyFunc()
    {
        if (MachineLabUI.Instance.MLabMode != MachineLabUI.ModeOfMLab.Normal) return;
        if (!MachineLabUI.Instance.CanAct) return;
        if (!m_CanUnloadFlag) return;
        if (m_CurSelectedEquippedBox == null) return;
        UnloadEquipment();
    }
    /// <summary>
    /// Scratch value shared by both scroll methods: the scroll speed in normalized units per
    /// second.
    /// </summary>
    float newSpd;
    public void ScrollInventoryPanel(int towardIndex)
    {
        ScrollInventoryPanel(towardIndex, 1f);
    }
    /// <summary>
    /// Scrolls continuously while a button is held or an axis is pushed. It uses unscaled delta
    /// time, so it still moves when Time.timeScale is 0.
    /// </summary>
    public void ScrollInventoryPanel(int towardIndex, float cusSpdParam)
    {
        if (!InventoryScrollRect.gameObject.activeSelf) return;
        //+ - 1
        towardIndex = (towardIndex == 1) ? 1 : -1;
        float oriPos = InventoryScrollRect.verticalNormalizedPosition;
        // Worked example: speed 10, screen height 1080, parameter 0.4 and content height 4320 give
        // 10 × 1080 × 0.4 / 4320 = 1.0 normalized units per second. A 0.016-second frame then
        // moves the view by 0.016.
        newSpd = InventoryScrollSpd * Screen.height * cusSpdParam / InventoryScrollRect.content.rect.height;
        InventoryScrollRect.verticalNormalizedPosition += newSpd * towardIndex * Time.unscaledDeltaTime;
    }
    /// <summary>
    /// Single-click version. It scales by Time.fixedDeltaTime instead of frame time, so every click
    /// moves the same step. At the 1.0 speed from the example above and a 0.02 fixed step, one
    /// click moves 0.02.
    /// </summary>
    protected void ScrollInventoryPanelByBtn(int towardIndex, float cusSpdParam)
    {
        if (!InventoryScrollRect.gameObject.activeSelf) return;
        //+ - 1
        towardIndex = (towardIndex == 1) ? 1 : -1;
        float oriPos = InventoryScrollRect.verticalNormalizedPosition;
        newSpd = InventoryScrollSpd * Screen.height * cusSpdParam / InventoryScrollRect.content.rect.height;
        InventoryScrollRect.verticalNormalizedPosition += newSpd * towardIndex * Time.fixedDeltaTime;
    }
    protected void ScrollInventoryPanelByBtn(int towardIndex)
    {
        ScrollInventoryPanelByBtn(towardIndex, 1f);
    }
    /// <summary>
    /// Scrolls both detail panels together. It does nothing unless an equip or unload action is
    /// currently available, that is, unless a box has focus.
    /// </summary>
    public void DetailPanelScrollKeepUp()
    {
        if (!MachineLabUI.Instance.CanAct) return;
        if (!m_CanEquipFlag && !m_CanUnloadFlag) return;
        InventoryDetailPanel.KeepScrollUp();
        EquippedGearDetailPanel.KeepScrollUp();
    }
    public void DetailPanelScrollKeepDown()
    {
        if (!MachineLabUI.Instance.CanAct) return;
        if (!m_CanEquipFlag && !m_CanUnloadFlag) return;
        InventoryDetailPanel.KeepScrollDown();
        EquippedGearDetailPanel.KeepScrollDown();
    }
    /// <summary>
    /// Flips the equipped detail view between weapon slots 1 and 2. It requires the switch tip to
    /// be visible, the Transform module to be active, a slot or inventory box to be selected, and
    /// the equip flag (an inventory box with equipment) to be set.
    /// </summary>
    public void SwitchWeaponDetailKeyFunc()
    {
        if (!MachineLabUI.Instance.KeyActionTipMng.SwitchWDetailKeyTip.gameObject.activeInHierarchy || MachineLabUI.Instance.CurMachineLabModule != MachineLabUI.ModuleOfMachineLab.Transform || (m_CurSelectedEquippedBox == null && CurSelectedInvenBox == null)) return;
        if (!m_CanEquipFlag) return;
        if (CurEquippedWpDetailBoxIndex == 1) SwitchEquippedDetailByWeaponIndex(2);
        else SwitchEquippedDetailByWeaponIndex(1);
    }
    /// <summary>
    /// Sets up the panel and binds the slot fields. Call it before any method that touches
    /// EquippedArBox and the other slot fields.
    /// </summary>
    public void InitPanel()
    {
        m_InventPanel = InventoryScrollRect.GetComponent<InventoryPanel>();
        // Controllers start with automatic detail panels off. Keyboard and mouse start with them
        // on.
        m_ShowEquipDetailPanel = InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller ? false : true;
        EquippedEBoxList.Clear();
        for (int i = 0; i < EquippedEBoxParent.childCount; i++)
        {
            EquippedEBoxList.Add(EquippedEBoxParent.GetChild(i).GetComponent<EquippedGearBox>());
        }
        // The slot fields come from child order under EquippedEBoxParent. Reordering those
        // children in the scene reassigns the slots, and fewer than five children makes these
        // lines throw.
        EquippedArBox = EquippedEBoxList[0];
        EquippedCoreBox = EquippedEBoxList[1];
        EquippedEngBox = EquippedEBoxList[2];
        EquippedWpBox01 = EquippedEBoxList[3];
        EquippedWpBox02 = EquippedEBoxList[4];
        CurContainerList.Clear();
        if (UpScrollButton)
        {
            // A click moves one fixed step through the ByBtn variant. Once the 0.02-second hold
            // threshold passes, holding scrolls every frame through the delta-time variant.
            UpScrollButton.HoldTriggerTime = 0.02f;
            UpScrollButton.OnClickEvent += () => { ScrollInventoryPanelByBtn(1, 0.4f); };
            UpScrollButton.OnHoldClickEvent += () => { ScrollInventoryPanel(1, 0.4f); };
        }
        if (DownScrollButton)
        {
            DownScrollButton.HoldTriggerTime = 0.02f;
            DownScrollButton.OnClickEvent += () => { ScrollInventoryPanelByBtn(-1, 0.4f); };
            DownScrollButton.OnHoldClickEvent += () => { ScrollInventoryPanel(-1, 0.4f); };
        }
        m_InventPanel = InventoryScrollRect.GetComponent<InventoryPanel>();
        CancelAllEquippedEBoxStayState();
        // Pointing at the shield button hides both detail panels.
        Btn_ShieldAct.OnPointerEnterEvent_Confirm += () => {
            InventoryDetailPanel.gameObject.SetActive(false);
            EquippedGearDetailPanel.gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// Copies the player's current gear into the five slots and registers each piece with
    /// AddToEDic. Weapons and the core may be absent and then clear their slots. Armor and engine
    /// are read without a null check, so the player must have both.
    /// </summary>
    public void GetCurrentAllEData()
    {
        if (MainLevelScene.PlayerSc.Weapon01)
        {
            AddToEDic(MainLevelScene.PlayerSc.Weapon01.GetComponent<Equipment>());
            EquippedWpBox01.AssignEquipment(MainLevelScene.PlayerSc.Weapon01.GetComponent<Equipment>());
        }
        else EquippedWpBox01.ClearProperty();
        if (MainLevelScene.PlayerSc.Weapon02)
        {
            AddToEDic(MainLevelScene.PlayerSc.Weapon02.GetComponent<Equipment>());
            EquippedWpBox02.AssignEquipment(MainLevelScene.PlayerSc.Weapon02.GetComponent<Equipment>());
        }
        else EquippedWpBox02.ClearProperty();
        AddToEDic(MainLevelScene.PlayerSc.ArmorMode);
        EquippedArBox.AssignEquipment(MainLevelScene.PlayerSc.ArmorMode);
        AddToEDic(MainLevelScene.PlayerSc.EngineMode);
        EquippedEngBox.AssignEquipment(MainLevelScene.PlayerSc.EngineMode);
        if (MainLevelScene.PlayerSc.CoreMode)
        {
            AddToEDic(MainLevelScene.PlayerSc.CoreMode);
            EquippedCoreBox.AssignEquipment(MainLevelScene.PlayerSc.CoreMode);
        }
        else EquippedCoreBox.ClearProperty();
    }
    /// <summary>
    /// Registers equipment in the all-time and stored dictionaries and in the UI-data dictionary
    /// for its type. Existing entries for an ID are kept. PackageDataForUI is called first so the
    /// UI data read next is current.
    /// </summary>
    public void AddToEDic(Equipment e)
    {
        int id = e.EquipmentID;
        if (!AllEverSpawnedEDict.ContainsKey(id)) AllEverSpawnedEDict.Add(id, e);
        if (!m_StoredEquipmentDict.ContainsKey(id)) m_StoredEquipmentDict.Add(id, e);
        e.PackageDataForUI();
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                if (!WeaponUIDataDic.ContainsKey(id)) WeaponUIDataDic.Add(id, e.GetComponent<Weapon.BasicWeapon>().WDataForUI);
                break;
            case Equipment.EquipmentType.Armor:
                if (!ArmorUIDataDic.ContainsKey(id)) ArmorUIDataDic.Add(id, e.GetComponent<BasicArmor>().ADataForUI);
                break;
            case Equipment.EquipmentType.Engine:
                if (!EngineUIDataDic.ContainsKey(id)) EngineUIDataDic.Add(id, e.GetComponent<BasicEngine>().EDataForUI);
                break;
            case Equipment.EquipmentType.Core:
                if (!CoreUIDataDic.ContainsKey(id)) CoreUIDataDic.Add(id, e.GetComponent<BasicCore>().CDataForUI);
                break;
        }
    }
    /// <summary>
    /// Reverses AddToEDic for one ID. It does not touch m_StoredEquipmentList or m_StoredEIDList.
    /// </summary>
    protected void RemoveFromDic(Equipment e)
    {
        int id = e.EquipmentID;
        if (AllEverSpawnedEDict.ContainsKey(id)) AllEverSpawnedEDict.Remove(id);
        if (m_StoredEquipmentDict.ContainsKey(id)) m_StoredEquipmentDict.Remove(id);
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                if (WeaponUIDataDic.ContainsKey(id)) WeaponUIDataDic.Remove(id);
                break;
            case Equipment.EquipmentType.Armor:
                if (ArmorUIDataDic.ContainsKey(id)) ArmorUIDataDic.Remove(id);
                break;
            case Equipment.EquipmentType.Engine:
                if (EngineUIDataDic.ContainsKey(id)) EngineUIDataDic.Remove(id);
                break;
            case Equipment.EquipmentType.Core:
                if (CoreUIDataDic.ContainsKey(id)) CoreUIDataDic.Remove(id);
                break;
        }
    }
    /// <summary>
    /// A duplicate EID keeps the box that was registered first.
    /// </summary>
    private void AddElemToInventoryUIDict(int EID, EquipmentSelectBoxUI box)
    {
        if (!InventoryEBoxDict.ContainsKey(EID)) InventoryEBoxDict.Add(EID, box);
    }
    private void RemoveElemFromInventUIDict(int EID)
    {
        if (InventoryEBoxDict.ContainsKey(EID)) InventoryEBoxDict.Remove(EID);
    }
    /// <summary>
    /// Puts the active boxes that hold equipment first, in ascending EID order, followed by active
    /// empty boxes. Example: active boxes with EIDs 30 and 12 plus one empty box get orders 12→0,
    /// 30→1, empty→2. Inactive boxes are left alone. Navigation is then rebuilt because neighbours
    /// change.
    /// </summary>
    public void OrderSort()
    {
        _tempSortedList.Clear();
        _noneEBoxList.Clear();
        for (int i = 0; i < CurContainerList.Count; i++)
        {
            if (CurContainerList[i].IsActived && CurContainerList[i].StoredEquipment != null)
                _tempSortedList.Add(CurContainerList[i]);
            else if (CurContainerList[i].IsActived && CurContainerList[i].StoredEquipment == null)
            {
                _noneEBoxList.Add(CurContainerList[i]);
            }
        }
        if (_tempSortedList.Count > 0)
        {
            _tempSortedList = _tempSortedList.OrderBy(a => a.EID).ToList();
            for (int i = 0; i < _tempSortedList.Count; i++)
                _tempSortedList[i].ChangeChildSort(i);
        }
        for (int i = 0; i < _noneEBoxList.Count; i++)
            _noneEBoxList[i].ChangeChildSort(_tempSortedList.Count + i);
        UpdateInventoryNav();
    }
    /// <summary>
    /// Acts only on boxes the UI pool reports as spawned, so a repeated call for the same box
    /// returns early. It clears the box's state and hover/chosen looks, returns it to the pool,
    /// parks it under DespawnedEBoxTrans and drops it from the list and dictionary. The equipment's
    /// stored-data entries stay; RemoveGearFromInventory handles those.
    /// </summary>
    public void RemoveEBoxFromInventory(EquipmentSelectBoxUI theBox)
    {
        if (theBox == null) return;
        if (!MainLevelScene.Instance.UIPool.IsSpawned(theBox.transform)) return;
        RemoveElemFromInventUIDict(theBox.EID);
        theBox.ClearStoredE();
        theBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        theBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
        MainLevelScene.Instance.UIPool.Despawn(theBox.transform);
        theBox.transform.SetParent(DespawnedEBoxTrans, false);
        theBox.transform.localPosition = Vector3.zero;
        CurContainerList.Remove(theBox);
        InventoryDetailPanel.CleanDetailPanel();
        MachineLabUI.ClosePayloadChanger();
    }
    /// <summary>
    /// Maps the gear type to the UI filter and the matching inventory title, then reapplies the
    /// filter. Any type outside the four cases keeps the previous filter and title.
    /// </summary>
    protected void SelectInventoryClass(Equipment.EquipmentType EType)
    {
        switch (EType)
        {
            case Equipment.EquipmentType.Armor:
                UIEType = MachineLabUI.UIEquipmentType.Armor;
                CurRecycleBoxName.text = UITextManager.ArmorBox;
                break;
            case Equipment.EquipmentType.Core:
                UIEType = MachineLabUI.UIEquipmentType.Core;
                CurRecycleBoxName.text = UITextManager.CoreBox;
                break;
            case Equipment.EquipmentType.Engine:
                UIEType = MachineLabUI.UIEquipmentType.Engine;
                CurRecycleBoxName.text = UITextManager.EngineBox;
                break;
            case Equipment.EquipmentType.Weapon:
                UIEType = MachineLabUI.UIEquipmentType.Weapon;
                CurRecycleBoxName.text = UITextManager.WeaponBox;
                break;
        }
        ShowInventoryEleByEType();
    }
    /// <summary>
    /// Activates only the boxes that hold equipment of the current UIEType and deactivates the
    /// rest. With UIEType All nothing matches, so every box is hidden. Afterwards the order is
    /// re-sorted and the scroll view is reset to the top.
    /// </summary>
    protected void ShowInventoryEleByEType()
    {
        PickedESelectBoxList.Clear();
        for (int i = 0; i < CurContainerList.Count; i++)
        {
            if (CurContainerList[i].StoredEquipment != null && UIEType != MachineLabUI.UIEquipmentType.All && CurContainerList[i].EType == UIEType)
            {
                PickedESelectBoxList.Add(CurContainerList[i]);
            }
        }
        for (int i = 0; i < CurContainerList.Count; i++)
        {
            if (PickedESelectBoxList.Contains(CurContainerList[i]))
            {
                CurContainerList[i].ActiveBox(true);
            }
            else
            {
                CurContainerList[i].ActiveBox(false);
            }
        }
        OrderSort();
        if (CurEquippedGearPanel.activeInHierarchy)
        {
            // The coroutine needs an active object, so the reset is skipped when the panel is
            // hidden.
            StartCoroutine(DelayAdjustScrollRectView());
        }
    }
    IEnumerator DelayAdjustScrollRectView()
    {
        // Waits one frame so the reset applies after this frame's activation and sorting changes.
        yield return null;
        // (0, 1) is the left edge and the top of the content.
        InventoryScrollRect.normalizedPosition = new Vector2(0f, 1f);
    }
    protected EquipmentSelectBoxUI m_CurPEnterBoxInInve;
    /// <summary>
    /// Remembers the inventory box currently under the pointer.
    /// </summary>
    public void MarkCurPEnterEquipmentInList(EquipmentSelectBoxUI pEnteredBox)
    {
        m_CurPEnterBoxInInve = pEnteredBox;
    }
    public void RemoveCurPEnterEquipmentInList(EquipmentSelectBoxUI pEnteredBox)
    {
        // Clears only when the exiting box is the remembered one. An exit from an older box that
        // arrives after a newer enter therefore keeps the newer box.
        if(pEnteredBox == m_CurPEnterBoxInInve) m_CurPEnterBoxInInve = null;
    }
    /// <summary>
    /// Kept between calls: SwitchEquippedDetailByWeaponIndex reuses m_expectMaxPayload when it
    /// recomputes the payload preview for the other weapon slot.
    /// </summary>
    float m_expectWeight;
    float m_expectMaxPayload;
    /// <summary>
    /// Handles selection of an inventory box. It records the selection, enables equip and
    /// decompose, previews weight and payload as if the item replaced the slot's gear, clears
    /// new-marks, and fills the inventory and equipped detail panels for comparison.
    /// </summary>
    public void OnSelectEleOfInventory(EquipmentSelectBoxUI selectedEBox, bool autoShowDetail)
    {
        // Returns before anything changes when the lab blocks actions or sub-page input.
        if (!MachineLabUI.Instance.CanAct || !MachineLabUI.Instance.CanSubPageUIWork) return;
        MachineLabUI.Instance.ScanInfoManager.ClosePropertyPanel();
        // An empty box clears the inventory detail panel and the payload preview.
        if (selectedEBox.StoredEquipment == null)
        {
            InventoryDetailPanel.CleanDetailPanel();
            MachineLabUI.ClosePayloadChanger();
            CurSelectedEquippedE = null;
        }
        else
        {
            CurSelectedInvenBox = selectedEBox;
            CurSelectedInvenEID = selectedEBox.EID;
            CurSelectInventoryEq = selectedEBox.StoredEquipment;
            m_CanEquipFlag = true;
            m_CanDecomposeFlag = true;
            m_CanUnloadFlag = false;
            switch(MachineLabUI.Instance.MLabMode)
            {
                case MachineLabUI.ModeOfMLab.Normal:
                    InventoryDetailPanel.SwitchKeyTipToInventoryMode();
                    break;
                case MachineLabUI.ModeOfMLab.ScanInfo:
                    InventoryDetailPanel.CloseKeyTipGroup();
                    break;
            }
            // s_EID becomes the ID of the gear in the matching slot, or 0 when that slot is empty.
            // The shield values are used only for armor.
            int s_EID = 0, s_expectMaxShiledNum = 0, s_expectShieldNum = 0, s_deltaShieldNum = 0;
            // The payload defaults to the current maximum. Only engines change it, since only they
            // carry a new maximum.
            m_expectMaxPayload = MainLevelScene.PlayerSc.CurMaxCarryWeight;
            switch (selectedEBox.EType)
            {
                case MachineLabUI.UIEquipmentType.Weapon:
                    MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(true);
                    // The preview targets weapon slot 1 only when slot 1 is the selected slot.
                    // Anything else, including no selected slot, targets slot 2.
                    if (m_CurSelectedEquippedBox == EquippedWpBox01)
                    {
                        s_EID = EquippedWpBox01.EID;
                        EquippedWpBox01.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);
                        m_CurEquippedWpDetailBoxIndex = 1;
                        // Expected weight is total minus the slot's gear plus the new item.
                        // Example: total 100, slot weapon 10, new weapon 15 gives 105. An empty
                        // slot subtracts 0.
                        m_expectWeight = (MainLevelScene.PlayerSc.TotalMass - (EquippedWpBox01.RelativeE ? EquippedWpBox01.RelativeE.Mass : 0)) + selectedEBox.StoredEquipment.Mass;
                    }
                    else
                    {
                        s_EID = EquippedWpBox02.EID;
                        EquippedWpBox02.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);
                        m_CurEquippedWpDetailBoxIndex = 2;
                        m_expectWeight = (MainLevelScene.PlayerSc.TotalMass - (EquippedWpBox02.RelativeE ? EquippedWpBox02.RelativeE.Mass : 0)) + selectedEBox.StoredEquipment.Mass;
                    }
                    EquippedGearDetailPanel.ShowEqDetailInfo(s_EID, Equipment.EquipmentType.Weapon);
                    EquippedArBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
                    EquippedEngBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
                    EquippedCoreBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
                    // The unseen-weapon counter is shared by both weapon slots. Both keep their
                    // new-mark until the counter reaches 0.
                    if (selectedEBox.NewItemMark.activeInHierarchy)
                    {
                        m_NewWeaponCount--;
                        selectedEBox.ToggleNewMark(false);
                        EquippedWpBox01.ToggleNewMark(m_NewWeaponCount == 0 ? false : true);
                        EquippedWpBox02.ToggleNewMark(m_NewWeaponCount == 0 ? false : true);
                    }
                    break;
                case MachineLabUI.UIEquipmentType.Armor:
                    MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
                    EquippedGearDetailPanel.ShowEqDetailInfo(EquippedArBox.EID, Equipment.EquipmentType.Armor);
                    EquippedArBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);
                    s_EID = EquippedArBox.EID;
                    // New armor sets a new expected shield maximum. The current shield is capped
                    // at it, and the lost shield's mass is subtracted. Example: total 100, old
                    // armor 20, new armor 25, shield 50, new maximum 30, 0.5 per shield gives
                    // delta -20 and 100 - 20 + 25 - 10 = 95. The armor slot is read without a null
                    // check.
                    s_expectMaxShiledNum = MainLevelScene.PlayerSc.CalculateExpectShieldNum((selectedEBox.StoredEquipment as BasicArmor).OriMaxShieldValue);
                    s_expectShieldNum = MainLevelScene.PlayerSc.ShieldValue > s_expectMaxShiledNum ? s_expectMaxShiledNum : MainLevelScene.PlayerSc.ShieldValue;
                    s_deltaShieldNum = s_expectShieldNum;
                    s_deltaShieldNum -= MainLevelScene.PlayerSc.ShieldValue;
                    m_expectWeight = (MainLevelScene.PlayerSc.TotalMass - EquippedArBox.RelativeE.Mass) + selectedEBox.StoredEquipment.Mass + s_deltaShieldNum * MainLevelScene.PlayerSc.PerShieldMass;
                    if (selectedEBox.NewItemMark.activeInHierarchy)
                    {
                        m_NewArmorCount--;
                        selectedEBox.ToggleNewMark(false);
                        EquippedArBox.ToggleNewMark(m_NewArmorCount == 0 ? false : true);
                    }
                    break;
                case MachineLabUI.UIEquipmentType.Engine:
                    MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
                    EquippedGearDetailPanel.ShowEqDetailInfo(EquippedEngBox.EID, Equipment.EquipmentType.Engine);
                    EquippedEngBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);
                    s_EID = EquippedEngBox.EID;
                    // The engine slot's gear is read without a null check. The new engine's carry
                    // limit becomes the previewed maximum payload.
                    m_expectWeight = (MainLevelScene.PlayerSc.TotalMass - EquippedEngBox.RelativeE.Mass) + selectedEBox.StoredEquipment.Mass;
                    m_expectMaxPayload = MainLevelScene.PlayerSc.CalculateExpectPayload((selectedEBox.StoredEquipment as BasicEngine).MaxCarryWeight);
                    if (selectedEBox.NewItemMark.activeInHierarchy)
                    {
                        m_NewEngineCount--;
                        selectedEBox.ToggleNewMark(false);
                        EquippedEngBox.ToggleNewMark(m_NewEngineCount == 0 ? false : true);
                    }
                    break;
                case MachineLabUI.UIEquipmentType.Core:
                    MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
                    EquippedGearDetailPanel.ShowEqDetailInfo(EquippedCoreBox.EID, Equipment.EquipmentType.Core);
                    EquippedCoreBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, true);
                    s_EID = EquippedCoreBox.EID;
                    // Unlike armor and engine, the core slot may be empty and then contributes 0
                    // mass.
                    m_expectWeight = (MainLevelScene.PlayerSc.TotalMass - (EquippedCoreBox.RelativeE ? EquippedCoreBox.RelativeE.Mass : 0)) + selectedEBox.StoredEquipment.Mass;
                    if (selectedEBox.NewItemMark.activeInHierarchy)
                    {
                        m_NewCoreCount--;
                        selectedEBox.ToggleNewMark(false);
                        EquippedCoreBox.ToggleNewMark(m_NewCoreCount == 0 ? false : true);
                    }
                    break;
            }
            // The payload preview is updated before the detail-panel decision, so it still shows
            // when the panels stay closed.
            MachineLabUI.PayloadChange(m_expectWeight, m_expectMaxPayload);
            if (m_ShowEquipDetailPanel || autoShowDetail)
            {
                InventoryDetailPanel.gameObject.SetActive(true);
                InventoryDetailPanel.ShowEqDetailInfo(CurSelectedInvenEID, selectedEBox.StoredEquipment.TypeOfEquipment);
                InventoryDetailPanel.ShowRecyclePrice(CurSelectedInvenEID);
                EquippedGearDetailPanel.gameObject.SetActive(true);
                EquippedGearDetailPanel.CloseKeyTipGroup();
            }
            else
            {
                // With automatic details off and none requested, the method stops here. Panel
                // placement and CurSelectedEquippedE are left untouched.
                return;
            }
            // Weapons place both panels to the left (1) and other types to the right (0). The
            // inventory panel sits beside the scroll list and the equipped panel sits beside the
            // inventory panel, so the two panels chain outward.
            switch (selectedEBox.EType)
            {
                case MachineLabUI.UIEquipmentType.Weapon:
                    SetDetailPanelPosBesideAnBox(InventoryDetailPanel.transform, InventoryScrollRect.transform, 1, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                    SetDetailPanelPosBesideAnBox(EquippedGearDetailPanel.transform, InventoryDetailPanel.transform, 1, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                    break;
                case MachineLabUI.UIEquipmentType.Armor:
                case MachineLabUI.UIEquipmentType.Engine:
                case MachineLabUI.UIEquipmentType.Core:
                    SetDetailPanelPosBesideAnBox(InventoryDetailPanel.transform, InventoryScrollRect.transform, 0, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                    SetDetailPanelPosBesideAnBox(EquippedGearDetailPanel.transform, InventoryDetailPanel.transform, 0, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                    break;
            }
            // When the slot holds gear, its recycle price is shown and the new item is compared
            // against it. When the slot is empty, an empty equipped view is shown and every
            // property of the new item is marked positive.
            if (s_EID != 0)
            {
                EquippedGearDetailPanel.ShowRecyclePrice(s_EID);
                InventoryDetailPanel.CompareProperty(s_EID, selectedEBox.StoredEquipment.TypeOfEquipment);
            }
            else
            {
                EquippedGearDetailPanel.ShowEqDetailInfo(0, selectedEBox.StoredEquipment.TypeOfEquipment);
                EquippedGearDetailPanel.ClearRecycleInfor();
                InventoryDetailPanel.ShowAllPositive(selectedEBox.StoredEquipment.TypeOfEquipment);
            }
            CurSelectedEquippedE = null;
        }
    }
    /// <summary>
    /// Clears only the inventory selection and its panel. Flags and slot state stay as they are.
    /// </summary>
    public void OnDeselectInventoryItem()
    {
        CurSelectedInvenBox = null;
        CurSelectedInvenEID = 0;
        CurSelectInventoryEq = null;
        InventoryDetailPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Drops all inventory focus. It also cancels any decompose hold in progress, so moving focus
    /// mid-hold resets the progress bar and stops the hold sound.
    /// </summary>
    public void OnLostFocusOnInventoryEle()
    {
        InventoryDetailPanel.gameObject.SetActive(false);
        EquippedGearDetailPanel.gameObject.SetActive(false);
        CurSelectedEquippedE = null;
        if (CurSelectedInvenBox != null)
        {
            CurSelectedInvenBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            CurSelectedInvenBox = null;
        }
        CurSelectedInvenEID = 0;
        CurSelectInventoryEq = null;
        m_CanUnloadFlag = false;
        m_CanEquipFlag = false;
        m_CanDecomposeFlag = false;
        StopHoldingKeyToDestroyGear();
        MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
    }
    /// <summary>
    /// Docks the inventory list beside a slot. The list is first moved under the independent parent
    /// so positioning starts from a neutral parent. It is then placed, reparented under the slot at
    /// sibling index 0, so it draws behind the slot's other children, and filtered to the slot's
    /// type.
    /// </summary>
    protected void ShowInventoryBesideEquippedBox(EquippedGearBox theBox)
    {
        m_CurSelectedEquippedBox = theBox;
        SetInventoryUnderIndieParent();
        InventoryScrollRect.gameObject.SetActive(true);
        switch (theBox.EType)
        {
            case Equipment.EquipmentType.Weapon:
                // For weapon slots the list goes to the right (0) with its scrollbar at the right
                // anchor. For the other slots it goes to the left. The one-unit nudge moves it
                // slightly toward the slot.
                SetDetailPanelPosBesideAnBox(InventoryScrollRect.transform, theBox.transform, 0, InventoryRightPos_Y);
                InventoryScrollRect.transform.localPosition -= new Vector3(1, 0, 0); //稍微修饰
                InventoryScrollRect.verticalScrollbar.transform.localPosition = RightScrollPos.localPosition;
                break;
            case Equipment.EquipmentType.Armor:
            case Equipment.EquipmentType.Core:
            case Equipment.EquipmentType.Engine:
                SetDetailPanelPosBesideAnBox(InventoryScrollRect.transform, theBox.transform, 1, InventoryLeftPos_Y);
                InventoryScrollRect.transform.localPosition += new Vector3(1, 0, 0); //稍微修饰
                InventoryScrollRect.verticalScrollbar.transform.localPosition = LeftScrollPos.localPosition;
                break;
        }
        // SetParent keeps the world position by default, so the placement just computed survives
        // the reparenting.
        InventoryScrollRect.transform.SetParent(theBox.transform);
        InventoryScrollRect.transform.SetSiblingIndex(0);
        SelectInventoryClass(theBox.EType);
    }
    public void SetInventoryUnderIndieParent()
    {
        InventoryScrollRect.transform.SetParent(InventoryIndieParent);
    }
    /// <summary>
    /// Handles selection of an equipped slot. Unload is enabled, but only as long as the slot holds
    /// gear that is not origin gear. CurSelectInventoryEq is cleared so the equip key does nothing
    /// until an inventory box is chosen.
    /// </summary>
    public void OnSelectEquippedEBox(EquippedGearBox theBox, bool autoShowDetailPanel)
    {
        ShowInventoryBesideEquippedBox(theBox);
        m_CanUnloadFlag = true; //设置解装备功能可用
        if (autoShowDetailPanel || m_ShowEquipDetailPanel)
        {
            // ShowEquipDetailPanel sets m_CanUnloadFlag to true again. The origin-gear check below
            // runs after it, so that check's false still wins.
            ShowEquipDetailPanel();
        }
        CurSelectInventoryEq = null;     //拿走选择装备
        if (m_CurSelectedEquippedBox.RelativeE)
        {
            CurSelectedEquippedE = m_CurSelectedEquippedBox.RelativeE;
            // Origin gear cannot be unloaded, so its key tips are hidden and unload stays off.
            if(GearData.IsOriginEquipment(m_CurSelectedEquippedBox.EID))
            {
                EquippedGearDetailPanel.CloseKeyTipGroup();
                m_CanUnloadFlag = false;
            }
            switch (m_CurSelectedEquippedBox.EType)
            {
                case Equipment.EquipmentType.Weapon:
                    if (m_CurSelectedEquippedBox == EquippedWpBox01)
                        m_CurEquippedWpDetailBoxIndex = 1;
                    else m_CurEquippedWpDetailBoxIndex = 2;
                    break;
                case Equipment.EquipmentType.Armor:
                case Equipment.EquipmentType.Core:
                case Equipment.EquipmentType.Engine:
                    MachineLabUI.Instance.KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
                    break;
            } 
        }
        else
        {
            CurSelectedEquippedE = null;
            EquippedGearDetailPanel.CloseKeyTipGroup(); //point out no equipment
        }
    }
    /// <summary>
    /// Opens the equipped detail panel for the selected slot and leaves only unload enabled. Weapon
    /// slots place it to the left (1), the other slots to the right (0), the opposite side from
    /// where ShowInventoryBesideEquippedBox puts the inventory list. Requires
    /// m_CurSelectedEquippedBox.
    /// </summary>
    public void ShowEquipDetailPanel()
    {
        MachineLabUI.Instance.ClosePropertyPanel();
        m_CanUnloadFlag = true;
        m_CanEquipFlag = false;
        m_CanDecomposeFlag = false;
        EquippedGearDetailPanel.gameObject.SetActive(true);
        switch(MachineLabUI.Instance.MLabMode)
        {
            case MachineLabUI.ModeOfMLab.Normal:
                EquippedGearDetailPanel.SwitchKeyTipToEquippedEMode();
                break;
            case MachineLabUI.ModeOfMLab.ScanInfo:
                EquippedGearDetailPanel.CloseKeyTipGroup();
                break;
        }
        switch (m_CurSelectedEquippedBox.EType)
        {
            case Equipment.EquipmentType.Weapon:
                SetDetailPanelPosBesideAnBox(EquippedGearDetailPanel.transform, m_CurSelectedEquippedBox.transform, 1, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                break;
            case Equipment.EquipmentType.Armor:
            case Equipment.EquipmentType.Core:
            case Equipment.EquipmentType.Engine:
                SetDetailPanelPosBesideAnBox(EquippedGearDetailPanel.transform, m_CurSelectedEquippedBox.transform, 0, EDetailPanelLocPos_Y, FloatPanelDeltaDis_H);
                break;
        }
        // An empty slot (EID 0) shows an empty detail view without a recycle price.
        if (m_CurSelectedEquippedBox.EID != 0)
        {
            EquippedGearDetailPanel.ShowEqDetailInfo(m_CurSelectedEquippedBox.EID, m_CurSelectedEquippedBox.EType);
            EquippedGearDetailPanel.ShowRecyclePrice(m_CurSelectedEquippedBox.EID);
        }
        else
        {
            EquippedGearDetailPanel.ShowEqDetailInfo(0, m_CurSelectedEquippedBox.EType);
            EquippedGearDetailPanel.ClearRecycleInfor();
        }
        InventoryDetailPanel.CleanDetailPanel();
        MachineLabUI.ClosePayloadChanger();
    }
    public void CloseEquipDetailPanle()
    {
        EquippedGearDetailPanel.gameObject.SetActive(false);
        InventoryDetailPanel.CleanDetailPanel();
        MachineLabUI.ClosePayloadChanger();
    }
    /// <summary>
    /// Turning details on redraws whichever selection exists. The inventory selection is redrawn
    /// after the slot view, so its comparison layout ends up shown. Turning details off hides both
    /// panels.
    /// </summary>
    public void ToggleEquipDetailPanel()
    {
        m_ShowEquipDetailPanel = !m_ShowEquipDetailPanel; 
        if (m_ShowEquipDetailPanel)
        {
            if (m_CurSelectedEquippedBox) ShowEquipDetailPanel();
            if (CurSelectedInvenBox) OnSelectEleOfInventory(CurSelectedInvenBox, false);
        }
        else
        {
            CloseEquipDetailPanle();
            InventoryDetailPanel.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Hides the inventory list and the equipped detail panel and clears all action flags.
    /// m_CurSelectedEquippedBox is left set on purpose.
    /// </summary>
    public void OnLostFocusOnEquippedBox()
    {
        if (CurSelectedInvenBox)  OnLostFocusOnInventoryEle();
        InventoryScrollRect.gameObject.SetActive(false);
        EquippedGearDetailPanel.gameObject.SetActive(false);
        CurSelectedEquippedE = null;
        m_CanUnloadFlag = false;
        m_CanEquipFlag = false;
        m_CanDecomposeFlag = false;
    }
    /// <summary>
    /// Places panelTrans beside baseBox. It resets to the parent origin, shifts in world x to the
    /// box's center, raises by baseYPos locally, then moves sideways by half of each width plus
    /// offsetX: right when towardIndex is 0, left otherwise. Example: box width 100, panel width
    /// 300, offset 56 gives 50 + 150 + 56 = 256.
    /// </summary>
    protected void SetDetailPanelPosBesideAnBox(Transform panelTrans, Transform baseBox, int towardIndex, float baseYPos, float offsetX = 0)
    {
        panelTrans.localPosition = Vector3.zero;
        float backOffDis = baseBox.position.x - panelTrans.position.x;
        panelTrans.position += new Vector3(backOffDis, 0, 0);

        panelTrans.localPosition += new Vector3(0, baseYPos, 0);

        float finalMoveXPos = Mathf.Abs(baseBox.GetComponent<RectTransform>().sizeDelta.x / 2) + Mathf.Abs(panelTrans.GetComponent<RectTransform>().sizeDelta.x / 2);
        finalMoveXPos += offsetX;
        Vector3 finalPos = Vector3.zero;
        if (towardIndex == 0)
        {
            finalPos += new Vector3(finalMoveXPos, 0, 0);
        }
        else finalPos -= new Vector3(finalMoveXPos, 0, 0);       
        panelTrans.localPosition += finalPos;
    }
    /// <summary>
    /// Shows one weapon slot's gear in the equipped detail panel and makes that slot current, so a
    /// following equip targets it. Any index other than 1 selects slot 2.
    /// </summary>
    protected void SwitchEquippedDetailByWeaponIndex(int weaponIndex)
    {
        if (!MachineLabUI.Instance.CanAct) return;
        if (MachineLabUI.Instance.CurMachineLabModule != MachineLabUI.ModuleOfMachineLab.Transform) return;
        // Proceeds when the panel already shows weapon info or when the panel is active. It
        // returns only when neither holds.
        if(EquippedGearDetailPanel.CurrentEInfoType != Equipment.EquipmentType.Weapon && !EquippedGearDetailPanel.gameObject.activeInHierarchy) return;
        int e_EID = EquippedWpBox01.EID;
        m_CurEquippedWpDetailBoxIndex = 1;
        if (weaponIndex != 1)
        {
            e_EID = EquippedWpBox02.EID;
            m_CurEquippedWpDetailBoxIndex = 2;
        }
        if (e_EID == 0)
        {
            EquippedGearDetailPanel.ShowEqDetailInfo(0, Equipment.EquipmentType.Weapon);
            EquippedGearDetailPanel.ClearRecycleInfor();
            // Empty slot: the previewed weight is the current total plus the selected item's mass.
            // The selected box must hold equipment.
            if (CurSelectedInvenBox)
                MachineLabUI.PayloadChange(MainLevelScene.PlayerSc.TotalMass + CurSelectedInvenBox.StoredEquipment.Mass, m_expectMaxPayload);
        }
        else
        {
            EquippedGearDetailPanel.ShowEqDetailInfo(e_EID, Equipment.EquipmentType.Weapon);
            EquippedGearDetailPanel.ShowRecyclePrice(e_EID);
            if (CurSelectedInvenBox)
            {
                InventoryDetailPanel.CompareProperty(e_EID, Equipment.EquipmentType.Weapon);
                // Filled slot: the previewed weight is total minus the slot gear's mass from
                // GearData plus the new item. The max payload from the last inventory selection is
                // reused.
                MachineLabUI.PayloadChange(MainLevelScene.PlayerSc.TotalMass - GearData.GetMass(e_EID) + CurSelectedInvenBox.StoredEquipment.Mass, m_expectMaxPayload);
            }
        }
        if (m_CurEquippedWpDetailBoxIndex == 1) m_CurSelectedEquippedBox = EquippedWpBox01;
        else m_CurSelectedEquippedBox = EquippedWpBox02;
    }
    /// <summary>
    /// Clears the hover look on all five slots.
    /// </summary>
    public void CancelAllEquippedEBoxStayState()
    {
        EquippedWpBox01.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        EquippedWpBox02.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        EquippedArBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        EquippedEngBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        EquippedCoreBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
    }
    /// <summary>
    /// Reapplies the type filter and sets the inventory title. The title set here matches the one
    /// SelectInventoryClass already wrote for the same type.
    /// </summary>
    public void UpdateInventoryPage(Equipment.EquipmentType eType)
    {
        string boxName = "";
        switch(eType)
        {
            case Equipment.EquipmentType.Armor:
                boxName = UITextManager.ArmorBox;
                break;
            case Equipment.EquipmentType.Core:
                boxName = UITextManager.CoreBox;
                break;
            case Equipment.EquipmentType.Engine:
                boxName = UITextManager.EngineBox;
                break;
            case Equipment.EquipmentType.Weapon:
                boxName = UITextManager.WeaponBox;
                break;
        }
        SelectInventoryClass(eType);
        CurRecycleBoxName.text = boxName;
    }
    /// <summary>
    /// Navigation is a struct, so each change is made on this copy and must be assigned back to the
    /// selectable to take effect.
    /// </summary>
    Navigation m_btnNav;
    /// <summary>
    /// Builds explicit controller navigation between the selected slot and the sorted inventory
    /// grid. The grid has two columns: even indices on the left, odd on the right. Down moves to
    /// i+2 and up to i-2. The link back to the slot depends on WireBoxIndex: for 4 or 5 it runs
    /// through the slot's Right and the left column's Left; for other values it runs through the
    /// slot's Left and the right column's Right.
    /// </summary>
    protected void UpdateInventoryNav()
    {
        if (!m_CurSelectedEquippedBox) return;
        m_btnNav = m_CurSelectedEquippedBox.navigation;
        m_btnNav.mode = Navigation.Mode.Explicit;
        bool notWireFormat = !(m_CurSelectedEquippedBox.WireBoxIndex == 4 || m_CurSelectedEquippedBox.WireBoxIndex == 5);
        // The slot's navigation is rewritten only when the grid has items; with an empty grid it
        // keeps its previous links.
        if (_tempSortedList.Count > 0)
        {
            if (notWireFormat)
            {
                // With at least two items, the slot's Left goes to item 1 in the right column;
                // with one item, it goes to item 0.
                m_btnNav.selectOnLeft = _tempSortedList.Count >= 2 ? _tempSortedList[1] : _tempSortedList[0];
            }
            else
            {
                m_btnNav.selectOnRight = _tempSortedList[0];
            }
            m_CurSelectedEquippedBox.navigation = m_btnNav;
        }
        for (int i = 0; i < _tempSortedList.Count; i++)
        {
            int jj;
            if (i % 2 == 0)
            {
                m_btnNav.selectOnLeft = (notWireFormat ? null : m_CurSelectedEquippedBox);
                jj = i + 1;
                m_btnNav.selectOnRight = (jj < _tempSortedList.Count && _tempSortedList[jj].isActiveAndEnabled ? _tempSortedList[jj] : null);
                jj = i + 2;
            }
            else
            {
                m_btnNav.selectOnLeft = _tempSortedList[i - 1];
                m_btnNav.selectOnRight = (!notWireFormat ? null : m_CurSelectedEquippedBox);
                jj = i + 2;
                // For the right column, when no item exists two rows down, Down falls back to i+1.
                // Example with 5 items: item 3 gets 5, which is past the end, becomes 4 and goes
                // down to the lone item 4. With 4 items, item 3 gets 4, which is still past the
                // end, so Down is null.
                if (jj >= _tempSortedList.Count) jj = jj - 1;
            }
            m_btnNav.selectOnDown = (jj < _tempSortedList.Count && _tempSortedList[jj].isActiveAndEnabled ? _tempSortedList[jj] : null);
            jj = i - 2;
            // Up is assigned without an active check. All four directions are rewritten on every
            // pass, so no link carries over from the previous item.
            m_btnNav.selectOnUp = (jj >= 0 ? _tempSortedList[jj] : null);
            _tempSortedList[i].navigation = m_btnNav;
        }
        // A lone item sits in the left column with no right neighbour. Its link back to the slot
        // is therefore set on whichever side faces the slot.
        if (_tempSortedList.Count == 1)
        {
            m_btnNav = _tempSortedList[0].navigation;
            if (notWireFormat)
            {
                m_btnNav.selectOnRight = m_CurSelectedEquippedBox;
            }
            else
            {
                m_btnNav.selectOnLeft = m_CurSelectedEquippedBox;
            }
            _tempSortedList[0].navigation = m_btnNav;
        }
    }
    /// <summary>
    /// Starts equipping the selected inventory item. Further lab actions are blocked and all flags
    /// cleared, the selected box is recorded, and the target slot is resolved before the player's
    /// mass check takes over. OnEquipComplete finishes the UI side.
    /// </summary>
    protected void EquipAction()
    {
        if (MachineLabUI.Instance.MLabMode != MachineLabUI.ModeOfMLab.Normal) return;
        if (!MachineLabUI.Instance.CanAct || !MachineLabUI.Instance.CanSubPageUIWork) return;
        if (CurSelectInventoryEq == null) return;
        MachineLabUI.Instance.ToggleActPermission(false, MachineLabUI.Instance.gameObject);
        m_CanUnloadFlag = false;
        m_CanEquipFlag = false;
        m_CanDecomposeFlag = false;
        Equipment beEquipE = CurSelectInventoryEq;
        RecordedSelectedEBox = CurSelectedInvenBox;
        switch (beEquipE.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                // With no slot selected, armor, engine and core fall back to their own slot.
                if (!m_CurSelectedEquippedBox) m_CurSelectedEquippedBox = EquippedArBox;
                break;
            case Equipment.EquipmentType.Engine:
                if (!m_CurSelectedEquippedBox) m_CurSelectedEquippedBox = EquippedEngBox;
                break;
            case Equipment.EquipmentType.Weapon:
                // A weapon sets SelectedWSort only when a weapon slot is current. Otherwise
                // SelectedWSort keeps its earlier value.
                if (m_CurSelectedEquippedBox == EquippedWpBox01)
                {
                    SelectedWSort = 1;
                }
                else if (m_CurSelectedEquippedBox == EquippedWpBox02)
                {
                    SelectedWSort = 2;
                }
                break;
            case Equipment.EquipmentType.Core:
                if (!m_CurSelectedEquippedBox) m_CurSelectedEquippedBox = EquippedCoreBox;
                break;
        }
        MainLevelScene.PlayerSc.CheckEquipmentMassThenEquip(CurSelectInventoryEq);
        InventoryDetailPanel.gameObject.SetActive(false);
        EquippedGearDetailPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Starts unloading the selected slot's gear. Origin gear is refused. A full container shows a
    /// tip and does nothing else. Armor and engine are swapped back to origin gear; weapons and
    /// cores go through StartActingEquipment with an Unload command.
    /// </summary>
    protected void UnloadEquipment()
    {
        if (MachineLabUI.Instance.MLabMode != MachineLabUI.ModeOfMLab.Normal) return;
        if (!MachineLabUI.Instance.CanAct || !MachineLabUI.Instance.CanSubPageUIWork) return;
        if (CurSelectedEquippedE == null) return;
        Equipment beUnloadE = CurSelectedEquippedE;
        if (GearData.IsOriginEquipment(beUnloadE.EquipmentID))
        {
            return;
        }
        if (!MachineLabUI.Instance.CheckIfContainerHasSpace())
        {
            UIManager.UIMInstance.ShowContainerNoSpaceTip();
            return;
        }
        MachineLabUI.Instance.ToggleActPermission(false, MachineLabUI.Instance.gameObject);
        m_CanUnloadFlag = false;
        m_CanEquipFlag = false;
        m_CanDecomposeFlag = false;
        switch (beUnloadE.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                MainLevelScene.PlayerSc.ReplaceArmorWithOrigin();
                break;
            case Equipment.EquipmentType.Engine:
                MainLevelScene.PlayerSc.ReplaceEngineWithOrigin();
                break;
            case Equipment.EquipmentType.Weapon:
                MachineLabUI.Instance.StartActingEquipment(beUnloadE, MachineLabUI.TypeOfCurCommand.Unload);
                break;
            case Equipment.EquipmentType.Core:
                MachineLabUI.Instance.StartActingEquipment(beUnloadE, MachineLabUI.TypeOfCurCommand.Unload);
                break;
        }
        InventoryDetailPanel.gameObject.SetActive(false);
        EquippedGearDetailPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Finishes an equip. It runs only while the game is ongoing. A Normal install of non-origin
    /// gear removes its recorded inventory box. The inventory is then refiltered and re-sorted, the
    /// gear is put in its slot and dropped from stored data. Afterwards the focus is reset.
    /// </summary>
    public void OnEquipComplete(Equipment e, Equipment.TypeOfEquipInstall actType)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing) return;
        if (actType == Equipment.TypeOfEquipInstall.Normal && !GearData.IsOriginEquipment(e.EquipmentID))
        {
            RemoveEBoxFromInventory(RecordedSelectedEBox);
        }
        ShowInventoryEleByEType();
        OrderSort();
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                EquippedArBox.AssignEquipment(e);
                if (actType == Equipment.TypeOfEquipInstall.Normal) UpdateInventoryPage(Equipment.EquipmentType.Armor);
                break;
            case Equipment.EquipmentType.Engine:
                EquippedEngBox.AssignEquipment(e);
                if (actType == Equipment.TypeOfEquipInstall.Normal) UpdateInventoryPage(Equipment.EquipmentType.Engine);
                break;
            case Equipment.EquipmentType.Weapon:
                // A weapon fills the slot that EquipAction recorded. With any other SelectedWSort
                // no weapon slot is updated.
                if (SelectedWSort == 1)
                {
                    EquippedWpBox01.AssignEquipment(e);
                }
                else if (SelectedWSort == 2)
                {
                    EquippedWpBox02.AssignEquipment(e);
                }

                // The weapon page is refreshed for every install type. Armor, engine and core
                // refresh only on Normal installs.
                UpdateInventoryPage(Equipment.EquipmentType.Weapon);
                break;
            case Equipment.EquipmentType.Core:
                EquippedCoreBox.AssignEquipment(e);
                if (actType == Equipment.TypeOfEquipInstall.Normal) UpdateInventoryPage(Equipment.EquipmentType.Core);
                break;
        }
        RemoveGearFromInventory(e);
        MachineLabUI.Instance.UpdateAllPropertyBar();
        if (isActiveAndEnabled && MachineLabUI.Instance.CurRelativeMLM)
        {
            // Blocks further lab input for half a second, but only when the panel is active and a
            // lab module is linked, since StartCoroutine needs an active object.
            StartCoroutine(MachineLabUI.Instance.BanActionForSec(0.5f));
        }
        MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();
        // The slot is saved before the selection is dropped, so it can be reselected for
        // controller input.
        m_TempBox = m_CurSelectedEquippedBox;
        MachineLabUI.Instance.UnableAllSelection();
        OnLostFocusOnEquippedBox();
        OnLostFocusOnInventoryEle();
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller && MainLevelScene.PlayerSc.RelativeDungRoom) //Controller Patch
        {
            if (m_TempBox)
            {
                m_TempBox.Select();
                ShowInventoryBesideEquippedBox(m_TempBox);
            }
            else
            {
                // With no remembered slot, focus goes to the armor slot.
                m_TempBox = EquippedArBox;
                EquippedArBox.Select();
            }
            if (actType == Equipment.TypeOfEquipInstall.Normal) OnSelectEquippedEBox(m_TempBox, m_ShowEquipDetailPanel);
        }
        // Shows the overweight tip when the new total mass exceeds the carry limit.
        if (MainLevelScene.PlayerSc.TotalMass > MainLevelScene.PlayerSc.CurMaxCarryWeight)
            UIManager.UIMInstance.ShowOverWeightTip();
    }
    /// <summary>
    /// Finishes an unload. It closes both detail panels and the payload preview and puts the gear
    /// back into the inventory without a new-mark. For Normal unloads of weapons or cores it clears
    /// the current slot. It then refreshes bars and scan info, checks the tutorial step, and for
    /// controllers refocuses the slot and redocks the list.
    /// </summary>
    public void OnUnloadComplete(Equipment e, Equipment.TypeOfEquipInstall actType)
    {
        MachineLabUI.Instance.UnenableSelectionWhenChangeRecycleTab();
        InventoryDetailPanel.CleanDetailPanel();
        InventoryDetailPanel.gameObject.SetActive(false);
        MachineLabUI.ClosePayloadChanger();
        EquippedGearDetailPanel.CleanDetailPanel();
        EquippedGearDetailPanel.gameObject.SetActive(false);
        AddRecycledEquipment(e, false);
        if(actType == Equipment.TypeOfEquipInstall.Normal)
        {
            switch (e.TypeOfEquipment)
            {
                case Equipment.EquipmentType.Weapon:
                case Equipment.EquipmentType.Core:
                    if (m_CurSelectedEquippedBox)
                    {
                        m_CurSelectedEquippedBox.ClearProperty();
                        if (m_CurSelectedEquippedBox.RelativeE == null) CurSelectedEquippedE = null;
                    }
                    break;
            }
        }
        MachineLabUI.Instance.UpdateAllPropertyBar();
        MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();
        OnLostFocusOnEquippedBox();
        OnLostFocusOnInventoryEle();
        if(MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
        {
            switch(TutorialManager.TutorialMngIns.TutorialPhase)
            {
                case TutorialManager.PhaseOfTutorial.MLab_W:
                case TutorialManager.PhaseOfTutorial.MLab_AC:
                case TutorialManager.PhaseOfTutorial.MLab_E:
                    TutorialManager.TutorialMngIns.CheckIfEquippedAllGearsWhenInstall();
                    break;
            }
        }
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if(m_CurSelectedEquippedBox)
            {
                m_CurSelectedEquippedBox.Select();
                // Unload becomes available again only if the slot still holds gear.
                if (m_CurSelectedEquippedBox.RelativeE) m_CanUnloadFlag = true;
                ShowInventoryBesideEquippedBox(m_CurSelectedEquippedBox);
            }
            else EquippedArBox.Select();
        }
    }
    /// <summary>
    /// Removes gear by ID. It does nothing unless the ID is in storage and has a box. It removes
    /// the stored data first, then the box.
    /// </summary>
    public void RemoveGearFromInventory(int EID)
    {
        if (!m_StoredEIDList.Contains(EID)) return;
        if (!InventoryEBoxDict.ContainsKey(EID)) return;
        EquipmentSelectBoxUI box = InventoryEBoxDict[EID];
        RemoveGearFromInventory(box.StoredEquipment);
        RemoveEBoxFromInventory(box);
    }
    /// <summary>
    /// Removes the gear from the stored list and ID list only when the UI-data dictionary for its
    /// type has the ID. The stored dictionary entry goes either way. The UI-data dictionaries and
    /// AllEverSpawnedEDict are left as they are.
    /// </summary>
    public void RemoveGearFromInventory(Equipment e)
    {
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                if (ArmorUIDataDic.ContainsKey(e.EquipmentID))
                {
                    m_StoredEquipmentList.Remove(e);
                    m_StoredEIDList.Remove(e.EquipmentID);
                }
                break;
            case Equipment.EquipmentType.Core:
                if (CoreUIDataDic.ContainsKey(e.EquipmentID))
                {
                    m_StoredEquipmentList.Remove(e);
                    m_StoredEIDList.Remove(e.EquipmentID);
                }
                break;
            case Equipment.EquipmentType.Engine:
                if (EngineUIDataDic.ContainsKey(e.EquipmentID))
                {
                    m_StoredEquipmentList.Remove(e);
                    m_StoredEIDList.Remove(e.EquipmentID);
                }
                break;
            case Equipment.EquipmentType.Weapon:
                if (WeaponUIDataDic.ContainsKey(e.EquipmentID))
                {
                    m_StoredEquipmentList.Remove(e);
                    m_StoredEIDList.Remove(e.EquipmentID);
                }
                break;
        }
        if (m_StoredEquipmentDict.ContainsKey(e.EquipmentID)) m_StoredEquipmentDict.Remove(e.EquipmentID);
    }
    /// <summary>
    /// Destroys the selected inventory item. It spawns the destroy effect over the box's rect,
    /// plays the completion sound at the linked lab module or else at the player, and hands the
    /// effect to the InventoryPanel. It then forgets the ID in AllEverSpawnedEDict and runs the
    /// removal. Requires CurSelectedInvenBox.
    /// </summary>
    public void ConfirmToDestroyE()
    {
        RectTransform destroyEffect;
        destroyEffect = MainLevelScene.EffectPool.Spawn(DestroyEffectPre.transform).GetComponent<RectTransform>();
        destroyEffect.SetParent(CurSelectedInvenBox.transform.parent);
        destroyEffect.offsetMin = CurSelectedInvenBox.GetComponent<RectTransform>().offsetMin;
        destroyEffect.offsetMax = CurSelectedInvenBox.GetComponent<RectTransform>().offsetMax;
        destroyEffect.position = CurSelectedInvenBox.GetComponent<RectTransform>().position; ;
        destroyEffect.localScale = Vector3.one;
        if (MachineLabUI.Instance.CurRelativeMLM) AudioManager.PlaySoundEffectWithOverride(DecomposeGearCompSFXPre, MachineLabUI.Instance.CurRelativeMLM.transform.position);
        else AudioManager.PlaySoundEffectWithOverride(DecomposeGearCompSFXPre, MainLevelScene.PlayerSc.transform.position);
        m_InventPanel.AddDesEffect(destroyEffect);
        // The slot is remembered so DelyToTryToSelectSameIndex can fall back to it.
        m_TempBox = m_CurSelectedEquippedBox;
        if (AllEverSpawnedEDict.ContainsKey(CurSelectedInvenBox.EID)) AllEverSpawnedEDict.Remove(CurSelectedInvenBox.EID);
        ActuallyDestroyWork();
    }
    /// <summary>
    /// Pays the two recycle currencies, taken from index 0 and index 1 of the recycle price, then
    /// recycles the equipment and removes its box and stored data. Finally it re-sorts and starts
    /// the refocus coroutine.
    /// </summary>
    protected void ActuallyDestroyWork()
    {
        if (!CurSelectInventoryEq) return;
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(CurSelectInventoryEq.EquipmentID)[0]);
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(CurSelectInventoryEq.EquipmentID)[1]);
        // The grid index is taken before removal, so focus can move to whichever item slides into
        // that position.
        _curItemIndex = _tempSortedList.IndexOf(CurSelectedInvenBox);
        // Marking the box inactive before OrderSort keeps it out of the rebuilt sorted list.
        CurSelectedInvenBox.IsActived = false;
        MainLevelScene.Instance.RecycleEquipment(CurSelectInventoryEq);
        RemoveEBoxFromInventory(CurSelectedInvenBox);
        RemoveGearFromInventory(CurSelectInventoryEq);
        OrderSort();
        MachineLabUI.Instance.UnableAllSelection();
        StartCoroutine(DelyToTryToSelectSameIndex());
    }
    /// <summary>
    /// Grid index of the destroyed item, or -1 when none has been recorded.
    /// </summary>
    private int _curItemIndex = -1;
    protected EquippedGearBox m_TempBox;
    /// <summary>
    /// Selects the slot, waits a frame, and rebuilds navigation. For controllers it then selects
    /// the item now at the destroyed item's index. Example: destroying item 2 of 4 selects the
    /// former item 3. Destroying the last item leaves the index equal to the count, so focus stays
    /// on the slot and m_TempBox is cleared.
    /// </summary>
    protected IEnumerator DelyToTryToSelectSameIndex()
    {
        m_TempBox.Select();
        yield return null;
        UpdateInventoryNav();
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if (_curItemIndex < _tempSortedList.Count && _tempSortedList[_curItemIndex] != null)
            {
                _tempSortedList[_curItemIndex].Select();
            }
            else
            {
                m_TempBox.Select();
                m_TempBox = null;
            }
        }
    }
    /// <summary>
    /// Called every frame while the destroy key is held. Progress advances by deltaTime /
    /// DecomposeHoldKeyTime and is drawn on the detail bar and the box. For example, 60 frames of
    /// 1/60 second with a 2.5-second hold time reach 0.4. On reaching 1, the progress resets and
    /// the gear is destroyed.
    /// </summary>
    public void HoldKeyToDestroyGear()
    {
        if (MachineLabUI.Instance.MLabMode != MachineLabUI.ModeOfMLab.Normal) return;
        if (!MachineLabUI.Instance.CanAct) return;
        if (CurSelectInventoryEq == null) return;
        if (!m_CanDecomposeFlag) return;
        m_CurDecomposeProgress += 1.0f / DecomposeHoldKeyTime * Time.deltaTime;
        if (m_CurDecomposeProgress < 1f)
        {
            InventoryDetailPanel.UpdateDecomposeBarImg(m_CurDecomposeProgress);
            if (CurSelectedInvenBox)
            {
                CurSelectedInvenBox.ActionProcess.fillAmount = m_CurDecomposeProgress;
                CurSelectedInvenBox.ActionProcess.gameObject.SetActive(true);
            }
        }
        else
        {
            m_CurDecomposeProgress = 0;
            if (CurSelectedInvenBox)
            {
                CurSelectedInvenBox.ActionProcess.fillAmount = m_CurDecomposeProgress;
                CurSelectedInvenBox.ActionProcess.gameObject.SetActive(false);
            }
            // Clearing the flag keeps a key still held from destroying the next item. A new
            // selection sets the flag again.
            m_CanDecomposeFlag = false;
            ConfirmToDestroyE();
            //collect metal
        }
        // The hold sound starts once and keeps playing until StopHoldingKeyToDestroyGear stops it.
        if (DecomposeHoldSFX == null && DecomposeGearHoldSFXPre)
        {
            if (MachineLabUI.Instance.CurRelativeMLM) DecomposeHoldSFX = AudioManager.PlaySoundEffectWithOverride(DecomposeGearHoldSFXPre, MachineLabUI.Instance.CurRelativeMLM.transform.position);
            else DecomposeHoldSFX = AudioManager.PlaySoundEffectWithOverride(DecomposeGearHoldSFXPre, MainLevelScene.PlayerSc.transform.position);
        }
    }
    /// <summary>
    /// Resets the decompose progress and its bars, and stops and releases the hold sound.
    /// </summary>
    public void StopHoldingKeyToDestroyGear()
    {
        m_CurDecomposeProgress = 0;
        if (CurSelectedInvenBox)
        {
            CurSelectedInvenBox.ActionProcess.fillAmount = m_CurDecomposeProgress;
            CurSelectedInvenBox.ActionProcess.gameObject.SetActive(false);
        }
        InventoryDetailPanel.UpdateDecomposeBarImg(0);
        if (DecomposeHoldSFX)
        {
            DecomposeHoldSFX.StopAndDespawnSFX();
            DecomposeHoldSFX = null;
        }
    }
    /// <summary>
    /// Activates the module. For keyboard and mouse it drops selection and shows the cursor. For
    /// controller it selects the remembered slot, or the armor slot. The handlers added below must
    /// match those removed in OnLeaveThisModule, or they keep running after the module is left.
    /// </summary>
    void IUIModuleSwitcher.OnEnterThisModule()
    {
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.MachineLab);
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                OnLostFocusOnEquippedBox();
                ToggleTips(false);
                VirtualCursorManager.ToggleCursorVisible(true);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                if (CurSelectedEquippedBox)
                {
                    CurSelectedEquippedBox.Select();
                    ToggleTips(true);
                }
                else
                {
                    EquippedArBox.Select();
                    OnSelectEquippedEBox(EquippedArBox, false);
                    ToggleTips(true);
                    VirtualCursorManager.ToggleCursorVisible(false);
                    // When the lab was re-entered through the shield action, the detail panel
                    // opened by OnSelectEquippedEBox is closed again and the flag is reset.
                    if(MachineLabUI.Instance.ReEnterByShieldAction)
                    {
                        CloseEquipDetailPanle(); 
                        MachineLabUI.Instance.ReEnterByShieldAction = false;
                    }
                }
                break;
        }
        MachineLabUI.Instance.ClosePropertyPanel();
        UIManager.UIMInstance.ModuleAction += AdditionalKeyCheck;
        UIManager.UIMInstance.ModuleAction += KeyFunc_EquipEquipment;
        UIManager.UIMInstance.ModuleAction += KeyFunc_UnloadEquipment;
        UIManager.UIMInstance.ModuleAction += KeyFunc_UnloadEquipment;
        UIManager.UIMInstance.ModuleAction += KeyFunc_HoldToDestroyEquipment;
        UIManager.UIMInstance.ModuleAction += KeyFunc_SwitchTagToTalent;
        UIManager.UIMInstance.ModuleAction += KeyFunc_ShowEquipDetail;
        UIManager.UIMInstance.ModuleAction += MachineLabUI.Instance.PropertyPanelCheck;
        UIManager.UIMInstance.ModuleAction += MachineLabUI.Instance.CheckLeaveMachineLab;
    }
    /// <summary>
    /// Hides both detail panels, removes the key handlers and hides tips. Device switching is
    /// re-allowed in case a destroy hold had blocked it, and the static background sprite is
    /// restored.
    /// </summary>
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        EquippedGearDetailPanel.gameObject.SetActive(false);
        InventoryDetailPanel.gameObject.SetActive(false);
        UIManager.UIMInstance.ModuleAction -= AdditionalKeyCheck;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_EquipEquipment;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_UnloadEquipment;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_UnloadEquipment;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_HoldToDestroyEquipment;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_SwitchTagToTalent;
        UIManager.UIMInstance.ModuleAction -= KeyFunc_ShowEquipDetail;
        UIManager.UIMInstance.ModuleAction -= MachineLabUI.Instance.PropertyPanelCheck;
        UIManager.UIMInstance.ModuleAction -= MachineLabUI.Instance.CheckLeaveMachineLab;
        InputManager.AbleToChangeInputGearType = true;
        ToggleTips(false);
        Img_bg.sprite = StaticBg;
    }
    string IUIModuleSwitcher.GetName()
    {
        return name;
    }
    /// <summary>
    /// Clears pointer-hover and slot selection states and hides the cursor. The armor slot is
    /// selected only when this module is the active one.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        ToggleTips(true);
        StandardInputModule.ClearCurPEnterObj(-1);
        EquippedArBox.CancelSelectedState();
        EquippedCoreBox.CancelSelectedState();
        EquippedWpBox01.CancelSelectedState();
        EquippedWpBox02.CancelSelectedState();
        EquippedEngBox.CancelSelectedState();
        VirtualCursorManager.ToggleCursorVisible(false);
        if (!activeModule) return;
        EquippedArBox.Select();
    }
    /// <summary>
    /// Drops all selection and focus so nothing stays highlighted under mouse control.
    /// </summary>
    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ToggleTips(false);
        StandardInputModule.ClearCurSelectObj();
        OnLostFocusOnEquippedBox();
        VirtualCursorManager.ToggleCursorVisible(false);
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }
    #region ---------Inventory Functions with Dictionary-------

    /// <summary>
    /// Lets the equipment react to being collected, stores it with an optional new-mark, and
    /// reapplies the filter so the new box shows or hides correctly.
    /// </summary>
    public void AddRecycledEquipment(Equipment e, bool needNewMark)
    {
        e.OnBeCollectedToMachineLab();
        StoreTheEquipment(e, needNewMark);
        ShowInventoryEleByEType();
    }
    /// <summary>
    /// Removes one piece of gear from every structure: the lists, its box (returned to the pool if
    /// spawned) and all dictionaries. Unlike RemoveEBoxFromInventory, it does not reparent or clear
    /// the box.
    /// </summary>
    public void RemoveEquipmentInStore(Equipment e)
    {
        if (m_StoredEquipmentList.Contains(e)) m_StoredEquipmentList.Remove(e);
        if (m_StoredEIDList.Contains(e.EquipmentID)) m_StoredEIDList.Remove(e.EquipmentID);
        if (InventoryEBoxDict.ContainsKey(e.EquipmentID))
        {
            if (CurContainerList.Contains(InventoryEBoxDict[e.EquipmentID])) CurContainerList.Remove(InventoryEBoxDict[e.EquipmentID]);
            if (MainLevelScene.Instance.UIPool.IsSpawned(InventoryEBoxDict[e.EquipmentID].transform))
                MainLevelScene.Instance.UIPool.Despawn(InventoryEBoxDict[e.EquipmentID].transform);
            InventoryEBoxDict.Remove(e.EquipmentID);
        }
        RemoveFromDic(e);
    }

    /// <summary>
    /// Origin gear is never stored. Otherwise a pooled box is spawned under ContainerParent and
    /// hooked to scroll-follow. New-marks bump the per-type counter and light the matching slot or
    /// slots. Finally the gear is recorded in the lists, the box and the ID map.
    /// </summary>
    protected void StoreTheEquipment(Equipment e, bool needMark)
    {
        if (GearData.IsOriginEquipment(e.EquipmentID)) return;
        EquipmentSelectBoxUI itemBox = MainLevelScene.Instance.UIPool.Spawn(ESelectBoxUIPre).GetComponent<EquipmentSelectBoxUI>();
        itemBox.ToggleNewMark(needMark);
        itemBox.transform.SetParent(ContainerParent, false);
        itemBox.transform.localScale = Vector3.one;
        itemBox.transform.localPosition = Vector3.zero;
        itemBox.OnSelectEvent += OnInveItemChange;
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                if (needMark)
                {
                    m_NewArmorCount++;
                    EquippedArBox.ToggleNewMark(true);
                }
                break;
            case Equipment.EquipmentType.Engine:
                if (needMark)
                {
                    m_NewEngineCount++;
                    EquippedEngBox.ToggleNewMark(true);
                }
                break;
            case Equipment.EquipmentType.Core:
                if (needMark)
                {
                    m_NewCoreCount++;
                    EquippedCoreBox.ToggleNewMark(true);
                }
                break;
            case Equipment.EquipmentType.Weapon:
                if (needMark)
                {
                    m_NewWeaponCount++;
                    EquippedWpBox01.ToggleNewMark(true);
                    EquippedWpBox02.ToggleNewMark(true);
                }
                break;
        }
        m_StoredEquipmentList.Add(e);
        m_StoredEIDList.Add(e.EquipmentID);
        CurContainerList.Add(itemBox);
        itemBox.InitStoredE(e);
        AddElemToInventoryUIDict(e.EquipmentID, itemBox);
        AddToEDic(e);
    }
    /// <summary>
    /// Clears the chosen and hover looks on every slot in EquippedEBoxList.
    /// </summary>
    public void ResetAllBoxState()
    {
        for(int i=0;i<EquippedEBoxList.Count;i++)
        {
            EquippedEBoxList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
            EquippedEBoxList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        }
    }
    /// <summary>
    /// Counts of unseen new items per type. A slot's new-mark stays on while its count is above 0.
    /// Selecting a marked inventory box lowers the count.
    /// </summary>
    protected int m_NewArmorCount, m_NewEngineCount, m_NewCoreCount, m_NewWeaponCount;
    public void ResetNewItemMark()
    {
        m_NewArmorCount = 0;
        m_NewCoreCount = 0;
        m_NewEngineCount = 0;
        m_NewWeaponCount = 0;
        EquippedArBox.ToggleNewMark(false);
        EquippedCoreBox.ToggleNewMark(false);
        EquippedEngBox.ToggleNewMark(false);
        EquippedWpBox01.ToggleNewMark(false);
        EquippedWpBox02.ToggleNewMark(false);
    }
    public ScrollRect ViewPart;
    /// <summary>
    /// Scrolls the inventory so a box selected by controller stays in view.
    /// </summary>
    protected void OnInveItemChange(EquipmentSelectBoxUI targetBox)
    {
        ControllerScrollMove.OnInveItemChange(targetBox.RectTrans, InventoryScrollRect, 52f, 404f, false);
    }
    /// <summary>
    /// Empties the inventory. The stored list is copied first because RemoveGearFromInventory
    /// removes from m_StoredEquipmentList during the loop. Each piece is recycled, then the first
    /// remaining box is removed repeatedly until none are left. Finally new-marks and the all-time
    /// dictionary are reset.
    /// </summary>
    public void ResetInventoryToOrigin()
    {
        List<Equipment> _ESetter = new List<Equipment>();
        for (int i = 0; i < m_StoredEquipmentList.Count; i++) _ESetter.Add(m_StoredEquipmentList[i]);
        for (int i = 0; i < _ESetter.Count; i++)
        {
            RemoveGearFromInventory(_ESetter[i]);
            MainLevelScene.Instance.RecycleEquipment(_ESetter[i]);
        }
        while(CurContainerList.Count != 0)
        {
            RemoveEBoxFromInventory(CurContainerList[0]);
        }
        ResetNewItemMark();
        AllEverSpawnedEDict.Clear();
    }
    /// <summary>
    /// Calls AssignCurPools on every stored piece of equipment.
    /// </summary>
    public void AssignECurPool()
    {
        for (int i = 0; i < m_StoredEquipmentList.Count; i++)
            m_StoredEquipmentList[i].AssignCurPools();
    }
    #endregion

    #region ---------------Key Feedback-------------------
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the condition holds on every press of
    /// SwitchWeaponInfor, whatever the input device or detail setting.
    /// </summary>
    public void AdditionalKeyCheck()
    {
        if (InputManager.GetButtonDown("SwitchWeaponInfor") && InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller && m_ShowEquipDetailPanel || InputManager.GetButtonDown("SwitchWeaponInfor"))
        {
            MachineLabUI.Instance.SwitchWeaponDetailKeyFunc();
        }
    }
    void KeyFunc_EquipEquipment()
    {
        if (InputManager.GetButtonDown("InstallEquipment"))
        {
            EquipKeyFunc();
        }
    }
    void KeyFunc_UnloadEquipment()
    {
        if (InputManager.GetButtonDown("Unload"))
        {
            UnloadKeyFunc();
        }
    }
    /// <summary>
    /// While the destroy key is held, switching input device type is blocked and the lab advances
    /// the hold. On release the hold is cancelled and switching is allowed again.
    /// </summary>
    void KeyFunc_HoldToDestroyEquipment()
    {
        if (InputManager.GetButton("DestoryEquipment"))
        {
            InputManager.AbleToChangeInputGearType = false;
            MachineLabUI.Instance.HoldKeyToDestroyGear();
        }
        else if (InputManager.GetButtonUp("DestoryEquipment"))
        {
            MachineLabUI.Instance.StopHoldingKeyToDestroyGear();
            InputManager.AbleToChangeInputGearType = true;
        }
    }
    void KeyFunc_SwitchTagToTalent()
    {
        if (InputManager.GetButtonDown("R1"))
        {
            MachineLabUI.Instance.SwitchMainTag(MachineLabUI.MACHINELAB_TAG.TALENT);
        }
    }
    public void KeyFunc_ShowEquipDetail()
    {
        if (InputManager.GetButtonDown("DetailPanel"))
        {
            MachineLabUI.Instance.EquipGearPanle.ToggleEquipDetailPanel();
        }
    }
    public void CloseInventoryDetailPanel()
    {
        InventoryDetailPanel.gameObject.SetActive(false);
    }
    public void CloseEquippedGearDetailPanel()
    {
        EquippedGearDetailPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Reopens the detail panels when details are on. The inventory panel reopens only when an
    /// inventory box is selected.
    /// </summary>
    public void CheckAndChangeDetailPanelState()
    {
        if(m_ShowEquipDetailPanel)
        {
            EquippedGearDetailPanel.gameObject.SetActive(true);
            if(CurSelectedInvenBox)
            {
                InventoryDetailPanel.gameObject.SetActive(true);
            }
        }
    }
    #endregion

    [Tooltip("")] public List<GameObject> ControllerTipsList;
    [Tooltip("")] public Text Lab_InforPanel;
    [Header("")]
    [Tooltip("组装界面背景图")] public Image Img_bg;
    [Tooltip("组装界面完全打开后背景图")] public Sprite StaticBg;
    /// <summary>
    /// Up from the armor slot and from weapon slot 1 leads to the shield button while it is active,
    /// and to nothing otherwise.
    /// </summary>
    public void UpdateNav(bool shieldBtnActive)
    {
        m_btnNav = EquippedArBox.navigation;
        m_btnNav.selectOnUp = (shieldBtnActive ? Btn_ShieldAct : null);
        EquippedArBox.navigation = m_btnNav;
        m_btnNav = EquippedWpBox01.navigation;
        m_btnNav.selectOnUp = (shieldBtnActive ? Btn_ShieldAct : null);
        EquippedWpBox01.navigation = m_btnNav;
    }
    /// <summary>
    /// Shows or hides every controller tip object in the list.
    /// </summary>
    public void ToggleTips(bool toggle)
    {
        for (int i = 0; i < ControllerTipsList.Count; i++)
        {
            ControllerTipsList[i].SetActive(toggle);
        }
    }

    /// <summary>
    /// Serializable snapshot of the inventory. It maps box IDs to whether their new-mark is
    /// showing, and armor IDs to their current structure value. A null panel leaves both maps
    /// empty.
    /// </summary>
    public class EquippedGearSaveData
    {
        public Dictionary<int, bool> GearIdToIsOnNewMark = new Dictionary<int, bool>();
        public Dictionary<int, int> ArmorIdToStruct = new Dictionary<int, int>();
        public EquippedGearSaveData(EquippedGearPanel _panel)
        {
            if(_panel == null) return;
            // Covers every box in CurContainerList, including boxes hidden by the current type
            // filter.
            GearIdToIsOnNewMark = _panel.CurContainerList.Distinct().ToDictionary(n => n.EID, n => n.NewItemMark.activeSelf);
            ArmorIdToStruct = _panel.CurContainerList.Where(n => n.EType == MachineLabUI.UIEquipmentType.Armor).ToDictionary(n => n.EID, n => (n.StoredEquipment as BasicArmor).currentStructV);
        }
    }
    public enum UIEquipmentType
    {
        All = 0,
        Weapon = 1,
        Armor = 2,
        Engine = 3,
        Core = 4,
    }
}
