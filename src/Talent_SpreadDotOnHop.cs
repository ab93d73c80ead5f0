/*
 * Talent box holding per-level DoT spread chances; it caches BuffPrefabBase at init and leaves
 * level changes entirely to TalentBoxNonEntityPAb.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
public class Talent_SpreadDotOnHop : TalentBoxNonEntityPAb
{

    [Header("为玩家的Dot开启每跳时扩散的效果")]
    [Tooltip("各级扩散几率")] public List<float> SpreadChanceList;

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

        base.UpdateMyPAbToLvEffect(LvIndex);
    }


}
