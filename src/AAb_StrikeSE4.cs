/*
 * Swaps the projectile prefab of the launch action by skill level. The prefab set at init is
 * cached so that level 1 can restore it, and levels 2 and 3 switch to their own prefabs.
 */
using UnityEngine;

/// <summary>
/// Strike 四分支 SE（近战打击端）- Ability程序
/// 技能四，按技能等级切换发射的投射物
/// </summary>
public class AAb_StrikeSE4 : BasicBEActiveAb
{
    [Header("StrikeSE4")]
    [Tooltip("")]
    public AbActBodyEqLaunchPro LaunchProAct;
    protected GameObject OriPro;
    [Tooltip("")]
    public GameObject Lv2Pro;
    [Tooltip("")]
    public GameObject Lv3MeleePro;


    protected override void InitOriginProp()
    {
        base.InitOriginProp();

        // This must run before any level change, or level 1 would restore null.
        OriPro = LaunchProAct.TheProPre;

    }

    protected override void UpdateAAbFuncByEachAAbStrength()
    {
    }

    protected override void ChangeAAbFuncByLv1()
    {
        LaunchProAct.TheProPre = OriPro;
    }

    protected override void ChangeAAbFuncByLv2()
    {
        LaunchProAct.TheProPre = Lv2Pro;
    }

    protected override void ChangeAAbFuncByLv3()
    {
        LaunchProAct.TheProPre = Lv3MeleePro;
    }







}
