/*
 * Forwards box open, close, recycle and close-complete notifications to whatever delegates are
 * set. Each of these four methods checks its delegate for null first, so with no subscriber the
 * call does nothing.
 */
using UnityEngine;
public delegate void OnOpenComplete();
public delegate void OnCloseBox();
public delegate void OnRecycle();
public class BoxUIAnimEvent : MonoBehaviour
{
    public event System.Action OnCloseCompleteEvent;

    [Tooltip("")]
    public Animator RelAnim;

    public OnOpenComplete OnOpenCompleteEvent;
    public OnCloseBox OnCloseBoxEvent;
    public OnRecycle OnRecycleEvent;

    public virtual void OpenComplete()
    {
        if (OnOpenCompleteEvent!=null)
        {
            OnOpenCompleteEvent();
        }
    }

    public virtual void CloseBox()
    {
        if (OnCloseBoxEvent != null)
        {
            OnCloseBoxEvent();
        }
    }

    public virtual void Recycle()
    {

        if (OnRecycleEvent != null)
        {
            this.OnRecycleEvent();
        }
    }

    public virtual void ClearRecycleEvent()
    {
        // Drops every recycle subscriber at once; the other delegates are not cleared anywhere in
        // this class.
        OnRecycleEvent = null;
    }

    public virtual void OnCloseComplete()
    {
        if (OnCloseCompleteEvent != null)
        {
            OnCloseCompleteEvent();
        }
    }
}
