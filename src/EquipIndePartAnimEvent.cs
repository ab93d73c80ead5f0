/*
 * Animation events on an independent part prefab that forward work end and positive or negative
 * switch phases to an IndependentPartComp, running the base handler first for each switch.
 * InitAnimEvent runs the base setup and then reads the part component from RelativeBE, so it must
 * be called before any event fires.
 */
using UnityEngine;

/// <summary>
/// 挂在独立部件prefab上的动画事件类
/// </summary>
public class EquipIndePartAnimEvent : BodyEquipAnimEvent
{
    [HideInInspector]
    public IndependentPartComp MyIndePartComp;

    public override void InitAnimEvent(BodyEquipment be)
    {
        base.InitAnimEvent(be);
        MyIndePartComp = RelativeBE.IndiePartObj;
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 结束工作动画,如果有则执行该动画的退出代码
    /// </summary>
    public void EndIndiePartWorkAnim()
    {
        // Work end runs only when SNameOnWorkExecute is empty or matches the state currently
        // reported by AnimInfo. An event fired while another state is current is ignored.
        bool ToExeAniFunc = true;
        if (MyIndePartComp.SNameOnWorkExecute != "" &&
            !MyIndePartComp.AnimInfo.IsName(MyIndePartComp.SNameOnWorkExecute))
        {
            ToExeAniFunc = false;
        }
        if(!ToExeAniFunc)
        {
            return;
        }
        MyIndePartComp.EndWorkAnim();
    }
    /// <summary>
    /// 进入正扭距离切换动画
    /// </summary>
    public override void OnEnterPositiveSwitch()
    {
        // Base switch handling runs first, then the part's own handler.
        base.OnEnterPositiveSwitch();
        MyIndePartComp.OnEnterPositiveSwitchAnim();
    }
    /// <summary>
    /// 离开正扭距离切换动画
    /// </summary>
    public override void OnExitPositiveSwitch()
    {
        base.OnExitPositiveSwitch();
        MyIndePartComp.OnExitPositiveSwitchAnim();
    }

    public override void OnEnterNegativeSwitch()
    {
        base.OnEnterNegativeSwitch();
        MyIndePartComp.OnEnterNegativeSwitchAnim();
    }
    public override void OnExitNegativeSwitch()
    {
        base.OnExitNegativeSwitch();
        MyIndePartComp.OnExitNegativeSwitchAnim();
    }

}
