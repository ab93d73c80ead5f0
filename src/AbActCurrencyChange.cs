/*
 * Grants or spends one currency type through the shared CurrencyMng instance, and the sign of a
 * single inspector amount chooses which.
 */
using UnityEngine;
using Pixeye.Unity;

//执行获得一定currency数量
public class AbActCurrencyChange:BasicAbAction
{
    [SerializeField]
    protected CurrencyMng.TypeOfCurrency m_CurrencyType;

    //正负值直接影响
    [SerializeField]
    [UnityEngine.Tooltip("正负值直接影响")]
    protected int m_CurrencyNum;

    protected override void ExecuteAction()
    {
        // Zero falls to the else branch and is passed on as a cost of 0.
        if (m_CurrencyNum > 0)
        {
            CurrencyMng.CurrencyMngIns.GetCurrency(m_CurrencyType, m_CurrencyNum);
        }
        else
        {
            CurrencyMng.CurrencyMngIns.CostCurrency(m_CurrencyType, Mathf.Abs(m_CurrencyNum));
        }
    }
}
