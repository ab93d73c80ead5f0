/*
 * Two small relays for UI animation callbacks. CautionMaskAnimEvent raises its "mask full" and
 * "mask complete" events at most once per subscription, then clears them; completing also hides
 * the object. UIEffectObj registers itself with its UIEffectAnimEvent on start and raises
 * OnAnimEndEvent when FuncOnAnimEnd is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CautionMaskAnimEvent : MonoBehaviour
{
    public event Action OnMaskFullEvent;
    public event Action OnMaskCompleteEnent;

    /// <summary>
    /// Subscribers are invoked, then the event is cleared, so each subscription fires at most once.
    /// </summary>
    public void MaskFull()
    {
        if (OnMaskFullEvent != null)
        {
            OnMaskFullEvent();
            ClearOnMaskFull();
        }
    }
    public void ClearOnMaskFull()
    {
        OnMaskFullEvent = null;
    }
    /// <summary>
    /// The object is deactivated even when no handler is subscribed.
    /// </summary>
    public void MaskComplete()
    {
        if (OnMaskCompleteEnent != null)
        {
            OnMaskCompleteEnent();
            ClearCompleteEvent();
        }

        gameObject.SetActive(false);
    }

    public void ClearCompleteEvent()
    {
        OnMaskCompleteEnent = null;
    }
}

public class UIEffectObj : MonoBehaviour
{
    [Tooltip("Image")]
    public Image MainImage;

    [Tooltip("")]
    public UIEffectAnimEvent MyAnimEvent;
    public event OnAnimEndHandle OnAnimEndEvent;

    private void Awake()
    {
    }

    

    void Start()
    {
        MyAnimEvent.AssginRelativeObj(this);
    }

    void Update()
    {

    }

    /// <summary>
    /// Virtual so subclasses can change what happens at animation end; it does nothing when there
    /// are no subscribers.
    /// </summary>
    public virtual void FuncOnAnimEnd()
    {
        if (OnAnimEndEvent != null)
            OnAnimEndEvent();
    }

    public delegate void OnAnimEndHandle();

}
