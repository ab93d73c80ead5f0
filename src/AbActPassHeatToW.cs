/*
 * Hands heat to the player's other weapon: Weapon02 when the current weapon is Weapon01, and
 * Weapon01 otherwise. The check requires that weapon to exist and accept outside heat, combined
 * with the base check. Execution either pushes it to overheat, adds AssignedHeatValue, or adds the
 * current weapon's heat. This happens at once, or through EventOnWeaponOpen when
 * WaitTargetWeaponOpen is set.
 */
using UnityEngine;

public class AbActPassHeatToW : BasicAbAction
{
    [Header("传递热量给另一把武器")]
    [Tooltip("是否使另一把武器直接过热")]
    public bool IfMakeWOH = true;
    [Tooltip("指定传递的热量值")]
    public float AssignedHeatValue = 1;
    [Tooltip("传递指定热量值")]
    public bool PassFixedValue;
    [Tooltip("传递当前武器热量值")]
    public bool PassCurHeat;
    [Tooltip("等后备武器完全打开后传递热量")]
    public bool WaitTargetWeaponOpen = true;

    protected Weapon.BasicWeapon targetWeapon;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        if (IfMakeWOH)
        {
            // Only the overheat mode reports OnPlayerEnterOverHeat as the trigger it directly
            // causes.
            TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnPlayerEnterOverHeat;
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool returnBool = false;

        targetWeapon = MyPlayer.CurrentWeapon == MyPlayer.Weapon01 ? MyPlayer.Weapon02 : MyPlayer.Weapon01;
        if (targetWeapon != null && targetWeapon.CanGetExtraHeatByOutside)
        {
            returnBool = true;
        }

        return base.CheckSpecificExtraCond() && returnBool;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (IfMakeWOH)
        {
            if (WaitTargetWeaponOpen)
            {
                // The lambda reads the targetWeapon field when the event fires, not when it is
                // subscribed.
                targetWeapon.EventOnWeaponOpen += () => targetWeapon.GetExtraHeatToOH(true);
            }
            else
            {
                targetWeapon.GetExtraHeatToOH(true);
            }
        }
        else
        {
            // PassFixedValue takes precedence when both flags are set. With neither flag set and
            // IfMakeWOH off, nothing is passed.
            if (PassFixedValue)
            {
                if (WaitTargetWeaponOpen)
                {
                    targetWeapon.EventOnWeaponOpen += () => targetWeapon.GetExtraHeat(AssignedHeatValue, false, true);
                }
                else
                {
                    targetWeapon.GetExtraHeat(AssignedHeatValue, false, true);
                }
            }
            else if (PassCurHeat)
            {
                if (WaitTargetWeaponOpen)
                {
                    // Current heat is stored into AssignedHeatValue at execution time, which
                    // replaces the configured value for later runs.
                    AssignedHeatValue = MyPlayer.CurrentWeapon.CurHeatValue;
                    targetWeapon.EventOnWeaponOpen += () => targetWeapon.GetExtraHeat(AssignedHeatValue, true, true);
                }
                else
                {
                    AssignedHeatValue = MyPlayer.CurrentWeapon.CurHeatValue;
                    targetWeapon.GetExtraHeat(AssignedHeatValue, true, true);
                }
            }
        }
    }
}
