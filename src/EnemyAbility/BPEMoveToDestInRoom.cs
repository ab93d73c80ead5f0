/*
 * Moves a boss-part enemy toward points held by its boss room, using one DOTween DOMove tween per
 * move. ExeAbilityFunc resets the move counter and calls StartMotion. StartMotion picks a
 * destination, sets the tween duration from distance over current move speed, and calls
 * OnMotionEnd when the tween completes. Depending on MotionEndType, OnMotionEnd either ends the
 * ability or waits IdleTimeBtwPerMotion in a coroutine and starts another move. EndAbility and
 * SuspendAbility break this loop through StopAllMotion, and CheckAbExeCondition blocks execution
 * without an owner and a room.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Pixeye.Unity;

namespace EnemyAbility
{
    public class BPEMoveToDestInRoom : BasicEnemyAbility
    {
        [Foldout("BossPartEnemy在房间中移动到固定的点位", true)]
        [Tooltip("停止移动的决定方式")]
        public EndTypeOfMotion MotionEndType;
        //根据当前移动次数停止方式，表示还需要进行的移动次数
        protected int CurrentMotionTimes = 0;

        /// <summary>
        /// Handle to the pending wait between moves, kept so StopAllMotion can cancel it.
        /// </summary>
        protected Coroutine DelayMotionCoro;
        
        [Tooltip("决定目标地点方式")]
        public TypeOfDestination DestinationType;
        
        protected Vector3 DestinationPos = default;
        
        protected BasicBossRoom RelatedBossRoom;
        [Tooltip("固定点位方式下 房间内指定点位的序号")]
        public int RoomTargetPosIndex;
        [Tooltip("指定的移动次数")]
        public int AssignedMotionTimes = 1;
        [Tooltip("每次移动之间停留的时间")]
        public float IdleTimeBtwPerMotion = 0.33f;
        
        [Tooltip("2点之间随机一点方式下 房间内2点位置序号")]
        public List<int> Room2PosIndexForRandom;
        /// <summary>
        /// These are assigned only when their room index is in range, so an out-of-range index
        /// keeps the transform found by an earlier call.
        /// </summary>
        protected Transform m_RandomRoomPos01;
        protected Transform m_RandomRoomPos02;
        protected Transform m_DeicideRoomPos;

        protected float m_DisBtw2Pos;
        protected float m_Dis01;
        protected float m_Dis02;
        
        protected Tweener MotionTw;
        protected float DistanceBtwTargetPos = 0;
        /// <summary>
        /// Lower bound on a move's duration in seconds.
        /// </summary>
        protected float MinMoveTime = 0.2f;
        protected float MoveTimeCost = 0;

        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            // A zero or negative gap is replaced with 0.2 seconds, so the wait between moves never
            // drops to zero.
            if (IdleTimeBtwPerMotion <= 0)
            {
                IdleTimeBtwPerMotion = 0.2f;
            }
        }

        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            TargetBodyAnimStateName = "";
            TargetIndiWeaponAnimStateName = "";
            IfAssignNewAnimStateOnEnd = false;
            IfChangeIdleSNameOnEndAb = false;
            // Sets IfEndByFixedTime for the duration mode, because in that mode OnMotionEnd keeps
            // looping moves and never ends the ability itself. JustOnce leaves the flag unchanged.
            switch (MotionEndType)
            {
                case EndTypeOfMotion.ByCountTimes:
                    IfEndByFixedTime = false;
                    break;
                case EndTypeOfMotion.ByDurationTime:
                    IfEndByFixedTime = true;
                    break;
            }

            RelatedBossRoom = MyBossPartEnemyOwner.RelatedBossRoom;
        }

        protected override void CheckAbExeCondition()
        {
            base.CheckAbExeCondition();
            // Fails without an owner. When the owner has a room, RelatedBossRoom is refreshed from
            // it so a room assigned after AssignRelativeObj is picked up. With no room at all the
            // check also fails.
            if (MyBossPartEnemyOwner == null)
            {
                IfPassExeCondt = false;
            }

            if (MyBossPartEnemyOwner && MyBossPartEnemyOwner.RelatedBossRoom)
            {
                RelatedBossRoom = MyBossPartEnemyOwner.RelatedBossRoom;
            }

            if (RelatedBossRoom == null)
            {
                IfPassExeCondt = false;
            }
        }

        protected override void ExeAbilityFunc()
        {
            base.ExeAbilityFunc();
            CurrentMotionTimes = 0;
            StartMotion();
        }

        protected virtual void StartMotion()
        {
            
            DecideDestination();
            
            DistanceBtwTargetPos = Vector3.Distance(MyEnemyOwner.transform.position, DestinationPos);
            // Duration is distance divided by current move speed, with a floor of MinMoveTime. For
            // example, 3 units at speed 6 gives 0.5 seconds, while 0.6 units gives 0.1, which is
            // raised to 0.2.
            MoveTimeCost = DistanceBtwTargetPos / MyEnemyOwner.CurMoveSpeed;
            if (MoveTimeCost < MinMoveTime)
            {
                MoveTimeCost = MinMoveTime;
            }

            // Kills any running tween first, so the old tween stops driving the transform before
            // the new one starts.
            if (MotionTw != null)
            {
                MotionTw.Kill();
            }
            
            // OnComplete chains into OnMotionEnd, which is how further moves get scheduled.
            MotionTw = MyEnemyOwner.transform.DOMove(DestinationPos, MoveTimeCost).SetEase(Ease.InSine)
                .OnComplete(() =>
                {
                    OnMotionEnd();
                });

        }

        #region 移动

        protected void DecideDestination()
        {
            // Starts from the current position, so any lookup that fails below gives a zero-length
            // move. That move still lasts MinMoveTime and still counts in ByCountTimes mode.
            DestinationPos = MyEnemyOwner.transform.position;
            switch (DestinationType)
            {
                case TypeOfDestination.FixTransInRoom:
                    // The room point is used only if the index is below the list count and the
                    // entry is not null.
                    if (RelatedBossRoom.MoveDestinationPosList.Count > RoomTargetPosIndex)
                    {
                        var tempTargetTrans = RelatedBossRoom.MoveDestinationPosList[RoomTargetPosIndex];
                        if (tempTargetTrans)
                        {
                            DestinationPos = tempTargetTrans.position;
                            return;
                        }
                    }

                    break;
                case TypeOfDestination.RandomPosBtw2Point:
                    // With fewer than two indices the destination stays at the current position.
                    if (Room2PosIndexForRandom.Count < 2)
                    {
                        return;
                    }
                    if (RelatedBossRoom.MoveDestinationPosList.Count > Room2PosIndexForRandom[0])
                    {
                        m_RandomRoomPos01 = RelatedBossRoom.MoveDestinationPosList[Room2PosIndexForRandom[0]];
                    }
                    if (RelatedBossRoom.MoveDestinationPosList.Count > Room2PosIndexForRandom[1])
                    {
                        m_RandomRoomPos02 = RelatedBossRoom.MoveDestinationPosList[Room2PosIndexForRandom[1]];
                    }


                    if (m_RandomRoomPos01 && m_RandomRoomPos02)
                    {
                        //和目标点之间的距离
                        m_Dis01= Vector3.Distance(MyEnemyOwner.transform.position, m_RandomRoomPos01.position);
                        m_Dis02= Vector3.Distance(MyEnemyOwner.transform.position, m_RandomRoomPos02.position);
                        m_DisBtw2Pos = Vector3.Distance(m_RandomRoomPos01.position, m_RandomRoomPos02.position);

                        //确定选择的目标点和距离
                        float tempTargetDistance;
                        // The ratio is the distance to point 1 over the gap between the points.
                        // With points 10 apart, standing 9 from point 1 gives 0.9 and heads to
                        // point 1; standing 1 away gives 0.1 and heads to point 2. Ratios in
                        // between pick at random.
                        if ((m_Dis01/m_DisBtw2Pos) >= 0.85f)
                        {
                            m_DeicideRoomPos = m_RandomRoomPos01;
                            tempTargetDistance = m_Dis01;
                        }
                        else if ((m_Dis01/m_DisBtw2Pos) <= 0.15f)
                        {
                            m_DeicideRoomPos = m_RandomRoomPos02;
                            tempTargetDistance = m_Dis02;
                        }
                        else
                        {
                            // Integer Random.Range(-1, 1) returns -1 or 0, which gives an even
                            // choice between the two points.
                            var tempT = Random.Range(-1, 1);
                            m_DeicideRoomPos = (tempT < 0) ? m_RandomRoomPos01 : m_RandomRoomPos02;
                            tempTargetDistance = (tempT < 0) ? m_Dis01 : m_Dis02;
                        }

                        var vDir = (m_DeicideRoomPos.position - MyEnemyOwner.transform.position).normalized;
                        // Moves a random 33 to 100 percent of the way along the straight line to
                        // the chosen point. A distance of 8 gives a move of 2.64 to 8 units.
                        var disOfMove = Random.Range(0.33f, 1f) * tempTargetDistance;
                        DestinationPos = MyEnemyOwner.transform.position + vDir * disOfMove;
                    }
                    break;
            }
        }

        #endregion

        

        /// <summary>
        /// In ByCountTimes with AssignedMotionTimes 3, moves 1 and 2 each schedule another after
        /// the idle wait, and the third ends the ability. ByDurationTime keeps scheduling until
        /// EndAbility or SuspendAbility stops it.
        /// </summary>
        protected virtual void OnMotionEnd()
        {
            switch (MotionEndType)
            {
                case EndTypeOfMotion.JustOnce:
                    EndAbility();
                    break;

                case EndTypeOfMotion.ByCountTimes:
                    CurrentMotionTimes += 1;
                    if (CurrentMotionTimes >= AssignedMotionTimes)
                    {
                        EndAbility();
                    }
                    else
                    {
                        DelayMotionCoro = StartCoroutine(DelayStartMotion());
                    }
                    break;

                case EndTypeOfMotion.ByDurationTime:
                    DelayMotionCoro = StartCoroutine(DelayStartMotion());
                    break;
            }
        }

        IEnumerator DelayStartMotion()
        {
            yield return new WaitForSeconds(IdleTimeBtwPerMotion);
            StartMotion();
        }

        protected virtual void StopAllMotion()
        {
            // DOTween's Kill does not complete the tween by default, so OnMotionEnd does not run.
            // Stopping the coroutine also cancels a move that is waiting out the idle gap.
            CurrentMotionTimes = 0;
            if (MotionTw != null)
            {
                MotionTw.Kill();
            }

            if (DelayMotionCoro != null)
            {
                StopCoroutine(DelayMotionCoro);
                DelayMotionCoro = null;
            }
        }
        
        
        public override void EndAbility()
        {
            base.EndAbility();
            StopAllMotion();
        }
        
        public override void SuspendAbility()
        {
            base.SuspendAbility();
            StopAllMotion();
        }

        public enum EndTypeOfMotion
        {
            JustOnce,
            ByCountTimes,
            ByDurationTime,
        }

        public enum TypeOfDestination
        {
            FixTransInRoom,
            RandomPosBtw2Point,
        }
    }
}
