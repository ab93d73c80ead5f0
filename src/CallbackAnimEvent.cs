/*
 * Holds a list of actions that animation events fire by index, ignoring any index outside the
 * list, and can empty that list on despawn when m_ClearAllEventAfterDespawn is set.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CallbackAnimEvent : MonoBehaviour
{
    protected List<System.Action> m_InAnimEvents = new List<Action>();
    public List<System.Action> InAnimEvents
    {
        get { return m_InAnimEvents; }
    }

    [SerializeField]
    [Tooltip("")]
    protected bool m_ClearAllEventAfterDespawn = false;

    public void TriggerAction(int _actionIdx)
    {
        if(_actionIdx < 0 || _actionIdx >= m_InAnimEvents.Count)
        {
            return;
        }

        m_InAnimEvents[_actionIdx]?.Invoke();
    }

    protected void OnDespawned()
    {
        if(m_ClearAllEventAfterDespawn)
        {
            m_InAnimEvents.Clear();
        }
    }
}
