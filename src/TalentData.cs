/*
 * Loads the talent point table from Resources into rows keyed by id and works out which talents
 * start locked. A single instance is created on the first GetInstantiate call. Ins is assigned
 * before InitData runs, because the read and unlock methods all go through Ins. After each read,
 * UpdateTalentUnlockSitu lists ids with a non-empty column 7 as originally locked and picks out
 * those whose id / 10000 is 2. It then trims the unlocked list to locked ids and reports locked
 * advanced ids not yet unlocked to LootManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TalentData
{    

    public static TalentData Ins;
    public string[][] TalentPDataArray;
    string[] LineTalentPData;
    public List<int> OriLockedTalentIDList = new List<int>();
    public List<int> OriLockedAdvTalentIDList = new List<int>();
    public List<int> CurAllUnlockedTalentIDList = new List<int>();

    private Dictionary<int, string[]> PAbDataDict = new Dictionary<int, string[]>();
    private TalentData() { }

    /// <summary>
    /// Create on first use; later calls return the same instance without reading the table again.
    /// </summary>
    public static TalentData GetInstantiate()
    {
        if (Ins == null)
        {
            Ins = new TalentData();
            InitData();
            return Ins;
        }
        else
            return Ins;
    }


    protected static void InitData()
    {
        Ins.ReadTalentPointDataCSV("CSV/BaseData/TalentPointData");
    }

    /// <summary>
    /// Rebuilds both locked lists from scratch on every call.
    /// </summary>
    public static void UpdateTalentUnlockSitu()
    {
        Ins.OriLockedTalentIDList.Clear();
        Ins.OriLockedAdvTalentIDList.Clear();

        for (int i = 1; i < Ins.TalentPDataArray.Length; i++)
        {
            //筛选 原本不可用
            if (Ins.TalentPDataArray[i][0] != string.Format("\n{0}", string.Empty)
                && Ins.TalentPDataArray[i][7] != string.Empty)
            {
                // Column 7 is the NeedUnlock position in PAbData; a non-empty cell marks the
                // talent as originally locked.
                Ins.OriLockedTalentIDList.Add(int.Parse(Ins.TalentPDataArray[i][0]));
            }

        }
        // id / 10000 == 2 selects ids 20000–29999, so 20015 is advanced while 10015 and 200150 are
        // not.
        for (int i = 0; i < Ins.OriLockedTalentIDList.Count; i++)
        {
            //分出初始词条，和高级词条
            if (Ins.OriLockedTalentIDList[i] / 10000 == 2)
            {
                //排除可选高级词条
                Ins.OriLockedAdvTalentIDList.Add(Ins.OriLockedTalentIDList[i]);
            }


        }


        //排除没有得到的词条
        List<int> expectalentList = new List<int>();
        // Removal is done in a second loop because removing from a List while enumerating it with
        // foreach throws.
        foreach (int id in Ins.CurAllUnlockedTalentIDList)
        {
            //没有 自动加入例外列表
            if (!Ins.OriLockedTalentIDList.Contains(id))
            {
                expectalentList.Add(id);
            }
        }
        foreach (int id in expectalentList)
        {
            Ins.CurAllUnlockedTalentIDList.Remove(id);
        }

        expectalentList.Clear();
        // Advanced ids that start locked and are missing from the unlocked list are collected for
        // LootManager.
        foreach (int id in Ins.OriLockedAdvTalentIDList)
        {
            //没有 自动加入例外列表
            if (!Ins.CurAllUnlockedTalentIDList.Contains(id))
            {
                expectalentList.Add(id);
            }
        }

        //传递高级词条排除结果
        LootManager.LootMngIns.ExceptLockedAdvPAbID(expectalentList);
    }

    /// <summary>
    /// 读取世界面板数据
    /// </summary>
    /// <param name="path"></param>
    public void ReadTalentPointDataCSV(string path)
    {
        //load a text asset from Resources
        TextAsset binary = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        //extract the text from the asset
        LineTalentPData = binary.text.Split("\r"[0]);
        // Slot 0 stays null and the last split piece is not parsed, matching the loop in
        // UpdateTalentUnlockSitu that starts at 1.
        TalentPDataArray = new string[LineTalentPData.Length - 1][];

        PAbDataDict.Clear();
        int Count = 0;

        string findNullLine = string.Format("\n{0}", string.Empty); //用于检查是否为最后一行无内容的表格数据

        for (int rowI = 1; rowI < LineTalentPData.Length - 1; rowI++)
        {
            TalentPDataArray[rowI] = LineTalentPData[rowI].Split('|');
            if (TalentPDataArray[rowI][0] != findNullLine)
            {
                // int.Parse skips the leading '\n' left by splitting on '\r'; a repeated id makes
                // Add throw.
                Count = int.Parse(TalentPDataArray[rowI][0]);
                PAbDataDict.Add(Count, TalentPDataArray[rowI]);
            }
        }

        // Clearing here means every read starts with no unlocked talents before the lists are
        // rebuilt.
        Ins.CurAllUnlockedTalentIDList.Clear();
        UpdateTalentUnlockSitu(); 

    }

    /// <summary>
    /// Returns null rather than throwing for an unknown id.
    /// </summary>
    public static string[] GetTalentPointDataByID(int id)
    {
        if (Ins.PAbDataDict.ContainsKey(id))
        {
            return Ins.PAbDataDict[id];
        }
        else
        {
            return null;
        }
    }
    public static bool CheckIfExistPAbID(int id)
    {
        if (Ins.PAbDataDict.ContainsKey(id))
        {
            return true;
        }
        else
            return false;
    }
}
