/*
 * Keeps the player's three currency balances in one scene singleton, works out shop, refresh,
 * recycle, install, upgrade, sell and unlock prices from the tuning values set in the inspector,
 * and shows the balances in the UI. Awake registers the instance in CurrencyMngIns. Start takes
 * the interaction pool from MainLevelScene and draws the starting balances. Every balance change
 * made here (gain, cost, direct set, reset after a failed battle, restore from a midway save) ends
 * in UpdateCurrencyUI. That call also refreshes merchant price colours, shield action availability
 * and talent shop cost text, so it needs those other managers to exist.
 */
using System;
using System.Collections.Generic;
using MMMobile;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Equipment;


public class CurrencyMng : MonoBehaviour, IMidwaySaveable
{
    #region 存储代码
    /// <summary>
    /// Snapshot of the synthetic metal and secret data balances for a midway save; the emblem
    /// balance is not part of it.
    /// </summary>
    public class CurrencySaveData
    {
        public int SDNum;
        public int SMNum;
        public CurrencySaveData(CurrencyMng currencyMng)
        {
            // A null or destroyed manager fails Unity's bool test, so both fields stay 0.
            if (!currencyMng)
            {
                return;
            }

            SDNum = currencyMng.SecDataNum;
            SMNum = currencyMng.SynMetalNum;
        }
    }
    #endregion//存储代码

    #region 存储 
    public SaveDataContainer ExtractMidway()
    {
        // Each call boxes a fresh snapshot, so later balance changes do not alter a save that was
        // already extracted.
        return new SaveDataContainer(new CurrencySaveData(this));
    }

    public void RedoMidway(SaveDataContainer _save)
    {
        // Restores only the two saved balances; HammondEmblemNum keeps whatever value it has at
        // this point.
        var tData = _save.Unbox<CurrencySaveData>();

        SecDataNum = tData.SDNum;
        SynMetalNum = tData.SMNum;

        // Repainting here keeps the UI and the price colours in step with the restored values.
        UpdateCurrencyUI();
    }

    public void ResetMidway(SaveDataContainer _save)
    {
    }

    #endregion//存储

    /// <summary>
    /// Each value selects one of the three int balance fields in CheckHasEnoughCurreny,
    /// GetCurrency, DireChangeCurrency and CostCurrency.
    /// </summary>
    public enum TypeOfCurrency
    {
        SyntheticMetal,
        SecrectData,
        HammondEmblem,

    }


    /// <summary>
    /// Assigned in Awake. GetCurrency, DireChangeCurrency and CostCurrency write through this
    /// reference rather than through this, so they change the instance that registered last.
    /// </summary>
    public static CurrencyMng CurrencyMngIns;

    /// <summary>
    /// These caps are applied only by GetCurrency; DireChangeCurrency, RedoMidway and direct field
    /// writes can go past them.
    /// </summary>
    [HideInInspector] public int SynMetalMaxLim = 999999;    //合成金属携带上限
    [HideInInspector] public int SecDataMaxNum = 99999;         //机密数据携带上限    
    [HideInInspector] public int HammondEmblemMaxNum = 99999;   //哈蒙德徽章携带上限

    [Header("装备价格相关")]
    [Tooltip("基础价格（以1级品质为基础）")]
    public int BaseSMAmount = 100;    //基础价格（以1级品质为基础）
    [Tooltip("每档品质提升的价格比率")]
    public float PerQuaLvIncRate_Gear = 0.5f;   //每档品质提升的价格比率
    [Tooltip("下浮动百分比")]
    public float LowerRandomRate = 0.85f;  //下浮动百分比
    [Tooltip("上浮动百分比")]
    public float UpperRandomRate = 1.15f;   //上浮动百分比
    [Tooltip("武器类价格参数")]
    public float WeaponParam = 1f;  //武器类价格参数
    [Tooltip("装甲类价格参数")]
    public float ArmorParam = 1.3f;     //装甲类价格参数
    [Tooltip("引擎类价格参数")]
    public float EngineParam = 1.2f;    //引擎类价格参数
    [Tooltip("核心类价格参数")]
    public float CoreParam = 0.8f;  //核心类价格参数
    [Tooltip("装备分解 转化成合成金属的系数（按价格的比率）")]
    public float GearConvertToSMParam = 0.3f;     //装备分解 转化成合成金属的系数（按价格的比率）
    [Tooltip("装备分解，转化成机密数据的系数(按每级品质)")]
    public float GearConvertToSDEachQuaLv = 6;  //装备分解 转化成机密数据的系数(按每级品质)

    /// <summary>
    /// Shared buffer returned by GetGearRecyclePrice; each call overwrites it, so a caller that
    /// keeps an earlier result will see it change.
    /// </summary>
    protected int[] m_GearRecycleCurrencyArray = new int[2];    //被回收装备获得的货币

    protected SpawnPool InteractObjPool;


    /// <summary>
    /// Scaled by the same per-category factors as gear prices in GetGearRefreshPrice.
    /// </summary>
    [HideInInspector] public int RefreshGearBasePrice = 40; //刷新装备基础价格，如果刷新需要钱就用这个


    [Header("被动价格相关")]
    [Tooltip("基础价格")]
    public int BaseSDAmount = 8;    //基础价格
    [Tooltip("每档品质提升的比率")]
    public float PerQuaLvIncRate_Talent = 0.5f;     //每档品质提升的比率
    [Tooltip("天赋升级价格 系数")]
    public float TalentUpgradeParam = 0.4f;     //天赋升级价格 系数
    [Tooltip("出售芯片价格系数(原价的倍率)")]
    public float ChipSellParam = 1f;  //出售芯片价格系数(原价的倍率)


    [Header("解锁价格相关")]
    [Tooltip("解锁装备 每个品质等级的价格")]
    public int UnlockGearPerQualPrice = 2;
    [Tooltip("解锁天赋 每个品质等级的价格")]
    public int UnlockTalentPerQualPrice = 1;

    [Header("货币1 与 装甲片 关系")]
    [Tooltip("1装甲片需要消耗多少货币1")]
    public int Param_SMToShield = 3;  //1装甲片需要消耗多少货币1
    [Tooltip("卖出1装甲片可获得多少货币1")]
    public int Param_ShieldToSM = 1;  //1装甲片可以换多少个货币1

    [Tooltip("")]
    public GameObject CurrencyHeapPre;

    [Tooltip("文本显示根节点")]
    public RectTransform CurTxtRootNode;
    private void Awake()
    {
        CurrencyMngIns = this;

    }

    // Start is called before the first frame update
    void Start()
    {
        //一定要在早于emgrid的start执行，不然那边的结算伤害会不正常(有这个顺序才在MainLevel里写程序，不然CurManContrlObj为null)
        InteractObjPool = MainLevelScene.Instance.InteractObjPool;

        // Draws the balances as the scene starts, before any gain or cost has triggered a repaint.
        UpdateCurrencyUI();
    }

    #region 价格计算

    //ID正负无所谓
    //购买装备时，给出需要消耗的货币数量
    public int GetGearShopPrice(int EID)
    {
        // ID 0 stands for no gear, so it is free.
        if(EID == 0)
        {
            return 0;
        }

        int EQuality = GearData.GetQuality(EID);
        // Quality 0 and quality 1 both map to level 0; quality 3 maps to level 2.
        int qualityLv = EQuality - 1;

        //只有0品质为0级，其他为 1~qualityMaxLv -1
        if (EQuality == 0)
        {
            qualityLv = 0;
        }

        // Example: base 100 at quality 3 gives 100 * (1 + 0.5 * 2) = 200, then a random factor
        // between 0.85 and 1.15, so two calls for the same ID can return different prices.
        float ActualPrice = BaseSMAmount * (1f + PerQuaLvIncRate_Gear * qualityLv) *
                     UnityEngine.Random.Range(LowerRandomRate, UpperRandomRate);
        // The category comes from the millions digit of the ID: 2xxxxxx is armor. For armor with a
        // random factor of 1.0, the price is 200 * 1.3 = 260. Any other quotient leaves the price
        // without a category factor.
        switch (EID / 1000000)
        {
            case 1: //武器
                ActualPrice *= WeaponParam;
                break;
            case 2: //装甲
                ActualPrice *= ArmorParam;
                break;
            case 3: //引擎
                ActualPrice *= EngineParam;
                break;
            case 4: //核心
                ActualPrice *= CoreParam;
                break;

        }
        // The cast truncates toward zero, so 259.9 becomes 259.
        return (int)ActualPrice;
    }

    //刷新卖出的装备需要支付的货币数量
    public int GetGearRefreshPrice(Equipment.EquipmentType type)
    {
        //需要支付单位 如果刷新需要钱就用这个
        int finalPrice = RefreshGearBasePrice;
        
        // A type outside the four listed keeps the unscaled base. Example: armor gives
        // RoundToInt(40 * 1.3) = 52, and core gives RoundToInt(40 * 0.8) = 32.
        switch (type)
        {
            case EquipmentType.Weapon: //武器
                finalPrice = Mathf.RoundToInt(RefreshGearBasePrice * WeaponParam);
                break;
            case EquipmentType.Armor: //装甲
                finalPrice = Mathf.RoundToInt(RefreshGearBasePrice * ArmorParam);
                break;
            case EquipmentType.Engine: //引擎
                finalPrice = Mathf.RoundToInt(RefreshGearBasePrice * EngineParam);
                break;
            case EquipmentType.Core: //核心
                finalPrice = Mathf.RoundToInt(RefreshGearBasePrice * CoreParam);
                break;
        }

        return finalPrice;
    }

    //回收装备可以获得的货币数量
    //return{合成金属数，机密数据数}
    public int[] GetGearRecyclePrice(int EID)
    {
        //清零
        m_GearRecycleCurrencyArray[0] = 0;
        m_GearRecycleCurrencyArray[1] = 0;


        // No gear and origin equipment both return the cleared buffer: zero metal and zero data.
        if (EID == 0 || GearData.IsOriginEquipment(EID))
        {
            return m_GearRecycleCurrencyArray;
        }

    
        int EQuality = GearData.GetQuality(EID);
        int qualityLv = EQuality - 1;

        //只有0品质为0级，其他为 1~qualityMaxLv -1
        if (EQuality == 0)
        {
            // Quality 0 is counted as quality 1 for the secret data yield, so it still gives one
            // level's worth of data.
            EQuality = 1;
            qualityLv = 0;
        }



        // There is no random factor here, so the recycle value of an ID is always the same.
        float ActualPrice = BaseSMAmount * (1f + PerQuaLvIncRate_Gear * qualityLv);

        switch (EID / 1000000)
        {
            case 1: //武器
                ActualPrice *= WeaponParam;
                break;
            case 2: //装甲
                ActualPrice *= ArmorParam;
                break;
            case 3: //引擎
                ActualPrice *= EngineParam;
                break;
            case 4: //核心
                ActualPrice *= CoreParam;
                break;
        }

        // Example: a quality 3 weapon gives (int)(200 * 1 * 0.3) = 60 metal and (int)(3 * 6) = 18
        // secret data.
        m_GearRecycleCurrencyArray[0] = (int)(ActualPrice * GearConvertToSMParam);
        m_GearRecycleCurrencyArray[1] = (int)(EQuality * GearConvertToSDEachQuaLv);
        return m_GearRecycleCurrencyArray;
    }


    //安装被动时，需要消耗的货币1数量
    public int GetPAbInstallPrice(int PAbID, bool needFloat)
    {
        if (PAbID == 0)
        {
            return 0;
        }

        //取当前芯片的品质
        var temp = TalentData.GetTalentPointDataByID(PAbID);
        int quality = 1;
        // If there is no talent data for the ID, the quality stays at 1. If there is, field 3 is
        // parsed with int.Parse, which throws when that field is not an integer.
        if (temp != null)
        {
            quality = int.Parse(temp[3]);
        }



        int qualityLv = quality - 1;
        // As with gear, quality 0 and quality 1 both give level 0.
        if (quality == 0)
        {
            quality = 1;
            qualityLv = 0;
        }


        // Example: quality 3 gives (int)(8 * (1 + 0.5 * 2)) = 16 secret data.
        return (int)(BaseSDAmount * (1f + PerQuaLvIncRate_Talent * qualityLv));
    }

    //升级被动时，需要消耗的货币1数据
    public int GetPAbUpdatePrice(int PAbID, bool needFloat)
    {
        if (PAbID == 0)
        {
            return 0;
        }

        // Built on the install price: 16 * 0.4 = 6.4, which truncates to 6.
        int finalPrice = (int)(GetPAbInstallPrice(PAbID, false) * TalentUpgradeParam);


        return finalPrice;
    }


    //取多个芯片的出售价格
    public int GetAListChipSellPrice(List<int> PAbID)
    {
        int finalPrice = 0;
        // Each chip's price is truncated before it is added. An empty list sums to 0, and a null
        // list throws on enumeration.
        foreach (var item in PAbID)
        {
            finalPrice += GetChipSellPrice(item);
        }

        return finalPrice;
    }

    //取出售芯片价格
    public int GetChipSellPrice(int PAbID)
    {
        // With the multiplier at 1, a chip sells for its install price, for example 16.
        return (int)(GetPAbInstallPrice(PAbID, false) * ChipSellParam);
    }

    //解锁装备需要的货币数量
    public int GetGearUnlockPrice(int EID)
    {
        if (EID == 0)
        {
            return 0;
        }


        // Quality 0 is charged as quality 1. Example: quality 3 costs 2 * 3 = 6.
        int Quality = GearData.GetQuality(EID);
        if (Quality == 0)
        {
            Quality = 1;
        }

        int finalPrice = UnlockGearPerQualPrice * Quality;
        return finalPrice;
    }

    //解锁天赋需要的货币数量
    public int GetTalentUnlockPrice(int PAbID)
    {
        if (PAbID == 0)
        {
            return 0;
        }

        var temp = TalentData.GetTalentPointDataByID(PAbID);
        int quality = 1;
        if (temp != null)
        {
            // This parses the same way as GetPAbInstallPrice and throws the same way on a
            // non-integer field.
            quality = int.Parse(temp[3]);
        }



        if (quality == 0)
        {
            quality = 1;
        }

        // Example: quality 4 costs 1 * 4 = 4.
        int finalPrice = UnlockTalentPerQualPrice * quality;
        return finalPrice;
    }

    #endregion//价格计算

    #region 货币属性管理

    /// <summary>
    /// These are public, so a direct write here bypasses both the caps and the UI repaint.
    /// </summary>
    public int SynMetalNum;
    public int SecDataNum;
    public int HammondEmblemNum;

    //检测是否有足够货币
    public bool CheckHasEnoughCurreny(TypeOfCurrency type, int targetNum)
    {
        int curNum = 0;
        switch (type)
        {
            case TypeOfCurrency.SyntheticMetal:
                curNum = SynMetalNum;
                break;
            case TypeOfCurrency.SecrectData:
                curNum = SecDataNum;
                break;
            case TypeOfCurrency.HammondEmblem:
                curNum = HammondEmblemNum;
                break;
            default: break;

        }

        // An equal balance counts as enough. An unknown type compares against 0, so it passes only
        // when targetNum is 0 or less.
        if (curNum >= targetNum)
        {
            return true;
        }

        return false;
    }

    // 获得
    public void GetCurrency(TypeOfCurrency type, int num)
    {
        // The cap is applied only after adding. A negative num lowers the balance with no floor at
        // zero.
        switch (type)
        {
            case TypeOfCurrency.SyntheticMetal:
                CurrencyMngIns.SynMetalNum += num;
                if (CurrencyMngIns.SynMetalNum > CurrencyMngIns.SynMetalMaxLim)
                {
                    CurrencyMngIns.SynMetalNum = CurrencyMngIns.SynMetalMaxLim;
                }
                break;
            case TypeOfCurrency.SecrectData:
                CurrencyMngIns.SecDataNum += num;
                if (CurrencyMngIns.SecDataNum > CurrencyMngIns.SecDataMaxNum)
                {
                    CurrencyMngIns.SecDataNum = CurrencyMngIns.SecDataMaxNum;
                }
                break;
            case TypeOfCurrency.HammondEmblem:
                CurrencyMngIns.HammondEmblemNum += num;
                if (CurrencyMngIns.HammondEmblemNum > CurrencyMngIns.HammondEmblemMaxNum)
                {
                    CurrencyMngIns.HammondEmblemNum = CurrencyMngIns.HammondEmblemMaxNum;
                }
                break;
            default: break;

        }
        CurrencyMngIns.UpdateCurrencyUI();
    }

    //直接改变
    public void DireChangeCurrency(TypeOfCurrency type, int num)
    {
        // The value is stored exactly as given, with no cap and no floor at zero.
        switch (type)
        {
            case TypeOfCurrency.SyntheticMetal:
                CurrencyMngIns.SynMetalNum = num;
                break;
            case TypeOfCurrency.SecrectData:
                CurrencyMngIns.SecDataNum = num;
                break;
            case TypeOfCurrency.HammondEmblem:
                CurrencyMngIns.HammondEmblemNum = num;
                break;
            default: break;

        }
        CurrencyMngIns.UpdateCurrencyUI();
    }

    //消耗
    public void CostCurrency(TypeOfCurrency type, int num)
    {
        switch (type)
        {
            case TypeOfCurrency.SyntheticMetal:
                // An overdraw sets the balance to 0 instead of refusing the cost, so callers
                // should check CheckHasEnoughCurreny first. Example: a balance of 50 minus 80
                // gives 0.
                if (CurrencyMngIns.SynMetalNum - num >= 0)
                {
                    CurrencyMngIns.SynMetalNum -= num;
                }
                else
                {
                    CurrencyMngIns.SynMetalNum = 0;
                }
                break;
            case TypeOfCurrency.SecrectData:
                if (CurrencyMngIns.SecDataNum - num >= 0)
                {
                    CurrencyMngIns.SecDataNum -= num;
                }
                else
                {
                    CurrencyMngIns.SecDataNum = 0;
                }

                break;
            case TypeOfCurrency.HammondEmblem:
                CurrencyMngIns.HammondEmblemNum -= num;
                // Same floor as the other branches, written as subtract-then-clamp.
                CurrencyMngIns.HammondEmblemNum = CurrencyMngIns.HammondEmblemNum >= 0 ? CurrencyMngIns.HammondEmblemNum : 0;
                break;
            default: break;

        }
        CurrencyMngIns.UpdateCurrencyUI();
    }

    #endregion//货币属性管理

    /// <summary>
    /// Reads the UIManager, LootManager and MachineLabUI singletons, so it fails if any of them is
    /// missing. Only the emblem text is optional.
    /// </summary>
    public void UpdateCurrencyUI()
    {
        UIManager.UIMInstance.SyntheticMetal.text = SynMetalNum.ToString();

        UIManager.UIMInstance.SecrectData.text = SecDataNum.ToString();

        if (UIManager.UIMInstance.MrX)
        {
            UIManager.UIMInstance.MrX.text = HammondEmblemNum.ToString();
        }

        // Affordability colours are refreshed only while the merchant is open. Each entry of
        // CurrentELootList is cast to EGoodsButton, so an entry of another type would be null
        // here.
        if (LootManager.LootMngIns.IsMerchantOpened)
        {
            for(int k = 0; k < LootManager.LootMngIns.LootInfoMng.CurrentELootList.Count; k++)
            {
                (LootManager.LootMngIns.LootInfoMng.CurrentELootList[k] as EGoodsButton).UpdatePriceColor();
            }
            LootManager.LootMngIns.LootInfoMng.GoodsSellPanelScript.CheckAllRefreshButtonShow();
        }


        // Shield actions are priced in synthetic metal, so their availability is checked again
        // after any balance change.
        UIManager.UIMInstance.ShieldActPanel.GetComponent<ShieldActionManager>().AdjustActionAvailable();

        //同时更新天赋商店里的价格显示
        MachineLabUI.Instance.TalentPoolManager.UpdateAllFixedPAbCostText();
        // Talent shop costs are shown against the current balance, so their text is updated here
        // as well.
        MachineLabUI.Instance.TalentPoolManager.UpdateRandomPAbCostTip();
    }

    public void ForceToRefresh()
    {
        // Rebuilds the layout of the text root at once, so that a longer or shorter number resizes
        // the layout within the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(CurTxtRootNode);
    }
    //玩家体验某场战斗失败时(出现死亡界面或者游戏直接结束,胜利界面不用调用)，调用此函数，按参数将合成金属、机密数据等货币数量清零
    //clearSM:合成金属清零
    //clearSD:机密数据清零
    //clearHE:哈蒙德徽章清零
    public void ResetCurrencyAfterPlayFail(bool clearSM, bool clearSD, bool clearHE)
    {
        // Each flag clears one balance on its own. For example, passing false, true, false clears
        // only secret data.
        if (clearSM)
        {
            SynMetalNum = 0;
        }

        if (clearSD)
        {
            SecDataNum = 0;
        }

        if (clearHE)
        {
            HammondEmblemNum = 0;
        }

        // The repaint goes through the registered singleton rather than this instance.
        CurrencyMng.CurrencyMngIns.UpdateCurrencyUI();
    }
}
