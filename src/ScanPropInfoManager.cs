/*
 * Runs the player's property overview panel. It sets the header texts in the current language,
 * fills the values from the player, and lists active talents and chips in three groups of
 * ImageTextBox slots. In the machine lab the panel opens through TogglePropertyPanel, which
 * registers it as a UIManager module; OnEnterThisModule then hooks InputCheck for closing and
 * scrolling. Outside the lab, ShowPropertyPanelOutside opens it and runs a coroutine of its own
 * that polls for scrolling. A language change rewrites the headers and, one frame later, refreshes
 * the values and talent lists. Awake must collect each group's slots before any refresh, because
 * slot 0 of each group is the placeholder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ScanPropInfoManager : MonoBehaviour, IUIModuleSwitcher
{
    [Tooltip("属性名")]
    public List<Text> PropertiesHeader = new List<Text>();

    [Tooltip("属性总览框体")]
    public BasicPureInfoBoxUI TotalPropertyPanel;
    [Tooltip("总框体的scrollRect")]
    public ScrollRect TotalPanelScroll;       // 属性总览框体的ScrollRect
    /// <summary>
    /// ScrollMyPanel does nothing while this is false, and TogglePropertyPanel uses it to choose
    /// between opening and closing.
    /// </summary>
    protected bool IsPropertyPanelOpened = false;   // 属性面板是否已经展开
    public bool IsPropertyPanelOpen        // 属性面板是否已经展开
    {
        get { return IsPropertyPanelOpened; }
    }
    [Tooltip("背景")]
    public Image BackgroundImage;
    [Tooltip("属性面板登场位置")]
    public Transform OnTransformStagePos;
    [Tooltip("天赋面板登场位置")]
    public Transform OnTalnetStagePos;
    [Tooltip("属性面板退场位置")]
    public Transform OffStagePos;
    protected Player MyPlayer;     // 玩家
    protected float ScrollSpd = 0.55f;

    protected ScanInfoEBox m_CurChosenEBox; // 当前选中的装备

    [HideInInspector]
    public List<Text> m_CurSpawnedUIBox = new List<Text>();    //当前生成的UI框

    [Header("天赋框相关")]
    [Tooltip("固定天赋框体父节点")]
    public RectTransform FixedPAbParentNode;
    [SerializeField]
    protected List<ImageTextBox> m_FixedPAbBoxList = new List<ImageTextBox>();
    [Tooltip("随机天赋框体父节点")]
    public RectTransform RandomPAbParentNode;
    protected List<ImageTextBox> m_RandomPAbBoxList = new List<ImageTextBox>();
    [Tooltip("芯片框体父节点")]
    public RectTransform ChipParentNode;
    [Tooltip("已回收装备管理面板")]
    public StoreEquipTabManager StoreEquipTabMan;
    public Text FixedTitle;
    public Text RandomTitle;
    public Text ChipTitle;
    /// <summary>
    /// Grows when there are more chips than boxes; spawned boxes stay in the list and are reused on
    /// later refreshes.
    /// </summary>
    protected List<ImageTextBox> m_ChipListBoxList = new List<ImageTextBox>();
    protected Color m_DefImgColor;

    [Header("")]
    [Tooltip("已存储装备UI框的父节点")]
    public Transform StoredEBoxParentNode;
    [Tooltip("")]
    public GameObject StoredEBoxPre;

    protected List<StoredEInforBox> m_StoredEquipList = new List<StoredEInforBox>();
    /// <summary>
    /// InfoModuleIsFinish reports done only while this list is empty. InfoModuleCancle plays each
    /// entry backwards but removes none.
    /// </summary>
    public List<DG.Tweening.Tweener> CurWorkingAmin = new List<DG.Tweening.Tweener>();
    [HideInInspector]
    public List<StoredEInforBox> WorkedSAromrList = new List<StoredEInforBox>(); //使用护甲列表
    [HideInInspector]
    public List<StoredEInforBox> WorkedSCoreList = new List<StoredEInforBox>(); //使用核芯列表
    [HideInInspector]
    public List<StoredEInforBox> WorkedSEngineList = new List<StoredEInforBox>(); //使用引擎列表
    [HideInInspector]
    public List<StoredEInforBox> WorkedSWeaponList = new List<StoredEInforBox>(); //使用武器列表
    [Header("不同场合使用切换相关")]
    [Tooltip("已回收装备列表")]
    public GameObject InWarehouseEquip;
    [Tooltip("已回收装备分类按钮")]
    public GameObject EquipSeleTabButtons;
    [Tooltip("装备中装备对应按钮组")]
    public GameObject EquipedButtons;
    [Tooltip("小地图模式位置")]
    public RectTransform MapModePos;
    [Tooltip("机械台模式位置")]
    public RectTransform MachineLabModePos;
    [Tooltip("天赋说明用UI预制体")]
    public GameObject TalentBoxPre;
    [Tooltip("RecArea")]
    public RectTransform RecArea;

    [Tooltip("")]
    public Image LvImage;

    [Header("标题栏")]
    [Tooltip("")]
    public Text MainTitle;
    [Tooltip("")]
    public Text PropertyTitle;

    public CustomButton ArmorBox; // 护甲框
    public CustomButton CoreBox;  // 核芯框
    public CustomButton EngineBox;  // 引擎框
    public CustomButton Weapon1Box;  // 武器1框
    public CustomButton Weapon2Box;  // 武器2框

    public GameObject Img_OutsideBackground;
    public GameObject Node_OutsideTip;
    /// <summary>
    /// Set for each talent in the refresh loop, so after a refresh it holds the color of the last
    /// talent processed.
    /// </summary>
    private ColorDef.FixedScanColor m_colorType;


    /// <summary>
    /// The panel is closed first. Then each group's ImageTextBox children are collected and hidden,
    /// except any that is the group's title, and only the first is shown as the placeholder slot.
    /// GetComponentsInChildren is called without includeInactive, so only active children are
    /// found. Each group needs at least one such box, or the access to index 0 throws.
    /// </summary>
    private void Awake()
    {
        ClosePropertyPanel();   // 关闭属性面板

        // 首先就确定需要的UI数量
        ImageTextBox[] TempBox = FixedPAbParentNode.GetComponentsInChildren<ImageTextBox>();
        for(int i = 0;i< TempBox.Length;++i)
        {
            if(FixedTitle != TempBox[i])
            {
                m_FixedPAbBoxList.Add(TempBox[i]);
                TempBox[i].gameObject.SetActive(false);
            }
        }
        m_FixedPAbBoxList[0].gameObject.SetActive(true);
        TempBox = RandomPAbParentNode.GetComponentsInChildren<ImageTextBox>();
        for (int i = 0; i < TempBox.Length; ++i)
        {
            if(RandomTitle != TempBox[i])
            {
                m_RandomPAbBoxList.Add(TempBox[i]);
                TempBox[i].gameObject.SetActive(false);
            }
        }
        m_RandomPAbBoxList[0].gameObject.SetActive(true);
        TempBox = ChipParentNode.GetComponentsInChildren<ImageTextBox>();
        for (int i = 0; i < TempBox.Length; ++i)
        {
            if(ChipTitle != TempBox[i])
            {
                m_ChipListBoxList.Add(TempBox[i]);
                TempBox[i].gameObject.SetActive(false);
            }
        }
        m_ChipListBoxList[0].gameObject.SetActive(true);
    }

    public void Start()
    {
        // Language changes also trigger a one-frame-delayed value refresh, separate from the
        // header rewrite hooked in InitOutsideData.
        UITextManager.Instance.OnLangChangeEvent += DelyReupdateText;
    }

    private void DelyReupdateText()
    {
        StartCoroutine(DelyReupdate());
    }

    /// <summary>
    /// Waits one frame before calling UpdatePropTotalScanBox, which reads the player's values and
    /// text for the new state.
    /// </summary>
    IEnumerator DelyReupdate()
    {
        yield return null;
        UpdatePropTotalScanBox();
    }

    /// <summary>
    /// Stores the player that UpdatePropTotalScanBox reads, writes the headers, and hooks the
    /// header rewrite to later language changes.
    /// </summary>
    public void InitOutsideData(Player player)
    {
        MyPlayer = player;
        UpdateUIText();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
    }

    /// <summary>
    /// PropertiesHeader needs at least 19 entries: indices 0 to 16 are the overview rows and 17 to
    /// 18 are the chassis status rows.
    /// </summary>
    protected void UpdateUIText()
    {
        // 属性总览接口
        PropertiesHeader[0].text = UITextManager.PlayDetail_WeaponDmg;
        PropertiesHeader[1].text = UITextManager.PlayDetail_WeaponAtkSpd;
        PropertiesHeader[2].text = UITextManager.PlayDetail_CritChance;
        PropertiesHeader[3].text = UITextManager.PlayDetail_CritDmg;
        PropertiesHeader[4].text = UITextManager.PlayDetail_HeatSpd;
        PropertiesHeader[5].text = UITextManager.PlayDetail_HeatTime;
        PropertiesHeader[6].text = UITextManager.PlayDetail_RotateSpd;
        PropertiesHeader[7].text = UITextManager.PlayDetail_DmgAvoid;
        PropertiesHeader[8].text = UITextManager.PlayDetail_MoveSpd;
        PropertiesHeader[9].text = UITextManager.PlayDetail_WeightPunish;
        PropertiesHeader[10].text = UITextManager.PlayDetail_ElecRecSpd;
        PropertiesHeader[11].text = UITextManager.PlayDetail_AbilitySth;
        PropertiesHeader[12].text = UITextManager.PlayDetail_AbilityLv;
        PropertiesHeader[13].text = UITextManager.PlayDetail_AbilityDes;
        PropertiesHeader[14].text = UITextManager.PlayDetail_BasicPAb;
        PropertiesHeader[15].text = UITextManager.PlayDetail_AdvanPAb;
        PropertiesHeader[16].text = UITextManager.PlayDetail_Chip;
        // 底盘状态栏接口
        PropertiesHeader[17].text = UITextManager.PlayDetail_ActDissHeatRate;
        PropertiesHeader[18].text = UITextManager.PlayDetail_ActDissHeatCD;

        // Also rewrites the placeholder texts of empty talent groups in the new language.
        UpdatePassiveAbility();

        MainTitle.text = UITextManager.PlayDetail_StatusPanel;
        PropertyTitle.text = UITextManager.PlayDetail_Properties;
    }

    // 初始化UI位置
    public void InitUIPos()
    {
        TotalPropertyPanel.transform.position = OffStagePos.position;
    }

    //判断UI模块的动画操作是否完成（INFO模式下不进行输入检测）
    public bool InfoModuleIsFinish()
    {
        if (CurWorkingAmin.Count != 0)
        {
            return false;
        }
        return true;
    }

    //改模块输入取消后回调，表示强制执行Update后半部分
    public void InfoModuleCancle()
    {
        for (int i = 0; i < CurWorkingAmin.Count; i++)
        {
            CurWorkingAmin[i].PlayBackwards();
        }
    }

    // 打开/关闭属性页面
    public void TogglePropertyPanel(bool closeAllWhenLeave)
    {
        if (!IsPropertyPanelOpened)   // 如果属性面板还未打开
        {
            // Clears the event system's selection, so no control from the previous screen stays
            // selected while the panel is open.
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            ShowPropertyPanel();       // 打开属性面板
            UIManager.UIMInstance.EnterNewModule(this);
        }
        else                        // 如果属性面板已打开
        {
            ClosePropertyPanel();      // 关闭属性面板
            if (closeAllWhenLeave)
            {
                MachineLabUI.Instance.CheckAndChangeDetailPanelState();
                UIManager.UIMInstance.AbandonAllModule();
            }
            else
            {
                UIManager.UIMInstance.LeaveCurModule();
            }
        }
    }

    /// <summary>
    /// Outside the lab the panel always uses the Transform stage position. Any running input
    /// coroutine is stopped before a new one starts, so only one polls at a time.
    /// </summary>
    public void ShowPropertyPanelOutside()
    {
        IsPropertyPanelOpened = true;
        TotalPropertyPanel.gameObject.SetActive(true);
        TotalPropertyPanel.transform.position = OnTransformStagePos.position;
        Img_OutsideBackground.SetActive(true);
        Node_OutsideTip.SetActive(true);
        if(m_coroSingleInputCheck != null)
        {
            StopCoroutine(m_coroSingleInputCheck);
        }
        m_coroSingleInputCheck = StartCoroutine(InputCheckInSinglePanel());
    }

    public void ClosePropertyPanelOutside()
    {
        IsPropertyPanelOpened = false;
        TotalPropertyPanel.gameObject.SetActive(false);
        TotalPropertyPanel.transform.position = OffStagePos.position;
        Img_OutsideBackground.SetActive(false);
        Node_OutsideTip.SetActive(false);
        if (m_coroSingleInputCheck != null)
        {
            StopCoroutine(m_coroSingleInputCheck);
            m_coroSingleInputCheck = null;
        }
    }

    private Coroutine m_coroSingleInputCheck;
    /// <summary>
    /// Polls once per frame with a dead zone of 0.2 on the vertical axis. It runs until
    /// ClosePropertyPanelOutside stops it, or until the GameObject is deactivated, which ends Unity
    /// coroutines.
    /// </summary>
    private IEnumerator InputCheckInSinglePanel()
    {
        while(true)
        {
            yield return null;
            float checkV = InputManager.GetAxis("Vertical");
            if (checkV > 0.2f)
            {
                ScrollMyPanel(1);
            }
            else if(checkV < -0.2f)
            {
                ScrollMyPanel(-1);
            }
        }
    }

    // 展开属性页面
    public void ShowPropertyPanel()
    {
        IsPropertyPanelOpened = true;
        TotalPropertyPanel.gameObject.SetActive(true);
        if(MachineLabUI.Instance.CurMachineLabModule == MachineLabUI.ModuleOfMachineLab.Transform)
        {
            TotalPropertyPanel.transform.position = OnTransformStagePos.position;
        }
        else if(MachineLabUI.Instance.CurMachineLabModule == MachineLabUI.ModuleOfMachineLab.TalentPool)
        {
            TotalPropertyPanel.transform.position = OnTalnetStagePos.position;
        }
        //1、关闭已装备装备详情面板
        if (MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel.gameObject.activeInHierarchy)
        {
            MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
            if (MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel.gameObject.activeInHierarchy)
            {
                MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
            }
        }
    }

    // 合上属性页面
    public void ClosePropertyPanel()
    {
        IsPropertyPanelOpened = false;
        TotalPropertyPanel.gameObject.SetActive(false);
        TotalPropertyPanel.transform.position = OffStagePos.position;
    }

    // key==1代表向上移动一位，key==-1代表向下移动一位
    public void ScrollMyPanel(int towardIndex)
    {
        if (!IsPropertyPanelOpen)
            return;
        if (TotalPanelScroll == null)
            return;
        towardIndex = (towardIndex == 1) ? 1 : -1;
        TotalPanelScroll.verticalNormalizedPosition += 120f / TotalPanelScroll.content.rect.height * towardIndex;
    }

    // 装备更改后更改所显示的菜单内容
    public void UpdateInfoAfterEquiping()
    {
        DelyReupdateText();
    }

    /// <summary>
    /// Falls back to MainLevelScene.PlayerSc when InitOutsideData has not set a player, for example
    /// when a language change comes first. The value strings go to the panel, then the talent
    /// groups are refreshed.
    /// </summary>
    public void UpdatePropTotalScanBox()
    {
        if (MyPlayer == null)
        {
            MyPlayer = MainLevelScene.PlayerSc;
        }
        List<string> tempContent = MyPlayer.UpdatePropertytoPass();

        TotalPropertyPanel.AssignTextBoxValue(tempContent);

        UpdatePassiveAbility();
    }

    /// <summary>
    /// An empty talent list hides every slot but the first in each group and fills that slot with a
    /// colored "none" text. Otherwise each talent is placed in its group at the next free index,
    /// and a box is spawned when the group runs out. Unused slots are then hidden, and a group left
    /// with no talents shows its uncolored placeholder in slot 0. The level icon is set in both
    /// cases.
    /// </summary>
    public void UpdatePassiveAbility()
    {
        List<BasicTalentPAbBoxUI> pAbList = MachineLabUI.Instance.TalentPoolManager.ActivedPAbList;
        if (pAbList.Count == 0)
        {
            for (int i = 1; i < m_FixedPAbBoxList.Count; ++i)
            {
                m_FixedPAbBoxList[i].gameObject.SetActive(false);
            }
            m_FixedPAbBoxList[0].SetContent(ColorDef.GetColoredString(UITextManager.NoFixedTalentNow, ColorDef.FixedScanColor.FixedTalentColor));
            for (int i = 1; i < m_RandomPAbBoxList.Count; ++i)
            {
                m_RandomPAbBoxList[i].gameObject.SetActive(false);
            }
            m_RandomPAbBoxList[0].SetContent(ColorDef.GetColoredString(UITextManager.NoRandomTalentNow, ColorDef.FixedScanColor.RandomTalentColor));
            for (int i = 1; i < m_ChipListBoxList.Count; ++i)
            {
                m_ChipListBoxList[i].gameObject.SetActive(false);
            }
            m_ChipListBoxList[0].SetContent(ColorDef.GetColoredString(UITextManager.NoChipNow, ColorDef.FixedScanColor.ChipColor));
        }
        else
        {
            // This list is only a starting value; each talent type replaces it with the list of
            // its own group.
            List<ImageTextBox> m_TempTalentBoxList = new List<ImageTextBox>();
            int ChipNum = 0, FixNum = 0, RandomNum = 0;
            int localIndex = 0;
            RectTransform spawnNode = null;
            for (int i = 0; i < pAbList.Count; ++i)
            {
                switch(pAbList[i].PAbBoxType)
                {
                    case BasicTalentPAbBoxUI.TypeOfPAbBox.ChipPoolBox:
                        m_TempTalentBoxList = m_ChipListBoxList;
                        localIndex = ChipNum;
                        ChipNum++;
                        spawnNode = ChipParentNode;
                        m_colorType = ColorDef.FixedScanColor.ChipColor;
                        break;
                    case BasicTalentPAbBoxUI.TypeOfPAbBox.FixPoolBox:
                        m_TempTalentBoxList = m_FixedPAbBoxList;
                        localIndex = FixNum;
                        FixNum++;
                        spawnNode = FixedPAbParentNode;
                        m_colorType = ColorDef.FixedScanColor.FixedTalentColor;
                        break;
                    case BasicTalentPAbBoxUI.TypeOfPAbBox.RandomPoolBox:
                        m_TempTalentBoxList = m_RandomPAbBoxList;
                        localIndex = RandomNum;
                        RandomNum++;
                        spawnNode = RandomPAbParentNode;
                        m_colorType = ColorDef.FixedScanColor.RandomTalentColor;
                        break;
                }
                // localIndex equals the list count only when every box of the group is in use, so
                // exactly one box is spawned and appended. For example, 3 chip boxes and a 4th
                // chip give localIndex 3 and a new 4th box.
                if (localIndex >= m_TempTalentBoxList.Count)
                {
                    Transform tempTextBox = MainLevelScene.Instance.UIPool.Spawn(TalentBoxPre);
                    tempTextBox.GetComponent<RectTransform>().SetParent(spawnNode);
                    tempTextBox.localScale = new Vector3(1, 1, 1);
                    // SetParent keeps the world position by default, so local z is reset to 0 to
                    // keep the box on the panel's plane.
                    tempTextBox.localPosition = new Vector3(tempTextBox.localPosition.x, tempTextBox.localPosition.y,0);
                    m_TempTalentBoxList.Add(tempTextBox.GetComponent<ImageTextBox>());
                }
                // GetInfor must return at least two strings: the first becomes the name line in
                // the group's color and the second a line in normal text color.
                List<string> tTalentPAbStr = pAbList[i].GetInfor();
                m_TempTalentBoxList[localIndex].gameObject.SetActive(true);
                m_TempTalentBoxList[localIndex].SetContent(IconManager.GetPAbIcon(pAbList[i].RelativePAbID), ColorDef.GetColoredString(tTalentPAbStr[0],m_colorType)+
                    "\n"+ ColorDef.GetColoredString(tTalentPAbStr[1],ColorDef.FixedScanColor.NormalTextColor));
            }
            // 当没有达到上限时，关闭节点
            if (ChipNum < m_ChipListBoxList.Count)
            {
                for (int i = ChipNum; i < m_ChipListBoxList.Count; ++i)
                {
                    m_ChipListBoxList[i].gameObject.SetActive(false);
                }
            }
            if (FixNum < m_FixedPAbBoxList.Count)
            {
                for (int i = FixNum; i < m_FixedPAbBoxList.Count; ++i)
                {
                    m_FixedPAbBoxList[i].gameObject.SetActive(false);
                }
            }
            if (RandomNum < m_RandomPAbBoxList.Count)
            {
                for (int i = RandomNum; i < m_RandomPAbBoxList.Count; ++i)
                {
                    m_RandomPAbBoxList[i].gameObject.SetActive(false);
                }
            }

            // Slot 0 was hidden by the loop above when the group is empty, so it is shown again
            // here with plain, uncolored placeholder text.
            if(ChipNum==0)
            {
                m_ChipListBoxList[0].gameObject.SetActive(true);
                m_ChipListBoxList[0].SetContent(UITextManager.NoChipNow);
            }

            if(FixNum == 0)
            {
                m_FixedPAbBoxList[0].gameObject.SetActive(true);
                m_FixedPAbBoxList[0].SetContent(UITextManager.NoFixedTalentNow);
            }

            if(RandomNum == 0)
            {
                m_RandomPAbBoxList[0].gameObject.SetActive(true);
                m_RandomPAbBoxList[0].SetContent(UITextManager.NoRandomTalentNow);
            }
        }

        // Reads the level from MainLevelScene.PlayerSc rather than MyPlayer; a level other than
        // Lv1 to Lv3 leaves the sprite unchanged.
        switch (MainLevelScene.PlayerSc.CurAAbLevel)
        {
            case BasicBEActiveAb.LevelOfAAb.Lv1:
                LvImage.sprite = IconManager.IconIns.Lv1Icon;
                break;
            case BasicBEActiveAb.LevelOfAAb.Lv2:
                LvImage.sprite = IconManager.IconIns.Lv2Icon;
                break;
            case BasicBEActiveAb.LevelOfAAb.Lv3:
                LvImage.sprite = IconManager.IconIns.Lv3Icon;
                break;
        }
    }

    /// <summary>
    /// Only with a controller is ArmorBox selected, giving navigation a starting point; with
    /// keyboard and mouse nothing is selected.
    /// </summary>
    public void EnterByMap()
    {
        if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            CustomButton button = ArmorBox;
            button.Select();
        }
    }


    #region IUIModuleSwitcher接口实现
    /// <summary>
    /// Closes both detail panels, hides the panel and unhooks InputCheck; IsPropertyPanelOpened is
    /// not changed here.
    /// </summary>
    public void OnLeaveThisModule()
    {
        MachineLabUI.Instance.CloseEquippedGearDetailPanel();
        MachineLabUI.Instance.CloseInventoryDetailPanel();
        TotalPropertyPanel.gameObject.SetActive(false);
        UIManager.UIMInstance.ModuleAction -= InputCheck;
    }

    /// <summary>
    /// Hooks InputCheck into UIManager's ModuleAction, so closing and scrolling are checked
    /// whenever that action is invoked.
    /// </summary>
    public void OnEnterThisModule()
    {
        UIManager.UIMInstance.ModuleAction += InputCheck;
    }

    string IUIModuleSwitcher.GetName()
    {
        return this.name;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {

    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {

    }
    #endregion

    /// <summary>
    /// ResetCam, Cancel, PropertyPanel or Start closes the panel and leaves only the current
    /// module. Scrolling is checked in the same call from either stick or the D-pad. If the panel
    /// was just closed, ScrollMyPanel returns at once.
    /// </summary>
    protected void InputCheck()
    {
        {
            if (InputManager.GetButtonDown("ResetCam") || InputManager.GetButtonDown("Cancel") || InputManager.GetButtonDown("PropertyPanel"))
            {
                TogglePropertyPanel(false);
            }
            else if (InputManager.GetButtonDown("Start"))
            {
                TogglePropertyPanel(false);
            }
            if (InputManager.GetAxis("Vertical") > 0.2f || InputManager.GetAxis("VerticalR") > 0.2f || InputManager.GetButton("DPadUp"))
            {
                ScrollMyPanel(1);
            }
            else if (InputManager.GetAxis("Vertical") < -0.2f || InputManager.GetAxis("VerticalR") < -0.2f || InputManager.GetButton("DPadDown"))
            {
                ScrollMyPanel(-1);
            }
        }
    }
}
