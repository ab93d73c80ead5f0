/*
 * Adds blacksmith events to the inherited leave events: smoke, final smoke and loot spawns, and
 * the start and completion of normal and final work, all forwarded to the linked RandomBlackSmith.
 */
using UnityEngine;

public class RandomBlackSmithAnimEvent : GenEventRoomNPCAnimEvent
{

    /// <summary>
    /// This is separate from the inherited RelNPC, so both must be set for every event to work.
    /// </summary>
    [Tooltip("")]
    public RandomBlackSmith RelBlackSmith; //关联随机铁匠铺NPC类

    public void SpawnSmoke()
    {
        RelBlackSmith.SpawnSmoke();
    }

    public void SpawnFinalSmoke()
    {
        RelBlackSmith.SpawnFinalSmoke();
    }

    public void SpawnLoot()
    {
        RelBlackSmith.SpawnLoot();
    }
    //当日常act开始时
    public void StartNormalWork()
    {
        RelBlackSmith.StartNormalWork();
    }
    //当日常act结束时
    public void NormalWorkComplete()
    {
        RelBlackSmith.NormalWorkComplete();
    }
    //当特殊act开始时
    public void StartFinalWork()
    {
        RelBlackSmith.StartFinalWork();
    }
    //当特殊act结束时
    public void FinalWorkComplete()
    {
        RelBlackSmith.FinalWorkComplete();
    }

}
