/*
 * Relays two animation events to the linked GizAirStrike, which start and then end its melee
 * damage projectile.
 */
using UnityEngine;
/// <summary>
/// 对空领域gizmos的动画事件类
/// </summary>
public class AirStrikeGizAnimEvent : GizmosAnimEvent
{
    [HideInInspector]
    public GizAirStrike MyAS;
    //开启伤害判定
    public void StartToExplode()
    {
        MyAS.StartMeleePro();
    }
    //结束伤害判定
    public void EndExplosionPro()
    {
        MyAS.EndMeleePro();
    }
}
