/*
 * Core holding settings for a stacking damage buff (per-stack value, stack cap, duration), plus
 * the trigger chance, cooldown and passive prefab; initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreKiller : BasicCore
{
    [Header("Buff相关")]
    [Tooltip("伤害buff")]
    public Buff DmgBuff; 
    [Tooltip("每层伤害叠加量")]
    public float EffectValue;
    [Tooltip("最大叠加数量")]
    public int MaxCount;
    [Tooltip("技能生效时长")]
    public float EffectTime;
    [Header("技能相关")]
    [Tooltip("技能触发概率")]
    public float TriggerChance;
    [Tooltip("技能CD")]
    public float CDTime;
    [Header("预组件相关")]
    [Tooltip("被动预组件")]
    public BasicPassiveAbility KillerPre;
    protected BasicPassiveAbility m_Killer;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}
