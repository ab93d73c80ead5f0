/*
 * Picks a random point in a ring around the player that lies on the enemy's room floor, then moves
 * the effect transform there or spawns a copy of it there. Each attempt either picks a direction,
 * checked at the outer radius, or rolls a distance along the kept direction. The search stops at
 * the first point that passes the checks or after 50 attempts. When every attempt fails, the
 * transform stays where it was. FailureAction undoes the placement by despawning the copy or
 * re-parenting the original.
 */
using UnityEngine;

/// <summary>
/// 选择传送位置传送到玩家周围
/// </summary>
public class AbActEnemySelectPos : BasicAbAction
{
    /// <summary>
    /// The masks select layers 18 and 11, which the local comments name as walkable ground and
    /// obstacles.
    /// </summary>
    protected LayerMask m_WalkableLayer = 1 << 18;//可以行走地面层
    protected LayerMask m_ObsLayer = 1 << 11;//障碍物层
    protected LayerMask m_CliffLayer = 1 << 22;//悬崖层

    [Header("传送到玩家周围一个点")]
    [Tooltip("传送距离玩家 内圈半径")]
    public float InnerCircleRadius;
    [Tooltip("传送距离玩家 外圈半径")]
    public float OutterCircleRadius;
    [Tooltip("需要路径可达")]
    public bool NeedReachable = true;
    [Tooltip("需要按选择结果移动的Transform")]
    public Transform EffectTran;
    [Tooltip("")]
    public bool EnableEffTranWhenActive = false;

    [Tooltip("")]
    public bool NeedSpawnTran = false;
    [Tooltip("")]
    public bool RecycleTranWhenFinish = false;
    protected Transform m_SpawnedEffectTran;
    protected Coroutine m_Timer;

    [Header("额外检测相关")]
    [Tooltip("直到上一点位不可用再重新计算")]
    public bool ReCalcUntilLastPosIllegal = false;
    [Tooltip("触发重新计算的最大距离")]
    public float ReCheckRange = 0f;


    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        IfNeedPlayerOwner = false;
    }

    protected override void ExecuteAction()
    {
        ChooseWarpEndPos();
    }

    /// <summary>
    /// These fields persist across calls. m_searchCount is reset at the end of each search.
    /// </summary>
    bool m_loopflag = true;
    Vector3 m_endPos = Vector3.zero;
    Vector3 m_ori = Vector3.zero;
    /// <summary>
    /// Counts both direction picks and distance rolls against the same cap of 50.
    /// </summary>
    int m_searchCount = 0;

    protected void ChooseWarpEndPos()
    {
        Vector3 PlayerPos = MainLevelScene.PlayerSc.transform.position;

        if (ReCalcUntilLastPosIllegal)
        {
            // While the last point stays within ReCheckRange of the player, no new search runs.
            // For example, with a range of 3 and a point 2.5 away, the method returns at once.
            Vector3 LastTranPos = m_SpawnedEffectTran ? m_SpawnedEffectTran.position : EffectTran.position;
            if (Vector3.Distance(LastTranPos, PlayerPos) <= ReCheckRange)
            {
                return;
            }
        }

        m_endPos = MyEnemy.transform.position;
        bool reChoose = true;
        UnityEngine.AI.NavMeshPath calTemNavMeshPath = new UnityEngine.AI.NavMeshPath();
        while (m_loopflag && m_searchCount < 50)
        {
            m_searchCount++;
            if (reChoose) //选择方向
            {
                // insideUnitCircle lies in the xy plane, so normalizing it gives a unit direction
                // with z = 0.
                m_ori = Random.insideUnitCircle.normalized;
                reChoose = false;

                //激光射线穿过外圈确认是该方向否有路
                float curDis = OutterCircleRadius;
                Vector3 rayorigin = PlayerPos + m_ori * curDis;//射线起点
                // The origin moves to z = -3 and the ray runs 8 units along +z, which probes the
                // ground under the point in the xy layout.
                rayorigin = new Vector3(rayorigin.x, rayorigin.y, -3);
                RaycastHit rayInfor;
                // The direction is rejected, and rerolled next iteration, when the outer-radius
                // probe misses walkable ground or hits ground that is not in the enemy's room.
                if ((Physics.Raycast(rayorigin, Vector3.forward, out rayInfor, 8f, m_WalkableLayer) && !MyEnemy.RelativeDungRoom.RoomGroundCollList.Contains(rayInfor.collider))
                   || !Physics.Raycast(rayorigin, Vector3.forward, out rayInfor, 8f, m_WalkableLayer))
                {
                    reChoose = true;
                    continue;
                }
            }

            //距离范围内随机取点
            if (NeedReachable)
            {
                // An accepted direction is kept, and only the distance is rerolled until a point
                // passes.
                Vector3 randomVec = Random.Range(InnerCircleRadius, OutterCircleRadius) * m_ori;
                m_endPos = PlayerPos + randomVec;
                RaycastHit rayInfor;

                // Accepts the point only when it hits this room's floor, CalculatePath succeeds,
                // and no obstacle lies within the capsule radius plus 0.1.
                if (!(!Physics.Raycast(m_endPos + new Vector3(0, 0, -3), Vector3.forward, out rayInfor, 8f, m_WalkableLayer) || !MyEnemy.RelativeDungRoom.RoomGroundCollList.Contains(rayInfor.collider))//不在地面上
                    && MyEnemy.MyAgent.CalculatePath(m_endPos, calTemNavMeshPath)//路径不可达
                    && !Physics.CheckSphere(m_endPos, MyEnemy.RigiCollider.GetComponent<CapsuleCollider>().radius + 0.1f, m_ObsLayer))//有障碍物
                {
                    // With NeedSpawnTran, every successful call spawns a new pooled copy.
                    // Otherwise the original is detached from its parent so it can sit at a world
                    // position.
                    if(NeedSpawnTran)
                    {
                        m_SpawnedEffectTran = MainLevelScene.EffectPool.Spawn(EffectTran);
                        m_SpawnedEffectTran.position = m_endPos;
                        break;
                    }
                    else
                    {
                        EffectTran.SetParent(null);
                        if (EnableEffTranWhenActive)
                        {
                            EffectTran.gameObject.SetActive(true);
                        }
                        EffectTran.position = m_endPos;
                        break;
                    }

                    
                }
            }
            else
            {
                // Without NeedReachable, only the floor check applies.
                Vector3 randomVec = Random.Range(InnerCircleRadius, OutterCircleRadius) * m_ori;
                m_endPos = PlayerPos + randomVec;
                RaycastHit rayInfor;

                if (Physics.Raycast(m_endPos + new Vector3(0, 0, -3), Vector3.forward, out rayInfor, 8f, m_WalkableLayer) && MyEnemy.RelativeDungRoom.RoomGroundCollList.Contains(rayInfor.collider))
                {
                    EffectTran.SetParent(null);
                    if (EnableEffTranWhenActive)
                    {
                        EffectTran.gameObject.SetActive(true);
                    }
                    EffectTran.position = m_endPos;
                    break;
                }
            }
        }
        // Resets the counter so the next call gets the full 50 attempts.
        m_searchCount = 0;
    }

    public override void FailureAction()
    {
        base.FailureAction();
        // Despawns only when the pool reports the copy as spawned.
        if (RecycleTranWhenFinish && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffectTran))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffectTran);
        }
        if (!NeedSpawnTran)
        {
            // Re-parents the original under this action and hides it again, undoing the detach and
            // activation done when it was placed.
            EffectTran.SetParent(transform);
            if (EnableEffTranWhenActive)
            {
                EffectTran.gameObject.SetActive(false);
            }
        }
    }
}
