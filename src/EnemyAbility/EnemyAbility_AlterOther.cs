/*
 * Lets an enemy share its target: ExecuteAlter gives every other alive enemy in the owner's
 * dungeon room the owner's target, and does nothing without a room. Suspending the ability
 * recycles effects through the Monitor01AnimEvent component on the owner's animation event object.
 */
using UnityEngine;

namespace EnemyAbility
{
    public class EnemyAbility_AlterOther : BasicEnemyAbility
    {
        [HideInInspector]
        public Transform SpawnedAlterEffect01;
        [HideInInspector]
        public Transform SpawnedAlterEffect02;

        public void ExecuteAlter()
        {
            if (MyEnemyOwner.RelativeDungRoom)
            {
                foreach (var item in MyEnemyOwner.RelativeDungRoom.CurRoomAliveEnemyList)
                {
                    if (item != MyEnemyOwner)
                    {
                        //将自己的目标设为其他敌人的目标
                        item.ForceToGetAvaAsTarget(MyEnemyOwner.TargetAvatar);
                    }
                }
            }
        }

        public override void SuspendAbility()
        {
            base.SuspendAbility();
            MyEnemyOwner.EnemyAnimEvent.GetComponent<Monitor01AnimEvent>().RecycleAllEffect();
        }
    }
}
