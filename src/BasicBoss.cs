/*
 * Extends Enemy with boss behaviour: a hit-down gauge, a four-stage state machine and a link to a
 * BasicBossRoom. The room drives the lifecycle. FuncAfterBossSpawn locks animation transitions,
 * grants a spawn unstoppable buff and bans the behaviour tree under the room's object.
 * PlayOnstageShow runs the entrance, and FormallyEnterWork enters Stage01, targets the player and
 * lifts the ban. Hits taken in battle fill CurHitDownV; a full gauge shuts the boss down, and a
 * coroutine drains it and stands the boss up after HitDownBaseTime. OnLifeTime advances the stage
 * timers and the per-stage hooks while StageTimerFlag is set.
 */
using UnityEngine;
using Pixeye.Unity;
using System.Collections.Generic;
using System.Collections;
using System;
using Sirenix.OdinInspector;
using Random = UnityEngine.Random;

public class BasicBoss : Enemy
{
    /// <summary>
    /// NotReady is the state before FormallyEnterWork; OnLifeTime and BossStageTimer do nothing for
    /// it.
    /// </summary>
    public enum StageOfBoss
    {
        NotReady,
        Stage01,
        Stage02,
        Stage03,
        Stage04
    }

    public StageOfBoss BossStage;

    [Foldout("Boss相关",true)]
    [Tooltip("是否开启刚体碰撞体")] public bool IfOpenRigiColl = true;

    /// <summary>
    /// Both defaults are replaced from the enemy data table in InitEnemyData.
    /// </summary>
    [HideInInspector] public float HitDownMaxValue = 80;
    [HideInInspector] public float HitDownBaseTime = 5;
    
    [Tooltip("Boss登场演出技能")]
    public EnemyAbility.BasicEnemyAbility BossOnStageAb;

    [HideInInspector] public float TimeInStage01 = 0;
    [HideInInspector] public float TimeInStage02 = 0;
    [HideInInspector] public float TimeInStage03 = 0;
    [HideInInspector] public float TimeInStage04 = 0;

    [HideInInspector] public BossStateBar MyBossHPBar;
    protected SpecialStateBuff myBornUnstoppableBuff;

    /// <summary>
    /// Ranges from 0 to HitDownMaxValue; it is clamped on increase and on natural drain.
    /// </summary>
    [HideInInspector] public float CurHitDownV = 0;
    /// <summary>
    /// Stays false during the camera delay after a hit-down begins, so the gauge does not drain
    /// until HitDownTimer has waited out that delay.
    /// </summary>
    [HideInInspector] public bool HasStartedHDTimer = false;
    protected float m_HitDownProtectTime = 10;
    protected float HDVEliminatePerSec;
    /// <summary>
    /// The drain rate per second, derived in InitEnemyData.
    /// </summary>
    protected float m_TimeAfterLastHitDown;
    /// <summary>
    /// Holds the Lv2 behaviour-limit buff for the whole hit-down. JudgeIsShutDown treats its
    /// presence as the shut-down condition, and OnEndExitHitDown removes it.
    /// </summary>
    protected Buff HitDownBehavLimitBuff;
    /// <summary>
    /// Kept so that GetUpFromHitDown and Death can cancel a pending stand-up.
    /// </summary>
    protected Coroutine HitDownTimerCoro = null;
    protected string EnterHitDownAnimSName = "EnterHitDown";
    protected string ExitHitDownAnimSName = "ExitHitDown";
    protected SoundEffectObj HitDownSFX;
    
    [Foldout("Boss相关",false),HideInInspector] public BasicBossRoom RelativeBossRoom;
    
    [HideInInspector] public List<BossBodyPartEnemy> MyPartEnemy;
    
    [Tooltip("死亡后是否回收")] public bool IfDespawnAfterDeath = true;


    protected override void OnSpawned()
    {
        //每次初始化
        base.OnSpawned();
        EnemyTotalClass = TotalClassOfEnemy.Boss;
        EnemyStrengthClass = StrengthOfEnemy.Boss;
    }
    
    /// <summary>
    /// 通过数据配表对敌人单位属性进行配置
    /// </summary>
    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        
        HitDownMaxValue = m_EnemyData.HitDownMaxValue;
        HitDownBaseTime = m_EnemyData.HitDownTime;

        //Boss刚体是否可以受击拖行
        CanEnterHitBackRigidty = false;
        //Boss无法通过时限取消
        IfHasBehavLimAnim = false;
        IgnoreForceMovement = true;

        // With the defaults 80 and 5, the drain rate is 16 per second, so a full gauge empties
        // over exactly the time that HitDownTimer waits.
        HDVEliminatePerSec = HitDownMaxValue / HitDownBaseTime;
        
        //默认状态
        BossStage = StageOfBoss.NotReady;

        // Cleared here so a pooled boss does not start draining before its first hit-down.
        HasStartedHDTimer = false;

        DmgVoidRateUpperLim = 0.99f;
    }
    
    public override void InitMyHpBar() { return; }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Stage work runs only between StartToTimeBossStage and the next ConvertToStage call. The
    /// gauge drain is checked separately, so it keeps working while stage timing is stopped.
    /// </summary>
    public override void OnLifeTime()
    {
        if (StageTimerFlag)
        {
            BossStageTimer();
            
            switch (BossStage)
            {
                case StageOfBoss.Stage01: EveryTickInStage01();
                    break;
                case StageOfBoss.Stage02: EveryTickInStage02();
                    break;
                case StageOfBoss.Stage03: EveryTickInStage03();
                    break;
                case StageOfBoss.Stage04: EveryTickInStage04();
                    break;
            }
        }
        
        if (IsShutDown && HasStartedHDTimer)
        {
            EliminateHDVNaturally();
        }
    }

    #region 进场
    /// <summary>
    /// Unlocks the transitions that FuncAfterBossSpawn locked. If no entrance ability is set,
    /// OnStageAnimEnd is called at once so the room still hears that the entrance has ended.
    /// </summary>
    public virtual void PlayOnstageShow()
    {
        MyAnim.SetBool(LockedAnimTransName, false);
        
        if (BossOnStageAb)
        {
            BossOnStageAb.ReadyToExeAbility();
        }
        else
        {
            OnStageAnimEnd();
        }
    }

    /// <summary>
    /// 增加特定得概率进行不同阶段转换得接口API
    /// </summary>
    public virtual void ChanceToEnterAssignedStage(StageOfBoss stage, float chance)
    {
        // Random.Range returns a value from 0 to 1, so a chance of 0.25 converts about a quarter
        // of the time and a chance of 0 never converts. NotReady falls to the default case and
        // does nothing.
        if (Random.Range(0f, 1f) < chance)
        {
            switch (stage)
            {
                case StageOfBoss.Stage01: ConvertToStage01(); break;
                case StageOfBoss.Stage02: ConvertToStage02(); break;
                case StageOfBoss.Stage03: ConvertToStage03(); break;
                case StageOfBoss.Stage04: ConvertToStage04(); break;
                default: return;
            }
        }
    }

    /// <summary>
    /// Boss出生时被动出生得无敌Buff
    /// </summary>
    protected virtual void GetMyBornUnstoppableBuff()
    {
        // Guards against stacking a second buff if this is called again before the first one is
        // removed.
        if (myBornUnstoppableBuff) return;
        myBornUnstoppableBuff = 
            this.SpawnAndAssignBuff<BasicBoss>(GeneralUnstoppableBuffPre, this, SpecialStateBuff.TypeOfSpecialState.UnStoppable).GetComponent<SpecialStateBuff>();
        CheckBuffAndAdd(myBornUnstoppableBuff);
    }

    protected void RemoveMyBornUnstoppableBuff()
    {
        if (myBornUnstoppableBuff)
        {
            RemoveBuffByIns(myBornUnstoppableBuff, Buff.TypeOfEnding.BeSuspended);
            // Nulled so that GetMyBornUnstoppableBuff can grant a fresh buff on a later spawn.
            myBornUnstoppableBuff = null;
        }
    }
    #endregion
    
    /// <summary>
    /// 为Boss及部位敌人分配关联房间
    /// </summary>
    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);
        // Read from RelativeDungRoom, which the base call has just set, so the call order matters.
        RelativeBossRoom = RelativeDungRoom.GetComponent<BasicBossRoom>();
    }

    /// <summary>
    /// Boss生成后的功能方法 —— 要在boss房间初始化的时候调用(部位Boss也要)
    /// </summary>
    public virtual void FuncAfterBossSpawn(BasicBossRoom myRoom)
    {
        AssignEnemyRelatedRoom(myRoom);
        
        // Animation transitions stay locked until PlayOnstageShow releases them.
        MyAnim.SetBool(LockedAnimTransName, true);
        
        GetMyBornUnstoppableBuff();
        
        //一开始就不开启技能行为树
        ToggleExeBTMainPartPermission(false, RelativeBossRoom.gameObject);
    }

    /// <summary>
    /// 正式开始Boss的技能释放
    /// </summary>
    public virtual void FormallyEnterWork()
    {
        // Converting stops stage timing, so the per-stage ticks wait for StartToTimeBossStage.
        ConvertToStage01();
        
        //强制锁定玩家为攻击目标
        ForceToGetAvaAsTarget(MainLevelScene.PlayerSc);
        //允许行为树
        ClearExeBTMainPartBanList();
    }

    /// <summary>
    /// 会改变boss专属属性 —— HitDownValue的receivedHurt方法
    /// </summary>
    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // Damage is ignored outside InBattle, for example during the entrance or after defeat.
        if (RelativeBossRoom.BossBattleState != BasicBossRoom.StateOfBossBattle.InBattle) return;
        
        base.Hurt<T>(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
    }

    #region 刚体碰撞体控制
    public override void ToggleSelfRigiCollider(bool b)
    {
        if (RigiCollider == null) return;
        
        // When IfOpenRigiColl is false, the collider is always deactivated, whatever b requests.
        if (IfOpenRigiColl)
        {
            RigiCollider.gameObject.SetActive(b);
        }
        else
        {
            //新增的控制条件
            RigiCollider.gameObject.SetActive(false);
        }
    }
    #endregion
    
    #region HitDownVII
    public virtual void IncreaseHitDownValue(int hitdownV)
    {
        if (IsShutDown) return;
        
        // For example, with a maximum of 80 and a gauge of 70, a hit of 15 gives 85, which is not
        // below 80. The gauge clamps to 80 and the boss tries to enter hit-down.
        // EnterHittedDownState can still refuse, for example outside battle, which leaves the
        // gauge full.
        if (CurHitDownV + hitdownV < HitDownMaxValue)
        {
            CurHitDownV += hitdownV;
        }
        else
        {
            CurHitDownV = HitDownMaxValue;
            EnterHittedDownState();
        }
        
        //HPBar
        if (MyBossHPBar)
        {
            // 0.65f is passed through to the bar unchanged; its meaning lies inside
            // UpdateHitDownBar.
            MyBossHPBar.UpdateHitDownBar((float)CurHitDownV / (float)HitDownMaxValue, 0.65f);
        }
    }

    private int _percentValueThisTime;
    public virtual void IncreaseHitDownValue(float percent)
    {
        if (IsShutDown) return;
        
        // Converts a fraction of the maximum into gauge points, rounding down. For example, 0.3 of
        // 80 gives 24.
        _percentValueThisTime = Mathf.FloorToInt(HitDownMaxValue * percent);
        
        if (CurHitDownV + _percentValueThisTime < HitDownMaxValue)
        {
            CurHitDownV += _percentValueThisTime;
        }
        else
        {
            CurHitDownV = HitDownMaxValue;
            EnterHittedDownState();
        }
        
        //HPBar
        if (MyBossHPBar)
        {
            MyBossHPBar.UpdateHitDownBar((float)CurHitDownV / (float)HitDownMaxValue,0.65f);
        }
    }

    /// <summary>
    /// Called only from OnLifeTime once the timer has started. The gauge loses HDVEliminatePerSec
    /// times the frame time each frame and is floored at 0, and the bar is refreshed every frame
    /// even when the gauge is already empty.
    /// </summary>
    protected virtual void EliminateHDVNaturally()
    {
        if (!IsShutDown)
        {
            return;
        }

        if (CurHitDownV > 0)
        {
            CurHitDownV -= HDVEliminatePerSec * Time.deltaTime;
            if (CurHitDownV < 0)
            {
                CurHitDownV = 0;
            }
        }

        if(MyBossHPBar) MyBossHPBar.UpdateHitDownBar((float)CurHitDownV / (float)HitDownMaxValue, 0.65f);
    }

    /// <summary> 入场硬直的机制 </summary>
    public void EnterHittedDownState()
    {
        // Hit-down can start only in battle, not while already shut down and not after death.
        if (RelativeBossRoom.BossBattleState != BasicBossRoom.StateOfBossBattle.InBattle) return;
        if (IsShutDown) return;
        if (AvatarTotalState == TotalStateOfAvatar.Dead) return;

        FuncOnEnterHitDownState();
    }

    protected virtual void FuncOnEnterHitDownState()
    {
        // IsShutDown blocks further gauge gains until OnEndExitHitDown clears it, which is after
        // the exit animation and not at stand-up.
        IsShutDown = true;
        HasStartedHDTimer = false;
        
        // The gauge is forced full, so the drain always starts from the maximum, even when entry
        // was triggered directly.
        CurHitDownV = HitDownMaxValue;
        
        // Losing the spawn unstoppable buff is what lets the hit-down take effect.
        RemoveMyBornUnstoppableBuff();
        
        StopMoving();
        
        PlayBodyTargetAnimState(EnterHitDownAnimSName, 0f);

        //赋予boss被无法行动状态
        if (HitDownBehavLimitBuff == null)
        {
            Buff b = this.SpawnAndAssignBuff<BasicBoss>(GeneralBehavLimBuffPre, this, BehavLimitDebuff.TypeOfBehavLimit.Lv2);
            HitDownBehavLimitBuff = b;
            CheckBuffAndAdd(b);
        }

        // Stops any previous hit-down sound first, so only one plays at a time.
        StopHitDownSFX();
        HitDownSFX = AudioManager.AudioMngIns.PlayBossHitDownSFX(this);
        
        // If the room turns the camera to the boss, the drain and the stand-up timer wait through
        // the camera's total time before they begin.
        float extraTime = 0;
        if (RelativeBossRoom.IfLookAtBossOnHitDown)
        {
            RelativeBossRoom.LookAtBossOnHitDown();
            extraTime = RelativeBossRoom.CamLookBossHitDownTotalTime;
        }
        
        HitDownTimerCoro = StartCoroutine(HitDownTimer(extraTime));
    }

    /// <summary>
    /// Reached when HitDownTimer finishes. It resets the gauge and plays the exit animation, but
    /// IsShutDown and the limit buff remain until OnEndExitHitDown runs.
    /// </summary>
    public virtual void GetUpFromHitDown()
    {
        HasStartedHDTimer = false;
        CurHitDownV = 0;
        if (MyBossHPBar) MyBossHPBar.UpdateHitDownBar(0f, 0.65f);
        StopHitDownTimer();
        StopHitDownSFX();
        PlayBodyTargetAnimState(ExitHitDownAnimSName, 0f);
    }

    /// <summary>Boss硬直计时器 —— THIS IS VITAL !</summary>
    /// <param name="startDelayTime">开始计时前的延迟时间</param>
    protected IEnumerator HitDownTimer(float startDelayTime)
    {
        // The timer runs in two phases: the camera delay with no drain, then HitDownBaseTime with
        // the drain active. After that the boss stands up.
        HasStartedHDTimer = false;
        yield return new WaitForSeconds(startDelayTime);
        HasStartedHDTimer = true;
        
        yield return new WaitForSeconds(HitDownBaseTime);
        
        //HPBar
        GetUpFromHitDown();
    }

    protected void StopHitDownTimer()
    {
        if (HitDownTimerCoro != null)
        {
            StopCoroutine(HitDownTimerCoro);
            HitDownTimerCoro = null;
        }
    }

    protected void StopHitDownSFX()
    {
        if (HitDownSFX)
        {
            HitDownSFX.StopAndDespawnSFX();
            HitDownSFX = null;
        }
    }
    #endregion

    #region OtherCombatFunc
    /// <summary>
    /// Ties the shut-down flag to the hit-down limit buff alone, so other behaviour limits do not
    /// shut a boss down.
    /// </summary>
    public override void JudgeIsShutDown()
    {
        if (HitDownBehavLimitBuff)
        {
            IsShutDown = true;
        }
        else
        {
            IsShutDown = false;
        }
    }
    
    /// <summary>作为硬直值本体，只会被玩家和技能造成类型会加硬直的伤害触发</summary>
    public override void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
        // The boss never moves from hit-back. Only the hit-down amount matters, and it is ignored
        // when there is no room or the battle is not active.
        if (!RelativeBossRoom) return;
        if (RelativeBossRoom.BossBattleState != BasicBossRoom.StateOfBossBattle.InBattle) return;

        //玩家及属性分体的AOE伤害，会根据自身属性行动给boss受击力度参数
        velocity *= (1 - ResistHitBackRate);

        IncreaseHitDownValue(hitdown);
    }

    public override void BeForcedKeepMoving(Vector3 vec, float velocity)
    {
        // IgnoreForceMovement is set to true in InitEnemyData, so this returns unless a subclass
        // clears it. Even then, the boss is pushed only while shut down.
        if (IgnoreForceMovement) return;
        
        if (IsShutDown)
        {
            m_rigid.position += vec * velocity * Time.deltaTime;
        }
    }
    #endregion

    #region 阶段控制
    [HideInInspector] public bool StageTimerFlag;

    public virtual void StartToTimeBossStage()
    {
        StageTimerFlag = true;
    }

    public virtual void StopTimingBossStage()
    {
        StageTimerFlag = false;
    }
    
    /// <summary>
    /// Adds the frame time to the current stage's counter and zeros the other three. A newly
    /// entered stage's counter therefore starts from 0, as long as timing ran during the previous
    /// stage.
    /// </summary>
    protected void BossStageTimer()
    {
        switch (BossStage)
        {
            case StageOfBoss.Stage01:
                TimeInStage01 += Time.deltaTime;
                TimeInStage02 = 0;
                TimeInStage03 = 0;
                TimeInStage04 = 0;
                break;
            case StageOfBoss.Stage02:
                TimeInStage02 += Time.deltaTime;
                TimeInStage01 = 0;
                TimeInStage03 = 0;
                TimeInStage04 = 0;
                break;
            case StageOfBoss.Stage03:
                TimeInStage03 += Time.deltaTime;
                TimeInStage01 = 0;
                TimeInStage02 = 0;
                TimeInStage04 = 0;
                break;
            case StageOfBoss.Stage04:
                TimeInStage04 += Time.deltaTime;
                TimeInStage01 = 0;
                TimeInStage02 = 0;
                TimeInStage03 = 0;
                break;
        }
    }

    protected virtual void EveryTickInStage01() { return; }

    protected virtual void EveryTickInStage02() { return; }

    protected virtual void EveryTickInStage03() { return; }

    protected virtual void EveryTickInStage04() { return; }

    /// <summary>
    /// Hooks for subclasses. In this class, each tick hook and DecideWhichStage does nothing.
    /// </summary>
    public virtual void DecideWhichStage() { return; }

    /// <summary>
    /// Each conversion stops stage timing before switching, so a subclass must call
    /// StartToTimeBossStage to resume the ticks.
    /// </summary>
    public virtual void ConvertToStage01() 
    {
        StopTimingBossStage();
        BossStage = StageOfBoss.Stage01;
    }

    public virtual void ConvertToStage02()
    {
        StopTimingBossStage();
        BossStage = StageOfBoss.Stage02;
    }

    public virtual void ConvertToStage03()
    {
        StopTimingBossStage();
        BossStage = StageOfBoss.Stage03;
    }

    public virtual void ConvertToStage04() 
    {
        StopTimingBossStage();
        BossStage = StageOfBoss.Stage04;
    }
    #endregion
    
    /// <summary>
    /// Clears the hit-down state, so no stand-up or sound fires after death, and then notifies the
    /// room.
    /// </summary>
    public override void Death()
    {
        base.Death();
        CurHitDownV = 0;
        StopHitDownTimer();
        StopHitDownSFX();
        
        RelativeBossRoom.OnBossBeDefeated();
    }

    //杂项，动画结束回调
    public virtual void OnStageAnimEnd()
    {
        RelativeBossRoom.AfterBossStageAnimEnd();
    }
    
    /// <summary>
    /// Moves the corpse to the ground-effect render order and hides its shadow. It is despawned
    /// with a delay only when IfDespawnAfterDeath is set, and the room is told in either case.
    /// </summary>
    public override void OnEndDeath()
    {
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(MainLevelScene.Instance.GroundEffectRenderSort);
        if (IfHasShadow) ShadowSprite.gameObject.SetActive(false);
        if (IfDespawnAfterDeath) StartCoroutine(DelayDespawnDeadBehavAva());
        
        RelativeBossRoom.AfterBossDeathAnimEnd();
    }

    #region 行为控制
    /// <summary>
    /// Boss从脆弱态退出到正常状态结束调用
    /// </summary>
    public virtual void OnEndExitHitDown()
    {
        RemoveBuffByIns(HitDownBehavLimitBuff, Buff.TypeOfEnding.NaturalEnding);
        HitDownBehavLimitBuff = null;

        IsShutDown = false;
        
        RecoverBodyAnimToIdleState();
    }
    
    /// <summary>
    /// 关闭硬霸体表现
    /// </summary>
    protected override void CheckUnstoppableVisionEffectWork()
    {
        DisableUnstoppableVisionEffect();
    }
    #endregion
}
