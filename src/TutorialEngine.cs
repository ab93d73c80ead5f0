/*
 * Engine whose equip handler only calls the BasicEngine version.
 */
using UnityEngine;

public class TutorialEngine : BasicEngine
{

    public override void OnBeEquiped(TypeOfEquipInstall actType)
    {
        base.OnBeEquiped(actType);
    }

}
