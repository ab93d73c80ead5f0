/*
 * Runs the gameplay settings page, covering HUD, battle-info and enemy-position toggles,
 * controller or keyboard-and-mouse input, camera shake, language and the enemy HP bar mode. Each
 * handler writes the value back into its control, stores it in a public field and pushes it to the
 * global managers, several of them only in the MainLevel scene. Start wires the controls to these
 * same handlers, and UpdateSettingByFile and UseDefValue reuse them, so saved, default and clicked
 * values all take one path. Start subscribes to the language event and OnDestroy unsubscribes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Rewired;

public class GamePlaySetting : BasicSettingPage
{
    [Tooltip("")] public Toggle ToggleWeaponHUD;
    [Tooltip("")] public Text TWHUDText;
    [Tooltip("")] public Toggle ToggleBattleInfor;
    [Tooltip("")] public Text TBIText;
    [Tooltip("")] public Toggle ToggleEnemyPos;
    [Tooltip("")] public Text TEnemyPosText;
    [Tooltip("")] public Toggle ToggleController;
    [Tooltip("")] public Text Lab_ToggleController;
    [Tooltip("")] public Text Lab_ToggleCameraShake;
    [Tooltip("")] public Toggle ToggleCameraShake;
    [Tooltip("")] public Dropdown LanguageSelector;
    [Tooltip("")] public TextMeshProUGUI LanguageTitle;
    [SerializeField] protected GameObject m_LanguageRoot;
    [Tooltip("")] public TextMeshProUGUI Lab_HPDisplay;
    [Tooltip("")] public CustomDropDown HPDisplaySelector;

    /// <summary>
    /// Hold the last value applied by the matching handler below.
    /// </summary>
    [HideInInspector] public bool IfShowWeaponHUD;
    [HideInInspector] public bool IfShowBattleInfo;
    [HideInInspector] public bool IfShowEnemyPos;
    [HideInInspector] public int LanguageIndex;
    [HideInInspector] public int EnemyHPDisplayIndex;

    /// <summary>
    /// Reapplies the localized labels, once from Start and again on each language change event. The
    /// HP label and selector are optional. The selector needs at least four options, in the same
    /// order as the cases in HPDisplaySelectFunc. RefreshShownValue redraws the caption, which
    /// would otherwise keep the old text.
    /// </summary>
    void OnLangChange()
    {
        TWHUDText.text = UITextManager.PM_Sec_GameSetting_DisPlayWeaponHUD;
        TBIText.text = UITextManager.PM_Sec_GameSetting_DisBattleInfor;
        TEnemyPosText.text = UITextManager.PM_Sec_GameSetting_DisplayEnemyPos;
        LanguageTitle.text = UITextManager.PM_Sec_GameSetting_LanguageTitle;
        Lab_ToggleController.text = UITextManager.PM_Sec_GameSetting_UseController;
        Lab_ToggleCameraShake.text = UITextManager.PM_Sec_GameSetting_CameraShake;
        if (Lab_HPDisplay)
        {
            Lab_HPDisplay.text = UITextManager.PM_Sec_GameSetting_HPDisplay;
        }
        if(HPDisplaySelector)
        {
            HPDisplaySelector.options[0].text = UITextManager.PM_Sec_GameSetting_AlwaysOn;
            HPDisplaySelector.options[1].text = UITextManager.PM_Sec_GameSetting_AlwaysOff;
            HPDisplaySelector.options[2].text = UITextManager.PM_Sec_GameSetting_OnlyNotFull;
            HPDisplaySelector.options[3].text = UITextManager.PM_Sec_GameSetting_OnlyWhenHurt;
            HPDisplaySelector.RefreshShownValue();
        }
    }

    private void Start()
    {
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
        OnLangChange();
        // The handlers assign isOn or value back to the control, but Unity raises onValueChanged
        // only when the value actually differs, so wiring them as listeners does not loop.
        ToggleWeaponHUD.onValueChanged.AddListener(ToggleWeaponHUDFun);
        ToggleBattleInfor.onValueChanged.AddListener(ToggleBattleInforFun);
        ToggleEnemyPos.onValueChanged.AddListener(ToggleEnemyPosFun);
        ToggleController.gameObject.SetActive(true);
        ToggleController.onValueChanged.AddListener(ToggleControllerFun);
        ToggleCameraShake.onValueChanged.AddListener(ToggleCameraShakeFun);
        LanguageSelector.onValueChanged.AddListener(LanguageSelectFunc);
        if (HPDisplaySelector)
        {
            // Navigation is a struct, so it is copied, edited and assigned back. Both branches
            // link Down from camera shake to the language dropdown. Only when the HP selector
            // exists is its Up link also set to the language dropdown.
            Navigation TempNav = ToggleCameraShake.navigation;
            TempNav.selectOnDown = LanguageSelector;
            ToggleCameraShake.navigation = TempNav;

            TempNav = HPDisplaySelector.navigation;
            TempNav.selectOnUp = LanguageSelector;
            HPDisplaySelector.navigation = TempNav;
        }
        else
        {
            Navigation TempNav = ToggleCameraShake.navigation;
            TempNav.selectOnDown = LanguageSelector;
            ToggleCameraShake.navigation = TempNav;
        }

        if (HPDisplaySelector)
        {
            HPDisplaySelector.onValueChanged.AddListener(HPDisplaySelectFunc);
        }
    }

    private void OnEnable()
    {
        base.m_HaveAnyChange = false;
        // Syncs the controller toggle with the active input type each time the page opens. On the
        // first enable this runs before Start attaches listeners. On later enables, a changed isOn
        // also runs ToggleControllerFun. Other input types leave the toggle as it is.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ToggleController.isOn = true;
        }
        else if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
        {
            ToggleController.isOn = false;
        }
    }

    private void OnDestroy()
    {
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }

    public override void UpdateSettingByFile(MMArchiveData.GameSettingData data)
    {
        ToggleWeaponHUDFun(data.IfShowWeaponHUD);
        ToggleBattleInforFun(data.IfShownBattleInfo);
        LanguageSelectFunc(data.LanguageIndex);
        HPDisplaySelectFunc(data.EnemyHPDisplayindex);
        ToggleEnemyPosFun(data.IfShowEnemyPos);
        ToggleControllerFun(data.UseController);
        ToggleCameraShakeFun(data.ToggleCameraShake);
    }

    public void ToggleWeaponHUDFun(bool flag)
    {
        ToggleWeaponHUD.isOn = flag;
        IfShowWeaponHUD = ToggleWeaponHUD.isOn;
        // The manager is updated only in MainLevel; elsewhere just the toggle and field change.
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)
        {
            BattleInfoShowMng.BIMInstance.IfToggleWRotHUDBySetting = IfShowWeaponHUD;
        }
    }
    public void ToggleBattleInforFun(bool flag)
    {
        ToggleBattleInfor.isOn = flag;
        IfShowBattleInfo = ToggleBattleInfor.isOn;
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)
        {
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = IfShowBattleInfo;
        }
    }

    public void ToggleEnemyPosFun(bool flag)
    {
        ToggleEnemyPos.isOn = flag;
        IfShowEnemyPos = flag;
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)
        {
            if (flag)
            {
                BattleInfoShowMng.SOEnemyPosTip();
            }
            else
            {
                BattleInfoShowMng.SOffEnemyPosTip();
            }
        }
    }

    public void ToggleControllerFun(bool flag)
    {
        ToggleController.isOn = flag;
        // While the page is visible, controller mode hides the virtual cursor. It sends a
        // pointer-exit to drop the hover look and selects the toggle to give navigation a starting
        // point. The input type switches even when the page is inactive.
        if (flag)
        {
            if (gameObject.activeInHierarchy)
            {
                VirtualCursorManager.ToggleCursorVisible(false);
                ToggleController.OnPointerExit(StandardInputModule.GetPointerEventData());
                ToggleController.Select();
            }
            InputManager.Ins.InputEquipmentType = InputManager.TypeOfInputEquipment.Controller;
            if (UIManager.UIMInstance)
            {
                UIManager.UIMInstance.ChangeHUDTips(true);
            }
        }
        else
        {
            // Shows the cursor and clears the event system selection so no control stays
            // highlighted. HUD tips update only if UIManager.UIMInstance exists.
            VirtualCursorManager.ToggleCursorVisible(true);
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
            if (UIManager.UIMInstance)
            {
                UIManager.UIMInstance.ChangeHUDTips(false);
            }
            InputManager.Ins.InputEquipmentType = InputManager.TypeOfInputEquipment.KeyboardAndMouse;
        }
    }

    public void ToggleCameraShakeFun(bool flag)
    {
        ToggleCameraShake.isOn = flag;
        TotalMMManager.TotalMMMng.AbleCameraShake = flag;
    }

    /// <summary>
    /// After Start, a differing value still raises onValueChanged and therefore
    /// ToggleControllerFun.
    /// </summary>
    public void OnlyChangeJSToggle(bool newToggle)
    {
        ToggleController.isOn = newToggle;
    }

    /// <summary>
    /// The same index is cast to both LanguageOfGame and LangSelect, so the dropdown option order
    /// must match both enums.
    /// </summary>
    public void LanguageSelectFunc(int index)
    {
        LanguageSelector.value = index;
        LanguageIndex=index;
        TotalMMManager.TotalMMMng.GameLanguage = (TotalMMManager.LanguageOfGame)index;
        UITextManager.LangChange((UITextManager.LangSelect)index);
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)
        {
            MainLevelScene.Instance.SwitchLanguageByLangSetting();
        }
    }
    
    /// <summary>
    /// Indexes 0 to 3 follow the label order set in OnLangChange; for example, 2 gives
    /// ONLY_NOT_FULL. Any other index is stored but sends nothing to the manager, which is called
    /// in any scene.
    /// </summary>
    public void HPDisplaySelectFunc(int index)
    {
        if (!HPDisplaySelector)
        {
            return;
        }
        HPDisplaySelector.value = index;
        EnemyHPDisplayIndex = index;
        switch (index)
        {
            case 0:
                BattleInfoShowMng.BIMInstance.OnChangeHPBarDisplayType(TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_ON);
                break;
            case 1:
                BattleInfoShowMng.BIMInstance.OnChangeHPBarDisplayType(TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF);
                break;
            case 2:
                BattleInfoShowMng.BIMInstance.OnChangeHPBarDisplayType(TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ONLY_NOT_FULL);
                break;
            case 3:
                BattleInfoShowMng.BIMInstance.OnChangeHPBarDisplayType(TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.FAD);
                break;
            default:
                break;
        } 
        if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.MainLevel)
        {
            MainLevelScene.Instance.SwitchLanguageByLangSetting();
        }
    }
    

    /// <summary>
    /// Handlers apply values immediately, so confirming only clears the flag.
    /// </summary>
    public override void ConfirmChange()
    {
        base.m_HaveAnyChange = false;
    }

    /// <summary>
    /// Language and HP display mode are left unchanged.
    /// </summary>
    public override void UseDefValue()
    {
        ToggleWeaponHUDFun(true);
        ToggleBattleInforFun(true);
        ToggleEnemyPosFun(true);
        ToggleControllerFun(false);
        ToggleCameraShakeFun(true);
        base.m_HaveAnyChange = false;
    }

    /// <summary>
    /// With no pending change the page can be left at once. Otherwise it shows a confirm box and
    /// returns false, and leaving happens in the button callbacks. Left confirms and right gives
    /// up. Both close the box, then either leave the menu when isExitCheck is set or jump to the
    /// next page. Listeners are added on every call, and each callback ends by clearing the box's
    /// events.
    /// </summary>
    public override bool CheckCanDireQuit(bool isExitCheck)
    {
        if (!base.m_HaveAnyChange)
        {
            return true;
        }
        var curConfirmBox = TotalSettingMenu.ShowOutConfirBox(UITextManager.PM_Sec_IfComfirmChange);

        curConfirmBox.LeftButton.MyButtonComp.onClick.AddListener(() =>
        {
            ConfirmChange();
            TotalSettingMenu.CloseConfirBox();
            if (isExitCheck)
            {
                TotalSettingMenu.CheckBackToPauseMenuOrLeaveSettingMenu();
            }
            else
            {
                TotalSettingMenu.JumpToNextPage();
            }
            curConfirmBox.ClearAllEvent();
        });
        curConfirmBox.RightButton.MyButtonComp.onClick.AddListener(() =>
        {
            GiveUpChange();
            TotalSettingMenu.CloseConfirBox();
            if (isExitCheck)
            {
                TotalSettingMenu.CheckBackToPauseMenuOrLeaveSettingMenu();
            }
            else
            {
                TotalSettingMenu.JumpToNextPage();
            }
            curConfirmBox.ClearAllEvent();
        });
        return false;
    }

    public override void GiveUpChange()
    {
        base.m_HaveAnyChange = false;
    }

    public override bool AbleToQuitThisPage()
    {
        return true;
    }
}
