using Rewired.Integration.UnityUI;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BasicTalentPAbBoxUI : CustomButton, ICancelHandler
{
	[Header("天赋被动框体相关")]
	[Tooltip("被动框类型")]
	public BasicTalentPAbBoxUI.TypeOfPAbBox PAbBoxType;
	[HideInInspector]
	public BasicTalentPAbBoxUI.StateOfUnlock UnlockState;
	protected Transform LockedImg;
	[HideInInspector]
	public BasicTalentPAbBoxUI.StateOfRandomBox RandomBoxState;
	protected BasicTalentPAbBoxUI.TypeOfAction ActionType;
	[Tooltip("所关联的被动ID")]
	public int RelativePAbID;
	protected string PAbName;
	protected string PAbOriginDesc;
	protected string PAbDetailDes = "";
	protected string PAbDescHeader;
	protected string finalPAbDescStr;
	protected List<string> AllLvEffectStrList = new List<string>();
	protected string Lv1ValueOriStr;
	protected string Lv2ValueOriStr;
	protected string Lv3ValueOriStr;
	protected string Lv4ValueOriStr;
	protected string Lv5ValueOriStr;
	protected string[] Lv1ValueStrArray;
	protected string[] Lv2ValueStrArray;
	protected string[] Lv3ValueStrArray;
	protected string[] Lv4ValueStrArray;
	protected string[] Lv5ValueStrArray;
	[HideInInspector]
	public TalentPAbPoolManager TalentPoolManager;
	[Tooltip("相关被动prefab List(所携带的被动里，能影响最大负重的LTW只能最多一个)")]
	public List<GameObject> RelativePAbPreList;
	[Tooltip("会影响负重上限的LTWPAb（规定一个天赋内只存在一个）")]
	public LTWPropertyPAb LTWWhichEffectMaxCW;
	[Tooltip("会影响最大装甲值的LTWPAb")]
	public LTWPropertyPAb LTWWhichEffectMaxShield;
	[Tooltip("会影响最大结构值的LTWPAb")]
	public LTWPropertyPAb LTWWhichEffectMaxStruct;
	[Tooltip("被动的安装类型")]
	public BasicTalentPAbBoxUI.TypeOfPAbInstall PAbInstallType;
	[Tooltip("被动等级上限")]
	public int PAbMaxLevel = 2;
	public int CurPAbLevel;
	protected int m_LevelBeforeUnload;
	public int LevelBeforeUnload => m_LevelBeforeUnload;
	[Tooltip("安装所消耗的货币(初始安装时)")]
	public int InstallCostCurrency;
	[Tooltip("安装所增加的质量(初始安装)")]
	public int DeltaMassOnInstall;
	protected int DeltaMassEachLv;
	protected int CurTotalDeltaMass;
	/// <summary>
	/// Total paid for the levels reached: prices [100, 50, 80] at level 2 give 150. CurPAbLevel
	/// must not exceed m_PriceList.Count.
	/// </summary>
	public int PAbValueForRecycle
	{
		get
		{
			var value = 0;
			for(int i = 0; i < CurPAbLevel; i++)
			{
				value += m_PriceList[i];
			}
			return value;
		}
	}
	protected List<BasicPassiveAbility> m_SpawnedPAbList = new List<BasicPassiveAbility>();
	//隐藏参数
	protected Player m_Player;
	protected float HoldTimeForInstall = 0.5f;
	protected float HoldTimeForUninstall = 0.5f;
	protected float HoldTimeForAdvTalentUninstall = 0.5f;
	protected float CurHoldTimeForUninstall = 0.5f;
	protected float m_ExpectWeight;//计算并预判当前载重
	protected float m_ExpectPayload;
	//负重相关
	protected PropertyBuff TheBuffEffectMaxCW;
	protected float CWBuffValue_BeforeActingPAb;
	protected float CWBuffValue_ToBeChanged;
	protected bool WillOWAfterChangeCW;
	protected bool CanVoidOWByUnloadShield;
	[HideInInspector]
	public int ShieldWillUnloadWhenChangeCW;
	//护盾相关
	protected PropertyBuff TheBuffEffectMaxShield;
	protected bool IfEffectMaxShield;
	//结构值相关
	protected bool IfEffectMaxStruct;
	protected int PlayerShieldVBeforeChangeMaxShield;
	protected int PlayerStructVBeforeChangeMaxStruct;
	[HideInInspector]
	public bool HasBeenInstalled;
	[Tooltip("升级点图片组")]
	public TalentLvPointGroup LvPointBox;
	protected List<int> m_PriceList = new List<int>();
	[Tooltip("用于直接显示安装/升级相关开销的文本框")]
	public Text CurrencyText;
	[SerializeField, Tooltip("")]
	protected Image m_InstallProcessBar;
	[Tooltip("")]
	public Image BaseImg;
	protected float HoldActionPassedTime;
	protected bool m_ClickFromHere;
	protected int m_CurValue;
	protected SoundEffectObj m_SpawnedProcessSE;
	protected Coroutine m_DelyCoro;
	protected Coroutine m_CancleUpCheck;

	/// <summary>
	/// Pooled boxes are reused, so a random box is reset to NotSpawned and its highlight states
	/// cleared.
	/// </summary>
	public void OnDespawned()
	{
		ToggleInteractPermit(false);
		if (PAbBoxType == TypeOfPAbBox.RandomPoolBox)
		{
			RandomBoxState = StateOfRandomBox.NotSpawned;
			ChangeButtonState(TARGET_STATE.ON_ENTER, false);
			ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
		}
	}

	/// <summary>
	/// Coroutine handles are cleared because a stale handle would keep ConfirmButtonDown and
	/// OnCancel from starting new ones after re-enable.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		m_ClickFromHere = false;
		StopDelyCoro();
		if (m_CancleUpCheck != null)
		{
			StopCoroutine(m_CancleUpCheck);
			m_CancleUpCheck = null;
		}
	}

	public void ToggleInteractPermit(bool toggle)
	{
		interactable = toggle;
		if (!toggle)
		{
			ChangeButtonState(TARGET_STATE.ON_ENTER, false);
		}
	}

	protected void ChangeCurrecnyText(int cost)
	{
		if (CurrencyText)
		{
			var text = cost.ToString();
			// Amounts above the held SecDataNum show in red and the box dims to alpha 0.4.
			text = cost > CurrencyMng.CurrencyMngIns.SecDataNum ? ColorDef.GetColoredString(text, Color.red) : text;
			CurrencyText.text = text;
		}
		if (BaseImg)
		{
			if (cost > CurrencyMng.CurrencyMngIns.SecDataNum)
			{
				BaseImg.color = new Color(BaseImg.color.r, BaseImg.color.g, BaseImg.color.b, 0.4f);
				if(CanBePEnterState)
				{
					ImageOnPEnter.color = new Color(ImageOnPEnter.color.r, ImageOnPEnter.color.g, ImageOnPEnter.color.b, 0.4f);
				}
				if(CanBeChosenState)
				{
					ImageOnChosen.color = new Color(ImageOnChosen.color.r, ImageOnChosen.color.g, ImageOnChosen.color.b, 0.4f);
				}
				if (LvPointBox)
				{
					LvPointBox.UpdateLvPointAlpha(0.4f);
				}
			}
			else
			{
				BaseImg.color = new Color(BaseImg.color.r, BaseImg.color.g, BaseImg.color.b, 1f);
				if(CanBePEnterState)
				{
					ImageOnPEnter.color = new Color(ImageOnPEnter.color.r, ImageOnPEnter.color.g, ImageOnPEnter.color.b, 1f);
				}
				if(CanBeChosenState)
				{
					ImageOnChosen.color = new Color(ImageOnChosen.color.r, ImageOnChosen.color.g, ImageOnChosen.color.b, 1f);
				}
				if (LvPointBox)
				{
					LvPointBox.UpdateLvPointAlpha(1f);
				}
			}
		}
	}

	public void RecheckCurrency()
	{
		// For an installed level-up box, index CurPAbLevel - 1 is the price paid for the current
		// level; otherwise the install cost is shown.
		if(PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && CurPAbLevel != 0)
		{
			ChangeCurrecnyText(m_PriceList[CurPAbLevel - 1]);
		}
		else
		{
			ChangeCurrecnyText(InstallCostCurrency);
		}
	}

	public virtual void OnSpawned(SpawnPool pool)
	{
		if(PAbBoxType == TypeOfPAbBox.RandomPoolBox)
			RandomBoxState = StateOfRandomBox.HasSpawned;
	}

	public virtual void InitOutsideData(Player player)
	{
		m_Player = player;
	}

	protected void GetPAbDescInfo(TalentTextData.TalentTextContainer data)
	{
		AllLvEffectStrList.Clear();

		// When data is null the level strings keep their previous values.
		if(data != null)
		{
			PAbName = data.Name;
			PAbOriginDesc = data.Description;
			Lv1ValueOriStr = data.Lv1Value;
			Lv2ValueOriStr = data.Lv2Value;
			Lv3ValueOriStr = data.Lv3Value;
			Lv4ValueOriStr = data.Lv4Value;
			Lv5ValueOriStr = data.Lv5Value;
		}
		else
		{
			PAbName = "";
			PAbOriginDesc = "";
		}

		PAbDescHeader = PAbOriginDesc;

		PAbDetailDes = "";
		// Only non-empty level strings are kept, so AllLvEffectStrList may hold fewer than five.
		if(Lv1ValueOriStr != "")
		{
			AllLvEffectStrList.Add(Lv1ValueOriStr);
			PAbDetailDes += Lv1ValueOriStr;
		}

		if(Lv2ValueOriStr != "")
		{
			AllLvEffectStrList.Add(Lv2ValueOriStr);
			PAbDetailDes += ("\n" + Lv2ValueOriStr);
		}
		
		if(Lv3ValueOriStr != "")
		{
			AllLvEffectStrList.Add(Lv3ValueOriStr);
			PAbDetailDes += ("\n" + Lv3ValueOriStr);
		}
		if(Lv4ValueOriStr != "")
		{
			AllLvEffectStrList.Add(Lv4ValueOriStr);
			PAbDetailDes += ("\n" + Lv4ValueOriStr);
		}
		if(Lv5ValueOriStr != "")
		{
			AllLvEffectStrList.Add(Lv5ValueOriStr);
			PAbDetailDes += ("\n" + Lv5ValueOriStr);
		}
	}

	protected void FormDescStrByLv()
	{
	}

	/// <summary>
	/// 该方法为Lv1所对应效果值的数值字符串进行替换处理
	/// </summary>
	/// <returns></returns>
	protected string[] GetLvValueStrFromOriStr(string oriStr)
	{
		Lv1ValueStrArray = oriStr.Split('_');

		return Lv1ValueStrArray;
	}

	/// <summary>
	/// 该方法用于更新UI提示框
	/// </summary>
	public void UpdateDescript(int targetLv)
	{
		// Rebuilds the level list as "Lv1 : ..." lines, colouring the line for targetLv; targetLv
		// 0 colours none. With three entries, targetLv 2 colours the second line.
		PAbOriginDesc = PAbDescHeader + "\n";
		PAbDetailDes = "";
		targetLv = targetLv > AllLvEffectStrList.Count ? AllLvEffectStrList.Count - 1 : targetLv;
		for(int i = 0 ; i < AllLvEffectStrList.Count ; i++)
		{
			var outputStr = "Lv" + (i+1) + " : " + AllLvEffectStrList[i] + "\n";
			outputStr = targetLv == i + 1 ? ColorDef.GetColoredString(outputStr, ColorDef.PAbDesCurLvColor) : outputStr;
			PAbOriginDesc += outputStr;
			PAbDetailDes += outputStr;
		}

		FillStringIntoPAbInfoBox();
	}

	/// <summary>
	/// Text comes first, then table prices and mass, then the prefab's level count. LvPointBox is
	/// set up only once the max level is known.
	/// </summary>
	public virtual void InitPAbBoxData()
	{
		TalentPoolManager = MachineLabUI.Instance.TalentPoolManager;

		switch (PAbBoxType)
		{
			case TypeOfPAbBox.FixPoolBox:
				UnlockState = StateOfUnlock.Unlocked;
				break;
			case TypeOfPAbBox.RandomPoolBox:
				UnlockState = StateOfUnlock.Unlocked;
				break;
			case TypeOfPAbBox.ChipPoolBox:
				UnlockState = StateOfUnlock.Unlocked;
				DeltaMassOnInstall = 0;
				break;
			default:
				break;
		}

		UpdateUIText();

		GetTalentPointData();

		if (RelativePAbPreList.Count != 0)
		{
			// The first prefab's LvEffectList.Count overrides the table's max level; a prefab with
			// no levels makes the box a one-time install.
			PAbMaxLevel = RelativePAbPreList[0].GetComponent<BasicPassiveAbility>().LvEffectList.Count;
			if(PAbMaxLevel == 0 )
				PAbInstallType = TypeOfPAbInstall.ByOnce;
		}

		if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && LvPointBox)
		{
			LvPointBox.InitLvPointGroup(this);
		}

		UpdateCurUninstallHoldTime();

		ToggleInteractPermit(true);
	}

	//在初始化被动框时/切换被动框所属的物件对象时触发
	public void UpdateUIText()
	{
		var data = TalentPoolManager.GetTalentDesByID(RelativePAbID);
		if (data != null)
		{
			GetPAbDescInfo(data);
			UpdateDescript(CurPAbLevel);
		}
		else
		{
			PAbName = "";
			PAbOriginDesc = "";
		}
		RecheckCurrency();
	}

	/// <summary>
	/// Reads the talent's table row: column 4 is max level (level-up boxes only), 5 install mass, 6
	/// per-level mass, 8 install cost, 9 to 12 further level prices. Columns 5 and 8 must parse as
	/// integers; 6 and 9 to 12 may be empty.
	/// </summary>
	protected void GetTalentPointData()
	{
		if(PAbBoxType != TypeOfPAbBox.ChipPoolBox)
		{
			var m_DataStr = TalentData.GetTalentPointDataByID(RelativePAbID);
			if(m_DataStr != null)
			{
				if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate)
				{
					PAbMaxLevel = int.Parse(m_DataStr[4]);
				}

				DeltaMassOnInstall = int.Parse(m_DataStr[5]);//增重值
				DeltaMassEachLv = m_DataStr[6] == "" ? 0 : int.Parse(m_DataStr[6]);//每升一级的增重值

				InstallCostCurrency = int.Parse(m_DataStr[8]);
				// m_PriceList[k] is the price of going from level k to k + 1, so entry 0 is the
				// install cost. Entries are appended; the list is not cleared here.
				m_PriceList.Add(InstallCostCurrency);

				int cost;
				if (m_DataStr[9] != "")
				{
					cost = int.Parse(m_DataStr[9]);
					m_PriceList.Add(cost);
				}
				if (m_DataStr[10] != "")
				{
					cost = int.Parse(m_DataStr[10]);
					m_PriceList.Add(cost);
				}
				if (m_DataStr[11] != "")
				{
					cost = int.Parse(m_DataStr[11]);
					m_PriceList.Add(cost);
				}
				if (m_DataStr[12] != "")
				{
					cost = int.Parse(m_DataStr[12]);
					m_PriceList.Add(cost);
				}
			}
		}
		else
		{
			DeltaMassOnInstall =  0;
			DeltaMassEachLv = 0;
			InstallCostCurrency = 0;
		}
		ChangeCurrecnyText(InstallCostCurrency);
	}

	//计算预期载重
	protected void CalculateExpectCarryWeight()
	{
		int i = 0;
		for (int j = 0; LTWWhichEffectMaxCW && j < LTWWhichEffectMaxCW.RelativeBuffPreList.Count; j++)
		{
			TheBuffEffectMaxCW = (BuffPrefabBase.GetBuffPre(LTWWhichEffectMaxCW.RelativeBuffPreList[j].AssetGUID).Asset as GameObject).GetComponent<PropertyBuff>();
			if (TheBuffEffectMaxCW.PropertyType == PropertyBuff.TypeOfProperty.MaxCarryWeight)
			{
				i = j;
				break;
			}
		}

		var targetLv = 0f;
		// At max level there is no next step, so the preview uses the current maximum carry
		// weight.
		if (TheBuffEffectMaxCW && CurPAbLevel != PAbMaxLevel)
		{
			//如果effectList 大于 0
			if (LTWWhichEffectMaxCW.LvEffectList.Count > 0)
			{
				// LvEffectList[CurPAbLevel] holds the next level's values; targetLv holds the
				// current level's, or 0 when not installed.
				CWBuffValue_ToBeChanged = LTWWhichEffectMaxCW.LvEffectList[CurPAbLevel].LTWBuffValueThisLv[i];

				targetLv = (CurPAbLevel == 0) ? 0 : LTWWhichEffectMaxCW.LvEffectList[CurPAbLevel-1].LTWBuffValueThisLv[i];
			}
			else
			{
				CWBuffValue_ToBeChanged = LTWWhichEffectMaxCW.EffectValueList[i];
			}
			m_ExpectPayload = MainLevelScene.PlayerSc.CalculateExpectPayload(TheBuffEffectMaxCW, CWBuffValue_ToBeChanged, targetLv);
		}
		else
		{
			m_ExpectPayload = MainLevelScene.PlayerSc.CurMaxCarryWeight;
		}
	}

	protected void CheckIfEffectMaxShieldV()
	{
		IfEffectMaxShield = false;
		if (LTWWhichEffectMaxShield)
		{
			for (int i = 0; i < LTWWhichEffectMaxShield.RelativeBuffPreList.Count; i++)
			{
				TheBuffEffectMaxShield = (BuffPrefabBase.GetBuffPre(LTWWhichEffectMaxShield.RelativeBuffPreList[i].AssetGUID).Asset as GameObject).GetComponent<PropertyBuff>();
				if (TheBuffEffectMaxShield.PropertyType == PropertyBuff.TypeOfProperty.MaxShieldV)
				{
					IfEffectMaxShield = true;
					break;
				}
			}
		}
	}

	public virtual bool DetailPanelPer() => TalentPoolManager.ShowPAbDetailPanel;

	public virtual void UpdatePAbInfoBoxByCurSituation()
	{
		FillStringIntoPAbInfoBox();
		if(PAbBoxType != TypeOfPAbBox.ChipPoolBox)
		{
			// The preview adds install mass before installing and per-level mass afterwards;
			// one-time boxes always show the install cost.
			m_ExpectWeight = m_Player.TotalMass;
			switch (PAbInstallType)
			{
				case TypeOfPAbInstall.ByOnce:
					TalentPoolManager.PAbInfoBox.UpdateCostCurrencyInfo(InstallCostCurrency, false);
					if (!HasBeenInstalled)
					{
						m_ExpectWeight += DeltaMassOnInstall;
					}
					break;
				case TypeOfPAbInstall.ByLevelUpdate:
					if (!HasBeenInstalled)
					{
						m_ExpectWeight += DeltaMassOnInstall;
						TalentPoolManager.PAbInfoBox.UpdateDeltaMassInfo(DeltaMassOnInstall);
						TalentPoolManager.PAbInfoBox.UpdateCostCurrencyInfo(InstallCostCurrency, false);
					}
					else
					{
						m_ExpectWeight += DeltaMassEachLv;
						TalentPoolManager.PAbInfoBox.UpdateDeltaMassInfo(DeltaMassEachLv);
						int cost = 0;
						if(CurPAbLevel != 0)
						{
							// Same next-price rule as CheckIfEnoughCurrency.
							cost = m_PriceList[CurPAbLevel == m_PriceList.Count ? CurPAbLevel - 1 : CurPAbLevel];
						}
						TalentPoolManager.PAbInfoBox.UpdateCostCurrencyInfo(cost, false);
					}
					break;
				default: break;
			}
			CalculateExpectCarryWeight();
			MachineLabUI.PayloadChange(m_ExpectWeight, m_ExpectPayload);

			CheckIfEffectMaxShieldV();

			if (LTWWhichEffectMaxStruct)
			{
				IfEffectMaxStruct = true;
			}
		}
		else
		{
			TalentPoolManager.PAbInfoBox.HideMassAndCurrencyInfo();
		}
		TalentPoolManager.CheckAndTryToShowPAbDeatilPanel(DetailPanelPer());
	}

	protected override void Start()
	{
		base.Start();
		OnPointerEnterEvent_Confirm += PointerFunc_PEnter;
		OnPointerExitEvent_Confirm += PointerFunc_PExit;
		OnPointerDownEvent_Confirm += PointerFunc_ConfirmButtonClick;
        // Pointer down and click both arm the press; submit events reuse the same handlers for
        // gamepad input.
        OnPointerClickEvent_Confirm += PointerFunc_ConfirmButtonClick;
		OnPointerHoldEvent_Confirm += PointerFunc_ConfirmButtonDown;
		OnPointerUpEvent_Confirm += PointerFunc_ConfirmButtonUp;

		OnPointerHoldEvent_Cancel += PointerFunc_CancelButtonDown;
		OnPointerUpEvent_Cancel += PointerFunc_CancelButtonUp;


		OnSubmitDownEvent += PointerFunc_ConfirmButtonClick;
		OnSubmitHoldEvent += PointerFunc_ConfirmButtonDown;
		OnSubmitUpEvent += PointerFunc_ConfirmButtonUp;

		m_InstallProcessBar?.gameObject.SetActive(false);
	}

    public virtual void PointerFunc_ConfirmButtonClick()
    {
		// Input device switching stays off during a press and is turned back on by ConfirmButtonUp
		// or PExit.
		InputManager.AbleToChangeInputGearType = false;
		m_ClickFromHere = true;
		
        if(m_InstallProcessBar != null)
		{
			m_InstallProcessBar.color = ColorDef.ColorIns.PAbInstallProcessColor;
		}
    }

	public virtual void PointerFunc_PEnter()
    {
		TalentPoolManager.ReceiveCurPEnterBox(this);
		TogglePAbInfoBox(true);
		UpdatePAbInfoBoxByCurSituation();
		SetInfoBoxBesideThisBox();
		MachineLabUI.Instance.TalentPoolManager.CheckAndTryToShowPAbDeatilPanel(DetailPanelPer());
		AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
	}

	public virtual void PointerFunc_PExit()
	{
		TalentPoolManager.CleanCurPEnterBox(this);
		TogglePAbInfoBox(false);

		MachineLabUI.ClosePayloadChanger();

		m_ClickFromHere = false;
		m_InstallProcessBar?.gameObject.SetActive(false);

		InputManager.AbleToChangeInputGearType = true;
	}

	public virtual void PointerFunc_ConfirmButtonDown()
    {
		// Holding counts only if the press began on this box, no post-install cooldown runs, and
		// the action is possible and affordable.
		if (!m_ClickFromHere)
			return;

		if(m_DelyCoro != null)
			return;

		if (UnlockState != StateOfUnlock.Unlocked)
			return;

		// Stops accumulating once full, until ConfirmButtonUp resets the time.
		if(HoldActionPassedTime >= HoldTimeForInstall)
			return;

		if (CheckIfReachedMaxLevel())
			return;

		if (!CheckIfEnoughCurrency(true))
			return;

		if(!m_SpawnedProcessSE)
			m_SpawnedProcessSE = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.UIProcessBar);

		// Unscaled time, so the hold still progresses when Time.timeScale is 0.
		HoldActionPassedTime += Time.unscaledDeltaTime;

		// Fraction of the hold done: 0.25 s of 0.5 s gives 0.5.
		float processV = HoldActionPassedTime / HoldTimeForInstall;

		TalentPoolManager.PAbInfoBox.KeepInstallBarGrow(processV);
		KeepProcessBarGrow(processV);
		TalentPoolManager.PlayHoldTalentSFX(1);

		if (HoldActionPassedTime >= HoldTimeForInstall)
		{
			if (m_SpawnedProcessSE )
			{
				m_SpawnedProcessSE.StopAndDespawnSFX();
				m_SpawnedProcessSE = null;
			}
			HoldActionPassedTime = HoldTimeForInstall;
			ReadyToInstallOrLvUp();
			// Started after ReadyToInstallOrLvUp because that call ends in
			// PointerFunc_ConfirmButtonUp, which stops this coroutine. The 0.25 s cooldown then
			// blocks a second install while the button is still held, since the hold time was
			// reset to 0.
			m_DelyCoro = StartCoroutine(DelyBtnDown());

			TalentPoolManager.StopHoldTalentSFX();
			return;
		}
	}

	public void KeepProcessBarGrow(float processV)
	{
		if (m_InstallProcessBar == null)
		{
			return;
		}
		m_InstallProcessBar.gameObject.SetActive(true);
		m_InstallProcessBar.fillAmount = processV;
		if (m_InstallProcessBar.fillAmount > 1)
		{
			m_InstallProcessBar.fillAmount = 1;
		}
	}

	protected IEnumerator DelyBtnDown()
	{
		yield return new WaitForSeconds(0.25f);
		m_DelyCoro = null;
	}

	protected void StopDelyCoro()
	{
		if(m_DelyCoro != null)
		{
			StopCoroutine(m_DelyCoro);
			m_DelyCoro = null;
		}
	}

	public void OnCancel(BaseEventData eventData)
    {
		// Skipped while a tip is showing or a poll is already running.
		if (m_CancleUpCheck == null && !UIManager.UIMInstance.IsTipsShowing)
		{
			m_CancleUpCheck = StartCoroutine(CancelUpCheck());
		}
	}

	/// <summary>
	/// OnCancel fires once per press, so this polls every frame, feeding the hold handler until
	/// Cancel is released, then finishes like a pointer release.
	/// </summary>
	protected IEnumerator CancelUpCheck()
    {
        while (true)
        {
			yield return null;
            if(InputManager.GetButtonUp("Cancel"))
            {
				break;
            }
            else
            {
				PointerFunc_CancelButtonDown();
            }
		}
		m_CancleUpCheck = null;
		PointerFunc_CancelButtonUp();
	}

	public virtual void PointerFunc_ConfirmButtonUp()
	{
		InputManager.AbleToChangeInputGearType = true;

		HoldActionPassedTime = 0f;
		TalentPoolManager.PAbInfoBox.StopInstallProcess();
		m_InstallProcessBar?.gameObject.SetActive(false);
		TalentPoolManager.StopHoldTalentSFX();
		StopDelyCoro();
		if (m_SpawnedProcessSE)
		{
			m_SpawnedProcessSE.StopAndDespawnSFX();
			m_SpawnedProcessSE = null;
		}
	}

	public void PointerFunc_CancelButtonDown()
	{
		if (UnlockState != StateOfUnlock.Unlocked)
			return;

		if (HoldActionPassedTime >= CurHoldTimeForUninstall)
			return;

		if (!HasBeenInstalled)
			return;

		HoldActionPassedTime += Time.unscaledDeltaTime;
		TalentPoolManager.PlayHoldTalentSFX(2);
		if (!m_SpawnedProcessSE)
			m_SpawnedProcessSE = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.UIProcessBar);
		if (HoldActionPassedTime >= CurHoldTimeForUninstall)
		{
			if (m_SpawnedProcessSE)
			{
				m_SpawnedProcessSE.StopAndDespawnSFX();
				m_SpawnedProcessSE = null;
			}
			HoldActionPassedTime = CurHoldTimeForUninstall;
			// ReadyToUninstallOrLvDown ends in PointerFunc_CancelButtonUp, which resets the hold
			// time to 0. The bar below therefore restarts, and keeping the button held repeats the
			// step every CurHoldTimeForUninstall.
			ReadyToUninstallOrLvDown();
			TalentPoolManager.StopHoldTalentSFX();
		}

		float processV = HoldActionPassedTime / CurHoldTimeForUninstall;

		TalentPoolManager.PAbInfoBox.KeepUninstallBarGrow(processV);

		if (m_InstallProcessBar != null)
		{
			if (!m_InstallProcessBar.gameObject.activeInHierarchy)
			{
				m_InstallProcessBar.gameObject.SetActive(true);
			}
			m_InstallProcessBar.color = ColorDef.ColorIns.PAbUninstallProcessColor;
			KeepProcessBarGrow(processV);
		}
	}

	public void PointerFunc_CancelButtonUp()
	{
		HoldActionPassedTime = 0f;
		TalentPoolManager.PAbInfoBox.StopUninstallProcess();
		m_InstallProcessBar?.gameObject.SetActive(false);
		TalentPoolManager.StopHoldTalentSFX();
		if (m_SpawnedProcessSE)
		{
			m_SpawnedProcessSE.StopAndDespawnSFX();
			m_SpawnedProcessSE = null;
		}
	}

	/// <summary>
	/// With keyboard and mouse, selection is skipped so hover alone drives the highlight.
	/// </summary>
	public override void Select()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			return;
		}

        base.Select();
		AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
	}

	public override void OnSelect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			return;
		}

        base.OnSelect(eventData);
	}

	public override void OnDeselect(BaseEventData eventData)
    {
		
		if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			return;
		}

		base.OnDeselect(eventData);
		
		// With a gamepad, losing selection closes the box like a pointer exit.
		PointerFunc_PExit();
	}

	protected void ReadyToInstallOrLvUp()
	{
		//判断是不是属于安装状态
		if (HasBeenInstalled == false)
		{
			//检查是否有足够的货币
			if (CheckIfEnoughCurrency(true))
			{
				//为随机被动框准备的安装流程,检查是否有足够的框体栏位
				if (PAbBoxType != TypeOfPAbBox.RandomPoolBox || CheckEnoughSpace())
				{
					CheckBeforeActingPAbBox(TypeOfAction.Install);
					if(WillOWAfterChangeCW)
					{
						TogglePAbInfoBox(false);
						if (CanVoidOWByUnloadShield)
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.Install, ConfirmActionTalentBox.TypeOfContent.NeedToUnloadShield);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
						else
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.Install, ConfirmActionTalentBox.TypeOfContent.NeedToChangeE);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
					}
					else
					{
						InstallMyPAbToPlayer();
					}
				}
			}
		}
		else
		{
			//为可升级被动量身打造的足够容量的if判断语句条件
			if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && CurPAbLevel < PAbMaxLevel)
			{
				//检查是否有足够的货币
				if (CheckIfEnoughCurrency(true))
				{
					CheckBeforeActingPAbBox(TypeOfAction.LevelUp);
					if (!WillOWAfterChangeCW)
					{
						UpdateMyPAbToLvEffect(CurPAbLevel + 1);
					}
					else
					{
						TogglePAbInfoBox(false);
						if (CanVoidOWByUnloadShield)
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.LevelUp, ConfirmActionTalentBox.TypeOfContent.NeedToUnloadShield);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
						else
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.LevelUp, ConfirmActionTalentBox.TypeOfContent.NeedToChangeE);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
					}
				}
				else
				{
					PointerFunc_PExit();
				}
			}
		}
	
		// Ends the press so the hold time and progress bar reset even when nothing was done.
		UpdateCurUninstallHoldTime();
		PointerFunc_ConfirmButtonUp();
	}

	protected void ReadyToUninstallOrLvDown()
	{
		//判断是不是属于已安装状态
		if (HasBeenInstalled == true)
		{
			switch (PAbInstallType)
			{
				case TypeOfPAbInstall.ByOnce:
					CheckBeforeActingPAbBox(TypeOfAction.Uninstall);
					if (WillOWAfterChangeCW)
					{
						if (CanVoidOWByUnloadShield)
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.Uninstall, ConfirmActionTalentBox.TypeOfContent.NeedToUnloadShield);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
						else
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, TypeOfAction.Uninstall, ConfirmActionTalentBox.TypeOfContent.NeedToChangeE);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
					}
					else
					{
						UninstallMyPAbFromPlayer();
					}
					break;
				case TypeOfPAbInstall.ByLevelUpdate:
					// The action is a level down above level 1 and a full uninstall at level 1.
					TypeOfAction targetLv;
					if(CurPAbLevel > 1)
					{
						CheckBeforeActingPAbBox(TypeOfAction.LevelDown);
						targetLv = TypeOfAction.LevelDown;
					}
					else
					{
						CheckBeforeActingPAbBox(TypeOfAction.Uninstall);
						targetLv = TypeOfAction.Uninstall;
					}

					if (WillOWAfterChangeCW)
					{
						if (CanVoidOWByUnloadShield)
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, targetLv, ConfirmActionTalentBox.TypeOfContent.NeedToUnloadShield);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
						else
						{
							TalentPoolManager.ConfirmRemoveBox.InitComfirmBox(this, targetLv, ConfirmActionTalentBox.TypeOfContent.NeedToChangeE);
							UIManager.UIMInstance.ToggleComplexTipBoxUI(TalentPoolManager.ConfirmRemoveBox, true);
						}
					}
					else if (CurPAbLevel > 1)
					{
						UpdateMyPAbToLvEffect(CurPAbLevel - 1);
					}
					else
					{
						UninstallMyPAbFromPlayer();
					}
					break;
				default: break;
			}
			UpdatePAbInfoBoxByCurSituation();
		}
		UpdateCurUninstallHoldTime();
		PointerFunc_CancelButtonUp();
	}

	protected bool CheckIfReachedMaxLevel()
	{
		var flag = false;
		switch (PAbInstallType)
		{
			case TypeOfPAbInstall.ByOnce:
				if (HasBeenInstalled)
				{
					flag = true;
				}
				break;
			case TypeOfPAbInstall.ByLevelUpdate:
				if (CurPAbLevel >= PAbMaxLevel)
				{
					flag = true;
				}
				break;
			default: break;
		}

		return flag;
	}

	protected void UpdateCurUninstallHoldTime()
	{
		// Random boxes use HoldTimeForAdvTalentUninstall only for the step that removes them
		// completely: a one-time install or level 1.
		CurHoldTimeForUninstall = HoldTimeForUninstall;
		//只有随机天赋框需要长按来卸载
		if (PAbBoxType == TypeOfPAbBox.RandomPoolBox)
		{
			switch (PAbInstallType)
			{
				case TypeOfPAbInstall.ByOnce:
					CurHoldTimeForUninstall = HoldTimeForAdvTalentUninstall;
					break;
				case TypeOfPAbInstall.ByLevelUpdate:
					if (CurPAbLevel == 1)
					{
						CurHoldTimeForUninstall = HoldTimeForAdvTalentUninstall;
					}
					break;
				default: break;
			}
		}
	}

	public bool CheckIfPassClickCondition()
	{
		bool flag1 = CheckIfEnoughCurrency(false);
		bool flag2 = UnlockState == StateOfUnlock.Unlocked;
		var flag = flag1 && flag2;
		return flag;
	}

	protected bool CheckEnoughSpace()
	{
		// Only RandomTalentLimitNum random talents may be selected at once.
		if (MachineLabUI.Instance.TalentPoolManager.CurSelectedRandomPAbNum < MachineLabUI.Instance.TalentPoolManager.RandomTalentLimitNum)
		{
			return true;
		}

		UIManager.UIMInstance.ShowCustomTip(UITextManager.NeedMoreRoom);
		PointerFunc_PExit();
		return false;
	}

	protected bool CheckIfEnoughCurrency(bool displayTip)
	{
		// The install cost applies when not installed or for one-time boxes; an installed level-up
		// box needs the next level's price.
		var i = InstallCostCurrency;
		if(PAbInstallType== TypeOfPAbInstall.ByLevelUpdate)
		{
			if(CurPAbLevel > 0)
			{
				// At max level there is no next price, so the last one is used: three prices at
				// level 3 use index 2.
				var index = CurPAbLevel >= m_PriceList.Count ? CurPAbLevel - 1 : CurPAbLevel;
				i = m_PriceList[index];
			}
		}

		var flag = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.SecrectData, i);
		// The tip is shown only when none is already up; the box then closes as on pointer exit.
		if(displayTip && flag==false && !UIManager.UIMInstance.IsTipsShowing)
		{
			UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
			PointerFunc_PExit();
        }
		return flag;
	}

	/// <summary>
	/// Order: snapshot shield and structure, set level 1 before spawning so passives start at Lv1,
	/// charge mass and currency, register, then restore shield and structure.
	/// </summary>
	public virtual void InstallMyPAbToPlayer()
	{
		BeforePAbInstallSituChange();

		ChangeButtonState(TARGET_STATE.ON_CHOOSEN, true);

		m_LevelBeforeUnload = 1;
		CurPAbLevel = 1;
		if(PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && LvPointBox)
		{
			LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
		}

		//安装所携带的全部被动
		
		m_SpawnedPAbList.Clear();
		if (RelativePAbPreList.Count > 0)
		{
			for (int i = 0; i < RelativePAbPreList.Count; i++)
			{
				BasicPassiveAbility SpawnedPAb = ActiveRelativePAb(RelativePAbPreList[i].GetComponent<BasicPassiveAbility>());
				m_SpawnedPAbList.Add(SpawnedPAb);
				SpawnedPAb.UpdatePAbToLvEffect(CurPAbLevel);
				UpdateDescript(CurPAbLevel);
			}
		}

		//其他标记变更
		HasBeenInstalled = true;

		MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();

		// Chip boxes carry no mass or cost.
		if (PAbBoxType != TypeOfPAbBox.ChipPoolBox)
		{
			CurTotalDeltaMass = DeltaMassOnInstall;
			m_Player.AddExtraMassFromTalentPool(DeltaMassOnInstall);
			CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SecrectData, InstallCostCurrency);
			if (MachineLabUI.Instance.CurMachineLabModule == MachineLabUI.ModuleOfMachineLab.TalentPool)
			{
				// Random boxes are moved to the selected area below, so their info box is not
				// refreshed here.
				if(PAbBoxType != TypeOfPAbBox.RandomPoolBox)
				{
					UpdatePAbInfoBoxByCurSituation();
				}
			}
		}
		//CP2 把被动效果安装到玩家身上
		TalentPoolManager.ActivedPAbList.Add(this);
		TalentPoolManager.ActivedPAbIDList.Add(RelativePAbID);

		//安装后，再检查可能影响自身的事项
		if(PAbBoxType == TypeOfPAbBox.RandomPoolBox)
		{
			TalentPoolManager.MoveThePAbBoxToSelectedArea(this);
		}

		//如果这个被动能影响载重或护盾值，就要进行玩家属性变动
		AfterPABInstallSituChanged();

		TalentPoolManager.PlayAddTalentSFX();
	}

	/// <summary>
	/// Refunds InstallCostCurrency and removes DeltaMassOnInstall; m_LevelBeforeUnload keeps the
	/// level held before removal.
	/// </summary>
	public virtual void UninstallMyPAbFromPlayer()
	{
		if (LvPointBox)
		{
			LvPointBox.CloseLvPoint();
		}
		BeforePAbInstallSituChange();

		ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
		TogglePAbInfoBox(false);

		//CP1 把被动效果从玩家身上移除
		if (TalentPoolManager.ActivedPAbList.Contains(this))
		{
			TalentPoolManager.ActivedPAbList.Remove(this);
			TalentPoolManager.ActivedPAbIDList.Remove(RelativePAbID);
		}

		//取消装配的时候，把自己移动到上卸下的那里去
		switch (PAbBoxType)
		{
			case TypeOfPAbBox.RandomPoolBox:
				TalentPoolManager.RecycleThePAbBoxToArea(this);
				TalentPoolManager.AfterRemoveRandomTalent();
				break;
			case TypeOfPAbBox.ChipPoolBox:
				TalentPoolManager.RecycleChipPAb(this);
				break;
			default: break;
		}

		//负重去除
		CurTotalDeltaMass = 0;
		m_Player.RemoveExtraMassFromTalentPool(DeltaMassOnInstall);

		//立刻Despawn掉自己所有的被动
		if(m_SpawnedPAbList.Count > 0)
		{
			for (int i = 0; i < m_SpawnedPAbList.Count; i++)
			{
				m_SpawnedPAbList[i].TotalFailureAbility();
				m_SpawnedPAbList[i].DetachFromOwner();
			}
			m_SpawnedPAbList.Clear();
		}

		m_LevelBeforeUnload = CurPAbLevel;
		CurPAbLevel = 0;
		if(PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && LvPointBox)
		{
			LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
		}
		CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, InstallCostCurrency);

		AfterPABInstallSituChanged();

		// Cleared after AfterPABInstallSituChanged; CurPAbLevel is already 0, so RecheckCurrency
		// shows the install cost.
		HasBeenInstalled = false;
		//升级描述
		if (PAbBoxType == TypeOfPAbBox.RandomPoolBox)
		{
			//描述只在Lv不为0的时候更新
			if(CurPAbLevel != 0)
			{
				UpdateDescript(CurPAbLevel);
			}
		}
		else
		{
			UpdateDescript(CurPAbLevel);
		}

		MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();

		TalentPoolManager.PlayRemoveTalentSFX();
	}

	/// <summary>
	/// Removes the box with no refund, sound, or shield and structure snapshot. The mass removed is
	/// CurTotalDeltaMass, which includes per-level additions. Spawned non-fixed boxes return to the
	/// UI pool.
	/// </summary>
	public void ForceToRemove()
	{
		ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
		TogglePAbInfoBox(false);

		//CP1 把被动效果从玩家身上移除
		if (TalentPoolManager.ActivedPAbList.Contains(this))
		{
			TalentPoolManager.ActivedPAbList.Remove(this);
			TalentPoolManager.ActivedPAbIDList.Remove(RelativePAbID);
		}

		if (m_SpawnedPAbList.Count > 0)
		{
			m_SpawnedPAbList.Clear();
		}

		m_LevelBeforeUnload = CurPAbLevel;
		CurPAbLevel = 0;

		if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && LvPointBox)
		{
			LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
			LvPointBox.CloseLvPoint();
		}

		HasBeenInstalled = false;
		//升级描述
		UpdateDescript(CurPAbLevel);

		if(PAbBoxType != TypeOfPAbBox.FixPoolBox)
		{
			if (MainLevelScene.Instance.UIPool.IsSpawned(transform))
			{
				MainLevelScene.Instance.UIPool.Despawn(transform);
			}
		}

		m_Player.RemoveExtraMassFromTalentPool(CurTotalDeltaMass);
	}

	protected virtual void GeneralUninstallPAb()
	{
		return;
	}

	/// <summary>
	/// Only TriggerType and LongTermWork passives are spawned; other types leave spawnedPAb null.
	/// </summary>
	protected virtual BasicPassiveAbility ActiveRelativePAb(BasicPassiveAbility thePAb)
	{
		BasicPassiveAbility spawnedPAb = null;
		switch (thePAb.PassiveTotalType)
		{
			case BasicPassiveAbility.TotalTypeOfPassive.TriggerType:
				spawnedPAb = thePAb.InstanPAb(m_Player);
				break;
			case BasicPassiveAbility.TotalTypeOfPassive.LongTermWork:
				spawnedPAb = thePAb.InstanPAb(m_Player);
				break;
		}
		spawnedPAb.AttachToOwner(true);
		spawnedPAb.OnEquipedFunc();
		return spawnedPAb;
	}

	/// <summary>
	/// A random box that is not installed and no longer in RemainRandomPAbBoxList shows nothing.
	/// </summary>
	protected virtual void FillStringIntoPAbInfoBox()
	{
		//未找到远方降临天赋的处理
		if(PAbBoxType == TypeOfPAbBox.RandomPoolBox && CurPAbLevel == 0 && !TalentPoolManager.RemainRandomPAbBoxList.Contains(this))
		{
			return;
		}

		// The receiver reads by position: header, detail, install mass, name.
		var nameList = new List<string>(new string[4]);
		nameList[0] = PAbDescHeader;
		nameList[1] = PAbDetailDes;
		nameList[2] = DeltaMassOnInstall.ToString();
		nameList[3] = PAbName;
		TalentPoolManager.UpdatePAbInfoBox(nameList);
		TalentPoolManager.PAbInfoBox.ShowPAbIcon(ImageOnChosen.sprite);

		// Forces layout now so the info box is sized correctly in the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(MachineLabUI.Instance.TalentPoolManager.DesTextGroup);
	}

	protected void UpdateExtraMassUIInfo()
	{
	}

	public void TogglePAbInfoBox(bool toggle)
	{
		TalentPoolManager.PAbInfoBox.gameObject.SetActive(toggle);
		if(!toggle)
		{
			ClearPAbInforBox();
		}
	}

	public void SetInfoBoxBesideThisBox()
	{
		UIManager.UIMInstance.SetDetailPanelPosBesideAnBox(TalentPoolManager.PAbInfoBox.transform, transform, 0, 0, 0);
	}

	public void SetInfoBoxBesideThisBoxDely()
	{
		UIManager.UIMInstance.SetDetailPanelPosBesideAnBoxWithDely(TalentPoolManager.PAbInfoBox.transform, transform, 0, 0, 0);
	}

	protected void ClearPAbInforBox()
	{
		TalentPoolManager.PAbInfoBox.ClearAllBoxInfo();
	}

	public List<string> GetInfor() => new List<string>() { PAbName,PAbDescHeader};

	/// <summary>
	/// Sets the before and after carry-weight buff values for the action, then runs the overweight
	/// check. TheBuffEffectMaxCW is reset so that, when no MaxCarryWeight buff is found,
	/// CheckPropAboutMaxCW keeps the current maximum.
	/// </summary>
	protected void CheckBeforeActingPAbBox(TypeOfAction actionType)
	{
		TheBuffEffectMaxCW = null;
		if (LTWWhichEffectMaxCW)
		{
			for (int i = 0; i < LTWWhichEffectMaxCW.RelativeBuffPreList.Count; i++)
			{
				var buff = (BuffPrefabBase.GetBuffPre(LTWWhichEffectMaxCW.RelativeBuffPreList[i].AssetGUID).Asset as GameObject).GetComponent<PropertyBuff>();
				if (buff.PropertyType == PropertyBuff.TypeOfProperty.MaxCarryWeight)
				{
					TheBuffEffectMaxCW = buff;

					// LvEffectList is indexed by level - 1. Install and uninstall compare level 1
					// with nothing; level changes compare the current level with the next or
					// previous one.
					var sourceLv = 1;
					switch (actionType)
					{
						case TypeOfAction.Install:
						case TypeOfAction.Uninstall:
							sourceLv = 1;
							break;
						case TypeOfAction.LevelUp:
						case TypeOfAction.LevelDown:
							sourceLv = CurPAbLevel;
							break;
						default: break;
					}

					if (LTWWhichEffectMaxCW.LvEffectList.Count > 0)
					{
						// Buff value i must line up with RelativeBuffPreList entry i. On a count
						// mismatch the target value becomes 0 and the buff loop is left.
						if (LTWWhichEffectMaxCW.RelativeBuffPreList.Count != LTWWhichEffectMaxCW.LvEffectList[sourceLv - 1].LTWBuffValueThisLv.Count)
						{
							CWBuffValue_ToBeChanged = 0;
							break;
						}
						switch (actionType)
						{
							case TypeOfAction.Install:
								CWBuffValue_BeforeActingPAb = 0;
								CWBuffValue_ToBeChanged = LTWWhichEffectMaxCW.LvEffectList[0].LTWBuffValueThisLv[i];
								break;
							case TypeOfAction.Uninstall:
								CWBuffValue_BeforeActingPAb = LTWWhichEffectMaxCW.LvEffectList[0].LTWBuffValueThisLv[i];
								CWBuffValue_ToBeChanged = 0;
								break;
							// Reads index sourceLv, so LvEffectList needs an entry for the next
							// level.
							case TypeOfAction.LevelUp:
								CWBuffValue_BeforeActingPAb = LTWWhichEffectMaxCW.LvEffectList[sourceLv - 1].LTWBuffValueThisLv[i];
								CWBuffValue_ToBeChanged = LTWWhichEffectMaxCW.LvEffectList[sourceLv].LTWBuffValueThisLv[i];
								break;
							// Reads index sourceLv - 2, so LevelDown needs CurPAbLevel of at least
							// 2; ReadyToUninstallOrLvDown only asks for it then.
							case TypeOfAction.LevelDown:
								CWBuffValue_BeforeActingPAb = LTWWhichEffectMaxCW.LvEffectList[sourceLv-1].LTWBuffValueThisLv[i];
								CWBuffValue_ToBeChanged = LTWWhichEffectMaxCW.LvEffectList[sourceLv-2].LTWBuffValueThisLv[i];
								break;
							default: break;
						}
					}
					else
					{
						if (LTWWhichEffectMaxCW.EffectValueList.Count != LTWWhichEffectMaxCW.RelativeBuffPreList.Count)
						{
							CWBuffValue_ToBeChanged = 0;
							break;
						}
						CWBuffValue_BeforeActingPAb = actionType == TypeOfAction.Uninstall ? LTWWhichEffectMaxCW.EffectValueList[i] : 0;
						CWBuffValue_ToBeChanged = actionType == TypeOfAction.Uninstall ? 0 : LTWWhichEffectMaxCW.EffectValueList[i];
					}
					break;
				}
			}
		}
		CheckPropAboutMaxCW(actionType);
	}

	/// <summary>
	/// Predicts whether the action leaves the player over the carry limit and, if so, whether
	/// unloading shield can cover it. CanVoidOWByUnloadShield and ShieldWillUnloadWhenChangeCW are
	/// only written when overweight, so read them only when WillOWAfterChangeCW is true.
	/// </summary>
	protected void CheckPropAboutMaxCW(TypeOfAction actionType)
	{
		var playerMass = m_Player.TotalMass;
		var playerMaxCW = m_Player.CurMaxCarryWeight;
		var playerMaxCWR = m_Player.GlobalMaxCarryWeightRate;
		var playerMaxCW2 = playerMaxCW;

		switch (actionType)
		{
			case TypeOfAction.Install:
				playerMass += DeltaMassOnInstall;
				break;
			case TypeOfAction.Uninstall:
				playerMass -= DeltaMassOnInstall;
				break;
			case TypeOfAction.LevelUp:
				playerMass += DeltaMassEachLv;
				break;
			case TypeOfAction.LevelDown:
				playerMass -= DeltaMassEachLv;
				break;
			default:
				break;
		}

		if(TheBuffEffectMaxCW)
		{
			switch (TheBuffEffectMaxCW.BuffTotalType)
			{
				case Buff.TotalTypeOfBuff.PropertyBuff:
					// Divide out the factor this passive contributes now, then apply the new one.
					// Example: rate 1.2 with before 0.2 and target 0.5 gives 1.2 / 1.2 * 1.5 =
					// 1.5.
					playerMaxCWR /= (1 + CWBuffValue_BeforeActingPAb);
					playerMaxCWR *= (1 + CWBuffValue_ToBeChanged);
					break;
				case Buff.TotalTypeOfBuff.PropertyDebuff:
					// A debuff of 1 or more would make the factor zero or negative, so the rate is
					// pinned to 0 instead.
					if(1-CWBuffValue_ToBeChanged>0)
					{
						playerMaxCWR /= (1 - CWBuffValue_BeforeActingPAb);
						playerMaxCWR *= (1 - CWBuffValue_ToBeChanged);

					}
					else
					{
						playerMaxCWR = 0;
					}
					break;
			}
			// The result is rounded, then clamped to
			// MaxCarryWeightLowerLim..MaxCarryWeightUpperLim. Without a carry-weight buff the
			// current maximum is used unchanged.
			playerMaxCW2 = Mathf.RoundToInt(m_Player.OriMaxCarryWeight * playerMaxCWR);

			if(playerMaxCW2 > m_Player.MaxCarryWeightUpperLim)
			{
				playerMaxCW = m_Player.MaxCarryWeightUpperLim;
			}
			else if (playerMaxCW2 < m_Player.MaxCarryWeightLowerLim)
			{
				playerMaxCW = m_Player.MaxCarryWeightLowerLim;
			}
			else
			{
				playerMaxCW = playerMaxCW2;
			}
		}

		if (playerMass <= playerMaxCW)
		{
			WillOWAfterChangeCW = false;
			return;
		}
		
		WillOWAfterChangeCW = true;
		var overWeightV = playerMass - playerMaxCW;
		// Ceiling division in whole mass units: overweight 25 with PerShieldMass 10 gives (25 + 9)
		// / 10 = 3 shield points to unload.
		var needForShieldVToPerShieldMass = (overWeightV + m_Player.PerShieldMass - 1) / m_Player.PerShieldMass;

		if (needForShieldVToPerShieldMass <= m_Player.ShieldValue)
		{
			CanVoidOWByUnloadShield = true;
			ShieldWillUnloadWhenChangeCW = needForShieldVToPerShieldMass;
		}
		else
		{
			CanVoidOWByUnloadShield = false;
            ShieldWillUnloadWhenChangeCW = 0;
        }
	}

	public virtual void UpdateMyPAbToLvEffect(int LvIndex)
	{
		//用于保护，防止调整的被动等级低于1
		if (LvIndex < 1)
			LvIndex = 1;

		if(LvPointBox)
		{
			LvPointBox.UpdateLvPointLitUp(LvIndex);
		}

		// Must run before the passives change, so the snapshot holds the old shield and structure
		// values.
		BeforePAbInstallSituChange();

		for (int i = 0; i < m_SpawnedPAbList.Count; i++)
		{
			// Passives with fewer levels than LvIndex keep their current effect.
			if (m_SpawnedPAbList[i].LvEffectList.Count >= LvIndex)
			{
				// The old level's effect is removed before the new one is applied and re-equipped,
				// so effects do not stack.
				m_SpawnedPAbList[i].TotalFailureAbility();
				m_SpawnedPAbList[i].UpdatePAbToLvEffect(LvIndex);
				m_SpawnedPAbList[i].OnEquipedFunc();
			}
		}

		//然后我们决定负重是增多还是怎么样
		var deltaLv = Mathf.Abs(LvIndex - CurPAbLevel);
		// Price lookups use the old level, so CurPAbLevel changes only after them. One step is
		// charged whatever deltaLv is: with prices [100, 50, 80], level 2 to 3 costs 80. Level 1's
		// mass is DeltaMassOnInstall, so per-level mass applies only from level 2 up.
		if (CurPAbLevel < LvIndex)
		{
			//负重
			if (LvIndex >= 2)
			{
				m_Player.AddExtraMassFromTalentPool(DeltaMassEachLv * deltaLv);
				CurTotalDeltaMass += (DeltaMassEachLv * deltaLv);
			}

			

			//货币扣除
			CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_PriceList[CurPAbLevel]);
			TalentPoolManager.PlayAddTalentSFX();
		}
		//降级
		else
		{
			// The refund is the price paid for the current level: with prices [100, 50, 80], level
			// 3 to 2 returns 80.
			m_Player.RemoveExtraMassFromTalentPool(DeltaMassEachLv * deltaLv);
			CurTotalDeltaMass -= (DeltaMassEachLv * deltaLv);
			//货币增加
			CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_PriceList[CurPAbLevel-1]);
			TalentPoolManager.PlayRemoveTalentSFX();
		}

		//升级描述
		UpdateDescript(LvIndex);

		m_LevelBeforeUnload = CurPAbLevel;
		CurPAbLevel = LvIndex;

		AfterPABInstallSituChanged();

		UpdatePAbInfoBoxByCurSituation();
	}

	protected void BeforePAbInstallSituChange()
	{
		if (IfEffectMaxShield)
		{
			FuncBeforeChangeMaxShieldV();
		}
		if (IfEffectMaxStruct)
		{
			FuncBeforeChangeMaxStruct();
		}
	}

	protected void AfterPABInstallSituChanged()
	{
		if (IfEffectMaxShield)
		{
			FuncAfterChangeMaxShieldV();
		}
		if (IfEffectMaxStruct)
		{
			FuncAfterChangeMaxStructV();
		}
		RecheckCurrency();
	}

	//部分被动会让buff总量变动的时候、取出一个存储变量、最终取buff后再Add
	protected void FuncBeforeChangeMaxShieldV()
	{
		PlayerShieldVBeforeChangeMaxShield = m_Player.ShieldValue;
	}

	protected void FuncBeforeChangeMaxStruct()
	{
		PlayerStructVBeforeChangeMaxStruct = m_Player.StructValue;
	}

	//只要被动导致最大Shield值发生改变，就会进行判断、如果原有Shield值大于新的最大值、溢出的部分会返还卸下护盾对应的材料
	protected void FuncAfterChangeMaxShieldV()
	{
		// When the new max is below the old shield value, the shield is topped up to the max and
		// the excess is returned as materials: old 80 with new max 60 returns 20.
		if(m_Player.MaxShieldValue < PlayerShieldVBeforeChangeMaxShield)
		{
			if (m_Player.ShieldValue < m_Player.MaxShieldValue)
			{
				m_Player.AddShieldOnce(m_Player.MaxShieldValue - m_Player.ShieldValue);
			}

			int DeltaS = PlayerShieldVBeforeChangeMaxShield - m_Player.MaxShieldValue;

			//解除装配的时候要返还材料而不是钱
			MachineLabUI.Instance.ShieldActManager.GetCurrencyByUnloadShield(DeltaS);
		}
		else
		{
			// Otherwise any part of the old shield above OriMaxShieldValue is added back.
			if(PlayerShieldVBeforeChangeMaxShield > m_Player.ArmorMode.OriMaxShieldValue)
			{
				m_Player.AddShieldOnce(PlayerShieldVBeforeChangeMaxShield - m_Player.ArmorMode.OriMaxShieldValue);
			}
		}
		
	}

	protected void FuncAfterChangeMaxStructV()
	{
		// Structure that dropped during the change is set back to its earlier value.
		if(m_Player.StructValue < PlayerStructVBeforeChangeMaxStruct)
		{
			m_Player.ArmorMode.SetArmorAssignedStruct(PlayerStructVBeforeChangeMaxStruct);
		}
	}

	#region DebugOnly
	public void Test_AddPAbToPlayer(int lv)
    {
		for (int i = 0; i < RelativePAbPreList.Count; i++)
		{
			BasicPassiveAbility SpawnedPAb = ActiveRelativePAb(RelativePAbPreList[i].GetComponent<BasicPassiveAbility>());
			m_SpawnedPAbList.Add(SpawnedPAb);
			SpawnedPAb.UpdatePAbToLvEffect(lv);
		}
	}
    #endregion

	public enum StateOfRandomBox
	{
		NotSpawned = 0,
		HasSpawned = 1,
	}

	public enum StateOfUnlock
	{
		Locked = 0,
		Unlocked = 1,
	}

	public enum TypeOfAction
	{
		Null = 0,
		Install = 1,
		Uninstall = 2,
		LevelUp = 3,
		LevelDown = 4,
	}

	public enum TypeOfPAbBox
	{
		FixPoolBox = 0,
		RandomPoolBox = 1,
		ChipPoolBox = 2,
		UnlockBox = 3,
	}

	public enum TypeOfPAbInstall
	{
		ByOnce = 0,
		ByLevelUpdate = 1,
	}
}
