/*
 * Tutorial armory room that registers itself with TutorialManager and, on player entry, runs the
 * lab step that matches the current tutorial phase.
 */
using UnityEngine;

public class TutorialLabRoom : BasicTutorialRoom
{

    [Header("教程换装房")]
    [Tooltip("玩家进入点")]
    public Transform PlayerEnterTrans;
	[Tooltip("")]
	public MachineLabMachine Mlm;
	public override void InitRoomData()
    {
        base.InitRoomData();
        // Registers as the manager's lab room and adds Mlm to the render-sort list.
        TutorialManager.TutorialMngIns.AssignMyLabRoom(this);
		UpdateNeedRenderSortObjList(Mlm, true);
    }


    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
			case TutorialManager.PhaseOfTutorial.MLab_W:
				// The armory tip and the opening talk run only until the first lab entry is
				// recorded.
				if (!TutorialManager.TutorialMngIns.HasEnterLabFirstTime)
				{
					MachineLabUI.Instance.ToggleArmoryTip(true);
					TutorialManager.TutorialMngIns.PhaseStartTalk_MLab();
				}
				break;
			case TutorialManager.PhaseOfTutorial.MLab_AC:
				// Set at once so that re-entering during MLab_AC does not replay the arrival
				// dialog or close the doors again.
				if (!TutorialManager.TutorialMngIns.HasTransportToLab)
				{
					TutorialManager.TutorialMngIns.HasTransportToLab = true;
					TutorialManager.TutorialMngIns.CheckArmory = true;
					TutorialManager.TutorialMngIns.AfterTransport();
					DialogManager.StartNPCDialog(TutorialRob.OnPlayerEnterRoomMLab_AC, TutorialRob, TutorialRob.DialogIcon);
					CloseRoomAllDoors();
				}
				break;
			default:
                break;
        }
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.Combat01:
            case TutorialManager.PhaseOfTutorial.Combat02:
                // Leaving during the first combat phases moves the tutorial robot to the range
                // room's first stand point.
                TutorialRob.transform.position = TutorialManager.TutorialMngIns.MyRangeRoom.TutoNPCStandPosList[0].position;
                break;
            default:
                break;
        }
    }
}
