/*
 * Bunker-hit projectile action that runs the base bunker hit, then optionally spawns the
 * projectile's hit effect and a hit sound object. It finishes by triggering the projectile's
 * passive abilities at the hit point.
 */
namespace Projectile
{
    using UnityEngine;

    public class ProAct_Bunker_DmgNSpanwEffect : BasicProHitBunkerAction
    {
        [Tooltip("")]
        public bool NeedVFX = false;

        public override void HitBunkerFunction(IBreakableObj bunker, Vector3 hitPos, int sortOrder)
        {
            base.HitBunkerFunction(bunker, hitPos, sortOrder);
            if (NeedVFX)
            {
                RelativePro.SpawnHitEffectObj(RelativePro.HitTargetObjEffectPre,
                    RelativePro.transform.position, RelativePro.transform.right,
                    BasicProjectile.TypeOfEffectRenderSort.CoverOwner, sortOrder
                );
            }

            // Only when assigned, the sound object is spawned through the effect spawner at hitPos
            // with a fixed right-facing direction.
            if (SoundOnHitObsPre)
            {
                RelativePro.SpawnHitEffectObj(SoundOnHitObsPre,
                    hitPos, Vector3.right,
                    BasicProjectile.TypeOfEffectRenderSort.CoverOwner, sortOrder
                );
            }

            TriggerRelativeProPAb(hitPos);
        }
    }
}
