/*
 * Readies this rock enemy, then registers it with its RobGorilla boss and stores that boss as
 * ReferedBoss in MyBT.
 */
using UnityEngine;
using DG.Tweening;

public class RobGorillaMRock : Enemy
{
    public override void ActiveAndGetReady()
    {
        base.ActiveAndGetReady();

        // RelatedBoss must be a RobGorilla, because the next line calls into the cast result.
        RobGorilla gorrila = RelatedBoss as RobGorilla;

        gorrila.OnGetNewReadyMRock(this);
        MyBT.SetVariableValue("ReferedBoss", gorrila);
    }
}
