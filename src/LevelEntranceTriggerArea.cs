/*
 * Runs an interactive area that walks the player to a point and then sends them to a target level,
 * plus a first-entry path that teleports the player. Interacting auto-moves the player, facing
 * left, to AutoMoveTrans over AutoMoveTime and waits the same time. It then dispatches on
 * TargetEnterLevel, and each branch also checks the current game part. TriggerByFirstEnter runs
 * FirstEnterTransport, guarded by m_TempStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelEntranceTriggerArea : InteractiveObj {
    public enum TargetLevelOfEnter {
        Null,
        Dungeon,
        TutorialLevel,
        BornPlace,
    }
    [Header("关卡入口触发区域")]
    [Tooltip("进入的目标关卡")] public TargetLevelOfEnter TargetEnterLevel;
    [Tooltip("玩家自动移动时间")] public float AutoMoveTime = 1.2f;
    [Tooltip("玩家自动移动到的位置")] public Transform AutoMoveTrans;

    public override void ActualInteractFunc() {
        base.ActualInteractFunc();
        StartCoroutine(TriggerEnterTargetLevel());
    }

    public void TriggerByFirstEnter() {
        // StartCoroutine runs FirstEnterTransport up to its first yield before returning, so the
        // null set inside it happens first; this field then gets the Coroutine and later calls
        // find it non-null.
        if(m_TempStart == null) {
            m_TempStart = StartCoroutine(FirstEnterTransport());
        }
    }

    protected Coroutine m_TempStart;


    public IEnumerator TriggerEnterTargetLevel() {
        
        RelativePlayer.AutoMove(AutoMoveTrans.position, AutoMoveTime, BasicAvatar.CharacterToward.Left);

        yield return new WaitForSeconds(AutoMoveTime);

        switch (TargetEnterLevel) {
            case TargetLevelOfEnter.Dungeon:
                // The Dungeon branch only acts from the born place, and the BornPlace branch only
                // from the tutorial; otherwise the walk has no follow-up.
                if(MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.AtBornPlace) {
                    BornPlaceManager.BornPlaceMIns.TheBornPlace.LaunchRocketAndEnterDungeon();
                }
                break;
            case TargetLevelOfEnter.TutorialLevel:
                StartCoroutine(MainLevelScene.Instance.EnterTutorialLevel());
                break;
            case TargetLevelOfEnter.BornPlace:
                if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial) {
                    TutorialManager.TutorialMngIns.LeaveTutorialLevel(null);
                }
                break;
            default:
                break;
        }
    }

    private IEnumerator FirstEnterTransport() {
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        MainLevelScene.PlayerSc.MoveOutRenderSort();
        // Moves the player to the fixed point (-30, -30, 0) with rendering moved out of sorting,
        // and plays the transport effect there.
        MainLevelScene.PlayerSc.AssignNewPosition(new Vector3(-30, -30, 0));
        MainLevelScene.Instance.SpawnPlayerTransportEffect(MainLevelScene.PlayerSc.transform.position);

        if(TargetEnterLevel == TargetLevelOfEnter.TutorialLevel) {
            StartCoroutine(MainLevelScene.Instance.EnterTutorialLevel());
        }
        m_TempStart = null;

        // Player control and camera follow come back 0.75 s after the teleport.
        yield return new WaitForSeconds(0.75f);

        MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);

    }
}
