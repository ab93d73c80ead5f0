/*
 * Launches projectiles for an enemy ability. It picks a launch point and a starting direction,
 * then spawns either pooled bullets or chains of laser-ray segments, optionally fanned out as a
 * scatter, and sets up each projectile's penetration, bounce, tracking, render order and obstacle
 * state. ExecuteAction relies on CheckSpecificExtraCond having already set LaunchProType from the
 * prefab and confirmed a target where one is needed. SpawnedProList is the shared state:
 * ExecuteAction refills it, and AfterAllProLaunched, Update, the radar callback and EndThePro all
 * work on it. When projectiles follow the launch point or toggle their hit judgement, the action
 * stays Running so that Update keeps driving them, and failure or suspension then ends them.
 */
using Projectile;
using Pixeye.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

//Enemy专用
//发射势力飞行物的元素集合
public class AbActEnemyLaunchPro : BasicAbAction
{
    #region 基础特性参数设定
    [Header("Enemy主动发射发射物")]
    [Tooltip("Pro Pre")]
    public GameObject TheProPre;    //对应发射物子弹物体预制体

    /// <summary>
    /// Not chosen in the Inspector: CheckSpecificExtraCond writes LaunchProType depending on
    /// whether TheProPre carries a LaserRayPro component.
    /// </summary>
    public enum ProTypeOfLaunch
    {
        GeneralPro,
        LaserRayPro,        //激光射线
    }

    [Tooltip("发射物散布类型")]
    public StyleOfProSpread ProSpreadStyle = StyleOfProSpread.SinglePro;
    /// <summary>
    /// Scatter fans ScatterProNum projectiles across ScatterAngle around the base direction.
    /// SinglePro fires one along it, though a laser may still add bounce segments.
    /// </summary>
    public enum StyleOfProSpread
    {
        SinglePro,
        Scatter,            //散射
    }

    [HideInInspector]
    public ProTypeOfLaunch LaunchProType = ProTypeOfLaunch.GeneralPro;

    [Tooltip("决定发射点位的方式")]
    public TypeOfLaunchPos LaunchPosType = TypeOfLaunchPos.ByRelativeTrans;
    public enum TypeOfLaunchPos
    {
        ByRelativeTrans,            //相对目标物体进行一定的偏移（可以是挂点，无偏移的话，就在挂点处）
        /// <summary>
        /// With this mode the target's own transform becomes LaunchPos, so CheckSpecificExtraCond
        /// rejects the action while the enemy has no CurrentTarget.
        /// </summary>
        AtEnemyTargetObjPos,        //生成在敌人目标物体上（攻击的时候，敌人要跳一跳）
    }

    [Tooltip("强制调整朝向是是否一并强制修正发射点朝向")]
    public bool SetLaunchPosRotateIfForceToFace;     //强制调整朝向时（比如目标玩家朝左）  是否一并强制修正发射点朝向
    [Tooltip("关联的发射点位（若有）")]
    public Transform AssignedLaunchPos;         //关联的发射点位（若有）
    [Tooltip("被中断行为时回收发射物")]
    public bool RecycleProWhenFailAction;       //被中断行为时回收发射物
    /// <summary>
    /// Resolved again on every ExecuteAction, and read afterwards by the launch effect follow and
    /// the sound position.
    /// </summary>
    protected Transform LaunchPos;              //发射点位

    [Tooltip("发射物的初始朝向方式")]
    public TypeOfLaunchVec LaunchVecType = TypeOfLaunchVec.DefaultByEnemyAim;
    [Tooltip("指定的初始朝向")]
    public Vector3 AssignedOriVec;          //指定时的朝向

    /// <summary>
    /// The spawn position always has z forced to 0. ProOriToward is also read after launch by
    /// FireShake and CheckProSpawnPosObs.
    /// </summary>
    protected Vector3 ProOriSpawnPos;
    protected Vector3 ProOriToward;

    [Tooltip("是否要随Enemy面向翻转自身x轴")]
    public bool IfFlipProByEnemyToward;         //是否要随Enemy面向翻转自身x轴

    public enum TypeOfLaunchVec
    {
        DefaultByEnemyAim,          //敌人的瞄准朝向
        ByCharacterToward,          //角色的朝向
        ByAssignedVec,              //指定的初始朝向
        ByCharacterNegToward,       //角色的朝向（反）
        ByAssignedTransToward,      //指定的Transform（位置对象）朝向（如发射点）
        ByRandomToward              //随机朝向（最后不会归一化，所以表现为随机长度）

    }

    /// <summary>
    /// SpawnedPro is the most recently spawned projectile. SpawnedProList holds every bullet or
    /// laser segment of the latest ExecuteAction and is cleared at its start.
    /// </summary>
    [HideInInspector]
    public BasicProjectile SpawnedPro;
    [HideInInspector]
    public List<BasicProjectile> SpawnedProList;

    [Tooltip("发射物初始渲染层级")]
    public BasicAvatar.TypeOfEffectRenderSort OriginRenderSort;
    /// <summary>
    /// Kept as a field, so an OriginRenderSort value outside the four handled cases reuses whatever
    /// the previous spawn set.
    /// </summary>
    protected int oriRenderSort;
    #endregion


    #region LaserRayPro相关属性
    [Foldout("激光发射物相关", true)]
    [Tooltip("射线最大长度")]
    public float RayMaxDistance = 50f;       //射线最大长度
    [Tooltip("射线判定宽度(指一半)")]
    public float RayWidth = 0.25f;          //射线判定宽度     //判定盒的半高度
    [Tooltip("激光表现图片宽度")]
    public float RayImageWidth = 0.5f;      //激光表现图片宽度
    [Tooltip("重新指定最大可弹跳次数")]
    public int MaxBounceTimes = 1;

    /// <summary>
    /// m_RayBouncedTime is reset to -1 for each laser launch. m_impactInfor passes each segment's
    /// end point, next direction and impact center on to the next segment.
    /// </summary>
    protected LaserRayPro m_LaserRayPreSc;
    [Foldout("激光发射物相关", false)]
    [HideInInspector]
    public int m_RayBouncedTime;                   //射线已弹跳次数统计
    protected LaserRayPro.ImpactInfor m_impactInfor;
    #endregion



    #region 检查生成点是否在障碍物中 生成的碰撞体
    /// <summary>
    /// Used by CheckProSpawnPosObs. The half size gives a box 0.2 by 0.2 in x and y and 2 deep in z
    /// around the tested point.
    /// </summary>
    protected LayerMask ObsLayer = (LayerMask)2048;
    protected Vector3 m_ObsCheckBoxHalfSize = new Vector3(0.1f, 0.1f, 1f);
    [Foldout("发射物基础特性设定", false)]
    [Tooltip("作为常规型发射物时是否检测生成点是否在障碍物中")]
    public bool CheckInObsAsNormalPro = true;
    #endregion

    #region 散射发射物相关参数
    [Header("散射相关")]
    [Tooltip("是否对散射型进行速度差处理")]
    public bool ReduceScatterSpd = true;
    [Tooltip("散射一次攻击发射物数量")]
    public int ScatterProNum = 2;       //默认双数，目前不考虑单数散射
    [Tooltip("散射角度（总的散射范围角度）(间隔数 * 间隔角度)")]
    public float ScatterAngle = 35f;   //散射角度（总的散射范围角度）(间隔数 * 间隔角度)
    /// <summary>
    /// Mapped linearly onto a maximum jitter fraction of 0 to 0.8 in CalcuScatterSpreadVec.
    /// </summary>
    [Tooltip("散射方向随机程度")]
    [Range(0, 1)]
    public float ScatterAngleRandomIntensity = 0.5f;  //射击方向随机程度        //运算结果大概在半度以内
    protected List<Vector3> DecidedScatterVecList = new List<Vector3>();
    #endregion

    #region 常规抵达目标型的pro相关
    [Foldout("发射物基础特性设定", true)]
    [Tooltip("可否穿透")]
    public bool CanThroughTarget;
    [Tooltip("可否弹跳(laserRay型若要弹跳，需要此处开启)")]
    public bool CanBounce;

    [Foldout("pro散布相关", true)]
    [Tooltip("是否存在发射精准度(若是散射型则不起作用)")]
    public bool IfDoAccuracyCheck;
    [Tooltip("发射物起点是否做随机偏移")]
    public bool IfRandomOffsetStartP = false;
    [Tooltip("发射物起点偏移内径")]
    public float ProStartPOffsetInnerRadius;
    [Tooltip("发射物起点偏移外径")]
    public float ProStartPOffsetOutRadius = 1.5f;


    /// <summary>
    /// Lengths of the open and closed phases in BreakToggleMyProAtkJudge. Both are clamped to at
    /// least 0.05 s.
    /// </summary>
    [Tooltip("pro判定开启时间")]
    public float ProJudgeOpenTime = 0.25f;
    [Tooltip("pro判定关闭时间")]
    public float ProJudgeCloseTime = 0.25f;

    [Tooltip("发射物初始朝向是否做随机偏移")]
    public bool IfRandomOffsetOriToward = false;
    [Tooltip("发射物初始朝向偏移角度范围")]
    [Range(0, 360)]
    public float OriTowardOffsetAngleRange = 30f;

    [Tooltip("是否再两侧分布")]
    public bool ScatterInBothSide;
    #region pro散射后速度随机差处理系数（不用处理）
    [Foldout("pro散布相关", false)]
    [HideInInspector]
    public float ProSpdReduceParam;
    protected Vector3 tempProSpreadToward;
    #endregion
    #endregion

    #region 发射物跟随敌人相关
    [Foldout("发射物跟随敌人相关", true)]
    [Tooltip("pro是否跟随发射点位")]
    public bool IfProFollowLaunchPos = false;       //pro是否跟随发射点位
    [Tooltip("pro是否同步发射点位的朝向")]
    public bool IfProSyncTowardWithLaunchP = false;       //pro是否同步发射点位的朝向
    [Tooltip("若pro跟随发射点，是否保持检测发射点被障碍物遮挡")]
    public bool IfKeepCheckLaunchPosInObs;          //若pro跟随发射点，是否保持检测发射点被障碍物遮挡
    [Foldout("发射物跟随敌人相关", false)]
    [HideInInspector]
    public bool m_JudgeOpenFlag = true;
    [Tooltip("发射物是否要与Owner同步渲染层级")]
    public bool IfProSyncRenderWithOwner;
    [Tooltip("发射物与Owner同步渲染层级 方式")]
    public EffectAnimObj.TypeOfSyncWithObjSort SyncWithObjSortType;
    #endregion



    #region 间歇开关判断
    [Header("间歇开关攻击判定")]
    [Tooltip("act生效期间是否间歇开关pro攻击判定")]
    public bool IfBreakToggleProAtkDuringWork = false;
    /// <summary>
    /// Time accumulated in the current open or closed phase. It is reset to 0, not reduced, when a
    /// phase ends.
    /// </summary>
    protected float BreakTogglePassedTime;
    #endregion

    #region 跟踪效果
    [Foldout("发射物跟踪效果", true)]
    [Tooltip("是否自动选择目标跟踪")]
    public bool IfAutoTrack = false;
    [Tooltip("跟踪的转向速度(角度)")]
    public float TrackRotSpd = 120f;
    [Tooltip("")]
    public bool CircusTrack = false;
    [Tooltip("选择跟踪目标的radar")]
    public GameObject TrackRadarPre;
    protected RadarDetecter SpawnedTrackRadar;
    [Tooltip("搜寻层级")]
    public LayerMask SearchLayerM;
    [Tooltip("搜寻半径")]
    public float SearchRadius = 10f;
    [Tooltip("发射物启用跟踪的延迟时间")]
    public float DelayTimeForTrack = 0.1f;
    [Tooltip("是否有最大跟踪时间")]
    public bool IfHasMaxTrackTime = true;
    [Foldout("发射物跟踪效果", false)]
    [Tooltip("最大跟踪时间")]
    public float MaxTrackTime = 2f;
    #endregion

    #region 发射特效相关元素
    [Foldout("发射特效/音效相关", true)]
    [Tooltip("发射特效")]
    public GameObject LaunchEffectPre;
    protected EffectAnimObj LaunchEffectObj;
    [Tooltip("特效点位(右方向为正方向)")]
    public Transform EffectSpawnTrans;
    [Tooltip("特效是否跟随点位")]
    public bool IfEffectFollowSpawnPos;
    [Tooltip("")]
    public bool OneSEOneTime;
    [Foldout("发射特效/音效相关", false)]
    [Tooltip("发射音效")]
    public GameObject LaunchSFXPre;

    #endregion

    #region 镜头相关元素
    [Foldout("屏幕震动相关", true)]
    [Tooltip("是否随机震动方向（默认方向为武器朝向）")]
    public bool IfRandomShakeToward = false;
    [Tooltip("震动速度")]
    public float ShakeSpeed;
    [Tooltip("震动距离")]
    public float ShakeDistance;
    [Foldout("屏幕震动相关", false)]
    [Tooltip("震动次数")]
    public int ShakeNumber;
    /// <summary>
    /// Cached in InitAbActionProperty; FireShake dereferences it.
    /// </summary>
    protected CameraController m_camCtrl;
    #endregion

    /// <summary>
    /// Sanitizes the Inspector values once: at least 1 bounce, at least 2 scatter projectiles, and
    /// toggle phases of at least 0.05 s.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        
        m_camCtrl = MainLevelScene.Instance.MainCamControl;

        //效果处理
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

        // Both options leave the action Running with live projectiles, so recycling is forced on
        // and EndThePro will end them when the action fails or is suspended.
        if (IfProFollowLaunchPos || IfBreakToggleProAtkDuringWork)
        {
            RecycleProWhenFailAction = true;
        }
    }

    //检查必要参数
    protected override bool CheckSpecificExtraCond()
    {
        // Returns true only when an owning enemy and a projectile prefab exist, and, for
        // AtEnemyTargetObjPos, a current target as well. It also resolves LaunchProType on each
        // check.
        bool CondAllTrue = false;
        if (MyEnemy && TheProPre)
        {
            CondAllTrue = true;
        }

        if (CondAllTrue)
        {
            //检测发射物是否为射线类型
            m_LaserRayPreSc = TheProPre.GetComponent<LaserRayPro>();
            if (m_LaserRayPreSc)
            {
                LaunchProType = ProTypeOfLaunch.LaserRayPro;
            }
            else
            {
                LaunchProType = ProTypeOfLaunch.GeneralPro;
            }

            if (LaunchPosType == TypeOfLaunchPos.AtEnemyTargetObjPos)
            {
                if (MyEnemy.CurrentTarget == null)
                {
                    CondAllTrue = false;
                }
            }
        }

        return CondAllTrue;
    }

    //触发后的正式工作内容
    protected override void ExecuteAction()
    {
        //确定发射点位
        switch (LaunchPosType)
        {
            // Resolves the launch point, spawn position and base direction, spawns everything into
            // a freshly cleared SpawnedProList, then hands over to AfterAllProLaunched.
            // ByRelativeTrans requires AssignedLaunchPos to be set, since LaunchPos is
            // dereferenced right after.
            case TypeOfLaunchPos.ByRelativeTrans:
                LaunchPos = AssignedLaunchPos;
                break;
            case TypeOfLaunchPos.AtEnemyTargetObjPos:
                LaunchPos = MyEnemy.CurrentTarget.transform;
                break;
        }

        //确定发射物生成点位     //自动发射物生成会根据其预制体坐标确定
        ProOriSpawnPos = new Vector3(LaunchPos.position.x, LaunchPos.position.y, 0);
        if (IfRandomOffsetStartP)
        {
            // Picks a random direction and a radius between the inner radius and the inner radius
            // plus the ring width. For example, inner 0 and outer 1.5 place the spawn up to 1.5
            // units away.
            Vector3 offsetV = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360), Vector3.forward) * Vector3.right;
            float offsetRV = ProStartPOffsetInnerRadius + UnityEngine.Random.Range(0, Mathf.Abs(ProStartPOffsetOutRadius - ProStartPOffsetInnerRadius));
            ProOriSpawnPos += new Vector3(offsetV.x * offsetRV, offsetV.y * offsetRV, 0);
        }

        //是否要强制修正发射点朝向
        if (SetLaunchPosRotateIfForceToFace)
        {
            // This rotates the LaunchPos transform itself, which in ByRelativeTrans mode is
            // AssignedLaunchPos, so later reads of AssignedLaunchPos.right see the aim vector.
            LaunchPos.right = MyEnemy.CurAimVec;
        }

        //确定发射朝向
        switch (LaunchVecType)
        {
            case TypeOfLaunchVec.ByAssignedVec:
                ProOriToward = AssignedOriVec;
                break;
            case TypeOfLaunchVec.DefaultByEnemyAim:
                ProOriToward = MyEnemy.CurAimVec;
                break;
            case TypeOfLaunchVec.ByCharacterToward:
                switch (MyEnemy.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        ProOriToward = Vector3.right;
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        ProOriToward = Vector3.left;
                        break;
                }
                break;
            case TypeOfLaunchVec.ByCharacterNegToward:       //角色朝向反方向
                switch (MyEnemy.CharaToward)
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
                    // CheckDirection adjusts LaunchPos toward the target before
                    // AssignedLaunchPos.right is read. Without a target, the transform's current
                    // right is used unchanged.
                    if (SetLaunchPosRotateIfForceToFace && MyEnemy.CurrentTarget)
                    {
                        MyEnemy.CheckDirection(LaunchPos, MyEnemy.CurrentTarget.transform.position);
                        ProOriToward = AssignedLaunchPos.right;
                    }
                    else
                    {
                        ProOriToward = AssignedLaunchPos.right;
                    }
                }
                else
                {
                    ProOriToward = MyEnemy.CurAimVec;
                }
                break;
            case TypeOfLaunchVec.ByRandomToward:
                ProOriToward = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
                break;
        }

        if (IfRandomOffsetOriToward)
        {
            //散射类型、激光类型 有不同的随机处理     （散射时已经可以内部统一做角度偏移计算了）
            if (ProSpreadStyle == StyleOfProSpread.SinglePro)
            {
                // The integer Random.Range(-1, 1) yields -1 or 0, which is mapped to -1 or +1.
                // With a range of 30, the final rotation falls anywhere between -30 and +30
                // degrees.
                var offsetOriD = UnityEngine.Random.Range(0, OriTowardOffsetAngleRange);
                var offsetOriFlag = UnityEngine.Random.Range(-1, 1) < 0 ? -1 : 1;      //负1或正1作为偏移方向

                ProOriToward = Quaternion.AngleAxis(offsetOriD * offsetOriFlag, Vector3.forward) * ProOriToward;
            }
        }


        
        // Cleared here so the later toggle, obstacle, tracking and recycle passes act only on this
        // launch's projectiles.
        SpawnedProList.Clear();
        //使用子弹预制体
        switch (ProSpreadStyle)
        {
            case StyleOfProSpread.SinglePro:
                LaunchThePro(ProOriSpawnPos, ProOriToward);
                break;
            case StyleOfProSpread.Scatter:
                // Seeded with the base direction so an index without a computed vector reuses the
                // base or the previous direction.
                tempProSpreadToward = ProOriToward;
                CalcuScatterSpreadVec(ProOriToward);
                for (int i = 0; i < ScatterProNum; i++)
                {
                    if (i <= DecidedScatterVecList.Count - 1)
                    {
                        tempProSpreadToward = DecidedScatterVecList[i];
                    }
                    LaunchThePro(ProOriSpawnPos, tempProSpreadToward);
                }

                // Applied after the whole fan exists, and to every listed entry, including laser
                // segments.
                if (ReduceScatterSpd)
                {
                    for (int i = 0; i < SpawnedProList.Count; i++)
                    {
                        RandomReduceProSpd(SpawnedProList[i]);
                    }
                }
                break;
        }


        AfterAllProLaunched();
    }

    /// <summary>
    /// Dispatches on LaunchProType. A laser call adds every segment of its chain to SpawnedProList.
    /// </summary>
    protected void LaunchThePro(Vector3 launchPos, Vector3 toward)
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

    protected BasicProjectile LaunchOneGeneralPro(Vector3 launchPos, Vector3 toward)
    {
        SpawnedPro = null;

        // Takes an instance from the pool and places it before InitDataByEnemy and the direction
        // are applied.
        var tempT = (Transform)ProPool.Spawn(TheProPre);
        tempT.transform.position = launchPos;

        SpawnedPro = tempT.GetComponent<BasicProjectile>();

        SpawnedPro.InitDataByEnemy(MyEnemy, this);

        SpawnedPro.SetTowardVec(toward);

        if (IfDoAccuracyCheck && ProSpreadStyle == StyleOfProSpread.SinglePro)
        {
            MyEnemy.GeneralAccuracyCheck(SpawnedPro, toward);
        }

        SpawnedProList.Add(SpawnedPro);

        //可穿透？可弹跳?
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
        if (CircusTrack)
        {
            SpawnedPro.CircusTrack = true;
        }

        if (IfFlipProByEnemyToward)
        {
            switch (MyEnemy.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    SpawnedPro.FlipProByYAxis(1);
                    break;
                case BasicAvatar.CharacterToward.Left:
                    SpawnedPro.FlipProByYAxis(-1);
                    break;
            }
        }

        if (IfProFollowLaunchPos)
        {
            SpawnedPro.StartFollowTargetTrans(AssignedLaunchPos);
        }
        if (IfProSyncTowardWithLaunchP)
        {
            SpawnedPro.StartSyncTowardWithATrans(AssignedLaunchPos);
        }

        // Example: an owner sprite at sortingOrder 10 gives 15 for CoverOwner and 5 for BeCovered,
        // while AtTop and AtBottom use the fixed values.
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

        //检查pro生成点是否在障碍物中（只有常规型有此属性-由enemy内部判断，不让子弹自己判断）
        if (CheckProSpawnPosObs(launchPos))
        {
            if (CheckInObsAsNormalPro)
            {
                SpawnedPro.SetAsSpawnInObs();
            }
        }

        return SpawnedPro;
    }

    /// <summary>
    /// Builds a chain of laser segments, each starting where the previous one's impact ended, and
    /// returns them with the head ray first.
    /// </summary>
    protected List<LaserRayPro> LaunchLaserRayPro(Vector3 rayStartPos, Vector3 towardVec)
    {
        List<LaserRayPro> rayList = new List<LaserRayPro>();
        m_RayBouncedTime = -1;
        bool ifSpawnInObs = true;  //是否发射在障碍物中     //会影响到后续射线是否生成
        int i = 0;
        // The first segment starts from the launch position and direction given.
        m_impactInfor.EndPosition = rayStartPos;
        m_impactInfor.NextJumpOrient = towardVec;
        m_impactInfor.LastImpactCenter = new Vector3(-1000, -1000, 0);

        // Example with CanBounce and MaxBounceTimes 1: the head spawns at count -1, a second
        // segment at 0, then the count reaches 1 and the loop stops, giving at most MaxBounceTimes
        // + 1 segments. The loop also stops early when SetRay returns false.
        while (ifSpawnInObs && m_RayBouncedTime < MaxBounceTimes)
        {
            LaserRayPro tempLaser = ((Transform)ProPool.Spawn(TheProPre)).GetComponent<LaserRayPro>();
            tempLaser.InitDataByEnemy(MyEnemy, this);
            rayList.Add(tempLaser);
            SpawnedPro = tempLaser;
            SpawnedProList.Add(tempLaser);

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

            // Because i grows in step with rayList, rayList[i] is the tempLaser just spawned.
            // SetRay's result decides whether another segment follows, and its impact info seeds
            // the next one.
            tempLaser.SetRaySizeProperty(RayMaxDistance, RayWidth, RayImageWidth, 1f);
            rayList[i].RayWidth = RayWidth;  //新的pro根据射线当前宽度获取射线判定宽度
            ifSpawnInObs = rayList[i].SetRay(m_impactInfor.EndPosition, m_impactInfor.NextJumpOrient, m_impactInfor.LastImpactCenter);
            m_impactInfor = rayList[i].CurrentImpactInfor;


            //pro跟随 和 变换渲染层级有时要在生成后处理
            if (i == 0)
            {
                rayList[0].AssignAsHeadRay();
                if (IfProFollowLaunchPos)
                {
                    SpawnedPro.StartFollowTargetTrans(AssignedLaunchPos);
                }
                if (IfProSyncTowardWithLaunchP)
                {
                    SpawnedPro.StartSyncTowardWithATrans(AssignedLaunchPos);
                }

                if (CheckProSpawnPosObs(rayStartPos))
                {
                    if (CheckInObsAsNormalPro)
                    {
                        rayList[0].SetAsSpawnInObs();
                        ifSpawnInObs = false;
                    }
                }
            }
            else
            {
                // Each later segment is registered with the head ray.
                rayList[0].GetMyDerivedBounceRay(rayList[i]);
            }

            ++i;
            // Without bouncing, the chain is always a single head segment.
            if (!CanBounce)
            {
                break;
            }

            ++m_RayBouncedTime;
        }

        return rayList;
    }

    #region 散射型攻击相关
    /// <summary>
    /// Fills DecidedScatterVecList with one direction per projectile, rotated about the z axis from
    /// baseVec, then adds a random jitter that grows with each projectile's angular distance.
    /// </summary>
    protected void CalcuScatterSpreadVec(Vector3 baseVec)
    {
        DecidedScatterVecList.Clear();

        var offsetStartTempV = Quaternion.AngleAxis(-ScatterAngle / 2f, Vector3.forward) * baseVec;
        // Example with 35 degrees and 4 projectiles: two-sided spacing is 35/4 = 8.75, one-sided
        // spacing is 35/3 ≈ 11.67.
        var ScatterIntervalAng = ScatterInBothSide ? ScatterAngle / ScatterProNum : ScatterAngle / (ScatterProNum - 1);
        Vector3 tempV, rotTempV;

        float tempSpawnAngle;
        float tempAngleRandomP = Mathf.Lerp(0, 0.8f, ScatterAngleRandomIntensity);    //方向随机程度的最大区间

        for (int i = 0; i < ScatterProNum; i++)
        {
            //x为负值时，逆时针角度随x增加而增加；x为正值时，角度需要做减法
            if (ScatterInBothSide)
            {
                // The pattern for i = 0, 1, 2, 3 is 0, +1×, -1×, +2× the interval. With 8.75
                // degrees that gives 0, +8.75, -8.75 and +17.5, so index 0 always stays on
                // baseVec.
                int sideFlag = (i + 1) % 2 == 0 ? 1 : -1;  //为偶数则为正数，为奇数则为负数
                rotTempV = Quaternion.AngleAxis(sideFlag * ScatterIntervalAng * Mathf.CeilToInt(i / 2f), Vector3.forward) * baseVec;
                tempSpawnAngle = ScatterIntervalAng * Mathf.CeilToInt(i / 2f);
            }
            else
            {
                // Starts at -ScatterAngle/2 and steps by the interval. With 2 projectiles and 35
                // degrees, they sit at -17.5 and +17.5 degrees from the base.
                rotTempV = Quaternion.AngleAxis(ScatterIntervalAng * i, Vector3.forward) * offsetStartTempV;     //顺时针发射
                tempSpawnAngle = ScatterIntervalAng * i / 2f;                                                //角度大概在0/2 至 i*ScatterIntervalAng/2;
            }

            // The jitter is the angle figure times a factor within ±tempAngleRandomP. With
            // intensity 0.5 the limit is 0.4, so a figure of 17.5 moves by up to ±7 degrees. Index
            // 0 has a figure of 0 and is never jittered.
            float tempAngleRandom = UnityEngine.Random.Range(-tempAngleRandomP, tempAngleRandomP);          //为负则为顺时针旋转
            tempSpawnAngle *= tempAngleRandom;
            if (tempSpawnAngle == 0)
            {
                tempV = rotTempV;
            }
            else
            {
                tempV = Quaternion.AngleAxis(tempSpawnAngle, Vector3.forward) * rotTempV;
            }

            DecidedScatterVecList.Add(tempV);
        }
    }

    /// <summary>
    /// Each call has an even chance of slowing the projectile, using a random Reduce coefficient
    /// between 0.05 and 0.12.
    /// </summary>
    protected void RandomReduceProSpd(BasicProjectile pro)
    {
        float tempF = UnityEngine.Random.Range(0f, 1f);
        float tempFRCoef = UnityEngine.Random.Range(0.05f, 0.12f);

        if (tempF < 0.5f)
        {
            pro.UpdateProSpdByRate(BasicProjectile.TypeOfProExtraRate.Reduce, tempFRCoef);    //当为减速时，速度变化（不决定于ProSpdStatus）
        }
    }
    #endregion

    //所有子弹发射完之后的步骤
    protected virtual void AfterAllProLaunched()
    {
        // Runs once per launch after all projectiles exist. The radar is placed at SpawnedPro, so
        // it needs at least one projectile to have been spawned.
        if (IfAutoTrack)
        {
            SpawnRadarToSearchTrackObj();
        }

        if (LaunchEffectPre && EffectSpawnTrans)
        {
            // The effect is placed at EffectSpawnTrans, aimed along its right vector, then flipped
            // according to the enemy's facing.
            LaunchEffectObj = SpawnEffectAtSpecPos(LaunchEffectPre, EffectSpawnTrans.position, TypeOfEffectRenderSort.CoverCoverOwner);
            LaunchEffectObj.SetEffectToward(EffectSpawnTrans.right);
            switch (MyEnemy.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    LaunchEffectObj.FlipOnYAxis(1);
                    break;
                case BasicAvatar.CharacterToward.Left:
                    LaunchEffectObj.FlipOnYAxis(2);
                    break;
            }

            if (IfEffectFollowSpawnPos)
            {
                LaunchEffectObj.StarttoFollowTrans(LaunchPos);
            }
        }

        if (LaunchSFXPre)
        {
            // Both AudioManager calls play at LaunchPos. OneSEOneTime only chooses which of the
            // two is used.
            if (OneSEOneTime)
            {
                AudioManager.PlaySoundEffectWithoutSameParam(LaunchSFXPre, LaunchPos.position);
            }
            else
            {
                AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, LaunchPos.position);
            }
        }

        FireShake();

        // Running keeps Update's obstacle re-check and judgement toggling active after the launch.
        if (IfProFollowLaunchPos)
        {
            AbActionState = StateOfAbAction.Running;              //表示行为仍在工作中   //会持续使用常规行为检查
        }

        if (IfBreakToggleProAtkDuringWork)
        {
            m_JudgeOpenFlag = true;                                 //置为开启状态，方便切换
            BreakTogglePassedTime = 0f;
            AbActionState = StateOfAbAction.Running;              //表示行为仍在工作中   //会持续使用常规行为检查
        }
    }

    /// <summary>
    /// A ShakeSpeed of 0 disables the shake. The shake direction is the launch's base direction, or
    /// a random unit direction in the plane.
    /// </summary>
    protected void FireShake()
    {
        if (ShakeSpeed != 0f)
        {
            var tempV = ProOriToward;
            if (IfRandomShakeToward)
            {
                tempV = (Vector3)UnityEngine.Random.insideUnitCircle.normalized;
            }
            m_camCtrl.DoCameraShake(tempV, ShakeSpeed, ShakeDistance, ShakeNumber);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Both ongoing behaviours run only while the action remains Running, as set by
        // AfterAllProLaunched.
        if (AbActionState == StateOfAbAction.Running)
        {
            if (IfProFollowLaunchPos && IfKeepCheckLaunchPosInObs)
            {
                //检查生成点是否在障碍物中（pro常规型则会造成生成后就被销毁）（激光型则是让其长度为0）
                //使用update常规检查而不使用协程等，可能会面临偶尔没检测到的风险
                CheckFirePosIfInObsDuringProFollow();
            }

            //判定pro开启toggle攻击
            if (IfBreakToggleProAtkDuringWork)
            {
                BreakToggleMyProAtkJudge();
            }
        }

    }

    /// <summary>
    /// Runs a 3D Physics.CheckBox on ObsLayer around the point, using m_ObsCheckBoxHalfSize.
    /// </summary>
    protected virtual bool CheckProSpawnPosObs(Vector3 proSpawnPos)
    {
        if (Physics.CheckBox(proSpawnPos, m_ObsCheckBoxHalfSize, Quaternion.Euler(ProOriToward), ObsLayer))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Re-tests the followed launch point, flattened to z 0, on every frame. Marking a projectile
    /// as in an obstacle requires CheckInObsAsNormalPro for bullets, but clearing that mark does
    /// not. For lasers, only the head ray is touched in either case.
    /// </summary>
    protected void CheckFirePosIfInObsDuringProFollow()
    {
        BasicProjectile tempPro;

        //pro跟随期间，需要持续检查当前发射点位是否在障碍物中
        if (CheckProSpawnPosObs(new Vector3(AssignedLaunchPos.position.x, AssignedLaunchPos.position.y, 0)))
        {
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                tempPro = SpawnedProList[i];
                if (tempPro.ProjectileType == BasicProjectile.TypeOfProjectile.Bullet && CheckInObsAsNormalPro)
                {
                    tempPro.SetAsSpawnInObs();
                }
                else if (tempPro.IsLaserRayPro)
                {
                    if (tempPro.GetComponent<LaserRayPro>().IsHeadRay)
                    {
                        tempPro.SetAsSpawnInObs();
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < SpawnedProList.Count; i++)
            {
                tempPro = SpawnedProList[i];
                if (tempPro.ProjectileType == BasicProjectile.TypeOfProjectile.Bullet)
                {
                    tempPro.SetAsNotSpawnInObs();
                }
                else if (tempPro.IsLaserRayPro)
                {
                    if (tempPro.GetComponent<LaserRayPro>().IsHeadRay)
                    {
                        tempPro.SetAsNotSpawnInObs();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example with 0.25 s phases: judgement is on for 0.25 s, off for 0.25 s, and so on. With an
    /// empty list the timer does not advance.
    /// </summary>
    protected void BreakToggleMyProAtkJudge()
    {
        if (SpawnedProList.Count == 0)
        {
            return;
        }

        BreakTogglePassedTime += Time.deltaTime;
        if (m_JudgeOpenFlag)        //开启时，按开启持续时间判断
        {
            if (BreakTogglePassedTime >= ProJudgeOpenTime)
            {
                BreakTogglePassedTime = 0;
                ToggleSpawnedProAtkJudge(false);
            }
        }
        else
        {
            if (BreakTogglePassedTime >= ProJudgeCloseTime)
            {
                BreakTogglePassedTime = 0;
                ToggleSpawnedProAtkJudge(true);
            }
        }
    }

    /// <summary>
    /// Applies the switch to every listed projectile, then counts how many report CanJudgeTrigger
    /// afterwards. Only an opening with at least one live trigger repeats the camera shake and
    /// notifies the enemy.
    /// </summary>
    protected virtual void ToggleSpawnedProAtkJudge(bool toggle)
    {
        m_JudgeOpenFlag = toggle;

        var hitFlag = 0;

        for (int j = 0; j < SpawnedProList.Count; j++)
        {
            SpawnedProList[j].ToggleProCollision(toggle);
            if (SpawnedProList[j].CanJudgeTrigger)
            {
                ++hitFlag;
            }
        }

        //若有一个发射物成功开启碰撞判定，则视为完成开启判定
        if (toggle && hitFlag >= 1)
        {
            FireShake();
            MyEnemy.TriggerOnAtkPAb(SpawnedProList);
        }
    }


    /// <summary>
    /// Does nothing unless TrackRadarPre exists and carries a RadarDetecter. The radar instance
    /// itself is taken from GPComponentPool.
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

        SpawnedTrackRadar = ((Transform)GPComponentPool.Spawn(PrefabLoader.TrackRadarPre)).GetComponent<RadarDetecter>();
        // Clearing first keeps a reused pooled radar from piling handlers from earlier searches on
        // top of the two added here.
        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += RecieveSearchedTrackAva;
        SpawnedTrackRadar.OnSearchEndExtraEvent += DespawnMyRadar;
        SpawnedTrackRadar.transform.position = SpawnedPro.transform.position;
        SpawnedTrackRadar.AssignSearchData(SearchLayerM, SearchRadius, 1);
        SpawnedTrackRadar.StartSearchingTarget();
    }

    /// <summary>
    /// Every listed projectile that has no track target yet receives the first target in the list,
    /// with a time limit only when IfHasMaxTrackTime is set.
    /// </summary>
    protected void RecieveSearchedTrackAva(List<GameObject> targetList, List<float> disList)
    {
        if (targetList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            if (!SpawnedProList[i].CurTrackObj)
            {
                if (!IfHasMaxTrackTime)
                {
                    SpawnedProList[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack);
                }
                else
                {
                    SpawnedProList[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack, MaxTrackTime);
                }
            }
        }
    }

    // 自动跟踪搜寻结束后，销毁口中的radar
    protected void DespawnMyRadar(RadarDetecter radarToDespawn)
    {
        // Registered as the radar's search-end handler, so the radar stops searching and returns
        // itself once the search is done.
        radarToDespawn.StopSearchingTarget();
        radarToDespawn.DespawnSelf();
    }

    /// <summary>
    /// Both interruption paths run the base handling first, then EndThePro.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();

        EndThePro();
    }
    public override void SuspendAction()
    {
        base.SuspendAction();

        EndThePro();
    }


    /// <summary>
    /// Acts only when recycling is on, which is forced for follow or toggle modes. It ends every
    /// projectile from the latest launch with the Naturally end type.
    /// </summary>
    public virtual void EndThePro()
    {
        if (!RecycleProWhenFailAction)
        {
            return;
        }

        for (int i = 0; i < SpawnedProList.Count; i++)
        {
            SpawnedProList[i].EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
        }
    }
}
