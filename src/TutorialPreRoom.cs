/*
 * Tutorial prepare room: on entry the player walks to PlayerStopPos, then the robot talk may start
 * and the exit area opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPreRoom : BasicTutorialRoom
{
	[Header("教程预备房")]
    [Tooltip("离开区域")]
    public LevelEntranceTriggerArea ExitArea;
    [Tooltip("玩家进入点")]
    public Transform PlayerEnterTrans;
	public Transform PlayerStopPos;
	public float PlayerMoveTime = 1.5f;
	public override void InitRoomData()
    {
        base.InitRoomData();
        TutorialManager.TutorialMngIns.AssignMyPrepareRoom(this);

        // The exit stays closed until the entry walk finishes.
        ExitArea.ToggleInteractPermit(false, gameObject);
    }

    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        StartCoroutine(PlayerAutoWalkThenBeginTalk());
    }
    protected IEnumerator PlayerAutoWalkThenBeginTalk()
    {

		TutorialManager.TutorialMngIns.MyPlayer.AutoMove(PlayerStopPos.position,PlayerMoveTime,BasicAvatar.CharacterToward.Right);
		// Waits for the walk duration, so the talk starts after the arrival.
		yield return new WaitForSeconds(PlayerMoveTime);
        // The robot interaction starts only in the NotReady phase, while the exit opens in every
        // phase.
        if (TutorialManager.TutorialMngIns.TutorialPhase == TutorialManager.PhaseOfTutorial.NotReady)
        {
            TutorialRob.ActualInteractFunc();
        }
        ExitArea.ToggleInteractPermit(true, gameObject);
    }
}
