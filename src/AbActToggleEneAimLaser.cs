/*
 * Turns the aim laser on the enemy's independent weapon on or off, and always turns it off when
 * the action is suspended or fails, even if this action had already turned it off. The check
 * requires the enemy, its weapon object and an aim laser prefab.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActToggleEneAimLaser : BasicAbAction
{

    [Header("开关enemy的瞄准线")]
    [Tooltip("")]
    public bool TargetToggle = true;

    protected override bool CheckSpecificExtraCond()
    {

        bool res = false;

        if(MyEnemy && MyEnemy.IndieWeaponObj && MyEnemy.IndieWeaponObj.AimLaserPrefab)
        {
            res = true;
        }

        return res;

    }

    protected override void ExecuteAction()
    {

        if (TargetToggle)
        {
            MyEnemy.IndieWeaponObj.StartAimLaser();
        }
        else
        {
            MyEnemy.IndieWeaponObj.CancleAimLaser();
        }

    }

    public override void SuspendAction()
    {
        MyEnemy.IndieWeaponObj.CancleAimLaser();
    }

    public override void FailureAction()
    {
        MyEnemy.IndieWeaponObj.CancleAimLaser();
    }

}
