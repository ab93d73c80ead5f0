/*
 * Base animation event component for gizmos that forwards destroy, life-end, special-action and
 * indexed general-action events to the linked gizmo objects. The first three do nothing when their
 * target is unassigned, and subclasses can override life-end and special-action.
 */
using UnityEngine;
/// <summary>
/// Gizmos类的动画事件基类
/// </summary>
public class GizmosAnimEvent : MonoBehaviour
{
    [HideInInspector]
    public BasicGizmos MyGizmos;
    [HideInInspector]
    public BreakAbleGizmos MyBreakableGiz;
    //对应动画进入破坏状态
    public void EnterDestroyedState()
    {
        if(MyBreakableGiz==null)
        {
            return;
        }
        MyBreakableGiz.EnterDestroyedState();
    }

    //进入生命结束期
    public virtual void EnterLifeEnd()
    {
        if(MyGizmos==null)
        {
            return;
        }
        MyGizmos.EndLife();
    }
    //执行特殊动作
    public virtual void SpecialAction()
    {
        if (MyGizmos == null)
        {
            return;
        }
        MyGizmos.SpecialAnimAction();
    }
    /// <summary>
    /// 尝试执行通用act
    /// </summary>
    /// <param name="sortIndex"></param>
    public void ExeGeneralActByIndex(int sortIndex)
    {
        // This one requires MyGizmos to be set. An index at or beyond the action count is ignored.
        if(MyGizmos.GeneralActionList.Count<(sortIndex+1))
        {
            return;
        }
        MyGizmos.GeneralActionList[sortIndex].ReadyToExeAction();
    }
}
