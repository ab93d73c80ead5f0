/*
 * Fires the player weapon's main attack by spawning pooled projectiles from a muzzle transform,
 * either one projectile or a spread of several. Laser projectiles are built as a chain of ray
 * segments that can bounce. CheckSpecificExtraCond must succeed first, because it resolves the
 * projectile component and picks the general or laser path that ExecuteAction then takes. Each
 * projectile spawned in one shot goes into SpawnedProListThisFire, which later steps share: heat,
 * passive-ability triggers, tracking radar, muzzle obstruction checks and the on/off cycling of
 * hit detection in Update. Projectiles that follow the weapon or cycle hit detection put the
 * action in the Running state, and for those InitAbActionProperty forces failure or suspension to
 * end and clear them.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using DG.Tweening;
using Pixeye.Unity;

/// <summary>
/// 默认主攻击方式
/// </summary>
public class AbActWeaponLaunchPro : BasicAbAction
{
    [Header("武器发射pro Act")]
    [Tooltip("当前选用的发射物")]
    public GameObject TheProPre;
    /// <summary>
    /// Filled by CheckSpecificExtraCond from TheProPre; it stays null until that check has run.
    /// </summary>
    protected Projectile.BasicProjectile theProPreSc;
    [Tooltip("在武器上的开火点位")]
    public Transform LaunchPosOnWeapon;
    [HideInInspector]
    public ProTypeOfLaunch LaunchProType;
    /// <summary>
    /// 行为生效期间生成的pro List
    /// </summary>
    [HideInInspector]
    public List<Projectile.BasicProjectile> SpawnedProListThisFire = new List<Projectile.BasicProjectile>();
    /// <summary>
    /// The mask has only layer 11 set and is used for every muzzle obstruction box test.
    /// </summary>
    protected LayerMask ObsLayer = 1 << 11;
    /// <summary>
    /// Half-extents of the box tested at the muzzle: 0.2 by 0.2 across and 2 deep along Z.
    /// </summary>
    protected Vector3 m_ObsCheckBoxHalfSize = new Vector3(0.1f, 0.1f, 1.0f);

    [Tooltip("发射物散布类型")]
    public StyleOfProSpread ProSpreadStyle;  
    /// <summary>
    /// Forced to true at init when projectiles follow the weapon or hit detection is cycled.
    /// </summary>
    [Tooltip("行为Fail或中断时是否回收pro")]
    public bool IfDespawnProOnFailOrSusp;
    /// <summary>
    /// Last projectile spawned; the tracking radar is placed at its position.
    /// </summary>
    [HideInInspector]
    public Projectile.BasicProjectile SpawnedPro;
    /// <summary>
    /// 发射物默认朝向
    /// </summary>
    [Tooltip("发射物默认朝向")]
    public DefaultTowardOfPro ProDefaultToward;
    [Tooltip("pro生成时是否随武器翻转")]
    public bool IfFlipProWithWeapon;

    #region 激光类pro
    /// <summary>
    /// RayMaxDistance, RayWidth and RayImageWidth are handed to every laser segment through
    /// SetRaySizeProperty.
    /// </summary>
    [Foldout("激光发射物相关", true)]
    [Tooltip("射线最大长度")]
    public float RayMaxDistance = 200;
    [Tooltip("射线判定宽度(指一半)")]
    public float RayWidth = 0.25f;
    [Tooltip("激光表现图片宽度")]
    public float RayImageWidth = 0.5f;
    /// <summary>
    /// Non-null when the prefab carries LaserRayPro, which sends launches down the laser path.
    /// </summary>
    protected Projectile.LaserRayPro m_LaserRayPreSc;
    [Foldout("激光发射物相关", false)]
    [HideInInspector]
    public int m_RayBouncedTime = 0;
    /// <summary>
    /// Carries the end point, next direction and last impact center from one ray segment into the
    /// next.
    /// </summary>
    protected Projectile.LaserRayPro.ImpactInfor m_impactInfor;
    #endregion

    #region  pro散布相关
    [Foldout("pro散布相关", true)]
    [Tooltip("是否存在发射精准度(若是散射型则不起作用)")]
    public bool IfAccuracyWork = true;
    [Header("散射相关")]
    [Tooltip("散射一次攻击发射物数量")]
    public int ScatterProNum = 2;
    [Tooltip("散射角度（总的散射范围角度）")]
    public float ScatterAngle = 35;
    [Tooltip("散射方向随机程度")]
    [Range(0.0f, 1.0f)]
    public float ScatterAngleRandomIntensity = 0.5f;
    /// <summary>
    /// Rebuilt by CalcuScatterSpreadVec on every scatter shot, with one direction per projectile.
    /// </summary>
    protected List<Vector3> DecidedScatterVecList = new List<Vector3>();
    [Foldout("pro散布相关", false)]
    [HideInInspector]
    public float ProSpdReduceParam = 0;
    /// <summary>
    /// 一些暂存的方向信息
    /// </summary>
    protected Vector3 tempProSpreadToward;
    #endregion

    #region 发射物基础特性相关
    [Foldout("发射物基础特性设定", true)]
    [Tooltip("可否穿透")]
    public bool CanThroughTarget = false;
    [Tooltip("可否弹跳(laserRay型若要弹跳，需要此处开启)")]
    public bool CanBounce = false;
    [Foldout("发射物基础特性设定", false)]
    [Tooltip("重新指定最大可弹跳次数")]
    public int MaxBounceTimes = 1;
    /// <summary>
    /// Both toggle phase durations are clamped to at least 0.05 seconds at init.
    /// </summary>
    [Tooltip("pro判定开启时间")]
    public float ProJudgeOpenTime = 0.25f;
    [Tooltip("pro判定关闭时间")]
    public float ProJudgeCloseTime = 0.25f;
    #endregion

    #region 发射物跟随武器相关
    [Foldout("发射物跟随武器相关", true)]
    [Tooltip("生成的pro是否跟随武器(与发射点同步位置与朝向，且随武器翻转时翻转)")]
    public bool IfProFollowWeapon = false;
    [Tooltip("若pro跟随发射点，是否保持检测发射点被障碍物遮挡")]
    public bool IfKeepCheckLaunchPosInObs = false;
    [Header("间歇开关攻击判定")]
    [Tooltip("act生效期间是否间歇开关pro攻击判定")]
    public bool IfBreakToggleProAtkDuringWork = false;
    /// <summary>
    /// The bool below tells whether the spawned projectiles' hit detection is currently on;
    /// ToggleSpawnedProAtkJudge sets it at every flip.
    /// </summary>
    [Foldout("发射物跟随武器相关", false)]
    [HideInInspector]
    public bool m_JudgeOpenFlag = true;
    /// <summary>
    /// Seconds spent in the current toggle phase; it is reset to 0 at every flip and on every shot.
    /// </summary>
    protected float BreakTogglePassedTime = 0;
    #endregion

    #region 发射物跟踪效果
    /// <summary>
    /// Sets CanTrack on general projectiles and spawns a search radar after every shot.
    /// </summary>
    [Foldout("发射物跟踪效果", true)]
    [Tooltip("是否自动选择目标跟踪")]
    public bool IfAutoTrack;
    [Tooltip("选择跟踪目标的radar")]
    public GameObject TrackRadarPre;
    protected RadarDetecter SpawnedTrackRadar;
    [Tooltip("搜寻层级")]
    public LayerMask SearchLayerM;
    [Tooltip("跟踪的转向速度(角度)")]
    public float TrackRotSpd = 120;
    [Tooltip("搜寻半径")]
    public float SearchRadius = 10;
    [Foldout("发射物跟踪效果", false)]
    [Tooltip("发射物启用跟踪的延迟时间")]
    public float DelayTimeForTrack = 0.1f;
    #endregion

    #region 发射特效/音效相关
    [Foldout("发射特效/音效相关", true)]
    [Tooltip("发射特效")]
    public GameObject LaunchEffectPre;
    protected EffectAnimObj LaunchEffectObj;
    [Tooltip("特效点位(右方向为正方向)")]
    public Transform EffectSpawnTrans;
    [Tooltip("特效是否跟随点位(音效也跟随)")]
    public bool IfEffectFollowSpawnPos;

    [Foldout("发射特效/音效相关", false)]
    [Tooltip("发射音效")]
    public GameObject LaunchSFXPre;
    #endregion

    #region 屏幕震动相关
    [Foldout("屏幕震动相关", true)]
    [Tooltip("是否随机震动方向（默认方向为武器朝向）")]
    public bool IfRandomShakeToward;
    [Tooltip("震动速度")]
    public float ShakeSpeed;
    [Tooltip("震动距离")]
    public float ShakeDistance;

    [Foldout("屏幕震动相关", false)]
    [Tooltip("震动次数")]
    public int ShakeNumber;
    /// <summary>
    /// Cached at init and used by FireShake.
    /// </summary>
    protected CameraController m_camCtrl;
    #endregion

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        m_camCtrl = MainLevelScene.Instance.MainCamControl;
        // Inspector values are clamped so later loops and timers stay in range: at least one
        // bounce, two scatter projectiles and 0.05 seconds per toggle phase; two scatter
        // projectiles also keep the per-projectile angle division away from zero.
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
        // Projectiles that stay attached to the weapon or keep toggling hit detection always get
        // recycled on failure or suspension.
        if (IfProFollowWeapon || IfBreakToggleProAtkDuringWork)
        {
            IfDespawnProOnFailOrSusp = true;
        }
    }

    /// <summary>
    /// relative pro activated and weapon
    /// </summary>
    /// <returns></returns>
    protected override bool CheckSpecificExtraCond()
    {
        // The check succeeds only with a weapon, a prefab carrying BasicProjectile and a launch
        // point. On success it caches that component and sets LaunchProType, which LaunchThePro
        // switches on.
        bool flag = false;
        if (RelativeWeapon && TheProPre
             && LaunchPosOnWeapon)
        {
            //1.获取relative pro pre
            theProPreSc = TheProPre.GetComponent<Projectile.BasicProjectile>();
            if (theProPreSc)
            {
                flag = true;
            }
        }
        //2.check pro type
        if (flag)
        {
            // A prefab that also carries LaserRayPro takes the laser path; any other projectile is
            // launched as a general one.
            m_LaserRayPreSc = theProPreSc.gameObject.GetComponent<Projectile.LaserRayPro>();
            if (m_LaserRayPreSc)
            {
                LaunchProType = ProTypeOfLaunch.LaserRayPro;
            }
            else
            {
                LaunchProType = ProTypeOfLaunch.GeneralPro;
            }
        }

        return flag;
    }

    protected override void ExecuteAction()
    {
        //1.acquire num of total pros
        SpawnedProListThisFire.Clear();

        // Because the list was just cleared, it holds only this shot's projectiles. The direction
        // starts as the player's weapon aim and becomes world right when ProDefaultToward is
        // Right.
        Vector3 aimVec = MyPlayer.WeaponAimDir;

        //1.获取发射物默认发射方向
        DefaultTowardOfPro tempProTowardType = ProDefaultToward;
        switch (tempProTowardType)
        {
            case DefaultTowardOfPro.WeaponAnimVec:
                break;
            case DefaultTowardOfPro.Right:
                aimVec = Vector3.right;
                break;
        }
        //2.根据发射物散布类型，决定散射产生pro list
        var tempStyleOfSpread = ProSpreadStyle;
        switch (tempStyleOfSpread)
        {
            case StyleOfProSpread.SinglePro:
                LaunchThePro(LaunchPosOnWeapon.position, aimVec);
                break;
            case StyleOfProSpread.Scatter:
                //1.生成spreadmap
                tempProSpreadToward = aimVec;
                // This fills DecidedScatterVecList with exactly ScatterProNum directions, so the
                // index check below always passes and the fallback set just above goes unused.
                CalcuScatterSpreadVec(aimVec);
                //2.按num生成pros
                for (int i = 0; i < ScatterProNum; i++)
                {
                    if (i <= DecidedScatterVecList.Count - 1)
                    {
                        //取最新计算的地图vec(加减scatter
                        tempProSpreadToward = DecidedScatterVecList[i];
                    }

                    LaunchThePro(LaunchPosOnWeapon.position, tempProSpreadToward);
                }
                // Speed reduction runs only for scatter shots, after all of its projectiles exist.
                for (int y = 0; y < SpawnedProListThisFire.Count; y++)
                {
                    RandomReduceProSpd(SpawnedProListThisFire[y]);
                }
                break;
        }

        // Runs once per shot after every projectile exists, so heat, triggers, effects and shake
        // happen once whatever the projectile count.
        AfterAllProLaunched();
    }
    #region 发射具体Pro相关
    /// <summary>
    /// 发射指定Pro
    /// </summary>
    protected void LaunchThePro(Vector3 launchPos, Vector3 toward)
    {
        // Routes by the type chosen in CheckSpecificExtraCond; the laser path can spawn several
        // segments for one call.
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
    /// default launch pro act
    /// </summary>
    /// <returns></returns>
    protected Projectile.BasicProjectile LaunchOneGeneralPro(Vector3 launchPos, Vector3 toward)
    {
        SpawnedPro = null;

        //1.生成对应Pro
        Transform spawnedPro = ProPool.Spawn(TheProPre);
        spawnedPro.transform.position = launchPos;
        SpawnedPro = spawnedPro.GetComponent<Projectile.BasicProjectile>();
        SpawnedPro.InitDataByWeapon(RelativeWeapon, this);
        SpawnedPro.SetTowardVec(toward);
        // Weapon accuracy adjusts the direction only for single shots; scatter shots keep the
        // directions computed in CalcuScatterSpreadVec.
        if (ProSpreadStyle == StyleOfProSpread.SinglePro)
        {
            RelativeWeapon.CheckProTowardByAccuracy(SpawnedPro);
        }
        // Adding the projectile here lets AfterAllProLaunched, tracking, toggling and recycling
        // reach it.
        SpawnedProListThisFire.Add(SpawnedPro);

        if (CanThroughTarget)
        {
            SpawnedPro.CanThrough = true;
        }
        //3.1可弹跳
        if (CanBounce)
        {
            SpawnedPro.CanBounce = true;
            SpawnedPro.AssginBounceEffect(MaxBounceTimes);
        }
        //3.2可跟踪
        if (IfAutoTrack)
        {
            SpawnedPro.CanTrack = true;
        }
        //3.3武器翻转时，pro跟随翻转
        if (IfFlipProWithWeapon)
        {
            // A facing that is neither Right nor Left leaves the projectile unflipped.
            var weaponToward = RelativeWeapon.RelativeAvatar.CharaToward;
            switch (weaponToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    SpawnedPro.FlipProByYAxis(1);
                    break;
                case BasicAvatar.CharacterToward.Left:
                    SpawnedPro.FlipProByYAxis(-1);
                    break;
            }
        }
        //3.4设置是否跟随武器
        if (IfProFollowWeapon)
        {
            RelativeWeapon.AddMyFollowPro(SpawnedPro, LaunchPosOnWeapon);
        }

        //4.判断射出位置是否就在障碍物内(枪口，枪管)，简单位置矩形判断
        if (CommonProjectileCheck.CheckProSpawnPosObs(LaunchPosOnWeapon.position, m_ObsCheckBoxHalfSize, Vector3.forward, RelativeWeapon.transform.rotation, ObsLayer))
        {
            SpawnedPro.SetAsSpawnInObs();
        }

        return SpawnedPro;
    }
    protected List<Projectile.LaserRayPro> LaunchLaserRayPro(Vector3 rayStartPos, Vector3 towardVec)
    {
        List<Projectile.LaserRayPro> returnList = new List<Projectile.LaserRayPro>();
        // Starting at -1 and counting up at the end of each pass allows up to MaxBounceTimes + 1
        // segments. With MaxBounceTimes 1, passes run at -1 and 0, which gives a head ray plus one
        // bounce.
        m_RayBouncedTime = -1;
        bool ifKeepToSet = true;
        int tempIndex = 0;
        m_impactInfor.EndPosition = rayStartPos;
        m_impactInfor.NextJumpOrient = towardVec;
        m_impactInfor.LastImpactCenter = new Vector3(-1000, -1000, 0);
        bool ifAlreadyAddAccuracy = false;
        // The loop ends when a segment's SetRay returns false, when the muzzle is obstructed or
        // when the bounce cap is reached; without CanBounce only the head ray is made.
        while (ifKeepToSet && m_RayBouncedTime < MaxBounceTimes)
        {
            //1.spawn a laserRay
            var spawnedPro = ProPool.Spawn(TheProPre).GetComponent<Projectile.LaserRayPro>();
            //1.1.根据武器精准度得到改变后的的LaunchTowardVec
            if (IfAccuracyWork)
            {
                // The accuracy offset is applied once, to the head ray's direction; later segments
                // take the directions carried over in m_impactInfor.
                if (!ifAlreadyAddAccuracy)
                {
                    //1.1.1.先生成偏移角度
                    float tempAccOffsetValue = Random.Range(-RelativeWeapon.CurAccuracy, RelativeWeapon.CurAccuracy);
                    //1.1.1.再做偏移
                    Vector3 tempVec = Quaternion.Euler(0, 0, tempAccOffsetValue) * towardVec;
                    m_impactInfor.NextJumpOrient = tempVec;

                    ifAlreadyAddAccuracy = true;
                }
            }
            //2.set up spawnedPro data
            spawnedPro.InitDataByWeapon(RelativeWeapon, this);
            returnList.Add(spawnedPro);
            SpawnedPro = spawnedPro;
            SpawnedProListThisFire.Add(spawnedPro);

            if (CanThroughTarget)
            {
                SpawnedPro.CanThrough = true;
            }
            //3.1可弹跳
            if (CanBounce)
            {
                SpawnedPro.CanBounce = true;
                SpawnedPro.AssginBounceEffect(MaxBounceTimes);
            }

            //5.assign property and set ray pos
            spawnedPro.SetRaySizeProperty(RayMaxDistance, RayWidth, RayImageWidth, 1f);
            //5.1.handle bounce
            returnList[tempIndex].RayWidth = RayWidth;
            // Each segment starts at the previous end point and follows the current direction. Its
            // result decides whether the loop continues, and its CurrentImpactInfor seeds the next
            // pass.
            ifKeepToSet = returnList[tempIndex].SetRay(
                             m_impactInfor.EndPosition,//changed in set ray
                             m_impactInfor.NextJumpOrient,//usued it as nextImpactOrient in setRay function
                             m_impactInfor.LastImpactCenter
                             );
            m_impactInfor = returnList[tempIndex].CurrentImpactInfor;
            // Only the head ray follows the weapon and gets the muzzle test; if the muzzle is
            // obstructed, no further segments are spawned.
            if (tempIndex == 0)
            {
                returnList[0].AssignAsHeadRay();

                //3.处理跟随
                if (IfProFollowWeapon)
                {
                    RelativeWeapon.AddMyFollowPro(returnList[0], LaunchPosOnWeapon);
                }
                //4.判断射出位置是否就在障碍物内(枪口，枪管)，简单位置矩形判断
                if (CommonProjectileCheck.CheckProSpawnPosObs(LaunchPosOnWeapon.position, m_ObsCheckBoxHalfSize, Vector3.forward, RelativeWeapon.transform.rotation, ObsLayer))
                {
                    returnList[0].SetAsSpawnInObs();
                    ifKeepToSet = false;
                }
            }
            else//2.多个ray之间，处理下一个ray和上个ray的衍生关系
            {
                // Later segments are registered with the head ray as its derived bounce rays.
                returnList[0].GetMyDerivedBounceRay(returnList[tempIndex]);
            }
            tempIndex++;
            // Without bounce the loop exits right after the head ray, before the counter moves.
            if (!CanBounce)
            {
                break;
            }
            //止损，弹过几次退出
            m_RayBouncedTime++;
        }//while

        return returnList;
    }
    /// <summary>
    /// 外部添加发射列表
    /// </summary>
    /// <param name="pro"></param>
    public void AddExtraSpawnedProByOutside(Projectile.BasicProjectile pro)
    {
        // Duplicates are skipped so that the loops over this shot's list do not reach the same
        // projectile twice.
        if (SpawnedProListThisFire.Contains(pro) == false)
        {
            SpawnedProListThisFire.Add(pro);
        }
    }
    public void RemoveSpawnedProByOutside(Projectile.BasicProjectile pro)
    {
        // Removes only the first match and does nothing when the projectile is absent.
        SpawnedProListThisFire.Remove(pro);
    }
    #endregion
    #region 一些属性计算
    #region 散射属性有关
    /// <summary>
    /// 一次散布时，散布能力大小的计算
    /// </summary>
    /// <param name="baseVec"></param>
    protected void CalcuScatterSpreadVec(Vector3 baseVec)
    {
        DecidedScatterVecList.Clear();

        // Rotating the base direction by minus half the scatter angle gives one edge of the fan;
        // each slot is then measured from that edge.
        var baseScatterVec1 = Quaternion.AngleAxis(-ScatterAngle / 2.0f, Vector3.forward) * baseVec;
        // With ScatterAngle 35 and ScatterProNum 2, perAngle is 17.5, so the slots start at -17.5
        // and 0 degrees from the aim. Each projectile is then turned by half a slot, 8.75 degrees,
        // times a random rate.
        float perAngle = ScatterAngle / ScatterProNum;

        Vector3 tempVec = baseScatterVec1;
        Vector3 tempBaseVec = baseScatterVec1;
        // Intensity 0.5 gives a limit of 0.4, so the rate is 0.6 to 1.4 and the offset is 5.25 to
        // 12.25 degrees. The limit never exceeds 0.8, so every projectile stays inside its own
        // slot, and intensity 0 puts each one at its slot center.
        float tempAngleRateLimit = Mathf.Lerp(0, 0.8f, ScatterAngleRandomIntensity);
        for (int i = 0; i < ScatterProNum; i++)
        {
            //1.方向vec首先要与baseVec对齐，即大概范围的正中央
            tempBaseVec = Quaternion.AngleAxis(perAngle * i, Vector3.forward) * baseScatterVec1;
            //2.随机正负百分灵敏度角度范围影响
            float tempOffsetAngle = perAngle / 2;
            float tempOffsetRandomRate
                = Random.Range(1 - tempAngleRateLimit, 1 + tempAngleRateLimit);
            tempVec = Quaternion.AngleAxis(tempOffsetAngle * tempOffsetRandomRate, Vector3.forward) * tempBaseVec;
            DecidedScatterVecList.Add(tempVec);
        }
    }
    protected void RandomReduceProSpd(Projectile.BasicProjectile pro)
    {
        // Half the time (a roll below 0.5) the projectile's speed is reduced by a random rate
        // between 0.05 and 0.12; otherwise it is left alone.
        float tempValue = Random.Range(0.0f, 1.0f);
        float tempSpeedReduce = Random.Range(0.05f, 0.12f);
        if (tempValue < 0.5f)
        {
            pro.UpdateProSpdByRate(Projectile.BasicProjectile.TypeOfProExtraRate.Reduce, tempSpeedReduce);
        }
    }
    #endregion

    #endregion

    #region fire后操作
    /// <summary>
    /// Steps that run once per ExecuteAction, in order: heat, optional tracking radar, attack
    /// triggers on the weapon and the player with this shot's projectiles, launch effect and sound,
    /// camera shake, and finally the Running state for follow or toggle modes.
    /// </summary>
    protected virtual void AfterAllProLaunched()
    {
        //1.增加热量
        RelativeWeapon.IncreaseHeat();

        //自动选择追踪目标
        if (IfAutoTrack)
        {
            SpawnRadarToSearchTrackObj();
        }

        //judge触发
        RelativeWeapon.TriggerOnAtkLocPAb(SpawnedProListThisFire);
        RelativeWeapon.RelativePlayer.TriggerOnAtkPAb(SpawnedProListThisFire);

        //声音特效
        //1.效果
        if (LaunchEffectPre && EffectSpawnTrans)
        {
            // The effect is drawn over its owner, aimed along the spawn point's right axis and
            // then flipped to match the character's facing.
            LaunchEffectObj = SpawnEffectAtSpecPos(LaunchEffectPre, EffectSpawnTrans.position, TypeOfEffectRenderSort.CoverOwner);

            //1.默认朝向为右面
            //2.assign dir
            LaunchEffectObj.SetEffectToward(EffectSpawnTrans.right);
            //3.按父亲朝向翻转
            var weaponToward = RelativeWeapon.RelativeAvatar.CharaToward;
            switch (weaponToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    LaunchEffectObj.FlipOnYAxis(1);
                    break;
                case BasicAvatar.CharacterToward.Left:
                    LaunchEffectObj.FlipOnYAxis(2);
                    break;
            }
            //3.指定跟踪特效
            if (IfEffectFollowSpawnPos)
            {
                //变换点position赋值在effect内部了
                LaunchEffectObj.StarttoFollowTrans(EffectSpawnTrans);
            }
        }

        //2.音效
        if (LaunchSFXPre)
        {
            // Sound plays at the weapon position; with IfEffectFollowSpawnPos set, it then follows
            // the weapon object, not the effect spawn point.
            SoundEffectObj tempSFX = AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, RelativeWeapon.transform.position);
            if (IfEffectFollowSpawnPos)
            {
                if (tempSFX)
                {
                    tempSFX.StartToFollowTargetObj(RelativeWeapon.gameObject);
                }
            }
        }

        //3.屏幕震动
        FireShake();

        //1.标注为认为进行中
        if (IfProFollowWeapon)
        {
            // Running is what makes Update keep checking the muzzle and toggling hit detection
            // after the shot.
            AbActionState = StateOfAbAction.Running;
        }
        //3.若启用时，间歇开始攻击判定，将状态设为进行中
        if (IfBreakToggleProAtkDuringWork)
        {
            // Each shot restarts the toggle cycle in the open phase with a fresh timer.
            m_JudgeOpenFlag = true;
            BreakTogglePassedTime = 0;
            AbActionState = StateOfAbAction.Running;
        }
    }
    protected void FireShake()
    {
        // A ShakeSpeed of 0 turns shake off. Otherwise the shake direction is the player's aim, or
        // a random unit vector in the XY plane when IfRandomShakeToward is set.
        if (ShakeSpeed != 0)
        {
            Vector3 tempDireciton = RelativeWeapon.RelativePlayer.WeaponAimDir;
            //选择随机方向
            if (IfRandomShakeToward)
            {
                tempDireciton = Random.insideUnitCircle.normalized;
            }
            m_camCtrl.DoCameraShake(tempDireciton, ShakeSpeed, ShakeDistance, ShakeNumber);
        }
    }
    /// <summary>
    /// 间歇开关攻击判定逻辑
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Nothing runs unless the state is Running, which AfterAllProLaunched sets only for follow
        // or toggle modes.
        if (AbActionState == StateOfAbAction.Running)
        {
            //1.pro跟随武器有关             
            if (IfProFollowWeapon)
            {
                //1.检查发射处是否碰撞地板
                if (IfKeepCheckLaunchPosInObs)
                {
                    CheckFirePosIfInObsDuringProFollow();
                }
            }
            //2.间歇开关攻击判定
            if (IfBreakToggleProAtkDuringWork)
            {
                BreakToggleMyProAtkJudge();
            }
        }
    }

    /// <summary>
    /// pro跟随武器时，依旧繼續檢查發射點是否被障礙物遮擋
    /// </summary>
    protected void CheckFirePosIfInObsDuringProFollow()
    {
        // The muzzle box test is repeated every frame and sets or clears the in-obstacle mark on
        // bullets and laser head rays; other projectiles, including bounce segments, are left as
        // they are.
        if (CommonProjectileCheck.CheckProSpawnPosObs(LaunchPosOnWeapon.position, m_ObsCheckBoxHalfSize, Vector3.forward, RelativeWeapon.transform.rotation, ObsLayer))
        {
            for (int i = 0; i < SpawnedProListThisFire.Count; i++)
            {
                var tempPro = SpawnedProListThisFire[i];
                //general pro
                if (tempPro.ProjectileType == Projectile.BasicProjectile.TypeOfProjectile.Bullet)
                {
                    tempPro.SetAsSpawnInObs();
                }
                else
                {
                    //laser head ray,under assumption that only head ray appears,if not check headRay only,the act will not anti col
                    if (tempPro.IsLaserRayPro && tempPro.GetComponent<Projectile.LaserRayPro>().IsHeadRay)
                        tempPro.SetAsSpawnInObs();
                }
            }
        }
        else
        {
            for (int i = 0; i < SpawnedProListThisFire.Count; i++)
            {
                var tempPro = SpawnedProListThisFire[i];
                if (tempPro.ProjectileType == Projectile.BasicProjectile.TypeOfProjectile.Bullet)
                {
                    tempPro.SetAsNotSpawnInObs();
                }
                else
                {
                    if (tempPro.IsLaserRayPro && tempPro.GetComponent<Projectile.LaserRayPro>().IsHeadRay)
                        tempPro.SetAsNotSpawnInObs();
                }
            }
        }
    }
    /// <summary>
    /// 间歇式判定(openFlag是说明是否己方行为判定开启)
    /// 
    /// 间歇接着的逻辑是bool变化时，开关攻击判定
    /// </summary>
    protected void BreakToggleMyProAtkJudge()
    {
        // With no projectiles there is nothing to toggle, and the timer does not advance.
        if(SpawnedProListThisFire.Count == 0)
        {
            return;
        }
        // The phases alternate: with both times at 0.25, hit detection is on for 0.25 s, then off
        // for 0.25 s, and so on. The timer resets to 0 at each flip, so any overshoot within a
        // frame is dropped.
        BreakTogglePassedTime += Time.deltaTime;
        if (m_JudgeOpenFlag == true)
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
    /// 开关攻击判定
    /// </summary>
    /// <param name="toggle"></param>
    protected virtual void ToggleSpawnedProAtkJudge(bool toggle)
    {
        m_JudgeOpenFlag = toggle;
        // A reopening costs heat like a new shot, but shake and attack triggers repeat only when
        // at least one projectile reports CanJudgeTrigger after the toggle; closing does neither.
        int spawnedProWithColNum = 0;
        //停用碰撞反应
        for (int i = 0; i < SpawnedProListThisFire.Count; i++)
        {
            SpawnedProListThisFire[i].ToggleProCollision(toggle);
            if (SpawnedProListThisFire[i].CanJudgeTrigger)
                spawnedProWithColNum++;
        }
        //只有重新开下denflag才处理
        if (toggle == true)
        {
            //1.增加热量
            RelativeWeapon.IncreaseHeat();

            //if effectivePro Num > 0
            if (spawnedProWithColNum >= 1)
            {
                //震动
                FireShake();
                //judge触发
                RelativeWeapon.TriggerOnAtkLocPAb(SpawnedProListThisFire);
                RelativeWeapon.RelativePlayer.TriggerOnAtkPAb(SpawnedProListThisFire);
            }
        }
    }

    #endregion

    #region TrackControl
    /// <summary>
    /// 搜寻radar
    /// </summary>
    protected void SpawnRadarToSearchTrackObj()
    {
        // Returns without doing anything when there is no radar prefab or the prefab lacks
        // RadarDetecter.
        if (TrackRadarPre == null)
        {
            return;
        }
        if (TrackRadarPre.GetComponent<RadarDetecter>() == null)
        {
            return;
        }

        SpawnedTrackRadar = GPComponentPool.Spawn(TrackRadarPre).GetComponent<RadarDetecter>();
        // Old handlers are cleared before subscribing, so only this action's callbacks get
        // results, and DespawnMyRadar runs when the search ends.
        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += RecieveSearchedTrackAva;
        SpawnedTrackRadar.OnSearchEndExtraEvent += DespawnMyRadar;
        // The search is centered on SpawnedPro, the last projectile spawned in this shot, with
        // radius SearchRadius.
        SpawnedTrackRadar.transform.position = SpawnedPro.transform.position;
        SpawnedTrackRadar.AssignSearchData(SearchLayerM, SearchRadius, 1);

        SpawnedTrackRadar.StartSearchingTarget();
    }
    /// <summary>
    /// 接收到搜寻到的追踪目标
    /// </summary>
    protected void RecieveSearchedTrackAva(List<GameObject> targetList, List<float> disList)
    {
        //若视野内无对象，则TargetList将为空！
        if (targetList.Count == 0)
        {
            return;
        }

        //2.为所有当前发射物assgin trackdata
        for (int i = 0; i < SpawnedProListThisFire.Count; i++)
        {
            // Each projectile from this shot that has no target gets the first listed target;
            // projectiles already tracking keep their own.
            if (SpawnedProListThisFire[i].CurTrackObj == null)
            {
                SpawnedProListThisFire[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack);
            }
        }
    }
    protected void DespawnMyRadar(RadarDetecter radarToDespawn)
    {
        radarToDespawn.StopSearchingTarget();
        radarToDespawn.DespawnSelf();
    }
    #endregion

    /// <summary>
    /// Does not call the base. Only toggle mode resets the state to ReadyOrFinished, and
    /// projectiles are ended only when IfDespawnProOnFailOrSusp is set.
    /// </summary>
    public override void FailureAction()
    {
        if (IfBreakToggleProAtkDuringWork)
        {
            AbActionState = StateOfAbAction.ReadyOrFinished;
        }
        //若act要求回收
        if (IfDespawnProOnFailOrSusp)
        {
            RecycleSpawnedPro();
        }
    }
    public override void SuspendAction()
    {
        // Suspension is handled exactly like failure.
        FailureAction();
    }

    protected void RecycleSpawnedPro()
    {
        // Each projectile is ended with the natural end type. Then the list and SpawnedPro are
        // cleared so later toggles, checks and triggers find no old entries.
        for (int i = 0; i < SpawnedProListThisFire.Count; i++)
        {
            SpawnedProListThisFire[i].EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
        }
        SpawnedProListThisFire.Clear();

        SpawnedPro = null;
    }

    /// <summary>
    /// Chooses ExecuteAction's starting direction: the player's weapon aim, or world right.
    /// </summary>
    public enum DefaultTowardOfPro
    {
        /// <summary>
        /// 默认为动作动画向量
        /// </summary>
        WeaponAnimVec,
        Right,
    }
    /// <summary>
    /// Picked by CheckSpecificExtraCond depending on whether the prefab carries LaserRayPro.
    /// </summary>
    public enum ProTypeOfLaunch
    {
        GeneralPro,
        LaserRayPro,
    }
    public enum StyleOfProSpread
    {
        SinglePro,
        Scatter,
    }
}
