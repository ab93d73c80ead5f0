/*
 * Passes only when the action's player has a current weapon whose HeatState is None; Recovering
 * and OverHeat both fail.
 */
using UnityEngine;
using Weapon;

namespace AbActCondt
{
    public class WeaponMustNonOH : AbActCondition
    {
        public override void CheckCondition()
        {
            base.CheckCondition();
            if (MyAbAct.MyPlayer && MyAbAct.MyPlayer.CurrentWeapon 
                                 && MyAbAct.MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.None)
            {
                IfPassCond = true;
            }
        }
    }
}
