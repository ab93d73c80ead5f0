/*
 * Confirm box with a slider whose range and tip text come from AdjustPanelDetail. Its confirm,
 * reject and slider-change actions come from subscribers through events, which run after the base
 * handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderConfirmBox : BasicConfirmBox
{
    #region 自定义参数
    [Tooltip("slider数量文本")]
    public Text ActElectricText;
    [Tooltip("调整滑动条")]
    public Slider AdjustSlider;
    #endregion

    #region 更多按钮自定义事件
    public event ConfirmDelegate ConfirmEvent;
    public event RejectDelegate RejectEvent;
    public event SliderChangeDelegate SliderChangeEvent;

    /// <summary>
    /// Clears only the button events; slider subscribers stay until CleanSliderEvent is called.
    /// </summary>
    public void CleanButtonEvent()
    {
        ConfirmEvent = null;
        RejectEvent = null;
    }
    public void CleanSliderEvent()
    {
        SliderChangeEvent = null;
    }

    public void AdjustPanelDetail(int maxValue, int minValue, string tips)
    {
        AdjustSlider.maxValue = maxValue;
        AdjustSlider.minValue = minValue;
        // Starts at the minimum, so each call resets any earlier pick.
        AdjustSlider.value = minValue;
        TipText.text = tips;
    }

    public void OnSliderChange()
    {
        if (SliderChangeEvent != null)
        {
            SliderChangeEvent();
        }
    }
    #endregion

    #region 确认文本框的按键处理
    public override void ConfirmFunc()
    {
        // The base behaviour runs first and then any subscriber; with no subscriber, only the base
        // runs.
        base.ConfirmFunc();
        if (ConfirmEvent != null)
        {
            ConfirmEvent();
        }
    }

    public override void RejectFunc()
    {
        base.RejectFunc();
        if (RejectEvent != null)
        {
            RejectEvent();
        }
    }
    #endregion
}
