/*
 * A pooled trigger area that pushes pieces away and despawns after a set time: InitEffectCollider
 * sets its values, Update counts time and recycles it to the effect pool, and OnTriggerEnter
 * pushes each entering piece on layer 20 tagged Untagged.
 */
using System;
using PathologicalGames;
using UnityEngine;

namespace Projectile
{
    public class EffectCollider : MonoBehaviour
    {
        [Tooltip("效果区域用碰撞器")]
        public CapsuleCollider Collider;

        protected float ForceInCenter = 30f;
        protected float RangeParam = 0.2f;
        protected float LifeTime;
        protected float m_lifeTimer = 0;
        protected PiecesGizmos m_TempPG;

        protected virtual void OnSpawned(SpawnPool pool)
        {
        }

        /// <summary>
        /// Collider must already be assigned before this is called.
        /// </summary>
        public void InitEffectCollider(float effectRange, float forceInCenter, float rangeParam, float lifeTime)
        {
            Collider.radius = effectRange;
            ForceInCenter = forceInCenter;
            RangeParam = rangeParam;
            LifeTime = lifeTime;
        }

        protected virtual void Update()
        {
            m_lifeTimer += Time.deltaTime;
            // With LifeTime 0, the object despawns on the first frame with a positive deltaTime.
            if (m_lifeTimer > LifeTime)
            { 
                this.OnRecycle();
            }
        }

        public virtual void OnRecycle()
        {
            // The reset lets a respawned instance count its lifetime from zero.
            m_lifeTimer = 0;
            MainLevelScene.EffectPool.Despawn(this.transform);
        }
        
        public virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 20 && other.CompareTag("Untagged"))
            {
                m_TempPG = other.GetComponent<PiecesGizmos>();
                // The force is ForceInCenter * (distance / radius + RangeParam). For example, 30 *
                // (1 / 2 + 0.2) = 21.
                if (m_TempPG)
                    m_TempPG.FlyToTheMoon(Vector3.Normalize(other.transform.position - transform.position),
                        ForceInCenter * (Vector3.Distance(transform.position, other.transform.position) /
                                         Collider.radius + RangeParam));
            }
        }
    }
}
