/*
 * Plays one of a set of sound-effect prefabs at this object's position, picked by the index that
 * the animation event passes.
 */
using UnityEngine;

public class AdditSEAnimEvent : MonoBehaviour
{
    [Tooltip("音效预制体集合")]public GameObject[] SEPreGroup;

    public void PlaySE(int index)
    {
        AudioManager.PlaySoundEffectWithOverride(SEPreGroup[index],transform.position);
    }

    /// <summary>
    /// Makes the same call as PlaySE.
    /// </summary>
    public void PlayOverrideSE(int index)
    {
        AudioManager.PlaySoundEffectWithOverride(SEPreGroup[index],transform.position);
    }

}
