/*
 * Trap-fired ability. ReadyToExeTrapAb runs only when the ability is initialized, off cooldown and
 * Ready. It then either plays the trap owner's animation state, whose animation events call
 * FindAndExecute and FindAndFailAction for single actions, or runs every action at once. When
 * IfEndByFixedTime is set, it also schedules EndTrapAb after DurationTime. EndTrapAb fails every
 * action, returns the ability to Ready and starts the cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrapAbility
{
    /// <summary>
    /// 陷阱技能：由陷阱触发，播放陷阱动画（动画事件执行各行为）或直接执行全部行为
    /// </summary>
    public class BasicTrapAbility : BasicAbility
    {
        public enum StateOfTrapAb
        {
            Ready = 0, //待机
            Working = 1, //执行中
        }

        [Header("TrapAbility")]
        [Tooltip("陷阱技能包含的行为")]
        public List<BasicAbAction> TrapActions = new List<BasicAbAction>();
        [Tooltip("执行时陷阱播放的动画状态名（空则直接执行全部行为）")]
        public string TargetAnimStateName;
        [Tooltip("技能是否按固定时间结束")]
        public bool IfEndByFixedTime;
        [Tooltip("技能持续时间")]
        public float DurationTime = 1f;

        [HideInInspector] public StateOfTrapAb TrapAbState;
        protected Coroutine m_EndAbCoro;

        public override void AssignRelativeObj<T>(T abOwner)
        {
            AbilityTotalType = TotalTypeOfAbility.TrapAbility;
            base.AssignRelativeObj(abOwner);
            TrapAbState = StateOfTrapAb.Ready;
            for (int i = 0; i < TrapActions.Count; i++)
            {
                // Each action is given this ability as its owner before any trigger can run it.
                TrapActions[i].TotalInitAbAction(this);
            }
        }

        /// <summary>
        /// 陷阱被触发，准备执行技能
        /// </summary>
        public virtual void ReadyToExeTrapAb()
        {
            // Triggers are ignored while Working, so a trap firing repeatedly does not restart a
            // running ability.
            if (!HasBeenInit || IsInCD || TrapAbState == StateOfTrapAb.Working)
            {
                return;
            }
            TrapAbState = StateOfTrapAb.Working;
            // An empty state name, or an owner without an animator, falls back to running every
            // action immediately.
            if (TargetAnimStateName != "" && MyTrapOwner && MyTrapOwner.HasAnim && MyTrapOwner.MyAnimator)
            {
                MyTrapOwner.MyAnimator.Play(TargetAnimStateName, 0, 0f);
            }
            else
            {
                ExecuteAllAction();
            }
            // Without a fixed time, the ability stays Working and ignores triggers until something
            // calls EndTrapAb.
            if (IfEndByFixedTime)
            {
                m_EndAbCoro = StartCoroutine(EndTrapAbAfterTime());
            }
        }

        public void ExecuteAllAction()
        {
            for (int i = 0; i < TrapActions.Count; i++)
            {
                TrapActions[i].ReadyToExeAction();
            }
        }

        /// <summary>
        /// 结束技能：所有行为失效并进入冷却
        /// </summary>
        public virtual void EndTrapAb()
        {
            // The timer is stopped first, so a manual early end cannot leave a pending coroutine
            // that would end a later run.
            if (m_EndAbCoro != null)
            {
                StopCoroutine(m_EndAbCoro);
                m_EndAbCoro = null;
            }
            // When the ability is not Working, the call stops after cancelling the timer, and no
            // cooldown starts.
            if (TrapAbState != StateOfTrapAb.Working)
            {
                return;
            }
            for (int i = 0; i < TrapActions.Count; i++)
            {
                TrapActions[i].FailureAction();
            }
            TrapAbState = StateOfTrapAb.Ready;
            EnterCoolDown();
        }

        protected IEnumerator EndTrapAbAfterTime()
        {
            yield return new WaitForSeconds(DurationTime);
            // Cleared before EndTrapAb so that call does not try to stop the coroutine that is
            // currently running.
            m_EndAbCoro = null;
            EndTrapAb();
        }

        //动画事件：若该行为属于本技能则执行
        public bool FindAndExecute(BasicAbAction theAct)
        {
            // Returns false without acting when the action belongs to a different ability.
            if (!TrapActions.Contains(theAct))
            {
                return false;
            }
            theAct.ReadyToExeAction();
            return true;
        }

        public bool FindAndFailAction(BasicAbAction theAct)
        {
            if (!TrapActions.Contains(theAct))
            {
                return false;
            }
            theAct.FailureAction();
            return true;
        }
    }
}
