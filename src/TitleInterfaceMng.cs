/*
 * Runs the title screen. It hides its elements on start, reveals the root after three seconds, and
 * shows the logo, two randomly timed animations and the menu buttons once ShowTitle is called.
 * Button handlers start a new or continued game, open settings or credits, or quit.
 * CurTitleInterfaceModule records which layer is open, so LateUpdate routes Start and Cancel and
 * an input-device change reselects the right button. Whether a mid-run save exists is read once
 * into _showContinue, which decides which button gets controller focus and whether a fresh start
 * must be confirmed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using Rewired;
using PathologicalGames;
using static TotalMMManager;
using DG.Tweening;


public class TitleInterfaceMng : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance awoken replaces any earlier one.
	/// </summary>
	public static TitleInterfaceMng TitleInfMngIns;

	[Header("UI相关")]
	public 	Canvas			UICanvas;					//本项目UI使用的画布
	public 	Camera			UICamera;					//画布使用的相机，不同界面可能不同但相机本身是始终存在的
	[Tooltip("虚拟光标的UI父节点")]
	public 	Transform		VCursorParent;				//虚拟光标的UI父节点
	[Tooltip("")]
	public	SpawnPool		UIPool;						//UI的对象池管理

	[Header("动画表现相关")]
	[Tooltip("")]
	public	GameObject		RootObj;
	[Tooltip("Title Logo")]
	public	GameObject		TitleLogoObj;
	[SerializeField]
	protected	GameObject		TitleLogoChinaVer;
	[Tooltip("1号giz动画")]
	public	GameObject		GizAnim01;
	[Tooltip("2号giz动画")]
	public	GameObject		GizAnim02;
	protected	float 			m_NextTimeFor01 = 0;
	protected	float 			m_NextTimeFor02 = 0;
	[Tooltip("")]
	public 	GameObject		OpeningLogoSFXPre;
	protected SoundEffectObj LogoSFX;

	[Header("操作")]
	public 	CustomButton 	Btn_Continue;
	public	CustomButton	Btn_Start;
	public	CustomButton	Btn_Option;
	public	CustomButton	Btn_Quit;
	/// <summary>
	/// The panel is shown and hidden by scaling it to one or zero rather than by activating it, and
	/// ChangeToJS reads its x scale to tell whether it is open.
	/// </summary>
	public	GameObject		ProcessLostPanel;
	public	CustomButton	Btn_ConfirmLostProcess;
	public	CustomButton	Btn_CancelLostProcess;
	public	Text			Lab_LostProcessCaution;
	public	SettingMenu		OptionInterface;
	[Tooltip("")]
	public	bool			DisplayBtn;
	public	CustomButton_TMPText	Btn_Discord;
	public	CustomButton_TMPText	Btn_QQ;
	public	CustomButton_TMPText	Btn_Twitter;
	public	CustomButton_TMPText	Btn_Weibo;
	public 	CustomButton_TMPText	Btn_HealthyTip;
	public 	GameObject 		HealtyTip;
	public  Text			Lab_Option;
	[Tooltip("职员表")]
	public	CustomButton  	Btn_Credit;
	[Tooltip("")]
	public	GameObject	  	Cont_Credit;
	[Tooltip("")]
	public 	Text		  	Lab_Close;
	[Tooltip("手柄按键提示")]
	public	GameObject[]	JSTipsGroup;
	[Tooltip("键盘按键提示")]
	public	GameObject[]	KnMTipsGroup;
	[Tooltip("")]
	public	GameObject		OnStartSelect;
	[Tooltip("载入中遮罩，防止未完全载入载入关卡时点击start造成的未响应")]
	public	GameObject		LoadingMask;

	[Header("")]
	[SerializeField]
	protected			AutoQuitTip					m_AutoQuitTip;
	public				AutoQuitTip					QuitTip										{	get{return m_AutoQuitTip;}	}

	public				ModuleOfTitleInterface		CurTitleInterfaceModule					= ModuleOfTitleInterface.Origin;
	protected 			TechUpgradeUIData 			m_TechData							 	= new TechUpgradeUIData();
	private static 		string 						m_textDataPath01 						= "CSV/TextData/";
	private				bool						_showContinue;

	/// <summary>
	/// Origin is the main button list, Option the first settings page, OptionDetail a page opened
	/// inside the settings.
	/// </summary>
	public enum ModuleOfTitleInterface
	{
		Origin,
		Option,
		OptionDetail,

	}

	/// <summary>
	/// Non-null while a credits input check runs; OpenCredit uses this to avoid starting a second
	/// one.
	/// </summary>
	protected Coroutine m_CoroCreditInputCheck;

	void Awake () 
	{
		TitleInfMngIns 			= this;
	}

	void Start ()
	{
		// Both subscriptions are removed in OnDestroy, so the managers stop calling into this
		// screen once it is gone.
		UITextManager.Instance.OnLangChangeEvent += SetButtonText; 
		InputManager.Ins.OnSubTypeChange += OnInputTypeChange;
		// Language and saved settings are applied before InitInterfaceElement, whose SetButtonText
		// reads the current strings.
		TotalMMMng.SwitchLanguageByWindowsSystemLang();
		SettingRecordMng.GameSettingMngIns.ReadGameSetting();
		InitInterfaceElement();
		TechUpgradeUIData.InsTechData.InitData(TotalMMMng.CentralModuleTextData);

		switch(InputManager.Ins.InputEquipmentType)
		{
			case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
				ChangeToKnM();	
			break;

			case InputManager.TypeOfInputEquipment.Controller:
				ChangeToJS();
			break;
		}
	}

	void OnDestroy()
	{
		StopAllCoroutines();
		UITextManager.Instance.OnLangChangeEvent -= SetButtonText;
		InputManager.Ins.OnSubTypeChange -= OnInputTypeChange;
	}

	protected void SetButtonText()
	{
		Btn_Continue.RelText.text = Btn_Continue.RelTextOnPEnter.text = Btn_Continue.RelTextOnChoose.text = UITextManager.TitlePage_Continue;
		Btn_Start.RelText.text = Btn_Start.RelTextOnChoose.text = Btn_Start.RelTextOnPEnter.text = UITextManager.TitlePage_StartGame;
		Btn_ConfirmLostProcess.RelText.text = Btn_ConfirmLostProcess.RelTextOnPEnter.text = Btn_ConfirmLostProcess.RelTextOnChoose.text = UITextManager.Confirm;
		Btn_CancelLostProcess.RelText.text = Btn_CancelLostProcess.RelTextOnPEnter.text = Btn_CancelLostProcess.RelTextOnChoose.text = UITextManager.Cancel;
		Lab_LostProcessCaution.text	= UITextManager.TitlePage_LostProcessCation;
		Btn_Option.RelText.text = Btn_Option.RelTextOnChoose.text = Btn_Option.RelTextOnPEnter.text = UITextManager.TitlePage_Option;
		Btn_Quit.RelText.text = Btn_Quit.RelTextOnChoose.text = Btn_Quit.RelTextOnPEnter.text = UITextManager.TitlePage_QuitGame;
		Btn_Credit.RelText.text = Btn_Credit.RelTextOnChoose.text = Btn_Credit.RelTextOnPEnter.text = UITextManager.TitlePage_Credit;
		Lab_Option.text			= UITextManager.PM_Primary_Setting;
		Lab_Close.text			= UITextManager.UITip_Close;
	}

	//初始化界面元素
	protected void InitInterfaceElement()
	{
		// Everything starts hidden. DelayPlay shows RootObj after three seconds, while the buttons
		// appear only through ShowTitle's DelayShowButton.
		RootObj.SetActive(false);
		GizAnim01.SetActive(false);
		GizAnim02.SetActive(false);
		Btn_Start.gameObject.SetActive(false);
		Btn_Option.gameObject.SetActive(false);
		Btn_Quit.gameObject.SetActive(false);
		Btn_Discord.gameObject.SetActive(false);
		Btn_QQ.gameObject.SetActive(false);
		Btn_Twitter.gameObject.SetActive(false);
		Btn_Weibo.gameObject.SetActive(false);
		Btn_HealthyTip.gameObject.SetActive(false);
		Btn_Credit.gameObject.SetActive(false);
		Cont_Credit.gameObject.SetActive(false);
		SetButtonText();
		StartCoroutine(DelayPlay());
	}

	void LateUpdate()
	{
		// Either button steps back one layer. In Option the settings close only when CanDireQuit
		// allows it. In OptionDetail only the inner page closes, and the module is left unchanged
		// here. On Origin nothing happens.
		if(InputManager.GetButtonDown("Start") || InputManager.GetButtonDown("Cancel"))
		{
			switch(CurTitleInterfaceModule)
			{
				case ModuleOfTitleInterface.Origin:
				break;

				case ModuleOfTitleInterface.Option:
				if(OptionInterface.CanDireQuit())
				{
					OptionInterface.QuitAsGameTitleOptionPage();
					CurTitleInterfaceModule = ModuleOfTitleInterface.Origin;
				}
				break;

				case ModuleOfTitleInterface.OptionDetail:
				OptionInterface.CloseCurThirdPage();
				break;
			}
		}
	}

	IEnumerator DelayPlay()
	{
		yield return new WaitForSeconds(3f);
		RootObj.SetActive(true);
	}

	void DelayShowAllGizAnim()
	{
		// Each animation first appears after its own 3–5 second draw. WaitForGiz01NextShow and
		// WaitForGiz02NextShow hide one and schedule its next showing 5–6.5 seconds later.
		m_NextTimeFor01 = Random.Range(3f, 5f);
		m_NextTimeFor02 = Random.Range(3f, 5f);
		StartCoroutine(DelayShowGiz01());
		StartCoroutine(DelayShowGiz02());
	}

	IEnumerator DelayShowGiz01()
	{
		yield return new WaitForSeconds(m_NextTimeFor01);
		GizAnim01.SetActive(true);
	}

	IEnumerator DelayShowGiz02()
	{
		yield return new WaitForSeconds(m_NextTimeFor02);
		GizAnim02.SetActive(true);
	}

	public void PlayLogoSFX()
	{
		LogoSFX = AudioManager.PlaySoundEffectWithOverride(OpeningLogoSFXPre, transform.position);
	}

	public void ShowTitle()
	{
		TitleLogoObj.SetActive(true);
		DelayShowAllGizAnim();
		StartCoroutine(DelayShowButton());
	}

	//让giz1号在下次时间到达时显示
	public void WaitForGiz01NextShow()
	{
		GizAnim01.SetActive(false);
		m_NextTimeFor01 = Random.Range(5f, 6.5f);
		StartCoroutine(DelayShowGiz01());

	}

	//让giz2号在下次时间到达时显示
	public void WaitForGiz02NextShow()
	{
		GizAnim02.SetActive(false);
		m_NextTimeFor02 = Random.Range(5f, 6.5f);
		StartCoroutine(DelayShowGiz02());
	}

	IEnumerator DelayShowButton()
	{
		// The save check runs before the one-second wait and is cached, so later handlers reuse
		// this answer.
		_showContinue = MidwaySaveManager.PreMidSave();
		yield return new WaitForSeconds(1f);
		//物理层的“继续游戏”按钮是否显示取决于是否有过旧中段存档
		if(_showContinue)
		{
			Btn_Continue.gameObject.SetActive(true);
			// Navigation is a struct, so it is copied, edited and assigned back; Up from Start
			// leads to Continue only while Continue is visible.
			var temp01 = Btn_Start.navigation;
			temp01.selectOnUp = Btn_Continue;
			Btn_Start.navigation = temp01;
		}
		else
		{
			Btn_Continue.gameObject.SetActive(false);
			var temp01 = Btn_Start.navigation;
			temp01.selectOnUp = null;
			Btn_Start.navigation = temp01;
		}
		Btn_Start.gameObject.SetActive(true);
		Btn_Option.gameObject.SetActive(true);
		Btn_Credit.gameObject.SetActive(true);
		Btn_Quit.gameObject.SetActive(true);

		StandardInputModule.ClearCurSelectObj();
		// With a controller a button must hold focus: Continue when there is a save, otherwise
		// Start. With keyboard and mouse, hover and selection are cleared so no button shows as
		// chosen.
		if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
		{
			StandardInputModule.ClearCurPEnterObj(-1);
			if(_showContinue)
			{
				Btn_Continue.Select();
			}
			else
			{
				Btn_Start.Select();
			}
		}
		else
		{
			StandardInputModule.ClearCurPEnterObj(-1);
			StandardInputModule.ClearCurSelectObj();
		}

		if(DisplayBtn)
		{
			Btn_Discord.gameObject.SetActive(true);
			Btn_QQ.gameObject.SetActive(true);
			Btn_Twitter.gameObject.SetActive(true);
		}
	}

	//continue game
	public void ContinueGame()
	{
		TotalMMManager.StartByContinue = true;
		StartGame();
	}

	//开始游戏
	public void BtnFunc_StartGame()
	{
		// With a save present, a fresh start first opens the confirmation panel, focusing Confirm
		// for controllers. BtnFunc_ConfirmLostProcess then starts without continuing, and
		// BtnFunc_CancelLostProcess hides the panel and returns focus to Continue.
		if(_showContinue)
		{
			ProcessLostPanel.transform.localScale = Vector3.one;
			if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
			{
				TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_ConfirmLostProcess.gameObject);
			}
		}
		else
		{
			TotalMMManager.StartByContinue = false;
			StartGame();
		}
	}

	public void BtnFunc_ConfirmLostProcess()
	{
		TotalMMManager.StartByContinue = false;
		StartGame();
	}

	public void BtnFunc_CancelLostProcess()
	{
		ProcessLostPanel.transform.localScale = Vector3.zero;
		TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_Continue.gameObject);
	}

	protected void StartGame()
	{
		// The credits check is stopped first so it no longer polls input.
		if(m_CoroCreditInputCheck != null)
		{
			StopCoroutine(m_CoroCreditInputCheck);
			m_CoroCreditInputCheck = null;
		}		
		// LoadScene completes at the next frame, so the steps below still run in this one.
		SceneManager.LoadScene("LoadingScene");
		TotalMMMng.CurBaseScene = GameBaseScene.LoadingScene;
		VirtualCursorManager.VCursorMngIns.DespawnCurrentCursor();
		// Only set once PlayLogoSFX has played the sound.
		if(LogoSFX)
		{
			LogoSFX.StopAndDespawnSFX();
		}
	}

	//打开设置界面
	public void OpenOption()
	{
		// Selection is cleared so a title button does not stay focused behind the settings page.
		TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
		OptionInterface.BeOpenedAsTitlePageOption();
		CurTitleInterfaceModule = ModuleOfTitleInterface.Option;
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	public void OpenCredit()
	{
		TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
		Cont_Credit.SetActive(true);
		// This guard keeps one check running when the credits are opened again while already open.
		if(m_CoroCreditInputCheck == null)
		{
			m_CoroCreditInputCheck = StartCoroutine(CreditInputCheck());
		}
	}

	public void CloseCredit()
	{
		Cont_Credit.SetActive(false);
		if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
		{
			if(_showContinue)
			{
				TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_Continue.gameObject);
				Btn_Continue.Select();
			}
			else
			{
				TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Btn_Start.gameObject);
			}
		}
		// Clearing the handle lets the next OpenCredit start a fresh check.
		m_CoroCreditInputCheck = null;
	}

	protected	IEnumerator	CreditInputCheck()
	{
		// The loop yields before its first check, so a Start or Select pressed in the frame that
		// opened the credits does not close them at once.
		do{
			yield return null;
		}while(!InputManager.GetButtonDown("Start") && !InputManager.GetButtonDown("Select"));
		CloseCredit();		
	}

	public void OnInputTypeChange()
	{
		// Hover, selection and input axes are reset first so input from the old device is not
		// carried over.
		StandardInputModule.ClearCurPEnterObj(-1);
		StandardInputModule.ClearCurSelectObj();
		UnityEngine.Input.ResetInputAxes();
		switch(InputManager.Ins.InputEquipmentType)
		{
			case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
				ChangeToKnM();
			break;
			case InputManager.TypeOfInputEquipment.Controller:
				ChangeToJS();
			break;
		}
	}

	/// <summary>
	/// Shows keyboard tips, hides controller tips and leaves no button hovered or selected.
	/// </summary>
	protected void ChangeToKnM()
	{
		for(int i=0; i<JSTipsGroup.Length; i++)
		{
			JSTipsGroup[i].SetActive(false);
		}
		for(int i=0; i<KnMTipsGroup.Length; i++)
		{
			KnMTipsGroup[i].SetActive(true);
		}
		StandardInputModule.ClearCurPEnterObj(-1);
		StandardInputModule.ClearCurSelectObj();
	}

	protected void ChangeToJS()
	{
		for(int i=0; i<JSTipsGroup.Length; i++)
		{
			JSTipsGroup[i].SetActive(true);
		}
		for(int i=0; i<KnMTipsGroup.Length; i++)
		{
			KnMTipsGroup[i].SetActive(false);
		}

		switch(CurTitleInterfaceModule)
		{
			case ModuleOfTitleInterface.Origin:
				// Zero x scale means the confirmation panel is closed; the isActiveAndEnabled
				// check avoids selecting before DelayShowButton has shown the buttons.
				if(ProcessLostPanel.transform.localScale.x == 0)
				{
					if(Btn_Start.isActiveAndEnabled)
					{
						if(_showContinue)
						{
							Btn_Continue.Select();
						}
						else
						{
							Btn_Start.Select();
						}
					}				
				}
				else
				{
					Btn_ConfirmLostProcess.Select();
				}
			break;
			case ModuleOfTitleInterface.Option:
				OptionInterface.Btn_GameSetting.Select();
			break;
			case ModuleOfTitleInterface.OptionDetail:
				// The graphics settings page gets no default selection.
				switch(OptionInterface.CurPage)
				{
					case SettingMenu.CUR_PAGE.GRAPH_SETTING:
					break;
					case SettingMenu.CUR_PAGE.GAME_SETTING:
						OptionInterface.Btn_DefSelect_GameSetting.Select();
					break;
					case SettingMenu.CUR_PAGE.SOUND_SETTING:
						OptionInterface.Btn_DefSelect_SoundSetting.Select();
					break;
				}
			break;
		}
	}

	/// <summary>
	/// Each link handler passes a fixed address to Application.OpenURL, which opens it outside the
	/// game.
	/// </summary>
	public void OpenCommunityURL01()
	{
		Application.OpenURL("www.baidu.com");
	}

	public void OpenCommunityURL02()
	{
		Application.OpenURL("www.baidu.com");
	}

	public void OpenWeibo()
	{
		Application.OpenURL("https://store.steampowered.com/app/1167100/_/");
	}

	public void OpenDiscord()
	{
		Application.OpenURL("https://discord.com/invite/EXAMPLE_INVITE");
	}

	public void OpenQQ()
	{
		Application.OpenURL("https://qm.qq.com/cgi-bin/qm/qr?k=QQ_GROUP_KEY&jump_from=webapi");
	}

	public void OpenTwitter()
	{
		Application.OpenURL("https://twitter.com/example_account");
	}	
}
