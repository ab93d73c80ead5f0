/*
 * Drives a standalone boss health display with shield and structure bars, trailing effect bars and
 * a hit-down bar. ActiveSelf binds a boss, shows the object and fills every bar from the boss's
 * current values, so it must come before the update calls. The update methods take rates already
 * divided by the maxima: main bars jump at once, while effect bars are reset to full opacity and
 * then tweened toward the new rate and faded to 0.4 over HpBarFallEffectTime with DOTween.
 * m_BreakThisTime lets the shield-break object be activated once per emptying, rearmed when the
 * shield rate rises above zero.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using PathologicalGames;
public class BossIndieHPBar : BasicBattleInfoUI
{
    [HideInInspector]public BasicBoss RelativeBoss;
    [Header("基础相关")]
    [Tooltip("")]public RectTransform HPBarParent;
    [Tooltip("装甲值条")]public UnityEngine.UI.Image ShieldBar;
    [Tooltip("结构值条")]public UnityEngine.UI.Image StructBar;
    protected int MaxShieldV;
    protected int MaxStructV;
    protected float ShieldVRate;
    protected float StructVRate;
    protected float BarTotalLength;
    [Tooltip("装甲值下降表现条")]public UnityEngine.UI.Image ShieldEffectBar;
    [Tooltip("结构值下降表现条")]public UnityEngine.UI.Image StructEffectBar;
    [Tooltip("血条下降表现时间")]public float HpBarFallEffectTime=1.2f;
    [Tooltip("Boss击倒值条")]public UnityEngine.UI.Image BossHitDownBar;
    [Tooltip("")]public GameObject ShieldBreak;
    protected bool m_BreakThisTime;

    public void ActiveSelf(BasicBoss boss)
    {
        RelativeBoss = boss;
        this.gameObject.SetActive(true);
        InitAllBarValue();
    }
    public void InactiveSelf()
    {
        this.gameObject.SetActive(false);
    }
    protected virtual void InitAllBarValue()
    {
        MaxShieldV = RelativeBoss.MaxShieldValue;
        MaxStructV = RelativeBoss.MaxStructValue;
        // Each maximum's share of the combined total, e.g. shield 300 and structure 700 give 0.3
        // and 0.7.
        ShieldVRate = (float)MaxShieldV/(float)(MaxShieldV + MaxStructV);
        StructVRate = (float)MaxStructV / (float)(MaxShieldV + MaxStructV);
        if (StructEffectBar)
        {
            // Effect bars are faded to 0.4 by earlier updates, so opacity is restored before
            // refilling.
            StructEffectBar.color = new Color(1, 1, 1, 1);
        }
        if (ShieldEffectBar)
        {
            ShieldEffectBar.color = new Color(1, 1, 1, 1);
        }
        // A zero maximum shows an empty bar instead of dividing by zero; otherwise e.g. 150 of 300
        // gives 0.5.
        ShieldBar.fillAmount = MaxShieldV == 0 ? 0 : (float)RelativeBoss.ShieldValue / (float)MaxShieldV;
        StructBar.fillAmount = MaxStructV == 0 ? 0 : (float)RelativeBoss.StructValue / (float)MaxStructV;
        if (StructEffectBar)
            StructEffectBar.fillAmount = StructBar.fillAmount;
        if (ShieldEffectBar)
            ShieldEffectBar.fillAmount = ShieldBar.fillAmount;
        // Current hit-down value over its maximum, e.g. 20 of 80 gives 0.25.
        BossHitDownBar.fillAmount = (float)RelativeBoss.CurHitDownV / RelativeBoss.HitDownMaxValue;
    }
    public void UpdateShieldBar(float targetRate)
    {
        ShieldBar.fillAmount = targetRate;
        if (ShieldEffectBar)
        {
            ShieldEffectBar.color = new Color(1, 1, 1, 1);
            ShieldEffectBar.DOFillAmount(targetRate, HpBarFallEffectTime);
            ShieldEffectBar.DOFade(0.4f, HpBarFallEffectTime);
            // Only reached when ShieldEffectBar is assigned, so without it the break object is
            // never shown.
            if (!m_BreakThisTime&&targetRate==0)
            {
                m_BreakThisTime = true;
                ShieldBreak.gameObject.SetActive(true);
            }
        }
        // Any nonzero shield rearms the break trigger for the next time it reaches zero.
        if (targetRate != 0)
            m_BreakThisTime = false;
    }
    public void UpdateStructBar(float targetRate)
    {
        StructBar.fillAmount = targetRate;
        if (StructEffectBar)
        {
            StructEffectBar.color = new Color(1, 1, 1, 1);
            StructEffectBar.DOFillAmount(targetRate, HpBarFallEffectTime);
            StructEffectBar.DOFade(0.4f, HpBarFallEffectTime);
        }
    }

    /// <summary>
    /// Tweened version over the given time; UpdateHitDownBar below sets the fill at once.
    /// </summary>
    public void UpdateHiDownBar(float targetRate,float time)
    {
        BossHitDownBar.DOFillAmount(targetRate, time);
    }
    public void UpdateHitDownBar(float targetRate)
    {
        BossHitDownBar.fillAmount=targetRate;
    }
}
