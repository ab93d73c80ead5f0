/*
 * Action that turns the owning BehavAvatar's weapon toward its current target on each tick,
 * returning Success once the aim ray hits the target and Running until then; it fails only when no
 * BehavAvatar was found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Unity/自定义")]
//该节点旋转武器使其指向敌人
public class RotateAndAttackTarget : Action
{
    #region 行为依赖相关引用
    BehavAvatar enemyInsBase;
    #endregion

    public override void OnAwake()
    {
        enemyInsBase = Owner.GetComponentInParent<BehavAvatar>();
    }

    public override TaskStatus OnUpdate()
    {
        if (enemyInsBase)
        {
            bool checkRes = enemyInsBase.RotateWeaponToTarget() == BehavAvatar.BtTaskResult.Success;

            TaskStatus stateRes = checkRes ? TaskStatus.Success : TaskStatus.Running;

            return stateRes;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
