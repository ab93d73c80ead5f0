/*
 * Animation hooks for a spawner enemy. One pair of hooks spawns an effect and runs the spawn
 * ability's first action, then ends that ability. Two more hooks place death-explosion effects at
 * the owner's position.
 */
using UnityEngine;

public class BDGeneratorBAnimEvent : EnemyAnimEvent
{

    public EnemyAbility.BasicEnemyAbility SpawnEnemyAb;

    public GameObject SpawnDogEffect;
    public Transform SpawnDogTrans;

    public GameObject DeathExploreEffect01;
    public GameObject DeathExploreEffect02;

    public void SpawnBombDog()
    {
        Owner.SpawnEffectAtSpecificPos(SpawnDogEffect, SpawnDogTrans.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner, false);
        // Only action 0 of the spawn ability is run, so its action list needs at least one entry.
        SpawnEnemyAb.ExecuteAssignedMyAct(SpawnEnemyAb.EnemyAbActionList[0]);
    }
    public void CloseCabin()
    {
        SpawnEnemyAb.EndAbility();
    }

    public void DeathEffect01()
    {
        Owner.SpawnEffectAtSpecificPos(DeathExploreEffect01, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner, false);
    }

    public void DeathEffect02()
    {
        Owner.SpawnEffectAtSpecificPos(DeathExploreEffect02, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner, false);
    }

}
