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
            yield return new WaitForSeconds(trailKeepTime);
            if (ProSpawnState == StateOfProSpawn.Spawned)
            {
                OnRecycle(TypeOfProEndLife.Naturally);
                transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;
            }
        }
    }
}
