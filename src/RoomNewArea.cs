/*
 * One exit area of a dungeon room, tied to the room's door on the same side and to the room it
 * leads into. InitNewArea picks that door from NewAreaDir and points the door back at the room.
 * Start hands this area to its exit trigger. The trigger starts TransportIntoLinkedRoom, which
 * locks the player, fades the screen, moves the player to LinkedPos and then gives control back.
 * LinkedRoom and LinkedPos must be assigned before the player reaches the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomNewArea : ChangableRoomArea
{
    
    [Tooltip("该新区域对应的方向")]
    public DirOfNewArea NewAreaDir;
    [HideInInspector]
    public DungeonRoom RelativeRoom;
    [HideInInspector]
    public Door RelativeDoor;
    [Tooltip("触发离开该房间的区域")]
    public RoomExitTriggerArea ExitTriggerArea;
    [HideInInspector]
    public DungeonRoom LinkedRoom;
    [HideInInspector]
    public Transform LinkedPos;
    [Tooltip("进入该房间的点位")]
    public Transform PosForEnterRoom;

    public enum DirOfNewArea {
        Up,
        Down,
        Left,
        Right
    }

    protected override void OnSpawned() {
        base.OnSpawned();
    }

    public override void AssignRenderSortObj() {
        base.AssignRenderSortObj();
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        if(ExitTriggerArea) {
            ExitTriggerArea.InitExitTriggerArea(this);
        }
    }

    #region 更改区域
    public void InitNewArea(DungeonRoom room) {
        RelativeRoom = room;
        switch (NewAreaDir) {
            case DirOfNewArea.Up:
                RelativeDoor = RelativeRoom.UpDoor;
                break;
            case DirOfNewArea.Down:
                RelativeDoor = RelativeRoom.DownDoor;
                break;
            case DirOfNewArea.Left:
                RelativeDoor = RelativeRoom.LeftDoor;
                break;
            case DirOfNewArea.Right:
                RelativeDoor = RelativeRoom.RightDoor;
                break;
        }
        // The door's room is what its off-screen marker check reads.
        RelativeDoor.RelativeDungRoom = room;
    }
    #endregion



    #region 进入房间逻辑
    #region 传送
    public IEnumerator TransportIntoLinkedRoom(Player pl) {

        // Global flag raised for the whole move and cleared only at the very end.
        MainLevelScene.PlayerOnTransport = true;

        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        if(MainLevelScene.PlayerSc) {
            MainLevelScene.PlayerSc.StopMovingSE();
        }
        pl.OnPlayerLeaveCurRoom();

        pl.SuspendAllBehaviour();

        // The action lock, camera follow and weapon HUD are keyed by this area's gameObject and
        // released later with the same key.
        pl.TogglePlayerActionPermit(false, gameObject);

        // Music switches before the fade begins.
        PlayBGMForLinkedRoom();
        MainLevelScene.Instance.MainCamControl.ToggleCamFollow(false, gameObject);
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, gameObject);

        float curtainTime = SceneCurtainCtrl.CurtainCtrlIns.FadeTimeWhenPassDoor;
        MainLevelScene.Instance.FadeCurtainCover(SceneCurtainCtrl.TypeForUse.PassRoomDoor);
        // Waits for the fade plus a 0.2 s margin; with a FadeTimeWhenPassDoor of 0.5, the player
        // moves after 0.7 s.
        yield return new WaitForSeconds(curtainTime + 0.20f);

        pl.AssignNewPosition(LinkedPos.position);
        // The player is moved and the new room entered while the screen is still covered.
        LinkedRoom.OnPlayerEnterRoom();
        MainLevelScene.Instance.FadeCurtainRemove(SceneCurtainCtrl.TypeForUse.PassRoomDoor);
        yield return new WaitForSeconds(0.1f);
        // The camera snaps to the new position before following resumes, so it does not pan from
        // the old room.
        MainLevelScene.Instance.MainCamControl.ResetCamPos(pl.transform.position);
        MainLevelScene.Instance.MainCamControl.ToggleCamFollow(true, gameObject);
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, gameObject);

        // With a fade of 0.5, control returns 0.4 s later, about 1.2 s after the trigger.
        yield return new WaitForSeconds(curtainTime * 0.8f);
        pl.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.PlayerOnTransport = false;
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
    }
    #endregion
    #region 进入房间时的BGM
    public void PlayBGMForLinkedRoom() {
        // Only Origin and Normal destinations change the music; other room classes keep the
        // current track.
        switch (LinkedRoom.RoomClass) {
            case DungeonRoom.ClassOfRoom.Origin:
                AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.BornPlace, AudioManager.TypeOfBGMLinkUp.Immediately);
                break;
            case DungeonRoom.ClassOfRoom.Normal:
                //前往正常战斗房的Origin房
                if (RelativeRoom.RoomClass == DungeonRoom.ClassOfRoom.Origin) {
                    // Leaving the origin room for a normal room starts combat music at once.
                    AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Combat_Normal, AudioManager.TypeOfBGMLinkUp.Immediately);
                }
                else {
                    // In other cases the music changes only for an uncleared room and waits for
                    // the current loop to end, while cleared rooms keep the current track.
                    if (!LinkedRoom.IsCleared) {
                        if(LinkedRoom.RoomClass == DungeonRoom.ClassOfRoom.Origin) {
                            AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.BornPlace, AudioManager.TypeOfBGMLinkUp.WaitForLoopEnd);
                        }
                        else {
                            AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Combat_Normal, AudioManager.TypeOfBGMLinkUp.WaitForLoopEnd);
                        }
                    }
                }
                break;
        }
    }
    #endregion
    #endregion
}
