/*
 * Behavior-tree action that drives the owner's navigation agent toward either a game object or a
 * fixed position. It reports success once the agent's remaining distance drops below its stopping
 * distance. OnStart picks the object from the configured source, raises the stop distance to a
 * floor that depends on the target type, and applies the chase purpose's stop distance;
 * AssignTheTargetObj and AssignTheTargetPos let other tasks set the target directly. Each OnUpdate
 * runs a chain of failure checks, refreshes the target position, asks MyBehavAva to move, can add
 * or remove a slow buff from a line-of-sight raycast, then judges arrival, optionally only after
 * the aim ray reaches the target. OnEnd and conditional aborts stop the movement.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Moves the owner towards a destination. Will return success when arrive the destination
    /// </summary>
    [TaskCategory("BehavAvatar/General")]
    [TaskDescription("BehavAva向当前目标移动")]
    public class BtActMoveToTarget : BtActBehavAvaAction
    {
        /// <summary>
        /// Selects which OnStart branch fills MyTarget; a branch that finds nothing leaves MyTarget
        /// null.
        /// </summary>
        [Tooltip("决定目标的方式")]
        public DecideTypeOfTarget TargetDecideType;
        public SharedGameObjectList SearchedObjList;
        public SharedTransform OutsideTarget;
        /// <summary>
        /// Persists between runs: OnStart overwrites it only when the ChaseSearchedOne or
        /// MasterOfMyAm branch finds an object, so a position set through AssignTheTargetPos stays
        /// in effect otherwise.
        /// </summary>
        protected TypeOfTarget TargetType;       // 目标的类型(游戏物体 or 位置)
        protected GameObject MyTarget;           // 本次BT的目标(当需要按物体做为目标时)
        /// <summary>
        /// For object targets this is overwritten every tick with the object's current position;
        /// for position targets it keeps the assigned point.
        /// </summary>
        protected Vector3 MyTargetPos;           // 本次BT的目标(当需要按物体做为目标时)
        protected float m_startTime;             // 本次bt开始时间

        [Tooltip("追逐的目的")]
        public PurposeOfChase ChasePurpose;
        [Tooltip("是否需要追逐到可以瞄准目标")]
        public bool IfNeedChaseToAimTarget;
        /// <summary>
        /// Recomputed every tick while the aim requirement is on.
        /// </summary>
        protected bool canAimCondt;
        [Tooltip("最长追逐时间")]
        public float MaxChaseTime = 6;
        [Tooltip("是否存在最大追逐时间")]
        public bool IfHasMaxChaseTime = true;
        [Tooltip("指定的停止距离")]
        public float AssignedStopDis = 1;
        [Tooltip("当需要瞄准到目标，但又在停止距离内时，可追随的最小距离")]
        public float ClosestDisForChase = 1.5f;
        [Tooltip("移动时是否需要朝向目标点")]
        public bool faceTargetPos = true;
        /// <summary>
        /// Compared for exact equality with Time.time, which is true only within the frame OnStart
        /// ran.
        /// </summary>
        protected float TimeWhenStartMove;
        [Tooltip("敌人超过距离后停止追击")]
        public bool CheckTargetLeave4Enemy;
        [Tooltip("移动中无直接目视则减免移速")]
        public bool SlowWhenRayCheckFail;
        /// <summary>
        /// 指定追逐目标为物体
        /// </summary>
        public void AssignTheTargetObj(GameObject go)
        {
            MyTarget = go;
            TargetType = TypeOfTarget.GameObj;
        }

        /// <summary>
        /// 指定追逐目标为位置
        /// </summary>
        public void AssignTheTargetPos(Vector3 pos)
        {
            MyTargetPos = pos;
            TargetType = TypeOfTarget.Position;
            // A bare position has nothing to aim at, so the aim requirement is dropped; the flag
            // stays false for later runs as well.
            IfNeedChaseToAimTarget = false;
        }

        public override void OnStart()
        {
            base.OnStart();
            m_startTime = Time.time;
            // Cleared so an object from a previous run cannot carry over; if no branch refills it
            // and TargetType is GameObj, OnUpdate fails at once.
            MyTarget = null;
            // 决定目标类型
            switch (TargetDecideType)
            {
                case DecideTypeOfTarget.ChaseSearchedOne:
                    if (SearchedObjList.Value != null && SearchedObjList.Value.Count > 0)
                    {
                        // Only the first entry of the searched list is chased.
                        MyTarget = SearchedObjList.Value[0];
                        TargetType = TypeOfTarget.GameObj;
                    }
                    break;
                case DecideTypeOfTarget.MasterOfMyAm:
                    if (MyAutomata && MyAutomata.RelativePlayer)
                    {
                        MyTarget = MyAutomata.RelativePlayer.gameObject;
                        TargetType = TypeOfTarget.GameObj;
                    }
                    break;
                case DecideTypeOfTarget.BeAssignedByOutside:
                    // This branch sets MyTarget but not TargetType, so the object is only chased
                    // if TargetType already holds GameObj.
                    if (OutsideTarget.Value != null)
                    {
                        MyTarget = OutsideTarget.Value.gameObject;
                    }
                    break;
            }

            // 不同目标类型下的默认调整
            switch (TargetType)
            {
                case TypeOfTarget.GameObj:
                    {
                        // The floor is written back into the field, so it persists across runs;
                        // e.g. AssignedStopDis 1 becomes 1.2 for an object target and stays 1.2.
                        if (AssignedStopDis < 1.2f)
                        {
                            AssignedStopDis = 1.2f;
                        }
                        break;
                    }
                case TypeOfTarget.Position:
                    {
                        if (AssignedStopDis < 0.5f)
                        {
                            AssignedStopDis = 0.5f;
                        }
                        break;
                    }
            }

            // Runs after the floor so ForReachAssignedDis passes the raised value to the agent.
            AdjustStopDisByPurpose();
            TimeWhenStartMove = Time.time;
        }

        /// <summary>
        /// 自身的停止距离根据自身目的进行调整
        /// </summary>
        protected virtual void AdjustStopDisByPurpose()
        {
            switch (ChasePurpose) 
            {
                case PurposeOfChase.ForReachNormalAtkDis:
                    MyBehavAva.OverrideEnemyStopDis(MyBehavAva.StartAttackingRange);
                    break;
                case PurposeOfChase.ForArrive:
                    MyBehavAva.ResetEnemyStopDis();
                    break;
                case PurposeOfChase.ForReachAssignedDis:
                    MyBehavAva.OverrideEnemyStopDis(AssignedStopDis);
                    break;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (MyBehavAva.MyAgent == null)
            {
                return TaskStatus.Failure;
            }

            // 玩家生命体数量为0时
            if (MyAutomata && MyAutomata.AmTotalClass == Automata.TotalClassOfAutomata.Virtual)
            {
                return TaskStatus.Failure;
            }

            // 目标为物体时, 目标的物体需存在
            if (TargetType == TypeOfTarget.GameObj && MyTarget == null)
            {
                // 追逐中丢失目标后移速减免
                if (SlowWhenRayCheckFail && MyEnemy)
                {
                    MyEnemy.RemoveSlowBuff();
                }
                return TaskStatus.Failure;
            }

            if (MyBehavAva.IsShutDown)
            {
                // 追逐中丢失目标后移速减免
                if (SlowWhenRayCheckFail && MyEnemy)
                {
                    MyEnemy.RemoveSlowBuff();
                }
                return TaskStatus.Failure;
            }

            // 存在最大追逐时间时, 终止条件会多出一个时长条件
            if (IfHasMaxChaseTime && Time.time >= m_startTime + MaxChaseTime)
            {
                // 追逐中丢失目标后移速减免
                if (SlowWhenRayCheckFail && MyEnemy)
                {
                    MyEnemy.RemoveSlowBuff();
                }
                return TaskStatus.Failure;
            }
            // Fails when the target is farther than the enemy's SearchRange, unless
            // ForceToKnowPlayer is set; e.g. SearchRange 8 and distance 9 ends the chase.
            if (CheckTargetLeave4Enemy && MyEnemy && MyTarget != null && !MyEnemy.ForceToKnowPlayer  && Vector3.Distance(MyBehavAva.transform.position, MyTarget.transform.position) > MyEnemy.SearchRange)
            {
                // 追逐中丢失目标后移速减免
                if (SlowWhenRayCheckFail && MyEnemy)
                {
                    MyEnemy.RemoveSlowBuff();
                }
                return TaskStatus.Failure;
            }

            // 目标为物体时, 追踪的目标位置定位到物体的实时位置
            if (TargetType == TypeOfTarget.GameObj)
            { 
                // MyTarget is non-null here because the earlier GameObj check already failed on
                // null.
                MyTargetPos = MyTarget.transform.position;
            }

            // The move result is overwritten below on the first frame and by the arrival logic, so
            // it only survives through the paths that keep it.
            AvaTaskResult = MyBehavAva.MoveToTargetPos(MyTargetPos, faceTargetPos);

            // 移速减免
            if (SlowWhenRayCheckFail && MyEnemy)
            {
                // Ray from the enemy to the target point, exactly as long as the gap between them,
                // masked to layer 11.
                RaycastHit[] rayhits = Physics.RaycastAll(MyEnemy.transform.position, MyTargetPos - MyEnemy.transform.position, Vector3.Distance(MyEnemy.transform.position, MyTargetPos), (1 << 11));
                // No hit clears the slow; a hit tagged TerrainObs applies it; hits with no such
                // tag leave the buff as it is.
                if (rayhits.Length == 0)
                {
                    MyEnemy.RemoveSlowBuff();
                }
                else
                {
                    for (int i = 0; i < rayhits.Length; i++)
                    {
                        if (rayhits[i].collider.CompareTag("TerrainObs"))
                        {
                            MyEnemy.SpawnSlowBuff();
                            break;
                        }
                    }
                }
            }

            // On the frame OnStart ran, arrival is not checked: the task reports Running with the
            // movement animation stopped.
            if (Time.time == TimeWhenStartMove)
            {
                MyBehavAva.StopMovementAnim();
                AvaTaskResult = BehavAvatar.BtTaskResult.Running;
                return ReturnTaskResult();
            }

            // 看是否追逐目标结束
            MyBehavAva.PlayMovementAnim();
            if (IfNeedChaseToAimTarget)
            { 
                if (TargetType == TypeOfTarget.GameObj)
                {
                    // The aim ray reaches 10% past the remaining path distance; e.g. remaining 0.8
                    // gives 0.88, below 1, so the check returns true without needing a hit.
                    canAimCondt = CheckIfCanAimtoTarget(MyTarget, MyBehavAva.MyAgent.remainingDistance * 1.1f);
                }
                else
                {
                    canAimCondt = true;
                }

                if (canAimCondt)
                {
                    // Restores the purpose's stop distance, which an earlier tick may have
                    // replaced with ClosestDisForChase.
                    AdjustStopDisByPurpose();
                    if (MyBehavAva.MyAgent.remainingDistance < MyBehavAva.MyAgent.stoppingDistance)
                    {
                        MyBehavAva.StopMovementAnim();
                        AvaTaskResult = BehavAvatar.BtTaskResult.Success;
                        // 到达时移速减免移除
                        if (SlowWhenRayCheckFail && MyEnemy)
                        {
                            MyEnemy.RemoveSlowBuff();
                        }
                    }
                    else
                    {
                        AvaTaskResult = BehavAvatar.BtTaskResult.Running;
                    }
                }
                else
                {
                    // Shrinks the stop distance so the agent keeps approaching until the aim ray
                    // hits.
                    MyBehavAva.OverrideEnemyStopDis(ClosestDisForChase);
                    AvaTaskResult = BehavAvatar.BtTaskResult.Running;
                }
            }
            else
            {
                // Strict comparison: a remaining distance equal to the stopping distance still
                // counts as Running.
                if (MyBehavAva.MyAgent.remainingDistance < MyBehavAva.MyAgent.stoppingDistance)
                {
                    MyBehavAva.StopMovementAnim();
                    AvaTaskResult = BehavAvatar.BtTaskResult.Success;
                    // 到达时移速减免移除
                    if (SlowWhenRayCheckFail && MyEnemy)
                    {
                        MyEnemy.RemoveSlowBuff();
                    }
                }
                else
                {
                    AvaTaskResult = BehavAvatar.BtTaskResult.Running;
                }
            }

            return ReturnTaskResult();
        }


        /// <summary>
        /// Reset the public variables 有条件中断时
        /// </summary>
        public override void OnConditionalAbort()
        {
            base.OnConditionalAbort();
            // Dropping the target makes the next run pick its target again in OnStart.
            MyTarget = null;
            MyBehavAva.StopMoving();
        }

        /// <summary>
        /// Reset the public variables 结束时
        /// </summary>
        public override void OnEnd()
        {
            base.OnEnd();
            // Stops the agent whether the task ended by success or failure.
            MyBehavAva.StopMoving();
            // 移速减免移除
            if (SlowWhenRayCheckFail && MyEnemy)
            {
                MyEnemy.RemoveSlowBuff();
            }
        }

        /// <summary>
        /// 判断指定位置是否能瞄准到目标, 不能就返回False
        /// </summary>
        protected bool CheckIfCanAimtoTarget(GameObject targetGo, float checkDis)
        {
            // A missing or inactive target counts as aimable, so the aim check cannot hold the
            // chase in Running.
            if (targetGo == null || !targetGo.activeInHierarchy)
            {
                return true;
            }

            bool res = false;
            // Layer 11 and the target's layer both stop the ray; any object on the target's layer
            // that is hit first counts as a success, not just the target itself.
            LayerMask rayCheckMask = (1 << 11) 
                | (1 << targetGo.layer);
            Vector3 rayStartPos = MyBehavAva.transform.position;
            // The ray starts at the weapon part when one is set, otherwise at the owner's
            // position.
            if (MyBehavAva.IndieWeaponPart)
            {
                rayStartPos = MyBehavAva.IndieWeaponPart.position;
            }
            RaycastHit raycastHit;
            // The ray follows the current aim direction, not the direction to the target, so it
            // succeeds only when the aim already points at the target's layer.
            if (Physics.Raycast(rayStartPos, MyBehavAva.CurAimVec.normalized, out raycastHit, checkDis, rayCheckMask))
            {
                if (raycastHit.transform.gameObject.layer == targetGo.layer)
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            // 距离太近也返回true
            if (checkDis < 1)
            { 
                res = true;
            }

            return res;
        }

        public enum PurposeOfChase
        {
            ForReachNormalAtkDis,      // 追逐到可以发起一般攻击
            ForArrive,                 // 追逐到自然到达
            ForReachAssignedDis,       // 追逐到指定距离

        }

        public enum TypeOfTarget
        { 
            GameObj,
            Position
        }

        public enum DecideTypeOfTarget
        {
            ChaseSearchedOne,
            BeAssignedByOutside,
            MasterOfMyAm
        }
    }
}
