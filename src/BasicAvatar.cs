/*
 * Holds the shared state and behaviour of a game character, backed by a Rigidbody, a pooled buff
 * system and passive-ability trigger lists. Damage enters through GetHittedJudgement, which runs
 * the on-hit passive abilities and the invincibility check before handing off to the overridable
 * Hurt. Buffs are spawned from the scene's BuffPool, sorted into one list per buff category, timed
 * in Update, and removed through RemoveBuffByIns. Derived stats are rebuilt by the EffectOn*
 * methods from an Ori value, a Global rate or delta, and a clamp range reset in
 * PreInitPropertyData. Knock-back runs as a coroutine that tweens a velocity which Update applies
 * each frame, and it is gated by counters that grant a short immunity after repeated hits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using DG.Tweening;
using MMMobile;
using Newtonsoft.Json.Linq;
using PathologicalGames;
using Pixeye.Unity;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// The flat fields below make up the avatar's state. Subclasses override the many empty virtual
/// hooks to add hurt, heal, shield and visual behaviour. The class also implements the midway save
/// interface through ExtractMidway and ResetMidway.
/// </summary>
public class BasicAvatar:BasicObj, IMidwaySaveable
{
    /// <summary>
    /// 分类:Player, Enemy, Automata(自动喷泉)
    /// </summary>
    [Tooltip("该ava属于的Class")]
    public TypeOfClass ClassType;
    #region 法典2=>描述其本身所有的的状态,包括出生情况（是否部署）,管理角色生 /死情况（HP相关）
    //HP数值相关，经过长久讨论，决定全部采用int整数型，因为经过长时间的拉锯讨论，决定不采用乱七八糟的double，decimal，float
    #region 生(血量),死(死亡状态与动作),生成(刷新)
    [HideInInspector][ReadOnly]public StateOfSpawn SpawnState;
    /// <summary>
    /// Update and FixedUpdate return straight away while this is false, so buff timers, immunity
    /// timers and forced movement stay idle until the flag is set.
    /// </summary>
    [HideInInspector][ReadOnly]public bool CharacterInitCompleted;
    /// <summary>
    /// Current structure and shield points, kept as ints. CheckIfCauseDeathByAHurt and
    /// CalculateHPRate read these values directly.
    /// </summary>
    [HideInInspector][ReadOnly] public int StructValue;
    [HideInInspector][ReadOnly] public int ShieldValue;
    [HideInInspector][ReadOnly] public int MaxStructValue;
    [HideInInspector][ReadOnly] public int MaxShieldValue;
    
    protected int m_LostShieldVThisTime;
    protected int m_LostStrcutVThisTime;
    //HP以HPbar带显示的为准。
    protected float m_curShieldVRate;
    protected float m_curStructVRate;
    /// <summary>
    /// Combined shield plus structure as a fraction of the combined current maxima, written by
    /// CalculateHPRate.
    /// </summary>
    [HideInInspector][ReadOnly] public float EntireHPRate;
    /// <summary>
    /// 经过地形，buff的调整，这次到手伤害
    /// </summary>
    [HideInInspector][ReadOnly] public int FinalHurtVThisTime;
    /// <summary>
    /// Reaching Dead makes GetHittedJudgement, IfPassHurtCondition, StartHitBackForceMove,
    /// CheckBuffAndAdd and Death reject further input. This class sets it to Dead only in
    /// EnterDyingInLogic.
    /// </summary>
    [HideInInspector][ReadOnly] public TotalStateOfAvatar AvatarTotalState;
    [Tooltip("尺寸大小")] public SizeOfAvatar AvatarSize;
    #endregion
    //============================
    #region Rigid组件与Collider组件的基础设置
    [HideInInspector][ReadOnly] public Rigidbody m_rigid;
    /// <summary>
    /// Running sum that PlusRigidVelocity adds into. Each call clamps the sum before writing it to
    /// the Rigidbody, but the stored sum itself is kept unclamped.
    /// </summary>
    protected Vector3 curAccumulatedRigiSpd;
    /// <summary>
    /// Speed cap in units per second, shared by AssignRigiVelocity, PlusRigidVelocity and the
    /// per-frame check in BeForcedKeepMoving.
    /// </summary>
    protected float RigidVelocityUpperLim = 45;
    //位移控制相关变量
    //上一帧g强制位移靠moveposition导致的位移距离
    protected float accumRigForceMoveDisInAFrame;
    //用于刚体碰撞的碰撞体
    [Tooltip("刚体碰撞体,固定为胶囊型")]public CapsuleCollider RigiCollider;
    /// <summary>
    /// 用于判断子弹击中的胶囊型collider（不算牢固，因为所有碰撞器都可受影响）
    /// </summary>
    [Tooltip("自身逻辑碰撞体")] public GameObject LogicCollider;
    [HideInInspector][ReadOnly] public Collider MyLogicColl;
    #endregion


    #region 能力值，一律采用int类型，因为浮点数运算会有微妙的差别数值（牛逼的醉酒数学家想出来的）
    #region 初始数值，patterData和sheet不负责修改初始的数值,（OriAtk相关是为了方便BUFF进行加成）,不负责继承初始数值
    /// <summary>
    /// Extra fraction removed from damage that lands on a positive shield, applied after
    /// CurDamageVoidRate in CheckIfCauseDeathByAHurt.
    /// </summary>
    [HideInInspector] public float ShieldDmgVoidRate;
    //运行时使用数值，角色继承数值，以及BuffCarrier来源的影响
    [HideInInspector][ReadOnly] public float OriMoveSpeed;
    /// <summary>
    /// Ori* fields are the base values that the EffectOn* methods scale or offset by the Global*
    /// fields to produce the matching Cur* value.
    /// </summary>
    [HideInInspector][ReadOnly] public float OriDamageVoidRate;
    [HideInInspector][ReadOnly] public int OriPerHitDamage;
    [HideInInspector][ReadOnly] public float OriProSpd;
    [HideInInspector][ReadOnly] public float OriProLifeTime;
    [HideInInspector][ReadOnly] public float OriAtkSpeed;
    [HideInInspector][ReadOnly] public float OriCritChance;
    [HideInInspector][ReadOnly] public float OriCritDmg;
    [HideInInspector][ReadOnly] public float OriAtkAccuracy;
    [HideInInspector][ReadOnly] public float OriHitBackForceV;
    [HideInInspector][ReadOnly] public float OriHitBackTime;
    [HideInInspector][ReadOnly] public float OriExDmgRate2Shield;
    [HideInInspector][ReadOnly] public float OriExDmgRate2Struct;
    #endregion
    #region 当前属性值
    /// <summary>
    /// 当前移速
    /// </summary>
    [HideInInspector][ReadOnly] public float CurMoveSpeed;
    /// <summary>
    /// Clamp range for CurMoveSpeed applied in EffectOnMoveSpeed. PreInitPropertyData writes the
    /// same numbers again.
    /// </summary>
    [HideInInspector][ReadOnly] public float MoveSpeedUpperLim = 12f;
    [HideInInspector][ReadOnly] public float MoveSpeedLowerLim = 1.5f;
    /// <summary>
    /// 当前减伤百分率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurDamageVoidRate;
    /// <summary>
    /// The damage-reduction range reaches below zero, so a rate of -0.75 makes incoming damage 1.75
    /// times larger in CheckIfCauseDeathByAHurt.
    /// </summary>
    [HideInInspector][ReadOnly] public float DmgVoidRateUpperLim = 0.75f;
    [HideInInspector][ReadOnly] public float DmgVoidRateLowerLim = -0.75f;
    /// <summary>
    /// 当前初始伤害，所有装备，buff的加成 / 减，最后确实的级别（自由定义）结果
    /// </summary>
    [HideInInspector][ReadOnly] public int CurPerHitDamage;
    /// <summary>
    /// Per-hit damage is clamped to 1..500, so a hit never drops below 1 however low
    /// GlobalDamageRate goes.
    /// </summary>
    [HideInInspector][ReadOnly] public int DamageValueUpperLim = 500;
    [HideInInspector][ReadOnly] public int DamageValueLowerLim = 1;
    /// <summary>
    /// 当前弹速
    /// </summary>
    [HideInInspector][ReadOnly] public float CurProSpd;
    [HideInInspector][ReadOnly] public float ProSpdUpperLim = 200f;
    [HideInInspector][ReadOnly] public float ProSpdLowerLim = 0f;
    /// <summary>
    /// 当前弹道生命
    /// </summary>
    [HideInInspector][ReadOnly] public float CurProLifeTime;
    /// <summary>
    /// 当前攻速，具体值需要通过其他函数进行修改
    /// </summary>
    [HideInInspector][ReadOnly] public float CurAtkSpeed;
    /// <summary>
    /// Attack speed is an interval, and a smaller value means faster attacks. That is why the
    /// "upper" limit (0.05) is numerically below the "lower" limit (2.5), and EffectOnAtkSpeed
    /// compares them with reversed signs.
    /// </summary>
    [HideInInspector][ReadOnly] public float AtkSpeedUpperLim = 0.05f;
    [HideInInspector][ReadOnly] public float AtkSpeedLowerLim = 2.5f;

    /// <summary>
    /// 攻速经过管理临时重设后的倍率，将角色锚点动画攻速设置为倍率值。
    /// 攻击动画应设置一个统一的标值，逻辑上已经将动画切分为了前后摇阶段，不必设置那么多动画。
    /// </summary>
    [HideInInspector][ReadOnly] public float ActualAtkSpeedRate;
    /// <summary>
    /// 当前暴击几率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurCritChance;
    [HideInInspector][ReadOnly] public float CritChanceUpperLim = 1f;
    [HideInInspector][ReadOnly] public float CritChanceLowerLim = 0f;
    /// <summary>
    /// 当前暴击伤害倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurCritDmg;
    [HideInInspector][ReadOnly] public float CritDmgUpperLim = 10f;
    [HideInInspector][ReadOnly] public float CritDmgLowerLim = 1f;
    /// <summary>
    /// 当前散射度，与瞄准状态/ 站立状态有关。
    /// 角色默认站立，但不瞄准时，散射度为武器上附加的属性值
    /// </summary>
    [HideInInspector][ReadOnly] public float CurAtkAccuracy;
    [HideInInspector][ReadOnly] public float AccuracyUpperLim = 30f;
    [HideInInspector][ReadOnly] public float AccuracyLowerLim = 0f;

    /// <summary>
    /// 击退力度
    /// </summary>
    [HideInInspector][ReadOnly] public float CurHitBackForceV;
    /// <summary>
    /// PreInitPropertyData overwrites these initializers (force upper 25, lower 1; time upper 2,
    /// lower 0.1), so the values here only apply until it runs.
    /// </summary>
    [HideInInspector] public float HitForceUpperLim = 1200f;
    [HideInInspector] public float HitForceLowerLim = 400f;
    /// <summary>
    /// 击退时间
    /// </summary>
    [HideInInspector][ReadOnly] public float CurHitBackTime;
    [HideInInspector] public float HitTimeUpperLim = 25f;
    [HideInInspector] public float HitTimeLowerLim = 0.2f;
    /// <summary>
    /// 当前最大护盾值
    /// </summary>
    [HideInInspector][ReadOnly] public int CurMaxShieldV;
    /// <summary>
    /// 当前最大血量
    /// </summary>
    [HideInInspector][ReadOnly] public int CurMaxStructV;


    /// <summary>
    /// 当前火焰dot伤害倍率
    /// </summary>
    [HideInInspector][ReadOnly]public float CurFlameDotDmgRate = 1f;
    [HideInInspector] public float FlameDotDmgRateUpperLim = 10f;
    [HideInInspector] public float FlameDotDmgRateLowerLim = 1f;

    /// <summary>
    /// 当前针对Dot对象的伤害倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurDmgRateToDotObj = 1f;
    [HideInInspector] public float DmgRateToDotObjUpperLim = 10f;
    [HideInInspector] public float DmgRateToDotObjLowerLim = 1f;
    /// <summary>
    /// 当前针对有关护盾值伤害的倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurExDmgRate2Shield;
    [HideInInspector] public float UpperLim_ExDmgRate2Shield = 3f;
    [HideInInspector] public float LowerLim_ExDmgRate2Shield = -3f;

    /// <summary>
    /// 当前针对有关结构值伤害的倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurExDmgRate2Struct;
    [HideInInspector] public float UpperLim_ExDmgRate2Struct = 3f;
    [HideInInspector] public float LowerLim_ExDmgRate2Struct = -3f;
    /// <summary>
    /// 击敌人时针对受击敌人为SD状态时伤害倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurDmgRateToShutDownObj = 1f;
    [HideInInspector] public float DmgRateToSDObjUpperLim = 10f;
    [HideInInspector] public float DmgRateToSDObjLowerLim = 1f;
    /// <summary>
    /// 击敌人时，针对受击角色是重载态时伤害倍率
    /// </summary>
    [HideInInspector][ReadOnly] public float CurDmgRateToOHPlayer = 1f;
    [HideInInspector] public float DmgRateToOHPlayerUpperLim = 10f;
    /// <summary>
    /// With no initializer this lower bound is 0, so EffectOnDmgRateToOHPlayer can bring the rate
    /// down to 0, unlike the related rates, whose minimum is 1.
    /// </summary>
    [HideInInspector] public float DmgRateToOHPlayerLowerLim;

    /// <summary>
    /// Current multiplier for shutdown duration, clamped to 0.1..1.5 by EffectOnShutDownTimeRate.
    /// </summary>
    [HideInInspector][ReadOnly]public float CurShutDownTimeRate = 1f;
    [HideInInspector] public float ShutDownTimeRateUpperLim = 1.5f;
    [HideInInspector] public float ShutDownTimeRateLowerLim = 0.1f;
    #endregion
    #region 临时运行值（非井中月），暂存上述数值的修改/加成值，
    /// <summary>
    /// Scratch values that hold the unclamped result inside each EffectOn* method before it is
    /// clamped into the Cur* field.
    /// </summary>
    protected float tempMoveSpeed;
    protected float tempDmgVoidRate;
    protected int tempPerHitDamage;
    protected float tempProSpd = 0f;
    protected float tempAtkSpeed = 0f;
    protected float tempCritChance = 0f;
    protected float tempCritDmg = 0f;
    protected float tempAccuracy = 0f;
    protected float tempHitForceV;
    protected float tempHitTime;

    protected float m_TempShutdownTime;

    protected float tempFlameDotDmgRate;
    protected float tempDmgRateToDotObj;
    protected float tempDmgRateToShutDownObj;
    protected float tempDmgRateToOHPlayer;
    protected float tempShutDownTimeRate;
    /// <summary>
    /// Shared scratch value for EffectOnExDmg2Shield and EffectOnExDmg2Struct, which each overwrite
    /// it before reading it.
    /// </summary>
    protected float m_TempRes;
    protected float m_TempExDmgRate2Struct;
    /// <summary>
    /// Shared scratch value for the max shield and max structure recalculations.
    /// </summary>
    protected int m_TempArmorValue;
    #endregion
    #endregion 
    #endregion


    #region 法典3=>BUFF相关属性
    /// <summary>
    /// Pool that every SpawnAndAssignBuff overload spawns from, filled by AssignCurPools on spawn.
    /// </summary>
    [HideInInspector][ReadOnly] public SpawnPool BuffPool;
    //角色生成的Buff在那个的GO下
    [HideInInspector][ReadOnly] public Transform MyBuffGroupParent;
    /// <summary>
    /// 用来维护、传递生成的临时Buff，减少了Get组件的代码
    /// </summary>
    [HideInInspector][ReadOnly] public Buff TempSapwnedBuff;
    /// <summary>
    /// 本次添加的Buff,传出参看用
    /// </summary>
    [HideInInspector][ReadOnly] public Buff AddedBuffThisTime;
    #region BuffList会放这
    #region BUFF暂存列表
    /// <summary>
    /// One list per Buff.TotalTypeOfBuff. AddBuff and RemoveBuffByIns pick the list from the buff's
    /// type, and BuffTimer walks the first six lists each frame.
    /// </summary>
    [HideInInspector][ReadOnly] public List<Buff> PropertyBuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> PropertyDebuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> HotBuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> DotDebuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> BehavLimitDebuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> SpecialStateBuffList = new List<Buff>();
    /// <summary>
    /// 进行临时数值调整后，影响自身属性值后的Buff暂停
    /// </summary>
    [HideInInspector][ReadOnly] public List<Buff> BuffPropertyEffectbuffList = new List<Buff>();

    /// <summary>
    /// Side lists kept by ShutDownByBuff and RecoverShutDownByBuff. A non-empty ShutDownBuffList is
    /// what makes IsShutDown true.
    /// </summary>
    [HideInInspector][ReadOnly] public List<Buff> ShutDownBuffList = new List<Buff>();
    [HideInInspector][ReadOnly] public List<Buff> Lv2HitBackDebuffList = new List<Buff>();
    #endregion
    #endregion
    #region 临时显示关键BUFF效果
    /// <summary>
    /// Prefab loaded from BuffPrefabBase in OriginalInitAvatar and used by MakeMeInvincible and
    /// BecameInvincibleByMech.
    /// </summary>
    [HideInInspector][ReadOnly] public GameObject GeneralInvincibleBuffPre;
    #endregion
    #endregion


    #region 法典0，各角色类型共享的状态数值相关变量
    #region 属性全局变量（面向Buff）
    //调整后的数值=（基础值+固定值）*比例+固定值，不立专门一个数值用作地形影响结算。
    /// <summary>
    /// 全局移速相对于OriMvSpd的调整比例（相对移速倍率）
    /// </summary>
    [HideInInspector][ReadOnly] public float GlobalMoveSpeedRate;

    /// <summary>
    /// 全局伤害相对原始初始伤害的调整比例（不会影响被动技能的伤害）
    /// </summary>
    [HideInInspector][ReadOnly] public float GlobalDamageRate ;
    /// <summary>
    /// Fields named Rate are multipliers that PreInitPropertyData resets to 1. Fields named
    /// DeltaValue, plus the shutdown-time and extra-damage globals, are added to the Ori value and
    /// start at 0.
    /// </summary>
    [HideInInspector][ReadOnly] public float GlobalProSpdRate;
    [HideInInspector][ReadOnly] public float GlobalAttackSpeedRate;
    //散布度全局值
    [HideInInspector][ReadOnly] public float GlobalAccuracyRate ;
    //推挤力度与时间全局值
    [HideInInspector][ReadOnly] public float GlobalHitForceRate;
    [HideInInspector][ReadOnly] public float GlobalHitTimeRate;
    /// <summary>
    /// Additive offsets. For example, OriCritChance 0.1 plus GlobalCritChanceDeltaValue 0.15 gives
    /// a CurCritChance of 0.25 before clamping.
    /// </summary>
    [HideInInspector][ReadOnly] public float GlobalDmgVoidDeltaValue;
    [HideInInspector][ReadOnly] public float GlobalCritChanceDeltaValue;
    [HideInInspector][ReadOnly] public float GlobalCritDmgDeltaValue;
    //debuff遗留的全局变量
    [HideInInspector][ReadOnly] public float GlobalFalmeDotDmgRate;
    [HideInInspector][ReadOnly] public float GlobalDmgRateToDotObj;
    [HideInInspector][ReadOnly] public float GlobalDmgRateToShutDownObj;
    /// <summary>
    /// Added to OriShutDownTimeRate in EffectOnShutDownTimeRate, so its neutral value is 0, not 1.
    /// </summary>
    [HideInInspector][ReadOnly] public float GlobalShutDownTimeRate ;
    [HideInInspector][ReadOnly] public float GlobalDmgRateToOHPlayer;
    //临时的附加的伤害倍率值
    [HideInInspector][ReadOnly] public float GlobalExDmgRate2Shield;
    [HideInInspector][ReadOnly] public float GlobalExDmgRate2Struct;
    //PAbTime相关调整的全局变量
    [HideInInspector][ReadOnly] public float GlobalPassiveAbCDRate;
    //结构/护盾值影响的全局变量，只考虑Mul结算
    [HideInInspector][ReadOnly] public float GlobalMaxShieldVRate = 1f;
    [HideInInspector][ReadOnly] public float GlobalMaxStructVRate = 1f;
    #endregion
    protected SpawnPool m_AbilityPool;
    //被动技能实例化对象放置点
    [HideInInspector][ReadOnly] public Transform GlobalPAbInstGroup;


    #region 场景碰撞相关
    /// <summary>
    /// 当前是否与其他场景物件有碰撞
    /// </summary>
    [HideInInspector][ReadOnly] public bool HasCollideObs;
    /// <summary>
    /// Normal of the first contact point from the latest collision enter or stay callback.
    /// </summary>
    [HideInInspector] public Vector3 OnColliNormal;
    /// <summary>
    /// 是否正在落入深渊内
    /// </summary>
    [HideInInspector][ReadOnly] public bool IsFallingIntoCliff;
    #endregion


    #region 行为限制相关变量
    /// <summary>
    /// Inspector grouping. IfCheckBehavLimImmune turns on the repeated-hit immunity counters used
    /// by CheckHitBackImmnue and CheckShutDownImmune; when it is false, both checks clear their
    /// immunity flag and return.
    /// </summary>
    [Foldout("行为限制相关设定", true)]
    [Tooltip("是否有连续控制免疫检测")] public bool IfCheckBehavLimImmune;
    [Foldout("行为限制相关设定", false)]
    [HideInInspector][ReadOnly] public bool Invincible;
    /// <summary>
    /// When true, StartHitBackForceMove returns early, and CheckBuffAndAdd drops incoming
    /// BehavLimit buffs whose DurationType is 0.
    /// </summary>
    [HideInInspector][ReadOnly] public bool UnStoppable;
    /// <summary>
    /// When true, BeForcedKeepMoving does nothing.
    /// </summary>
    [HideInInspector][ReadOnly] public bool IgnoreForceMovement;
    #region GeneralInmmuneBUff的预制体
    [HideInInspector][ReadOnly] public GameObject GeneralBehavLimBuffPre;
    [HideInInspector][ReadOnly] public GameObject GeneralUnstoppableBuffPre;
    protected GameObject GeneralIgnoreFMBuffPre;
    #endregion
    #region JudgeImmuneShutDown需要的参数内容
    /// <summary>
    /// 对Hardshutdown免疫状态计时开始
    /// </summary>
    [HideInInspector][ReadOnly] public bool IfImmuneShutDownNow;
    /// <summary>
    /// Seconds of shutdown immunity granted once the repeat threshold is passed, counted down by
    /// ImmuneShutDownTimer.
    /// </summary>
    protected float m_ImmuneShutDownTime = 6;
    protected float m_CurImmuneShutDownTime;
    /// <summary>
    /// 在连续生硬硬直debuff。
    /// </summary>
    protected bool m_InContinueShutDownCheck = true;
    /// <summary>
    /// 计时器，在进入生硬硬直时长中，如果进入新的，更新数值
    /// </summary>
    protected bool m_ContiShutDownCheckFlag;
    /// <summary>
    /// Time since the last counted shutdown, the window length (2 s) and the count inside the
    /// current window.
    /// </summary>
    protected float m_PassedTimeSinceLastShutDown;
    protected float m_TimeForCheckContinueShutDown = 2;
    protected float m_ContinueCurShutDownTimes;
    /// <summary>
    /// 连续生硬硬直的批次阈值,默认为3
    /// </summary>
    protected int m_MaxContiShutDownTimes = 3;
    #endregion
    #region JudgeImmunHitBack需要的参数
    /// <summary>
    /// 对击退免疫状态计时开始
    /// </summary>
    [HideInInspector][ReadOnly] public bool IfImmuneHitBackNow;
    /// <summary>
    /// Seconds of knock-back immunity, counted by ImmuneHitBackTimer.
    /// </summary>
    protected float m_ImmuneHitBackTime = 2;
    protected float m_CurImmuneHitBackTime;
    /// <summary>
    /// 在连续击退的检测时段中。
    /// </summary>
    protected bool m_InContinueHitBackCheck = true;
    /// <summary>
    /// 计时器，在进入击退时长中，如果进入新的，更新数值
    /// </summary>
    protected bool m_ContiHitBackCheckFlag;
    /// <summary>
    /// Time since the last counted knock-back, the 1.8 s window, and how many knock-backs fell
    /// inside it.
    /// </summary>
    protected float m_PassedTimeSinceLastHitBack;
    protected float m_TimeForCheckContinueHitBack = 1.8f;
    protected float m_ContinueCurHitBackTimes;
    /// <summary>
    /// 连续击退的批次阈值,默认为4
    /// </summary>
    protected int m_MaxContiHitBackTimes = 4;
    #endregion
    #region 受强制位移整体管控相关参数
    /// <summary>
    /// True from the start of a knock-back until AfterHitBackFinished clears it, whether the
    /// knock-back ends normally or through StopBeingForcedMoveOnce.
    /// </summary>
    [HideInInspector][ReadOnly] public bool IsBeingHittedBack;
    protected Coroutine m_ForceMoveCoro;
    protected BehavLimitDebuff m_behavLimBuffByForceMove;
    /// <summary>
    /// While true, Update pushes ForceKeepMoveingVec times ForceKeepMovingVelocity into the
    /// Rigidbody each frame, and StopMoving does nothing.
    /// </summary>
    protected bool BeingForcedMoveFlag = false;
    protected Vector3 ForceKeepMoveingVec;
    protected float ForceKeepMovingVelocity = 8f;
    /// <summary>
    /// Target speed and duration of the second, slower knock-back phase. DoCurveSpdDisplace may
    /// lower these for one run, then restores them from the Origin values below.
    /// </summary>
    protected float HitBackStage2V = 3f;
    protected float HitBackStage2Time = 0.2f;
    protected float OriginHitBackStage2Vel = 3f;
    protected float OriginHitBackStage2Time = 0.2f;
    /// <summary>
    /// Tweens that drive ForceKeepMovingVelocity during the two phases. StopBeingForcedMoveOnce
    /// pauses both.
    /// </summary>
    protected Tweener ForceMoveTwStage1, ForceMoveTwStage2;

    protected Coroutine m_DashMoveCoro;
    protected Buff m_BehavLimBuffByDash;
    /// <summary>
    /// Removed together with the knock-back debuff whenever a forced move ends or is cut off.
    /// </summary>
    protected Buff m_UnStoppableBuffByDash;

    #endregion
    #region 行为能力的限制状态
    /// <summary>
    /// Final move permission read by Move, derived only from MoveConditionByGO in JudgeCanMove.
    /// </summary>
    [HideInInspector][ReadOnly]public bool CanMove = true;
    /// <summary>
    /// False while LimitMovingGOList has any entry. Each BanCanMoveByGo call adds one entry without
    /// a duplicate check, so every ban needs its own matching RecoverCanMoveByGo.
    /// </summary>
    [HideInInspector][ReadOnly]public bool MoveConditionByGO = true;
    /// <summary>
    /// 哪些哪些GO限制自身的移动
    /// </summary>
    [HideInInspector][ReadOnly]public List<GameObject> LimitMovingGOList = new List<GameObject>();
    /// <summary>
    /// Final fire permission, derived only from CanFireByOutsideGo in JudgeCanFire. The base ban
    /// and recover hooks for firing are empty.
    /// </summary>
    [HideInInspector][ReadOnly]public bool CanFire = true;
    [HideInInspector][ReadOnly] public bool CanFireByTerrain = true;
    /// <summary>
    /// 是否会被某个物体限制
    /// </summary>
    [HideInInspector][ReadOnly]public bool CanFireByOutsideGo = true;
    /// <summary>
    /// 哪些物体限制自身射击能力
    /// </summary>
    [HideInInspector][ReadOnly]public List<GameObject> LimitFireGOList = new List<GameObject>();
    /// <summary>
    /// Checked first by FlipBodyByToward. It follows CanFlipBodyByGo, which stays false until
    /// LimitFlipBodyGoList is empty.
    /// </summary>
    [HideInInspector][ReadOnly] public bool CanFlipBody = true;
    [HideInInspector][ReadOnly] public bool CanFlipBodyByGo = true;
    [HideInInspector][ReadOnly] public List<GameObject> LimitFlipBodyGoList = new List<GameObject>();
    #endregion
    #endregion


    #region 处决管控,其他各种组件类型影响的更高一级状态
    /// <summary>
    /// Mirrors whether ShutDownBuffList is non-empty, recomputed by JudgeIsShutDown after each add
    /// or remove.
    /// </summary>
    [HideInInspector][ReadOnly] public  bool IsShutDown;
    /// <summary>
    /// When true, Death returns before doing anything.
    /// </summary>
    [HideInInspector][ReadOnly]public bool AvaDeathLock;
    #endregion
    #region 受伤与死亡管理相关
    /// <summary>
    /// Last hurt or heal source category. Hurt and heal both overwrite it, so it only describes the
    /// most recent event.
    /// </summary>
    [HideInInspector][ReadOnly]public ClassOfHurtHealSource HurtHealSourceClassThisTime;
    /// <summary>
    /// Set by GetHurtSourceObj. Used for kill credit in TotalTriggerKillerOnKillPAb and to pick the
    /// attacker's bonus rates in CheckHurtRateBySpecificPAb.
    /// </summary>
    [HideInInspector][ReadOnly]public BasicAvatar AvaHurtMeThisTime;
    [HideInInspector][ReadOnly]public Projectile.BasicProjectile ProHurtMeThisTime;
    [HideInInspector][ReadOnly]public Buff BuffHurtMeThisTime;
    [HideInInspector][ReadOnly]public BasicTrap TrapHurtMeThisTime;
    
    //被治疗时
    [HideInInspector][ReadOnly]public BasicAvatar AvaHealMeThisTime;
    [HideInInspector][ReadOnly]public Projectile.BasicProjectile ProHealMeThisTime;
    [HideInInspector][ReadOnly]public Buff BuffHealMeThisTime;
    #endregion
    

    #region 面左面右，武器锚等部位点操作tap
    /// <summary>
    /// Direction that Move multiplies by CurMoveSpeed.
    /// </summary>
    protected Vector3 m_MoveVec;
    /// <summary>
    /// Right or Left facing, set to Right in OriginalInitAvatar and changed by FlipBodyByToward.
    /// </summary>
    [ReadOnly]public CharacterToward CharaToward;//tap


    public StructOfBody BodyStruct;
    #endregion
    #region 底层系统的组件
    protected Animator AvatarAnim;
    protected SpriteCustomRender BaseSpriteCR;
    #endregion



    #region 多个组件需要访问的本体信息
    /// <summary>
    /// AssignCurPools fills the buff, audio and component pools, but not this one.
    /// </summary>
    [HideInInspector][ReadOnly]public SpawnPool ProPool;
    [HideInInspector][ReadOnly]public SpawnPool GpCompPool;
    [HideInInspector][ReadOnly]public SpawnPool AudioPool;

    [HideInInspector] public bool IgnoreAllPro;


    [Tooltip("特效位置点:顶部")]public Transform VEffectTrans_Top;
    [Tooltip("特效位置点:中心")]public Transform VEffectTrans_Center;
    [Tooltip("特效位置点:底部")]public Transform VEffectTrans_Bottom;
    #endregion

    #region 透明度管控部分
    /// <summary>
    /// 是否开启隐身/ 开启透明度模式
    /// </summary>
    [HideInInspector] public bool IsInvisible;
    #endregion

    #region 当自身角色死亡时的，临时附着物件，UI，以及JPS了状态恢复
    /// <summary>
    /// Parent transform for gizmos and effects attached by GetGizmosAttachToSelf and
    /// GetEffectObjAttachToSelf.
    /// </summary>
    [Tooltip("被临时依附的物件组位置")]public Transform AttachedStuffTrans;
    /// <summary>
    /// Tracked so that DealAttachedStuffOnDeath can detach each attached object when the avatar
    /// dies.
    /// </summary>
    protected List<BasicGizmos> AttachedGizmosList=new List<BasicGizmos>();
    protected List<EffectAnimObj> AttachedEffecObjList=new List<EffectAnimObj>();


    /// <summary>
    /// Wraps a BasicAvatarSaveData snapshot, which also carries the saved state of the avatar's
    /// buffs, in a container for the midway save.
    /// </summary>
    public override SaveDataContainer ExtractMidway()
    {
       var bavasData = new BasicAvatarSaveData(this);
       var container = new SaveDataContainer(bavasData);
        return container;
    }

    /// <summary>
    /// Restores base state, then runs InitAvatar again so components, prefabs and flags are
    /// reacquired.
    /// </summary>
    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);
        InitAvatar();
    }

    /// <summary>
    /// Save payload that extends the base object data with one saved container per active buff.
    /// </summary>
    public class BasicAvatarSaveData : BasicObjSaveData
    {
       public List<SaveDataContainer> BuffSaveDataContainers;

        
        /// <summary>
        /// A null avatar leaves BuffSaveDataContainers null rather than empty.
        /// </summary>
        public BasicAvatarSaveData(BasicAvatar _ava) : base(_ava)
        {
            if (_ava == null) return;
            // Concatenates seven buff lists in a fixed order and asks each buff for its own save
            // container. ShutDownBuffList and Lv2HitBackDebuffList are not included here.
            BuffSaveDataContainers = _ava.PropertyBuffList.Concat(_ava.PropertyDebuffList)
                .Concat(_ava.HotBuffList).Concat(_ava.DotDebuffList)
                .Concat(_ava.BehavLimitDebuffList).Concat(_ava.SpecialStateBuffList)
                .Concat(_ava.BuffPropertyEffectbuffList).Select(n => n.ExtractMidway()).ToList();
        }
    }

    #endregion
    #endregion
    #region 生成，死亡等回调函数

    /// <summary>
    /// 通过死亡周期，消失方法来完成回调的，会自己调用
    /// </summary>
    public delegate void OnDespawnRemoveRelationHandle(BasicAvatar ba);
    /// <summary>
    /// 当角色死亡，消失时，会清楚注册在我身上的绝大部分特效回调
    /// </summary>
    public event OnDespawnRemoveRelationHandle OnDespawnRR;

    /// <summary>
    /// On pool spawn, marks the avatar Spawned and Alive and fetches the scene pools before any
    /// buff is spawned.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        SpawnState = StateOfSpawn.Spawned;
        AvatarTotalState = TotalStateOfAvatar.Alive;
        AssignCurPools();
    }
    /// <summary>
    /// On pool despawn, clears only the property buff and debuff lists, fires the despawn event
    /// once, and turns off both colliders.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        SpawnState = StateOfSpawn.Despawned;
        PropertyBuffList.Clear();
        PropertyDebuffList.Clear();



        // Invoke, then drop every subscriber, so handlers run at most once per spawn cycle and
        // have to resubscribe after the next spawn.
        if (OnDespawnRR != null)
        {
            OnDespawnRR(this);
            OnDespawnRR = null;
        }

        


        ToggleSelfRigiCollider(false);
        ToggleSelfLogicCollider(false);

    }
    /// <summary>
    /// Reads the buff, audio and gameplay-component pools from the scene singleton.
    /// MainLevelScene.Instance must exist when the avatar spawns.
    /// </summary>
    public virtual void AssignCurPools ()
    {
        BuffPool = MainLevelScene.Instance.BuffPool;
        AudioPool = MainLevelScene.Instance.AudioPool;
        GpCompPool = MainLevelScene.Instance.GPComponentPool;

    }
    public virtual void AssignAvaToward(CharacterToward toward)
    {

    }


    #endregion
    #region 角色本体相关物理状态系统
    /// <summary>
    /// Only the init gate lives here. Subclasses add physics work after calling base.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if(!CharacterInitCompleted) { return; }

        
    }
    /// <summary>
    /// Per-frame work runs in this order: buff expiry, knock-back window and immunity timers,
    /// shutdown window and immunity timers, then the forced-move velocity.
    /// </summary>
    protected virtual void Update()
    {
        if (!CharacterInitCompleted) { return; }
        #region BUFF的计时器
        // Each list is checked for buffs whose FinishTime has passed. BuffPropertyEffectbuffList
        // is not timed here.
        BuffTimer(PropertyBuffList);
        BuffTimer(PropertyDebuffList);
        BuffTimer(HotBuffList);
        BuffTimer(DotDebuffList);
        BuffTimer(BehavLimitDebuffList);
        BuffTimer(SpecialStateBuffList);
        #endregion
        #region 连续生硬的批次计时器(Hitback）
        // The window timer runs before the immunity timer, so a window that expires this frame is
        // already closed when the next hit arrives.
        CheckContinueHitBackTimer();
        ImmuneHitBackTimer();
        #endregion
        #region 计时器
        CheckContinueShutDownTimer();
        ImmuneShutDownTimer();
        #endregion
        // Reapplies the tweened knock-back velocity every frame so that other velocity writes
        // between frames are overridden.
        if(BeingForcedMoveFlag == true)
        {
            ForcedToMoveByCurveRigSpd();
        }
        
    }
    /// <summary>
    /// Resets the per-frame forced-displacement budget that BeForcedKeepMoving spends, so the speed
    /// cap is checked per frame, not over the whole push.
    /// </summary>
    protected virtual void LateUpdate()
    {
        //清零角色强制位置的数值。
        accumRigForceMoveDisInAFrame = 0;
    }
    //====================
    #region 能力值相关函数
    #region PreInit=>应该是全局初始化
    public virtual void PreInitPropertyData()
    {
        #region 全局的能力值调整倍率赋值
        // Multiplicative globals start at 1 and additive ones at 0, so the first EffectOn* pass
        // yields the Ori values unchanged.
        GlobalMoveSpeedRate = 1;
        GlobalDamageRate = 1;
        GlobalAttackSpeedRate = 1;
        GlobalAccuracyRate = 1;
        GlobalProSpdRate = 1;
        GlobalHitForceRate = 1;
        GlobalHitTimeRate = 1;
        GlobalPassiveAbCDRate = 1;
        GlobalDmgVoidDeltaValue = 0;
        GlobalCritChanceDeltaValue = 0;
        GlobalCritDmgDeltaValue = 0;
        GlobalDmgRateToDotObj = 1;
        GlobalFalmeDotDmgRate = 1;
        GlobalDmgRateToOHPlayer = 1f;
        // Additive, so 0 is neutral, as with the extra-damage globals below.
        GlobalShutDownTimeRate = 0;
        GlobalExDmgRate2Shield = 0;
        GlobalExDmgRate2Struct = 0;
        #endregion
        #region 能力值上下限设定,先固定下来，暂时不改
        // Rewrites every clamp range to fixed values. Any inspector or subclass change made before
        // this call is lost.
        MoveSpeedUpperLim = 12f;
        AtkSpeedUpperLim = 0.05f;
        DmgVoidRateUpperLim = 0.75f;
        CritChanceUpperLim = 1f;
        CritDmgUpperLim = 10f;
        AccuracyUpperLim = 30f;
        ProSpdUpperLim = 200f;
        HitForceUpperLim = 25f;
        HitTimeUpperLim = 2f;
        UpperLim_ExDmgRate2Shield = 3f;
        UpperLim_ExDmgRate2Struct = 3f;
        MoveSpeedLowerLim = 1.5f;
        DamageValueLowerLim = 1;
        AtkSpeedLowerLim = 2.5f;
        DmgVoidRateLowerLim = -0.75f;
        CritChanceLowerLim = 0f;
        CritDmgLowerLim = 1f;
        AccuracyLowerLim = 0f;
        ProSpdLowerLim = 0f;
        HitForceLowerLim = 1f;
        HitTimeLowerLim = 0.1f;
        LowerLim_ExDmgRate2Shield = -3;
        LowerLim_ExDmgRate2Struct = -3;
        #endregion
        #region dot，火，硬直等效果相关的参数
        // The Ori and Cur values for the DoT, flame, shutdown and extra-damage rates are reset to
        // neutral: 1 for multipliers, 0 for additive rates.
        OriDmgRateToDotObj = 1;
        CurDmgRateToDotObj = 1;
        OriFlameDotDmgRate = 1;
        OriExDmgRate2Shield = 0;
        OriExDmgRate2Struct = 0;
        CurFlameDotDmgRate = 1;
        OriDmgRateToShutDownObj = 1;
        CurDmgRateToShutDownObj = 1;
        CurShutDownTimeRate = 1;
        CurExDmgRate2Shield = 0;
        CurExDmgRate2Struct = 0;
        #endregion
        // Max shield and structure start at 0 and are only filled once EffectOnMaxShieldV and
        // EffectOnMaxStructV run.
        CurMaxShieldV = 0;
        CurMaxStructV = 0;
    }
    #endregion
    /// <summary>
    /// 从配置表。json格式。获取角色的初始化属性值和装备栏
    /// </summary>
    public virtual void InitAvatar()
    {
        // Entry point used by ResetMidway, and overridable so subclasses can load data before or
        // after the base setup.
        OriginalInitAvatar();
    }
    /// <summary>
    /// Caches components from BaseSprite and the root, finds the BuffGroup and AbilityInstGroup
    /// children by name, initializes both collision detectors, loads the general buff prefabs, then
    /// resets avatar flags.
    /// </summary>
    protected virtual void OriginalInitAvatar()
    {
        // BaseSprite must carry an Animator, because EffectOnAtkSpeed writes to AvatarAnim without
        // a null check.
        AvatarAnim = BaseSprite.GetComponent<Animator>();
        BaseSpriteCR = BaseSprite.GetComponent<SpriteCustomRender>();
        m_rigid = GetComponent<Rigidbody>();
        CharaToward = CharacterToward.Right;
        // transform.Find returns null if the child is missing; the name must match exactly.
        MyBuffGroupParent = transform.Find("BuffGroup");
        GlobalPAbInstGroup = transform.Find("AbilityInstGroup");
        InitSelfCollDetecter();
        //[T2,3,2]=>给BasePoint装配avaSelfCollDetecter组件
        BasePoint.GetComponent<AvaSelfCollDetecter>().InitData(this);
        // The four shared state prefabs are taken from BuffPrefabBase's loaded assets. They are
        // cast with "as", so an asset of another type gives null.
        GeneralInvincibleBuffPre = BuffPrefabBase.Instance.InvincibleBuffPre.Asset as GameObject;
        GeneralBehavLimBuffPre = BuffPrefabBase.Instance.HitBackBehavLimBuffPre.Asset as GameObject;
        GeneralUnstoppableBuffPre = BuffPrefabBase.Instance.UnstopableBuff.Asset as GameObject;
        GeneralIgnoreFMBuffPre = BuffPrefabBase.Instance.IgnoreForceMoveBuffPre.Asset as GameObject;
        // Called last, so the state flags are reset after every component reference is in place.
        InitAvatarData();
    }
    /// <summary>
    /// 初始化角色的状态
    /// </summary>
    public virtual void InitAvatarData()
    {
        // Clears the cliff-fall and invisibility flags. Subclasses extend this with their own
        // per-spawn state.
        IsFallingIntoCliff = false;

        IsInvisible = false;
    }
    /// <summary>
    /// [T2,3,2]初始化自身碰撞检测组件=>初始化结构/护盾伤害量
    /// </summary>
    protected virtual void InitSelfCollDetecter()
    {
        // An avatar with no LogicCollider skips this initialization, while BasePoint's detector is
        // still initialized by the caller.
        if (!LogicCollider) return;
        LogicCollider.GetComponent<AvaSelfCollDetecter>().InitData(this);
    }
    #endregion
    /// <summary>
    /// 改变基础位置锚点的位置
    /// </summary>
    /// <param name="pos"></param>
    public void ResetBasePointPosition(Vector3 pos)
    {
        // No-op when BasePoint is unset.
        if (!BasePoint) return;
        BasePoint.position = pos;
    }
    #region 角色位移，状态限制值函数

    #region Rigidody的位移系统相关
    /// <summary>
    /// 物体自身移动的函数。数值会一直被用于下一次物理循环中
    /// </summary>
    virtual public void Move()
    {
        // Sets the velocity from the stored direction and current speed. The value persists into
        // later physics steps until something else overwrites it.
        if (CanMove == false) return;
        AssignRigiVelocity(m_MoveVec * CurMoveSpeed);
    }
    /// <summary>
    /// 通过清零速度值影响角色停止移动的函数
    /// </summary>
    virtual public void StopMoving()
    {

        // Ignored during a knock-back, so the tweened push can't be cancelled by ordinary stop
        // calls; StopBeingForcedMoveOnce zeroes the velocity itself first.
        if(BeingForcedMoveFlag == true) { return; }
        AssignRigiVelocity(Vector3.zero);

    }
    /// <summary>
    /// 赋予角色刚体一定的速率
    /// </summary>
    /// <param name="velocity"></param>
    virtual public void AssignRigiVelocity(Vector3 velocity)
    {
        // Scales the vector down to the cap without changing its direction. For example, (60,0,0)
        // has magnitude 60 > 45, so gearIndex is 0.75 and the result is (45,0,0).
        float curSpdVlue = velocity.magnitude;
        float gearIndex = 1;
        if(curSpdVlue> RigidVelocityUpperLim) { gearIndex = RigidVelocityUpperLim / curSpdVlue; }
        Vector3 finalVelocity = velocity * gearIndex;


        // Both branches of the class check give the same vector, so player and non-player avatars
        // get identical velocities here.
        m_rigid.velocity = ClassType == TypeOfClass.Player ? finalVelocity : finalVelocity;
    }
    virtual public void PlusRigidVelocity(Vector3 velocity)
    {
        // Adds to the running sum and then caps only the value written to the Rigidbody. For
        // example, sums of (30,0,0) and then (30,0,0) become (60,0,0), written as (45,0,0).
        curAccumulatedRigiSpd += velocity;
        float curSpdVlue = curAccumulatedRigiSpd.magnitude;
        float gearIndex = 1;
        if (curSpdVlue >RigidVelocityUpperLim) { gearIndex = RigidVelocityUpperLim / curSpdVlue; }
        Vector3 finalVelocity = curAccumulatedRigiSpd * gearIndex;
        m_rigid.velocity = finalVelocity;
    }
    #endregion
    #region 处决状态机相关，限制行为状态解除机制implement
    /// <summary>
    /// 全面暂停在行为树的执行（如Enemy继承）
    /// </summary>
    virtual public void SuspendAllBehaviour()
    {
        // Base version only stops movement; subclasses extend it to halt their behaviour.
        StopMoving();

    }
    /// <summary>
    /// 由Buff的附加效果改变角色的状态
    /// </summary>
    /// <param name="b"></param>
    virtual public void ShutDownByBuff(BehavLimitDebuff b)
    {

        // Records the debuff in the side list for its sub-class, skipping duplicates, before the
        // shutdown state is recomputed.
        switch (b.Lv2BehavLimSubClass)
        {
            case BehavLimitDebuff.SubClassOfLv2BehavLim.NormalLv2Limit:
                if (Lv2HitBackDebuffList.Contains(b) == false) 
                {
                    Lv2HitBackDebuffList.Add(b); 
                } 
                break;
            case BehavLimitDebuff.SubClassOfLv2BehavLim.ShutDownDebuff:
                if (ShutDownBuffList.Contains(b) == false) 
                {
                    ShutDownBuffList.Add(b);
                    
                } 
                break;
        }

        // The order matters: IsShutDown is updated first, then movement stops, and then move and
        // fire are banned with the buff's GameObject as the key.
        JudgeIsShutDown();
        SuspendAllBehaviour();
        BanAllBehaviourByBuff(b);
    }
    
    /// <summary>
    /// 由Buff的附加效果，改变角色的状态
    /// </summary>
    /// <param name="b"></param>
    virtual public void RecoverShutDownByBuff(BehavLimitDebuff b)
    {
        // Mirror of ShutDownByBuff: drop the debuff from its side list, recompute IsShutDown, then
        // lift the bans keyed by the same GameObject.
        switch(b.Lv2BehavLimSubClass)
        {
            case BehavLimitDebuff.SubClassOfLv2BehavLim.NormalLv2Limit:
                if (Lv2HitBackDebuffList.Contains(b) == true)
                {
                    Lv2HitBackDebuffList.Remove(b);
                }
                break;
            case BehavLimitDebuff.SubClassOfLv2BehavLim.ShutDownDebuff:
                if (ShutDownBuffList.Contains(b) == true)
                {
                    ShutDownBuffList.Remove(b);
                    
                }
                break;
        }

       
        // IsShutDown only goes false once ShutDownBuffList is empty, even if other shutdown
        // debuffs are still banning movement through their own GameObjects.
        JudgeIsShutDown();
        RecoverAllBehavByB(b);
    }

    virtual public void BanAllBehaviourByBuff(Buff b)
    {

        // The buff's GameObject is the key that RecoverAllBehavByB must later pass back to lift
        // the same bans.
        BanCanMoveByGo(b.gameObject);
        BanFireByGo(b.gameObject);

    }
    virtual public void RecoverAllBehavByB(Buff b)
    {
        RecoverCanMoveByGo(b.gameObject);
        RecoverCanFireByGo(b.gameObject);
    }
    #region 移动限制
    /// <summary>
    /// 禁止移动，但是能使用主动技，继续使用弹道技能，继续翻转
    /// </summary>
    /// <param name="go"></param>
    virtual public void BanCanMoveByGo(GameObject go)
    {
        // Stops first, then records the blocker and recomputes CanMove. The same GameObject can be
        // added more than once.
        StopMoving();
        LimitMovingGOList.Add(go);
        MoveConditionByGO = false;
        JudgeCanMove();
    }
    /// <summary>
    /// 重新添加对角色Can Move控制的恢复状态
    /// </summary>
    /// <param name="go"></param>
    virtual public void RecoverCanMoveByGo(GameObject go)
    {
        // List.Remove takes out a single occurrence, so a GameObject banned twice still blocks
        // movement after one recover call.
        if (LimitMovingGOList.Contains(go) == true)
        {
            LimitMovingGOList.Remove(go);
        }
        
        // Movement comes back only when no blocker of any kind is left.
        if (LimitMovingGOList.Count == 0)
        {
            MoveConditionByGO = true;
        }
        JudgeCanMove();
    }
    #endregion
    #region 射击限制

    /// <summary>
    /// 失去射击能力
    /// </summary>
    /// <param name="go"></param>
    virtual public void BanFireByGo(GameObject go)
    {
    }
    /// <summary>
    /// 恢复射击能力
    /// </summary>
    /// <param name="go"></param>
    virtual public void RecoverCanFireByGo(GameObject go)
    {
    }
    #endregion

    virtual public void BanCanBeForcedMoveByBuff(Buff b)
    {
    }
    virtual public void RecoverCanBeMovedByBuff(Buff b)
    {
    }
    #region 后撤翻转状态下的 限制
    /// <summary>
    /// 禁止翻转
    /// </summary>
    /// <param name="go"></param>
    virtual public void BanCanFlipBodyByGo(GameObject go)
    {
        // Same keyed-blocker pattern as movement: each blocking GameObject is listed, and flipping
        // stays off while any remain.
        LimitFlipBodyGoList.Add(go);
        CanFlipBodyByGo = false;
        JudgeCanFlipBody();
    }
    virtual public void RecoverFlipBodyByGo(GameObject go)
    {
        if (LimitFlipBodyGoList.Contains(go) == true)
        {
            LimitFlipBodyGoList.Remove(go);
        }
        if (LimitFlipBodyGoList.Count == 0)
        {
            CanFlipBodyByGo = true;
        }
        JudgeCanFlipBody();
    }
    #endregion


    #region 处决状态判定
    /// <summary>
    /// 判定是否进入处决状态(进入，退出设计：进入SD Buff， 退出：SD Time结束)
    /// </summary>
    virtual public void JudgeIsShutDown()
    {
        // True while at least one shutdown debuff is listed.
        if (ShutDownBuffList.Count == 0)
        {
            IsShutDown = false;
        }
        else
        {
            IsShutDown = true;
        }

    }
    #endregion
    #region 最终判定，我能不能干啥事
    virtual public void JudgeCanMove()
    {
        // Kept as a separate step so subclasses can fold in further conditions besides the
        // GameObject blockers.
        if (MoveConditionByGO == true)
        {
            CanMove = true;
        }
        else
        {
            CanMove = false;
        }
    }
    virtual public void JudgeCanFire()
    {
        if (CanFireByOutsideGo == true)
        {
            CanFire = true;
        }
        else
        {
            CanFire = false;
        }
    }
    virtual public void JudgeCanFlipBody()
    {
        if (CanFlipBodyByGo == true)
        {
            CanFlipBody = true;
        }
        else
        {
            CanFlipBody = false;
        }
    }
    #endregion
    #endregion
    #endregion
    #endregion

    #region 角色当前死亡后，对leave的临时附着物等，附着点的设置/获取与取消
    /// <summary>
    /// 让ava身上的东西，跟着父对象的位置进行变动
    /// </summary>
    /// <param name="giz"></param>
    public void GetGizmosAttachToSelf(BasicGizmos giz)
    {
        // Reparents to AttachedStuffTrans so the object follows the avatar, and tracks it once.
        giz.transform.parent = AttachedStuffTrans;
        if(AttachedGizmosList.Contains(giz) == false)
        {
            AttachedGizmosList.Add(giz);
        }
    }

    public void RemoveAttachedGiz(BasicGizmos giz)
    {

        // Unparents to the scene root and stops tracking.
        giz.transform.parent = null;
        if(AttachedGizmosList.Contains(giz) == true)
        {
            AttachedGizmosList.Remove(giz);
        }
    }


    public void GetEffectObjAttachToSelf(EffectAnimObj effect)
    {
        // Same pattern as gizmos, for effect animation objects.
        effect.transform.parent = AttachedStuffTrans;
        if (AttachedEffecObjList.Contains(effect) == false)
        {
            AttachedEffecObjList.Add(effect);
        }
    }

    public void RemoveAttachedEffectObj(EffectAnimObj effect)
    {
        effect.transform.parent = null;
        if (AttachedEffecObjList.Contains(effect) == true)
        {
            AttachedEffecObjList.Remove(effect);
        }
    }
    public void DealAttachedStuffOnDeath()
    {
        // Asks every attached object to detach itself, then clears both lists so later deaths or
        // spawns start empty.
        for(int i = 0; i < AttachedGizmosList.Count; i++)
        {
            AttachedGizmosList[i].DetachFromTargetAva();
        }
        for (int i = 0; i < AttachedEffecObjList.Count; i++)
        {
            AttachedEffecObjList[i].DetachFromTargetAva();
        }

        AttachedGizmosList.Clear();
        AttachedEffecObjList.Clear();
    }
    #endregion

    #region 角色本体获取自身身上指定点位置的相关函数
    public virtual Vector3 GetPointOnSelfByRandom(Vector3 vec, float disRate)
    {
        // Returns an offset from the avatar, not a world position: the direction comes from vec
        // and the length is the capsule radius (0.5 if there is no RigiCollider) times disRate.
        // For example, vec (3,4,0), radius 0.4 and disRate 0.5 give (0.12,0.16,0).
        float distance = 0.5f;
        if (RigiCollider)
        {
            distance = RigiCollider.GetComponent<CapsuleCollider>().radius;
        }
        return vec.normalized * distance * disRate;
    }
    #endregion

    #region 角色本体获取外界伤害与友善影响值的方法，hitback，被伤害，回血等

    /// <summary>
    /// 【一级伤害判定API】从攻击技能动画脚本中调用的，兼容打击感触发组件，来调用触发攻击
    /// </summary>
    public virtual void TriggerNormalAttack() { }

    
    /// <summary>
    /// [3级对象伤害判定API]解释护盾/血量值
    /// </summary>
    /// <param name="targetV">目标值</param>
    public virtual void AdjustCurShieldV(int targetV) { }
    /// <summary>
    /// [2级对象伤害判定API]解释角色结构值，不用与Current比较，不用专门解释相关值，表现层渐变
    /// </summary>
    /// <param name="targetV">目标值</param>
    public virtual void AdjustCurStructV(int targetV) { }
    public virtual void LogOutHurtInfo(int dmgV)
    {
        switch (HurtHealSourceClassThisTime)
        {
            case ClassOfHurtHealSource.AvaDirHurt:
                string sourceName1 = AvaHurtMeThisTime.name;
                break;
            case ClassOfHurtHealSource.ProDirHurt:
                string sourceName2 = ProHurtMeThisTime.name;
                if (ProHurtMeThisTime.OwnerType == Projectile.BasicProjectile.TypeOfOwner.Trap)
                {
                    if (ProHurtMeThisTime.RelativeTrap)
                    {
                        sourceName2 = ProHurtMeThisTime.RelativeTrap.name;
                    }
                }
                else
                {
                    sourceName2 = ProHurtMeThisTime.RelativeAvatar.name;
                }
                break;
            case ClassOfHurtHealSource.BuffDirHurt:
                string sourceName3 = BuffHurtMeThisTime.name;
                if (BuffHurtMeThisTime.OwnerClass == Buff.ClassOfOwner.Avatar)
                {
                    if (BuffHurtMeThisTime.MyAvatarOwner) { sourceName3 = BuffHurtMeThisTime.MyAvatarOwner.name; }
                }
                if (BuffHurtMeThisTime.OwnerClass == Buff.ClassOfOwner.Trap)
                {
                    if (BuffHurtMeThisTime.MyTrapOwner) { sourceName3 = BuffHurtMeThisTime.MyTrapOwner.name; }
                }
                break;
            case ClassOfHurtHealSource.TrapDirHurt:
                string sourceName4 = TrapHurtMeThisTime.name;
                break;
        }
    }
    /// <summary>
    /// 这是一个只能被其他对象调用的方法函数,专属来处理角色面对各种攻击的情况
    /// </summary>

    public virtual void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos)
    {
        // The passive abilities run first, and any one that reports ConditionOfWork blocks the
        // hurt. A blocked or invalid hit shows the "ineffective attack" tip instead.
        if (AvatarTotalState == TotalStateOfAvatar.Dead) { return; }
        // The returned value is a count of on-hit passive abilities whose work condition held;
        // only zero lets damage through.
        int isTriggerShildReplePAb = TriggerOnBeHittedPAb<T>(sourceObj, dmgVType, damage);

        // Both the invincibility/death test and the ability count must pass for Hurt to run.
        if (IfPassHurtCondition<T>(sourceObj, dmgVType, damage) && isTriggerShildReplePAb == 0)
        {
            Hurt<T>(sourceObj, dmgVType,damage, causeDmgPos, true);
        }
        else
        {
            ShowInvalidAtkTip();
        }
    }
    public virtual void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // Same flow as the overload above, except the caller can skip the on-hit passive abilities
        // and pass that choice on to Hurt.
        if (AvatarTotalState == TotalStateOfAvatar.Dead) { return; }
        int isTriggerShildReplePAb = 0;
        // With ifTriggerPAb false the count stays 0, so only the invincibility/death test decides.
        if (ifTriggerPAb)
        {
            isTriggerShildReplePAb = TriggerOnBeHittedPAb<T>(sourceObj, dmgVType, damage);
        }

        if (IfPassHurtCondition<T>(sourceObj,dmgVType, damage) && isTriggerShildReplePAb == 0)
        {
            Hurt<T>(sourceObj, dmgVType, damage, causeDmgPos,ifTriggerPAb);
        }
        else
        {
            ShowInvalidAtkTip();
        }
    }
    /// <summary>
    /// 核查角色是否接收伤害
    /// </summary>
    /// <param name="sourceObj"></param>
    /// <param name="dmgVType"></param>
    /// <param name="damage"></param>
    /// <returns></returns>
    public virtual bool IfPassHurtCondition<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage)
    {
        // Invincibility and death are the only base refusals; subclasses may add more.
        if(Invincible == true || AvatarTotalState == TotalStateOfAvatar.Dead) { return false; }
        return true;
    }
    /// <summary>
    /// 假设拒绝伤害时处理的事件
    /// </summary>
    public virtual void CustomFuncIfNotAcceptHurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage) { }

    /// <summary>
    /// 获取来自对象(具体对象)类型的hurt，healSource信息
    /// </summary>
    public void GetHurtSourceObj<T>(T sourceObj, Vector3 hittedPos)
    {
        // All four source references are cleared first, so fields left over from an earlier hit
        // don't leak into this one.
        AvaHurtMeThisTime = null;
        ProHurtMeThisTime = null;
        BuffHurtMeThisTime = null;
        TrapHurtMeThisTime = null;
        // The branch is chosen from the compile-time T, not the runtime type. A projectile passed
        // as object or Component falls through to Null.
        if (typeof(T) == typeof(BasicAvatar) || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            AvaHurtMeThisTime = sourceObj as BasicAvatar;
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.AvaDirHurt;
        }
        else if (typeof(T) == typeof(Projectile.BasicProjectile) || typeof(T).IsSubclassOf(typeof(Projectile.BasicProjectile)))
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.ProDirHurt;
            ProHurtMeThisTime = sourceObj as Projectile.BasicProjectile;
            // Projectile damage is credited to the owning avatar for the four avatar-side owner
            // types, or to the trap for Trap; other owner types leave both null.
            switch (ProHurtMeThisTime.OwnerType)
            {
                case Projectile.BasicProjectile.TypeOfOwner.Weapon:
                case Projectile.BasicProjectile.TypeOfOwner.Avatar:
                case Projectile.BasicProjectile.TypeOfOwner.BodyEquipment:
                case Projectile.BasicProjectile.TypeOfOwner.PAbAct:
                    AvaHurtMeThisTime = ProHurtMeThisTime.RelativeAvatar;
                    break;
                case Projectile.BasicProjectile.TypeOfOwner.Trap:
                    TrapHurtMeThisTime = ProHurtMeThisTime.RelativeTrap;
                    break;
            }

        }
        else if (typeof(T) == typeof(Buff) || typeof(T).IsSubclassOf(typeof(Buff)))
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.BuffDirHurt;
            BuffHurtMeThisTime = sourceObj as Buff;
            switch (BuffHurtMeThisTime.OwnerClass)
            {
                case Buff.ClassOfOwner.Avatar:
                    AvaHurtMeThisTime = BuffHurtMeThisTime.MyAvatarOwner;
                    break;
                case Buff.ClassOfOwner.Trap:
                    TrapHurtMeThisTime = BuffHurtMeThisTime.MyTrapOwner;
                    break;
            }
        }
        else if (typeof(T) == typeof(BasicAbAction) || typeof(T).IsSubclassOf(typeof(BasicAbAction)))
        {
            // If an action has both an avatar owner and a relative trap, the trap check runs
            // second and wins the category.
            BasicAbAction bact = sourceObj as BasicAbAction;
            if (bact.MyAvaOwner)
            {
                AvaHurtMeThisTime = bact.MyAvaOwner;
                HurtHealSourceClassThisTime = ClassOfHurtHealSource.AvaDirHurt;
            }
            if (bact.RelativeTrap)
            {
                TrapHurtMeThisTime = bact.RelativeTrap;
                HurtHealSourceClassThisTime = ClassOfHurtHealSource.TrapDirHurt;
            }
        }
        else
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.Null;
        }
    }
    public void GetHealSourceObj<T>(T sourceObj)
    {
        // Unlike the hurt version, the heal fields are not cleared first, so a source that matches
        // nothing keeps the previous heal references.
        if (typeof(T) == typeof(BasicAvatar) || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.AvaDirHeal;
            AvaHealMeThisTime = sourceObj as BasicAvatar;
        }
        else if (typeof(T) == typeof(Projectile.BasicProjectile) || typeof(T).IsSubclassOf(typeof(Projectile.BasicProjectile)))
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.ProDirHeal;
            ProHealMeThisTime = sourceObj as Projectile.BasicProjectile;
            switch (ProHealMeThisTime.OwnerType)
            {
                case Projectile.BasicProjectile.TypeOfOwner.Weapon:
                case Projectile.BasicProjectile.TypeOfOwner.Avatar:
                case Projectile.BasicProjectile.TypeOfOwner.BodyEquipment:
                case Projectile.BasicProjectile.TypeOfOwner.PAbAct:
                    AvaHealMeThisTime = ProHealMeThisTime.RelativeAvatar;
                    break;
            }
        }
        else if (typeof(T) == typeof(Buff) || typeof(T).IsSubclassOf(typeof(Buff)))
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.BuffDirHeal;
            BuffHealMeThisTime = sourceObj as Buff;
            switch (BuffHealMeThisTime.OwnerClass)
            {
                case Buff.ClassOfOwner.Avatar:
                    AvaHealMeThisTime = BuffHealMeThisTime.MyAvatarOwner;
                    break;
            }
        }
        else if (typeof(T) == typeof(BasicAbAction) || typeof(T).IsSubclassOf(typeof(BasicAbAction)))
        {
            BasicAbAction bact = sourceObj as BasicAbAction;
            if (bact.MyAvaOwner)
            {
                AvaHealMeThisTime = bact.MyAvaOwner;
                HurtHealSourceClassThisTime = ClassOfHurtHealSource.AvaDirHeal;
            }
        }
        else
        {
            HurtHealSourceClassThisTime = ClassOfHurtHealSource.Null;
        }
    }

    /// <summary>
    /// 受伤函数
    /// </summary>
    public virtual void Hurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    { 
        // Base hurt only records the source; subclasses apply the damage after calling this.
        GetHurtSourceObj<T>(sourceObj, causeDmgPos);
    }
    /// <summary>
    /// 护盾伤害
    /// </summary>
    /// <param name="damageV"></param>
    protected virtual void NormalShieldHurt(int damageV)
    {

    }
    protected virtual void PureShieldHurt(int damageV)
    {

    }
    /// <summary>
    /// 结构伤害
    /// </summary>
    /// <param name="damageV"></param>
    protected virtual void StructHurt(int damageV)
    {

    }
    protected virtual void OnGetDamageSpecFunc<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage) { }
    /// <summary>
    /// 护盾破碎时，如果是Player，触发重载判定，如果是Automata,触发自爆程序
    /// </summary>
    protected virtual void OnShieldTotallyBroken()
    {

    }
    /// <summary>
    /// 检查一次伤害（护盾伤害/硬直伤害）是否会致死
    /// </summary>
    /// <param name="dmgVType"></param>
    /// <param name="dmgV"></param>
    public virtual bool CheckIfCauseDeathByAHurt(TypeOfDmgOrHeal dmgVType, int dmgV)
    {
        // Predicts whether a hit would kill without changing any state. The damage is first
        // reduced by CurDamageVoidRate and, if a shield is up, then by ShieldDmgVoidRate.
        bool ifDeadly = false;
        int testV = (int)Mathf.RoundToInt(dmgV * (1 - CurDamageVoidRate));
        // With a shield up, only Normal and OnlyStruct can be deadly. OnlyShield falls to default
        // and always reports false here.
        if (ShieldValue > 0)
        {
            switch (dmgVType)
            {
                case TypeOfDmgOrHeal.Normal:
                    // For example, 100 damage with CurDamageVoidRate 0.2 gives 80, and
                    // ShieldDmgVoidRate 0.5 gives 40. Shield 30 leaves an overflow of 10, so
                    // structure 10 gives 0, which counts as deadly.
                    testV = (int)Mathf.RoundToInt(testV * (1 - ShieldDmgVoidRate));
                    // A hit exactly equal to the shield (30 − 30 = 0) is absorbed completely and
                    // never counts as deadly.
                    if (ShieldValue - testV < 0)
                    {
                        int remainDmgV = testV - ShieldValue;
                        if (StructValue - remainDmgV <= 0)
                        {
                            ifDeadly = true;
                        }
                    }
                    break;
                // OnlyStruct ignores the shield and compares the once-reduced damage directly with
                // structure.
                case TypeOfDmgOrHeal.OnlyStruct:
                    if (StructValue - testV <= 0)
                    {
                        ifDeadly = true;
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no shield, every damage type is tested against structure, and reaching exactly
            // 0 counts as death.
            if (StructValue - testV <= 0)
            {
                ifDeadly = true;
            }
        }
        return ifDeadly;    
    }
    /// <summary>
    /// 被治疗方法，记录治疗来源
    /// </summary>
    public virtual void BeHealed<T>(T sourceObj, TypeOfDmgOrHeal healType, int value)
    {
        // Base heal only records the source; subclasses apply the amount.
        GetHealSourceObj(sourceObj);

    }
    /// <summary>
    /// 回复护盾值方法
    /// </summary>
    /// <param name="value"></param>
    protected virtual void RecoverShield(int value)
    {

    }
    /// <summary>
    /// 回复生命值方法
    /// </summary>
    /// <param name="value"></param>
    protected virtual void RecoverStruct(int value)
    {
    }

    /// <summary>
    /// 让自身护盾值回复的时候，与护盾值回复时的附加效果相关
    /// </summary>
    public virtual void OnGetShieldVFromZero()
    {
    }
    #endregion

    #region 角色状态改变相关函数
    /// <summary>
    /// 将[被击打时，附带的额外倍率]伤害值（物理变量）与当前自身与来源单位buff的倍率值，计算出实际伤害值（逻辑变量）
    /// </summary>
    /// <param name="oriDmg"></param>
    /// <returns></returns>
    public virtual int CheckHurtRateBySpecificPAb(int oriDmg)
    {
        // Scales incoming damage by the attacker's bonus rates for the states this avatar is in.
        // With no recorded attacking avatar, the damage is returned unchanged.
        int hurtV = oriDmg;//没有进行其他操作之前，暂存变量，避免修改时影响下一个条件

        if (AvaHurtMeThisTime)
        {
            float debuffRes = 1;
            
            // The rates stack by multiplication. For example, while DoT'd (rate 1.5) and shut down
            // (rate 2), 40 damage becomes RoundToInt(40 × 3) = 120.
            if (DotDebuffList.Count > 0) 
            { 
                debuffRes = AvaHurtMeThisTime.CurDmgRateToDotObj; 
            }
            if (ShutDownBuffList.Count > 0) 
            { 
                debuffRes *= AvaHurtMeThisTime.CurDmgRateToShutDownObj; 
            }
            // Only applies when this avatar is a Player whose current weapon is not in the Normal
            // heat state; CurrentWeapon must be set for that check.
            if (this is Player referPlayer &&
                    referPlayer.CurrentWeapon.HeatState != Weapon.BasicWeapon.StateOfHeat.Normal) 
            { 
                debuffRes *= AvaHurtMeThisTime.CurDmgRateToOHPlayer; 
            }
            // Rounded from the original damage once at the end, so the intermediate rates are not
            // rounded separately.
            hurtV = Mathf.RoundToInt(oriDmg * debuffRes);
        }
        return hurtV;
    }
    public virtual void CalculateHPRate()
    {
        // For example, shield 20/50 and structure 60/100 give an entire rate of 80/150 ≈ 0.53, a
        // shield rate of 0.4 and a structure rate of 0.6.
        EntireHPRate = (float)(ShieldValue + StructValue) / (float)(CurMaxShieldV + CurMaxStructV);
        m_curShieldVRate = (float)ShieldValue / (float)CurMaxShieldV;
        m_curStructVRate = (float)StructValue / (float)CurMaxStructV;
    }

    protected virtual void ShowInvalidAtkTip()
    {

        // Pops the localized "ineffective attack" text at the avatar's position through the battle
        // info manager.
        BattleInfoShowMng.BIMInstance.ShowBattleInfoText(BattleInfoShowMng.TypeOfDmgInfo.String,
            UITextManager.BattleTip_UneffectAtk, transform.position,true,false);
    }
    #endregion

    #region 一类角色其他功能函数
    #region 强制改变位置，与长时间维持位置参数函数
    public virtual void AssignNewPosition(Vector3 pos)
    {
        // Teleports the Rigidbody and forces z to 0, keeping every avatar on the same depth plane.
        m_rigid.position = new Vector3(pos.x, pos.y, 0);
    }

    /// <summary>
    /// 强制让Rigidbody在速度变化曲线下位移指定距离.该方法只会被来自ForceMove Buff的函数启用
    /// </summary>
    /// <param name="vec"></param>
    /// <param name="velocity"></param>
    public virtual void BeForcedKeepMoving(Vector3 vec, float velocity)
    {
        // Moves the Rigidbody position directly rather than its velocity, and skips the step when
        // the displacement already taken this frame would break the speed cap.
        if (m_rigid == null) { return; }
        if (IgnoreForceMovement == true) { return; }
        // Displacement for one physics step. For example, a unit vec at velocity 10 with a
        // fixedDeltaTime of 0.02 gives 0.2.
        float curDisPerSec = (vec * velocity * Time.fixedDeltaTime).magnitude;
        float totalDisPerSec = accumRigForceMoveDisInAFrame + curDisPerSec;
        // Dividing by fixedDeltaTime turns the frame's displacement back into a speed: 0.2/0.02 =
        // 10 ≤ 45, so the move goes ahead. LateUpdate resets the budget each frame.
        if(totalDisPerSec / Time.fixedDeltaTime<= RigidVelocityUpperLim) 
        {
            m_rigid.position = m_rigid.position + vec * velocity * Time.fixedDeltaTime;
            accumRigForceMoveDisInAFrame += totalDisPerSec;
        }
    }

    /// <summary>
    /// 让角色的位移速度，突然暴增，之后慢慢减下来
    /// </summary>
    /// <param name="vec"></param>
    /// <param name="velocity"></param>
    /// <param name="time"></param>
    public virtual void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
        // Gate order: dead, then invincible or unstoppable, then the repeat counter (which may
        // grant immunity on this very hit), then the subclass condition. Any failure leaves the
        // current motion untouched.
        if (AvatarTotalState == TotalStateOfAvatar.Dead) { return; }
        if (Invincible == true || UnStoppable == true) { return; }
        // Must run before the immunity check, because this call is what counts the hit. The fifth
        // knock-back inside a window switches immunity on and is itself refused.
        CheckHitBackImmnue();
        if (IfImmuneHitBackNow == true) { return; }
        if (CheckSecCondtOfHitBack() == false) { return; }

        

        // Cancels any knock-back still running, with its debuff, so only one forced move and one
        // knock-back debuff exist at a time.
        StopBeingForcedMoveOnce();
        GetHitBackDebuff(sourceObj, LimLevel);
        IsBeingHittedBack = true;
        // The coroutine handle is kept so that StopBeingForcedMoveOnce can stop it.
        m_ForceMoveCoro = StartCoroutine(DoCurveSpdDisplace(vec, velocity, time));
        
    }

    /// <summary>
    /// 检查可能存在的子条件
    /// </summary>
    /// <returns></returns>
    protected virtual bool CheckSecCondtOfHitBack()
    {
        return true;
    }
    protected virtual void GetHitBackDebuff<T>(T sourceObj, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
        // Spawns the shared hit-back limit debuff with the attacker as its source and routes it
        // through CheckBuffAndAdd. A DurationType 0 limit may still be rejected there by immunity
        // or invincibility.
        var buff = SpawnAndAssignBuff(GeneralBehavLimBuffPre,
            sourceObj, LimLevel);
        CheckBuffAndAdd(buff);
        m_behavLimBuffByForceMove = buff.GetComponent<BehavLimitDebuff>();
    }
    #region 朝当前向量，以当前速度移动
    protected virtual void ForcedToMoveByCurveRigSpd()
    {
        // Rigidbody velocity follows the tweened speed; the direction stays fixed for the whole
        // knock-back.
        AssignRigiVelocity(ForceKeepMoveingVec * ForceKeepMovingVelocity);
    }

    #region 自然减速计算
    public virtual IEnumerator DoCurveSpdDisplace(Vector3 vec, float velocity, float time)
    {
        // Two-phase slowdown: the speed falls from velocity to HitBackStage2V over time, then to 0
        // over HitBackStage2Time. For example, 10 falls to 3 over 0.3 s, then to 0 over 0.2 s.
        BeingForcedMoveFlag = true;
        ForceKeepMoveingVec = vec;
        ForceKeepMovingVelocity = velocity;
        // A start slower than the phase-two speed lowers phase two's start, so the first tween
        // never speeds the avatar up.
        if(ForceKeepMovingVelocity < HitBackStage2V)
        {
            HitBackStage2V = ForceKeepMovingVelocity;
        }

        // Very short knock-backs (under 0.1 s) skip the second phase entirely.
        if(time < 0.1f)
        {
            HitBackStage2Time = 0;
        }

        // InSine eases in, so the speed drops slowly at first and faster toward the end of each
        // phase.
        ForceMoveTwStage1 = DOTween.To(()=> ForceKeepMovingVelocity, x => ForceKeepMovingVelocity = x , HitBackStage2V, time).SetEase(Ease.InSine);
        yield return new WaitForSeconds(time);
        // Starts from whatever speed phase one reached and tweens to zero.
        ForceMoveTwStage2 = DOTween.To(()=> ForceKeepMovingVelocity, x => ForceKeepMovingVelocity = x, 0, HitBackStage2Time).SetEase(Ease.InSine);
        yield return new WaitForSeconds(HitBackStage2Time);

        // The avatar comes to a hard stop and the flag clears, so Update stops reapplying
        // velocity.
        AssignRigiVelocity(Vector3.zero);
        BeingForcedMoveFlag = false;
        // The phase-two values are restored to their defaults, because this run may have lowered
        // them.
        HitBackStage2V = OriginHitBackStage2Vel;
        HitBackStage2Time = OriginHitBackStage2Time;
        // Ending the knock-back lifts its movement and fire bans by removing the debuff and the
        // dash unstoppable buff.
        if (m_behavLimBuffByForceMove)
        {
            RemoveBuffByIns(m_behavLimBuffByForceMove, Buff.TypeOfEnding.BeSuspended);
            m_behavLimBuffByForceMove = null;
        }
        if (m_UnStoppableBuffByDash)
        {
            RemoveBuffByIns(m_UnStoppableBuffByDash, Buff.TypeOfEnding.BeSuspended);
            m_UnStoppableBuffByDash = null;
        }
        m_ForceMoveCoro = null;
        AfterHitBackFinished();
    }
    #endregion
    protected virtual void AfterHitBackFinished()
    {
        IsBeingHittedBack = false;
    }
    #region 打断强制移动协程，并修正自身的位置
    public virtual void StopBeingForcedMoveOnce()
    {
        // Cuts a knock-back short and does the same cleanup as the coroutine's normal end, apart
        // from restoring the phase-two defaults. It also runs when no knock-back is active.
        if (AvatarTotalState == TotalStateOfAvatar.Dead) { return; }
        AssignRigiVelocity(Vector3.zero);
        StopMoving();
        // Pausing leaves the tweens unfinished, so they stop writing to ForceKeepMovingVelocity
        // after the cut.
        ForceMoveTwStage1.Pause();
        ForceMoveTwStage2.Pause();
        BeingForcedMoveFlag = false;
        // The handle is nulled after stopping, so a second call won't try to stop it again.
        if(m_ForceMoveCoro!= null)
        { 
            StopCoroutine(m_ForceMoveCoro);
            m_ForceMoveCoro = null;
        }
        if (m_behavLimBuffByForceMove)
        {
            RemoveBuffByIns(m_behavLimBuffByForceMove, Buff.TypeOfEnding.BeSuspended);
            m_behavLimBuffByForceMove = null;
        }
        if(m_UnStoppableBuffByDash)
        {
            RemoveBuffByIns(m_UnStoppableBuffByDash, Buff.TypeOfEnding.BeSuspended);
            m_UnStoppableBuffByDash = null;
        }
        // Shared exit hook, so subclasses see the same end-of-knock-back call whichever way the
        // knock-back ends.
        AfterHitBackFinished();
    }
    #endregion
    #region 连续击退的免疫检测
    protected void CheckHitBackImmnue()
    {
        // Counts knock-backs that arrive within 1.8 s of each other. Once 4 are counted, the next
        // one inside the window turns immunity on for 2 s and resets the count to 0.
        if(IfCheckBehavLimImmune == false) 
        { 
            IfImmuneHitBackNow = false;
            return; 
        }
        // Hits during immunity are not counted, so the counter restarts cleanly after immunity
        // ends.
        if(IfImmuneHitBackNow == true) { return; }
        if (m_InContinueHitBackCheck)
        {
            // For example, with a maximum of 4 the counts go 1, 2, 3, 4. On the fifth hit, 4 + 1 >
            // 4, so immunity starts.
            if (m_ContinueCurHitBackTimes + 1 <= m_MaxContiHitBackTimes)
            {
                m_ContinueCurHitBackTimes++;
                m_ContiHitBackCheckFlag = true;
                m_PassedTimeSinceLastHitBack = 0;
            }
            else
            {
                // The window timer is stopped, but m_InContinueHitBackCheck keeps its value, so
                // the first hit after immunity counts up from 0 if the window was still open.
                IfImmuneHitBackNow = true;
                m_ContinueCurHitBackTimes = 0;
                m_ContiHitBackCheckFlag = false;
                m_PassedTimeSinceLastHitBack = 0;
            }
        }
        else
        {
            // Outside a window, the hit opens a fresh window with a count of 1.
            m_ContinueCurHitBackTimes = 1;
            m_ContiHitBackCheckFlag = true;
            m_PassedTimeSinceLastHitBack = 0;
        }

    }

    protected void CheckContinueHitBackTimer()
    {
        // Each counted hit resets the elapsed time, so the window stays open as long as hits keep
        // arriving less than 1.8 s apart.
        if (m_ContiHitBackCheckFlag)
        {
            m_PassedTimeSinceLastHitBack += Time.deltaTime;
            if (m_PassedTimeSinceLastHitBack < m_TimeForCheckContinueHitBack)
            {
                m_InContinueHitBackCheck = true;
            }
            else
            {
                m_InContinueHitBackCheck = false;
                m_ContiHitBackCheckFlag = false;
                m_PassedTimeSinceLastHitBack = 0;
            }
        }
    }
    protected void ImmuneHitBackTimer()
    {
        // Immunity lasts m_ImmuneHitBackTime seconds of frame time, then the flag and the timer
        // reset.
        if (IfImmuneHitBackNow == true)
        {
            m_CurImmuneHitBackTime += Time.deltaTime;
            if (m_CurImmuneHitBackTime >= m_ImmuneHitBackTime)
            {
                IfImmuneHitBackNow = false;
                m_CurImmuneHitBackTime = 0;
            }
        }
    }
    #endregion
    #endregion
    #endregion
    #region 给角色添加无敌/ 无法硬控 / 忽视状态
    /// <summary>
    /// 获得角色硬控免疫buff
    /// </summary>
    /// <returns></returns>
    public Buff MakeMeUnstoppable()
    {
        // Passes self as the source and the Unstoppable state. The return value is
        // AddedBuffThisTime, which may be an existing buff refreshed by the add.
        var buff = SpawnAndAssignBuff(GeneralUnstoppableBuffPre,
            this, SpecialStateBuff.TypeOfSpecialState.UnStoppable);
        CheckBuffAndAdd(buff);
        return AddedBuffThisTime;
    }

    public Buff MakeMeInvincible()
    {
       var buff = SpawnAndAssignBuff(GeneralInvincibleBuffPre,
            this, SpecialStateBuff.TypeOfSpecialState.Invincible);
        CheckBuffAndAdd(buff);
        return AddedBuffThisTime;
    }
    /// <summary>
    /// 使角色身上的刚体忽略强制移动力
    /// </summary>
    /// <returns></returns>
    public Buff MakeMeIgnoreForeceMove()
    {
        var buff = SpawnAndAssignBuff(GeneralIgnoreFMBuffPre,
            this, SpecialStateBuff.TypeOfSpecialState.IgnoreForceMove);
        CheckBuffAndAdd(buff);
        return AddedBuffThisTime;
    }
    #endregion

    #region 承接AUTO的边界检测 调用(暂定)
    /// <summary>
    /// 角色进入边界，在Overall中调用
    /// </summary>
    public virtual void FallIntoCliff(float fallTime, float fallSpd)
    {

    }
    #endregion

    #region 自撞检测（自体碰撞的范围点的激活与关闭）
    /// <summary>
    /// 激活或关闭自身的Rigidbody碰撞器
    /// </summary>
    public virtual void ToggleSelfRigiCollider(bool b)
    {
        if(RigiCollider == null) { return; }
        // Deactivates the whole collider GameObject rather than only the component.
        RigiCollider.gameObject.SetActive(b);
    }
    /// <summary>
    /// 开启或关闭自身的逻辑碰撞器
    /// </summary>
    public virtual void ToggleSelfLogicCollider(bool b)
    {
        if(LogicCollider == null) { return; }
        LogicCollider.SetActive(b);
    }
    /// <summary>
    /// 开启或关闭角色的BasePointcollider
    /// </summary>
    public virtual void ToggleSelfBasePointCollider(bool b)
    {
        if (BasePoint == null) { return; }
        BasePoint.gameObject.SetActive(b);
    }
    #endregion

    #region 死亡相关
    /// <summary>
    /// 在运行Behav树时进入Die状态
    /// </summary>
    public virtual void EnterDyingInLogic()
    {
        // The only place in this class that sets Dead. Death relies on this state to block further
        // hits.
        AvatarTotalState = TotalStateOfAvatar.Dead;
    }

    public virtual void Death()
    {
        // The lock and the Dead state both block. Death does not set Dead itself;
        // EnterDyingInLogic does.
        if (AvaDeathLock) { return; }
        if (AvatarTotalState == TotalStateOfAvatar.Dead) { return; }
        // Kill credit runs before buffs are ended and attachments released, so killer abilities
        // still see this avatar's current state.
        StopMoving();
        SuspendAllBehaviour();
        
        //触发处决物击杀时的PAb方法
        TotalTriggerKillerOnKillPAb();//触发处决物的OnKill方法
        DealAttachedStuffOnDeath();//死亡时处理对的身上附着的各种东西操作
        FailAllActKeepRelateWithMe(); //标识失效，当自身死亡后，使相关的Act失去动力。
        DespawnAllBuff(); //处理死亡时是否仍有Buff/Debuff
    }
    /// <summary>
    /// 触发致死源的 OnKill特效
    /// </summary>
    public virtual void TotalTriggerKillerOnKillPAb()
    {
        // Kill credit is based on AvaHurtMeThisTime from the last recorded hurt. A kill with no
        // avatar source triggers nothing.
        if (AvaHurtMeThisTime)
        {

            switch (AvaHurtMeThisTime.ClassType)
            {
                case TypeOfClass.Player:
                    // Needs a Player component on the killer; the kill counter and both player
                    // kill hooks fire for any player kill.
                    Player referPlayer = AvaHurtMeThisTime.GetComponent<Player>();
                    referPlayer.TriggerOnKillPAb(this);
                    referPlayer.KilledEnemyCount++;
                    referPlayer.TriggerLTWPAbByKillEnemy(this);
                    // Weapon and body-equipment kill hooks only fire when the killing hit was a
                    // projectile.
                    if (ProHurtMeThisTime)
                    {
                        if (ProHurtMeThisTime.RelativeWeapon)
                        {
                            ProHurtMeThisTime.RelativeWeapon.TriggerOnKillEnemyLocPAb(this);
                        }
                        if (ProHurtMeThisTime.RelativeBodyEq)
                        {
                            ProHurtMeThisTime.RelativeBodyEq.TriggerOnKillEnemyLocPAb(this);
                        }

                        // Any other owner type throws and names this avatar, so a projectile
                        // credited to a player must come from an avatar-side owner.
                        switch (ProHurtMeThisTime.OwnerType)
                        {
                            case Projectile.BasicProjectile.TypeOfOwner.Weapon:
                            case Projectile.BasicProjectile.TypeOfOwner.Avatar:
                            case Projectile.BasicProjectile.TypeOfOwner.BodyEquipment:
                            case Projectile.BasicProjectile.TypeOfOwner.PAbAct:
                                break;
                            default:
                                throw new System.Exception("ProKill, killed by Other condition " + name);                                
                        }

                    }
                    break;
                case TypeOfClass.Automata:
                    // An automaton's kill is passed on to its relative player's kill abilities
                    // when that player exists.
                    Automata referAuto = AvaHurtMeThisTime as Automata;
                    if (referAuto.RelativePlayer)
                    {
                        referAuto.RelativePlayer.TriggerOnKillPAb(this);
                    }
                    break;

            }
        }
    }
    #endregion
    #region Character Toward函数
    /// <summary>
    /// 通过 角色面向/瞄准向量，角色面向值的共同 矫正角色 正逆
    /// </summary>
    /// <param name="targetPos"></param>
    virtual public void CheckDirection(Vector3 targetPos)
    {

    }
    virtual public void CheckAimDir()
    {

    }
    virtual public void WeaponTransCorrect()
    {

    }
    /// <summary>
    /// 角色身体部位，Aimrot等左右Pivot点方向调整函数
    /// </summary>
    virtual public void ChangeCharaToward()
    {
    }
    ///<summary>
    ///翻转角色正方向；1为左，2为右，其余不动
    ///</summary>
    virtual public void FlipBodyByToward(int typeIndex)
    {
        // The index is not the enum value: 1 means Left and 2 means Right (whose enum values are 1
        // and 0), and any other index changes nothing.
        if (!CanFlipBody) return;

        // Values other than 1 or 2 stay 0 and hit the default case.
        int type = 0;
        if (typeIndex == 1) { type = 1; }
        if (typeIndex == 2) { type = 2; }

        switch (type)
        {
            case 1:
                CharaToward = CharacterToward.Left;
                BodyPartSpriteCorrect(CharaToward);
                break;
            case 2:
                CharaToward = CharacterToward.Right;
                BodyPartSpriteCorrect(CharaToward);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 角色部分身体部位的翻转调正
    /// </summary>
    /// <param name="toward"></param>
    virtual public void BodyPartSpriteCorrect(CharacterToward toward)
    {
    }
    #endregion
    #endregion
    #region 自由覆盖的内容
    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        base.UpdateSpriteRenderSort(orderinlayer);
    }

    #region OnCollider相关，触发通知scriptmanager，在TriggerScriptManager中统一处理
    protected virtual void OnTriggerEnter(Collider other)
    {
        
    }

    protected virtual void OnTriggerStay(Collider other)
    {
       
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        
    }

    //Obstacle检测相关 
    protected virtual void OnCollisionEnter(Collision collision)
    {
        HasCollideObs = true;
        // The flag stays true while any collision is in progress. Only contacts[0]'s normal is
        // kept.
        OnColliNormal = collision.contacts[0].normal;
    }
    protected virtual void OnCollisionStay(Collision collision)
    {
        HasCollideObs = true;
        OnColliNormal = collision.contacts[0].normal;
    }
    protected virtual void OnCollisionExit(Collision collision)
    {
        // Any exit clears the flag, even if another collision is still ongoing.
        HasCollideObs = false;
    }
    public System.Collections.IEnumerator DelayTurnOffObstacleFlag()
    {
        // Clears the flag after 0.05 s when started as a coroutine.
        yield return new WaitForSeconds(0.05f);
        HasCollideObs = false;
    }
    #endregion
    #endregion
    #region Buff HitEffect Buff生效，调用buff等内容
    #region Buff的生成与赋值
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, float effectValue)
    {
        // Every overload spawns from BuffPool, records the source prefab (used for stacking
        // checks), fills the properties and stores the instance in TempSapwnedBuff before
        // returning it.
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, effectValue);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, float effectValue, float durationTime)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, effectValue, durationTime);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, float effectValue, float durationTime, int superposMaxLayers)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, effectValue, durationTime, superposMaxLayers);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, float valuePerHop, float breakTime, float durationTime)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        // These overloads need a prefab whose Buff is a DurationBuff, because the cast result is
        // used without a null check.
        DurationBuff durationBuff = TempSapwnedBuff as DurationBuff;
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        durationBuff.ChangeBuffProperty<T>(sourceObj, valuePerHop, breakTime, durationTime);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, float valuePerHot, float breakTime, float durationTime, int superposMaxLayers)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        DurationBuff durationBuff = TempSapwnedBuff as DurationBuff;
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        durationBuff.ChangeBuffProperty<T>(sourceObj, valuePerHot, breakTime, durationTime, superposMaxLayers);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, BehavLimitDebuff.TypeOfBehavLimit BehavLimType)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<Buff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, BehavLimType);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, BehavLimitDebuff.TypeOfBehavLimit BehavLimType, float durationTime)
    {
        // Fetches the BehavLimitDebuff component, so the prefab must carry one.
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<BehavLimitDebuff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, BehavLimType, durationTime);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<SpecialStateBuff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, ssType);
        return TempSapwnedBuff;
    }
    public virtual Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType, float durationTime)
    {
        TempSapwnedBuff = BuffPool.Spawn(thebuff).GetComponent<SpecialStateBuff>();
        TempSapwnedBuff.GetSourceBuffPrefab(thebuff);
        TempSapwnedBuff.ChangeBuffProperty<T>(sourceObj, ssType, durationTime);
        return TempSapwnedBuff;
    }
    #endregion
    #region Buff的检查、添加、计时与移除
    /// <summary>
    /// 检查Buff能否添加到角色身上，并按照Buff类型进行叠加或添加
    /// </summary>
    /// <param name="thebuff"></param>
    public virtual void CheckBuffAndAdd(Buff thebuff)
    {
        // Dead avatars recycle the buff immediately and add nothing.
        if (AvatarTotalState == TotalStateOfAvatar.Dead)
        {
            thebuff.RecycleTheBuff();
            return;
        }
        // An Enemy whose BehavAvaWorkState is 0 refuses every buff. This needs an Enemy component
        // whenever ClassType is Enemy.
        if (ClassType == TypeOfClass.Enemy && GetComponent<Enemy>().BehavAvaWorkState == 0)
        {
            thebuff.RecycleTheBuff();
            return;
        }
        // The buff decides whether this avatar is a valid target; a refused buff goes back to the
        // pool.
        if (thebuff.CheckTargetAvaIfRightType(this) == false)
        {
            thebuff.RecycleTheBuff();
            return;
        }
        // Cleared so that callers reading AddedBuffThisTime see null if the add is refused further
        // down.
        AddedBuffThisTime = null;
        // The list lookup only matters for the stacking types; BehavLimit and SpecialState go
        // straight to AddBuff.
        List<Buff> targetBuffList = new List<Buff>();
        switch (thebuff.BuffTotalType)
        {
            case Buff.TotalTypeOfBuff.PropertyBuff:
                targetBuffList = PropertyBuffList;
                break;
            case Buff.TotalTypeOfBuff.PropertyDebuff:
                targetBuffList = PropertyDebuffList;
                break;
            case Buff.TotalTypeOfBuff.HotBuff:
                targetBuffList = HotBuffList;
                break;
            case Buff.TotalTypeOfBuff.DotDebuff:
                targetBuffList = DotDebuffList;
                break;
            case Buff.TotalTypeOfBuff.BehavLimit:
                targetBuffList = BehavLimitDebuffList;
                break;
            case Buff.TotalTypeOfBuff.SpecialState:
                targetBuffList = SpecialStateBuffList;
                break;
        }
        // Property and regen/DoT buffs go through stacking; DoT and HoT adds also refresh the DoT
        // vision effect.
        switch (thebuff.BuffTotalType)
        {
            case Buff.TotalTypeOfBuff.PropertyBuff:
            case Buff.TotalTypeOfBuff.PropertyDebuff:
                CheckBuffSuperposition(thebuff, targetBuffList);
                break;
            case Buff.TotalTypeOfBuff.HotBuff:
            case Buff.TotalTypeOfBuff.DotDebuff:
                CheckBuffSuperposition(thebuff, targetBuffList);
                CheckDotDeBuffVEWork();
                break;
            case Buff.TotalTypeOfBuff.BehavLimit:
                // Only DurationType 0 limits are filtered by invincibility, unstoppable and
                // shutdown immunity; limits of other duration types are always added.
                if (thebuff.DurationType == 0)
                {
                    if (Invincible == true || UnStoppable == true)
                    {
                        thebuff.RecycleTheBuff();
                        return;
                    }
                    // Counts this limit towards the repeat threshold; the limit that starts
                    // immunity is recycled.
                    CheckShutDownImmune();
                    if (IfImmuneShutDownNow == false)
                    {
                        AddBuff(thebuff);
                    }
                    else
                    {
                        thebuff.RecycleTheBuff();
                    }
                }
                else
                {
                    AddBuff(thebuff);
                }
                // Runs whether the limit was added or refused, so the shutdown visual always
                // matches the current list.
                CheckShutDownDebuffVisionEffectWork();
                break;
            case Buff.TotalTypeOfBuff.SpecialState:
                AddBuff(thebuff);
                break;
        }
    }
    /// <summary>
    /// 检查同源Buff是否已存在，存在则叠层或刷新，不存在则添加
    /// </summary>
    protected void CheckBuffSuperposition(Buff toBeCheckedBuff, List<Buff> targetBuffList)
    {
        // Looks for an existing buff spawned from the same prefab. If none is found it adds the
        // new buff; if one is found, the old buff stacks or refreshes and the new one is
        // discarded.
        int differentBuffCount = 0;
        int listCount = targetBuffList.Count;
        bool keepSearching = true;
        if (toBeCheckedBuff.IfNeedCheckSuperpos)
        {
            for (int i = 0; i < targetBuffList.Count; i++)
            {
                // After the first match the rest of the list is skipped, so only one existing buff
                // is ever touched.
                if (keepSearching == false) { continue; }
                Buff existBuff = targetBuffList[i];
                // Matching is by source prefab, so buffs from different prefabs with identical
                // effects never stack.
                if (existBuff.SourceBuffPrefab != toBeCheckedBuff.SourceBuffPrefab)
                {
                    differentBuffCount++;
                    continue;
                }
                keepSearching = false;
                // A stackable match gains layers and the new instance is recycled. A non-stackable
                // match is refreshed, and the new instance is despawned straight to the pool.
                if (existBuff.CanSuperposition)
                {
                    int curTimes = existBuff.CurSuperposTimes;
                    int layersPerTime = 1;
                    int maxTimes = toBeCheckedBuff.SuperpositionMaxTimes;
                    if (toBeCheckedBuff.MyBuffAbAct)
                    {
                        layersPerTime = toBeCheckedBuff.MyBuffAbAct.SuperposLayersPerTime;
                    }
                    switch (toBeCheckedBuff.BuffTotalType)
                    {
                        case Buff.TotalTypeOfBuff.PropertyBuff:
                        case Buff.TotalTypeOfBuff.PropertyDebuff:
                        case Buff.TotalTypeOfBuff.HotBuff:
                        case Buff.TotalTypeOfBuff.DotDebuff:
                            // For example, at 2 layers with 1 layer per time and a maximum of 5,
                            // the buff goes to 3. The action's SuperposLayersPerTime overrides the
                            // step when present.
                            existBuff.SuperpositionByLayers(curTimes, layersPerTime, maxTimes);
                            toBeCheckedBuff.RecycleTheBuff();
                            break;
                    }
                    AddedBuffThisTime = existBuff;
                    if (ClassType == TypeOfClass.Player)
                    {
                        MachineLabUI.Instance.ScanInfoManager.UpdatePropTotalScanBox();
                    }
                }
                else
                {
                    // Refreshing keeps the existing instance, so AddedBuffThisTime points to the
                    // old buff, not the one passed in.
                    existBuff.RefreshBuff();
                    BuffPool.Despawn(toBeCheckedBuff.transform);
                    AddedBuffThisTime = existBuff;
                }
            }
            // Every entry counted as different means there was no match (an empty list gives 0 ==
            // 0), so the buff is added as new.
            if (differentBuffCount == listCount)
            {
                AddBuff(toBeCheckedBuff);
            }
        }
        else
        {
            AddBuff(toBeCheckedBuff);
        }
    }
    /// <summary>
    /// Buff的计时器，有时限的Buff到时后自然结束
    /// </summary>
    public void BuffTimer(List<Buff> bList)
    {
        if (bList.Count > 0)
        {
            for (int i = 0; i < bList.Count; i++)
            {
                // Only DurationType 0 buffs that have started expire here, when Time.time reaches
                // FinishTime; other buffs are removed by their owners.
                if (bList[i].DurationType == 0 && bList[i].HasStarted && Time.time >= bList[i].FinishTime)
                {
                    RemoveBuffByIns(bList[i], Buff.TypeOfEnding.NaturalEnding);
                }
            }
        }
    }
    public virtual void AddBuff(Buff theBuff)
    {
        // The buff is initialized with this avatar before it joins a list, and started afterwards.
        theBuff.InitBuff(this);
        switch (theBuff.BuffTotalType)
        {
            case Buff.TotalTypeOfBuff.PropertyBuff:
                PropertyBuffList.Add(theBuff);
                break;
            case Buff.TotalTypeOfBuff.PropertyDebuff:
                PropertyDebuffList.Add(theBuff);
                break;
            case Buff.TotalTypeOfBuff.DotDebuff:
                DotDebuffList.Add(theBuff);
                break;
            case Buff.TotalTypeOfBuff.HotBuff:
                HotBuffList.Add(theBuff);
                break;
            case Buff.TotalTypeOfBuff.BehavLimit:
                BehavLimitDebuffList.Add(theBuff);
                break;
            case Buff.TotalTypeOfBuff.SpecialState:
                SpecialStateBuffList.Add(theBuff);
                break;
        }
        // A stackable buff gets its first layers from 0 straight after starting.
        theBuff.StartTheBuff();
        if (theBuff.CanSuperposition)
        {
            int layersPerTime = 1;
            int maxTimes = theBuff.SuperpositionMaxTimes;
            if (theBuff.MyBuffAbAct)
            {
                layersPerTime = theBuff.MyBuffAbAct.SuperposLayersPerTime;
            }
            // The step and cap come from the same settings as the stacking path, so a first add
            // gives the same layer count a later stack step would add.
            theBuff.SuperpositionByLayers(0, layersPerTime, maxTimes);
        }
        AddedBuffThisTime = theBuff;
        if (ClassType == TypeOfClass.Player)
        {
            UIManager.UIMInstance.UpdatePropertyScan();
        }
    }
    public virtual void RemoveBuffByIns(Buff theBuff, Buff.TypeOfEnding endingType)
    {
        // A null buff or a buff already despawned (SpawnState 0) is ignored, which makes repeated
        // removal harmless.
        if (theBuff == null) { return; }
        if (theBuff.SpawnState == 0) { return; }
        // The ending hook runs before recycling, then the buff leaves its list, and the DoT or
        // shutdown visuals are rechecked.
        theBuff.EndTheBuffWork(endingType);
        theBuff.RecycleTheBuff();
        switch (theBuff.BuffTotalType)
        {
            case Buff.TotalTypeOfBuff.PropertyBuff:
                PropertyBuffList.Remove(theBuff);
                break;
            case Buff.TotalTypeOfBuff.PropertyDebuff:
                PropertyDebuffList.Remove(theBuff);
                break;
            case Buff.TotalTypeOfBuff.DotDebuff:
                DotDebuffList.Remove(theBuff);
                CheckDotDeBuffVEWork();
                break;
            case Buff.TotalTypeOfBuff.HotBuff:
                HotBuffList.Remove(theBuff);
                break;
            case Buff.TotalTypeOfBuff.BehavLimit:
                BehavLimitDebuffList.Remove(theBuff);
                CheckShutDownDebuffVisionEffectWork();
                break;
            case Buff.TotalTypeOfBuff.SpecialState:
                SpecialStateBuffList.Remove(theBuff);
                break;
        }
        if (ClassType == TypeOfClass.Player)
        {
            UIManager.UIMInstance.UpdatePropertyScan();
        }
    }
    #endregion
    #region 连续硬直的免疫检测
    protected virtual void CheckShutDownImmune()
    {
        // Same counting scheme as the knock-back counter, with a 2 s window, 3 counted shutdowns,
        // and 6 s of immunity on the fourth.
        if (IfCheckBehavLimImmune == false)
        {
            IfImmuneShutDownNow = false;
            return;
        }
        if (IfImmuneShutDownNow == true) { return; }
        if (m_InContinueShutDownCheck)
        {
            // For example, counts go 1, 2, 3, and the fourth DurationType 0 limit inside 2 s
            // starts immunity.
            if (m_ContinueCurShutDownTimes + 1 <= m_MaxContiShutDownTimes)
            {
                m_ContinueCurShutDownTimes++;
                m_ContiShutDownCheckFlag = true;
                m_PassedTimeSinceLastShutDown = 0;
            }
            else
            {
                // The window timer stops, but the in-window flag keeps its last value.
                IfImmuneShutDownNow = true;
                m_ContinueCurShutDownTimes = 0;
                m_ContiShutDownCheckFlag = false;
                m_PassedTimeSinceLastShutDown = 0;
            }
        }
        else
        {
            m_ContinueCurShutDownTimes = 1;
            m_ContiShutDownCheckFlag = true;
            m_PassedTimeSinceLastShutDown = 0;
        }
    }
    protected void CheckContinueShutDownTimer()
    {
        if (m_ContiShutDownCheckFlag)
        {
            // Each counted shutdown restarts the 2 s window.
            m_PassedTimeSinceLastShutDown += Time.deltaTime;
            if (m_PassedTimeSinceLastShutDown < m_TimeForCheckContinueShutDown)
            {
                m_InContinueShutDownCheck = true;
            }
            else
            {
                m_InContinueShutDownCheck = false;
                m_ContiShutDownCheckFlag = false;
                m_PassedTimeSinceLastShutDown = 0;
            }
        }
    }
    protected void ImmuneShutDownTimer()
    {
        if (IfImmuneShutDownNow == true)
        {
            // Uses frame time, so time scaling changes how long the immunity lasts.
            m_CurImmuneShutDownTime += Time.deltaTime;
            if (m_CurImmuneShutDownTime >= m_ImmuneShutDownTime)
            {
                IfImmuneShutDownNow = false;
                m_CurImmuneShutDownTime = 0;
            }
        }
    }
    #endregion
    #region 机甲状态下获得的特殊状态
    public virtual Buff BecameInvincibleByMech()
    {
        // Unlike MakeMeInvincible, returns the spawned instance itself, even if CheckBuffAndAdd
        // recycled or stacked it.
        var buff = SpawnAndAssignBuff(GeneralInvincibleBuffPre,
            this, SpecialStateBuff.TypeOfSpecialState.Invincible);
        CheckBuffAndAdd(buff);
        return buff;
    }
    public virtual Buff BecameUnstoppableByMech()
    {
        var buff = SpawnAndAssignBuff(GeneralUnstoppableBuffPre,
            this, SpecialStateBuff.TypeOfSpecialState.UnStoppable);
        CheckBuffAndAdd(buff);
        return buff;
    }
    #endregion
    #region Buff对属性值的影响结算
    public virtual void EffectOnMoveSpeed()
    {
        // Multiplies, then clamps. For example, OriMoveSpeed 6 at rate 2.5 gives 15, clamped to
        // 12; at rate 0.2 it gives 1.2, raised to 1.5.
        tempMoveSpeed = OriMoveSpeed * GlobalMoveSpeedRate;
        if (tempMoveSpeed > MoveSpeedUpperLim)
        {
            CurMoveSpeed = MoveSpeedUpperLim;
        }
        else if (tempMoveSpeed >= MoveSpeedLowerLim)
        {
            CurMoveSpeed = tempMoveSpeed;
        }
        else
        {
            CurMoveSpeed = MoveSpeedLowerLim;
        }
    }
    public virtual void EffectOnDmgVoidRate()
    {
        // Additive. For example, 0.3 + 0.6 = 0.9, clamped to 0.75.
        tempDmgVoidRate = OriDamageVoidRate + GlobalDmgVoidDeltaValue;
        if (tempDmgVoidRate > DmgVoidRateUpperLim)
        {
            CurDamageVoidRate = DmgVoidRateUpperLim;
        }
        else if (tempDmgVoidRate >= DmgVoidRateLowerLim)
        {
            CurDamageVoidRate = tempDmgVoidRate;
        }
        else
        {
            CurDamageVoidRate = DmgVoidRateLowerLim;
        }
    }
    public virtual void EffectOnPerHitDamage()
    {
        // Rounded to an int before clamping. For example, 33 × 1.5 = 49.5, which RoundToInt makes
        // 50 (banker's rounding to even).
        tempPerHitDamage = Mathf.RoundToInt(OriPerHitDamage * GlobalDamageRate);
        if (tempPerHitDamage > DamageValueUpperLim)
        {
            CurPerHitDamage = DamageValueUpperLim;
        }
        else if (tempPerHitDamage >= DamageValueLowerLim)
        {
            CurPerHitDamage = tempPerHitDamage;
        }
        else
        {
            CurPerHitDamage = DamageValueLowerLim;
        }
    }
    public virtual void EffectOnProSpeed()
    {
        tempProSpd = OriProSpd * GlobalProSpdRate;
        if (tempProSpd > ProSpdUpperLim)
        {
            CurProSpd = ProSpdUpperLim;
        }
        else if (tempProSpd >= ProSpdLowerLim)
        {
            CurProSpd = tempProSpd;
        }
        else
        {
            CurProSpd = ProSpdLowerLim;
        }
    }
    /// <summary>
    /// 攻速数值越小越快，上限为最小的间隔
    /// </summary>
    public virtual void EffectOnAtkSpeed()
    {
        // Dividing the interval by the rate makes attacks faster. For example, OriAtkSpeed 0.5 at
        // rate 2 gives a 0.25 s interval.
        tempAtkSpeed = OriAtkSpeed / GlobalAttackSpeedRate;
        if (tempAtkSpeed < AtkSpeedUpperLim)
        {
            // Capped at the fastest interval, with the animation rate set to match. For example,
            // 0.5 at rate 20 gives 0.025 < 0.05, so the interval is 0.05 and the animation rate is
            // 0.5/0.05 = 10.
            ActualAtkSpeedRate = OriAtkSpeed / AtkSpeedUpperLim;
            CurAtkSpeed = AtkSpeedUpperLim;
        }
        else if (tempAtkSpeed <= AtkSpeedLowerLim)
        {
            // In range, the animator rate is simply the global rate.
            ActualAtkSpeedRate = GlobalAttackSpeedRate;
            CurAtkSpeed = tempAtkSpeed;
        }
        else
        {
            // Slowed to the 2.5 s cap, with the animation rate set to match. For example, 0.5 at
            // rate 0.1 gives 5 s, so the interval is 2.5 and the rate is 0.2.
            ActualAtkSpeedRate = OriAtkSpeed / AtkSpeedLowerLim;
            CurAtkSpeed = AtkSpeedLowerLim;
        }
        // Drives the attack state's playback speed, so the animations keep pace with the clamped
        // interval.
        AvatarAnim.SetFloat("AtkStateSpeed", ActualAtkSpeedRate);
    }
    public virtual void EffectOnCritChance()
    {
        // Additive and clamped to 0..1, so CurCritChance can be used directly as a probability.
        tempCritChance = OriCritChance + GlobalCritChanceDeltaValue;
        if (tempCritChance > CritChanceUpperLim)
        {
            CurCritChance = CritChanceUpperLim;
        }
        else if (tempCritChance >= CritChanceLowerLim)
        {
            CurCritChance = tempCritChance;
        }
        else
        {
            CurCritChance = CritChanceLowerLim;
        }
    }
    public virtual void EffectOnCritDmg()
    {
        tempCritDmg = OriCritDmg + GlobalCritDmgDeltaValue;
        if (tempCritDmg > CritDmgUpperLim)
        {
            CurCritDmg = CritDmgUpperLim;
        }
        else if (tempCritDmg >= CritDmgLowerLim)
        {
            CurCritDmg = tempCritDmg;
        }
        else
        {
            CurCritDmg = CritDmgLowerLim;
        }
    }
    public virtual void EffectOnAccuracy()
    {
        // Spread grows with the rate and is clamped to 0..30.
        tempAccuracy = OriAtkAccuracy * GlobalAccuracyRate;
        if (tempAccuracy > AccuracyUpperLim)
        {
            CurAtkAccuracy = AccuracyUpperLim;
        }
        else if (tempAccuracy >= AccuracyLowerLim)
        {
            CurAtkAccuracy = tempAccuracy;
        }
        else
        {
            CurAtkAccuracy = AccuracyLowerLim;
        }
    }
    public virtual void EffectOnHitForce()
    {
        // Uses the limits set in PreInitPropertyData once that has run (1..25), not the field
        // initializers.
        tempHitForceV = OriHitBackForceV * GlobalHitForceRate;
        if (tempHitForceV > HitForceUpperLim)
        {
            CurHitBackForceV = HitForceUpperLim;
        }
        else if (tempHitForceV >= HitForceLowerLim)
        {
            CurHitBackForceV = tempHitForceV;
        }
        else
        {
            CurHitBackForceV = HitForceLowerLim;
        }
    }
    public virtual void EffectOnHitTime()
    {
        tempHitTime = OriHitBackTime * GlobalHitTimeRate;
        if (tempHitTime > HitTimeUpperLim)
        {
            CurHitBackTime = HitTimeUpperLim;
        }
        else if (tempHitTime >= HitTimeLowerLim)
        {
            CurHitBackTime = tempHitTime;
        }
        else
        {
            CurHitBackTime = HitTimeLowerLim;
        }
    }
    public virtual void EffectOnFlameDotDmgRate()
    {
        // These rate methods test the lower bound before the upper one, but give the same result
        // as the other clamps.
        tempFlameDotDmgRate = OriFlameDotDmgRate * GlobalFalmeDotDmgRate;
        if (tempFlameDotDmgRate > FlameDotDmgRateUpperLim)
        {
            CurFlameDotDmgRate = FlameDotDmgRateUpperLim;
        }
        else if (tempFlameDotDmgRate < FlameDotDmgRateLowerLim)
        {
            CurFlameDotDmgRate = FlameDotDmgRateLowerLim;
        }
        else
        {
            CurFlameDotDmgRate = tempFlameDotDmgRate;
        }
    }
    public virtual void EffectOnDmgRateToDotObj()
    {
        tempDmgRateToDotObj = OriDmgRateToDotObj * GlobalDmgRateToDotObj;
        if (tempDmgRateToDotObj > DmgRateToDotObjUpperLim)
        {
            CurDmgRateToDotObj = DmgRateToDotObjUpperLim;
        }
        else if (tempDmgRateToDotObj < DmgRateToDotObjLowerLim)
        {
            CurDmgRateToDotObj = DmgRateToDotObjLowerLim;
        }
        else
        {
            CurDmgRateToDotObj = tempDmgRateToDotObj;
        }
    }
    public virtual void EffectOnDmgRateToSDObj()
    {
        // Unlike its DoT counterpart this rate is additive, so a global of 0.5 on an Ori of 1
        // gives 1.5.
        tempDmgRateToShutDownObj = OriDmgRateToShutDownObj + GlobalDmgRateToShutDownObj;
        if (tempDmgRateToShutDownObj > DmgRateToSDObjUpperLim)
        {
            CurDmgRateToShutDownObj = DmgRateToSDObjUpperLim;
        }
        else if (tempDmgRateToShutDownObj < DmgRateToSDObjLowerLim)
        {
            CurDmgRateToShutDownObj = DmgRateToSDObjLowerLim;
        }
        else
        {
            CurDmgRateToShutDownObj = tempDmgRateToShutDownObj;
        }
    }
    public virtual void EffectOnDmgRateToOHPlayer()
    {
        tempDmgRateToOHPlayer = OriDmgRateToOHPlayer * GlobalDmgRateToOHPlayer;
        if (tempDmgRateToOHPlayer > DmgRateToOHPlayerUpperLim)
        {
            CurDmgRateToOHPlayer = DmgRateToOHPlayerUpperLim;
        }
        else if (tempDmgRateToOHPlayer < DmgRateToOHPlayerLowerLim)
        {
            CurDmgRateToOHPlayer = DmgRateToOHPlayerLowerLim;
        }
        else
        {
            CurDmgRateToOHPlayer = tempDmgRateToOHPlayer;
        }
    }
    public virtual void EffectOnShutDownTimeRate()
    {
        // Additive. For example, Ori 1 plus a global of 0.8 gives 1.8, clamped to 1.5.
        tempShutDownTimeRate = OriShutDownTimeRate + GlobalShutDownTimeRate;
        if (tempShutDownTimeRate > ShutDownTimeRateUpperLim)
        {
            CurShutDownTimeRate = ShutDownTimeRateUpperLim;
        }
        else if (tempShutDownTimeRate < ShutDownTimeRateLowerLim)
        {
            CurShutDownTimeRate = ShutDownTimeRateLowerLim;
        }
        else
        {
            CurShutDownTimeRate = tempShutDownTimeRate;
        }
    }
    public virtual void EffectOnExDmg2Shield()
    {
        // Additive bonus clamped to −3..3. For example, 0 + 3.5 gives 3.
        m_TempRes = OriExDmgRate2Shield + GlobalExDmgRate2Shield;
        if (m_TempRes > UpperLim_ExDmgRate2Shield)
        {
            CurExDmgRate2Shield = UpperLim_ExDmgRate2Shield;
        }
        else if (m_TempRes < LowerLim_ExDmgRate2Shield)
        {
            CurExDmgRate2Shield = LowerLim_ExDmgRate2Shield;
        }
        else
        {
            CurExDmgRate2Shield = m_TempRes;
        }
    }
    public virtual void EffectOnExDmg2Struct()
    {
        m_TempRes = OriExDmgRate2Struct + GlobalExDmgRate2Struct;
        if (m_TempRes > UpperLim_ExDmgRate2Struct)
        {
            CurExDmgRate2Struct = UpperLim_ExDmgRate2Struct;
        }
        else if (m_TempRes < LowerLim_ExDmgRate2Struct)
        {
            CurExDmgRate2Struct = LowerLim_ExDmgRate2Struct;
        }
        else
        {
            CurExDmgRate2Struct = m_TempRes;
        }
    }
    public virtual void EffectOnMaxShieldV()
    {
        // Rounded up. For example, rate 1.1 on 95 gives 104.5, which becomes 105. A non-positive
        // result gives a max shield of 0.
        m_TempArmorValue = Mathf.CeilToInt(GlobalMaxShieldVRate * MaxShieldValue);
        if (m_TempArmorValue > 0)
        {
            CurMaxShieldV = m_TempArmorValue;
        }
        else
        {
            CurMaxShieldV = 0;
        }
    }
    public virtual void EffectOnMaxStructV()
    {
        // The max structure floor is 1 rather than 0, so a ratio below zero can never leave the
        // avatar with no health pool.
        m_TempArmorValue = Mathf.CeilToInt(GlobalMaxStructVRate * MaxStructValue);
        if (m_TempArmorValue > 0)
        {
            CurMaxStructV = m_TempArmorValue;
        }
        else
        {
            CurMaxStructV = 1;
        }
    }
    /// <summary>
    /// 死亡时结束并回收身上所有的Buff
    /// </summary>
    protected void DespawnAllBuff()
    {
        // Ends every buff with NaturalEnding and recycles it, then clears the lists directly
        // instead of going through RemoveBuffByIns.
        for (int i = 0; i < PropertyBuffList.Count; i++)
        {
            PropertyBuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            PropertyBuffList[i].RecycleTheBuff();
        }
        for (int i = 0; i < PropertyDebuffList.Count; i++)
        {
            PropertyDebuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            PropertyDebuffList[i].RecycleTheBuff();
        }
        PropertyBuffList.Clear();
        PropertyDebuffList.Clear();
        for (int i = 0; i < HotBuffList.Count; i++)
        {
            HotBuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            HotBuffList[i].RecycleTheBuff();
        }
        for (int i = 0; i < DotDebuffList.Count; i++)
        {
            DotDebuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            DotDebuffList[i].RecycleTheBuff();
        }
        HotBuffList.Clear();
        DotDebuffList.Clear();
        for (int i = 0; i < BehavLimitDebuffList.Count; i++)
        {
            BehavLimitDebuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            BehavLimitDebuffList[i].RecycleTheBuff();
        }
        for (int i = 0; i < SpecialStateBuffList.Count; i++)
        {
            SpecialStateBuffList[i].EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            SpecialStateBuffList[i].RecycleTheBuff();
        }
        BehavLimitDebuffList.Clear();
        SpecialStateBuffList.Clear();
        // The invincible and unstoppable tracking lists are also emptied, and the shutdown visual
        // is rechecked against the remaining shutdown list.
        MyInvincibleBuffList.Clear();
        MyUnstoppableBuffList.Clear();
        CheckShutDownDebuffVisionEffectWork();
    }
    public virtual void UpdateAtkPropertyByEffect()
    {
        // Recomputes the attack stats together. Projectile lifetime has no global modifier and is
        // copied from the base value.
        EffectOnPerHitDamage();
        EffectOnProSpeed();
        CurProLifeTime = OriProLifeTime;
        EffectOnCritChance();
        EffectOnCritDmg();
        EffectOnAccuracy();
        EffectOnHitForce();
        EffectOnHitTime();
    }
    public virtual void UpdateAllPropertyByEffect()
    {
    }
    #endregion
    #region Buff特效的开关
    protected virtual void CheckDotDeBuffVEWork()
    {
        // Only the first DoT buff marked ControlByAvatar has its visual switched on. Nothing here
        // switches visuals off when no such buff remains.
        int workingCount = 0;
        Buff checkedBuff = null;
        for (int i = 0; i < DotDebuffList.Count; i++)
        {
            checkedBuff = DotDebuffList[i];
            if (DotDebuffList[i].VisionEffectWay == Buff.WayOfVisionEffect.ControlByAvatar)
            {
                workingCount++;
                break;
            }
        }
        if (workingCount > 0)
        {
            checkedBuff.ToggleMyVisionEffect(true);
        }
    }
    protected virtual void CheckShutDownDebuffVisionEffectWork()
    {
        // Turns the avatar-level shutdown visual on if any listed shutdown buff is Lv2,
        // avatar-controlled and DurationType 0, and off otherwise.
        int workingCount = 0;
        ShutDownBuff sdBuff = null;
        for (int i = 0; i < ShutDownBuffList.Count; i++)
        {
            sdBuff = ShutDownBuffList[i].GetComponent<ShutDownBuff>();
            if (sdBuff.BehavLimitType == BehavLimitDebuff.TypeOfBehavLimit.Lv2 &&
                sdBuff.VisionEffectWay == Buff.WayOfVisionEffect.ControlByAvatar &&
                sdBuff.DurationType == 0)
            {
                workingCount++;
                break;
            }
        }
        if (workingCount > 0)
        {
            sdBuff.ToggleMyVisionEffect(true);
            EnableShutDownVisionEffect();
        }
        else
        {
            DisableShutDownVisionEffect();
        }
    }
    protected virtual void CheckUnstoppableVisionEffectWork()
    {
        // Only the first unstoppable buff shows its visual; the avatar-level effect follows
        // whether the list is empty.
        if (MyUnstoppableBuffList.Count > 0)
        {
            MyUnstoppableBuffList[0].ToggleMyVisionEffect(true);
            EnableUnstoppableVisionEffect();
        }
        else
        {
            DisableUnstoppableVisionEffect();
        }
    }
    public virtual void ColorFlashOnHited()
    {
    }
    public virtual void CancleColorFlashOnHited()
    {
    }
    #region ShutDownVisionEffect
    public virtual void EnableShutDownVisionEffect()
    {

    }
    public virtual void DisableShutDownVisionEffect()
    {
    }
    #endregion
    #region 无敌免疫视觉效果
    public virtual void EnableUnstoppableVisionEffect()
    {

    }
    public virtual void DisableUnstoppableVisionEffect()
    {
    }
    #endregion
    #endregion
    #region 组件动画过程物件管理
    #region 特效的生成方式/特效生成场景的抽象物件
    /// <summary>
    /// 角色特效的产生系统(整体)
    /// </summary>
    /// <param name="effectPrefab">角色特效管理预制体</param>
    /// <param name="targetPos">生成位置</param>
    /// <param name="effectSortType">渲染次序类型</param>
    /// <param name="ifFlipByToward">是否按角色朝向翻转</param>
    public virtual EffectAnimObj SpawnEffectAtSpecificPos(GameObject effectPrefab, Vector3 targetPos,
        TypeOfEffectRenderSort effectSortType, bool ifFlipByToward = false)
    {
        if (effectPrefab == null) return null;

        // Prefers the effect that EffectLoader finds by the prefab's name and falls back to the
        // prefab passed in.
        string effectName = effectPrefab.name;
        var reffObj = EffectLoader.GetEffectObj(effectName);
        reffObj = reffObj ? reffObj : effectPrefab;

        var effectTrs = MainLevelScene.EffectPool.Spawn(reffObj);

        effectTrs.position = targetPos;

        // Default sorting order is 500. CoverOwner and BeCovered sit one unit above or below the
        // avatar. For example, order 1200 with 10 layers per unit gives 1210 or 1190.
        int effectOrderLayer = 500;
        switch(effectSortType) 
        {
            case TypeOfEffectRenderSort.AtTop:
                effectOrderLayer = MainLevelScene.Instance.TopRenderSortLayer;
                break;
            case TypeOfEffectRenderSort.AtBottom:
                effectOrderLayer = MainLevelScene.Instance.GroundGizmosRenderSort;
                break;
            case TypeOfEffectRenderSort.CoverOwner:
                effectOrderLayer = BaseSprite.sortingOrder + MainLevelScene.Instance.LayersNumPerUnit;
                break;
            case TypeOfEffectRenderSort.BeCovered:
                effectOrderLayer = BaseSprite.sortingOrder - MainLevelScene.Instance.LayersNumPerUnit;
                break;
        }

        EffectAnimObj thereffect = effectTrs.GetComponent<EffectAnimObj>();
        thereffect.AssignSpriteRenderSort(effectOrderLayer);
        thereffect.AssignParticleRenderSort(effectOrderLayer);


        // Right facing maps to flip index 1 and Left to 2.
        if (ifFlipByToward)
        {
            switch (CharaToward)
            {
                case CharacterToward.Right:
                    thereffect.FlipOnXAxis(1);
                    break;
                case CharacterToward.Left:
                    thereffect.FlipOnXAxis(2);
                    break;
            }
        }
        return thereffect;
    }
    /// <summary>
    /// 在指定位置生成Gizmos物件
    /// </summary>
    public virtual BasicGizmos SpawnGizmosAtSpecifiPos(GameObject gizObj, Vector3 targetPos,
        TypeOfEffectRenderSort renderSortType, bool ifNeedFilp)
    {
        // The prefab must carry a PiecesGizmos component, because the cast result below is written
        // to without a null check.
        var gizTrs = MainLevelScene.Instance.GizmosPool.Spawn(gizObj);
        gizTrs.position = targetPos;

        int gizOrderLayer = 500;
        switch (renderSortType)
        {
            case TypeOfEffectRenderSort.AtTop:
                gizOrderLayer = MainLevelScene.Instance.TopRenderSortLayer;
                break;
            case TypeOfEffectRenderSort.AtBottom:
                gizOrderLayer = MainLevelScene.Instance.GroundGizmosRenderSort;
                break;
            case TypeOfEffectRenderSort.CoverOwner:
                gizOrderLayer = BaseSprite.sortingOrder + MainLevelScene.Instance.LayersNumPerUnit;
                break;
            case TypeOfEffectRenderSort.BeCovered:
                gizOrderLayer = BaseSprite.sortingOrder - MainLevelScene.Instance.LayersNumPerUnit;
                break;
        }

        BasicGizmos theGiz = gizTrs.GetComponent<BasicGizmos>();
        theGiz.ChangeSortOrder(gizOrderLayer);
        (theGiz as PiecesGizmos).m_BounceTimeOnGround = 1;
        return theGiz;
    }
    #endregion
    #endregion
    #region 隐身与显示
    protected virtual void ToggleAvatarShadow(bool toggle)
    {
        // The shadow is only toggled when the avatar has one and the sprite reference is set.
        if (IfHasShadow && ShadowSprite)
        {
            ShadowSprite.gameObject.SetActive(toggle);
        }
    }
    public virtual void HideCharacter()
    {
        IsInvisible = true;
        ToggleAvatarShadow(false);
    }
    public virtual void ShowCharacter()
    {
        IsInvisible = false;
        ToggleAvatarShadow(true);
    }
    public virtual void HideCharacter(float time)
    {
        IsInvisible = true;
        ToggleAvatarShadow(false);
    }
    public virtual void ShowCharacter(float time)
    {
        IsInvisible = false;
        ToggleAvatarShadow(true);
    }
    #endregion
    #region 图标提示
    public virtual void CheckIcon(IconManager.IconForBehavAva iconType, float actionIndex)
    {
    }
    public virtual void CheckIcon(IconManager.IconForBehavAva iconType, float actionIndex, bool needCheckTargetUIElement)
    {
    }
    #endregion
    #endregion
    #region 自身的角色根基被动技能相关 =》采用ActionObj模式，不再采用PAb模式
    #region PAb的注册与注销
    public virtual void AddOnAtkPAb(BasicPassiveAbility PAb)
    {
        // Each registration adds the ability to its trigger list and to AllTPAbList only when it
        // is not already in the trigger list, so one ability is listed once per trigger type.
        if (!OnAtkPAbList.Contains(PAb))
        {
            OnAtkPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnBeHittedPAb(BasicPassiveAbility PAb)
    {
        if (!OnBeHittedPAbList.Contains(PAb))
        {
            OnBeHittedPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnDmgAvaPAb(BasicPassiveAbility PAb)
    {
        if (!OnDmgAvaPAbList.Contains(PAb))
        {
            OnDmgAvaPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnProHitAvaPAb(BasicPassiveAbility PAb)
    {
        if (!OnProHitAvaPAbList.Contains(PAb))
        {
            OnProHitAvaPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnProHitAandO(BasicPassiveAbility PAb)
    {
        if (!OnProHitAandOList.Contains(PAb))
        {
            OnProHitAandOList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnHurtPAb(BasicPassiveAbility PAb)
    {
        if (!OnHurtPAbList.Contains(PAb))
        {
            OnHurtPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnShieldHurtPAb(BasicPassiveAbility PAb)
    {
        if (!OnShieldHurtPAbList.Contains(PAb))
        {
            OnShieldHurtPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnStructHurtPAb(BasicPassiveAbility PAb)
    {
        if (!OnStructHurtPAbList.Contains(PAb))
        {
            OnStructHurtPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnHittedBackPAb(BasicPassiveAbility PAb)
    {
        if (!OnHittedBackPAbList.Contains(PAb))
        {
            OnHittedBackPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnTakeDeadlyDmgPAb(BasicPassiveAbility PAb)
    {
        if (!OnTakeDeadlyDmgPAbList.Contains(PAb))
        {
            OnTakeDeadlyDmgPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnDeathPAb(BasicPassiveAbility PAb)
    {
        if (!OnDeathPAbList.Contains(PAb))
        {
            OnDeathPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public virtual void AddOnProRecycle(BasicPassiveAbility PAb)
    {
        if (!OnProRecyclePAbList.Contains(PAb))
        {
            OnProRecyclePAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public void AddOnEnterShutDownPAb(BasicPassiveAbility PAb)
    {
        if (!OnEnterShutDownPAbList.Contains(PAb))
        {
            OnEnterShutDownPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public void AddOnKeepAlivePAb(BasicPassiveAbility PAb)
    {
        if (!OnKeepAlivePAbList.Contains(PAb))
        {
            OnKeepAlivePAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    /// <summary>
    /// Removal mirrors registration: AllTPAbList is only touched when the ability was in this
    /// trigger list.
    /// </summary>
    public virtual void RemoveOnAtkPAb(BasicPassiveAbility PAb)
    {
        if (OnAtkPAbList.Contains(PAb))
        {
            OnAtkPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnBeHittedPAb(BasicPassiveAbility PAb)
    {
        if (OnBeHittedPAbList.Contains(PAb))
        {
            OnBeHittedPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnDmgAvaPAb(BasicPassiveAbility PAb)
    {
        if (OnDmgAvaPAbList.Contains(PAb))
        {
            OnDmgAvaPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnProHitAvaPAb(BasicPassiveAbility PAb)
    {
        if (OnProHitAvaPAbList.Contains(PAb))
        {
            OnProHitAvaPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnProHitAandO(BasicPassiveAbility PAb)
    {
        if (OnProHitAandOList.Contains(PAb))
        {
            OnProHitAandOList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnHurtPAb(BasicPassiveAbility PAb)
    {
        if (OnHurtPAbList.Contains(PAb))
        {
            OnHurtPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnShieldHurtPAb(BasicPassiveAbility PAb)
    {
        if (OnShieldHurtPAbList.Contains(PAb))
        {
            OnShieldHurtPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnStructHurtPAb(BasicPassiveAbility PAb)
    {
        if (OnStructHurtPAbList.Contains(PAb))
        {
            OnStructHurtPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnHittedBackPAb(BasicPassiveAbility PAb)
    {
        if (OnHittedBackPAbList.Contains(PAb))
        {
            OnHittedBackPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnTakeDeadlyDmgPAb(BasicPassiveAbility PAb)
    {
        if (OnTakeDeadlyDmgPAbList.Contains(PAb))
        {
            OnTakeDeadlyDmgPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnDeathPAb(BasicPassiveAbility PAb)
    {
        if (OnDeathPAbList.Contains(PAb))
        {
            OnDeathPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public virtual void RemoveOnProRecycle(BasicPassiveAbility PAb)
    {
        if (OnProRecyclePAbList.Contains(PAb))
        {
            OnProRecyclePAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public void RemoveOnEnterShutDownPAb(BasicPassiveAbility PAb)
    {
        if (OnEnterShutDownPAbList.Contains(PAb))
        {
            OnEnterShutDownPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public void RemoveOnKeepAlivePAb(BasicPassiveAbility PAb)
    {
        if (OnKeepAlivePAbList.Contains(PAb))
        {
            OnKeepAlivePAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    #endregion
    #region PAb实例化区
    public virtual void DespawnAllMyPAb()
    {
        // Iterates over copies of both lists, so changes to the live lists during the failure and
        // detach calls don't disturb the loops.
        List<BasicPassiveAbility> allpabList = new List<BasicPassiveAbility>();
        List<BasicPassiveAbility> allGPabList = new List<BasicPassiveAbility>();

        for(int n = 0; n < AllTPAbList.Count; n++)
        {
            allpabList.Add(AllTPAbList[n]);
        }

        for(int n = 0;n < AllLTWPAbList.Count; n++)
        {
            allGPabList.Add(AllLTWPAbList[n]);
        }
        for (int n = 0; n < allpabList.Count; n++)
        {
            allpabList[n].TotalFailureAbility();
            allpabList[n].DetachFromOwner();
        }
        for (int n = 0; n < allGPabList.Count; n++)
        {
            allGPabList[n].TotalFailureAbility();
            allGPabList[n].DetachFromOwner();
        }
        // Both live lists are emptied afterwards. The per-trigger lists are not cleared here.
        AllTPAbList.Clear();

        AllLTWPAbList.Clear();
    }
    #endregion
    #region 判断是否会引发事件回调死循环
    public bool CheckIfWillCausePAbCircleTrigger(BasicAbAction action)
    {
        // Reports true when a registered ability would react to what this action causes and its
        // CheckIsNewCauseTriggerType rejects the action's own trigger type.
        bool willCreateCircleTrigger = false;
        for (int i = 0; i < AllTPAbList.Count; ++i)
        {
            // An action that only causes OnEquiped triggers never counts as a loop.
            if (action.TriggerTypeActWillDirectCause == BasicPassiveAbility.TypeOfTriggerAction.OnEquiped)
            {
                break;
            }
            if (AllTPAbList[i].TriggerActionType == action.TriggerTypeActWillDirectCause)
            {
                // An accepted trigger type leaves the result false and the search continues; a
                // rejected one stops the search with true.
                if(AllTPAbList[i].CheckIsNewCauseTriggerType(action.RelativePAb.TriggerActionType))
                {

                }
                else
                {
                    willCreateCircleTrigger = true;
                    break;
                }
            }
        }
        return willCreateCircleTrigger;
    }
    #endregion

    #region 触发触发型的PAb
    public virtual void TriggerOnAtkPAb(List<Projectile.BasicProjectile> launchedProList)
    {
        // Attack-triggered abilities only fire while the avatar is spawned.
        if (SpawnState != StateOfSpawn.Spawned) { return; }
        for (int i = 0; i < OnAtkPAbList.Count; ++i)
        {
            OnAtkPAbList[i].GetParaByOwnerAtkTrigger(launchedProList);
            OnAtkPAbList[i].PAbReadyToWork();
        }
    }
    public virtual int TriggerOnBeHittedPAb<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage)
    {
        // Each on-hit ability gets the hit details and runs. Every one whose ConditionOfWork is
        // true afterwards adds 1 to the count that blocks the hurt.
        int isTriggerShieldReplePAb = 0;
        for (int i = 0; i < OnBeHittedPAbList.Count; ++i)
        {
            OnBeHittedPAbList[i].GetParaByBeHittedTrigger<T>(sourceObj, dmgVType, damage);
            OnBeHittedPAbList[i].PAbReadyToWork();
            if (OnBeHittedPAbList[i].ConditionOfWork == true) { isTriggerShieldReplePAb += 1; }
        }
        return isTriggerShieldReplePAb;
    }
    public virtual void TriggerOnDmgAvaPAb(BasicAvatar hittedAva, int causedDmgV,Vector3 hitPos)
    {
        if(SpawnState != StateOfSpawn.Spawned) { return; }
        // Damaging yourself does not fire on-damage abilities.
        if (hittedAva == this) { return; }
        for (int i = 0; i < OnDmgAvaPAbList.Count; ++i)
        {
            OnDmgAvaPAbList[i].GetParaByDmgOtherTrigger(hittedAva, causedDmgV,hitPos);
            OnDmgAvaPAbList[i].PAbReadyToWork();
        }
    }
    public virtual void TriggerOnProHitAvaPAb(BasicAvatar hittedAva, Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        if (SpawnState != StateOfSpawn.Spawned) { return; }
        // The projectile can opt out of every projectile-hit ability.
        if (!thePro.IfTriggerProHitPAb) { return; } 
        for (int i = 0; i < OnProHitAvaPAbList.Count; ++i)
        {
            OnProHitAvaPAbList[i].GetParaByProHitAva(hittedAva, thePro,hitPos);
            OnProHitAvaPAbList[i].PAbReadyToWork();
        }
        
    }
    public virtual void TriggerOnProHitAandOPAb(BasicAvatar hittedAva, Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        if (SpawnState != StateOfSpawn.Spawned) { return; }
        if (!thePro.IfTriggerProHitPAb) { return; }
        for (int i = 0; i < OnProHitAandOList.Count; ++i)
        {
            OnProHitAandOList[i].GetParaByProHitAva(hittedAva, thePro, hitPos);
            OnProHitAandOList[i].PAbReadyToWork();
        }
    }

    public virtual void TriggerOnHurtPAb<T>(T sourceObj, TypeOfDmgOrHeal dmgVType,int damage)
    {
        for (int i = 0; i < OnHurtPAbList.Count; ++i)
        {
            OnHurtPAbList[i].GetParaByBeHittedTrigger<T>(sourceObj, dmgVType, damage);
            OnHurtPAbList[i].PAbReadyToWork();
        }
    }
    public virtual void TriggerOnShieldHurtPAb<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage)
    {
        for (int i = 0; i < OnShieldHurtPAbList.Count; ++i)
        {
            OnShieldHurtPAbList[i].GetParaByBeHittedTrigger<T>(sourceObj, dmgVType, damage);
            OnShieldHurtPAbList[i].PAbReadyToWork();
        }
    }
    public virtual void TriggerStructHurtPAb<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage)
    {
        for (int i = 0; i < OnStructHurtPAbList.Count; ++i)
        {
            OnStructHurtPAbList[i].GetParaByBeHittedTrigger<T>(sourceObj, dmgVType, damage);
            OnStructHurtPAbList[i].PAbReadyToWork();
        }
    }
    public virtual void TriggerOnHittedBackPAb()
    {
        for (int i = 0; i < OnHittedBackPAbList.Count; ++i)
        {
            OnHittedBackPAbList[i].PAbReadyToWork();
        }
    }
    public virtual bool TriggerOnTakeDeadlyDmgPAb()
    {
        bool canTriggerPAb = false;
        BasicPassiveAbility theCanTriggerPAb = null;
        // Scans in list order and stops at the first ability whose main action is already running,
        // or at the first whose own and action conditions both pass. Only that one fires, and true
        // is returned.
        for (int i = 0; i < OnTakeDeadlyDmgPAbList.Count; ++i)
        {
            //[1]如果该PAb的行为内容正在运作中，停止检查判定
            if (OnTakeDeadlyDmgPAbList[i].MainAction.AbActionState == BasicAbAction.StateOfAbAction.Running)
            {
                break;
            }
            //[2]检查OnTake，与对应动作的的执行条件
            OnTakeDeadlyDmgPAbList[i].CheckConditionOfWork();
            OnTakeDeadlyDmgPAbList[i].MainAction.CheckExeCondition();
            if (OnTakeDeadlyDmgPAbList[i].ConditionOfWork == true && OnTakeDeadlyDmgPAbList[i].MainAction.ConditionOfExe == true)
            {
                canTriggerPAb = true;
                theCanTriggerPAb = OnTakeDeadlyDmgPAbList[i];
                break; 
            } 
        }
        // At most one deadly-damage ability fires per call.
        if(canTriggerPAb == true && theCanTriggerPAb) 
        { 
            theCanTriggerPAb.PAbReadyToWork();
        }

        return canTriggerPAb;
    }
    public virtual void TriggerOnDeathPAb()
    {
        for (int i = 0; i < OnDeathPAbList.Count; ++i)
        {
            
            OnDeathPAbList[i].PAbReadyToWork();
        }
    }
    public virtual void TriggerEnterShutDownPAb()
    {
        for (int i = 0; i < OnEnterShutDownPAbList.Count; ++i)
        {
            
            OnEnterShutDownPAbList[i].PAbReadyToWork();
        }
    }

    public virtual void StartOnKeepAlivePAb()
    {
        for (int i = 0; i < OnKeepAlivePAbList.Count; ++i)
        {
            OnKeepAlivePAbList[i].PAbReadyToWork();
        }
    }
    public virtual void StopOnKeepAlivePAb()
    {
        for (int i = 0; i < OnKeepAlivePAbList.Count; ++i)
        {
            // Stopping walks the same list that StartOnKeepAlivePAb started, failing each ability.
            OnKeepAlivePAbList[i].FailurePAb();
        }
    }
    #endregion
    #region GPComponent.List相关函数
    public void AddAKeepRelateActToMe(BasicAbAction act)
    {
        // Actions are tracked once each, so they can be failed together when the avatar dies.
        if(!ActListKeepRelateWithMe.Contains(act))
        {
            ActListKeepRelateWithMe.Add(act);
        }
    }
    public void RemoveAKeepRelateActFromMe(BasicAbAction act)
    {
        if(ActListKeepRelateWithMe.Contains(act))
        {
            ActListKeepRelateWithMe.Remove(act);
        }
    }
    public void FailAllActKeepRelateWithMe()
    {
        // Always fails the action at index 0 and rewinds the index. The cap on calls, equal to the
        // starting count, ends the loop even if an action stays in the list.
        int forceBreakIndex = 0;
        int markedActKeepRelateListCount = ActListKeepRelateWithMe.Count;
        for (int i = 0; i < ActListKeepRelateWithMe.Count; i++)
        {
            if (ActListKeepRelateWithMe.Count > 0)
            {
                if (forceBreakIndex >= markedActKeepRelateListCount)
                {
                    break;
                }

                // For example, with 3 actions that each remove themselves, indices 0 to 2 are
                // failed in turn, with i held at 0 until the list is empty.
                ActListKeepRelateWithMe[0].FailureAction();
                i--;
                forceBreakIndex++;
            }

        }
    }
    #endregion
    #endregion
    #region 副对象，玩家自身滑行位置瞬移，特效传出
    public virtual void TransToRoom(DungeonRoom room)
    {
        // A null room logs and leaves the avatar where it is.
        if (!room)
        {
            Debug.Log("room is null");
            return;
        }
        AssignNewPosition(room.MyTPM.transform.position);
    }
    #endregion

    #region 组件类
    /// <summary>
    /// Base values for the rates that PreInitPropertyData and the EffectOn* rate methods use. Their
    /// neutral value is 1.
    /// </summary>
    [HideInInspector] public float OriFlameDotDmgRate = 1;
    [HideInInspector] public float OriDmgRateToDotObj = 1; 
    [HideInInspector] public float OriDmgRateToShutDownObj = 1; 
    [HideInInspector] public float OriDmgRateToOHPlayer = 1;
    [HideInInspector] public float OriShutDownTimeRate = 1;

    /// <summary>
    /// 计入本单位身上的PAb暂存列表
    /// </summary>

    [ReadOnly]public List<BasicPassiveAbility> AllTPAbList = new List<BasicPassiveAbility>();
    //PAb列表
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnAtkPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnBeHittedPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnDmgAvaPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnProHitAvaPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnProHitAandOList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnHurtPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnShieldHurtPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnStructHurtPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnHittedBackPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnTakeDeadlyDmgPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> OnDeathPAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly] public List<BasicPassiveAbility> OnProRecyclePAbList = new List<BasicPassiveAbility>();
    [HideInInspector][ReadOnly] public List<BasicPassiveAbility> OnEnterShutDownPAbList = new List<BasicPassiveAbility>();

    [HideInInspector][ReadOnly] public List<BasicPassiveAbility> OnKeepAlivePAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// 生成出来不会自动消失这些PAb，管理他们叫层缓存批量消失
    /// </summary>
    [HideInInspector][ReadOnly]public List<BasicPassiveAbility> AllLTWPAbList = new List<BasicPassiveAbility>();

    /// <summary>
    /// Tracking lists for active special-state buffs; DespawnAllBuff clears the first two, and the
    /// unstoppable visual reads the second.
    /// </summary>
    [HideInInspector][ReadOnly]public List<SpecialStateBuff> MyInvincibleBuffList = new List<SpecialStateBuff>();
    [HideInInspector][ReadOnly]public List<SpecialStateBuff> MyUnstoppableBuffList = new List<SpecialStateBuff>();
    [HideInInspector][ReadOnly] public List<SpecialStateBuff> MyIgnoreFMBuffList = new List<SpecialStateBuff>();

    /// <summary>
    /// 与自身保持关联的Action，自身死亡时使其失效
    /// </summary>
    [HideInInspector][ReadOnly] public List<BasicAbAction> ActListKeepRelateWithMe = new List<BasicAbAction>();
    #endregion
    #region 定义
    /// <summary>
    /// Alive is 0, so a default-initialized avatar counts as alive.
    /// </summary>
    public enum TotalStateOfAvatar
    {
        Alive = 0,
        Dead
    }
    /// <summary>
    /// 怪物体型
    /// </summary>
    public enum SizeOfAvatar
    {
        Small = 0,
        Middle,
        Large
    }
    public enum StateOfSpawn
    {
        Despawned = 0,
        Spawned
    }
    /// <summary>
    /// 类的类型定义
    /// </summary>
    public enum TypeOfClass
    {
        Player = 0,
        Enemy,
        Automata
    }
    /// <summary>
    /// 单位阵营属性，玩家，敌人，中立等属性
    /// </summary>
    public enum CampType
    {
        Neutral = 0,
        Player = 1,
        Enemy = 2
    }
    #region 导致角色受到伤害或者回复度的类型判定
    /// <summary>
    /// Hurt and heal categories share this enum with explicit values, and Null (0) marks a source
    /// type that was not recognized.
    /// </summary>
    public enum ClassOfHurtHealSource
    {
        Null = 0,
        AvaDirHurt = 1,
        AvaDirHeal=2,
        ProDirHurt = 3,
        ProDirHeal=4,
        BuffDirHurt = 5,
        BuffDirHeal=6,
        TrapDirHurt = 9,
        TrapDirHeal = 10
    }
    #endregion


    /// <summary>
    /// 人物朝向
    /// </summary>
    public enum CharacterToward
    {
        /// <summary>
        /// FlipBodyByToward uses its own index (1 Left, 2 Right) rather than these values.
        /// </summary>
        Right = 0,
        Left = 1
    }
    public enum TypeOfEffectRenderSort
    {
        AtTop = 0,
        AtBottom,
        CoverOwner,
        BeCovered
    }
    public enum StructOfBody
    {
        WithIndieWeapon,
        Whole
    }
    /// <summary>
    /// OnlyShield is never reported as deadly by CheckIfCauseDeathByAHurt.
    /// </summary>
    public enum TypeOfDmgOrHeal
    {
        Normal,
        OnlyShield,
        OnlyStruct
    }

    #endregion
}
