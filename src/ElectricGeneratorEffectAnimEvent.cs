/*
 * Adds thunder-spawning and final-explosion events, relayed to RelativeEleGen, to the effect
 * animation events.
 */
using UnityEngine;

public class ElectricGeneratorEffectAnimEvent : EffectAnimEvent
{
    [Tooltip("")]public ElectricGenerator RelativeEleGen;

    public void StartSpawnThunder()
    {
        RelativeEleGen.SpawnThunder();
    }

    public void FinalExplosion()
    {
        RelativeEleGen.FinalExplosion();
    }

}
