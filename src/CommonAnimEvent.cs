/*
 * An animation event passes an index to run one of the actions that other code registered;
 * OnDespawned empties the list when ClearEventAfterDespawn is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonAnimEvent : MonoBehaviour
{
    public List<Action> StandbyActionGroup = new List<Action>();
    public bool ClearEventAfterDespawn = false;

    protected void OnDespawned()
    {
        if (ClearEventAfterDespawn)
        {
            StandbyActionGroup.Clear();
        }
    }

    public void TriggerAction(int _idx)
    {
        // A null entry is skipped.
        StandbyActionGroup[_idx]?.Invoke();
    }
}
