/*
 * Talent that sets the player DoT buff prefab's maximum stacks and duration per level from two
 * lists, where entry 0 is level 1. Raising the level charges one SecrectData price and adds
 * DeltaMassEachLv per level step; lowering it refunds one price and removes the same mass.
 * Uninstall resets the DoT properties through BuffPrefabBase.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
public class Talent_FlameDotUpgrade : TalentBoxNonEntityPAb
{

    [Header("升级玩家Dot基础数值天赋")]
    [Tooltip("各级Dot原始最大叠加层数(从Lv1开始)")] public List<int> DotOriMaxSupTimes;
    [Tooltip("各级Dot原始持续时间")] public List<float> DotOriDTime;

    private BuffPrefabBase buffbase;
    public override void InitPAbBoxData()
    {
        base.InitPAbBoxData();

        buffbase = BuffPrefabBase.Instance;
    }

    /// <summary>
    /// 更新天赋数值效果
    /// </summary>
    public override void UpdateMyPAbToLvEffect(int LvIndex)
    {
        BeforePAbInstallSituChange();

        // Level n reads entry n-1; the buff prefab is left unchanged when either list is shorter
        // than LvIndex.
        if (DotOriMaxSupTimes.Count >= LvIndex && DotOriDTime.Count >= LvIndex)
        {
            buffbase.UpdatePlayerDotPrefabProperty(DotOriMaxSupTimes[LvIndex - 1], DotOriDTime[LvIndex - 1]);
        }

        // Example: going from level 1 to 3 gives lvDis 2, adds 2 × DeltaMassEachLv and charges
        // m_PriceList[1] once; going from 3 to 2 removes one step of mass and refunds
        // m_PriceList[2].
        int lvDis = Mathf.Abs(LvIndex - CurPAbLevel);
        if (CurPAbLevel < LvIndex)
        {
            // Mass is added only when the target level is 2 or higher.
            if (LvIndex >= 2)
            {
                m_Player.AddExtraMassFromTalentPool(DeltaMassEachLv * lvDis);
                CurTotalDeltaMass += DeltaMassEachLv * lvDis;
            }
            CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_PriceList[CurPAbLevel]);
            TalentPoolManager.PlayAddTalentSFX();
        }
        else
        {
            m_Player.RemoveExtraMassFromTalentPool(DeltaMassEachLv * lvDis);
            CurTotalDeltaMass -= DeltaMassEachLv * lvDis;
            CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_PriceList[CurPAbLevel - 1]);
            TalentPoolManager.PlayRemoveTalentSFX();
        }

        // The base call sets CurPAbLevel to LvIndex and lights the level points, so the raise or
        // lower branch above must read CurPAbLevel before it.
        base.UpdateMyPAbToLvEffect(LvIndex);
        UpdateDescript(LvIndex);
        m_LevelBeforeUnload = CurPAbLevel;
        CurPAbLevel = LvIndex;

        AfterPABInstallSituChanged();

        UpdatePAbInfoBoxByCurSituation();
    }

    /// <summary>
    /// 这里主要是卸载天赋的处理内容
    /// 天赋效果影响的主体应该有特定的卸载天赋后恢复为非天赋的功能
    /// </summary>
    protected override void CanclePAbEffect()
    {
        base.CanclePAbEffect();
        // buffbase is set only in InitPAbBoxData, which must run before this or any level change.
        buffbase.InitPlayerDotProp();
    }
}
