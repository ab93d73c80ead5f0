/*
 * A pooled health bar for an ordinary enemy, showing shield and structure with trailing effect
 * bars, a one-shot shield-break effect and optional debug text. On spawn it resets the break flag
 * and scale and restores full alpha on the FadGroup images; on despawn it stops their fade
 * animations. InitBehavAvaHPBar links bar and enemy and writes the debug text, while InitAllBar
 * fills the bars from the avatar's current values and then applies the global display mode.
 * UpdateShieldBar sets the main bar at once, tweens the effect bar, fires the break effect once
 * per emptying and then calls TotalUpdateHPBar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using PathologicalGames;
public class EnemyHPBar : BehavAvaHPBar{

    [Tooltip("碎甲触发特效")]public GameObject ShieldBreakEffect;
    [Tooltip("测试用部分，详细信息显示文本组件")]public Text Lab_Hp;
    protected bool m_ActiveBreakEffectThisTime;
    public override void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        base.OnSpawned(pool);
        m_ActiveBreakEffectThisTime = false;
        this.transform.localScale=Vector3.one;
        for (int i = 0; i < FadGroup.Length; i++)
        {
            // Keeps each colour's RGB but sets alpha to 1, since the FAD display mode leaves these
            // images fully transparent.
            FadGroup[i].color = new Color((FadGroup[i]).color.r, (FadGroup[i]).color.g, (FadGroup[i]).color.b, 1);
        }
    }
    public override void OnDespawned()
    {
        base.OnDespawned();
        KillAllFadAnim();
    }
    public override void InitBehavAvaHPBar(BehavAvatar ava)
    {
        base.InitBehavAvaHPBar(ava);
        MyEnemy.MyHPBar=this;
        HpBarTotalType = TotalTypeOfHpBar.GeneralEnemy;
        UpdateTextLab(MyEnemy.CurMaxShieldV,MyEnemy.CurMaxStructV,MyEnemy.CurMoveSpeed);
    }

    protected override void InitAllBar()
    {
        MaxShieldV = MyBehavAva.CurMaxShieldV;
        MaxStructV = MyBehavAva.CurMaxStructV;
        // Each maximum's share of the combined total, e.g. shield 40 and structure 60 give 0.4 and
        // 0.6.
        ShieldVRate = (float)MaxShieldV / (float)(MaxShieldV + MaxStructV);
        StructVRate = (float)MaxStructV / (float)(MaxShieldV + MaxStructV);
        // Effect bars are faded to 0.4 by earlier updates, so opacity is restored first.
        if (StructEffectBar)
        {
            StructEffectBar.color = new Color(1, 1, 1, 1);
        }
        if (ShieldEffectBar)
        {
            ShieldEffectBar.color = new Color(1, 1, 1, 1);
        }
        // A zero maximum shows an empty bar instead of dividing by zero.
        ShieldBar.fillAmount = MaxShieldV == 0 ? 0 : (float)MyBehavAva.ShieldValue / (float)MaxShieldV;
        StructBar.fillAmount = MaxStructV == 0 ? 0 : (float)MyBehavAva.StructValue / (float)MaxStructV;
        if (StructEffectBar) StructEffectBar.fillAmount = StructBar.fillAmount;
        if (ShieldEffectBar) ShieldEffectBar.fillAmount = ShieldBar.fillAmount;
        switch (TotalMMManager.TotalMMMng.EnemyHPBarDisplayType)
        {
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.FAD:
                // FAD mode starts every image in the group at alpha 0, keeping its colour.
                for (int i = 0; i < FadGroup.Length; i++)
                {
                    FadGroup[i].color = new Color((FadGroup[i]).color.r, (FadGroup[i]).color.g, (FadGroup[i]).color.b, 0);
                }
                break;
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ONLY_NOT_FULL:
                // Compared exactly with 1, so any health loss at all flips the toggle argument.
                if (MyBehavAva.EntireHPRate != 1)
                {
                    DirectToggle(false);
                }
                else
                {
                    DirectToggle(true);
                }
                break;
            // This mode and any other value leave the bar's visibility as it is.
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_ON:
                
                break;
            default:

                break;
        }
    }

    public override void UpdateShieldBar(float targetRate)
    {
        ShieldBar.fillAmount = targetRate;
        if (ShieldEffectBar)
        {
            ShieldEffectBar.color = new Color(1, 1, 1, 1);
            ShieldEffectBar.DOFillAmount(targetRate, HpBarFallEffectTime);
            ShieldEffectBar.DOFade(0.4f, HpBarFallEffectTime);
            // Only reached when ShieldEffectBar is assigned; a nonzero shield rearms the effect
            // for the next time it reaches zero.
            if (targetRate == 0)
            {
                if (!m_ActiveBreakEffectThisTime)
                {
                    ShieldBreakEffect.gameObject.SetActive(true);
                    m_ActiveBreakEffectThisTime = true;
                }
            }
            else
            {
                m_ActiveBreakEffectThisTime = false;
            }
        }
        // Runs after the shield bars have been set.
        TotalUpdateHPBar();
    }

    public void UpdateTextLab(int armorValue, int structValue, float spd)
    {
        // Debug text such as "甲 : 120 | 结 : 300 | 速： 3.5" appears only when the scene flag is on
        // and a label is assigned.
        if (MainLevelScene.Instance.ShowEnemyDetailOnHpBar)
        {
         if (Lab_Hp)
            {
                Lab_Hp.gameObject.SetActive(true);
                Lab_Hp.text = "甲 : " + armorValue.ToString() + " | 结 : " +
                    structValue.ToString() + " | 速： " + spd.ToString();
            }   
        }
        else
        {
            if (Lab_Hp)
            {
                Lab_Hp.gameObject.SetActive(false);
            } 
        }
    }
}
