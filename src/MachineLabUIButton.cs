/*
 * Machine lab button that gates its pointer and click actions on the lab's permission flags. Each
 * override returns without doing anything unless IfMachineLabCanWork is true; otherwise it plays
 * the matching sound, with none on pointer exit, and then runs the base behaviour.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 实验室系统专用的按钮类
/// <para/> 往往是实验室系统C面的按钮
/// </summary>
public class MachineLabUIButton : BasicSingleButton
{
    #region 按钮事件重构区

    public override void ExePFunc_ConfirmButtonClick()
    {
        if (IfMachineLabCanWork() == false)
            return;
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
        base.ExePFunc_ConfirmButtonClick();
    }

    public override void ExePFunc_CancelButtonClick()
    {
        if (IfMachineLabCanWork() == false)
            return;
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUICancel);
        base.ExePFunc_CancelButtonClick();
    }

    public override void ExePFunc_PointerEnter()
    {
        if (IfMachineLabCanWork() == false)
            return;
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
        base.ExePFunc_PointerEnter();
    }

    public override void ExePFunc_PointerExit()
    {
        if (IfMachineLabCanWork() == false)
            return;

        base.ExePFunc_PointerExit();
    }
    #endregion

    /// <summary>
    /// <para/> 实验室系统是否允许按键交互的判断函数
    /// <para/> 同时担负检查实验室系统主页面和锻造系统子页面是否允许按键交互的功能
    /// </summary>
    /// <returns></returns>
    public virtual bool IfMachineLabCanWork()
    {
        // Both flags must be true, so if either one is false all four actions are blocked;
        // subclasses can override this to add their own checks.
        return MachineLabUI.Instance.CanAct 
            && MachineLabUI.Instance.CanSubPageUIWork;
    }
}
