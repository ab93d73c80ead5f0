/*
 * Runs a stationary boss that ignores knock-back and owns a left and a right battery part. It
 * carries a damage-reduction buff except while knocked down. Each use of the room's switch after
 * the first goes through ResultAfterInteractSwitch, which rolls one of two outcomes: one battery
 * on and the other off, or both batteries in a synced attack mode. The sync chance rises after
 * each miss. Batteries report back through OnMyBatteryTurnOnOrOff, AfterSyncModeEnd and
 * OnMySyncBatteryEnterSleep, and the terminal answers by setting eye animations, locking or
 * unlocking the switch and entering hit-down. RelateWithMyBattery and AssignEnemyRelatedRoom must
 * run before FormallyEnterWork or any switch result, since those use the batteries, room and
 * switch without null checks.
 */
using Pixeye.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AXTerminal : BasicBoss
{
    [Foldout("AX终端相关", true)]
    [Tooltip("非倒地状态的伤害减免buff")]
    public GameObject AXDmgVoidBuffPre;
    /// <summary>
    /// Holds the buff instance added most recently, so entering hit-down removes exactly that
    /// instance.
    /// </summary>
    protected PropertyBuff AXDmgVoidBuff;

    [HideInInspector]
    public AXTerminal_Battery Battery_Left;
    [HideInInspector]
    public AXTerminal_Battery Battery_Right;

    [Tooltip("左眼特效物体")]
    public EffectAnimObj LeftEyeEffect;
    [Tooltip("右眼特效物体")]
    public EffectAnimObj RightEyeEffect;
    [Tooltip("眼睛随机选择阶段特效")]
    public EffectAnimObj RandomEyeEffect;
    [Tooltip("伤害减免量")]
    public float DmgVoidRate = 0.95f;

    [Tooltip("炮台被打入休眠模式时，击倒值增长百分比")]
    public float HitDownVRateOnBatterySleep = 0.35f;

    [Tooltip("炮台同步模式下 攻击次数上限")]
    public int BatterySyncModeAtkMaxTimes = 6;

    [HideInInspector]
    public ResultOfEyesInteract EyesInteractResult_ThisTime;
    [HideInInspector]
    public ResultOfEyesInteract EyesInteractResult_LastTime;
    #region AnimStateName
    protected string EyeActiveAnimSName = "EyeActive";
    protected string EyeInactiveAnimSName = "EyeInactive";
    protected string EyeSyncAnimSName = "EyeSync";
    protected string EyeBlankAnimSName = "Blank";

    protected string SyncModeAnimSName = "SyncMode";
    #endregion

    [Tooltip("左眼原始位置")]
    public Transform LeftEyeOriPos;
    [Tooltip("右眼原始位置")]
    public Transform RightEyeOriPos;
    /// <summary>
    /// Unit vector toward the target, recomputed on every live tick by EyeLookAtPlayer.
    /// </summary>
    protected Vector3 VecFromSelfToPlayer;

    [Tooltip("炮台同步模式后的关闭时间")]
    public float TurnOffBatteryTimrAfterSync = 3f;
    /// <summary>
    /// Holds the batteries still running the current sync round; when the list empties, the round
    /// ends.
    /// </summary>
    protected List<AXTerminal_Battery> myBatteryInSync = new List<AXTerminal_Battery>();

    protected AXSwitch MyAXSwitch;
    protected BossRoom_AXTerminal MyAXBossRoom;

    /// <summary>
    /// Chance of sync mode on a switch use after the first. It climbs by 0.12 per miss up to 0.8
    /// and drops back to 0.33 on a hit.
    /// </summary>
    public float SyncModeChance = 0.33f;
    [HideInInspector]
    public bool IsInSyncMode;

    //BUFF效果层
    #region Buff效果相关
    protected AXTerminal_Battery m_BatteryWhichReportSleep;
    #endregion

    /// <summary>
    /// In the Left/Right names, 1 means that battery is switched on and 0 means off. Left1Right1 is
    /// sync mode, and Origin is the value set before each roll.
    /// </summary>
    public enum ResultOfEyesInteract
    {
        Origin,
        Left1Right0,
        Left0Right1,
        Left1Right1
    }

    #region Init Related
    /// <summary>
    /// Keeps the body from flipping when its facing changes and places both eye effects above the
    /// body at their rest anchors. It also hides the random-eye effect and hands this boss to that
    /// effect's animation-event component.
    /// </summary>
    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        IfFlipBodyOnChangeToward = false;
        LeftEyeEffect.gameObject.SetActive(true);
        RightEyeEffect.gameObject.SetActive(true);
        LeftEyeEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        RightEyeEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        LeftEyeEffect.transform.position = LeftEyeOriPos.position;
        RightEyeEffect.transform.position = RightEyeOriPos.position;

        RandomEyeEffect.gameObject.SetActive(false);
        RandomEyeEffect.MySprite.GetComponent<AXTerminalAnimEvent>().Init(this);
    }
    #endregion

    /// <summary>
    /// Caches the AX room and its switch, which the hit-down, sync and switch code later uses
    /// without null checks.
    /// </summary>
    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);
        MyAXBossRoom = RelativeBossRoom.GetComponent<BossRoom_AXTerminal>();
        MyAXSwitch = MyAXBossRoom.MyAXSwitch;
    }

    public void RelateWithMyBattery(AXTerminal_Battery lBattery,AXTerminal_Battery rBattery)
    {
        Battery_Left = lBattery;
        Battery_Right = rBattery;
    }

    #region 生命管理
    public override void ActiveAndGetReady()
    {
        base.ActiveAndGetReady();
        // The buff is added here on activation and again on each get-up, so the reduction is
        // present whenever the boss is standing.
        AddAXDmgVoidBuff();
    }

    protected void AddAXDmgVoidBuff()
    {
        // Takes the PropertyBuff from AddedBuffThisTime right after CheckBuffAndAdd, so the handle
        // points at the buff just added. DmgVoidRate (0.95 by default) is passed as its value.
        Buff buff = this.SpawnAndAssignBuff(AXDmgVoidBuffPre, this, DmgVoidRate);
        CheckBuffAndAdd(buff);
        AXDmgVoidBuff = AddedBuffThisTime.GetComponent<PropertyBuff>();
    }

    public override void FormallyEnterWork()
    {
        base.FormallyEnterWork();
        // Both batteries are switched on before they formally start working.
        Battery_Left.TurnOnBattery();
        Battery_Right.TurnOnBattery();
        Battery_Left.FormallyEnterWork();
        Battery_Right.FormallyEnterWork();
    }
    #endregion

    #region 生命周期
    public override void OnLifeTime()
    {
        base.OnLifeTime();
        if (!IsShutDown)
        {
            EyeLookAtPlayer();
        }
    }
    #endregion

    #region 物理层面互动(击退 击倒)
    /// <summary>
    /// Left empty, so knock-back from any hit never moves the terminal.
    /// </summary>
    public override void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
    }


    /// <summary>
    /// Drops the damage-reduction buff, parks both batteries, blanks both eyes and locks the switch
    /// for the length of the hit-down.
    /// </summary>
    protected override void FuncOnEnterHitDownState()
    {
        base.FuncOnEnterHitDownState();

        //移除伤害减免BUFF
        if (AXDmgVoidBuff)
        {
            // The buff is ended as BeSuspended; GetUpFromHitDown spawns a fresh one rather than
            // resuming this one.
            RemoveBuffByIns(AXDmgVoidBuff, Buff.TypeOfEnding.BeSuspended);
        }

        //休眠中的炮台重置休眠时间 激活中的炮台关闭
        DealForBatteryOnEnterHitDown(Battery_Left);
        DealForBatteryOnEnterHitDown(Battery_Right);

        LeftEyeEffect.PlayTargetStateAnim(EyeBlankAnimSName);
        RightEyeEffect.PlayTargetStateAnim(EyeBlankAnimSName);

        LimitAXSwitchInSituation();

        MyAXBossRoom.ShowMechanismInfoWord(MyAXBossRoom.InfoWordID_BatterySitu04, 0.15f);
    }

    public override void GetUpFromHitDown()
    {
        base.GetUpFromHitDown();
        // TurnOnBattery returns early for a sleeping battery, so a battery still asleep at get-up
        // stays asleep.
        AddAXDmgVoidBuff();

        DealForBatteryOnExitHitDown(Battery_Left);
        DealForBatteryOnExitHitDown(Battery_Right);
    }

    /// <summary>
    /// A sleeping battery has its sleep timer reset to HitDownBaseTime, matching its wake-up to the
    /// hit-down length. An active battery is switched off. An awake battery that is already off is
    /// left alone.
    /// </summary>
    protected void DealForBatteryOnEnterHitDown(AXTerminal_Battery battery)
    {
        if (battery.IsInSleepMode)
        {
            battery.ResetSleepModeTimerByTargetTime(HitDownBaseTime);
        }
        else
        {
            if (battery.IsBatteryActived)
            {
                battery.TurnOffBattery();
            }
        }
    }

    protected void DealForBatteryOnExitHitDown(AXTerminal_Battery battery)
    {
        if (!battery.IsBatteryActived)
        {
            battery.TurnOnBattery();
        }
    }

    public override void OnEndExitHitDown()
    {
        base.OnEndExitHitDown();

        LeftEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);
        RightEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);

        // The eyes return to active and the switch is unlocked only when the get-up animation
        // ends, not in GetUpFromHitDown.
        RecoverAXSwitchAfterSituation();
    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();

        LeftEyeEffect.gameObject.SetActive(false);
        RightEyeEffect.gameObject.SetActive(false);
    }
    #endregion

    #region 逻辑层相关
    #region AX开关-AX显示
    /// <summary>
    /// While the random-eye effect shows, both real eyes play the blank state. Turning it off only
    /// stops its render-order sync, and the caller sets the eyes afterwards.
    /// </summary>
    public void ToggleRandomEyeEffect(bool toggle)
    {
        RandomEyeEffect.gameObject.SetActive(toggle);
        if (toggle)
        {
            RandomEyeEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
            LeftEyeEffect.PlayTargetStateAnim(EyeBlankAnimSName);
            RightEyeEffect.PlayTargetStateAnim(EyeBlankAnimSName);
        }
        else
        {
            RandomEyeEffect.StopSyncRender();
        }
    }
    #endregion

    #region 玩家和AX开关的互动
    /// <summary>
    /// Both batteries are reset to Normal mode first, so a previous sync round does not carry into
    /// the new result. The first interaction only ends the stage intro animation and starts the
    /// switch cooldown.
    /// </summary>
    public void ResultAfterInteractSwitch()
    {
        ToggleRandomEyeEffect(false);
        EyesInteractResult_ThisTime = ResultOfEyesInteract.Origin;
        Battery_Left.BatteryMode = AXTerminal_Battery.ModeOfBattery.Normal;
        Battery_Right.BatteryMode = AXTerminal_Battery.ModeOfBattery.Normal;

        if (MyAXSwitch.IsFirstTimeInteract)
        {
            LeftEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);
            RightEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);

            RelativeBossRoom.AfterBossStageAnimEnd();
            MyAXBossRoom.StartAXSwitchCDTimer();
        }
        else
        {
            // Starting from 0.33, consecutive misses raise the chance to 0.45, 0.57, 0.69, then
            // 0.81, which is capped at 0.8. A hit resets it to 0.33 whatever value the inspector
            // held.
            float randPer = Random.Range(0f, 1f);
            if (randPer < SyncModeChance)
            {
                EyesInteractResult_ThisTime = ResultOfEyesInteract.Left1Right1;
                EyesInteractResult_LastTime = EyesInteractResult_ThisTime;
                SyncModeChance = 0.33f;
            }
            else
            {
                SyncModeChance += 0.12f;
                if (SyncModeChance > 0.8f)
                {
                    SyncModeChance = 0.8f;
                }

                // On a miss, left-only and right-only are equally likely.
                float rand = Random.Range(0f, 1f);
                if (rand < 0.5f)
                {
                    EyesInteractResult_ThisTime = ResultOfEyesInteract.Left0Right1;
                }
                else
                {
                    EyesInteractResult_ThisTime = ResultOfEyesInteract.Left1Right0;
                }
            }

            switch (EyesInteractResult_ThisTime)
            {
                case ResultOfEyesInteract.Left0Right1:
                    LeftEyeEffect.PlayTargetStateAnim(EyeInactiveAnimSName);
                    RightEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);
                    DealForBatteryAfterInteractSwitch(Battery_Left, false);
                    DealForBatteryAfterInteractSwitch(Battery_Right, true);
                    MyAXBossRoom.StartAXSwitchCDTimer();
                    MyAXBossRoom.ShowMechanismInfoWord(MyAXBossRoom.InfoWordID_BatterySitu01, 0.15f);
                    break;
                case ResultOfEyesInteract.Left1Right0:
                    LeftEyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);
                    RightEyeEffect.PlayTargetStateAnim(EyeInactiveAnimSName);
                    DealForBatteryAfterInteractSwitch(Battery_Left, true);
                    DealForBatteryAfterInteractSwitch(Battery_Right, false);
                    MyAXBossRoom.StartAXSwitchCDTimer();
                    MyAXBossRoom.ShowMechanismInfoWord(MyAXBossRoom.InfoWordID_BatterySitu02, 0.15f);
                    break;
                // Sync mode does not start the cooldown here. OnBatteryEnterSyncMode locks the
                // switch, and it is unlocked again when the round ends or a battery falls asleep.
                case ResultOfEyesInteract.Left1Right1:
                    //两个炮台进入同步攻击状态
                    OnBatteryEnterSyncMode();
                    break;
            }
        }
    }
    #endregion

    #region AX终端的相关攻击
    /// <summary>
    /// When activating, a battery that is off is turned on, and a sleeping one is woken with its
    /// flag set to come back on. When deactivating, an active battery is turned off, and a sleeping
    /// one is woken with its flag set to come back off. The flag is set before ExitSleepImmediately
    /// because the battery reads it in OnEndExitSleepAnim.
    /// </summary>
    protected void DealForBatteryAfterInteractSwitch(AXTerminal_Battery battery,bool activeIt)
    {
        if (activeIt)
        {
            if (!battery.IsBatteryActived)
            {
                battery.TurnOnBattery();
            }
            else if (battery.IsInSleepMode)
            {
                battery.IfActiveAfterExitSleep = true;
                battery.ExitSleepImmediately();
            }
        }
        else
        {
            if (battery.IsBatteryActived)
            {
                battery.TurnOffBattery();
            }else if (battery.IsInSleepMode)
            {
                battery.IfActiveAfterExitSleep = false;
                battery.ExitSleepImmediately();
            }
        }
    }

    private void OnBatteryEnterSyncMode()
    {
        IsInSyncMode = true;

        // The mode is set to SyncMode before the batteries are turned on, so TurnOnBattery skips
        // its Normal-mode turn-on burst and area effect.
        Battery_Left.BatteryMode = AXTerminal_Battery.ModeOfBattery.SyncMode;
        Battery_Right.BatteryMode = AXTerminal_Battery.ModeOfBattery.SyncMode;
        DealForBatteryAfterInteractSwitch(Battery_Left, true);
        DealForBatteryAfterInteractSwitch(Battery_Right, true);

        Battery_Left.OnEnterSyncMode();
        Battery_Right.OnEnterSyncMode();

        // The list is rebuilt with both batteries and the sleep latch is cleared, so the first
        // sleep report of this round is honoured.
        myBatteryInSync.Clear();
        myBatteryInSync.Add(Battery_Left);
        myBatteryInSync.Add(Battery_Right);

        m_BatteryWhichReportSleep = null;

        LeftEyeEffect.PlayTargetStateAnim(EyeSyncAnimSName);
        RightEyeEffect.PlayTargetStateAnim(EyeSyncAnimSName);
        PlayBodyTargetAnimState(SyncModeAnimSName, 0f);

        LimitAXSwitchInSituation();

        MyAXBossRoom.ShowMechanismInfoWord(MyAXBossRoom.InfoWordID_BatterySitu03, 0.15f);
    }

    /// <summary>
    /// Called once per battery. Remove does nothing for a battery not in the list, and the
    /// boss-level cleanup runs only when the last battery leaves.
    /// </summary>
    public void AfterSyncModeEnd(AXTerminal_Battery myBattery)
    {
        myBatteryInSync.Remove(myBattery);
        myBattery.OnExitSyncMode();

        if(myBatteryInSync.Count == 0)
        {
            IsInSyncMode = false;

            LeftEyeEffect.PlayTargetStateAnim(EyeInactiveAnimSName);
            RightEyeEffect.PlayTargetStateAnim(EyeInactiveAnimSName);
            RecoverBodyAnimToIdleState();

            StartCoroutine(TurnOffBatteryForWhile());
        }
    }

    /// <summary>
    /// Keeps both batteries off for TurnOffBatteryTimrAfterSync seconds (3 by default). It then
    /// turns on only the batteries not asleep, unlocks the switch and restarts its cooldown.
    /// </summary>
    private IEnumerator TurnOffBatteryForWhile()
    {
        Battery_Left.TurnOffBattery();
        Battery_Right.TurnOffBattery();
        yield return new WaitForSeconds(TurnOffBatteryTimrAfterSync);

        if (!Battery_Left.IsInSleepMode)
        {
            Battery_Left.TurnOnBattery();
        }
        if (!Battery_Right.IsInSleepMode)
        {
            Battery_Right.TurnOnBattery();
        }

        RecoverAXSwitchAfterSituation();
    }

    /// <summary>
    /// The first report in a round forces the partner battery to sleep and knocks the boss down.
    /// Any later report while the latch is set returns at once, so the partner put to sleep here
    /// cannot cause a second knock-down.
    /// </summary>
    public void OnMySyncBatteryEnterSleep(AXTerminal_Battery battery)
    {
        if (m_BatteryWhichReportSleep)
        {
            return;
        }

        m_BatteryWhichReportSleep = battery;

        AXTerminal_Battery terminal;

        // The partner is chosen by comparing against the left battery only, so any other reporter
        // is treated as the right one.
        if(m_BatteryWhichReportSleep == Battery_Left)
        {
            terminal = Battery_Right;
        }
        else
        {
            terminal = Battery_Left;
        }

        terminal.EnterSleepMode();

        RecoverAXSwitchAfterSituation();
        EnterHittedDownState();
        MyAXBossRoom.ShowMechanismInfoWord(MyAXBossRoom.InfoWordID_BatterySitu04, 0.15f);
    }

    /// <summary>
    /// Stops the switch cooldown, blocks interaction and shows the button as inactive, passing this
    /// boss as the source of the block. RecoverAXSwitchAfterSituation reverses all three and
    /// restarts the cooldown.
    /// </summary>
    private void LimitAXSwitchInSituation()
    {
        MyAXBossRoom.StopAXSwitchCDTimer();
        MyAXSwitch.ToggleInteractPermit(false, gameObject);
        MyAXSwitch.ToggleButtonActiveLook(false);
    }

    private void RecoverAXSwitchAfterSituation()
    {
        MyAXSwitch.ToggleInteractPermit(true, gameObject);
        MyAXSwitch.ToggleButtonActiveLook(true);
        MyAXBossRoom.StartAXSwitchCDTimer();
    }

    /// <summary>
    /// Ignored unless the room is in battle. While the boss is shut down, the eyes are left as they
    /// are. Any battery other than the left one maps to the right eye.
    /// </summary>
    public void OnMyBatteryTurnOnOrOff(AXTerminal_Battery battery,bool isTurnOn)
    {
        if(MyAXBossRoom.BossBattleState != BasicBossRoom.StateOfBossBattle.InBattle)
        {
            return;
        }

        EffectAnimObj eyeEffect;

        if(Battery_Left == battery)
        {
            eyeEffect = LeftEyeEffect;
        }
        else
        {
            eyeEffect = RightEyeEffect;
        }

        //特效播放
        if (!IsShutDown)
        {
            if (isTurnOn)
            {
                eyeEffect.PlayTargetStateAnim(EyeActiveAnimSName);
            }
            else
            {
                eyeEffect.PlayTargetStateAnim(EyeInactiveAnimSName);
            }
        }
        
    }

    /// <summary>
    /// Moves each eye 0.13 units from its rest anchor toward the target; a target straight to the
    /// right gives an offset of (0.13, 0, 0). If the target sits on the boss, Unity's normalized
    /// returns zero and the eyes stay at rest.
    /// </summary>
    public void EyeLookAtPlayer()
    {
        if(TargetAvatar == null) { return; }

        VecFromSelfToPlayer = (TargetAvatar.transform.position - transform.position).normalized;
        LeftEyeEffect.transform.position = LeftEyeOriPos.position + VecFromSelfToPlayer * 0.13f;
        RightEyeEffect.transform.position = RightEyeOriPos.position + VecFromSelfToPlayer * 0.13f;
    }
    #endregion
    #endregion
}
