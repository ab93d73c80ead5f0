/*
 * Core holding settings for a damage-reduction buff: its value and duration, trigger cooldown and
 * chance, and the passive prefab; initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreSkilledShield : BasicCore
{
    [Header("核心相关")]
    [Tooltip("减伤Buff")]
    public Buff DmgVoidBuff;
    [Tooltip("减伤Buff持续时长")]
    public float DmgVoidEffectTime;
    [Tooltip("减伤效果值")]
    public float DmgVoidValue;
    [Tooltip("技能CD")]
    public float TriggerCD;
    [Tooltip("技能概率")]
    public float TriggerChance;
    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility m_SkillPAb;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }


}
