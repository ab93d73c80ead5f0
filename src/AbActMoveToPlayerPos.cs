/*
 * Dashes an enemy toward the player for a fixed time, writing its transform directly while its
 * navigation agent is off. ExecuteAction snapshots an aim point and starts the movement coroutine,
 * either at once or after a delay coroutine. Each frame the movement loop does four things: it
 * turns obstacle contacts gathered by the trigger callbacks into a bounce or reversal, optionally
 * steers toward the live player, moves by the current speed, and clamps the position inside the
 * rectangle given to UpdatePosInfor. When time runs out it resets, fires a follow-up action and
 * re-enables the agent. Failure or suspension stops whichever coroutine is running and re-enables
 * the agent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActMoveToPlayerPos : BasicAbAction
{
    /// <summary>
    /// Elapsed move time, read by the speed and steering curves. It is reset to zero when the loop
    /// ends or is stopped.
    /// </summary>
    protected float m_PassedTime;

    [Header("移动设置相关")]
    [Tooltip("移动最大时长")] public float MoveTime = 1.5f;
    [Tooltip("撞击障碍物后处理方式")] public WHEN_HIT_OBSTACLE WhenHiObstacle;
    [Tooltip("障碍物层级")] public LayerMask ReflectionLayer;
    [Header("延迟相关处理")]
    [Tooltip("触发后生效延迟")] public float TriggerDely;
    [Tooltip("是否一并将玩家位置检测延迟")] public bool DelyCheckPlayerPos;
    /// <summary>
    /// Point the initial heading is aimed at. It is set at execution, or at the end of the delay
    /// when delayed checking is on.
    /// </summary>
    protected Vector3 m_PlayerPos;
    /// <summary>
    /// Unit heading in the XY plane. Obstacle handling reflects or reverses it, and player tracking
    /// rotates it.
    /// </summary>
    protected Vector3 m_MoveDirection;
    
    [Header("")]
    [Tooltip("移动结束后执行的Action")] public BasicAbAction ActOnMoveEnd;

    [Header("")]
    [Tooltip("速度是否按曲线增加")] public bool CurveMoveSpd;

    [Tooltip("是否使用自定义最大移速")] public bool UseCustomMaxSpeed;
    protected float m_ActuMaxSpd;
    [Tooltip("自定义最大移速")] public float CustomMaxSpeed = 24;
    [Tooltip("到达最大速度需要的时间")] public float TimeToReachMaxSpd = 0.5f;
    [Tooltip("速度变化曲线")] public AnimationCurve SpdCurve;

    /// <summary>
    /// Obstacle colliders currently overlapping the owner. The trigger callbacks fill it, and
    /// ObsReflect empties it after each resolution.
    /// </summary>
    protected List<Collider> m_HittedObsList = new List<Collider>();
    [Header("")]
    [Tooltip("是否持续追踪玩家位置")] public bool KeepOnTrackingPlayer;
    [Tooltip("")] public bool CurveRotateForce;
    [Tooltip("航向调整力度")] public float MaxRotateForce;
    [Tooltip("偏航力度调整曲线")]public AnimationCurve RotateForceCurve;

    [Tooltip("撞击障碍物回弹时音效")] public GameObject HitReflectSE;

    /// <summary>
    /// Rectangle corners read by the clamp on every movement frame, so UpdatePosInfor has to assign
    /// them before a move starts.
    /// </summary>
    protected Transform m_LeftTop;
    protected Transform m_RightBottom;

    private Vector3 _tempV3;
    protected Vector3 m_LastPos;
    protected Coroutine m_CoroTriggerDely;
    protected Coroutine m_CoroActuWork;
    protected Collider NonEffectCollider;
    protected float NonEffectColliderAddTime;
    /// <summary>
    /// Normal and frame of the last bounce. A repeat bounce off the same normal within two frames
    /// is ignored.
    /// </summary>
    protected Vector3 m_LastNormal;
    protected int m_LastImpactFrame;

    public enum WHEN_HIT_OBSTACLE
    {
        STOP_MOVE,
        REFLECT,
    }

    protected override void ExecuteAction()
    {
        // The agent is turned off so it does not contend with the direct transform writes. It is
        // turned back on when the move ends or is stopped.
        MyEnemy.MyAgent.enabled = false;
        base.ExecuteAction();
        if (!DelyCheckPlayerPos)
        {
            // The aim point is not the player itself but a point 1.5 seconds of owner travel along
            // the direction to the player, e.g. speed 4 puts it 6 units from the owner.
            _tempV3 = (MainLevelScene.PlayerSc.transform.position - MyAvaOwner.transform.position).normalized;
            _tempV3 = MyAvaOwner.transform.position + 1.5f * MyAvaOwner.CurMoveSpeed * _tempV3;
            m_PlayerPos = _tempV3;
        }
        // The null checks on both handles keep a repeated execution from starting a second loop
        // while one is pending or running.
        if (TriggerDely == 0)
        {
            if (m_CoroActuWork == null)
            {
                m_CoroActuWork = StartCoroutine(ActuWorkFunc());
            }
        }
        else
        {
            if (m_CoroTriggerDely == null)
            {
                m_CoroTriggerDely = StartCoroutine(TriggerDelyCoro());
            }
        }


    }
    protected IEnumerator TriggerDelyCoro()
    {
        yield return new WaitForSeconds(TriggerDely);
        m_CoroTriggerDely = null;
        if (m_CoroActuWork == null)
        {
            // With delayed checking the aim is the player's exact position after the delay, not
            // the extended point used for immediate aim.
            if (DelyCheckPlayerPos)
            {
                m_PlayerPos = MainLevelScene.PlayerSc.transform.position;
            }
            m_CoroActuWork = StartCoroutine(ActuWorkFunc());
        }
    }
    protected IEnumerator ActuWorkFunc()
    {
        m_MoveDirection = m_PlayerPos - MyAvaOwner.transform.position;
        // Z is dropped so the motion stays in the XY plane.
        m_MoveDirection = new Vector3(m_MoveDirection.x, m_MoveDirection.y, 0).normalized;
        m_LastPos = MyAvaOwner.transform.position;
        // The do-while loop always takes at least one step, even when MoveTime is zero or less.
        do
        {
            // Contacts are resolved before the step, so the move uses the post-bounce heading.
            ObsReflect();
            Vector3 tempV3 = new Vector3(MyAvaOwner.transform.position.x, MyAvaOwner.transform.position.y, 0);

            //调整移动方向
            if (KeepOnTrackingPlayer)
            {
                Debug.DrawLine(MyAvaOwner.transform.position, MyAvaOwner.transform.position + 10 * m_MoveDirection, Color.cyan);

                // Turn per frame is atan(rotate force / speed), so faster movement turns less,
                // e.g. force 2 at speed 2 gives 45 degrees. The angle is per frame, not scaled by
                // frame time.
                float angelAddon = Mathf.Atan(CurRotateForce(m_PassedTime) / CurSpd(m_PassedTime)) * Mathf.Rad2Deg;

                // Signed angle around Z from the heading to the player; a positive value means the
                // player lies counterclockwise.
                float playerAngel = Vector3.SignedAngle(m_MoveDirection, MainLevelScene.PlayerSc.transform.position - tempV3, Vector3.forward);



                if (playerAngel < 0)//在右侧，Angel增加应该为负
                {
                    angelAddon = -angelAddon;
                }




                // Clamping to the player's angle stops the heading from overshooting, e.g. a 45
                // degree turn with the player 10 degrees off turns exactly 10.
                if (Mathf.Abs(angelAddon) > Mathf.Abs(playerAngel))//addon过大并位于同一侧
                {
                    angelAddon = playerAngel;
                }
                m_MoveDirection = (Quaternion.Euler(0, 0, angelAddon) * m_MoveDirection).normalized;
            }

            Debug.DrawLine(tempV3, tempV3 + 10 * m_MoveDirection, Color.yellow);

            // The step is heading times current speed times frame time, added to the owner's
            // position with Z flattened to zero.
            MyAvaOwner.transform.position = m_MoveDirection * CurSpd(m_PassedTime) * Time.deltaTime + tempV3;
            m_LastPos = MyAvaOwner.transform.position;
            // The clamp keeps the owner 0.1 inside the rectangle. m_LeftTop gives the minimum x
            // and maximum y; m_RightBottom gives the maximum x and minimum y.
            if (MyAvaOwner.transform.position.x > m_RightBottom.position.x)
            {
                MyAvaOwner.transform.position = new Vector3(m_RightBottom.position.x - 0.1f, MyAvaOwner.transform.position.y, 0);
            }
            else if (MyAvaOwner.transform.position.x < m_LeftTop.position.x)
            {
                MyAvaOwner.transform.position = new Vector3(m_LeftTop.position.x + 0.1f, MyAvaOwner.transform.position.y, 0);
            }
            if (MyAvaOwner.transform.position.y > m_LeftTop.position.y)
            {
                MyAvaOwner.transform.position = new Vector3(MyAvaOwner.transform.position.x, m_LeftTop.position.y - 0.1f, 0);
            }
            else if (MyAvaOwner.transform.position.y < m_RightBottom.position.y)
            {
                MyAvaOwner.transform.position = new Vector3(MyAvaOwner.transform.position.x, m_RightBottom.position.y + 0.1f, 0);
            }
            m_PassedTime += Time.deltaTime;

            yield return null;
        } while (m_PassedTime < MoveTime);
        // Resetting elapsed time lets the next execution start the speed and steering curves from
        // zero.
        m_PassedTime = 0;
        m_CoroActuWork = null;
        if (ActOnMoveEnd)
        {
            ActOnMoveEnd.ReadyToExeAction();
        }
        MyEnemy.MyAgent.enabled = true;
    }
    /// <summary>
    /// With curve speed, before TimeToReachMaxSpd the base speed is scaled by the curve at the
    /// normalized time; after that the full base speed applies. For example, time 0.25 with 0.5 to
    /// maximum samples the curve at 0.5.
    /// </summary>
    protected float CurSpd(float time)//Calculate spd at a given moment when moving
    {
        if (CurveMoveSpd)
        {
            if (time >= TimeToReachMaxSpd)
            {
                return GetSpd();
            }
            else
            {
                return SpdCurve.Evaluate(time / TimeToReachMaxSpd) * GetSpd();
            }
        }
        else
        {
            return GetSpd();
        }

        // Base speed is the custom maximum when enabled, otherwise the owner's current speed, read
        // on each call so it follows speed changes.
        float GetSpd()
        {
            if (UseCustomMaxSpeed)
            {
                return CustomMaxSpeed;
            }
            else
            {
                return MyAvaOwner.CurMoveSpeed;
            }
        }
    }
    protected float CurRotateForce(float time)//Calculate rotateForce at a given moment when moving
    {
        if (CurveRotateForce)
        {
            // The curve is sampled at elapsed time over MoveTime, running from 0 to 1 across the
            // whole move.
            return RotateForceCurve.Evaluate(time / MoveTime) * MaxRotateForce;
        }
        else
        {
            return MaxRotateForce;
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        // Only contacts on layer 11 are collected; ObsReflect consumes the list and clears it.
        if (other.gameObject.layer == 11)//Obstacle
        {
            m_HittedObsList.Add(other);
        }


    }
    protected void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 11)
        {
            m_HittedObsList.Remove(other);
        }

    }


    //进入二维的短时间二次碰撞不会有趋势判断而是直接折返
    protected void ObsReflect()
    {
        Vector3 normal = Vector3.zero;

        // Disabled colliders are dropped first. Stepping i back after RemoveAt keeps the next
        // element from being skipped.
        for (int i = 0; i < m_HittedObsList.Count; i++)
        {
            if (!m_HittedObsList[i].enabled)
            {
                m_HittedObsList.RemoveAt(i);
                i--;
            }
        }

        int count = m_HittedObsList.Count;

        // Three or more contacts match no case, so there is no bounce, but the sound still plays
        // and the list is still cleared.
        switch (count)
        {
            case 0:
                return;
            case 1:
                {
                    Vector3 rayDir = m_MoveDirection;
                    Debug.DrawRay(MyAvaOwner.transform.position, rayDir * 5, Color.blue);
                    // The probe points from the owner toward the nearest point on the touched
                    // collider. It is cast from last frame's position to read that surface's
                    // normal.
                    rayDir = -(MyAvaOwner.transform.position - m_HittedObsList[0].ClosestPoint(MyAvaOwner.transform.position)).normalized;
                    RaycastHit hit;
                    //图形不同时，法线检测会出错
                    if (Physics.Raycast(m_LastPos, rayDir, out hit, 5, (int)ReflectionLayer))
                    {
                        // A different collider in front is added, and the method recurses with two
                        // contacts to take the two-collider path. The recursive call clears the
                        // list.
                        if (hit.collider != m_HittedObsList[0])
                        {
                            NonEffectCollider = hit.collider;
                            NonEffectColliderAddTime = Time.time;
                            m_HittedObsList.Add(hit.collider);
                            ObsReflect();
                            Debug.LogError("return ? ");

                            return;
                        }
                        else
                        {
                            normal = hit.normal;

                        }
                    }
                    else//直接碰撞，射线起点在障碍物后
                    {
                        Debug.LogError("enter else case");
                        rayDir = -(MyAvaOwner.transform.position - m_HittedObsList[0].ClosestPoint(MyAvaOwner.transform.position)).normalized;
                        rayDir = m_MoveDirection;
                        // The fallback probe starts one frame-time of unit movement behind the
                        // owner and casts along the heading for up to 10 units.
                        if (Physics.Raycast(MyAvaOwner.transform.position - m_MoveDirection * Time.deltaTime, rayDir, out hit, 10, (int)ReflectionLayer))
                        {
                            Debug.LogError("special case recheck");
                            if (hit.collider != m_HittedObsList[0])
                            {
                                NonEffectCollider = hit.collider;
                                NonEffectColliderAddTime = Time.time;
                                m_HittedObsList.Add(hit.collider);
                                ObsReflect();
                                Debug.LogError("return ? ");

                                return;
                            }
                            else
                            {
                                normal = hit.normal;
                            }
                        }
                        else//考虑射线没有检测到障碍物的情况下以方向反弹
                        {
                            // No surface was found by either probe, so the heading is simply
                            // reversed.
                            m_MoveDirection = -m_MoveDirection;
                            m_HittedObsList.Clear();
                            return;
                        }
                    }
                    // The same normal within two frames counts as the same impact. The list is
                    // only cleared, so the heading is not reflected twice.
                    if (m_LastNormal == hit.normal && Time.frameCount - m_LastImpactFrame <= 2)//反弹目的相同并且间隔时间过小时不进行反弹计算
                    {
                        m_HittedObsList.Clear();
                        Debug.LogError("return ? ");

                        return;
                    }
                    m_LastNormal = normal;
                    m_LastImpactFrame = Time.frameCount;
                    PassiveBounce(normal);

                    break;
                }
            case 2:
                {

                    // A flat box at the owner tests for overlap with reflection-layer geometry. On
                    // overlap, a ray one fixed-step long along the right axis, ending at the
                    // owner, snaps this component's transform to just short of the hit point.
                    if (Physics.CheckBox(MyAvaOwner.transform.position, new Vector3(0, 0, 1), transform.rotation, (int)ReflectionLayer))//角色已经与障碍物的重叠水平过高时，需要进行超额位移修正
                    {
                        float singleMovement = MyAvaOwner.CurMoveSpeed * Time.fixedDeltaTime;

                        RaycastHit hit;
                        if (Physics.Raycast(MyAvaOwner.transform.position - transform.right * singleMovement, transform.right, out hit, singleMovement, (int)ReflectionLayer))
                        {
                            transform.position = hit.point;
                            transform.position -= transform.right * 0.01f;
                        }
                    }

                    Vector3 center1 = GetCorrectCenterPosition(m_HittedObsList[0]);
                    Vector3 center2 = GetCorrectCenterPosition(m_HittedObsList[1]);
                    // Two contacts are classified by the offsets between their centres. Equal x
                    // gives an x normal and equal y gives a y normal; coincident or diagonal
                    // centres reverse the heading.
                    float disX = Mathf.Abs(center1.x - center2.x);
                    float disY = Mathf.Abs(center1.y - center2.y);

                    if (disX < 0.01f && disY < 0.01f)
                    {
                        m_MoveDirection = -m_MoveDirection;
                    }
                    else if (disX < 0.01f)//normal in x direction
                    {
                        normal = new Vector3(1, 0, 0);
                        if (m_LastNormal == normal && Time.frameCount - m_LastImpactFrame <= 2)//反弹目的相同并且间隔时间过小时不进行反弹计算
                        {
                            m_HittedObsList.Clear();
                            return;
                        }
                        else
                        {
                            m_LastNormal = normal;
                            m_LastImpactFrame = Time.frameCount;
                            PassiveBounce(normal);
                        }

                    }
                    else if (disY < 0.01f)
                    {
                        normal = new Vector3(0, 1, 0);
                        if (m_LastNormal == normal && Time.frameCount - m_LastImpactFrame <= 2)//反弹目的相同并且间隔时间过小时不进行反弹计算
                        {
                            m_HittedObsList.Clear();
                            return;
                        }
                        else
                        {
                            m_LastNormal = normal;
                            m_LastImpactFrame = Time.frameCount;
                            PassiveBounce(normal);
                        }

                    }
                    else
                    {
                        m_MoveDirection = -m_MoveDirection;
                    }
                    break;
                }
        }
        if (HitReflectSE)
        {
            AudioManager.PlaySoundEffectWithOverride(HitReflectSE, transform.position);
        }
        m_HittedObsList.Clear();
    }
    /// <summary>
    /// Mirrors the heading about the normal and nudges this component's transform a tiny step along
    /// the new heading.
    /// </summary>
    protected virtual void PassiveBounce(Vector3 normal)
    {
        Vector3 reboundDir = Vector3.Reflect(m_MoveDirection, normal);
        m_MoveDirection = reboundDir;
        transform.position += m_MoveDirection * 0.0001f;
    }
    /// <summary>
    /// Only box colliders get a real centre: transform position plus the local center scaled by
    /// localScale in x and y, with rotation ignored. Spheres, capsules and any other type return
    /// Vector3.zero. For example, a box at (2,3) with center (0.5,0) and scale 2 gives (3,3).
    /// </summary>
    protected Vector3 GetCorrectCenterPosition(Collider targetCollider)
    {
        string colliderStr = targetCollider.GetType().ToString();
        Vector3 v3 = Vector3.zero;
        switch (colliderStr)
        {
            case "UnityEngine.SphereCollider":
                {
                    break;
                }
            case "UnityEngine.BoxCollider":
                {
                    BoxCollider bc = targetCollider as BoxCollider;
                    v3 = bc.transform.position + new Vector3(bc.center.x * bc.transform.localScale.x, bc.center.y * bc.transform.localScale.y, 0);
                    break;
                }
            case "UnityEngine.CapsuleCollider":
                {
                    break;
                }
        }

        return v3;
    }

    /// <summary>
    /// Each coroutine is stopped, and the agent re-enabled, only if it was running, so calling this
    /// while idle leaves the agent untouched.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();
        if (m_CoroTriggerDely != null)
        {
            StopCoroutine(m_CoroTriggerDely);
            m_CoroTriggerDely = null;
            MyEnemy.MyAgent.enabled = true;
        }
        if (m_CoroActuWork != null)
        {
            StopCoroutine(m_CoroActuWork);
            m_CoroActuWork = null;
            m_PassedTime = 0;
            MyEnemy.MyAgent.enabled = true;
        }
    }
    public override void SuspendAction()
    {
        base.SuspendAction();
        if (m_CoroTriggerDely != null)
        {
            StopCoroutine(m_CoroTriggerDely);
            m_CoroTriggerDely = null;
            MyEnemy.MyAgent.enabled = true;
        }
        if (m_CoroActuWork != null)
        {
            StopCoroutine(m_CoroActuWork);
            m_CoroActuWork = null;
            m_PassedTime = 0;
            MyEnemy.MyAgent.enabled = true;
        }
    }
    /// <summary>
    /// Sets the rectangle corners that the movement loop clamps against.
    /// </summary>
    public void UpdatePosInfor(Transform leftTop, Transform rightBottom)
    {
        m_LeftTop = leftTop;
        m_RightBottom = rightBottom;
    }
}
