/*
 * Forwards leave-start and leave-complete animation events to the linked AWCTesterNPC. Subclasses
 * add events for specific NPCs.
 */
using UnityEngine;

/// <summary>
/// GenEvent房间中降临NPC通用动画事件
/// </summary>
public class GenEventRoomNPCAnimEvent : MonoBehaviour
{

    //关联的AWC测试NPC
    [Tooltip("")]
    public AWCTesterNPC RelNPC;

    //完成离场后执行
    public void OnLeaveComplete()
    {
        RelNPC.OnLeaveComplete();
    }
    public void StartLeave()
    {
        RelNPC.StartLeave();
    }

}
