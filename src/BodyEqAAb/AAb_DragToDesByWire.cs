/*
 * Pulls the owner to a point picked by a cursor ray. A hook effect is tweened to that point with a
 * wire effect attached to it, and when the tween finishes a dash act moves the owner. While the
 * skill is releasing, each update advances a timer and measures the remaining distance, and
 * whichever end condition comes first calls OnArrivedDestination. That call stops all movement and
 * effects, plays the arrival effect and completes the ability. SuspendAbility stops the same
 * pieces but skips the arrival effect and completion.
 */
using DG.Tweening;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_DragToDesByWire: BasicBEActiveAb
    {
        [Header("通过绳索拉向目的地 本体无动画")]
        [Tooltip("")]
        public float MaxDistance = 10f; 
        protected Vector3 DestinationPos;
        [Tooltip("可判为完成位移的距离")]
        public float JudgementDis = 1f;
        protected Vector3 towardDesVec;
        protected float CurDisBtwDest;
        /// <summary>
        /// Distance at release time; CheckDisBtwDestination uses it to detect the owner moving away
        /// instead of arriving.
        /// </summary>
        protected float OriginDisOnStart;
        [Tooltip("发射绳索头特效Act")]
        public AbActSpawnEffectObj HookEffectAct;
        protected EffectAnimObj HookEffect;
        [Tooltip("绳索特效移动时间")]
        public float HookMoveTime = 0.3f;
        protected Tweener HookTw;
        [Tooltip("绳索特效Act")]
        public AbActSpawnEffectObj WireEffectAct;
        protected WireScaleEffect WireEffect;
        [Tooltip("绳索到达目标点位时特效Act")]
        public AbActSpawnEffectObj HookHitEffectAct;
        [Tooltip("位移act")]
        public AbAct_EngineTurningDash DashAct;
        [Tooltip("到达时特效Act")]
        public AbActSpawnEffectObj ArriveEffectAct;
        [Tooltip("最大运动时间(超出该时间仍未到位则强制停止)")]
        public float MaxMoveTime = 2f;
        protected float passedTime;

        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();

            // The destination comes from a ray from the owner's position, limited to MaxDistance,
            // and OriginDisOnStart is measured from that same position right after.
            DestinationPos = GetCursorTargetPosByRay(MyBodyEqOwner.transform.position, MaxDistance);
            passedTime = 0;
            OriginDisOnStart = Vector3.Distance(MyBodyEqOwner.transform.position, DestinationPos);
            HookEffectAct.ReadyToExeAction();
            HookEffect = HookEffectAct.SpawnedEffect;
            
            // The direction is taken from the hook's spawn point, not from the owner, so the hook
            // effect faces along its own flight path.
            towardDesVec = (DestinationPos - HookEffectAct.AssignedPos.position).normalized;
            HookEffect.SetEffectToward(towardDesVec);
            HookTw = HookEffect.transform.DOMove(DestinationPos, HookMoveTime).OnComplete(() => { StartToDashToDestination(); });

            WireEffectAct.ReadyToExeAction();
            WireEffect = WireEffectAct.SpawnedEffect.GetComponent<WireScaleEffect>();
            // The wire is bound to the hook transform, so it follows the hook while the tween
            // moves it.
            WireEffect.GetWireData(HookEffect.transform);
        }
        
        protected virtual void StartToDashToDestination()
        {
            // The tween callback can fire after the skill has ended or been suspended, and this
            // state check keeps it from starting a dash then.
            if (SkillReleaseState != StateOfSkillRelease.InReleasing){return;}

            HookHitEffectAct.ReadyToExeAction();
            HookHitEffectAct.SpawnedEffect.transform.position = DestinationPos;
            DashAct.ReadyToExeAction();
        }
        protected override void FuncOnUpdate()
        {
            base.FuncOnUpdate();
            if (SkillReleaseState == StateOfSkillRelease.InReleasing)
            {
                MoveTimer();
                CheckDisBtwDestination();
            }
        }
        protected void CheckDisBtwDestination()
        {
            CurDisBtwDest = Vector3.Distance(MyBodyEqOwner.transform.position, DestinationPos);

            if(CurDisBtwDest <= JudgementDis)
            {
                OnArrivedDestination();
            }
            else
            {
                // Overshoot guard: with a start distance of 8, the move also ends once the owner
                // is more than 10 away.
                if(CurDisBtwDest > OriginDisOnStart * 1.25f)
                {
                    OnArrivedDestination();
                }
            }
        }
        protected virtual void OnArrivedDestination()
        {
            passedTime = 0;
            StopMovingToDest();
            ArriveEffectAct.ReadyToExeAction();
            CompleteActiveAb();
        }
        /// <summary>
        /// The hook tween is killed first so its completion callback cannot start a dash after the
        /// stop.
        /// </summary>
        protected virtual void StopMovingToDest()
        {
            if(HookTw != null)
            {
                HookTw.Kill();
                HookTw = null;
            }
            
            DashAct.FailureAction();
            DashAct.DashCompleted();
            MyPlayerOwner.StopMoving();
            HookEffectAct.FailureAction();
            WireEffectAct.FailureAction();
        }
        protected void MoveTimer()
        {
            passedTime += Time.deltaTime;
            // Forced stop: with MaxMoveTime 2, the move ends after 2 seconds of releasing even if
            // the destination was never reached.
            if (passedTime >= MaxMoveTime)
            {
                OnArrivedDestination();
            }
        }

        public override void SuspendAbility()
        {
            base.SuspendAbility();
            StopMovingToDest();
        }
    }
}
