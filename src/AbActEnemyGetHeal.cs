/*
 * Heals the owning enemy by a share of its maximum shield, its maximum structure, or both
 * combined. With IsTriggerByAnim off, execution heals at once and ends the ability. With it on,
 * HealFun must be called from outside, and the ability must then be ended through OnEndFun. A heal
 * sound may play after the heal.
 */
using UnityEngine;

public class AbActEnemyGetHeal : BasicAbAction
{
    [Header("治疗技能相关")]
    [Tooltip("治疗类型(需要选定对装甲值或结构值)")]
    public BasicAvatar.TypeOfDmgOrHeal HealType;
    [Tooltip("结构值治疗百分比")]
    public float StructHealRate;
    [Tooltip("装甲值治疗百分比")]
    public float ShieldHealRate;
    [Tooltip("总治疗百分比")]
    public float TotalHealRate;
    protected int m_actualStructV = 0;
    protected int m_actualShieldV = 0;
    protected int m_totalHealV = 0;

    [Tooltip("技能是否延迟生效")]
    public bool WillHealDely = false;
    [Tooltip("")]
    public float DelyTime;

    [Tooltip("治疗特效pre")]
    public GameObject HealEffectPre;

    [Tooltip("治疗是否由动画触发")]
    public bool IsTriggerByAnim = false;

    [Tooltip("治疗音效")]
    public GameObject HealSFXPre;

    protected int m_MarkIndex = 0;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        // Marks this action as one that causes the OnOwnerGetHeal trigger.
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnOwnerGetHeal;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (!IsTriggerByAnim)
        {
            HealFun();
        }
    }

    public void HealFun()
    {
        // All three amounts are rounded up. For example, a max structure of 150 at rate 0.05 gives
        // 7.5, which rounds up to 8.
        m_actualStructV = Mathf.CeilToInt(MyEnemy.MaxStructValue * StructHealRate);
        m_actualShieldV = Mathf.CeilToInt(MyEnemy.MaxShieldValue * ShieldHealRate);
        // The total rate applies to the sum of both maxima. For example, a shield of 100 plus a
        // structure of 150 at rate 0.2 gives 50.
        m_totalHealV = Mathf.CeilToInt((MyEnemy.MaxShieldValue + MyEnemy.MaxStructValue) * TotalHealRate);
        // Any HealType other than these three values heals nothing.
        switch (HealType)
        {
            case (BasicAvatar.TypeOfDmgOrHeal.OnlyShield):
                MyEnemy.BeHealed(MyEnemy, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, m_actualShieldV);
                break;

            case (BasicAvatar.TypeOfDmgOrHeal.OnlyStruct):
                MyEnemy.BeHealed(MyEnemy, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, m_actualStructV);
                break;

            case (BasicAvatar.TypeOfDmgOrHeal.Normal):
                MyEnemy.BeHealed(MyEnemy, BasicAvatar.TypeOfDmgOrHeal.Normal, m_totalHealV);
                break;
        }

        // On the animation path the ability is not ended here, so the caller must call OnEndFun
        // itself.
        if (!IsTriggerByAnim)
        {
            OnEndFun();
        }
        if (HealSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(HealSFXPre, MyEnemy.transform.position);
        }
    }

    public void OnEndFun()
    {
        RelativeEnemyAb.EndAbility();
    }
}
