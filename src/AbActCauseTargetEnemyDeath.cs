/*
 * Passive action that kills the enemy its owner just attacked and spawns an optional effect at
 * that enemy's position. The check passes only for hit or damage triggers aimed at a General-class
 * Enemy that is not invincible. The check also stores that enemy in TargetEnemy, which
 * ExecuteAction then reads.
 */
using UnityEngine;

public class AbActCauseTargetEnemyDeath : BasicAbAction
{
    [Header("被动 直接致死目标敌人")] [Tooltip("生效时的特效")]
    public GameObject EffectPrefab;

    protected Enemy TargetEnemy;

    protected override bool CheckSpecificExtraCond()
    {
        var isMeet = false;

        if (RelativePAb)
        {
            if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva ||
                RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva)
            {
                if (AvaOwnerAtked)
                {
                    // TargetEnemy is assigned here even if the class or invincibility test then
                    // fails, so its value after a failed check is not a valid target.
                    TargetEnemy = AvaOwnerAtked.GetComponent<Enemy>();
                    if (TargetEnemy 
                        && TargetEnemy.EnemyTotalClass==Enemy.TotalClassOfEnemy.General
                        && !TargetEnemy.Invincible)
                    {
                        isMeet = true;
                    }
                }
            }
        }

        return isMeet;
    }

    protected override void ExecuteAction()
    {
        if ((bool)EffectPrefab)
        {
            SpawnEffectAtSpecPos(EffectPrefab, TargetEnemy.transform.position,
                TypeOfEffectRenderSort.CoverOwner);
        }

        TargetEnemy.Death();
    }
}
