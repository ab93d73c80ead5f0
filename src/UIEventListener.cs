/*
 * Turns Unity EventSystem pointer callbacks into parameterless events and splits clicks, presses
 * and releases by button. pointerId -1 raises the confirm events and -2 the cancel events, which
 * in Unity's standard pointer input are the left and right mouse buttons. Enter and exit fire for
 * any pointer. ClickPermit blocks only the click events; press and release still fire.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventListener : MonoBehaviour,
    IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Takes no arguments, so subscribers get no PointerEventData.
    /// </summary>
    public delegate void UIEventProxy();

    public event UIEventProxy OnPConfirmButtonClick;
    public event UIEventProxy OnPCancelButtonClick;
    public event UIEventProxy OnPEnter;
    public event UIEventProxy OnPExit;
    public event UIEventProxy OnPConfirmButtonDown;
    public event UIEventProxy OnPConfirmButtonUp;
    public event UIEventProxy OnPCancelButtonDown;
    public event UIEventProxy OnPCancelButtonUp;

    [HideInInspector]
    public bool ClickPermit = true;

    void Start()
    {

    }

    void Update()
    {

    }

    #region Interface Method

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!ClickPermit)
            return;

        // Other ids, such as the middle button (-3) or touch ids, raise nothing.
        if (eventData.pointerId == -1)
        {
            // Each event is checked for null because raising an event with no subscribers would
            // throw.
            if (OnPConfirmButtonClick != null)
                OnPConfirmButtonClick();
        }
        else if (eventData.pointerId == -2)
        {
            if (OnPCancelButtonClick != null)
                OnPCancelButtonClick();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnPEnter != null)
            OnPEnter();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnPExit != null)
            OnPExit();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // No ClickPermit check here, so presses are reported even while clicks are blocked.
        if (eventData.pointerId == -1)
        {
            if (OnPConfirmButtonDown != null)
                OnPConfirmButtonDown();
        }
        else if (eventData.pointerId == -2)
        {
            if (OnPCancelButtonDown != null)
                OnPCancelButtonDown();
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId == -1)
        {
            if (OnPConfirmButtonUp != null)
                OnPConfirmButtonUp();
        }
        else if (eventData.pointerId == -2)
        {
            if (OnPCancelButtonUp != null)
                OnPCancelButtonUp();
        }
    }
    #endregion
}
