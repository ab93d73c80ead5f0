using UnityEngine;

using Pathfinding;
using Pathfinding.RVO;
using PathologicalGames;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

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
