/*
 * Spawns projectiles for an ability action. It picks a projectile prefab from its own inspector,
 * the player's current or unused weapon, or the projectile that hit a target. It computes damage,
 * speed, crit chance, hit force and hit time by scaling the base values and clamping them to the
 * owner avatar's limits. It then spawns either one ordinary projectile or a chain of laser ray
 * segments. CheckSpecificExtraCond has to run before a launch because it calls DecideThePro, sets
 * IfTriggeredByPro and clears SpawnedPro and SpawnedProList. The launch methods fill
 * SpawnedProList; AfterAllProLaunched then plays sound, shakes the camera and may spawn a radar
 * whose first target goes to every spawned projectile, and FailureAction or SuspendAction can end
 * the listed projectiles.
 */
using Pixeye.Unity;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using Projectile;
using static Projectile.BasicProjectile;

public class AbActLaunchProjectile : BasicAbAction
{
    #region 参数定义
    [Header("发射发射物行为")]
    [Tooltip("作用类型")]
    public TypeOfWork WorkType = TypeOfWork.IndieLaunchPro;
    [Tooltip("发射物的来源类型")]
    public TypeOfProSource ProSourceType;
    [Tooltip("能否被该act发射的Pro再次触发")]
    public bool CanBeTriggeredBySelfPro = false;
    [Tooltip("发射物预制体")]
    public GameObject TheProPre = null;

    /// <summary>
    /// The Pro that used for launching
    /// </summary>
    protected Projectile.BasicProjectile m_thePro = null;
    /// <summary>
    /// The weapon that is chosen to get pro from
    /// </summary>
    protected Weapon.BasicWeapon m_theWeaponToGetPro = null;
    /// <summary>
    /// Layer mask value passed to the spawn-position obstacle check for both ordinary and laser
    /// projectiles.
    /// </summary>
    protected LayerMask ObsLayer = 2048;
    /// <summary>
    /// Half extents of the box used by that obstacle check.
    /// </summary>
    protected Vector3 m_ObsCheckBoxHalfSize = new Vector3(0.1f, 0.1f, 1);
    
    /// <summary>
    /// Set by LaunchProjectile and LaunchRayPro; LaunchOneGeneralPro reads both, and
    /// AfterAllProLaunched plays the launch sound at LaunchPos.
    /// </summary>
    protected Vector3 LaunchPos = Vector3.zero;
    protected Vector3 LaunchTowardVec = Vector3.zero;
    [HideInInspector]
    public BasicProjectile SpawnedPro = null;
    [HideInInspector]
    public List<BasicProjectile> SpawnedProList;
    protected BasicAvatar m_IgnoredAva = null;
    /// <summary>
    /// True when the related passive ability uses one of the projectile-based trigger types; it
    /// switches the damage formula and makes spawned projectiles inherit the owner of the
    /// triggering projectile.
    /// </summary>
    protected bool IfTriggeredByPro = false;

    [HideInInspector]
    public ProTypeOfLaunch LaunchProType = ProTypeOfLaunch.GeneralPro;
    #endregion

    #region 投射物基础特性定义
    [Foldout("发射物基础特性设定", true)]
    [Tooltip("可否穿透")]
    public bool CanThroughTarget = false;
    [Tooltip("可否弹跳")]
    public bool CanBounce = false;
    [Foldout("发射物基础特性设定", false)]
    [Tooltip("最大可弹跳次数")]
    public int MaxBounceTimes = 1;
    #endregion

    #region 激光投射物相关
    protected LaserRayPro m_theLaserRayPro = null;
    [Foldout("激光发射物相关", true)]
    [Tooltip("射线最大长度")]
    public float RayMaxDistance = 50.0f;
    [Foldout("激光发射物相关", false)]
    [HideInInspector]
    public int m_RayBouncedTime = 0;
    [Tooltip("射线判定宽度")]
    public float RayWidth = 0.25f;
    [Tooltip("激光表现图片宽度")]
    public float RayImageWidth = 0.5f;
    /// <summary>
    /// Impact result of the latest ray segment; its end position, next direction and last impact
    /// center seed the next segment.
    /// </summary>
    protected LaserRayPro.ImpactInfor m_impactInfor;
    #endregion

    #region 发射物数据定义
    /// <summary>
    /// Inspector base values; GetDataOfInspector copies them into the Ori fields, which the Update
    /// methods scale and clamp into the Cur fields.
    /// </summary>
    [System.Serializable]
    public struct AbProData
    {
        public int ProDmg;
        /// <summary>
        /// 发射物飞行速度
        /// </summary>
        public float ProSpd;
        public float ProLifeTime;
        public float ProCritChance;
        public float ProHitForceV;
        public float ProHitTime;
    }
    [Tooltip("发射物的属性")]
    public AbProData ProData;
    /// <summary>
    /// Unscaled inputs for the Update methods, filled either from ProData or by
    /// BeUpdatedProDataByProInspector.
    /// </summary>
    protected int OriProDmg;
    protected float OriProSpd;
    protected float OriProLifeTime;
    protected float OriProCritChance;
    protected float OriProHitForceV;
    protected float OriProHitTime;
    /// <summary>
    /// Intermediate results kept before clamping to the owner's limits.
    /// </summary>
    protected int tempProDmg;
    protected float tempProSpd;
    protected float tempProLifeTime;
    protected float tempProCritChance;
    protected float tempProHitForceV;
    protected float tempProHitTime;

    /// <summary>
    /// Final values written by UpdateProDataByOwnerParam; projectiles are initialised with this
    /// action passed in.
    /// </summary>
    [HideInInspector]
    public int CurProDmg;
    /// <summary>
    /// 发射物飞行速度
    /// </summary>
    [HideInInspector]
    public float CurProSpd;
    [HideInInspector]
    public float CurProLifeTime;
    [HideInInspector]
    public float CurProCritChance;
    [HideInInspector]
    public float CurProHitForceV;
    [HideInInspector]
    public float CurProHitTime;
    [Tooltip("是否重新改变Pro的碰撞体半径")]
    public bool IfOverrideCollRadius = false;
    [Tooltip("Pro碰撞体半径")]
    public float ProCollRadius = 1.0f;
    #endregion

    #region 发射物渲染层级
    [Tooltip("发射物渲染层级")]
    public TypeOfProRender ProRenderType = TypeOfProRender.Default;
    [Tooltip("")]
    public int FixedSortOrder = 400;
    #endregion

    #region 发射时的表现相关
    [Foldout("发射时的表现相关", true)]
    [Tooltip("生成发射物时触发音效")]
    public GameObject LaunchProSoundEffectPre;
    [Tooltip("失效行为时是否回收音效")]
    [SerializeField]
    protected bool m_RecycleProSundEffectWhenFail = false;
    protected SoundEffectObj m_SpawnedSE = null;

    [Tooltip("生成发射物时是否振屏")]
    public bool ShakeCamWhenSpawn = false;
    [Tooltip("震动衰减")]
    public float ShakeDecay = 0.6f;
    [Tooltip("震动速度")]
    public float ShakeSpeed;
    [Tooltip("震动距离")]
    public float ShakeRange;
    [Tooltip("震动次数")]
    public int ShakeTime;



    #region 测试数据
    [Foldout("发射时的表现相关", false)]
    [HideInInspector]
    public int TestIndex;
    #endregion
    #endregion
    
    #region 跟踪效果
    [Foldout("发射物跟踪效果", true)]
    [Tooltip("是否自动选择目标跟踪")]
    public bool IfAutoTrack = false;
    [Tooltip("选择跟踪目标的radar")]
    public GameObject TrackRadarPre = null;
    [Tooltip("跟踪的转向速度(角度)")]
    public float TrackRotSpd = 120;
    [Tooltip("搜寻半径")]
    public float SearchRadius = 10;
    /// <summary>
    /// Radar spawned by the latest AfterAllProLaunched when IfAutoTrack is on.
    /// </summary>
    protected RadarDetecter SpawnedTrackRadar = null;
    [Tooltip("搜寻层级")]
    public LayerMask SearchLayerM;
    [Tooltip("行为失效后是否回收发射物")]
    public bool RecycleProAfterFail = false;
    [Foldout("发射物跟踪效果", false)]
    [Tooltip("发射物启用跟踪的延迟时间")]
    public float DelayTimeForTrack = 0.1f;
    #endregion





    #region 通用基础函数

    #region 行为初始化
    /// <summary>
    /// Captures the inspector data and raises MaxBounceTimes to at least 1; with 1 the laser loop
    /// can yield the head ray plus one bounce segment.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        GetDataOfInspector();

        if (MaxBounceTimes < 1)
        {
            //必须至少有一次饿发射
            MaxBounceTimes = 1;
        }
    }
    /// <summary>
    /// Resets the Ori values to the inspector ProData, replacing any values set earlier by
    /// BeUpdatedProDataByProInspector.
    /// </summary>
    protected void GetDataOfInspector()
    {
        OriProDmg = ProData.ProDmg;
        OriProSpd = ProData.ProSpd;
        OriProLifeTime = ProData.ProLifeTime;
        OriProCritChance = ProData.ProCritChance;
        OriProHitForceV = ProData.ProHitForceV;
        OriProHitTime = ProData.ProHitTime;
        if (DelayTimeForTrack < 0)
        {
            DelayTimeForTrack = 0;
        }
    }
    /// <summary>
    /// Scales the base damage by a rate, rounds it to an int and clamps it to the owner's damage
    /// range. Example: OriProDmg 10 with rate 1.3 gives 13, kept if inside the limits, otherwise
    /// replaced by the limit it crossed.
    /// </summary>
    protected void UpdateProDmg(TypeOfCalcuProp calcuType)
    {
        switch (calcuType)
        {
            case TypeOfCalcuProp.ByAvaOwnerProp:
                tempProDmg = Mathf.RoundToInt(OriProDmg * MyAvaOwner.GlobalDamageRate);
                break;
            // Uses the damage rate of the projectile that hit the target, and falls back to the
            // owner's global rate when there is no such projectile.
            case TypeOfCalcuProp.ByTriggerProjectile:
                //方式二、找到触发该PAction的pro，利用该pro的hit结果来确定dmg
                if (ProWhichHitTarget)
                {
                    tempProDmg = Mathf.RoundToInt(OriProDmg * ProWhichHitTarget.CurPropRate_Dmg);
                }
                else
                {
                    tempProDmg = Mathf.RoundToInt(OriProDmg * MyAvaOwner.GlobalDamageRate);
                }
                break;
            default:
                break;
        }

        //确保dmg在规定范围内
        if (tempProDmg > MyAvaOwner.DamageValueUpperLim)
        {
            CurProDmg = MyAvaOwner.DamageValueUpperLim;
        }
        else if (tempProDmg < MyAvaOwner.DamageValueLowerLim)
        {
            CurProDmg = MyAvaOwner.DamageValueLowerLim;
        }
        else
        {
            CurProDmg = tempProDmg;
        }
    }

    /// <summary>
    /// Multiplied like damage but not rounded: OriProSpd 8 with GlobalProSpdRate 1.5 gives 12, then
    /// clamped to the owner's speed limits.
    /// </summary>
    protected void UpdateProSpd()
    {
        tempProSpd = OriProSpd * MyAvaOwner.GlobalProSpdRate;

        //确保spd在规定范围内
        if (tempProSpd > MyAvaOwner.ProSpdUpperLim)
        {
            CurProSpd = MyAvaOwner.ProSpdUpperLim;
        }
        else if (tempProSpd < MyAvaOwner.ProSpdLowerLim)
        {
            CurProSpd = MyAvaOwner.ProSpdLowerLim;
        }
        else
        {
            CurProSpd = tempProSpd;
        }
    }

    /// <summary>
    /// Lifetime is neither scaled nor clamped.
    /// </summary>
    protected void UpdateProLifeTime()
    {
        CurProLifeTime = OriProLifeTime;
    }

    /// <summary>
    /// Crit chance is additive rather than multiplied: 0.1 plus a delta of 0.05 gives 0.15 before
    /// clamping to the owner's crit limits.
    /// </summary>
    protected void UpdateProCritChance()
    {
        tempProCritChance = OriProCritChance + MyAvaOwner.GlobalCritChanceDeltaValue;

        if (tempProCritChance > MyAvaOwner.CritChanceUpperLim)
        {
            CurProCritChance = MyAvaOwner.CritChanceUpperLim;
        }
        else if (tempProCritChance < MyAvaOwner.CritChanceLowerLim)
        {
            CurProCritChance = MyAvaOwner.CritChanceLowerLim;
        }
        else
        {
            CurProCritChance = tempProCritChance;
        }
    }


    /// <summary>
    /// Scaled by the owner's hit force rate and clamped, following the same pattern as speed.
    /// </summary>
    protected void UpdateProHitForceV()
    {
        tempProHitForceV = OriProHitForceV * MyAvaOwner.GlobalHitForceRate;
        if (tempProHitForceV > MyAvaOwner.HitForceUpperLim)
        {
            CurProHitForceV = MyAvaOwner.HitForceUpperLim;
        }
        else if (tempProHitForceV < MyAvaOwner.HitForceLowerLim)
        {
            CurProHitForceV = MyAvaOwner.HitForceLowerLim;
        }
        else
        {
            CurProHitForceV = tempProHitForceV;
        }
    }

    /// <summary>
    /// Scaled by the owner's hit time rate and clamped, following the same pattern as speed.
    /// </summary>
    protected void UpdateProHitTime()
    {
        tempProHitTime = OriProHitTime * MyAvaOwner.GlobalHitTimeRate;
        if (tempProHitTime > MyAvaOwner.HitTimeUpperLim)
        {
            CurProHitTime = MyAvaOwner.HitTimeUpperLim;
        }
        else if (tempProHitTime < MyAvaOwner.HitTimeLowerLim)
        {
            CurProHitTime = MyAvaOwner.HitTimeLowerLim;
        }
        else
        {
            CurProHitTime = tempProHitTime;
        }
    }

    /// <summary>
    /// 根据该PAbAction自身的Inspector数据及Pro被激活时的情况更新Pro发射需要的数据
    /// </summary>
    protected void UpdateProDataBySelfInspector()
    {
        //将行为所对应的FirePower中的数据全部存入FirePower预制体内
        GetDataOfInspector();


        //发射物的 dmg直接根据avaOwner的globalDamageRate设置
        UpdateProDataByOwnerParam();
    }

    /// <summary>
    /// 该方法用于由该Action发射物启动的函数获取到启动数据
    /// </summary>
    /// <param name="dmg"></param>
    /// <param name="spd"></param>
    /// <param name="lifeTime"></param>
    public void BeUpdatedProDataByProInspector(int dmg, float spd, float lifeTime, float critChance,float hitForce, float hitTime)
    {
        // Overwrites the base values with caller-supplied ones and then runs the same scaling; a
        // later FromPAbInspector spawn resets them through GetDataOfInspector.
        OriProDmg = dmg;
        OriProSpd = spd;
        OriProLifeTime = lifeTime;
        OriProCritChance = critChance;
        OriProHitForceV = hitForce;
        OriProHitTime = hitTime;
        UpdateProDataByOwnerParam();
    }

    /// <summary>
    /// Picks the damage formula and then recomputes every Cur value; without MyAvaOwner the Ori
    /// values are copied unchanged with no clamping.
    /// </summary>
    protected void UpdateProDataByOwnerParam()
    {
        // Short-circuit evaluation means RelativePAb is read only when IfTriggeredByPro is true,
        // and CheckSpecificExtraCond sets that flag only inside its RelativePAb check.
        TypeOfCalcuProp calcuType = TypeOfCalcuProp.ByAvaOwnerProp;
        //发射物的 dmg直接根据avaOwner的globalDamageRate设置
        if (IfTriggeredByPro && RelativePAb.TriggerArea == BasicPassiveAbility.AreaOfTrigger.LocalTrigger)
        {
            calcuType = TypeOfCalcuProp.ByTriggerProjectile;
        }

        if (MyAvaOwner)
        {
            UpdateProDmg(calcuType);
            UpdateProSpd();
            UpdateProLifeTime();
            UpdateProCritChance();
            UpdateProHitForceV();
            UpdateProHitTime();
        }
        else//若不存在AvaOwner，则直接使用设置的值
        {
            CurProDmg = OriProDmg;
            CurProSpd = OriProSpd;
            CurProLifeTime = OriProLifeTime;
            CurProCritChance = OriProCritChance;
            CurProHitForceV = OriProHitForceV;
            CurProHitTime = OriProHitTime;
        }
    }
    #endregion

    #region Action启动前的准备设置
    /// <summary>
    /// check若实现猛禽技巧时是否允许激活
    /// </summary>
    /// <returns></returns>
    protected override bool CheckSpecificExtraCond()
    {
        // Every check runs even after one fails; the result stays true only if none of them sets
        // it to false.
        bool canLaunchAction = true;

        //先确定发射物及相应的弹道类型
        DecideThePro();
        // DecideThePro has already run, so the TheProPre check at the end reflects the chosen
        // source; weapon sources also need a player to read weapons from.
        if(ProSourceType == TypeOfProSource.FromCurWeapon || ProSourceType == TypeOfProSource.FromTheOtherWeapon)
        {
            if (!MyPlayer)
            {
                canLaunchAction = false;
            }
        }
        // Only a hit projectile owned by a weapon can serve as the source.
        if(ProSourceType == TypeOfProSource.TheHitPro)
        {
            if(!ProWhichHitTarget || ProWhichHitTarget.OwnerType != TypeOfOwner.Weapon)
            {
                canLaunchAction = false;
            }
        }
        if (RelativePAb)
        {
            //首先，若该Action是被Projectile触发的，则对其触发条件进行检测
            if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProEliPro ||
                RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAandO ||
                RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva ||
                RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle)
            {
                IfTriggeredByPro = true;
                //若该该Act发射的Pro触发该act启用 并且 不允许自己生成的发射物的hit行为触发自身，则直接return
                if (!CanBeTriggeredBySelfPro)
                {
                    //判断状态是否满足自己发射物触发的条件
                    if (ProWhichHitTarget)
                    {
                        // Blocks a loop in which a projectile launched by this action triggers
                        // this action again.
                        if (ProWhichHitTarget.RelaPAbLaunchAct == this)
                        {
                            canLaunchAction = false;
                        }
                    }
                }

            }
            else
            {
                IfTriggeredByPro = false;
            }
        }
        if (!TheProPre)
        {
            canLaunchAction = false;
        }

        // Cleared whether or not the launch is allowed, so tracking and failure handling only see
        // projectiles from the coming launch.
        SpawnedPro = null;
        SpawnedProList.Clear();


        return canLaunchAction;
    }

    /// <summary>
    /// Sets TheProPre from the chosen source and then reads its BasicProjectile and LaserRayPro
    /// components to decide the launch type. If the weapon, its fire ability or fire action is
    /// missing, or the fire action has no AbActWeaponLaunchPro, TheProPre keeps whatever value it
    /// already had.
    /// </summary>
    protected virtual void DecideThePro()
    {
        m_theWeaponToGetPro = null;

        AbActWeaponLaunchPro thePro = null;
        switch (ProSourceType)
        {
            case TypeOfProSource.FromCurWeapon://从当前持有武器中获取pro
                if (MyPlayer)
                {
                    m_theWeaponToGetPro = MyPlayer.CurrentWeapon;
                }
                if (m_theWeaponToGetPro && m_theWeaponToGetPro.MyFireAb && m_theWeaponToGetPro.MyFireAb.CurrentFireAct)
                {
                    thePro = m_theWeaponToGetPro.MyFireAb.CurrentFireAct.GetComponent<AbActWeaponLaunchPro>();
                    if (thePro)
                    {
                        TheProPre = thePro.TheProPre;
                    }
                }
                break;
            case TypeOfProSource.FromTheOtherWeapon://从未持有的武器中获取pro
                if (MyPlayer)
                {
                    m_theWeaponToGetPro = MyPlayer.UnuseWeapon;
                }
                if (m_theWeaponToGetPro && m_theWeaponToGetPro.MyFireAb && m_theWeaponToGetPro.MyFireAb.CurrentFireAct)
                {
                    thePro = m_theWeaponToGetPro.MyFireAb.CurrentFireAct.GetComponent<AbActWeaponLaunchPro>();
                    if (thePro)
                    {
                        TheProPre = thePro.TheProPre;
                    }
                }
                break;
            case TypeOfProSource.TheHitPro:
                if (ProWhichHitTarget && ProWhichHitTarget.OwnerType == TypeOfOwner.Weapon)
                {
                    // The hit projectile's own GameObject becomes the prefab to spawn, and its
                    // weapon is passed on for data.
                    TheProPre = ProWhichHitTarget.gameObject;
                    m_theWeaponToGetPro = ProWhichHitTarget.RelativeWeapon;
                }
                break;
            case TypeOfProSource.FromPAbInspector://直接使用cabact中的发射物
                                                  //do nothing
                break;
            default:
                break;
        }

        //再更新发射物的属性及种类
        if (TheProPre)
        {
            m_thePro = TheProPre.GetComponent<Projectile.BasicProjectile>();

            m_theLaserRayPro = TheProPre.GetComponent<Projectile.LaserRayPro>();
            // A prefab with a LaserRayPro component is launched as ray segments and has
            // IsLaserRayPro set; LaunchRayPro returns early unless m_thePro reports that flag.
            if (m_theLaserRayPro)
            {
                LaunchProType = ProTypeOfLaunch.LaserRayPro;
                m_theLaserRayPro.IsLaserRayPro = true;
            }
            else
            {
                LaunchProType = ProTypeOfLaunch.GeneralPro;
            }
        }
    }

    /// <summary>
    /// Chosen in DecideThePro from whether the prefab carries a LaserRayPro.
    /// </summary>
    public enum ProTypeOfLaunch
    {
        GeneralPro,
        LaserRayPro,
    }
    #endregion

    #region Projectile的生成操作
    /// <summary>
    /// The total method to launch projectile, use this in the launch action
    /// </summary>
    protected virtual void LaunchProjectile(Vector3 launchPos, Vector3 towardVec)
    {
        if (!TheProPre)
        {
            return;
        }

        LaunchPos = launchPos;
        LaunchTowardVec = towardVec;

        //再根据pro的种类及状态来启动不同的pro
        switch (LaunchProType)
        {
            // LaunchProType comes from DecideThePro, so it matches the prefab picked during the
            // last CheckSpecificExtraCond.
            case ProTypeOfLaunch.GeneralPro:
                LaunchOneGeneralPro();
                break;
            case ProTypeOfLaunch.LaserRayPro:
                LaunchRayPro(LaunchPos, LaunchTowardVec);
                break;
        }
    }

    /// <summary>
    /// Spawns one projectile from ProPool, places and rotates it, adds it to SpawnedProList,
    /// applies collider radius and sort order, initialises its data, and finally flags it if the
    /// launch position lies inside an obstacle.
    /// </summary>
    protected virtual void LaunchOneGeneralPro()
    {
        SpawnedPro = ProPool.Spawn(TheProPre).GetComponent<BasicProjectile>();

        //1.确定launch位置
        SpawnedPro.transform.position = LaunchPos;

        //2.确定方向
        AssignProToward(LaunchTowardVec);

        SpawnedProList.Add(SpawnedPro);

        if (IfOverrideCollRadius)//2.是否重新改变碰撞体半径
        {
            SpawnedPro.AssignColliderRadius(ProCollRadius);
        }

        //3.确定层级
        switch (ProRenderType)
        {
            case TypeOfProRender.OnGround:
                SpawnedPro.ChangeRenderSortIndex(0);
                break;
            case TypeOfProRender.Fixed:
                SpawnedPro.ChangeRenderSortIndex(FixedSortOrder);
                break;
            case TypeOfProRender.Default:
                //do nothing
                break;
        }

        //4.根据情况再进行进一步数据赋值
        InitProByDiffWork(SpawnedPro);

        //若生成投射物的位置不符合要求，直接报废该投射物
        if (CommonProjectileCheck.CheckProSpawnPosObs(LaunchPos, m_ObsCheckBoxHalfSize, Vector3.forward, LaunchTowardVec, ObsLayer.value))
        {
            // The projectile still stays spawned and listed; it is only flagged through
            // SetAsSpawnInObs.
            SpawnedPro.SetAsSpawnInObs();
        }
    }

    /// <summary>
    /// Spawns a chain of ray segments, each SetRay call starting at the previous segment's end
    /// position and direction. The loop stops when SetRay returns false, when CanBounce is off
    /// after the first ray, or when m_RayBouncedTime reaches MaxBounceTimes. Trace with
    /// MaxBounceTimes 2 and every SetRay true: the counter goes -1, 0, 1 for three rays, then 2
    /// ends the loop.
    /// </summary>
    protected virtual void LaunchRayPro(Vector3 launchPos, Vector3 towardVec)
    {
        if (!TheProPre)
        {
            return;
        }
        if (!m_thePro.IsLaserRayPro)
        {
            return;
        }
        SpawnedPro = null;
        LaunchPos = launchPos;
        LaunchTowardVec = towardVec;

        // Holds this launch's segments so each one can be reached by Index.
        List<LaserRayPro> rayPros = new List<LaserRayPro>();

        //先确定赋值pos，每调用一次bounce ray，相当于bounce了一次
        m_RayBouncedTime = -1;
        bool ifKeepBounce = true;
        int Index = 0;
        m_impactInfor.EndPosition = launchPos;
        m_impactInfor.NextJumpOrient = towardVec;
        // Starting value handed to the first SetRay as the previous impact center.
        m_impactInfor.LastImpactCenter = new Vector3(-1000, -1000, 0);

        while (ifKeepBounce && m_RayBouncedTime < MaxBounceTimes)
        {
            LaserRayPro ray = ProPool.Spawn(TheProPre).GetComponent<LaserRayPro>();
            InitProByDiffWork(ray);
            rayPros.Add(ray);
            SpawnedPro = ray;
            SpawnedProList.Add(ray);


            //自身射线参数赋值
            if (CanThroughTarget)
            {
                // Through and bounce flags are applied only here, on ray segments; ordinary
                // projectiles from LaunchOneGeneralPro do not receive them from this action.
                SpawnedPro.CanThrough = true;
            }
            if (CanBounce)
            {
                SpawnedPro.CanBounce = true;
                SpawnedPro.AssginBounceEffect(MaxBounceTimes);
            }
            ray.SetRaySizeProperty(RayMaxDistance, RayWidth, RayImageWidth, 1f);
            rayPros[Index].RayWidth = RayWidth;

            // SetRay's return value decides whether another segment follows, and its impact info
            // seeds the next segment.
            ifKeepBounce = rayPros[Index].SetRay(m_impactInfor.EndPosition, m_impactInfor.NextJumpOrient, m_impactInfor.LastImpactCenter);
            m_impactInfor = rayPros[Index].CurrentImpactInfor;

            //第一根射线时，需要判定是否在障碍物中发射
            if (Index == 0)
            {
                // Only the first segment is the head ray and only it gets the obstacle check; a
                // hit stops any further segments.
                rayPros[0].AssignAsHeadRay();
                if (CommonProjectileCheck.CheckProSpawnPosObs(launchPos, m_ObsCheckBoxHalfSize, Vector3.forward, LaunchTowardVec, ObsLayer.value))
                {
                    rayPros[0].SetAsSpawnInObs();
                    ifKeepBounce = false;
                }
            }
            else
            {
                //分配其他参数
                rayPros[0].GetMyDerivedBounceRay(rayPros[Index]);
            }

            Index++;

            // Without bounce, only the head ray is spawned.
            if (!CanBounce)
            {
                break;
            }
            m_RayBouncedTime++;
        }
    }

    /// <summary>
    /// Read only in LaunchOneGeneralPro; laser segments are not given a sort order here.
    /// </summary>
    public enum TypeOfProRender
    {
        Default,
        OnGround,
        Fixed,
    }
    /// <summary>
    /// 根据生成该pro实体的方式来确定初始化参数，主要包括武器的pro与其他pro的生成类型的区别
    /// 若是由该武器生成，那么则执行InitProDataBySelfInspector方法，主要体现来使用的是该
    /// 武器数据，但若是来自于其他武器pro生成，则是InitProDataByOwnerData，其他情况也会执行该方法
    /// </summary>
    /// <param name="thePro"></param>
    protected virtual void InitProByDiffWork(BasicProjectile thePro)
    {
        switch (WorkType)
        {
            case TypeOfWork.IndieLaunchPro://单独应用作用类型
                switch (ProSourceType)
                {
                    case TypeOfProSource.FromPAbInspector:
                        // Recomputes the Cur data from ProData for each spawned projectile before
                        // handing this action to it.
                        UpdateProDataBySelfInspector();
                        thePro.InitDataByAbAction(this);
                        break;
                    case TypeOfProSource.FromCurWeapon:
                    case TypeOfProSource.FromTheOtherWeapon:
                    case TypeOfProSource.TheHitPro:
                        // Weapon and hit-projectile sources initialise from m_theWeaponToGetPro,
                        // which DecideThePro set.
                        thePro.InitWProByAbAction(m_theWeaponToGetPro, this);
                        break;
                }
                //若由本通过该ActLaunchPro发射的pro来激活该pAbActLaunchPro作用，则需要特殊调用
                if (IfTriggeredByPro)
                {
                    thePro.InheritOwnerFromTriggeredPro(ProWhichHitTarget);
                }
                break;
            case TypeOfWork.AsProLocExplosionPro:
                thePro.InitDataAsProExplosionPro(ProWhichHitTarget, this);
                break;
            default:
                break;
        }

        // Runs for every work type, after the init calls above.
        AssignProIgnoredAva(thePro);
    }
    /// <summary>
    /// Rotates around z only: the unsigned angle between the projectile's right axis and the target
    /// direction is added or subtracted by the sign of their cross product's z. Example: right
    /// (1,0,0) and target (0,1,0) give 90 degrees with z +1, so the z angle grows by 90 and right
    /// then points along the target.
    /// </summary>
    protected virtual void AssignProToward(Vector3 towardVec)
    {
        float deltaAngle = Vector3.Angle(SpawnedPro.transform.right, towardVec);
        if (Vector3.Cross(SpawnedPro.transform.right, towardVec).z > 0)
        {
            //z轴朝外
            SpawnedPro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, SpawnedPro.transform.eulerAngles.z + deltaAngle));
        }
        else
        {
            SpawnedPro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, SpawnedPro.transform.eulerAngles.z - deltaAngle));
        }
    }
    /// <summary>
    /// Acts on SpawnedPro only, the last projectile spawned.
    /// </summary>
    public virtual void ReAssignProPosAndVec(Vector3 launchPos, Vector3 towardVec)
    {
        SpawnedPro.transform.position = launchPos;
        AssignProToward(towardVec);
    }

    public virtual void AssignProIgnoredAva(BasicProjectile pro)
    {
        pro.IgnoredAva = m_IgnoredAva;
    }
    #endregion

    /// <summary>
    /// ByTriggerProjectile is chosen only for a local trigger by a projectile.
    /// </summary>
    public enum TypeOfCalcuProp
    {
        ByAvaOwnerProp,
        ByTriggerProjectile,
    }

    /// <summary>
    /// Resolved in DecideThePro; FromPAbInspector keeps the prefab already set on this action.
    /// </summary>
    public enum TypeOfProSource
    {
        FromPAbInspector,
        FromCurWeapon,
        FromTheOtherWeapon,
        TheHitPro,
    }

    public enum TypeOfWork
    {
        IndieLaunchPro,
        AsProLocExplosionPro,
    }

    /// <summary>
    /// Keeps the returned sound object so FailureAction can stop it later.
    /// </summary>
    protected virtual void SpawnLaunchProSE(Vector3 pos)
    {
        if (LaunchProSoundEffectPre)
        {
            m_SpawnedSE = AudioManager.PlaySoundEffectWithOverride(LaunchProSoundEffectPre, pos);
        }
    }

    protected virtual void DoCamShake()
    {
        if (ShakeCamWhenSpawn)
        {
            if (ShakeDecay != 0.6f)
            {
                MainLevelScene.Instance.MainCamControl.DoCameraShake(Vector3.one, ShakeSpeed, ShakeRange, ShakeTime, ShakeDecay, this.transform.position);
            }
            else
            {
                MainLevelScene.Instance.MainCamControl.DoCameraShake(Vector3.one, ShakeSpeed, ShakeRange, ShakeTime, this.transform.position);
            }
        }
    }

    /// <summary>
    /// Called after a launch; the radar needs SpawnedPro set because it is placed at that
    /// projectile's position.
    /// </summary>
    protected virtual void AfterAllProLaunched()
    {
        //播放音效
        SpawnLaunchProSE(LaunchPos);
        //CamShake
        DoCamShake();

        //若启用跟踪，则生成搜寻目标的探测器
        if (IfAutoTrack)
        {
            SpawnRadarToSearchTrackObj();
        }
    }
    #endregion

    #region 跟踪效果

    /// <summary>
    /// 生成探测搜寻目标的Radar
    /// </summary>
    protected void SpawnRadarToSearchTrackObj()
    {
        if (!TrackRadarPre)
        {
            return;
        }
        RadarDetecter radarPre = TrackRadarPre.GetComponent<RadarDetecter>();
        if (!radarPre)
        {
            return;
        }

        // The radar comes from GPComponentPool; ClearMyEvent runs before the two handlers are
        // attached, then the radar is placed at the last spawned projectile and searches
        // SearchLayerM within SearchRadius.
        SpawnedTrackRadar = GPComponentPool.Spawn(TrackRadarPre).GetComponent<RadarDetecter>();
        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += RecieveSearchedTrackAva;
        SpawnedTrackRadar.OnSearchEndExtraEvent += DespawnMyRadar;
        //更新radar的位置
        SpawnedTrackRadar.transform.position = SpawnedPro.transform.position;
        //更新自身属性
        SpawnedTrackRadar.AssignSearchData(SearchLayerM, SearchRadius, 1);

        SpawnedTrackRadar.StartSearchingTarget();
    }

    /// <summary>
    /// 把radar搜寻到的track赋给pro
    /// </summary>
    protected void RecieveSearchedTrackAva(List<GameObject> targetList, List<float> disList)
    {
        // An empty result leaves every projectile untracked.
        if (targetList.Count == 0)
        {
            return;
        }

        // Only the first target in the list is used, and projectiles that already have a track
        // object keep it.
        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            if (!SpawnedProList[i].CurTrackObj)
            {
                SpawnedProList[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack);
            }
        }
    }

    /// <summary>
    /// Subscribed as the radar's search-end handler; it stops the search and despawns the radar.
    /// </summary>
    protected void DespawnMyRadar(RadarDetecter radarToDespawn)
    {
        radarToDespawn.StopSearchingTarget();
        radarToDespawn.DespawnSelf();
    }
    #endregion


    #region act行为失效时
    /// <summary>
    /// 若这个动作实现失效时，则回收已经生成的Pro，还要应用于子类把该函数重写，因为以下的情况：
    /// 例如发射东西时需要一定的动画进行协调，若在发射动画结束前松开了开火键，
    /// 则开始的发射失效，若该发射是持续性的发射，则生成的子弹会在会在松开开火键时失效，但是
    /// 一般的发射不会生成子弹并存对应的列表，但是通常来说失效的持续性伤害生效的时间不会很长，
    /// 因此，我基本也是基于此因素而采用一次发射成功到结束为一个Pro的回收周期的方式
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();
        // SpawnedPro is ended only if ProPool still reports it spawned; the list entries are then
        // ended without that check and the list is emptied.
        if (RecycleProAfterFail)
        {
            if (SpawnedPro && ProPool.IsSpawned(SpawnedPro.transform))
            {
                SpawnedPro.EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
            SpawnedPro = null;

            //直接回收列表中的所有pro
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                SpawnedProList[i].EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
            SpawnedProList.Clear();
        }

        //回收伴随的发射音效
        if (m_RecycleProSundEffectWhenFail && m_SpawnedSE != null)
        {
            m_SpawnedSE.StopAndDespawnSFX();
        }
    }

    /// <summary>
    /// Recycles projectiles the same way as FailureAction but leaves the launch sound playing.
    /// </summary>
    public override void SuspendAction()
    {
        base.SuspendAction();
        if (RecycleProAfterFail)
        {
            if (SpawnedPro && ProPool.IsSpawned(SpawnedPro.transform))
            {
                SpawnedPro.EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
            SpawnedPro = null;

            //直接回收列表中的所有pro
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                SpawnedProList[i].EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
            SpawnedProList.Clear();
        }
    }
    #endregion
}
