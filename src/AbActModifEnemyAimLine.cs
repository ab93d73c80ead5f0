/*
 * Switches the aim laser on the enemy's independent weapon to a chosen animation state, and puts
 * it back to its original state when the action is suspended or fails. The check only requires the
 * enemy and its weapon object; a missing aim laser effect just makes each step do nothing.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActModifEnemyAimLine : BasicAbAction
{

    [Header("修改瞄准线相关")]
    [Tooltip("要瞄准线播放动画的目标状态")]
    public Effect_AimLaser.StateOfAimLaer AimLaserTargetState;

    protected override bool CheckSpecificExtraCond()
    {

        bool res = false;

        if(MyEnemy && MyEnemy.IndieWeaponObj)
        {
            res = true;
        }

        return res;

    }

    protected override void ExecuteAction()
    {

        if(MyEnemy.IndieWeaponObj.MyAimLaserEffect != null)
        {
            MyEnemy.IndieWeaponObj.MyAimLaserEffect.PlayTargetStateAnim(AimLaserTargetState);
        }

    }

    public override void SuspendAction()
    {
        if(MyEnemy.IndieWeaponObj.MyAimLaserEffect != null)
        {
            MyEnemy.IndieWeaponObj.MyAimLaserEffect.RecoverOriAnimState();
        }
    }

    public override void FailureAction()
    {
        if(MyEnemy.IndieWeaponObj.MyAimLaserEffect != null)
        {
            MyEnemy.IndieWeaponObj.MyAimLaserEffect.RecoverOriAnimState();
        }
    }


}
