/*
 * Kills one randomly chosen drone of the ability's player owner, stopping its behaviours before
 * calling Death; nothing happens when there is no owner or it has no drones.
 */
using UnityEngine;

/// <summary>
/// 回收无人机，随机选择玩家的一个无人机，停止其行为并使其死亡
/// </summary>
public class AbActRecycleAM : BasicAbAction
{
    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnRecycleAM;
    }


    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (RelativePAb.MyPlayerOwner &&
            RelativePAb.MyPlayerOwner.MyAutomataList.Count != 0) // 不处理延缓回收无人机，直接抢线或抢作用时使用
        {
            int i = Random.Range(1, RelativePAb.MyPlayerOwner.MyAutomataList.Count + 1); //返回num=1~num的随机整数
            i--; // 返回num=0~num-1的随机整数
            // Behaviours are suspended first so the drone stops acting before Death runs.
            RelativePAb.MyPlayerOwner.MyAutomataList[i].SuspendAllBehaviour();
            RelativePAb.MyPlayerOwner.MyAutomataList[i].Death();
        }
    }
}
