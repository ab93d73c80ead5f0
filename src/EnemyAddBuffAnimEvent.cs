/*
 * The add-buff event readies every action of the assigned ability; the finish event ends that
 * ability and clears its body animation bool on the owner.
 */
using EnemyAbility;
using UnityEngine;

public class EnemyAddBuffAnimEvent : MonoBehaviour
{

    [Tooltip("")]public BasicEnemyAbility AddBuffAbility;

    public void OnAddBuff()
    {
        foreach(var act in AddBuffAbility.EnemyAbActionList)
        {
          act.ReadyToExeAction();
        }
    }

    public void OnFinishAdd()
    {
        AddBuffAbility.EndAbility();
        AddBuffAbility.MyEnemyOwner.SetTargetAnimBool(AddBuffAbility.TargetBodyAnimStateName, false);
    }
}
