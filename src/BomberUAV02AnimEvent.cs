/*
 * Passes the summon-complete animation hook on to the assigned RelUAV.
 */
using UnityEngine;

public class BomberUAV02AnimEvent : EnemyAnimEvent
{
    [Header("")]
    [Tooltip("关联UAV")]
    public BomberUAV02 RelUAV;
 
    public void SummonComplete()
    {
        RelUAV.SummonComplete();
    }
}
