/*
 * Shows the locked advanced talents as pooled boxes, lets the player browse and unlock them, and
 * blocks player actions while the panel is open. OpenTalentUnlockPanel registers the panel with
 * UIManager. It then rebuilds the boxes from TalentData.Ins.OriLockedAdvTalentIDList into six
 * category rows and wires explicit controller navigation between them. CloseTalentUnlockPanel
 * undoes each of these steps and fires OnCloseComplete once. While the module is entered,
 * InputCheck runs through UIManager's ModuleAction to handle closing and the detail box. Unlock
 * state lives in TalentData.Ins.CurAllUnlockedTalentIDList, and each change to it here is followed
 * by an archive save, except in JustTest_LockTheTalents.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using DG.Tweening;
using TMPro;
using System.Linq;

public class TalentUnlockPanel : MonoBehaviour,IUIModuleSwitcher
{
	#region 
	[Tooltip("解锁天赋框体prefab")]
	public GameObject TalentUnlockBoxPre;
	public Text UnlockTitleText;
	public GameObject NormalKeyTip;
	public GameObject UnlockKeyTip;
	public Text UnlockKeyTipText;
	[Tooltip("被动信息框体")]
	public PAbDetailInfoBox PAbInfoBox;
	[Tooltip("ScrollRect")]
	public ScrollRect MyScrollRect;
	[Tooltip("")]
	public Transform GeneralArea;
	[Tooltip("")]
	public Text Text_GeneralArea;
	[Tooltip("")]
	public Transform HeatDissArea;
	[Tooltip("")]
	public Text Text_HeatDissArea;
	[Tooltip("")]
	public Transform HeatPowerArea;
	[Tooltip("")]
	public Text Text_HeatPowerArea;
	[Tooltip("")]
	public Transform ElecArea;
	[Tooltip("")]
	public Text Text_ElecArea;
	[Tooltip("")]
	public Transform AutomataArea;
	[Tooltip("")]
	public Text Text_AutomataArea;
	[Tooltip("")]
	public Transform FortressArea;
	[Tooltip("")]
	public Text Text_FortressArea;
	[Tooltip("")]
	public Transform DespawnedBoxArea;

	[Tooltip("解锁面板上滚动按钮")]
	public EventSingleButton UpScrollButton;
	[Tooltip("解锁面板下滚动按钮")]
	public EventSingleButton DownScrollButton;
	[Tooltip("重新锁定按钮")]
	public Button Btn_LockAll;
	[Tooltip("")]
	public ScrollRect PanelScrollRect;

	[Header("")]
	[Tooltip("")]
	public Text Lab_DetailInfor;
	#endregion

	#region 手柄操作按钮
	[Tooltip("手柄操作提示")]
	public GameObject[] ControllerTipsList;
	[Tooltip("键鼠操作提示")]
	public GameObject[] KNMTipsList;
	#endregion

	/// <summary>
	/// Every box spawned for the current opening, in spawn order, including ones whose category
	/// digit falls outside 0–5; ClearTalentUnlockPanel returns all of these to the pool.
	/// </summary>
	protected List<TalentUnlockBoxUI> SpawnedTalentBoxList = new List<TalentUnlockBoxUI>();
	/// <summary>
	/// Scroll rate in normalized units per second of unscaled time, before any hold multiplier is
	/// applied.
	/// </summary>
	protected float scrollSpd = 10;

	#region 细分分类的天赋池
	/// <summary>
	/// One row per category digit 0–5, in the same order as the area transforms; UpdateNav treats
	/// the array index as the row and the position in each list as the column.
	/// </summary>
	protected List<TalentUnlockBoxUI>[] m_DeatiledBoxList = new List<TalentUnlockBoxUI>[]
	{ 
		new List<TalentUnlockBoxUI>(),
		new List<TalentUnlockBoxUI>(),
		new List<TalentUnlockBoxUI>(),
		new List<TalentUnlockBoxUI>(),
		new List<TalentUnlockBoxUI>(),
		new List<TalentUnlockBoxUI>(),
	};

	protected bool m_ShowDetailPanel = false;
	public bool ShowDetailPanel { get { return m_ShowDetailPanel; } }

	/// <summary>
	/// One-shot callback: CloseTalentUnlockPanel invokes it and then sets it to null, so a caller
	/// must assign it again for each opening.
	/// </summary>
	public System.Action OnCloseComplete = null;
	#endregion


	#region 解锁预览的光标
	/// <summary>
	/// Last box reported by OnSelectCellChange; it is re-selected on module entry under controller
	/// input and sent pointer-exit when the input mode switches.
	/// </summary>
	protected TalentUnlockBoxUI m_CurSelectBox = null;

	#endregion


	protected void Start()
	{
		UpdateUIText();
		UITextManager.Instance.OnLangChangeEvent += UpdateUIText;

		if (UpScrollButton)
		{
			UpScrollButton.HoldTriggerTime = 0.05f;
			// A click nudges the panel by one frame's worth, while holding scrolls at double
			// speed.
			UpScrollButton.OnClickEvent += new OnClickFunHandle(() => 
			{
				ScrollMyPanel(1);
			});
			UpScrollButton.OnHoldClickEvent += new OnClickFunHandle(() =>
			{
				ScrollMyPanel(1, 2.0f);
			});
		}

		if (DownScrollButton)
		{
			DownScrollButton.HoldTriggerTime = 0.05f;
			DownScrollButton.OnClickEvent += new OnClickFunHandle(() =>
			{
				ScrollMyPanel(-1);
			});
			DownScrollButton.OnHoldClickEvent += new OnClickFunHandle(() =>
			{
				ScrollMyPanel(-1, 2.0f);
			});
		}

		// Re-locks everything: empties the unlocked list, lets TalentData recompute, then persists
		// the change.
		Btn_LockAll.onClick.AddListener(() =>
		{
			TalentData.Ins.CurAllUnlockedTalentIDList.Clear();
			TalentData.UpdateTalentUnlockSitu();
			MMArchiveManager.ArchiveMngIns.SaveArchive();
		});
	}



	protected void UpdateUIText()
	{
		Text_GeneralArea.text = UITextManager.Gen;
		Text_HeatDissArea.text = UITextManager.HeatDiss;
		Text_HeatPowerArea.text = UITextManager.HeatPower;
		Text_ElecArea.text = UITextManager.Skill;
		Text_AutomataArea.text = UITextManager.Automata;
		Text_FortressArea.text = UITextManager.Fortess;

		UnlockTitleText.text = UITextManager.UnlockPAb_Title;
		UnlockKeyTipText.text = UITextManager.UnlockPAb_KeyTip;

		Lab_DetailInfor.text = UITextManager.DetailInfor;
	}



	#region 滚动panel
	public void ScrollMyPanel(int towardIndex)
	{
		if (MyScrollRect == null)
		{
			return;
		}

		// Any value other than 1 is treated as -1, so only 1 scrolls up (a larger normalized y)
		// and everything else scrolls down. With scrollSpd 10 and a 0.02 s frame, one call moves
		// 0.2, or 0.4 with spdParam 2.
		towardIndex = ((towardIndex == 1) ? 1 : -1);
		// Unscaled time keeps scrolling working while the game's time scale is paused or slowed.
		MyScrollRect.normalizedPosition += new Vector2(0, scrollSpd * towardIndex * Time.unscaledDeltaTime);
	}
	public void ScrollMyPanel(int towardIndex, float spdParam)
	{
		if (MyScrollRect == null)
		{
			return;
		}

		towardIndex = ((towardIndex == 1) ? 1 : -1);
		MyScrollRect.normalizedPosition += new Vector2(0, scrollSpd * towardIndex * Time.unscaledDeltaTime * spdParam);
	}
	#endregion
	public void OpenTalentUnlockPanel()
	{
		UIManager.UIMInstance.EnterNewModule(this);


		NormalKeyTip.gameObject.SetActive(false);
		UnlockKeyTip.gameObject.SetActive(true);

		gameObject.SetActive(true);
		SpawnLockedAdvTalent();

		PAbInfoBox.gameObject.SetActive(false);
		PAbInfoBox.ClearAllBoxInfo();

		UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.TalentUnlock);

		// Player actions stay blocked, keyed by this GameObject, until CloseTalentUnlockPanel
		// re-enables them.
		MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, gameObject);
	}


	public void CloseTalentUnlockPanel()
	{
		NormalKeyTip.gameObject.SetActive(true);
		UnlockKeyTip.gameObject.SetActive(false);

		MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, gameObject);

		gameObject.SetActive(false);
		ClearTalentUnlockPanel();

		PAbInfoBox.gameObject.SetActive(false);
		PAbInfoBox.ClearAllBoxInfo();

		UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
		UIManager.UIMInstance.LeaveCurModule();

		if (OnCloseComplete != null)
		{
			OnCloseComplete();
			OnCloseComplete = null;
		}
	}

	public void SpawnLockedAdvTalent()
	{
		m_CurSelectBox = null;
		// UpdateNav writes its selectOn links into this shared struct; Unity honors them only in
		// Explicit mode, and each assignment to a box copies the struct.
		_btnNav.mode = Navigation.Mode.Explicit;

		// Clearing first keeps the rows from accumulating boxes across repeated openings.
		ClearTalentUnlockPanel();
		for (int i = 0; i < TalentData.Ins.OriLockedAdvTalentIDList.Count; i++)
		{
			SpawnAssignedUnlockTalentBox(TalentData.Ins.OriLockedAdvTalentIDList[i]);
		}

		var equimentType = InputManager.Ins.InputEquipmentType;
		if (equimentType == InputManager.TypeOfInputEquipment.Controller)
		{
			ToggleControllerTips(true);
			ToggleKNMTipsList(false);

			// Selecting the first box is deferred one frame through DelySelect rather than done
			// here.
			StartCoroutine(DelySelect());
		}
		else if (equimentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			ToggleControllerTips(false);
			ToggleKNMTipsList(true);

		}

		UpdateNav();
	}

	protected void UpdateNav()
	{
		_outsideRange = m_DeatiledBoxList.Length;
		for (int outsideIndex = 0; outsideIndex < _outsideRange; outsideIndex++)
		{
			_insideRange = m_DeatiledBoxList[outsideIndex].Count;
			for (int insideIndex = 0; insideIndex < _insideRange; insideIndex++)
			{
				// Left and right link neighbors in the same row; the first and last box of a row
				// get null on their open side.
				_insideTargetIndex = insideIndex - 1;
				_btnNav.selectOnLeft = _insideTargetIndex > (-1) ? m_DeatiledBoxList[outsideIndex][_insideTargetIndex] : null;

				_insideTargetIndex = insideIndex + 1;
				_btnNav.selectOnRight = _insideTargetIndex < _insideRange ? m_DeatiledBoxList[outsideIndex][_insideTargetIndex] : null;

				// Up and down link the same column in the adjacent row, or that row's last box
				// when the row is shorter. For example, with 5 boxes in row 0 and 3 in row 1, box
				// 4 of row 0 goes down to box 2 of row 1. The top and bottom rows get null.
				_outsideTargetIndex = outsideIndex - 1;
				if (_outsideTargetIndex > (-1))
				{
					_btnNav.selectOnUp = (insideIndex < m_DeatiledBoxList[_outsideTargetIndex].Count) ? m_DeatiledBoxList[_outsideTargetIndex][insideIndex] : m_DeatiledBoxList[_outsideTargetIndex][m_DeatiledBoxList[_outsideTargetIndex].Count-1];
				}
				else
				{
					_btnNav.selectOnUp = null;
				}

				_outsideTargetIndex = outsideIndex + 1;
				if (_outsideTargetIndex < _outsideRange)
				{
					_btnNav.selectOnDown = (insideIndex < m_DeatiledBoxList[_outsideTargetIndex].Count) ? m_DeatiledBoxList[_outsideTargetIndex][insideIndex] : m_DeatiledBoxList[_outsideTargetIndex][m_DeatiledBoxList[_outsideTargetIndex].Count - 1];
				}
				else
				{
					_btnNav.selectOnDown = null;
				}

				m_DeatiledBoxList[outsideIndex][insideIndex].navigation = _btnNav;
			}
		}
	}


	protected IEnumerator DelySelect()
	{
		yield return null;
		SpawnedTalentBoxList[0].Select();
	}

	protected void SpawnAssignedUnlockTalentBox(int PAbID)
	{
		Transform box = MainLevelScene.Instance.UIPool.Spawn(TalentUnlockBoxPre);
		TalentUnlockBoxUI boxSc = box.GetComponent<TalentUnlockBoxUI>();

		Transform parentTran = transform;
		// The category is the thousands digit of the ID: 21234 % 10000 = 1234, and 1234 / 1000 =
		// 1, so the box lands in HeatDissArea and row 1. Digits 6–9 match no case, so such a box
		// stays under this panel and joins no row, which leaves it out of navigation.
		switch(PAbID % 10000 / 1000)
		{
			case 0:
				{
					parentTran = GeneralArea;

					m_DeatiledBoxList[0].Add(boxSc);
					break;
				}

			case 1:
				{
					parentTran = HeatDissArea;

					m_DeatiledBoxList[1].Add(boxSc);
					break;
				}

			case 2:
				{
					parentTran = HeatPowerArea;

					m_DeatiledBoxList[2].Add(boxSc);
					break;
				}

			case 3:
				{
					parentTran = ElecArea;

					m_DeatiledBoxList[3].Add(boxSc);
					break;
				}

			case 4:
				{
					parentTran = AutomataArea;

					m_DeatiledBoxList[4].Add(boxSc);
					break;
				}

			case 5:
				{
					parentTran = FortressArea;

					m_DeatiledBoxList[5].Add(boxSc);
					break;
				}
		}
		// Falls back to the panel itself when the chosen area is not assigned.
		if (parentTran != null)
		{
			box.SetParent(parentTran);
		}
		else
		{
			box.SetParent(transform);
		}

		// SetParent keeps the world position by default, so local position and scale are reset to
		// put the box at its new parent's origin.
		box.localPosition = Vector3.zero;
		box.localScale = Vector3.one;

		boxSc.InitOutsideData(MainLevelScene.PlayerSc);
		// The ID and box type must be set before InitPAbBoxData; the lock state is applied last,
		// from the current unlocked list.
		boxSc.RelativePAbID = PAbID;
		boxSc.PAbBoxType = BasicTalentPAbBoxUI.TypeOfPAbBox.UnlockBox;
		boxSc.InitPAbBoxData();
		if(TalentData.Ins.CurAllUnlockedTalentIDList.Contains(PAbID))
		{
			boxSc.SetLockState(BasicTalentPAbBoxUI.StateOfUnlock.Unlocked);
		}
		else
		{
			boxSc.SetLockState(BasicTalentPAbBoxUI.StateOfUnlock.Locked);
		}

		SpawnedTalentBoxList.Add(boxSc);
	}
	protected void ClearTalentUnlockPanel()
	{
		for (int i = 0; i < SpawnedTalentBoxList.Count; i++)
		{
			MainLevelScene.Instance.UIPool.Despawn(SpawnedTalentBoxList[i].transform);
			// Moved under DespawnedBoxArea so despawned boxes leave the category areas.
			SpawnedTalentBoxList[i].transform.SetParent(DespawnedBoxArea);
		}
		SpawnedTalentBoxList.Clear();

		for (int i = 0; i < m_DeatiledBoxList.Length; i++)
		{
			m_DeatiledBoxList[i].Clear();
		}
	}


	#region 解锁天赋.
	public void UnlockATalent(int id)
	{
		// Duplicates are ignored, so the loot update and the save run only for a newly unlocked
		// ID.
		if (TalentData.Ins.CurAllUnlockedTalentIDList.Contains(id))
		{
			return;
		}
		TalentData.Ins.CurAllUnlockedTalentIDList.Add(id);


		//对新解锁的被动做一些对应更新
		int PAbTypeIndex_d4 = id / 10000;
		switch (PAbTypeIndex_d4)
		{
			case 2://adv
				{
					LootManager.LootMngIns.OnUnlockAdvPAb(id);
					break;
				}
		}


		MMArchiveManager.ArchiveMngIns.SaveArchive();
	}

	public void JustTest_LockTheTalents()
	{
		// Relocks the shown boxes and empties the list, but unlike Btn_LockAll it neither calls
		// UpdateTalentUnlockSitu nor saves.
		for (int i = 0; i < SpawnedTalentBoxList.Count; i++)
		{
			SpawnedTalentBoxList[i].SetLockState(BasicTalentPAbBoxUI.StateOfUnlock.Locked);
		}

		TalentData.Ins.CurAllUnlockedTalentIDList.Clear();
	}
	#endregion



	#region 对外事件
	void IUIModuleSwitcher.OnEnterThisModule()
	{
		var equipmentType = InputManager.Ins.InputEquipmentType;
		if (equipmentType == InputManager.TypeOfInputEquipment.Controller)
		{
			// With controller input and at least one box, restores the previous selection or falls
			// back to the first box.
			if(SpawnedTalentBoxList.Count != 0)
			{
				ToggleControllerTips(true);
				ToggleKNMTipsList(false);

				if (m_CurSelectBox != null)
				{
					m_CurSelectBox.Select();
				}
				else
				{
					SpawnedTalentBoxList[0].Select();
				}
			}
		}

		// OnLeaveThisModule removes this handler, so entering and leaving must stay paired or
		// InputCheck would be subscribed more than once.
		UIManager.UIMInstance.ModuleAction += InputCheck;
	}
	void IUIModuleSwitcher.OnLeaveThisModule()
	{
		UIManager.UIMInstance.ModuleAction -= InputCheck;

		TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
	}
	string IUIModuleSwitcher.GetName()
	{
		return gameObject.name;
	}

	protected void InputCheck()
	{
		//1
		if (!DialogManager.IsInDialog)
		{
			// Closing is skipped during a dialog, but the detail toggle below still runs.
			if (InputManager.GetButtonDown("Start"))
			{
				//根据依赖的场景寻址
				MachineLabUI.Instance.TalentPoolManager.CloseTalentUnlockPanel();
			}
		}

		//2
		ToggleDetailPanel();
	}
	protected void ToggleDetailPanel()
	{
		if (InputManager.GetButtonDown("DetailPanel"))
		{
			// Each press flips the info box's visibility and records it in ShowDetailPanel.
			m_ShowDetailPanel = !m_ShowDetailPanel;
			PAbInfoBox.gameObject.SetActive(m_ShowDetailPanel);
		}
	}

	void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
	{
		if (m_CurSelectBox)
		{
			// Sends pointer-exit to the hovered box so its mouse hover state does not linger once
			// the controller takes over.
			m_CurSelectBox.OnPointerExit(StandardInputModule.GetPointerEventData(-1));
		}
		StandardInputModule.ClearCurPEnterObj(-1);

		ToggleControllerTips(true);
		ToggleKNMTipsList(false);
		SpawnedTalentBoxList[0].Select();
		VirtualCursorManager.ToggleCursorVisible(false);
	}
	void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
	{
		if (m_CurSelectBox)
		{
			m_CurSelectBox.OnPointerExit(StandardInputModule.GetPointerEventData(-1));
		}
		// Clears the controller selection before the cursor is shown, so no box stays highlighted
		// for the mouse.
		StandardInputModule.ClearCurSelectObj();


		ToggleControllerTips(false);
		ToggleKNMTipsList(true);
		TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
		VirtualCursorManager.ToggleCursorVisible(true);
	}
	#endregion


	#region 对内事件
	public void OnSelectCellChange(TalentUnlockBoxUI curCell)
	{
		// Passes the box's rect and PanelScrollRect to ControllerScrollMove, then remembers the
		// box for later re-selection.
		ControllerScrollMove.OnInveItemChange(curCell.RectTran, PanelScrollRect, 60.0f, 232.0f, true);
		m_CurSelectBox = curCell;
	}
	#endregion


	#region 手柄操作按钮
	protected void ToggleControllerTips(bool toggle)
	{
		for (int i = 0; i < ControllerTipsList.Length; i++)
		{
			ControllerTipsList[i].SetActive(toggle);
		}
	}
	protected void ToggleKNMTipsList(bool toggle)
	{
		for (int i = 0; i < KNMTipsList.Length; i++)
		{
			KNMTipsList[i].SetActive(toggle);
		}
	}
	#endregion

	#region nav
	/// <summary>
	/// Scratch state for UpdateNav; one Navigation struct is reused for every box.
	/// </summary>
	private Navigation _btnNav;
	private int _insideTargetIndex;
	private int _outsideTargetIndex;
	private int _outsideRange;
	private int _insideRange;
	#endregion
}
