/*
 * Forwards the bite-hit, dash-bite-end and roar-end hooks to the assigned abilities. Each hook is
 * skipped when its ability is unassigned.
 */
using UnityEngine;

public class RobDogH1AnimEvent : EnemyAnimEvent
{
    [Tooltip("冲刺咬技能")]
    public EnemyAbility.DashMeleeAtk DashBiteAb;
    [Tooltip("吼叫动作技能")]
    public EnemyAbility.BasicEnemyAbility RoarAb;

    public void BiteJudgement()
    {
        // Unity's object test also treats a destroyed ability as missing.
        if (!DashBiteAb)
        {
            return;
        }
        DashBiteAb.SpawnAtkPro();
    }


    public void OnDashBiteEnd()
    {
        if (!DashBiteAb)
        {
            return;
        }
        DashBiteAb.EndAbility();
    }

    public void OnRoarEnd()
    {
        if (!RoarAb)
        {
            return;
        }
        RoarAb.EndAbility();
    }
}
