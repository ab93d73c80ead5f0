/*
 * Routes player, enemy and automata step-ons into CommonFuncWhenStepOn, which readies the first
 * trap ability; subclasses override that one method to change all three.
 */
using UnityEngine;

public class StepOnHammer : StepOnTrap
{
    protected virtual void CommonFuncWhenStepOn()
    {
        TrapAbilitiesList[0].ReadyToExeTrapAb();
    }
    
    protected override void WhenPlayerStepOn()
    {
        CommonFuncWhenStepOn();
    }

    protected override void WhenEnemyStepOn()
    {
        CommonFuncWhenStepOn();
    }

    protected override void WhenAutomataStepOn()
    {
        CommonFuncWhenStepOn();
    }
    

    
}
