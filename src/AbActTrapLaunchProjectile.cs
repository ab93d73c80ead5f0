/*
 * Launches projectiles for one trap. It fires either one ordinary projectile or, when the prefab
 * carries a LaserRayPro, a chain of laser segments that bounce up to MaxBounceTimes.
 * InitAbActionProperty clamps settings, and CheckSpecificExtraCond validates the trap and prefab
 * and picks the launch type. ExecuteAction fires from LaunchPos unless a Set...ThisTime call
 * supplied data for that one execution. Every spawned projectile is recorded in
 * SpawnedProListThisTime, which the collision toggling and the recycling walk. The follow and
 * intermittent-collision modes keep the action Running until FailureAction or SuspendAction.
 */
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;
//每次只针对一个trap
public class AbActTrapLaunchProjectile : BasicAbAction
{

    //------基础配置参数-------
    [Tooltip("发射物的阵营(默认中立)")]
    public Projectile.BasicProjectile.CampOfProjectile ProCamp = Projectile.BasicProjectile.CampOfProjectile.Unallied;
    [Header("")]
    [Tooltip("发射物预制体")]
    public GameObject ProPre;
    /// <summary>
    /// Refreshed from ProPre on every CheckSpecificExtraCond call.
    /// </summary>
    protected Projectile.BasicProjectile theProPreSc;
    [Tooltip("发射点位")]
    public Transform LaunchPos;
    [Tooltip("行为Fail或中断时是否回收pro")]
    public bool IfDespawnProOnFailOrSusp;
    public enum ProTypeOfLaunch
    { GeneralPro, LaserRayPro }
    /// <summary>
    /// Overwritten by CheckSpecificExtraCond according to whether ProPre has a LaserRayPro
    /// component, so the inspector value has no lasting effect.
    /// </summary>
    public ProTypeOfLaunch LaunchProType;
    public enum TypeOfSort
    { AtTop, AtBottom, FixedValue, CoverTrap,BehindTrap}//top:500，bot：0,fixed：序号，cov:trap+5,beh:trap-5
    /// <summary>
    /// Ignored when IfProSyncRenderWithOwner is set; see SetTrapProRenderSort.
    /// </summary>
    [Tooltip("渲染排序方式")]
    public TypeOfSort SortType;
    [Tooltip("固定值默认渲染层级")]
    public int DefSortOrder = 300;
    [Tooltip("发射物是否要与Owner同步渲染层级")]
    public bool IfProSyncRenderWithOwner;
    [Tooltip("发射物与Owner同步渲染层级 方式")]
    public EffectAnimObj.TypeOfSyncWithObjSort SyncWithObjSortType;

    [HideInInspector]
    public Projectile.BasicProjectile SpawnedPro;
    /// <summary>
    /// Accumulates every projectile and laser segment spawned across executions; only
    /// RecycleSpawnedPro empties it.
    /// </summary>
    [HideInInspector]
    public List<Projectile.BasicProjectile> SpawnedProListThisTime = new List<Projectile.BasicProjectile>();
    /// <summary>
    /// Set by the Set...ThisTime methods and reset at the end of ExecuteAction, so an override
    /// applies to exactly one launch.
    /// </summary>
    protected bool m_AssignLaunchDataThisTime;
    protected Vector3 m_LaunchPos;
    protected Vector3 m_ProOir;
    //----------激光发射物连带参数----------
    [Foldout("激光发射物相关",false)]
    [HideInInspector]
    public int m_RayBouncedTime;
    [Foldout("激光发射物相关", true)]
    [Tooltip("射线最大长度")]
    public float RayMaxDistance = 50f;
    [Tooltip("射线判定宽度")]
    public float RayWidth = 0.25f;
    [Tooltip("激光表现图片宽度")]
    public float RayImageWidth = 0.5f;
    protected Projectile.LaserRayPro m_LaserRayPreSc;
    /// <summary>
    /// Carries end position, next direction and last impact center from one laser segment to the
    /// next.
    /// </summary>
    protected Projectile.LaserRayPro.ImpactInfor m_impactInfor;
    //----连带projectile基础特性设定***
    [Foldout("发射物基础特性设定", false)]
    [Tooltip("重新指定最大可弹跳次数")]
    public int MaxBounceTimes = 1;
    [Foldout("发射物基础特性设定", true)]
    [Tooltip("可否穿透")]
    public bool CanThroughTarget;
    [Tooltip("可否弹跳(laserRay型若要弹跳，需要此处开启)")]
    public bool CanBounce;
    [Tooltip("是否需要trap一直处于可开火状态（否则中断开火技能）")]
    public bool IfNeedTrapKeepCanFire = true;
    //---准备跟随trap时连带参数
    [Foldout("发射物跟随trap相关", true)]
    [Tooltip("生成的pro是否跟随发射点位(与发射点同步位置与朝向)")]
    public bool IfProFollowLaunchPos;
    [Foldout("发射物跟随trap相关", false)]
    [HideInInspector]
    public bool m_JudgeOpenFlag = true;
    //-----间歇开关攻击判定
    [Header("间歇开关攻击判定")]
    [Tooltip("act生效期间是否间歇开关pro攻击判定")]
    public bool IfBreakToggleProAtkDuringWork;
    [Tooltip("pro判定开启时间")]
    public float ProJudgeOpenTime = 0.25f;
    [Tooltip("pro判定关闭时间")]
    public float ProJudgeCloseTime = 0.25f;
    /// <summary>
    /// Time spent in the current open or closed collision phase; reset at each switch and at every
    /// launch.
    /// </summary>
    protected float BreakTogglePassedTime;
    //----发射音效和特效相关***
    [Foldout("发射特效/音效相关", true)]
    [Tooltip("发射特效")]
    public GameObject LaunchEffectPre;
    /// <summary>
    /// Holds only the most recent launch effect; earlier ones are no longer tracked here.
    /// </summary>
    protected EffectAnimObj LaunchEffectObj;
    [Tooltip("特效点位(右方向为正方向)")]
    public Transform EffectSpawnTrans;
    [Tooltip("特效是否跟随点位")]
    public bool IfEffectFollowSpawnPos;
    [Tooltip("是否与生成点同步朝向")]
    public bool IfEffectSyncOriWhithSpawnPos;
    [Tooltip("行为失效后是否回收")]
    public bool IfDespawnEffectOnFail;
    [Foldout("发射特效/音效相关", false)]
    [Tooltip("发射音效")]
    public GameObject LaunchSFXPre;
    //---发射时的屏幕震动
    [Foldout("屏幕震动相关", true)]
    [Tooltip("震动速度")]
    public float ShakeSpeed;
    [Tooltip("震动距离")]
    public float ShakeDistance;
    [Foldout("屏幕震动相关", false)]
    [Tooltip("震动次数")]
    public int ShakeNumber;
    /// <summary>
    /// Cached in InitAbActionProperty; the shake calls use it without a null check.
    /// </summary>
    protected CameraController m_camCtrl;

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        m_camCtrl = MainLevelScene.Instance.MainCamControl;
        // MaxBounceTimes is at least 1, and both toggle phases are at least 0.05 s.
        if (MaxBounceTimes < 1)
        {
            MaxBounceTimes = 1;
        }
        if (ProJudgeOpenTime < 0.05f)
        { ProJudgeOpenTime = 0.05f; }
        if (ProJudgeCloseTime < 0.05f)
        { ProJudgeCloseTime = 0.05f; }
        // Following and toggling projectiles outlive the launch, so they are always recycled when
        // the action fails or is suspended.
        if(IfProFollowLaunchPos || IfBreakToggleProAtkDuringWork)
        { IfDespawnProOnFailOrSusp = true; }
    }
    /// <summary>
    /// Usable only with a related trap and a ProPre carrying BasicProjectile; a laser component on
    /// the same prefab switches to laser mode.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        bool useable = false;
        if (RelativeTrap && ProPre)
        {
            theProPreSc = ProPre.GetComponent<Projectile.BasicProjectile>();
            if (theProPreSc != null)
            { useable = true; }
        }
        //如果use able,确定发射物类型
        if (useable)
        {
            m_LaserRayPreSc = theProPreSc.gameObject.GetComponent<Projectile.LaserRayPro>();
            if (m_LaserRayPreSc)
            { LaunchProType = ProTypeOfLaunch.LaserRayPro; }
            else
            { LaunchProType = ProTypeOfLaunch.GeneralPro; }
        }
        return useable;
    }
    //-----每次发射时，指定发射位置和方向
    public void SetPosAndOriThisTime(Vector3 newPos, Vector3 newOri)
    {
        m_LaunchPos = newPos;
        m_ProOir = newOri;
        m_AssignLaunchDataThisTime = true;
    }
    public void SetOriThisTime(Vector3 newOri)
    {
        // Keeps LaunchPos's current position and overrides only the direction; SetPosThisTime does
        // the reverse, using LaunchPos.right.
        SetPosAndOriThisTime(LaunchPos.position ,newOri);
    }
    public void SetPosThisTime(Vector3 newPos)
    {
        SetPosAndOriThisTime(newPos,LaunchPos.right);
    }

    protected override void ExecuteAction()
    {
        //检查是否由发射点指定发射数据，否则使用launchtrans中的
        if(m_AssignLaunchDataThisTime==false)
        {
            m_LaunchPos = LaunchPos.position;
            m_ProOir = LaunchPos.right;
        }
        // Direction comes from the transform's right vector, as for the launch effect.
        switch (LaunchProType)
        {
            case ProTypeOfLaunch.GeneralPro:
                LaunchOneGeneralPro(m_LaunchPos, m_ProOir);
                break;
            case ProTypeOfLaunch.LaserRayPro:
                LaunchLaserRayPro(m_LaunchPos, m_ProOir);
                break;
        }
        //指定数据使用完毕，下次执行时再重新指定
        m_AssignLaunchDataThisTime = false;
    }
    //-------
    //--发射一个普通子弹
    protected Projectile.BasicProjectile LaunchOneGeneralPro(Vector3 launchPos,Vector3 toward)
    {
        // Spawns from ProPool, then positions, initializes and aims the projectile before applying
        // render order and optional through, bounce and follow behavior.
        SpawnedPro = null;
        Transform newProTrans = ProPool.Spawn(ProPre);
        newProTrans.transform.position = launchPos;
        SpawnedPro = newProTrans.GetComponent<Projectile.BasicProjectile>();
        //init projectile data
        SpawnedPro.InitDataByTrap(ProCamp, RelativeTrap, this);
        SpawnedPro.SetTowardVec(toward);
        SetTrapProRenderSort(SpawnedPro);
        // Recording it lets the collision toggle and recycling reach this projectile later.
        SpawnedProListThisTime.Add(SpawnedPro);
        //指定连带数据
        if (CanThroughTarget)
        { SpawnedPro.CanThrough = true; }
        if (CanBounce)
        { SpawnedPro.CanBounce = true;
            SpawnedPro.AssginBounceEffect(MaxBounceTimes); }
        // Makes the projectile track LaunchPos in both position and facing after launch.
        if(IfProFollowLaunchPos)
        {
            SpawnedPro.StartFollowTargetTrans(LaunchPos);
            SpawnedPro.StartSyncTowardWithATrans(LaunchPos);
        }
        AfterAllProLaunched();
        return SpawnedPro;
    }
    //--发射一束激光
    protected List<Projectile.LaserRayPro> LaunchLaserRayPro(Vector3 rayStartPos,Vector3 towardVec)
    {
        // Builds the laser as a chain: each segment's SetRay starts at the previous segment's end
        // point and bounce direction, or at the launch point and direction for the head, and
        // reports whether another bounce follows.
        List<Projectile.LaserRayPro> newLaser_Ls = new List<Projectile.LaserRayPro>();
        // Starting at -1 allows MaxBounceTimes + 1 segments. Example with MaxBounceTimes 1: the
        // counter is -1, so the head spawns and it becomes 0; 0 < 1, so a second segment spawns
        // and it becomes 1; then the loop stops.
        m_RayBouncedTime = -1;
        bool haveNextBounce = true;
        int newSortInd = 0;
        //----赋初值----
        m_impactInfor.EndPosition = rayStartPos;
        m_impactInfor.NextJumpOrient = towardVec;
        m_impactInfor.LastImpactCenter = new Vector3(-1000,-1000,0);
        // Stops when a segment reports no further bounce or the segment cap is reached.
        while(haveNextBounce && m_RayBouncedTime < MaxBounceTimes ) {
            //---从pool中获取一个激光，初始化数据
            Projectile.LaserRayPro newPro = ProPool.Spawn(ProPre).GetComponent<Projectile.LaserRayPro>();
            newPro.InitDataByTrap(ProCamp,RelativeTrap,this);
            newLaser_Ls.Add(newPro);
            SpawnedPro = newPro;
            SpawnedProListThisTime.Add(newPro);
            //指定连带参数
            if (CanThroughTarget)
            { SpawnedPro.CanThrough = true; }
            if (CanBounce)
            { SpawnedPro.CanBounce = true;
                SpawnedPro.AssginBounceEffect(MaxBounceTimes); }
            //指定渲染层级
            SetTrapProRenderSort(SpawnedPro);
            //指定射线长度和宽度
            newPro.SetRaySizeProperty(RayMaxDistance, RayWidth, RayImageWidth,1);
            newLaser_Ls[newSortInd].RayWidth = RayWidth;
            //返回是否满足反弹条件
            haveNextBounce = newLaser_Ls[newSortInd].SetRay(m_impactInfor.EndPosition,m_impactInfor.NextJumpOrient,m_impactInfor.LastImpactCenter);
            //更新impactInfor
            m_impactInfor = newLaser_Ls[newSortInd].CurrentImpactInfor;

            //检查是否为第一个ray
            if (newSortInd==0)
            {
                // Only the head ray follows LaunchPos; later segments are handed to the head via
                // GetMyDerivedBounceRay.
                newLaser_Ls[0].AssignAsHeadRay();
                //指定连带参数
                if (IfProFollowLaunchPos)
                {
                    newPro.StartFollowTargetTrans(LaunchPos);
                    newPro.StartSyncTowardWithATrans(LaunchPos);
                }
            }
            else//不是第一个ray，指派为衍生ray
            {
                newLaser_Ls[0].GetMyDerivedBounceRay(newLaser_Ls[newSortInd]);
            }
            newSortInd += 1;
            // Without CanBounce only the head segment is spawned, whatever SetRay returned.
            if(CanBounce==false )
            {
                break;
            }
            m_RayBouncedTime += 1;
        }
        AfterAllProLaunched();
        return newLaser_Ls;
    }
    //发射后,不一定要不修改激光射线，而是让激光跟随trap的点位
    protected virtual void AfterAllProLaunched()
    {
        //发射特效
        if(LaunchEffectPre && EffectSpawnTrans)
        {
            // Needs both the prefab and a spawn transform; the effect faces the transform's right
            // vector.
            LaunchEffectObj = SpawnEffectAtSpecPos(LaunchEffectPre, EffectSpawnTrans.position, TypeOfEffectRenderSort.CoverOwner) ;
            LaunchEffectObj.SetEffectToward(EffectSpawnTrans.right);
            if(IfEffectFollowSpawnPos)
            {
                LaunchEffectObj.StarttoFollowTrans(EffectSpawnTrans);
                LaunchEffectObj.StartToSyncTowardWithTrans(EffectSpawnTrans);
            }
            if(IfProSyncRenderWithOwner)
            {
                LaunchEffectObj.SyncRenderSortWithAnObj(MyAvaOwner, SyncWithObjSortType, 6);
            }
        }
        //发射音效
        if(LaunchSFXPre && EffectSpawnTrans)
        {
            // The sound plays only when EffectSpawnTrans is set, even if the prefab is assigned.
            AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, EffectSpawnTrans.position);
        }
        //屏幕震动
        if(ShakeSpeed!=0)
        {
            // Any non-zero ShakeSpeed triggers a shake along the related player's weapon aim
            // direction.
            m_camCtrl.DoCameraShake(RelativeWeapon.RelativePlayer.WeaponAimDir, ShakeSpeed, ShakeDistance, ShakeNumber);
        }
        //检查间隙开关是否启用
        if(IfProFollowLaunchPos)
        {
            // Running makes Update keep driving these modes; FailureAction returns the state to
            // ReadyOrFinished.
            AbActionState = StateOfAbAction.Running;
        }
        if(IfBreakToggleProAtkDuringWork)
        {
            // Each launch restarts an open collision phase from zero.
            m_JudgeOpenFlag = true;
            BreakTogglePassedTime = 0;
            AbActionState = StateOfAbAction.Running;
        }
    }
    //指定pro的渲染层级
    protected void SetTrapProRenderSort(Projectile.BasicProjectile pro)
    {
        if (IfProSyncRenderWithOwner)
        {
            pro.SyncRenderSortWithTargetObj(MyAvaOwner, SyncWithObjSortType);
        }
        else
        {
            // Sorting stays 500 unless SortType picks another value.
            int sortNum = 500;
            switch (SortType)
            {
                case TypeOfSort.AtTop:
                    sortNum = 500;
                    break;
                case TypeOfSort.AtBottom:
                    sortNum = 0;
                    break;
                case TypeOfSort.FixedValue:
                    sortNum = DefSortOrder;
                    break;
                case TypeOfSort.CoverTrap:
                    // Relative to the trap's base sprite. Example: a trap at order 100 gives 105
                    // here and 95 for BehindTrap.
                    sortNum = RelativeTrapAb.MyTrapOwner.BaseSprite.sortingOrder + 5;
                    break;
                case TypeOfSort.BehindTrap:
                    sortNum = RelativeTrapAb.MyTrapOwner.BaseSprite.sortingOrder - 5;
                    break;
                default:
                    break;
            }
            pro.ChangeRenderSortIndex(sortNum);
        }
    }
    protected override void Update()
    {
        base.Update();
        // Both periodic behaviors run only while the action is Running.
        if(AbActionState == StateOfAbAction.Running)
        {
            if(IfProFollowLaunchPos)
            {
                //检查trap是否可以继续开火
                CheckIfCanContinueFire();
            }
            if(IfBreakToggleProAtkDuringWork)
            {
                BreakToggleMyProAtkJudge();
            }
        }
    }
    //检查是否可以继续开火
    protected void CheckIfCanContinueFire()
    {
    }
    //***检查间歇开关期间是否启动关闭射击判定
    protected void BreakToggleMyProAtkJudge()
    {
        // With nothing spawned, the timer does not advance.
        if(SpawnedProListThisTime.Count==0)
        {
            return;
        }
        // Example with both phases at 0.25 s: collision is on for about 0.25 s, then off for 0.25
        // s, and so on. The timer resets to 0 instead of keeping the surplus, so each phase can
        // run up to one frame long.
        BreakTogglePassedTime += Time.deltaTime;
        if (m_JudgeOpenFlag)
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
    //toggle必须在发射并继承后才可开启
    protected virtual void ToggleSpawnedProAtkJudge(bool toggle)
    {
        // The shake sits inside the loop, so reopening collision on three laser segments requests
        // three shakes.
        m_JudgeOpenFlag = toggle;
        for (int i = 0; i < SpawnedProListThisTime.Count; i++)
        {
            SpawnedProListThisTime[i].ToggleProCollision(toggle);
            if (toggle == true && ShakeSpeed != 0)
            {
                m_camCtrl.DoCameraShake(RelativeWeapon.RelativePlayer.WeaponAimDir, ShakeSpeed, ShakeDistance, ShakeNumber);
            }
        }
    }
    public override void FailureAction()
    {
        // Leaving Running stops Update from toggling collision.
        if(IfBreakToggleProAtkDuringWork || IfProFollowLaunchPos)
        { AbActionState = StateOfAbAction.ReadyOrFinished; }
        if(IfDespawnProOnFailOrSusp)
        {
            // Always true in follow or toggle mode; see InitAbActionProperty.
            RecycleSpawnedPro();
        }
        if(IfDespawnEffectOnFail && LaunchEffectObj)
        {
            LaunchEffectObj.TriggerRecycleOutside();
            LaunchEffectObj = null;
        }
    }
    public override void SuspendAction()
    {
        // Suspension is handled exactly like failure.
        FailureAction();
    }
    protected void RecycleSpawnedPro()
    {
        // Each projectile ends naturally, then the list and SpawnedPro are cleared so the next
        // launch starts fresh.
        for(int i=0;i<SpawnedProListThisTime.Count;i++)
        {
            SpawnedProListThisTime[i].EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
        }
        SpawnedProListThisTime.Clear();
        SpawnedPro = null;
    }

}
