/*
 * Runs the settings menu: a row of primary buttons opens one of four sub pages (game, graph,
 * sound, key binding), and shared Use Default, Confirm and Back buttons act on whichever page is
 * current. Each Show method first asks the current page, through CheckCanDireQuit(false), whether
 * it may be left. If not, the switch is parked in CheckEndEvent until JumpToNextPage replays it.
 * Opening and closing a sub page also moves the pause menu to level Third or Second, or sets the
 * title screen's module when no pause menu exists. Setting changes are saved through
 * SettingRecordMng after Use Default, Confirm and leaving from the title screen.
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingMenu : MonoBehaviour
{
    public enum CUR_PAGE
    {
        GAME_SETTING,
        GRAPH_SETTING,
        SOUND_SETTING,
        KEY_BINDING,
    }

    /// <summary>
    /// Set by OnEnable and by each Show method once the switch actually happens; a deferred switch
    /// leaves it on the old page.
    /// </summary>
    public CUR_PAGE CurPage { get { return m_CurPage; } }

    [Header("")]
    [Tooltip("")]
    public GameObject BtnRoot;
    [Tooltip("")]
    public CustomButton Btn_GameSetting;
    [Tooltip("")]
    public Selectable Btn_DefSelect_GameSetting;
    [Tooltip("")]
    public CustomButton Btn_GraphSetting;
    [Tooltip("")]
    public Selectable Btn_DefSelect_GraphSetting;
    [Tooltip("")]
    public CustomButton Btn_SoundSetting;
    [Tooltip("")]
    public Selectable Btn_DefSelect_SoundSetting;
    [Tooltip("")]
    public CustomButton Btn_KeyBind;
    [SerializeField]
    [Tooltip("")]
    protected CustomButton Btn_BackFromSubPage;
    [Tooltip("")]
    public Selectable Btn_DefSelect_KeyBind;
    /// <summary>
    /// 设置页面静态物体
    /// </summary>
    [Header("")]
    [Tooltip("")]
    public GamePlaySetting SubPage_GameSettingRoot;
    [Tooltip("")]
    public GraphSetting SubPage_GraphSettingRoot;
    [Tooltip("")]
    public SoundSetting SubPage_SoundSettingRoot;
    [Tooltip("")]
    public KeyBindMenu SubPage_KeyBind;
    [Tooltip("")]
    public Text Lab_SubPage;
    /// <summary>
    /// 通用内容
    /// </summary>
    protected CustomButton m_LastSingleButton;
    [Header("通用按钮相关")]
    [Tooltip("")]
    public CustomButton Btn_UseDefVal;
    [Tooltip("")]
    public CustomButton Btn_Comfirm;
    [Tooltip("")]
    public CustomButton Btn_Back;
    /// <summary>
    /// Becomes the Confirm button's up-navigation target only while the graph page is shown; the
    /// other pages clear that link.
    /// </summary>
    [Tooltip("")]
    public Selectable GraphSelectPart;
    [Tooltip("子页面跳出按钮")]
    public CustomButton Btn_SubPageBack;
    /// <summary>
    /// The sub page now shown, or last shown; Use Default, Confirm, Back and the leave checks all
    /// act on it.
    /// </summary>
    protected BasicSettingPage m_LastPage;
    protected CUR_PAGE m_CurPage;
    /// <summary>
    /// 禁跳检查结束事件
    /// </summary>
    public event CheckEndHandle CheckEndEvent;
    /// <summary>
    /// 通用确认框内容
    /// </summary>
    [Header("通用确认框相关")]
    [Tooltip("通用确认框")]
    public UIConfirmBox ConfirmBox;
    [Tooltip("")]
    public GameObject ControlBlocklMask;
    /// <summary>
    /// Writes each label to both the normal and the pointer-enter text, so a button reads the same
    /// hovered or not. Start reruns it on every language change, and OnDestroy removes that
    /// handler.
    /// </summary>
    private void UpdateUIText()
    {
        Btn_GameSetting.RelText.text = Btn_GameSetting.RelTextOnPEnter.text = UITextManager.PM_Sec_GameSetting;
        Btn_GraphSetting.RelText.text = Btn_GraphSetting.RelTextOnPEnter.text = UITextManager.PM_Sec_GraphSetting;
        Btn_SoundSetting.RelText.text = Btn_SoundSetting.RelTextOnPEnter.text = UITextManager.PM_Sec_SoundSetting;
        Btn_KeyBind.RelText.text = Btn_KeyBind.RelTextOnPEnter.text = UITextManager.PM_Sec_KeySetting;
        Btn_UseDefVal.RelText.text = Btn_UseDefVal.RelTextOnPEnter.text = UITextManager.PM_Sec_UseDefValue;
        Btn_Comfirm.RelText.text = Btn_Comfirm.RelTextOnPEnter.text = UITextManager.PM_Sec_Confirm;
        Btn_Back.RelText.text = Btn_Back.RelTextOnPEnter.text = UITextManager.PM_Sec_Back;
        Btn_SubPageBack.RelText.text = Btn_SubPageBack.RelTextOnPEnter.text = UITextManager.PM_Sec_Back;
    }

    /// <summary>
    /// Gives three sub pages a back-reference to this menu (the key-binding page gets none here),
    /// then wires every button.
    /// </summary>
    void Start()
    {
        //初始化
        SubPage_GameSettingRoot.TotalSettingMenu = this;
        SubPage_GraphSettingRoot.TotalSettingMenu = this;
        SubPage_SoundSettingRoot.TotalSettingMenu = this;
        UpdateUIText();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
        //一级按钮注册
        Btn_GameSetting.OnPointerClickEvent_Confirm += ShowGameSetting;
        Btn_GameSetting.OnSubmitDownEvent += ShowGameSetting;
        Btn_GraphSetting.OnPointerClickEvent_Confirm += ShowGraphSetting;
        Btn_GraphSetting.OnSubmitDownEvent += ShowGraphSetting;
        Btn_GraphSetting.gameObject.SetActive(true);
        Btn_SoundSetting.OnPointerClickEvent_Confirm += ShowSoundSetting;
        Btn_SoundSetting.OnSubmitDownEvent += ShowSoundSetting;
        Btn_KeyBind.OnPointerClickEvent_Confirm += ShowKeySetting;
        Btn_KeyBind.OnSubmitDownEvent += ShowKeySetting;
        //二级页面按钮注册
        Btn_UseDefVal.OnPointerClickEvent_Confirm += UseDefValue;
        Btn_UseDefVal.OnSubmitDownEvent += UseDefValue;
        Btn_Comfirm.OnPointerClickEvent_Confirm += ConfirmAdjust;
        Btn_Comfirm.OnSubmitDownEvent += ConfirmAdjust;
        Btn_Back.OnPointerClickEvent_Confirm += CloseCurThirdPage;
        Btn_Back.OnSubmitDownEvent += CloseCurThirdPage;
        // The sub-page back button's action is fixed once, by the scene current at Start; scenes
        // other than the two below get no handler.
        switch (TotalMMManager.TotalMMMng.CurBaseScene)
        {
            case TotalMMManager.GameBaseScene.TitleScene:
                Btn_SubPageBack.OnPointerClickEvent_Confirm += QuitAsGameTitleOptionPage;
                Btn_SubPageBack.OnSubmitDownEvent += QuitAsGameTitleOptionPage;
                break;
            case TotalMMManager.GameBaseScene.MainLevel:
                // In the main level the button hides itself before handing control back to the
                // pause menu.
                Btn_SubPageBack.OnPointerClickEvent_Confirm +=  delegate ()
                {
                    Btn_SubPageBack.gameObject.SetActive(false);
                    MainPauseMenu.CallbackMenu();
                };
                Btn_SubPageBack.OnSubmitDownEvent += delegate ()
                {
                    Btn_SubPageBack.gameObject.SetActive(false);
                    MainPauseMenu.CallbackMenu();
                };
                break;
        }
        // Unity runs OnEnable before Start, so this second call finds m_LastSingleButton already
        // set and hides the game-setting page before resetting the state to it.
        OnEnable();//自动激活一次默认页面
    }
    /// <summary>
    /// Resets the current page to game settings each time the menu is enabled. m_LastPage is only
    /// hidden when a button was recorded before, which guards the very first call, when m_LastPage
    /// is still null.
    /// </summary>
    private void OnEnable()
    {
        if (m_LastSingleButton)
            m_LastPage.gameObject.SetActive(false);
        m_LastPage = SubPage_GameSettingRoot;
        m_LastSingleButton = Btn_GameSetting;
        Btn_SubPageBack.gameObject.SetActive(true);
        m_CurPage = CUR_PAGE.GAME_SETTING;
    }
    /// <summary>
    /// Gives the first primary button focus, so a controller user starts on it.
    /// </summary>
    public void EnterSecondPage()
    {
        Btn_GameSetting.Select();
    }
    private void OnDestroy()
    {
        UITextManager.Instance.OnLangChangeEvent -= UpdateUIText;
    }
    /// <summary>
    /// Reports false when no page has been shown yet. Otherwise it passes on the current page's own
    /// verdict, asked with true, unlike the false the Show methods pass.
    /// </summary>
    public bool CanDireQuit()
    {
        if (!m_LastPage)
            return false;
        if (!m_LastPage.CheckCanDireQuit(true)) return false;
        return true;
    }
    /// <summary>
    /// Switches to the game page, the model for the other three Show methods. Confirm stays hidden
    /// here, since only the graph page shows it.
    /// </summary>
    public void ShowGameSetting()
    {
        // Navigation is a struct, so it must be copied, changed and assigned back for the change
        // to take effect.
        Navigation tarNav = Btn_Comfirm.navigation;
        tarNav.selectOnUp = null;
        Btn_Comfirm.navigation = tarNav;
        Lab_SubPage.text = UITextManager.PM_Sec_GameSetting;
        // The menu level changes before the leave check, so it moves even when the switch is
        // deferred below.
        if (MainPauseMenu.InsMenu)
            MainPauseMenu.InsMenu.OnMenuLevelChange(MainPauseMenu.LEVEL_OF_MENU.Third);
        else
            TitleInterfaceMng.TitleInfMngIns.CurTitleInterfaceModule = TitleInterfaceMng.ModuleOfTitleInterface.OptionDetail;
        // The check runs when the target differs from the last chosen button, or when a deferral
        // is pending. Example: the user on the graph page picks Game and the graph page refuses.
        // Game is stored in CheckEndEvent and m_LastSingleButton becomes Btn_GameSetting. When
        // JumpToNextPage later clears the event and calls this again, both conditions are false,
        // so the check is skipped and the switch completes.
        if (m_LastSingleButton != Btn_GameSetting || CheckEndEvent != null)
        {
            if(!m_LastPage.CheckCanDireQuit(false))
            {
                // Plain assignment, so a newer refused switch replaces an older pending one; at
                // most one is held.
                CheckEndEvent = ShowGameSetting;
                m_LastSingleButton = Btn_GameSetting;
                return;
            }
        }
        m_LastSingleButton = Btn_GameSetting;
        // With a controller, the page's default control gets focus. OnSelect is also called with
        // the mouse pointer data (id -1).
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_DefSelect_GameSetting.Select();
            Btn_DefSelect_GameSetting.OnSelect(StandardInputModule.GetPointerEventData(-1));
        }
        // Hide the old page before reassigning m_LastPage, or it would stay visible under the new
        // one.
        m_LastPage.gameObject.SetActive(false);
        m_LastPage = SubPage_GameSettingRoot;
        m_LastPage.gameObject.SetActive(true);
        m_CurPage = CUR_PAGE.GAME_SETTING;
        BtnRoot.SetActive(false);
        Btn_Comfirm.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(true);
        Btn_SubPageBack.gameObject.SetActive(false);
    }
    /// <summary>
    /// Like ShowGameSetting, but Confirm is shown and its up navigation leads into GraphSelectPart.
    /// </summary>
    public void ShowGraphSetting()
    {
        Navigation tarNav = Btn_Comfirm.navigation;
        tarNav.selectOnUp = GraphSelectPart;
        Btn_Comfirm.navigation = tarNav;
        Lab_SubPage.text = UITextManager.PM_Sec_GraphSetting;
        if (MainPauseMenu.InsMenu)
            MainPauseMenu.InsMenu.OnMenuLevelChange(MainPauseMenu.LEVEL_OF_MENU.Third);
        else
            TitleInterfaceMng.TitleInfMngIns.CurTitleInterfaceModule = TitleInterfaceMng.ModuleOfTitleInterface.OptionDetail;
        if (m_LastSingleButton != Btn_GraphSetting || CheckEndEvent != null)
        {
            if (!m_LastPage.CheckCanDireQuit(false))
            {
                CheckEndEvent = ShowGraphSetting;
                m_LastSingleButton = Btn_GraphSetting;
                return;
            }
        }
        m_LastSingleButton = Btn_GraphSetting;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_DefSelect_GraphSetting.Select();
            Btn_DefSelect_GraphSetting.OnSelect(StandardInputModule.GetPointerEventData(-1));
        }
        m_LastPage.gameObject.SetActive(false);
        m_LastPage = SubPage_GraphSettingRoot;
        m_LastPage.gameObject.SetActive(true);
        m_CurPage = CUR_PAGE.GRAPH_SETTING;
        BtnRoot.SetActive(false);
        Btn_Comfirm.gameObject.SetActive(true);
        Btn_Back.gameObject.SetActive(true);
        Btn_SubPageBack.gameObject.SetActive(false);
    }
    public void ShowSoundSetting()
    {
        Navigation tarNav = Btn_Comfirm.navigation;
        tarNav.selectOnUp = null;
        Btn_Comfirm.navigation = tarNav;
        Lab_SubPage.text = UITextManager.PM_Sec_SoundSetting;
        if (MainPauseMenu.InsMenu)
            MainPauseMenu.InsMenu.OnMenuLevelChange(MainPauseMenu.LEVEL_OF_MENU.Third);
        else
            TitleInterfaceMng.TitleInfMngIns.CurTitleInterfaceModule = TitleInterfaceMng.ModuleOfTitleInterface.OptionDetail;
        if (m_LastSingleButton != Btn_SoundSetting || CheckEndEvent != null)
        {
            if (!m_LastPage.CheckCanDireQuit(false))
            {
                CheckEndEvent = ShowSoundSetting;
                m_LastSingleButton = Btn_SoundSetting;
                return;
            }
        }
        m_LastSingleButton = Btn_SoundSetting;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_DefSelect_SoundSetting.Select();
            Btn_DefSelect_SoundSetting.OnSelect(StandardInputModule.GetPointerEventData(-1));
        }
        m_LastPage.gameObject.SetActive(false);
        m_LastPage = SubPage_SoundSettingRoot;
        m_LastPage.gameObject.SetActive(true);
        m_CurPage = CUR_PAGE.SOUND_SETTING;
        BtnRoot.SetActive(false);
        Btn_Comfirm.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(true);
        Btn_SubPageBack.gameObject.SetActive(false);
    }
    /// <summary>
    /// Like ShowGameSetting, but no control is given focus for controller users.
    /// </summary>
    public void ShowKeySetting()
    {
        Navigation tarNav = Btn_Comfirm.navigation;
        tarNav.selectOnUp = null;
        Btn_Comfirm.navigation = tarNav;
        Lab_SubPage.text = UITextManager.PM_Sec_KeySetting;
        if (MainPauseMenu.InsMenu)
            MainPauseMenu.InsMenu.OnMenuLevelChange(MainPauseMenu.LEVEL_OF_MENU.Third);
        else
            TitleInterfaceMng.TitleInfMngIns.CurTitleInterfaceModule = TitleInterfaceMng.ModuleOfTitleInterface.OptionDetail;
        if (m_LastSingleButton != Btn_KeyBind || CheckEndEvent != null)
        {
            if (!m_LastPage.CheckCanDireQuit(false))
            {
                CheckEndEvent = ShowKeySetting;
                m_LastSingleButton = Btn_KeyBind;
                return;
            }
        }
        m_LastSingleButton = Btn_KeyBind;
        m_LastPage.gameObject.SetActive(false);
        m_LastPage = SubPage_KeyBind;
        m_LastPage.gameObject.SetActive(true);
        m_CurPage = CUR_PAGE.KEY_BINDING;
        BtnRoot.SetActive(false);
        Btn_Comfirm.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(true);
        Btn_SubPageBack.gameObject.SetActive(false);
        SubPage_KeyBind.gameObject.SetActive(true);
    }
    /// <summary>
    /// Clears CheckEndEvent before invoking the handler. The Show method then sees no pending event
    /// and skips the leave check; without this it would ask again and defer itself once more.
    /// </summary>
    public void JumpToNextPage()
    {
        if (CheckEndEvent != null)
        {
            CheckEndHandle handler = CheckEndEvent;
            CheckEndEvent = null;
            handler();
        }
    }
    /// <summary>
    /// Resets the current page to defaults and saves at once.
    /// </summary>
    public void UseDefValue()
    {
        m_LastPage.UseDefValue();
        SettingRecordMng.GameSettingMngIns.SaveGameSetting();
    }
    /// <summary>
    /// Applies the current page's pending changes, then saves.
    /// </summary>
    public void ConfirmAdjust()
    {
        m_LastPage.ConfirmChange();
        SettingRecordMng.GameSettingMngIns.SaveGameSetting();
    }
    /// <summary>
    /// Returns from a sub page to the primary buttons, unless the current page's AbleToQuitThisPage
    /// refuses, in which case nothing changes.
    /// </summary>
    public void CloseCurThirdPage()
    {
        //若设置页面可以立刻关闭
        if (!m_LastPage.AbleToQuitThisPage()) return;
        m_LastPage.gameObject.SetActive(false);
        Btn_GameSetting.gameObject.SetActive(true);
        Btn_GraphSetting.gameObject.SetActive(true);
        Btn_SoundSetting.gameObject.SetActive(true);
        Btn_KeyBind.gameObject.SetActive(true);
        Btn_Comfirm.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(false);
        Btn_SubPageBack.gameObject.SetActive(true);
        BtnRoot.SetActive(true);
        Lab_SubPage.text = UITextManager.PM_Primary_Setting;
        if (MainPauseMenu.InsMenu)
            MainPauseMenu.InsMenu.OnMenuLevelChange(MainPauseMenu.LEVEL_OF_MENU.Second);
        else
            TitleInterfaceMng.TitleInfMngIns.CurTitleInterfaceModule = TitleInterfaceMng.ModuleOfTitleInterface.Option;
        // Keyboard and mouse get the virtual cursor back. A controller gets focus on the first
        // primary button instead, with the cursor hidden.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                VirtualCursorManager.ToggleCursorVisible(true);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                Btn_GameSetting.Select();
                VirtualCursorManager.ToggleCursorVisible(false);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Leaves the whole settings menu the way the current scene needs: close the title option page,
    /// or return to the pause menu.
    /// </summary>
    public void CheckBackToPauseMenuOrLeaveSettingMenu()
    {
        switch (TotalMMManager.TotalMMMng.CurBaseScene)
        {
            case TotalMMManager.GameBaseScene.TitleScene:
                QuitAsGameTitleOptionPage();
                break;
            case TotalMMManager.GameBaseScene.MainLevel:
                MainPauseMenu.CallbackMenu();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// With a controller, the first primary button also gets focus so navigation has a starting
    /// point.
    /// </summary>
    public void BeOpenedAsTitlePageOption()
    {
        gameObject.SetActive(true);
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            Btn_GameSetting.Select();
    }
    /// <summary>
    /// Saves first, then hides the menu and the current page, and moves focus back to the title
    /// screen.
    /// </summary>
    public void QuitAsGameTitleOptionPage()
    {
        SettingRecordMng.GameSettingMngIns.SaveGameSetting();
        gameObject.SetActive(false);
        if (m_LastPage)
            m_LastPage.gameObject.SetActive(false);
        Btn_Comfirm.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(false);
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                VirtualCursorManager.ToggleCursorVisible(true);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                VirtualCursorManager.ToggleCursorVisible(false);
                TitleInterfaceMng tim = TitleInterfaceMng.TitleInfMngIns;
                // Focus goes to Continue only when that button is active and enabled, and to Start
                // otherwise.
                if(tim.Btn_Continue.isActiveAndEnabled)
                {
                    tim.Btn_Continue.Select();
                }    
                else
                    tim.Btn_Start.Select();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Shows the shared confirm box by scaling it and ControlBlocklMask to one, not by toggling
    /// them active. Its buttons are relabelled Confirm and Cancel. The box is returned so the
    /// caller can attach its own actions.
    /// </summary>
    public UIConfirmBox ShowOutConfirBox(string confirmStr)
    {
        ConfirmBox.LeftButton.RelText.text = ConfirmBox.LeftButton.RelTextOnPEnter.text = UITextManager.Confirm;
        ConfirmBox.RightButton.RelText.text = ConfirmBox.RightButton.RelTextOnPEnter.text = UITextManager.Cancel;
        ConfirmBox.TipText.text = confirmStr;
        ControlBlocklMask.transform.localScale = Vector3.one;
        ConfirmBox.transform.localScale = Vector3.one;
        return ConfirmBox;
    }
    /// <summary>
    /// Hides both again by scaling them to zero, the reverse of ShowOutConfirBox.
    /// </summary>
    public void CloseConfirBox()
    {
        ControlBlocklMask.transform.localScale = Vector3.zero;
        ConfirmBox.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// Pushes loaded setting data into the game, graph and sound pages; the key-binding page is not
    /// updated here.
    /// </summary>
    public void UpdateCurSituationBySettingFile(MMArchiveData.GameSettingData data)
    {
        SubPage_GameSettingRoot.UpdateSettingByFile(data);
        SubPage_GraphSettingRoot.UpdateSettingByFile(data);
        SubPage_SoundSettingRoot.UpdateSettingByFile(data);
    }
}
