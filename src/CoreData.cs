/*
 * Holds a core's record with Quality and NeedUnlock in CoreData. CoreDataForUI keeps the same
 * name, mass, the two electric values and the text fields, but not those two.
 */
using UnityEngine;


public struct CoreData
{
    public string Name;
    public int Mass;
    public int Quality;
    public float ElecLimDelta;
    public float ElecRecover;
    public string Description;
    public string AbilityDescription;
    public bool NeedUnlock;
}

public struct CoreDataForUI
{
    public string Name;
    public int Mass;
    public float ElecLimDelta;
    public float ElecRecover;
    public string Description;
    public string AbilityDescription;
}
