/*
 * Passes only when the player's current weapon exists and its WeaponType equals
 * m_TargetWeaponType; otherwise IfPassCond stays false after the reset.
 */
using UnityEngine;
using Weapon;

namespace AbActCondt
{
    public class AbActCondWeaponType : AbActCondition
    {
        [SerializeField] protected BasicWeapon.TypeOfWeapon m_TargetWeaponType;
        
        public override void CheckCondition()
        {
            IfPassCond = false;
            if (MainLevelScene.PlayerSc.CurrentWeapon
                && MainLevelScene.PlayerSc.CurrentWeapon.WeaponType == m_TargetWeaponType)
            {
                IfPassCond = true;
            }
        }
    }
}
