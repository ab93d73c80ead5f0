/*
 * Plays the hand's install sound at its position and forwards the build-complete and damage-enable
 * hooks to RelHand.
 */
using UnityEngine;

public class InquisitorHandAnimEvent : EnemyAnimEvent
{
    [Tooltip("手臂安装音效")]
    public GameObject HandInstallSE;

    public InquisitorHand RelHand;
    public void PlayInstallSE()
    {
        AudioManager.PlaySoundEffectWithOverride(HandInstallSE, transform.position);
    }
    public void OnBuildComplete()
    {
        RelHand.OnBuildComplete();
    }

    public void AbleToGainDmg()
    {
        RelHand.AbleToGainDmg();
    }
}
