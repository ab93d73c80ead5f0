/*
 * Large panel that can be linked to a previous panel and a next panel. Entering a linked panel
 * activates it but leaves this panel active, so callers exit this box themselves. Awake registers
 * this panel as the owner of its exit button.
 */
using UnityEngine;

// 通常较为宏观，复合层面的UI面板
public class BasicComplexBoxUI : BasicUI
{
    [Header("复合框体相关")]
    [Tooltip("关闭该框体按钮")]
    public FixFuncButtonForComplexBox ExitButton;

    [HideInInspector]
    public BasicComplexBoxUI RelativeLastBoxUI;
    [HideInInspector]
    public BasicComplexBoxUI RelativeNextBoxUI;

    protected override void Awake()
    {
        base.Awake();
        if (ExitButton)
        {
            ExitButton.OwnerComplexBoxUI = this;
        }
    }

    public virtual void EnterThisBox()
    {
        gameObject.SetActive(true);
    }
    public virtual void ExitThisBox()
    {
        gameObject.SetActive(false);
    }

    public virtual void ReturnLastRelaBoxUI()
    {
        if (RelativeLastBoxUI)
        {
            RelativeLastBoxUI.EnterThisBox();
        }
    }

    public virtual void GotoNextRelaBoxUI()
    {
        if (RelativeNextBoxUI)
        {
            RelativeNextBoxUI.EnterThisBox();
        }
    }
}
