/*
 * Forwards the hooks that spawn and remove the drill's InviBuff to RelDrill.
 */
using UnityEngine;

public class InquisitorDrillAnimEvent : EnemyAnimEvent
{
    [Tooltip("关联钻头")]
    public Inquisitor_Drill RelDrill;

    #region AnimEvent

    public void SpawnInviBuff()
    {
        RelDrill.SpawnInviBuff();
    }

    public void RemoveInviBuff()
    {
        RelDrill.RemoveInviBuff();
    }
    #endregion
}
