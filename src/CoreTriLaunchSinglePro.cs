/*
 * Holds the settings for a core whose triggered effect launches one projectile: trigger chance,
 * cooldown and timing, plus the projectile's prefab, damage, speed, lifetime, crit and knockback.
 */
using UnityEngine;

// 核心 - 触发主行为： 发射单个发射物
public class CoreTriLaunchSinglePro : BasicCore
{
    [Header("触发主行为： 发射单个发射物 相关")]

    [Tooltip("触发发射物的被动")]
    public BasicPassiveAbility TriggerLaunchProPAbPre;

    protected BasicPassiveAbility TriggerLaunchProPAb;

    [Tooltip("触发几率")]
    public float TriggerChance;

    [Tooltip("触发冷却时间")]
    public float TriggerCDTime;

    [Tooltip("触发间隔时间（若存在）")]
    public float TriggerBreakTime;

    [Tooltip("持续作用时间（若存在）")]
    public float ContinueWorkTime;

    [Tooltip("发射物prefab")]
    public GameObject ProPrefab;

    [Tooltip("发射物初始伤害")]
    public int ProDmg;

    [Tooltip("发射物初始速度")]
    public float ProSpd;

    [Tooltip("...生命时间")]
    public float ProLifeTime;

    [Tooltip("...暴击几率")]
    public float ProCritChance;

    [Tooltip("...暴击伤害")]
    public float ProCritDmg;

    [Tooltip("...击退力度")]
    public float ProHitBackForceV;

    [Tooltip("...击退时间")]
    public float ProHitBackTime;

    /// <summary>
    /// 初始化一般数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();

        // After the base setup it activates the trigger passive from the prefab's GameObject, so
        // TriggerLaunchProPAbPre has to be assigned or this call throws.
        ActiveAssignedPAb(TriggerLaunchProPAbPre.gameObject);
    }

}
