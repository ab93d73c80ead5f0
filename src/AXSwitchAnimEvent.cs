/*
 * An animation event that plays the terminal charge sound effect.
 */
using UnityEngine;

public class AXSwitchAnimEvent : MonoBehaviour
{
    public void PlayElecSE()
    {
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.TerminalCharge);
    }

}
