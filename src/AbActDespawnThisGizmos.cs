/*
 * Ends the life of one assigned gizmo: the action can run only when GizToBeDespawned is set, and
 * then it calls EndLife on it.
 */
using UnityEngine;

public class AbActDespawnThisGizmos : BasicAbAction
{
    [Header("despawn该gizmos")]
    [Tooltip("")]
    public BasicGizmos GizToBeDespawned;

    protected override bool CheckSpecificExtraCond()
    {

        bool Flag = true;

        if (GizToBeDespawned == null)
        {
            Flag = false;
        }

        return Flag;
    }


    protected override void ExecuteAction()
    {
        GizToBeDespawned.EndLife();
    }



}
