/*
 * On a kill trigger, counts the kill on the player and passes the attacked avatar to
 * TriggerOnKillPAb and TriggerLTWPAbByKillEnemy. It then spawns an optional effect at that
 * avatar's position.
 */
using UnityEngine;

public class AbActTriggerKillPAb : BasicAbAction
{
    [Header("触发玩家的击杀特效")]
    [Tooltip("执行时产生的特效")]
    public GameObject EffectPrefab;

    public override void TotalInitAbAction(BasicAbility ab)
    {
        base.TotalInitAbAction(ab);

        // Setting this after the base initialisation means the action requires a player owner,
        // overriding whatever the base left.
        IfNeedPlayerOwner = true;
    }
    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();

        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // When no attacked avatar is set, nothing changes, including the kill count.
        if (AvaOwnerAtked != null)
        {
            MyPlayer.KilledEnemyCount++;

            MyPlayer.TriggerOnKillPAb(AvaOwnerAtked);

            MyPlayer.TriggerLTWPAbByKillEnemy(AvaOwnerAtked);
           

            if (EffectPrefab)
            {
                SpawnEffectAtSpecPos(EffectPrefab, AvaOwnerAtked.transform.position, TypeOfEffectRenderSort.CoverOwner);
            }

            
        }
    }
}
