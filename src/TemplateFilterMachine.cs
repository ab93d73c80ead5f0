/*
 * Runs an interactive station that, if the player is not releasing a skill, has no weapon or a
 * weapon whose animation is tagged Idle, and is idle or walking, walks the player to StandPos over
 * 0.6 s. It then enters equipment mode, opens the template filter UI and moves the camera to the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TemplateFilterMachine : InteractiveObj {
    [Header("机械改造台")]
    public Animator BottomAnimator;
    [Tooltip("玩家换装站位")] public Transform StandPos;


    public override void OnBeInteracted() {
        base.OnBeInteracted();
        // Each failed check returns quietly after the base handling, so nothing starts.
        if(RelativePlayer.ReleaseAAbState == Player.StateOfReleaseAAb.ReleasingSkill) {
            return;
        }
        if (RelativePlayer.CurrentWeapon && !RelativePlayer.CurrentWeapon.AnimStateInfo.IsTag("Idle")) {
            return;
        }
        if (RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Idle || RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Walk) {
            StartCoroutine(ForcePlayerEnterFacility());
        }
    }

    protected IEnumerator ForcePlayerEnterFacility() {
        RelativePlayer.AutoMove(StandPos.position, 0.6f, BasicAvatar.CharacterToward.Left);

        yield return new WaitForSeconds(0.6f);

        OpenTemplateMoudle();
        ToggleOutLine(false);
        // The camera moves to where the player stands after the walk, over 0.6 s.
        RelativePlayer.MyCamera.MoveToAssignedPos(RelativePlayer.transform.position, 0.6f);
    }
    
    protected void OpenTemplateMoudle() {
        // Equipment mode starts only once the player has arrived, unlike MachineLabMachine, which
        // starts it before the walk.
        RelativePlayer.EnterEquipmentActionMode(gameObject);
        UIManager.UIMInstance.EnterTemplateFilterMoudle(gameObject);
    }
}
