/*
 * Difficulty selection panel with four buttons mapped to levels 0 to 3: normal, hard, challenge
 * and hardcore. Start hides the panel by zero scale, fills the localized labels and routes both
 * mouse confirm and submit of each button to ChangeHardLevel. ShowSelectPanel refreshes which
 * buttons are unlocked from PassLv, shows the panel and registers it with the UI manager as the
 * current module. ChangeHardLevel stores the choice, adjusts enemies, starts the level, hides the
 * panel and leaves the module. The explicit interface methods switch focus and cursor between
 * controller and keyboard-mouse input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class HardLevelSelect : MonoBehaviour,IUIModuleSwitcher
{
    /// <summary>
    /// Assigned in Start, so it stays null until some instance has started.
    /// </summary>
    public static HardLevelSelect Ins_Selector;
    
    public Text Lab_Title;
    public CustomButton Btn_Normal;
    public CustomButton Btn_Hard;
    public CustomButton Btn_Challenge;
    public CustomButton Btn_HardCore;

    /// <summary>
    /// The panel is shown and hidden by setting this node's scale to one or zero, not by
    /// deactivating it.
    /// </summary>
    public RectTransform RootNode;

    /// <summary>
    /// Label colour for an unlocked Challenge or Hardcore button, while DisableColor marks a locked
    /// one.
    /// </summary>
    public Color NormalColor;
    public Color DisableColor;

    /// <summary>
    /// Each button has a plain, chosen and pointer-enter text, and all three get the same string so
    /// the label matches in every visual state. The Challenge and Hardcore labels lose any
    /// unlock-condition suffix here until UpdateLockState runs again.
    /// </summary>
    private void OnLangChange()
    {
        Lab_Title.text = UITextManager.HardLv_Title;
        Btn_Normal.RelText.text = Btn_Normal.RelTextOnChoose.text = Btn_Normal.RelTextOnPEnter.text =
            UITextManager.HardLv_Normal;
        Btn_Hard.RelText.text = Btn_Hard.RelTextOnChoose.text = Btn_Hard.RelTextOnPEnter.text =
            UITextManager.HardLv_Hard;
        Btn_Challenge.RelText.text = Btn_Challenge.RelTextOnChoose.text = Btn_Challenge.RelTextOnPEnter.text =
            UITextManager.HardLv_Challenge;
        Btn_HardCore.RelText.text = Btn_HardCore.RelTextOnChoose.text = Btn_HardCore.RelTextOnPEnter.text =
            UITextManager.HardLv_Hardcore;
    }
    
    void Start()
    {
        Ins_Selector = this;
        RootNode.localScale = Vector3.zero;
        OnLangChange();
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
        
        // Index 0 normal, 1 hard, 2 challenge, 3 hardcore; the same index reaches ChangeHardLevel
        // from a click or a submit.
        Btn_Normal.OnPointerClickEvent_Confirm+= ()=>ChangeHardLevel(0);
        Btn_Normal.OnSubmitDownEvent+= ()=>ChangeHardLevel(0);
        Btn_Hard.OnPointerClickEvent_Confirm+= ()=>ChangeHardLevel(1);
        Btn_Hard.OnSubmitDownEvent+= ()=>ChangeHardLevel(1);
        Btn_Challenge.OnPointerClickEvent_Confirm+= ()=>ChangeHardLevel(2);
        Btn_Challenge.OnSubmitDownEvent+= ()=>ChangeHardLevel(2);
        Btn_HardCore.OnPointerClickEvent_Confirm+= ()=>ChangeHardLevel(3);
        Btn_HardCore.OnSubmitDownEvent+= ()=>ChangeHardLevel(3);
    }

    /// <summary>
    /// The level is recorded before the enemy adjustment and level start use it. The camera follow
    /// that ShowSelectPanel switched off is restored, and the selection is cleared so input no
    /// longer targets the hidden buttons.
    /// </summary>
    public void ChangeHardLevel(int level)
    {
        MainLevelScene.Instance.CurSelectLv = level;
        LevelAdjuster.InsLevelAdjuster.ChangeHardLevelWithEnemy(level);
        BornPlaceManager.BornPlaceMIns.TheBornPlace.OnCompleteLaunchAnim();
        MainLevelScene.Instance.StartLevel();
        RootNode.localScale = Vector3.zero;
        MainLevelScene.Instance.ToggleCameraFollow(true,gameObject);
        // 选完难度之后听从阶段调度
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
        //--选择结束，画面结束--//
        UIManager.UIMInstance.LeaveCurModule();
    }

    public void ShowSelectPanel()
    {
        // Lock state is refreshed before focusing, so navigation links are already current when a
        // controller moves off Btn_Normal.
        UpdateLockState();
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            VirtualCursorManager.ToggleCursorVisible(false);
            Btn_Normal.Select();
        }
        
        // Camera follow stays off while the panel is open and is turned back on in
        // ChangeHardLevel.
        MainLevelScene.Instance.ToggleCameraFollow(false,gameObject);
        RootNode.localScale = Vector3.one;
        
        UIManager.UIMInstance.EnterNewModule(this);
    }

    /// <summary>
    /// Navigation is a struct, so each change is made on a copy and then assigned back to the
    /// button. For example, PassLv 1 locks both; PassLv 2 unlocks Challenge and links Hard down to
    /// it; PassLv 3 or more also links Challenge down to Hardcore.
    /// </summary>
    public void UpdateLockState()
    {
        Navigation curNavi;
        if (MainLevelScene.Instance.PassLv < 2)
        {
            Btn_Challenge.interactable = false;
            Btn_Challenge.RelText.text = Btn_Challenge.RelTextOnChoose.text = Btn_Challenge.RelTextOnPEnter.text = 
                UITextManager.HardLv_Challenge + UITextManager.HardLv_UnlockCond;
            curNavi = Btn_Hard.navigation;
            // With no down link from Hard, a controller cannot move onto the locked Challenge
            // button.
            curNavi.selectOnDown = null;
            Btn_Hard.navigation = curNavi;
            Btn_Challenge.RelText.color = DisableColor;
        }
        else
        {
            Btn_Challenge.interactable = true;
            Btn_Challenge.RelText.text = Btn_Challenge.RelTextOnChoose.text = Btn_Challenge.RelTextOnPEnter.text = 
                UITextManager.HardLv_Challenge;
            curNavi = Btn_Hard.navigation;
            curNavi.selectOnDown =Btn_Challenge;
            Btn_Hard.navigation = curNavi;
            // Challenge's down link is cleared here and only the PassLv 3 or more branch below
            // points it at Hardcore, so these two blocks must run in this order.
            curNavi = Btn_Challenge.navigation;
            curNavi.selectOnDown = null;
            Btn_Challenge.navigation = curNavi;
            Btn_Challenge.RelText.color = NormalColor;
        }
        if (MainLevelScene.Instance.PassLv < 3)
        {
            Btn_HardCore.interactable = false;
            Btn_HardCore.RelText.text = Btn_HardCore.RelTextOnChoose.text = Btn_HardCore.RelTextOnPEnter.text = 
                UITextManager.HardLv_Hardcore + UITextManager.HardLv_UnlockCond;
            // Navigation is left alone in this branch, because Challenge's down link is already
            // null or Challenge is unreachable.
            Btn_HardCore.RelText.color = DisableColor;
        }
        else
        {
            Btn_HardCore.interactable = true;
            Btn_HardCore.RelText.text = Btn_HardCore.RelTextOnChoose.text = Btn_HardCore.RelTextOnPEnter.text = 
                UITextManager.HardLv_Hardcore;
            curNavi = Btn_Challenge.navigation;
            curNavi.selectOnDown =Btn_HardCore;
            Btn_Challenge.navigation = curNavi;
            Btn_HardCore.RelText.color = NormalColor;
        }
    }
    //-----------------UI模块管理器专属代码-----------------//
    
    #region UIModule_专用实现
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        // On switching to a controller, the pointer-enter target is cleared, the virtual cursor is
        // hidden and Btn_Normal gets focus as the starting point.
        Debug.Log("to js");
        StandardInputModule.ClearCurPEnterObj(-1);
        VirtualCursorManager.ToggleCursorVisible(false);
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_Normal.gameObject);
    }

    string IUIModuleSwitcher.GetName()
    {
        return String.Empty;
    }

    /// <summary>
    /// Leaving resets the manager's current total module to Null, and entering sets it to
    /// HardLevelSelect.
    /// </summary>
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
         UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        
    }
    void IUIModuleSwitcher.OnEnterThisModule()
    {
         UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.HardLevelSelect);
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        // On switching to keyboard and mouse, all selection is dropped and the virtual cursor is
        // shown so the mouse takes over.
        Debug.Log("to km");
        // 清除所有选择状态，交由鼠标
        StandardInputModule.ClearCurSelectObj();
        VirtualCursorManager.ToggleCursorVisible(true);
    }
    #endregion
    
}
