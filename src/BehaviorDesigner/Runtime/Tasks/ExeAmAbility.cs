/*
 * Runs one Automata ability, chosen by AbilityIndex, as a behaviour-tree task. OnStart binds the
 * ability to this task and asks it to execute. The ability reports back through OnAbilityEnd or
 * OnAbilitySuspended, and OnUpdate returns the resulting status on each tick.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// 执行自动机的某个技能，技能结束时成功，被挂起或条件不满足时失败
    /// </summary>
    [TaskCategory("BehavAvatar/Automata")]
    [TaskDescription("执行自动机技能列表中的指定技能")]
    public class ExeAmAbility : BtActBehavAvaAction
    {
        [Tooltip("技能在自动机技能列表中的序号")]
        public int AbilityIndex;
        protected AutomataAbility.BasicAmAbility m_Ability;

        public override void OnStart()
        {
            base.OnStart();
            // An index outside 0..Count-1, or an avatar that is not an Automata, gives null and
            // fails at once. For example, index 3 with three abilities fails.
            m_Ability = MyAutomata && AbilityIndex >= 0 && AbilityIndex < MyAutomata.MyAbilityList.Count ? MyAutomata.MyAbilityList[AbilityIndex] : null;
            if (m_Ability == null)
            {
                AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
                return;
            }
            // The link is set before ReadyToExeAbility, so a callback fired during that call
            // already reaches this task.
            m_Ability.MyBtTask = this;
            AvaTaskResult = BehavAvatar.BtTaskResult.Running;
            m_Ability.ReadyToExeAbility();
            // The Running check keeps a Success or Failure that a callback set during
            // ReadyToExeAbility from being overwritten.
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
            // The link is cleared only while it still points here, so another task that has since
            // claimed the ability keeps it.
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
