/*
 * Shows or hides the enemy's independent weapon, and undoes that change when the action fails, or
 * on suspension if IfNegativeToggleOnSuspend is set. The check requires an enemy whose body
 * structure is WithIndieWeapon and which has a weapon object.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActToggleEneIndieWeapon : BasicAbAction
{

    public enum FuncOfToggle : int
    {

        Show = 0,

        Hide = 1

    }

    [Tooltip("显示/隐藏")]
    public FuncOfToggle ToggleFunc;

    [Tooltip("显示时，直接进入动画状态的bool名")]
    public string AnimBoolNameAfterShow;

    [Tooltip("中断act时，是否反向开关武器")]
    public bool IfNegativeToggleOnSuspend = true;

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        // This action does not require a player owner.
        IfNeedPlayerOwner = false;
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool res = false;

        if(MyEnemy && MyEnemy.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon && MyEnemy.IndieWeaponObj)
        {
            res = true;
        }

        return res;
    }



    protected override void ExecuteAction()
    {
        switch(ToggleFunc)
        {

            case FuncOfToggle.Show:

                MyEnemy.IndieWeaponObj.ShowIndieWeapon();

                // After the weapon is shown, AnimBoolNameAfterShow is passed on so the weapon
                // enters that animation state at once.
                MyEnemy.IndieWeaponObj.PlayAssignedAnim(AnimBoolNameAfterShow);

                break;
            case FuncOfToggle.Hide:

                MyEnemy.IndieWeaponObj.HideIndieWeapon();

                break;

            default:break;

        }
 
    }
 
    public override void FailureAction()
    {
        // Failure always reverses the toggle: a shown weapon is hidden, and a hidden one is shown
        // again.
        switch(ToggleFunc)
        {

            case FuncOfToggle.Show:

                MyEnemy.IndieWeaponObj.HideIndieWeapon();

                break;
            case FuncOfToggle.Hide:

                MyEnemy.IndieWeaponObj.ShowIndieWeapon();

                break;

            default:break;

        }
    }

    public override void SuspendAction()
    {

        // Suspension reverses the toggle only when this flag is set; otherwise the weapon keeps
        // its new state.
        if(IfNegativeToggleOnSuspend)
        {
            switch(ToggleFunc)
            {

                case FuncOfToggle.Show:

                    MyEnemy.IndieWeaponObj.HideIndieWeapon();

                    break;
                case FuncOfToggle.Hide:

                    MyEnemy.IndieWeaponObj.ShowIndieWeapon();

                    break;

                default:break;

            }
        }

    }

}
