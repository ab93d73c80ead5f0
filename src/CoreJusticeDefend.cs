/*
 * Extends CoreTriLaunchSinglePro with settings for how power changes and the share spent per
 * trigger; initialization only calls the base.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreJusticeDefend : CoreTriLaunchSinglePro
{
    [Header("正当防卫")]
    [Tooltip("电力数值变更方式")]
    public AbActChangeElecV.TypeOfDeltaV DeltaElecType;
    [Tooltip("触发时消耗的电力比例")]
    public float ElecCostRate;
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }


}
