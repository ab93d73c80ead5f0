/*
 * Text-only tip box for the machine lab that blocks lab interaction while shown and adapts to the
 * input device. On entry it registers as the current UI module. With keyboard and mouse it then
 * shows the cursor and hides the controller hints; with a controller it hides the cursor, shows
 * the hints and selects the box so that submit and cancel reach it. Exiting restores lab and
 * sub-page interaction and leaves the module.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 仅含有文本component且主要用于实验室系统的UI类
/// </summary>
public class PureTextTipForMachineLab : PureTextTipBox, ISubmitHandler, ICancelHandler, IUIModuleSwitcher
{
    [Tooltip("")]
    public List<GameObject> ControllerTipsList;
    #region 函数

    public override void EnterThisBox()
    {
        // Paired with LeaveCurModule at the end of ExitThisBox.
        UIManager.UIMInstance.EnterNewModule(this);
        base.EnterThisBox();
        MachineLabUI.Instance.ToggleActPermission(false , gameObject);

        // Any other input type leaves the cursor, the hints and the selection unchanged.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                VirtualCursorManager.ToggleCursorVisible(true);
                ToggleTips(false);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                VirtualCursorManager.ToggleCursorVisible(false);
                ToggleTips(true);
                Select();
                break;
        }
    }

    public override void ExitThisBox()
    {
        base.ExitThisBox();
        // Exit releases the permission both for this object and for the lab object itself, and
        // sets the sub-page flag that MachineLabUIButton also checks.
        MachineLabUI.Instance.ToggleActPermission(true , gameObject);
        MachineLabUI.Instance.CanSubPageUIWork = true;
        MachineLabUI.Instance.UnenableSelectionWhenChangeRecycleTab();
        MachineLabUI.Instance.ToggleActPermission(true , MachineLabUI.Instance.gameObject);
        UIManager.UIMInstance.IsTipsShowing = false;
        UIManager.UIMInstance.LeaveCurModule();
    }

    /// <summary>
    /// 超重超限剩余空间-TIP
    /// </summary>
    public void OverWeightTip()
    {
        InfoText.text = UITextManager.OverWeightTip;
    }

    /// <summary>
    /// ⽆法装备-TIP
    /// </summary>
    public void CantEquipTip()
    {
        InfoText.text = UITextManager.CantEquipTip;
    }

    /// <summary>
    /// 剩余空间不足-TIP
    /// </summary>
    public void NoSpaceTip()
    {
        InfoText.text = UITextManager.NoSpaceTip;
    }

    /// <summary>
    /// ⾃定义-TIP
    /// </summary>
    /// <param name="str"> ⾃定义内容传⼊ </param>
    public void CustomTip(string str)
    {
        InfoText.text = str;
    }
    #endregion

    #region 事件重写

    void ISubmitHandler.OnSubmit(BaseEventData eventData)
    {
        // Submit and cancel work only in controller mode; with keyboard and mouse they are
        // ignored.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
            return;
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);

        MachineLabUI.Instance.ToggleActPermission(true , gameObject);
        UIManager.UIMInstance.ToggleComplexTipBoxUI(this , false);
    }
    void ICancelHandler.OnCancel(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
            return;

        // Cancel also plays the confirm sound and closes the box exactly as submit does.
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);

        MachineLabUI.Instance.ToggleActPermission(true , gameObject);
        UIManager.UIMInstance.ToggleComplexTipBoxUI(this , false);
    }
    #endregion


    #region 接口实现部分

    public void OnLeaveThisModule()
    {
    }

    public void OnEnterThisModule()
    {
    }

    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        // Switching input while the box is open repeats the per-device setup from EnterThisBox;
        // the activeModule flag is not used.
        VirtualCursorManager.ToggleCursorVisible(false);
        ToggleTips(true);
        Select();
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        VirtualCursorManager.ToggleCursorVisible(true);
        ToggleTips(false);
        // Clearing the EventSystem selection removes the focus the box took in controller mode.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }

    protected void ToggleTips(bool toggle)
    {
        // Every listed hint object is toggled; an empty list does nothing.
        for(int i = 0; i < ControllerTipsList.Count; i++)
        {
            ControllerTipsList[i].SetActive(toggle);
        }
    }



    #endregion

}
