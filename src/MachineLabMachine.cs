/*
 * Runs an equipment station. Interaction walks the player to StandPos, opens the machine-lab UI
 * and moves the camera, provided the checks pass. UI requests start a door animation only while
 * the door is in its Idle state, Work01 for transform and Work02 for a shield action, and record
 * the choice in MlmState. The animation-event component, given a reference in Initial, then calls
 * back to run the bracket animation and working sound, complete the operation in MachineLabUI, and
 * clear the animator flags. MyWorkingSE holds the one working sound this machine started, so each
 * new start stops the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MachineLabMachine : InteractiveObj {
    public enum StateOfMLM {
        Idle,
        Transform,
        ShieldAction
    }
    [HideInInspector] public StateOfMLM MlmState;
    [Header("机械改造台")]
    public Animator BottomAnimator;
    public Animator BracketAnimator;
    public Animator DoorAnimator;
    public SpriteRenderer DoorSprite;
    protected AnimatorStateInfo DoorAnimInfo;
    [Tooltip("玩家换装站位")] public Transform StandPos;
    [Tooltip("相机对准位置")] public Transform CameraPos;
    public TFAnimEvent MyAnimEvent;
    protected SoundEffectObj MyWorkingSE;


    public override void UpdateSpriteRenderSort(int orderinlayer) {
        base.UpdateSpriteRenderSort(orderinlayer);
        // The door sprite is kept one order above the rest of the machine.
        DoorSprite.sortingOrder = orderinlayer + 1;
    }

    public override void Initial() {
        base.Initial();

        MyAnimEvent.MyMachineLabM = this;
    }

    protected override void Update() {
        base.Update();
        // DoorAnimInfo is refreshed only while the door animator is active; otherwise the last
        // value is kept for the Idle checks.
        if (DoorAnimator.isActiveAndEnabled) {
            DoorAnimInfo = DoorAnimator.GetCurrentAnimatorStateInfo(0);
        }
    }

    /// <summary>
    /// Interaction is refused during a dialog, while a skill is being released, or while the
    /// current weapon's fire ability is working.
    /// </summary>
    protected override bool CheckInteractCondition() {
        bool ifCheck = true;
        if (DialogManager.IsInDialog) {
            ifCheck = false;
        }
        if (RelativePlayer.ReleaseAAbState == Player.StateOfReleaseAAb.ReleasingSkill) {
            ifCheck = false;
        }
        if (RelativePlayer.CurrentWeapon && RelativePlayer.CurrentWeapon.MyFireAb && RelativePlayer.CurrentWeapon.MyFireAb.FireWorkState == BasicWeaponFireAb.WorkStateOfFire.Working) {
            ifCheck = false;
        }

        return ifCheck;
    }

    public override void ActualInteractFunc() {
        base.ActualInteractFunc();
        // Input gear switching is locked here and turned back on at the end of
        // ForcePlayerEnterFacility.
        InputManager.AbleToChangeInputGearType = false;
        // Only an idle or walking player is taken into the machine.
        if (RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Idle || RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Walk) {
            MainLevelScene.PlayerSc.StopMovingSE();
            StartCoroutine(ForcePlayerEnterFacility());
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.InterWithMachineLab);
        }
    }

    /// <summary>
    /// Steps: a 0.6 s walk to StandPos, then the UI opens and the camera moves over 0.3 s, and 0.6
    /// s later input gear switching is allowed again.
    /// </summary>
    public IEnumerator ForcePlayerEnterFacility() {
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(this.gameObject);
        RelativePlayer.EnterEquipmentActionMode(this.gameObject);
        RelativePlayer.AutoMove(StandPos.position, 0.6f, BasicAvatar.CharacterToward.Left);

        yield return new WaitForSeconds(0.6f);

        OpenMachineLab();
        ToggleOutLine(false);
        RelativePlayer.MyCamera.MoveToAssignedPos(CameraPos.position, 0.3f);

        yield return new WaitForSeconds(0.6f);

        InputManager.AbleToChangeInputGearType = true;
    }

    public void OpenMachineLab() {
        // Map permission is given back here, pairing with CloseMapAndBanShow at the start of the
        // entry coroutine.
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, this.gameObject);
        RelativePlayer.SuspendAllBehaviour();
        UIManager.UIMInstance.ActiveMachineLab(this);
    }

    public void PlayTransformWorkAnim() {
        // A request is ignored unless the door is in Idle, so a second request while working does
        // nothing.
        if(DoorAnimInfo.IsName("Idle")) {
            DoorAnimator.SetBool("Work01", true);
            MlmState = StateOfMLM.Transform;
            AudioManager.AudioMngIns.PlayMLabDoorCloseSE(transform.position);
            MachineLabUI.Instance.GearMaskRoot.SetActive(true);
        }
    }
    public void PlayShieldActionAnim() {
        if(DoorAnimInfo.IsName("Idle")) {
            DoorAnimator.SetBool("Work02", true);
            MlmState = StateOfMLM.ShieldAction;
            AudioManager.AudioMngIns.PlayMLabDoorCloseSE(transform.position);
            MachineLabUI.Instance.GearMaskRoot.SetActive(true);
        }
    }

    protected void StopWorkingSE() {
        if (MyWorkingSE) {
            MyWorkingSE.StopAndDespawnSFX();
            MyWorkingSE = null;
        }
    }

    public void PlayBracketWorkAnim() {
        // With the state at Idle no bracket flag is set, but the working sound still starts.
        switch (MlmState) {
            case StateOfMLM.Transform:
                BracketAnimator.SetBool("Work01", true);
                break;
            case StateOfMLM.ShieldAction:
                BracketAnimator.SetBool("Work02", true);
                break;
        }

        // The previous working sound is stopped first so only one is tracked.
        StopWorkingSE();
        MyWorkingSE = AudioManager.AudioMngIns.PlayMLabWorkingSE(transform.position);
    }

    public void OperateTheEquipment() {
        MachineLabUI.Instance.OperateTheEquipment();

        // The transform finish clears Work01; FinishShieldAction clears Work02 in the same way.
        BracketAnimator.SetBool("Work01", false);
        StopWorkingSE();
    }

    public void FinishShieldAction() {
        MachineLabUI.Instance.ShieldActManager.CallActualShieldAction();

        BracketAnimator.SetBool("Work02", false);
        StopWorkingSE();
    }

    public void PlayDoorOpenSE() {
        AudioManager.AudioMngIns.PlayMLabDoorOpenSE(transform.position);
    }

    public void OnWorkAnimEnd() {
        BottomAnimator.SetBool("Static", false);
        // Clears the door flag matching the recorded state; MlmState itself is left unchanged.
        switch (MlmState) {
            case StateOfMLM.Transform:
                DoorAnimator.SetBool("Work01", false);
                break;
            case StateOfMLM.ShieldAction:
                DoorAnimator.SetBool("Work02", false);
                break;
        }
        StopWorkingSE();
    }

    public void DelyToggleAct() {
        MachineLabUI.Instance.ToggleActPermission(true, MachineLabUI.Instance.gameObject);
        MachineLabUI.Instance.GearMaskRoot.SetActive(false);
        // In the tutorial's machine-lab phases, the UI unlock is followed by a check of whether
        // all gears are installed.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial) {
            switch (TutorialManager.TutorialMngIns.TutorialPhase) {
                case TutorialManager.PhaseOfTutorial.MLab_W:
                case TutorialManager.PhaseOfTutorial.MLab_AC:
                case TutorialManager.PhaseOfTutorial.MLab_E:
                    TutorialManager.TutorialMngIns.CheckIfEquippedAllGearsWhenInstall();
                    break;
                default:
                    break;
            }           
        }
    }

    /// <summary>
    /// After 1 s the UI camera is switched back on and the main camera's orthographic size is
    /// restored.
    /// </summary>
    private IEnumerator DelayRecoverCam() {
        yield return new WaitForSeconds(1);

        UIManager.UIMInstance.ToggleUICamera(true);
        MainLevelScene.Instance.MainCamControl.RecoverOrthoCamSize();
    }
}
