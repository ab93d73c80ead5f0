/*
 * Spawns pooled projectiles for an automata-driven ability action, either as ordinary projectiles
 * or as chains of laser ray segments. CheckSpecificExtraCond picks the prefab (from the inspector
 * or borrowed from the player's current weapon fire action), sets LaunchProType by whether the
 * prefab carries a LaserRayPro, and rejects target-based launches when there is no target.
 * ExecuteAction resolves the launch point and base direction, applies the random offsets, then
 * spawns one projectile or a scatter fan through LaunchThePro, and every spawned object is
 * collected in SpawnedProList. AfterAllProLaunched adds tracking radar, effect, sound and camera
 * shake, and may leave the action Running so that Update keeps checking obstruction and toggling
 * collision on that list. Failure or suspension can force every listed projectile to end.
 */
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

/// <summary>
/// 无人机主动发射pro的行为
/// </summary>
public class AbActAmLaunchPro : BasicAbAction
{
    /// <summary>
    /// ByInspector always uses TheProPre; ByPlayerCurrentWeapon borrows the weapon fire action's
    /// prefab only when that action is an AbActWeaponLaunchPro which neither follows the weapon nor
    /// toggles its judgement, and falls back to TheProPre otherwise.
    /// </summary>
    public enum WayToDecideProPre
    {
        ByInspector,
        ByPlayerCurrentWeapon
    }

    [Header("无人机 主动发射发射物")]
    [Tooltip("Pro Pre")]
    public GameObject TheProPre;
    [Tooltip("决定发射物的方式")]
    public WayToDecideProPre DecideProPreWay;
    /// <summary>
    /// Prefab actually spawned; it is rewritten by each condition check, which is why it is hidden
    /// from the inspector.
    /// </summary>
    [HideInInspector]  public GameObject CurProPre;

    /// <summary>
    /// Set only on the ByPlayerCurrentWeapon path and not cleared between checks;
    /// IfHasGetProFromWeapon, reset at every check, decides whether it is used to initialise
    /// projectiles.
    /// </summary>
    protected Weapon.BasicWeapon TheWeaponToGetPro = null;
    protected AbActWeaponLaunchPro TargetWeaponLaunchProAct;  //对象自身层级并不确保一定能有武器的act层级
    /// <summary>
    /// True only when CurProPre came from the weapon action, in which case projectiles are
    /// initialised with InitWProDataByAutomata instead of InitDataByAutomata.
    /// </summary>
    protected bool IfHasGetProFromWeapon = false;

    /// <summary>
    /// SinglePro launches one projectile along ProOriToward; Scatter launches ScatterProNum
    /// projectiles spread over ScatterAngle and skips accuracy and direction offsets.
    /// </summary>
    public enum StyleOfProSpread { SinglePro, Scatter }
    [Tooltip("发射物散布类型")]
    public StyleOfProSpread ProSpreadStyle = 0;

    //行为扩展出作为发射pro的行为类型
    public enum ProTypeOfLaunch
    {
        GeneralPro,
        LaserRayPro
    }
    /// <summary>
    /// Derived in CheckSpecificExtraCond from whether CurProPre has a LaserRayPro component, and
    /// selects the spawning path in LaunchThePro.
    /// </summary>
    [HideInInspector]
    public ProTypeOfLaunch LaunchProType = 0;

    //发射点位方式
    public enum TypeOfLaunchPos
    {
        /// <summary>
        /// ByRelativeTrans spawns at AssignedLaunchPos, AtAmTargetObjPos at the automata's current
        /// target (the condition fails without one), AtPlayerPos at the related player.
        /// </summary>
        ByRelativeTrans,
        AtAmTargetObjPos,
        AtPlayerPos
    }
    [Tooltip("决定发射点位的方式")]
    public TypeOfLaunchPos LaunchPosType = 0;  //注意，若是 is by ByRelativeTrans，尽可能使该点位抛弃碰撞体,以防炸到自己
    //发射点位中只有AssignedPos是需要指定的
    [Tooltip("关联的发射点位（若有）")]
    public Transform AssignedLaunchPos;  //当target.pos为ByRelativeGO时使用的GO点位对象
    /// <summary>
    /// InitAbActionProperty forces this on when projectiles follow the launch point or toggle their
    /// judgement, so they are ended together with the action.
    /// </summary>
    [Tooltip("被中断行为时回收发射物")]
    public bool RecycleProWhenFailAction = false;   // 若行为被中断，是否令发射物直接回收（适用于发射pro持续一段时间，但一个action只会生成一次pro的情况）
    /// <summary>
    /// Resolved at every execution; AfterAllProLaunched also plays the launch sound at its
    /// position.
    /// </summary>
    protected Transform LaunchPos;
    /// <summary>
    /// Launch point flattened to z = 0, plus the optional random ring offset.
    /// </summary>
    protected Vector3 ProOriSpawnPos;

    //发射物散布类型初始发射方向类型
    public enum TypeOfLaunchVec
    {
        /// <summary>
        /// DefaultByOwnerAimVec takes the automata's aim; ByAssignedTransToward falls back to that
        /// aim when AssignedLaunchPos is missing; ByPlayerAimVec and TowardPlayerCursor leave the
        /// previous direction untouched when there is no player.
        /// </summary>
        DefaultByOwnerAimVec = 0,
        ByCharacterToward,
        ByAssignedVec,
        ByCharacterNegToward,
        ByAssignedTransToward,
        TowardPlayerCursor,
        ByPlayerAimVec
    }
    [Tooltip("发射物的初始朝向方式")]
    public TypeOfLaunchVec LaunchVecType = 0;
    [Tooltip("指定的初始朝向")]
    public Vector3 AssignedOriVec;
    /// <summary>
    /// Also used by FireShake as the shake direction unless the shake direction is randomised.
    /// </summary>
    protected Vector3 ProOriToward;  //发射物pro散射的垂直方向，后面计算散射发射方向会为基础

    [Tooltip("是否要随Am面向翻转自身x轴")]
    public bool IfFlipProByAmToward;

    /// <summary>
    /// Last projectile spawned; for lasers this ends as the last ray segment, and the tracking
    /// radar is placed at its position.
    /// </summary>
    [HideInInspector] public Projectile.BasicProjectile SpawnedPro;  //激光射线也会包含在此类型pro中
    /// <summary>
    /// Cleared at the start of every execution and filled with every spawned projectile, including
    /// every laser segment; the Update checks, collision toggling, tracking and EndThePro all work
    /// on it.
    /// </summary>
    [HideInInspector] public List<Projectile.BasicProjectile> SpawnedProList;  //记录 散射 时 生成的的多个pro

    //pro的层级
    [Tooltip("发射物初始渲染层级")]
    public BasicAvatar.TypeOfEffectRenderSort OriginRenderSort;
    /// <summary>
    /// AtTop gives 500, AtBottom 0, CoverOwner the owner sprite order + 5, BeCovered order − 5;
    /// with an owner sorting order of 20 that is 25 or 15.
    /// </summary>
    protected int oriRenderSort;

    //若为laserRayPro,初始化时预先提取出来的 获取必要数据
    protected Projectile.LaserRayPro m_LaserRayPreSc;
    [Foldout("激光发射物相关", true)]
    [Tooltip("射线最大长度")]
    public float RayMaxDistance = 50.0f;
    [Tooltip("射线判定宽度(指一半)")]
    public float RayWidth = 0.25f;
    [Tooltip("激光表现图片宽度")]
    public float RayImageWidth = 0.5f;
    [Foldout("激光发射物相关", false)]
    [HideInInspector]  public int m_RayBouncedTime;  //激光目前已经弹跳次数
    /// <summary>
    /// Carries one segment's end position, next direction and impact centre into the SetRay call of
    /// the next segment.
    /// </summary>
    protected Projectile.LaserRayPro.ImpactInfor m_impactInfor;

    //pro 基础特性 
    [Foldout("发射物基础特性设定", true)]
    [Tooltip("可否穿透")]
    public bool CanThroughTarget = false;
    [Tooltip("可否弹跳(laserRay型若要弹跳，需要此处开启)")]
    public bool CanBounce = false;
    [Foldout("发射物基础特性设定", false)]
    [Tooltip("重新指定最大可弹跳次数")]
    public int MaxBounceTimes = 1;  //公共设置

    //pro散布相关
    [Foldout("pro散布相关", true)]
    [Tooltip("是否存在发射精准度(若是散射型则不起作用)")]
    public bool IfDoAccuracyCheck = false;
    [Tooltip("发射物起点是否做随机偏移")]
    public bool IfRandomOffsetStartP;  
    [Tooltip("发射物起点偏移内径")]
    public float ProStartPOffsetInnerRadius = 0.0f;
    [Tooltip("发射物起点偏移外径")]
    public float ProStartPOffsetOutRadius = 1.5f; //内外径应由pro个性数据指定，由Action公共指定，当指定驻留式pro发射行为，和散射式发射pro行为时使用
    [Tooltip("发射物初始朝向是否做随机偏移")]
    public bool IfRandomOffsetOriToward = false;
    /// <summary>
    /// The applied rotation is a random angle in [0, range] with a random sign, so 30 allows ±30
    /// degrees.
    /// </summary>
    [Tooltip("发射物初始朝向偏移角度范围")]
    [Range(0.0f,360.0f)]
    public float OriTowardOffsetAngleRange = 30.0f;

    /// <summary>
    /// 散射相关
    /// </summary>
    [Header("散射相关")]
    [Tooltip("散射一次攻击发射物数量")]
    public int ScatterProNum = 2;
    /// <summary>
    /// Raised to 2 when smaller by InitAbActionProperty.
    /// </summary>
    [Tooltip("散射角度（总的散射范围角度）")]
    public float ScatterAngle = 35.0f;
    [Tooltip("散射方向随机程度")]
    [Range(0.0f,1.0f)]
    public float ScatterAngleRandomIntensity = 0.5f;
    /// <summary>
    /// Rebuilt on each scatter launch with exactly ScatterProNum directions, one per slot, in slot
    /// order.
    /// </summary>
    protected List<Vector3> DecidedScatterVecList = new List<Vector3>();  //按照顺序存放，散射计算后 所有生成的pro应该的 发射方向
    [Foldout("pro散布相关", false)]
    [HideInInspector] public float ProSpdReduceParam;  //只针对此散射pro的速度衰退参数
    protected Vector3 tempProSpreadToward;


    /// <summary>
    /// pro跟随发射点位运动相关设置
    /// </summary>
    [Foldout("发射物跟随Am相关", true)]
    [Tooltip("pro是否跟随发射点位")]
    public bool IfProFollowLaunchPos = false;
    [Tooltip("pro是否同步发射点位的朝向")]
    public bool IfProSyncTowardWithLaunchP = false;
    [Tooltip("若pro跟随发射点，是否保持检测发射点被障碍物遮挡")]
    public bool IfKeepCheckLaunchPosInObs = false;
    /// <summary>
    /// Mask containing only layer index 11; every obstruction box check in this class uses it.
    /// </summary>
    protected LayerMask ObsLayer = (1 << 11);
    protected Vector3 m_ObsCheckBoxHalfSize = new Vector3(0.1f, 0.1f, 1.0f);//检测pro 下方障碍布局的长方形判定的半长宽高
    [Foldout("发射物跟随Am相关", false)]
    [HideInInspector] public bool m_JudgeOpenFlag = true;  //当前的开关攻击判定的开关阶段（开始时默认开判定）

    [Tooltip("发射物是否要与Owner同步渲染层级")]
    public bool IfProSyncRenderWithOwner = false;
    [Tooltip("发射物与Owner同步渲染层级 方式")]
    public EffectAnimObj.TypeOfSyncWithObjSort SyncWithObjSortType;

    //开关攻击判定设置
    [Header("间歇开关攻击判定")]
    [Tooltip("act生效期间是否间歇开关pro攻击判定")]
    public bool IfBreakToggleProAtkDuringWork = false;
    [Tooltip("pro判定开启时间")]
    public float ProJudgeOpenTime = 0.25f;
    [Tooltip("pro判定关闭时间")]
    public float ProJudgeCloseTime = 0.25f;
    /// <summary>
    /// Time spent in the current open or closed phase; reset to zero at each switch.
    /// </summary>
    protected float BreakTogglePassedTime = 0.0f;

    //发射物跟踪效果相关
    [Foldout("发射物跟踪效果", true)]
    [Tooltip("是否自动选择目标跟踪")]
    public bool IfAutoTrack = false;
    [Tooltip("选择跟踪目标的radar")]
    public GameObject TrackRadarPre;  //除此之外都抄radarSys
    /// <summary>
    /// Pooled radar whose events feed RecieveSearchedTrackAva and DespawnMyRadar.
    /// </summary>
    protected RadarDetecter SpawnedTrackRadar;
    [Tooltip("搜寻层级")]
    public LayerMask SearchLayerM;
    [Tooltip("跟踪的转向速度(角度)")]
    public float TrackRotSpd = 120.0f;
    [Tooltip("搜寻半径")]
    public float SearchRadius = 10.0f;
    [Tooltip("发射物启用跟踪的延迟时间")]
    [Foldout("发射物跟踪效果", false)]
    public float DelayTimeForTrack = 0.1f;


    //发射特效/音效相关
    [Foldout("发射特效/音效相关", true)]
    [Tooltip("发射特效")]
    public GameObject LaunchEffectPre;  //在武器卡片时可由武器自身的变量决定特效prefab，不由此处指定
    protected EffectAnimObj LaunchEffectObj;
    [Tooltip("特效点位(右方向为正方向)")]
    public Transform EffectSpawnTrans;
    [Tooltip("特效是否跟随点位")]
    public bool IfEffectFollowSpawnPos = false;
    [Tooltip("发射音效")]
    [Foldout("发射特效/音效相关", false)]
    public GameObject LaunchSFXPre;

    //相机震动
    [Foldout("屏幕震动相关", true)]
    [Tooltip("是否随机震动方向（默认方向为武器朝向）")]
    public bool IfRandomShakeToward;
    [Tooltip("震动速度")]
    public float ShakeSpeed;         //震动速度
    [Tooltip("震动距离")]
    public float ShakeDistance;      //震动距离
    [Tooltip("震动次数")]
    [Foldout("屏幕震动相关", false)]
    public int ShakeNumber;          //震动次数
    /// <summary>
    /// Fetched in InitAbActionProperty, so FireShake needs initialisation to have run first.
    /// </summary>
    protected CameraController m_camCtrl;

    //与技能强度相关
    [Foldout("与player技能强度加成相关", true)]
    [Tooltip("是否按照player技能强度提升伤害")]
    public bool IfUpDmgByPlayerAAbPower = false;
    [Tooltip("每一点技能强度提升的伤害比率")]
    [Foldout("与player技能强度加成相关", false)]
    public float DmgUpRateByOneAAbPoint = 0.001f;

    /// <summary>
    /// Clamps inspector values to usable minimums: at least one bounce, at least two scatter
    /// projectiles and at least 0.05 s per toggle phase.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        m_camCtrl = MainLevelScene.Instance.MainCamControl;

        if (MaxBounceTimes < 1)
        {
            MaxBounceTimes = 1;
        }
        if (ScatterProNum < 2)
        {
            ScatterProNum = 2;
        }
        if (ProJudgeOpenTime < 0.05f)
        {
            ProJudgeOpenTime = 0.05f;
        }
        if (ProJudgeCloseTime < 0.05f)
        {
            ProJudgeCloseTime = 0.05f;
        }

        // Projectiles that follow the launch point or toggle their collision outlive a single
        // frame, so they are ended when the action fails or is suspended.
        if (IfProFollowLaunchPos || IfBreakToggleProAtkDuringWork)
        {
            RecycleProWhenFailAction = true;  //若非瞬发，则让act失效时回收发射物
        }
    }

    /// <summary>
    /// Passes only when an automata exists and a prefab has been chosen; with ByPlayerCurrentWeapon
    /// and no weapon or fire action, CurProPre is not reassigned here.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        bool CondState = false;

        IfHasGetProFromWeapon = false;
        if (MyAutomata)
        {
            switch (DecideProPreWay)  //决定chosedpro的方式
            {
                case WayToDecideProPre.ByInspector:
                    CurProPre = TheProPre;
                    break;
                case WayToDecideProPre.ByPlayerCurrentWeapon:  //决定从当前武器获取pro的方式
                    if (MyAutomata.RelativePlayer.CurrentWeapon && MyAutomata.RelativePlayer.CurrentWeapon.MyFireAb.CurrentFireAct)  //有武器且有武器开火性为
                    {
                        TheWeaponToGetPro = MyAutomata.RelativePlayer.CurrentWeapon;
                        TargetWeaponLaunchProAct = MyAutomata.RelativePlayer.CurrentWeapon.MyFireAb.CurrentFireAct as AbActWeaponLaunchPro;
                        if (TargetWeaponLaunchProAct)  //开火性为是发射pro型
                        {
                            // Weapon actions whose projectiles follow the weapon or toggle their
                            // judgement are not borrowed from; this action's own TheProPre is used
                            // instead.
                            if (TargetWeaponLaunchProAct.IfProFollowWeapon || TargetWeaponLaunchProAct.IfBreakToggleProAtkDuringWork)
                            {
                                CurProPre = TheProPre;  //若武器pro的开火模式是跟随武器，则使用此处的pro发射
                            }
                            else
                            {
                                IfHasGetProFromWeapon = true;
                                CurProPre = TargetWeaponLaunchProAct.TheProPre;
                            }
                        }
                        else
                        {
                            CurProPre = TheProPre;
                        }
                    }
                    break;
            }

            if (CurProPre)
            {
                CondState = true;
            }
        }

        if (CondState)
        {
            // The prefab component decides which launch path ExecuteAction will take.
            m_LaserRayPreSc = CurProPre.GetComponent<Projectile.LaserRayPro>();
            if (m_LaserRayPreSc)
            {
                LaunchProType = ProTypeOfLaunch.LaserRayPro;
            }
            else
            {
                LaunchProType = ProTypeOfLaunch.GeneralPro;
            }

            // A target-positioned launch needs a current target, since ExecuteAction reads its
            // transform without a null check.
            if (LaunchPosType == TypeOfLaunchPos.AtAmTargetObjPos && MyAutomata.CurrentTarget == null)
            {
                CondState = false;
            }
        }

        return CondState;
    }

    /// <summary>
    /// Computes the spawn point and base direction first, then spawns; accuracy checks, scatter
    /// spread and the shake all rely on these values.
    /// </summary>
    protected override void ExecuteAction()
    {
        switch (LaunchPosType)
        {
            case TypeOfLaunchPos.ByRelativeTrans:
                LaunchPos = AssignedLaunchPos;
                break;
            case TypeOfLaunchPos.AtAmTargetObjPos:
                LaunchPos = MyAutomata.CurrentTarget.transform;
                break;
            case TypeOfLaunchPos.AtPlayerPos:
                LaunchPos = MyAutomata.RelativePlayer.transform;
                break;
        }
        // The z component is dropped so spawning stays on the 2D plane.
        ProOriSpawnPos = new Vector3(LaunchPos.position.x, LaunchPos.position.y, 0.0f);

        //提前计算好 发射物生成的初始位置起点，初始朝向
        if (IfRandomOffsetStartP)  //随机 散布 发射位置
        {
            //用随机方向向量与随机偏移距离计算偏移位置
            Vector3 FirePosOffsetVec = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward) * Vector3.right;  //射线起点偏移的单位化方向向量
            float FirePosOffsetDis = ProStartPOffsetInnerRadius + Random.Range(0.0f, Mathf.Abs(ProStartPOffsetOutRadius - ProStartPOffsetInnerRadius)); //射线起点偏移距离
            ProOriSpawnPos += new Vector3(FirePosOffsetVec.x * FirePosOffsetDis, FirePosOffsetVec.y * FirePosOffsetDis, 0); //根据偏移的随机方向与随机距离做偏移
        }


        // Cases not matched, or character facings other than left and right, leave ProOriToward at
        // its value from the previous execution.
        switch (LaunchVecType)   //计算pro的初始生成方向
        {
            case TypeOfLaunchVec.ByAssignedVec:
                ProOriToward = AssignedOriVec;
                break;
            case TypeOfLaunchVec.DefaultByOwnerAimVec:
                ProOriToward = MyAutomata.CurAimVec;
                break;
            case TypeOfLaunchVec.ByCharacterToward:
                switch (MyAutomata.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        ProOriToward = Vector3.right;
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        ProOriToward = Vector3.left;
                        break;
                }
                break;
            case TypeOfLaunchVec.ByCharacterNegToward://相反角色朝向
                switch (MyAutomata.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        ProOriToward = Vector3.left;
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        ProOriToward = Vector3.right;
                        break;
                }
                break;
            case TypeOfLaunchVec.ByAssignedTransToward:
                if (AssignedLaunchPos)
                {
                    ProOriToward = AssignedLaunchPos.right;
                }
                else
                {
                    ProOriToward = MyAutomata.CurAimVec;
                }
                break;
            case TypeOfLaunchVec.ByPlayerAimVec:
                if (MyAutomata.RelativePlayer)
                {
                    ProOriToward = MyAutomata.RelativePlayer.WeaponAimDir;
                }
                break;
            case TypeOfLaunchVec.TowardPlayerCursor:  //朝向位置时不存在偏离精准度
                if (MyAutomata.RelativePlayer)
                {
                    // The direction runs from the automata's own position, not from the launch
                    // point, to the cursor.
                    ProOriToward = (MyAutomata.RelativePlayer.MyCursorWorldPos - MyAutomata.transform.position).normalized;
                }
                break;

        }

        // Direction noise applies only to a single projectile; scatter has its own randomness.
        if (IfRandomOffsetOriToward == true && ProSpreadStyle == StyleOfProSpread.SinglePro)
        {
            float OriRanOffsetAngle = Random.Range(0, OriTowardOffsetAngleRange);
            // The integer Random.Range(-1, 1) returns −1 or 0, so the sign is −1 or +1 with equal
            // odds.
            int RanSymbol = Random.Range(-1, 1) < 0 ? -1 : 1;
            ProOriToward = Quaternion.AngleAxis(OriRanOffsetAngle * RanSymbol, Vector3.forward) * ProOriToward;
        }


        //发射物的初始位置起点，初始朝向 均已获取好
        SpawnedProList.Clear();

        switch (ProSpreadStyle)
        {
            case StyleOfProSpread.SinglePro:
                LaunchThePro(ProOriSpawnPos, ProOriToward);
                break;
            case StyleOfProSpread.Scatter:  //散射发射多个pro 的情况
                //计算得出散射数组
                tempProSpreadToward = ProOriToward;
                CalcuScatterSpreadVec(ProOriToward);
                // CalcuScatterSpreadVec adds exactly ScatterProNum entries, so every index here
                // has its own computed direction.
                for(int i = 0; i < ScatterProNum; i++)
                {
                    //保证当前这一次的散射
                    if(i <= DecidedScatterVecList.Count - 1)
                    {
                        tempProSpreadToward = DecidedScatterVecList[i];
                    }
                    LaunchThePro(ProOriSpawnPos, tempProSpreadToward);
                }
                //开始随机减速
                for(int i = 0; i < SpawnedProList.Count; i++)
                {
                    RandomReduceProSpd(SpawnedProList[i]);
                }
                    break;
        }

        // Effects, tracking and the Running state are set only after every projectile exists.
        AfterAllProLaunched();
    }

    /// <summary>
    /// Return values of both launch helpers are discarded; results are read through SpawnedPro and
    /// SpawnedProList.
    /// </summary>
    protected void LaunchThePro(Vector3 launchPos, Vector3 toward)  //发射pro的方法
    {
        switch (LaunchProType)
        {
            case ProTypeOfLaunch.GeneralPro:
                LaunchOneGeneralPro(launchPos, toward);
                break;
            case ProTypeOfLaunch.LaserRayPro:
                LaunchLaserRayPro(launchPos, toward);
                break;
        }

    }

    /// <summary>
    /// Data is initialised before the power-based damage change and the direction, so the rate
    /// applies to freshly initialised values; the obstruction check comes last and may mark the
    /// projectile as spawned inside an obstacle.
    /// </summary>
    protected Projectile.BasicProjectile LaunchOneGeneralPro(Vector3 launchPos, Vector3 toward)
    {
        SpawnedPro = null;
        Transform ProClone = ProPool.Spawn(CurProPre);
        ProClone.transform.position = launchPos;

        SpawnedPro = ProClone.GetComponent<Projectile.BasicProjectile>();
        if (IfHasGetProFromWeapon && TheWeaponToGetPro)
        {
            SpawnedPro.InitWProDataByAutomata(TheWeaponToGetPro, MyAutomata, this);
        }
        else
        {
            SpawnedPro.InitDataByAutomata(MyAutomata, this);
        }

        CheckEffectByPlayerAAbPower(SpawnedPro);    //按照player当前技能强度确定的pro属性变化在这里

        SpawnedPro.SetTowardVec(toward);
        // Accuracy deviation applies only to single launches; scatter directions are already
        // spread.
        if (IfDoAccuracyCheck && ProSpreadStyle == StyleOfProSpread.SinglePro)
        {
            MyAutomata.GeneralAccuracyCheck(SpawnedPro, toward);
        }

        SpawnedProList.Add(SpawnedPro);


        if (CanThroughTarget)
        {
            SpawnedPro.CanThrough = true;
        }

        if (CanBounce)
        {
            SpawnedPro.CanBounce = true;
            SpawnedPro.AssginBounceEffect(MaxBounceTimes);
        }

        if (IfAutoTrack)
        {
            SpawnedPro.CanTrack = true;
        }

        if (IfFlipProByAmToward) //需要随角色方向翻转自身pro
        {
            switch (MyAutomata.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    SpawnedPro.FlipProByYAxis(1);//视觉默认为右为正方式
                    break;
                case BasicAvatar.CharacterToward.Left:
                    SpawnedPro.FlipProByYAxis(-1);
                    break;
            }
        }

        // Following and direction sync always use AssignedLaunchPos, whatever LaunchPosType chose.
        if (IfProFollowLaunchPos)
        {
            SpawnedPro.StartFollowTargetTrans(AssignedLaunchPos);
        }

        if (IfProSyncTowardWithLaunchP)
        {
            SpawnedPro.StartSyncTowardWithATrans(AssignedLaunchPos);
        }

        switch (OriginRenderSort)
        {
            case BasicAvatar.TypeOfEffectRenderSort.AtTop:
                oriRenderSort = 500;
                break;
            case BasicAvatar.TypeOfEffectRenderSort.AtBottom:
                oriRenderSort = 0;
                break;
            case BasicAvatar.TypeOfEffectRenderSort.CoverOwner:
                oriRenderSort = MyAvaOwner.BaseSprite.sortingOrder + 5;
                break;
            case BasicAvatar.TypeOfEffectRenderSort.BeCovered:
                oriRenderSort = MyAvaOwner.BaseSprite.sortingOrder - 5;
                break;
        }
        SpawnedPro.ChangeRenderSortIndex(oriRenderSort);
        if (IfProSyncRenderWithOwner)
        {
            SpawnedPro.SyncRenderSortWithTargetObj(MyAvaOwner, SyncWithObjSortType);
        }

        // The box is oriented by the related weapon's rotation when there is one, otherwise
        // unrotated.
        if (CommonProjectileCheck.CheckProSpawnPosObs(launchPos, m_ObsCheckBoxHalfSize, Vector3.forward, (RelativeWeapon) ? RelativeWeapon.transform.rotation : Quaternion.identity, ObsLayer))
        {
            SpawnedPro.SetAsSpawnInObs();  
        }

        return SpawnedPro;
    }

    /// <summary>
    /// Builds a chain of ray segments. With CanBounce true and MaxBounceTimes 1, the counter goes
    /// −1 → 0 after the head and 0 → 1 after one bounce, so two segments are made. The loop stops
    /// earlier when SetRay reports no further bounce or the head starts inside an obstacle, and
    /// CanBounce false yields the head only.
    /// </summary>
    protected List<Projectile.LaserRayPro> LaunchLaserRayPro(Vector3 rayStartPos, Vector3 towardVec)
    {
        List<Projectile.LaserRayPro> LaserRayPros = new List<Projectile.LaserRayPro>();
        m_RayBouncedTime = -1;  //从起点射线算进去的全部反射次数统计

        bool CanBounceDown = true;
        int CurBounceIndex = 0;  //按层级深度判断当前处理的射线

        m_impactInfor.EndPosition = rayStartPos;
        m_impactInfor.NextJumpOrient = towardVec;
        m_impactInfor.LastImpactCenter = new Vector3(-1000, -1000, 0.0f);

        while (CanBounceDown && m_RayBouncedTime < MaxBounceTimes)
        {
            Transform ProClone = ProPool.Spawn(CurProPre);
            Projectile.LaserRayPro clonePro = ProClone.GetComponent<Projectile.LaserRayPro>();
            SpawnedPro = clonePro;
            if (IfHasGetProFromWeapon && TheWeaponToGetPro)
            {
                clonePro.InitWProDataByAutomata(TheWeaponToGetPro, MyAutomata, this);
            }
            else
            {
                clonePro.InitDataByAutomata(MyAutomata, this);
            }

            CheckEffectByPlayerAAbPower(SpawnedPro);    //按照player当前技能强度确定的pro属性变化在这里

            LaserRayPros.Add(clonePro);
            SpawnedProList.Add(clonePro);

            if (CanThroughTarget)
            {
                SpawnedPro.CanThrough = true;
            }

            if (CanBounce)
            {
                SpawnedPro.CanBounce = true;
                SpawnedPro.AssginBounceEffect(MaxBounceTimes);
            }

            if (IfProSyncRenderWithOwner)
            {
                SpawnedPro.SyncRenderSortWithTargetObj(MyAvaOwner, SyncWithObjSortType);
            }

            //具体设置射线长度，射线图片位置和大小
            //需注意：" imapct.EndPosition = rayStartPos; impact.NextJumpOrient = towardVec; impact.LastImpactCenter = new Vector3(-1000, -1000, 0.0f);" 右上的设置是最初始射线需要提前设置的三个值
            clonePro.SetRaySizeProperty(RayMaxDistance,RayWidth,RayImageWidth, 1f);
            // Width is written again directly after the size setup.
            LaserRayPros[CurBounceIndex].RayWidth = RayWidth;


            //得到此条射线的碰撞信息
            CanBounceDown = LaserRayPros[CurBounceIndex].SetRay(m_impactInfor.EndPosition, m_impactInfor.NextJumpOrient, m_impactInfor.LastImpactCenter);
            m_impactInfor = LaserRayPros[CurBounceIndex].CurrentImpactInfor;//射线表现后生成本射线的碰撞信息
            ///============================================================================
            if (CurBounceIndex == 0)//初始层级
            {
                // Only the head ray follows and syncs with the launch point; later segments hang
                // off it.
                LaserRayPros[0].AssignAsHeadRay();//为第一次初始射线
                if (IfProFollowLaunchPos)
                {
                    SpawnedPro.StartFollowTargetTrans(AssignedLaunchPos);
                }

                if (IfProSyncTowardWithLaunchP)
                {
                    SpawnedPro.StartSyncTowardWithATrans(AssignedLaunchPos);
                }

                // Without a weapon the box rotation is built from ProOriToward passed as Euler
                // angles.
                if (RelativeWeapon)
                {
                    if (CommonProjectileCheck.CheckProSpawnPosObs(rayStartPos, m_ObsCheckBoxHalfSize, Vector3.forward, RelativeWeapon.transform.rotation, ObsLayer))
                    {
                        LaserRayPros[0].SetAsSpawnInObs();
                        CanBounceDown = false;  //在被障碍遮挡时，直接不准许后面继续弹跳射线
                    }
                }
                else//若不是武器性pro,或者武器对象为null，则以发射时的朝向做判定检测
                {
                    Quaternion proNewRota = Quaternion.Euler(ProOriToward);
                    if (CommonProjectileCheck.CheckProSpawnPosObs(rayStartPos, m_ObsCheckBoxHalfSize, Vector3.forward, proNewRota, ObsLayer))
                    {
                        LaserRayPros[0].SetAsSpawnInObs();
                        CanBounceDown = false;  //在被障碍遮挡时，直接不准许后面继续弹跳射线
                    }
                }

            }
            else//后续弹跳射线 设置为子对象pro
            {
                // Later segments are registered with the head ray instead of being handled on
                // their own.
                LaserRayPros[0].GetMyDerivedBounceRay(LaserRayPros[CurBounceIndex]);
            }

            CurBounceIndex += 1;  //得到并表现了一个射线，射线层级加一

            // Without bounce, the loop stops after the head before the counter moves.
            if (CanBounce == false)
            {
                break;
            }

            m_RayBouncedTime++;//射线累计弹跳次数增加
        }

        return LaserRayPros;  //射线必要信息已在激光图形创造时传入，此处返回激光的列表
    }

    //根据player的技能强度当前情况 是否提升pro属性
    protected void CheckEffectByPlayerAAbPower(Projectile.BasicProjectile pro)
    {
        if (pro == null || MyPlayer == null)
        {
            return;
        }

        //order上几个if顺序不同都没有关系，因为var是基于基础值衍生
        if (IfUpDmgByPlayerAAbPower)
        {
            pro.UpdateProDmgByRate(Projectile.BasicProjectile.TypeOfProExtraRate.Increase, DmgUpRateByOneAAbPoint * MyPlayer.CurAAbStrength);
        }
    }

    /// <summary>
    /// Splits ScatterAngle into ScatterProNum equal slots starting at −ScatterAngle/2 and places
    /// one direction per slot at half a slot width times a random factor. For 35 degrees and 2
    /// projectiles with intensity 0.5: slot 17.5, maxOffset 0.4, factor 0.6–1.4, so the directions
    /// land between −12.25 and −5.25 and between 5.25 and 12.25 degrees. Even at intensity 1 the
    /// factor 0.2–1.8 keeps each direction inside its own slot.
    /// </summary>
    protected void CalcuScatterSpreadVec(Vector3 baseVec)
    {
        DecidedScatterVecList.Clear();

        Vector3 dirMin = Quaternion.AngleAxis(-ScatterAngle / 2.0f, Vector3.forward) * baseVec;
        float ProSpreadAngle = ScatterAngle / ScatterProNum;  //pro和pro起始射线间的角度偏差

        Vector3 tempSpreadVec = dirMin;
        Vector3 tempOriToward = dirMin;

        float maxOffset = Mathf.Lerp(0.0f, 0.8f, ScatterAngleRandomIntensity);

        for (int i = 0; i < ScatterProNum; i++)
        {
            //只要是遍及性的先按大体区域指定各pro散发出的射线方向，
            tempOriToward = Quaternion.AngleAxis(ProSpreadAngle * i, Vector3.forward) * dirMin;

            //每次随机至少保证每个射线在自己应该的区域内
            float tempAngleToEdge = ProSpreadAngle / 2.0f;
            float randomOffsetRate = Random.Range(1f - maxOffset, 1f + maxOffset);
            tempSpreadVec = Quaternion.AngleAxis(tempAngleToEdge * randomOffsetRate, Vector3.forward) * tempOriToward;

            DecidedScatterVecList.Add(tempSpreadVec);  //后面直接把两个数组填充
        }
    }

    /// <summary>
    /// Each call draws independently: with 50% odds the speed drops by 5–12%.
    /// </summary>
    protected void RandomReduceProSpd(Projectile.BasicProjectile pro)//当前pro可能会被减速
    {
        float rate = Random.Range(0.0f, 1.0f);//是否随机减速
        float proSpdReduceRate = Random.Range(0.05f, 0.12f);
        if (rate < 0.5f)
        {
            pro.UpdateProSpdByRate(Projectile.BasicProjectile.TypeOfProExtraRate.Reduce, proSpdReduceRate);
        }
    }

    /// <summary>
    /// Spawns tracking radar, launch effect and sound and the camera shake; actions that follow the
    /// launch point or toggle their judgement switch to Running so Update keeps working on them.
    /// </summary>
    protected virtual void AfterAllProLaunched()//pro发射完后的收尾设置，debug开启模式提示等
    {
        if (IfAutoTrack)
        {
            SpawnRadarToSearchTrackObj();
        }

        if (LaunchEffectPre && EffectSpawnTrans)
        {
            // The effect is aimed along the spawn transform's right axis, which is treated as
            // forward.
            LaunchEffectObj = SpawnEffectAtSpecPos(LaunchEffectPre,EffectSpawnTrans.position, TypeOfEffectRenderSort.CoverOwner);
            LaunchEffectObj.SetEffectToward(EffectSpawnTrans.right);
            switch (MyAutomata.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    LaunchEffectObj.FlipOnYAxis(1);
                    break;
                case BasicAvatar.CharacterToward.Left:
                    LaunchEffectObj.FlipOnYAxis(2);
                    break;
            }
        }

        if (LaunchSFXPre)
        {
            // Played at the resolved launch point, which ignores any random offset.
            AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, LaunchPos.position);
        }

        FireShake();

        if (IfProFollowLaunchPos)
        {
            AbActionState = StateOfAbAction.Running;
        }
        if (IfBreakToggleProAtkDuringWork)
        {
            // The toggle cycle restarts in the open phase with a fresh timer on every launch.
            m_JudgeOpenFlag = true;
            BreakTogglePassedTime = 0.0f;
            AbActionState = StateOfAbAction.Running;
        }
    }

    /// <summary>
    /// A zero ShakeSpeed disables the shake; otherwise it goes along ProOriToward or a random unit
    /// direction.
    /// </summary>
    protected void FireShake()
    {
        if (ShakeSpeed != 0)   //节省update逻辑
        {
            Vector3 realTowardToShake = ProOriToward;
            if (IfRandomShakeToward)
            {
                realTowardToShake = Random.insideUnitCircle.normalized;
            }
            m_camCtrl.DoCameraShake(realTowardToShake, ShakeSpeed, ShakeDistance, ShakeNumber);
        }
    }

    /// <summary>
    /// Per-frame work runs only while the action is Running, which AfterAllProLaunched sets for
    /// following or toggling launches.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (AbActionState == StateOfAbAction.Running)
        {
            if (IfProFollowLaunchPos && IfKeepCheckLaunchPosInObs)
            {
                CheckFirePosIfInObsDuringProFollow();
            }
            if (IfBreakToggleProAtkDuringWork)
            {
                BreakToggleMyProAtkJudge();
            }
        }
    }

    /// <summary>
    /// Each frame, marks the listed bullets and the head laser ray as blocked while the box at
    /// AssignedLaunchPos overlaps ObsLayer, and clears the mark once it no longer does.
    /// </summary>
    protected void CheckFirePosIfInObsDuringProFollow()
    {
        Projectile.BasicProjectile tempPro;
        if (CommonProjectileCheck.CheckProSpawnPosObs(new Vector3(AssignedLaunchPos.position.x, AssignedLaunchPos.position.y, 0), m_ObsCheckBoxHalfSize, Vector3.forward, (RelativeWeapon) ? RelativeWeapon.transform.rotation : Quaternion.identity, ObsLayer))
        {
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                tempPro = SpawnedProList[i];
                // Only bullets and head rays are marked; later laser segments are left alone.
                if (tempPro.ProjectileType == Projectile.BasicProjectile.TypeOfProjectile.Bullet)//集合内只有可能有一种类型的pro
                {
                    tempPro.SetAsSpawnInObs();
                }
                else if (tempPro.IsLaserRayPro && tempPro.GetComponent<Projectile.LaserRayPro>().IsHeadRay)  //依然最好只操作head射线
                {
                    tempPro.SetAsSpawnInObs();
                }
            }
        }
        else
        {
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                tempPro = SpawnedProList[i];
                if (tempPro.ProjectileType == Projectile.BasicProjectile.TypeOfProjectile.Bullet)
                {
                    tempPro.SetAsNotSpawnInObs();
                }
                else if (tempPro.IsLaserRayPro && tempPro.GetComponent<Projectile.LaserRayPro>().IsHeadRay)
                {
                    tempPro.SetAsNotSpawnInObs();
                }
            }
        }
    }

    /// <summary>
    /// Alternates open and closed phases; with 0.25 s each, collision is on for 0.25 s, off for
    /// 0.25 s, and so on. The timer is reset to zero on a switch, so any time past the threshold in
    /// that frame is dropped.
    /// </summary>
    protected void BreakToggleMyProAtkJudge()
    {
        // With nothing spawned the timer does not advance.
        if (SpawnedProList.Count == 0)
        {
            return;
        }
        BreakTogglePassedTime += Time.deltaTime;
        if (m_JudgeOpenFlag)
        {
            if (BreakTogglePassedTime >= ProJudgeOpenTime)
            {
                BreakTogglePassedTime = 0.0f;
                ToggleSpawnedProAtkJudge(false);
            }
        }
        else
        {
            if (BreakTogglePassedTime >= ProJudgeCloseTime)
            {
                BreakTogglePassedTime = 0.0f;
                ToggleSpawnedProAtkJudge(true);
            }
        }
    }

    /// <summary>
    /// Switches collision on every listed projectile; on reopening, if at least one of them can
    /// judge a trigger, it shakes the camera and hands the whole list to the automata as a hit.
    /// </summary>
    protected virtual void ToggleSpawnedProAtkJudge(bool toggle)
    {
        m_JudgeOpenFlag = toggle;

        int TriggerProNum = 0;//开关性的可能多次开启多次关闭期间是否接触到过目标 碰撞体
        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            SpawnedProList[i].ToggleProCollision(toggle);
            if (SpawnedProList[i].CanJudgeTrigger)
            {
                TriggerProNum += 1;//至少触碰到目标case中
            }
        }
        if (toggle && TriggerProNum >= 1)
        {
            FireShake();
            MyAutomata.TriggerOnAtkPAb(SpawnedProList);  //将自己激发pro触碰到的对象写入自动机，保留命中信息在自动机
        }
    }

    /// <summary>
    /// Stops without a radar prefab or when it lacks a RadarDetecter; events are cleared before
    /// subscribing because the radar comes from a pool and may still hold handlers.
    /// </summary>
    protected void SpawnRadarToSearchTrackObj()
    {
        if (!TrackRadarPre)
        {
            return;
        }
        if (!TrackRadarPre.GetComponent<RadarDetecter>())
        {
            return;
        }
        SpawnedTrackRadar = GPComponentPool.Spawn(TrackRadarPre).GetComponent<RadarDetecter>();

        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += RecieveSearchedTrackAva;
        SpawnedTrackRadar.OnSearchEndExtraEvent += DespawnMyRadar;

        SpawnedTrackRadar.transform.position = SpawnedPro.transform.position;
        SpawnedTrackRadar.AssignSearchData(SearchLayerM,SearchRadius);
        SpawnedTrackRadar.StartSearchingTarget();
    }

    /// <summary>
    /// Gives the first reported target to every listed projectile that is not tracking yet; an
    /// empty report changes nothing.
    /// </summary>
    protected void RecieveSearchedTrackAva(List<GameObject> targetList, List<float> disList)
    {
        if (targetList.Count == 0)
        {
            return;
        }
        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            if (SpawnedProList[i].CurTrackObj == null)
            {
                SpawnedProList[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack);  //开启发射物跟踪目标物体
            }
        }
    }

    /// <summary>
    /// Bound to the radar's search-end event, so each radar stops and returns itself once its
    /// search is over.
    /// </summary>
    protected void DespawnMyRadar(RadarDetecter radarToDespawn)
    {
        radarToDespawn.StopSearchingTarget();
        radarToDespawn.DespawnSelf();
    }


    /// <summary>
    /// Failure ends the spawned projectiles as well, subject to RecycleProWhenFailAction.
    /// </summary>
    public override void FailureAction()//由于最开始fireInterRule的节点占有节点打断为失败性节点，
    {
        base.FailureAction();
        EndThePro();
    }

    /// <summary>
    /// Suspension is handled like failure.
    /// </summary>
    public override void SuspendAction()//由于最开始fireInterRule的节点占有节点打断为失败性节点，
    {
        base.SuspendAction();
        EndThePro();
    }

    /// <summary>
    /// Without RecycleProWhenFailAction this returns at once; otherwise every listed projectile,
    /// laser segments included, is ended as Naturally.
    /// </summary>
    public virtual void EndThePro()//使得之前无法回收的发射物强制回收
    {
        if (!RecycleProWhenFailAction)//适用于瞬发型pro
        {
            return;
        }

        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            SpawnedProList[i].EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);  //导致此行为失败结束的，pro逻辑防止无法自动回收的
        }

    }
}
