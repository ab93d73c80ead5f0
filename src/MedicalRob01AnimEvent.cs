/*
 * After the base setup, caches the owner's MedicalRob01 and finishes the heal-wave and charge
 * abilities from animation hooks.
 */
using UnityEngine;
public class MedicalRob01AnimEvent : EnemyAnimEvent
{

    protected MedicalRob01 m_MedRob;

    public EnemyAbility.BasicEnemyAbility HealWaveAb;
    public EnemyAbility.BasicEnemyAbility ChargeAb;

    public override void Init(Enemy e)
    {
        base.Init(e);
        m_MedRob = Owner.GetComponent<MedicalRob01>();
    }

    public void OnReleaseHealWave()
    {
        // Every hook here returns early when its ability is not assigned.
        if (HealWaveAb == null)
        {
            return;
        }
        HealWaveAb.EnemyAbActionList[0].ReadyToExeAction();
    }

    public void OnHealWaveEnd()
    {
        if (HealWaveAb == null)
        {
            return;
        }
        // The ability is ended and the robot is notified before the follow-up action, action 1 of
        // the heal-wave ability, is started.
        HealWaveAb.EndAbility();
        m_MedRob.OnFinishHealWave();
        HealWaveAb.EnemyAbActionList[1].ReadyToExeAction();
    }

    public void OnChargeEnd()
    {
        if (ChargeAb == null)
        {
            return;
        }
        ChargeAb.EndAbility();
        m_MedRob.OnFinishCharge();
        ChargeAb.EnemyAbActionList[0].ReadyToExeAction();
    }
}
