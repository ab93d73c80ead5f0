/*
 * Runs one of the terminal's two turret parts as a boss body part that is switched on and off. Its
 * behaviour-tree permission follows the on/off state, and its mode (Normal or SyncMode) is exposed
 * to the tree as spec-state index 1 or 2. Turning on or off, sleeping, and entering or leaving
 * sync each report to the owning AXTerminal or drive the room's wire animation. Sleeping in Normal
 * mode fills the terminal's hit-down gauge, while in SyncMode it hands control to the terminal and
 * falls back to Normal. On waking, IfActiveAfterExitSleep decides whether the battery comes back
 * on or off.
 */
using Pixeye.Unity;
using UnityEngine;

public class AXTerminal_Battery : BossBodyPartEnemy
{
    [HideInInspector]
    public AXTerminal MyAXTerminal;
    protected BossRoom_AXTerminal MyAXBossRoom;

    [Foldout("AX终端防卫装置",true)]
    public ModeOfBattery BatteryMode;

    /// <summary>
    /// Set by TurnOnBattery and cleared by TurnOffBattery.
    /// </summary>
    [HideInInspector]
    public bool IsBatteryActived;
    protected string InactiveIdleAnimSName = "InactiveIdle";

    [Tooltip("激活时的特效")]
    public GameObject EffectPre_TurnOn;
    [Tooltip("关闭时的特效")]
    public GameObject EffectPre_TurnOff;
    [Tooltip("进入同步时的特效")]
    public GameObject EffectPre_Sync;

    [Tooltip("维修状态时的标志特效")]
    public GameObject RepairSignEffectPre;
    protected EffectAnimObj RepairSignEffect;
    [Tooltip("维修状态时的边界线特效")]
    public GameObject RepairAreaEffectPre;
    protected EffectAnimObj RepairAreaEffect;

    [Tooltip("激活状态时的特效物体")]
    public GameObject AreaEffect_TurnOn;
    [Tooltip("同步模式下的特效物体")]
    public GameObject AreaEffect_Sync;


    /// <summary>
    /// The values match the spec-state indices used by CheckSpecificStateByIndex and
    /// ChangeCurSpecStateByIndex.
    /// </summary>
    public enum ModeOfBattery
    {
        Normal = 1,
        SyncMode = 2,
    }

    #region Init Related
    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        IsBatteryActived = false;
        BatteryMode = ModeOfBattery.Normal;
        AreaEffect_TurnOn.SetActive(false);
        AreaEffect_Sync.SetActive(false);
    }

    /// <summary>
    /// Requires the related boss to be an AXTerminal, because the cast result is used on the next
    /// line.
    /// </summary>
    public override void AssignMyRelatedBoss(BasicBoss boss)
    {
        base.AssignMyRelatedBoss(boss);
        MyAXTerminal = this.RelatedBoss as AXTerminal;
        MyBT.SetVariableValue("SyncModeTimes", MyAXTerminal.BatterySyncModeAtkMaxTimes);
    }

    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);
        MyAXBossRoom = RelatedBossRoom.GetComponent<BossRoom_AXTerminal>();
    }
    #endregion

    #region Boss丙阶状态逻辑
    /// <summary>
    /// Index 1 matches Normal and index 2 matches SyncMode; any other index returns false.
    /// </summary>
    public override bool CheckSpecificStateByIndex(int index)
    {
        if((int)BatteryMode == index)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Indices other than 1 and 2 leave the mode unchanged.
    /// </summary>
    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        {
            case 1:
                BatteryMode = ModeOfBattery.Normal;
                break;
            case 2:
                BatteryMode = ModeOfBattery.SyncMode;
                break;
        }
    }
    #endregion

    #region 罐子生命周期相关
    public override void FuncAfterBossPartSpawn(BasicBossRoom myRoom)
    {
        base.FuncAfterBossPartSpawn(myRoom);
        TurnOffBattery();
    }
    #endregion

    #region 逻辑

    /// <summary>
    /// Does nothing while asleep. It also sets IfActiveAfterExitSleep to true, so a later sleep
    /// ends with the battery back on unless the terminal clears the flag.
    /// </summary>
    public void TurnOnBattery()
    {
        if (IsInSleepMode) { return; }

        IsBatteryActived = true;
        ToggleExeBTMainPartPermission(true, gameObject);
        RecoverBodyAnimToIdleState();

        //炮台激活后 退出休眠时也保持激活
        IfActiveAfterExitSleep = true;

        MyAXTerminal.OnMyBatteryTurnOnOrOff(this, true);

        //利用同步模式开启时，屏蔽掉该部分
        if (BatteryMode == ModeOfBattery.Normal)
        {
            SpawnEffectAtSpecificPos(EffectPre_TurnOn, transform.position, TypeOfEffectRenderSort.CoverOwner);
            AreaEffect_TurnOn.SetActive(true);
        }

        MyAXBossRoom.AXWirePlayActiveAnim(this);
    }

    public void TurnOffBattery()
    {
        // Acts only when the battery is awake and active, so calling it on a battery that is off
        // or asleep has no effect.
        if(IsInSleepMode || (!IsInSleepMode && !IsBatteryActived)) { return; }

        IsBatteryActived = false;
        SuspendAllBehaviour();

        ToggleExeBTMainPartPermission(false, gameObject);
        PlayBodyTargetAnimState(InactiveIdleAnimSName, 0f);

        MyAXTerminal.OnMyBatteryTurnOnOrOff(this, false);

        // The turn-off burst is shown only during battle, but the break sound plays whenever the
        // method gets past its guard.
        if (RelatedBossRoom.BossBattleState == BasicBossRoom.StateOfBossBattle.InBattle)
        {
            SpawnEffectAtSpecificPos(EffectPre_TurnOff, transform.position, TypeOfEffectRenderSort.CoverOwner);
        }

        AreaEffect_TurnOn.SetActive(false);

        MyAXBossRoom.AXWirePlayInactiveAnim(this);

        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.TerminalBatteryBreak);
    }
    #endregion

    #region 炮台休眠相关
    /// <summary>
    /// In Normal mode, the added hit-down value is HitDownVRateOnBatterySleep times
    /// HitDownMaxValue, rounded: 0.35 × 100 gives 35, and 0.35 × 7 = 2.45 gives 2. In SyncMode it
    /// reports to the terminal before falling back to Normal.
    /// </summary>
    protected override void FuncOfEnterSleepMode()
    {
        base.FuncOfEnterSleepMode();
        switch (BatteryMode)
        {
            case ModeOfBattery.Normal:
                MyAXTerminal.IncreaseHitDownValue(Mathf.RoundToInt(MyAXTerminal.HitDownVRateOnBatterySleep * MyAXTerminal.HitDownMaxValue));
                break;
            case ModeOfBattery.SyncMode:
                MyAXTerminal.OnMySyncBatteryEnterSleep(this);
                BatteryMode = ModeOfBattery.Normal;
                break;
        }

        AreaEffect_TurnOn.SetActive(false);
        AreaEffect_Sync.SetActive(false);
    }

    protected override void ShowSleepModeEffect()
    {
        // Both effects follow the centre anchor and are stored so RemoveSleepModeEffect can
        // dismiss them. The sign draws above the body and the area draws below it.
        RepairSignEffect = SpawnEffectAtSpecificPos(RepairSignEffectPre, VEffectTrans_Center.position, TypeOfEffectRenderSort.CoverOwner);
        RepairSignEffect.StarttoFollowTrans(VEffectTrans_Center);
        RepairSignEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        RepairAreaEffect = SpawnEffectAtSpecificPos(RepairAreaEffectPre, VEffectTrans_Center.position, TypeOfEffectRenderSort.AtBottom);
        RepairAreaEffect.StarttoFollowTrans(VEffectTrans_Center);
        RepairAreaEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.UnderTarget);
    }

    /// <summary>
    /// Each reference is cleared after dismissal, so repeat calls, such as on death, do nothing.
    /// </summary>
    protected override void RemoveSleepModeEffect()
    {
        if (RepairSignEffect)
        {
            RepairSignEffect.DisappearSelf();
            RepairSignEffect = null;
        }

        if (RepairAreaEffect)
        {
            RepairAreaEffect.DisappearSelf();
            RepairAreaEffect = null;
        }
    }
    #endregion

    #region 同步模式

    /// <summary>
    /// Suspends current behaviour and restarts the tree so the sync attacks begin from the start,
    /// and swaps the turn-on area effect for the sync one.
    /// </summary>
    public void OnEnterSyncMode()
    {
        SuspendAllBehaviour();
        RestartMyBT();

        SpawnEffectAtSpecificPos(EffectPre_Sync, transform.position, TypeOfEffectRenderSort.CoverOwner);
        AreaEffect_Sync.SetActive(true);
        AreaEffect_TurnOn.SetActive(false);

        MyAXBossRoom.AXWirePlaySyncAnim(this);

        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.TerminalBatterySync);
    }

    /// <summary>
    /// Turns the battery off, clears the sync area effect and returns its wire to the inactive
    /// animation.
    /// </summary>
    public void OnExitSyncMode()
    {
        TurnOffBattery();
        AreaEffect_Sync.SetActive(false);
        MyAXBossRoom.AXWirePlayInactiveAnim(this);
    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();
        RemoveSleepModeEffect();
    }

    /// <summary>
    /// The flag is set by TurnOnBattery, or by the terminal just before ExitSleepImmediately.
    /// </summary>
    public override void OnEndExitSleepAnim()
    {
        base.OnEndExitSleepAnim();
        if (!IfActiveAfterExitSleep)
        {
            TurnOffBattery();
        }
        else
        {
            TurnOnBattery();
        }
    }

    /// <summary>
    /// Defaults to true, so a battery that has never been told otherwise wakes up switched on.
    /// </summary>
    [HideInInspector]
    public bool IfActiveAfterExitSleep = true;
    #endregion
}
