/*
 * Forwards the Explode animation event to the linked GizBurstShield's shield explosion.
 */
using UnityEngine;
/// <summary>
/// 震荡护盾动画事件类
/// </summary>
public class BurstShieldAnimEvent : GizmosAnimEvent
{
    [HideInInspector]
    public GizBurstShield MyBS;

    //进入爆炸过程
    public void Explode()
    {
        MyBS.ShieldExplosion();
    }
}
