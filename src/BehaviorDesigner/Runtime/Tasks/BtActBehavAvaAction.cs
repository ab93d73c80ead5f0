/*
 * Base for behaviour-tree tasks that drive a BehavAvatar. OnAwake finds the avatar up the
 * hierarchy and keeps typed views of it, and OnStart resets the result to None. Subclasses then
 * write AvaTaskResult from ability callbacks, and ReturnTaskResult maps that result to a task
 * status.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// BehavAvatar的BT行为基类：取得所属Ava，并把Ava返回的结果转为任务状态
    /// </summary>
    public class BtActBehavAvaAction : Action
    {
        protected BehavAvatar MyBehavAva;
        protected Enemy MyEnemy;
        protected Automata MyAutomata;
        protected BehaviorTree MyBT;
        protected BehavAvatar.BtTaskResult AvaTaskResult;

        //任务冷却
        protected bool IsInCD;
        protected float CDTime;
        protected float m_LastFinishTime;

        public override void OnAwake()
        {
            base.OnAwake();
            MyBT = Owner;
            MyBehavAva = gameObject.GetComponentInParent<BehavAvatar>();
            // These casts leave MyEnemy or MyAutomata null when the avatar is not of that type, so
            // subclasses test them before use.
            MyEnemy = MyBehavAva as Enemy;
            MyAutomata = MyBehavAva as Automata;
        }

        public override void OnStart()
        {
            base.OnStart();
            AvaTaskResult = BehavAvatar.BtTaskResult.None;
        }

        protected TaskStatus ReturnTaskResult()
        {
            switch (AvaTaskResult)
            {
                case BehavAvatar.BtTaskResult.Success:
                    return TaskStatus.Success;
                case BehavAvatar.BtTaskResult.Failure:
                    return TaskStatus.Failure;
                // None and Running both map to Running, so a task whose result was never set keeps
                // the tree waiting.
                default:
                    return TaskStatus.Running;
            }
        }
    }
}
