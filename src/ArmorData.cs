/*
 * Holds an armor piece's stats and text in ArmorData. ArmorDataForUI keeps the same fields except
 * Quality and NeedUnlock, so it carries only what a display needs. Neither struct has logic or
 * checks, so nothing keeps CurrentStructValue within MaxStructValue.
 */
using UnityEngine;


public struct ArmorData
{
    public string Name;
    public int Mass;
    public int Quality;
    public float VoidDamageRate;
    public int MaxSieldValue;
    public int MaxStructValue;
    public int CurrentStructValue;
    public string Description;
    public string AbilityDescription;
    public string AbilityDescriptionUp1;
    public string AbilityDescriptionUp2;
    public string PerPointAbUpDesc;
    public bool NeedUnlock;
    
}

public struct ArmorDataForUI
{
    public string Name;
    public int Mass;
    public float VoidDamageRate;
    public int MaxSieldValue;
    public int MaxStructValue;
    public int CurrentStructValue;
    public string Description;
    public string AbilityDescription;
    public string AbilityDescriptionUp1;
    public string AbilityDescriptionUp2;
    public string PerPointAbUpDesc;
}
