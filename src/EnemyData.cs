/*
 * Loads enemy stats and enemy-to-level assignments from '|'-separated text tables in Resources and
 * keeps them on a single scene instance reached through static members. ReadEnermyCSV maps header
 * names to column indices and builds one EnemyDataDetail per row, keyed by ID, for
 * GetEnemyDataByID and CheckIfExistEnemyID. InitEnemyJobData reads a job table whose columns list
 * enemy IDs per job and a level table whose columns list enemy IDs per level. It then crosses the
 * two, so each job holds, for every level index, the IDs of that job that appear in that level.
 * Awake must have run before any static method or property is used, because each one dereferences
 * _enemyData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class EnemyData : MonoBehaviour
{
    /// <summary>
    /// The single instance behind every static member; the first EnemyData to run Awake assigns it.
    /// </summary>
    public static EnemyData _enemyData;

    string[][] EnemyJobDataArray;
    /// <summary>
    /// The raw job table lines after splitting on '\r'; with CRLF endings, each line after the
    /// first begins with '\n'.
    /// </summary>
    string[] EnemyJobLineArray;
    /// <summary>
    /// The row currently scanned by OrganizeEnemyJobData; it is only meaningful during that call.
    /// </summary>
    string[] CurEnemyJobDataArray;

    /// <summary>
    /// Per-job lists indexed by level column: entry k holds the IDs of that job found in column k
    /// of the level table. ReadEnemyLvCSV creates the inner lists and PickEnemyIntoEachLevel fills
    /// them.
    /// </summary>
    private List<List<int>> _lightMeleeLvList = new List<List<int>>();
    private List<List<int>> _heavyMeleeLvList = new List<List<int>>();
    private List<List<int>> _lightRangeLvList = new List<List<int>>();
    private List<List<int>> _heavyRangeLvist = new List<List<int>>();
    private List<List<int>> _tankLvList = new List<List<int>>();
    private List<List<int>> _fireSupportLvList = new List<List<int>>();
    private List<List<int>> _supportLvList = new List<List<int>>();
    private List<List<int>> _consumableT1LvList = new List<List<int>>();
    private List<List<int>> _consumableT2LvList = new List<List<int>>();
    private List<List<int>> _consumableT3LvList = new List<List<int>>();

    /// <summary>
    /// IDs per level column exactly as read from the level table, before they are split by job.
    /// </summary>
    private List<List<int>> _levelEnemyList = new List<List<int>>();

    /// <summary>
    /// A flat ID list per job, taken from the job table; OrganizeEnemyJobData replaces these list
    /// objects outright instead of adding to them.
    /// </summary>
    private List<int> _lightMeleeIDList = new List<int>();
    private List<int> _heavyMeleeIDList = new List<int>();
    private List<int> _lightRangeIDList = new List<int>();
    private List<int> _heavyRangeIDList = new List<int>();
    private List<int> _tankIDList = new List<int>();
    private List<int> _fireSupportIDList = new List<int>();
    private List<int> _funcSupportIDList = new List<int>();
    private List<int> _consumableT1IDList = new List<int>();
    private List<int> _consumableT2IDList = new List<int>();
    private List<int> _consumableT3IDList = new List<int>();

    /// <summary>
    /// Enemy stats keyed by ID; each ReadEnermyCSV call clears and rebuilds it.
    /// </summary>
    private Dictionary<int, EnemyDataDetail> EnemyDataDict = new Dictionary<int, EnemyDataDetail>();

    /// <summary>
    /// Scratch slot for the row being built; every row gets a new object, so entries already stored
    /// are not overwritten.
    /// </summary>
    private EnemyDataDetail _data;

    /// <summary>
    /// 获取等级对应战斗角色ID组
    /// </summary>

    public static List<List<int>> LightMeleeEnemyIDList { get { return _enemyData._lightMeleeLvList; } }
    /// <summary>
    /// These return the live inner lists, not copies, so a caller that edits them changes the
    /// shared data; the outer lists stay empty until InitEnemyJobData has run.
    /// </summary>
    public static List<List<int>> HeavyMeleeEnemyIDList { get { return _enemyData._heavyMeleeLvList; } }
    public static List<List<int>> LightRangeEnemyIDList { get { return _enemyData._lightRangeLvList; } }
    public static List<List<int>> HeavyRangeEnemyIDList { get { return _enemyData._heavyRangeLvist; } }
    public static List<List<int>> TankEnemyIDList { get { return _enemyData._tankLvList; } }
    public static List<List<int>> FireSupEnemyIDList { get { return _enemyData._fireSupportLvList; } }
    public static List<List<int>> FuncSupEnemyIDList { get { return _enemyData._supportLvList; } }
    public static List<List<int>> ConsumableT1IDList { get { return _enemyData._consumableT1LvList; } }
    public static List<List<int>> ConsumableT2IDList { get { return _enemyData._consumableT2LvList; } }
    public static List<List<int>> ConsumableT3IDList { get { return _enemyData._consumableT3LvList; } }

    /// <summary>
    /// 属性名字字符串常量
    /// </summary>
    const string _sID = "ID";
    /// <summary>
    /// Header names matched exactly, case included, against the stats table's first row.
    /// </summary>
    const string _sNameInProject = "NameInProject";
    const string _sName = "Name";
    const string _sDungeonLv = "DungeonLv";
    const string _sStrength = "Strength";
    const string _sAlarmRange = "AlarmRange";
    const string _sStartAtkRange = "StartAtkRange";
    const string _sStopDistance = "StopDistance";
    const string _sMoveSpd = "MoveSpd";
    const string _sTowardSpd = "TowardSpd";
    const string _sAimRotateSpd = "AimRotateSpd";
    const string _sMaxShieldV = "MaxShieldV";
    const string _sMaxStructV = "MaxStructV";
    const string _sDmgVoidRate = "DmgVoidRate";
    const string _sHitDownMaxValue = "HitDownMaxValue";
    const string _sHitDownTime = "HitDownTime";
    const string _sSearchRange = "SearchRange";
    const string _sCautionRange = "CautionRange";


    /// <summary>
    /// 属性对应列数
    /// </summary>
    byte _ID,
        _NameInProjector,
        _Name,
        _DungeonLv,
        _Strength,
        _AlarmRange,
        _StartAtkRange,
        _StopDistance,
        _MoveSpd,
        _TowareSpd,
        _AimRotateSpd,
        _MaxShieldV,
        _MaxStructV,
        _DmgVoidRate,
        _HitDownMaxValue,
        _HitDownTime,
        _SearchRange,
        _CautionRange;

    /// <summary>
    /// The stats table split into cells per line; slot 0 is left null because row 0 is the header.
    /// </summary>
    string[][] EnemyDataArray;

    string[] EnemyLineArray;

    #region 职业columns
    //职业属性字符串
    const string _sLightMelee = "轻型近战";
    /// <summary>
    /// Job column headers, compared exactly against the job table's first row by InitJobIndex.
    /// </summary>
    const string _sHeavyMelee = "重型近战";
    const string _sLightRange = "轻型远程";
    const string _sHeavyRange = "重型远程";
    const string _sTank = "坦克";
    const string _sFireSupport = "火力支援";
    const string _sFuncSupport = "辅助";
    const string _sConsumableT1 = "炮灰I";
    const string _sConsumableT2 = "炮灰II";
    const string _sConsumableT3 = "炮灰III";

    /// <summary>
    /// Column positions of each job header, recorded by InitJobIndex; OrganizeEnemyJobData picks
    /// its lists by fixed position 0 to 9 and does not read these.
    /// </summary>
    private byte _lightMelee;
    private byte _heavyMelee;
    private byte _lightRange;
    private byte _heavyRange;
    private byte _tank;
    private byte _fireSupport;
    private byte _support;
    private byte _consumablT1;
    private byte _consumablT2;
    private byte _consumablT3;
    #endregion

    /// <summary>
    /// Cell count of the job table's header row; InitEnemyJobData scans that many columns.
    /// </summary>
    int _headLength;

    protected void Awake()
    {
        // Only the first instance registers itself; a later instance's Awake leaves the static
        // reference on the existing one.
        if (_enemyData == null)
            _enemyData = this;
    }

    /// <summary>
    /// 初始化属性列数
    /// </summary>
    /// <param name="lineHeader"></param>
    private void InitPropertyIndex(string[] lineHeader)
    {
        // Each known header name records its column index, and when a name repeats, the last
        // occurrence wins. Unknown headers are ignored. A name missing from the header keeps its
        // earlier index, which is 0 on a first read, so that field would then be read from column
        // 0.
        for (byte i = 0; i < lineHeader.Length; i++)
        {
            //如果检测到对应属性名，则列数为其检测下标
            switch (lineHeader[i])
            {
                case _sID:
                    _ID = i;
                    break;
                case _sNameInProject:
                    _NameInProjector = i;
                    break;
                case _sName:
                    _Name = i;
                    break;
                case _sDungeonLv:
                    _DungeonLv = i;
                    break;
                case _sStrength:
                    _Strength = i;
                    break;
                case _sAlarmRange:
                    _AlarmRange = i;
                    break;
                case _sStartAtkRange:
                    _StartAtkRange = i;
                    break;
                case _sStopDistance:
                    _StopDistance = i;
                    break;
                case _sMoveSpd:
                    _MoveSpd = i;
                    break;
                case _sTowardSpd:
                    _TowareSpd = i;
                    break;
                case _sAimRotateSpd:
                    _AimRotateSpd = i;
                    break;
                case _sMaxShieldV:
                    _MaxShieldV = i;
                    break;
                case _sMaxStructV:
                    _MaxStructV = i;
                    break;
                case _sDmgVoidRate:
                    _DmgVoidRate = i;
                    break;
                case _sHitDownMaxValue:
                    _HitDownMaxValue = i;
                    break;
                case _sHitDownTime:
                    _HitDownTime = i;
                    break;
                case _sSearchRange:
                    _SearchRange = i;
                    break;
                case _sCautionRange:
                    _CautionRange = i;
                    break;
                default:
                    break;
            }
        }
    }

    public void ReadEnermyCSV(string path)
    {
        TextAsset binAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        EnemyLineArray = binAsset.text.Split("\r"[0]);
        // Sized Length - 1; data rows are written at their own line index, 1 to Length - 2, which
        // leaves slot 0 null.
        EnemyDataArray = new string[EnemyLineArray.Length - 1][];
        InitPropertyIndex(EnemyLineArray[0].Split('|'));

        EnemyDataDict.Clear();

        //用于读表结束时判断
        int key = 0;
        // This evaluates to "\n". A blank line between two CRLF endings splits into the single
        // cell "\n", so such rows are skipped when the ID sits in column 0.
        string notExistString = string.Format("\n{0}", "");

        for (int i = 1; i < EnemyLineArray.Length - 1; i++)
        {
            EnemyDataArray[i] = EnemyLineArray[i].Split('|');

            if (EnemyDataArray[i][(int)_ID] != notExistString)
            {
                //获取当前行ID，用于设置dictionary的key值
                key = int.Parse(EnemyDataArray[i][(int)_ID]);

                //初始化对象及属性
                _data = new EnemyDataDetail();
                _data.ID = int.Parse(EnemyDataArray[i][(int)_ID]);
                _data.Name = EnemyDataArray[i][(int)_Name];
                _data.DungeonLv = int.Parse(EnemyDataArray[i][(int)_DungeonLv]);
                _data.Strength = int.Parse(EnemyDataArray[i][(int)_Strength]);
                // Floats parse with the invariant culture, so "1.5" reads as 1.5 whatever the
                // device locale; integer columns use the current culture.
                _data.AlarmRange = float.Parse(EnemyDataArray[i][(int)_AlarmRange], CultureInfo.InvariantCulture);
                _data.StartAtkRange = float.Parse(EnemyDataArray[i][(int)_StartAtkRange], CultureInfo.InvariantCulture);
                _data.StopDistance = float.Parse(EnemyDataArray[i][(int)_StopDistance], CultureInfo.InvariantCulture);
                _data.MoveSpd = float.Parse(EnemyDataArray[i][(int)_MoveSpd], CultureInfo.InvariantCulture);
                _data.TowardSpd = float.Parse(EnemyDataArray[i][(int)_TowareSpd], CultureInfo.InvariantCulture);
                _data.AimRotateSpd = float.Parse(EnemyDataArray[i][(int)_AimRotateSpd], CultureInfo.InvariantCulture);
                _data.MaxShieldV = int.Parse(EnemyDataArray[i][(int)_MaxShieldV]);
                _data.MaxStructV = int.Parse(EnemyDataArray[i][(int)_MaxStructV]);
                _data.DmgVoidRate = float.Parse(EnemyDataArray[i][(int)_DmgVoidRate], CultureInfo.InvariantCulture);
                _data.HitDownMaxValue = float.Parse(EnemyDataArray[i][(int)_HitDownMaxValue], CultureInfo.InvariantCulture);
                _data.HitDownTime = float.Parse(EnemyDataArray[i][(int)_HitDownTime], CultureInfo.InvariantCulture);
                _data.SearchRange = float.Parse(EnemyDataArray[i][(int)_SearchRange], CultureInfo.InvariantCulture);
                _data.CautionRange = float.Parse(EnemyDataArray[i][(int)_CautionRange], CultureInfo.InvariantCulture);

                // A repeated ID makes Dictionary.Add throw ArgumentException, which ends the read
                // and leaves the rows after it unstored.
                EnemyDataDict.Add(key, _data);
            }
        }
    }

    public static EnemyDataDetail GetEnemyDataByID(int id)
    {
        // An unknown ID returns a newly constructed EnemyDataDetail instead of null, and nothing
        // is added to the dictionary; CheckIfExistEnemyID tells the two cases apart.
        if (_enemyData.EnemyDataDict.ContainsKey(id))
        {
            return _enemyData.EnemyDataDict[id];
        }
        else
        {
            return new EnemyDataDetail();
        }
    }

    public static bool CheckIfExistEnemyID(int enemyID)
    {
        // True only when ReadEnermyCSV has stored a row with this ID.
        if (_enemyData.EnemyDataDict.ContainsKey(enemyID))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    static void InitJobIndex(string[] lineHeader)
    {
        // Uses the same header matching as InitPropertyIndex, but for job names, and writes the
        // positions onto the shared instance.
        for (byte i = 0; i < lineHeader.Length; i++)
        {
            //如果检测到对应属性名，则列数为其检测下标
            switch (lineHeader[i])
            {
                case _sLightMelee:
                    _enemyData._lightMelee = i;
                    break;
                case _sHeavyMelee:
                    _enemyData._heavyMelee = i;
                    break;
                case _sLightRange:
                    _enemyData._lightRange = i;
                    break;
                case _sHeavyRange:
                    _enemyData._heavyRange = i;
                    break;
                case _sTank:
                    _enemyData._tank = i;
                    break;
                case _sFireSupport:
                    _enemyData._fireSupport = i;
                    break;
                case _sFuncSupport:
                    _enemyData._support = i;
                    break;
                case _sConsumableT1:
                    _enemyData._consumablT1 = i;
                    break;
                case _sConsumableT2:
                    _enemyData._consumablT2 = i;
                    break;
                case _sConsumableT3:
                    _enemyData._consumablT3 = i;
                    break;
                default:
                    break;
            }
        }
    }

    static void ReadEnemyJobCSV(string path)
    {

        TextAsset binAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        // Each column of the job table lists the enemy IDs of one job down its rows; splitting on
        // '\r' leaves a leading '\n' on each later line under CRLF endings.
        _enemyData.EnemyJobLineArray = binAsset.text.Split("\r"[0]);
        // Rows 1 to Length - 2 are filled at their line index; slot 0 stays null, and
        // OrganizeEnemyJobData reads the same range.
        _enemyData.EnemyJobDataArray = new string[_enemyData.EnemyJobLineArray.Length - 1][];

        InitJobIndex(_enemyData.EnemyJobLineArray[0].Split('|'));

        for (int i = 1; i < _enemyData.EnemyJobLineArray.Length - 1; i++)
        {
            _enemyData.EnemyJobDataArray[i] = _enemyData.EnemyJobLineArray[i].Split('|');
        };

        // The header cell count sets how many columns InitEnemyJobData hands to
        // OrganizeEnemyJobData.
        _enemyData._headLength = _enemyData.EnemyJobLineArray[0].Split('|').Length;
    }

    static void ReadEnemyLvCSV(string path)
    {
        TextAsset binAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        string[] lineArray = binAsset.text.Split("\r"[0]);

        string[] header = lineArray[0].Split('|');
        //初始化list集合
        for (int i = 0; i < header.Length; i++)
        {
            // One inner list per header column is added to every per-level list, so level index k
            // matches column k of this table in all of them. Nothing is cleared first, so a second
            // call appends another header.Length inner lists after the existing ones.
            EnemyData._enemyData._lightMeleeLvList.Add(new List<int>());
            EnemyData._enemyData._heavyMeleeLvList.Add(new List<int>());
            EnemyData._enemyData._lightRangeLvList.Add(new List<int>());
            EnemyData._enemyData._heavyRangeLvist.Add(new List<int>());
            EnemyData._enemyData._tankLvList.Add(new List<int>());
            EnemyData._enemyData._fireSupportLvList.Add(new List<int>());
            EnemyData._enemyData._supportLvList.Add(new List<int>());
            EnemyData._enemyData._consumableT1LvList.Add(new List<int>());
            EnemyData._enemyData._consumableT2LvList.Add(new List<int>());
            EnemyData._enemyData._consumableT3LvList.Add(new List<int>());

            EnemyData._enemyData._levelEnemyList.Add(new List<int>());
        }

        //开始读取每条数据
        for (int i = 1; i < lineArray.Length - 1; i++)
        {
            //去除末尾 /n 加入list 数组
            string[] temp = lineArray[i].Trim('\n').Split('|');
            //将键值对应数据逐一映射文档中
            for (int j = 0; j < header.Length; j++)
            {
                //表格中存在值，则写入；为空则进行下一格
                if (temp[j].CompareTo(string.Empty) != 0)
                {
                    // Non-empty cells are parsed into the list for column j; for example, the row
                    // "101||205" puts 101 in level 0 and 205 in level 2. Every row needs at least
                    // header.Length cells, or temp[j] throws IndexOutOfRangeException.
                    EnemyData._enemyData._levelEnemyList[j].Add(int.Parse(temp[j]));
                }
            }
        }
    }

    static void PickEnemyIntoEachLevel()
    {
        // For each level k and each ID listed there, the ID is added to level k of every job whose
        // ID list contains it. An ID listed under two jobs lands in both, and one listed under
        // none is dropped. For example, if level 2 lists 101 and 205 and only 101 is in the tank
        // list, TankEnemyIDList[2] gains 101.
        for (int i = 0; i < EnemyData._enemyData._levelEnemyList.Count; i++)
        {
            for (int j = 0; j < EnemyData._enemyData._levelEnemyList[i].Count; j++)
            {
                if (EnemyData._enemyData._lightMeleeIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._lightMeleeLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._heavyMeleeIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._heavyMeleeLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._lightRangeIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._lightRangeLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._heavyRangeIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._heavyRangeLvist[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._tankIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._tankLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._fireSupportIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._fireSupportLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._funcSupportIDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._supportLvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._consumableT1IDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._consumableT1LvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._consumableT2IDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._consumableT2LvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
                if (EnemyData._enemyData._consumableT3IDList.Contains(EnemyData._enemyData._levelEnemyList[i][j])) { EnemyData._enemyData._consumableT3LvList[i].Add(EnemyData._enemyData._levelEnemyList[i][j]); }
            }
        }
    }

    public static void InitEnemyJobData()
    {
        //加载敌人职业表
        ReadEnemyJobCSV("CSV/BaseData/EnemyJob");

        //加载关卡敌人对应表
        ReadEnemyLvCSV("CSV/BaseData/EnemyLevelData");

        // Columns past index 9 are scanned, but the switch default discards their IDs.
        for (int i = 0; i < _enemyData._headLength; i++)
        {
            OrganizeEnemyJobData(i);
        }

        PickEnemyIntoEachLevel();
    }

    private static void OrganizeEnemyJobData(int ColumnIndex01)
    {
        List<int> aTempList = new List<int>();

        // Collects the non-empty cells of one job column across all data rows into a fresh list,
        // which then replaces the list of the job at that position.
        for (int i = 1; i < _enemyData.EnemyJobLineArray.Length - 1; i++)
        {
            _enemyData.CurEnemyJobDataArray = _enemyData.EnemyJobDataArray[i];
            string notExistString = "";

            // In column 0, a blank CRLF line holds "\n", while empty cells in other columns are
            // "", so the empty marker depends on the column.
            if (ColumnIndex01 == 0)
            {
                notExistString = string.Format("\n{0}", "");
            }

            if (_enemyData.CurEnemyJobDataArray[ColumnIndex01] != notExistString)
            {
                // A non-numeric cell throws FormatException, and a row with fewer than
                // ColumnIndex01 + 1 cells throws IndexOutOfRangeException.
                aTempList.Add(int.Parse(_enemyData.CurEnemyJobDataArray[ColumnIndex01]));
            }
        }

        switch (ColumnIndex01)
        {
            case 0:
                _enemyData._lightMeleeIDList = aTempList;
                break;
            case 1:
                _enemyData._heavyMeleeIDList = aTempList;
                break;
            case 2:
                _enemyData._lightRangeIDList = aTempList;
                break;
            case 3:
                _enemyData._heavyRangeIDList = aTempList;
                break;
            case 4:
                _enemyData._tankIDList = aTempList;
                break;
            case 5:
                _enemyData._fireSupportIDList = aTempList;
                break;
            case 6:
                _enemyData._funcSupportIDList = aTempList;
                break;
            case 7:
                _enemyData._consumableT1IDList = aTempList;
                break;
            case 8:
                _enemyData._consumableT2IDList = aTempList;
                break;
            case 9:
                _enemyData._consumableT3IDList = aTempList;
                break;
            default:
                return;
        }
    }
}
