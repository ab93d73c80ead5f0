/*
 * Sets the player's AM maximum from a per-level table and reinitializes it when the talent effect
 * is cancelled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Talent_AMMaxNum : TalentBoxNonEntityPAb
{
	#region 盒子相关
	[Tooltip("")]
	public List<int> LvEffectGroup = new List<int>();
	#endregion
	protected override void CanclePAbEffect()
	{
		base.CanclePAbEffect();
		MainLevelScene.Instance.PlayerAmManager.ReInitAMMaxNum();
	}
	public override void UpdateMyPAbToLvEffect(int LvIndex)
	{
		base.UpdateMyPAbToLvEffect(LvIndex);

		// Level L reads entry L-1, clamped to the last entry: with 3 entries, level 5 uses entry
		// 2.
		int tmpIndex = LvIndex - 1;
		tmpIndex = tmpIndex < LvEffectGroup.Count ? tmpIndex : LvEffectGroup.Count - 1;
		MainLevelScene.Instance.PlayerAmManager.ChangeAMMaxNum(LvEffectGroup[tmpIndex]);
	}
}
