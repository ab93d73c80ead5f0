/*
 * Pickup that holds an amount of one currency. InitCurrencyHeap stores the type and amount and
 * shows the matching sprite, and interacting hands that amount to the currency manager.
 */
using UnityEngine;

public class CurrencyHeapLoot : InteractiveObj
{
    [Tooltip("货币种类")]
    public CurrencyMng.TypeOfCurrency CurrencyType;
    [Tooltip("货币数量")]
    public int CurrencyNum=0;

    [Tooltip("合成金属sp")]
    public GameObject SynMetalSprite;
    [Tooltip("机密数据sp")]
    public GameObject SecDataSprite;


    /// <summary>
    /// 对象生成时设置该实例的对象显示
    /// </summary>
    /// <param name="type"></param>
    /// <param name="num"></param>
    public void InitCurrencyHeap(CurrencyMng.TypeOfCurrency type, int num)
    {
        this.CurrencyType = type;
        this.CurrencyNum = num;
        // Only the two listed currency types switch sprites; any other type leaves both sprites as
        // they were.
        switch (CurrencyType)
        {
            case CurrencyMng.TypeOfCurrency.SyntheticMetal:
                SynMetalSprite.SetActive(true);
                SecDataSprite.SetActive(false);
                break;
            case CurrencyMng.TypeOfCurrency.SecrectData:
                SynMetalSprite.SetActive(false);
                SecDataSprite.SetActive(true);
                break;
        }
        
    }

    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
        // Runs after the base interaction hook, which does nothing in InteractiveObj.
        CurrencyMng.CurrencyMngIns.GetCurrency(this.CurrencyType, this.CurrencyNum);
    }

}
