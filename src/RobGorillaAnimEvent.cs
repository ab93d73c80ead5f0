/*
 * Drives a gorilla boss's five abilities from its animations by starting or failing indexed
 * actions and ending each ability at its last hook. Init caches RobGorilla, hides the rotate-dash
 * particle and reads the swoop dust position from the swoop ability's first action. That action
 * must therefore carry an AbActEnemyLaunchPro component. The double swing uses action 2 and action
 * 3 as the hit windows after its first and second dashes. The rotate dash holds action 0 for the
 * whole move and uses action 1 as its hit window.
 */
using UnityEngine;

public class RobGorillaAnimEvent : BossAnimEvent
{

    protected RobGorilla m_Gorilla;

    [Header("RobGorilla")]
    [Tooltip("扑倒技能")]
    public EnemyAbility.BasicEnemyAbility SwoopAb;
    [Tooltip("2连挥击技能")]
    public EnemyAbility.DoubleSwingDash DoubleSwingDashAb;
    [Tooltip("旋转冲击技能")]
    public EnemyAbility.BasicEnemyAbility RotateDashAb;
    [Tooltip("丢石块技能")]
    public EnemyAbility.BasicEnemyAbility ThrowStoneAb;
    [Tooltip("愤怒演出技能")]
    public EnemyAbility.BasicEnemyAbility AngryPerformanceAb;

    [Header("视觉表现相关")]
    [Tooltip("飞扑烟尘")]
    public GameObject SwoopEffectPre;
    protected Transform SwoopEffectPos;
    [Tooltip("旋转冲击的粒子特效物体")]
    public ParticleEffectGo RotateDashParticle;

    public override void Init(Enemy e)
    {
        base.Init(e);
        m_Gorilla = MyBoss.GetComponent<RobGorilla>();
        // The particle starts hidden so that RotateDash can show it and EndRotateDash can end it.
        RotateDashParticle.gameObject.SetActive(false);

        SwoopEffectPos = SwoopAb.EnemyAbActionList[0].GetComponent<AbActEnemyLaunchPro>().AssignedLaunchPos;

    }

    public void FirstSwingDash()
    {
        DoubleSwingDashAb.FirstDash();
    }
    public void FirstSwingAtk()
    {
        DoubleSwingDashAb.EnemyAbActionList[2].ReadyToExeAction();
    }
    public void EndFirstSwingAtk()
    {
        DoubleSwingDashAb.EnemyAbActionList[2].FailureAction();
    }
    public void SecondSwingDash()
    {
        DoubleSwingDashAb.SecondDash();
    }
    public void SecondSwingAtk()
    {
        DoubleSwingDashAb.EnemyAbActionList[3].ReadyToExeAction();
    }
    public void EndSecondSwingAtk()
    {
        DoubleSwingDashAb.EnemyAbActionList[3].FailureAction();
    }
    public void EndDoubleSwing()
    {
        DoubleSwingDashAb.DashAct02.FailureAction();
        DoubleSwingDashAb.EndAbility();
    }

    public void RotateDash()
    {
        RotateDashAb.EnemyAbActionList[0].ReadyToExeAction();

        RotateDashParticle.gameObject.SetActive(true);
        // Matches the particle's sort order to the boss's, so it layers with the boss.
        RotateDashParticle.SyncWithAnObjRenderSort(MyBoss);
    }
    public void RotateAtkStart()
    {
        RotateDashAb.EnemyAbActionList[1].ReadyToExeAction();
    }
    public void RotateAtkEnd()
    {
        RotateDashAb.EnemyAbActionList[1].FailureAction();
    }
    public void EndRotateDash()
    {
        RotateDashParticle.EndTheParticle();
        RotateDashAb.EnemyAbActionList[0].FailureAction();
        RotateDashAb.EndAbility();
    }

    public void SwoopAtkStart()
    {
        SwoopAb.EnemyAbActionList[0].ReadyToExeAction();
        // The dust is placed at the launch position read in Init and is drawn at the bottom sort.
        MyBoss.SpawnEffectAtSpecificPos(SwoopEffectPre, SwoopEffectPos.position, BasicAvatar.TypeOfEffectRenderSort.AtBottom, false);
    }
    public void SwoopAtkEnd()
    {
        SwoopAb.EnemyAbActionList[0].FailureAction();
    }
    public void EndSwoop()
    {
        SwoopAb.EndAbility();
    }

    public void ThrowStone()
    {
        ThrowStoneAb.EnemyAbActionList[1].ReadyToExeAction();
    }
    public void EndThrowStone()
    {
        // Ends the ability first, then lets m_Gorilla check how many throws have been made.
        ThrowStoneAb.EndAbility();
        m_Gorilla.CheckThrowStoneTimes();
    }

    public void EndAngryPerformance()
    {
        AngryPerformanceAb.EndAbility();
    }
}
