/*
 * Computes a damage value and hands it to a spawned DmgEnemyEffect aimed at a target.
 * CheckSpecificExtraCond picks the target and stores it in TheTaretAva: either the avatar the
 * owner just attacked, for hit, damage and AmDealDmg triggers, or the owner itself. It also
 * rejects calculation modes whose inputs are missing. ExecuteAction chooses a rate, using the boss
 * rate for boss enemies when SpecialToBossType is set. It then computes FinalDmgV from the
 * selected formula and clamps it to the range from 1 to DmgUpperLim. Finally it spawns the effect
 * and passes it the target's Enemy component along with this action.
 */
using UnityEngine;

public class AbActSpawnEffectToDmg : BasicAbAction
{
    public enum TypeOfCalculation
    {
        FixValue,
        RateOfTargetTotalHP,
        RateOfTargetShieldV,
        RateOfTargetStructV,
        RateOfOwnerTotalHP,
        RateOfOwnerShieldV,
        RateOfOwnerStructV,
        ByTargetDotLayers,
        ByPlayerCurHeatV_Positive,
        ByPlayerCurHeatV_Negative,
        ByPlayerCurElecV_Positive,
        ByPlayerCurElecV_Negative
    }

    public enum TypeOfCauseEffectDmg
    {
        ToTargetAva,
        ToOwner
    }

    [Tooltip("")] public GameObject DealDmgEffectPre;

    protected DmgEnemyEffect spawnedEffect;

    public TypeOfCauseEffectDmg CauseEffectDmgType;

    protected BasicAvatar TheTaretAva;

    [Tooltip("特效是否跟随目标")] public bool IfEffectFollowTargetAva;

    [Tooltip("损伤类型")] public BasicAvatar.TypeOfDmgOrHeal DmgType;

    public TypeOfCalculation CalculationType;

    [Tooltip("相关的固定伤害值")] public int FixedDmgV;

    [Tooltip("相关的比率值")] public float RateAboutDmg;

    /// <summary>
    /// In the Negative modes this amount is subtracted per unit of heat or electricity. For
    /// example, FixedDmgV 100, an adjustment of 2 and 30 electricity give 100 - 60 = 40.
    /// </summary>
    [Tooltip("用于修正的固定值(一些Negative计算方式用)")]
    public int FixedDmgVForAdjust;

    /// <summary>
    /// Holds the result of the latest execute and keeps it after the call.
    /// </summary>
    [HideInInspector] public int FinalDmgV;

    [Tooltip("是否对boss类型敌人采用特殊参数")] public bool SpecialToBossType;

    [Tooltip("针对Boss 生命百分比类型 值")] public float HPRateToBoss;

    [Tooltip("伤害上限")] public int DmgUpperLim = 500;

    /// <summary>
    /// The rate the rate-based formulas actually use, reset from RateAboutDmg on every execute.
    /// </summary>
    protected float FinalHpRateV;

    protected override bool CheckSpecificExtraCond()
    {
        var isMeet = false;

        switch (CauseEffectDmgType)
        {
            case TypeOfCauseEffectDmg.ToTargetAva:
                if (RelativePAb)
                {
                    var triggerType = RelativePAb.TriggerActionType;
                    if (triggerType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva ||
                        triggerType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva ||
                        triggerType == BasicPassiveAbility.TypeOfTriggerAction.OnAmDealDmg)
                    {
                        // The target stays unset unless the trigger supplied an attacked avatar.
                        if (AvaOwnerAtked)
                        {
                            isMeet = true;
                            TheTaretAva = AvaOwnerAtked;
                        }
                    }
                }

                break;
            case TypeOfCauseEffectDmg.ToOwner:
                isMeet = true;
                TheTaretAva = MyAvaOwner;
                break;
        }

        if (isMeet)
        {
            switch (CalculationType)
            {
                case TypeOfCalculation.ByTargetDotLayers:
                    // Dot layers are read only from Enemy targets that currently have a
                    // FlameDotBuff.
                    if (TheTaretAva.ClassType != BasicAvatar.TypeOfClass.Enemy)
                    {
                        isMeet = false;
                    }
                    else if ((TheTaretAva as Enemy).FlameDotBuff == null)
                    {
                        isMeet = false;
                    }

                    break;
                case TypeOfCalculation.ByPlayerCurHeatV_Positive:
                case TypeOfCalculation.ByPlayerCurHeatV_Negative:
                    // The heat modes read the current weapon's heat, so they need both a player
                    // and a current weapon.
                    if (MyPlayer == null)
                    {
                        isMeet = false;
                    }
                    else if (MyPlayer.CurrentWeapon == null)
                    {
                        isMeet = false;
                    }

                    break;
                case TypeOfCalculation.ByPlayerCurElecV_Positive:
                case TypeOfCalculation.ByPlayerCurElecV_Negative:
                    // The electricity modes only need a player.
                    if (MyPlayer == null)
                    {
                        isMeet = false;
                    }

                    break;
            }
        }

        return isMeet;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        FinalHpRateV = RateAboutDmg;

        // Non-enemy targets and General enemies use RateAboutDmg, and only boss-class enemies can
        // switch to HPRateToBoss.
        if (TheTaretAva.ClassType == BasicAvatar.TypeOfClass.Enemy)
        {
            switch ((TheTaretAva as Enemy).EnemyTotalClass)
            {
                case Enemy.TotalClassOfEnemy.General:
                    FinalHpRateV = RateAboutDmg;
                    break;
                case Enemy.TotalClassOfEnemy.Boss:
                    FinalHpRateV = SpecialToBossType ? HPRateToBoss : RateAboutDmg;
                    break;
            }
        }

        switch (CalculationType)
        {
            case TypeOfCalculation.FixValue:
                FinalDmgV = FixedDmgV;
                break;
            case TypeOfCalculation.RateOfTargetTotalHP:
                // Total HP is the shield maximum plus the structure maximum. For example, 300 +
                // 700 at rate 0.1 gives 100.
                FinalDmgV = Mathf.RoundToInt((TheTaretAva.MaxShieldValue + TheTaretAva.MaxStructValue) *
                                             FinalHpRateV);
                break;
            case TypeOfCalculation.RateOfTargetShieldV:
                FinalDmgV = Mathf.RoundToInt(TheTaretAva.MaxShieldValue * FinalHpRateV);
                break;
            case TypeOfCalculation.RateOfTargetStructV:
                FinalDmgV = Mathf.RoundToInt(TheTaretAva.MaxStructValue * FinalHpRateV);
                break;
            case TypeOfCalculation.RateOfOwnerTotalHP:
                FinalDmgV = Mathf.RoundToInt((MyAvaOwner.MaxShieldValue + MyAvaOwner.MaxStructValue) *
                                             FinalHpRateV);
                break;
            case TypeOfCalculation.RateOfOwnerShieldV:
                FinalDmgV = Mathf.RoundToInt(MyAvaOwner.MaxShieldValue * FinalHpRateV);
                break;
            case TypeOfCalculation.RateOfOwnerStructV:
                FinalDmgV = Mathf.RoundToInt(MyAvaOwner.MaxStructValue * FinalHpRateV);
                break;
            case TypeOfCalculation.ByTargetDotLayers:
                // Damage is layers times FixedDmgV, so 3 layers at 20 give 60.
                FinalDmgV = Mathf.RoundToInt((TheTaretAva as Enemy).FlameDotLayers * FixedDmgV);
                break;
            case TypeOfCalculation.ByPlayerCurHeatV_Positive:
                FinalDmgV = Mathf.RoundToInt(MyPlayer.CurrentWeapon.CurHeatValue * FixedDmgV);
                break;
            case TypeOfCalculation.ByPlayerCurHeatV_Negative:
                // Higher heat lowers the damage, and results below 1 are raised by the clamp
                // below.
                FinalDmgV = FixedDmgV - Mathf.RoundToInt(MyPlayer.CurrentWeapon.CurHeatValue * FixedDmgVForAdjust);
                break;
            case TypeOfCalculation.ByPlayerCurElecV_Positive:
                FinalDmgV = Mathf.RoundToInt(MyPlayer.ElectricityValue * FixedDmgV);
                break;
            case TypeOfCalculation.ByPlayerCurElecV_Negative:
                FinalDmgV = FixedDmgV - Mathf.RoundToInt(MyPlayer.ElectricityValue * FixedDmgVForAdjust);
                break;
        }

        // The clamp applies to every mode, including FixValue. With the default limit of 500, a
        // computed 800 becomes 500, and 0 or a negative value becomes 1.
        if (FinalDmgV < 1)
        {
            FinalDmgV = 1;
        }

        if (FinalDmgV > DmgUpperLim)
        {
            FinalDmgV = DmgUpperLim;
        }

        SpawnEffectAttachtoAvaPos(DealDmgEffectPre, TheTaretAva, 1, TypeOfEffectRenderSort.CoverOwner);
        // m_SpawnedEffectObj is the object created by the spawn call just above.
        spawnedEffect = m_SpawnedEffectObj.GetComponent<DmgEnemyEffect>();
        spawnedEffect.ReadyForDmg(TheTaretAva.GetComponent<Enemy>(), this);
        // When the effect should follow the target, the target avatar is asked to attach the
        // effect to itself.
        if (IfEffectFollowTargetAva)
        {
            TheTaretAva.GetEffectObjAttachToSelf(spawnedEffect);
        }
    }
}
