/*
 * Adds Z through the linked TutorialNPC on an animation event, and does nothing when it is
 * unlinked.
 */
using UnityEngine;

public class TutorialRobNPCAnimEvent : MonoBehaviour
{
    public TutorialNPC RelNPC; //关联教程NPC类
    /// <summary>
    /// 当进入获得者Z意的act阶段，为玩家增加Z灵魂
    /// </summary>
    public void AddZCount()
    {
        if(RelNPC==null)
        {
            return;
        }
        RelNPC.AddupZ();
    }
}
