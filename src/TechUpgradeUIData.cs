/*
 * Holds central-module data for the upgrade UI. InitData starts an asynchronous load of a price
 * table and keeps the text dictionary from a CentralModuleTextData asset. Prices only arrive when
 * the load's completed callback runs, so CentralModuleCostDic can still be empty right after
 * InitData returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class TechUpgradeUIData
{
    /// <summary>
    /// Set by the first instance constructed; later instances leave it pointing at that first one.
    /// </summary>
    public static TechUpgradeUIData InsTechData;

    //强化数据存储path和Arrays
    protected string m_PriceDataPath = "CSV/BaseData/CentralModule";
    public string[][] DesDataStoreForCM;
    private string[][] _priceDataGroup;
    public Dictionary<string, int> CentralModuleCostDic = new Dictionary<string, int>();
    public Dictionary<string, CentralModuleTextData.CentralModuleTextContainer[]> CentralModuleData;

    public TechUpgradeUIData()
    {
        if (InsTechData == null)
            InsTechData = this;
    }

    public void UpdatePrice()
    {
        
        var techLoad = CSVLoader.ReadCSVAsync(m_PriceDataPath);
        techLoad.completed += (AsyncOperation ao) =>
        {
            _priceDataGroup = CSVLoader.ReadFromTextAsset(techLoad.asset as TextAsset);
            // Starts at row 1 to skip the header. Column 0, with newlines removed, is the key and
            // column 1 is parsed as the price; int.Parse throws on a non-integer cell. A key
            // already present keeps its first price, so calling this again only adds new keys.
            for (int i = 1; i < _priceDataGroup.Length; i++)
            {
                var loadValue = _priceDataGroup[i][0].Replace("\n", "");
                if (!CentralModuleCostDic.ContainsKey(loadValue))
                {
                    CentralModuleCostDic.Add(loadValue, int.Parse(_priceDataGroup[i][1]));
                }
            }
        };


    }

    public void InitData(CentralModuleTextData dataSource)
    {
        UpdatePrice();
        // Keeps the asset's dictionary object itself, not a copy, so an edit through either
        // reference shows in both.
        CentralModuleData = dataSource.data;
    }

}
