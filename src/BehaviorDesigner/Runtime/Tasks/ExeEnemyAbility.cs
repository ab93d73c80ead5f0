/*
 * Runs one enemy ability, chosen by AbilityIndex, as a behaviour-tree task. OnStart checks that
 * the ability is Ready, binds it to this task and asks it to execute. The ability's end or suspend
 * callback then sets the result, which OnUpdate returns each tick.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// 执行敌人的某个技能，技能结束时成功，被挂起或条件不满足时失败
    /// </summary>
    [TaskCategory("BehavAvatar/Enemy")]
    [TaskDescription("执行敌人技能列表中的指定技能")]
    public class ExeEnemyAbility : BtActBehavAvaAction
    {
        [Tooltip("技能在敌人技能列表中的序号")]
        public int AbilityIndex;
        protected EnemyAbility.BasicEnemyAbility m_Ability;

        public override void OnStart()
        {
            base.OnStart();
            m_Ability = MyEnemy && AbilityIndex >= 0 && AbilityIndex < MyEnemy.MyAbilityList.Count ? MyEnemy.MyAbilityList[AbilityIndex] : null;
            // A missing ability fails at once, as does one whose state is anything but Ready, for
            // example one that is already running.
            if (m_Ability == null || m_Ability.EnemyAbState != EnemyAbility.BasicEnemyAbility.StateOfEnAb.Ready)
            {
                AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
                return;
            }
            // The task is bound before execution starts, so callbacks fired inside
            // ReadyToExeAbility update this task's result.
            m_Ability.MyBtTask = this;
            AvaTaskResult = BehavAvatar.BtTaskResult.Running;
            m_Ability.ReadyToExeAbility();
            // A failed execution condition counts as failure only if no callback has already
            // decided the result.
            if (!m_Ability.IfPassExeCondt && AvaTaskResult == BehavAvatar.BtTaskResult.Running)
            {
                AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
            }
        }

        public override TaskStatus OnUpdate()
        {
            return ReturnTaskResult();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // On end, the ability is unlinked only if this task still owns it.
            if (m_Ability != null && m_Ability.MyBtTask == this)
            {
                m_Ability.MyBtTask = null;
            }
        }

        public void OnAbilityEnd()
        {
            AvaTaskResult = BehavAvatar.BtTaskResult.Success;
        }

        public void OnAbilitySuspended()
        {
            AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
        }
    }
}
