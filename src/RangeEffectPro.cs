/*
 * A melee-range projectile that is made passable on each spawn and hits avatars on its target
 * layers through trigger entry. OnTriggerEnter counts entries per avatar in m_ImpactState, and
 * only the first entry of an avatar runs the hit action. Dead avatars are recorded but not hit.
 * Update is overridden empty, so the base per-frame logic does not run.
 */
using Projectile;
using UnityEngine;

public class RangeEffectPro : BasicProjectile
{
    protected override void Awake()
    {
        base.Awake();
        ProjectileType = TypeOfProjectile.MeleeRange;
    }

    protected override void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        base.OnSpawned(pool);
        // Set after base.OnSpawned, so it overrides whatever the base assigns each time the object
        // is reused from the pool.
        CanThrough = true;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
    }

    protected override void Update()
    {
    }

    public override void OnTriggerEnter(Collider other)
    {
        // Builds a one-bit mask from the collider's layer, e.g. layer 8 gives 256, then checks
        // that this bit is set in TargetLayer.
        int _layer = (1 << other.gameObject.layer);
        if ((_layer & TargetLayer.value) == _layer)
        {
            if (m_ignoreCollider != other)
            {
                if (CanJudgeTrigger == false)
                {
                    return;
                }

                var _touchedItem = other.gameObject.GetComponent<BasicAvatar>();
                if (_touchedItem == null)
                {
                    _touchedItem = other.gameObject.GetComponentInParent<BasicAvatar>();
                }

                // The count is keyed by avatar, so a second collider of the same avatar entering
                // only raises the count and does not hit again.
                if (m_ImpactState.ContainsKey(_touchedItem))
                {
                    m_ImpactState[_touchedItem] += 1;
                }
                else
                {
                    m_ImpactState.Add(_touchedItem, 1);
                    // The avatar is added to the map before this check, so a dead one is not
                    // reconsidered on later entries while its entry remains.
                    if (_touchedItem.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                    {
                        return;
                    }

                    TriggerActionByHitTargetLayer(_touchedItem, Vector3.zero);
                }
            }
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
    }
}
