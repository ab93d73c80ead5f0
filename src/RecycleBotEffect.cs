/*
 * Pooled effect that adds its assigned equipment to the machine lab's recycled list and hides it.
 * When the effect disappears, it ends the scene's collection of that equipment.
 */
using UnityEngine;
using PathologicalGames;

public class RecycleBotEffect : EffectAnimObj
{
    [HideInInspector]
    public Equipment TargetE;


    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        TargetE = null;
    }

    public void AssignTargetEquipment(Equipment e)
    {
        TargetE = e;
    }

    public override void NoneParaFun01()
    {
        if(TargetE == null)
        {
            return;
        }

        MachineLabUI.Instance.AddRecycledEquipment(TargetE, true);
        TargetE.BeHidden(1);
    }

    public override void DisappearSelf()
    {
        base.DisappearSelf();
        // This check follows base.DisappearSelf, so the base cleanup runs even when no equipment
        // is assigned.
        if (TargetE == null)
        {
            return;
        }

        MainLevelScene.Instance.EndCollectingE(TargetE);
        TargetE = null;
    }
}
