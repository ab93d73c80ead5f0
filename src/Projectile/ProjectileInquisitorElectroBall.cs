/*
 * Enemy electro-ball projectile that splits along three rotated centres when certain projectiles
 * strike it. Initialisation binds the split passive abilities to the launching avatar. A
 * qualifying trigger contact runs every split ability, tags each launched ball with a projectile
 * to ignore, and ends this ball with its bloom animation. The ignore tag lets child balls pass
 * through the projectile that split their parent. It is cleared when that projectile leaves the
 * trigger, or 0.5 seconds after initialisation when it was already set then, whichever comes
 * first.
 */
namespace Projectile
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using PathologicalGames;

    /// <summary> 审判骑士的电球发射物 </summary>
    public class ProjectileInquisitorElectroBall : BasicProjectile
    {
        [Tooltip("")]
        public BasicPassiveAbility[] SplitAct;

        /// <summary>
        /// Read after the split abilities run, to reach the projectile each launch action spawned.
        /// </summary>
        public AbActEnemyLaunchPro[] LaunchProAct;
        [Tooltip("")]
        public Transform SplitCenter01;
        [Tooltip("")]
        public Transform SplitCenter02;
        [Tooltip("")]
        public Transform SplitCenter03;
        [Tooltip("")]
        public float SplitAngle;

        /// <summary> 不会触发子弹分裂的发射物 </summary>
        [HideInInspector] public BasicProjectile IgnoreSplitTrigger;

        protected Coroutine m_OnCancelCoro;

        public override void InitDataByEnemy(Enemy ea, AbActEnemyLaunchPro act)
        {
            base.InitDataByEnemy(ea, act);
            for (int i = 0; i < SplitAct.Length; i++)
            {
                SplitAct[i].InitAsLocPAbByPrefab<BasicAvatar>(RelativeAvatar);
            }

            // The timer runs only when an ignore target is already set at this point.
            if (IgnoreSplitTrigger)
                m_OnCancelCoro = StartCoroutine(CancelIgnore());
        }

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);
        }

        protected override void OnDespawned()
        {
            base.OnDespawned();
            IgnoreSplitTrigger = null;
            // Stops the ignore timer along with any other coroutine on this pooled object.
            StopAllCoroutines();
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            //层级是 ProCollider 时，处理触碰
            if (CanJudgeTrigger && other.gameObject.layer == 8)
            {
                BasicProjectile relativePro = other.GetComponent<ProCollider>().RelativePro;
                if (relativePro && relativePro == IgnoreSplitTrigger)
                {
                    return;
                }

                if (relativePro == null)
                {
                    Debug.LogError("检测到发射物 ： " + other.transform.name + " 未绑定碰撞器相关代码");
                    return;
                }

                // Splits on opposing-camp bullets, and on the inquisitor drill or MG whatever
                // their camp.
                if (relativePro.ProjectileCamp != this.ProjectileCamp && relativePro.ProjectileType == TypeOfProjectile.Bullet)
                {
                    SplitProjectile(transform.right, relativePro);
                    RecycleByHit();
                }
                else if (relativePro.GetComponent<ProjectileInquisitorDrill>() || relativePro.GetComponent<ProjectileInquisitorMG>())
                {
                    SplitProjectile(transform.right, relativePro);
                    RecycleByHit();
                }
            }
        }

        protected void RecycleByHit()
        {
            // Guards against ending twice when several contacts arrive before despawn.
            if (HasEnterTheEndOfPro)
            {
                return;
            }
            //销毁时
            GeneralFuncOnProLifeEnd(TypeOfProEndLife.Naturally);
            ProjectileAnim.SetBool("Bloom", true);
        }

        protected override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
            //层级是 ProCollider 时，处理触碰
            if (CanJudgeTrigger && other.gameObject.layer == 8)
            {
                BasicProjectile relativePro = other.GetComponent<ProCollider>().RelativePro;
                // When the ignored projectile leaves, the ignore ends early and the pending timer
                // is cancelled.
                if (relativePro && relativePro == IgnoreSplitTrigger)
                {
                    IgnoreSplitTrigger = null;
                    if (m_OnCancelCoro != null)
                    {
                        StopCoroutine(m_OnCancelCoro);
                        m_OnCancelCoro = null;
                    }
                }
            }
        }

        protected void SplitProjectile(Vector3 centerDir, BasicProjectile ignorePro)
        {
            // Lasers and melee ranges are not set as the ignore target, so the children can still
            // be split by them.
            if (ignorePro is LaserRayPro || ignorePro.ProjectileType == TypeOfProjectile.MeleeRange)
            {
                ignorePro = null;
            }

            // Rotates about z: with SplitAngle 30 and centerDir pointing right, the centres face
            // 30°, -30° and 0°.
            SplitCenter01.right = Quaternion.Euler(0, 0, SplitAngle) * centerDir;
            SplitCenter02.right = Quaternion.Euler(0, 0, -SplitAngle) * centerDir;
            SplitCenter03.right = Quaternion.Euler(0, 0, 0) * centerDir;

            for (int i = 0; i < SplitAct.Length; i++)
            {
                SplitAct[i].PAbActualWork();
            }

            // Each launched projectile is either a large ball, whose ignore also blocks its own
            // splitting, or a small ball; other types are left untouched.
            for (int j = 0; j < LaunchProAct.Length; j++)
            {
                var ea = LaunchProAct[j].SpawnedPro as ProjectileInquisitorElectroBall;
                if (ea)
                {
                    ea.IgnoreSplitTrigger = ignorePro;
                }
                else
                {
                    var eat = LaunchProAct[j].SpawnedPro as ProjectileInquisitorElectroBall_Small;
                    if (eat)
                        eat.IgnorePro = ignorePro;
                }
            }
        }

        /// <summary>
        /// Limits the ignore to half a second even if the ignored projectile never exits.
        /// </summary>
        protected IEnumerator CancelIgnore()
        {
            yield return new WaitForSeconds(0.5f);
            IgnoreSplitTrigger = null;
            m_OnCancelCoro = null;
        }
    }
}
