/*
 * Recalculates the weapon-count layers only when exactly one weapon is counted, and any other
 * count leaves the previous buffs in place.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LTWPropByWeaponNum : LTWPropByCountLayers
{
    protected override void CalculateEffectVByStage(int targetCountNum)
    {
        if (targetCountNum != 1)
        {
            return;
        }
        
        base.CalculateEffectVByStage(targetCountNum);
    }
}
