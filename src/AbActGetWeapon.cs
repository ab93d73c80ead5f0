/*
 * Generates one weapon through LootManager and places it, hidden, among the recycled equipment in
 * the lab UI. This is skipped when the run was started by continuing and m_WorkWhenStartByContinue
 * is set.
 */
using UnityEngine;

public class AbActGetWeapon : BasicAbAction
{
    protected override void ExecuteAction()
    {
        // Returns before the base execution, so none of the action runs on a continued start.
        if (TotalMMManager.StartByContinue && m_WorkWhenStartByContinue)
        {
            // 不执行
            return;
        }
        base.ExecuteAction();
        // The weapon subtype limit is set before drop preparation and before the ID is chosen.
        LootManager.LootMngIns.LimWeaponSubType(m_LimWeaponType);
        LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.MERCHANT, true, false);
        int _guid = LootManager.LootMngIns.DecideEquipmentIDFromTheGenre(LootManager.LimitTypeOfGearDrop.Weapon);
        // The chosen ID is banned from later gear drops before the equipment is created from it.
        LootManager.LootMngIns.BanGearDropPermission(_guid);
        Equipment tmp = MainLevelScene.Instance.GenerateEquipmentByID(_guid);
        if (tmp)
        {
            MachineLabUI.Instance.AddRecycledEquipment(tmp, true);
            tmp.BeHidden(1);
        }
    }

    /// <summary>
    /// 功能未完成，临时处理
    /// </summary>
    [SerializeField, Tooltip("功能未完成，临时处理")]
    protected Weapon.BasicWeapon.TypeOfWeapon m_LimWeaponType = Weapon.BasicWeapon.TypeOfWeapon.Melee;

    [SerializeField, Tooltip("")]
    protected bool m_WorkWhenStartByContinue = true;
}
