/*
 * Relays shock-wave and get-ready animation events to the enemy given to Init, cast to ASU_Trap.
 */
using UnityEngine;

public class ASU_Trap_AnimEvent : EnemyAnimEvent
{
    protected ASU_Trap RelTrap;

    public override void Init(Enemy e)
    {
        base.Init(e);
        RelTrap = e as ASU_Trap;
    }


    public void ExecuteShockWave()
    {
        RelTrap.EmitShockWave();
    }

    public void GetReady()
    {
        RelTrap.GetReady();
    }

}
