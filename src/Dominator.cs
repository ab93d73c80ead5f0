/*
 * Runs a multi-part boss that switches between grounded and airborne engine states, summons UAV
 * enemies in two modes and pushes damage thresholds into its behavior tree as flags.
 * InitRoomBoundary must receive the room bounds before the laser, position-selector and landing
 * actions are used. OnSpawned and OnDespawned pair up the handlers that track summoned UAVs. Each
 * UAV's structure and shield values are kept in a dictionary, so a recycled UAV returns with the
 * same damage until getting up from hit down refills them. On landing, counts gathered by
 * AddHitDownCount while airborne are converted into hit-down value.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 统帅BOSS
/// </summary>
public class Dominator : BasicBoss, IIndexAnimPlayer
{
    public enum ENGINE_STATE
    {
        ON_GROUND = 1,
        ON_AIR = 2
    }
    /// <summary>
    /// Saved structure and shield values for one UAV, kept across that UAV's despawn and respawn.
    /// </summary>
    protected class EnemyHpState
    {
        public int StructValue;
        public int ShieldValue;
    }
    [Header("Eye Part")]
    [Tooltip("眼部遮挡门")]
    public SpriteRenderer EyeGate;

    [Tooltip("眼球")]
    public SpriteRenderer Eye;

    [Tooltip("眼球侧边红色部分")]
    public SpriteRenderer EyeRedCricle;

    [Tooltip("眼球后方带管线部分背景")]
    public SpriteRenderer EyePipelinePart;

    [Tooltip("大后方黑色背景")]
    public SpriteRenderer EyeBottomPart;

    [Tooltip("")]
    public SpriteRenderer UAVPort;

    /// <summary>
    /// Only the gate, eye and red circle animators are fetched, in OnSpawned.
    /// </summary>
    protected Animator m_EyeGateAnim;
    protected Animator m_EyeAnim;
    protected Animator m_EyeCricleAnim;
    protected Animator m_EyeBottomPartAnim;
    protected Animator m_UAVPortAnim;

    [Header("各动画部件")]
    [Tooltip("各动画部件")]
    public List<Animator> AnimControllerList = new List<Animator>();

    /// <summary>
    /// Extra renderers collected by InitAvatar from AnimControllerList. Every hit, shutdown and
    /// unstoppable effect is applied to all of them as well as to the base sprite.
    /// </summary>
    protected List<SpriteCustomRender> m_CustomSpriteRenderList = new List<SpriteCustomRender>();

    /// <summary>
    /// Keyed by UAV instance. This class only adds and updates entries, so a returning UAV finds
    /// its saved values.
    /// </summary>
    protected Dictionary<Enemy, EnemyHpState> m_UAVHpDic = new Dictionary<Enemy, EnemyHpState>(5);

    [Header("")]
    [Tooltip("倒地状态易伤buff")]
    public GameObject OnHitDownBuff;

    [Tooltip("敌人回收行为")]
    public AbActDespawnEnemy EnemyRecycleAction;

    [Tooltip("激光用移动行为")]
    public AbActMoveToTargetSideByPlayerPos MasterSparkMoveAct;

    [Tooltip("多跳非固定间隔激光用Act")]
    public AbActMulLinearLaser MulLineLaserAct;

    [Tooltip("多跳非固定间隔激光提示用Act")]
    public AbActMulLinearLaser MulLaserTipsAct;

    [Tooltip("模式4召唤行为")]
    public EnemyAbility.SpawnEnemyUntilNum Mode4SpawnAct;

    [Tooltip("模式5召唤行为")]
    public EnemyAbility.SpawnEnemyUntilNum Mode5SpawnAct;

    /// <summary>
    /// Maximum structure and shield read from the most recently registered UAV; GetUpFromHitDown
    /// refills every entry with these values.
    /// </summary>
    protected int m_MaxUAVStructV;
    protected int m_MaxUAVShieldV;

    [Header("模式转换相关")]
    [Tooltip("")]
    public EnemyAbility.BasicEnemyAbility AbilityFlyUp;

    [Tooltip("")]
    public EnemyAbility.BasicEnemyAbility AbilityLand;

    [Tooltip("变更至飞行状态的移动结束检测")]
    public AbActTriggerExeOrFailActByPosCheck[] AbActFlyComplete;

    [Tooltip("变更至着陆状态的移动结束检测")]
    public AbActTriggerExeOrFailActByPosCheck[] AbActLandComplete;

    [Header("")]
    [Tooltip("触发二阶段的血量百分比")]
    public float HPPercentToTriggerStage2 = 0.6f;

    [Tooltip("强制触发升空的血量变动百分比")]
    public float HPPercentToFly = 0.2f;

    /// <summary>
    /// The HP rate at or below which the next forced fly-up triggers. It starts at 1 -
    /// HPPercentToFly and drops by HPPercentToFly each time it fires.
    /// </summary>
    protected float m_NextTriggerValue;

    /// <summary>
    /// 是否处于飞出屏幕的状态
    /// </summary>
    public bool ChangeToFlyMode
    {
        get
        {
            // Reads the flag from the behavior tree on every access. If the variable is not a
            // SharedBool, the cast yields null and reading Value throws; the other two flags work
            // the same way.
            return (MyBT.GetVariable("ChangeToFlyMode") as BehaviorDesigner.Runtime.SharedBool).Value;
        }
        set
        {
            MyBT.SetVariableValue("ChangeToFlyMode", value);
        }
    }

    /// <summary>
    /// 是否处于飞入屏幕的状态
    /// </summary>
    public bool ChangeToGroundMode
    {
        get
        {
            return (MyBT.GetVariable("ChangeToGroundMode") as BehaviorDesigner.Runtime.SharedBool).Value;
        }
        set
        {
            MyBT.SetVariableValue("ChangeToGroundMode", value);
        }
    }

    /// <summary>
    /// 是否进入二阶段
    /// </summary>
    public bool Stage2
    {
        get
        {
            return (MyBT.GetVariable("Stage2") as BehaviorDesigner.Runtime.SharedBool).Value;
        }
        set
        {
            MyBT.SetVariableValue("Stage2", value);
        }
    }

    [Header("模式6相关")]
    [Tooltip("")]
    public AbActMulLinearLaser M6Wave01;
    [Tooltip("")]
    public AbActMulLinearLaser M6Wave02;

    [Header("")]
    [Tooltip("尾迹效果组")]
    public GameObject JetEffectGroupRoot;
    protected ParticleSystem.EmissionModule m_JectEmissionModule;

    [Tooltip("关机粒子效果，此效果显示后方关机带来的粒子效果，关机期间持续释放")]
    public GameObject ShutdownEffectGroup;

    [Header("模式5点位选择相关")]
    [Tooltip("点位选择器列表")]
    public List<AbActSelectPosInRange> PosSelectorList = new List<AbActSelectPosInRange>();

    [Tooltip("起飞时地面粒子效果关闭延迟")]
    public float OnFlyTimeToCloseGroundEffect = 3f;

    [Tooltip("着陆时地面粒子效果开启延迟")]
    public float OnLandTimeToStartGroundEffect = 3f;

    [Tooltip("")]
    public ENGINE_STATE EngineState = ENGINE_STATE.ON_GROUND;

    [HideInInspector]
    public Transform Mode4TargetPos;

    private BossRoom_Dominator _relBossRoom;

    [Tooltip("")]
    public GameObject EnterSE;

    /// <summary>
    /// Set by the two summon callbacks to record which mode produced the latest UAV.
    /// </summary>
    protected bool m_IsMode4;

    /// <summary>
    /// Scratch reference reused by UpdateUAVDataAfterSummonIt.
    /// </summary>
    protected DominatorUAV _tempEnemy;

    private SpriteCustomRender _customSpriteRender;

    /// <summary>
    /// True while grounded and false while airborne; ChangeCurSpecStateByIndex switches it along
    /// with the engine state.
    /// </summary>
    public bool DireAddHitDownValue = true;

    /// <summary>
    /// Hit-down increments gathered through AddHitDownCount. The count is reset to zero on take-off
    /// and paid out on landing.
    /// </summary>
    protected int m_CountToHitDown;

    /// <summary>
    /// Holds the hit-down buff while it is applied, so a second entry into hit down does not stack
    /// another one.
    /// </summary>
    protected Buff m_SpawnedHitDownBuff;

    public void InitRoomBoundary(float topy, float bottomy, float leftx, float rightx, Transform mode4TargetPos, Transform flyTarget, Transform spanwPos)
    {
        // All four laser actions receive the same room rectangle.
        MulLineLaserAct.SetLineBoundary(topy, bottomy, leftx, rightx);
        MulLaserTipsAct.SetLineBoundary(topy, bottomy, leftx, rightx);

        M6Wave01.SetLineBoundary(topy, bottomy, leftx, rightx);
        M6Wave02.SetLineBoundary(topy, bottomy, leftx, rightx);

        // maxx and maxy are midpoints, not maxima, and they split the room into four quadrants for
        // the position selectors. For example, left -10, right 10, top 6 and bottom -6 give a
        // midpoint of (0, 0). Selector 0 then covers (-10, 6) to (0, 0), and selector 3 covers (0,
        // 0) to (10, -6).
        float maxx = (leftx + rightx) * 0.5f;
        float maxy = (topy + bottomy) * 0.5f;

        // PosSelectorList must hold at least four selectors, or the indexer throws
        // ArgumentOutOfRangeException.
        PosSelectorList[0].TopLeftPos = new Vector3(leftx, topy);
        PosSelectorList[0].BottomRightPos = new Vector3(maxx, maxy);

        PosSelectorList[1].TopLeftPos = new Vector3(maxx, topy);
        PosSelectorList[1].BottomRightPos = new Vector3(rightx, maxy);

        PosSelectorList[2].TopLeftPos = new Vector3(leftx, maxy);
        PosSelectorList[2].BottomRightPos = new Vector3(maxx, bottomy);

        PosSelectorList[3].TopLeftPos = new Vector3(maxx, maxy);
        PosSelectorList[3].BottomRightPos = new Vector3(rightx, bottomy);

        Mode4TargetPos = mode4TargetPos;

        // Fly-complete checks return to flyTarget, and land-complete checks return to the spawn
        // point.
        for (int i = 0; i < AbActFlyComplete.Length; i++)
        {
            AbActFlyComplete[i].RecyclePosTran = flyTarget;
        }
        for (int i = 0; i < AbActLandComplete.Length; i++)
        {
            AbActLandComplete[i].RecyclePosTran = spanwPos;
        }

        // The engine-state changes call ground-particle methods through this reference, so
        // RelativeBossRoom must be a BossRoom_Dominator by then.
        _relBossRoom = RelativeBossRoom as BossRoom_Dominator;
        // With HPPercentToFly at 0.2, the first forced fly-up comes at 80% HP.
        m_NextTriggerValue = 1 - HPPercentToFly;
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_EyeGateAnim = EyeGate.GetComponent<Animator>();
        m_EyeAnim = Eye.GetComponent<Animator>();
        m_EyeCricleAnim = EyeRedCricle.GetComponent<Animator>();
        EyeGate.gameObject.SetActive(true);
        // Each handler added here is removed in OnDespawned. Without that pairing, a pooled boss
        // spawned again would run every handler twice.
        Mode4SpawnAct.OnAbEndEvent += OnCompleteMode4;
        Mode4SpawnAct.OnSummonEnemy += UpdateEnemyDataForMode4;
        Mode5SpawnAct.OnAbEndEvent += OnCompleteMode5;
        Mode5SpawnAct.OnSummonEnemy += UpdateEnemyDataForMode5;
        AbilityFlyUp.OnAbEndEvent += OnFlyUpMoveComplete;
        AbilityLand.OnAbEndEvent += OnLandMoveComplete;
        StartCoroutine(DelyPlayEnterSE());
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        Mode4SpawnAct.OnAbEndEvent -= OnCompleteMode4;
        Mode4SpawnAct.OnSummonEnemy -= UpdateEnemyDataForMode4;
        Mode5SpawnAct.OnAbEndEvent -= OnCompleteMode5;
        Mode5SpawnAct.OnSummonEnemy -= UpdateEnemyDataForMode5;
        AbilityFlyUp.OnAbEndEvent -= OnFlyUpMoveComplete;
        AbilityLand.OnAbEndEvent -= OnLandMoveComplete;
        // Clearing here lets the next InitAvatar rebuild the list without duplicates, since
        // InitAvatar adds renderers without checking for them.
        m_CustomSpriteRenderList.Clear();
    }

    protected void UpdateEnemyDataForMode4()
    {
        // Returns early on an empty alive list. Otherwise the last entry is treated as the UAV
        // just summoned.
        if (Mode4SpawnAct.HasSummonedAliveEnemyList.Count == 0)
            return;

        m_IsMode4 = true;
        UpdateUAVDataAfterSummonIt(Mode4SpawnAct.HasSummonedAliveEnemyList[Mode4SpawnAct.HasSummonedAliveEnemyList.Count - 1], DominatorUAV.ATK_TYPE.MODE04);
    }

    protected void UpdateEnemyDataForMode5()
    {
        if (Mode5SpawnAct.HasSummonedAliveEnemyList.Count == 0)
            return;

        // Same as the mode 4 callback, except that it clears the mode 4 flag and passes the mode 5
        // attack type.
        m_IsMode4 = false;
        UpdateUAVDataAfterSummonIt(Mode5SpawnAct.HasSummonedAliveEnemyList[Mode5SpawnAct.HasSummonedAliveEnemyList.Count - 1], DominatorUAV.ATK_TYPE.MODE05);
    }

    protected void UpdateUAVDataAfterSummonIt(Enemy spawnedEnemy, DominatorUAV.ATK_TYPE atkType)
    {
        // The result of the cast is used without a null check, so every summoned enemy has to be a
        // DominatorUAV.
        _tempEnemy = spawnedEnemy as DominatorUAV;
        _tempEnemy.RelDominator = this;
        // On a UAV's first summon, its own maxima become the shared maxima and its current values
        // are pushed back with the attack type. A full-value entry is then stored for it.
        if (!m_UAVHpDic.ContainsKey(_tempEnemy))
        {
            m_MaxUAVStructV = _tempEnemy.MaxStructValue;
            m_MaxUAVShieldV = _tempEnemy.MaxShieldValue;
            _tempEnemy.UpdateHPStateByDominator(_tempEnemy.StructValue, _tempEnemy.ShieldValue, atkType);
            m_UAVHpDic.Add(_tempEnemy, new EnemyHpState());
            m_UAVHpDic[_tempEnemy].ShieldValue = m_MaxUAVShieldV;
            m_UAVHpDic[_tempEnemy].StructValue = m_MaxUAVStructV;
            _tempEnemy.SetPosCheckTarget(Mode4TargetPos);
        }
        else
        {
            // On later summons, the values saved by UpdateEnemyDataBeforeRecycle are restored. For
            // example, a UAV recycled at 30 structure comes back at 30.
            _tempEnemy.UpdateHPStateByDominator(m_UAVHpDic[_tempEnemy].StructValue, m_UAVHpDic[_tempEnemy].ShieldValue, atkType);
        }
    }

    public void UpdateEnemyDataBeforeRecycle(DominatorUAV uav)
    {
        // UAVs never registered by UpdateUAVDataAfterSummonIt are ignored here.
        if (m_UAVHpDic.ContainsKey(uav))
        {
            m_UAVHpDic[uav].StructValue = uav.StructValue;
            m_UAVHpDic[uav].ShieldValue = uav.ShieldValue;
        }
    }

    /// <summary>
    /// 模式4生成UAV召唤完毕的时候
    /// </summary>
    protected void OnCompleteMode4()
    {
        OnSpawnCompleteDetail(Mode4SpawnAct, Mode4SpawnAct.HasSummonedAliveEnemyList);
    }

    /// <summary>
    /// 模式5召唤完毕的时候
    /// </summary>
    protected void OnCompleteMode5()
    {
        OnSpawnCompleteDetail(Mode5SpawnAct, Mode5SpawnAct.HasSummonedAliveEnemyList);
    }

    private void OnSpawnCompleteDetail(EnemyAbility.SpawnEnemyUntilNum spawnAct, List<Enemy> enemyList)
    {
        // Once a wave is complete, every alive summoned enemy may run its behavior tree main part,
        // with the spawn action's object passed as the source. RemoveAllInviBuffInSpawnedEnemy
        // then runs on the spawn action.
        for (int i = 0; i < enemyList.Count; i++)
        {
            enemyList[i].ToggleExeBTMainPartPermission(true, spawnAct.gameObject);
        }
        spawnAct.RemoveAllInviBuffInSpawnedEnemy();
    }

    public override void InitAvatar()
    {
        base.InitAvatar();
        EnemyAnimEvent e;
        // Collects each animator's SpriteCustomRender for the flash effects and binds its
        // EnemyAnimEvent, if it has one, to this boss.
        for (int i = 0; i < AnimControllerList.Count; i++)
        {
            _customSpriteRender = AnimControllerList[i].GetComponent<SpriteCustomRender>();
            if(_customSpriteRender != null)
            {
                m_CustomSpriteRenderList.Add(_customSpriteRender);
            }
            e = AnimControllerList[i].GetComponent<EnemyAnimEvent>();
            if (e)
                e.Init(this);
        }
    }

    protected IEnumerator DelyPlayEnterSE()
    {
        // The sound plays at the boss position as it stands after the 3.25-second wait.
        yield return new WaitForSeconds(3.25f);
        AudioManager.PlaySoundEffectWithOverride(EnterSE, transform.position);
    }

    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();
        ToggleRenderSort(false);
        // 16 - (16 * 2) is -16, and through the override below this also puts the eye behind the
        // body.
        UpdateSpriteRenderSort(16 - (16 * 2));
    }

    public override void OnStageAnimEnd()
    {
        base.OnStageAnimEnd();
        // Brings the eye to the front once the stage animation ends.
        EyeLayerUp();
    }

    protected void EyeLayerUp()
    {
        // Orders are relative to BaseSprite. With BaseSprite at 10, the gate is 9, the eye 11 and
        // the UAV port 11, so the eye sits in front of the body.
        EyeGate.sortingOrder = BaseSprite.sortingOrder - 1;
        Eye.sortingOrder = BaseSprite.sortingOrder + 1;
        EyeRedCricle.sortingOrder = BaseSprite.sortingOrder - 3;
        EyePipelinePart.sortingOrder = BaseSprite.sortingOrder - 4;
        EyeBottomPart.sortingOrder = BaseSprite.sortingOrder - 5;
        UAVPort.sortingOrder = BaseSprite.sortingOrder + 1;
    }

    protected void EyeLayerDown()
    {
        EyeGate.sortingOrder = BaseSprite.sortingOrder - 1;
        // Only the eye differs from EyeLayerUp: with BaseSprite at 10 it drops to 8, behind the
        // gate at 9.
        Eye.sortingOrder = BaseSprite.sortingOrder - 2;
        EyeRedCricle.sortingOrder = BaseSprite.sortingOrder - 3;
        EyePipelinePart.sortingOrder = BaseSprite.sortingOrder - 4;
        EyeBottomPart.sortingOrder = BaseSprite.sortingOrder - 5;
        UAVPort.sortingOrder = BaseSprite.sortingOrder + 1;
    }

    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        // Every resort ends with the eye lowered, so the eye stays behind until EyeLayerUp runs
        // again, as it does in the ground state and after the stage animation.
        base.UpdateSpriteRenderSort(orderinlayer);
        EyeLayerDown();
    }

    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
        // Flashes the base sprite, plus the independent weapon when there is one. Any other body
        // structure only flashes the extra renderers below.
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartFlashColorByHitted();
                IndieWeaponObj.FlashWhenHitted();
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartFlashColorByHitted();
                break;
        }

        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StartFlashColorByHitted();
        }
    }
    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopFlashHittedColor();
                IndieWeaponObj.StopHittedFlash();
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopFlashHittedColor();
                break;
        }
        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StopFlashHittedColor();
        }
    }
    public override void EnableShutDownVisionEffect()
    {
        base.EnableShutDownVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(true);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                break;
        }
        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StartContinueShutDownFlash();
        }
        // When IfHasBehavLimAnim is set, the exit flag is cleared and the shutdown state restarts
        // from its first frame on layer 0.
        if(IfHasBehavLimAnim)
        {
            MyAnim.SetBool(ExitShutDownBoolName, false);
            MyAnim.Play(ShutDownStateName, 0, 0f);
        }
    }
    public override void DisableShutDownVisionEffect()
    {
        base.DisableShutDownVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(false);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopShutDownFlash();
                break;
        }
        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StopShutDownFlash();
        }
        // The exit flag is set only while the animator is in the shutdown state.
        if (MyAnimInfo.IsName(ShutDownStateName))
        {
            MyAnim.SetBool(ExitShutDownBoolName, true);
        }
    }
    public override void EnableUnstoppableVisionEffect()
    {
        base.EnableUnstoppableVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(true);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                break;
        }
        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StartUnstoppableOLFlash();
        }
    }
    public override void DisableUnstoppableVisionEffect()
    {
        base.DisableUnstoppableVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(false);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                break;
        }
        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StopUnstoppableOLFlash();
        }
    }
    protected void OnFlyUpMoveComplete()
    {
        // Once the fly-up move ends, this clears the tree's fly flag and disables the logic
        // collider; landing re-enables it.
        ChangeToFlyMode = false;
        ToggleSelfLogicCollider(false);
    }

    protected void SwitchJetParticle(bool switchFlag)
    {
        JetEffectGroupRoot.SetActive(switchFlag);
    }
    protected void OnLandMoveComplete()
    {
        // Landing clears the ground-mode flag and restores the logic collider.
        ChangeToGroundMode = false;
        ToggleSelfLogicCollider(true);

    }
    public override void ChangeCurSpecStateByIndex(int index)
    {
        // Indices other than 1 and 2 change nothing and only log an error.
        switch (index)
        {
            case 1:  //on ground state
                EngineState = ENGINE_STATE.ON_GROUND;
                EyeLayerUp();
                // Ground particles stop after 5 seconds, and the jets switch off.
                _relBossRoom.EndGroundParticle(5f);
                SwitchJetParticle(false);
                DireAddHitDownValue = true;
                // Pays out the counts gathered while airborne: three AddHitDownCount calls give
                // three IncreaseHitDownValue(0.25f) calls. The count is not reset here, only on
                // the next take-off.
                for (int i = 0; i < m_CountToHitDown; i++)
                {
                    IncreaseHitDownValue(0.25f);
                }
                break;
            case 2:
                EngineState = ENGINE_STATE.ON_AIR;
                EyeLayerDown();
                // Ground particles start at once and stop after OnFlyTimeToCloseGroundEffect
                // seconds, 3 by default.
                _relBossRoom.StartGroundParticle(0f);
                _relBossRoom.EndGroundParticle(OnFlyTimeToCloseGroundEffect);
                SwitchJetParticle(true);
                m_CountToHitDown = 0;
                DireAddHitDownValue = false;
                break;
            default:
                Debug.LogError("check engine");
                break;
        }
    }

    public void AddHitDownCount()
    {
        m_CountToHitDown++;
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // True only when the index equals the current engine state: 1 on the ground, 2 in the air.
        if (index == (int)EngineState)
            return true;

        return false;
    }

    /// <summary>
    /// 倒地状态的时候
    /// </summary>
    protected override void FuncOnEnterHitDownState()
    {
        base.FuncOnEnterHitDownState();
        // AnimControllerList needs at least four animators, because index 3 plays the hit-down
        // clips.
        AnimControllerList[3].Play("hitDown");
        // The buff is spawned only if none is held, so re-entering hit down does not stack it.
        if (m_SpawnedHitDownBuff == null)
        {
            m_SpawnedHitDownBuff = this.SpawnAndAssignBuff(OnHitDownBuff, this, 0.5f);
            CheckBuffAndAdd(m_SpawnedHitDownBuff);
        }
        // Readies the enemy recycle action and shows the shutdown particles until the boss gets
        // up.
        EnemyRecycleAction.ReadyToExeAction();
        ShutdownEffectGroup.SetActive(true);
    }
    public override void GetUpFromHitDown()
    {
        base.GetUpFromHitDown();

        // Ends the buff naturally and forgets it, so the next hit down spawns a fresh one.
        if (m_SpawnedHitDownBuff != null)
        {
            RemoveBuffByIns(m_SpawnedHitDownBuff, Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedHitDownBuff = null;
        }

        AnimControllerList[3].Play("LeaveHitDown");
        // Refills every saved UAV to the current maxima, so UAVs summoned after this return at
        // full values.
        foreach (Enemy item in m_UAVHpDic.Keys)
        {
            m_UAVHpDic[item].ShieldValue = m_MaxUAVShieldV;
            m_UAVHpDic[item].StructValue = m_MaxUAVStructV;
        }
        ShutdownEffectGroup.SetActive(false);
    }

    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // The base method runs first, so EntireHPRate already includes this damage.
        base.Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
        // Stage 2 fires once. The first hit at or below HPPercentToTriggerStage2, 0.6 by default,
        // sets both flags, and the Stage2 check blocks any repeat.
        if (EntireHPRate <= HPPercentToTriggerStage2 && !Stage2)
        {
            ChangeToFlyMode = true;

            Stage2 = true;
        }
        // Moves at most one threshold step per hit. With steps of 0.2, a hit from 0.9 to 0.5 moves
        // the threshold from 0.8 to 0.6, and the next hit at 0.5 fires again and moves it to 0.4.
        if (EntireHPRate <= m_NextTriggerValue)
        {
            m_NextTriggerValue -= HPPercentToFly;
            ChangeToFlyMode = true;
        }
    }

    /// <summary>
    /// 设置最大移动位置
    /// </summary>
    /// <param name="leftsideMaxPos"></param>
    /// <param name="rightsideMaxPos"></param>
    /// <param name="defaultPos"></param>
    public void SetMaxMovePos(Transform leftsideMaxPos, Transform rightsideMaxPos, Transform defaultPos)
    {
        MasterSparkMoveAct.LeftsidePos = leftsideMaxPos;
        MasterSparkMoveAct.RightsidePos = rightsideMaxPos;
        MasterSparkMoveAct.DefaultPos = defaultPos;
    }

    /// <summary>
    /// 模式3图像化实现，设置点位
    /// </summary>
    /// <param name="leftPos"></param>
    /// <param name="rightPos"></param>
    /// <param name="centerPos"></param>
    public void SetMode3(Transform leftPos, Transform rightPos, Transform centerPos)
    {
        // Hands the three points to the behavior tree under fixed variable names, which the tree
        // has to define.
        MyBT.SetVariableValue("M3LeftTopPos", leftPos);
        MyBT.SetVariableValue("M3RightBottomPos", rightPos);
        MyBT.SetVariableValue("M3CenterPos", centerPos);
    }

    public override void SuspendAllBehaviour()
    {
        base.SuspendAllBehaviour();
    }

    public override void OnEndDeath()
    {
        base.OnEndDeath();
        // After death, the body is lowered by 2 units and resorted to -16, which also puts the eye
        // behind it.
        transform.position -= new Vector3(0, 2f, 0);
        UpdateSpriteRenderSort(16 - (16 * 2));
        // Restores camera permissions only when some object is still listed as blocking camera
        // follow.
        if (MainLevelScene.Instance.MainCamControl.BanCamFollowGoList.Count > 0)
        {
            MainLevelScene.Instance.RecoverCamAllPermission();
        }
    }

    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        // controllerIndex indexes AnimControllerList, so an out-of-range index throws
        // ArgumentOutOfRangeException.
        AnimControllerList[controllerIndex].Play(clipName);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AnimControllerList[index].GetCurrentAnimatorStateInfo(layerIndex);
    }
}
