/*
 * Extends the UI box animation events. If the object is disabled after StartRefresh but before
 * Recycle, the recycle event fires; the open-complete event fires on every disable.
 */
using UnityEngine;


public class RandomPAbAnim : BoxUIAnimEvent
{

    public override void OpenComplete()
    {
        base.OpenComplete();

    }

    public override void Recycle()
    {
        base.Recycle();
        // Marks the refresh as finished normally, so a later disable does not fire the recycle
        // event.
        m_NormalComplete = true;
    }

    protected bool m_NormalComplete = true;
    public void StartRefresh()
    {
        
        m_NormalComplete = false;
    }
    private void OnDisable()
    {

        //中途终止关闭ui
        if (m_NormalComplete == false)
        {
            if (OnRecycleEvent != null)
            {
                OnRecycleEvent.Invoke();
            }
        }

        if (OnOpenCompleteEvent != null)
        {
            OnOpenCompleteEvent.Invoke();
        }
    }

}
