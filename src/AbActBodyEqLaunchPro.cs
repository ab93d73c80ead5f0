/*
 * Launches projectiles from a body equipment as one ability action. The base action calls
 * CheckSpecificExtraCond to gate the action and ExecuteAction to run it. ExecuteAction fires one
 * projectile at once, or starts a coroutine that fires one per interval until a count is reached
 * or the action is suspended or fails. Every launch goes through LaunchOnePro, which spawns from
 * the pool, initializes, aims, layers and sound-plays the projectile and records it in
 * SpawnedProList. That list is shared with RecycleSpawnedPro, which ends the projectiles on
 * failure or suspension, and with the radar callback, which hands out tracking targets.
 */
using System.Collections.Generic;
using Pixeye.Unity;
using Projectile;
using UnityEngine;

public class AbActBodyEqLaunchPro : BodyEqAbAction
{
    /// <summary>
    /// Returns true only when a projectile prefab and the related equipment are both set. It
    /// returns false when the facing should come from an independent part that does not exist. It
    /// also returns false when a projectile fired by this same action caused the trigger and
    /// CanBeTriggeredBySelfPro is off.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        var result = false;

        //检查发射pro预置物
        if (TheProPre != null)
        {
            if (RelativeBodyEq == null)
                return false;

            result = true;

            if (LaunchVecType == TypeOfLaunchVec.ByIndiePartToward &&
                RelativeBodyEq.IndiePartObj == null) //检查特殊的朝向
                result = false;

            //检查挂载pAb的特殊发射条件
            if (RelativePAb != null)
            {
                Projectile.BasicProjectile triggerSourcePro = null;
                // For damage triggers the source is the projectile that hurt the owner, and for
                // recycle triggers it is the projectile that hit. Other trigger types leave the
                // source null, which skips the self-trigger check.
                switch (RelativePAb.TriggerActionType)
                {
                    case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva:
                        triggerSourcePro = AvaOwnerAtked.ProHurtMeThisTime;
                        break;

                    case BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle:
                        triggerSourcePro = ProWhichHitTarget;
                        break;
                }

                // Stops a projectile launched by this action from triggering the same action
                // again.
                if (!CanBeTriggeredBySelfPro && triggerSourcePro != null && triggerSourcePro.RelaBELaunchAct != null &&
                    triggerSourcePro.RelaBELaunchAct == this)
                    result = false;
            }
        }

        return result;
    }

    public override void SuspendAction()
    {
        GeneralFuncOnFailOrSusp();
    }

    public override void FailureAction()
    {
        GeneralFuncOnFailOrSusp();
    }


    /// <summary>
    /// Running coroutines are stopped first so that a repeated execution never leaves two launch
    /// loops firing together. Clearing the list only drops the references, so projectiles from
    /// earlier runs keep flying.
    /// </summary>
    protected override void ExecuteAction()
    {
        if (LaunchCoro_UntilNum != null)
            StopCoroutine(LaunchCoro_UntilNum);

        if (LaunchCoro_UntilFail != null)
            StopCoroutine(LaunchCoro_UntilFail);

        SpawnedPro = null;
        SpawnedProList.Clear();

        switch (LaunchType)
        {
            case TypeOfLaunch.JustOne:
                LaunchOnePro();
                break;

            case TypeOfLaunch.OneByOneUntilNum:
                LaunchCoro_UntilNum = StartCoroutine(BreakSpawnTargetNumPro());
                break;

            case TypeOfLaunch.OneByOneUntilActFailByOutside:
                LaunchCoro_UntilFail = StartCoroutine(KeepBreakSpawnPro());
                break;
        }
    }


    /// <summary>
    /// Spawns and fully configures a single projectile. The one-by-one coroutines call this once
    /// per step, so every step repeats the effect, the obstacle check and AfterAllProLaunched.
    /// </summary>
    protected virtual void LaunchOnePro()
    {
        if (LaunchEffectPre != null && EffectPos != null)
        {
            var launchEff = MainLevelScene.EffectPool.Spawn(LaunchEffectPre).GetComponent<EffectAnimObj>();
            launchEff.transform.position = EffectPos.position;

            // The effect sits one order above or below the projectile layer. With an owner
            // sortingOrder of 10 and CoverOwner, the projectile gets 12 and the effect gets 13
            // (covering it) or 11 (beneath it). OnGround puts both the effect and the projectile
            // at 0, whatever the setting.
            var sortAdd = CoverProIfInSameLayer ? 1 : -1;
            switch (EffectSortType)
            {
                case RenderSortOfPro.CoverOwner:
                    launchEff.AssignSpriteRenderSort(RelativeBodyEq.BaseSprite.sortingOrder + 2 + sortAdd);
                    break;

                case RenderSortOfPro.UnderOwner:
                    launchEff.AssignSpriteRenderSort(RelativeBodyEq.BaseSprite.sortingOrder - 2 + sortAdd);
                    break;

                case RenderSortOfPro.OnGround:
                    launchEff.AssignSpriteRenderSort(0);
                    break;
            }
        }


        var newPro = ProPool.Spawn(TheProPre);
        SpawnedPro = newPro.GetComponent<BasicProjectile>();
        // LaunchPos is refreshed on every launch. The follow target, the obstacle check and the
        // sound position all read it later.
        LaunchPos = AssignedLaunchPos;
        newPro.position = LaunchPos.position;


        if (IfDoAccuracyCheck)
            RelativeBodyEq.GeneralAccuracyCheck(SpawnedPro, ProOriVec, OffsetAngle);
        // The later calls (the power-based damage rate, direction correction, follow, flip and
        // sorting) all act on the projectile only after it has been initialized here.
        SpawnedPro.InitDataByBodyEquip(RelativeBodyEq, this); //初始化发射物数据，放在前面
        CheckEffectByPlayerAAbPower(SpawnedPro);


        // The list collects every projectile since the last ExecuteAction. Recycling and radar
        // tracking both work through it.
        SpawnedProList.Add(SpawnedPro);


        //装备朝向的基础发射向量
        switch (LaunchVecType)
        {
            case TypeOfLaunchVec.DefaultByBE:
                ProOriVec = RelativeBodyEq.CurLaunchProVec;
                break;

            case TypeOfLaunchVec.ByCursorVec:
                ProOriVec = RelativeBodyEq.RelativePlayer.AimTargetDir;
                break;

            // A facing other than Left or Right leaves ProOriVec as it was, which is the previous
            // launch's vector or Vector3.right at first.
            case TypeOfLaunchVec.DefaultHorizontal:
                switch (RelativeBodyEq.RelativeAvatar.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Left:
                        ProOriVec = Vector3.left;
                        break;

                    case BasicAvatar.CharacterToward.Right:
                        ProOriVec = Vector3.right;
                        break;
                }

                break;

            case TypeOfLaunchVec.ByAssignedVec:
                ProOriVec = AssignedOriVec;
                break;

            // A missing IndiePartObj is rejected earlier in CheckSpecificExtraCond, so this
            // dereference depends on that check having passed.
            case TypeOfLaunchVec.ByIndiePartToward:
                ProOriVec = RelativeBodyEq.IndiePartObj.CurTowardVec;
                break;

            // An unmatched type keeps the previous ProOriVec.
            default:
                break;
        }

        RelativeBodyEq.GeneralCorrectProVec(SpawnedPro, ProOriVec); //检查朝向


        if (IfNeedProFollowBE)
            SpawnedPro.StartFollowTargetTrans(LaunchPos); //发射物跟随装备


        // Facing Left passes -1 and facing Right passes 1. Any other facing leaves the projectile
        // unflipped.
        if (IfNeedFlipByPlayerToward)
            switch (RelativeBodyEq.RelativeAvatar.CharaToward)
            {
                case BasicAvatar.CharacterToward.Left:
                    SpawnedPro.FlipProByYAxis(-1); //发射物上下翻转
                    break;

                case BasicAvatar.CharacterToward.Right:
                    SpawnedPro.FlipProByYAxis(1); //发射物上下翻转
                    break;
            }

        //设置层级
        var renderValue = RelativeBodyEq.BaseSprite.sortingOrder + 2;
        // Projectile layering follows the owner's sprite. CoverOwner gives owner+2, UnderOwner
        // gives owner-2 and OnGround gives 0, so an owner at 10 yields 12, 8 or 0.
        switch (ProRenderSort)
        {
            case RenderSortOfPro.CoverOwner:
                break;

            case RenderSortOfPro.UnderOwner:
                renderValue = RelativeBodyEq.BaseSprite.sortingOrder - 2;
                break;

            case RenderSortOfPro.OnGround:
                renderValue = 0;
                break;
        }

        SpawnedPro.ChangeRenderSortIndex(renderValue);


        // Sorting sync is applied after the fixed order has been set.
        if (IfSyncRSortWithObj)
            SpawnedPro.SyncRenderSortWithTargetObj(RelativeBodyEq, SyncRSortType);


        //生成在障碍物内的管理
        if (CheckProSpawnPosObs(LaunchPos.position))
            SpawnedPro.SetAsSpawnInObs();


        // This runs once per projectile. In one-by-one modes each step therefore spawns its own
        // radar and plays its own sound.
        AfterAllProLaunched();
    }


    /// <summary>
    /// Fires TargetLaunchNum projectiles and waits after each one, including the last. With a count
    /// of 3 and a 0.5 s break, shots happen at 0, 0.5 and 1.0 s and the coroutine ends at 1.5 s. A
    /// count of zero or less fires nothing.
    /// </summary>
    protected System.Collections.IEnumerator BreakSpawnTargetNumPro()
    {
        AbActionState = StateOfAbAction.Running;


        for (var i = 0; i < TargetLaunchNum; i++)
        {
            GeneralOneByOneLaunchFunc();


            yield return new WaitForSeconds(OneByOneBreakTime);
        }
    }

    /// <summary>
    /// Keeps firing while the state stays Running. GeneralFuncOnFailOrSusp ends the loop by
    /// changing the state and stopping the coroutine.
    /// </summary>
    protected System.Collections.IEnumerator KeepBreakSpawnPro()
    {
        AbActionState = StateOfAbAction.Running;


        while (AbActionState == StateOfAbAction.Running)
        {
            GeneralOneByOneLaunchFunc();


            yield return new WaitForSeconds(OneByOneBreakTime);
        }
    }


    /// <summary>
    /// Applies a uniform scale to the latest projectile only. The scale is taken from Random.Range
    /// between MinProSize and MaxProSize. Only the one-by-one path calls this, so JustOne launches
    /// are never rescaled.
    /// </summary>
    protected void RandomProSize()
    {
        if (!SpawnedPro)
            return;

        var size = Random.Range(MinProSize, MaxProSize);

        SpawnedPro.transform.localScale = Vector3.one * size;
    }

    protected void GeneralOneByOneLaunchFunc()
    {
        LaunchOnePro();

        if (IfRandomProSize)
            RandomProSize();

        // The new interval is picked after the launch, so it sets the length of the wait that
        // follows.
        if (IfRandomBreakTime)
            OneByOneBreakTime = Random.Range(MinBreakTime, MaxBreakTime);
    }


    /// <summary>
    /// Shared by suspension and failure. Setting ReadyOrFinished ends the until-fail loop
    /// condition, and both coroutine handles are stopped in case either is running.
    /// </summary>
    protected void GeneralFuncOnFailOrSusp()
    {
        AbActionState = StateOfAbAction.ReadyOrFinished;

        if (LaunchCoro_UntilNum != null)
            StopCoroutine(LaunchCoro_UntilNum);

        if (LaunchCoro_UntilFail != null)
            StopCoroutine(LaunchCoro_UntilFail);


        if (IfDespawnProOnFailOrSusp)
            RecycleSpawnedPro();
    }

    /// <summary>
    /// Ends every recorded projectile with the Naturally reason, then forgets them all along with
    /// the latest one.
    /// </summary>
    protected void RecycleSpawnedPro()
    {
        for (var i = 0; i < SpawnedProList.Count; i++)
            SpawnedProList[i].EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);

        SpawnedProList.Clear();
        SpawnedPro = null;
    }


    /// <summary>
    /// Tests a small box (half size 0.1, 0.1, 1) at the spawn point against ObsLayer using 3D
    /// physics. A hit marks the projectile as spawned inside an obstacle.
    /// </summary>
    protected virtual bool CheckProSpawnPosObs(Vector3 proSpawnPos)
    {
        var result = Physics.CheckBox(proSpawnPos, m_ObsCheckBoxHalfSize, Quaternion.Euler(ProOriVec), ObsLayer);

        return result;
    }


    /// <summary>
    /// Handles the work done after a launch: optional auto-tracking and the launch sound at the
    /// launch point.
    /// </summary>
    protected virtual void AfterAllProLaunched()
    {
        if (IfAutoTrack)
            SpawnRadarToSearchTrackObj();

        if (LaunchSFXPre)
            AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, LaunchPos.position);
    }


    /// <summary>
    /// Nothing happens without a projectile or a player. The increase rate is
    /// DmgUpRateByOneAAbPoint times the player's current strength, so 0.001 × 200 gives 0.2.
    /// </summary>
    protected void CheckEffectByPlayerAAbPower(BasicProjectile pro)
    {
        if (pro == null || MyPlayer == null)
            return;

        //伤害
        if (IfUpDmgByPlayerAAbPower)
            pro.UpdateProDmgByRate(BasicProjectile.TypeOfProExtraRate.Increase,
                DmgUpRateByOneAAbPoint * MyPlayer.CurAAbStrength);
    }

    /// <summary>
    /// Does nothing unless the radar prefab exists and carries a RadarDetecter. The radar comes
    /// from a pool, so its events are cleared before these handlers are attached. It is placed at
    /// the latest projectile.
    /// </summary>
    protected void SpawnRadarToSearchTrackObj()
    {
        if (!TrackRadarPre)
            return;

        if (!TrackRadarPre.GetComponent<RadarDetecter>())
            return;


        SpawnedTrackRadar = GPComponentPool.Spawn(TrackRadarPre).GetComponent<RadarDetecter>();
        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += RecieveSearchedTrackAva;
        SpawnedTrackRadar.OnSearchEndExtraEvent += DespawnMyRadar;
        SpawnedTrackRadar.transform.position = SpawnedPro.transform.position;


        SpawnedTrackRadar.AssignSearchData(SearchLayerM, SearchRadius, 1);


        SpawnedTrackRadar.StartSearchingTarget();
    }

    /// <summary>
    /// Every recorded projectile that is not already tracking something is aimed at the first
    /// target in the list. An empty result changes nothing, and projectiles that already have a
    /// target keep it.
    /// </summary>
    protected void RecieveSearchedTrackAva(List<GameObject> targetList, List<float> disList)
    {
        if (targetList.Count == 0)
            return;

        for (var i = 0; i < SpawnedProList.Count; i++)
            if (!SpawnedProList[i].CurTrackObj)
                SpawnedProList[i].AssignTrackData(targetList[0].transform, TrackRotSpd, DelayTimeForTrack);
    }

    /// <summary>
    /// Called when the radar's search ends. It stops the search and returns the radar to its pool.
    /// </summary>
    protected void DespawnMyRadar(RadarDetecter radarToDespawn)
    {
        radarToDespawn.StopSearchingTarget();
        radarToDespawn.DespawnSelf();
    }


    [Header("BodyEquipment发射发射物")] [Tooltip("发射方式")] public TypeOfLaunch LaunchType;
    /// <summary>
    /// Persists between launches, so any branch that does not set it reuses the last direction. It
    /// also sets the rotation of the obstacle check box.
    /// </summary>
    protected Vector3 ProOriVec = Vector3.right;


    [Tooltip("发射初始角度偏移量")] public float OffsetAngle = 10f;
    [Tooltip("Pro Pre")] public GameObject TheProPre;

    /// <summary>
    /// Holds every projectile launched since the last ExecuteAction and is emptied by
    /// RecycleSpawnedPro.
    /// </summary>
    public List<BasicProjectile> SpawnedProList = new List<BasicProjectile>();

    [Tooltip("关联的发射点位")] public Transform AssignedLaunchPos;
    protected Transform LaunchPos;


    [Tooltip("发射物的初始朝向方式")] public TypeOfLaunchVec LaunchVecType = TypeOfLaunchVec.DefaultByBE;
    [Tooltip("指定的初始朝向")] public Vector3 AssignedOriVec;

    [Tooltip("是否做朝向偏移")] public bool IfDoAccuracyCheck;

    protected LayerMask ObsLayer = 2048; //地面判定层级
    protected Vector3 m_ObsCheckBoxHalfSize = new Vector3(0.1f, 0.1f, 1f); //地面判定盒范围


    [Tooltip("发射物是否需要跟随装备")] public bool IfNeedProFollowBE;
    [Tooltip("发射物是否要根据玩家面向翻转")] public bool IfNeedFlipByPlayerToward;


    public RenderSortOfPro ProRenderSort = RenderSortOfPro.CoverOwner;
    [Tooltip("是否和一个目标物体同步渲染层级")] public bool IfSyncRSortWithObj;
    [Tooltip("同步渲染层级方式")] public EffectAnimObj.TypeOfSyncWithObjSort SyncRSortType;

    /// <summary>
    /// The most recently launched projectile. RandomProSize and the radar placement read it.
    /// </summary>
    [HideInInspector] public BasicProjectile SpawnedPro;
    [Tooltip("行为Fail或中断时是否回收pro")] public bool IfDespawnProOnFailOrSusp;
    [Tooltip("能否被该act发射的Pro再次触发")] public bool CanBeTriggeredBySelfPro;

    #region 特效音效

    [Foldout("特效/音效 相关", true)] [Header("特效")] [Tooltip("发射时是否需要额外特效")]
    public GameObject LaunchEffectPre;

    [Tooltip("特效生成点位")] public Transform EffectPos;
    [Tooltip("特效遮挡方式")] public RenderSortOfPro EffectSortType = RenderSortOfPro.CoverOwner;
    [Tooltip("与发射物同层级时是否遮挡发射物")] public bool CoverProIfInSameLayer;

    [Header("音效")] [Tooltip("发射时的音效")] public GameObject LaunchSFXPre;

    [Foldout("特效/音效 相关", false)] [HideInInspector] public int TestIndex;

    #endregion


    /// <summary>
    /// Overwritten after each one-by-one launch when IfRandomBreakTime is on.
    /// </summary>
    [Foldout("oneByone 间隔时间", true)] [Tooltip("一个接一个的间隔时间")]
    public float OneByOneBreakTime;


    [Tooltip("是否随机间隔时间")] public bool IfRandomBreakTime;
    [Tooltip("最小间隔时间")] public float MinBreakTime;
    [Foldout("oneByone 间隔时间", false)] [Tooltip("最大间隔时间")] public float MaxBreakTime;


    [Foldout("oneByone 目标个数", true)] [Tooltip("目标发射个数")]
    public int TargetLaunchNum = 1;

    [Tooltip("是否随机目标个数")] public bool IfRandomLaunchNum;
    [Tooltip("")] public int TargetMinLaunchNum = 1;
    [Foldout("oneByone 目标个数", false)] [Tooltip("")] public int TargetMaxLaunchNum = 2;

    [Foldout("oneByone Pro大小", true)] [Tooltip("是否随机Pro的缩放")]
    public bool IfRandomProSize;


    [Tooltip("")] public float MinProSize = 1f;
    [Tooltip("")] public float MaxProSize = 1f;

    /// <summary>
    /// Handles for the two launch loops, stopped before a new execution and on suspension or
    /// failure.
    /// </summary>
    protected Coroutine LaunchCoro_UntilNum;
    protected Coroutine LaunchCoro_UntilFail;

    #region 跟踪

    [Foldout("发射物跟踪效果", true)] [Tooltip("是否自动选择目标跟踪")]
    public bool IfAutoTrack;

    [Tooltip("选择跟踪目标的radar")] public GameObject TrackRadarPre;
    protected RadarDetecter SpawnedTrackRadar;
    [Tooltip("搜寻层级")] public LayerMask SearchLayerM;

    [Tooltip("跟踪的转向速度(角度)")] public float TrackRotSpd = 120f;

    [Tooltip("搜寻半径")] public float SearchRadius = 10f;

    [Foldout("发射物跟踪效果", false)] [Tooltip("发射物启用跟踪的延迟时间")]
    public float DelayTimeForTrack = 0.1f;

    #endregion


    [HideInInspector] public float CritChanceByAAb;
    [HideInInspector] public float DmgRateByAAb = 1f;
    [HideInInspector] public float ProSpdRateByAAb = 1f;
    [HideInInspector] public float HitBackRateByAAb = 1f;

    #region 与player的技能强度加成相关

    [Foldout("与player技能强度加成相关", true)] [Tooltip("是否按照player技能强度提升伤害")]
    public bool IfUpDmgByPlayerAAbPower;

    [Foldout("与player技能强度加成相关", false)] [Tooltip("每一点技能强度提升的伤害比率")]
    public float DmgUpRateByOneAAbPoint = 0.001f;

    protected enum CalcuTypeOfPropRateByAAb
    {
        ByMulti,
        ByPlus
    }


    public enum TypeOfPropRateByAAb
    {
        Increase,
        Reduce
    }

    #endregion


    public enum TypeOfLaunch
    {
        JustOne, //只发一颗
        OneByOneUntilNum, //一个一个的发射直到达到指定数量
        OneByOneUntilActFailByOutside //一个一个的发射直到外部技能失败
    }

    public enum RenderSortOfPro
    {
        CoverOwner, //盖住装备
        UnderOwner, //在装备之下
        OnGround //在地面
    }


    /// <summary>
    /// Selects where LaunchOnePro takes the base direction: the equipment's launch vector, the
    /// player's aim, the owner's facing as pure left or right, AssignedOriVec, or the independent
    /// part's facing.
    /// </summary>
    public enum TypeOfLaunchVec
    {
        DefaultByBE,
        ByCursorVec,
        DefaultHorizontal,
        ByAssignedVec,
        ByIndiePartToward
    }
}
