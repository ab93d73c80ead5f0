/*
 * Base behaviour attached to a projectile. InitProAction binds it to its BasicProjectile and
 * switches it on, WorkFlag lets callers switch it off, and subclasses override the spawn, despawn,
 * hit and end hooks.
 */
using UnityEngine;

namespace Projectile
{
public class BasicProAction : MonoBehaviour {
	[HideInInspector]
	public bool WorkFlag = true;
	public BasicProjectile RelativePro;

	protected virtual void OnSpawned(){
	}

	protected virtual void OnDespawned(){
	}

	public virtual void InitProAction(BasicProjectile relativePro){
		RelativePro = relativePro;
		WorkFlag = true; // 默认开启该Action
	}

	public void ToggleWorkFlag(bool toggle){
		WorkFlag = toggle;
	}

	public virtual void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos){
	}

	/// <summary>
	/// Fires the projectile's hit-unit events before its hit-unit-and-owner events, with the
	/// owner-side event first in each pair.
	/// </summary>
	public void TriggerRelativeProOnHitPAb(BasicAvatar targetAva, Vector3 hitPos){
		// 1. 触发发射物撞击单位事件
		RelativePro.TriggerOwnerProHitAvaPAb(targetAva, hitPos);
		RelativePro.TriggerOnHitLocalProPAb(targetAva, hitPos);
		// 2. 触发发射物撞击单位与角色事件
		RelativePro.TriggerOwnerProHitAandOPAb(targetAva, hitPos);
		RelativePro.TriggerOnHitAandOLocalPab(targetAva, hitPos);
	}
		
	public virtual void OnRelativeProEnterEnd(){
	}
}
}
