/*
 * An enemy attack ability whose hit moment is OnAtkJudgement, which starts the projectile-launch
 * action. When the owner's body has an independent weapon, the weapon is notified when the ability
 * starts and again when it ends or is suspended. End notifies the weapon before the base class
 * runs, while suspend notifies it after.
 */
using UnityEngine;

namespace EnemyAbility
{
    public class EnemyNormalAtk : BasicEnemyAbility
    {
        [Header("NormalAtk")] [Tooltip("发射Pro 行为")]
        public AbActEnemyLaunchPro LaunchProAct;


        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
        }

        protected override void ExeAbilityFunc()
        {
            base.ExeAbilityFunc();
            if (MyEnemyOwner.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon)
            {
                MyEnemyOwner.IndieWeaponObj.OnNormalAtkStart();
            }
        }

        public override void EndAbility()
        {
            if (MyEnemyOwner.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon)
            {
                MyEnemyOwner.IndieWeaponObj.OnNormalAtkEnd();
            }

            base.EndAbility();
        }

        public override void SuspendAbility()
        {
            base.SuspendAbility();
            if (MyEnemyOwner.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon)
            {
                MyEnemyOwner.IndieWeaponObj.OnNormalAtkEnd();
            }
        }

        public void OnAtkJudgement()
        {
            LaunchProAct.ReadyToExeAction();
        }
    }
}
