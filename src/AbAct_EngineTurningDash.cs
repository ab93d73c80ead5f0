/*
 * Drives a dash through three speed stages: SpdUp along SpdUpCurve, ConstantSpd at DashMaxSpeed,
 * and SpdDown along SpdDownCurve. ExecuteAction ends any dash in progress and calls StartDash,
 * which picks the initial direction, spawns the effects and sounds, and in the timed mode starts a
 * coroutine that enters the brake. While the action is Running, Update calls KeepDashing to
 * advance the stage timers and assign the player's velocity, then DashInput to turn toward input.
 * Braking comes from that timer, FailureAction or SuspendAction, and DashCompleted clears the
 * velocity, effects and sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

/// <summary>
/// 转向型Dash
/// </summary>
public class AbAct_EngineTurningDash : BodyEqAbAction
{
    #region 变量定义

    //已否正在dash
    [HideInInspector]
    public bool IsDashing;
    //当前dash方向：单位向量
    protected Vector3 m_CurDashVec;
    //预输入方向
    protected Vector3 m_InputDashVec;
    
    [Header("引擎转向Dash相关")]
    [Tooltip("Dash持续类型")]
    public TypeOfDashContin DashContinType;

    /// <summary>
    /// Elapsed rise time; it is reset at start, on braking and on completion.
    /// </summary>
    protected float RisePassedTime;
    protected float BrakePassedTime;

    [Tooltip("提速所需时间")]
    public float RiseNeedTime = 0.3f;

    [Tooltip("刹车所需时间")]
    public float BrakeNeedTime = 0.3f;

    [Tooltip("Dash固定持续时间（包含了提速阶段时间）")]
    public float DashFixedLastTime = 1f;

    protected Coroutine AutoBrakeCoro;
    
    [Tooltip("冲刺最高速度")]
    public float DashMaxSpeed;
    /// <summary>
    /// Clamped DashMaxSpeed captured at init; rate scaling and recovery both start from this value.
    /// </summary>
    protected float OriginDashMaxSpd;

    [Tooltip("在刹车阶段关闭尾迹的时间点（百分比）")]
    public float TimeRate_CloseTrail = 0.85f;

    /// <summary>
    /// Speed captured when braking starts, so braking during the rise scales the brake curve from
    /// that partial speed.
    /// </summary>
    protected float DashSpdOnEnterBrake;

    public StageOfDash DashStage = StageOfDash.Null;

    /// <summary>
    /// 冲刺阶段
    /// </summary>
    public enum StageOfDash {
        Null,
        SpdUp,
        ConstantSpd,
        SpdDown
    }

    public enum TypeOfDashContin
    {
        AutoLastForFixTime,
        LastUntilBeFailedByOutside
    }

    [Tooltip("加速曲线")]
    public AnimationCurve SpdUpCurve;
    [Tooltip("减速曲线")]
    public AnimationCurve SpdDownCurve;

    protected float CurDashSpd;

    [Tooltip("开始dash时是否对准引擎朝向")]
    public bool IfCorrectEngineToward = true;

    [Tooltip("是否可操作转弯")]
    public bool CanTurn = true;
    [Tooltip("冲刺转向速度")]
    public float DashRotateSpd = 3f;

    /// <summary>
    /// Captured at init, or 0 when turning is off; scaling it still gives at least 1 after
    /// CheckDashRotateSpd.
    /// </summary>
    protected float OriDashRotateSpd;

    [Tooltip("冲刺中是否可翻转身体")]
    public bool CanFlipBodyWhenDash;

    [Tooltip("冲刺初始方向类型")]
    public TypeOfDashOriginVec DashOriginVecType;

    public enum TypeOfDashOriginVec
    {
        AnyVec,
        NotBehind,
        OnlyFront,
        CursorVec,
		TowardBESkillTargetPos,
		SameAsAnotherDashAct,
        LastNotZeroInput,
    }

    [Tooltip("用来决定初始方向有关的act")]
    public AbAct_EngineTurningDash RelatedActToDecidedDashVec;

    [Tooltip("是否取反初始方向")]
    public bool IfOppositeOriginVec;

    protected Vector3 m_curFrontVec;

    protected Coroutine m_DashTimerCoro;

    [Foldout("特效相关",true)]
    [Tooltip("启动dash时背后喷射特效")]
    public GameObject BackFlameEffectPre;
    [Tooltip("背后喷射特效位置")]
    public Transform BackFlameEffectTrans;
    [Tooltip("背后喷射特效初始方向是否朝向dash方向")]
    public bool BackEffectIfTowardDashVec;
    [Tooltip("背后喷射特效是否跟随engine")]
    public bool BackEffectIfFollow = true;
    [Tooltip("背后特效是否置于位置的子节点下")]
    public bool IfSetBackEffectParent;
    protected EffectAnimObj BackFlameEffect;

    [Tooltip("")]
    public TypeOfEffectRenderSort TrailSortType = TypeOfEffectRenderSort.CoverOwner;
    [Tooltip("尾迹粒子prefab")]
    public List<GameObject> TrailParticleEffectPreList;
    [Tooltip("尾迹粒子生成位置")]
    public List<Transform> TrailEffectPosList;
    [Tooltip("尾迹粒子是否保持dash朝向")]
    public bool IfTrailEffectSyncDashVec;
    protected List<EffectAnimObj> TrailPartiEffectList = new List<EffectAnimObj>();
    [Tooltip("是否需要翻转")]
    public bool NeedFlipIt;
    protected EffectAnimObj TrailPartiEffect;

    [Tooltip("冲刺过程中持续存在型特效")]
    public GameObject OnDashEffect;

    [Tooltip("减速阶段时的刹车烟尘特效Prefab")]
    public GameObject BrakeEffectPrefab;
    protected EffectAnimObj BrakeEffect;

    [Foldout("特效相关",false)]
    [Tooltip("刹车特效位置")]
    public Transform BrakeEffectSpawnTrans;

    [Foldout("冲刺音效相关", true)]
    [Tooltip("开始冲刺的喷气音效")]
    public GameObject StartDashJetSEPre;

    [Tooltip("Dash过程中循环音效")]
    public GameObject DashLoopSEPre;
    protected SoundEffectObj DashLoopSE;
    [Tooltip("循环音效的初始音高")]
    public float DashLoopSEOriPitch = 0.7f;
    [Foldout("冲刺音效相关", false)]
    [Tooltip("循环音效的最大音高")]
    public float DashLoopSEMaxPitch = 1.3f;

    [Tooltip("刹车音效")]
    public GameObject BrakeSEPre;
    protected SoundEffectObj BrakeSE;

    [Header("")]
    [Tooltip("")]
    public bool EffectByElect;

    [Tooltip("")]
    public float MinElectPercent;

    [Tooltip("")]
    public AbActDelayExeOrFailAnAct AnimChangeAct;

    protected float m_MinTriggerValue;
    protected float m_OriDashFixedLastTime;
    #endregion

    #region 动作方法
    public override void TotalInitAbAction(BasicAbility ab) {
        base.TotalInitAbAction(ab);

        CheckDashMaxSpd();
        OriginDashMaxSpd = DashMaxSpeed;

        m_OriDashFixedLastTime = DashFixedLastTime;
        // MinElectPercent 0.2 with a maximum of 100 gives 20; the value is fixed from the maximum
        // at init time.
        m_MinTriggerValue = MinElectPercent * MyPlayer.CurElecMaxLim;

        CheckDashRotateSpd();
        if (CanTurn) {
            OriDashRotateSpd = DashRotateSpd;
        }
        else {
            OriDashRotateSpd = 0f;
        }

        CheckStageNeedTime();
    }

    protected override bool CheckSpecificExtraCond() {
        return base.CheckSpecificExtraCond();
    }

    /// <summary>
    /// 冲刺基础速度安全保障
    /// </summary>
    protected void CheckDashMaxSpd() {
        if (DashMaxSpeed < 1f) {
            DashMaxSpeed = 1f;
        }
    }

    /// <summary>
    /// 冲刺转向速度安全保障
    /// </summary>
    protected void CheckDashRotateSpd() {
        if(DashRotateSpd < 1f) {
            DashRotateSpd = 1f;
        }
    }

    /// <summary>
    /// 阶段所需时间安全保障
    /// </summary>
    protected void CheckStageNeedTime() {
        // Only raises the trail-close point to at least 0.85 of the brake; the rise and brake
        // times are left unchanged.
        TimeRate_CloseTrail = TimeRate_CloseTrail < 0.85f?0.85f:TimeRate_CloseTrail;
    }

    /// <summary>
    /// 更新冲刺最大速度 基于原始速度比率
    /// </summary>
    /// <param name="rate"></param>
    public void UpdateDashMaxSpdByRate(float rate) {
        // An original of 5 at rate 0.1 gives 0.5, which is lifted to 1.
        DashMaxSpeed = OriginDashMaxSpd * rate;
        CheckDashMaxSpd();
    }

    /// <summary>
    /// 更新冲刺转向速度 基于原始速度比率
    /// </summary>
    /// <param name="rate"></param>
    public void UpdateDashRotateSpdByRate(float rate) {
        DashRotateSpd = OriDashRotateSpd * rate;
        CheckDashRotateSpd();
    }

    /// <summary>
    /// 还原冲刺速度
    /// </summary>
    public void RecoverDashMaxSpdToOrigin() {
        DashMaxSpeed = OriginDashMaxSpd;
    }

    /// <summary>
    /// 还原冲刺转向速度
    /// </summary>
    public void RecoverDashRotSPdToOrigin() {
        DashRotateSpd = OriDashRotateSpd;
    }


    protected override void ExecuteAction()
    {
        // Ends any dash in progress first, which zeroes velocity, resets the timers and releases
        // effects and sounds, so the new dash starts clean.
        DashCompleted();

        AbActionState = StateOfAbAction.Running;
        IsDashing = true;

        if (EffectByElect) {
            // Duration scales linearly with electricity above the minimum: with a minimum of 20, a
            // maximum of 100 and a current value of 60, (60-20)/(100-20) gives half the original
            // duration. DashCompleted restores the original.
            DashFixedLastTime = (MyPlayer.ElectricityValue - m_MinTriggerValue) / (MyPlayer.CurElecMaxLim - m_MinTriggerValue) * m_OriDashFixedLastTime;
        }

        StartDash();
    }

    protected override void Update()
    {
        // Only a running dash is driven; DashCompleted sets ReadyOrFinished, which stops both
        // calls.
        if(AbActionState == StateOfAbAction.Running)
        {
            KeepDashing(m_CurDashVec);
            DashInput();
        }
    }

    protected virtual void UpdateDashStage_Rise()
    {
        // With RiseNeedTime 0.3 and 0.15 s elapsed the rate is 0.5, so the speed is
        // SpdUpCurve(0.5) times DashMaxSpeed; from 0.3 s on it holds at DashMaxSpeed.
        float spdRate = RisePassedTime / RiseNeedTime;

        if(spdRate < 1f)
        {
            CurDashSpd = SpdUpCurve.Evaluate(spdRate) * DashMaxSpeed;
            DashStage = StageOfDash.SpdUp;
            UpdateDashLoopSEPitch(SpdUpCurve.Evaluate(spdRate));
        }
        else if(spdRate >= 1f)
        {
            CurDashSpd = DashMaxSpeed;
            DashStage = StageOfDash.ConstantSpd;
            UpdateDashLoopSEPitch(1f);
        }
    }

    protected virtual void UpdateDashStage_Brake()
    {
        float brakeSpdRate = BrakePassedTime / BrakeNeedTime;
        
        if(brakeSpdRate < 1f)
        {
            CurDashSpd = SpdDownCurve.Evaluate(brakeSpdRate) * DashSpdOnEnterBrake;
            DashStage = StageOfDash.SpdDown;
            UpdateDashLoopSEPitch(SpdDownCurve.Evaluate(brakeSpdRate));

            // With BrakeNeedTime 0.3 the trail goes after about 0.255 s; DespawnDashTrail empties
            // the list, so later frames release nothing more.
            if (brakeSpdRate > TimeRate_CloseTrail)
            {
                DespawnDashTrail();
            }
        }
        else
        {
            DashCompleted();
        }
    }

    /// <summary>
    /// 更新Dash循环音调
    /// </summary>
    /// <param name="rate"></param>
    protected virtual void UpdateDashLoopSEPitch(float rate) {
        if (DashLoopSE == null) {
            return;
        }

        // Pitch follows the curve value but never drops below the starting pitch: 1.3 at rate 0.5
        // gives 0.65, which is raised to 0.7.
        float targetPitch = DashLoopSEMaxPitch * rate;
        if (targetPitch < DashLoopSEOriPitch) {
            targetPitch = DashLoopSEOriPitch;
        }

        DashLoopSE.UpdateSEPitch(targetPitch);
    }

    #endregion

    #region 功能方法

    //启动Dash
    public virtual void StartDash()
    {
        DashStage = StageOfDash.SpdUp;
        RisePassedTime = 0f;
        BrakePassedTime = 0f;

        // The facing direction is the fallback for NotBehind and the only direction for OnlyFront.
        if (MyEngine.EngineToward == BasicEngine.TowardOfEngine.Left) {
            m_curFrontVec = Vector3.left;
        }
        else {
            m_curFrontVec = Vector3.right;
        }

        switch (DashOriginVecType)
        {
            case TypeOfDashOriginVec.AnyVec:
                // AnyVec and LastNotZeroInput keep the engine vector's own length, and KeepDashing
                // multiplies the direction by speed, so that length scales the velocity; the
                // cursor and skill-target cases are normalized.
                m_InputDashVec = MyEngine.InputMoveVec;
                break;
            case TypeOfDashOriginVec.NotBehind:
                //基于前进方向判断：如果没有前进输入，则前进方向即为dash方向
                if(MyEngine.InputMoveVec.sqrMagnitude > 0f && Vector3.Dot(MyEngine.InputMoveVec,m_curFrontVec) >= 0f)
                {
                    m_InputDashVec = MyEngine.InputMoveVec;
                }
                else
                {
                    m_InputDashVec = m_curFrontVec;
                }
                break;
            case TypeOfDashOriginVec.OnlyFront:
                m_InputDashVec = m_curFrontVec;
                break;
            case TypeOfDashOriginVec.CursorVec:
                m_InputDashVec = (MyPlayer.MyCursorWorldPos - MyPlayer.transform.position).normalized;
                break;
            case TypeOfDashOriginVec.TowardBESkillTargetPos:
                m_InputDashVec = (RelativeBEAAb.SkillOrderedTargetPos - RelativeBodyEq.transform.position).normalized;
                break;
            case TypeOfDashOriginVec.SameAsAnotherDashAct:
                // With no related action set, the direction from the previous dash is kept.
                if (RelatedActToDecidedDashVec) {
                    m_InputDashVec = RelatedActToDecidedDashVec.m_CurDashVec;
                }
                break;
            case TypeOfDashOriginVec.LastNotZeroInput:
                m_InputDashVec = MyEngine.LastNotZeroInputMoveVec;
                break;
            default:
                break;
        }

        // Drops Z so the dash stays in the XY plane.
        m_InputDashVec = new Vector3(m_InputDashVec.x, m_InputDashVec.y, 0f);
        if (IfOppositeOriginVec) {
            m_InputDashVec *= -1f;
        }

        m_CurDashVec = m_InputDashVec;

        if (IfCorrectEngineToward) {
            // A zero or positive X faces right, so a straight vertical dash turns the engine
            // right.
            if (m_CurDashVec.x >= 0f) {
                MyEngine.FlipEngine(BasicEngine.TowardOfEngine.Right);
            }
            else {
                MyEngine.FlipEngine(BasicEngine.TowardOfEngine.Left);
            }
        }

        if (!CanFlipBodyWhenDash) {
            // Paired with RecoverFlipBodyByGo in DashCompleted, and both are keyed by this game
            // object.
            MyPlayer.BanCanFlipBodyByGo(gameObject);
        }

        SpawnDashStartEffect();

        if (OnDashEffect) {
            OnDashEffect.SetActive(true);
        }

        if (StartDashJetSEPre) {
            AudioManager.PlaySoundEffectWithOverride(StartDashJetSEPre, transform.position);
        }

        if (DashLoopSEPre) {
            DashLoopSE = AudioManager.PlaySoundEffectWithOverride(DashLoopSEPre, transform.position);
            DashLoopSE.StartToFollowTargetObj(gameObject);
            DashLoopSE.UpdateSEPitch(DashLoopSEOriPitch);
        }

        // Stops a timer left over from an earlier dash so it cannot brake this one early.
        if (AutoBrakeCoro != null) {
            StopCoroutine(AutoBrakeCoro);
        }

        // Only AutoLastForFixTime starts a timer; LastUntilBeFailedByOutside brakes only through
        // FailureAction or SuspendAction.
        switch (DashContinType)
        {
            case TypeOfDashContin.AutoLastForFixTime:
                AutoBrakeCoro = StartCoroutine(AutoBrakeAfterFixTime());
                break;
        }
    }

    protected virtual void SpawnDashStartEffect() {
        if (BackFlameEffectPre && BackFlameEffectTrans) {
            BackFlameEffect = SpawnEffectAtSpecPos(BackFlameEffectPre, BackFlameEffectTrans.position, TypeOfEffectRenderSort.CoverOwner);

            if (BackEffectIfTowardDashVec) {
                BackFlameEffect.SetEffectToward(m_CurDashVec);
                BackFlameEffect.CorrectYAxisFlipByToward();
            }
            else {
                switch (MyEngine.EngineToward)
                {
                    case BasicEngine.TowardOfEngine.Right:
                        BackFlameEffect.FlipOnXAxis(1);
                        break;
                    case BasicEngine.TowardOfEngine.Left:
                        BackFlameEffect.FlipOnXAxis(2);
                        break;
                }
            }

            if (BackEffectIfFollow) {
                BackFlameEffect.StarttoFollowTrans(BackFlameEffectTrans);
            }

            if (IfSetBackEffectParent) {
                BackFlameEffect.transform.SetParent(BackFlameEffectTrans);
            }            
        }

        // Trail i spawns only when prefab i exists and a non-null position exists at the same
        // index, so the list can be shorter than the prefab list.
        TrailPartiEffectList.Clear();
        for (int i = 0; i < TrailParticleEffectPreList.Count; i++) {
            if (TrailParticleEffectPreList[i] && TrailEffectPosList.Count >= i + 1 && TrailEffectPosList[i]) {
                TrailPartiEffect = SpawnEffectAtSpecPos(TrailParticleEffectPreList[i], TrailEffectPosList[i].position, TrailSortType);
                if (NeedFlipIt) {
                    switch (MyEngine.EngineToward) {
                        case BasicEngine.TowardOfEngine.Right:
                            TrailPartiEffect.FlipOnXAxis(1);
                            break;
                        case BasicEngine.TowardOfEngine.Left:
                            TrailPartiEffect.FlipOnXAxis(2);
                            break;
                    }
                }

                TrailPartiEffect.StarttoFollowTrans(TrailEffectPosList[i]);
                TrailPartiEffect.SetEffectToward(m_CurDashVec);

                TrailPartiEffectList.Add(TrailPartiEffect);
            }
        }
        
    }

    /// <summary>
    /// 关闭冲刺尾迹特效
    /// </summary>
    protected virtual void DespawnDashTrail() {
        foreach (EffectAnimObj ttt in TrailPartiEffectList) {
            ttt.DisappearSelf();
        }

        TrailPartiEffectList.Clear();

        TrailPartiEffect = null;
    }

    protected void SpawnBrakeSoundEffect() {
        if (BrakeSE == null) {
            BrakeSE = AudioManager.PlaySoundEffectWithOverride(BrakeSEPre, transform.position);
        }        
    }

    //持续Dash
    public virtual void KeepDashing(Vector3 vec)
    {
        if(!IsDashing)
        {
            return;
        }
            
            
        // The Null stage advances neither timer, so the speed stays as it is.
        switch (DashStage)
        {
            case StageOfDash.SpdUp:
            case StageOfDash.ConstantSpd:
                RisePassedTime += Time.deltaTime;
                UpdateDashStage_Rise();
                break;

            case StageOfDash.SpdDown:
                BrakePassedTime += Time.deltaTime;
                UpdateDashStage_Brake();
                break;

            default:
                break;
        }

        //基础打向速度
        if(MyPlayer.HasCollideObs)
        {
            // Moving along or away from the contact normal keeps the full velocity, and moving
            // into it keeps only the part along the surface. Direction (0.6, -0.8) against normal
            // (0, 1) gives a dot of -0.8 and a projection of (0.6, 0), so the body slides at 0.6
            // of the dash speed.
            if(Vector3.Dot(vec, MyPlayer.OnColliNormal) >= 0f)
            {
                MyPlayer.AssignRigiVelocity(vec * CurDashSpd);
            }
            else
            {
                //反之投影当前vec方向到碰撞法线所在平面
                Vector3 posiDir = Vector3.ProjectOnPlane(vec, MyPlayer.OnColliNormal);
                MyPlayer.AssignRigiVelocity(posiDir * CurDashSpd);
            }
        }
        else
        {
            MyPlayer.AssignRigiVelocity(vec * CurDashSpd);
        }

        if (IfTrailEffectSyncDashVec) 
        {
            for(int i = 0; i < TrailPartiEffectList.Count; i++)
            {
                TrailPartiEffectList[i].SetEffectToward(m_CurDashVec);
            }
        }
    }

    //改变移动朝向
    public virtual void DashInput()
    {
        if (!CanTurn) {
            return;
        }

        if (!IsDashing) {
            return;
        }
            

        // Below 0.1 the last input is kept, so the turn continues toward it.
        if (MyEngine.virtual_hvMin >= 0.1f) {
            m_InputDashVec = MyEngine.VirtualInputVec;
        }

        // Turns by at most DashRotateSpd times deltaTime radians per frame without changing
        // length: at 3 rad/s a half turn takes about 1.05 s.
        m_CurDashVec = Vector3.RotateTowards(m_CurDashVec, m_InputDashVec, DashRotateSpd*Time.deltaTime, 0);
    }

    protected virtual void EnterBrakeStage()
    {
        // Ignored while braking or when not dashing, so repeated failures or a late timer have no
        // effect.
        if(DashStage == StageOfDash.SpdDown || DashStage == StageOfDash.Null)
        {
            return;
        }

        DashStage = StageOfDash.SpdDown;
        RisePassedTime = 0f;
        BrakePassedTime = 0f;
        DashSpdOnEnterBrake = CurDashSpd;

        //生成特效
        if(BrakeEffectPrefab && BrakeEffectSpawnTrans)
        {
            BrakeEffect = SpawnEffectAtSpecPos(BrakeEffectPrefab, BrakeEffectSpawnTrans.position, TypeOfEffectRenderSort.CoverOwner);
            BrakeEffect.StarttoFollowTrans(BrakeEffectSpawnTrans);
            // The brake effect lasts 0.15 s longer than the brake.
            BrakeEffect.LastTime = BrakeNeedTime + 0.15f;

            BrakeEffect.SyncRenderSortWithAnObj(MyEngine, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        }
    }

    protected void StopDashLoopSE() {
        if (DashLoopSE) {
            DashLoopSE.StopAndDespawnSFX();
            DashLoopSE = null;
        }
    }

    //reset Dash stage
    public virtual void DashCompleted()
    {
        IsDashing = false;
        DashStage = StageOfDash.Null;
        RisePassedTime = 0f;
        BrakePassedTime = 0f;

        CurDashSpd = 0f;
        // Velocity is zeroed at once, so the body stops even when the brake is cut short.
        MyPlayer.AssignRigiVelocity(Vector3.zero);

        if(!CanFlipBodyWhenDash)
        {
            MyPlayer.RecoverFlipBodyByGo(gameObject);
        }

        if(m_DashTimerCoro != null)
        {
            StopCoroutine(m_DashTimerCoro);
            m_DashTimerCoro = null;
        }

        DespawnDashTrail();

        // The brake sound plays on every completion, including the reset at the start of
        // ExecuteAction.
        BrakeSE = AudioManager.PlaySoundEffectWithOverride(BrakeSEPre, transform.position);
        
        StopDashLoopSE();

        if (OnDashEffect) {
            OnDashEffect.SetActive(false);
        }
        
        AbActionState = StateOfAbAction.ReadyOrFinished;

        if (EffectByElect) {
            DashFixedLastTime = m_OriDashFixedLastTime;
        }
    }

    protected IEnumerator AutoBrakeAfterFixTime()
    {
        // Waits for the duration set before StartDash, which already includes any electricity
        // scaling.
        yield return new WaitForSeconds(DashFixedLastTime);
        EnterBrakeStage();
    }
    

    public override void FailureAction()
    {
        // Both failure and suspension brake rather than stop at once; the dash ends when the brake
        // time runs out.
        EnterBrakeStage();
    }

    public override void SuspendAction()
    {
        EnterBrakeStage();
    }
    #endregion
}
