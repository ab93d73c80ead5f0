/*
 * Switch that works with an AX boss room. Pressing it turns on the boss's random eye effect, hides
 * the button, plays the Work animation and bans further interaction, with itself as the ban
 * source. OnMyAXBossCDTimeUp later lifts that ban and restores the idle button.
 * GetMyBossRoomRelation must run first, since it supplies the room and boss used on every press
 * and resets first-press tracking.
 */
using UnityEngine;

public class AXSwitch : InteractiveObj
{
    [Header("AXTerminal开关")]
    [Tooltip("独立的按钮部分")]
    public GameObject ButtonPart;


    [HideInInspector]
    public bool IsFirstTimeInteract = true;


    protected AXTerminal MyAXBoss;
    protected BossRoom_AXTerminal MyAXBossRoom;


    protected string WorkAnimSName= "Work";
    protected string IdleAnimSName = "Idle";
    protected string HasDownAnimSName = "HasDown";


    /// <summary>
    /// Counts only up to 1; it marks whether the first press since GetMyBossRoomRelation has
    /// happened yet.
    /// </summary>
    protected int m_InteractTimes = 0;

    #region 函数部分

    /// <summary>
    /// 从BossRoom获得的关联
    /// </summary>
    public void GetMyBossRoomRelation(BossRoom_AXTerminal myBossRoom, AXTerminal myBoss)
    {
        this.MyAXBossRoom = myBossRoom;
        this.MyAXBoss = myBoss;
        this.IsFirstTimeInteract = true;
        m_InteractTimes = 0;
    }

    public override void ActualInteractFunc()
    {
        if (CanInteract)
        {
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.TerminalSwitchPress, transform.position);
        }
        if (m_InteractTimes == 0)
        {
            m_InteractTimes++;
            this.IsFirstTimeInteract = true;
        }
        else
        {
            IsFirstTimeInteract = false;
        }
        // Only the first press after wiring makes the room look at the boss; later presses skip
        // this.
        if (IsFirstTimeInteract)//首次激活要看向BossRoom的中心点位置
        {
            MyAXBossRoom.LookAtBossFirstly();
        }

        this.MyAXBoss.ToggleRandomEyeEffect(true);
        this.ButtonPart.SetActive(false);


        this.PlayTargetStateAnim(WorkAnimSName, 0);

        this.ToggleInteractPermit(false,gameObject);
    }

    public void ToggleButtonActiveLook(bool toggle)
    {
        ButtonPart.SetActive(toggle);
        if (toggle)
        {
            this.PlayTargetStateAnim(IdleAnimSName, 0);
        }
        else
        {
            this.PlayTargetStateAnim(HasDownAnimSName, 0);
        }
    }

    public void OnMyAXBossCDTimeUp()
    {
        this.ToggleInteractPermit(true, gameObject);
        this.ToggleButtonActiveLook(true);
    }

	#endregion
}
