/*
 * Conditional that succeeds when the owning BehavAvatar, found once from the tree's owner upward,
 * reports through CheckIfCanAtkTarget that it can attack its current target; otherwise, or without
 * an avatar, it fails.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Unity")]
public class CheckIfCanAttackTarget : Conditional
{
    #region 行为依赖的相关引用
    //引入Enemy基类，以便使用其方法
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
            //通过引用执行attack状态下攻击状态的判定方法
            bool checkRes = enemyInsBase.CheckIfCanAtkTarget();

            TaskStatus stateRes = checkRes ? TaskStatus.Success : TaskStatus.Failure;

            return stateRes;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
