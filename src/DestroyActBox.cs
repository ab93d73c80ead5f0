/*
 * Confirmation box for discarding equipment: InitComfirmBox sets the tip text for the chosen
 * content type and opens the box, and while it is open machine lab interaction is switched off for
 * this object. Confirming asks the lab UI to destroy the equipment; both confirm and reject then
 * close the box, which restores interaction.
 */
using UnityEngine;

/// <summary>
/// 毁灭行为序列事件确认框
/// </summary>
public class DestroyActBox : BasicConfirmBox
{
    /// <summary>
    /// <para/> 确认框内容的类型
    /// <para/> 0 -- 丢弃装备
    /// </summary>
    [HideInInspector]
    public TypeOfContent ConfirmContentType;
    public enum TypeOfContent
    {
        DestroyE = 0
    }

    /// <summary>
    /// 初始化确认框的内容
    /// </summary>
    /// <param name="confirmType"></param>
    public void InitComfirmBox(TypeOfContent confirmType)
    {
        ConfirmContentType = confirmType;
        // DestroyE is the only case, so any other value opens the box with the tip text unchanged.
        switch (ConfirmContentType)
        {
            case TypeOfContent.DestroyE:
                TipText.text = UITextManager.NormalDestroyAlter;
                break;
        }

        EnterThisBox();
    }

    #region 确认框函数

    public override void ConfirmFunc()
    {
        base.ConfirmFunc();

        MachineLabUI.Instance.ConfirmToDestroyE();

        ExitThisBox();
    }

    public override void RejectFunc()
    {
        base.RejectFunc();

        ExitThisBox();
    }
    #endregion

    public override void EnterThisBox()
    {
        base.EnterThisBox();
        MachineLabUI.Instance.ToggleActPermission(false , gameObject);
    }

    public override void ExitThisBox()
    {
        base.ExitThisBox();
        MachineLabUI.Instance.ToggleActPermission(true , gameObject);
    }
}
