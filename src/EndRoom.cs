/*
 * Drives the dungeon's final room. Spawning initialises its one linked NPC and ties it to this
 * room. Entering marks the room cleared at once and wakes the NPC, and leaving puts the NPC back
 * to sleep.
 */
using UnityEngine;
using System.Collections;

/*
 * 功能：终点房管理
 */
public class EndRoom : DungeonRoom
{
    [Header("运送节点相关")]
    [Tooltip("运送节点门动画")]
    public Animator DoorAnim;
    [Tooltip("运送节点动画")]
    public Animator RocketAnim;

    /// <summary>
    /// Step selector that LaunchProcess reads every frame. Values 1 to 3 pick a branch; any other
    /// value, including the default 0, matches no case.
    /// </summary>
    public int LaunchProcessIndex = 0;

    //只能有一个相关的NPC了
    public BasicNPC RelNPC;


    protected override void OnSpawned()
    {
        base.OnSpawned();
        RelNPC.InitTheNPC();
        RelNPC.AssignRelativeRoom(this);
    }

    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        ClearThisRoom();
        RelNPC.ActiveNPC();
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();
        RelNPC.InactiveNPC();
    }


    public void IntoLaunchProcess()
    {
    }

    protected IEnumerator LaunchProcess()
    {
        while (true)
        {
            switch (LaunchProcessIndex)
            {
                case 1:
                    break;

                case 2:
                    break;

                case 3:
                    break;
            }

            yield return null;
        }
    }

}
