/*
 * Handles a projectile striking an avatar. It first skips dead targets and any enemies excluded by
 * the boss-only or room-enemy-only flags. It then maps the projectile's damage type to a hit type,
 * fires the projectile's on-hit triggers, and, if damage is enabled, applies force, damage,
 * optional shake, a hit effect and a sound. Projectiles that cannot pass through targets end their
 * life afterwards, while piercing ones return early and keep flying.
 */
namespace Projectile
{
    using Sirenix.OdinInspector;
    using UnityEngine;

    public class ProActOnHit : BasicProAction
    {
        [Tooltip("是否造成伤害（需要关联发射物IfCauseDmgDirectly true）")]
        public bool WillDoDmg = true;
        [Tooltip("击中时是否造成震动")]
        public bool DoShakeWhenHit = false;
        [Tooltip("只对普通敌人生效")]
        [SerializeField] public bool m_OnlyForRoomEnemy = false;
        [Tooltip("只对boss生效")]
        [SerializeField] public bool m_OnlyForBoss = false;

        [Tooltip("作为中立发射物时，对Enemy伤害的倍率（对玩家默认是1倍原伤害）")]
        public float DmgRateToEnemyAsUnalliedPro = 2;

        public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
        {
            // Every later step reads RelativePro, so a missing link stops here with an exception
            // instead of failing partway.
            if (RelativePro == null)
                throw new System.Exception("忘记给事件绑关联发射物了 ： " + name);
            if (targetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                return;
            // Only Enemy targets are cast and checked, so non-Enemy avatars pass both of these
            // filters.
            if (m_OnlyForRoomEnemy && targetAva.ClassType == BasicAvatar.TypeOfClass.Enemy && ((Enemy)targetAva).EnemyTotalClass == Enemy.TotalClassOfEnemy.Boss)
                return;
            if (m_OnlyForBoss && targetAva.ClassType == BasicAvatar.TypeOfClass.Enemy && ((Enemy)targetAva).EnemyTotalClass != Enemy.TotalClassOfEnemy.Boss)
                return;

            // Starts as Normal, so a damage type not listed below keeps the Normal hit type.
            var curHitType = BasicAvatar.TypeOfDmgOrHeal.Normal;

            switch (RelativePro.DamageType)
            {
                case BasicProjectile.TypeOfDamage.Normal:
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.Normal;
                    break;
                case BasicProjectile.TypeOfDamage.ToShield:
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.OnlyShield;
                    break;
                case BasicProjectile.TypeOfDamage.ToStruct:
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.OnlyStruct;
                    break;
            }

            // On-hit triggers run even when WillDoDmg is false.
            TriggerRelativeProOnHitPAb(targetAva, hitPos);

            if (WillDoDmg)
            {
                RelativePro.ExecuteOnceForceMove(targetAva);

                int dmgValue = RelativePro.CurProDmg;
                if (RelativePro.ProjectileCamp == BasicProjectile.CampOfProjectile.Unallied &&
                    targetAva.ClassType == BasicAvatar.TypeOfClass.Enemy)
                {
                    // Only unallied projectiles hitting enemies are scaled. For example, CurProDmg
                    // 10 at rate 2 deals 20 to an enemy, while a player takes 10.
                    dmgValue = Mathf.RoundToInt(dmgValue * DmgRateToEnemyAsUnalliedPro);
                }

                //执行伤害和硬直判定
                targetAva.GetHittedJudgement<BasicProjectile>(RelativePro, curHitType, dmgValue, hitPos);

                if (DoShakeWhenHit)
                {
                    RelativePro.DoProShake();
                }

                // Piercing projectiles place the effect at the hit point and return here, skipping
                // the end-of-life step below.
                if (RelativePro.CanThrough || RelativePro.ThroughPermitByOutside)
                {
                    RelativePro.SpawnHitEffectObj(RelativePro.HitTargetObjEffectPre,
                        hitPos, RelativePro.transform.right, BasicProjectile.TypeOfEffectRenderSort.CoverOwner,
                        targetAva.BaseSprite.sortingOrder
                    );

                    RelativePro.SpawnHitTargetSE(targetAva.transform.position);

                    return;
                }

                // Non-piercing projectiles place the effect at their own position instead of the
                // hit point.
                RelativePro.SpawnHitEffectObj(RelativePro.HitTargetObjEffectPre,
                    RelativePro.transform.position, RelativePro.transform.right,
                    BasicProjectile.TypeOfEffectRenderSort.CoverOwner, targetAva.BaseSprite.sortingOrder
                );

                RelativePro.SpawnHitTargetSE(targetAva.transform.position);
            }

            // Reached when WillDoDmg is false, or after non-piercing damage; either way a
            // non-piercing projectile ends naturally here.
            if (!RelativePro.CanThrough && !RelativePro.ThroughPermitByOutside)
            {
                //销毁时
                RelativePro.EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
            }
        }
    }
}
