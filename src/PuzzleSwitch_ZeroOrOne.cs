/*
 * A switch that stores its current open flag, a list of linked switches and the state they should
 * take, while its interaction just runs the base handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleSwitch_ZeroOrOne : InteractiveObj
{
    [HideInInspector]public bool CurOpenStateFlag;

    [Header("谜题开关_开或关型")]
    [Tooltip("所连接的开关")]
    public List<PuzzleSwitch_ZeroOrOne> LinkedSwitchList;
    [Tooltip("交互后其关联开关的目标状态")]
    public bool TargetStateForLinkedSwitch;

    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
    }
}
