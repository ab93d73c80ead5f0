/*
 * Handles a laser hit. It maps the projectile's damage type to shield, structure or both. When
 * WillDoDmg is set, it runs the laser's force move on the unit, takes the current damage, scales
 * it against enemies for unallied projectiles and applies it. The four hit events then fire
 * whether or not damage was done.
 */
using UnityEngine;

namespace Projectile
{
public class ProActRayGunRay : ProActOnHit {
	protected LaserRayPro m_RelRay;
	private int finalDmg;

	protected void Awake(){
		m_RelRay = RelativePro as LaserRayPro;
	}

	//个体命中目标函数
	//-------------------------------
	public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
	{
		//1. 判定伤害类型
		BasicAvatar.TypeOfDmgOrHeal dmgType = BasicAvatar.TypeOfDmgOrHeal.Normal;//常规全伤害
		switch (RelativePro.DamageType)
		{
		case BasicProjectile.TypeOfDamage.Normal:
			dmgType = BasicAvatar.TypeOfDmgOrHeal.Normal;//常规全伤害
			break;
		case BasicProjectile.TypeOfDamage.ToShield:
			dmgType = BasicAvatar.TypeOfDmgOrHeal.OnlyShield;//只会对护盾有效
			break;
		case BasicProjectile.TypeOfDamage.ToStruct:
			dmgType = BasicAvatar.TypeOfDmgOrHeal.OnlyStruct;//只对结构值有效
			break;
		}
		//2. 判定伤害
		if (WillDoDmg) {
			//2.1 激光伤害判定
			//量化了伤害
			m_RelRay.ExecuteOnceForceMove(targetAva);
			// The damage is read after ExecuteOnceForceMove, so any change that call makes to
			// CurProDmg is included.
			finalDmg = m_RelRay.CurProDmg;
			//2.2 根据阵营关系修正伤害
			if (RelativePro.ProjectileCamp == BasicProjectile.CampOfProjectile.Unallied
				&& targetAva.ClassType == BasicAvatar.TypeOfClass.Enemy) {
				// Damage of 40 at rate 0.5 gives 20. Damage of 25 gives 12.5, which RoundToInt
				// rounds to even, giving 12.
				finalDmg = Mathf.RoundToInt (finalDmg * DmgRateToEnemyAsUnalliedPro);
			}
			targetAva.GetHittedJudgement<LaserRayPro> (m_RelRay, dmgType , finalDmg, hitPos);
		}
        //3. 触发事件
        m_RelRay.TriggerOwnerProHitAvaPAb(targetAva, hitPos);
        m_RelRay.TriggerOnHitLocalProPAb(targetAva, hitPos);
        m_RelRay.TriggerOwnerProHitAandOPAb(targetAva, hitPos);
        m_RelRay.TriggerOnHitAandOLocalPab(targetAva, hitPos);
	}
}
}
