/*
 * Tag button that, after the base confirm handling, switches the talent pool's content to this
 * button's TagIndex.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class TotalTalentPoolTagButton : BasicTagButton
{
	public override void PointerFunc_ConfirmButtonClick()
	{
		base.PointerFunc_ConfirmButtonClick();

		//根据依赖的场景寻址
		MachineLabUI.Instance.TalentPoolManager.SwitchTotalTagContent(TagIndex);
	}
}
