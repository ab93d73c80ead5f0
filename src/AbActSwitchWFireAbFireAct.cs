/*
 * While active, makes the fire ability of the player's current weapon use this action as its fire
 * act, and restores the previous act on failure. ExecuteAction dereferences the EffectedFireAb
 * that CheckSpecificExtraCond cached, so it depends on that check having passed.
 */
using UnityEngine;
//切换武器 开火技能中使用的firact
public class AbActSwitchWFireAbFireAct : BasicAbAction
{
    [Header("切换武器开火技能中所使用的开火行为")]
    [Tooltip("切换的目标开火act在FireAb中的序号")]
    public int TargetFireActSortIndex;

    protected BasicWeaponFireAb EffectedFireAb;

    protected override bool CheckSpecificExtraCond()
    {
        bool useable = false;
        EffectedFireAb = null;
        //检查是否有绑定fireab
        if(MyPlayer && MyPlayer.CurrentWeapon && MyPlayer.CurrentWeapon.MyFireAb)
        {
            EffectedFireAb = MyPlayer.CurrentWeapon.MyFireAb;
            useable = true;
        }
        return useable;
    }

    protected override void ExecuteAction()
    {
        EffectedFireAb.SwitchCurFireActByOutsideAct(this);
    }

    public override void FailureAction()
    {
        if(EffectedFireAb)
        {
            EffectedFireAb.RecoverFireActByOutsideAct(this);
        }
    }
}
