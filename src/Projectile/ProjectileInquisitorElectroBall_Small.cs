/*
 * Split-off small electro ball that ends itself, with its hit effect, when it touches an
 * opposing-camp projectile other than a melee range. The single projectile stored in IgnorePro is
 * the exception and never ends it.
 */
namespace Projectile
{
    using UnityEngine;
    using PathologicalGames;

    /// <summary> 审判骑士电球分裂的物体（比正常主体球小的物体） </summary>
    public class ProjectileInquisitorElectroBall_Small : BasicProjectile
    {
        /// <summary> 需要忽略的发射物 </summary>
        [HideInInspector] public BasicProjectile IgnorePro;

        protected override void OnDespawned()
        {
            base.OnDespawned();
            // Cleared on despawn so a reused ball does not inherit the previous ignore target.
            IgnorePro = null;
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            //层级是 ProCollider 时，处理触碰
            if (CanJudgeTrigger && other.gameObject.layer == 8)
            {
                BasicProjectile relativePro = other.GetComponent<ProCollider>().RelativePro;
                // Colliders without a relative projectile are skipped here rather than logged.
                if (relativePro == null || relativePro == IgnorePro)
                    return;

                if (relativePro.ProjectileCamp != this.ProjectileCamp && relativePro.ProjectileType != TypeOfProjectile.MeleeRange)
                {
                    SpawnHitEffectObj(HitTargetObjEffectPre, transform.position, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                    EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                }
            }
        }
    }
}
