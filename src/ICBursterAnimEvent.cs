/*
 * Forwards the indexed spawn-complete animation event to the InquisitorBurster linked in the
 * Inspector.
 */
using UnityEngine;
using Projectile;
/// <summary>
/// 审判炸弹动画事件类
/// </summary>
public class ICBursterAnimEvent : ProjectileAnimEvent
{
    [Tooltip("关联主控类")]
    public InquisitorBurster RelBurster;

    //增生完成
    public void SpawnComplete(int index)
    {
        RelBurster.SpawnComplete(index);
    }
}
