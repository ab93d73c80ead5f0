/*
 * An NPC whose tech panel opens when the "OpenTechPanel" event is broadcast. It opens the unlock
 * panel and moves the player and camera to set transforms. After the panel closes, the check
 * collider is turned off for one frame and back on. ShowBuildChangeAnim plays the door animation
 * and sounds and locks player action and camera follow. BuildComplete stops the looping sound and
 * lifts both locks.
 */
using System.Collections;
using System.Collections.Generic;
using PlayTextSupport;
using UnityEngine;

public class MechaUpgradeNPC : BasicNPC
{
    [Header("")]
    [SerializeField]
    [Tooltip("")]
    protected Transform m_PlayerPosTran;
    [SerializeField]
    [Tooltip("")]
    protected Transform m_CameraPosTran;
    [SerializeField]
    [Tooltip("")]
    protected Animator m_DoorAnim;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_SFXDoorClose;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_SFXDoorOpen;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_SFXLoopWorking;
    protected SoundEffectObj m_SpawnedLoopWorkingSFX;
    [SerializeField]
    [Tooltip("")]
    protected string m_WorkAnimName = "Transform";

    protected void Awake()
    {
        // The listener is added in Awake, so the panel can open on the event whether or not the
        // NPC has been activated.
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("OpenTechPanel", TriggerOpenPanel);
    }
    /// <summary>
    /// 广播OpenTech,获取方位System
    /// </summary>
    /// <param name="valList"></param>
    protected void TriggerOpenPanel (List<EventValueClass> valList)
    {
        OpenPanel();
        // Player and camera are moved after the panel opens; the camera travels to its transform
        // over 0.3.
        MainLevelScene.PlayerSc.AssignNewPosition(m_PlayerPosTran.position);

        RelativePlayer.MyCamera.MoveToAssignedPos(m_CameraPosTran.position, 0.3f);
    }

    protected void OpenPanel()
    {
        TechUpgradeManager.TechUpgradeManagerIns.OpenUnlockPanel();
        // Recheck is subscribed to the panel's close event.
        TechUpgradeManager.TechUpgradeManagerIns.OnClosePanel += Recheck;
    }

    protected void Recheck()
    {
        // Without a CheckCollider, closing the panel changes nothing.
        if (CheckCollider)
        {
            CheckCollider.enabled = false;
            StartCoroutine(ReOpen());
        }
    }

    protected IEnumerator ReOpen()
    {
        // Waits exactly one frame before turning the collider back on.
        yield return null;
        CheckCollider.enabled = true;
    }

    /// <summary>
    /// 按钮用
    /// </summary>
    public void ShowBuildChangeAnim()
    {
        if (m_SFXDoorClose)
        {
            AudioManager.PlaySoundEffectWithOverride(m_SFXDoorClose);
        }
        if (m_SFXLoopWorking)
        {
            // The spawned loop sound is kept so BuildComplete can stop and despawn it.
            m_SpawnedLoopWorkingSFX=AudioManager.PlaySoundEffectWithOverride(m_SFXLoopWorking);
        }
        Debug.Log("play target anim : "+m_WorkAnimName);
        m_DoorAnim.Play(m_WorkAnimName);
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(false,gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
    }

    public void ChangeMecha()
    {
        // Removes every gear from the player.
        MainLevelScene.PlayerSc.TakenAwayAllGears();
    }

    public void BuildComplete()
    {
        // Stops the looping sound only when one was spawned, because m_SFXLoopWorking is optional.
        if (m_SpawnedLoopWorkingSFX)
        {
            m_SpawnedLoopWorkingSFX.StopAndDespawnSFX();
        }
        if (m_SFXDoorOpen)
        {
            AudioManager.PlaySoundEffectWithOverride(m_SFXDoorOpen);
        }
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(true,gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
    }
}
