/*
 * Gives the spider boss this room's middle spawn positions right after it spawns and places it at
 * z = 0. It also exposes two spider counters as plain read-write properties.
 */
using UnityEngine;

/// <summary>
/// 蜘蛛型的房间
/// </summary>
public class BossRoom_Spider : BasicBossRoom
{
    [Header("")]
    [Tooltip("")]
    public Transform[] MiddleSpiderSpawnPosArr;

    protected int m_CurSmallSpiderNum;

    protected int m_CurSpiderSpawnerNum;

    public int CurSmallSpiderNum { get => m_CurSmallSpiderNum; set => m_CurSmallSpiderNum = value; }
    public int CurSpiderSpawnerNum { get => m_CurSpiderSpawnerNum; set => m_CurSpiderSpawnerNum = value; }

    public override void SpawnTheBoss()
    {
        // Needs a Boss_Spider as the main boss, since the as-cast yields null otherwise; the z
        // reset keeps the boss's spawned x and y.
        base.SpawnTheBoss();
        (m_CurMainBoss as Boss_Spider).UpdateSpawnActionPos(MiddleSpiderSpawnPosArr);
        m_CurMainBoss.transform.position = new Vector3(m_CurMainBoss.transform.position.x, m_CurMainBoss.transform.position.y, 0);
    }
}
