/*
 * Conditional that succeeds while the owning BehavAvatar holds a current target according to
 * CheckIfFindMyTarget, and fails when there is none or when no BehavAvatar was found above the
 * tree's owner on awake.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Unity")]
[TaskDescription("检测自身是否有被搜索到的目标对象")]
public class CheckIfFindTarget : Conditional
{
    #region 行为依赖的相关引用
    //引入Enemy基类，以便使用其方法
    BehavAvatar behavAvaIns;
    #endregion
    public override void OnAwake()
    {
        behavAvaIns = Owner.GetComponentInParent<BehavAvatar>();
    }

    public override TaskStatus OnUpdate()
    {
        if (behavAvaIns)
        {
            bool checkRes = behavAvaIns.CheckIfFindMyTarget() == BehavAvatar.BtTaskResult.Success;

            if (checkRes == true)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
