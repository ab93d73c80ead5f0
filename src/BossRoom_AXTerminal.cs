/*
 * Sets up the terminal boss fight. After the base class spawns the main boss, it builds a left and
 * a right battery enemy, ties both to the terminal, and hands the room and terminal to an
 * interactive switch. A cooldown coroutine locks the switch and unlocks it when it ends, then
 * notifies the switch and shows an info message. Per-side wire and rail animators move between
 * "Active", "Inactive" and "Sync". On defeat the batteries die, the switch is locked for good and
 * all wires go inactive.
 */
using MMMobile;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AX终端型号 副将 -> BOSS 
/// </summary>
public class BossRoom_AXTerminal : BasicBossRoom
{
    [Tooltip("左炮台敌人预制体")]
    public GameObject LeftAXBatteryPrefab;
    [Tooltip("右炮台敌人预制体")]
    public GameObject RightAXBatteryPrefab;
    /// <summary>
    /// Set by SpawnTheBoss from the main boss's component; null until the boss spawns.
    /// </summary>
    protected AXTerminal MyAXTerminal;
    protected AXTerminal_Battery LeftBattery;
    protected AXTerminal_Battery RightBattery;
    [Tooltip("左炮台出生点位")]
    public Transform SpawnPos_LeftBattery;
    [Tooltip("右炮台出生点位")]
    public Transform SpawnPos_RightBattery;
    [Tooltip("左上轨道点位")]
    public Transform RailAnchor_L1;
    [Tooltip("左下轨道点位")]
    public Transform RailAnchor_L2;
    [Tooltip("右上轨道点位")]
    public Transform RailAnchor_R1;
    [Tooltip("右上轨道点位")]
    public Transform RailAnchor_R2;

    /// <summary>
    /// Seconds the switch stays locked per cooldown; 12 by default.
    /// </summary>
    [Tooltip("开关交互CD时间")]
    public float SwitchInteractCDTime = 12.0f;

    [Tooltip("交互开关")]
    public AXSwitch MyAXSwitch;
    /// <summary>
    /// Handle of the running cooldown, kept so it can be stopped; null when no cooldown is running.
    /// </summary>
    protected Coroutine AXSwitchCDTimerCoro;

    [Tooltip("左边线路动画")]
    public Animator LeftWireAnim;
    [Tooltip("右边线路动画")]
    public Animator RightWireAnim;
    [Tooltip("左边轨道动画")]
    public Animator LeftRailAnim;
    [Tooltip("右边轨道动画")]
    public Animator RightRailAnim;


    /// <summary>
    /// Message ID shown after each full cooldown ends.
    /// </summary>
    protected int InfoWordID_AXSwitchState = 410201;
    [HideInInspector]
    public int InfoWordID_BatterySitu01 = 410202;
    [HideInInspector]
    public int InfoWordID_BatterySitu02 = 410203;
    [HideInInspector]
    public int InfoWordID_BatterySitu03 = 410204;
    [HideInInspector]
    public int InfoWordID_BatterySitu04 = 410205;
    [HideInInspector]
    public int InfoWordID_BossShieldDown = 410205;


    [Tooltip("")]
    public GameObject FakeBoss;
    protected override void OnSpawned()
    {
        base.OnSpawned();
        FakeBoss.gameObject.SetActive(false);
    }


    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);
        if (IsCleared)
        {
            // In a restored room that is already cleared, the switch is locked and greyed out at
            // once and FakeBoss is shown.
            MyAXSwitch.ToggleInteractPermit(false, this.gameObject);
            MyAXSwitch.ToggleButtonActiveLook(false);
            FakeBoss.gameObject.SetActive(true);
        }
    }

    public override void SpawnTheBoss()
    {
        base.SpawnTheBoss();

        {
            // Expects the spawned main boss to carry an AXTerminal component; both batteries are
            // linked to this reference.
            MyAXTerminal = m_CurMainBoss.GetComponent<AXTerminal>();
        }

        {
            // Each battery is spawned from its prefab at its point, then activated, linked to the
            // terminal and given this room, in that order.
            LeftBattery = MainLevelScene.Instance.GenerateEnemyByPrefab(LeftAXBatteryPrefab, SpawnPos_LeftBattery.position).GetComponent<AXTerminal_Battery>();

            LeftBattery.ActiveAndGetReady();
            LeftBattery.AssignMyRelatedBoss(MyAXTerminal);
            LeftBattery.FuncAfterBossPartSpawn(this);
        }

        {
            RightBattery = MainLevelScene.Instance.GenerateEnemyByPrefab(RightAXBatteryPrefab, SpawnPos_RightBattery.position).GetComponent<AXTerminal_Battery>();

            RightBattery.ActiveAndGetReady();
            RightBattery.AssignMyRelatedBoss(MyAXTerminal);
            RightBattery.FuncAfterBossPartSpawn(this);
        }


        // Runs after both batteries exist, so the terminal receives two references that are
        // already set up.
        MyAXTerminal.RelateWithMyBattery(LeftBattery, RightBattery);

        // Done last, after the terminal and both batteries are linked.
        MyAXSwitch.GetMyBossRoomRelation(this, MyAXTerminal);
    }
    protected override void FuncOnPlayerEnterBossRoom()
    {
        base.FuncOnPlayerEnterBossRoom();
    }

    protected override IEnumerator BossOnStage()
    {
        // Replaces the base entrance coroutine with a single one-frame wait.
        yield return null;
    }

    /// <summary>
    /// 开启开关交互CD
    /// </summary>
    public void StartAXSwitchCDTimer()
    {
        // Stopping first ends any running cooldown, so only one handle exists. It also unlocks the
        // switch briefly, but MySwitchCDTimer locks it again within this same call, because a
        // coroutine runs up to its first yield at once.
        StopAXSwitchCDTimer();
        AXSwitchCDTimerCoro = StartCoroutine(MySwitchCDTimer());
    }

    /// <summary>
    /// 关闭开关交互CD
    /// </summary>
    public void StopAXSwitchCDTimer()
    {
        if (AXSwitchCDTimerCoro != null)
        {
            StopCoroutine(AXSwitchCDTimerCoro);
            AXSwitchCDTimerCoro = null;
        }


        // The unlock runs even when no timer was running, so a call here always leaves the switch
        // usable.
        MyAXSwitch.ToggleButtonActiveLook(true);
        MyAXSwitch.ToggleInteractPermit(true, this.gameObject);
    }

    IEnumerator MySwitchCDTimer()
    {
        MyAXSwitch.ToggleButtonActiveLook(false);
        MyAXSwitch.ToggleInteractPermit(false, this.gameObject);

        // Example: with the default of 12, the switch becomes usable again 12 s after
        // StartAXSwitchCDTimer.
        yield return new WaitForSeconds(SwitchInteractCDTime);
        MyAXSwitch.ToggleButtonActiveLook(true);
        MyAXSwitch.ToggleInteractPermit(true, this.gameObject);

        // The switch is told only after a full run; a timer stopped early skips both this call and
        // the info message.
        MyAXSwitch.OnMyAXBossCDTimeUp();

        ShowMechanismInfoWord(InfoWordID_AXSwitchState, 0.15f);
    }

    /// <summary>
    /// 激活线路动画
    /// </summary>
    /// <param name="battery"></param>
    public void AXWirePlayActiveAnim(AXTerminal_Battery battery)
    {
        // Any battery other than LeftBattery, null included, drives the right-side animators.
        if(battery == LeftBattery)
        {
            LeftWireAnim.Play("Active");
            LeftRailAnim.Play("Active");
        }
        else
        {
            RightWireAnim.Play("Active");
            RightRailAnim.Play("Active");
        }
    }
    /// <summary>
    ///  关闭线路动画
    /// </summary>
    /// <param name="battery"></param>
    public void AXWirePlayInactiveAnim(AXTerminal_Battery battery)
    {
        if (battery == LeftBattery)
        {
            LeftWireAnim.Play("Inactive");
            LeftRailAnim.Play("Inactive");
        }
        else
        {
            RightWireAnim.Play("Inactive");
            RightRailAnim.Play("Inactive");
        }
    }
    /// <summary>
    /// 激活线路动画 与开关同步
    /// </summary>
    /// <param name="battery"></param>
    public void AXWirePlaySyncAnim(AXTerminal_Battery battery)
    {
        if (battery == LeftBattery)
        {
            LeftWireAnim.Play("Sync");
            LeftRailAnim.Play("Sync");
        }
        else
        {
            RightWireAnim.Play("Sync");
            RightRailAnim.Play("Sync");
        }
    }
    public override void OnBossBeDefeated()
    {
        base.OnBossBeDefeated();

        LeftBattery.Death();
        RightBattery.Death();

        // Must come before the lock below, because StopAXSwitchCDTimer unlocks the switch and the
        // next two lines turn it off for good.
        StopAXSwitchCDTimer();
        MyAXSwitch.ToggleInteractPermit(false, this.gameObject);
        MyAXSwitch.ToggleButtonActiveLook(false);

        LeftWireAnim.Play("Inactive");
        LeftRailAnim.Play("Inactive");

        RightWireAnim.Play("Inactive");
        RightRailAnim.Play("Inactive");
    }

}
