/*
 * On hit, runs the base hit handling, then knocks the target toward the projectile's centre at
 * DragVelocity for DragTime, applying the BehavLimitLv restriction.
 */
namespace Projectile
{
    using UnityEngine;

    public class ProAct_DragAva : BasicProAction
    {
        [Header("将击中的avatar拖拽至pro中心(向中心击退)")]
        [Tooltip("拖拽速度")]
        public float DragVelocity = 5f;
        [Tooltip("拖拽时间")]
        public float DragTime = 0.3f;
        public BehavLimitDebuff.TypeOfBehavLimit BehavLimitLv;

        protected Vector3 DragVec;


        public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
        {
            base.HitAvatarFunction(targetAva, hitPos);

            // Points from the target to the projectile, so the knockback pulls inward.
            DragVec = (RelativePro.transform.position - targetAva.transform.position).normalized;

            // Trap-owned projectiles credit the relative trap as the source; all others credit the
            // relative avatar.
            if (RelativePro.OwnerType == BasicProjectile.TypeOfOwner.Trap)
            {
                targetAva.StartHitBackForceMove<BasicTrap>(RelativePro.RelativeTrap, DragVec, DragVelocity, DragTime, 0, BehavLimitLv);
                return;
            }

            targetAva.StartHitBackForceMove<BasicAvatar>(RelativePro.RelativeAvatar, DragVec, DragVelocity, DragTime, 0, BehavLimitLv);
        }

        protected virtual void FixedUpdate()
        {
        }
    }
}
