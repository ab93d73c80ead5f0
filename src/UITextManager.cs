/*
 * Loads a CSV table of UI strings once and copies the current language's column into the public
 * static string fields by reflection, one field per row key. The static constructor fills the
 * fields on first use of the type, and Awake fills them again with the game language current at
 * that point. Awake also keeps a single instance. LangChange refills every field and then raises
 * OnLangChangeEvent on the lazily created persistent Instance. GetUITextDataByID returns whole raw
 * rows for text keyed by a number instead of by field name.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 界面文本管理：从文本表 CSV/TextData/UIText 读取当前语言的界面文本（每个文本键一个静态字段），切换语言时刷新并通知
/// </summary>
public class UITextManager : MonoBehaviour
{
    // 与 TotalMMManager.LanguageOfGame 顺序一致
    public enum LangSelect
    {
        Chinese = 0,
        English = 1,
        Japanese = 2,
        Italy = 3,
        Spain = 4,
        Portugal = 5,
        Germany = 6,
        France = 7,
        SouthKorea = 8,
    }

    /// <summary>
    /// Path passed to CSVLoader.ReadCSV on first use.
    /// </summary>
    private const string TextDataPath = "CSV/TextData/UIText";

    protected static UITextManager m_Instance;
    // 表格：[行][列]，列0为文本键或数字ID，列1起为各语言
    protected static string[][] m_TextData;

    /// <summary>
    /// Instance event; the static LangChange raises it through Instance, creating the manager if
    /// none exists.
    /// </summary>
    public event Action OnLangChangeEvent;

    public static UITextManager Instance
    {
        get
        {
            // First access creates a GameObject marked DontDestroyOnLoad, so the manager survives
            // scene loads; AddComponent runs its Awake at once, which already sets m_Instance.
            if (m_Instance == null)
            {
                GameObject go = new GameObject("UITextManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<UITextManager>();
            }
            return m_Instance;
        }
    }

    #region 界面文本
    /// <summary>
    /// Field names must equal the column 0 keys exactly; a row with no matching public static
    /// string field is skipped, and a field with no row keeps its previous value.
    /// </summary>
    public static string ActionCauseOWNeedRbEquip, ActionCauseOWNeedUnloadAP, AllArmorPiecesWillBeUnloadNum, ArmorBox;
    public static string Armory, Automata, Cancel, CantEquipTip, ChangeSide, Confirm, Confirm2RemoveEffect;
    public static string ConfirmAndClose, CoreBox, DetailInfor, EngineBox, EquipActiveSkill, EquipPassiveSkill;
    public static string ExpectShieldNumAfterAction, ExtraWeight, Fortess, Gen, HeatDiss, HeatPower, NeedMoreRoom;
    public static string NoChipNow, NoEnoughCash, NoFixedTalentNow, NoRandomTalentNow, NoSpaceTip, NormalDestroyAlter;
    public static string Or, OverWeightTip, OverWeightWillNeed2UnloadArmorPieces, PressUnlockText, Recycle, Refresh;
    public static string RemainSelectableNotEnough, RemainSelectableNum, RemainUnlockPoint, Remove, ResetSystem;
    public static string RoomSystem, SLEffect, Skill, SkillCost, SkillLv2, SkillLv3, Store, StoreCost, TriggerType;
    public static string UnlockPreview, Unlocked, WarfareSystem, WeaponBox;
    public static string BattleTip_UneffectAtk;
    public static string ED_Armor_CurStruct, ED_Armor_DmgAvoid, ED_Armor_Mass, ED_Armor_MaxShield, ED_Armor_MaxSturct;
    public static string ED_Core_EleLim, ED_Core_EleRec, ED_Core_Mass, ED_Engine_Mass, ED_Engine_MaxCarry;
    public static string ED_Engine_MaxSpd, ED_Engine_MinSpd, ED_Equipped, ED_Weapon_AtkSpd, ED_Weapon_CritChance;
    public static string ED_Weapon_Dmg, ED_Weapon_HeatInc, ED_Weapon_HeatTime, ED_Weapon_Mass, ED_Weapon_RotateSpd;
    public static string ELv_Classified, ELv_General, ELv_Superior, ELv_Titan;
    public static string HardLv_Challenge, HardLv_Hard, HardLv_Hardcore, HardLv_Normal, HardLv_Title, HardLv_UnlockCond;
    public static string MainUI_SkillTag, MainUI_TranTag;
    public static string MidSave_HallCaution, MidSave_InBattleLeaveTip, MidSave_ResumeProcess, MidSave_SaveNQuit;
    public static string NPC_RandomBlackSmith_HighRate;
    public static string PM_Primary_BackToHall, PM_Primary_Help, PM_Primary_OnPause, PM_Primary_QuitGame;
    public static string PM_Primary_Resume, PM_Primary_Setting, PM_Sec_Back, PM_Sec_Confirm, PM_Sec_GameSetting;
    public static string PM_Sec_GameSetting_AlwaysOff, PM_Sec_GameSetting_AlwaysOn, PM_Sec_GameSetting_CameraShake;
    public static string PM_Sec_GameSetting_DisBattleInfor, PM_Sec_GameSetting_DisPlayWeaponHUD;
    public static string PM_Sec_GameSetting_DisplayEnemyPos, PM_Sec_GameSetting_HPDisplay;
    public static string PM_Sec_GameSetting_LanguageTitle, PM_Sec_GameSetting_OnlyNotFull;
    public static string PM_Sec_GameSetting_OnlyWhenHurt, PM_Sec_GameSetting_UseController, PM_Sec_GraphSetting;
    public static string PM_Sec_GraphSetting_FullScreen, PM_Sec_GraphSetting_Resolution, PM_Sec_GraphSetting_VSync;
    public static string PM_Sec_IfComfirmChange, PM_Sec_KeySetting, PM_Sec_KeySetting_ActiveCool;
    public static string PM_Sec_KeySetting_BodySkill, PM_Sec_KeySetting_Conflict, PM_Sec_KeySetting_EngineSkill;
    public static string PM_Sec_KeySetting_Fire, PM_Sec_KeySetting_HorLeft, PM_Sec_KeySetting_HorRight;
    public static string PM_Sec_KeySetting_Interact, PM_Sec_KeySetting_Map, PM_Sec_KeySetting_PropPanel;
    public static string PM_Sec_KeySetting_SwitchWeapon, PM_Sec_KeySetting_VerBack, PM_Sec_KeySetting_VerFor;
    public static string PM_Sec_KeySetting_WaitInput, PM_Sec_SoundSetting, PM_Sec_SoundSetting_BGMVol;
    public static string PM_Sec_SoundSetting_MasterVol, PM_Sec_SoundSetting_SEVol, PM_Sec_UseDefValue;
    public static string PlayDetail_AbilityDes, PlayDetail_AbilityLv, PlayDetail_AbilitySth, PlayDetail_ActDissHeatCD;
    public static string PlayDetail_ActDissHeatRate, PlayDetail_AdvanPAb, PlayDetail_BasicPAb, PlayDetail_Chip;
    public static string PlayDetail_CritChance, PlayDetail_CritDmg, PlayDetail_DmgAvoid, PlayDetail_ElecRecSpd;
    public static string PlayDetail_HeatSpd, PlayDetail_HeatTime, PlayDetail_MoveSpd, PlayDetail_Properties;
    public static string PlayDetail_RotateSpd, PlayDetail_StatusPanel, PlayDetail_WeaponAtkSpd, PlayDetail_WeaponDmg;
    public static string PlayDetail_WeightPunish;
    public static string SubSkill_AdvanSkill, SubSkill_BasicSkill, SubSkill_Chip;
    public static string SubTran_AdjustShieldButton, SubTran_EquipButton, SubTran_SelectWeaponSlot, SubTran_UnloadButton;
    public static string TitlePage_Continue, TitlePage_Credit, TitlePage_LostProcessCation, TitlePage_Option;
    public static string TitlePage_QuitGame, TitlePage_StartGame;
    public static string TriggerType_Auto, TriggerType_Charge, TriggerType_Semi;
    public static string TutCont_AAb_AAbLv, TutCont_AAb_AAbStrDes, TutCont_Aromr_AbilityDes, TutCont_Aromr_AromrDes;
    public static string TutCont_Aromr_ShieldDes, TutCont_Aromr_StructDes, TutCont_BaseIntro_MachineDetail;
    public static string TutCont_BaseIntro_RobotDescript, TutCont_Core_CoreDes, TutCont_Core_ElecDes;
    public static string TutCont_Engine_EngineDes, TutCont_Engine_OverDrive, TutCont_Engine_Skill, TutCont_Map_MapDes;
    public static string TutCont_Map_TransDes, TutCont_Weapon_ActiveDissHeat, TutCont_Weapon_HeatDes;
    public static string TutCont_Weapon_OverHeat, TutCont_Weapon_SwDes, TutCont_Weapon_WeaponDes;
    public static string TutCont_Weight_WeightDes, TutCont_Weight_WeightPunish;
    public static string TutTag_Armor, TutTag_BaseIntro, TutTag_CarryWeight, TutTag_Core, TutTag_Engine;
    public static string TutTag_MapTransport, TutTag_Weapon;
    public static string TutorialObjective_EnterRightRoom, TutorialObjective_EscapeLaser, TutorialObjective_GetCoin;
    public static string TutorialObjective_InstallAbility, TutorialObjective_InstallGear;
    public static string TutorialObjective_OpenMapAndTransport, TutorialObjective_TakeAllGear;
    public static string UITip_Close, UITip_DowngradeNUninstall, UITip_ExchangeWeapon, UITip_ShowOverview;
    public static string UITip_ShowTutor, UITip_Transport, UITip_UpgradeNInstall;
    public static string UnlockEquip_Title;
    public static string UnlockPAb_KeyTip, UnlockPAb_Title;
    #endregion

    static UITextManager()
    {
        // Runs before the first static member is accessed; it uses TotalMMManager's language if
        // that manager exists, otherwise Chinese.
        FillAllText(GetGameLang());
    }

    void Awake()
    {
        // A duplicate manager destroys its own GameObject, and the first instance stays.
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_Instance = this;
        // Refilled because the game language may have been set after the static constructor ran.
        FillAllText(GetGameLang());
    }

    /// <summary>
    /// 切换语言：刷新全部文本并通知界面
    /// </summary>
    public static void LangChange(LangSelect lang)
    {
        FillAllText(lang);
        // Fields are filled before notifying, so listeners read the new text.
        Instance.OnLangChangeEvent?.Invoke();
    }

    /// <summary>
    /// 按数字ID取一行文本（[语言序号+1]为该语言文本），无此ID时返回null
    /// </summary>
    public string[] GetUITextDataByID(int id)
    {
        // IDs are compared as text: 12 matches "12" but not "012".
        string key = id.ToString();
        string[][] data = LoadTextData();
        // Starts at row 1, skipping the header row.
        for (int i = 1; i < data.Length; i++)
        {
            // Only '\n' is trimmed from both ends of the key; other whitespace stays part of it.
            if (data[i] != null && data[i][0].Trim('\n') == key)
            {
                return data[i];
            }
        }
        // A missing ID logs a message and returns null, so callers must check the result.
        Debug.Log("无法找到对应ID : " + id);
        return null;
    }

    protected static LangSelect GetGameLang()
    {
        // The language value is cast directly, so both enums must keep the same order; before
        // TotalMMManager exists, Chinese is assumed.
        return TotalMMManager.TotalMMMng != null ? (LangSelect)TotalMMManager.TotalMMMng.GameLanguage : LangSelect.Chinese;
    }

    protected static string[][] LoadTextData()
    {
        // Read once and cached for all later fills and lookups.
        if (m_TextData == null)
        {
            m_TextData = CSVLoader.ReadCSV(TextDataPath);
        }
        return m_TextData;
    }

    // 每个文本键写入同名静态字段；该语言为空时用英文
    protected static void FillAllText(LangSelect lang)
    {
        // Column 0 is the key, so Japanese (2) reads column 3.
        int column = (int)lang + 1;
        string[][] data = LoadTextData();
        for (int i = 1; i < data.Length; i++)
        {
            string[] row = data[i];
            // Rows shorter than 3 cells are skipped because the English fallback in column 2 must
            // exist.
            if (row == null || row.Length < 3)
            {
                continue;
            }
            // The key is looked up among public static fields by its exact name.
            FieldInfo field = typeof(UITextManager).GetField(row[0].Trim('\n'), BindingFlags.Public | BindingFlags.Static);
            if (field != null && field.FieldType == typeof(string))
            {
                // A column past the end of the row or an empty cell falls back to English;
                // SouthKorea (column 9) on a 5-cell row takes column 2.
                string text = column < row.Length && row[column] != "" ? row[column] : row[2];
                field.SetValue(null, text);
            }
        }
    }
}
