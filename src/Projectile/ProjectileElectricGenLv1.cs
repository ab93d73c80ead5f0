/*
 * Spawns a landing-point effect from the effect pool at the far end of the projectile's sprite and
 * despawns it along with the projectile.
 */
using UnityEngine;
using PathologicalGames;

namespace Projectile
{
public class ProjectileElectricGenLv1 : BasicProjectile {
	[Header("特效相关")]
	[Tooltip("落点特效")]
	public GameObject EndPosEffect;
	protected EffectAnimObj m_SpawnedEffect;

	public void AssignEndPosEffect(){
		// 有特效修改的需要获取新的effect
		GameObject newEffect = EffectLoader.GetEffectObj (EndPosEffect.name);
		// Falls back to the serialized EndPosEffect when the loader returns nothing for its name.
		newEffect = (newEffect) ? newEffect : EndPosEffect;
		m_SpawnedEffect = MainLevelScene.EffectPool.Spawn (newEffect).GetComponent<EffectAnimObj>();
		// Placed one sprite height along the projectile's up axis and drawn one sorting order
		// above the projectile.
		m_SpawnedEffect.transform.position = transform.position + transform.up * MySpriteRenderer.size.y;
		m_SpawnedEffect.MySprite.sortingOrder = MySpriteRenderer.sortingOrder + 1;
	}
	protected override void OnDespawned ()
	{
		base.OnDespawned ();
		// AssignEndPosEffect must have run before despawn so that there is an effect to return to
		// the pool.
		MainLevelScene.EffectPool.Despawn (m_SpawnedEffect.transform);
	}
}
}
