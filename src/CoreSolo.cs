/*
 * Core holding settings for three buffs (weapon heat gain, overheat duration, damage), each with
 * an effect value, plus cooldown, trigger chance and an LTWPropertyPAb skill prefab.
 * Initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreSolo : BasicCore
{
    [Header("核心相关")]
    [Tooltip("武器发热提升Buff")]
    public Buff HeatIncrBuff;
    [Tooltip("发热提升效果值")]
    public float HeatIncrEffectValue;
    [Tooltip("武器过热时长buff")]
    public Buff OverHeatTimeBuff;
    [Tooltip("武器过热时长效果值")]
    public float OverHeatTimeEffectValue;
    [Tooltip("伤害Buff")]
    public Buff DmgBuff;
    [Tooltip("伤害buff效果值")]
    public float DmgEffectValue;
    [Tooltip("技能CD")]
    public float TriggerCD;
    [Tooltip("技能触发概率")]
    public float TriggerChance;
    [Tooltip("技能预制体")]
    public LTWPropertyPAb SkillPAbPre;
    protected LTWPropertyPAb m_SkillPAb;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }


}
