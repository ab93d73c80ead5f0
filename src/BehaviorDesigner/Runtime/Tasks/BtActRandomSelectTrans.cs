/*
 * Behavior-tree action that picks one transform at random from a shared list and hands its
 * position to a linked BtActMoveToTarget through AssignTheTargetPos. OnStart builds the candidate
 * list, optionally leaving out the previous pick. OnUpdate chooses one and assigns it, finishing
 * in a single tick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// 随机选取一个transform(一般用于随机寻找一个待机地点)
    /// </summary>
    [TaskCategory("BehavAvatar/General")]
    [TaskDescription("BehavAva从给定的transform中选择一个作为目的地")]
    public class BtActRandomSelectTrans : BtActBehavAvaAction
    {
        [Tooltip("待选择的各地点")]
        public SharedTransformList StandByTransList;

        /// <summary>
        /// Set in OnUpdate and read by the next OnStart to exclude the previous pick, then cleared
        /// there.
        /// </summary>
        protected Transform TargetTrans;
        protected int TargetIndex; 
        [Tooltip("关联的Enemy Move Task")]
        public BtActMoveToTarget MoveTask;
        [Tooltip("是否需要和上一次选取的地点不一样")]
        public bool MustDiffFromLastTime = true;
        protected List<Transform> CanUseTransList = new List<Transform>();
        public override void OnAwake()
        {
            base.OnAwake();
            TargetTrans = null;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Candidates are rebuilt every start; e.g. A, B, C with B picked last leaves A and C,
            // and a single-entry list whose only entry was picked last leaves none, so OnUpdate
            // fails.
            CanUseTransList.Clear();
            for (int i = 0; i < StandByTransList.Value.Count; i++)
            {
                CanUseTransList.Add(StandByTransList.Value[i]);
            }
            if (MustDiffFromLastTime && TargetTrans != null)
            {
                CanUseTransList.Remove(TargetTrans);
            }
            TargetTrans = null;
        }

        public override TaskStatus OnUpdate()
        {
            if (StandByTransList.Value.Count == 0 || MoveTask == null || CanUseTransList.Count == 0)
            {
                return TaskStatus.Failure;
            }

            // The integer overload excludes the upper bound, giving an index from 0 to Count - 1.
            TargetIndex = UnityEngine.Random.Range(0, CanUseTransList.Count);
            TargetTrans = CanUseTransList[TargetIndex];
            // Entries in the shared list can be null; picking one fails without assigning
            // anything.
            if (TargetTrans == null)
            {
                return TaskStatus.Failure;
            }

            // 更新行动目标
            MoveTask.AssignTheTargetPos(TargetTrans.position);

            return TaskStatus.Success;
        }
    }
}
