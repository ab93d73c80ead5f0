/*
 * Passes when the player exists and the projectile that hit the target was not spawned with
 * overheat.
 */
using UnityEngine;

namespace AbActCondt
{
    public class WeaponNonOHWhenProHit : AbActCondition
    {
        public override void CheckCondition()
        {
            base.CheckCondition();
            
            if (MyAbAct.MyPlayer && MyAbAct.ProWhichHitTarget && !MyAbAct.ProWhichHitTarget.SpawnWithOverHeat)
            {
                IfPassCond = true;
            }
        }
    }
}
