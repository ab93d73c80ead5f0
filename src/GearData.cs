/*
 * Loads the four equipment tables (weapon, armor, engine, core) from Resources text assets, turns
 * each row into a typed entry keyed by its integer id, and then fills in localized text from a
 * GearTextData source. The constructor registers one instance as the static _gearData, and every
 * static member goes through it, so a GearData must be constructed before InitData or any getter
 * runs. InitData reads raw rows into EquipDataDict and maps each table's header names to column
 * indices. It then parses the rows into WeaponDataDic, ArmorDataDic, EngineDataDic and CoreDataDic
 * and writes the current language's names and descriptions into them. The millions digit of an id
 * (id / 1000000) decides which dictionary and parser apply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
public class GearData 
{
    /// <summary>
    /// Shared instance set by the first constructor call; later constructions leave it pointing at
    /// the first object.
    /// </summary>
    public static GearData _gearData;
    /// <summary>
    /// 每一行数据，每条数据以'|'分隔，
    /// </summary>
    private string[][] EDataArray;
 
    /// <summary>
    /// Raw lines of the table read most recently, split on carriage returns; each ReadEquipmentCSV
    /// call replaces them.
    /// </summary>
    private string[] ELineArray;

    /// <summary>
    /// 改为始终指向当前语言的情况，获取词条时更加方便
    /// </summary>
    private GearTextData m_gearTextData;
    /// <summary>
    /// Scratch slots for the Update*Data methods, which read an entry, change its text and store it
    /// back; the parser uses same-named locals instead of these.
    /// </summary>
    private WeaponData weaponData;
    private ArmorData armorData;
    private EngineData engineData;
    private CoreData coreData;


    #region 读表名称的定义
    private const string _sGGearID = "ID";
    /// <summary>
    /// 会显示在投影仪的名称,包括火箭炮。
    /// 投影仪上较短， 格斗UI上较长。 
    /// 光标在UI上的显示文字 与其相同。
    /// </summary>
    private const string _sGNameInProjector = "NameInPro";
    /// <summary>
    /// 格斗场 UI左上角实时显示的名称
    /// </summary>
    private const string _sGName = "Name";
    private const string _sGGenre = "Genre";
    /// <summary>
    /// Quality, Mass and NeedUnlock are looked up by these names in the header of each of the four
    /// tables.
    /// </summary>
    private const string _sGQuality = "Quality";
    /// <summary>
    /// 通过uiTag隐藏
    /// </summary>
    private const string _sGMass = "Mass";
    private const string _sGNeedUnlock = "NeedUnlock";

    /// <summary>
    /// Column indices found by the header scan; these starting numbers are kept only when a table's
    /// header lacks the matching name. _quality and _mass are reassigned by every table read, so
    /// each table's result is saved in the two arrays below.
    /// </summary>
    private byte _quality = 4;
    private byte _mass = 5;
    /// <summary>
    /// Indexed by (int)READ_TYPE, one slot per table; the parse methods read the quality and mass
    /// column positions from here, not from _quality and _mass.
    /// </summary>
    private byte[] _typeQuality = new byte[4];
    private byte[] _typeMass = new byte[4];


    #region 武器

    #region 数据字段名称

    private const string _sWDamage = "Damage";
    private const string _sWAtkRate = "AtkRate";
    private const string _sWHeatIncrease = "HeatIncrease";
    private const string _sWOverHeatTime = "OverHeatTime";
    private const string _sWRotateSpeed = "RotateSpeed";
    private const string _sWCritChance = "CritChance";
    private const string _sWAutomatic = "Automatic";
    /// <summary>
    /// Separates a damage range in the Damage cell, as in "10~20"; only its first character is used
    /// when splitting.
    /// </summary>
    public const string DmgSplitChar = "~";
    private const string _sWSuperHeatCoolDownTime = "SuperHeatCoolDownTime";

    #endregion

    #region 数据索引
    /// <summary>
    /// Weapon column indices, each replaced by the position of its header name when the weapon
    /// table is read.
    /// </summary>
    private byte _weaponDamage = 6;
    private byte _weaponAtkRate = 7;
    private byte _weaponHeatIncrease = 8;
    private byte _weaponOverHeatTime = 9;
    private byte _weaponRotate = 10;
    private byte _weaponCritChance = 11;
    private byte _weaponAutomatic = 0;
    private byte _weaponNeedUnlock = 0;
    private byte _weaponSuperHeatCoolDownTime = 0;
    #endregion

    #endregion


    #region 装甲

    private const string _sAMaxShieldValue = "MaxShieldValue";
    private const string _sAMaxStructValue = "MaxStructValue";
    private const string _sADamageVoidRate = "DamageVoidRate";

    /// <summary>
    /// Armor column indices, set from the armor table's header the same way as the weapon ones.
    /// </summary>
    private byte _armorMaxShiled = 12;
    private byte _armorMaxMaxStruct = 13;
    private byte _armorDmgVoidRate = 14;
    private byte _armorNeedUnlock = 0;


    #endregion


    #region 发动机

    private const string _sEMaxCarryWeight = "MaxCarryWeight";
    private const string _sEMaxSpeed = "MaxSpeed";
    private const string _sEMinSpeed = "MinSpeed";
    /// <summary>
    /// Engine column indices, set from the engine table's header.
    /// </summary>
    private byte _engineMaxCarryWeight = 15;
    private byte _engineMaxSpeed = 16;
    private byte _engineMinSpeed = 17;
    private byte _engineNeedUnlock = 0;
    #endregion

    #region 核心

    private const string _sCElectricMaxLim = "ElectricMaxLim";
    private const string _sCElectricRecover = "ElectricRecover";

    /// <summary>
    /// Core column indices, set from the core table's header.
    /// </summary>
    private byte _coreElectricMaxLim = 19;
    private byte _coreElectricRecover = 20;
    private byte _coreNeedUnlock = 0;
    #endregion

    /// <summary>
    /// The enum value doubles as the slot index into _typeQuality and _typeMass, so the member
    /// order matters.
    /// </summary>
    private enum READ_TYPE
    {
        WEAPON, ARMOR, ENGINE, CORE
    }



    #endregion

    /// <summary>
    /// Ids follow the scheme read by GetGearType: the millions digit gives the type, so 2000010 is
    /// armor and 3000010 is an engine.
    /// </summary>
    public static int OriginArmor = 2000010;
    public static int OriginEngine = 3000010;

    /// <summary>
    /// 选了之后不会自动装备的近战武器
    /// </summary>
    public static int TutorialWeapon01= 1000010;
    /// <summary>
    /// 选了之后不会自动装备的火箭炮 
    /// </summary>
    public static int TutorialWeapon02 = 1000110;
    /// <summary>
    /// 选了之后会自动装备的近战武器
    /// </summary>
    public static int OriginWeapon01 = 1000210;
    /// <summary>
    /// 选了之后会自动装备 自动装备并额外得到一个空的近战武器的槽。
    /// </summary>
    public static int OriginWeapon02 = 1000310;

    /// <summary>
    /// Tutorial armor, engine and core ids, with type digits 2, 3 and 4.
    /// </summary>
    public static int TutorialArmor = 2000110;
    public static int TutorialEngine = 3000110;
    public static int TutorialCore = 4000110;



    /// <summary>
    /// Further armor (2xxxxxx) and engine (3xxxxxx) ids that IsOriginArmor and IsOriginEngine count
    /// as origin equipment.
    /// </summary>
    public static int OriginArmor_Ninja = 2000011;
    public static int OriginArmor_Hercules = 2000012;
    public static int OriginArmor_Ultraheat = 2000013;
    public static int OriginArmor_Warrior = 2000014;
    public static int OriginEngine_Ninja = 3000011;
    public static int OriginEngine_Hercules = 3000012;
    public static int OriginEngine_Ultraheat = 3000013;
    public static int OriginEngine_Warrior = 3000014;

    /// <summary>
    /// Parsed entries per type, filled by AnalyzeDataAndRestore and given localized text by
    /// UpateLanguage; an id already present keeps its parsed values when InitData runs again.
    /// </summary>
    public Dictionary<int, WeaponData> WeaponDataDic = new Dictionary<int, WeaponData>();
    public Dictionary<int, ArmorData> ArmorDataDic = new Dictionary<int, ArmorData>();
    public Dictionary<int, EngineData> EngineDataDic = new Dictionary<int, EngineData>();
    public Dictionary<int, CoreData> CoreDataDic = new Dictionary<int, CoreData>();

    /// <summary>
    /// 通过id索引， 为每种装备生成对应的数据类
    /// </summary>
    private Dictionary<int, string[]> EquipDataDict = new Dictionary<int, string[]>();


    /// <summary>
    /// Registers only the first instance; InitData and all static getters dereference _gearData, so
    /// one must exist before they are called.
    /// </summary>
    public GearData()
    {
        if (_gearData == null)
        {
            _gearData = this;

        }
    }
    /// <summary>
    /// gearData is a Resources path prefix: with prefix "Tables/" the assets "Tables/Weapon",
    /// "Tables/Armor", "Tables/Engine" and "Tables/Core" are loaded. The four reads, the parse and
    /// the language update must run in this order.
    /// </summary>
    public static void InitData(string gearData, GearTextData gearTextData)
    {
        // Only the raw-row dictionary is emptied; without this, a second InitData would make
        // Dictionary.Add throw on the same ids.
        _gearData.EquipDataDict.Clear();
        _gearData.ReadEquipmentCSV(gearData + "Weapon", READ_TYPE.WEAPON);
        _gearData.ReadEquipmentCSV(gearData + "Armor", READ_TYPE.ARMOR);
        _gearData.ReadEquipmentCSV(gearData + "Engine", READ_TYPE.ENGINE);
        _gearData.ReadEquipmentCSV(gearData + "Core", READ_TYPE.CORE);
        // Parsing needs all four tables' rows and their per-table column indices, so it runs after
        // the last read.
        _gearData.AnalyzeDataAndRestore();

        // Must be stored before UpateLanguage, which iterates this text data.
        _gearData.m_gearTextData = gearTextData; 

        UpateLanguage();
    }

    /// <summary>
    /// Walks every id in the text data and writes the current language's strings into the matching
    /// typed entry; call it again after the game language changes. An id in the text data with no
    /// entry in its type's dictionary makes the indexer throw, and ids whose type digit is not 1–4
    /// are skipped.
    /// </summary>
    public static void UpateLanguage()
    {
        // The language enum value is used directly as the index into each id's per-language text
        // entries.
        int curLangIdx = (int)TotalMMManager.TotalMMMng.GameLanguage;

        foreach (int gearID in _gearData.m_gearTextData.data.Keys)
        {
            switch (GearData.GetGearType(gearID))
            {
                case 1:
                    _gearData.UpdateWeaponData(gearID, curLangIdx);
                    break;
                case 2:
                    _gearData.UpdateArmorData(gearID, curLangIdx);
                    break;
                case 3:
                    _gearData.UpdateEngineData(gearID, curLangIdx);
                    break;
                case 4:
                    _gearData.UpdateCoreData(gearID, curLangIdx);
                    break;
            }


        }
    }

    /// <summary>
    /// Read, update, store back: the entry is assigned again under the same key so the dictionary
    /// holds the new text.
    /// </summary>
    private void UpdateWeaponData(int id, int curLangIdx)
    {
        weaponData = _gearData.WeaponDataDic[id];
        weaponData.Name = _gearData.m_gearTextData.data[id][curLangIdx].Name;
        weaponData.Description = _gearData.m_gearTextData.data[id][curLangIdx].Description;
        weaponData.AbilityDescription = _gearData.m_gearTextData.data[id][curLangIdx].AbilityInfor;
        _gearData.WeaponDataDic[id] = weaponData;
    }
    /// <summary>
    /// Armor and engine also carry two upgrade descriptions and a per-point text; weapons and cores
    /// only receive name, description and ability text.
    /// </summary>
    private void UpdateArmorData(int id, int curLangIdx)
    {
        armorData = _gearData.ArmorDataDic[id];
        armorData.Name = _gearData.m_gearTextData.data[id][curLangIdx].Name;
        armorData.Description = _gearData.m_gearTextData.data[id][curLangIdx].Description;
        armorData.AbilityDescription = _gearData.m_gearTextData.data[id][curLangIdx].AbilityInfor;
        armorData.AbilityDescriptionUp1 = _gearData.m_gearTextData.data[id][curLangIdx].AbUpgrade1Infor;
        armorData.AbilityDescriptionUp2 = _gearData.m_gearTextData.data[id][curLangIdx].AbUpgrade2Infor;
        armorData.PerPointAbUpDesc = _gearData.m_gearTextData.data[id][curLangIdx].PerPointAbUp;
        _gearData.ArmorDataDic[id] = armorData;
    }
    private void UpdateEngineData(int id, int curLangIdx)
    {
        engineData = _gearData.EngineDataDic[id];
        engineData.Name = _gearData.m_gearTextData.data[id][curLangIdx].Name;
        engineData.Description = _gearData.m_gearTextData.data[id][curLangIdx].Description;
        engineData.AbilityDescription = _gearData.m_gearTextData.data[id][curLangIdx].AbilityInfor;
        engineData.AbilityDescriptionUp1 = _gearData.m_gearTextData.data[id][curLangIdx].AbUpgrade1Infor;
        engineData.AbilityDescriptionUp2 = _gearData.m_gearTextData.data[id][curLangIdx].AbUpgrade2Infor;
        engineData.PerPointAbUpDesc = _gearData.m_gearTextData.data[id][curLangIdx].PerPointAbUp;
        _gearData.EngineDataDic[id] = engineData;
    }
    private void UpdateCoreData(int id, int curLangIdx)
    {
        coreData = _gearData.CoreDataDic[id];
        coreData.Name = _gearData.m_gearTextData.data[id][curLangIdx].Name;
        coreData.Description = _gearData.m_gearTextData.data[id][curLangIdx].Description;
        coreData.AbilityDescription = _gearData.m_gearTextData.data[id][curLangIdx].AbilityInfor;
        _gearData.CoreDataDic[id] = coreData;
    }


    /// <summary>
    /// 用于装备恢复之防止项目重命名带来的装备名字不同。。。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string[] GetEDataByID(int id)
    {

        // Returns the raw '|'-split row, whose first cell may still start with the '\n' left by
        // splitting lines only on '\r'; an unknown id throws instead of returning null.
        if (_gearData.EquipDataDict.ContainsKey(id))
        {
            return _gearData.EquipDataDict[id];
        }
        else
            throw new Exception("无法找到对应ID : " + id);

    }

    /// <summary>
    /// Same lookup as GetEDataByID but without throwing, so it can guard that call.
    /// </summary>
    public static bool CheckIfExistEID(int id)
    {
        if (_gearData.EquipDataDict.ContainsKey(id))
        {
            return true;

        }
        else
            return false;
    }

    #region 分类取数值的函数
    /// <summary>
    /// Picks the dictionary from the id's type digit, e.g. 3000012 / 1000000 = 3 reads
    /// EngineDataDic. A digit outside 1–4 gives -1, while a valid digit with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public static int GetQuality(int id)
    {
        int gearType = GetGearType(id);

        switch (gearType)
        {
            case 1: return _gearData.WeaponDataDic[id].Quality;
            case 2: return _gearData.ArmorDataDic[id].Quality;
            case 3: return _gearData.EngineDataDic[id].Quality;
            case 4: return _gearData.CoreDataDic[id].Quality;
            default: return -1;
        }
    }
    /// <summary>
    /// Chooses the dictionary from etype rather than from the id, so the id's own type digit is not
    /// checked; other enum values give -1.
    /// </summary>
    public static int GetQuality(int id, Equipment.EquipmentType etype)
    {
        switch (etype)
        {
            case Equipment.EquipmentType.Weapon: return _gearData.WeaponDataDic[id].Quality;
            case Equipment.EquipmentType.Armor: return _gearData.ArmorDataDic[id].Quality;
            case Equipment.EquipmentType.Core: return _gearData.CoreDataDic[id].Quality;
            case Equipment.EquipmentType.Engine: return _gearData.EngineDataDic[id].Quality;
            default: return -1;
        }
    }
    /// <summary>
    /// A type digit outside 1–4 gives false rather than an exception.
    /// </summary>
    public static bool GetNeedUnlock(int id)
    {
        int gearType = GetGearType(id);
        switch (gearType)
        {
            case 1: return _gearData.WeaponDataDic[id].NeedUnlock;
            case 2: return _gearData.ArmorDataDic[id].NeedUnlock;
            case 3: return _gearData.EngineDataDic[id].NeedUnlock;
            case 4: return _gearData.CoreDataDic[id].NeedUnlock;
            default: return false;
        }
    }
    /// <summary>
    /// Mass as parsed from the table's Mass column; a type digit outside 1–4 gives -1.
    /// </summary>
    public static int GetMass(int id)
    {
        int gearType = GetGearType(id);
        switch (gearType)
        {
            case 1: return _gearData.WeaponDataDic[id].Mass;
            case 2: return _gearData.ArmorDataDic[id].Mass;
            case 3: return _gearData.EngineDataDic[id].Mass;
            case 4: return _gearData.CoreDataDic[id].Mass;
            default: return -1;
        }
    }

    /// <summary>
    /// Reads the text source directly at the current language instead of the Name stored in the
    /// typed entry, so it follows a language change even before UpateLanguage runs; unknown ids
    /// give an empty string.
    /// </summary>
    public static string GetName(int id)
    {
        if (_gearData.m_gearTextData.data.ContainsKey(id))
        {
            return _gearData.m_gearTextData.data[id][(int)TotalMMManager.TotalMMMng.GameLanguage].Name;

         
        }
        else
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Same current-language lookup as GetName, returning the description text or an empty string.
    /// </summary>
    public static string GetDescript(int id)
    {
        if (_gearData.m_gearTextData.data.ContainsKey(id))
        {
            return _gearData.m_gearTextData.data[id][(int)TotalMMManager.TotalMMMng.GameLanguage].Description;
        }
        else
        {
            return string.Empty;
        }
    }

    public static string GetAbilityInfo(int id)
    {
        if (_gearData.m_gearTextData.data.ContainsKey(id))
        {
            return _gearData.m_gearTextData.data[id][(int)TotalMMManager.TotalMMMng.GameLanguage].AbilityInfor;
        }
        else
        {
            return string.Empty;
        }

    }

    /// <summary>
    /// Fills all six fields in every branch; weapons and cores get empty upgrade and per-point
    /// texts because their entries do not store them. A type digit outside 1–4 clears the fields
    /// and then throws.
    /// </summary>
    public static void GetCommonData(int id, out CommonUIData data)
    {
        switch (GetGearType(id))
        {
            case 1:
                data.Name = _gearData.WeaponDataDic[id].Name;
                data.Description = _gearData.WeaponDataDic[id].Description;
                data.AbilityDescription = _gearData.WeaponDataDic[id].AbilityDescription;
                data.AbilityDescriptionUp1 = string.Empty;
                data.AbilityDescriptionUp2 = string.Empty;
                data.PerPointAbUpDesc = string.Empty;
                break;
            case 2:
                data.Name = _gearData.ArmorDataDic[id].Name;
                data.Description = _gearData.ArmorDataDic[id].Description;
                data.AbilityDescription = _gearData.ArmorDataDic[id].AbilityDescription;
                data.AbilityDescriptionUp1 = _gearData.ArmorDataDic[id].AbilityDescriptionUp1;
                data.AbilityDescriptionUp2 = _gearData.ArmorDataDic[id].AbilityDescriptionUp2;
                data.PerPointAbUpDesc = _gearData.ArmorDataDic[id].PerPointAbUpDesc;
                break;
            case 3:
                data.Name = _gearData.EngineDataDic[id].Name;
                data.Description = _gearData.EngineDataDic[id].Description;
                data.AbilityDescription = _gearData.EngineDataDic[id].AbilityDescription;
                data.AbilityDescriptionUp1 = _gearData.EngineDataDic[id].AbilityDescriptionUp1;
                data.AbilityDescriptionUp2 = _gearData.EngineDataDic[id].AbilityDescriptionUp2;
                data.PerPointAbUpDesc = _gearData.EngineDataDic[id].PerPointAbUpDesc;
                break;
            case 4:
                data.Name = _gearData.CoreDataDic[id].Name;
                data.Description = _gearData.CoreDataDic[id].Description;
                data.AbilityDescription = _gearData.CoreDataDic[id].AbilityDescription;
                data.AbilityDescriptionUp1 = string.Empty;
                data.AbilityDescriptionUp2 = string.Empty;
                data.PerPointAbUpDesc = string.Empty;
                break;
            default:
                data.Name = string.Empty;
                data.Description = string.Empty;
                data.AbilityDescription = string.Empty;
                data.AbilityDescriptionUp1 = string.Empty;
                data.AbilityDescriptionUp2 = string.Empty;
                data.PerPointAbUpDesc = string.Empty;
                throw new Exception("尝试读取装备数据类型不正确 ： " + id);
        }
    }

    /// <summary>
    /// 非常单一的武器面板功能，游戏内面板需要自己写
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static WeaponData GetWeaponDetailInfor(int id)
    {
        // Returns the stored entry for a weapon id; a missing id, including any id of another
        // type, throws.
        if (_gearData.WeaponDataDic.ContainsKey(id))
        {
            return _gearData.WeaponDataDic[id];
            
        }
        else
            throw new Exception("CANT FIND TARGET ID : " + id);
    }
    /// <summary>
    /// Same pattern as the weapon lookup; the exception message does not include the id.
    /// </summary>
    public static ArmorData GetArmorDetailInfor(int id)
    {
        if (_gearData.ArmorDataDic.ContainsKey(id))
        {
            return _gearData.ArmorDataDic[id];

        }
        else
            throw new Exception("CANT FIND TARGET ID");
    }
    public static CoreData GetCoreDetailInfor(int id)
    {
        if (_gearData.CoreDataDic.ContainsKey(id))
        {
            return _gearData.CoreDataDic[id];

        }
        else
            throw new Exception("CANT FIND TARGET ID");
    }
    public static EngineData GetEngineDetailInfor(int id)
    {
        if (_gearData.EngineDataDic.ContainsKey(id))
        {
            return _gearData.EngineDataDic[id];

        }
        else
            throw new Exception("CANT FIND TARGET ID");
    }
    #endregion



    #region 读取数据表的的总函数
    /// <summary>
    /// 直接读取表格数据到装备结构的集合
    /// </summary>
    private void ReadEquipmentCSV(string path, READ_TYPE readType)
    {
        //load a text asset from Resources
        TextAsset binary = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        //extract the text from the asset
        ELineArray = binary.text.Split("\r"[0]);

        // Sized one less than the line count: slot 0, the header, is never filled, and the last
        // piece after the final '\r' is not parsed.
        EDataArray = new string[ELineArray.Length - 1][];
        int Count = 0;

        // Lines are split on '\r' only, so in a CRLF file each line after the first starts with
        // '\n'; a row whose first cell is exactly "\n" is a blank line and gets skipped.
        string findNullLine = string.Format("\n{0}", string.Empty); //用于检查是否为最后一行无内容的表格数据
        // The header is the text before the first '\r', so its names carry no leading '\n' and
        // compare directly against the constants.
        _headReader = ELineArray[0].Split('|');//提取某行表字段，一行表头

        string fieldContent;
        byte i;
        // Each branch records the column of every known header name; other names are ignored, and
        // a missing name leaves the index as it was before this read.
        switch (readType)
        {

            case READ_TYPE.WEAPON:
                for (i = 0; i < _headReader.Length; i++)
                {
                    fieldContent = _headReader[i];
                    switch (fieldContent)
                    {
                        case _sWDamage:
                            _weaponDamage = i;
                            break;
                        case _sWAtkRate:
                            _weaponAtkRate = i;
                            break;
                        case _sWHeatIncrease:
                            _weaponHeatIncrease = i;
                            break;
                        case _sWOverHeatTime:
                            _weaponOverHeatTime = i;
                            break;
                        case _sWRotateSpeed:
                            _weaponRotate = i;
                            break;
                        case _sWCritChance:
                            _weaponCritChance = i;
                            break;
                        case _sWAutomatic:
                            _weaponAutomatic = i;
                            break;
                        // _quality and _mass are shared by all four branches; the snapshot after
                        // the switch keeps the per-table results apart.
                        case _sGQuality:
                            _quality = i;
                            break;
                        case _sGMass:
                            _mass = i;
                            break;
                        case _sGNeedUnlock:
                            _weaponNeedUnlock = i;
                            break;
                        case _sWSuperHeatCoolDownTime:
                            _weaponSuperHeatCoolDownTime = i;
                            break;
                    }
                }
                break;
            case READ_TYPE.ARMOR:
                for (byte j = 0; j < _headReader.Length; j++)
                {
                    fieldContent = _headReader[j];
                    switch (fieldContent)
                    {
                        case _sAMaxShieldValue:
                            _armorMaxShiled = j;
                            break;
                        case _sAMaxStructValue:
                            _armorMaxMaxStruct = j;
                            break;
                        case _sADamageVoidRate:
                            _armorDmgVoidRate = j;
                            break;
                        case _sGQuality:
                            _quality = j;
                            break;
                        case _sGMass:
                            _mass = j;
                            break;
                        case _sGNeedUnlock:
                            _armorNeedUnlock = j;
                            break;
                    }
                }
                break;
            case READ_TYPE.ENGINE:
                for (byte k = 0; k < _headReader.Length; k++)
                {
                    fieldContent = _headReader[k];
                    switch (fieldContent)
                    {
                        case _sEMaxCarryWeight:
                            _engineMaxCarryWeight = k;
                            break;
                        case _sEMaxSpeed:
                            _engineMaxSpeed = k;
                            break;
                        case _sEMinSpeed:
                            _engineMinSpeed = k;
                            break;
                        case _sGQuality:
                            _quality = k;
                            break;
                        case _sGMass:
                            _mass = k;
                            break;
                        case _sGNeedUnlock:
                            _engineNeedUnlock = k;
                            break;
                    }
                }

                break;
            case READ_TYPE.CORE:
                for (byte l = 0; l < _headReader.Length; l++)
                {
                    fieldContent = _headReader[l];
                    switch (fieldContent)
                    {
                        case _sCElectricMaxLim:
                            _coreElectricMaxLim = l;
                            break;
                        case _sCElectricRecover:
                            _coreElectricRecover = l;
                            break;
                        case _sGQuality:
                            _quality = l;
                            break;
                        case _sGMass:
                            _mass = l;
                            break;
                        case _sGNeedUnlock:
                            _coreNeedUnlock = l;
                            break;
                    }
                }
                break;
        }


        // Saves this table's quality and mass columns before the next read overwrites _quality and
        // _mass. For example, with Quality at column 3 in the armor header and 5 in the engine
        // header, slot 1 keeps 3 and slot 2 keeps 5. A table without a Quality header inherits the
        // previous table's index.
        _typeQuality[(int)readType] = _quality;
        _typeMass[(int)readType] = _mass;
        // Rows 1 through Length-2 are parsed; the header and the final split piece are left out.
        for (int rowI = 1; rowI < ELineArray.Length - 1; rowI++)
        {
            EDataArray[rowI] = ELineArray[rowI].Split('|');
            if (EDataArray[rowI][0] != findNullLine)
            {
                // int.Parse accepts leading whitespace, so a cell like "\n1000010" parses as
                // 1000010. Ids must be unique across all four tables because they share
                // EquipDataDict, and a duplicate makes Add throw.
                Count = int.Parse(EDataArray[rowI][0]);
                EquipDataDict.Add(Count, EDataArray[rowI]);
            }
        }


    }
    #endregion


    #region 解析各分行下的数据
    /// <summary>
    /// _headReader holds the header cells of the table read last; _keys and _analyzeData are
    /// scratch state for AnalyzeDataAndRestore.
    /// </summary>
    private string[] _headReader;
    private Dictionary<int, string[]>.KeyCollection _keys;
    private int _analyzeData = -1;


    /// <summary>
    /// Converts each raw row into its typed entry. One local per type is passed by ref to its
    /// parser for every row and then added to the dictionary. Ids already present are skipped, and
    /// rows whose type digit is outside 1–4 are ignored.
    /// </summary>
    private void AnalyzeDataAndRestore()
    {
        // These locals shadow the same-named fields, which only the language update methods use.
        WeaponData weaponData = new WeaponData();
        ArmorData armorData = new ArmorData();
        CoreData coreData = new CoreData();
        EngineData engineData = new EngineData();


        _keys = EquipDataDict.Keys;
        foreach (int id in _keys)
        {
            _analyzeData = GearData.GetGearType(id);

            switch (_analyzeData)
            {
                case 1:
                    AnaDataAsWeapon(EquipDataDict[id], ref weaponData);
                    if (!WeaponDataDic.ContainsKey(id))
                    {
                        WeaponDataDic.Add(id, weaponData);
                    }
                    break;
                case 2:
                    AnaDataAsArmor(EquipDataDict[id], ref armorData);
                    if (!ArmorDataDic.ContainsKey(id))
                    {
                        ArmorDataDic.Add(id, armorData);
                    }
                    break;
                case 3:
                    AnaDataAsEngine(EquipDataDict[id], ref engineData);
                    if (!EngineDataDic.ContainsKey(id))
                    {
                        EngineDataDic.Add(id, engineData);
                    }
                    break;
                case 4:
                    AnaDataAsCore(EquipDataDict[id], ref coreData);
                    if (!CoreDataDic.ContainsKey(id))
                    {
                        CoreDataDic.Add(id, coreData);
                    }
                    break;
            }
        }


    }

    private void AnaDataAsWeapon(string[] dataStr, ref WeaponData weaponData)
    {
        // Mass and quality come from the WEAPON slot of the per-table arrays, because later table
        // reads reassign _mass and _quality.
        weaponData.Mass = int.Parse(dataStr[(int)_typeMass[(int)READ_TYPE.WEAPON]]);
        weaponData.Dmg = dataStr[(int)_weaponDamage];
        // Damage may be one number or a range: "12~18" keeps Dmg "12~18" and gives MaxDmg 18,
        // while "15" gives MaxDmg 15.
        string[] dmgSplit = dataStr[(int)_weaponDamage].Split(DmgSplitChar[0]);
        weaponData.MaxDmg = int.Parse(dmgSplit.Length > 1 ? dmgSplit[1] : dmgSplit[0]);
        // Floats are parsed with the invariant culture, so a '.' decimal point reads the same
        // under any device locale.
        weaponData.AtkSpd = float.Parse(dataStr[(int)_weaponAtkRate], CultureInfo.InvariantCulture);
        weaponData.CritChance = float.Parse(dataStr[(int)_weaponCritChance], CultureInfo.InvariantCulture);
        weaponData.HeatIncr = float.Parse(dataStr[(int)_weaponHeatIncrease], CultureInfo.InvariantCulture);
        weaponData.HeatTime = float.Parse(dataStr[(int)_weaponOverHeatTime], CultureInfo.InvariantCulture);
        weaponData.RotateSpeed = float.Parse(dataStr[(int)_weaponRotate], CultureInfo.InvariantCulture);
        weaponData.Quality = int.Parse(dataStr[(int)_typeQuality[(int)READ_TYPE.WEAPON]]);
        // Any non-empty cell counts as needing unlock; only an empty cell gives false.
        weaponData.NeedUnlock = dataStr[(int)_weaponNeedUnlock] != string.Empty;
        weaponData.Automatic = int.Parse(dataStr[(int)_weaponAutomatic]);
        weaponData.SuperHeatCoolTime = float.Parse(dataStr[(int)_weaponSuperHeatCoolDownTime], CultureInfo.InvariantCulture);
        // Maps the Automatic number to a fire mode; values outside 0–3 leave ControlType as it was
        // on the passed-in value.
        switch (int.Parse(dataStr[(int)_weaponAutomatic]))
        {
            case 0:
                weaponData.ControlType = Weapon.BasicWeapon.FIRE_ACTION_TYPE.SEMI;
                break;
            case 1:
                weaponData.ControlType = Weapon.BasicWeapon.FIRE_ACTION_TYPE.FULL_AUTO;
                break;
            case 2:
                weaponData.ControlType = Weapon.BasicWeapon.FIRE_ACTION_TYPE.CHARGE_RELEASE_SEMI;
                break;
            case 3:
               weaponData.ControlType = Weapon.BasicWeapon.FIRE_ACTION_TYPE.CHARGE_PRESS_AUTO;
                break;
        }
    }
    /// <summary>
    /// /只有护甲有数值的数据有使用。
    /// </summary>
    /// <param name="dataStr"></param>
    private void AnaDataAsArmor(string[] dataStr, ref ArmorData armorData)
    {
        // Armor reads its mass and quality columns from slot ARMOR (1) of the per-table arrays.
        armorData.Mass = int.Parse(dataStr[(int)_typeMass[(int)READ_TYPE.ARMOR]]);
        armorData.Quality = int.Parse(dataStr[(int)_typeQuality[(int)READ_TYPE.ARMOR]]);
        armorData.VoidDamageRate = float.Parse(dataStr[(int)_armorDmgVoidRate], CultureInfo.InvariantCulture);
        armorData.MaxSieldValue = int.Parse(dataStr[(int)_armorMaxShiled]);
        armorData.MaxStructValue = int.Parse(dataStr[(int)_armorMaxMaxStruct]);
        armorData.NeedUnlock = dataStr[(int)_armorNeedUnlock] != string.Empty;
    }
    /// <summary>
    ///管理所有发动机不同数值的字段
    /// </summary>
    /// <param name="dataStr"></param>
    private void AnaDataAsEngine(string[] dataStr, ref EngineData engineData)
    {
        // CarryWeight goes through int.Parse while the speeds are floats, so a decimal value in
        // the carry weight column throws.
        engineData.Mass = int.Parse(dataStr[(int)_typeMass[(int)READ_TYPE.ENGINE]]);
        engineData.Quality = int.Parse(dataStr[(int)_typeQuality[(int)READ_TYPE.ENGINE]]);
        engineData.CarryWeight = int.Parse(dataStr[(int)_engineMaxCarryWeight]);
        engineData.MaxSpeed = float.Parse(dataStr[(int)_engineMaxSpeed], CultureInfo.InvariantCulture);
        engineData.MinSpeed = float.Parse(dataStr[(int)_engineMinSpeed], CultureInfo.InvariantCulture);
        engineData.NeedUnlock = dataStr[(int)_engineNeedUnlock] != string.Empty;
    }

    private void AnaDataAsCore(string[] dataStr, ref CoreData coreData)
    {
        coreData.Mass = int.Parse(dataStr[(int)_typeMass[(int)READ_TYPE.CORE]]);
        coreData.Quality = int.Parse(dataStr[(int)_typeQuality[(int)READ_TYPE.CORE]]);
        // Both core values are floats parsed with the invariant culture.
        coreData.ElecLimDelta = float.Parse(dataStr[(int)_coreElectricMaxLim], CultureInfo.InvariantCulture);
        coreData.ElecRecover = float.Parse(dataStr[(int)_coreElectricRecover], CultureInfo.InvariantCulture);
        coreData.NeedUnlock = dataStr[(int)_coreNeedUnlock] != string.Empty;

    }
    #endregion


    #region 辅助工具函数
    /// <summary>
    /// 用于读出对应装备类型
    /// </summary>
    /// <param name="gearID"></param>
    /// <returns></returns>
    public static int GetGearType(int gearID)
    {
        // Integer division keeps the millions digit: 1000210 gives 1 (weapon) and 4000110 gives 4
        // (core). Ids below 1000000 give 0, and ids from 5000000 up give 5 or more, which the type
        // switches here send to their default case.
        return gearID / 1000000;
        // 武器为 1
        // 装甲为 2
        //  发动机为 3
        // 核心为 4
    }

    /// <summary>
    /// 判断是否为初始装备,判断是否非自定义黑市装备
    /// 不指示战斗有效性,
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool IsOriginEquipment(int id)
    {
        // Only armor and engine ids qualify; any weapon or core id returns false.
        if (IsOriginArmor(id) || IsOriginEngine(id))
            return true;
        else
            return false;
    }
    /// <summary>
    /// 判断是否为初始装备,判断是否非自定义黑市装备
    /// 不指示战斗有效性,
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool IsOriginArmor(int id)
    {
        // True for exactly five armor ids, OriginArmor and its four named variants.
        if (id == OriginArmor
            || id == OriginArmor_Hercules
            || id == OriginArmor_Ninja
            || id == OriginArmor_Ultraheat
            || id == OriginArmor_Warrior)
            return true;
        else return false;
    }
    /// <summary>
    /// 判断是否为初始装备,判断是否非自定义黑市装备
    /// 不指示战斗有效性,
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool IsOriginEngine(int id)
    {
        // True for exactly five engine ids, OriginEngine and its four named variants.
        if (id == OriginEngine
            || id == OriginEngine_Hercules
            || id == OriginEngine_Ninja
            || id == OriginEngine_Ultraheat
            || id == OriginEngine_Warrior)
        {
            return true;
        }
        else return false;
    }
    #endregion
}
