/*
 * Defines several core types derived from BasicCore that mostly carry inspector settings: trigger
 * chance and cooldown, a passive-ability prefab beside a protected field of the same type, and
 * effect values such as buffs, heal shares or turret stats. Where a class overrides
 * SpecialInitAction, the override only calls the base method, so the setup that runs comes from
 * BasicCore. CoreFocus also resets the global time scale on unload, and CoreDefence describes its
 * default projectiles through a list of serializable structs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no overrides, so it behaves as a plain BasicCore with extra inspector data, including
/// another core prefab in AdditionPre.
/// </summary>
public class TestCore02My : BasicCore
{
    [Header("测试核心")]

    [Tooltip("触发CD")]
    public float TriggerCD;

    [Tooltip("状态持续时长")]
    public float SkillWorkTime;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility BlackHolePre;
    /// <summary>
    /// A protected field without SerializeField is not saved by Unity, so unlike the public prefab
    /// beside it, it is not set in the inspector; the same holds for the matching protected fields
    /// in the other cores.
    /// </summary>
    protected BasicPassiveAbility m_BlackHolePAb;

    public BasicCore AdditionPre;

}

/// <summary>
/// Adds nothing to BasicCore apart from being its own type.
/// </summary>
public class TutorialCore : BasicCore
{

}


/// <summary>
/// The heal settings are a total share, an interval between heals and a total duration, each set in
/// the inspector.
/// </summary>
public class CoreBackflow : BasicCore
{
    [Header("核心相关")]

    [Tooltip("回复总比")]
    public float TotalHealPercent;

    [Tooltip("回复间隔")]
    public float HealBreak;

    [Tooltip("回复总时长")]
    public float HealEffectTime;

    [Tooltip("触发几率")]
    public float TriggerChance;

    [Tooltip("触发CD")]
    public float TriggerCD;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPre;
    protected BasicPassiveAbility m_Skill;

    /// <summary>
    /// 初始化特定数值
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}


public class CoreBlackhole : BasicCore
{
    [Header("核心相关")]

    [Tooltip("被动作用时长")]
    public float SkillLastTime;

    [Tooltip("伤害值转换系数")]
    public float RecoverParam;

    [Tooltip("无敌buff")]
    public Buff InviBuff;

    [Tooltip("无敌buff持续时长（正式版中可能会使用动画事件控制）")]
    public float InviLastTime;

    [Tooltip("被动触发几率")]
    public float TriggerChance;

    [Tooltip("被动CD")]
    public float TriggerCD;

    [Tooltip("被动预制体")]
    public BasicPassiveAbility BlackholePAbPre;
    protected BasicPassiveAbility m_BlackholePAb;

    /// <summary>
    /// 初始化被动技能数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}

/// <summary>
/// Its trigger fields come before any Header attribute, so the header below groups only the buff
/// settings in the inspector.
/// </summary>
public class CoreBlueShift : BasicCore
{
    [Tooltip("被动CD")]
    public float TriggerCD;

    [Tooltip("技能触发概率")]
    public float TriggerChance;

    [Tooltip("技能预组件")]
    public BasicPassiveAbility PassiveAbPre;
    protected BasicPassiveAbility m_PassiveAb;           // 被动包含误触和正常触发

    [Header("被动相关")]

    [Tooltip("无敌用buff预制体")]
    public Buff InviBuffPre;

    [Tooltip("暴伤用buff预制体")]
    public Buff CirDmgUpBuffPre;

    [Tooltip("暴伤效果值")]
    public float CirDmgEffectValue;

    [Tooltip("buff持续时长")]
    public float BuffLastTime;

    /// <summary>
    /// 初始化技能相关数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}

public class CoreBomberbot : BasicCore
{
    [Header("核心相关")]

    [Tooltip("炸弹预制体")]
    public GameObject BomberObj;

    [Tooltip("炸弹初始伤害值")]
    public int BomberDefDmg;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility m_SkillPAb;

    [Tooltip("触发CD")]
    public float TriggerCD;     // 角色行动触发

    [Tooltip("触发概率")]
    public float TriggerChance; // 角色行动触发

    /// <summary>
    /// 初始化被动技能数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }        

}

public class CoreC2H8N2 : BasicCore
{
    [Header("核心相关")]

    [Tooltip("燃烧buff")]
    public Buff BurningBuff;

    [Tooltip("燃烧buff持续时间")]
    public float BuffWorkTime;

    [Tooltip("燃烧buff作用间隔")]
    public float BuffWorkBreak;

    [Tooltip("燃烧buff每次伤害伤害值")]
    public float BuffDotValue;

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("触发CD")]
    public float TriggerCD;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility m_SkillPAb;

    /// <summary>
    /// 初始化被动技能数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}

public class CoreCatalyst : BasicCore
{
    [Header("核心相关")]

    [Tooltip("发热buff")]
    public Buff HeatIncrBuffPre;

    [Tooltip("发热buff影响值")]
    public float HeatIncrEffectValue;              // 涉及升温时使用

    /// <summary>
    /// Protected instance field for the heat buff, kept apart from its prefab.
    /// </summary>
    protected Buff m_HeatIncrBuff;

    [Tooltip("触发CD")]
    public float TriggerCD;

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("被动预制体")]
    public BasicPassiveAbility SkillPAbPre;

    protected BasicPassiveAbility m_SkillPAb;
}

public class CoreDefence : BasicCore
{
    [Header("被动相关")]

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("CD时长")]
    public float TriggerCD;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility PAbPre;
    protected BasicPassiveAbility m_PAb;

    [Header("炮台相关")]

    [Tooltip("炮台预组件")]
    public GameObject ArtiPre;

    [Tooltip("同时存在最多数量")]
    public int MaxArtiNum;

    [Tooltip("存在时长")]
    public float ArtiExistTime;

    [Tooltip("攻击间隔")]
    public float ArtiAtkRate;

    [Tooltip("攻击范围")]
    public float ArtiAtkRange;

    [Tooltip("是否使用默认发射物")]
    public bool WillUseDefPro = true;

    /// <summary>
    /// Serializable so that each list entry's projectile prefab and stats can be edited in the
    /// inspector.
    /// </summary>
    [Serializable]
    public struct SDefProProperty
    {
        [Tooltip("默认发射物")]
        public GameObject DefProjectile;

        [Tooltip("发射物生命时长")]
        public float ProExistTime;

        [Tooltip("发射物移动速度")]
        public float ProSpd;

        [Tooltip("发射物伤害值")]
        public int ProDmg;

        [Tooltip("发射物暴击率")]
        public float ProCriChance;

        [Tooltip("发射物暴击伤害")]
        public float ProCriDmg;

        [Tooltip("发射物击退力度")]
        public float HitForce;

        [Tooltip("发射物击退时长")]
        public float HitBackTime;

    }

    /// <summary>
    /// A list, so more than one default projectile setup can be given.
    /// </summary>
    [Header("默认发射物相关")]
    public List<SDefProProperty> DefProProperty;


    /// <summary>
    /// 初始化默认发射物的行为
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}

public class CoreEmergRes : BasicCore
{
    [Tooltip("CD时长")]
    public float CDTime;

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility PassiveEmergResPre;
    protected BasicPassiveAbility m_PassiveEmergRes;

    [Tooltip("玩家用无敌buff")]
    public Buff InviBuff;

    [Tooltip("无敌buff持续时长")]
    public float InviWorkTime;

    /// <summary>
    /// 初始化被动技能数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}

public class CoreEngineer : BasicCore
{
    [Tooltip("技能发动概率")]
    public float TriggerChance;

    [Tooltip("技能CD")]
    public float TriggerCD;

    [Tooltip("技能结构值消耗量")]
    public int StructCost;

    [Tooltip("技能装甲值回复量")]
    public int ShieldRes;

    [Tooltip("技能被动预制体")]
    public BasicPassiveAbility EngineerPre;
    protected BasicPassiveAbility m_OnlineEnginner;

    /// <summary>
    /// 初始化被动行为
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}


public class CoreExtinguisher : BasicCore
{
    [Header("核心相关")]

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("触发CD")]
    public float TriggerCD;

    [Tooltip("技能预制体")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility m_SkillPAb;

    /// <summary>
    /// 初始化被动的行为
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}

public class CoreFocus : BasicCore
{
    [Tooltip("被动预制体")]
    public BasicPassiveAbility PassivePre;

    /// <summary>
    /// PassivePre is declared above this header, so in the inspector the header groups only the
    /// trigger, duration and effect values.
    /// </summary>
    [Header("被动相关")]

    [Tooltip("触发概率")]
    public float TriggerChance;

    [Tooltip("技能CD")]
    public float TriggerCD;

    [Tooltip("技能持续时长")]
    public float ContinueWorkTime;

    [Tooltip("减缓量")]
    public float EffectValue;
    protected BasicPassiveAbility m_Passive;

    /// <summary>
    /// 初始化被动特定数据
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

    public override void SpecialUnloadAction()
    {
        base.SpecialUnloadAction();
        // After the base unload, the global time scale is set back to 1.0, so the game runs at
        // normal speed once this core is removed, whatever scale was in effect before.
        MainLevelScene.ChangeTimeScale(1.0f);

    }
}
