/*
 * Switches the part between two fire modes when its switch animations finish. A positive switch
 * selects the "CN_Fire" animation and CNProPre, and a negative switch selects "MG_Fire" and
 * MGProPre. TheOriginalInit must run first, because both switches write into the launch action it
 * fetches.
 */
using UnityEngine;

/// <summary>
/// 装备上应用的 交叉火力系统
/// </summary>
public class CrossFireIndePart : IndeWeaponLikePart
{
    #region 组件
    [Header("    =＝=＝=Cross Fire =＝=＝=")]
    [Tooltip("")]
    public GameObject MGProPre;
    [Tooltip("")]
    public GameObject CNProPre;

    protected AbActBodyEqLaunchPro LaunchProAct;

    #endregion


    #region 重写

    public override void TheOriginalInit(BodyEquipment be)
    {
        base.TheOriginalInit(be);

        // The launch action comes from the first entry of the anim event's action list, so that
        // list must not be empty.
        LaunchProAct = EIndePartAnimEvent.ToExeAbActList[0].GetComponent<AbActBodyEqLaunchPro>();
    }

    public override void OnExitPositiveSwitchAnim()
    {
        base.OnExitPositiveSwitchAnim();

        //使用 机炮发射模式
        WorkAnimNameTriByWeaponAtk = "CN_Fire";
        LaunchProAct.TheProPre = CNProPre;
    }
    public override void OnExitNegativeSwitchAnim()
    {
        base.OnExitNegativeSwitchAnim();

        //使用 机枪发射模式
        WorkAnimNameTriByWeaponAtk = "MG_Fire";
        LaunchProAct.TheProPre = MGProPre;
    }

    #endregion
}
