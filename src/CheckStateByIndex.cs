/*
 * Action that, on each tick, first switches the owning BehavAvatar's special state to StateIndex
 * and then succeeds only if CheckSpecificStateByIndex confirms that state. The base BehavAvatar
 * versions do nothing and return false, so the task fails unless a subclass overrides them.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskDescription("该节点随时更改SepcState标签状态使其匹配传入的状态ID，同时判定具体的6种状态(特殊状态章节)")]
public class CheckStateByIndex : BehaviorDesigner.Runtime.Tasks.Action
{
    #region 行为依赖相关引用
    BehavAvatar enemyInsBase;
    #endregion

    public int StateIndex;

    public override void OnAwake()
    {
        enemyInsBase = Owner.GetComponentInParent<BehavAvatar>();
    }

    public override TaskStatus OnUpdate()
    {
        if (enemyInsBase)
        {
            //将SpecState的值变为设置好的值
            enemyInsBase.ChangeCurSpecStateByIndex(StateIndex);
            bool checkRes = enemyInsBase.CheckSpecificStateByIndex(StateIndex);

            TaskStatus stateRes = checkRes ? TaskStatus.Success : TaskStatus.Failure;

            return stateRes;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
