/*
 * Moves an enemy in repeated hops away from the player. Each hop picks a random point in a strip
 * that runs from the enemy away from the player. The point is checked with a raycast along +z, a
 * NavMesh path and an overlap sphere, and the agent is sent there. A coroutine waits for arrival,
 * and then the end type decides the next step: wait IdleTime and hop again, count hops up to
 * MaxMotionTimes, or stop after one hop. EndAbility and SuspendAbility both call StopAllMotion,
 * which halts the agent and stops both coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作用：向随机远离，或靠近某个特定区域的方向移动
/// 这是 被动移动 的 Ability 计算部分
/// @被动移动Ability，开始主动激活移动会在 外部完成
/// </summary>
public class EnemyAbility_MoveToRandomPos : EnemyAbility.BasicEnemyAbility
{

    [Tooltip("逃离区域的宽度")]
    public float AreaWidth = 3f;
    [Tooltip("逃离区域的最大长度")]
    public float AreaMaxLength = 10f;
    [Tooltip("逃离区域最小长度")]
    public float AreaMinLength = 3f;



    [Tooltip("移动间隔时长")]
    public float IdleTime;      //每次移动间的 间隔时长
    [Tooltip("行为终止方式")]
    public MOTION_END_TYPE MotionEndType;
    [Tooltip("")]
    public int MaxMotionTimes;

    /// <summary>
    /// Assignment fills this with the player position, but DecideDestination overwrites it with the
    /// enemy position before each hop. The hops themselves move to DecidedPosThisTime.
    /// </summary>
    protected Vector3 m_DestinationPos;         //目标的 预寻路位置


    //缓存几个Forever循环模式下的用到的行为变量
    protected int m_CurrentMotionTimes;

    protected Coroutine m_DelayMotionCoro;
    protected WaitForSeconds m_IdleSec;

    protected Coroutine m_MotionStateCheck;



    [Pixeye.Unity.Foldout("移动点位确定相关参数", true)]
    [Tooltip("")]
    public POINT_SELECT_TYPE PointSelectType;

    protected Transform SelfPos;
    protected Vector3 BaseRunVec;
    protected Vector3 AreaWidthVec01, AreaWidthVec02;
    protected Vector3 RayStartPos;
    [Tooltip("射线检测的层级")]
    protected LayerMask RayDetectLM;
    [Pixeye.Unity.Foldout("移动点位确定相关参数", false)]
    [Tooltip("单次方向最大搜索次数")]
    public int MaxSearchTimes = 50;

    [HideInInspector]
    public Vector3 DecidedPosThisTime;
    protected bool IfPassedFinalDetect;
    protected int m_DetectCount;
    protected bool m_IfOutTimeLimit;

    protected LayerMask VolumeDetectLM;
    protected float HeightOfRayDetect = 10f;

    [HideInInspector]
    public List<GameObject> RayHitGoList = new List<GameObject>();


    protected override void InitOriginProp()
    {
        base.InitOriginProp();

        // A zero or negative idle time falls back to 0.2 s, and the resulting WaitForSeconds is
        // built once and reused for every wait.
        if (IdleTime <= 0f)
        {
            IdleTime = 0.2f;
        }

        m_IdleSec = new WaitForSeconds(IdleTime);


        // Mathf.Pow(2, n) gives the bit for layer n, so this mask covers layers 11, 18 and 22. The
        // volume mask below uses only 11 and 22.
        RayDetectLM = (int)Mathf.Pow(2, 11) + (int)Mathf.Pow(2, 18) + (int)Mathf.Pow(2, 22);

        // Caps the tries per direction at 50, so one destination choice costs at most four
        // directions times 50 raycasts.
        if (MaxSearchTimes > 50)
        {
            MaxSearchTimes = 50;
        }

        //非撞击球触发体检测 层
        VolumeDetectLM = (int)Mathf.Pow(2, 11) + (int)Mathf.Pow(2, 22);

    }

    public override void AssignRelativeObj<T>(T abOwner)
    {
        base.AssignRelativeObj(abOwner);

        // Only ROUND_PLAYER caches SelfPos here. DecideTargetPos reads SelfPos, so the hop search
        // depends on this having run.
        switch (PointSelectType)
        {
            case POINT_SELECT_TYPE.ROUND_PLAYER:
                {
                    SelfPos = MyEnemyOwner.transform;
                    m_DestinationPos = MainLevelScene.Instance.PlayerObj.transform.position;
                }
                break;

            case POINT_SELECT_TYPE.TOTAL_RANDOM:
                {
                    throw new System.Exception("NOT COMPLETE YET");
                }
        }


    }


    protected override void CheckAbExeCondition()
    {
        base.CheckAbExeCondition();
    }

    protected override void ExeAbilityFunc()
    {
        base.ExeAbilityFunc();

        m_CurrentMotionTimes = 0;

        StartMotion();
    }

    protected void DecideDestination()
    {

        m_DestinationPos = MyEnemyOwner.transform.position;

        switch (PointSelectType)
        {
            case POINT_SELECT_TYPE.ROUND_PLAYER:
                {
                    // Tries directions in a fixed order until one yields a valid point: straight
                    // away from the player, then one side at random, then the other side, then
                    // 180° (toward the player). For example, if Random.Range returns 1,
                    // randomAngle becomes -1 and the order is 0°, -90°, 90°, 180°.
                    DecideRunawayAreaVec(0);
                    DecideTargetPos();

                    if (IfPassedFinalDetect == false)
                    {
                        int randomAngle = Random.Range(0, 2);
                        randomAngle = randomAngle == 0 ? 1 : -1;
                        DecideRunawayAreaVec(90 * randomAngle);
                        DecideTargetPos();

                        if (IfPassedFinalDetect == false)
                        {
                            DecideRunawayAreaVec(90 * -randomAngle);
                            DecideTargetPos();

                            if (IfPassedFinalDetect == false)
                            {
                                DecideRunawayAreaVec(180);
                                DecideTargetPos();
                            }

                        }

                    }

                }
                break;


            case POINT_SELECT_TYPE.TOTAL_RANDOM:
                {

                }
                break;
        }



    }

    protected virtual void StartMotion()
    {
        DecideDestination();

        // The agent is sent to the last candidate even when no direction passed every check.
        MyEnemyOwner.MoveToDestination(DecidedPosThisTime);

        //每次开启新一段移动时，重开监听协程
        if (m_MotionStateCheck != null)
        {
            StopCoroutine(m_MotionStateCheck);
        }
        // Restarting the watcher for each hop keeps only one arrival check alive, so OnMotionEnd
        // fires once per hop.
        m_MotionStateCheck = StartCoroutine(MotionStateCheck());
    }


    protected virtual void OnMotionEnd()
    {
        switch (MotionEndType)
        {
            case MOTION_END_TYPE.WORK_TIME:
                {
                    // WORK_TIME never counts hops, so motion repeats until EndAbility or
                    // SuspendAbility stops it.
                    m_DelayMotionCoro = StartCoroutine(DelayStartMotion());
                }
                break;

            case MOTION_END_TYPE.MOVEMENT_COUNT:
                {
                    m_CurrentMotionTimes++;
                    // With MaxMotionTimes 3, the first two arrivals schedule another hop and the
                    // third ends the ability. A value of 0 or 1 ends the ability after the first
                    // arrival.
                    if (m_CurrentMotionTimes >= MaxMotionTimes)
                    {
                        EndAbility();
                    }
                    else
                    {
                        m_DelayMotionCoro = StartCoroutine(DelayStartMotion());
                    }
                }
                break;

            case MOTION_END_TYPE.ONCE:
                {
                    EndAbility();
                }
                break;


        }
    }



    #region 工具函数

    /// <summary>
    /// 主体对象 射向 指定目标的Vec，用于确定 该目标需要移动的方向
    /// </summary>
    protected void AssignRunBaseVec(float offsetAngle)
    {
        // This is the direction from the player to the enemy with z dropped. offsetAngle then
        // rotates it about -z, so an angle of 0 runs directly away.
        BaseRunVec = (MyEnemyOwner.transform.position - MainLevelScene.PlayerSc.transform.position).normalized;
        BaseRunVec = new Vector3(BaseRunVec.x, BaseRunVec.y, 0);

        //根据offsetAngle 偏移中途选择的方向Vec - 以反映到想要的区域内
        BaseRunVec = Quaternion.AngleAxis(offsetAngle, -(Vector3.forward)) * BaseRunVec;
    }

    /// <summary>
    /// 根据输入的 新offsetAngle，确定最终有效的移动方向Vec
    /// </summary>
    protected void DecideRunawayAreaVec(float offsetAngle)
    {
        AssignRunBaseVec(offsetAngle);

        // A cross product with +z gives a vector perpendicular to the run direction within the XY
        // plane. For BaseRunVec (1,0,0) it is (0,-1,0), and the second side is its negation,
        // (0,1,0).
        AreaWidthVec01 = Vector3.Cross(BaseRunVec, Vector3.forward).normalized;
        AreaWidthVec02 = -AreaWidthVec01;
    }

    /// <summary>
    /// 该目标在想要的区域内 确定最终可移动的位置
    /// </summary>
    protected void DecideTargetPos()
    {
        m_DetectCount = 0;
        IfPassedFinalDetect = false;
        m_IfOutTimeLimit = false;

        while (m_IfOutTimeLimit == false && IfPassedFinalDetect == false)
        {
            m_DetectCount++;
            // The try that reaches MaxSearchTimes is still evaluated. With 50 the loop makes at
            // most 50 tries, and with 1 or less it makes exactly one.
            m_IfOutTimeLimit = m_DetectCount < MaxSearchTimes ? false : true;

            //左侧选择
            Vector3 widthVec = Random.Range(0, 2) == 0 ? AreaWidthVec01 : AreaWidthVec02;
            // The candidate is SelfPos plus a random sideways offset of 0 to AreaWidth plus a
            // forward distance of AreaMinLength to AreaMaxLength. With the defaults 3, 3 and 10,
            // the point lies up to 3 units to either side and 3 to 10 units ahead.
            float areaWidthLength = Random.Range(0f, AreaWidth);

            DecidedPosThisTime = SelfPos.position + widthVec * areaWidthLength;

            //前侧选择
            float areaLength = Random.Range(AreaMinLength, AreaMaxLength);
            DecidedPosThisTime = DecidedPosThisTime + BaseRunVec * areaLength;

            //检测是否在地面上 或 墙内
            RayStartPos = DecidedPosThisTime + new Vector3(0, 0, -HeightOfRayDetect);

            RaycastHit[] hitInfos = Physics.RaycastAll(RayStartPos, Vector3.forward,
               HeightOfRayDetect * 1.1f, RayDetectLM);

            RayHitGoList.Clear();
            for (int i = 0; i < hitInfos.Length; i++)
            {
                RayHitGoList.Add(hitInfos[i].transform.gameObject);

            }

            // A candidate passes this stage only when the ray hit something and every hit is on
            // layer 18. No hits, or any hit on another layer, rejects it.
            if (RayHitGoList.Count > 0)
            {
                int num = 0;
                for (int i = 0; i < RayHitGoList.Count; i++)
                {
                    //除场景外的其他障碍物
                    if (RayHitGoList[i].layer != 18)
                    {
                        IfPassedFinalDetect = false;
                        break;
                    }
                    else
                    {
                        num++;
                    }

                }

                if (num == hitInfos.Length)
                {
                    IfPassedFinalDetect = true;
                }
                else
                {
                    IfPassedFinalDetect = false;
                }
            }
            else
            {
                IfPassedFinalDetect = false;
            }



            if (IfPassedFinalDetect == true)
            {
                //检测 点位是否可寻路
                if (MyEnemyOwner.MyAgent.isActiveAndEnabled == false)
                {
                    IfPassedFinalDetect = false;
                }
                UnityEngine.AI.NavMeshPath meshPath = new UnityEngine.AI.NavMeshPath();
                // A point that passes the raycast must also have a NavMesh path that the agent can
                // calculate.
                if (MyEnemyOwner.MyAgent.CalculatePath(DecidedPosThisTime, meshPath) == false)
                {

                    IfPassedFinalDetect = false;
                }

                //确认触发体同样对 可寻路点有作用
                if (IfPassedFinalDetect == true)
                {
                    // Rejects the point if a sphere of the agent's radius placed there overlaps
                    // anything on the volume mask.
                    if (Physics.CheckSphere(DecidedPosThisTime, MyEnemyOwner.MyAgent.radius, VolumeDetectLM) == true)
                    {
                        IfPassedFinalDetect = false;
                    }
                }



            }


        }

        //确保目标点位 为自己的 平面
        DecidedPosThisTime = new Vector3(DecidedPosThisTime.x, DecidedPosThisTime.y, 0);
    }


    /// <summary>
    /// 协程 【IdleTime后再 开启下一段 运动】
    /// </summary>
    private IEnumerator DelayStartMotion()
    {
        yield return m_IdleSec;

        StartMotion();
    }

    /// <summary>
    /// 协程 【监听 是否运动结束】
    /// </summary>
    protected IEnumerator MotionStateCheck()
    {
        // The do-while waits at least one frame before reading remainingDistance, then polls every
        // frame until the agent is within 0.1 units.
        do
        {
            yield return null;
        } while (MyEnemyOwner.MyAgent.remainingDistance > 0.1f);


        // Clearing the handle before OnMotionEnd keeps StopAllMotion, reached through EndAbility,
        // from stopping this coroutine while it is still running.
        m_MotionStateCheck = null;
        OnMotionEnd();
    }

    /// <summary>
    /// 运动中中途 停止
    /// </summary>
    protected virtual void StopAllMotion()
    {

        // Sending the agent to its own position halts it mid-path.
        MyEnemyOwner.MoveToDestination(MyEnemyOwner.transform.position);

        //监听 【是否运动结束】
        if (m_MotionStateCheck != null)
        {
            StopCoroutine(m_MotionStateCheck);
            m_MotionStateCheck = null;
        }

        //由【Forever 模式（最大运动次数到达）】 或 【StartMotion() 外部技能终止指令】 进行协程的停止

        m_CurrentMotionTimes = 0;

        // Stops any pending idle wait so that no new hop starts after the ability ends.
        if (m_DelayMotionCoro != null)
        {
            StopCoroutine(m_DelayMotionCoro);
            m_DelayMotionCoro = null;
        }


    }
    #endregion



    public override void EndAbility()
    {
        base.EndAbility();

        StopAllMotion();
    }


    /// <summary>
    /// 技能消失 前摇
    /// </summary>
    public override void SuspendAbility()
    {
        base.SuspendAbility();

        StopAllMotion();
    }





    public enum POINT_SELECT_TYPE
    {
        ROUND_PLAYER,
        TOTAL_RANDOM
    }


    public enum MOTION_END_TYPE
    {
        WORK_TIME,
        MOVEMENT_COUNT,
        ONCE
    }

}
