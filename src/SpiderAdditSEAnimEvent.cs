/*
 * Plays the jump-start and ground-hit sounds for a spider's jump attack, with no position given.
 */
using UnityEngine;

public class SpiderAdditSEAnimEvent : MonoBehaviour
{
    public void PlaySE_JumpAtkStart() 
    {
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.SpiderJump);
    }

    public void PlaySE_JumpAtkLand()
    {
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.SpiderHitGround);
    }
}
