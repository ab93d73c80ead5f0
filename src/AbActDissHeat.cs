/*
 * Removes heat from the player's current weapon and reports OnPlayerDissHeat as the trigger it
 * directly causes. It proceeds only when a current weapon exists with heat above zero in the
 * Normal state. The amount comes from the chosen value type and is passed to DissHeatOnce together
 * with WillTriggerRelPAb.
 */
using UnityEngine;

public class AbActDissHeat : BasicAbAction
{
    [Header("散热行为")]
    //作用多少的热量
    [Tooltip("作用数据类型")]
    public TypeOfDissHeatValue DissHeatVType;
    public enum TypeOfDissHeatValue
    {
        ClearAllHeat,
        ByRate,
        ByFixedV,
    }

    [Tooltip("该热量变化行为是否触发热量变化被动")]
    public bool WillTriggerRelPAb = true;
    [Tooltip("作用数值")]
    public float ValueOfDissHeat;
    protected float FinalValue;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();

        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnPlayerDissHeat;
    }

    protected override bool CheckSpecificExtraCond()
    {
        if (MyPlayer.CurrentWeapon)
        {
            if (MyPlayer.CurrentWeapon.CurHeatValue > 0 && MyPlayer.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.Normal)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        switch (DissHeatVType)
        {
            case TypeOfDissHeatValue.ByRate:
                // ByRate is a fraction of the current heat, e.g. CurHeatValue 40 and
                // ValueOfDissHeat 0.5 remove 20. ClearAllHeat removes the whole current value.
                FinalValue = MyPlayer.CurrentWeapon.CurHeatValue * ValueOfDissHeat;
                break;
            case TypeOfDissHeatValue.ClearAllHeat:
                FinalValue = MyPlayer.CurrentWeapon.CurHeatValue;
                break;
            case TypeOfDissHeatValue.ByFixedV:
                FinalValue = ValueOfDissHeat;
                break;
        }

        MyPlayer.CurrentWeapon.DissHeatOnce(FinalValue, WillTriggerRelPAb, false);
    }
}
