/*
 * Core holding settings for a chance-triggered damage buff: the buff, its value and duration,
 * trigger chance, cooldown and passive prefab; initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CorePWUp : BasicCore
{
    [Header("核心相关")]
    [Tooltip("伤害buff")]
    public Buff DmgBuff;
    [Tooltip("buff作用效果值")]
    public float BuffEffectValue;
    [Tooltip("buff持续时间")]
    public float BuffEffectTime;
    [Tooltip("触发概率")]
    public float TriggerChance;
    [Tooltip("触发CD")]
    public float TriggerCD;
    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPre;
    protected BasicPassiveAbility m_SkillPAb;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }


}
