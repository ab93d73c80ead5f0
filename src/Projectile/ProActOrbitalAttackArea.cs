/*
 * Records each hit unit in the owning OrbitalAttackArea's TargetList before running the normal hit
 * handling. Awake caches RelativePro as that type, so RelativePro must already be set when Awake
 * runs.
 */
using UnityEngine;

namespace Projectile
{
public class ProActOrbitalAttackArea : ProActOnHit {
	protected OrbitalAttackArea m_RelAtkArea;

	protected void Awake(){
		m_RelAtkArea = RelativePro as OrbitalAttackArea;
	}

	public override void HitAvatarFunction (BasicAvatar targetAva, Vector3 hitPos)
	{
		// 记录对该角色的碰撞情况
		m_RelAtkArea.TargetList.Add (targetAva);
		//执行常规命中目标函数
		base.HitAvatarFunction (targetAva, hitPos);
	}
}
}
