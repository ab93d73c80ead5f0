/*
 * Animation events on a skill icon parent that tell a body equipment's extra and active abilities,
 * each only if present, that the skill animation has ended, and run or fail listed ability actions
 * by index. InitData must assign the equipment before OnEndSkillAnim fires.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在技能按钮图标父物体上的动画事件，汇集多个装备的主/副动作
/// </summary>
public class CommonEqSkillAnimEvent : MonoBehaviour
{
    [Tooltip("在动画事件中要被执行的act")]
    public List<BasicAbAction> ToExeAbActList=new List<BasicAbAction>();

    protected BodyEquipment m_RelativeBE; //关联的身体部件，在动画开始前从外部赋予
   
    public void InitData(BodyEquipment relBodyEquip)
    {
        m_RelativeBE = relBodyEquip;

    }
    
    //技能动画一个循环结束
    public void OnEndSkillAnim()
    {
        //告诉主副技能技能动画已结束
        if (m_RelativeBE.ExtraAbility)
        {
            m_RelativeBE.ExtraAbility.OnEndSkillReleaseAnim();
        }
        if (m_RelativeBE.MyActiveAbility)
        {
            m_RelativeBE.MyActiveAbility.OnEndSkillReleaseAnim();
        }
    }
    public void ExeAbActByIndex(int sortIndex)
    {
        // An index at or beyond Count returns silently, so index 2 with two actions does nothing.
        if (ToExeAbActList.Count < sortIndex + 1)
        {
            return;
        }
        ToExeAbActList[sortIndex].ReadyToExeAction();
    }
    public void FailAbActByIndex(int sortIndex)
    {
        if (ToExeAbActList.Count < (sortIndex + 1))
        {
            return;
        }
        ToExeAbActList[sortIndex].FailureAction();
    }

}
