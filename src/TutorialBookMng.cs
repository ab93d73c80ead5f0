/*
 * Drives the tutorial book panel: a list of topic tags on the left and, for the chosen tag, a
 * scrollable detail page. It fills every label from UITextManager and refills them when the
 * language changes. The book opens either normally, which switches the whole UI module and pauses
 * gameplay hooks, or in a temporary mode over the machine lab that closes one frame later.
 * Unlocking tags rebuilds the controller navigation between them in unlock order. While the module
 * is active, per-frame handlers are attached to UIManager.ModuleAction for the quit button, detail
 * scrolling and tag-list scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Rewired;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialBookMng : TagButtonManager, IUIModuleSwitcher
{
    #region UI Controller
    #region Tutorial Announcer Object 
    [Tooltip("")]
    public Text[] TutTag_BaseIntro;
    [Tooltip("")]
    public Text[] TutTag_Armor;
    [Tooltip("")]
    public Text[] TutTag_Engine;
    [Tooltip("")]
    public Text[] TutTag_Core;
    [Tooltip("")]
    public Text[] TutTag_Weapon;
    [Tooltip("")]
    public Text[] TutTag_MapTransport;
    [Tooltip("")]
    public Text[] TutTag_CarryWeight;

    public Text TutCont_BaseIntro_RobotDescript;
    public Text TutCont_BaseIntro_MachineDetail;
    public Text TutCont_Aromr_AromrDes;
    public Text TutCont_Aromr_ShieldDes;
    public Text TutCont_Aromr_StructDes;
    [Tooltip("身体技能介绍")]
    public Text TutCont_Aromr_AbilityDes;
    [Tooltip("身体技能强度")]
    public Text TutCont_Armor_AAbSt;
    [Tooltip("身体技能等级")]
    public Text TutCont_Armor_AbLv;
    [Tooltip("引擎基础描述文本")]
    public Text TutCont_Engine_EngineDes;
    [Tooltip("技能强度")]
    public Text TutCont_Engine_AbilityDes;
    [Tooltip("引擎技能")]
    public Text TutCont_Engine_AAbSt;
    [Tooltip("引擎技能等级")]
    public Text TutCont_Engine_AbLv;
    [Tooltip("过载机动")]
    public Text TutCont_Engine_OverDrive;
    [Tooltip("")]
    public Text TutCont_Core_CoreDes;
    [Tooltip("")]
    public Text TutCont_Core_ElecDes;
    [Tooltip("武器基础介绍")]
    public Text TutCont_Weapon_WeaponDes;
    [Tooltip("武器切换")]
    public Text TutCont_Weapon_SwDes;
    [Tooltip("武器热量描述")]
    public Text TutCont_Weapon_HeatDes;
    [Tooltip("主动散热描述")]
    public Text TutCont_Weapon_ActiveDissHeat;
    [Tooltip("武器过热状态")]
    public Text TutCont_Weapon_OverHeat;
    [Tooltip("")]
    public Text TutCont_Map_MapDes;
    [Tooltip("")]
    public Text TutCont_Map_TransDes;
    [Tooltip("")]
    public Text TutCont_Weight_WeightDes;
    [Tooltip("")]
    public Text TutCont_Weight_WeightPunish;

    #endregion

    [Tooltip("总体部分")]
    public GameObject MainPart;
    public OpenStateOfTutoBook TutoBookOpenState = OpenStateOfTutoBook.Closed;
    public ModeOfTutoBook TutoBookMode = ModeOfTutoBook.Null;
    #region 读CSV相关
    /// <summary>
    /// Parsed rows of the text table; filled by ReadGoalCSV and searched by GetDataByID.
    /// </summary>
    private string[][] DataArray;
    private string[] LineArray;
    private string[] CurrentDataArray;
    #endregion

    #region 滚动及列表初始化
    [HideInInspector]
    public List<TutorialBookTag> MyTagList = new List<TutorialBookTag>();
    [Tooltip("")]
    public ScrollRect TagScrRect;
    [Tooltip("")]
    public Scrollbar MyScrBar;
    /// <summary>
    /// Detail scroll views, indexed by the same position as MyTagList.
    /// </summary>
    public List<ScrollRect> DetailScrollRectList = new List<ScrollRect>();

    /// <summary>
    /// Set by ShowContentOfSelectedTag; ChangeToControllerMode selects it, so a tag must have been
    /// shown before that runs.
    /// </summary>
    protected TutorialBookTag m_CurTag;
    protected ScrollRect m_CurDetailScrollRect;
    #endregion

    #region 初始化可见标签列表
    [HideInInspector]
    public List<int> CurUnlockedTagIndexList = new List<int>();
    #endregion

    protected float ScrollSpd = 3f;
    /// <summary>
    /// Pixels moved per detail scroll step; ScrollDetailPanel divides it by the content height.
    /// </summary>
    protected float m_DetailPanelScrollSpd = 56f;
    [Tooltip("详细面板上移按钮")]
    public List<EventSingleButton> DetailPanelUpButton = new List<EventSingleButton>();
    [Tooltip("详细面板下移按钮")]
    public List<EventSingleButton> DetailPanelDownButton = new List<EventSingleButton>();

    [Tooltip("退出教程按钮")]
    public EventSingleButton Btn_Quit;
    [Tooltip("标题文本")]
    public Text Lab_Tutorial;

    [Tooltip("手柄按键提示")]
    public GameObject[] ControllerTipsList;

    [Tooltip("键鼠按键提示")]
    public GameObject[] KnMTipList;
    #region UI界面本地化

    /// <summary>
    /// Writes the current language's strings into every tag label and content text. It is called
    /// from Start and again on each language change. The engine ability strength and level texts
    /// reuse the same two strings as the armor ones.
    /// </summary>
    protected void UpdateUIText()
    {
        Lab_Tutorial.text = UITextManager.UITip_ShowTutor;

        foreach (Text tutTag_BaseIntro in TutTag_BaseIntro)
        {
            tutTag_BaseIntro.text = UITextManager.TutTag_BaseIntro;
        }
        foreach (Text tutTag_Armor in TutTag_Armor)
        {
            tutTag_Armor.text = UITextManager.TutTag_Armor;
        }
        foreach (Text tutTag_Engine in TutTag_Engine)
        {
            tutTag_Engine.text = UITextManager.TutTag_Engine;
        }
        foreach (Text tutTag_Core in TutTag_Core)
        {
            tutTag_Core.text = UITextManager.TutTag_Core;
        }
        foreach (Text tutTag_Weapon in TutTag_Weapon)
        {
            tutTag_Weapon.text = UITextManager.TutTag_Weapon;
        }
        foreach (Text tutTag_MapTransport in TutTag_MapTransport)
        {
            tutTag_MapTransport.text = UITextManager.TutTag_MapTransport;
        }
        foreach (Text tutTag_CarryWeight in TutTag_CarryWeight)
        {
            tutTag_CarryWeight.text = UITextManager.TutTag_CarryWeight;
        }

        TutCont_BaseIntro_RobotDescript.text = UITextManager.TutCont_BaseIntro_RobotDescript;
        TutCont_BaseIntro_MachineDetail.text = UITextManager.TutCont_BaseIntro_MachineDetail;
        TutCont_Aromr_AromrDes.text = UITextManager.TutCont_Aromr_AromrDes;
        TutCont_Aromr_ShieldDes.text = UITextManager.TutCont_Aromr_ShieldDes;
        TutCont_Aromr_StructDes.text = UITextManager.TutCont_Aromr_StructDes;
        TutCont_Aromr_AbilityDes.text = UITextManager.TutCont_Aromr_AbilityDes;
        TutCont_Armor_AAbSt.text = UITextManager.TutCont_AAb_AAbStrDes;
        TutCont_Armor_AbLv.text = UITextManager.TutCont_AAb_AAbLv;
        TutCont_Engine_EngineDes.text = UITextManager.TutCont_Engine_EngineDes;
        TutCont_Engine_AbilityDes.text = UITextManager.TutCont_Engine_Skill;
        TutCont_Engine_AAbSt.text = UITextManager.TutCont_AAb_AAbStrDes;
        TutCont_Engine_AbLv.text = UITextManager.TutCont_AAb_AAbLv;
        TutCont_Engine_OverDrive.text = UITextManager.TutCont_Engine_OverDrive;
        TutCont_Core_CoreDes.text = UITextManager.TutCont_Core_CoreDes;
        TutCont_Core_ElecDes.text = UITextManager.TutCont_Core_ElecDes;
        TutCont_Weapon_WeaponDes.text = UITextManager.TutCont_Weapon_WeaponDes;
        TutCont_Weapon_SwDes.text = UITextManager.TutCont_Weapon_SwDes;
        TutCont_Weapon_ActiveDissHeat.text = UITextManager.TutCont_Weapon_ActiveDissHeat;
        TutCont_Weapon_HeatDes.text = UITextManager.TutCont_Weapon_HeatDes;
        TutCont_Weapon_OverHeat.text = UITextManager.TutCont_Weapon_OverHeat;
        TutCont_Map_MapDes.text = UITextManager.TutCont_Map_MapDes;
        TutCont_Map_TransDes.text = UITextManager.TutCont_Map_TransDes;
        TutCont_Weight_WeightDes.text = UITextManager.TutCont_Weight_WeightDes;
        TutCont_Weight_WeightPunish.text = UITextManager.TutCont_Weight_WeightPunish;
    }
    #endregion
    #region 组件功能
    #region 初始化方法
    /// <summary>
    /// Each tag button must carry a TutorialBookTag component. Its TagIndex is set to its list
    /// position, which ShowContentOfSelectedTag and UpdateNav rely on. Up and down buttons scroll
    /// the detail page on both a click and a hold.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        MyTagList.Clear();
        for (int i = 0; i < TagButtonList.Count; i++)
        {
            MyTagList.Add(TagButtonList[i].GetComponent<TutorialBookTag>());
            TagButtonList[i].TagIndex = i;
            MyTagList[i].MyTutoBookMng = this;
        }
        MainPart.SetActive(false);

        for (int i = 0; i < DetailPanelUpButton.Count; i++)
        {
            int k = i;
            DetailPanelUpButton[k].OnClickEvent += () => { ScrollDetailPanel(1); };
            DetailPanelUpButton[k].OnHoldClickEvent += () => { ScrollDetailPanel(1); };
        }
        for (int i = 0; i < DetailPanelDownButton.Count; i++)
        {
            int k = i;
            DetailPanelDownButton[k].OnClickEvent += () => { ScrollDetailPanel(-1); };
            DetailPanelDownButton[k].OnHoldClickEvent += () => { ScrollDetailPanel(-1); };
        }
        Btn_Quit.OnClickEvent += () => ExitTutorialBook();
    }
    #endregion

    /// <summary>
    /// Subscribes after the first fill, so later language switches refresh all labels.
    /// </summary>
    private void Start()
    {
        UpdateUIText();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
    }

    #endregion
    #region 介绍界面本地化
    #region 读文件加载
    /// <summary>
    /// Splits the resource on '\r', so with CRLF endings every line after the first starts with
    /// '\n'. Row 0 (the header) and the last piece after the final '\r' are skipped, and
    /// DataArray[0] stays null. Fields are separated by '|'.
    /// </summary>
    private void ReadGoalCSV(string path)
    {
        TextAsset binData = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        LineArray = binData.text.Split('\r');
        DataArray = new string[LineArray.Length - 1][];
        for (int i = 1; i < LineArray.Length - 1; i++)
        {
            DataArray[i] = LineArray[i].Split('|');
        }
    }

    /// <summary>
    /// Matches the first field against "\n" plus the id, consistent with the '\r' split above; e.g.
    /// id 12 matches a row whose first field is "\n12". The match is also kept in CurrentDataArray.
    /// If no row matches, the method logs and returns null.
    /// </summary>
    private string[] GetDataByID(int id)
    {
        for (int i = 1; i < LineArray.Length - 1; i++)
        {
            string tmpLine = string.Format("\n{0}", id);

            if (DataArray[i][0] == tmpLine)
            {
                CurrentDataArray = DataArray[i];
                return CurrentDataArray;
            }
        }
        Debug.Log("无法找到对应ID : " + id);
        return null;
    }
    #endregion
    #endregion
    #region 公有方法
    /// <summary>
    /// Set only by OpenManualByPauseMenu; the next close reopens the pause menu and clears it.
    /// </summary>
    private bool m_openPauseMenuAfterClose = false;
    public void OpenManualByPauseMenu()
    {
        m_openPauseMenuAfterClose = true;
        ToggleTutorialBookPanel(true);
    }
    /// <summary>
    /// Opening resets the tag list to the top, shows tag 0 and rebuilds navigation. Closing undoes
    /// the module switch, restores player control and the map in the tutorial scene, sets time
    /// scale back to 1 and clears every tag's chosen and hover state.
    /// </summary>
    public void ToggleTutorialBookPanel(bool toggle)
    {
        MainPart.SetActive(toggle);

        if (toggle)
        {
            TutoBookOpenState = OpenStateOfTutoBook.Opened;
            UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.TutorialBook);
            TutoBookMode = ModeOfTutoBook.Normal;

            TagScrRect.verticalNormalizedPosition = 1;

            ShowContentOfSelectedTag(0);
            AutoFirstTagChosen();

            UIManager.UIMInstance.EnterNewModule(this);

            UpdateNav();
        }
        else
        {
            TutoBookOpenState = OpenStateOfTutoBook.Closed;
            UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
            TutoBookMode = ModeOfTutoBook.Null;

            if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
            {
                TutorialManager.TutorialMngIns.MyPlayer.TogglePlayerActionPermit(true, TutorialManager.TutorialMngIns.gameObject);
                TutorialManager.TutorialMngIns.DealOnExitTutorialBook();

                if (TutorialManager.TutorialMngIns.CheckMap)
                {
                    UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, TutorialManager.TutorialMngIns.gameObject);
                    TutorialManager.TutorialMngIns.CheckMap = false;
                }
            }

            MainLevelScene.ChangeTimeScale(1);

            // Both states are cleared so no tag still looks highlighted when the book opens again.
            for (int i = 0; i < TagButtonList.Count; i++)
            {
                TagButtonList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
                TagButtonList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            }

            UIManager.UIMInstance.LeaveCurModule();
            // Selection is cleared before the pause menu is called, so no book element stays
            // selected under it.
            if (m_openPauseMenuAfterClose)
            {
                TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                MainPauseMenu.CalloutMenu();
                m_openPauseMenuAfterClose = false;
            }

        }
    }
    /// <summary>
    /// Temporary mode over the machine lab: lab actions are blocked while the book is shown, and
    /// the lab's focus is dropped on open. Closing hides the panel at once but leaves the module on
    /// the next frame through DelyClose.
    /// </summary>
    public void TemporarilyToggleBookPanel(bool toggle)
    {
        MainPart.SetActive(toggle);
        if (UIManager.UIMInstance.CurUITotalModule == UIManager.TotalModuleOfUI.MachineLab) 
        {
            MachineLabUI.Instance.ToggleActPermission(!toggle, gameObject);
        }
        if (toggle)
        {
            TutoBookOpenState = OpenStateOfTutoBook.Opened;
            TutoBookMode = ModeOfTutoBook.TempMode;
            MachineLabUI.Instance.OnLostFocusOnEquippedBox();
            MachineLabUI.Instance.OnLostFocusOnInventoryEle();
            UIManager.UIMInstance.EnterNewModule(this);
        }
        else
        {
            // The null check stops a second close request from starting another coroutine while
            // one is pending.
            if(m_DelyClose == null)
            {
                m_DelyClose = StartCoroutine(DelyClose());
            }
        }

        TutorialManager.TutorialMngIns.DealOnExitTempTutorBook();
    }
    protected Coroutine m_DelyClose;
    /// <summary>
    /// Waits one frame, then resets state and leaves the module; it clears its own handle so a
    /// later close can start it again.
    /// </summary>
    protected IEnumerator DelyClose()
    {
        yield return null;
        TutoBookOpenState = OpenStateOfTutoBook.Closed;
        TutoBookMode = ModeOfTutoBook.Null;
        UIManager.UIMInstance.LeaveCurModule();
        m_DelyClose = null;
    }

    /// <summary>
    /// Hides every tag's content, then shows the one whose TagIndex matches and records it and the
    /// detail view at the same list position. The tips shown follow the input device; only
    /// controller input moves selection to the tag.
    /// </summary>
    public void ShowContentOfSelectedTag(int selectedTagIndex)
    {
        for (int i = 0; i < MyTagList.Count; i++)
        {
            MyTagList[i].ToggleMyContent(false);
            if (MyTagList[i].TagIndex == selectedTagIndex)
            {
                MyTagList[i].ToggleMyContent(true);
                m_CurTag = MyTagList[i];
                m_CurDetailScrollRect = DetailScrollRectList[i];
                switch (InputManager.Ins.InputEquipmentType)
                {
                    case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                        ToggleTips(false, ControllerTipsList);
                        ToggleTips(true, KnMTipList);
                        break;
                    case InputManager.TypeOfInputEquipment.Controller:
                        ToggleTips(true, ControllerTipsList);
                        ToggleTips(false, KnMTipList);
                        MyTagList[i].Select();
                        break;
                    default:
                        ToggleTips(false, ControllerTipsList);
                        ToggleTips(true, KnMTipList);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no detail view is current or it is inactive. Any direction other than 1 is
    /// treated as -1. The step is speed over content height; e.g. 56 / 1120 = 0.05 of the
    /// normalized range per call.
    /// </summary>
    public void ScrollDetailPanel(int towardIndex)
    {

        if (m_CurDetailScrollRect)
        {
            if (!m_CurDetailScrollRect.gameObject.activeSelf)
                return;
            towardIndex = towardIndex == 1 ? 1 : -1;
            m_CurDetailScrollRect.verticalNormalizedPosition = m_CurDetailScrollRect.verticalNormalizedPosition + m_DetailPanelScrollSpd / (m_CurDetailScrollRect.content.rect.height) * towardIndex;
        }
    }
    /// <summary>
    /// Called every frame while input is held; it moves 3 normalized units per second of unscaled
    /// time, so it is unaffected by Time.timeScale.
    /// </summary>
    public void TagPanelScrollKeepUp()
    {
        if (TagScrRect == null)
            return;
        TagScrRect.normalizedPosition += new Vector2(0, ScrollSpd) * Time.unscaledDeltaTime;
    }
    public void TaglPanelScrollKeepDown()
    {
        if (TagScrRect == null)
            return;
        TagScrRect.normalizedPosition += new Vector2(0, -ScrollSpd) * Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Hides both each tag's content and the tag object itself.
    /// </summary>
    public void LockAllTag()
    {
        for (int i = 0; i < MyTagList.Count; i++)
        {
            MyTagList[i].ToggleMyContent(false);
            MyTagList[i].gameObject.SetActive(false);
        }
    }
    public void UnlockAllTag()
    {
        List<int> TempTargetIndex = new List<int>();
        for (int i = 0; i < MyTagList.Count; i++)
        {
            TempTargetIndex.Add(MyTagList[i].TagIndex);
        }
        UnlockAListOfTagContent(TempTargetIndex);
        HideUnlockedTagNewIcon();
    }

    /// <summary>
    /// Indexes are appended without a duplicate check. Each matching tag is unlocked, the list is
    /// scrolled after a frame and navigation is rebuilt over the whole unlocked list.
    /// </summary>
    public void UnlockAListOfTagContent(List<int> assignedTagIndex)
    {
        for (int j = 0; j < assignedTagIndex.Count; j++)
        {
            CurUnlockedTagIndexList.Add(assignedTagIndex[j]);
        }

        for (int i = 0; i < MyTagList.Count; i++)
        {
            for (int j = 0; j < assignedTagIndex.Count; j++)
            {
                if (MyTagList[i].TagIndex == assignedTagIndex[j])
                {
                    MyTagList[i].UnlockThisTag();
                }
            }
        }
        StartCoroutine(AdjustTagScrollRectView());
        UpdateNav();
    }

    /// <summary>
    /// Hides the new-tag icon on every tag whose index is in the unlocked list.
    /// </summary>
    public void HideUnlockedTagNewIcon()
    {
        for (int i = 0; i < MyTagList.Count; i++)
        {
            for (int j = 0; j < CurUnlockedTagIndexList.Count; j++)
            {
                if (MyTagList[i].TagIndex == CurUnlockedTagIndexList[j])
                {
                    MyTagList[i].HideNewTagIcon();
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame, then sets the tag list to normalized position (0, 0).
    /// </summary>
    public IEnumerator AdjustTagScrollRectView()
    {
        yield return null;
        TagScrRect.normalizedPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// After a 0.8 s delay it opens the temporary book and unlocks and chooses tag 1. New icons are
    /// hidden before the unlock, so only tags unlocked earlier lose theirs.
    /// </summary>
    public IEnumerator TempOpenForMLabTuotorial()
    {
        yield return new WaitForSeconds(0.8f);
        TemporarilyToggleBookPanel(true);
        HideUnlockedTagNewIcon();
        List<int> TempUnLockList = new List<int>() { 1 };
        UnlockAListOfTagContent(TempUnLockList);
        ChooseTagByIndex(TempUnLockList[0]);
    }
    #endregion
    #region Nav设置
    private Navigation _btnNav;
    private int _targetIndex;
    /// <summary>
    /// Links unlocked tags up and down in unlock order, with no left or right links; e.g. unlocked
    /// [0, 3, 5] gives tag 3 up to 0 and down to 5, and the ends get null. Indexing MyTagList by
    /// TagIndex works because Awake made them equal.
    /// </summary>
    protected void UpdateNav()
    {
        _btnNav.mode = Navigation.Mode.Explicit;
        for (int i = 0; i < CurUnlockedTagIndexList.Count; i++)
        {
            _targetIndex = i - 1;
            _btnNav.selectOnUp = _targetIndex > -1 ? MyTagList[CurUnlockedTagIndexList[_targetIndex]] : null;
            _targetIndex = i + 1;
            _btnNav.selectOnDown = _targetIndex < (CurUnlockedTagIndexList.Count) ? MyTagList[CurUnlockedTagIndexList[_targetIndex]] : null;
            _btnNav.selectOnLeft = null;
            _btnNav.selectOnRight = null;

            MyTagList[CurUnlockedTagIndexList[i]].navigation = _btnNav;
        }
    }
    #endregion
    #region IUI初始化部分
    /// <summary>
    /// Adds three per-frame handlers; OnLeaveThisModule removes the same three, so enter and leave
    /// must pair or handlers run more than once.
    /// </summary>
    void IUIModuleSwitcher.OnEnterThisModule()
    {

        UIManager.UIMInstance.ModuleAction += InputCheck;
        UIManager.UIMInstance.ModuleAction += ScrollTtutPage;
        UIManager.UIMInstance.ModuleAction += ScrollTutorialTag;
    }

    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        UIManager.UIMInstance.ModuleAction -= InputCheck;
        UIManager.UIMInstance.ModuleAction -= ScrollTtutPage;
        UIManager.UIMInstance.ModuleAction -= ScrollTutorialTag;
    }

    string IUIModuleSwitcher.GetName()
    {
        return gameObject.name;
    }

    /// <summary>
    /// The "Start" button closes the book in whichever mode it was opened.
    /// </summary>
    protected void InputCheck()
    {
        if (InputManager.GetButtonDown("Start"))
        {
            ExitTutorialBook();
        }
    }

    public void ExitTutorialBook()
    {
        if (TutoBookMode != ModeOfTutoBook.TempMode)
            ToggleTutorialBookPanel(false);
        else
            TemporarilyToggleBookPanel(false);
    }

    /// <summary>
    /// The vertical axis also drives ScrollTutorialTag: beyond 0.2 both the detail page and the tag
    /// list move, while between 0.1 and 0.2 only the tag list does.
    /// </summary>
    public void ScrollTtutPage()
    {
        if ((InputManager.GetAxis("MouseScrollWheel") > 0) || (InputManager.GetAxis("Vertical") > 0.2f))
        {
            ScrollDetailPanel(1);
        }
        else if ((InputManager.GetAxis("MouseScrollWheel") < 0) || (InputManager.GetAxis("Vertical") < -0.2f))
        {
            ScrollDetailPanel(-1);
        }
    }

    public void ScrollTutorialTag()
    {
        var moveY = InputManager.GetAxis("Vertical");
        if ((moveY > 0.1f))
        {
            TagPanelScrollKeepUp();

        }
        else if (moveY < -0.1f)
        {
            TaglPanelScrollKeepDown();
        }
    }
    /// <summary>
    /// Clears the pointer-hover object, swaps to controller tips and selects the current tag.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {

        StandardInputModule.ClearCurPEnterObj(-1);
        ToggleTips(true, ControllerTipsList);
        ToggleTips(false, KnMTipList);
        m_CurTag.Select();
    }

    /// <summary>
    /// Clears the controller selection and shows keyboard and mouse tips.
    /// </summary>
    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        StandardInputModule.ClearCurSelectObj();
        ToggleTips(false, ControllerTipsList);
        ToggleTips(true, KnMTipList);
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }
    #endregion
    
    protected void ToggleTips(bool toggle,GameObject[] targetList)
    {
        for (int i = 0; i < targetList.Length; i++)
        {
            targetList[i].SetActive(toggle);
        }
    }
    #endregion

    #region 枚举
    /// <summary>
    /// TempMode marks an opening through TemporarilyToggleBookPanel; ExitTutorialBook uses it to
    /// pick the close path.
    /// </summary>
    public enum ModeOfTutoBook
    {
        Null, Normal, TempMode
    }

    public enum OpenStateOfTutoBook
    {
        Closed, Opened
    }
    #endregion
}
