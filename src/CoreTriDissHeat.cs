/*
 * Holds the settings for a core whose triggered effect removes heat: chance, cooldown, timing, the
 * passive prefab, and DissHeatVType, which decides whether ValueOfDissHeat is an amount or a
 * ratio.
 */
using UnityEngine;

// 核心 - 触发主行为： 消除热量
public class CoreTriDissHeat : BasicCore
{
    [Header("触发主行为： 消除热量")]

    [Tooltip("触发几率")]
    public float TriggerChance;

    [Tooltip("触发CD")]
    public float TriggerCDTime;

    [Tooltip("触发间隔时间（若存在）")]
    public float TriggerBreakTime;

    [Tooltip("持续作用时间（若存在）")]
    public float ContinueWorkTime;


    [Tooltip("消除热量被动Prefab")]
    public BasicPassiveAbility DissHeatPAbPre;

    protected BasicPassiveAbility m_dissHeatPAb;

    [Tooltip("消除热量值的类型")]
    public AbActDissHeat.TypeOfDissHeatValue DissHeatVType;

    [Tooltip("消除的热量值/比例")]
    public float ValueOfDissHeat;

    /// <summary>
    /// 初始化一般数据
    /// </summary>
    public override void SpecialInitAction()
    {
        // Only the base setup runs.
        base.SpecialInitAction();
    }

}
