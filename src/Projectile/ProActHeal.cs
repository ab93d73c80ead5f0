/*
 * Heals the unit a projectile hits. HitAvatarFunction forwards to OnHeal, which skips dead units
 * and works out a whole heal amount, either flat or as a fraction of the unit's maximum shield,
 * structure or both. OnHeal then applies the heal and attaches an optional heal effect to the
 * unit.
 */
using UnityEngine;
using Pixeye.Unity;

namespace Projectile
{
public class ProActHeal : BasicProAction {

	#region —— 对目标单位治疗 ——
	[Foldout("治疗相关", true)]

	[Tooltip("治疗量类型")]
	public bool IsHealValuePercent = false;
	[Tooltip("治疗量")]
	public float HealValue = 0f;
	[Tooltip("治疗方式")]
	public BasicAvatar.TypeOfDmgOrHeal HealType = BasicAvatar.TypeOfDmgOrHeal.Normal;
	[Tooltip("治疗用作用特效")]
	public GameObject HealEffectObj;
	#endregion
		
	public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos){
		//回调函数
		OnHeal(targetAva, hitPos);
	}

	public virtual void OnHeal(BasicAvatar targetAva, Vector3 effectPos){
		//不对死亡单位施加治疗
		if (targetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead) {
			return;
		}
		// Units on the player layer read their maximums from the Player component instead of
		// BasicAvatar.
		bool plyCond = (targetAva.gameObject.layer == (int)PublicConstData.SearchLayerType.Player)?true:false;
		Player ply = (plyCond) ? targetAva.GetComponent<Player>() : null;
		int maxSdVal = (plyCond)?ply.MaxShieldValue : targetAva.MaxShieldValue;
		int maxStVal = (plyCond)?ply.MaxStructValue : targetAva.MaxStructValue;
		int finalHealVal = 0;
		switch (HealType){
		case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
			// In percent mode, HealValue is a fraction: a max shield of 50 at 0.1 gives
			// CeilToInt(5.0) = 5. In flat mode, 2.3 rounds up to 3.
			finalHealVal = Mathf.CeilToInt(IsHealValuePercent ? maxSdVal * HealValue : HealValue);
			break;
		case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
			finalHealVal = Mathf.CeilToInt(IsHealValuePercent ? maxStVal * HealValue : HealValue);
			break;
		case BasicAvatar.TypeOfDmgOrHeal.Normal:
			// Normal bases the percent on shield plus structure: 100 + 50 at 0.25 is 37.5, which
			// rounds up to 38.
			finalHealVal = Mathf.CeilToInt(IsHealValuePercent ? (maxStVal + maxSdVal) * HealValue : HealValue);
			break;
		}
		// A zero amount, for example from HealValue 0, skips both the heal and the effect.
		if (finalHealVal == 0) {
			return;
		}
		targetAva.BeHealed<ProActHeal>(this, HealType, finalHealVal);

		//对目标单位生成对应的治疗特效，并附着于目标单位
		if (HealEffectObj){
			RelativePro.SpawnHitEffectObj(HealEffectObj, targetAva.VEffectTrans_Center.position, Vector3.zero, BasicProjectile.TypeOfEffectRenderSort.CoverOwner,  targetAva.BaseSprite.sortingOrder).GetComponent<EffectAnimObj>().AttachToAvatar(targetAva);
		}
	}
}
}
