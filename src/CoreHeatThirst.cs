/*
 * Extends CoreTriDissHeat with a setting for how electric power values change; initialization only
 * calls the base.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreHeatThirst : CoreTriDissHeat
{
    [Header("HeatThirst")]
    [Tooltip("电力数值变更方式")]
    public AbActChangeElecV.TypeOfDeltaV DeltaElecType;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();

    }
}
