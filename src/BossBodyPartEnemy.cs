/*
 * Turns an enemy into a boss body part that takes damage only while its boss room is in battle.
 * The part passes each hit to a subclass hook, OnBossPartHurt. When its struct value reaches zero,
 * it either dies or goes dormant for SleepModeLastTime. Going dormant keeps one struct point,
 * suspends behaviour, bans the behaviour tree under the part's own object and starts a timer. On
 * waking, struct and then shield are refilled from HPRestoreRateAfterSleep. The part counts as
 * sleeping until the exit animation ends and OnEndExitSleepAnim re-enables the tree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Pixeye.Unity;

public class BossBodyPartEnemy : Enemy
{
    /// <summary>血量降至0时是否进入休眠状态</summary>
    [Tooltip("血量降至0时是否进入休眠状态")] 
    public bool IfEnterSleepOnNearDeath = true;
    
    /// <summary>休眠模式持续时间</summary>
    [Tooltip("休眠模式持续时间")] 
    public float SleepModeLastTime = 3;

    [HideInInspector] public BasicBoss RelatedBoss;
    [HideInInspector] public BasicBossRoom RelatedBossRoom;
    
    //boss专属字段
    [HideInInspector] public bool IsInSleepMode = false;
    
    /// <summary>
    /// Cancelled on waking, on an immediate exit and on logical death, so that a dead part never
    /// wakes.
    /// </summary>
    protected Coroutine SleepModeTimerCoro;
    
    protected string EnterSleepModeAnimSName = "EnterSleepMode";
    protected string ExitSleepModeAnimSName = "ExitSleepMode";

    [Tooltip("休眠后恢复血量百分比")]
    public float HPRestoreRateAfterSleep = 1f;
    
    protected override void OnSpawned()
    {
        //每次初始化
        base.OnSpawned();
        EnemyTotalClass = TotalClassOfEnemy.BossPartEnemy;
        EnemyStrengthClass = StrengthOfEnemy.Boss;
    }
    
    /// <summary>
    /// 通过数据配表对敌人单位属性进行配置
    /// </summary>
    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        
        // The sleep length comes from the same table column that a boss uses for its hit-down
        // time.
        SleepModeLastTime = m_EnemyData.HitDownTime;
        CanEnterHitBackRigidty = false;
        IgnoreForceMovement = true;

        IsInSleepMode = false;
    }
    
    /// <summary>
    /// 为当前部位分配所属Boss
    /// </summary>
    public virtual void AssignMyRelatedBoss(BasicBoss boss)
    {
        RelatedBoss = boss;
    }
    
    /// <summary>
    /// 为Boss及部位敌人分配关联房间
    /// </summary>
    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);
        RelatedBossRoom = RelativeDungRoom.gameObject.GetComponent<BasicBossRoom>();
    }

    /// <summary>
    /// Boss生成后的功能方法 —— 要在boss房间初始化的时候调用(部位Boss也要)
    /// </summary>
    public virtual void FuncAfterBossPartSpawn(BasicBossRoom myRoom)
    {
        AssignEnemyRelatedRoom(myRoom);
        
        //一开始就不开启技能行为树
        ToggleExeBTMainPartPermission(false, RelatedBossRoom.gameObject);
    }

    /// <summary>
    /// 正式开始Boss的技能释放
    /// </summary>
    public virtual void FormallyEnterWork()
    {
        MyAnim.SetBool(LockedAnimTransName, false);
        
        //强制锁定玩家为攻击目标
        ForceToGetAvaAsTarget(MainLevelScene.PlayerSc);
        //允许行为树
        ClearExeBTMainPartBanList();
    }

    /// <summary>
    /// 会改变boss专属属性 —— HitDownValue的receivedHurt方法
    /// </summary>
    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos,
        bool ifTriggerPAb)
    {
        //如果所属boss不在战斗中，这部分Boss也无法受到伤害!
        if (RelatedBossRoom && RelatedBossRoom.BossBattleState != BasicBossRoom.StateOfBossBattle.InBattle) return;
            
        if (IsInSleepMode) return;
        
        //==========================
        
        //同时也会附属传递受击值给当前控制的boss本体 —— 作为一个持续性伤害削弱boss的机制
        base.Hurt<T>(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
        // Runs after the base damage, so a subclass sees the part's updated values.
        this.OnBossPartHurt<T>(sourceObj, dmgVType, damage, causeDmgPos);
    }

    /// <summary>
    /// Damage is clamped at zero, and m_LostStrcutVThisTime records what was actually lost. For
    /// example, with 30 struct left, 50 damage loses 30 and leaves 0; damage equal to the remaining
    /// value also lands at 0.
    /// </summary>
    protected override void StructHurt(int damageV)
    {
        //修正全身伤害
        if (StructValue - damageV > 0)
        {
            StructValue -= damageV;
            m_LostStrcutVThisTime = damageV;
        }
        else
        {
            m_LostStrcutVThisTime = StructValue;
            StructValue = 0;
        }

        //================
        
        m_curShieldVRate = (float)ShieldValue / (float)CurMaxShieldV;
        m_curStructVRate = (float)StructValue / (float)CurMaxStructV;
        CalculateHPRate();
        
        //=================
        if(MyHPBar) MyHPBar.UpdateStructBar(m_curStructVRate);
        
        StructHurtTrigger();
        
        if (StructValue == 0 && AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
        {
            if (IfEnterSleepOnNearDeath)
            {
                // Keeping one point leaves the part alive while it sleeps instead of going into
                // death.
                StructValue = 1;
                EnterSleepMode();
            }
            else
            {
                Death();
            }
        }
    }

    /// <summary>
    /// 部位Boss不会被玩家技能击飞
    /// </summary>
    public override void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel) { return; }

    public override void BeForcedKeepMoving(Vector3 vec, float velocity) { return; }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();
        
        IsInSleepMode = false;
        if (SleepModeTimerCoro != null)
        {
            StopCoroutine(SleepModeTimerCoro);
            SleepModeTimerCoro = null;
        }
    }
    
    /// <summary>
    /// Hook for subclasses to react to a hit. It does nothing in this class.
    /// </summary>
    public virtual void OnBossPartHurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos) { return; }
    
    #region 休眠状态
    public virtual void EnterSleepMode()
    {
        if (AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead) return;
        if (IsInSleepMode) return;

        FuncOfEnterSleepMode();
    }

    protected virtual void FuncOfEnterSleepMode()
    {
        IsInSleepMode = true;
        // The behaviour tree is banned under the part's own object. OnEndExitSleepAnim lifts the
        // ban with the same key.
        SuspendAllBehaviour();
        ToggleExeBTMainPartPermission(false, gameObject);
        
        //动画播放
        PlayBodyTargetAnimState(EnterSleepModeAnimSName, 0f);
        
        //开始一个计时器
        SleepModeTimerCoro = StartCoroutine(SleepModeTimer(SleepModeLastTime));
        
        ShowSleepModeEffect();
    }

    protected IEnumerator SleepModeTimer(float sleepModeTime)
    {
        yield return new WaitForSeconds(sleepModeTime);
        ExitSleepMode();
    }
    
    /// <summary>
    /// Refills the part and plays the exit animation, but IsInSleepMode stays true until
    /// OnEndExitSleepAnim runs.
    /// </summary>
    public virtual void ExitSleepMode()
    {
        if (SleepModeTimerCoro != null)
        {
            StopCoroutine(SleepModeTimerCoro);
            SleepModeTimerCoro = null;
        }

        //目标拟恢复值
        int expectValue = Mathf.RoundToInt((MaxStructValue + MaxShieldValue) * HPRestoreRateAfterSleep);
        
        int structV = 0;
        structV = expectValue > MaxStructValue ? MaxStructValue : expectValue; 
        int shieldV = 0;
        shieldV = expectValue > MaxStructValue ? expectValue - MaxStructValue : 0; 
        
        AdjustCurStructV(structV);
        AdjustCurShieldV(shieldV);
        
        PlayBodyTargetAnimState(ExitSleepModeAnimSName, 0f);

        RemoveSleepModeEffect();
    }
    
    /// <summary>
    /// Restarts the sleep countdown from now with the new length. It applies only while a countdown
    /// is running.
    /// </summary>
    public virtual void ResetSleepModeTimerByTargetTime(float targetSleepTime)
    {
        if (IsInSleepMode == false) return;
        if (SleepModeTimerCoro == null) return;

        StopCoroutine(SleepModeTimerCoro);

        SleepModeTimerCoro = StartCoroutine(SleepModeTimer(targetSleepTime));
    }
    
    /// <summary>
    /// Performs the same refill as ExitSleepMode but skips the exit animation, ending sleep and
    /// re-enabling the tree at once.
    /// </summary>
    public virtual void ExitSleepImmediately()
    {
        if (SleepModeTimerCoro != null)
        {
            StopCoroutine(SleepModeTimerCoro);
            SleepModeTimerCoro = null;
        }

        //目标拟恢复值
        int expectValue = Mathf.RoundToInt((MaxStructValue + MaxShieldValue) * HPRestoreRateAfterSleep);
        int structV = expectValue > MaxStructValue ? MaxStructValue : expectValue; 
        int shieldV = expectValue > MaxStructValue ? expectValue - MaxStructValue : 0; 
        
        AdjustCurStructV(structV);
        AdjustCurShieldV(shieldV);
        
        OnEndExitSleepAnim();

        RemoveSleepModeEffect();
    }

    protected virtual void ShowSleepModeEffect() { return; }

    protected virtual void RemoveSleepModeEffect() { return; }

    public void OnStageAnimEnd() { return; }

    public override void OnEndDeath() { base.OnEndDeath(); }

    public virtual void OnEndExitSleepAnim()
    {
        IsInSleepMode = false;
        RecoverBodyAnimToIdleState();
        ToggleExeBTMainPartPermission(true, gameObject);
    }
    #endregion
}
