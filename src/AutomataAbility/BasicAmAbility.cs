/*
 * Runs an automata ability through the Ready, Working and InCD states. ReadyToExeAbility checks
 * that every listed AbAct passes and no cooldown is running. ExeAbilityFunc then applies the
 * optional buffs, animations, facing, stop and weapon-rotation ban, and may start a timer that
 * calls EndAbility. EndAbility undoes these, fires OnAbEndEvent once and enters cooldown.
 * SuspendAbility does the same only while Working, also suspends the AbActs, and returns to Ready
 * without cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Pixeye.Unity;

namespace AutomataAbility
{
    public class BasicAmAbility : BasicAbility
    {
        [Header("无人机技能 基础相关")] 
        
        [Tooltip("对象本身目标动画状态名")]
        public string TargetBodyAnimStateName;
        
        [Tooltip("对象持有武器目标动画状态名")]
        public string TargetIndiWeaponAnimStateName;
        
        [Tooltip("技能结束时是否重新指定播放动画状态（默认回到Idle）")]
        public bool IfAssignNewAnimStateOnEnd;
        
        [Tooltip("结束时 本体指定动画状态名")]
        public string NewBodyAnimStateOnEnd;
        
        [Tooltip("结束时 独立武器指定动画状态名")]
        public string NewIndieWAnimStateOnEnd;

        [Foldout("变更待机状态名相关", true)]
        [Tooltip("技能执行后，默认待机状态名是否变更")]
        public bool IfChangeIdleSNameOnEndAb;

        [Tooltip("新的 本体待机状态名")]
        public string NewBodyIdleAnimSName;

        [Foldout("变更待机状态名相关", false)]
        [Tooltip("新的独立武器待机状态名")]
        public string NewIndWIdleAnimSName;
        
        /// <summary>
        /// Ready allows execution, ExeAbilityFunc sets Working, EnterCoolDown sets InCD and
        /// FinishCoolDown clears it.
        /// </summary>
        [HideInInspector]
        public StateOfAmAb AmAbState = StateOfAmAb.Ready;

        [HideInInspector]
        public ExeAmAbility MyBtTask;

        [Tooltip("释放时是否需要停止移动")]
        public bool NeedStopMoving = true;
        
        [Tooltip("释放技能时是否立刻面对目标方向")]
        public bool IfForceFaceToTarget;
        
        [Tooltip("释放时是否禁止独立武器旋转(针对有些无人机一直保持瞄准)")] 
        public bool IfBanRotWeaponDuringAb;
        
        [Tooltip("技能过程中 是否不可阻挡")]
        public bool UnStoppableDuringAb;
        /// <summary>
        /// Held so EndAbility and SuspendAbility remove the exact buff instance the owner returned.
        /// </summary>
        protected Buff m_UnstoppableBuff;
        
        [Tooltip("技能过程中 是否无敌")]
        public bool InvincibleDuringAb;
        protected Buff m_InvincibleBuff;

        [Tooltip("技能是否按固定时间结束")]
        public bool IfEndByFixedTime;
        [Tooltip("技能维持时间")] public float DurationTime = 1f;
        /// <summary>
        /// Handle to the pending EndAbilityAfterTime run, stopped on re-execution or suspension.
        /// </summary>
        protected Coroutine EndAbAfterTimeCoro;
        
        [Tooltip("是否初始就进入CD")]
        public bool IfEnterCDInOrigin;

        [Tooltip("涉及到的所有AbAct")]
        public List<BasicAbAction> AllAbActList;

        [HideInInspector]
        public bool IfPassExeCondt;
        
        /// <summary>
        /// True from the end or suspension of a run until the next ExeAbilityFunc, and blocks
        /// ExecuteAssignedMyAct meanwhile.
        /// </summary>
        [HideInInspector]
        public bool BeFailedFlag;
        
        public event OnAbEndHandle OnAbEndEvent;
        public delegate void OnAbEndHandle();
        
        public enum StateOfAmAb
        {
            Ready,Working,InCD
        }

        /// <summary>
        /// An ability with either animation name set gets a cooldown of at least 0.1 s. With
        /// OriCDTime 0, both fields become 0.1. CurCDTime is then set to OriCDTime in every case.
        /// </summary>
        protected override void InitOriginProp()
        {
            base.InitOriginProp();

            if (TargetBodyAnimStateName != "" || TargetIndiWeaponAnimStateName != "")
            {
                if (OriCDTime < 0.1f)
                {
                    CurCDTime = 0.1f;
                    OriCDTime = 0.1f;
                }
            }
            
            CurCDTime = OriCDTime;
        }
        
        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj<T>(abOwner);
            AbilityTotalType = TotalTypeOfAbility.AutomataAb;
            AmAbState = StateOfAmAb.Ready;
            
            // 部分接口初始化
            for (int i = 0; i < AllAbActList.Count; i++)
            {
                // Each AbAct is flagged as a main action and bound to this ability before any
                // condition check queries it.
                AllAbActList[i].IsMainAction = true;
                AllAbActList[i].TotalInitAbAction(this);
            }

            // This sets InCD, so every ReadyToExeAbility fails until FinishCoolDown.
            if (IfEnterCDInOrigin)
            {
                EnterCoolDown();
            }
        }

        protected override void FuncOnUpdate()
        {
            base.FuncOnUpdate();
        }

        protected virtual void CheckAbExeCondition()
        {
            IfPassExeCondt = false;

            if (AmAbState == StateOfAmAb.Ready)
            {
                int num = 0;
                // Every AbAct is checked with no early exit, and the count must equal the list
                // size. Three acts with two passing fails, and an empty list passes whenever no
                // cooldown runs.
                for (int i = 0; i < AllAbActList.Count; i++)
                {
                    AllAbActList[i].CheckExeCondition();
                    if (AllAbActList[i].ConditionOfExe)
                    {
                        num++;
                    }
                }

                if (num == AllAbActList.Count && !IsInCD)
                {
                    IfPassExeCondt = true;
                }
            }
        }
        
        public override void EnterCoolDown()
        {
            base.EnterCoolDown();
            AmAbState = StateOfAmAb.InCD;
        }
        
        public override void FinishCoolDown()
        {
            base.FinishCoolDown();
            AmAbState = StateOfAmAb.Ready;
        }

        // External func!!!
        public virtual void ReadyToExeAbility()
        {
            // Entry point for callers. When the check fails, the call does nothing.
            CheckAbExeCondition();
            if (IfPassExeCondt)
            {
                ExeAbilityFunc();
            }
        }

        protected virtual void ExeAbilityFunc()
        {
            AmAbState = StateOfAmAb.Working;
            BeFailedFlag = false;
            
            // The returned buffs are stored so the end paths can remove them.
            if (UnStoppableDuringAb)
            {
                m_UnstoppableBuff = MyAutomataOwner.MakeMeUnstoppable();
            }

            if (InvincibleDuringAb)
            {
                m_InvincibleBuff = MyAutomataOwner.MakeMeInvincible();
            }
            
            if (TargetBodyAnimStateName != "")
            {
                MyAutomataOwner.PlayBodyTargetAnimState(TargetBodyAnimStateName,0);
            }

            if (TargetIndiWeaponAnimStateName != "")
            {
                MyAutomataOwner.PlayIndieWeaponTargetAnimState(TargetIndiWeaponAnimStateName,0);
            }
            
            if (IfForceFaceToTarget)
            {
                MyAutomataOwner.FaceToMyTargetVec();
            }

            if (NeedStopMoving)
            {
                MyAutomataOwner.StopMoving();
            }
            
            if (IfBanRotWeaponDuringAb)
            {
                MyAutomataOwner.BanCanRotWByGo(gameObject);
            }
            
            // Any earlier timer is stopped first, so only the latest run can end the ability by
            // time.
            if (IfEndByFixedTime)
            {
                if(EndAbAfterTimeCoro != null)
                    StopCoroutine(EndAbAfterTimeCoro);

                EndAbAfterTimeCoro = StartCoroutine(EndAbilityAfterTime());
            }
        }

        /// <summary>
        /// Unlike SuspendAbility, this runs in any state. The event is cleared after firing, so
        /// handlers run once and must subscribe again. Idle names change before animations are
        /// restored, and animations are touched only while the owner is alive and not shut down.
        /// </summary>
        public virtual void EndAbility()
        {
            BeFailedFlag = true;
            
            if (OnAbEndEvent != null)
            {
                OnAbEndEvent();
                OnAbEndEvent = null;
            }
            
            if (IfChangeIdleSNameOnEndAb)
            {
                if (NewBodyIdleAnimSName != "")
                {
                    MyAutomataOwner.ChangeBodyIdleAnimSName(NewBodyIdleAnimSName);
                }

                if (NewIndWIdleAnimSName != "")
                {
                    MyAutomataOwner.ChangeIndWIdleAnimSName(NewIndWIdleAnimSName);
                }
            }

            if (MyAutomataOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive && !MyAutomataOwner.IsShutDown)
            {
                if (!IfAssignNewAnimStateOnEnd)
                {
                    if (TargetBodyAnimStateName != "")
                    {
                        MyAutomataOwner.RecoverBodyAnimToIdleState();
                    }

                    if (TargetIndiWeaponAnimStateName != "")
                    {
                        MyAutomataOwner.RecoverIndieWAnimToIdleState();    
                    }
                }
                else
                {
                    if (NewBodyAnimStateOnEnd != "")
                    {
                        MyAutomataOwner.PlayBodyTargetAnimState(NewBodyAnimStateOnEnd,0f);
                    }

                    if (NewIndieWAnimStateOnEnd != "")
                    {
                        MyAutomataOwner.PlayIndieWeaponTargetAnimState(NewIndieWAnimStateOnEnd,0f);
                    }
                }
            }
            
            
            if (MyBtTask != null)
                MyBtTask.OnAbilityEnd();
            
            if (m_UnstoppableBuff)
            {
                MyAutomataOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
                m_UnstoppableBuff = null;
            }

            if (m_InvincibleBuff)
            {
                MyAutomataOwner.RemoveBuffByIns(m_InvincibleBuff, Buff.TypeOfEnding.NaturalEnding);
                m_InvincibleBuff = null;
            }
            
            if (IfBanRotWeaponDuringAb)
            {
                MyAutomataOwner.RecoverRotWByGo(gameObject);
            }

            // Setting Ready and then EnterCoolDown leaves the ability in InCD.
            AmAbState = StateOfAmAb.Ready;

            EnterCoolDown();
        }
        
        public override void SuspendAbility()
        {
            // A suspended run gets no cooldown and no idle-name change; the state returns straight
            // to Ready.
            if(AmAbState != StateOfAmAb.Working) return;

            BeFailedFlag = true;
            
            if (m_UnstoppableBuff)
            {
                MyAutomataOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
                m_UnstoppableBuff = null;
            }

            if (m_InvincibleBuff)
            {
                MyAutomataOwner.RemoveBuffByIns(m_InvincibleBuff, Buff.TypeOfEnding.NaturalEnding);
                m_InvincibleBuff = null;
            }
            
            if (IfBanRotWeaponDuringAb)
            {
                MyAutomataOwner.RecoverRotWByGo(gameObject);
            }
            
            if (MyAutomataOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive && !MyAutomataOwner.IsShutDown)
            {
                if (TargetBodyAnimStateName != "")
                {
                    MyAutomataOwner.RecoverBodyAnimToIdleState();
                }

                if (TargetIndiWeaponAnimStateName != "")
                {
                    MyAutomataOwner.RecoverIndieWAnimToIdleState();
                }
            }
            
            if (OnAbEndEvent != null)
            {
                OnAbEndEvent();
                OnAbEndEvent = null;
            }
            
            if (MyBtTask != null)
                MyBtTask.OnAbilitySuspended();
            
            // Only suspension tells the AbActs to stop; EndAbility leaves them alone.
            for (int i = 0; i < AllAbActList.Count; i++)
            {
                AllAbActList[i].SuspendAction();
            }

            // Stops a pending timed end so it cannot later call EndAbility on a run that was
            // already suspended.
            if (EndAbAfterTimeCoro != null)
                StopCoroutine(EndAbAfterTimeCoro);
            
            AmAbState = StateOfAmAb.Ready;
        }

        /// <summary>
        /// Waits DurationTime seconds of scaled game time, then ends the ability and drops the
        /// handle.
        /// </summary>
        protected IEnumerator EndAbilityAfterTime()
        {
            yield return new WaitForSeconds(DurationTime);
            EndAbility();
            EndAbAfterTimeCoro = null;
        }
        
        public virtual void OnMyAmOwnerDie()
        {
            
        }

        /// <summary>
        /// Acts outside AllAbActList are ignored, as is any act requested after the run ended or
        /// was suspended.
        /// </summary>
        public virtual void ExecuteAssignedMyAct(BasicAbAction theAct)
        {
            if(BeFailedFlag) return;
            
            if (!AllAbActList.Contains(theAct))
            {
                return;
            }
            
            theAct.ReadyToExeAction();
        }

        /// <summary>
        /// Unlike execution, failure is passed on even after BeFailedFlag is set.
        /// </summary>
        public virtual void FailAssignedMyAct(BasicAbAction theAct)
        {
            if (!AllAbActList.Contains(theAct))
            {
                return;
            }
            
            theAct.FailureAction();
        }
    }
}
