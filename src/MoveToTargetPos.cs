/*
 * Action that, each tick, asks the parent BehavAvatar to move to TargetPos, turning toward it when
 * FaceTargetPos is set, and turns the BtTaskResult into a TaskStatus. The base BehavAvatar always
 * reports Running, so this task does not finish on its own.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Unity")]
//该节点为使avatar移动到某个目标坐标的节点
public class MoveToTargetPos : Action
{
    #region 行为依赖相关引用
    BehavAvatar theBehavAvatar;
    #endregion

    //AvatarMove的目标坐标
    public SharedVector3 TargetPos;
    //情况切换的过程中是否需要继续追踪目标坐标
    public bool FaceTargetPos;

    public override void OnAwake()
    {
        theBehavAvatar = gameObject.GetComponentInParent<BehavAvatar>();
    }

    public override TaskStatus OnUpdate()
    {
        BehavAvatar.BtTaskResult checkRes = theBehavAvatar.MoveToTargetPos(TargetPos.Value, FaceTargetPos);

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
