/*
 * On closing, sets EquipGearPanle.SelectedWSort to 0, calls UnenableSelectionWhenChangeRecycleTab,
 * and gives MachineLabUI its action permission back.
 */
using UnityEngine;

public class WeaponSlotSelectionBox : BasicComplexBoxUI
{
    public override void ExitThisBox()
    {
        base.ExitThisBox();
        MachineLabUI.Instance.EquipGearPanle.SelectedWSort = 0;
        MachineLabUI.Instance.UnenableSelectionWhenChangeRecycleTab();
        MachineLabUI.Instance.ToggleActPermission(true, MachineLabUI.Instance.gameObject);
    }
}
