/*
 * Allows launching only for a player-owned action tied to a passive ability that triggers on
 * storing or opening a weapon, and only while the player's current weapon is overheated. Any other
 * case, including no player or no passive ability, returns false.
 */
using UnityEngine;

public class AbActHeatWaveWhenExOHW : AbActLaunchSinglePro
{
    protected override bool CheckSpecificExtraCond()
    {
        bool tempFlag = true;
        //1.若是player，检查绑定的pAb
        if (MyPlayer && RelativePAb)
        {
            //1.判断是否绑定了武器事件
            var tempType = RelativePAb.TriggerActionType;
            if(tempType != BasicPassiveAbility.TypeOfTriggerAction.OnPlayerStoreWeapon
                && tempType != BasicPassiveAbility.TypeOfTriggerAction.OnPlayerOpenWeapon)
            {
                tempFlag = false;
            }
            //2.判断是否满足当前player为溢出状态
            if(MyPlayer.CurrentWeapon.HeatState != Weapon.BasicWeapon.StateOfHeat.OverHeat)
            {
                tempFlag = false;
            }
        }
        else
        {
            tempFlag = false;
        }
        return tempFlag;
    }
}
