/*
 * Passes this room's spawn point, both floor variants and its corner points to the Boss_Bomber
 * right after it spawns.
 */
using UnityEngine;

/// <summary>
/// 老轰炸机 大将 大伯 -> 
/// </summary>
public class BossRoom_Bomer : BasicBossRoom
{
    [Header("")]
    [Tooltip("常规状态下中央地板")]
    public GameObject NormalCenter;
    [Tooltip("Boss死亡状态下中央地板")]
    public GameObject DamageCenter;
    [Tooltip("房间左上点位")]
    public Transform LeftTop;
    [Tooltip("房价右下点位")]
    public Transform RightBottom;

    /// <summary>
    /// The as-cast yields null for any other boss type and the following call would then throw, so
    /// this room needs a Boss_Bomber.
    /// </summary>
    public override void SpawnTheBoss()
    {
        base.SpawnTheBoss();
        (m_CurMainBoss as Boss_Bomber).UpdateData(BossSpawnTrans, NormalCenter, DamageCenter, LeftTop, RightBottom);
    }
}
