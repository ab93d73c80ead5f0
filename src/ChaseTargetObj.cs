/*
 * Behavior Designer task that, each tick, makes the parent BehavAvatar turn toward and path to
 * TargetObj's current position and turns its BtTaskResult into a TaskStatus; with the base
 * BehavAvatar it stays Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Unity")]
//追踪目标物体
public class ChaseTargetObj : Conditional
{
    #region 行为依赖相关引用
    BehavAvatar theBehavAvatar;
    #endregion

    //目标物体
    public SharedGameObject TargetObj;

    public override void OnAwake()
    {
        // Resolved once on awake, on this object or its parents.
        theBehavAvatar = gameObject.GetComponentInParent<BehavAvatar>();
    }

    public override TaskStatus OnUpdate()
    {
        BehavAvatar.BtTaskResult checkRes = theBehavAvatar.ChaseTargetObj(TargetObj.Value);

        switch (checkRes)
        {
            case BehavAvatar.BtTaskResult.Running:
                return TaskStatus.Running;
            case BehavAvatar.BtTaskResult.Success:
                return TaskStatus.Success;
            default:
                return TaskStatus.Failure;
        }
    }
}
