/*
 * A machine-lab button that carries a talent-pool tag index; its click handler defers to the base
 * button.
 */
using UnityEngine;

public class FixTalentPoolTagButton : MachineLabUIButton
{
    #region 相关属性
    [Header("天赋池标签")]
    /// <summary>
    /// 按钮所属页签值
    /// </summary>
    [Tooltip("标签索引")]
    public int TalentPoolTagIndex;
    #endregion
    #region 方法

    /// <summary>
    /// 点击后操作
    /// </summary>
    public override void PointerFunc_ConfirmButtonClick()
    {
        base.PointerFunc_ConfirmButtonClick();
    }
    #endregion
}
