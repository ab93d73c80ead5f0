/*
 * Runs a two-phase boss. In phase one the body sits behind a shield and an invincibility buff
 * while paired hand enemies are spawned in waves. In phase two it is a normal target racing a
 * countdown. Hand damage goes into one shared arm HP pool; emptying it removes the hands, hurts
 * the body by a fixed share of its max HP and schedules the next wave. Punch hands coordinate a
 * synchronized attack through this class, and the first Death call starts the phase change instead
 * of killing the boss. Coroutine handles are kept in fields so despawn and death can stop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Inquisitor : BasicBoss, IIndexAnimPlayer
{
    [Header("额外动画组相关")]
    [Tooltip("额外动画组")]
    public Animator[] AdditAnimGroup;

    [Header("")]
    [Tooltip("触发退出击倒状态的最大受伤百分比")]
    public float ExitHitDownDmgPercent;
    /// <summary>
    /// Filled by InitEnemyData as a rounded-up share of the combined shield and structure maximum.
    /// For example, 10000 max HP and 0.2 give 2000.
    /// </summary>
    protected int m_HpOnExitHitDown;
    /// <summary>
    /// Cleared by ResetValue on despawn.
    /// </summary>
    protected int m_dmgOnHitDown;
    protected bool m_EnterHitDown;

    [Tooltip("击倒状态带来的追加伤害百分比")]
    public float DmgPercentOnHitDown;
    /// <summary>
    /// Rounded-up share of max HP from DmgPercentOnHitDown, computed in InitEnemyData.
    /// </summary>
    protected int m_DmgOnHitDown;

    [Tooltip("手部被破坏带来的追加伤害百分比")]
    public float DmgPercentOnHandBroken;
    /// <summary>
    /// Damage the body takes each time the arm pool empties.
    /// </summary>
    protected int m_DmgOnHandBroken;

    [Tooltip("一阶段主体护盾用无敌buff")]
    public GameObject InviBuff;
    [SerializeField]
    [Tooltip("一阶段本体受伤特效")]
    protected GameObject m_State1DmgEffect;
    [SerializeField]
    [Tooltip("一阶段本体受伤特效中心的点位置")]
    protected Transform m_State1DmgEffectCenter;
    [SerializeField]
    [Tooltip("一阶段本体受伤特效中心偏移量")]
    protected float m_State1DmgEffectOffsetParam;
    [SerializeField]
    [Tooltip("一阶段手臂重新生成等待时长")]
    protected float m_State1NewArmWaitTime;
    [SerializeField]
    [Tooltip("一阶段受损音效")]
    protected GameObject m_SFXState1Dmg;
    /// <summary>
    /// Boss invincibility while the phase-one shield is up. ToggleMainShield adds one only when
    /// this is null and nulls it when the buff is removed.
    /// </summary>
    protected Buff m_SpawnedInviBuff;
    /// <summary>
    /// Invincibility put on the player for the phase change and ended in CameraMoveBack once
    /// control returns.
    /// </summary>
    protected Buff m_SpawnedInviBuffForPlayer;

    [Header("")]
    [Tooltip("拳头击中钻头后麻痹buff")]
    public GameObject PunchShutdownBuff;
    [Tooltip("拳头击中钻头后击倒状态时长")]
    public float PunchShutdownTime;

    [Header("一阶段护盾相关")]
    [Tooltip("护盾动画组件")]
    public Animator ShieldAnim;

    /// <summary>
    /// Cached from the shield animator's object in OnSpawned and drawn at sorting order 400.
    /// </summary>
    protected SpriteRenderer m_ShieldEffectRender;

    [Header("")]
    [Tooltip("")]
    public BasicAbAction SyncCenterProLaunchAct;
    [Tooltip("")]
    public Transform SyncCenterProPos;
    /// <summary>
    /// Wave whose hands SpawnHandByWave builds next. It is not reset on spawn or despawn.
    /// </summary>
    protected BOSS_ACTION_WAVE m_NextWave;
    [SerializeField]
    [Tooltip("手臂血量")]
    protected int m_ArmHP;
    protected int m_CurArmHP;

    [Header("左手组合")]
    [Tooltip("")]
    public GameObject[] LeftHandGroup;
    [Tooltip("")]
    public Transform LeftHandPos;
    /// <summary>
    /// Groups of drills for this side, filled outside the shown code. Wave1DrillDestroy tears them
    /// down one group at a time and then empties the outer list.
    /// </summary>
    public List<List<Inquisitor_Drill>> LeftHandSpawnedDrill { get; set; }
    /// <summary>
    /// Nulled only by PreToChangeToStatus2; after a hand's Death elsewhere the reference stays set.
    /// </summary>
    protected InquisitorHand m_CurLeftHand;

    [Header("右手组合")]
    [Tooltip("")]
    public GameObject[] RightHandGroup;
    [Tooltip("")]
    public Transform RightHandPos;
    public List<List<Inquisitor_Drill>> RightHandSpawnedDrill { get; set; }
    protected InquisitorHand m_CurRightHand;

    /// <summary>
    /// Set at the start of the phase change, well before BossStatus turns LV2 at the end of
    /// CameraMoveBack. Once true, it blocks hand spawning and re-showing the shield, and it makes
    /// Death final.
    /// </summary>
    protected bool m_ChangeToLv2;
    public bool ChangeToLv2 {
        get {
            return m_ChangeToLv2;
        }
    }

    [Header("")]
    [Tooltip("")]
    public Animator FakeDeathEffect;
    [Tooltip("一阶段boss碎裂音效")]
    public GameObject Status1BreakSE;
    [Tooltip("一阶段死亡时音效")]
    public GameObject Status1DeadSE;
    [Tooltip("一阶段转二阶段屏幕遮挡时音效")]
    public GameObject ScreenMaskSE;
    /// <summary>
    /// Held so the mask sound plays at most once and can be stopped when the mask completes.
    /// </summary>
    protected SoundEffectObj m_SpawnedScreenMask;
    [Tooltip("二阶段死亡后音效")]
    public GameObject Status2DeadSE;
    protected SoundEffectObj m_SpawnedStatus2DeadSE;

    protected TimerUI m_SpawnedTimer;
    [SerializeField]
    [Tooltip("二阶段计时器")]
    protected GameObject m_UITimerPre;
    [SerializeField]
    [Tooltip("二阶段倒计时结束后全屏伤害行为")]
    protected BasicAbAction[] m_FullScreenDmgActGroup;

    /// <summary>
    /// True from OnSpawned until ShieldEffectOn finishes, two seconds after
    /// OnStageMainBuildComplete.
    /// </summary>
    public bool OnEnterState { get; protected set; }

    [Header("")]
    [Tooltip("一阶段表中对应id")]
    public int Status1ID = 3401;

    [Header("二阶段")]
    [Tooltip("二阶段表中对应id")]
    public int Status2ID = 3408;
    [Tooltip("进入状态二后表现层坐标")]
    public Vector3 Status2SpritePos = new Vector3(-0.26f, -2.17f, 0);
    /// <summary>
    /// OnSpawned picks among these four countdowns by CurSelectLv 0 to 3, in declaration order.
    /// </summary>
    [SerializeField]
    [Tooltip("普通难度倒数")]
    protected int m_FinalCountInNormal = 180;
    [SerializeField]
    [Tooltip("普通难度倒数")]
    protected int m_FinalCountInHard = 60;
    [SerializeField]
    [Tooltip("普通难度倒数")]
    protected int m_FinalCountInChalleng = 45;
    [SerializeField]
    [Tooltip("普通难度倒数")]
    protected int m_FinalCountInHardCore = 30;
    /// <summary>
    /// Seconds for the phase-two countdown. It keeps its previous value when CurSelectLv is outside
    /// 0 to 3.
    /// </summary>
    protected int m_FinalCountSec = 180;

    [SerializeField]
    protected BOSS_STATUS BossStatus = BOSS_STATUS.LV1;
    /// <summary>
    /// Last wave spawned. A WAVE0 spawn uses it to avoid picking the same special wave twice in a
    /// row.
    /// </summary>
    protected BOSS_ACTION_WAVE m_CurrentWave;

    /// <summary>
    /// Scratch list, rebuilt on every WAVE0 spawn.
    /// </summary>
    protected List<BOSS_ACTION_WAVE> m_RandomWaveSelecter = new List<BOSS_ACTION_WAVE>();

    /// <summary>
    /// Both overloads discard their input, so these calls never build hit-down value on this boss.
    /// </summary>
    public override void IncreaseHitDownValue(float percent)
    {
        // 第一阶段boss不吃击倒buff
    }
    public override void IncreaseHitDownValue(int hitdownV)
    {
        // 第一阶段boss不吃击倒buff
    }

    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();

        // Runs after the base setup, turning render sorting off and fixing the sprite sort value
        // at -16.
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(-16);
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Matches only the current phase: index 1 is true before CameraMoveBack completes, index 2
        // only afterward.
        int statusID = (int)BossStatus;
        if (index != statusID) {
            return false;
        }

        return true;
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();

        // The shield stays hidden until ShieldEffectOn turns it on.
        ShieldAnim.gameObject.SetActive(false);
        m_ShieldEffectRender = ShieldAnim.gameObject.GetComponent<SpriteRenderer>();
        m_ShieldEffectRender.sortingOrder = 400;
        BossStatus = BOSS_STATUS.LV1;

        FakeDeathEffect.gameObject.SetActive(false);

        // An animator without EnemyAnimEvent makes GetComponent return null, and the Owner
        // assignment then throws.
        for (int i = 0; i < AdditAnimGroup.Length; i++) {
            AdditAnimGroup[i].GetComponent<EnemyAnimEvent>().Owner = this;
        }

        OnEnterState = true;

        m_CurArmHP = m_ArmHP;

        m_SpawnedInviBuffForPlayer = null;
        m_SpawnedInviBuff = null;

        Debug.Log("hard level : " + MainLevelScene.Instance.CurSelectLv.ToString());
        // For example, CurSelectLv 2 selects m_FinalCountInChalleng, 45 by default, so the
        // phase-two timer starts at "00 : 45".
        switch (MainLevelScene.Instance.CurSelectLv) {
            case 0:
                m_FinalCountSec = m_FinalCountInNormal;
                break;
            case 1:
                m_FinalCountSec = m_FinalCountInHard;
                break;
            case 2:
                m_FinalCountSec = m_FinalCountInChalleng;
                break;
            case 3:
                m_FinalCountSec = m_FinalCountInHardCore;
                break;
        }
    }

    protected override void OnDespawned()
    {
        // Restores phase-one position, status, table ID and idle animation, so the next spawn
        // starts in phase one.
        BaseSprite.transform.localPosition = Vector3.zero;
        BossStatus = BOSS_STATUS.LV1;

        m_ChangeToLv2 = false;
        EnermyID = Status1ID;
        ResetValue();

        ChangeBodyIdleAnimSName("Idle");

        if (m_SpawnedStatus2DeadSE) {
            m_SpawnedStatus2DeadSE.StopAndDespawnSFX();
            m_SpawnedStatus2DeadSE = null;
        }
        // Running coroutines are stopped so a late wave respawn, drill teardown or countdown
        // cannot act on the despawned object.
        if(m_CoroDelySpawnNewArms != null){
            StopCoroutine(m_CoroDelySpawnNewArms);
            m_CoroDelySpawnNewArms = null;
        }
        if (m_CoroDestroyDrillLeft != null) {
            StopCoroutine(m_CoroDestroyDrillLeft);
            m_CoroDestroyDrillLeft = null;
        }
        if (m_CoroDestroyDrillRight != null) {
            StopCoroutine(m_CoroDestroyDrillRight);
            m_CoroDestroyDrillRight = null;
        }
        if(m_CoroState2Timer != null) {
            StopCoroutine(m_CoroState2Timer);
            m_CoroState2Timer = null;
        }

        // Removes the countdown UI if phase two had shown it.
        if (m_SpawnedTimer) {
            Debug.Log("timer exist");
            BattleInfoShowMng.BIMInstance.HideTimer(m_SpawnedTimer);
            m_SpawnedTimer = null;
        } else {
            Debug.Log("timer not exist");
        }

        base.OnDespawned();
    }

    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        // Max HP is shield plus structure. With 10000, DmgPercentOnHandBroken 0.5 gives
        // m_DmgOnHandBroken = ceil(10000 * 0.5 * 0.1) = 500.
        int maxHP = MaxShieldValue + MaxStructValue;
        m_HpOnExitHitDown = Mathf.CeilToInt(maxHP * ExitHitDownDmgPercent);
        m_DmgOnHandBroken = Mathf.CeilToInt(maxHP * DmgPercentOnHandBroken * 0.1f);
        m_DmgOnHitDown = Mathf.CeilToInt(maxHP * DmgPercentOnHitDown);
    }

    protected void ResetValue()
    {
        m_dmgOnHitDown = 0;
        m_EnterHitDown = false;
        m_SpawnedInviBuff = null;
    }

    public void OnOneHandBroken(HAND_SIDE handSide)
    {
        // Right-side reports are ignored so the pair is handled once, and nothing happens while a
        // delayed respawn is pending.
        if (handSide == HAND_SIDE.RIGHT || m_CoroDelySpawnNewArms != null) {
            return;
        }

        CancelSyncPermission();
        // Spawns the next wave at once, without the wait and arm HP refill that DelySpanwNewArms
        // applies.
        SpawnHandByWave();
    }

    protected void SpawnHandByWave()
    {
        // Builds one hand from the side's prefab group at that side's anchor and links it to this
        // boss and its room.
        void SpawnHand(HAND_SIDE _handSide, int _idx)
        {
            // Does nothing once the phase change has begun, so a respawn that fires late adds no
            // hands.
            if (m_ChangeToLv2) {
                return;
            }

            switch (_handSide) {
                case HAND_SIDE.LEFT:
                    // The as-cast yields null for a prefab whose enemy is not an InquisitorHand,
                    // and the next call would then throw.
                    m_CurLeftHand = MainLevelScene.Instance.GenerateEnemyByPrefab(LeftHandGroup[_idx], LeftHandPos.position) as InquisitorHand;

                    m_CurLeftHand.AssignEnemyRelatedRoom(RelativeBossRoom);
                    m_CurLeftHand.AssignMyRelatedBoss(this);
                    m_CurLeftHand.ActiveAndGetReady();
                    break;
                case HAND_SIDE.RIGHT:
                    m_CurRightHand = MainLevelScene.Instance.GenerateEnemyByPrefab(RightHandGroup[_idx], RightHandPos.position) as InquisitorHand;

                    m_CurRightHand.AssignEnemyRelatedRoom(RelativeBossRoom);
                    m_CurRightHand.AssignMyRelatedBoss(this);
                    m_CurRightHand.ActiveAndGetReady();
                    break;
            }

            // Each new hand starts with sync permission withdrawn.
            CancelSyncPermission();
        }

        // WAVE0 is spawned between every special wave. WAVE1 to WAVE3 each use their own prefab
        // index and then hand the turn back to WAVE0.
        switch (m_NextWave) {
            case BOSS_ACTION_WAVE.WAVE0:
                SpawnHand(HAND_SIDE.LEFT, 0);
                SpawnHand(HAND_SIDE.RIGHT, 0);

                // The previous special wave is removed by its list position. For example, after
                // WAVE2 the list [1,2,3] loses index 1 and becomes [1,3], and one of these is
                // picked.
                m_RandomWaveSelecter.Clear();
                m_RandomWaveSelecter.Add(BOSS_ACTION_WAVE.WAVE1);
                m_RandomWaveSelecter.Add(BOSS_ACTION_WAVE.WAVE2);
                m_RandomWaveSelecter.Add(BOSS_ACTION_WAVE.WAVE3);

                switch (m_CurrentWave) {
                    case BOSS_ACTION_WAVE.WAVE1:
                        m_RandomWaveSelecter.RemoveAt(0);
                        break;
                    case BOSS_ACTION_WAVE.WAVE2:
                        m_RandomWaveSelecter.RemoveAt(1);
                        break;
                    case BOSS_ACTION_WAVE.WAVE3:
                        m_RandomWaveSelecter.RemoveAt(2);
                        break;
                }

                // Random.Range with ints excludes the upper bound, so every remaining entry can be
                // picked.
                m_NextWave = m_RandomWaveSelecter[UnityEngine.Random.Range(0, m_RandomWaveSelecter.Count)];
                m_CurrentWave = BOSS_ACTION_WAVE.WAVE0;

                break;
            case BOSS_ACTION_WAVE.WAVE1:
                SpawnHand(HAND_SIDE.LEFT, 1);
                SpawnHand(HAND_SIDE.RIGHT, 1);
                m_NextWave = BOSS_ACTION_WAVE.WAVE0;
                m_CurrentWave = BOSS_ACTION_WAVE.WAVE1;
                break;
            case BOSS_ACTION_WAVE.WAVE2:
                SpawnHand(HAND_SIDE.LEFT, 2);
                SpawnHand(HAND_SIDE.RIGHT, 2);
                m_NextWave = BOSS_ACTION_WAVE.WAVE0;
                m_CurrentWave = BOSS_ACTION_WAVE.WAVE2;
                break;
            case BOSS_ACTION_WAVE.WAVE3:
                SpawnHand(HAND_SIDE.LEFT, 3);
                SpawnHand(HAND_SIDE.RIGHT, 3);
                m_NextWave = BOSS_ACTION_WAVE.WAVE0;
                m_CurrentWave = BOSS_ACTION_WAVE.WAVE3;
                break;
        }
    }

    public void AbleSyncAtkPermission()
    {
        // Grants sync attack only when both current hands are punch hands.
        if (m_CurLeftHand && m_CurLeftHand.HandType == InquisitorHand.HAND_TYPE.PUNCH) {
            if (m_CurRightHand && m_CurRightHand.HandType == InquisitorHand.HAND_TYPE.PUNCH) {
                m_CurLeftHand.AbleSyncAtk = true;
                m_CurRightHand.AbleSyncAtk = true;
            }
        }
    }
    protected void CancelSyncPermission()
    {
        // If a left hand exists and is not a punch hand, nothing is reset, including the stored
        // sync hands and counter.
        if (m_CurLeftHand && m_CurLeftHand.HandType != InquisitorHand.HAND_TYPE.PUNCH) {
            return;
        }
        if (m_CurLeftHand) {
            m_CurLeftHand.AbleSyncAtk = false;
        }
        if (m_CurRightHand) {
            m_CurRightHand.AbleSyncAtk = false;
        }

        // Returns both paired punch hands to normal and re-enables their agents, clearing any
        // handshake in progress.
        if (_askHand) {
            _askHand.StartSyncAtk = false;
            _askHand.AbleSyncAtk = false;
            _askHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.NORMAL;

            _askHand.MyAgent.enabled = true;
        }
        if (_anotherHand) {
            _anotherHand.StartSyncAtk = false;
            _anotherHand.AbleSyncAtk = false;
            _anotherHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.NORMAL;

            _anotherHand.MyAgent.enabled = true;
        }

        m_ReadyHand = 0;
    }

    /// <summary>
    /// The hand that asked, its partner on the opposite side, and the opposite shoulder it was
    /// found through.
    /// </summary>
    private InquisitorHand_PunchHand _askHand;
    private InquisitorHand_PunchHand _anotherHand;
    private InquisitorHand_Punch _punchShoulder;

    /// <summary>
    /// m_ReadyHand counts hands reporting in each handshake step and resets at 2. m_AtkThisTime
    /// limits the center shot to one per round.
    /// </summary>
    protected int m_ReadyHand = 0;
    protected bool m_AtkThisTime = false;

    /// <summary>
    /// A punch hand asks here to start a joint attack. It returns false, with the asker set to
    /// NORMAL, when no usable partner exists.
    /// </summary>
    public bool SendSyncRequestToOther(InquisitorHand_PunchHand requestSource)
    {
        // A new pairing is looked up only while no hand has reported in. Otherwise the stored
        // partner is reused.
        if (m_ReadyHand == 0) {
            _askHand = requestSource;
            _anotherHand = null;
            // The partner is the hand of the shoulder on the other side from the asker's shoulder.
            if (requestSource.RelShoulder == m_CurLeftHand) {
                if (m_CurRightHand) {
                    _punchShoulder = m_CurRightHand as InquisitorHand_Punch;
                }
            } else if (requestSource.RelShoulder == m_CurRightHand) {
                if (m_CurLeftHand) {
                    _punchShoulder = m_CurLeftHand as InquisitorHand_Punch;
                }
            }
            _anotherHand = _punchShoulder ? _punchShoulder.RelHand : null;
            // The request fails if the partner is missing, cooling down, or already moving to or
            // waiting at its start position.
            if (!_anotherHand ||_anotherHand.SyncIsInCD ||
                _anotherHand.SyncState == InquisitorHand_PunchHand.SYNC_STATE.MOVE_TO_START_POS ||
                _anotherHand.SyncState == InquisitorHand_PunchHand.SYNC_STATE.READY_TO_SYNC_ATK) {
                _askHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.NORMAL;
                return false;
            }
        }

        if (_anotherHand) {
            // The first request puts the partner into WAITING_SYNC. If the partner was already
            // waiting because it asked first, both hands move to their start positions.
            if (_anotherHand.SyncState != InquisitorHand_PunchHand.SYNC_STATE.WAITING_SYNC) {
                _anotherHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.WAITING_SYNC;
            }else{
                _anotherHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.MOVE_TO_START_POS;
                requestSource.SyncState = InquisitorHand_PunchHand.SYNC_STATE.MOVE_TO_START_POS;
            }
        } else {
            requestSource.SyncState = InquisitorHand_PunchHand.SYNC_STATE.NORMAL;
            return false;
        }

        return true;
    }

    /// <summary>
    /// When both hands have called, both are sent to their start positions and the counter is
    /// cleared for the next step.
    /// </summary>
    public void ReadyWait(InquisitorHand_PunchHand requestSource)
    {
        m_ReadyHand++;
        if (m_ReadyHand == 2) {
            _anotherHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.MOVE_TO_START_POS;
            _askHand.SyncState = InquisitorHand_PunchHand.SYNC_STATE.MOVE_TO_START_POS;
            m_ReadyHand = 0;
        }
    }

    /// <summary>
    /// When both hands have arrived, both start attacking together and the center shot is re-armed.
    /// </summary>
    public void HandMoveToDefPosComplete(InquisitorHand_PunchHand hand)
    {
        m_ReadyHand++;
        if (m_ReadyHand == 2) {
            m_ReadyHand = 0;
            _askHand.StartSyncAtk = true;
            _anotherHand.StartSyncAtk = true;

            m_AtkThisTime = false;
        }
    }

    public void LaunchCenterAtk()
    {
        if (m_AtkThisTime) {
            return;
        }

        // Only the height is taken from the asking hand, or from the partner if the asker is gone.
        // The x stays fixed.
        SyncCenterProPos.transform.position = new Vector3(SyncCenterProPos.transform.position.x, _askHand ? _askHand.transform.position.y : _anotherHand.transform.position.y, 0);
        SyncCenterProLaunchAct.ReadyToExeAction();

        m_AtkThisTime = true;
    }

    public void HurtArms(int _damage)
    {
        // The pool is shared, so damage to either hand counts toward breaking both.
        m_CurArmHP -= _damage;
        if(m_CurArmHP <= 0) {
            // WAVE1 hands are drills and are recycled rather than killed. No respawn is scheduled
            // for them here because Wave1DrillDestroy does that.
            if(m_CurrentWave != BOSS_ACTION_WAVE.WAVE1) {
                m_CurLeftHand.Death();
                m_CurRightHand.Death();
            } else {
                (m_CurLeftHand as InquisitorHand_Drill).DestroyRecycle();
                (m_CurRightHand as InquisitorHand_Drill).DestroyRecycle();
            }

            CancelSyncPermission();
            
            // Only the shield visual is hidden. The invincibility buff stays, since effectInviBuff
            // is false.
            ToggleMainShield(false, false);

            // The damage effect gets a queued callback on its CommonAnimEvent standby group that
            // shows the shield again.
            SpawnEffectAtSpecificPos(m_State1DmgEffect, m_State1DmgEffectCenter.position, TypeOfEffectRenderSort.AtTop)
                .MyAnimator.gameObject.GetComponent<CommonAnimEvent>().StandbyActionGroup.Add(() => { ToggleMainShield(true, false); } );

            if (m_SFXState1Dmg) {
                AudioManager.PlaySoundEffectWithOverride(m_SFXState1Dmg);
            }

            // The boss hurts itself by the fixed hand-broken amount.
            Hurt(this, TypeOfDmgOrHeal.Normal, m_DmgOnHandBroken, transform.position, false);

            if (m_CurrentWave != BOSS_ACTION_WAVE.WAVE1) {
                if(m_CoroDelySpawnNewArms != null) {
                    // A pending respawn at this point is logged as an error rather than started
                    // twice.
                    Debug.LogError("SOMETHING WRONG HERE");
                } else {
                    m_CoroDelySpawnNewArms = StartCoroutine(DelySpanwNewArms(m_State1NewArmWaitTime));
                }
            }
        }
    }

    /// <summary>
    /// Ends a non-drill wave. Only the left report acts; it kills both hands and schedules the next
    /// wave unless one is already pending.
    /// </summary>
    public void WaveActionComplete(HAND_SIDE _handSide)
    {
        if (_handSide == HAND_SIDE.RIGHT) {
            return;
        }

        m_CurLeftHand.Death();
        m_CurRightHand.Death();

        if(m_CoroDelySpawnNewArms == null) {
            m_CoroDelySpawnNewArms = StartCoroutine(DelySpanwNewArms(m_State1NewArmWaitTime));
        }
    }

    protected IEnumerator DelySpanwNewArms(float _waitTime)
    {
        // Waits, then refills the arm pool before spawning, so the new hands start with full
        // shared HP.
        yield return new WaitForSeconds(_waitTime);

        m_CurArmHP = m_ArmHP;
        SpawnHandByWave();
        m_CoroDelySpawnNewArms = null;
    }

    /// <summary>
    /// Starts a drill teardown for one side, ignoring the call while that side's teardown is still
    /// running.
    /// </summary>
    public void WaveActionComplete(HAND_SIDE _handSide, float _destroyBreak, bool _dealDeath)
    {
        switch (_handSide) {
            case HAND_SIDE.LEFT:
                if(m_CoroDestroyDrillLeft != null) {
                    return;
                }
                m_CoroDestroyDrillLeft = StartCoroutine(Wave1DrillDestroy(LeftHandSpawnedDrill, _destroyBreak, _handSide, _dealDeath));
                break;
            case HAND_SIDE.RIGHT:
                if (m_CoroDestroyDrillRight != null) {
                    return;
                }
                m_CoroDestroyDrillRight = StartCoroutine(Wave1DrillDestroy(RightHandSpawnedDrill, _destroyBreak, _handSide, _dealDeath));
                break;
        }
    }

    /// <summary>
    /// Destroys live drills one group at a time, waiting _destroyBreak after each group, including
    /// the last. For example, 3 groups with 0.5 take 1.5 seconds before the list is cleared.
    /// </summary>
    protected IEnumerator Wave1DrillDestroy(List<List<Inquisitor_Drill>> _drill, float _destroyBreak, HAND_SIDE _handSide, bool _dealDeath)
    {
        for(int i = 0; i < _drill.Count; i++) {
            for(int k = 0; k < _drill[i].Count; k++) {
                if(_drill[i][k] && _drill[i][k].AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive) {
                    _drill[i][k].DestroyByWaveEnd();
                }
            }

            yield return new WaitForSeconds(_destroyBreak);
        }
        _drill.Clear();

        switch (_handSide) {
            case HAND_SIDE.LEFT:
                // Only the left-side teardown schedules the next wave and, when _dealDeath is set,
                // kills whichever hands are drills.
                if(m_CurrentWave == BOSS_ACTION_WAVE.WAVE1 && m_CoroDelySpawnNewArms == null) {
                    m_CoroDelySpawnNewArms = StartCoroutine(DelySpanwNewArms(m_State1NewArmWaitTime));
                }
                if (_dealDeath) {
                    if(m_CurLeftHand && m_CurLeftHand.HandType == InquisitorHand.HAND_TYPE.DRILL) {
                        m_CurLeftHand.Death();
                    }
                }

                if (_dealDeath) {
                    if (m_CurRightHand && m_CurRightHand.HandType == InquisitorHand.HAND_TYPE.DRILL) {
                        m_CurRightHand.Death();
                    }
                }

                // The left side clears both handles, so a later right-side request can start a new
                // teardown.
                m_CoroDestroyDrillLeft = null;
                m_CoroDestroyDrillRight = null;
                break;
            case HAND_SIDE.RIGHT:
                m_CoroDestroyDrillRight = null;
                break;
        }
    }

    /// <summary>
    /// Showing requires phase one. The buff is touched only when effectInviBuff is true, and any
    /// call that does not show the shield hides it.
    /// </summary>
    protected void ToggleMainShield(bool flag, bool effectInviBuff)
    {
        if (flag && !m_ChangeToLv2) {
            if (effectInviBuff && m_SpawnedInviBuff == null) {
                m_SpawnedInviBuff = SpawnAndAssignBuff(InviBuff, this, SpecialStateBuff.TypeOfSpecialState.Invincible);
                CheckBuffAndAdd(m_SpawnedInviBuff);
            }
            ShieldAnim.gameObject.SetActive(true);
            ShieldAnim.Rebind();
        } else {
            if (effectInviBuff && m_SpawnedInviBuff != null) {
                RemoveBuffByIns(m_SpawnedInviBuff, Buff.TypeOfEnding.NaturalEnding);
                m_SpawnedInviBuff = null;
            }
            ShieldAnim.gameObject.SetActive(false);
        }
    }

    public override void OnEnterDeath()
    {
        // Clears enemy projectiles and starts the room's crush effect before the base death
        // handling.
        MainLevelScene.Instance.EnermyProjectilePool.DespawnAll();
        (RelativeBossRoom as BossRoom_Inquisitor).StartCrushEffect();

        base.OnEnterDeath();
    }

    /// <summary>
    /// In phase two this is a real death. It plays the death sound once, stops the countdown,
    /// removes its UI and cancels the full-screen damage actions. In phase one it starts the phase
    /// change instead.
    /// </summary>
    public override void Death()
    {
        if (m_ChangeToLv2) {
            if (!m_SpawnedStatus2DeadSE) {
                m_SpawnedStatus2DeadSE = AudioManager.PlaySoundEffectWithOverride(Status2DeadSE, transform.position);
            }
            base.Death();
            if(m_CoroState2Timer != null) {
                StopCoroutine(m_CoroState2Timer);
            }
            m_CoroState2Timer = null;
            if (m_SpawnedTimer) {
                BattleInfoShowMng.BIMInstance.HideTimer(m_SpawnedTimer);
                m_SpawnedTimer = null;
            }
            foreach (var act in m_FullScreenDmgActGroup) {
                act.FailureAction();
            }
            return;
        }
        PreToChangeToStatus2();
    }

    protected void ReinitEnemyData()
    {
        // Reloads stats for the current EnermyID.
        m_EnemyData = EnemyData.GetEnemyDataByID(EnermyID);

        // An ID of 0 leaves the previous stats in place, but shield and structure are still
        // refilled to their maxima below.
        if (m_EnemyData.ID != 0) {
            AlarmRange = m_EnemyData.AlarmRange;
            StartAttackingRange = m_EnemyData.StartAtkRange;
            StopDistance = m_EnemyData.StopDistance;

            OriMoveSpeed = m_EnemyData.MoveSpd;
            TowardSpeed = m_EnemyData.TowardSpd;
            OriAimRotateSpd = m_EnemyData.AimRotateSpd;
            MaxShieldValue = m_EnemyData.MaxShieldV;
            MaxStructValue = m_EnemyData.MaxStructV;
            ShieldDmgVoidRate = m_EnemyData.DmgVoidRate;

            SearchRange = m_EnemyData.SearchRange;
            CautionRange = m_EnemyData.CautionRange;
        }

        InitDetectData();

        StructValue = MaxStructValue;
        ShieldValue = MaxShieldValue;
        CurAimRotateSpd = OriAimRotateSpd;

        OriDamageVoidRate = 0;

        CurMoveSpeed = OriMoveSpeed;
        CurDamageVoidRate = OriDamageVoidRate;

        if (EnemyStrengthClass == Enemy.StrengthOfEnemy.Normal) {
            IfCheckBehavLimImmune = false;
        }

        // Sets fixed hit-back resistance values for phase two before the final rate is recomputed.
        m_ImmuneHitBackTime = 2.2f;
        m_TimeForCheckContinueHitBack = 1.8f;
        m_MaxContiHitBackTimes = 5;
        CheckFinalResistHitBackRate();
    }

    /// <summary>
    /// First step of the phase change. The player is made invincible and the boss is made
    /// untouchable while phase-two data is loaded.
    /// </summary>
    public void PreToChangeToStatus2()
    {
        m_SpawnedInviBuffForPlayer = MainLevelScene.PlayerSc.SpawnAndAssignBuff(InviBuff, this, SpecialStateBuff.TypeOfSpecialState.Invincible);
        MainLevelScene.PlayerSc.CheckBuffAndAdd(m_SpawnedInviBuffForPlayer);

        AudioManager.PlaySoundEffectWithOverride(Status1BreakSE, transform.position);

        if (MyBossHPBar) {
            MyBossHPBar.UpdateHitDownBar(0.0f, 0.1f);
        }
        StopHitDownSFX();
        StopHitDownTimer();

        // The boss collider stays off until CameraMoveBack turns it back on.
        LogicCollider.gameObject.SetActive(false);
        OnEndExitHitDown();

        // The hands are killed and nulled, so later hand and sync checks find nothing.
        if (m_CurLeftHand) {
            m_CurLeftHand.Death();
            m_CurLeftHand = null;
        }
        if (m_CurRightHand) {
            m_CurRightHand.Death();
            m_CurRightHand = null;
        }

        MainLevelScene.Instance.EnermyProjectilePool.DespawnAll();

        // Player input and camera follow are suspended, and the camera is moved onto the boss over
        // 0.75.
        MainLevelScene.Instance.TogglePlayerActionPermit(false, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(transform.position, 0.75f);
        EnermyID = Status2ID;
        // Shield and structure are refilled from the phase-two table entry.
        ReinitEnemyData();

        // Removes the shield and the boss invincibility buff.
        ToggleMainShield(false, true);

        // Set only after cleanup, then the transition animation starts.
        m_ChangeToLv2 = true;
        MyAnim.Play("EnterStatus2");
    }

    /// <summary>
    /// Moves the sprite to its phase-two offset, resets and hides the fake death effect, and starts
    /// the camera return only once.
    /// </summary>
    public void ChangeToStatus2()
    {
        BaseSprite.transform.localPosition = Status2SpritePos;
        FakeDeathEffect.Rebind();
        FakeDeathEffect.gameObject.SetActive(false);
        MyAnim.SetTrigger("ChangeToStatus2");

        if(m_CoroCameraBack == null) {
            m_CoroCameraBack = StartCoroutine(CameraMoveBack());
        }
    }

    /// <summary>
    /// Handles for the running coroutines. Each is nulled when its coroutine ends or is stopped.
    /// </summary>
    protected Coroutine m_CoroDelySpawnNewArms;
    protected Coroutine m_CoroDestroyDrillLeft;
    protected Coroutine m_CoroDestroyDrillRight;
    protected Coroutine m_CoroCameraBack;
    protected Coroutine m_CoroState2Timer;
    /// <summary>
    /// Three steps two seconds apart: the collider and HP bars come back, then player control,
    /// camera follow and player vulnerability return, then the boss becomes LV2 and the countdown
    /// starts.
    /// </summary>
    protected IEnumerator CameraMoveBack()
    {
        yield return new WaitForSeconds(2f);

        LogicCollider.SetActive(true);
        if (MyHPBar) {
            MyHPBar.UpdateShieldBar(1.0f);
            MyHPBar.UpdateStructBar(1.0f);
        }

        yield return new WaitForSeconds(2f);

        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);

        if (m_SpawnedInviBuffForPlayer) {
            m_SpawnedInviBuffForPlayer.EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedInviBuffForPlayer = null;
        }

        yield return new WaitForSeconds(2f);

        BossStatus = BOSS_STATUS.LV2;

        m_CoroCameraBack = null;
        m_CoroState2Timer = StartCoroutine(State2Timer());
    }

    protected IEnumerator State2Timer()
    {
        // Shows the timer UI, then counts down once per second. A starting value of 0 fires the
        // full-screen actions at once.
        int timeRemain = m_FinalCountSec;
        Debug.Log("set timer");
        m_SpawnedTimer = BattleInfoShowMng.BIMInstance.ShowTimer(BattleInfoShowMng.BIMInstance.TimerParent, -1, false, m_UITimerPre);
        m_SpawnedTimer.UpdateTimer(SecToMin(timeRemain));

        WaitForSeconds timeWait = new WaitForSeconds(1);
        while(timeRemain != 0) {
            yield return timeWait;

            timeRemain--;
            m_SpawnedTimer.UpdateTimer(SecToMin(timeRemain));
        }

        // The timer UI is left showing; it is hidden on death or despawn.
        m_CoroState2Timer = null;
        foreach (var act in m_FullScreenDmgActGroup) {
            act.ReadyToExeAction();
        }
    }

    protected string SecToMin(int _sec)
    {
        // Formats whole minutes and seconds padded to two digits. For example, 75 gives "01 : 15".
        // Minutes above 99 print three digits, since PadLeft does not truncate.
        return (_sec / 60).ToString().PadLeft(2,'0') + " : " + (_sec % 60).ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// The index goes straight into AdditAnimGroup, so an out-of-range index throws.
    /// </summary>
    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        AdditAnimGroup[controllerIndex].Play(clipName);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AdditAnimGroup[index].GetCurrentAnimatorStateInfo(layerIndex);
    }

    public void OnStageMainBuildComplete()
    {
        // Spawns the hands for m_NextWave, then brings up the shield a second later.
        SpawnHandByWave();
        StartCoroutine(ShieldEffectOn());
    }

    protected IEnumerator ShieldEffectOn()
    {
        yield return new WaitForSeconds(1.0f);
        // Shows the shield with the invincibility buff, then marks the entry as finished after one
        // more second.
        ToggleMainShield(true, true);
        yield return new WaitForSeconds(1.0f);

        OnEnterState = false;
    }

    public void TriggerFakeDeathEffect()
    {
        // Plays the phase-one death sound and shows the fake death animation.
        AudioManager.PlaySoundEffectWithOverride(Status1DeadSE, transform.position);
        FakeDeathEffect.gameObject.SetActive(true);
    }

    public void TriggerCautionEffect()
    {
        // Subscribes to the caution mask's full event, shows the mask, and starts the mask sound
        // unless one is already playing.
        SceneCurtainCtrl.CurtainCtrlIns.CautionMask.OnMaskFullEvent += CautionMask_OnMaskCompleteEvent;
        SceneCurtainCtrl.CurtainCtrlIns.CautionMask.gameObject.SetActive(true);

        if (!m_SpawnedScreenMask) {
            m_SpawnedScreenMask = AudioManager.PlaySoundEffectWithOverride(ScreenMaskSE);
        }
    }

    private void CautionMask_OnMaskCompleteEvent()
    {
        // Runs when the caution mask is full. It stops the shake, switches to phase two, puts the
        // room into phase two and moves the player to the room's phase-two start point.
        ToggleCameraShake(false);
        ChangeToStatus2();

        (RelativeBossRoom as BossRoom_Inquisitor).EnterPhase2();

        if (m_SpawnedScreenMask) {
            m_SpawnedScreenMask.StopAndDespawnSFX();
            m_SpawnedScreenMask = null;
        }

        MainLevelScene.PlayerSc.AssignNewPosition((RelativeBossRoom as BossRoom_Inquisitor).PlayerPosOnEnterPhase2.position);
    }

    public void ToggleCameraShake(bool toggle)
    {
        if (toggle) {
            // Larger shake. Turning either shake off cancels whatever shake is running, including
            // one started by the other method.
            MainLevelScene.Instance.MainCamControl.DoCameraShake(new Vector3(1.0f, 1.0f, 0), 120f, 0.15f, 10);
        } else {
            MainLevelScene.Instance.MainCamControl.CancleShake();
        }
    }
    public void ToggleSmallCameraShake(bool toggle)
    {
        if (toggle) {
            MainLevelScene.Instance.MainCamControl.DoCameraShake(new Vector3(1.0f, 1.0f, 0), 180f, 0.07f, 10);
        } else {
            MainLevelScene.Instance.MainCamControl.CancleShake();
        }
    }

    /// <summary>
    /// Left-side reports drive wave handling; right-side reports are mostly ignored.
    /// </summary>
    public enum HAND_SIDE
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// WAVE0 alternates with one of WAVE1 to WAVE3. WAVE1 hands are handled as drills.
    /// </summary>
    protected enum BOSS_ACTION_WAVE
    {
        WAVE0,
        WAVE1,
        WAVE2,
        WAVE3
    }

    protected enum BOSS_STATUS
    {
        /// <summary>
        /// Numbered from 1 so the values match the indices passed to CheckSpecificStateByIndex.
        /// </summary>
        LV1 = 1,
        LV2,
    }
}
