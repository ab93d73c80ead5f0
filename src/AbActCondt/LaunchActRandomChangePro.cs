/*
 * Rerolls the projectile prefab of a linked launch action on every check and then passes. Init
 * resolves LaunchAct once, first as an enemy launch action and otherwise as a normal projectile
 * launch, and stores the size of the prefab list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AbActCondt
{
    public class LaunchActRandomChangePro : AbActCondition
    {
        [Tooltip("随机发射物组")]
        public List<GameObject> RandomProList = new List<GameObject>();
        
        [Tooltip("关联发射行为")]
        public BasicAbAction LaunchAct;

        protected AbActEnemyLaunchPro EnemyLaunchAct;
        protected AbActLaunchProjectile NormalLaunchAct;
        protected int m_RandomProRange;
        
        public override void Init(BasicAbAction abAct)
        {
            base.Init(abAct);
            EnemyLaunchAct = LaunchAct as AbActEnemyLaunchPro;
            // Count is cached here, so entries added to RandomProList afterwards are never picked.
            m_RandomProRange = RandomProList.Count;
            if (!EnemyLaunchAct)
            {
                NormalLaunchAct = LaunchAct as AbActLaunchProjectile;
            }
        }

        public override void CheckCondition()
        {
            if (EnemyLaunchAct)
            {
                // Random.Range with integer bounds excludes the upper bound, so indices run from 0
                // to Count-1; with three prefabs it returns 0, 1 or 2.
                EnemyLaunchAct.TheProPre = RandomProList[Random.Range(0, m_RandomProRange)];
            }
            else if (NormalLaunchAct)
            {
                NormalLaunchAct.TheProPre = RandomProList[Random.Range(0, m_RandomProRange)];
            }
            else
            {
                // Fails when LaunchAct is neither launch type, and no prefab is changed.
                IfPassCond = false;
                return;
            }
            
            IfPassCond = true;
        }
    }
}
