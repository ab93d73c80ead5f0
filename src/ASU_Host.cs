/*
 * A boss that ignores hit-back force moves. On death, after the base death logic, it kills every
 * remaining enemy in its boss room, registers SortPart for render sorting and activates it.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 人偶旧主"-"
/// </summary>
public class ASU_Host : BasicBoss
{
    [Tooltip("boss死亡后动态排序部分")] public BasicObj SortPart;

    public override void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {

    }

    /// <summary>
    /// Boss死亡逻辑：关联扇区BOSS相关设定
    /// </summary>
    public override void Death()
    {

        base.Death();

        RelativeBossRoom.KillAllAliveEnemy();

        //Boss房间恢复
        RelativeBossRoom.UpdateNeedRenderSortObjList(SortPart, true);
        SortPart.gameObject.SetActive(true);
    }
}
