/*
 * On-hit projectile action whose damage is a percentage of the player's maximum armour values
 * rather than the projectile's own damage. The damage type picks both the pool used for the amount
 * and the hit type. The projectile's on-hit passive abilities fire before the damage is applied,
 * then shake, hit effects and end-of-life handling follow, with piercing projectiles surviving the
 * hit.
 */
namespace Projectile
{
    using UnityEngine;

    public class ProActPercentDmgPlayer : BasicProAction
    {
		#region EDITOR_VARIABLE
		[SerializeField, Tooltip("击中时是否造成震动")]
        protected bool m_DoShakeWhenHit;

        [SerializeField, Tooltip("")]
        protected float m_DmgPercent;
        #endregion


        public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
        {
            if (RelativePro == null)
                throw new System.Exception("忘记给事件绑关联发射物了 ： " + name);
            if (targetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                return;

            // Stays the damage only when DamageType matches none of the cases below.
            int curDmg = RelativePro.CurProDmg;
            var curHitType = BasicAvatar.TypeOfDmgOrHeal.Normal;


            switch (RelativePro.DamageType)
            {
                case BasicProjectile.TypeOfDamage.Normal:
                    // Normal sums both maxima: shield 100 and structure 200 at m_DmgPercent 0.1
                    // give ceil(30) = 30.
                    curDmg = Mathf.CeilToInt((MainLevelScene.PlayerSc.ArmorMode.CurMaxShieldV + MainLevelScene.PlayerSc.ArmorMode.CurMaxStructV) * m_DmgPercent);
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.Normal;
                    break;
                case BasicProjectile.TypeOfDamage.ToShield:
                    curDmg = Mathf.CeilToInt((MainLevelScene.PlayerSc.ArmorMode.CurMaxShieldV) * m_DmgPercent);
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.OnlyShield;
                    break;
                case BasicProjectile.TypeOfDamage.ToStruct:
                    curDmg = Mathf.CeilToInt((MainLevelScene.PlayerSc.ArmorMode.CurMaxStructV) * m_DmgPercent);
                    curHitType = BasicAvatar.TypeOfDmgOrHeal.OnlyStruct;
                    break;
            }

            TriggerRelativeProOnHitPAb(targetAva, hitPos);

            //执行伤害和硬直判定
            targetAva.GetHittedJudgement<BasicProjectile>(RelativePro, curHitType, curDmg, hitPos);

            if (this.m_DoShakeWhenHit)
            {
                RelativePro.DoProShake();
            }

            // Piercing projectiles spawn the effect at the contact point and return, so they never
            // reach the end-of-life call.
            if (RelativePro.CanThrough || RelativePro.ThroughPermitByOutside)
            {
                RelativePro.SpawnHitEffectObj(RelativePro.HitTargetObjEffectPre,
                    hitPos, RelativePro.transform.right, BasicProjectile.TypeOfEffectRenderSort.CoverOwner,
                    targetAva.BaseSprite.sortingOrder
                );

                RelativePro.SpawnHitTargetSE(targetAva.transform.position);

                return;
            }

            // Non-piercing projectiles show the effect at their own position before being ended
            // naturally.
            RelativePro.SpawnHitEffectObj(RelativePro.HitTargetObjEffectPre,
                RelativePro.transform.position, RelativePro.transform.right,
                BasicProjectile.TypeOfEffectRenderSort.CoverOwner, targetAva.BaseSprite.sortingOrder
            );

            RelativePro.SpawnHitTargetSE(targetAva.transform.position);

            if (!RelativePro.CanThrough && !RelativePro.ThroughPermitByOutside)
            {
                //销毁时
                RelativePro.EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
            }
        }
    }
}
