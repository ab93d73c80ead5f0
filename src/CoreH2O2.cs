/*
 * Core holding Inspector settings for a chance-triggered paralysis buff: the buff, its duration,
 * trigger chance, cooldown and passive prefab; initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreH2O2 : BasicCore
{
    [Tooltip("麻痹buff")]
    [Header("核心相关")]
    public Buff ShockBuff;//麻痹buff
    [Tooltip("麻痹buff持续时间")]
    public float BuffEffectTime;//麻痹buff持续时间
    [Tooltip("触发几率")]
    public float TriggerChance;
    [Tooltip("触发cd")]
    public float TriggerCD;
    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility SkillPAb;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}
