/*
 * Forwards the summon-complete animation hook to the assigned RelUAV.
 */
using UnityEngine;
public class BomberUAV01AnimEvent : BossAnimEvent
{
    [Tooltip("关联")]
    public BomberUAV01 RelUAV;

    public void SummonComplete()
    {
        RelUAV.OnSummonComplete();
    }
}
