/*
 * Delayed despawn for a projectile that may have no sprite. The sprite renderer is hidden only if
 * present; after the trail keep time the trail and trail objects are cleared. A projectile still
 * spawned then either starts its disappear animation or is recycled.
 */
using System.Collections;
using UnityEngine;

namespace Projectile
{
    /// <summary>
    /// 无图片的发射物（近战判定区等）：回收时不去隐藏不存在的图片
    /// </summary>
    public class NonSpritePro : BasicProjectile
    {
        public override IEnumerator DelayDespawnPro(float trailKeepTime)
        {
            if (MySpriteRenderer)
            {
                MySpriteRenderer.enabled = false;
            }
            // Lets the trail linger for trailKeepTime seconds before it is wiped.
            yield return new WaitForSeconds(trailKeepTime);
            if (null != m_trailRenderer)
            {
                m_trailRenderer.time = 0f;
                m_trailRenderer.Clear();
            }
            if(m_TrailObjList.Count != 0)
            {
                for (int i = 0; i < m_TrailObjList.Count; i++)
                {
                    // IsSpawned skips trail objects already returned to the effect pool, so they
                    // are not despawned twice.
                    if (MainLevelScene.EffectPool.IsSpawned(m_TrailObjList[i]))
                    {
                        MainLevelScene.EffectPool.Despawn(m_TrailObjList[i]);
                    }
                }
                m_TrailObjList[m_TrailObjList.Count - 1].parent = MainLevelScene.EffectPool.transform;
                m_TrailObjList.Clear();
            }
            // Only a projectile still marked Spawned is finished here; otherwise the coroutine
            // just cleans the trail.
            if (ProSpawnState == StateOfProSpawn.Spawned)
            {
                if (DisappearAnim)
                {
                    // With a disappear animation, the Bloom flag is set instead of recycling
                    // directly.
                    ProjectileAnim.SetBool("Bloom", true);
                }
                else
                {
                    OnRecycle(TypeOfProEndLife.Naturally);
                }
                // In both cases the projectile is moved under the despawned-projectile holder.
                transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;
            }
        }
    }
}
