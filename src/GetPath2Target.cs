/*
 * Action that stores in FindPathToTarget whether the parent avatar's NavMeshAgent can calculate a
 * path to TargetPos, and always succeeds. The avatar is cast to BehavPhantom, so it must be one.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("任务操作")]
[TaskDescription("尝试获取一条前往某个特定目标点的路径")]
public class GetPath2Target : Action
{
    public SharedVector3 TargetPos;
    public SharedBool FindPathToTarget;

    BehavPhantom phatom;
    NavMeshPath testPath;

    public override void OnAwake()
    {
        base.OnAwake();
        phatom = gameObject.GetComponentInParent<BehavAvatar>() as BehavPhantom;
    }

    public override TaskStatus OnUpdate()
    {
        testPath = new NavMeshPath();
        FindPathToTarget.Value = phatom.MyAgent.CalculatePath(TargetPos.Value, testPath);
        testPath = null;
        return TaskStatus.Success;
    }
}
