/*
 * Base component for pooled status effects attached to avatars. A typical lifecycle runs like
 * this: a pool spawns it (OnSpawned), then GetSourceBuffPrefab and one ChangeBuffProperty overload
 * record the owner and duration mode. InitBuff binds it to a target and stamps its times,
 * StartTheBuff turns on visuals and the looping sound, and EndTheBuffWork followed by
 * RecycleTheBuff finishes it and returns it to its SpawnPool. Subclasses override the virtual
 * hooks and overloads, calling the base so owner resolution and DurationType are still set.
 * ExtractMidway and ResetMidway carry the plain value fields through BuffSaveData for mid-level
 * saves.
 */
using System;
using UnityEngine;
using MMMobile;
using PathologicalGames;
using Pixeye.Unity;

public class Buff : MonoBehaviour,IMidwaySaveable
{
    [Tooltip("BuffID")]
    public int BuffID;
    [HideInInspector]
    public GameObject SourceBuffPrefab;
    [HideInInspector]
    public Buff SourceBuffPreSc;
    [HideInInspector]
    public bool IfNeedCheckSuperpos;
    [HideInInspector]
    public StateOfSpawn SpawnState;
    /// <summary>
    /// Pool recorded in OnSpawned; RecycleTheBuff despawns into it.
    /// </summary>
    protected SpawnPool m_buffPool;

    /// <summary>
    /// buff相关 通用属性 superposition叠加
    /// </summary>
    [HideInInspector]
    public bool CanSuperposition;
    /// <summary>
    /// When true, the overloads take values from their arguments; when false, the stacking
    /// overloads and subclasses copy them from SourceBuffPreSc.
    /// </summary>
    [Tooltip("是否从buff的主人获取属性值")]
    public bool IfGetPropertyFromOwner = true;
    public int SuperpositionMaxTimes = 2;
    /// <summary>
    /// Current layer count. It is set to 1 by the stacking overloads and StartTheBuff, overwritten
    /// by SuperpositionByLayers, and zeroed by EndTheBuffWork.
    /// </summary>
    public int CurSuperposTimes = 1;

    /// <summary>
    /// buff相关 通用属性 目标和主人
    /// </summary>
    [HideInInspector]
    public ClassOfOwner OwnerClass;
    [HideInInspector]
    public BasicAvatar MyAvatarOwner;
    [HideInInspector]
    public Player MyPlayerOwner;
    [HideInInspector]
    public Enemy MyEnemyOwner;
    [HideInInspector]
    public BasicTrap MyTrapOwner;
    public AbActAddOneBuff MyBuffAbAct;
    public BasicAvatar TargetAvatar;
    [HideInInspector]
    public LimitTypeOfTargetAva TargetAvaLimitType;
    /// <summary>
    /// Set in InitBuff only for targets whose BodyStruct is WithIndieWeapon; TargetPlayer and
    /// TargetEnemy are likewise filled by the target's ClassType.
    /// </summary>
    protected AvaWithIndeWeapon TargetAvaWiw;
    protected Player TargetPlayer;
    protected Enemy TargetEnemy;
    public SpriteRenderer MySpriteRenderer;
    public Animator MyAnimator;


    /// <summary>
    /// buff相关 通用属性   持续时间
    /// </summary>
    [HideInInspector]
    public bool HasStarted;
    /// <summary>
    /// Overwritten by every ChangeBuffProperty overload: Forever for overloads without a duration,
    /// ByTime for those with one.
    /// </summary>
    public TypeOfDuration DurationType;
    [HideInInspector]
    public bool IsFinished;
    /// <summary>
    /// In seconds. InitBuff adds it to StartTime to get FinishTime, and OnSpawned copies it into
    /// RemainTime.
    /// </summary>
    public float DurationTime;
    [HideInInspector]
    public float StartTime;
    /// <summary>
    /// Stamped together with StartTime in InitBuff; RefreshBuff later moves StartTime but leaves
    /// this value alone.
    /// </summary>
    [HideInInspector]
    public float FirstStartTime;
    [HideInInspector]
    public float FinishTime;
    [HideInInspector]
    public float RemainTime;
    /// <summary>
    /// 存储buff期间，以什么方式清除buff效果
    /// </summary>
    public TotalTypeOfBuff BuffTotalType;
    [HideInInspector]
    public TypeOfEnding EndingType;

    /// <summary>
    /// buff相关 持续期间目标身上显示特效
    /// </summary>
    [Tooltip("视觉效果展现的方式")]
    public WayOfVisionEffect VisionEffectWay;
    [Tooltip("是否拥有尺寸区别的特效动画")]
    public bool IfHasSizeVE;
    [Tooltip("是否在StartTheBuff中添加BuffUI")]
    public bool SelfIcon;
    [Tooltip("是否可被消除")]
    public bool CanBeEliminated = true;
    /// <summary>
    /// Holds the inspector value of SelfIcon from the first InitBuff, so the enemy override to
    /// false does not persist when the pooled instance is reused on a player.
    /// </summary>
    private bool? m_defaultSelfIcon;





    /// <summary>
    /// buff相关 视觉及音效列表
    /// </summary>
    [Foldout("音效相关", true)]
    [Tooltip("buff存在期间循环音效")]
    public GameObject LoopSFXPre;
    [Foldout("音效相关", false)]
    [HideInInspector]
    public SoundEffectObj LoopSFX;

    #region midway
    /// <summary>
    /// Sorting-order offset above the target's base sprite; it is replaced with MainLevelScene's
    /// LayersNumPerUnit whenever the vision effect is shown.
    /// </summary>
    protected int renderSortNumPerLayer = 5;

    /// <summary>
    /// Snapshots the value fields into a BuffSaveData boxed in a SaveDataContainer. Object
    /// references such as owners, target, pool and renderers are not part of the snapshot.
    /// </summary>
    public virtual SaveDataContainer ExtractMidway()
    {
        BuffSaveData bsd = new BuffSaveData(this);
        return new SaveDataContainer(bsd);
    }

    public virtual void RedoMidway(SaveDataContainer _container)
    {
        BuffSaveData bsd = _container.Unbox<BuffSaveData>();
    }

    /// <summary>
    /// Writes every saved value back onto this buff. FirstStartTime, owner and target references,
    /// and visuals are not touched, so they keep whatever this instance already holds.
    /// </summary>
    public virtual void ResetMidway(SaveDataContainer _container)
    {
        BuffSaveData bsd = _container.Unbox<BuffSaveData>();
        //***** unity assign *****
        //target:
        //==========buffinfoBox==========
        BuffID              = bsd.BuffID;
        CanSuperposition    = bsd.CanSuperposition;
        SuperpositionMaxTimes = bsd.SuperpositionMaxTimes;
        CurSuperposTimes = bsd.CurSuperposTimes;
        TargetAvaLimitType  = bsd.TargetAvaLimitType;
        //==========EffectInfo==========
        HasStarted          = bsd.HasStarted;
        DurationType        = bsd.DurationType;
        IsFinished          = bsd.IsFinished;
        DurationTime        = bsd.DurationTime;
        StartTime           = bsd.StartTime;
        FinishTime          = bsd.FinishTime;
        RemainTime          = bsd.RemainTime;
        BuffTotalType       = bsd.BuffTotalType;
        EndingType          = bsd.EndingType;
        //==========VisionEffect==========
        VisionEffectWay     = bsd.VisionEffectWay;
        //tempV:
        renderSortNumPerLayer = bsd.renderSortNumPerLayer;
    }


    /// <summary>
    /// Field-by-field copy of Buff's restorable values, grouped the same way ResetMidway reads them
    /// back.
    /// </summary>
    public class BuffSaveData
    {
        //target:
        //==========buffinfoBox==========
        public int BuffID;
        public bool CanSuperposition;
        public int SuperpositionMaxTimes;
        public int CurSuperposTimes;
        public LimitTypeOfTargetAva TargetAvaLimitType;
        //==========EffectInfo==========
        public bool HasStarted;
        public TypeOfDuration DurationType;
        public bool IsFinished;
        public float DurationTime;
        public float StartTime;
        public float FinishTime;
        public float RemainTime;
        public TotalTypeOfBuff BuffTotalType;
        public TypeOfEnding EndingType;
        //==========VisionEffect==========
        public WayOfVisionEffect VisionEffectWay;

        //tempV:
        public int renderSortNumPerLayer;
        public BuffSaveData(Buff _buff)
        {
            // A null buff leaves every field at its default: 0, false, or the first enum member.
            if (_buff == null)
                return;

            //***** unity assign *****
            //target:
            //==========buffinfoBox==========
            BuffID = _buff.BuffID;
            CanSuperposition = _buff.CanSuperposition;
            SuperpositionMaxTimes = _buff.SuperpositionMaxTimes;
            CurSuperposTimes = _buff.CurSuperposTimes;
            TargetAvaLimitType = _buff.TargetAvaLimitType;
            //==========EffectInfo==========
            HasStarted = _buff.HasStarted;
            DurationType = _buff.DurationType;
            IsFinished = _buff.IsFinished;
            DurationTime = _buff.DurationTime;
            StartTime = _buff.StartTime;
            FinishTime = _buff.FinishTime;
            RemainTime = _buff.RemainTime;
            BuffTotalType = _buff.BuffTotalType;
            EndingType = _buff.EndingType;
            //==========VisionEffect==========
            VisionEffectWay = _buff.VisionEffectWay;

            //tempV:
            renderSortNumPerLayer = _buff.renderSortNumPerLayer;
        }
    }
    #endregion





    #region workflow functions
    /// <summary>
    /// Stores the producing pool, marks the buff Spawned, refills RemainTime from DurationTime, and
    /// clears the started and finished flags and visuals so a reused instance starts fresh.
    /// </summary>
    public virtual void OnSpawned(SpawnPool pool)
    {
        m_buffPool = pool;
        SpawnState = StateOfSpawn.Spawned;
        RemainTime = DurationTime;
        ToggleMyVisionEffect(false);
        HasStarted = false;
        IsFinished = false;
    }
    /// <summary>
    /// Returns the reusable state to defaults and drops every reference to owners, target and
    /// source action. After this, RemoveSelfFromTargetAva and RecoverBehaviour-style code see a
    /// null target and return early.
    /// </summary>
    public virtual void OnDespawned()
    {
        SpawnState = StateOfSpawn.NotSpawned;
        TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
        IsFinished = false;
        ToggleMyVisionEffect(false);

        MyAvatarOwner = null;
        MyPlayerOwner = null;
        MyEnemyOwner = null;
        MyTrapOwner = null;
        TargetAvatar = null;
        TargetAvaWiw = null;
        TargetPlayer = null;
        TargetEnemy = null;

        MyBuffAbAct = null;
        IfNeedCheckSuperpos = false;
        SourceBuffPrefab = null;


    }
    /// <summary>
    /// Needs a prefab carrying a Buff component, since the component is fetched straight away.
    /// </summary>
    public void GetSourceBuffPrefab(GameObject buffPrefab)
    {
        SourceBuffPrefab = buffPrefab;
        SourceBuffPreSc = SourceBuffPrefab.GetComponent<Buff>();
    }
    /// <summary>
    /// Dispatches on the compile-time type argument T, not the runtime type of sourceObj, so an
    /// avatar passed through an object-typed variable lands in the Null branch. Non-avatar sources
    /// (ability actions, equipment, projectiles, automata) are resolved to the avatar or trap
    /// behind them.
    /// </summary>
    public void GetBuffSourceOwner<T>(T sourceObj)
    {
        //owner为avatar-------------------------------------------------------------
        if (typeof(T) == typeof(BasicAvatar)
            || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            OwnerClass = ClassOfOwner.Avatar;
            MyAvatarOwner = sourceObj as BasicAvatar;
            GetAvaOwnerSubClass();
        }
        //owner为abAction-----------------------------------------------------------
        else if (typeof(T) == typeof(BasicAbAction)
            || typeof(T).IsSubclassOf(typeof(BasicAbAction)))
        {
            var ba = sourceObj as BasicAbAction;
            // Ability actions tied to a trap are owned by the trap, otherwise by their avatar
            // owner. With neither, OwnerClass and the owner fields keep their previous values.
            if (ba.RelativeTrap == null)
            {
                if (ba.MyAvaOwner)
                {
                    OwnerClass = ClassOfOwner.Avatar;
                    MyAvatarOwner = ba.MyAvaOwner;
                    GetAvaOwnerSubClass();
                }
            }
            else
            {
                OwnerClass = ClassOfOwner.Trap;
                MyTrapOwner = ba.RelativeTrap;
            }

            if (typeof(T) == typeof(AbActAddOneBuff) || typeof(T).IsSubclassOf(typeof(AbActAddOneBuff)))
            {
                IfNeedCheckSuperpos = true;
                MyBuffAbAct = sourceObj as AbActAddOneBuff;
            }
            else
                IfNeedCheckSuperpos = false;
        }
        //owner为equipment----------------------------------------------------------
        else if (typeof(T) == typeof(Equipment)
            || typeof(T).IsSubclassOf(typeof(Equipment)))
        {
            OwnerClass = ClassOfOwner.Avatar;
            var eq = sourceObj as Equipment;
            MyAvatarOwner = eq.RelativeAvatar;
            GetAvaOwnerSubClass();
        }
        //owner为projectile---------------------------------------------------------
        else if (typeof(T) == typeof(Projectile.BasicProjectile)
            || typeof(T).IsSubclassOf(typeof(Projectile.BasicProjectile)))
        {
            var pj = sourceObj as Projectile.BasicProjectile;
            // Only trap-owned projectiles give a Trap owner; every other OwnerType is treated as
            // an avatar through RelativeAvatar.
            if (pj.OwnerType == Projectile.BasicProjectile.TypeOfOwner.Trap)
            {
                OwnerClass = ClassOfOwner.Trap;
                MyTrapOwner = pj.RelativeTrap;
            }
            else
            {
                OwnerClass = ClassOfOwner.Avatar;
                MyAvatarOwner = pj.RelativeAvatar;
                GetAvaOwnerSubClass();
            }

        }
        //owner为basicTrap---------------------------------------------------------
        else if (typeof(T) == typeof(BasicTrap)
            || typeof(T).IsSubclassOf(typeof(BasicTrap)))
        {
            OwnerClass = ClassOfOwner.Trap;
            var trap = sourceObj as BasicTrap;
            MyTrapOwner = trap;
        }
        //owner为automata---------------------------------------------------------
        else if (typeof(T) == typeof(Automata) 
            || typeof(T).IsSubclassOf(typeof(Automata)))
        {
            OwnerClass = ClassOfOwner.Avatar;
            Automata am = sourceObj as Automata;
            MyAvatarOwner = am.RelativeAvatar;
            GetAvaOwnerSubClass();
        }
        //owner为null---------------------------------------------------------------
        else
        {
            OwnerClass = ClassOfOwner.Null;
        }
    }
    /// <summary>
    /// Requires MyAvatarOwner to be non-null. Only the Player and Enemy class types fill a typed
    /// owner field; other types leave both fields as they were.
    /// </summary>
    protected void GetAvaOwnerSubClass()
    {
        switch (MyAvatarOwner.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                MyPlayerOwner = MyAvatarOwner as Player;
                break;
            case BasicAvatar.TypeOfClass.Enemy:
                MyEnemyOwner = MyAvatarOwner as Enemy;
                break;
        }
    }
    /// <summary>
    /// buff需要对Prop类属性调用该函数 用来从入参sourceObj中获取属性值
    /// （有些属性无法简单地向上赋值 需要经由子类的相关函数才能判定是否赋值以及如何赋值）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="sourceObj"></param>
    /// <param name="effectV"></param>
    public virtual void ChangeBuffProperty<T>(T sourceObj, float effectV)
    {
        GetBuffSourceOwner(sourceObj);

        CanSuperposition = false;
        DurationType = TypeOfDuration.Forever;
    }
    public virtual void ChangeBuffProperty<T>(T sourceObj, float effectV, float durationTime)
    {
        GetBuffSourceOwner(sourceObj);

        CanSuperposition = false;
        DurationType = TypeOfDuration.ByTime;
    }

    /// <summary>
    /// Stacking overload. With IfGetPropertyFromOwner false, the cap comes from SourceBuffPreSc,
    /// and if that is unset the current SuperpositionMaxTimes stays. The layer count restarts at 1.
    /// </summary>
    public virtual void ChangeBuffProperty<T>(T sourceObj, float effectV, float durationTime, int superposMaxLayers)
    {
        GetBuffSourceOwner(sourceObj);

        CanSuperposition = true;
        if (IfGetPropertyFromOwner)
        {
            SuperpositionMaxTimes = superposMaxLayers;
        }
        else
        {
            if (SourceBuffPreSc)
            {
                SuperpositionMaxTimes = SourceBuffPreSc.SuperpositionMaxTimes;
            }
        }
        CurSuperposTimes = 1;

        DurationType = TypeOfDuration.ByTime;
    }
    /// <summary>
    /// Unlike the other timed overloads, this one leaves CanSuperposition at whatever value it
    /// already holds.
    /// </summary>
    public virtual void ChangeBuffProperty<T>(T sourceObj, float valuePerHop, float breakTime, float durationTime)
    {
        GetBuffSourceOwner(sourceObj);

        DurationType = TypeOfDuration.ByTime;
    }

    public virtual void ChangeBuffProperty<T>(T sourceObj, float valuePerHop, float breakTime, float durationTime, int superposMaxLayers)
    {
        GetBuffSourceOwner(sourceObj);

        CanSuperposition = true;
        if (IfGetPropertyFromOwner)
        {
            SuperpositionMaxTimes = superposMaxLayers;
        }
        else
        {
            if (SourceBuffPreSc)
            {
                SuperpositionMaxTimes = SourceBuffPreSc.SuperpositionMaxTimes;
            }
        }
        CurSuperposTimes = 1;

        DurationType = TypeOfDuration.ByTime;
    }

    /// <summary>
    /// The behaviour-limit and special-state overloads only resolve the owner and set DurationType;
    /// their type arguments are consumed by subclasses.
    /// </summary>
    public virtual void ChangeBuffProperty<T>(T sourceObj, BehavLimitDebuff.TypeOfBehavLimit behavLimType)
    {
        GetBuffSourceOwner(sourceObj);

        DurationType = TypeOfDuration.Forever;
    }
    public virtual void ChangeBuffProperty<T>(T sourceObj, BehavLimitDebuff.TypeOfBehavLimit behavLimType, float durationTime)
    {
        GetBuffSourceOwner(sourceObj);

        DurationType = TypeOfDuration.ByTime;
    }

    public virtual void ChangeBuffProperty<T>(T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType)
    {
        GetBuffSourceOwner(sourceObj);

        DurationType = TypeOfDuration.Forever;
    }
    public virtual void ChangeBuffProperty<T>(T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType, float durationTime)
    {
        GetBuffSourceOwner(sourceObj);

        DurationType = TypeOfDuration.ByTime;
    }

    /// <summary>
    /// Hook for subclasses to set TargetAvaLimitType just before CheckTargetAvaIfRightType reads
    /// it.
    /// </summary>
    protected virtual void DecideTargetAvaType()
    {
    }

    /// <summary>
    /// For example, with OnlyEnemy a Player target returns false. Any limit value other than the
    /// three listed also returns false.
    /// </summary>
    public virtual bool CheckTargetAvaIfRightType(BasicAvatar targetAva)
    {
        DecideTargetAvaType();

        bool ifRight = false;

        switch (TargetAvaLimitType)
        {
            case LimitTypeOfTargetAva.NoLim:
                ifRight = true;
                break;
            case LimitTypeOfTargetAva.OnlyPlayer:
                if (targetAva.ClassType == BasicAvatar.TypeOfClass.Player)
                {
                    ifRight = true;
                }
                break;
            case LimitTypeOfTargetAva.OnlyEnemy:
                if (targetAva.ClassType == BasicAvatar.TypeOfClass.Enemy)
                {
                    ifRight = true;
                }
                break;
            default:
                break;
        }
        return ifRight;
    }

    /// <summary>
    /// Binds the buff to its target and stamps times. With Time.time 10 and DurationTime 5,
    /// StartTime and FirstStartTime become 10 and FinishTime 15. FinishTime is computed even for
    /// Forever buffs, where CalculateCurRemainValue ignores it.
    /// </summary>
    public virtual void InitBuff(BasicAvatar targetAva)
    {
        TargetAvatar = targetAva;
        if (TargetAvatar.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon)
        {
            TargetAvaWiw = TargetAvatar.GetComponent<AvaWithIndeWeapon>();
        }
        if (m_defaultSelfIcon == null)
            m_defaultSelfIcon = SelfIcon;
        SelfIcon = m_defaultSelfIcon.Value;
        switch (TargetAvatar.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                TargetPlayer = TargetAvatar.GetComponent<Player>();
                break;
            case BasicAvatar.TypeOfClass.Enemy:
                TargetEnemy = TargetAvatar.GetComponent<Enemy>();
                SelfIcon = false;    // enemy不需要显示增益/减益buff栏
                break;
        }


        // Parenting under the target's buff group keeps the effect moving with the avatar; it
        // starts at the target's centre effect point.
        gameObject.transform.parent = targetAva.MyBuffGroupParent;
        gameObject.transform.position = targetAva.VEffectTrans_Center.position;
        StartTime = Time.time;
        FirstStartTime = StartTime;
        FinishTime = StartTime + DurationTime;
    }
    /// <summary>
    /// Meant to follow InitBuff: once HasStarted is true, UpdateRenderSort reads TargetAvatar every
    /// frame. The self-controlled visual is shown first, then the subclass hook runs, then the loop
    /// sound starts.
    /// </summary>
    public virtual void StartTheBuff()
    {
        HasStarted = true;
        CurSuperposTimes = 1;

        if (VisionEffectWay == WayOfVisionEffect.ControlBySelf)
            ToggleMyVisionEffect(true);

        ExtraFuncOnStartBuff();
        SpawnLoopSFX();
    }
    protected virtual void ExtraFuncOnStartBuff()
    {

    }
    /// <summary>
    /// Any existing loop is stopped first, so restarting does not stack two sounds; the new sound
    /// follows this buff's object.
    /// </summary>
    protected void SpawnLoopSFX()
    {
        StopLoopSFX();
        if (LoopSFXPre)
        {
            LoopSFX = AudioManager.PlaySoundEffectWithOverride(LoopSFXPre, transform.position);
            LoopSFX.StartToFollowTargetObj(gameObject);
        }
    }
    protected void StopLoopSFX()
    {
        if (LoopSFX)
        {
            LoopSFX.StopAndDespawnSFX();
            LoopSFX = null;
        }
    }

    /// <summary>
    /// Subclasses that override Update need to call this base to keep the sorting order tracking
    /// the target.
    /// </summary>
    protected virtual void Update()
    {
        UpdateRenderSort();
    }
    public virtual void UpdateTargetAvaProperty()
    {

    }
    public virtual void RecoverTargetAvaProperty()
    {

    }
    /// <summary>
    /// For example, FinishTime 15 at Time.time 12 gives RemainTime 3, and the value turns negative
    /// past FinishTime. Forever buffs leave RemainTime unchanged.
    /// </summary>
    public virtual void CalculateCurRemainValue()
    {
        switch (DurationType)
        {
            case TypeOfDuration.ByTime:
                RemainTime = FinishTime - Time.time;
                break;
        }
    }

    /// <summary>
    /// 刷新Buff时 同时调整结束时间和现存时长
    /// </summary>
    public virtual void RefreshBuff()
    {
        // Shifts FinishTime by the time elapsed since StartTime, so the gap FinishTime minus
        // StartTime stays constant. StartTime 10 and FinishTime 15, refreshed at 12, give
        // StartTime 12 and FinishTime 17, so 5 seconds remain again.
        FinishTime += Time.time - StartTime;
        StartTime = Time.time;
    }
    /// <summary>
    /// Scales the duration and recomputes FinishTime from the latest StartTime. DurationTime 4,
    /// rate 1.5 and StartTime 12 give DurationTime 6 and FinishTime 18. Repeated calls compound the
    /// rate.
    /// </summary>
    public void ReassignBuffEffectTimeByRate(float rate)
    {
        DurationTime *= rate;
        FinishTime = StartTime + DurationTime;
    }

    /// <summary>
    /// The base version adopts oriLayerCount as the current count and newMaxSupLayers as the cap;
    /// layersToBeSuperpos is left to subclasses.
    /// </summary>
    public virtual void SuperpositionByLayers(int oriLayerCount, int layersToBeSuperpos, int newMaxSupLayers)
    {
        CurSuperposTimes = oriLayerCount;
        SuperpositionMaxTimes = newMaxSupLayers;
    }

    protected virtual void ExtraFuncOnSuperpos()
    {

    }
    /// <summary>
    /// Does nothing on an instance marked NotSpawned, so ending it after RecycleTheBuff, or before
    /// it was spawned, has no effect. BehavLimitDebuff lifts its limit before calling this.
    /// </summary>
    public virtual void EndTheBuffWork(TypeOfEnding endingType)
    {
        if (SpawnState == StateOfSpawn.NotSpawned)
            return;

        IsFinished = true;
        HasStarted = false;
        CurSuperposTimes = 0;
        ToggleMyVisionEffect(false);
    }
    /// <summary>
    /// 增添buff从目前所在avatar中删除自身的函数
    /// </summary>
    public void RemoveSelfFromTargetAva()
    {
        // A null target means InitBuff never ran or OnDespawned cleared it. Removal itself goes
        // through the avatar, with NaturalEnding as the reason.
        if (TargetAvatar == null)
            return;

        TargetAvatar.RemoveBuffByIns(this, TypeOfEnding.NaturalEnding);
    }

    /// <summary>
    /// One-shot listeners: RecycleTheBuff invokes them with the target avatar and then drops every
    /// subscription.
    /// </summary>
    public event Action<BasicAvatar> OnBuffRecycle;

    /// <summary>
    /// Reparents the buff under the level's buff pool object before despawning. It despawns only
    /// while the pool still counts this transform as spawned, so a second call does not despawn
    /// twice.
    /// </summary>
    public void RecycleTheBuff()
    {
        // 这里用buff添加的目标平均来调用回收时的函数
        //    (因为是buff有消失，不应该存在一个平均单位进度以上的消失时间差问题）
        if (OnBuffRecycle != null)
        {
            OnBuffRecycle(TargetAvatar);
            OnBuffRecycle = null;
        }

        transform.parent = MainLevelScene.Instance.BuffPool.transform;
        if (m_buffPool.IsSpawned(transform))
            m_buffPool.Despawn(transform);
        SpawnState = StateOfSpawn.NotSpawned;
        StopLoopSFX();
    }
    /// <summary>
    /// Requires MySpriteRenderer. While the buff is started, UpdateRenderSort overwrites this value
    /// each frame.
    /// </summary>
    public virtual void ChangeRenderSort(int index)
    {
        MySpriteRenderer.sortingOrder = index;
    }
    /// <summary>
    /// Shows or hides the sprite object and the animator together. Sorting is recomputed only when
    /// showing with a bound target.
    /// </summary>
    public void ToggleMyVisionEffect(bool toggle)
    {
        if (VisionEffectWay == WayOfVisionEffect.NoVisionEffect)
            return;

        if (MySpriteRenderer)
        {
            MySpriteRenderer.gameObject.SetActive(toggle);
            if (toggle)
            {
                if (TargetAvatar)
                {
                    renderSortNumPerLayer = MainLevelScene.Instance.LayersNumPerUnit;
                    // For example, a base sprite order of 20 with LayersNumPerUnit 5 gives order
                    // 25, drawing the effect above the avatar.
                    MySpriteRenderer.sortingOrder = TargetAvatar.BaseSprite.sortingOrder + renderSortNumPerLayer;
                }
            }
        }
        if (MyAnimator)
        {
            MyAnimator.enabled = toggle;
        }

        // Size-specific clips are chosen through the Small, Middle and Large animator bools.
        // IfHasSizeVE requires MyAnimator to be assigned, since it is read without a check.
        if (IfHasSizeVE)
        {
            if (MyAnimator.isActiveAndEnabled)
            {
                if (TargetAvatar)
                {
                    switch (TargetAvatar.AvatarSize)
                    {
                        case BasicAvatar.SizeOfAvatar.Small:
                            MyAnimator.SetBool("Small", toggle);
                            break;
                        case BasicAvatar.SizeOfAvatar.Middle:
                            MyAnimator.SetBool("Middle", toggle);
                            break;
                        case BasicAvatar.SizeOfAvatar.Large:
                            MyAnimator.SetBool("Large", toggle);
                            break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// 在buff自身视觉效果显示时 用来保持渲染顺序
    /// </summary>
    protected virtual void UpdateRenderSort()
    {
        // Re-adding the offset every frame keeps the effect above the avatar as the avatar's own
        // sorting order changes.
        if (VisionEffectWay == WayOfVisionEffect.NoVisionEffect)
            return;

        if (HasStarted)
        {
            if (MySpriteRenderer)
            {
                MySpriteRenderer.sortingOrder = TargetAvatar.BaseSprite.sortingOrder + renderSortNumPerLayer;
            }
        }
    }

    #endregion

    #region enums

    /// <summary>
    /// Null is the result when GetBuffSourceOwner meets a source type it does not recognise.
    /// </summary>
    public enum ClassOfOwner
    {
        Null,
        Avatar,
        Trap,
    }
    /// <summary>
    /// Read by CheckTargetAvaIfRightType against the target's ClassType; OnDespawned resets it to
    /// NoLim.
    /// </summary>
    public enum LimitTypeOfTargetAva
    {
        NoLim,
        OnlyPlayer,
        OnlyEnemy,
    }
    public enum StateOfSpawn
    {
        NotSpawned,
        Spawned,
    }
    /// <summary>
    /// 有相同或相宜规律的buff共同属性的归类
    /// 以便buff获取dispel等debuff的干扰时，是否能被这些debuff(par:比如它们)影响 等需要
    /// </summary>
    public enum TotalTypeOfBuff
    {
        Null,
        PropertyBuff,
        PropertyDebuff,
        HotBuff,
        DotDebuff,
        BehavLimit,
        SpecialState,
    }



    /// <summary>
    /// ByTime buffs drive FinishTime and RemainTime; CalculateCurRemainValue leaves Forever buffs
    /// untouched.
    /// </summary>
    public enum TypeOfDuration
    {
        ByTime,
        Forever,
    }

    /// <summary>
    /// EndingType stores which of these ended the buff; RemoveSelfFromTargetAva passes
    /// NaturalEnding.
    /// </summary>
    public enum TypeOfEnding
    {
        NaturalEnding,
        BeSuspended,
        None,
    }

    /// <summary>
    /// NoVisionEffect makes ToggleMyVisionEffect and UpdateRenderSort return at once. Only
    /// ControlBySelf is shown automatically by StartTheBuff.
    /// </summary>
    public enum WayOfVisionEffect
    {
        NoVisionEffect,
        ControlByAvatar,
        ControlBySelf,
    }

    #endregion
}
