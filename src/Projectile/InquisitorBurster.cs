/*
 * Fires one enemy projectile from each burst point as it finishes, aimed along the point's right
 * vector. It ends the related projectile once the number of finished calls reaches the number of
 * points. SpawnComplete is called per point from outside, and OnEnable resets the count so a
 * pooled reuse starts at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Projectile
{
    /// <summary>
    /// 审判炸弹：每个增生点增生完成时从该点射出一枚子弹，全部完成后炸弹结束
    /// </summary>
    public class InquisitorBurster : MonoBehaviour
    {
        [Tooltip("关联的发射物")]
        public BasicProjectile RelPro;
        [Tooltip("增生点射出的子弹")]
        public GameObject SubProPre;
        [Tooltip("增生点（子弹沿其right方向射出）")]
        public List<Transform> BurstPointList = new List<Transform>();
        protected int m_CompleteCount;

        protected void OnEnable()
        {
            m_CompleteCount = 0;
        }

        //第index个增生点增生完成
        public void SpawnComplete(int index)
        {
            // Out-of-range indices are ignored and do not count toward completion.
            if (index < 0 || index >= BurstPointList.Count)
            {
                return;
            }
            // If the sub-projectile prefab or related projectile is missing, nothing fires but the
            // point still counts.
            if (SubProPre && RelPro)
            {
                Transform point = BurstPointList[index];
                Transform pro = MainLevelScene.Instance.EnermyProjectilePool.Spawn(SubProPre.transform);
                pro.position = point.position;
                BasicProjectile bp = pro.GetComponent<BasicProjectile>();
                if (bp)
                {
                    bp.InitDataAsProExplosionPro(RelPro, null);
                    bp.SetTowardVec(point.right);
                }
            }
            m_CompleteCount++;
            // Counts calls, not distinct points: with 3 points, the third valid call ends the
            // projectile even if an index repeated.
            if (m_CompleteCount >= BurstPointList.Count && RelPro)
            {
                RelPro.EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
            }
        }
    }
}
