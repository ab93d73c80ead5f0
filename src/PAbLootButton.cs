/*
 * Drives one loot button that offers a pooled ability chosen by ID. A pooled button is reset in
 * OnSpawned, then bound to its ID and the shared loot, player and talent-pool managers by
 * InitLootPAbButton. Hover, selection and submit events go to the loot info manager, which shows
 * or hides a detail box filled by FillDetailInfo. Confirming a random-pool ID picks it up;
 * confirming a chip-pool ID adds it to the chip pool, or opens a chip pool review panel when that
 * pool is full. InitLootPAbButton must run before any event arrives, since every handler
 * dereferences the cached managers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PAbLootButton : CustomButton
{
	[HideInInspector] public int RelativePAbID;
	[HideInInspector] public RectTransform ButtonRectTrans;

	protected Player ThePlayer;
	protected LootInfoListMng MyInfoMng;
	protected TalentPAbPoolManager PAbPoolMng;

	[Tooltip("被弃选时的Icon")]
	public GameObject AbandonedIcon;

	public Image IconImage;
	[Tooltip("三选一用锁定图标")]
	public Image ChosenLockImg;

	protected List<string> DetailInfoData = new List<string>();

	#region 对象池相关
	/// <summary>
	/// Undoes what OnBeChosen and OnBeAbandoned leave behind (abandoned icon shown, lock shown,
	/// icon hidden, interaction off), so a reused instance starts clean.
	/// </summary>
	public void OnSpawned()
	{
		// OnBeChosen and SpawnOnDestroyedEffect read ButtonRectTrans, so they rely on OnSpawned
		// having run first.
		ButtonRectTrans = GetComponent<RectTransform>();

        // 确保废弃物品是隐藏的
        if (AbandonedIcon)
        {
			AbandonedIcon.SetActive(false);
		}

		// 确保三选一锁定物品是隐藏的
		if (ChosenLockImg)
		{
			ChosenLockImg.gameObject.SetActive(false);
		}

		ToggleInteractPermit(true);

        // 确保Icon正常显示
        if (IconImage)
		{
			IconImage.enabled = true;
		}
	}
	#endregion

	public virtual void InitLootPAbButton(int ID)
	{
		// The ID decides both the detail text and which pool class OnBeChosen acts on.
		RelativePAbID = ID;
		MyInfoMng = LootManager.LootMngIns.LootInfoMng;
		ThePlayer = LootManager.LootMngIns.ThePlayer;
		PAbPoolMng = MachineLabUI.Instance.TalentPoolManager;
	}


	#region UnityEvent响应函数
	public override void OnPointerEnter(PointerEventData eventData) // 鼠标进入本Button
	{
		base.OnPointerEnter(eventData);
		PointerFunc_PEnter();
	}

	public override void OnPointerExit(PointerEventData eventData) // 鼠标退出本Button
	{
		base.OnPointerExit(eventData);
		PointerFunc_PExit();
	}

	public override void OnPointerClick(PointerEventData eventData) // 点击按钮
	{
		base.OnPointerClick(eventData);
		// Base handling still runs on a disabled button, but this guard stops a second choice once
		// OnBeChosen has turned interaction off.
		if (!interactable)
			return;
		PointerFunc_ConfirmButtonClick();
	}

	public override void OnSubmit(BaseEventData eventData) // 按下确认键
    {
		base.OnSubmit(eventData);
		if (!interactable)
			return;
		PointerFunc_ConfirmButtonClick();
	}

	public override void OnSelect(BaseEventData eventData) // 选中本Button
    {
		base.OnSelect(eventData);
		PointerFunc_PEnter();
	}

	public override void Select() // 使用方向键选中本Button
	{
		base.Select();
		PointerFunc_PEnter();
	}
	#endregion



	#region UnityEvent 响应函数 子函数调用
	public void PointerFunc_PEnter()
	{
		// 鼠标移入光头，需要把本Button的Info Box显示在Canvas上
		MyInfoMng.ShowPAbLootDetailInfo(this);
	}

	public void PointerFunc_PExit()
	{
		MyInfoMng.ClosePAbLootDetailInfo();
	}

	public virtual void PointerFunc_ConfirmButtonClick()
	{
		OnBeChosen();
	}
	#endregion

	/// <summary>
	/// Builds the text list as name then description; if no talent matches the ID, an empty list is
	/// still sent to the detail box.
	/// </summary>
	public void FillDetailInfo()
	{
		DetailInfoData.Clear();

		var TalentInfo = PAbPoolMng.GetTalentDesByID(RelativePAbID);
		if(TalentInfo != null)
		{
			DetailInfoData.Add(TalentInfo.Name);
			DetailInfoData.Add(TalentInfo.Description);
		}

		MyInfoMng.PAbLootDetailBox.AssignTextBoxValue(DetailInfoData);
	}


	#region Loot Button被选择与否后的操作
	public virtual void OnBeChosen()
	{
        // ✅ 记录当前被点击的 LootPAbButton
        MyInfoMng.CurChosenLootPAb = this;

        // Interaction is turned off before branching, so the button stays disabled even when a
        // full chip pool only opens the review panel, or when the ID is in neither pool class.
        ToggleInteractPermit(false);
		TalentPAbPoolManager.ClassOfPAbPool Class = TalentPAbPoolManager.AnalyzPoolClass(RelativePAbID);
		if (Class == TalentPAbPoolManager.ClassOfPAbPool.RandomPool)
		{
            PAbPoolMng.PickUpRandomTalent(RelativePAbID);
		}
		else if (Class == TalentPAbPoolManager.ClassOfPAbPool.ChipPool)
		{
			if (PAbPoolMng.CheckIfChipPoolIfFull() == false)
            {
                PAbPoolMng.AddChipPAbToChipPool(RelativePAbID);
                MyInfoMng.AfterChoseLootPAb(this);

                // 隐藏图标
                if (IconImage)
                {
                    IconImage.enabled = false;
                }

                // 播放图标回收的特效
                RectTransform effect = MainLevelScene.Instance.UIPool.Spawn(LootManager.LootMngIns.LootInfoMng.RecycleEffect).GetComponent<RectTransform>();
                // The recycle effect sits beside the button under the same parent and copies its
                // offsets and position, so it covers the button's area.
                effect.SetParent(transform.parent);
                effect.offsetMin = ButtonRectTrans.offsetMin;
                effect.offsetMax = ButtonRectTrans.offsetMax;
                effect.position = ButtonRectTrans.position;
                effect.localScale = Vector3.one;
            }
            else
			{
				// 芯片池已满，打开芯片池预览面板
				MyInfoMng.CurChosenPAbButton = this;
                // Other loot buttons are blocked through the info manager while the review panel
                // decides the choice.
                MyInfoMng.ToggleLootPAbClickPermission(false);

				MyInfoMng.OpenChipPoolReviewPanel();
            }
        }
	}

	/// <summary>
	/// Marks the button abandoned and gives the ID back to the loot manager through
	/// RecoverPAbDropPermission.
	/// </summary>
	public virtual void OnBeAbandoned()
	{
		ToggleInteractPermit(false);

        // 点击废弃Icon，图标显示之
        if (AbandonedIcon)
        {
			AbandonedIcon.SetActive(true);
		}

		// 让废弃的三选一图标隐藏
		if (ChosenLockImg)
		{
			ChosenLockImg.gameObject.SetActive(false);
		}

		LootManager.LootMngIns.RecoverPAbDropPermission(RelativePAbID);
	}
	#endregion

	#region 填装芯片时，光头物品从三选一分隔面板移除的特殊操作
	public void SpawnOnDestroyedEffect()
	{
		// The effect is first parented to the button so a zero local position centres it there; it
		// is then moved to the button's parent, keeping its world position.
		RectTransform effect = MainLevelScene.Instance.UIPool.Spawn(LootManager.LootMngIns.LootInfoMng.DestroyEffect).GetComponent<RectTransform>();
		effect.SetParent(ButtonRectTrans);
		effect.localScale = Vector3.one;
        effect.localPosition = Vector3.zero;
        effect.SetParent(ButtonRectTrans.parent);
	}
	#endregion

    public void ToggleInteractPermit(bool toggle)
    {
		interactable = toggle;
	}

	/// <summary>
	/// Same effect as ToggleInteractPermit under the name the click-permission callers use.
	/// </summary>
	public void ToggleClickPermission(bool toggle)
	{
        ToggleInteractPermit(toggle);
    }
}
