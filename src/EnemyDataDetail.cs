/*
 * Holds one enemy's tuning values: identity, dungeon level, strength, detection and attack ranges,
 * movement and turn speeds, shield and structure limits, and knockdown values. It has no logic.
 */
using UnityEngine;


public struct EnemyDataDetail
{
    public int ID; 
    public string Name; 
    public int DungeonLv; 
    public int Strength; 
    public float AlarmRange; 
    public float StartAtkRange;
    public float StopDistance; 
    public float MoveSpd; 
    public float TowardSpd;
    public float AimRotateSpd;
    public int MaxShieldV; 
    public int MaxStructV; 
    public float DmgVoidRate; //傷害轉化為虛數率
    public float HitDownMaxValue;
    public float HitDownTime;
    public float SearchRange;
    public float CautionRange;
}
