/*
 * Core that gives the owning player a constant speed buff while installed and also holds settings
 * for a triggered passive and a damaged-state invincibility and speed boost. SpecialInitAction
 * spawns the buff from SpdBuffPre with SpdUpInNormal and adds it, and SpecialUnloadAction ends it
 * naturally and drops the reference.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreMessager : BasicCore
{
    [Header("被动相关")]
    [Tooltip("被动技能预组件")]
    public BasicPassiveAbility PassivePre;
    [Tooltip("被动触发概率")]
    public float TriggerChance;
    [Tooltip("被动CD")]
    public float TriggerCD;
    [Tooltip("被动持续时长")]
    public float ContinueWorkTime;
    [Header("移速buff相关")]
    [Tooltip("移速buff预制体")]
    public GameObject SpdBuffPre;
    [Tooltip("常规状态速度加成值")]
    public float SpdUpInNormal;

    protected Buff m_NormalSpdBuff;
    protected BasicPassiveAbility m_PassiveAb;

    [Header("受伤状态被动相关")]
    [Tooltip("状态技能持续时间")]
    public float EffectTime;
   [Tooltip("无敌状态buff预组件")]
    public GameObject InviBuffPre;
    [Tooltip("移速提升预制体")]
    public GameObject DmgedSpdBuff;
    [Tooltip("移速提升作用量")]
    public float DmgedSpdBuffValue;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
                    // Runs after the base init, and RelativePlayer must already be set.
                    m_NormalSpdBuff = RelativePlayer.SpawnAndAssignBuff<Player>(SpdBuffPre,RelativePlayer,SpdUpInNormal);
            RelativePlayer.CheckBuffAndAdd(m_NormalSpdBuff);
    }

    public override void SpecialUnloadAction()
    {
        base.SpecialUnloadAction();
            // Removes the stored instance, so the init must have run before unload.
            RelativePlayer.RemoveBuffByIns(m_NormalSpdBuff,Buff.TypeOfEnding.NaturalEnding);
            m_NormalSpdBuff = null;
    }
}
