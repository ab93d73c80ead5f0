/*
 * Action that makes the parent FEnemy throw a single flame tentacle toward its target on each tick
 * and succeeds, or fails when no FEnemy was found. While IsFirstEnterFire is true, it restyles the
 * barrel first.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("FEnemy")]
public class ThrowFlameTentacleStateMt : Action
{
    FEnemy fEnemyIns;

    public override void OnAwake()
    {
        fEnemyIns = gameObject.GetComponentInParent<FEnemy>();
    }

    public override TaskStatus OnUpdate()
    {
        //如果成功获取FEnemy实例
        if (fEnemyIns)
        {
            if (fEnemyIns.IsFirstEnterFire == true)
            {
                //首先更换状态数据
                Color tempColor = new Color(1.281989f, 0.6026353f, 1.599622f, 1f);
                fEnemyIns.SetBarrelObjStyle(false, Color.magenta, 0.5f, 1f,0.5f , tempColor, tempColor, tempColor);
            }
            //调用FEnemy朝目标发射子弹的函数
            fEnemyIns.ThrowFirSingleFlameTentacleToTarget();

            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
