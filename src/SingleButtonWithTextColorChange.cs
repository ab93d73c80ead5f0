/*
 * Machine lab button that also recolours a Text when its action state at index 1 is toggled: on
 * sets AfterChangedTextColor and off sets DefTextColor. Clicks just pass through to the base
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文本颜⾊可更改的单个按键UI
/// </summary>
public class SingleButtonWithTextColorChange : MachineLabUIButton
{
    /// <summary>
    /// 需要修改字体颜色的文本框
    /// </summary>
    [Tooltip("需要修改字体颜色的Text组件")] 
    public Text TextCom;
    /// <summary>
    /// 修改后的字体颜⾊
    /// </summary>
    [Tooltip("修改后的字体颜色")] 
    public Color AfterChangedTextColor;
    /// <summary>
    /// 默认的字体颜⾊
    /// </summary>
    [Tooltip("默认字体颜色")] 
    public Color DefTextColor;

    public override void PointerFunc_ConfirmButtonClick()
    {
        base.PointerFunc_ConfirmButtonClick();
    }

    public override void ChangeButtonActionState(int actionIndex , bool toggle)
    {
        base.ChangeButtonActionState(actionIndex, toggle);

        // Other indices change only the base state.
        if(actionIndex == 1)
            TextCom.color = toggle ? AfterChangedTextColor : DefTextColor;
    }
}
