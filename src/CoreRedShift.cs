/*
 * Core holding settings for a triggered passive: chance, cooldown, duration, the passive prefab,
 * and three buff prefabs with their values (self-damage with an amount and interval, attack speed,
 * move speed). Initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreRedShift : BasicCore
{
    [Header("核心相关")]
    [Tooltip("技能触发概率")]
    public float TriggerChance;
    [Tooltip("技能触发CD")]
    public float TriggerCD;
    [Tooltip("技能作用时间")]
    public float ContinueWorkTime;
    [Tooltip("被动技能预组件")]
    public BasicPassiveAbility PassivePAbPre;
    protected BasicPassiveAbility m_PassivePAb;
    [Tooltip("自损buff预制体")]
    public Buff SelfDmgBuffPre;
    [Tooltip("损伤作用值")]
    public float DmgValue;
    [Tooltip("损伤间隔")]
    public float DamageBreak;
    [Tooltip("攻速buff预制体")]
    public Buff AtkSpdBuffPre;
    [Tooltip("攻速增加量")]
    public float AtkEffectValue;
    [Tooltip("移速buff")]
    public Buff SpdBuffPre;
    [Tooltip("移速增加量")]
    public float SpdEffectValue;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();

    }


}
