/*
 * Spawns plundered-shield gizmos that carry the owner's transform and a fixed heal value, and
 * marks the action as directly causing an owner-gets-heal trigger.
 */
using UnityEngine;

public class AbActPlunderShieldGiz : AbActSpawnGizmos
{
    [Header("生成掠夺的装甲片相关")]
    [Tooltip("固定治疗值")]
    public int FixedHealV = 5;
    public BasicAvatar.TypeOfDmgOrHeal HealType;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();

        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnOwnerGetHeal;
    }

    protected override void InitSpawnedGizmos(BasicGizmos giz)
    {
        giz.GetComponent<GizPlunderedShield>().InitPlunderedGiz(MyAvaOwner.transform, FixedHealV);
    }
}
