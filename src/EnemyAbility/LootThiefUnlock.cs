/*
 * Drives a loot thief's unlock phase. Executing puts its LootBoxThief into unlocking and
 * suspending exits it. Ending completes the unlock and triggers one random action from the
 * ability's action list. AssignRelativeObj refills the pool of action indices and each ending
 * removes the one it used, so an action does not repeat until the pool is refilled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbility
{
    public class LootThiefUnlock : BasicEnemyAbility
    {
        [HideInInspector] //and here will storage the current LootThief
        public LootBoxThief MyLootThief;
        protected List<int> CanUseActIndexList = new List<int>();

        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            
            MyLootThief = MyEnemyOwner.GetComponent<LootBoxThief>();

            CanUseActIndexList.Clear();
            for (int i = 0; i < EnemyAbActionList.Count; i++)
            {
                CanUseActIndexList.Add(i);
            }
        }

        protected override void ExeAbilityFunc()
        {
            base.ExeAbilityFunc();
            MyLootThief.EnterUnlocking();
        }
        
        public override void EndAbility()
        {
            base.EndAbility();
            MyLootThief.CompleteUnlock();
            // Integer Random.Range excludes the upper bound, so any remaining index can be picked;
            // a pool of {0, 2} yields 0 or 2.
            var tempIndex = CanUseActIndexList[UnityEngine.Random.Range(0, CanUseActIndexList.Count)];
            EnemyAbActionList[tempIndex].ReadyToExeAction();
            CanUseActIndexList.Remove(tempIndex);
        }
        
        public override void SuspendAbility()
        {
            base.SuspendAbility();
            MyLootThief.ExitUnlocking();
        }
    }
}
