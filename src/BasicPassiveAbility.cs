/*
 * Spawns, binds and runs passive abilities. A pooled copy is made from a template, or the object
 * itself is bound by an Init method; it gets an owner, optional equipment and initialized actions.
 * AttachToOwner then registers global trigger passives in the owner's per-trigger lists. Event
 * data arrives through the GetParaBy methods, which store it and pass it to every action.
 * PAbReadyToWork starts work according to PassiveTotalType and WorkStyleType, CheckConditionOfWork
 * gates it, and PAbActualWork runs the actions. FuncOnUpdate advances break intervals, duration
 * timers and the cooldown icon. FailurePAb, TotalFailureAbility and DetachFromOwner shut the
 * passive down.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class BasicPassiveAbility : BasicAbility
{
    // 被动的主要类型
    public enum TotalTypeOfPassive
    {
        /// <summary>
        /// Only TriggerType passives roll MainActTriggerChance and respect cooldown in
        /// CheckConditionOfWork, get their actions initialized by AfterSpawnAbility, and can enter
        /// the owner's trigger lists through AttachToOwner. A LongTermWork passive gets
        /// ConditionOfWork set to true on every check.
        /// </summary>
        TriggerType,      //存在着 满足动作触发条件 and 时间CD计时器满足 ，则执行某动作
        LongTermWork      //一旦start，就一直处于某动作状态
    }

    // 被动的触发行为类型
    public enum TypeOfTriggerAction
    {
        /// <summary>
        /// Null registers in no owner list. CheckIsNewCauseTriggerType treats it as new only while
        /// CurAllTriggerTypeMyActWillCause is still empty.
        /// </summary>
        Null,                //无（合法）
        // Player的主动型rolePAb
        OnOwnerAtk,             //当Avatar发射出任何子弹（只会触发发射瞬间，不会中间每响应一次触发）
        OnOwnerDmgAva,          //当Avatar对目标Ava造成任意子弹伤害（Rifle等直接作用型也算）
        OnBeHitted,             //当Avatar受到命中的物资（子弹，炸弹）、平台或实体怪、敌方subbullet等
        OnOwnerProHitAva,       //当己方子弹/Tnt命中任何影响Avatar系统的东西
        OnOwnerProHitAandO,     //当己方子弹/Tnt命中任何东西
        OnOwnerProEliPro,       //当己方消除敌方子弹
        OnOwnerHurt,            //己方血盾耐久度收到减少（包含伤害绕过）
        OnOwnerShieldHurt,      //己方盾耐久度收到减少（包含伤害绕过）
        OnOwnerStructHurt,      //己方血耐久度收到减少
        OnOwnerBeHittedBack,    //己方抗住实体击退

        // Player的被动型rolePAb
        OnOwnerTakeDeadlyDmg,   //本轮game不死亡，直接治疗掉一份
        OnOwnerDeath,           //本轮game死亡触发
        OnPlayerKillEnermy,     //当玩家杀死一个enermy，会有一个被动移速加成（触发时被刷新）
        OnPlayerStoreWeapon,    //回收武器
        OnPlayerOpenWeapon,     //展开武器
        OnPlayerReleaseActSkill,//释放身体的主动技能
        OnPlayerEnterOverHeat,  //武器过热
        OnPlayerInOverHeat,     //Limit限度内的武器过热
        OnPlayerFullElec,       //电量满（可否使用技能）
        OnPlayerWeaponCharge,   //武器蓄力

        OnPlayerMoveForSecs,          //保持移动x时间
        OnPlayerStayForSecs,          //保持原地x时间
        /// <summary>
        /// CheckPAbValue forces OnEquiped passives to GlobalTrigger with a trigger chance of 1.
        /// OnEquipedFunc sends them to PAbReadyToWork, and CheckConditionOfWork still lets them
        /// work when the game is no longer Ongoing.
        /// </summary>
        OnEquiped,              //手持，获得被动
        OnPlayerDissHeat,       //每次主动消散(消散武器中的所有热量)
        OnPlayerPassiveDissHeat,//被动消散（Limit消散中的热量）
        OnPlayerEnterUnexploredRoom, //进入棋盘格子
        OnProRecycle,           //子弹被自己销毁（人为）
        OnEquipOneWeapon,       //获得武器时携带（先要知道是武器才携带的）
        OnPlayerWKeepFiring,    //武器保持发射，超时

        OnFlameDotPerHop,       //火焰逐次逐怪触发
        OnFlameDotEnd,          //火焰DOT结束
        OnSummonAM,             //有召唤物生成
        OnRecycleAM,            //有召唤物回收
        OnEnterShutDown,        //处于电路-紧急情况wait time内
        OnAmDealDmg,            //召唤物造成伤害 
        /// <summary>
        /// OnOwnerGetHeal and OnOwnerProEliPro are accepted by AddToOwnerGlobalPAbList and
        /// RemoveFromOwnerPAbList, but both register in no owner list.
        /// </summary>
        OnOwnerGetHeal,         //收到治疗时
        OnOwnerKeepAlive,       //医用打火机（场上只剩所有者Ava时）
        OnRoomInBattle,         //处于Room战中
        /// <summary>
        /// OnPlayerEnterSuperHeat shares the owner list of OnPlayerEnterOverHeat: both are added
        /// through AddOnEnterOverHeatPAb and removed through RemoveOnEnterOverHeatPAb.
        /// </summary>
        OnPlayerEnterSuperHeat  //进入极限过热
    }

    // 被动作用方式类型
    public enum TypeOfWorkStyle
    {
        /// <summary>
        /// Once is the only style whose PAbActualWork calls EnterCoolDown. Its FailurePAb branch
        /// does nothing, while TotalFailureAbility fails its actions directly.
        /// </summary>
        Once,               //单次类型（触发行为条件达成后作用一遍）
        /// <summary>
        /// BreakWork runs while BreakWorkFlag is set. FuncOnUpdate repeats the work every
        /// BreakWorkTime seconds (at least 0.2 after CheckPAbValue) until FailurePAb or
        /// TotalFailureAbility clears the flag.
        /// </summary>
        BreakWork,          //间歇作用类型（开始之后间隔一段时间作用一次，每个周期结束时检测和重置状态）
        /// <summary>
        /// A trigger switches a positive toggle on only from the off state, so triggers while it is
        /// on are ignored. FailurePAb, TotalFailureAbility or an expired ByTime timer switch it
        /// off.
        /// </summary>
        PositiveToggleWork, //开启关闭类型_正向（触发行为条件达成后作用一次直至关闭，每次触发若已开启则关闭）
        /// <summary>
        /// A negative toggle works inversely. A trigger while it is on fails the actions and
        /// switches it off. FailurePAb, which an expired ByTime timer calls, switches it back on
        /// and works again if the condition holds. Its trigger chance is forced to 1.
        /// </summary>
        NegativeToggleWork, //开启关闭类型_反向（满足条件才会工作，工作条件不满足则会直接关闭，每次触发若已开启则关闭）
    }

    // 被动对应触发范围
    public enum AreaOfTrigger
    {
        Null,
        GlobalTrigger,      //全局触发（被动在特定系统执行时顺带执行）
        /// <summary>
        /// AttachToOwner puts a passive into the owner's lists and reparents it only when it is
        /// GlobalTrigger and TriggerType. DetachFromOwner removes and despawns only those same
        /// passives. InitAsLocPAbByPrefab forces LocalTrigger.
        /// </summary>
        LocalTrigger        //局部触发（被动部分内容绑定在动作上，由动作触发时执行被动）
    }

    public enum StateOfInstall
    {
        /// <summary>
        /// AssignRelativeObj resets the state to NotInstalled. AttachToOwner and the equipment and
        /// BehavAva Init methods set Installed, and DetachFromOwner resets it again.
        /// </summary>
        NotInstalled,       //未安装
        Installed           //已安装
    }
    public enum TypeOfContinueWorkEnd
    {
        /// <summary>
        /// With ByCondition the timer never ends work itself; it only counts up when
        /// WhenCondTypeNeedTimer is set. ByTime ends work once PassedContiWorkTime reaches
        /// ContinueWorkPAbTime, which CheckPAbValue keeps at 0.5 s or more.
        /// </summary>
        ByCondition,        //由工作结束条件
        ByTime              //由持续时间终结
    }

    //被动行为
    [Header("PassiveAbility")]
    [Tooltip("该技能主行为")]
    public BasicAbAction MainAction;              //该技能主行为
    /// <summary>
    /// Each entry is initialized as a non-main action next to MainAction. It receives the same
    /// trigger parameters and the same execute and failure calls.
    /// </summary>
    [Tooltip("该技能附带行为")]
    public List<BasicAbAction> AddiActionList;    //该技能附带行为
    // 当前类型
    [Tooltip("被动总类型")]
    public TotalTypeOfPassive PassiveTotalType;     //被动总类型
    [Tooltip("触发的范围")]
    public AreaOfTrigger TriggerArea;               //触发的范围
    /// <summary>
    /// Selects which owner list AddToOwnerGlobalPAbList uses. Through AssignRelativeObj it also
    /// decides whether the passive is player-only.
    /// </summary>
    [Tooltip("触发行为类型")]
    public TypeOfTriggerAction TriggerActionType;   //触发行为类型
    /// <summary>
    /// CheckConditionOfWork compares this against Random.Range(0f, 1f): 0.3 lets roughly three
    /// rolls in ten pass, and 0 lets none. AfterSpawnAbility copies it from the template, and
    /// UpdatePAbToLvEffect overwrites it per level.
    /// </summary>
    [Tooltip("主行为触发几率")]
    public float MainActTriggerChance = 1;          //主行为触发几率
    [Tooltip("作用方式类型")]
    public TypeOfWorkStyle WorkStyleType;           //作用方式类型
    [Tooltip("(若是)持续作用的结束判定方式")]
    public TypeOfContinueWorkEnd ContinueWorkEndType;   //(若是)持续作用的结束判定方式
    /// <summary>
    /// Output of CheckConditionOfWork, which sets it to false first and then may raise it. Callers
    /// read it directly after the check.
    /// </summary>
    [HideInInspector]
    public bool ConditionOfWork = true;                 //工作条件
    /// <summary>
    /// With ByCondition, lets ContinueWorkTimer keep accumulating PassedContiWorkTime without the
    /// timer ever ending the work.
    /// </summary>
    [Tooltip("作为时间持续型是否需要记录被动作用时长")]
    public bool WhenCondTypeNeedTimer;                  //作为时间持续型是否需要记录被动作用时长

    // 被动的模块
    protected BasicPassiveAbility m_SpawnedPAb; //生成的技能实例

    [HideInInspector]
    public StateOfInstall InstallState;   //安装‘被动技能’的状态（当触发范围为Global时，或具备长期工作类型时，有效，需要初始化/Init）
    [HideInInspector]
    public Equipment PAbRelativeEquipment;//当前绑定的装备（若有则尽量手动引用，反正现场计算临时找会导致获得武器中的消耗被动锁定启用不了）
    /// <summary>
    /// Set by AssignRelativeObj from TriggerActionType. When it is true and there is no player
    /// owner, adding to and removing from the owner lists are both skipped.
    /// </summary>
    [HideInInspector]
    public bool IfOnlyForPlayerOwner;     //是否仅对玩家生效
    // 间歇类型
    [HideInInspector]
    public bool BreakWorkFlag;            //间歇类型工作阶段结束标志
    [Tooltip("间歇作用的间隔时间")]
    public float BreakWorkTime;           //间歇作用的间隔时间
    /// <summary>
    /// When true, PAbReadyToWork preloads the interval clock with BreakWorkTime, so the first
    /// FuncOnUpdate tick with all actions ready works at once. When false, the first work waits a
    /// full interval.
    /// </summary>
    [Tooltip("（若是）间歇性作用的第一个间隔是否立刻作用")]
    public bool IfFirstBreakWork = true;  //（若是）间歇性作用的第一个间隔是否立刻作用
    /// <summary>
    /// Counts up only while every action is ReadyOrFinished, so actions that are still running
    /// pause the interval.
    /// </summary>
    protected float m_breakWorkPassTime;      //间歇类型工作间隔阶段经历计时器

    // 开关持续作用类型
    [HideInInspector]
    public bool IfHasToggledWork;               //是否被开启中

    /// <summary>
    /// Filled by GetParaByOwnerAtkTrigger. It is cleared before each fill, so it holds only the
    /// projectiles of the latest attack.
    /// </summary>
    protected List<Projectile.BasicProjectile> LaunchedProThisAtk = new List<Projectile.BasicProjectile>();

    /// <summary>
    /// Built by GetAllTriggerTypeCurActionsWillCause and holds each trigger type at most once. Null
    /// and OnEquiped are kept only when they come first.
    /// </summary>
    [HideInInspector]
    public List<TypeOfTriggerAction> CurAllTriggerTypeMyActWillCause = new List<TypeOfTriggerAction>();

    // 持续型作用时间统计和限制
    [Tooltip("持续作用型被动的作用时间（包括了间歇型 和 开关型）")]
    public float ContinueWorkPAbTime;   //持续作用型被动的作用时间
    /// <summary>
    /// Gates ContinueWorkTimer. It is set when break work starts, when a toggle changes state under
    /// ByTime, and by OnEquipedFunc for negative toggles. It is cleared on expiry and on every
    /// shutdown path.
    /// </summary>
    protected bool m_contiWorkTimerFlag;    //统计时间作用时间标志
    /// <summary>
    /// Elapsed seconds of the current continuous work. It is reset to 0 each time the timer flag is
    /// raised.
    /// </summary>
    [HideInInspector]
    public float PassedContiWorkTime;       //统计时间作用时间时间计时器

    //特定Trigger相关获取值

    /*执行主行为时可能会用到的临时数据*/
    protected BasicAvatar AvaOwnerAtked;        //All DmgAva/BeHitted   //被谁打（比如对我造成伤害的avatar、对我抵消Dot的person、击退“我方”的avatar）
    /// <summary>
    /// Also written by GetParaByAmCauseDmg, together with AvaOwnerAtked, so these fields hold
    /// whichever damage trigger came last.
    /// </summary>
    protected int OwnerCausedDmg;               //BeHitted（造成了多少伤害）
    protected Vector3 PosOwnerAtked;            //BeHitted（击退位置）
    protected Projectile.BasicProjectile ProWhichHitTarget; //OwnerProHitAva （哪个子弹）
    /// <summary>
    /// Resolved in GetParaByBeHittedTrigger from the source object. It is null for trap sources and
    /// for source types that match no branch.
    /// </summary>
    protected BasicAvatar AvaWhoAtkOwner;       //OwnerHurt   //（结构伤害）dmg from（一般动画都是OwnerHurt之后引起的，所以优先怪）
    protected int DmgValueTaken;                //OwnerHurt   //（结构伤害值）dmg value from
    protected Enemy EnemyWhoPlayerKilled;       //OnPlayerKillEnermy
    /// <summary>
    /// GetParaByWeaponTrigger points this field and OverHeatWeapon at the same weapon.
    /// </summary>
    protected Weapon.BasicWeapon ExchTargertWeapon; //OnPlayerStoreWeapon/OnPlayerOpenWeapon
    protected Weapon.BasicWeapon OverHeatWeapon;    //OnPlayerEnterOverHeat {OverHeat & SuperHeat}//OnPlayerStoreWeapon/OanPlayerOpenWeapon
    /// <summary>
    /// Copied from the weapon when GetParaByWeaponTrigger runs, so later heat changes on the weapon
    /// do not alter these values.
    /// </summary>
    protected float HeatValueWhenExchange;
    protected float HeatRateWhenExchange;
    protected BodyEquipment ReleasingBodyE;  //OnPlayerReleaseActSkill
    protected float SkillElecCost;  //OnPlayerReleaseActSkill

    protected Enemy EnemyHurtByDot;  //FlameDot 间跳怪物
    protected Automata TheTriggerAm;//当前Am

    //CD的BuffNode
    protected PlayerBuffStateNode m_SpanwedCDNode;  //插入的CDNode
    /// <summary>
    /// Without an icon, EnterCoolDown spawns no UI node and leaves the player's OnCDPAbList
    /// unchanged.
    /// </summary>
    [Tooltip("")]
    public Sprite CDIcon;           //技能冷却状态预制体UI相关
    /// <summary>
    /// Entry n-1 holds level n. UpdatePAbToLvEffect copies the CD, chance, interval and action set
    /// from it.
    /// </summary>
    [Header("对应Lv效果相关")]
    [Tooltip("各等级效果，顺序和Lv一一对应")]
    public List<PAbLvEffect> LvEffectList;       //各等级效果，顺序和Lv一一对应


    /// <summary>
    /// Runs each time the pool hands this object out. Clearing the break and toggle flags makes a
    /// reused instance start idle instead of in the state its last use ended in.
    /// </summary>
    protected override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);

        AbilityTotalType = TotalTypeOfAbility.Passive;

        BreakWorkFlag = false;
        IfHasToggledWork = false;

    }

    protected override void Awake()
    {
        base.Awake();

        // Cached because DespawnThisPAb checks and despawns through AbilityPool.
        AbilityPool = MainLevelScene.Instance.AbilityPool;
    }


    /// <summary>
    /// 指定一些必要的关联物体，没有被动执行时，无需赋予这些关联物体，避免按地址找引用的泛型的操作浪费性能
    /// </summary>
    public override void AssignRelativeObj<T>(T abOwner)
    {
        base.AssignRelativeObj(abOwner);

        // Every rebinding starts uninstalled. AttachToOwner or the Init methods mark it Installed
        // afterwards.
        InstallState = StateOfInstall.NotInstalled;

        IfOnlyForPlayerOwner = false;

        // The trigger types listed here are player-only, so the owner-list methods skip them for
        // non-player owners. OnOwnerKeepAlive and the OnOwner* types stay open to any avatar.
        switch (TriggerActionType)
        {
            case TypeOfTriggerAction.OnPlayerKillEnermy:
            case TypeOfTriggerAction.OnPlayerStoreWeapon:
            case TypeOfTriggerAction.OnPlayerOpenWeapon:
            case TypeOfTriggerAction.OnPlayerReleaseActSkill:
            case TypeOfTriggerAction.OnPlayerEnterOverHeat:
            case TypeOfTriggerAction.OnPlayerFullElec:
            case TypeOfTriggerAction.OnPlayerWeaponCharge:
            case TypeOfTriggerAction.OnPlayerMoveForSecs:
            case TypeOfTriggerAction.OnPlayerStayForSecs:
            case TypeOfTriggerAction.OnEquiped:
            case TypeOfTriggerAction.OnPlayerDissHeat:
            case TypeOfTriggerAction.OnPlayerPassiveDissHeat:
            case TypeOfTriggerAction.OnPlayerEnterUnexploredRoom:
            case TypeOfTriggerAction.OnProRecycle:
            case TypeOfTriggerAction.OnEquipOneWeapon:
            case TypeOfTriggerAction.OnFlameDotPerHop:
            case TypeOfTriggerAction.OnFlameDotEnd:
            case TypeOfTriggerAction.OnSummonAM:
            case TypeOfTriggerAction.OnRecycleAM:
            case TypeOfTriggerAction.OnEnterShutDown:
            case TypeOfTriggerAction.OnAmDealDmg:
            case TypeOfTriggerAction.OnPlayerWKeepFiring:
            case TypeOfTriggerAction.OnPlayerInOverHeat:
            case TypeOfTriggerAction.OnRoomInBattle:
            case TypeOfTriggerAction.OnPlayerEnterSuperHeat:
                IfOnlyForPlayerOwner = true;
                break;
            default:
                break;
        }
    }

    // 空被动生成
    public virtual BasicPassiveAbility InstanPAb(BasicAvatar ownerAva)
    {
        //生成当前技能
        m_SpawnedPAb = MainLevelScene.Instance.AbilityPool.Spawn(this.gameObject).GetComponent<BasicPassiveAbility>();
        //生成当前技能对应的的来源
        m_SpawnedPAb.AssignRelativeObj(ownerAva);

        // AfterSpawnAbility overwrites the copy's CD and trigger chance with this template's
        // current values. m_SpawnedPAb is replaced on every call, so it only refers to the latest
        // copy.
        AfterSpawnAbility(m_SpawnedPAb);

        return m_SpawnedPAb;

    }

    // 非空指定装备的被动生成（非手持装备称为空装备）
    public virtual BasicPassiveAbility InstanPAb(BasicAvatar ownerAva, Equipment relEq)
    {
        //生成当前技能
        m_SpawnedPAb = MainLevelScene.Instance.AbilityPool.Spawn(this.gameObject).GetComponent<BasicPassiveAbility>();
        //生成当前技能对应的的来源
        m_SpawnedPAb.AssignRelativeObj(ownerAva);
        //生成当前技能时，技能指定绑定到的装备
        m_SpawnedPAb.PAbRelativeEquipment = relEq;

        // The equipment is assigned before AfterSpawnAbility, so it is already in place when the
        // actions are initialized.
        AfterSpawnAbility(m_SpawnedPAb);

        return m_SpawnedPAb;

    }

    //生成被动后余后的源被动相关设置
    protected void AfterSpawnAbility(BasicPassiveAbility _ability)
    {
        // Only TriggerType copies are set up here. A LongTermWork copy keeps its own CD and
        // chance, and this method does not initialize its actions.
        if(_ability.PassiveTotalType == TotalTypeOfPassive.TriggerType)
        {
            //CD
            _ability.OriCDTime = this.OriCDTime;
            //重置生成的CD
            _ability.CurCDTime = _ability.OriCDTime;

            // CurCDTime starts at the full OriCDTime, and FuncOnUpdate later divides by it for the
            // icon fill.
            _ability.MainActTriggerChance = MainActTriggerChance;

            // CheckPAbValue runs before the actions are initialized, so the clamped interval, the
            // duration and the forced chance are settled first.
            _ability.CheckPAbValue();

            if (_ability.MainAction)
            {
                _ability.MainAction.IsMainAction = true;

                _ability.MainAction.TotalInitAbAction(_ability);
            }

            //被动
            for (int i = 0; i < _ability.AddiActionList.Count; i++)
            {
                // Null entries are skipped here, as they are in PAbActualWork.
                if (_ability.AddiActionList[i])
                {
                    _ability.AddiActionList[i].IsMainAction = false;

                    _ability.AddiActionList[i].TotalInitAbAction(_ability);
                }
            }
        }

    }
    //绑定Avatar来源，设定action相关
    //主要面向person手持被动/或怪物的 LocalArea类型的behavAva来源
    //手动触发
    public void InitAsLocPAbByPrefab<T>(T abOwner)
    {
        // Forced to LocalTrigger first, so AttachToOwner will not put this passive into the
        // owner's global lists.
        TriggerArea = AreaOfTrigger.LocalTrigger;

        AssignRelativeObj(abOwner);

        CheckPAbValue();

        MainAction.IsMainAction = true;
        MainAction.TotalInitAbAction(this);
        //设定附带行为
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].IsMainAction = false;
            AddiActionList[i].TotalInitAbAction(this);
        }

    }

    //绑定Equipment所有者，设定action相关
    //主要面向person装备栏中装备的被动，且该被动为永久被动类型PassiveTotalType
    //Player专属！
    //手动触发
    public void InitByEquipmentPrefabBind(Player playOwner, Equipment e)
    {
        // No pooled copy is made here: this object itself is bound, marked Installed at once and
        // linked to the equipment. Adding it to the owner lists is left to AttachToOwner.
        AssignRelativeObj(playOwner);
        InstallState = StateOfInstall.Installed;
        PAbRelativeEquipment = e;

        CheckPAbValue();

        MainAction.IsMainAction = true;
        MainAction.TotalInitAbAction(this);
        //设定附带行为
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].IsMainAction = false;
            AddiActionList[i].TotalInitAbAction(this);
        }

    }

    //绑定BehavAva来源，设定action相关
    //主要面向怪物的 GlobalArea类型的behavAva来源
    //手动触发
    public void InitAsBehavAvaOriginPAb(BehavAvatar behavAva)
    {
        // Same setup for a BehavAva owner. The passive is marked Installed immediately, and its
        // trigger area stays as serialized.
        AssignRelativeObj(behavAva);
        InstallState = StateOfInstall.Installed;
        CheckPAbValue();

        MainAction.IsMainAction = true;
        MainAction.TotalInitAbAction(this);
        //设定附带行为
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].IsMainAction = false;
            AddiActionList[i].TotalInitAbAction(this);
        }
    }

    public virtual void UpdatePAbToLvEffect(int LvIndex)
    {
        // Levels are 1-based, so LvIndex 1 reads entry 0. LvIndex 0 or below returns here. A level
        // past the end of the list, such as LvIndex 4 with three entries, returns below. In both
        // cases the current values stay untouched.
        int i = LvIndex - 1;
        if (i < 0)
        {
            return;
        }

        if(LvEffectList.Count < LvIndex)
        {
            return;
        }
        else
        {
            OriCDTime = LvEffectList[i].OriCDTime;

            UpdateValueOfCDTime();

            MainActTriggerChance = LvEffectList[i].MainActTriggerChance;

            BreakWorkTime = LvEffectList[i].BreakWorkTime;

            // The level's action objects replace the current ones. The list is refilled entry by
            // entry, so this passive's list stays a separate list from the level's.
            MainAction = LvEffectList[i].MainAction;

            AddiActionList.Clear();

            for (int j = 0; j < LvEffectList[i].AddiActionList.Count; j++)
            {
                AddiActionList.Add(LvEffectList[i].AddiActionList[j]);
            }

            // The actions are reinitialized against this passive and the trigger-type cache is
            // rebuilt, because both depend on the new action set.
            MainAction.IsMainAction = true;
            MainAction.TotalInitAbAction(this);
            //设定附带行为
            for (int j = 0; j < AddiActionList.Count; j++)
            {
                AddiActionList[j].IsMainAction = false;
                AddiActionList[j].TotalInitAbAction(this);
            }

            GetAllTriggerTypeCurActionsWillCause();
        }
    }


    //默认值检测
    public void CheckPAbValue()
    {
        //检查单次工作+工作触发的被动类型的触发范围 必须全局
        if (TriggerActionType == TypeOfTriggerAction.OnEquiped)
        {
            TriggerArea = AreaOfTrigger.GlobalTrigger;
            MainActTriggerChance = 1;
        }

        // With a chance of 1, the roll in CheckConditionOfWork never blocks the re-enable done by
        // FailurePAb or OnEquipedFunc.
        if (WorkStyleType == TypeOfWorkStyle.NegativeToggleWork)
            MainActTriggerChance = 1;

        // Example: an interval of 0.05 becomes 0.2, and so does 0. This lets FuncOnUpdate's
        // BreakWorkTime != 0 check pass after the clamp.
        if (WorkStyleType == TypeOfWorkStyle.BreakWork)
            BreakWorkTime = BreakWorkTime < 0.2f ? 0.2f : BreakWorkTime;

        if(WorkStyleType == TypeOfWorkStyle.PositiveToggleWork ||
            WorkStyleType == TypeOfWorkStyle.NegativeToggleWork ||
            WorkStyleType == TypeOfWorkStyle.BreakWork)
        {
            if (ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime)
            {
                // Example: a duration of 0.1 becomes 0.5, so ByTime work lasts at least half a
                // second.
                ContinueWorkPAbTime = ContinueWorkPAbTime >= 0.5f ? ContinueWorkPAbTime : 0.5f;
            }
        }
    }

    public virtual void AttachToOwner(bool needReparent)
    {
        // Only global trigger passives go into the owner's per-trigger lists. Local and long-term
        // passives are only marked Installed.
        if (PassiveTotalType == TotalTypeOfPassive.TriggerType && TriggerArea == AreaOfTrigger.GlobalTrigger)
        {
            AddToOwnerGlobalPAbList();

            if(needReparent)
            {
                // Reparenting under GlobalPAbInstGroup happens only when a player, enemy or
                // automata owner is set. Zeroing localPosition places the instance on that group.
                if(MyPlayerOwner || MyEnemyOwner || MyAutomataOwner)
                {
                    this.transform.parent = MyAvaOwner.GlobalPAbInstGroup;
                    this.transform.localPosition = Vector3.zero;
                }
            }
        }

        InstallState = StateOfInstall.Installed;
    }

    public virtual void DetachFromOwner()
    {
        // The CD icon is recycled for every passive. Unregistering and despawning apply only to
        // global trigger passives, so local ones remain spawned.
        RecycleCDIcon();

        //有触发条件的全局被动 的检测和触发 在 数个状态下会执行（当前即ondead，onequipped-手持，）
        if (PassiveTotalType == TotalTypeOfPassive.TriggerType && TriggerArea == AreaOfTrigger.GlobalTrigger)
        {
            RemoveFromOwnerPAbList();
            DespawnThisPAb();
        }

        InstallState = StateOfInstall.NotInstalled;
    }

    //行为触发
    //单次工作类型手持功能触发
    public virtual void OnEquipedFunc()
    {
        //切换式被动 当触发后切换状态，即切换开/非正常工作状态，一般用于负面被动
        if (WorkStyleType == TypeOfWorkStyle.NegativeToggleWork)
        {
            // A negative toggle is switched on directly here, because PAbReadyToWork would only
            // switch an active one off. Its duration timer starts whatever ContinueWorkEndType is.
            CheckConditionOfWork();

            if (ConditionOfWork)
            {
                PAbActualWork();

                IfHasToggledWork = true;

                m_contiWorkTimerFlag = true;
                PassedContiWorkTime = 0;
            }

        }
        //触发式被动被触发时
        else if(TriggerActionType == TypeOfTriggerAction.OnEquiped)
        {
            // Other OnEquiped passives take the normal path through PAbReadyToWork. Any other
            // passive is ignored here.
            PAbReadyToWork();
        }
    }

    public void AddToOwnerGlobalPAbList()
    {
        // Player-only passives on a non-player owner register nowhere. RemoveFromOwnerPAbList has
        // the same guard, so adding and removing stay paired.
        if (IfOnlyForPlayerOwner && MyPlayerOwner == null)
        {
            return;
        }


        // Each trigger type maps to one owner list. Player types mostly go through MyPlayerOwner,
        // but OnProRecycle and OnEnterShutDown use MyAvaOwner. Each case here has a mirror case in
        // RemoveFromOwnerPAbList that must target the same list.
        switch (TriggerActionType)
        {
            case TypeOfTriggerAction.OnOwnerAtk:
                MyAvaOwner.AddOnAtkPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerDmgAva:
                MyAvaOwner.AddOnDmgAvaPAb(this);
                break;
            case TypeOfTriggerAction.OnBeHitted:
                MyAvaOwner.AddOnBeHittedPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerProHitAva:
                MyAvaOwner.AddOnProHitAvaPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerProHitAandO:
                MyAvaOwner.AddOnProHitAandO(this);
                break;
            case TypeOfTriggerAction.OnProRecycle:
                MyAvaOwner.AddOnProRecycle(this);
                break;
            case TypeOfTriggerAction.OnOwnerHurt:
                MyAvaOwner.AddOnHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerShieldHurt:
                MyAvaOwner.AddOnShieldHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerStructHurt:
                MyAvaOwner.AddOnStructHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerBeHittedBack:
                MyAvaOwner.AddOnHittedBackPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerTakeDeadlyDmg:
                MyAvaOwner.AddOnTakeDeadlyDmgPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerDeath:
                MyAvaOwner.AddOnDeathPAb(this);
                break;

            case TypeOfTriggerAction.OnEquiped:
                MyPlayerOwner.AddOnEquipedPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerKillEnermy:
                MyPlayerOwner.AddOnKillEnermyPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerReleaseActSkill:
                MyPlayerOwner.AddOnReleaseActSkillPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerStoreWeapon:
                MyPlayerOwner.AddOnStartExchWPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerOpenWeapon:
                MyPlayerOwner.AddOnFinishExchWPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerEnterOverHeat:
            case TypeOfTriggerAction.OnPlayerEnterSuperHeat:
                MyPlayerOwner.AddOnEnterOverHeatPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerEnterUnexploredRoom:
                MyPlayerOwner.AddOnEnterUnexploredRoom(this);
                break;
            case TypeOfTriggerAction.OnPlayerDissHeat:
                MyPlayerOwner.AddOnActiveDissHeat(this);
                break;
            case TypeOfTriggerAction.OnPlayerPassiveDissHeat:
                MyPlayerOwner.AddOnPassiveDisHeat(this);
                break;
            case TypeOfTriggerAction.OnFlameDotPerHop:
                MyPlayerOwner.AddOnFlameDotPerHopPAb(this);
                break;
            case TypeOfTriggerAction.OnFlameDotEnd:
                MyPlayerOwner.AddOnFlameDotEndPAb(this);
                break;
            case TypeOfTriggerAction.OnSummonAM:
                MyPlayerOwner.AddOnSummonAM(this);
                break;
            case TypeOfTriggerAction.OnRecycleAM:
                MyPlayerOwner.AddOnRecycleSummonAm(this);
                break;
            case TypeOfTriggerAction.OnEnterShutDown:
                MyAvaOwner.AddOnEnterShutDownPAb(this);
                break;
            case TypeOfTriggerAction.OnAmDealDmg:
                MyPlayerOwner.AddOnAmDealDmgPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerInOverHeat:
                MyPlayerOwner.AddOnLastOverHeatPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerFullElec:
                MyPlayerOwner.AddOnLastFullElecPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerWeaponCharge:
                MyPlayerOwner.AddOnWeaponChargePAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerMoveForSecs:
                MyPlayerOwner.AddOnMoveForSecsPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerStayForSecs:
                MyPlayerOwner.AddOnStayForSecsPAb(this);
                break;
            case TypeOfTriggerAction.OnEquipOneWeapon:
                MyPlayerOwner.AddOnEquipOneWeapon(this);
                break;
            case TypeOfTriggerAction.OnPlayerWKeepFiring:
                MyPlayerOwner.AddOnWeaponKeepFiring(this);
                break;
            case TypeOfTriggerAction.OnOwnerKeepAlive:
                MyAvaOwner.AddOnKeepAlivePAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerGetHeal:
            case TypeOfTriggerAction.OnOwnerProEliPro:
                break;
            case TypeOfTriggerAction.OnRoomInBattle:
                MyPlayerOwner.AddOnMyRoomInBattlePAb(this);
                break;
            default:
                break;
        }

    }

    public void RemoveFromOwnerPAbList()
    {
        if (IfOnlyForPlayerOwner && MyPlayerOwner == null)
        {
            return;
        }

        // Mirrors AddToOwnerGlobalPAbList case for case, though in a different order. Each removal
        // goes to the list the matching add used.
        switch (TriggerActionType)
        {
            case TypeOfTriggerAction.OnOwnerAtk:
                MyAvaOwner.RemoveOnAtkPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerDmgAva:
                MyAvaOwner.RemoveOnDmgAvaPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerProHitAva:
                MyAvaOwner.RemoveOnProHitAvaPAb(this);
                break;
            case TypeOfTriggerAction.OnBeHitted:
                MyAvaOwner.RemoveOnBeHittedPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerProHitAandO:
                MyAvaOwner.RemoveOnProHitAandO(this);
                break;
            case TypeOfTriggerAction.OnProRecycle:
                MyAvaOwner.RemoveOnProRecycle(this);
                break;
            case TypeOfTriggerAction.OnOwnerHurt:
                MyAvaOwner.RemoveOnHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerShieldHurt:
                MyAvaOwner.RemoveOnShieldHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerStructHurt:
                MyAvaOwner.RemoveOnStructHurtPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerBeHittedBack:
                MyAvaOwner.RemoveOnHittedBackPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerTakeDeadlyDmg:
                MyAvaOwner.RemoveOnTakeDeadlyDmgPAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerDeath:
                MyAvaOwner.RemoveOnDeathPAb(this);
                break;

            case TypeOfTriggerAction.OnEquiped:
                MyPlayerOwner.RemoveOnEquipedPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerKillEnermy:
                MyPlayerOwner.RemoveOnKillEnermyPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerReleaseActSkill:
                MyPlayerOwner.RemoveOnReleaseActSkillPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerStoreWeapon:
                MyPlayerOwner.RemoveOnStartExchWPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerOpenWeapon:
                MyPlayerOwner.RemoveOnFinishExchWPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerEnterOverHeat:
            case TypeOfTriggerAction.OnPlayerEnterSuperHeat:
                MyPlayerOwner.RemoveOnEnterOverHeatPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerEnterUnexploredRoom:
                MyPlayerOwner.RemoveOnEnterUnexploredRoom(this);
                break;
            case TypeOfTriggerAction.OnPlayerDissHeat:
                MyPlayerOwner.RemoveOnActiveDissHeat(this);
                break;
            case TypeOfTriggerAction.OnPlayerPassiveDissHeat:
                MyPlayerOwner.RemoveOnPassiveDissHeat(this);
                break;
            case TypeOfTriggerAction.OnFlameDotPerHop:
                MyPlayerOwner.RemoveOnFlameDotPerHopPAb(this);
                break;
            case TypeOfTriggerAction.OnFlameDotEnd:
                MyPlayerOwner.RemoveOnFlameDotEndPAb(this);
                break;
            case TypeOfTriggerAction.OnSummonAM:
                MyPlayerOwner.RemoveOnSummonAM(this);
                break;
            case TypeOfTriggerAction.OnRecycleAM:
                MyPlayerOwner.RemoveOnRecycleAM(this);
                break;
            case TypeOfTriggerAction.OnEnterShutDown:
                MyAvaOwner.RemoveOnEnterShutDownPAb(this);
                break;
            case TypeOfTriggerAction.OnAmDealDmg:
                MyPlayerOwner.RemoveOnAmDealDmgPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerInOverHeat:
                MyPlayerOwner.RemoveOnLastOverHeatPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerFullElec:
                MyPlayerOwner.RemoveOnLastFullElecPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerMoveForSecs:
                MyPlayerOwner.RemoveOnMoveForSecsPAb(this);
                break;
            case TypeOfTriggerAction.OnPlayerStayForSecs:
                MyPlayerOwner.RemoveOnStayForSecsPAb(this);
                break;
            case TypeOfTriggerAction.OnEquipOneWeapon:
                MyPlayerOwner.RemoveOnEquipOneWeapon(this);
                break;
            case TypeOfTriggerAction.OnPlayerWKeepFiring:
                MyPlayerOwner.RemoveOnWeaponKeepFiring(this);
                break;
            case TypeOfTriggerAction.OnOwnerKeepAlive:
                MyAvaOwner.RemoveOnKeepAlivePAb(this);
                break;
            case TypeOfTriggerAction.OnOwnerGetHeal:
            case TypeOfTriggerAction.OnOwnerProEliPro:
                break;
            case TypeOfTriggerAction.OnPlayerWeaponCharge:
                MyPlayerOwner.RemoveOnWeaponChargePAb(this);
                break;
            case TypeOfTriggerAction.OnRoomInBattle:
                MyPlayerOwner.RemoveOnMyRoomInBattlePAb(this);
                break;
            default:
                break;
        }
    }


    public void GetAllTriggerTypeCurActionsWillCause()
    {
        // Rebuilt from scratch. MainAction's type is always added because the list is empty at
        // that point. Each additional action's type is then added when CheckIsNewCauseTriggerType
        // reports it as new.
        CurAllTriggerTypeMyActWillCause.Clear();

        if (CheckIsNewCauseTriggerType(MainAction.TriggerTypeActWillDirectCause) == true)
        {
            CurAllTriggerTypeMyActWillCause.Add(MainAction.TriggerTypeActWillDirectCause);
        }
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            if (CheckIsNewCauseTriggerType(AddiActionList[i].TriggerTypeActWillDirectCause) == true)
            {
                CurAllTriggerTypeMyActWillCause.Add(AddiActionList[i].TriggerTypeActWillDirectCause);
            }
        }
    }

    public bool CheckIsNewCauseTriggerType(TypeOfTriggerAction triggerType)
    {
        // i equals Count only when the loop runs to its end without the outer break. A match on a
        // regular type breaks early and returns false. Null and OnEquiped break on the first
        // entry, so they count as new only on an empty list. Example: with list [OnOwnerAtk],
        // OnOwnerAtk gives false, OnOwnerHurt gives true and Null gives false.
        bool newCauseType = false;
        int i = 0;
        for (; i < CurAllTriggerTypeMyActWillCause.Count; i++)
        {
            switch (triggerType)
            {
                case TypeOfTriggerAction.Null:
                case TypeOfTriggerAction.OnEquiped:
                    break;
                default:
                    if (CurAllTriggerTypeMyActWillCause[i] == triggerType)
                    {
                        // This break leaves only the switch. The break after the switch then ends
                        // the loop with i on the matching entry.
                        break;
                    }
                    // continue skips the break after the switch and moves on to the next entry.
                    continue;
            }
            break;
        }

        if(i == CurAllTriggerTypeMyActWillCause.Count)
        {
            newCauseType = true;
        }

        return newCauseType;
    }

    #region 获取行为所需参数
    /*基于整体性质的存储，更方便传入执行行为本身*/

    public virtual void GetParaByOwnerAtkTrigger(List<Projectile.BasicProjectile> proList)
    {
        // The list is cleared and refilled element by element, so later changes to the caller's
        // list do not alter it. Unlike the other GetParaBy methods, nothing is forwarded to the
        // actions.
        LaunchedProThisAtk.Clear();

        for (int i = 0; i < proList.Count; i++)
        {
            LaunchedProThisAtk.Add(proList[i]);
        }
    }

    public virtual void GetParaByDmgOtherTrigger(BasicAvatar avaBeAtked, int causedDmgV, Vector3 posOwnerAtked)
    {

        // Stored on the passive and handed unchanged to the main action and every additional
        // action, so all of them receive the same target, damage and position.
        AvaOwnerAtked = avaBeAtked;
        OwnerCausedDmg = causedDmgV;
        PosOwnerAtked = posOwnerAtked;

        MainAction.GetParaByDmgOtherTrigger(avaBeAtked, causedDmgV, posOwnerAtked);

        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByDmgOtherTrigger(avaBeAtked, causedDmgV, posOwnerAtked);
        }
    }

    public virtual void GetParaByKillOtherTrigger(BasicAvatar avaBeKilled)
    {
        // EnemyWhoPlayerKilled is null when the killed avatar has no Enemy component. The actions
        // receive the avatar itself either way.
        EnemyWhoPlayerKilled = avaBeKilled.GetComponent<Enemy>();

        MainAction.GetParaByKillOtherTrigger(avaBeKilled);

        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByKillOtherTrigger(avaBeKilled);
        }
    }

    public virtual void GetParaByProHitAva(BasicAvatar hittedAva, Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        // Only the target and the projectile are stored. hitPos is passed to the actions but not
        // kept, and OwnerCausedDmg keeps its earlier value.
        AvaOwnerAtked = hittedAva;
        ProWhichHitTarget = thePro;

        MainAction.GetParaByOwnerProHitAva(hittedAva, thePro, hitPos);

        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByOwnerProHitAva(hittedAva, thePro, hitPos);
        }
    }

    public virtual void GetParaByBeHittedTrigger<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage)
    {
        // Reset first, so a source type that matches no branch leaves no attacker from an earlier
        // hit.
        AvaWhoAtkOwner = null;
        // The branch is chosen by the generic type T, not by the object's runtime type. A source
        // passed under a more general T, for example object, matches none of the branches and
        // leaves the attacker null.
        if (typeof(T) == typeof(BasicAvatar) || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            AvaWhoAtkOwner = sourceObj as BasicAvatar;
        }
        else if (typeof(T) == typeof(Projectile.BasicProjectile) || typeof(T).IsSubclassOf(typeof(Projectile.BasicProjectile)))
        {
            Projectile.BasicProjectile thePro = sourceObj as Projectile.BasicProjectile;
            // A projectile credits its RelativeAvatar only when its OwnerType is Avatar.
            // Trap-owned and other projectiles leave the attacker null.
            switch (thePro.OwnerType)
            {
                case Projectile.BasicProjectile.TypeOfOwner.Avatar:
                    AvaWhoAtkOwner = thePro.RelativeAvatar;
                    break;
                case Projectile.BasicProjectile.TypeOfOwner.Trap:
                    AvaWhoAtkOwner = null;//暂时无 
                    break;
                default:
                    break;
            }

        }
        else if (typeof(T) == typeof(Buff) || typeof(T).IsSubclassOf(typeof(Buff)))
        {
            Buff theBuff = sourceObj as Buff;

            // Buffs follow the same rule: only an Avatar owner class credits MyAvatarOwner.
            switch (theBuff.OwnerClass)
            {
                case Buff.ClassOfOwner.Avatar:
                    AvaWhoAtkOwner = theBuff.MyAvatarOwner;
                    break;
                case Buff.ClassOfOwner.Trap:
                    AvaWhoAtkOwner = null;//暂时无
                    break;
                default:
                    break;
            }

        }

        // The damage is stored and forwarded for every source type, even when no attacker was
        // resolved.
        DmgValueTaken = damage;

        MainAction.GetParaByBeHittedTrigger(AvaWhoAtkOwner, damage);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByBeHittedTrigger(AvaWhoAtkOwner, damage);
        }
    }

    public virtual void GetParaByWeaponTrigger(Weapon.BasicWeapon targetWeapon)
    {

        // Both weapon fields point at the one weapon, so store, open and overheat triggers share
        // this setter. Heat value and rate are read once here and passed to the actions as copies.
        ExchTargertWeapon = targetWeapon;
        OverHeatWeapon = targetWeapon;
        HeatValueWhenExchange = targetWeapon.CurHeatValue;
        HeatRateWhenExchange = targetWeapon.CurHeatRate;

        MainAction.GetParaByWeaponTrigger(targetWeapon, HeatValueWhenExchange, HeatRateWhenExchange);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByWeaponTrigger(targetWeapon, HeatValueWhenExchange, HeatRateWhenExchange);
        }
    }

    public virtual void GetParaByBodyEquipTrigger(BodyEquipment be, float elecCost)
    {
        // Stores the releasing body equipment and its electricity cost, then hands both to every
        // action.
        ReleasingBodyE = be;
        SkillElecCost = elecCost;

        MainAction.GetParaByBodyEquipTrigger(be, elecCost);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByBodyEquipTrigger(be, elecCost);
        }
    }

    public virtual void GetParaByPlayersFlameDot(Enemy enemyInDot)
    {
        // Stores the enemy hit by this hop of the flame DOT and forwards it to every action.
        EnemyHurtByDot = enemyInDot;

        MainAction.GetParaByPlayersFlameDot(enemyInDot);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByPlayersFlameDot(enemyInDot);
        }

    }

    public virtual void GetParaByRelativeAutomata(Automata am)
    {
        // Used for summon, recycle and other automata events. The automata is stored and forwarded
        // to every action.
        TheTriggerAm = am;

        MainAction.GetParaByRelativeAutomata(TheTriggerAm);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByRelativeAutomata(TheTriggerAm);
        }
    }

    public virtual void GetParaByAmCauseDmg(Automata am, BasicAvatar targetAva, int dmgV)
    {
        // Overwrites the same damage fields as GetParaByDmgOtherTrigger, so whichever damage
        // trigger ran last wins.
        TheTriggerAm = am;
        AvaOwnerAtked = targetAva;
        OwnerCausedDmg = dmgV;

        MainAction.GetParaByAmCauseDmg(TheTriggerAm, AvaOwnerAtked, OwnerCausedDmg);
        for (int i = 0; i < AddiActionList.Count; i++)
        {
            AddiActionList[i].GetParaByAmCauseDmg(TheTriggerAm, AvaOwnerAtked, OwnerCausedDmg);
        }
    }

    #endregion

    //检查工作条件
    public virtual void CheckConditionOfWork()
    {
        // Starts false, so every path that does not grant work leaves it false.
        ConditionOfWork = false;

        if (PassiveTotalType == TotalTypeOfPassive.TriggerType)
        {
            bool triByPro = false;

            // The roll happens on every call, before any other check, even while the passive is in
            // cooldown. Example: with chance 0.25, a roll of 0.6 fails and a roll of 0.1 passes.
            if (Random.Range(0f, 1f) < MainActTriggerChance)
            {
                triByPro = true;
            }
            else
            {
                triByPro = false;
            }

            // The main action's own condition is refreshed on every check, even when the roll
            // failed or the game is over.
            MainAction.CheckExeCondition();
            
            // While the game is Ongoing, work needs the cooldown over, the roll passed and the
            // main action's ConditionOfExe true. Otherwise only OnEquiped passives and negative
            // toggles may work, skipping all three checks.
            if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
            {
                if (!IsInCD && triByPro)
                {
                    if (MainAction.ConditionOfExe)
                    {
                        ConditionOfWork = true;
                    }
                }
            }
            else
            {
                //相关游戏结束的触发，仍可以触发
                if(TriggerActionType == TypeOfTriggerAction.OnEquiped
                    || WorkStyleType == TypeOfWorkStyle.NegativeToggleWork)
                ConditionOfWork = true;
            }

        }
        else
        {
            // LongTermWork passives may always work, regardless of game state, cooldown or chance.
            ConditionOfWork = true;
        }

    }

    /*行为内容与表现分离*/

    //工作检查
    public virtual void PAbReadyToWork()
    {
        // Work at trigger time depends on the style. Once and positive toggles check the condition
        // immediately. Break work only arms its interval and checks on later ticks. A negative
        // toggle only switches off. LongTermWork checks and works.
        switch (PassiveTotalType)
        {
            case TotalTypeOfPassive.TriggerType:
                switch (WorkStyleType)
                {
                    case TypeOfWorkStyle.Once:
                        CheckConditionOfWork();

                        if (ConditionOfWork)
                        {
                            PAbActualWork();
                        }

                        break;

                    case TypeOfWorkStyle.BreakWork:

                        // Triggers during a running cycle are ignored and reset neither the
                        // interval nor the duration timer.
                        if (!BreakWorkFlag)
                        {
                            BreakWorkFlag = true;

                            // Example: with BreakWorkTime 2 and IfFirstBreakWork, the clock starts
                            // at 2, so the first ready tick in FuncOnUpdate works at once. Without
                            // it, the first work comes about 2 seconds later.
                            m_breakWorkPassTime = IfFirstBreakWork ? BreakWorkTime : 0;

                            //间歇型具备持续作用的功能属性
                            m_contiWorkTimerFlag = true;
                            PassedContiWorkTime = 0;
                        }


                        break;

                    case TypeOfWorkStyle.PositiveToggleWork:
                        //将高的状态，切低一个状态
                        if (!IfHasToggledWork)
                        {
                            // An off toggle turns on only if the condition holds. A failed roll or
                            // an active cooldown leaves it off until the next trigger.
                            CheckConditionOfWork();

                            if (ConditionOfWork)
                            {
                                PAbActualWork();

                                IfHasToggledWork = true;

                                // With ByCondition no timer starts, so the toggle stays on until
                                // FailurePAb or TotalFailureAbility is called.
                                if (ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime)
                                {
                                    m_contiWorkTimerFlag = true;
                                    PassedContiWorkTime = 0;
                                }
                            }
                        }

                        break;
                    case TypeOfWorkStyle.NegativeToggleWork:
                        //将状态低的切到高状态
                        if (IfHasToggledWork)
                        {
                            // With ByTime, the timer then measures how long the toggle stays off.
                            // FuncOnUpdate runs ContinueWorkTimer for a negative toggle only while
                            // it is off.
                            FailAllMyActions();

                            IfHasToggledWork = false;

                            if (ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime)
                            {
                                m_contiWorkTimerFlag = true;
                                PassedContiWorkTime = 0;
                            }
                        }

                        break;
                }

                break;

            case TotalTypeOfPassive.LongTermWork:
                // LongTermWork always passes CheckConditionOfWork, so each call here runs the
                // actions again.
                CheckConditionOfWork();

                if (ConditionOfWork)
                {
                    PAbActualWork();
                }
                break;
        }
    }

    //真正工作开始
    public virtual void PAbActualWork()
    {
        CheckAssignPools();

        // Cooldown starts before the actions execute and only for Once. Break and toggle styles
        // never enter cooldown here, though CheckConditionOfWork still blocks them while IsInCD.
        if (WorkStyleType == TypeOfWorkStyle.Once)
        {
            EnterCoolDown();
        }

        // The main action runs before the additional ones, and null entries are skipped.
        if (MainAction)
        {
            MainAction.ReadyToExeAction();
        }

        for (int i = 0; i < AddiActionList.Count; i++)
        {
            if (AddiActionList[i])
            {
                AddiActionList[i].ReadyToExeAction();
            }
        }
    }

    public override void EnterCoolDown()
    {
        base.EnterCoolDown();

        // The icon appears only for a player owner with a CDIcon and a nonzero cooldown. Because
        // the FuncOnUpdate fill needs the node, it also never divides by a CurCDTime of 0.
        if(CDIcon && MyPlayerOwner && CurCDTime !=0)
        {
            // The entry added to OnCDPAbList here is removed again by RecycleCDIcon.
            MyPlayerOwner.OnCDPAbList.Add(this);

            m_SpanwedCDNode = MainLevelScene.Instance.UIPool.Spawn(UIManager.UIMInstance.PlayerBuffStateNodePre.transform)
                .GetComponent<PlayerBuffStateNode>();

            m_SpanwedCDNode.InitNode(UIManager.UIMInstance.PlayerPAbCDStateRoot, CDIcon);
        }
    }

    public void RecycleCDIcon()
    {
        // Guarded by both the node reference and the pool's spawn check. A second call, for
        // example FinishCoolDown followed by DetachFromOwner, does nothing.
        if (m_SpanwedCDNode && MainLevelScene.Instance.UIPool.IsSpawned(m_SpanwedCDNode.transform))
        {
            MyPlayerOwner.OnCDPAbList.Remove(this);

            MainLevelScene.Instance.UIPool.Despawn(m_SpanwedCDNode.transform);

            // Clearing the reference stops FuncOnUpdate from updating a node that is back in the
            // pool.
            m_SpanwedCDNode = null;
        }
    }

    public override void FinishCoolDown()
    {
        base.FinishCoolDown();

        RecycleCDIcon();
    }


    //统一控制子Action的状态
    protected void FailAllMyActions()
    {
        // Sends FailureAction to the main action, if present, and then to every additional action.
        if (MainAction)
        {
            MainAction.FailureAction();
        }

        if (AddiActionList.Count > 0)
        {
            for (int i = 0; i < AddiActionList.Count; i++)
            {
                AddiActionList[i].FailureAction();
            }
        }
    }

    protected void SuspendAllActions()
    {
        // Same walk as FailAllMyActions, but it calls SuspendAction on each action.
        if (MainAction)
        {
            MainAction.SuspendAction();
        }

        if (AddiActionList.Count > 0)
        {
            for (int i = 0; i < AddiActionList.Count; i++)
            {
                AddiActionList[i].SuspendAction();
            }
        }
    }

    protected bool CheckIfAllActIsReady()
    {
        // True only when MainAction exists and it and every additional action are ReadyOrFinished.
        // Without a main action the result is false, and the break-work interval cannot advance.
        bool ActIsReady = true;

        if (MainAction)
        {
            if (MainAction.AbActionState != BasicAbAction.StateOfAbAction.ReadyOrFinished)
            {
                ActIsReady = false;
            }
            else
            {
                for (int i = 0; i < AddiActionList.Count; i++)
                {
                    if (AddiActionList[i].AbActionState != BasicAbAction.StateOfAbAction.ReadyOrFinished)
                    {
                        ActIsReady = false;
                        break;
                    }
                }
            }
        }
        else
        {
            ActIsReady = false;
        }

        return ActIsReady;
    }

    //触发条件不满足效果
    public virtual void FailurePAb()
    {
        // Stops break work and positive toggles, and stops the duration timer on each of those
        // paths. A negative toggle is switched back on instead. Once has nothing to undo.
        switch (WorkStyleType)
        {
            case TypeOfWorkStyle.Once:
                break;
            case TypeOfWorkStyle.BreakWork:
                if (BreakWorkFlag)
                {
                    m_breakWorkPassTime = 0;
                    BreakWorkFlag = false;

                    FailAllMyActions();

                    //关闭主动计时器功能
                    m_contiWorkTimerFlag = false;
                }
                break;

            case TypeOfWorkStyle.PositiveToggleWork:
                if (IfHasToggledWork)
                {
                    IfHasToggledWork = false;

                    FailAllMyActions();

                    //关闭主动计时器功能
                    m_contiWorkTimerFlag = false;
                }

                break;

            case TypeOfWorkStyle.NegativeToggleWork:
                if (!IfHasToggledWork)
                {
                    // The flag is set before the condition check, so the toggle counts as on even
                    // when the check fails and no action runs.
                    IfHasToggledWork = true;

                    CheckConditionOfWork();

                    if (ConditionOfWork)
                    {
                        PAbActualWork();
                    }

                    //关闭主动计时器功能
                    m_contiWorkTimerFlag = false;
                }

                break;
        }
    }

    protected void ContinueWorkTimer()
    {
        // Counts up for ByTime, or for ByCondition only with WhenCondTypeNeedTimer; only ByTime
        // ends the work. Example: ContinueWorkPAbTime 3 at 60 fps expires after about 180 frames.
        // FailurePAb then ends break work or a positive toggle, or re-enables a negative one.
        if (m_contiWorkTimerFlag)
        {
            //持续型关闭只会由Timer控制，或直接更改IFWork状态
            if ((WhenCondTypeNeedTimer && ContinueWorkEndType == TypeOfContinueWorkEnd.ByCondition) ||
                ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime)
            {
                PassedContiWorkTime += Time.deltaTime;

                if (ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime &&
                PassedContiWorkTime >= ContinueWorkPAbTime)
                {
                    // Cleared before FailurePAb is called. The FailurePAb branches clear it as
                    // well.
                    m_contiWorkTimerFlag = false;

                    FailurePAb();
                }
            }
        }
    }

    //物体运动循环|外部检测循环更新
    protected override void FuncOnUpdate()
    {
        base.FuncOnUpdate();

        switch (WorkStyleType)
        {
            case TypeOfWorkStyle.BreakWork:

                // The clock advances only while every action is ReadyOrFinished. The tick that
                // reaches the interval only adds time; the next ready tick resets the clock and
                // works. Example: with an interval of 0.5, 0.1 s frames and a clock at 0, frames 1
                // to 5 add time and frame 6 works.
                if (BreakWorkFlag && BreakWorkTime != 0)
                {
                    if (CheckIfAllActIsReady())
                    {
                        if (m_breakWorkPassTime < BreakWorkTime)
                        {
                            m_breakWorkPassTime += Time.deltaTime;
                        }
                        else
                        {
                            m_breakWorkPassTime = 0;

                            CheckConditionOfWork();

                            if (ConditionOfWork)
                            {
                                PAbActualWork();
                            }
                        }
                    }

                    // The duration timer runs every tick while the cycle is armed, even while the
                    // actions are busy.
                    ContinueWorkTimer();
                }
                break;

            // A positive toggle's duration counts while it is on.
            case TypeOfWorkStyle.PositiveToggleWork:
                if (IfHasToggledWork)
                {
                    ContinueWorkTimer();
                }
                break;
            // A negative toggle's duration counts while it is off, and on expiry FailurePAb
            // switches it back on.
            case TypeOfWorkStyle.NegativeToggleWork:
                if (!IfHasToggledWork)
                {
                    ContinueWorkTimer();
                }
                break;
        }

        //更新CD滤镜
        if(IsInCD && m_SpanwedCDNode)
        {
            // The fill is elapsed time over total cooldown: 1.5 of 6 seconds gives 0.25. The node
            // exists only if CurCDTime was nonzero at EnterCoolDown.
            m_SpanwedCDNode.ChangeIconFillAmount(m_passedCDTime / CurCDTime);
        }


    }

    public override void TotalFailureAbility()
    {
        // Full shutdown. Unlike FailurePAb, it switches a negative toggle off unconditionally and
        // fails its actions, and it also fails the actions of a Once passive.
        switch (WorkStyleType)
        {
            case TypeOfWorkStyle.BreakWork:
                if (BreakWorkFlag)
                {
                    BreakWorkFlag = false;

                    m_breakWorkPassTime = 0;

                    FailAllMyActions();

                    //关闭主动计时器功能
                    m_contiWorkTimerFlag = false;
                }
                break;

            case TypeOfWorkStyle.PositiveToggleWork:
                if (IfHasToggledWork)
                {
                    IfHasToggledWork = false;

                    FailAllMyActions();

                    //关闭主动计时器功能
                    m_contiWorkTimerFlag = false;
                }

                break;

            case TypeOfWorkStyle.NegativeToggleWork:

                IfHasToggledWork = false;

                FailAllMyActions();

                //关闭主动计时器功能
                m_contiWorkTimerFlag = false;

                break;

            case TypeOfWorkStyle.Once:
                FailAllMyActions();
                break;

        }

        // OnEquiped passives also go through FailurePAb after the style-specific shutdown above.
        if (TriggerActionType == TypeOfTriggerAction.OnEquiped)
        {
            FailurePAb();
        }

    }

    public virtual void DespawnThisPAb()
    {
        // Despawns only if the pool still holds this object as spawned, then parks it under the
        // pool's transform. The owner and equipment references are cleared in both cases, so the
        // object keeps no links to its last owner.
        if (AbilityPool.IsSpawned(transform))
        {

            AbilityPool.Despawn(transform);

            transform.parent = MainLevelScene.Instance.AbilityPool.transform;
        }
        MyAvaOwner = null;
        MyPlayerOwner = null;
        PAbRelativeEquipment = null;
    }
}
