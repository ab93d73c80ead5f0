/*
 * Recovers or spends the player's electricity. DeltaElecType picks the amount: a fixed value, a
 * rate of the current maximum, the skill's electricity cost, or the weapon-exchange heat rate
 * clamped to a range and used as a rate. CheckSpecificExtraCond refuses when recovery is pointless
 * or spending is unaffordable. It also ties the skill-cost and heat modes to the passive triggers
 * that supply those values. ExecuteAction computes deltaElecValue, spawns the optional effect on
 * the player, and then applies the change.
 */
using UnityEngine;

public class AbActChangeElecV : BasicAbAction
{
    public enum TypeOfChange
    {
        Recover,
        Cost
    }

    public enum TypeOfDeltaV
    {
        ByRate,
        ByFixedValue,
        BySkillElecCostValue,
        ByHeatOfExchangeWeapon
    }

    #region Public members

    [Header("增或减电力值 行为")] [Tooltip("恢复还是消耗 电力")]
    public TypeOfChange ChangeType;

    [Tooltip("数值变更方式")] public TypeOfDeltaV DeltaElecType;

    [Tooltip("变更电力的特效Prefab")] public GameObject ChangeElecEffectPre;

    [Tooltip("回复/消耗电量的值（比率或直接值）")]
    public float DeltaElecV;

    [Tooltip("消耗时 是否要求拥有足够电力")] public bool IfNeedEnoughElec;

    protected float deltaElecValue;

    #endregion

    #region Protected members

    /// <summary>
    /// These bounds clamp HeatRateWhenExchange in ByHeatOfExchangeWeapon mode. For example, 0.8
    /// becomes 0.5 and 0.01 becomes 0.05 of CurElecMaxLim.
    /// </summary>
    protected float ElecRecRateLowerLimByOutside = 0.05f;

    protected float ElecRecRateUpperLimByOutside = 0.5f;

    #endregion

    #region Public func

    protected override bool CheckSpecificExtraCond()
    {
        var isMeet = true;

        if (MyPlayer)
        {
            switch (ChangeType)
            {
                case TypeOfChange.Recover:
                    // Recovery is refused once electricity is at or above the current maximum.
                    if (MyPlayer.ElectricityValue >= MyPlayer.CurElecMaxLim)
                    {
                        isMeet = false;
                    }

                    break;
                default:
                    if (IfNeedEnoughElec)
                    {
                        // ByRate and ByHeatOfExchangeWeapon both use the last branch,
                        // CurElecMaxLim * DeltaElecV. For example, a maximum of 100 and DeltaElecV
                        // 0.2 require 20.
                        var needElec = DeltaElecType == TypeOfDeltaV.ByFixedValue ? DeltaElecV
                            : DeltaElecType == TypeOfDeltaV.BySkillElecCostValue ? SkillElecCost
                            : MyPlayer.CurElecMaxLim * DeltaElecV;
                        if (MyPlayer.ElectricityValue < needElec)
                        {
                            isMeet = false;
                        }
                    }
                    else
                    {
                        // Without the affordability requirement, spending only needs some
                        // electricity left, so any positive value passes.
                        if (MyPlayer.ElectricityValue <= 0)
                        {
                            isMeet = false;
                        }
                    }

                    break;
            }

            if ((bool)RelativePAb)
            {
                // SkillElecCost only has meaning for the skill-release trigger, and the exchange
                // heat only for the store or open weapon triggers, so other triggers fail the
                // check.
                if (DeltaElecType == TypeOfDeltaV.BySkillElecCostValue &&
                    RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnPlayerReleaseActSkill)
                {
                    isMeet = false;
                }

                if (DeltaElecType == TypeOfDeltaV.ByHeatOfExchangeWeapon &&
                    RelativePAb.TriggerActionType !=
                    BasicPassiveAbility.TypeOfTriggerAction.OnPlayerStoreWeapon &&
                    RelativePAb.TriggerActionType !=
                    BasicPassiveAbility.TypeOfTriggerAction.OnPlayerOpenWeapon)
                {
                    isMeet = false;
                }
            }
        }
        else
        {
            isMeet = false;
        }

        return isMeet;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // get the Value based on the Value Type of dealing Electricity
        switch (DeltaElecType)
        {
            case TypeOfDeltaV.ByFixedValue:
                deltaElecValue = DeltaElecV;
                break;

            case TypeOfDeltaV.ByRate:
                deltaElecValue = MyPlayer.CurElecMaxLim * DeltaElecV;
                break;

            case TypeOfDeltaV.BySkillElecCostValue:
                deltaElecValue = SkillElecCost;
                break;

            case TypeOfDeltaV.ByHeatOfExchangeWeapon:
                // DeltaElecV is overwritten with the clamped heat rate, and the field keeps that
                // value after the call.
                DeltaElecV = HeatRateWhenExchange;
                if (DeltaElecV > ElecRecRateUpperLimByOutside)
                {
                    DeltaElecV = ElecRecRateUpperLimByOutside;
                }
                else if (DeltaElecV < ElecRecRateLowerLimByOutside)
                {
                    DeltaElecV = ElecRecRateLowerLimByOutside;
                }

                // For example, a heat rate of 0.3 lies within the bounds, and with a maximum of
                // 200 it gives 60.
                deltaElecValue = MyPlayer.CurElecMaxLim * DeltaElecV;
                break;
        }

        // spawn effect
        if ((bool)ChangeElecEffectPre)
        {
            // The effect is spawned before the value is applied, and only when a prefab is set.
            SpawnEffectAttachtoAvaPos(ChangeElecEffectPre, MyPlayer, 1,
                TypeOfEffectRenderSort.CoverOwner);
        }

        // deal electricity
        switch (ChangeType)
        {
            case TypeOfChange.Recover:
                MyPlayer.RecoverElecOnce(deltaElecValue);
                break;
            case TypeOfChange.Cost:
                MyPlayer.CostElectricity(deltaElecValue);
                break;
        }
    }

    #endregion
}
