/*
 * A button for one passive ability in the death-trade list. OnSpawned subscribes the hover, select
 * and deselect handlers, and OnDespawned removes them. InitBtn loads the icons and text for an id
 * and packs them as name, base description and level details. Hovering passes that list and the
 * chosen sprite to DeathTradeSelectPanel. Selecting and deselecting ask the panel's static
 * methods, and the mark changes only when the panel returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeathTradeSelectBtn : CustomButton_TMPText, ICancelHandler, IEventSystemHandler
{
	protected int m_ID;

	[SerializeField]
	[Tooltip("")]
	protected Image m_BaseIcon;

	protected string m_PAbName;

	protected string m_PAbBaseDescription;

	protected string m_PAbDetailDes = "";

	protected List<string> m_packedDescription = new List<string>();

	protected void OnSpawned()
	{
		this.ToggleSelectMark(false);
		this.OnPointerEnterEvent_Confirm += this.PEnter;
		this.OnPointerExitEvent_Confirm += this.PExit;
		this.OnPointerDownEvent_Confirm += this.AddSelect;
		this.OnSubmitDownEvent += this.AddSelect;
		this.OnPointerDownEvent_Cancel += this.RemoveSelect;
	}

	protected void OnDespawned()
	{
		// ClearAllEvent clears the enter, pointer-up and submit-up events, so the exit,
		// pointer-down and submit-down handlers are removed one by one.
		this.ClearAllEvent();
		this.OnPointerEnterEvent_Confirm -= this.PEnter;
		this.OnPointerExitEvent_Confirm -= this.PExit;
		this.OnPointerDownEvent_Confirm -= this.AddSelect;
		this.OnSubmitDownEvent -= this.AddSelect;
		this.OnPointerDownEvent_Cancel -= this.RemoveSelect;
	}

	public void InitBtn(int _id)
	{
		// Adds a "LvN : value" line only for non-empty level values, e.g. Lv1 "10%", Lv2 "", Lv3
		// "30%" gives "Lv1 : 10%\nLv3 : 30%". If Lv1 is empty, the detail starts with a newline.
		void GetPAbDescInfo(TalentTextData.TalentTextContainer textData)
		{
			this.m_packedDescription.Clear();
			this.m_PAbName = textData.Name;
			this.m_packedDescription.Add(this.m_PAbName);
			this.m_PAbBaseDescription = textData.Description;
			this.m_packedDescription.Add(this.m_PAbBaseDescription);
			this.m_PAbDetailDes = "";
			if (textData.Lv1Value != "")
			{
				this.m_PAbDetailDes = this.m_PAbDetailDes + "Lv1 : " + textData.Lv1Value;
			}
			if (textData.Lv2Value != "")
			{
				this.m_PAbDetailDes = this.m_PAbDetailDes + "\nLv2 : " + textData.Lv2Value;
			}
			if (textData.Lv3Value != "")
			{
				this.m_PAbDetailDes = this.m_PAbDetailDes + "\nLv3 : " + textData.Lv3Value;
			}
			if (textData.Lv4Value != "")
			{
				this.m_PAbDetailDes = this.m_PAbDetailDes + "\nLv4 : " + textData.Lv4Value;
			}
			if (textData.Lv5Value != "")
			{
				this.m_PAbDetailDes = this.m_PAbDetailDes + "\nLv5 : " + textData.Lv5Value;
			}
			this.m_packedDescription.Add(this.m_PAbDetailDes);
		}

		this.m_ID = _id;
		// Item2 becomes the base icon and Item1 the chosen-state image, which PEnter later sends
		// to the panel as the hover sprite.
		ValueTuple<Sprite, Sprite> valueTuple = DataPreLoad.PAbIconData.GetIcon(this.m_ID);
		this.m_BaseIcon.sprite = valueTuple.Item2;
		this.ImageOnChosen.sprite = valueTuple.Item1;
		TalentTextData.TalentTextContainer talentDesByID = TalentPAbPoolManager.Instance.GetTalentDesByID(this.m_ID);
		if (talentDesByID != null)
		{
			GetPAbDescInfo(talentDesByID);
			return;
		}
		this.m_PAbName = "";
		this.m_PAbBaseDescription = "";
		Debug.LogError("CANT FIND RELATIVE TEXT : " + this.m_ID.ToString());
	}

	public void ToggleSelectMark(bool _toggle)
	{
		this.ImageOnChosen.gameObject.SetActive(_toggle);
	}

	public void ClearAllEvent()
	{
		this.ClearPointerEnterEvent();
		this.ClearPointerUpEvent();
		this.ClearSubmitUpEvent();
	}

	protected void PEnter()
	{
		DeathTradeSelectPanel.OnEnterPAbBtn(this.m_ID, this.m_packedDescription, this.ImageOnChosen.sprite, this);
	}

	protected void PExit()
	{
		DeathTradeSelectPanel.OnExitPAbBtn(this);
	}

	protected void AddSelect()
	{
		// The panel decides whether the selection is accepted, so the mark shows only for ids it
		// actually recorded.
		if (DeathTradeSelectPanel.SelectPAb(this.m_ID))
		{
			this.ToggleSelectMark(true);
		}
	}

	protected void RemoveSelect()
	{
		if (DeathTradeSelectPanel.DeselectPAb(this.m_ID))
		{
			this.ToggleSelectMark(false);
		}
	}

	/// <summary>
	/// Cancel deselects only on a controller. With a mouse, deselection comes from
	/// OnPointerDownEvent_Cancel instead.
	/// </summary>
	public void OnCancel(BaseEventData eventData)
	{
		if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
		{
			this.RemoveSelect();
		}
	}
}
