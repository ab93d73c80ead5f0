/*
 * Runs an area effect fed by a RadarDetecter. Executing starts the detector, and its
 * UpdateTargetEvent pushes target and distance lists into WhenUpdateTargetListFromHelper. A
 * counter there calls the WhenFirstTimeGetTargetList hook once for each run of non-empty updates,
 * and an empty update resets it so the next non-empty list calls the hook again. FailureAction
 * stops the search and clears the lists and the counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbActAutoEffectObjInArea : BasicAbAction
{
    [Tooltip("搜索目标用的对象")] public RadarDetecter SearchHelper;

    [HideInInspector] public List<GameObject> TargetObjList = new List<GameObject>();

    [HideInInspector] public List<float> TargetDisList = new List<float>();

    [HideInInspector] public int GetTargetListTimes;

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        SearchHelper.ClearMyEvent();
        SearchHelper.UpdateTargetEvent += WhenUpdateTargetListFromHelper;
        GetTargetListTimes = 0;
    }

    public virtual void WhenUpdateTargetListFromHelper(List<GameObject> targetList, List<float> distanceList)
    {
        // Assignment keeps the helper's own list objects, not copies, so the Clear calls in
        // FailureAction empty those same objects.
        TargetObjList = targetList;
        TargetDisList = distanceList;
        if (TargetObjList.Count > 0)
        {
            GetTargetListTimes += 1;
            // Only the first non-empty update after a reset calls the hook. For example, updates
            // with 3, 2, 0 and 1 targets give counts 1, 2, 0 and 1, so the hook runs on the first
            // and fourth updates.
            if (GetTargetListTimes == 1)
            {
                WhenFirstTimeGetTargetList();
            }
        }
        else
        {
            GetTargetListTimes = 0;
        }
    }

    protected override void ExecuteAction()
    {
        SearchHelper.StartSearchingTarget();
        GetTargetListTimes = 0;
    }

    public override void FailureAction()
    {
        SearchHelper.StopSearchingTarget();
        TargetObjList.Clear();
        TargetDisList.Clear();
        GetTargetListTimes = 0;
    }

    protected virtual void WhenFirstTimeGetTargetList()
    {
    }

    protected virtual void EffectElementOfTargetList()
    {
    }
}
