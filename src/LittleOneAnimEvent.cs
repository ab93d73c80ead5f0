/*
 * Drives an enemy's dash-melee ability from its animation. Action 0 is started by StartDash and
 * failed at the attack end. Action 1 opens and closes inside it, and the attack end also ends the
 * ability.
 */
using UnityEngine;
public class LittleOneAnimEvent : EnemyAnimEvent
{
    [Tooltip("")]
    public TheLittleOne RelLittleOne;
    [Tooltip("")]
    public EnemyAbility.BasicEnemyAbility DashMeleeAb;
    [Tooltip("自我武装技能")]
    public EnemyAbility.BasicEnemyAbility SelfArmsAb;

    #region AnimEvent
    public void StartDash()
    {
        DashMeleeAb.EnemyAbActionList[0].ReadyToExeAction();
    }
    public void MeleeJudgeStart()
    {
        DashMeleeAb.EnemyAbActionList[1].ReadyToExeAction();
    }
    public void MeleeJudgeEnd()
    {
        DashMeleeAb.EnemyAbActionList[1].FailureAction();
    }
    public void MeleeAtkEnd()
    {
        DashMeleeAb.EnemyAbActionList[0].FailureAction();
        DashMeleeAb.EndAbility();
    }
    public void SelfArmsHeal()
    {
        // Runs the self-arms action first, then tells RelLittleOne to lower its heal rate.
        SelfArmsAb.EnemyAbActionList[0].ReadyToExeAction();
        RelLittleOne.ReduceHealRateAfterArms();
    }
    #endregion
}
