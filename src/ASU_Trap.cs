/*
 * A trap summoned by a boss, run by a four-step state that the behaviour tree can set and query by
 * index. It starts in EXPAND with its range sprite and its own HP bar hidden, and GetReady shows
 * both and moves it to STAND_BY. On death it sets two behaviour-tree variables to false.
 * EmitShockWave fires its first ability action only when StructValue is 0.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 人偶旧主 召唤物之诱阱
/// </summary>
public class ASU_Trap : BossBodyPartEnemy
{
    [Tooltip("行为节点，释放击倒大犬的电弧")] public EnemyAbility.BasicEnemyAbility LaunchShockPro;
    public enum TRAP_STATE
    {
        EXPAND = 1,     //设置完毕准备展开
        STAND_BY = 2,   //进入伪待机
        ON_EXECUTE = 3, //一段时间检测区域内怪物并执行指令
        BACK = 4,       //返回和大犬重合
    }

    public TRAP_STATE TrapState;

    [Tooltip("")] public SpriteRenderer AlterRange;

    /// <summary>
    /// 初始化数据
    /// </summary>
    public override void InitAvatarData()
    {
        base.InitAvatarData();
        // Resetting here makes the trap start in EXPAND, with the range indicator off until
        // GetReady turns it on.
        TrapState = TRAP_STATE.EXPAND;
        AlterRange.enabled = false;
    }

    /// <summary>
    /// 初始化血量条（需要独立获取自己的HPBar，上级血条关联上级血量）
    /// </summary>
    public override void InitMyHpBar()
    {
        base.InitMyHpBar();

        // MyHPBar may still be unset after the base setup, so it is checked before it is hidden.
        if (MyHPBar)
        {
            MyHPBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 修改当前行为状态
    /// </summary>
    /// <param name="index"></param>
    public override void ChangeCurSpecStateByIndex(int index)
    {
        base.ChangeCurSpecStateByIndex(index);

        switch (index)
        {
            case 1:
                TrapState = TRAP_STATE.EXPAND;
                break;
            case 2:
                TrapState = TRAP_STATE.STAND_BY;
                break;
            case 3:
                TrapState = TRAP_STATE.ON_EXECUTE;
                break;
            case 4:
                TrapState = TRAP_STATE.BACK;
                break;
        }
    }

    /// <summary>
    /// 检测是否为当前特定状态
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override bool CheckSpecificStateByIndex(int index)
    {
        // Index 3 matches only ON_EXECUTE, and a value outside 1 to 4 never matches.
        if ((int)TrapState != index)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 死亡逻辑：关闭行为树的检测
    /// </summary>
    public override void Death()
    {
        base.Death();

        // Both variables are cleared only after the base death logic has run.
        MyBT.SetVariableValue("FindPlayer", false);
        MyBT.SetVariableValue("CheckEnemy", false);
    }

    /// <summary>
    /// 释放击倒大犬的电弧
    /// </summary>
    public void EmitShockWave()
    {
        if (StructValue == 0)
        {
            // Only the first entry of EnemyAbActionList is executed, so the list needs at least
            // one action.
            LaunchShockPro.ExecuteAssignedMyAct(LaunchShockPro.EnemyAbActionList[0]);
        }
    }

    /// <summary>
    /// 进入待机状态
    /// </summary>
    public void GetReady()
    {
        TrapState = TRAP_STATE.STAND_BY;
        AlterRange.enabled = true;
        if (MyHPBar)
        {
            MyHPBar.gameObject.SetActive(true);
        }
    }
}
