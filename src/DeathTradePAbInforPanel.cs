/*
 * Shows one passive ability's icon and text lines, and switches hint objects between a
 * keyboard-and-mouse set and a controller set. AssignTextBoxValue re-enables the text boxes before
 * the base class fills them, then refreshes the hints for the current device. ClearAllBoxInfo
 * hides the icon and every text box until the next assignment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeathTradePAbInforPanel : BasicPureInfoBoxUI_TMPText
{
	[Header("天赋池被动信息框")]
	[Tooltip("")]
	public Image PAbIcon;

	[Tooltip("")]
	public List<GameObject> KnMTipsList;

	[Tooltip("")]
	public List<GameObject> ControllerTipsList;

	public void InitPAbInfoBox()
	{
	}

	public override void AssignTextBoxValue(List<string> strList)
	{
		// Every box is turned back on first because ClearAllBoxInfo disables them; without this,
		// text assigned after a clear would stay hidden.
		for (int i = 0; i < this.TextBoxList.Count; i++)
		{
			this.TextBoxList[i].enabled = true;
		}
		base.AssignTextBoxValue(strList);
		this.WhenChangeInputDevice();
	}

	public void ShowPAbIcon(Sprite iconImg)
	{
		this.PAbIcon.enabled = true;
		this.PAbIcon.sprite = iconImg;
	}

	public void HidePAbIcon()
	{
		this.PAbIcon.enabled = false;
	}

	public void ClearAllBoxInfo()
	{
		this.HidePAbIcon();
		for (int i = 0; i < this.TextBoxList.Count; i++)
		{
			this.TextBoxList[i].enabled = false;
		}
	}

	protected void ToggleTips(bool toggle, List<GameObject> targetList)
	{
		for (int i = 0; i < targetList.Count; i++)
		{
			targetList[i].SetActive(toggle);
		}
	}

	public void WhenChangeInputDevice()
	{
		InputManager.TypeOfInputEquipment inputEquipmentType = InputManager.Ins.InputEquipmentType;
		if (inputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			this.ToggleTips(true, this.KnMTipsList);
			this.ToggleTips(false, this.ControllerTipsList);
			return;
		}
		// Any input type other than these two leaves both hint lists as they were.
		if (inputEquipmentType != InputManager.TypeOfInputEquipment.Controller)
		{
			return;
		}
		this.ToggleTips(false, this.KnMTipsList);
		this.ToggleTips(true, this.ControllerTipsList);
	}
}
