/*
 * Calls BattleInfoShowMng.SOEnemyPosTip on execution and SOffEnemyPosTip on failure, each after
 * the base handler.
 */
using UnityEngine;

public class AbActTriggerEnemyPosTip : BasicAbAction
{
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        BattleInfoShowMng.SOEnemyPosTip();   
    }

    public override void FailureAction()
    {
        base.FailureAction();

        BattleInfoShowMng.SOffEnemyPosTip();
    }
}
