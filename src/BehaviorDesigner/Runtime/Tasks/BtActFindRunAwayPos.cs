/*
 * Behavior-tree action that finds a point to flee to, away from either the player or the first
 * searched object, and hands it to a linked move task. OnStart fixes the threat transform.
 * OnUpdate builds a flee direction and lets DecideTargetPos sample a rectangle ahead of the
 * avatar. If that fails it retries with the direction turned 90 degrees to a random side, then the
 * other side, then 180 degrees, and succeeds on the first direction whose sample passes. Each
 * sample must pass a ray layer check, an optional minimum distance, a NavMesh path and an
 * empty-volume test. The shared IfPassedFinalDetect flag carries each attempt's result back to
 * OnUpdate.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("BehavAvatar/General")]
    [TaskDescription("BehavAva寻找一个逃跑点位")]
    public class BtActFindRunAwayPos : BtActBehavAvaAction
    {
        public enum TargetOfRunAwayFrom
        {
            ThePlayer,
            SearchedObj
        }
        
        [Tooltip("逃离的目标选择")]
        public TargetOfRunAwayFrom RunAwayTarget = TargetOfRunAwayFrom.ThePlayer;

        public SharedGameObjectList SearchedObjList;

        [Tooltip("逃离区域的宽度")]
        public float AreaWidth = 3f;

        [Tooltip("逃离区域的最大长度")]
        public float AreaMaxLength = 10;

        [Tooltip("逃离区域最小长度")]
        public float AreaMinLength = 3;
        
        [Tooltip("单次方向最大搜索次数")] 
        public int MaxSearchTimes = 50;

        [Tooltip("是否需要保证最小移动距离")]
        public bool NeedMinMoveDistance = false;
        
        [Tooltip("最小移动距离")]
        public float MinMoveDistance;
        
        [HideInInspector]
        public Transform ThePosToRunAwayFrom;

        protected Transform SelfPos;

        /// <summary>
        /// Flee direction in the XY plane, set by AssignRunBaseVec and rotated by the current retry
        /// angle.
        /// </summary>
        protected Vector3 BaseRunVec;

        /// <summary>
        /// Side vectors perpendicular to BaseRunVec in the XY plane, pointing opposite ways. Each
        /// sample picks one at random.
        /// </summary>
        protected Vector3 AreaWidthVec01;

        protected Vector3 AreaWidthVec02;

        protected Vector3 RayStartPos;

        //射线检测的层级
        [Tooltip("射线检测的层级")]
        protected LayerMask RayDetectLM;

        protected float HeightOfRayDetect = 10;
        
        [HideInInspector]
        public List<GameObject> RayHitGoList = new List<GameObject>();

        [HideInInspector]
        public Vector3 DecidedPosThisTime;
        
        protected bool IfPassedFinalDetect = false;

        protected int m_DetectCount;

        protected bool m_IfOutTimeLimit;

        protected LayerMask VolumeDetectLM;

        [Tooltip("关联的Enemy Move Task")]
        public BtActMoveToTarget MoveTask;
        

        public override void OnAwake()
        {
            base.OnAwake();
            RayDetectLM = (LayerMask)((1 << 18) | (1 << 11) | (1 << 22));
            if (MaxSearchTimes > 50)
            {
                MaxSearchTimes = 50;
            }
            
            //volume检测
            VolumeDetectLM = (LayerMask)((1 << 22) |(1 << 11));
        }

        public override void OnStart()
        {
            base.OnStart();
            SelfPos = MyBehavAva.transform;
            ThePosToRunAwayFrom = null;
            switch (RunAwayTarget)
            {
                case TargetOfRunAwayFrom.ThePlayer:
                    ThePosToRunAwayFrom = MainLevelScene.Instance.PlayerObj.transform;
                    break;
                case TargetOfRunAwayFrom.SearchedObj:
                    // With SearchedObj and an empty or missing list, the threat stays null and
                    // OnUpdate fails.
                    if (SearchedObjList != null && SearchedObjList.Value != null && SearchedObjList.Value.Count > 0)
                    {
                        ThePosToRunAwayFrom = SearchedObjList.Value[0].transform;
                    }
                    break;
                default:
                    break;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (ThePosToRunAwayFrom == null)
            {
                return TaskStatus.Failure;
            }

            if (MyBehavAva.MyAgent == null)
            {
                return TaskStatus.Failure;
            }
            DecideRunawayAreaVec(0);
            DecideTargetPos();
            if (!IfPassedFinalDetect)
            {
                // Picks +1 or -1, so the first sideways retry goes to a random side and the second
                // to the other.
                int nBorA = Random.Range(0, 2);
                nBorA = nBorA == 0 ? 1 : -1;
                DecideRunawayAreaVec(nBorA * 90f);
                DecideTargetPos();
                if (!IfPassedFinalDetect)
                {
                    DecideRunawayAreaVec(-nBorA * 90f);
                    DecideTargetPos();
                    if (!IfPassedFinalDetect)
                    {
                        DecideRunawayAreaVec(180);
                        DecideTargetPos();
                        if (!IfPassedFinalDetect)
                        {
                            return TaskStatus.Failure;
                        }
                        else
                        {
                            return TaskStatus.Success;
                        }
                    }
                    else
                    {
                        return TaskStatus.Success;
                    }
                }
                else
                {
                    return TaskStatus.Success;
                }
            }
            else
            {
                return TaskStatus.Success;
            }
        }

        protected void AssignRunBaseVec(float offsetAngle)
        {
            // Points from the threat to the avatar. Z is zeroed after normalizing, so the length
            // is 1 only when both share the same Z.
            BaseRunVec = (MyBehavAva.transform.position - ThePosToRunAwayFrom.position).normalized;
            BaseRunVec = new Vector3(BaseRunVec.x, BaseRunVec.y, 0);
            // Rotates about -Z by offsetAngle. For example, self at (0,0) and threat at (-5,0)
            // give (1,0,0), and 180 turns it to (-1,0,0), back toward the threat.
            BaseRunVec = Quaternion.AngleAxis(offsetAngle, -Vector3.forward) * BaseRunVec;
        }
        
        protected void DecideRunawayAreaVec(float offsetAngle)
        {
            AssignRunBaseVec(offsetAngle);
            //垂直于baseVec的向量
            AreaWidthVec01 = Vector3.Cross(BaseRunVec, Vector3.forward).normalized;
            // Vec01 is BaseRunVec crossed with +Z, so (1,0,0) gives (0,-1,0); Vec02 is its
            // opposite.
            AreaWidthVec02 = -AreaWidthVec01;
        }

        protected void DecideTargetPos()
        {
            //计数归0
            m_DetectCount = 0;
            IfPassedFinalDetect = false;
            m_IfOutTimeLimit = false;
            while (IfPassedFinalDetect == false && m_IfOutTimeLimit == false)
            {
                m_DetectCount++;
                m_IfOutTimeLimit = m_DetectCount >= MaxSearchTimes;
                //面积内随机一点
                Vector3 areaWidthVec = Random.Range(0, 2) == 0 ? AreaWidthVec01 : AreaWidthVec02;
                float fWidthMult = Random.Range(0, AreaWidth);
                DecidedPosThisTime = SelfPos.position + areaWidthVec * fWidthMult;
                //再向base方向延伸（有最大和最小值）
                float frunAwayLength = Random.Range(AreaMinLength, AreaMaxLength);
                // Pushes the point AreaMinLength to AreaMaxLength along the flee direction. For
                // example, self at the origin, side (0,1,0) times 2 and length 6 give (6,2,0).
                DecidedPosThisTime += BaseRunVec * frunAwayLength;
                //射线检测
                RayStartPos = DecidedPosThisTime + new Vector3(0, 0, -HeightOfRayDetect);
                RaycastHit[] hitTargets = Physics.RaycastAll(RayStartPos, Vector3.forward, HeightOfRayDetect * 1.1f, (int)RayDetectLM);
                RayHitGoList.Clear();
                int count = hitTargets.Length;
                for (int i = 0; i < count; i++)
                {
                    RayHitGoList.Add(hitTargets[i].transform.gameObject);
                }
                //只有地面层的射线才成功
                if (RayHitGoList.Count > 0)
                {
                    //射线是否成功
                    int nCount = 0;
                    for (int i = 0; i < RayHitGoList.Count; i++)
                    {
                        if (RayHitGoList[i].layer != 18)
                        {
                            IfPassedFinalDetect = false;
                            break;
                        }
                        nCount++;
                    }

                    // Same rule as the random-destination probe: any hit off layer 18, or no hit
                    // at all, rejects the point.
                    IfPassedFinalDetect = (nCount == count);
                }
                else
                {
                    IfPassedFinalDetect = false;
                }
                
                //是否有最小距离限制
                if (NeedMinMoveDistance)
                {
                    // Distance is measured from transform.position, not SelfPos; points closer
                    // than MinMoveDistance are rejected.
                    if (Vector3.Distance(DecidedPosThisTime, transform.position) < MinMoveDistance)
                    {
                        IfPassedFinalDetect = false;
                    }
                }

                //路径是否可达
                if (IfPassedFinalDetect)
                {
                    if (!MyBehavAva.MyAgent.isActiveAndEnabled)
                    {
                        IfPassedFinalDetect = false;
                    }
                    NavMeshPath calculatePath = new NavMeshPath();
                    if (MyBehavAva.MyAgent.CalculatePath(DecidedPosThisTime, calculatePath) == false)
                    {
                        IfPassedFinalDetect = false;
                    }
                    //目标点位置是否有physics存在
                    if (IfPassedFinalDetect)
                    {
                        // Rejects points where a sphere of the agent's radius touches anything on
                        // layers 11 or 22.
                        var conditon = Physics.CheckSphere(DecidedPosThisTime, MyBehavAva.MyAgent.radius,(int)VolumeDetectLM);
                        if (conditon)
                        {
                            IfPassedFinalDetect = false;
                        }
                    }
                }
            }
            //输出时最后加入z 调整高度
            DecidedPosThisTime = new Vector3(DecidedPosThisTime.x, DecidedPosThisTime.y, 0);
            
            //Action
            if (MoveTask != null)
            {
                // Runs after every call, so a failed direction still assigns its last rejected
                // sample. Later directions overwrite it, and on total failure the move task holds
                // the last 180-degree sample.
                MoveTask.AssignTheTargetPos(DecidedPosThisTime);
            }
        }
    }
}
