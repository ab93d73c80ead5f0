/*
 * Adds cover handling to the projectile action: hitting a breakable object plays the obstacle
 * sound at the projectile's position and deals the projectile's current damage to that object.
 * Hitting cover fires only the hit-unit-and-owner events.
 */
using UnityEngine;
using PathologicalGames;
using Pixeye.Unity;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Projectile
{
public class BasicProHitBunkerAction : BasicProAction {
	#region —— 触发型伤害反应机制 ——
	// 击中后的特殊特效
	[Tooltip("特殊特效物体")]
	public GameObject SpecialEffectObj;

	#endregion
	#region —— 音效 ——
	[Tooltip("击中障碍物及掩体音效")]
	public GameObject SoundOnHitObsPre;
	#endregion

	// 带有对应编号OrderInLayer的掩体受击函数
	public virtual void HitBunkerFunction(IBreakableObj bunker, Vector3 hitPos, int sortOrder){
		//音效
		SpawnHitObsSE();
		//伤害
		bunker.TakeDamage (RelativePro.CurProDmg);
	}

	// 掩体命中点的事件触发，提出到Action里
	public virtual void TriggerRelativeProPAb(Vector3 hitPos){
		//不触发对自身方事件
		//当碰撞体击中掩体时，触发以下2个方法(不触发BulletHit)
		RelativePro.TriggerOwnerProHitAandOPAb(null, hitPos);
		// Both calls pass null as the unit because cover is not an avatar, so the plain hit-unit
		// events stay out of this path.
		RelativePro.TriggerOnHitAandOLocalPab(null, hitPos);
	}

	public void SpawnHitObsSE(){
		// No sound plays when no prefab is assigned.
		if (SoundOnHitObsPre){
			AudioManager.PlaySoundEffectWithOverride (SoundOnHitObsPre, RelativePro.transform.position);
		}
	}
}
}
