/*
 * Behavior-tree action that picks a random spot near the avatar and hands it to a linked move
 * task. OnUpdate fails if the agent is missing or off the NavMesh; otherwise DecideTargetPos
 * samples points in the XY plane and probes each with a ray along +Z. A point is accepted only if
 * every ray hit is on layer 18, a NavMesh path exists, and a sphere of the agent's radius meets
 * nothing on layers 11 or 22. After MaxSearchTimes misses, the avatar's own position is used and
 * the task still succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

#pragma warning disable 1591

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("BehavAvatar/General")]
    [TaskDescription("BehavAva在半径范围内随机寻找一个目的地")]
    public class BtActFindRandomDest : BtActBehavAvaAction
    {
        [Tooltip("关联的 Move Task")]
        public BtActMoveToTarget MoveTask;
        
        [Tooltip("最小半径")]
        public float MinSearchRadius = 5f;

        [Tooltip("最大半径")]
        public float MaxSearchRadius = 8f;

        [Tooltip("单次最大搜索次数")] 
        public int MaxSearchTimes = 50;
        
        protected Vector3 DecidedPosThisTime;

        protected bool m_IfOutTimeLimit;

        protected int m_DetectCount;

        protected float HeightOfRayDetect = 10;

        //射线检测的层级
        protected LayerMask RayDetectLM;
        
        [HideInInspector]
        public List<GameObject> RayHitGoList = new List<GameObject>();

        protected Vector3 RayStartPos;

        protected LayerMask VolumeDetectLM;
        
        protected bool IfPassedFinalDetect = false;

        public override void OnAwake()
        {
            base.OnAwake();
            RayDetectLM = (LayerMask)((1 << 18) | (1 << 11) | (1 << 22));
            // Caps attempts at 50 per decision and keeps lower values. A value of 0 or less still
            // allows one attempt, because the limit is checked after counting.
            if (MaxSearchTimes > 50)
            {
                MaxSearchTimes = 50;
            }
            VolumeDetectLM = (LayerMask)((1 << 22) |(1 << 11));
        }

        public override void OnStart()
        {
            base.OnStart();
            DecidedPosThisTime = MyBehavAva.transform.position;
        }

        public override TaskStatus OnUpdate()
        {
            if (MyBehavAva.MyAgent == null)
            {
                return TaskStatus.Failure;
            }
            if (!MyBehavAva.MyAgent.isOnNavMesh)
            {
                return TaskStatus.Failure;
            }
            DecideTargetPos();
            
            return TaskStatus.Success;
        }

        protected virtual void DecideTargetPos()
        {
            //计数归0
            m_DetectCount = 0;
            IfPassedFinalDetect = false;
            m_IfOutTimeLimit = false;
            while (IfPassedFinalDetect == false && m_IfOutTimeLimit == false)
            {
                m_DetectCount++;
                m_IfOutTimeLimit = m_DetectCount >= MaxSearchTimes;
                float radius = UnityEngine.Random.Range(MinSearchRadius, MaxSearchRadius);
                // insideUnitCircle lies within the unit disc, so scaling by the drawn radius gives
                // an offset of length 0 up to that radius. Z is left unchanged.
                var xyOffsetVector = UnityEngine.Random.insideUnitCircle * radius;
                DecidedPosThisTime = MyBehavAva.transform.position + new Vector3(xyOffsetVector.x, xyOffsetVector.y, 0);
                //射线检测
                RayStartPos = DecidedPosThisTime + new Vector3(0, 0, -HeightOfRayDetect);
                // The ray starts 10 units toward -Z from the point and runs 11 units along +Z. For
                // a point at z 0 it covers z from -10 to +1.
                RaycastHit[] hitTargets = Physics.RaycastAll(RayStartPos, Vector3.forward, HeightOfRayDetect * 1.1f,
                    (int) RayDetectLM);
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

                    // The break leaves nCount below count, so one hit off layer 18 fails the
                    // point. For example, hits on layer 18 then layer 22 give nCount 1 against
                    // count 2.
                    IfPassedFinalDetect = nCount == count;
                }
                else
                {
                    IfPassedFinalDetect = false;
                }

                //路径是否可达
                if (IfPassedFinalDetect)
                {
                    // An inactive agent fails the point, but the path is still calculated before
                    // the sphere check is skipped.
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
                        var conditon = Physics.CheckSphere(DecidedPosThisTime, MyBehavAva.MyAgent.radius,
                            (int) VolumeDetectLM);
                        if (conditon)
                        {
                            IfPassedFinalDetect = false;
                        }
                    }
                }
            }

            if (!IfPassedFinalDetect)
            {
                // Fallback when every attempt failed, so the move task receives the current
                // position.
                DecidedPosThisTime = MyBehavAva.transform.position;
            }

            //Action
            if (MoveTask != null)
            {
                MoveTask.AssignTheTargetPos(DecidedPosThisTime);
            }
        }
    }
}
