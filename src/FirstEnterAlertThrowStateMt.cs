/*
 * Action that adds one to the FEnemy's CurStateFinishCount on the first run after
 * FirstEnterAlertThrowState is set, then clears the flag so later ticks change nothing; it always
 * returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("FEnemy")]
[TaskDescription("当FEnemy首次进入AlertThrow时，需要将每一次ThrowState增加一次")]
public class FirstEnterAlertThrowStateMt : Action
{
    FEnemy fEnemyIns;

    public override void OnAwake()
    {
        fEnemyIns = gameObject.GetComponentInParent<FEnemy>();
    }

    public override TaskStatus OnUpdate()
    {
        if (fEnemyIns.FirstEnterAlertThrowState == true)
        {
            fEnemyIns.CurStateFinishCount++;
            fEnemyIns.FirstEnterAlertThrowState = false;
        }
        return TaskStatus.Success;
    }
}
