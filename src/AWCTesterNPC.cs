/*
 * Drives an NPC's visibility through a spawn-and-leave cycle. Spawning shows the sprite and turns
 * its trigger and interaction back on. StartLeave shuts off the trigger and interaction first.
 * OnLeaveComplete hides the NPC and switches the background music to normal combat.
 */
using UnityEngine;

public class AWCTesterNPC : BasicNPC
{
    /// <summary>
    /// 动画状态机中离开动画触发布尔名
    /// </summary>
    [Tooltip("动画状态机中离开动画触发布尔名")]
    public string LeaveAnimName;


    [Tooltip("")]
    public UnderRoom RelUnderRoom;

    protected override void OnSpawned()
    {
        base.OnSpawned();
        BaseSprite.enabled = true;
        MainTrigger.enabled = true;

        RecoverInteractPermit();
    }

    public void StartLeave()
    {
        MainTrigger.enabled = false;
        ToggleInteractPermit(false, gameObject);

    }

    public void OnLeaveComplete()
    {
        BaseSprite.enabled = false;
        HideNPC();
   
        AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Combat_Normal, AudioManager.TypeOfBGMLinkUp.Immediately);
    }
}
