/*
 * Passes the despawn animation hook on to the assigned RelUAV.
 */
using UnityEngine;

public class DominatorUAVAnimEvent : EnemyAnimEvent
{
    [Tooltip("")]
    public DominatorUAV RelUAV;

    public void AnimEventDespawn()
    {
        RelUAV.AnimEventDespawn();
    }
}
