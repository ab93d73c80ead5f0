/*
 * Base for confirm/reject tip boxes: on Awake it links both buttons back to this box and sets
 * their normal and hover labels to the shared confirm and cancel strings. ConfirmFunc and
 * RejectFunc do nothing here; subclasses override them, and the buttons call them on click.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 基础的确认提示框基类
/// </summary>
public class BasicConfirmBox : BasicComplexBoxUI
{
    #region 面板组件

    /// <summary>
    /// 用于显示文本的Text组件
    /// </summary>
    [Tooltip("Tip")]
    public Text TipText;

    /// <summary>
    /// 确认按钮
    /// </summary>
    [Tooltip("确认按钮")]
    public FixFuncButtonForComplexBox ConfirmButton;

    /// <summary>
    /// 拒绝按钮
    /// </summary>
    [Tooltip("拒绝按钮")]
    public FixFuncButtonForComplexBox RejectButton;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        #region 确认框组件初始化

        // The buttons look up this box through OwnerComplexBoxUI when clicked, so it must be set
        // before any click reaches them.
        ConfirmButton.OwnerComplexBoxUI = this;
        RejectButton.OwnerComplexBoxUI = this;

        ConfirmButton.RelText.text = ConfirmButton.RelTextOnPEnter.text = UITextManager.Confirm;
        RejectButton.RelText.text = RejectButton.RelTextOnPEnter.text = UITextManager.Cancel;
        #endregion
    }

    /// <summary>
    /// 统一确认框的确认功能入口函数
    /// </summary>
    public virtual void ConfirmFunc()
    {
    }

    public virtual void RejectFunc()
    {
    }
}
