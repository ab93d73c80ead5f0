/*
 * Describes a weapon in two ways. WeaponData is the full record. WeaponDataForUI drops Quality,
 * NeedUnlock, Automatic, ControlType and SuperHeatCoolTime. Dmg is text, stored beside an integer
 * MaxDmg, and ControlType takes a value from the Weapon.BasicWeapon enum.
 */
using UnityEngine;


public struct WeaponData
{
    public string Name;
    public int Mass;
    public int Quality;
    public string Dmg;
    public int MaxDmg;
    public float AtkSpd;
    public float CritChance;
    public float HeatIncr;
    public float HeatTime;
    public float RotateSpeed;
    public string Description;
    public string AbilityDescription;
    public bool NeedUnlock;
    /// <summary>
    /// Automatic is stored as an int, unlike the bool NeedUnlock.
    /// </summary>
    public int Automatic;
    public Weapon.BasicWeapon.FIRE_ACTION_TYPE ControlType;
    public float SuperHeatCoolTime;
}

public struct WeaponDataForUI
{
    public string Name;
    public int Mass;
    public string Dmg;
    public int MaxDmg;
    public float AtkSpd;
    public float CritChance;
    public float HeatIncr;
    public float HeatTime;
    public float RotateSpeed;
    public string Description;
    public string AbilityDescription;
}
