/*
 * Pooled strike area that follows the aim point while tracking, then explodes once.
 * EndOrbitalLaser stops tracking and either starts the end animation or, with no active animator,
 * explodes at once. ExecuteExplode enables trigger judgement for ExplodeLastTime seconds and then
 * ends the projectile. m_IsTracking and m_HasExploded make each stage run at most once per spawn,
 * and OnSpawned resets them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Projectile
{
    /// <summary>
    /// 轨道打击区域：开火时跟随瞄准点，开火结束后引导，动画事件触发白色区域爆炸
    /// </summary>
    public class OrbitalAttackArea : BasicProjectile
    {
        [Header("轨道打击区域")]
        [Tooltip("爆炸判定持续时间")]
        public float ExplodeLastTime = 0.2f;
        [Tooltip("结束引导的动画参数")]
        public string EndAnimBoolName = "End";

        //本次爆炸命中的角色
        [HideInInspector]
        public List<BasicAvatar> TargetList = new List<BasicAvatar>();
        protected bool m_IsTracking;
        protected bool m_HasExploded;

        protected override void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            base.OnSpawned(pool);
            TargetList.Clear();
            m_IsTracking = true;
            m_HasExploded = false;
            // Trigger judgement stays off until the explosion, so the area hits nothing while
            // tracking.
            CanJudgeTrigger = false;
        }

        public void TrackingTraget(Vector3 targetPos)
        {
            if (!m_IsTracking)
            {
                return;
            }
            // Keeps the area's own depth so only x and y follow the target.
            targetPos.z = transform.position.z;
            // Moves at most speed times deltaTime per frame, for example 10 at 0.02 s gives 0.2
            // units, without overshooting. The weapon's fire ability must be a
            // WFireAb_OrbitalMark.
            transform.position = Vector3.MoveTowards(transform.position, targetPos, ((WFireAb_OrbitalMark)RelativeWeapon.MyFireAb).OrbAreaFollowSpd * Time.deltaTime);
        }

        public void EndOrbitalLaser()
        {
            if (!m_IsTracking)
            {
                return;
            }
            // Cleared first, so repeated end calls or later tracking calls do nothing.
            m_IsTracking = false;
            if (ProjectileAnim && ProjectileAnim.isActiveAndEnabled)
            {
                ProjectileAnim.SetBool(EndAnimBoolName, true);
            }
            else
            {
                ExecuteExplode();
            }
        }

        public void ExecuteExplode()
        {
            if (m_HasExploded)
            {
                return;
            }
            m_HasExploded = true;
            m_IsTracking = false;
            // Emptied so the hit list covers only this explosion.
            TargetList.Clear();
            CanJudgeTrigger = true;
            SwitchCollider(0);
            StartCoroutine(EndAfterExplode());
        }

        protected IEnumerator EndAfterExplode()
        {
            yield return new WaitForSeconds(ExplodeLastTime);
            CanJudgeTrigger = false;
            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
        }
    }
}
