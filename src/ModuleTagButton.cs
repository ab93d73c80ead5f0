/*
 * A tab button that switches the machine lab between its transform page (index 0) and its talent
 * page (index 1). Hover and chosen states share one look, EnterColor at full scale. The unchosen
 * look uses NormalColor and, when NeedChangeSize is set, 0.7 scale. The tag can act only while
 * MachineLabUI.CanAct is true. A coroutine here exits the current module UI and shows the next
 * after a delay, then records the module; a separate method stops a stored coroutine handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModuleTagButton : BasicTagButton
{
    #region 相关属性

    /// <summary>
    /// 按钮大小改变的部分
    /// </summary>
    protected Vector3 m_TargetSize = new Vector3(0.7f, 0.7f, 1);

    /// <summary>
    /// When false, unselecting changes only the colours and leaves the scale as it is.
    /// </summary>
    [Tooltip("")]
    public bool NeedChangeSize = true;
    protected Coroutine m_CurUITransformCoro;
    #region 按钮上的UI组件
    public Color NormalColor;
    public Color EnterColor;
    public Transform SizeChangePart;
    public Image Icon;
    public Text LabText;
    #endregion
    #endregion

    protected Coroutine m_T2;
    protected override void Start()
    {
        base.Start();
        // Starts in the normal colours; the scale is left as it is in the scene.
        Icon.color = NormalColor;
        LabText.color = NormalColor;
    }
    protected override void ExePFunc_PointerEnter()
    {
        base.ExePFunc_PointerEnter();
        ChangeStateToSelect();
    }
    protected override void ExePFunc_PointerExit()
    {
        base.ExePFunc_PointerExit();
        // Pointer exit leaves the chosen tab highlighted, so only unchosen tabs return to the
        // normal look.
        if (MyTagManager.CurChosenTagIndex == TagIndex)
        {
            return;
        }
        ChangeStateToUnSelect();
    }

    /// <summary>
    /// 将按钮状态转为选中态
    /// </summary>
    protected void ChangeStateToSelect()
    {
        SizeChangePart.localScale = Vector3.one;
        Icon.color = EnterColor;
        LabText.color = EnterColor;
    }
    /// <summary>
    /// 将按钮状态转为未选中态
    /// </summary>
    protected void ChangeStateToUnSelect()
    {
        if (NeedChangeSize)
        {
            SizeChangePart.localScale = m_TargetSize;
        }
        Icon.color = NormalColor;
        LabText.color = NormalColor;
    }

    /// <summary>
    /// 改变按钮状态的API
    /// </summary>
    /// <param name="targetState">目标状态</param>
    /// <param name="flag">目标bool值</param>
    public override void ChangeButtonState(TARGET_STATE targetState, bool flag)
    {
        base.ChangeButtonState(targetState, flag);
        if (targetState != TARGET_STATE.ON_CHOOSEN)
        {
            return;
        }
        if (flag)
        {
            ChangeStateToSelect();
        }
        else
        {
            ChangeStateToUnSelect();
        }
    }

    /// <summary>
    /// 检查时候可以正常运行
    /// 机甲改造界面中 有显示切换的条件限制，必须机甲隐藏时不能切换，机甲显示时才能切换
    /// </summary>
    /// <returns></returns>
    public override bool IfMachineLabCanWork()
    {
        // Delegates to MachineLabUI.CanAct, so tag switching follows the lab's own action flag.
        return MachineLabUI.Instance.CanAct;
    }

    #region 标签点击后的实际处理 （覆写）

    public override void ActualChooseTagFunc()
    {
        base.ActualChooseTagFunc();
        switch (TagIndex)
        {
            case 0:
                MachineLabUI.Instance.ChangeTagToTransform();
                break;
            case 1:
                MachineLabUI.Instance.ChangeTagToTalent();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stops the stored coroutine if there is one and clears the handle, so a second call does
    /// nothing.
    /// </summary>
    public void CancleCoro()
    {
        if (m_CurUITransformCoro != null)
        {
            StopCoroutine(m_CurUITransformCoro);
            m_CurUITransformCoro = null;
        }
    }
    IEnumerator ExitCurModuleAndShowTargetModule(int moduleIndex)
    {
        // Sub-page UI stays disabled for the whole transition and is re-enabled only at the end.
        MachineLabUI.Instance.CanSubPageUIWork = false;
        MachineLabUI.Instance.ExecuteExitCurModuleUIEvent();
        //  为了让主界面退出一部分再进入fix方面主标签 视觉效果更好 
        //  但有一定的渲染开销，所以不建议一整个退出(1)
        yield return new WaitForSeconds(UIManager.UIMInstance.MachineLabUIMoveTime * 0.65f);
        MachineLabUI.Instance.ExecuteShowCurModuleUIEvent();
        // The module is recorded only after the full move time of the entry has passed. Index 0
        // maps to Transform, index 1 to TalentPool, and any other index leaves it unchanged.
        yield return new WaitForSeconds(UIManager.UIMInstance.MachineLabUIMoveTime);
        switch (moduleIndex)
        {
            case 0:
                MachineLabUI.Instance.CurMachineLabModule = MachineLabUI.ModuleOfMachineLab.Transform;
                break;
            case 1:
                MachineLabUI.Instance.CurMachineLabModule = MachineLabUI.ModuleOfMachineLab.TalentPool;
                break;
            default:
                break;
        }
        MachineLabUI.Instance.CanSubPageUIWork = true;
    }
    #endregion
}
