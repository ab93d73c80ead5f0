/*
 * Makes the owning avatar pay health as a cost, sized as fixed amounts or as fractions of its
 * maximum shield and structure. The extra-condition check computes all three candidate amounts
 * into fields. It refuses when paying structure or total health would leave the owner at zero or
 * below. ExecuteAction then uses the amounts stored by that check rather than recomputing them.
 */
using UnityEngine;

public class AbActCostHealth : BasicAbAction
{
    [Header("消耗自身一定的生命值，不触发受伤判定")]
    [Tooltip("消耗的生命值类型")]
    public BasicAvatar.TypeOfDmgOrHeal CostHealthType;
    [Tooltip("按百分比或固定值")]
    public TypeOfValue ValueType;
    public enum TypeOfValue
    {
        ByFixedValue,
        ByRate,
    }
    [Tooltip("针对结构值的 百分比")]
    public float StructRate;
    [Tooltip("针对装甲值的 百分比")]
    public float ShieldRate;
    [Tooltip("针对总体百分比")]
    public float TotalHPRate;
    protected int m_ShieldV;
    protected int m_StructV;
    protected int m_TotalV;

    [Tooltip("特效Pre")]
    public GameObject CostHPEffectPre;

    protected override bool CheckSpecificExtraCond()
    {
        bool returnBool = true;
        bool byFixed = ValueType == TypeOfValue.ByFixedValue;
        // Amounts are rounded up, e.g. a rate of 0.15 on MaxShieldValue 50 gives 7.5, stored as 8.
        // With ByFixedValue the rate fields are used directly as the amounts.
        m_ShieldV = Mathf.CeilToInt(byFixed ? ShieldRate : MyAvaOwner.MaxShieldValue * ShieldRate);
        m_StructV = Mathf.CeilToInt(byFixed ? StructRate : MyAvaOwner.MaxStructValue * StructRate);
        m_TotalV = Mathf.CeilToInt(byFixed ? TotalHPRate : (MyAvaOwner.MaxShieldValue + MyAvaOwner.MaxStructValue) * TotalHPRate);
        switch (CostHealthType)
        {
            // OnlyShield never blocks the action, even when the current shield is below the cost.
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
            break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
            // The test uses <=, so the cost is refused when it equals current structure, e.g.
            // StructValue 10 and m_StructV 10.
            if (MyAvaOwner.StructValue <= m_StructV)
            {
                returnBool = false;
            }
            break;
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
            if (MyAvaOwner.StructValue + MyAvaOwner.ShieldValue <= m_TotalV)
            {
                returnBool = false;
            }
            break;
        }
        return returnBool;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        switch (CostHealthType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
            // The owner is passed as both the source and the target, with its own position and a
            // final false flag.
            MyAvaOwner.GetHittedJudgement(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, m_ShieldV, MyAvaOwner.transform.position, false);
            break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
            MyAvaOwner.GetHittedJudgement(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, m_StructV, MyAvaOwner.transform.position, false);
            break;
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
            MyAvaOwner.GetHittedJudgement(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.Normal, m_TotalV, MyAvaOwner.transform.position, false);
            break;
        }

        if (CostHPEffectPre)
        {
            SpawnEffectAttachtoAvaPos(CostHPEffectPre, MyAvaOwner, 1, TypeOfEffectRenderSort.CoverOwner);
        }
    }
}
