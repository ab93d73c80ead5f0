/*
 * Keeps the game settings in one file under the persistent data path and moves them between that
 * file and the current scene's settings menu. Saving reads every value from the menu's game, sound
 * and graph sub-pages into private fields, copies them into the static CurGameSettingData struct
 * and writes a GameSettingData built from it. Reading loads the file into CurReadGSettingData and
 * pushes it to the menu. When no file exists, the sub-pages take their defaults, the language
 * follows the system language, and that result is saved and pushed to the menu. The menu is looked
 * up again by scene on each of these calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.IO;

public class SettingRecordMng : MonoBehaviour
{
	#region 基础配置

	public static SettingRecordMng GameSettingMngIns;

	/// <summary>
	/// 设置的结构
	/// </summary>
	public struct SettingDataStruct 
	{
		//UI显示相关的
		public bool IfShowWeaponHUD;  //是否展示武器HUD
		public bool IfShowEnemyHP;  //是否展示敌人的HP条
		public bool IfShownBattleInfo;  //是否展示战斗信息
		public int LanguageIndex;  //语言序号
		public int EnemyHPDisplayindex;  //敌人HP显示方式序号
		public bool IfShowEnemyPos;  //是否展示敌人位置
		public bool UseController;  //使用手柄
		public bool ToggleCameraShake;  //使用镜头震动

		//声音相关的
		public float TotalVolume;
		public float SEVolume;
		public float MusicVolume;

		//图形相关的
		public bool IfFullScreen; //是否全屏
		public bool IfVSync;  //是否开启垂直同步
		/// <summary>
		/// Holds the resolution selector's caption text, not an index number.
		/// </summary>
		public string ResolutionIndex;  //分辨率下标
	}

	/// <summary>
	/// 当前游戏设置页
	/// </summary>
	private SettingMenu CurrentGameSettingMenu;


	#endregion

	#region UI显示相关的
	/// <summary>
	/// 是否展示武器HUD
	/// </summary>
	private bool IfShowWeaponHUD;
	/// <summary>
	/// 是否展示敌人的HP条
	/// </summary>
	private bool IfShowEnemyHP;
	/// <summary>
	/// 是否展示战斗信息
	/// </summary>
	private bool IfShowBattleInfo;
	/// <summary>
	/// 语言Index
	/// </summary>
	private int _languageIndex;
	/// <summary>
	/// 敌人HP显示方式Index
	/// </summary>
	private int _enemyHPIndex;
	/// <summary>
	/// 是否展示敌人位置
	/// </summary>
	private bool _ifShowEnemyPos;
	/// <summary>
	/// 使用手柄
	/// </summary>
	private bool _useController;
	/// <summary>
	/// 是否展示屏幕震动
	/// </summary>
	private bool _toggleCameraShake;

	#endregion

	#region 声音相关参数
	/// <summary>
	///总音量
	/// </summary>
	private float TotalVolume;
	/// <summary>
	///音乐音量
	/// </summary>
	private float MusicVolume;
	/// <summary>
	///音效
	/// </summary>
	private float SEVolume;
	#endregion

	#region 图像相关设置
	/// <summary>
	/// 是否全屏
	/// </summary>
	private bool IfFullScreen;
	/// <summary>
	/// 是否开启垂直同步
	/// </summary>
	private bool IfVSync;
	/// <summary>
	/// 纵横比下标
	/// </summary>
	private int AspectRatioIndex;
	/// <summary>
	/// 分辨率
	/// </summary>
	private string ResolutionStr;
	#endregion

	void Awake()
	{
		// Kept across scene loads, so the title and main level scenes share this one instance.
		GameSettingMngIns = this;
		DontDestroyOnLoad(this.gameObject);
	}






	#region 存储相关的

	/// <summary>
	/// Static, so it keeps the last gathered settings for code that has no reference to the
	/// instance.
	/// </summary>
	public static SettingDataStruct CurGameSettingData;

	/// <summary>
	/// Set only by ReadGameSetting when the settings file exists.
	/// </summary>
	private MMArchiveData.GameSettingData m_curReadGSettingData;
	public MMArchiveData.GameSettingData CurReadGSettingData {
		get { return m_curReadGSettingData; }
	}

	/// <summary>
	/// Only the title and main level scenes set a menu; in any other scene the previously found
	/// menu stays in use.
	/// </summary>
	protected void GetCurGameSettingPage()
	{
		switch (TotalMMManager.TotalMMMng.CurBaseScene)
		{
			case TotalMMManager.GameBaseScene.TitleScene:
			CurrentGameSettingMenu = TitleInterfaceMng.TitleInfMngIns.OptionInterface;
			break;

			case TotalMMManager.GameBaseScene.MainLevel:
			CurrentGameSettingMenu = MainPauseMenu.InsMenu.Second_SettingPage;
			break;
		}
	}

	/// <summary>
	/// 获取当前游戏设置
	/// </summary>
	public void GetCurGameSetting()
	{
		GetCurGameSettingPage();
		IfShowWeaponHUD = CurrentGameSettingMenu.SubPage_GameSettingRoot.IfShowWeaponHUD;
		IfShowBattleInfo = CurrentGameSettingMenu.SubPage_GameSettingRoot.IfShowBattleInfo;
		_languageIndex = CurrentGameSettingMenu.SubPage_GameSettingRoot.LanguageIndex;
		_enemyHPIndex = CurrentGameSettingMenu.SubPage_GameSettingRoot.EnemyHPDisplayIndex;
		_ifShowEnemyPos = CurrentGameSettingMenu.SubPage_GameSettingRoot.IfShowEnemyPos;
		// Controller and camera shake come straight from the toggles' isOn states, as the full
		// screen and VSync values below do.
		_useController = CurrentGameSettingMenu.SubPage_GameSettingRoot.ToggleController.isOn;
		_toggleCameraShake = CurrentGameSettingMenu.SubPage_GameSettingRoot.ToggleCameraShake.isOn;

		TotalVolume = CurrentGameSettingMenu.SubPage_SoundSettingRoot.TotalVolumeV;
		MusicVolume = CurrentGameSettingMenu.SubPage_SoundSettingRoot.MusicVolumeV;
		SEVolume = CurrentGameSettingMenu.SubPage_SoundSettingRoot.SEVolumeV;

		IfFullScreen = CurrentGameSettingMenu.SubPage_GraphSettingRoot.ToggleFullScreen.isOn;
		IfVSync = CurrentGameSettingMenu.SubPage_GraphSettingRoot.ToggleVSync.isOn;
		// The resolution is taken from the text the dropdown currently shows.
		ResolutionStr = CurrentGameSettingMenu.SubPage_GraphSettingRoot.ResolutionSelector.captionText.text;

		// The struct is refreshed only through this call, so CurGameSettingData changes only when
		// GetCurGameSetting runs.
		UpdateGameSettingStruct();
	}

	/// <summary>
	/// 更新游戏设置参数
	/// </summary>
	private void UpdateGameSettingStruct()
	{
		CurGameSettingData.IfShowWeaponHUD = IfShowWeaponHUD;
		CurGameSettingData.IfShowEnemyHP = IfShowEnemyHP;
		CurGameSettingData.IfShownBattleInfo = IfShowBattleInfo;
		CurGameSettingData.LanguageIndex = _languageIndex;
		CurGameSettingData.EnemyHPDisplayindex = _enemyHPIndex;
		CurGameSettingData.IfShowEnemyPos = _ifShowEnemyPos;
		CurGameSettingData.UseController = _useController;
		CurGameSettingData.ToggleCameraShake = _toggleCameraShake;

		CurGameSettingData.TotalVolume = TotalVolume;
		CurGameSettingData.MusicVolume = MusicVolume;
		CurGameSettingData.SEVolume = SEVolume;

		CurGameSettingData.IfFullScreen = IfFullScreen;
		CurGameSettingData.IfVSync = IfVSync;
		CurGameSettingData.ResolutionIndex = ResolutionStr;

	}

	/// <summary>
	/// 保存当前游戏设置
	/// </summary>
	public void SaveGameSetting()
	{
		// Reads the menu first, so what is written is what the menu shows at this moment.
		GetCurGameSetting();

		string folderPath = Application.persistentDataPath + "/GameSetting";
		IOHelper.CreateDirectory(folderPath);
		string filePath = folderPath + "/MMGameSetting.sav";

		MMArchiveData.GameSettingData data = new MMArchiveData.GameSettingData();
		data.UpdateGameSettingData(CurGameSettingData);

		// Writes a GameSettingData built from the struct, not the struct itself, to the same path
		// ReadGameSetting checks.
		IOHelper.SetData(filePath, data);
	}

	/// <summary>
	/// Both branches end by pushing values to the current scene's menu, so that menu must exist.
	/// </summary>
	public void ReadGameSetting()
	{
		string folderPath = Application.persistentDataPath + "/GameSetting";
		IOHelper.CreateDirectory(folderPath);
		string filePath = folderPath + "/MMGameSetting.sav";

		// 如果已经存在了存储文件，那么从文件中获取数据
		if (IOHelper.IsFileExists(filePath))
		{
			// The result is cast with as, so a file holding another type yields null.
			m_curReadGSettingData = IOHelper.GetData(filePath, typeof(MMArchiveData.GameSettingData)) 
				as MMArchiveData.GameSettingData;

			UpdateGameSettingByDataFile();
		}
		//否则，初始化一个新的设置文件
		else
		{
			UseDefaultSettingThenSaveAndRead();
		}
	}

	private void UseDefaultSettingThenSaveAndRead()
	{
		GetCurGameSettingPage();
		// Defaults go into the menu's sub-pages first, and SaveGameSetting then reads them back
		// from there.
		CurrentGameSettingMenu.SubPage_GameSettingRoot.UseDefValue();
		CurrentGameSettingMenu.SubPage_SoundSettingRoot.UseDefValue();
		CurrentGameSettingMenu.SubPage_GraphSettingRoot.UseDefValue();

		// The language is switched after the defaults are applied and before the save.
		TotalMMManager.TotalMMMng.SwitchLanguageByWindowsSystemLang();

		SaveGameSetting();

		// A fresh GameSettingData is built from the struct SaveGameSetting just refreshed;
		// m_curReadGSettingData is not set on this path.
		MMArchiveData.GameSettingData data = new MMArchiveData.GameSettingData();
		data.UpdateGameSettingData(CurGameSettingData);

		data.UpdateGameSettingData(CurGameSettingData);
		CurrentGameSettingMenu.UpdateCurSituationBySettingFile(data);
	}

	public void UpdateGameSettingByDataFile()
	{
		GetCurGameSettingPage();
		// Passes the record read from the file, which is null until ReadGameSetting has found a
		// file.
		CurrentGameSettingMenu.UpdateCurSituationBySettingFile(m_curReadGSettingData);
	}

	#endregion
}
