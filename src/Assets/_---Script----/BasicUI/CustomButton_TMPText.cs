using TMPro;
using UnityEngine;

/// <summary>
/// 使用 TMP 文本的自定义按钮：悬停/选中时同时切换对应的 TMP 文本
/// </summary>
public class CustomButton_TMPText : CustomButton
{
    [Tooltip("鼠标进入状态下显示的文本")]
    public TMP_Text RelTMPTextOnPEnter;
    [Tooltip("选中状态下显示的文本")]
    public TMP_Text RelTMPTextOnChoose;

    public override void ChangeButtonState(TARGET_STATE targetState, bool toggle)
    {
        base.ChangeButtonState(targetState, toggle);
        TMP_Text text = targetState == TARGET_STATE.ON_ENTER ? (CanBePEnterState ? RelTMPTextOnPEnter : null) : (CanBeChosenState ? RelTMPTextOnChoose : null);
        if (text)
        {
            text.gameObject.SetActive(toggle);
        }
    }
}
