using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using PathologicalGames;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MachineLabUI : MonoBehaviour, IUIModuleSwitcher
{
	/// <summary>
	/// Set in Awake; the static PayloadChange and ClosePayloadChanger reach the UI only through
	/// this field, so they cannot run before some instance has woken.
	/// </summary>
	public static MachineLabUI Instance;
	#region GeneralData
	[Tooltip("用于隔断实际场景的背景板")]
	public GameObject SceneMask;
	protected SpriteRenderer m_SceneMaskImage;
	/// <summary>
	/// The mask's own RGB with alpha forced to 0, captured in Start, so every fade-in starts from
	/// fully transparent.
	/// </summary>
	protected Color m_SceneMaskDefColor;

	public RectTransform PlayerMaskPos;
	public RectTransform FakePlayerRoot;
	public Animator FakePlayerArmor;
	/// <summary>
	/// The three preview renderers are cached in Start and given sorting orders -1 (armor), -2
	/// (engine) and -3 (weapon), so armor draws over the engine and the weapon sits underneath
	/// both.
	/// </summary>
	protected SpriteRenderer m_FakePlayerArmorSpriteRender;
	public Animator FakePlayerEngine;
	protected SpriteRenderer m_FakePlayerEngineSpriteRender;
	public Animator FakePlayerWeapon;
	protected SpriteRenderer m_FakePlayerWeaponSpriteRender;
	public RuntimeAnimatorController Rac;
	[Tooltip("变更装备时遮挡特效预制体")]
	public GameObject PrePlayerMask;
	/// <summary>
	/// Pooled mask instance that exists only while DelyReActiveGearInteraction runs; it is spawned
	/// at the start and despawned and nulled at the end.
	/// </summary>
	protected Transform m_SpawnedPlayerMask;
	
    
    protected SpawnPool m_UIPool;
    [HideInInspector]
    public Player MyPlayer;
    [HideInInspector]
    public MachineLabMachine CurRelativeMLM;
    public ModeOfMLab MLabMode;
    [HideInInspector]
    public ModuleOfMachineLab CurMachineLabModule;
    [Tooltip("模块标签管理")]
    public TagButtonManager ModuleTagManager;
	[Tooltip("管理装甲片操作")]
	public ShieldActionManager ShieldActManager;
	
	[HideInInspector]
    public UIEquipmentType UIEType;
    #endregion

    #region Recycle_Area
    [Header("储存区相关")]
	[Tooltip("已回收的装备Tag管理")]
	public TagButtonManager RecycledETagMng;
    [Tooltip("储存区的装备框Prefab")]
    public GameObject ESelectBoxUIPre;
    [Tooltip("当前装备列表能容纳的上限数")]
    public int ContainerCurLimNum;
    [Tooltip("ContainerList父节点")]
    public Transform ContainerParent;
    [Tooltip("Despawned装备框父节点")]
    public Transform DespawnedEBoxTrans;
    protected float InventoryScrollSpd = 10f;
    protected List<EquipmentSelectBoxUI> AllContainerList = new List<EquipmentSelectBoxUI>();
    public List<EquipmentSelectBoxUI> CurContainerList = new();
    [HideInInspector]
    public List<EquipmentSelectBoxUI> PickedESelectBoxList = new List<EquipmentSelectBoxUI>();
    [HideInInspector]
    public int MaxContainerListNum = 20;
    #endregion

    [Header("详细信息框")]
    [Tooltip("")]
    public GameObject GearMaskRoot;
    [HideInInspector]
    public CustomButton LastSelectedEBUI;
    /// <summary>
    /// Equipment handed to StartActingEquipment, held until OperateTheEquipment applies
    /// CurCommandType to it and clears it.
    /// </summary>
    protected Equipment m_ConfirmedEToEquip;
    public Equipment CurSelectedEquippedE;
	[Tooltip("操作按键提示管理")]
	public MLabKeyActionTipMng KeyActionTipMng;
	[Tooltip("选择武器槽位的提示框")]
	public BasicComplexBoxUI WeaponSlotSelectionBox;
	
	[Tooltip("分解装备所需按住按键时间")]
	public float DecomposeHoldKeyTime = 2.5f;
	protected float CurDecomposeProgress;

    [Tooltip("属性栏负重情况条")]
    public GameObject CarryWeightBar;
    protected Image m_CarryWeightBarFrontBar;
    protected Text m_CarryWeightBarText;
    [Tooltip("超重时提示Icon")]
    public Image WarningImage;
    [Tooltip("属性栏装甲值条")]
    public GameObject ShieldBar;
    [Tooltip("装甲值文本")]
    public Text ShieldLabel;
    protected Image m_ShieldBarFrontBar;
    [Tooltip("属性栏结构值条")]
    public GameObject StructBar;
    [Tooltip("结构值文本")]
    public Text StructLabel;
    protected Image m_StructBarFrontBar;
	[Tooltip("")]
	public Image StructCautionImg;
    [Tooltip("属性栏电力值条")]
    public GameObject ElectricityBar;
    protected Image m_ElectrictyBarFrontBar;
    [Tooltip("电力当前值文本框")]
    public Text ElectrictyBarValueText;
    [Tooltip("技能强度文本框")]
    public Text PlayerAAbStrengthText;
    [Tooltip("技能强度图标")]
    public Image PlayerAAbStrengthIcon;
    [HideInInspector]
    public GameObject OriginSkeletonArmorGo;
    [HideInInspector]
    public BasicArmor OriginSkeletonArmor;
    [HideInInspector]
    public GameObject OriginSkeletonEngineGo;
    [HideInInspector]
    public BasicEngine OriginSkeletonEngine;
	[Tooltip("销毁时生成的特效")]
	public EffectAnimObj DestroyEffectPre;
	public DestroyActBox DestroyAlterBox;
    public TypeOfCurCommand CurCommandType;

    #region TalentPool

    [Header("被动池相关")]
    [Tooltip("被动池管理者")]
    public TalentPAbPoolManager TalentPoolManager;

    #endregion

    #region PropertyInfo面板

    [Header("信息总览")]
    [Tooltip("信息总览管理")]
    public ScanPropInfoManager ScanInfoManager;

    #endregion

    #region CarryWeight_Bar

    [Tooltip("负重条本体")]
    public GameObject WeightBarObj;
    [Tooltip("负重变化部分用显示RectTransform")]
    public RectTransform WeightChangePartRect;
    [Tooltip("负重变化部分显示用图片")]
    public Image WeightChangeImg;
    [Tooltip("负重条初始颜色")]
    public Color WeightBarDefColor;
    [Tooltip("负重条超重颜色")]
    public Color WeightBarWarningColor;
    [Tooltip("阶段1最大值")]
    public float Lv1Param;
    [Tooltip("阶段1颜色")]
    public Color Lv1Color;
    [Tooltip("阶段2最大值")]
    public float Lv2Param;
    [Tooltip("阶段2颜色")]
    public Color Lv2Color;
    [Tooltip("阶段3颜色")]
    public Color Lv3Color;
    [Tooltip("负重条图标")]
    public Image WeightIcon;
    /// <summary>
    /// Scratch colour used only to put the warning icon's alpha back to 1 after its blinking tween
    /// is killed.
    /// </summary>
    private Color m_tempColor;
    [Tooltip("处于换装面板时负重条位置")]
    public Transform OnTransformWeightPos;
    [Tooltip("处于天赋面板时负重条位置")]
    public Transform OnTalentWeightPos;

    #endregion

    [Tooltip("")]
    public Animator EnterAnim;

	#region 模拟提示部分

	#region General
	[Tooltip("图标预制体")]
	public GameObject GenTipPre;
	#endregion
	#region Weapon
	[Tooltip("武器盒1号位置")]
	public Transform W01TipPos;
	[Tooltip("武器盒2号位置")]
	public Transform W02TipPos;
	#endregion
	#region Armor
	[Tooltip("装甲位置")]
	public Transform ArmorTipPos;
	#endregion
	#region Engine
	[Tooltip("核心位置")]
	public Transform CoreTipPos;
	[Tooltip("引擎位置")]
	public Transform EngineTipPos;
	#endregion
	#region  Core
	[Tooltip("")]
	public GameObject MapTipPre;
	[Tooltip("改造位置")]
	public Transform TalentTipPos;
	#endregion
	[Tooltip("改造系统根节点")]
	[SerializeField]
	protected GameObject m_ArmoryRoot;
	[Tooltip("地图根节点")]
	[SerializeField]
	protected GameObject m_MapRoot;

	#endregion
	
    /// <summary>
    /// NULL means no tab has been chosen yet; OnEnterThisModule then opens TRANSFORM, and
    /// LeaveMachineLab sets it back to NULL so the next visit starts on that tab again.
    /// </summary>
    protected MACHINELAB_TAG m_CurTag = MACHINELAB_TAG.NULL;
    public EquippedGearPanel EquipGearPanle;
    
    [Header("")]
    [Tooltip("")]
    public List<GameObject> ControllerTipsList;
    [Tooltip("")]
    public List<GameObject> KnMTipsList;

    [Tooltip("")]
    public SoundEffectObj WorkingSE;
    /// <summary>
    /// Tells the working coroutine which action to apply at its midpoint; it is reset to NULL right
    /// after that action runs.
    /// </summary>
    private ACTIN_TYPE _actType = ACTIN_TYPE.NULL;
    protected SoundEffectObj m_WorkingSE;
    /// <summary>
    /// True for the whole run of the working coroutine; LeaveMachineLab and CheckLeaveMachineLab
    /// refuse to leave while it is set.
    /// </summary>
    protected bool m_IsLabOnWorking;
    /// <summary>
    /// Handle of the coroutine started by StartActingEquipment; while it is non-null no second
    /// coroutine is started, and the coroutine nulls it when it finishes.
    /// </summary>
    private Coroutine _coroReinteract;
    private UnityEngine.UI.Navigation _btnNav;
    private float m_expectedPayloadRate;
    protected EquipmentSelectBoxUI m_CurPEnterBoxInInve;
    private Tween m_warnImgSpark;

	/// <summary>
	/// Derived state recomputed by ToggleActPermission: true only when BanActObjList is empty.
	/// </summary>
	public bool CanAct = true;
	public bool CanSubPageUIWork = true;
	/// <summary>
	/// One entry per ban, keyed by the object that placed it; Add does not check for duplicates and
	/// Remove drops a single occurrence, so a source that banned twice must lift twice.
	/// </summary>
	public List<GameObject> BanActObjList = new List<GameObject>();
	/// <summary>
	/// TRANSFORM and TALENT match indices 0 and 1 of ModuleTagManager.TagButtonList as used by
	/// ChangeTagToTransform and ChangeTagToTalent.
	/// </summary>
	public enum MACHINELAB_TAG
	{
		TRANSFORM = 0,
		TALENT = 1,
		NULL = 2
	}
	public enum TypeOfCurCommand
	{
		Null,
		Equip,
		Unload,
		Resolve,
		ShieldAction,
	}
	
	public enum ModeOfMLab
	{
		Null,
		Normal,
		ScanInfo,
	}

	public bool ReEnterByShieldAction = false;
	
	public enum ModuleOfMachineLab
	{
		Null,
		Transform,
		TalentPool,
	}
	private enum ACTIN_TYPE
	{
		NULL,
		GEAR,
		SHIELD,
	}

	public enum UIEquipmentType
	{
		All,
		Weapon,
		Armor,
		Engine,
		Core,
	}
	
	public delegate void ExitCurModuleUIHandle();
	/// <summary>
	/// Both events are cleared and refilled with one handler each on every tab switch or exit, and
	/// the exit event is fired before the show event.
	/// </summary>
	public event ExitCurModuleUIHandle ExitCurModuleUIEvent;
	public delegate void ShowTargetModuleUIHandle();
	public event ShowTargetModuleUIHandle ShowTargetModuleUIEvent;

    protected virtual void Awake()
    {
        Instance = this;
    }

    protected virtual void Start()
    {
		// Start depends on Awake having set Instance, because ClosePayloadChanger below goes
		// through the static field.
		FakePlayerRoot.gameObject.SetActive(true);
		m_SceneMaskImage = SceneMask.GetComponent<SpriteRenderer>();
		m_SceneMaskDefColor =
			new Color(m_SceneMaskImage.color.r, m_SceneMaskImage.color.g, m_SceneMaskImage.color.b, 0);
		m_SceneMaskImage.color = m_SceneMaskDefColor;
		m_FakePlayerArmorSpriteRender = FakePlayerArmor.GetComponent<SpriteRenderer>();
		m_FakePlayerEngineSpriteRender = FakePlayerEngine.GetComponent<SpriteRenderer>();
		m_FakePlayerWeaponSpriteRender = FakePlayerWeapon.GetComponent<SpriteRenderer>();
		m_FakePlayerArmorSpriteRender.sortingOrder = -1;
		m_FakePlayerEngineSpriteRender.sortingOrder = -2;
		m_FakePlayerWeaponSpriteRender.sortingOrder = -3;
		InitInsideData();
        ClosePayloadChanger();
        // Starts the lab with one ban placed by UIManager's object, so CanAct is false until that
        // same source lifts it.
        ToggleActPermission(false, UIManager.UIMInstance.gameObject);
        ToggleAllActionButton(false);

        // Bars are found by child name ("FrontBar", "Lab_ContentText"); renaming those children in
        // the hierarchy makes these lookups fail.
        m_CarryWeightBarFrontBar = CarryWeightBar.transform.Find("FrontBar").GetComponent<Image>();
        m_CarryWeightBarText = CarryWeightBar.transform.Find("Lab_ContentText").GetComponent<Text>();
        m_ShieldBarFrontBar = ShieldBar.transform.Find("FrontBar").GetComponent<Image>();
        m_StructBarFrontBar = StructBar.transform.Find("FrontBar").GetComponent<Image>();
        m_ElectrictyBarFrontBar = ElectricityBar.transform.Find("FrontBar").GetComponent<Image>();
        
        //Close All Tips
        m_ArmoryRoot.SetActive(false);
        // Both tip roots start hidden and are shown only through ToggleArmoryTip and ToggleMapTip.
        m_MapRoot.SetActive(false);
	}

	public void InitInsideData()
	{
		m_UIPool = MainLevelScene.Instance.UIPool;
        CurContainerList.Clear();
        EquipGearPanle.InitPanel();
	}

	/// <summary>
	/// Binds the player whose data every Update...Bar call reads, so it must run before any of
	/// those methods.
	/// </summary>
	public void InitOutsideData(Player player)
	{
		MyPlayer = player;
		TalentPoolManager.InitOutsideData(player);
		ScanInfoManager.InitOutsideData(player);
	}

	/// <summary>
	/// Example: A bans, B bans, so the count is 2 and CanAct is false; A lifts, the count is 1 and
	/// CanAct is still false; B lifts, the count is 0 and CanAct becomes true. Lifting a source
	/// that is not in the list changes nothing.
	/// </summary>
	public void ToggleActPermission(bool toggle, GameObject sourceObj)
	{
		if (toggle)
		{
			if (BanActObjList.Contains(sourceObj))
			{
				BanActObjList.Remove(sourceObj);
			}
		}
		else
		{
			BanActObjList.Add(sourceObj);
		}

		if (BanActObjList.Count == 0)
			CanAct = true;
		else
		{
			CanAct = false;
		}
	}

	/// <summary>
	/// Leaves exactly one ban, the UIManager one, so CanAct always ends false here, the same state
	/// Start sets up.
	/// </summary>
	public void ResetCanAct()
	{
		BanActObjList.Clear();
		ToggleActPermission(false, UIManager.UIMInstance.gameObject);
	}

	public void ToggleArmoryTip(bool toggle)
	{
		m_ArmoryRoot.SetActive(toggle);
	}
	public void ToggleMapTip(bool toggle)
	{
		m_MapRoot.SetActive(toggle);
	}
	
    /// <summary>
    /// Machine entry: no scene mask and no preview figure are set up here; CurRelativeMLM being set
    /// later sends actions to the machine's animations instead of the local coroutine.
    /// </summary>
    public void OnceEnterLabByMlm(MachineLabMachine mlm)
    {
        CurRelativeMLM = mlm;
        MLabMode = ModeOfMLab.Normal;
        WeightBarObj.SetActive(true);
        MainLevelScene.Instance.MainCamControl.ToggleCamFollow(false, gameObject);
    }
    /// <summary>
    /// Backpack entry: the mask scales X to 64 and fades alpha 0 to 1 over 0.1 s; resetting the
    /// colour first makes the fade start from transparent even if an earlier fade-out was cut
    /// short.
    /// </summary>
    public void OnceEnterLabByBackpack()
    {
	    SceneMask.SetActive(true);
	    SceneMask.transform.DOScaleX(64, 0.1f);
	    m_SceneMaskImage.color = m_SceneMaskDefColor;
	    m_SceneMaskImage.DOFade(1, 0.1f);
	    // A null machine makes StartActingEquipment and StartShieldAction use the local masked
	    // coroutine.
	    CurRelativeMLM = null;
	    MLabMode = ModeOfMLab.Normal;
	    WeightBarObj.SetActive(true);
	    MainLevelScene.Instance.MainCamControl.ToggleCamFollow(false, gameObject);

	    FakePlayerRoot.gameObject.SetActive(true);
	    UpdateFakePlayerAnim();
    }

    /// <summary>
    /// Copies the animator controllers of the player's current armor, engine and weapon onto the
    /// preview and rebinds them so they restart with the new controller.
    /// </summary>
    protected void UpdateFakePlayerAnim()
    {
	    FakePlayerArmor.runtimeAnimatorController = MainLevelScene.PlayerSc.ArmorMode.EquipmentAnim.runtimeAnimatorController;
	    FakePlayerEngine.runtimeAnimatorController = MainLevelScene.PlayerSc.EngineMode.EquipmentAnim.runtimeAnimatorController;
	    FakePlayerArmor.Rebind();
	    FakePlayerEngine.Rebind();
	    
	    if (MainLevelScene.PlayerSc.CurrentWeapon)
	    {
		    FakePlayerWeapon.runtimeAnimatorController = MainLevelScene.PlayerSc.CurrentWeapon.EquipmentAnim
			    .runtimeAnimatorController;
		    FakePlayerWeapon.Rebind();
	    }
	    else
	    {
		    FakePlayerWeapon.runtimeAnimatorController = null;
		    m_FakePlayerWeaponSpriteRender.sprite = null;
	    }
    }
    
    /// <summary>
    /// Two phases of 0.48 s each: spawn the mask and looping sound, wait, apply the pending action
    /// while covered, wait again, then remove the mask, lift one ban held by this object and clear
    /// the working flags.
    /// </summary>
    protected IEnumerator DelyReActiveGearInteraction()
    {
        m_IsLabOnWorking = true;
        GearMaskRoot.SetActive(true);
        
        m_SpawnedPlayerMask = MainLevelScene.Instance.UIPool.Spawn(PrePlayerMask);
        m_WorkingSE = AudioManager.PlaySoundEffectWithOverride(WorkingSE.gameObject);
        
        m_SpawnedPlayerMask.SetParent(PlayerMaskPos);
        m_SpawnedPlayerMask.localPosition = Vector3.zero;
        m_SpawnedPlayerMask.localScale = Vector3.one;
        // Time accumulates scaled Time.deltaTime after each frame, so with Time.timeScale at 0 the
        // loop does not advance.
        float passedTime = 0;
		while (passedTime < 0.48f)
		{
			yield return null;
			passedTime += Time.deltaTime;
		}
		
		switch (_actType)
		{
			case ACTIN_TYPE.GEAR:
				OperateTheEquipment();
				break;
			case ACTIN_TYPE.SHIELD:
				ShieldActManager.CallActualShieldAction();
				break;
		}

		_actType = ACTIN_TYPE.NULL;
		passedTime = 0;
		while (passedTime < 0.48f)
		{
			yield return null;
			passedTime += Time.deltaTime;
		}
		MainLevelScene.Instance.UIPool.Despawn(m_SpawnedPlayerMask);
		m_SpawnedPlayerMask = null;
        // Pairs with the ban StartShieldAction places under this object; when no such ban exists
        // the call changes nothing.
        ToggleActPermission(true, gameObject);
        GearMaskRoot.SetActive(false);
        _coroReinteract = null;
        m_WorkingSE.DireStopAndDespawn();
        m_IsLabOnWorking = false;
        // During the weapon, armor-and-core and engine tutorial phases, each finished install asks
        // the tutorial whether every required gear is now equipped.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
        {
	        switch (TutorialManager.TutorialMngIns.TutorialPhase)
	        {
		        case TutorialManager.PhaseOfTutorial.MLab_W:
		        case TutorialManager.PhaseOfTutorial.MLab_AC:
		        case TutorialManager.PhaseOfTutorial.MLab_E:
			        TutorialManager.TutorialMngIns.CheckIfEquippedAllGearsWhenInstall();
			        break;
	        }
        }
    }

    /// <summary>
    /// Reapplies the remembered tab if one exists; with NULL, the tab is chosen later in
    /// OnEnterThisModule.
    /// </summary>
    public void OnEnterComplete()
    {
	    switch (m_CurTag)
	    {
		    case MACHINELAB_TAG.TRANSFORM:
			    SwitchMainTag(MACHINELAB_TAG.TRANSFORM);
			    break;
		    case MACHINELAB_TAG.TALENT:
			    SwitchMainTag(MACHINELAB_TAG.TALENT);
			    break;
	    }
	    UIManager.UIMInstance.EnterNewModule(this);
    }
	public void AssignECurPool()
	{
		EquipGearPanle.AssignECurPool();
	}

	/// <summary>
	/// Normal enables the shield action buttons and the gear panel's navigation; Null and ScanInfo
	/// disable both. The lab module is set to Transform in every case.
	/// </summary>
	public void SwitchMode(ModeOfMLab mode)
	{
		MLabMode = mode;
		_btnNav.mode = Navigation.Mode.Explicit;
		switch (mode)
		{
			case ModeOfMLab.Normal:
				ShieldActManager.ToggleActionButtons(true);
                EquipGearPanle.UpdateNav(true);
                break;
			case ModeOfMLab.Null:
			case ModeOfMLab.ScanInfo:
				ShieldActManager.ToggleActionButtons(false);
                EquipGearPanle.UpdateNav(false);
				break;
		}

		CurMachineLabModule = ModuleOfMachineLab.Transform;
	}

	/// <summary>
	/// The tutorial-book key tip is visible only while the game is in its tutorial part.
	/// </summary>
	public void AfterEnterMLabUIByMachine()
	{
		if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
		{
			TutorialManager.TutorialMngIns.OnEnterMLabMachine();
			KeyActionTipMng.TutorialBookKeyTip.gameObject.SetActive(true);
		}
		else
		{
			KeyActionTipMng.TutorialBookKeyTip.gameObject.SetActive(false);
		}
    }

	/// <summary>
	/// tagIndex indexes TagButtonList directly, so a value outside its range throws.
	/// </summary>
	public void ToggleTagInteract(int tagIndex, bool switchState)
	{
		ModuleTagManager.TagButtonList[tagIndex].ToggleInteractPermit(switchState);
	}

	protected void ToggleAllActionButton(bool toggle)
	{

	}

	public void SwitchWeaponDetailKeyFunc()
	{
		EquipGearPanle.SwitchWeaponDetailKeyFunc();
	}

	public void DetailPanelScrollKeepUp()
	{
		EquipGearPanle.DetailPanelScrollKeepUp();
	}

	public void DetailPanelScrollKeepDown()
	{
		EquipGearPanle.DetailPanelScrollKeepDown();
	}

	public void HoldKeyToDestroyGear()
	{
		EquipGearPanle.HoldKeyToDestroyGear();
	}

	public void StopHoldingKeyToDestroyGear()
	{
		EquipGearPanle.StopHoldingKeyToDestroyGear();
	}

	/// <summary>
	/// While the map-scroll UI module is active, the panel opens only in ScanInfo mode; otherwise
	/// it is requested with true.
	/// </summary>
	public void TogglePropertyPanel()
	{
		if (UIManager.UIMInstance.CurUITotalModule == UIManager.TotalModuleOfUI.MapScroll)
		{
			if (MLabMode != ModeOfMLab.ScanInfo)
				return;
		}
		ScanInfoManager.TogglePropertyPanel(true);
	}

	public void ScrollPropertyPanel(int towardIndex)
	{
		ScanInfoManager.ScrollMyPanel(towardIndex);
	}

	/// <summary>
	/// Every piece is registered in the panel's dictionary and hidden with argument 3; armor and
	/// engine pieces are also remembered as the origin skeleton parts, other types are only
	/// registered and hidden.
	/// </summary>
	public void AddSpecialEquipment(Equipment e)
	{
		EquipGearPanle.AddToEDic(e);

		e.BeHidden(3);
        if (e.TypeOfEquipment == Equipment.EquipmentType.Armor)
		{
			OriginSkeletonArmorGo = e.gameObject;
			OriginSkeletonArmor = OriginSkeletonArmorGo.GetComponent<BasicArmor>();
		}
		else if (e.TypeOfEquipment == Equipment.EquipmentType.Engine)
		{
			OriginSkeletonEngineGo = e.gameObject;
			OriginSkeletonEngine = OriginSkeletonEngineGo.GetComponent<BasicEngine>();
		}
	}

	
	
    /// <summary>
    /// Reports free space in every case.
    /// </summary>
    public bool CheckIfContainerHasSpace()
    {
        return true;
    }

    public void RemoveEBoxFromInventory(EquipmentSelectBoxUI theBox)
    {
        EquipGearPanle.RemoveEBoxFromInventory(theBox);
	}

	/// <summary>
	/// Acts only when an equipped box is selected and that box holds armor, in which case the box
	/// refreshes its armor display.
	/// </summary>
	public void RefreshArmorData()
	{
		if (EquipGearPanle.CurSelectedEquippedBox != null)
		{
			if (EquipGearPanle.CurSelectedEquippedBox.EType == Equipment.EquipmentType.Armor)
			{
				EquipGearPanle.CurSelectedEquippedBox.RefreshArmorData();
				if (EquipGearPanle.CurSelectInventoryEq == null)
				{
					List<float> actNeedDataList = new List<float>();
					var armor = CurSelectedEquippedE.GetComponent<BasicArmor>();
					actNeedDataList.Add((float)armor.currentStructV/(float)armor.OriMaxStructValue);
				}
			}
		}
	}

	/// <summary>
	/// Draws the strip showing how the weight bar would change. Example: weight 600, max 1000 gives
	/// rate 0.6; with a 200-wide bar the expected width is 120; fillAmount 0.4 gives present width
	/// 80. Since 120 &gt; 80 the strip spans 80..120 in red; for an expected 60 it would span
	/// 60..80 in white.
	/// </summary>
	public static void PayloadChange(float expectedWeight, float expectedMaxPayload)
	{
		Instance.WeightChangeImg.gameObject.SetActive(true);
		var weightBarMask = Instance.CarryWeightBar.transform.Find("FrontBar").GetComponent<Image>();
		var barMask = weightBarMask.GetComponent<RectTransform>();
		Instance.m_expectedPayloadRate = expectedWeight / expectedMaxPayload;
		// The rate is clamped to 1 only for the width, so an overweight preview fills the bar
		// exactly, while m_expectedPayloadRate keeps the unclamped value.
		var expectedBarWidth = (Instance.m_expectedPayloadRate > 1
			                   ? 1
			                   : Instance.m_expectedPayloadRate) *
		                   barMask.rect.width;
		var presentBarWidth = weightBarMask.fillAmount * barMask.rect.width;
		if (expectedBarWidth > presentBarWidth)
		{
			Instance.WeightChangePartRect.offsetMin = new Vector2(presentBarWidth, 0);
			// offsetMax is measured from the right edge, hence the bar width is subtracted: 120 -
			// 200 = -80 puts the strip's right side at 120.
			Instance.WeightChangePartRect.offsetMax = new Vector2(expectedBarWidth - barMask.rect.width, 0);
			Instance.WeightChangeImg.GetComponent<Image>().color = Color.red;
		}
		else
		{
			Instance.WeightChangePartRect.offsetMin = new Vector2(expectedBarWidth , 0);
			Instance.WeightChangePartRect.offsetMax = new Vector2(presentBarWidth - barMask.rect.width, 0);
			Instance.WeightChangeImg.GetComponent<Image>().color = Color.white;
		}
	}

    public static void ClosePayloadChanger()
    {
        Instance.WeightChangeImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Remembers the inventory box under the pointer.
    /// </summary>
    public void MarkCurPEnterEquipmentInList(EquipmentSelectBoxUI pEnteredBox)
    {
        m_CurPEnterBoxInInve = pEnteredBox;
    }

    public void RemoveCurPEnterEquipmentInList(EquipmentSelectBoxUI pEnteredBox)
    {
        // Clears the mark only if it is still that same box, so a late exit from an old box cannot
        // wipe the mark of the box entered after it.
        if (pEnteredBox == m_CurPEnterBoxInInve)
        {
            m_CurPEnterBoxInInve = null;
        }
    }

    protected void CloseEquipDetailPanle()
    {
        EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
        EquipGearPanle.InventoryDetailPanel.CleanDetailPanel();
        ClosePayloadChanger();
    }

    /// <summary>
    /// Resets the panel, matches its world X to the box, sets local Y to baseYPos, then pushes it
    /// sideways by half of each width plus offsetX: right for towardIndex 0, left otherwise.
    /// Example: box 100 wide, panel 300, offsetX 10 gives 50 + 150 + 10 = 210.
    /// </summary>
    protected void SetDetailPanelPosBesideAnBox(Transform panelTrans, Transform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        panelTrans.localPosition = Vector3.zero;
        var xDisDiff = baseBox.position.x - panelTrans.position.x;
        panelTrans.position += new Vector3(xDisDiff, 0, 0);
        panelTrans.localPosition += new Vector3(0, baseYPos, 0);
        var offsetInSpace = Mathf.Abs(baseBox.GetComponent<RectTransform>().sizeDelta.x / 2) + Mathf.Abs(panelTrans.GetComponent<RectTransform>().sizeDelta.x / 2) ;
        offsetInSpace += offsetX;
        var finalOffset = Vector3.zero;
        if (towardIndex == 0)
        {
            finalOffset += new Vector3(offsetInSpace, 0, 0);
        }
        else
        {
            finalOffset -= new Vector3(offsetInSpace, 0, 0);
        }
        
        panelTrans.localPosition += finalOffset;
    }

    /// <summary>
    /// Records the target and command first, because the masked coroutine reads them only at its
    /// midpoint; a second call before then overwrites them and the running coroutine applies the
    /// newer pair.
    /// </summary>
    public void StartActingEquipment(Equipment e, TypeOfCurCommand commandType)
    {
        m_ConfirmedEToEquip = e;
        CurCommandType = commandType;
        if (CurRelativeMLM)
        {
            CurRelativeMLM.PlayTransformWorkAnim();
        }
        else
        {
	        // Backpack path: focus on both lists is dropped before the mask appears, and a new
	        // coroutine starts only when none is running.
	        _actType = ACTIN_TYPE.GEAR;
	        OnLostFocusOnEquippedBox();
	        OnLostFocusOnInventoryEle();
	        if (_coroReinteract == null)
	        {
		        _coroReinteract = StartCoroutine(DelyReActiveGearInteraction());
	        }
        }
    }

    /// <summary>
    /// Only Equip and Unload change the player's gear; any other command just clears the target and
    /// refreshes the preview.
    /// </summary>
    public void OperateTheEquipment()
    {
	    switch (CurCommandType)
	    {
		    case TypeOfCurCommand.Equip:
			    MyPlayer.GetNewEqiupment(m_ConfirmedEToEquip);
			    break;
		    case TypeOfCurCommand.Unload:
			    MyPlayer.UnloadEquipment(m_ConfirmedEToEquip);
			    break;
	    }

	    m_ConfirmedEToEquip = null;
	    UpdateFakePlayerAnim();
    }
	
    /// <summary>
    /// Bans acting under this object before any work; in the backpack path the coroutine's final
    /// lift releases that ban.
    /// </summary>
    public void StartShieldAction()
    {
        ToggleActPermission(false, this.gameObject);
        CurCommandType = TypeOfCurCommand.ShieldAction;
        UnenableSelectionWhenChangeRecycleTab();
        
        EquipGearPanle.InventoryDetailPanel.CleanDetailPanel();
        EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
        ClosePayloadChanger();
        EquipGearPanle.EquippedGearDetailPanel.CleanDetailPanel();
        EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);

        TempCloseEquipDetailPanel();
        
        
        
        if (CurRelativeMLM)
        {
            CurRelativeMLM.PlayShieldActionAnim();
        }
        else
        {
            // The shield coroutine starts only when no gear coroutine handle is held.
            if (_coroReinteract == null)
            {
                _actType = ACTIN_TYPE.SHIELD;
                StartCoroutine(DelyReActiveGearInteraction());
            }
        }
    }

    protected void RemoveGearFromInventory(Equipment e)
    {
	    EquipGearPanle.RemoveGearFromInventory(e);
    }

    public void UpdateAllPropertyBar()
    {
        UpdateCarryWeightBar();
        UpdateShieldBar();
        UpdateStructBar();
        UpdateElectricityBar();
    }

    /// <summary>
    /// All four bar updates return at once when Time.timeScale is 0, leaving the bars as they were.
    /// Mass is shown in tonnes: 2500 and 4000 give "2.5t / 4t".
    /// </summary>
    protected void UpdateCarryWeightBar()
    {
	    if (Time.timeScale == 0)
	        return;
        MyPlayer.CalculateTotalMass();
        var weightLimit = MyPlayer.CurMaxCarryWeight;
        var presentWeight = MyPlayer.TotalMass;
        m_CarryWeightBarText.text = (presentWeight / 1000.0f) + "t / " + (weightLimit / 1000.0f) + "t";
        var ratio = (float)presentWeight / (float)weightLimit;
        m_CarryWeightBarFrontBar.DOFillAmount(ratio, 0.65f);
    }

    public void UpdateShieldBar()
    {
	    if (Time.timeScale == 0)
	        return;
        int maxShield;
        int currentShield;
        // A zero max shield shows "0/0" with an empty bar instead of dividing by zero.
        if (MyPlayer.MaxShieldValue != 0)
        {
            maxShield = MyPlayer.MaxShieldValue;
            currentShield = MyPlayer.ShieldValue;
            ShieldLabel.text = currentShield + "/" + maxShield;
            float ratio = (float)currentShield / (float)maxShield;
            m_ShieldBarFrontBar.DOFillAmount(ratio, 0.65f);
        }
        else
        {
            maxShield = 0;
            currentShield = 0;
            ShieldLabel.text = currentShield + "/" + maxShield;
			m_ShieldBarFrontBar.DOFillAmount(0, 0.65f);
        }
    }

    public void UpdateStructBar()
    {
	    if (Time.timeScale == 0)
	        return;
        var maxStruct = MyPlayer.MaxStructValue;
        var currentStruct = MyPlayer.StructValue;
        StructLabel.text = currentStruct + "/" + maxStruct;
        float ratio;
        // A max structure of 0 or below gives ratio 0; the caution image follows the same ratio as
        // the bar.
        if (maxStruct > 0)
        {
	        ratio = (float)currentStruct / (float)maxStruct;
        }
        else
        {
	        ratio = 0;
        }

        m_StructBarFrontBar.DOFillAmount(ratio, 0.65f);
        StructCautionImg.DOFillAmount(ratio, 0.65f);
    }

    public void UpdateElectricityBar()
    {
	    if (Time.timeScale == 0)
	        return;
        var maxElectricity = MyPlayer.CurElecMaxLim;
        var currentElectricity = MyPlayer.ElectricityValue;
        // F1 keeps one decimal, so 12.345 of 20 shows "12.3/20.0".
        ElectrictyBarValueText.text = $"{currentElectricity:F1}" + $"/{maxElectricity:F1}";
        var ratio = currentElectricity / maxElectricity;
        m_ElectrictyBarFrontBar.DOFillAmount(ratio, 0.65f);
    }

    /// <summary>
    /// Does nothing when WarningImage is not assigned.
    /// </summary>
    public void ShowOverWeightWarning(bool b)
    {
	    if (WarningImage)
	    {
		    WarningImage.gameObject.SetActive(b);
		    if (b)
		    {
			    if (m_warnImgSpark == null)
			    {
				    // Created once and looped forever as a yoyo between the current alpha and 0.2
				    // over 1 s; later calls with true reuse it.
				    m_warnImgSpark = WarningImage.DOFade(0.2f, 1).SetLoops(-1, LoopType.Yoyo);
			    }
		    }
		    else
		    {
			    if (m_warnImgSpark != null)
			    {
				    // Killing the tween leaves the alpha wherever it stopped, so it is reset to 1
				    // for the next time the icon is shown.
				    m_warnImgSpark.Kill();
				    m_warnImgSpark = null;
				    m_tempColor = WarningImage.color;
				    m_tempColor.a = 1;
				    WarningImage.color = m_tempColor;
			    }
		    }
	    }
    }

    /// <summary>
    /// Clears every selection: inventory item and its ID (reset to 0), the highlighted inventory
    /// box, all picked boxes and the equipped box, then empties and hides both detail panels and
    /// the weight-change strip.
    /// </summary>
    public void UnableAllSelection()
    {
        EquipGearPanle.CurSelectInventoryEq = null;
        EquipGearPanle.CurSelectedInvenEID = 0;
        if (EquipGearPanle.CurSelectedInvenBox)
        {
            EquipGearPanle.CurSelectedInvenBox.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            EquipGearPanle.CurSelectedInvenBox = null;
        }

        for (int i = 0; i < PickedESelectBoxList.Count; i++)
        {
            PickedESelectBoxList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        }

        EquipGearPanle.CurSelectedEquippedBox = null;

        UnenableSelectionWhenChangeRecycleTab();
        EquipGearPanle.InventoryDetailPanel.CleanDetailPanel();
        EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
        ClosePayloadChanger();
        EquipGearPanle.EquippedGearDetailPanel.CleanDetailPanel();
        EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops the chosen and hover states of the last selected button before resetting all box
    /// states in the panel.
    /// </summary>
    public void UnenableSelectionWhenChangeRecycleTab()
    {
        if (LastSelectedEBUI != null)
        {
            LastSelectedEBUI.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
            LastSelectedEBUI.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            LastSelectedEBUI = null;
        }

        EquipGearPanle.ResetAllBoxState();
    }

    public void OnEquipComplete(Equipment e, Equipment.TypeOfEquipInstall actType)
    {
        EquipGearPanle.OnEquipComplete(e, actType);
    }

    public void OnUnloadComplete(Equipment e, Equipment.TypeOfEquipInstall actType)
    {
        EquipGearPanle.OnUnloadComplete(e, actType);
    }
    /// <summary>
    /// Leaving is refused outside Normal mode, while acting is banned, or while the working
    /// coroutine runs.
    /// </summary>
    public void LeaveMachineLab()
    {
	    if (MLabMode != ModeOfMLab.Normal)
		    return;
        if (!CanAct)
            return;
		if (m_IsLabOnWorking)
		{
			return;
		}
		KeyActionTipMng.TutorialBookKeyTip.SetActive(false);
        UIManager.UIMInstance.CancelEnterMachineLab();
        TalentPoolManager.ClearPEnterState();
        foreach (var item in ModuleTagManager.TagButtonList)
        {
            item.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
        }
        ShieldActManager.ClearPEnterState();
        UIManager.SetCurrencyTipPos(true);
        // When overweight, the tip is shown and the exit stops here, after hover states and the
        // tutorial tip were already cleared, so the lab stays open.
        if (MyPlayer.TotalMass > MyPlayer.CurMaxCarryWeight)
        {
            UIManager.UIMInstance.ShowOverWeightTip();
            return;
        }
        EquipGearPanle.CancelAllEquippedEBoxStayState();
        ScanInfoManager.ClosePropertyPanel();
        TalentPoolManager.PAbInfoBox.gameObject.SetActive(false);
        // Restores the UIManager ban that Start put in place, so the lab is locked again until its
        // next entry lifts it.
        ToggleActPermission(false, UIManager.UIMInstance.gameObject);
        // The exit handler is picked from the module still current at this point; it is cleared to
        // Null only further down.
        ClearModuleUIMoveEvent();
        switch (CurMachineLabModule)
        {
            case ModuleOfMachineLab.Transform:
                ExitCurModuleUIEvent += UIManager.UIMInstance.TransformModuleOffStage;
                break;
            case ModuleOfMachineLab.TalentPool:
                ExitCurModuleUIEvent += TalentPoolManager.TalentPoolUIOffStage;
                break;
        }
        KeyActionTipMng.CloseAllKeyTip();

        if (CurRelativeMLM)
        {
            StartCoroutine(UIManager.UIMInstance.LeaveMachineLab(CurRelativeMLM));
        }
        else
        {
            UIManager.UIMInstance.LeaveMachineLabByBackpack();
        }

        CurMachineLabModule = ModuleOfMachineLab.Null;
        EquipGearPanle.ResetAllBoxState();
        if (LastSelectedEBUI != null)
        {
            LastSelectedEBUI.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
            LastSelectedEBUI = null;
        }
        ClosePayloadChanger();
        WeightBarObj.SetActive(false);
        EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
        EquipGearPanle.InventoryDetailPanel.CleanDetailPanel();
        EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
        EquipGearPanle.EquippedGearDetailPanel.CleanDetailPanel();
        TalentPoolManager.ResetAllUIDisplay();
        OnLostFocusOnEquippedBox();
        EquipGearPanle.SetInventoryUnderIndieParent();
        // Turning the trigger off and on again makes Unity treat colliders already inside it as
        // new contacts.
        if (CurRelativeMLM && CurRelativeMLM.MainTrigger)
        {
            CurRelativeMLM.MainTrigger.enabled = false;
            CurRelativeMLM.MainTrigger.enabled = true;
        }

        MainLevelScene.Instance.MainCamControl.ToggleCamFollow(true, gameObject);

        UIManager.UIMInstance.LeaveCurModule();
        UIManager.UIMInstance.LeaveCurModule();
        VirtualCursorManager.ToggleCursorVisible(true);
        // Back to NULL so the next entry opens the transform tab.
        m_CurTag = MACHINELAB_TAG.NULL;
        ToggleTips(ControllerTipsList, false);
        ToggleTips(KnMTipsList, false);
        // The mask is deactivated only when its shrink tween completes, so the 0.1 s scale and
        // fade stay visible.
        SceneMask.transform.DOScaleX(0, 0.1f).OnComplete((() =>
        {
	        SceneMask.SetActive(false);
        }));
        m_SceneMaskImage.DOFade(0, 0.1f);
        FakePlayerRoot.gameObject.SetActive(false);
    }

	public void ResetInventoryToOrigin()
	{
		EquipGearPanle.ResetInventoryToOrigin();
	}
    //New_Equipment_Array
    public void AddRecycledEquipment(Equipment e, bool needNewMark)
    {
	    EquipGearPanle.AddRecycledEquipment(e, needNewMark);
    }

    public void ConfirmToDestroyE()
    {
        EquipGearPanle.ConfirmToDestroyE();
    }

    #region 重写EquipGearPanle选择方法
    public void OnSelectEquippedEBox(EquippedGearBox theBox, bool autoShowDetailPanel)
    {
        EquipGearPanle.OnSelectEquippedEBox(theBox, autoShowDetailPanel);
    }

    public void OnSelectEleOfInventory(EquipmentSelectBoxUI selectedEBox, bool autoShowDetail)
    {
        EquipGearPanle.OnSelectEleOfInventory(selectedEBox, autoShowDetail);
    }

    public void OnDeselectInventoryItem()
    {
        EquipGearPanle.OnDeselectInventoryItem();
    }

    public void OnLostFocusOnEquippedBox()
    {
        EquipGearPanle.OnLostFocusOnEquippedBox();
    }

    public void OnLostFocusOnInventoryEle()
    {
        EquipGearPanle.OnLostFocusOnInventoryEle();
    }
    #endregion

    protected void SetInventoryUnderIndieParent()
    {
    }

    /// <summary>
    /// Bans acting under this object and blocks sub-page UI for the given seconds of scaled time,
    /// then lifts both; it must be run with StartCoroutine.
    /// </summary>
    public IEnumerator BanActionForSec(float time)
    {
		    ToggleActPermission(false, gameObject);
	    CanSubPageUIWork = false;
		    yield return new WaitForSeconds(time);
		    ToggleActPermission(true, gameObject);
	    CanSubPageUIWork = true;
    }

    /// <summary>
    /// Assigning null drops every subscriber, including any added from outside this class.
    /// </summary>
    public void ClearModuleUIMoveEvent()
    {
        ExitCurModuleUIEvent = null;
        ShowTargetModuleUIEvent = null;
    }

    /// <summary>
    /// Selection is cleared before the exit handler runs, so the outgoing module leaves with
    /// nothing selected.
    /// </summary>
    public void ExecuteExitCurModuleUIEvent()
    {
        UnableAllSelection();
        ExitCurModuleUIEvent?.Invoke();
    }

    public void ExecuteShowCurModuleUIEvent()
    {
        ShowTargetModuleUIEvent?.Invoke();
    }
    
    /// <summary>
    /// Only Lv1 to Lv3 set an icon; any other level keeps the sprite already shown.
    /// </summary>
    public void UpdateCombatHUDAAbInfor()
    {
		
		PlayerAAbStrengthText.text = MainLevelScene.PlayerSc.CurAAbStrength.ToString();
		switch (MainLevelScene.PlayerSc.CurAAbLevel)
		{
			case BasicBEActiveAb.LevelOfAAb.Lv1:
				PlayerAAbStrengthIcon.sprite = IconManager.IconIns.Lv1IconInHUD;
				break;
			case BasicBEActiveAb.LevelOfAAb.Lv2:
				PlayerAAbStrengthIcon.sprite = IconManager.IconIns.Lv2IconInHUD;
				break;
			case BasicBEActiveAb.LevelOfAAb.Lv3:
				PlayerAAbStrengthIcon.sprite = IconManager.IconIns.Lv3IconInHUD;
				break;
			default:
				break;
		}
    }

  #region 切换标签页时为相关Player数据做相应调整

    /// <summary>
    /// 将MachineLab的显示内容为变更界面的信息。
    /// </summary>
    public void SwitchMainTag(MACHINELAB_TAG tag)
    {
	    // Tab changes are ignored entirely while any ban is active.
	    if (!CanAct)
		    return;
	    switch (tag)
	    {
		    case MACHINELAB_TAG.TRANSFORM:
			    ChangeTagToTransform();
			    break;
		    case MACHINELAB_TAG.TALENT:
			    ChangeTagToTalent();
			    break;
	    }            
    }
    /// <summary>
    /// The exit handler comes from the module current before the switch; example: from TalentPool
    /// the exit is TalentPoolUIOffStage and the show is TransformModuleOnStage. Re-selecting the
    /// same tab runs exit and show of the same module.
    /// </summary>
    public void ChangeTagToTransform()
    {
        if (ScanInfoManager.IsPropertyPanelOpen)
        {
            ScanInfoManager.TogglePropertyPanel(false);
            
        }

        ModuleTagManager.ChangeTagVisualState(ModuleTagManager.TagButtonList[0]);
        
        #region Event
        ClearModuleUIMoveEvent();
        switch (CurMachineLabModule)
        {
            case ModuleOfMachineLab.Transform:
                ExitCurModuleUIEvent += UIManager.UIMInstance.TransformModuleOffStage;
                break;
            case ModuleOfMachineLab.TalentPool:
                ExitCurModuleUIEvent += TalentPoolManager.TalentPoolUIOffStage;
                break;
        }
        UIManager.UIMInstance.CurTargetModule = ModuleOfMachineLab.Transform;
        CurMachineLabModule = ModuleOfMachineLab.Transform;
        ShowTargetModuleUIEvent += UIManager.UIMInstance.TransformModuleOnStage;
        #endregion

        #region 调整相关UI
        // The weight bar is moved only when it is active in the hierarchy.
        if (WeightBarObj.activeInHierarchy)
        {
            WeightBarObj.transform.position = OnTransformWeightPos.position;
        }

        if (ScanInfoManager.IsPropertyPanelOpen)
        {
            ScanInfoManager.TotalPropertyPanel.transform.position = ScanInfoManager.OnTransformStagePos.position;
        }
        #endregion
        ExecuteExitCurModuleUIEvent();
        ExecuteShowCurModuleUIEvent();

        m_CurTag = MACHINELAB_TAG.TRANSFORM;
        // UIManager is told to leave the talent module and enter the gear panel, after the visual
        // exit and show have fired.
        UIManager.UIMInstance.LeaveCurModule(TalentPoolManager);
        UIManager.UIMInstance.EnterNewModule(EquipGearPanle);
    }

	/// <summary>
	/// 将MachineLab的显示内容改为天赋面板的信息
	/// </summary>
	public void ChangeTagToTalent()
    {
        if (ScanInfoManager.IsPropertyPanelOpen)
        {
            ScanInfoManager.TogglePropertyPanel(false);
        }

        ModuleTagManager.ChangeTagVisualState(ModuleTagManager.TagButtonList[1]);
        #region Event
        ClearModuleUIMoveEvent();
        switch (CurMachineLabModule)
        {
            case ModuleOfMachineLab.Transform:
                ExitCurModuleUIEvent += UIManager.UIMInstance.TransformModuleOffStage;
                break;
            case ModuleOfMachineLab.TalentPool:
                ExitCurModuleUIEvent += TalentPoolManager.TalentPoolUIOffStage;
                break;
        }
        UIManager.UIMInstance.CurTargetModule = ModuleOfMachineLab.TalentPool;
        CurMachineLabModule = ModuleOfMachineLab.TalentPool;
        ShowTargetModuleUIEvent += TalentPoolManager.TalentPoolUIOnStage;
        #endregion
        #region 调整相关UI
        if (WeightBarObj.activeInHierarchy)
        {
            WeightBarObj.transform.position = OnTalentWeightPos.position;
        }

        if (ScanInfoManager.IsPropertyPanelOpen)
        {
            ScanInfoManager.TotalPropertyPanel.transform.position = ScanInfoManager.OnTalnetStagePos.position;
        }
        
        KeyActionTipMng.ToggleSwitchWeaponDetailTip(false);
        #endregion

        ExecuteExitCurModuleUIEvent();
        ExecuteShowCurModuleUIEvent();


        m_CurTag = MACHINELAB_TAG.TALENT;
        // Leaves the gear panel module and enters the talent pool module in UIManager.
        UIManager.UIMInstance.LeaveCurModule(EquipGearPanle);
        UIManager.UIMInstance.EnterNewModule(TalentPoolManager);
    }

    public void TempCloseEquipDetailPanel()
    {
        EquipGearPanle.CloseEquipDetailPanle();
    }

    public void ClosePropertyPanel()
    {
        ScanInfoManager.ClosePropertyPanel();
    }

    public void ToggleElecBarVisible(bool toggle)
    {
        ElectricityBar.SetActive(toggle);
    }

    public void CloseInventoryDetailPanel()
    {
        EquipGearPanle.CloseInventoryDetailPanel();
    }

    public void CloseEquippedGearDetailPanel()
    {
        EquipGearPanle.CloseEquippedGearDetailPanel();
    }

    public void CheckAndChangeDetailPanelState()
    {
        EquipGearPanle.CheckAndChangeDetailPanelState();
    }

    public void PropertyPanelCheck()
    {
        if (InputManager.GetButtonDown("PropertyPanel"))
        {
            TogglePropertyPanel();
        }
    }
    #endregion

    /// <summary>
    /// Start exits with any input device; the Armory key is checked only with keyboard and mouse.
    /// Either way nothing happens while the working coroutine runs.
    /// </summary>
    public void CheckLeaveMachineLab()
    {
	    if (InputManager.GetButtonDown("Start"))
	    {
			if (m_IsLabOnWorking)
			{
				return;
			}
			UIManager.UIMInstance.LeaveCurUIModule();
		}
		else if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse)
		{
			if (m_IsLabOnWorking)
			{
				return;
			}
			if (InputManager.GetButtonDown("Armory"))
			{
				UIManager.UIMInstance.LeaveCurUIModule();
			}
		}
    }
    public void EnterScanInforByMap()
    {
	    ScanInfoManager.EnterByMap();
    }

    /// <summary>
    /// Shows the tips matching the current input device and, on first entry (tag NULL), opens the
    /// transform tab.
    /// </summary>
    void IUIModuleSwitcher.OnEnterThisModule()
    {
	    switch (InputManager.Ins.InputEquipmentType)
	    {
		    case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
			    ToggleTips(KnMTipsList, true);
			    ToggleTips(ControllerTipsList, false);
			    VirtualCursorManager.ToggleCursorVisible(true);
			    break;
		    case InputManager.TypeOfInputEquipment.Controller:
			    ToggleTips(KnMTipsList, false);
			    ToggleTips(ControllerTipsList, true);
			    VirtualCursorManager.ToggleCursorVisible(false);
			    break;
	    }
	    if (m_CurTag == MACHINELAB_TAG.NULL)
	    {
		    SwitchMainTag(MACHINELAB_TAG.TRANSFORM);
	    }
    }

    /// <summary>
    /// Passes the leave on to both child modules, then clears the event system's selected object.
    /// </summary>
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
	    ((IUIModuleSwitcher)EquipGearPanle).OnLeaveThisModule();
	    TalentPoolManager.OnLeaveThisModule();
	    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }

    string IUIModuleSwitcher.GetName()
    {
        return this.name;
    }
    /// <summary>
    /// activeModule is not used; the tips and cursor switch the same way whether or not this module
    /// is active.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
	    ToggleTips(KnMTipsList, false);
	    ToggleTips(ControllerTipsList, true);
	    VirtualCursorManager.ToggleCursorVisible(false);
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
	    ToggleTips(KnMTipsList, true);
	    ToggleTips(ControllerTipsList, false);
	    VirtualCursorManager.ToggleCursorVisible(true);
    }

    /// <summary>
    /// Sets every object in the list to the same active state; an empty list does nothing.
    /// </summary>
    protected void ToggleTips(List<GameObject> targetTips, bool toggle)
    {
	    for (int i = 0; i < targetTips.Count; i++)
	    {
		    targetTips[i].SetActive(toggle);
	    }
    }
}
