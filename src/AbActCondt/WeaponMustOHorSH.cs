/*
 * Passes only when the action's player has a current weapon whose HeatState is OverHeat; otherwise
 * the base reset's false stays.
 */
using UnityEngine;
using Weapon;

namespace AbActCondt
{
    public class WeaponMustOHorSH : AbActCondition
    {
        public override void CheckCondition()
        {
            base.CheckCondition();
            if (MyAbAct.MyPlayer && MyAbAct.MyPlayer.CurrentWeapon 
                                 && MyAbAct.MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.OverHeat)
            {
                IfPassCond = true;
            }
        }
    }
}
