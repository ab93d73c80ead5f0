/*
 * Flies an automata straight at a target transform, then circles it, advancing one step per
 * Update. StartMyFlight stores the target and the starting heading, and ExeAbilityFunc raises
 * InMotion. FuncOnUpdate then dispatches on FlyVehState. FlyToFlag moves straight at the target
 * and switches to Surrounding once close. SurroundFlightFlag lets AdjustForward bend CurForwardVec
 * toward a GuideVec that is re-picked by distance band and by chance. The heading and turn fields
 * persist between frames, so direction changes gradually.
 */
using UnityEngine;

namespace AutomataAbility
{
    public class AmAb_ACFlyMotion : AmAb_VirtualTypeMotion
    {
        [Header("追逐环绕航标 的虚拟Am运动技能")]

        public FlyVehicleState FlyVehState;
        public enum FlyVehicleState
        {
            FlyingToFlag = 1,
            Surrounding = 2,
            ReturnToBase = 3,
            Locked = 4
        }
        
        [Tooltip("往航标飞行时的 线速度")]
        public float FlySpeed_ToFlag = 9f;

        [Tooltip("切换为环绕的临界距离")] 
        public float SurroundBorderDis = 2f;
        
        [HideInInspector] public Transform FlightFlagTrans;
        protected float ChaseFlagBorderDis = 3.5f;
        protected Vector3 ToTargetDir;

        // for surrounding
        protected float CurDisBtwFlag;

        [Tooltip("环绕航标时的 线速度")]
        public float FlySpeed_Surround = 7f;
        
        protected bool ContinuityInnrtTurn;
        [Tooltip("外圈转向角度绝对值")]
        public float OuterRotateAngle = 17;
        [Tooltip("内圈转向角度绝对值")]
        public float InnerRotateAngle = 120;
        /// <summary>
        /// Percent chances compared against Random.Range(1, 101), which yields 1 to 100, so 50 is a
        /// one-in-two roll.
        /// </summary>
        protected int ContinuityInnerTurnChance = 30;
        protected int InnerTurnChance = 50;
        /// <summary>
        /// A turn ends when m_PassedTuringTime reaches this many seconds. The counter resets only
        /// on that timeout, not when the parallel check in AdjustForward ends a turn early, so
        /// leftover time carries into the next turn.
        /// </summary>
        protected float m_MaxTurningTime = 1.2f;
        protected float m_PassedTuringTime = 0f;
        protected float m_DisBtwTarget;
        protected Vector3 CurForwardVec;
        protected Vector3 GuideVec;
        protected float m_RotateAngle;

        /// <summary>
        /// Radians per second for Vector3.RotateTowards; 8 at a 0.02 s frame is 0.16 rad, about 9
        /// degrees per frame.
        /// </summary>
        [Tooltip("无人机环绕时 弧度速度")]
        public float FlyRadSpeed_Surround = 8f;
        protected Vector3 CurVecToFlag;
        
        [HideInInspector] public FlyVehicleTurningState FlyVehTurnState = FlyVehicleTurningState.Straightly;
        public enum FlyVehicleTurningState
        {
            Straightly = 0,
            InTurning = 1
        }

        [HideInInspector] public LastTurnCircleType LastTurnPos;
        public enum LastTurnCircleType
        {
            Inner = 0,
            Outer = 1
        }

        [HideInInspector] public LastTurnClockType LastTurnClock;
        public enum LastTurnClockType
        {
            Null = 0,
            Clockwise = 1,
            AntiClockwise = 2
        }

        [Tooltip("返航时触发回收的距离")]
        public float TriggerRecycleDis = 0.3f;
        
        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj<T>(abOwner);
        }

        /// <summary>
        /// Needed before any movement, since FuncOnUpdate returns while FlightFlagTrans is null.
        /// The heading starts on the owner's right vector with GuideVec equal to it, so the first
        /// surround frames fly straight on.
        /// </summary>
        public void StartMyFlight(Transform flightFlagTrans)
        {
            FlightFlagTrans = flightFlagTrans;
            CurForwardVec = MyAutomataOwner.transform.right;
            GuideVec = CurForwardVec;
            ChangeFlyMode(FlyVehicleState.FlyingToFlag);
        }

        /// <summary>
        /// Replaces both base versions without calling them. No follow or surround data is
        /// requested, and no BasicAmAbility buffs, animations or timers run; only InMotion is
        /// raised.
        /// </summary>
        protected override void ExeAbilityFunc()
        {
            InMotion = true;
        }

        public override void EndAbility()
        {
        }

        public override void SuspendAbility()
        {
        }

        /// <summary>
        /// The base class still moves the owner in LateUpdate by MotionType while InMotion is set.
        /// Custom has no case there, so this Update is then the only mover.
        /// </summary>
        protected override void FuncOnUpdate()
        {
            if(!InMotion)
                return;
            
            if(!FlightFlagTrans)
                return;

            switch (FlyVehState)
            {
                case FlyVehicleState.FlyingToFlag:
                    FlyToFlag();
                    break;
                case FlyVehicleState.Surrounding:
                    SurroundFlightFlag();
                    break;
                case FlyVehicleState.ReturnToBase:
                    FlyToFlag();
                    break;
                case FlyVehicleState.Locked:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only stores the state; no branch does more, so ReturnToBase keeps the current
        /// FlightFlagTrans as its destination.
        /// </summary>
        public void ChangeFlyMode(FlyVehicleState targetState)
        {
            FlyVehState = targetState;
            switch (targetState)
            {
                case FlyVehicleState.FlyingToFlag:
                    break;
                case FlyVehicleState.Surrounding:
                    break;
                case FlyVehicleState.ReturnToBase:
                    break;
                case FlyVehicleState.Locked:
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Serves both the approach and ReturnToBase. The step is FlySpeed_ToFlag times frame time,
        /// e.g. 9 x 0.02 = 0.18 units. Distance is measured after moving, so a drone 2.1 units away
        /// ends at 1.92 and switches to Surrounding in the same frame.
        /// </summary>
        protected void FlyToFlag()
        {
            ToTargetDir = (FlightFlagTrans.position - MyAutomataOwner.transform.position).normalized;
            MyAutomataOwner.transform.position += FlySpeed_ToFlag * Time.deltaTime * ToTargetDir;
            MyAutomataOwner.ChangeVirtualAmTowardVec(ToTargetDir);
            
            CurDisBtwFlag = Vector3.Distance(MyAutomataOwner.transform.position,FlightFlagTrans.position);
            
            switch (FlyVehState)
            {
                case FlyVehicleState.FlyingToFlag:
                    if (CurDisBtwFlag <= SurroundBorderDis)
                    {
                        ChangeFlyMode(FlyVehicleState.Surrounding);
                    }
                    break;
                
                // The check repeats every frame; nothing here leaves ReturnToBase after Death is
                // called.
                case FlyVehicleState.ReturnToBase:
                    if (CurDisBtwFlag <= TriggerRecycleDis)
                    {
                        MyAutomataOwner.Death();
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Distance and direction are taken before moving, so AdjustForward steers from this
        /// frame's position. Speed stays FlySpeed_Surround times the starting heading length,
        /// because RotateTowards is given no magnitude change.
        /// </summary>
        protected void SurroundFlightFlag()
        {
            CurDisBtwFlag = Vector3.Distance(MyAutomataOwner.transform.position,FlightFlagTrans.position);
            CurVecToFlag = (FlightFlagTrans.position - MyAutomataOwner.transform.position).normalized;

            AdjustForward();
            
            MyAutomataOwner.transform.position += CurForwardVec *Time.deltaTime * FlySpeed_Surround;

            // 无人机朝向方向
            MyAutomataOwner.ChangeVirtualAmTowardVec(CurForwardVec);    
        }

        /// <summary>
        /// Bands come from the ratio of distance to SurroundBorderDis. With the default 2: at 4
        /// units or more the drone heads straight in, from 2 to 4 it may start a small outer turn,
        /// at 1 or less it may start a large inner turn, and between 1 and 2 it keeps what is in
        /// progress.
        /// </summary>
        protected virtual void AdjustForward()
        {
            float borderDis = CurDisBtwFlag / SurroundBorderDis;
            
            // First Determine whether its parallel
            if (Vector3.Angle(CurForwardVec, GuideVec) <= 0.5f)
            {
                // Snapping once within half a degree ends a turn, which lets the bands below start
                // a new one.
                CurForwardVec = GuideVec;
                FlyVehTurnState = FlyVehicleTurningState.Straightly;
            }
            
            // Then determine whether switch to Turning
            if (borderDis >= 1f)
            {
                // Only a straight-flying drone starts an outer turn, so an ongoing turn is not
                // re-rolled.
                if (borderDis < 2f)
                {
                    if (FlyVehTurnState == FlyVehicleTurningState.Straightly)
                    {
                        FlyVehTurnState = FlyVehicleTurningState.InTurning;
                        LastTurnPos = LastTurnCircleType.Outer;
                        // Float Random.Range includes both ends, giving -17 to 17 degrees by
                        // default. A positive angle about -Z is recorded as Clockwise.
                        m_RotateAngle = Random.Range(-OuterRotateAngle, OuterRotateAngle);
                        LastTurnClock = m_RotateAngle > 0 ? LastTurnClockType.Clockwise : LastTurnClockType.AntiClockwise;
                        GuideVec = Quaternion.AngleAxis(m_RotateAngle, -Vector3.forward) * CurVecToFlag;
                    }
                }
                else
                {
                    FlyVehTurnState = FlyVehicleTurningState.Straightly;
                    LastTurnPos = LastTurnCircleType.Outer;
                    GuideVec = CurVecToFlag;
                }
            }
            else if (borderDis <= 0.5f)
            {
                if (Random.Range(1, 101) <= InnerTurnChance)
                {
                    var randValue = Random.Range(1, 101);
                    // After an inner turn, another inner turn passes only 30% of the time; after
                    // an outer turn it always passes.
                    if (LastTurnPos == LastTurnCircleType.Inner)
                    {
                        if (randValue <= ContinuityInnerTurnChance)
                        {
                            ContinuityInnrtTurn = true;
                        }
                        else
                        {
                            ContinuityInnrtTurn = false;
                        }
                    }
                    else
                    {
                        ContinuityInnrtTurn = true;
                    }

                    if ((FlyVehTurnState == FlyVehicleTurningState.Straightly) && ContinuityInnrtTurn)
                    {
                        FlyVehTurnState = FlyVehicleTurningState.InTurning;
                        LastTurnPos = LastTurnCircleType.Inner;
                        m_RotateAngle = Random.Range(-InnerRotateAngle, InnerRotateAngle);
                        LastTurnClock = m_RotateAngle > 0 ? LastTurnClockType.Clockwise : LastTurnClockType.AntiClockwise;
                        GuideVec = Quaternion.AngleAxis(m_RotateAngle, -Vector3.forward) * CurVecToFlag;
                    }
                }
            }

            // While turning, the guide is rebuilt from the current direction to the target, so it
            // keeps the same angular offset as the drone moves. On timeout the guide becomes the
            // current heading, so the drone flies straight on.
            if (FlyVehTurnState == FlyVehicleTurningState.InTurning)
            {
                if (m_PassedTuringTime < m_MaxTurningTime)
                {
                    m_PassedTuringTime += Time.deltaTime;
                    GuideVec = Quaternion.AngleAxis(m_RotateAngle, -Vector3.forward) * CurVecToFlag;
                }
                else
                {
                    m_PassedTuringTime = 0;
                    FlyVehTurnState = FlyVehicleTurningState.Straightly;
                    GuideVec = CurForwardVec;
                }
            }

            var angStep = FlyRadSpeed_Surround * Time.deltaTime;

            CurForwardVec = Vector3.RotateTowards(CurForwardVec, GuideVec, angStep, 0.0f);
        }
    }
}
