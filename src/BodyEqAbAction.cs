/*
 * Action for body-equipment abilities: after the base init it makes sure a body equipment is
 * linked, taking it from the passive ability when needed, and then caches it as an armor or an
 * engine by its equipment type.
 */
using UnityEngine;

public class BodyEqAbAction : BasicAbAction
{
    // 可以装备身体装备的角色
    protected BasicArmor MyArmor;
    protected BasicEngine MyEngine;






    public override void TotalInitAbAction(BasicAbility ab)
    {
        base.TotalInitAbAction(ab);

        // When no equipment came from the ability, it falls back to the passive ability's related
        // equipment. An exception is thrown if that passive has none, and an equipment type other
        // than armor or engine leaves both caches unset.
        if (!RelativeBodyEq)
        {
            if(RelativePAb.PAbRelativeEquipment)
            {
                RelativeBodyEq = RelativePAb.PAbRelativeEquipment as BodyEquipment;
            }
            else
            {
                throw new System.Exception("这个被动没有被关联 : " + RelativePAb.name);
            }
            
        }

        switch (RelativeBodyEq.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                MyArmor = RelativeBodyEq as BasicArmor;
                break;
            case Equipment.EquipmentType.Engine:
                MyEngine = RelativeBodyEq as BasicEngine;
                break;

        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        return base.CheckSpecificExtraCond();
    }
    

}
