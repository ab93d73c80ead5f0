/*
 * Runs a door portal in a dungeon room that, once opened, teleports the player into the dungeon
 * generator's current boss room. InitBossRoomDoorPortal records the owning room, the boss room and
 * its arrival point, sets the draw order from the door direction and starts with interaction off.
 * OpenPortal then sets the "Open" animator flags and turns interaction on. Interacting starts a
 * timed coroutine that takes control from the player, moves the camera and then the player, and
 * hands control back. Every frame while the player is in the cleared room, an edge marker points
 * at the portal while it is off-camera and is removed once it comes into view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BossRoomDoorPortal : InteractiveObj {
    /// <summary>
    /// Boss room the player is sent to, set by InitBossRoomDoorPortal or the write-only TargetBRoom
    /// setter; while null, interacting does nothing beyond the base behaviour.
    /// </summary>
    protected BasicBossRoom TargetBossRoom;
    public BasicBossRoom TargetBRoom {
        set {
            TargetBossRoom = value;
        }
    }
    /// <summary>
    /// Arrival point copied from the boss room at init; it stays Vector3.zero if the boss room has
    /// no PlayerArrivePos.
    /// </summary>
    protected Vector3 TargetTransportPos;

    public Animator ExPartAnim;
    public Animator InterAnim;
    public BasicObj SortPart;
    public Door.DirOfDoor MyDirection;



    #region -- 初始化以及障壁开门 --

    public void InitBossRoomDoorPortal(DungeonRoom myRoom, Door.DirOfDoor direction) {
        this.RelativeDungRoom = myRoom;
        this.TargetBossRoom = MMDungeonGenerator.MMDGIns.CurBossRoom;
        // CurBossRoom must already exist when this runs, because it is dereferenced here; only its
        // arrive transform is optional.
        if (TargetBossRoom.PlayerArrivePos) {
            TargetTransportPos = TargetBossRoom.PlayerArrivePos.position;
        }
        if (SortPart) {
            RelativeDungRoom.UpdateNeedRenderSortObjList(SortPart, true);
        }

        MyDirection = direction;
        // Down, Left and Right doors draw at sort order 504 and Up doors at 0; any other value
        // leaves the order as it was.
        switch (MyDirection) {
            case Door.DirOfDoor.Down:
            case Door.DirOfDoor.Left:
            case Door.DirOfDoor.Right:
                UpdateSpriteRenderSort(504);
                break;
            case Door.DirOfDoor.Up:
                UpdateSpriteRenderSort(0);
                break;
            default:
                break;
        }

        // Interaction stays off until OpenPortal turns it on.
        ToggleInteractPermit(false, this.gameObject);
    }

    public void OpenPortal() {
        this.MainSpAnimator.SetBool("Open", true);
        if(ExPartAnim) {
            ExPartAnim.SetBool("Open", true);
        }
        // Unlike ExPartAnim, InterAnim has no null check, so it must be assigned on every portal.
        InterAnim.SetBool("Open", true);
        ToggleInteractPermit(true, this.gameObject);
    }

    public void PlayActiveAnim() {

    }
    #endregion 

    #region -- 进入Boss战相关 --

    public override void ActualInteractFunc() {
        base.ActualInteractFunc();

        if(TargetBossRoom == null) {
            return;
        }

        StartCoroutine(TransportPlayerToBossRoom());
    }

    /// <summary>
    /// Steps: departure effect and sound, 0.5 s, camera jumps to the target, 0.5 s, arrival effect
    /// and the player is placed, 0.25 s, and control returns, 1.25 s in all.
    /// </summary>
    protected IEnumerator TransportPlayerToBossRoom() {
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        RelativePlayer.TogglePlayerActionPermit(false, this.gameObject);
        MainLevelScene.Instance.SpawnPlayerTransportEffect(RelativePlayer.transform.position);
        AudioManager.AudioMngIns.PlayTransportAwaySE(RelativePlayer.transform.position);
        RelativePlayer.MoveOutRenderSort();

        yield return new WaitForSeconds(0.5f);

        MainLevelScene.Instance.MainCamControl.ResetCamPos(TargetTransportPos);

        yield return new WaitForSeconds(0.5f);

        MainLevelScene.Instance.SpawnPlayerTransportEffect(TargetTransportPos);
        AudioManager.AudioMngIns.PlayTransportArriveSE(TargetTransportPos);
        // z is forced to 0 so the player stays on the 2D plane whatever depth the arrive point
        // has.
        RelativePlayer.AssignNewPosition(new Vector3(TargetTransportPos.x, TargetTransportPos.y, 0));
        // The boss room is notified only after the player has been placed inside it.
        TargetBossRoom.OnPlayerEnterRoom();

        yield return new WaitForSeconds(0.25f);

        RelativePlayer.MoveInRenderSort();
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        RelativePlayer.TogglePlayerActionPermit(true, this.gameObject);
        MMDungeonGenerator.MMDGIns.ToggleAllTransferActionPermit(true);
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, this.gameObject);

    }

    #endregion

    #region -- 提示相关 --

    /// <summary>
    /// Marker spawned for this portal, or null while none is shown.
    /// </summary>
    protected GameObject m_PosTip;

    /// <summary>
    /// Replaces the base Update entirely; base.Update is not called.
    /// </summary>
    protected override void Update() {
        CheckIfShowPosTip();
    }

    protected virtual void CheckIfShowPosTip() {
        // The marker is only handled while the player is in this portal's room and that room is
        // cleared.
        if(!RelativeDungRoom || !RelativeDungRoom.CurIfPlayerInRoom || !RelativeDungRoom.IsCleared) {
            return;
        }
        bool ifInSight = BattleInfoShowMng.BIMInstance.MainCamCtrl.CheckWorldPosIfInCamera(transform.position);

        if (!ifInSight && !m_PosTip) {
            GameObject posTip = null;
            switch (MyDirection) {
                case Door.DirOfDoor.Up:
                    posTip = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(this.gameObject, IconManager.GetIconPre(IconManager.GenPosMark.BossUpRoad));
                    break;
                case Door.DirOfDoor.Down:
                    posTip = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(this.gameObject, IconManager.GetIconPre(IconManager.GenPosMark.BossDownRoad));
                    break;
                case Door.DirOfDoor.Left:
                    posTip = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(this.gameObject, IconManager.GetIconPre(IconManager.GenPosMark.BossLeftRoad));
                    break;
                case Door.DirOfDoor.Right:
                    posTip = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(this.gameObject, IconManager.GetIconPre(IconManager.GenPosMark.BossRightRoad));
                    break;
                default:
                    break;
            }
            // This branch runs only while m_PosTip is null, so it takes posTip; a null result is
            // logged and tried again on the next frame.
            m_PosTip = m_PosTip ? m_PosTip : posTip;
            if (!m_PosTip) {
                Debug.Log("return null");
            }
        }

        // Coming back into view removes the marker, so the next time the portal leaves view a new
        // one is spawned.
        if(ifInSight && m_PosTip) {
            BattleInfoShowMng.BIMInstance.DespawnGenPosTip(this.gameObject);
            m_PosTip = null;
        }
    }

    /// <summary>
    /// Lets outside code remove the marker; Update will spawn it again if the player is still in
    /// the cleared room with the portal out of view.
    /// </summary>
    public void CloseTip() {
        if (m_PosTip) {
            BattleInfoShowMng.BIMInstance.DespawnGenPosTip(this.gameObject);
            m_PosTip = null;
        }
    }

    #endregion
}
