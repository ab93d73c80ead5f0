/*
 * A boss's floating bar that draws nothing itself and forwards shield, structure and hit-down
 * updates to a shared screen-level BossIndieHPBar. SetOriType must be called before
 * InitBehavAvaHPBar, because the stored type selects the horizontal or vertical shared bar from
 * BattleInfoShowMng.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using PathologicalGames;
public class BossStateBar : EnemyHPBar {

    [Header("Boss状态条相关")]
    protected BossIndieHPBar MyIndieBar;
    protected BattleInfoShowMng.BOSS_HP_BAR_TYPE m_barType;
    public void SetOriType(BattleInfoShowMng.BOSS_HP_BAR_TYPE hpBarType)
    {
        m_barType=hpBarType;
    }
    public override void InitBehavAvaHPBar(BehavAvatar ava)
    {
        base.InitBehavAvaHPBar(ava);
        MyBoss = MyEnemy as BasicBoss;
        // Registers this bar on the boss so the boss can reach it.
        MyBoss.MyBossHPBar=this;
        HpBarTotalType = TotalTypeOfHpBar.Boss;
        FollowAvaType = TypeOfFollowAva.FollowAvaHeadHpBarPos;
        switch (m_barType)
        {
            case BattleInfoShowMng.BOSS_HP_BAR_TYPE.HOR:
                MyIndieBar = BattleInfoShowMng.BIMInstance.HorBossHPBar;
                break;
            case BattleInfoShowMng.BOSS_HP_BAR_TYPE.VERT:
                MyIndieBar = BattleInfoShowMng.BIMInstance.VerBossHPBar;
                break;
        }
    }

    /// <summary>
    /// Left empty so no bars on this object are filled; the shared bar sets its own values in
    /// ActiveSelf.
    /// </summary>
    protected override void InitAllBar()
    {

    }
    public override void UpdateShieldBar(float targetRate)
    {
        MyIndieBar.UpdateShieldBar(targetRate);
    }
    public override void UpdateStructBar(float targetRate)
    {
        MyIndieBar.UpdateStructBar(targetRate);
    }
    public void UpdateHitDownBar(float targetRate, float time)
    {
        MyIndieBar.UpdateHiDownBar(targetRate, time);
    }
    public void UpdateHitDownBar(float targetRate)
    {
        MyIndieBar.UpdateHitDownBar(targetRate);
    }

}
