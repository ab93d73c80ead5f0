/*
 * Extends Unity's Button with two looks, hover and chosen, shown by toggling optional Image and
 * Text objects. It adds down, hold and up events for left click (confirm), right click (cancel)
 * and submit. Pointer and submit handlers record which input is held and reset the hold timer.
 * After m_HoldTriggerWaitTime, Update fires the hold event every frame until release. Pointer
 * holds end on pointer up or exit. A submit hold ends when Update sees "Submit" released.
 * Disabling the button clears any hold without raising an up event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 自定义按钮：光标悬停/选中两种显示状态，确认键(左键)/取消键(右键)/提交键的按下、长按、抬起事件
/// </summary>
public class CustomButton : Button
{
    /// <summary>
    /// ON_ENTER is the hover look. ON_CHOOSEN is the lasting chosen look, remembered in
    /// IfHasBeenChosen.
    /// </summary>
    public enum TARGET_STATE
    {
        ON_ENTER,
        ON_CHOOSEN
    }

    // 当前按住的输入
    protected enum HoldingInput
    {
        None,
        Confirm,
        Cancel,
        Submit
    }

    [Header("自定义按钮")]
    [Tooltip("是否可成为光标悬停状态")]
    public bool CanBePEnterState = true;
    [Tooltip("是否可成为被选中状态")]
    public bool CanBeChosenState;
    [HideInInspector]
    public bool IfHasBeenChosen;

    [Tooltip("光标悬停时的Image")]
    public Image ImageOnPEnter;
    [Tooltip("选中时的Image")]
    public Image ImageOnChosen;

    [Tooltip("常规状态下显示的文本")]
    public Text RelText;
    [Tooltip("鼠标进入状态下显示的文本")]
    public Text RelTextOnPEnter;
    [Tooltip("选中状态下显示的文本")]
    public Text RelTextOnChoose;

    /// <summary>
    /// Seconds of unscaled time before hold events start. At 0.3, a press held 0.5 s at 60 fps
    /// fires the hold event on about the last 12 frames.
    /// </summary>
    [Tooltip("按住多久后开始触发长按事件")]
    protected float m_HoldTriggerWaitTime = 0.3f;

    protected HoldingInput m_HoldingInput = HoldingInput.None;
    protected float m_HoldTime;

    public event Action OnPointerClickEvent_Confirm;
    public event Action OnPointerEnterEvent_Confirm;
    public event Action OnPointerExitEvent_Confirm;
    public event Action OnPointerDownEvent_Confirm;
    public event Action OnPointerHoldEvent_Confirm;
    public event Action OnPointerUpEvent_Confirm;
    public event Action OnPointerDownEvent_Cancel;
    public event Action OnPointerHoldEvent_Cancel;
    public event Action OnPointerUpEvent_Cancel;
    public event Action OnSubmitDownEvent;
    public event Action OnSubmitHoldEvent;
    public event Action OnSubmitUpEvent;

    protected override void Awake()
    {
        base.Awake();
        // The highlight images start hidden, so only ChangeButtonState shows them.
        if (ImageOnPEnter)
        {
            ImageOnPEnter.gameObject.SetActive(false);
        }
        if (ImageOnChosen)
        {
            ImageOnChosen.gameObject.SetActive(false);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clears the hold so a re-enabled button does not resume it. No up event is raised here.
        m_HoldingInput = HoldingInput.None;
        m_HoldTime = 0;
    }

    protected virtual void Update()
    {
        if (m_HoldingInput == HoldingInput.None)
        {
            return;
        }
        // 提交键抬起
        if (m_HoldingInput == HoldingInput.Submit && !InputManager.GetButton("Submit"))
        {
            m_HoldingInput = HoldingInput.None;
            OnSubmitUpEvent?.Invoke();
            return;
        }
        // Unscaled time keeps hold timing running while Time.timeScale is 0, such as in a pause
        // menu.
        m_HoldTime += Time.unscaledDeltaTime;
        if (m_HoldTime < m_HoldTriggerWaitTime)
        {
            return;
        }
        switch (m_HoldingInput)
        {
            case HoldingInput.Confirm:
                OnPointerHoldEvent_Confirm?.Invoke();
                break;
            case HoldingInput.Cancel:
                OnPointerHoldEvent_Cancel?.Invoke();
                break;
            case HoldingInput.Submit:
                OnSubmitHoldEvent?.Invoke();
                break;
        }
    }

    /// <summary>
    /// 切换悬停/选中的显示状态
    /// </summary>
    public virtual void ChangeButtonState(TARGET_STATE targetState, bool toggle)
    {
        switch (targetState)
        {
            case TARGET_STATE.ON_ENTER:
                // When its flag is off, a state cannot be toggled at all, and IfHasBeenChosen is
                // left as it was.
                if (!CanBePEnterState)
                {
                    break;
                }
                if (ImageOnPEnter)
                {
                    ImageOnPEnter.gameObject.SetActive(toggle);
                }
                if (RelTextOnPEnter)
                {
                    RelTextOnPEnter.gameObject.SetActive(toggle);
                }
                break;
            case TARGET_STATE.ON_CHOOSEN:
                if (!CanBeChosenState)
                {
                    break;
                }
                if (ImageOnChosen)
                {
                    ImageOnChosen.gameObject.SetActive(toggle);
                }
                if (RelTextOnChoose)
                {
                    RelTextOnChoose.gameObject.SetActive(toggle);
                }
                // Only the chosen state is remembered; hover is purely visual.
                IfHasBeenChosen = toggle;
                break;
        }
    }

    #region 清空事件
    /// <summary>
    /// Each Clear method removes every subscriber of its events at once, not a single handler.
    /// </summary>
    public void ClearPointerEnterEvent()
    {
        OnPointerEnterEvent_Confirm = null;
    }

    public void ClearPointerExitEvent()
    {
        OnPointerExitEvent_Confirm = null;
    }

    public void ClearPointerDownEvent()
    {
        OnPointerDownEvent_Confirm = null;
        OnPointerDownEvent_Cancel = null;
    }

    public void ClearPointerUpEvent()
    {
        OnPointerUpEvent_Confirm = null;
        OnPointerUpEvent_Cancel = null;
    }

    public void ClearSubmitHoldEvent()
    {
        OnSubmitHoldEvent = null;
    }

    public void ClearSubmitUpEvent()
    {
        OnSubmitUpEvent = null;
    }
    #endregion

    #region 指针与导航
    // 手柄导航选中时显示悬停状态
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // With a controller, gaining selection shows the hover look. With a mouse, OnPointerEnter
        // does this instead. Deselect hides it for any device.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ChangeButtonState(TARGET_STATE.ON_ENTER, true);
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // A non-interactable button shows no hover and raises no enter event. OnPointerExit still
        // hides the hover and raises the exit event.
        if (!IsInteractable())
        {
            return;
        }
        ChangeButtonState(TARGET_STATE.ON_ENTER, true);
        OnPointerEnterEvent_Confirm?.Invoke();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
        OnPointerExitEvent_Confirm?.Invoke();
        // 保险起见  离开时还原按住状态
        ReleasePointer();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Only the left button raises the click event. The right button only drives the cancel
        // down, hold and up events.
        if (IsInteractable() && eventData.button == PointerEventData.InputButton.Left)
        {
            OnPointerClickEvent_Confirm?.Invoke();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (!IsInteractable())
        {
            return;
        }
        // The timer is reset for any button, but only left and right start a hold. A middle press
        // leaves the current hold state as it was.
        m_HoldTime = 0;
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            m_HoldingInput = HoldingInput.Confirm;
            OnPointerDownEvent_Confirm?.Invoke();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            m_HoldingInput = HoldingInput.Cancel;
            OnPointerDownEvent_Cancel?.Invoke();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // Releases a confirm or cancel hold whichever mouse button came up. A submit hold is left
        // to Update.
        ReleasePointer();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        if (!IsInteractable())
        {
            return;
        }
        m_HoldTime = 0;
        // The button stays in a submit hold until Update sees the key up and raises
        // OnSubmitUpEvent.
        m_HoldingInput = HoldingInput.Submit;
        OnSubmitDownEvent?.Invoke();
    }

    protected void ReleasePointer()
    {
        HoldingInput released = m_HoldingInput;
        // Pointer up or exit never ends a submit hold, and with nothing held no up event is
        // raised.
        if (released != HoldingInput.Confirm && released != HoldingInput.Cancel)
        {
            return;
        }
        // The state is cleared before the up event is invoked, so a handler that starts a new
        // press is not undone afterwards.
        m_HoldingInput = HoldingInput.None;
        if (released == HoldingInput.Confirm)
        {
            OnPointerUpEvent_Confirm?.Invoke();
        }
        else
        {
            OnPointerUpEvent_Cancel?.Invoke();
        }
    }
    #endregion
}
