/*
 * Runs a global, toggle-style passive that works while every configured condition passes. Each
 * update re-checks all conditions. When they pass, the work runs once, or every frame if
 * m_CanRepeat is set. When they stop passing, the work is undone and the toggled flag is cleared,
 * so the next pass can fire again.
 */
using System.Collections.Generic;
using System.Linq;
using AbActCondt;
using PathologicalGames;
using UnityEngine;


public class CustomConditionPositiveToggleWorkPassiveAbility : BasicPassiveAbility
{
    [SerializeField]
    private List<AbActCondition> m_TriggerConditions = new List<AbActCondition>();
    
    [SerializeField]
    private bool m_CanRepeat;
    
    public override void CheckConditionOfWork()
    {
        // Every condition is evaluated before the results are combined, so each refreshes its own
        // IfPassCond. An empty list makes All() true, so the passive then works unconditionally.
        m_TriggerConditions.ForEach(n=>n.CheckCondition());
        ConditionOfWork = m_TriggerConditions.All(n => n.IfPassCond);
    }
    
    protected override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        PassiveTotalType = TotalTypeOfPassive.TriggerType;
        TriggerArea = AreaOfTrigger.GlobalTrigger;
        WorkStyleType = TypeOfWorkStyle.PositiveToggleWork;
    }
    
    protected override void FuncOnUpdate()
    {
        base.FuncOnUpdate();
        CheckConditionOfWork();
        if (!ConditionOfWork)
        {
            if (IfHasToggledWork)
            {
                // Undoing happens only after an actual toggle, so failing frames with nothing
                // applied make no failure call.
                FailurePAb();
                IfHasToggledWork = false;
            }
            return;
        }
        
        //已切换 && 不可重复
        if (IfHasToggledWork && !m_CanRepeat)
        {
            // Already toggled and not repeatable, so the current effect is kept without being
            // applied again.
            return;
        }
        
        PAbActualWork();
    }
    
    public override void PAbActualWork()
    {
        base.PAbActualWork();
        IfHasToggledWork = true;
    }
}
