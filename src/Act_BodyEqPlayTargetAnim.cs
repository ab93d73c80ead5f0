/*
 * Plays chosen animation states on a body equipment and its independent part when the action
 * executes, starting each at its given progress value.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class Act_BodyEqPlayTargetAnim : BodyEqAbAction
{


    [Header("Body装备播放目标状态的动画")]
    [Tooltip("本体动画的目标状态名")]
    public string BodyAnimStateName;

    [Tooltip("本地动画状态的进程值")]
    public float BodyAnimStateProcess = 0;


    [Tooltip("独立部件动画的目标状态名")]
    public string IndiePAnimStateName;

    [Tooltip("独立部件动画状态的进程值")]
    public float IndiePAnimStateProcess = 0;


    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
    }

    protected override void ExecuteAction()
    {

        // An empty state name skips that part, so either animation can be driven on its own.
        if(BodyAnimStateName != "")
        {
            RelativeBodyEq.PlayBodyTargetStateAnim(BodyAnimStateName, BodyAnimStateProcess);
        }

        if(IndiePAnimStateName != "")
        {
            RelativeBodyEq.IndiePartObj.PlayTargetStateAnim(IndiePAnimStateName, IndiePAnimStateProcess);
        }

    }
}
