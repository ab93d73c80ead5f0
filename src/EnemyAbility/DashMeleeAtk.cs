/*
 * An enemy ability that pairs a dash action with a projectile-launch action, and initialises both
 * with this ability when the owner is assigned. Running the ability starts only the dash. The
 * launch fires from the public SpawnAtkPro, whose caller is outside this class. Ending or
 * suspending the ability passes to the dash action first and then to the base class.
 */
using UnityEngine;
using BodyEqAAb;

namespace EnemyAbility
{
    public class DashMeleeAtk : BasicEnemyAbility
    {
        [Header("DashMelee")] [Tooltip("dash Action")]
        public AbActDashOnce DashAbAction;

        [Tooltip("附着于enemy身上的特效(若有)")] public GameObject AttachedEffectPre; //附着于敌人身上的特效（可为空）
        [Tooltip("释放发射物Action")] public AbActEnemyLaunchPro LaunchProAct;

        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            DashAbAction.TotalInitAbAction(this);
            LaunchProAct.TotalInitAbAction(this);
        }


        protected override void ExeAbilityFunc()
        {
            base.ExeAbilityFunc();

            DashAbAction.ReadyToExeAction();
        }

        public override void EndAbility()
        {
            DashAbAction.FailureAction();
            base.EndAbility();
        }

        public override void SuspendAbility()
        {
            DashAbAction.SuspendAction();
            base.SuspendAbility();
        }

        public void SpawnAtkPro()
        {
            LaunchProAct.ReadyToExeAction();

            if (AttachedEffectPre)
            {
                // The effect is spawned at the ability's own position and then parented to this
                // transform, so it moves with it. With no prefab set, only the launch happens.
                var spawnedEffect = MyEnemyOwner.SpawnEffectAtSpecificPos(AttachedEffectPre, transform.position,
                    BasicAvatar.TypeOfEffectRenderSort.CoverOwner, true);
                spawnedEffect.transform.parent = this.transform;
            }
        }
    }
}
