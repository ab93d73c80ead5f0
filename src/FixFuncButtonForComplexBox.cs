/*
 * Button inside a complex box that plays the shared enter and confirm sounds and performs one
 * fixed action chosen by FixFuncType. Exit can restore machine lab interaction and then hides the
 * owner box. Confirm and Reject call the owner's BasicConfirmBox handler and then hide the box
 * through the UI manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 复合㢟⻣体专用的固定功能按钮
/// </summary>
public class FixFuncButtonForComplexBox : BasicSingleButton
{
    #region 类参数

    [Header("复合框体的固定功能按钮")]
    /// <summary>
    /// <para/> 固定功能的类型
    /// <para/> 0 退出
    /// <para/> 1 确认
    /// <para/> 2 拒绝
    /// </summary>
    [Tooltip("固定功能类型")]
    public TypeOfFixFunc FixFuncType;

    public enum TypeOfFixFunc
    {
        Exit = 0,
        Confirm = 1,
        Reject = 2
    }
    /// <summary>
    /// 是否会影响UI组件整体的可交互性
    /// <para/> 当为 true 时，退出框体后恢复机械实验室系统的可交互性
    /// <para/> 当为 false 时，则不修改机械实验室系统的可交互性
    /// </summary>
    [Tooltip("是否影响UI的可交互性")]
    public bool CanEffectCanAct;

    /// <summary>
    /// 这个按钮所在的复合型⻣体UI
    /// </summary>
    [HideInInspector]
    public BasicComplexBoxUI OwnerComplexBoxUI;
    #endregion

    public override void PointerFunc_PEnter()
    {
        base.PointerFunc_PEnter();

        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }


    public override void PointerFunc_ConfirmButtonClick()
    {
        base.PointerFunc_ConfirmButtonClick();
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
        // OwnerComplexBoxUI must be assigned before a click, which BasicConfirmBox does in Awake;
        // Confirm and Reject also need a BasicConfirmBox on the owner object, because GetComponent
        // returns null otherwise.
        switch (FixFuncType)
        {
            default:
                break;
            case TypeOfFixFunc.Exit:
                // Only Exit checks CanEffectCanAct; Confirm and Reject leave interaction to the
                // box's own handlers.
                if (CanEffectCanAct)
                    MachineLabUI.Instance.ToggleActPermission(true , gameObject);

                UIManager.UIMInstance.ToggleComplexTipBoxUI(OwnerComplexBoxUI , false);
                break;
            case TypeOfFixFunc.Confirm:
                OwnerComplexBoxUI.GetComponent<BasicConfirmBox>().ConfirmFunc();
                UIManager.UIMInstance.ToggleComplexTipBoxUI(OwnerComplexBoxUI, false);
                break;
            case TypeOfFixFunc.Reject:
                OwnerComplexBoxUI.GetComponent<BasicConfirmBox>().RejectFunc();
                UIManager.UIMInstance.ToggleComplexTipBoxUI(OwnerComplexBoxUI, false);
                break;
        }
    }

}
