/*
 * Wraps an AbActSummonAm. Each run triggers it and remembers the drone it produced, and when this
 * action fails every remembered drone is killed and the list emptied.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 召唤无人机，并在行为失效时回收本能力召唤的无人机
/// </summary>
public class AbActCallAMAndRecycle : BasicAbAction
{
    [Tooltip("附带的召唤无人机行为")]
    public AbActSummonAm SummonAMAction;
    protected List<Automata> SpawnedAmList = new List<Automata>();


    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnSummonAM;
    }


    public override void TotalInitAbAction(BasicAbility ab)
    {
        base.TotalInitAbAction(ab);
        // The nested action is initialised with RelativePAb rather than with the ability passed
        // in.
        SummonAMAction.TotalInitAbAction(RelativePAb);
    }


    protected override bool CheckSpecificExtraCond()
    {
        if (MyPlayer && SummonAMAction)
        {
            return true;
        }

        return false;
    }


    protected override void ExecuteAction()
    {
        SummonAMAction.ReadyToExeAction();
        // Only the drone held in SpawnedAMThisTime right after the call is recorded; a failed
        // spawn leaves nothing to add.
        if (SummonAMAction.SpawnedAMThisTime)
        {
            SpawnedAmList.Add(SummonAMAction.SpawnedAMThisTime);
        }
    }


    public override void FailureAction() // 须保证该行为只能是发焊枪时使用，不能影响召唤无人机的其他用途
    {
        RecycleAllSummonedAm();
    }


    /// <summary>
    /// 回收该能力创造的无人机
    /// </summary>
    protected void RecycleAllSummonedAm()
    {
        if (SpawnedAmList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < SpawnedAmList.Count; i++)
        {
            SpawnedAmList[i].Death();
        }


        SpawnedAmList.Clear();
    }
}
