/*
 * Boss animation events for the terminal: Init finds the AXTerminal on the boss, then events show
 * the switch result and play the eye-spark sound here.
 */
using UnityEngine;

public class AXTerminalAnimEvent : BossAnimEvent
{
    protected AXTerminal MyAXTerminal;

    public override void Init(Enemy e)
    {
        base.Init(e);
        MyAXTerminal=MyBoss.GetComponent<AXTerminal>();
    }

    public void ShowRandomEyesResult()
    {
        MyAXTerminal.ResultAfterInteractSwitch();
    }

    public void SEOnSelect()
    {
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.TerminalEyeSpark, transform.position);
    }

}
