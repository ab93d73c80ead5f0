/*
 * Describes an engine in two ways. EngineData is the full record with Quality and NeedUnlock.
 * EngineDataForUI keeps mass, carry weight, the speed range and all description strings, but drops
 * those two fields.
 */
using UnityEngine;


public struct EngineData
{
    public string Name;
    public int Mass;
    public int Quality;
    public int CarryWeight;
    public float MaxSpeed;
    /// <summary>
    /// No code here keeps MinSpeed at or below MaxSpeed.
    /// </summary>
    public float MinSpeed;
    public string Description;
    public string AbilityDescription;
    public string AbilityDescriptionUp1;
    public string AbilityDescriptionUp2;
    public string PerPointAbUpDesc;
    public bool NeedUnlock;
}

public struct EngineDataForUI
{
    public string Name;
    public int Mass;
    public int CarryWeight;
    public float MaxSpeed;
    public float MinSpeed;
    public string Description;
    public string AbilityDescription;
    public string AbilityDescriptionUp1;
    public string AbilityDescriptionUp2;
    public string PerPointAbUpDesc;
}
