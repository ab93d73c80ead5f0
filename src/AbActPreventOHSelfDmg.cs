/*
 * Registers RelativePAb through AddNewElementToPreventOHDmg on execution and removes it again with
 * RemoveElementOfPreventOHDmg on failure.
 */
using UnityEngine;

public class AbActPreventOHSelfDmg : BasicAbAction
{
    protected override void ExecuteAction()
    {
        MyPlayer.AddNewElementToPreventOHDmg(RelativePAb);
    }

    public override void FailureAction()
    {
        MyPlayer.RemoveElementOfPreventOHDmg(RelativePAb);
    }
}
