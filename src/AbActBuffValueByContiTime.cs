/*
 * Sets the curve-driven buff value from how long the related passive ability has been working
 * continuously.
 */
using UnityEngine;

public class AbActBuffValueByContiTime : AbActAddOneBuffByCurveValue
{
    //=================================
    // 专属于 按持续动作的buffAction
    /// <summary>
    /// 满额作用时间
    /// </summary>
    [Header("按对应PAb的持续作用时间决定buff的曲线的值")]
    [Tooltip("满额作用时间")]
    public float MaxContinueTime=1f;
    //================================

    protected override bool CheckSpecificExtraCond()
    {
        bool _IfHasPAb = false;
        // Only the two toggle work styles and the break style are accepted; any other style fails
        // the check.
        switch (RelativePAb.WorkStyleType)
        {
            case BasicPassiveAbility.TypeOfWorkStyle.PositiveToggleWork:
            case BasicPassiveAbility.TypeOfWorkStyle.BreakWork:
            case BasicPassiveAbility.TypeOfWorkStyle.NegativeToggleWork:
                _IfHasPAb = true;
                break;


            default:
                _IfHasPAb = false;
                break;
        }


        // The non-short-circuit & also evaluates the base check when the work style has already
        // failed.
        return base.CheckSpecificExtraCond() & _IfHasPAb;
    }

    protected override void GetBuffCurveValue()
    {
        // Continuous time divided by MaxContinueTime is the curve input; with MaxContinueTime 2
        // and 1 second passed, the curve is read at 0.5 and scaled by MaxValueOfBuff.
        m_BuffValueThisTime =BuffValueCurve.Evaluate( RelativePAb.PassedContiWorkTime / MaxContinueTime) * MaxValueOfBuff;
    }

}
