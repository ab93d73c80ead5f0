/*
 * Runs the in-game pause menu: the static CalloutMenu opens it, and CallbackMenu backs out one
 * level per call, fully closing it only from the primary page. Opening records whether the UI
 * camera was on, stops game time, blocks player control and camera follow, shows the buttons that
 * fit the current part of the game and relinks their up/down navigation so hidden buttons are
 * skipped. The give-up and quit buttons share one ConfirmBox, and each starts a coroutine that
 * polls Submit/Cancel so a controller can answer it. All shared state goes through the static
 * InsMenu set in Awake, so no static method may run before Awake.
 */
#region Using

using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using System.Collections;
using System;
#endregion

/// <summary>
/// CalloutMenu registers this object with UIManager.EnterNewModule, and a full close in
/// CallbackMenu calls LeaveCurModule.
/// </summary>
public class MainPauseMenu : MonoBehaviour, IUIModuleSwitcher
{
    [Tooltip("")]
    public GameObject Background;
    /// <summary>
    /// Scaled to one whenever ConfirmBox or TipBox is shown and back to zero when either closes.
    /// </summary>
    [Tooltip("")]
    public GameObject ControlBlocklMask;
    /// <summary>
    /// The one box used by both the give-up and the quit flows. It is shown and hidden by setting
    /// localScale to one or zero, not by SetActive.
    /// </summary>
    public UIConfirmBox ConfirmBox;
    /// <summary>
    /// Shown by ShowTipBox with only its left button labelled; hidden by CloseTipBox.
    /// </summary>
    public UIConfirmBox TipBox;

    #region Primary_SubP_OnPause
    [Header("初级页面相关")]
    [Tooltip("")]
    public GameObject PrimaryMenuRoot;
    [Tooltip("")]
    public CustomButton Btn_Setting;
    [Tooltip("")]
    public CustomButton Btn_Help;
    [Tooltip("")]
    public CustomButton Btn_Giveup;
    [Tooltip("")]
    public CustomButton Btn_SaveAndQuit;
    [Tooltip("")]
    public CustomButton Btn_Resume;
    [Tooltip("")]
    public TutorialBookMng HelpPage;
    [Tooltip("")]
    public Text Lab_Pause;
    [Tooltip("")]
    public Text Lab_SubPage;


    #endregion

    #region Second_SubP_GameSetting
    [Header("二级页面_设置页面相关")]
    [Tooltip("二级页面根节点")]
    public SettingMenu Second_SettingPage;
    #endregion

    /// <summary>
    /// Set in Awake. Only the last instance to wake is reachable, and every static method
    /// dereferences it.
    /// </summary>
    [HideInInspector]
    public static MainPauseMenu InsMenu;
    /// <summary>
    /// CallbackMenu treats TipBox like the default case and returns without changes, so a back
    /// press cannot close a confirm box there; the box's own buttons or polling coroutine must do
    /// it.
    /// </summary>
    public enum LEVEL_OF_MENU
    {
        Primary,
        Second,
        TipBox,
        Third,
    }
    /// <summary>
    /// Decides what CallbackMenu and ChangeToControllerMode do; each opening resets it to Primary.
    /// </summary>
    private LEVEL_OF_MENU m_curMenuLevel=LEVEL_OF_MENU.Primary;

    /// <summary>
    /// Turned on or off all together by ToggleTips.
    /// </summary>
    [Tooltip("")]
    public List<GameObject> ControllerTipsList;

    /// <summary>
    /// Scratch copy for editing button navigation. Navigation is a struct, so each edit reads it,
    /// changes a field and assigns it back to the button.
    /// </summary>
    private Navigation _btnNav;

    /// <summary>
    /// The coroutine runs on this component, so it stops if this object is disabled.
    /// </summary>
    public void BackToBornPlace()
    {
        StartCoroutine(MainLevelScene.Instance.BackToBornPlace());
    }

    /// <summary>
    /// Sets the level and does nothing else; no page is shown or hidden here.
    /// </summary>
    public void OnMenuLevelChange(LEVEL_OF_MENU newLv)
    {
        m_curMenuLevel = newLv;
    }

    private void Awake()
    {
        InsMenu = this;
    }

    private void Start()
    {
        #region 菜单按钮绑定方法到动作
        // Click confirm and submit are bound to the same handler, so mouse and controller reach
        // the same action.
        Btn_Setting.OnPointerClickEvent_Confirm += () => SettingFun();
        Btn_Setting.OnSubmitDownEvent += () => SettingFun();

        Btn_Giveup.OnPointerClickEvent_Confirm += () => GiveUpFun();
        Btn_Giveup.OnSubmitDownEvent += () => GiveUpFun();

        if (Btn_Help)
        {
            Btn_Help.OnPointerClickEvent_Confirm += () => HelpFun();
            Btn_Help.OnSubmitDownEvent += () => HelpFun();
        }

        Btn_SaveAndQuit.OnPointerClickEvent_Confirm += () => QuitFun();
        Btn_SaveAndQuit.OnSubmitDownEvent += () => QuitFun();

        Btn_Resume.OnPointerClickEvent_Confirm += () => ResumeFun();
        Btn_Resume.OnSubmitDownEvent += () => ResumeFun();

        #endregion

        // Labels refresh on every language change, and the call after this sets them once at
        // start.
        UITextManager.Instance.OnLangChangeEvent += SetUIText;//绑定刷新方法至语言改变事件
        SetUIText();
    }

    /// <summary>
    /// 刷新界面文本的相关内容
    /// </summary>
    protected void SetUIText()
    {
        // The chained assignment gives the normal label and the pointer-enter label the same
        // string.
        Btn_Setting.RelText.text = Btn_Setting.RelTextOnPEnter.text = UITextManager.PM_Primary_Setting;
        Btn_Giveup.RelText.text = Btn_Giveup.RelTextOnPEnter.text = UITextManager.PM_Primary_BackToHall;
        Btn_Help.RelText.text = Btn_Help.RelTextOnPEnter.text = UITextManager.PM_Primary_Help;
        // CalloutMenu overwrites this label on every opening, depending on whether saving on quit
        // is allowed.
        Btn_SaveAndQuit.RelText.text = Btn_SaveAndQuit.RelTextOnPEnter.text = UITextManager.MidSave_SaveNQuit;
        Btn_Resume.RelText.text = Btn_Resume.RelTextOnPEnter.text = UITextManager.PM_Primary_Resume;
        Lab_Pause.text = UITextManager.PM_Primary_OnPause;//暂停菜单
        Lab_SubPage.text = UITextManager.PM_Primary_Setting;//设置菜单
    }


    /// <summary>
    /// Holds the UI camera state from before the last callout. A full close turns the camera back
    /// off only if this is false, then resets it to true.
    /// </summary>
    protected bool m_CamEnableInLastCallout = true;
    #region Enter_Callback_Quit_Menu
    /// <summary>
    /// Steps run in order: hide the curtain, make sure the UI camera is on, reset to Primary, pick
    /// which buttons are visible, freeze time and input, relink navigation, set focus, then
    /// register as the current UI module.
    /// </summary>
    public static void CalloutMenu()//入口，从此离开游戏界面
    {
        SceneCurtainCtrl.CurtainCtrlIns.gameObject.SetActive(false);
        
        // Must be read before the camera is switched on below, or it would always record true.
        InsMenu.m_CamEnableInLastCallout = UIManager.UIMInstance.UICamera.isActiveAndEnabled;//记录呼出菜单前摄像机开启状态
        if (!InsMenu.m_CamEnableInLastCallout)
        {
            UIManager.UIMInstance.ToggleUICamera(true);//打开摄像机
        }

        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;//设置到主菜单页

        InsMenu.Btn_Resume.gameObject.SetActive(true);
        InsMenu.Btn_Setting.gameObject.SetActive(true);
        // Help is hidden in the tutorial and Give up at the born place; both hiding rules match
        // the three navigation branches below.
        InsMenu.Btn_Help.gameObject.SetActive(MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.InTutorial);//教程内不激活
        InsMenu.Btn_Giveup.gameObject.SetActive(MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.AtBornPlace);//据点内不激活
        InsMenu.Btn_SaveAndQuit.gameObject.SetActive(true);//>退出游戏

        // When saving on quit is not allowed, the same button reads as a plain quit-game label
        // instead.
        if (UIManager.AbleToSaveWhenQuit())
            InsMenu.Btn_SaveAndQuit.RelText.text = InsMenu.Btn_SaveAndQuit.RelTextOnPEnter.text = UITextManager.MidSave_SaveNQuit;
        else
            InsMenu.Btn_SaveAndQuit.RelText.text = InsMenu.Btn_SaveAndQuit.RelTextOnPEnter.text = UITextManager.PM_Primary_QuitGame;

        InsMenu.Background.SetActive(true);//打开背景。
        InsMenu.PrimaryMenuRoot.SetActive(true);//打开菜单栏

        #region 修改按钮链接
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.System);
        MainLevelScene.ChangeTimeScale(0);//停止游戏时间
        // The same gameObject is passed when control and camera follow are restored in
        // CallbackMenu.
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, InsMenu.gameObject);//玩家无法操控
        MainLevelScene.Instance.ToggleCameraFollow(false, InsMenu.gameObject);//摄像机不跟随玩家
        // Only up/down links are rewired, and other directions keep their existing values.
        // Tutorial: Setting→Giveup→SaveAndQuit, skipping hidden Help. Born place:
        // Setting→Help→SaveAndQuit, skipping hidden Giveup. Elsewhere:
        // Setting→Help→Giveup→SaveAndQuit→Resume. Resume's up link is set only in that last
        // branch.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
        {
            InsMenu._btnNav = InsMenu.Btn_Setting.navigation;
            InsMenu._btnNav.selectOnDown= InsMenu.Btn_Giveup;
            InsMenu.Btn_Setting.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_Giveup.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Setting;
            InsMenu.Btn_Giveup.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_SaveAndQuit.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Giveup;
            InsMenu.Btn_SaveAndQuit.navigation = InsMenu._btnNav;
        }
        else if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.AtBornPlace)
        {
            InsMenu._btnNav = InsMenu.Btn_Setting.navigation;
            InsMenu._btnNav.selectOnDown = InsMenu.Btn_Help;
            InsMenu.Btn_Setting.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_Help.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Setting;
            InsMenu._btnNav.selectOnDown = InsMenu.Btn_SaveAndQuit;
            InsMenu.Btn_Help.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_SaveAndQuit.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Help;
            InsMenu.Btn_SaveAndQuit.navigation = InsMenu._btnNav;
        }
        else
        {
            InsMenu._btnNav = InsMenu.Btn_Setting.navigation;
            InsMenu._btnNav.selectOnDown = InsMenu.Btn_Help;
            InsMenu.Btn_Setting.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_Help.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Setting;
            InsMenu._btnNav.selectOnDown = InsMenu.Btn_Giveup;
            InsMenu.Btn_Help.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_Giveup.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Help;
            InsMenu._btnNav.selectOnDown = InsMenu.Btn_SaveAndQuit;
            InsMenu.Btn_Giveup.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_SaveAndQuit.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_Giveup;
            InsMenu.Btn_SaveAndQuit.navigation = InsMenu._btnNav;

            InsMenu._btnNav = InsMenu.Btn_Resume.navigation;
            InsMenu._btnNav.selectOnUp = InsMenu.Btn_SaveAndQuit;
            InsMenu.Btn_Resume.navigation = InsMenu._btnNav;
        }
        #endregion

        // With a controller, Setting gets focus, tips are shown and the virtual cursor is hidden.
        // With keyboard and mouse, only the tips are hidden and the cursor is left as it is.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            InsMenu.Btn_Setting.Select();
            InsMenu.ToggleTips(true);
            VirtualCursorManager.ToggleCursorVisible(false);
        }
        else
        {
            InsMenu.ToggleTips(false);
        }

        UIManager.UIMInstance.EnterNewModule(InsMenu);
    }

    /// <summary>
    /// 设置提示文本开关
    /// </summary>
    /// <param name="toggle"></param>
    protected void ToggleTips(bool toggle)
    {
        // Reads InsMenu's list rather than this instance's, so any instance toggles the registered
        // menu's tips.
        for (int i = 0; i < InsMenu.ControllerTipsList.Count; i++)
        {
            InsMenu.ControllerTipsList[i].SetActive(toggle);
        }
    }

    /// <summary>
    /// Backs out one level. Second returns to Primary and saves settings; Third asks the settings
    /// page to close its current sub-page; TipBox and other levels do nothing. Only Primary falls
    /// through to the full close below.
    /// </summary>
    public static void CallbackMenu()
    {
        // Outside the main level scene the call does nothing at all.
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)//理论上由于主界面实体体积较大始终存在，可以将此语句注释掉，但是为了安全还是留下
        {
            switch (InsMenu.m_curMenuLevel)
            {
                case LEVEL_OF_MENU.Primary://如果在主菜单
                    {
                        break;
                    }
                case LEVEL_OF_MENU.Second://如果在二级菜单
                    {
                        // When the settings page refuses to quit, the menu stays on the second
                        // level and nothing is saved.
                        if (!InsMenu.Second_SettingPage.CanDireQuit())//检查能够直退，如不行则直接返回
                            return;

                        InsMenu.Second_SettingPage.gameObject.SetActive(false);//从详情界面退出至默认界面
                        InsMenu.PrimaryMenuRoot.gameObject.SetActive(true);
                        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;
                        // Settings are written to disk each time the menu leaves the settings page
                        // for the primary page.
                        SettingRecordMng.GameSettingMngIns.SaveGameSetting();//保存设置数据
                        if (InputManager.Ins.InputEquipmentType==InputManager.TypeOfInputEquipment.Controller)
                        {
                            InsMenu.Btn_Setting.Select();
                        }
                        return;
                    }
                case LEVEL_OF_MENU.Third://如果在三级菜单（其实包含了提示框）
                    {
                        // The level is not changed here.
                        InsMenu.Second_SettingPage.CloseCurThirdPage();
                        return;
                    }
                default: return;
            }

            // The full close undoes CalloutMenu's steps: hide the menu, clear the UI module,
            // restore control, camera follow and time, and show the curtain.
            InsMenu.Background.SetActive(false);
            InsMenu.PrimaryMenuRoot.SetActive(false);
            UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);//置空UI模块

            MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, InsMenu.gameObject);//玩家恢复操作
            MainLevelScene.Instance.ToggleCameraFollow(true, InsMenu.gameObject);//摄像机恢复跟随玩家
            // Time goes back to 1, not to a value saved at callout.
            MainLevelScene.ChangeTimeScale(1);//恢复原来游戏时间
            SceneCurtainCtrl.CurtainCtrlIns.gameObject.SetActive(true);

            // Example: if the camera was off before callout, CalloutMenu turned it on and it is
            // turned off again here; if it was on, it stays on.
            if (!InsMenu.m_CamEnableInLastCallout)
            {
                UIManager.UIMInstance.ToggleUICamera(false);//关闭摄像机至初始状态
            }

            InsMenu.m_CamEnableInLastCallout = true;

            // The cursor is shown again only for keyboard and mouse; the controller path hid it on
            // callout.
            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
                VirtualCursorManager.ToggleCursorVisible(true);

            // Focus is cleared before LeaveCurModule is called.
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            UIManager.UIMInstance.LeaveCurModule();
        }
    }

    /// <summary>
    /// 关闭Escape默认面板（用于其他菜单连接用）
    /// </summary>
    protected void ClosePrimMenu()
    {
        PrimaryMenuRoot.SetActive(false);
    }

    //默认菜单下各按钮执行的方法

    public void ResumeFun()//默认菜单,继续游戏功能
    {
        // From the primary page this closes the whole menu, because a Primary level falls through
        // to the full close.
        CallbackMenu();
    }

    /// <summary>
    /// The settings page is activated before EnterSecondPage is called on it, and the level is set
    /// to Second first so a back press is routed to it.
    /// </summary>
    public void SettingFun()//默认菜单,设置功能
    {
        ClosePrimMenu();//关闭默认菜单
        m_curMenuLevel = LEVEL_OF_MENU.Second;//菜单跳转至二级菜单
        Second_SettingPage.gameObject.SetActive(true);

        Second_SettingPage.EnterSecondPage();
    }

    /// <summary>
    /// Always holds InsMenu.ConfirmBox, because that is what ShowOutConfirBox returns.
    /// </summary>
    private UIConfirmBox _curConfirmBox;

    public void GiveUpFun()//默认菜单,返回大厅功能
    {
        _curConfirmBox = ShowOutConfirBox(UITextManager.MidSave_HallCaution);
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            _curConfirmBox.Select();
        }
        // Setting TipBox makes CallbackMenu ignore back presses while the box is open.
        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.TipBox;

        // Listeners are added on every call; the confirm and reject handlers call
        // RemoveAllListeners on the left button only.
        _curConfirmBox.LeftButton.MyButtonComp.onClick.AddListener(BtnAction_GiveUp_ConfirmBtn);
        _curConfirmBox.RightButton.MyButtonComp.onClick.AddListener(BtnAction_GiveUp_RejectBtn);

        // A poller is started only when none is running, so reopening the box never starts a
        // second one.
        if (m_InputCheckInGiveUpConfirmPanel == null)
        {
            m_InputCheckInGiveUpConfirmPanel = StartCoroutine(SubCheckInGiveUpConfirmPanel());
        }
    }
    /// <summary>
    /// Marks the run as dead and not continuable, writes the midway save and the archive, then
    /// starts the return to the born place and closes the box and menu. The level must be Primary
    /// before CallbackMenu, or the TipBox case would return without closing.
    /// </summary>
    protected void BtnAction_GiveUp_ConfirmBtn()
    {
        MainLevelScene.Instance.PlayerDeadThisTime = true;//存档后角色死亡
        MainLevelScene.Instance.AbleToContinue = false;//存档后连结关闭

        MainLevelScene.Instance.IfPlayerDeadThisTime(true, true,false);//保存至存档文件（将在读取依据中使用）
        MidwaySaveManager.Instance.Save(true);
        MMArchiveManager.ArchiveMngIns.SaveArchive();
        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;
        StartCoroutine(MainLevelScene.Instance.BackToBornPlace());
        _curConfirmBox.ClearAllEvent();
        CloseConfirBox();
        // Time is set to 1 here and again inside CallbackMenu's full close.
        MainLevelScene.ChangeTimeScale(1);
        SceneCurtainCtrl.CurtainCtrlIns.gameObject.SetActive(true);
        CallbackMenu();
        _curConfirmBox.LeftButton.MyButtonComp.onClick.RemoveAllListeners();
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }
    /// <summary>
    /// Stops the poller first so it cannot fire after this. Then it returns to Primary, gives focus
    /// back to the Give up button for controllers, and hides the box.
    /// </summary>
    protected void BtnAction_GiveUp_RejectBtn()
    {
        if (m_InputCheckInGiveUpConfirmPanel != null)
        {
            StopCoroutine(m_InputCheckInGiveUpConfirmPanel);
            m_InputCheckInGiveUpConfirmPanel = null;
        }
        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_Giveup.Select();
        }
        CloseConfirBox();
        _curConfirmBox.ClearAllEvent();
        _curConfirmBox.LeftButton.MyButtonComp.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// 处理提交提交事件的协程存储的值
    /// </summary>
    protected Coroutine m_InputCheckInGiveUpConfirmPanel;
    /// <summary>
    /// The first yield skips the frame the box opened in, so the Submit press that opened it is not
    /// read as a confirmation. After that it polls once per frame, and Submit wins if both buttons
    /// go down in the same frame.
    /// </summary>
    protected IEnumerator SubCheckInGiveUpConfirmPanel()
    {
        yield return null;
        while (true)
        {
            if (InputManager.GetButtonDown("Submit"))
            {
                BtnAction_GiveUp_ConfirmBtn();
                break;
            }
            else if(InputManager.GetButtonDown("Cancel"))
            {
                BtnAction_GiveUp_RejectBtn();
                break;
            }
            yield return null;
        }
        // Clearing the handle on exit lets the next GiveUpFun start a new poller.
        m_InputCheckInGiveUpConfirmPanel = null;
    }


    /// <summary>
    /// ResumeFun fully closes the menu first, which also sets time to 1. The manual is then opened
    /// with all tags unlocked, and time is stopped again afterwards.
    /// </summary>
    public void HelpFun()//默认菜单,调用帮助面板功能
    {
        ResumeFun();
        HelpPage.UnlockAllTag();
        {
            HelpPage.OpenManualByPauseMenu();//打开教程面板
        }

        MainLevelScene.ChangeTimeScale(0);//时间停下
    }

    /// <summary>
    /// Handle for the quit box's poller. The poller clears it when it ends, and BtnAct_Quit_Reject
    /// clears it when it stops the poller.
    /// </summary>
    private Coroutine _inputCoroInQuit;
    /// <summary>
    /// Same pattern as GiveUpFun, but the text depends on whether saving on quit is allowed. The
    /// archive is saved as soon as the box opens, before any answer.
    /// </summary>
    public void QuitFun()//默认菜单,退出游戏功能
    {
        if(UIManager.AbleToSaveWhenQuit())
        {
            _curConfirmBox = ShowOutConfirBox(UITextManager.MidSave_SaveNQuit);
        }
        else
        {
            _curConfirmBox = ShowOutConfirBox(UITextManager.MidSave_InBattleLeaveTip); 
        }
        MMArchiveManager.ArchiveMngIns.SaveArchive();

        if (InputManager.Ins.InputEquipmentType==InputManager.TypeOfInputEquipment.Controller)
        {
            _curConfirmBox.Select();
        }

        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.TipBox;

        _curConfirmBox.LeftButton.MyButtonComp.onClick.AddListener(BtnAct_Quit_Confirm);//绑定按钮事件
        _curConfirmBox.RightButton.MyButtonComp.onClick.AddListener(BtnAct_Quit_Reject);

        if (_inputCoroInQuit == null)
        {
            _inputCoroInQuit = StartCoroutine(SubCheckInQuitConfirmPanel(BtnAct_Quit_Confirm, BtnAct_Quit_Reject));
        }
    }

    /// <summary>
    /// The run stays alive only when the player is in a dungeon room that is cleared. Any other
    /// case saves with the dead flag and, outside the born place, also disables continuing. In both
    /// cases the archive is then saved and the game quits.
    /// </summary>
    protected void BtnAct_Quit_Confirm()
    {
        // The checks short-circuit left to right, so a missing scene, player or room simply sends
        // the call to the else branch.
        if (MainLevelScene.Instance && MainLevelScene.PlayerSc && MainLevelScene.PlayerSc.RelativeDungRoom
            && MainLevelScene.PlayerSc.RelativeDungRoom.IsCleared && MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InDungeon)//若在地牢且已解锁
        {
            MidwaySaveManager.Instance.Save(false);
            MainLevelScene.Instance.IfPlayerDeadThisTime(false, false, true);//记录退出玩家存活，用于加载判定
        }
        else
        {
            MidwaySaveManager.Instance.Save(true);
            MainLevelScene.Instance.PlayerDeadThisTime = true;
            MainLevelScene.Instance.IfPlayerDeadThisTime(true, false, false);
            if (MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.AtBornPlace)
            {
                MainLevelScene.Instance.AbleToContinue = false;
            }
        }

        MMArchiveManager.ArchiveMngIns.SaveArchive();

        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;

        MainLevelScene.Instance.QuitTheGame();

        _curConfirmBox.ClearAllEvent();
        _curConfirmBox.LeftButton.MyButtonComp.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Mirrors BtnAction_GiveUp_RejectBtn, but stops the quit poller and gives focus back to the
    /// Save and Quit button.
    /// </summary>
    protected void BtnAct_Quit_Reject()
    {
        if (_inputCoroInQuit != null)
        {
            StopCoroutine(_inputCoroInQuit);
            _inputCoroInQuit = null;
        }
        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_SaveAndQuit.Select();
        }
        CloseConfirBox();
        _curConfirmBox.ClearAllEvent();
        _curConfirmBox.LeftButton.MyButtonComp.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Hides TipBox rather than ConfirmBox, returns to Primary and refocuses Save and Quit for
    /// controllers.
    /// </summary>
    protected void BtnAct_ConfirmTipBox()
    {
        InsMenu.m_curMenuLevel = LEVEL_OF_MENU.Primary;
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            Btn_SaveAndQuit.Select();
        }
        CloseTipBox();
        _curConfirmBox.ClearAllEvent();
        _curConfirmBox.LeftButton.MyButtonComp.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Works like the give-up poller, but runs whatever callbacks it is given; a null callback is
    /// skipped by the null-conditional call.
    /// </summary>
    protected IEnumerator SubCheckInQuitConfirmPanel(Action onSubmit,Action onCancel)
    {
        yield return null;
        while (true)
        {
            if (InputManager.GetButtonDown("Submit"))
            {
                onSubmit?.Invoke();
                break;
            }
            else if (InputManager.GetButtonDown("Cancel"))
            {
                onCancel?.Invoke();
                break;
            }
            yield return null;
        }
        // Clearing the handle on exit lets the next QuitFun start a new poller.
        _inputCoroInQuit = null;
    }
    #endregion

    #region MyTipBox
    /// <summary>
    /// 弹出确认弹窗，有对应左右按钮
    /// </summary>
    /// <param name="tipStr"></param>
    /// <returns></returns>
    protected static UIConfirmBox ShowOutConfirBox(string tipStr)
    {
        // Button labels are set again on every call, so a language change since the last opening
        // shows up.
        InsMenu.ConfirmBox.LeftButton.RelText.text = InsMenu.ConfirmBox.LeftButton.RelTextOnPEnter.text = UITextManager.Confirm;
        InsMenu.ConfirmBox.RightButton.RelText.text = InsMenu.ConfirmBox.RightButton.RelTextOnPEnter.text = UITextManager.Cancel;
        InsMenu.ConfirmBox.TipText.text = tipStr;
        InsMenu.ControlBlocklMask.transform.localScale = Vector3.one;
        InsMenu.ConfirmBox.transform.localScale = Vector3.one;

        return InsMenu.ConfirmBox;
    }

    /// <summary>
    /// 关闭确认弹窗
    /// </summary>
    protected static void CloseConfirBox()
    {
        // Hides the mask along with the box; the box's listeners are left as they are.
        InsMenu.ControlBlocklMask.transform.localScale = Vector3.zero;
        InsMenu.ConfirmBox.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// 提示型弹出，展示提示文本并隐藏右按钮
    /// </summary>
    /// <param name="tipStr"></param>
    /// <returns></returns>
    protected static UIConfirmBox ShowTipBox(string tipStr,bool isWarningType)
    {
        // A warning or tip style is chosen before the text is set, and only the left button's
        // label is written.
        if (isWarningType)
        {
            InsMenu.TipBox.ChangeToWarnBox();
        }
        else
        {
            InsMenu.TipBox.ChangeToTipBox();
        }
        InsMenu.TipBox.TipText.text = tipStr;
        InsMenu.TipBox.LeftButton.RelText.text = InsMenu.TipBox.LeftButton.RelTextOnPEnter.text = UITextManager.Confirm;

        InsMenu.ControlBlocklMask.transform.localScale = Vector3.one;
        InsMenu.TipBox.transform.localScale = Vector3.one;

        return InsMenu.TipBox;
    }

    /// <summary>
    /// 关闭提示型菜单窗口
    /// </summary>
    protected static void CloseTipBox()
    {
        InsMenu.ControlBlocklMask.transform.localScale = Vector3.zero;
        InsMenu.TipBox.transform.localScale = Vector3.zero;
    }
    #endregion

    #region Implement_IUIModuleSwitcher

    /// <summary>
    /// The module name is this GameObject's name.
    /// </summary>
    string IUIModuleSwitcher.GetName()
    {
        return this.gameObject.name;
    }
    /// <summary>
    /// Clears focus and stops the give-up poller when UIManager leaves this module.
    /// </summary>
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
        if (m_InputCheckInGiveUpConfirmPanel!=null)
        {
            StopCoroutine(m_InputCheckInGiveUpConfirmPanel);
            m_InputCheckInGiveUpConfirmPanel = null;
        }
        
    }
    void IUIModuleSwitcher.OnEnterThisModule()
    {
        
    }

    /// <summary>
    /// Turns tips on, drops the pointer-enter target and focuses a default button for the level:
    /// Setting on Primary, the settings tab button on Second, the current settings page's default
    /// button on Third. TipBox gets no new focus.
    /// </summary>
    public void ChangeToControllerMode(bool activeModule)
    {
        ToggleTips(true);

        //将鼠标指向对象的焦点取消掉
        StandardInputModule.ClearCurPEnterObj(-1);
        if (TotalMMManager.TotalMMMng.CurBaseScene==TotalMMManager.GameBaseScene.MainLevel)
        {
            switch (InsMenu.m_curMenuLevel)
            {
                case LEVEL_OF_MENU.Primary:
                    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_Setting.gameObject);
                    break;
                case LEVEL_OF_MENU.Second:
                    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(InsMenu.Second_SettingPage.Btn_GameSetting.gameObject);
                    break;
                case LEVEL_OF_MENU.Third:
                    switch (InsMenu.Second_SettingPage.CurPage)
                    {
                        case SettingMenu.CUR_PAGE.GAME_SETTING:
                            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(InsMenu.Second_SettingPage.Btn_DefSelect_GameSetting.gameObject);
                            break;
                        case SettingMenu.CUR_PAGE.GRAPH_SETTING:
                            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(InsMenu.Second_SettingPage.Btn_DefSelect_GraphSetting.gameObject);
                            break;
                        case SettingMenu.CUR_PAGE.SOUND_SETTING:
                            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(InsMenu.Second_SettingPage.Btn_DefSelect_SoundSetting.gameObject);
                            break;
                        default: break;
                    }
                    break;
                default: break;
            }
        }

        VirtualCursorManager.ToggleCursorVisible(false);
    }
    /// <summary>
    /// Turns tips off, clears controller and event-system focus, and shows the virtual cursor.
    /// </summary>
    public void ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ToggleTips(false);

        //将手柄指向对象的焦点取消掉
        StandardInputModule.ClearCurSelectObj();
        //设置事件系统的焦点为空
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
        VirtualCursorManager.ToggleCursorVisible(true);
    }
    #endregion
}
