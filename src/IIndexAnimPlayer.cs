/*
 * Plays named clips and reads Animator state info, selected by controller index and layer index.
 */
using UnityEngine;

public interface IIndexAnimPlayer
{
    void PlayTargetAnim(int controllerIndex, string clipName);

    AnimatorStateInfo GetCurrentAnimatorStateInfo(int index, int layerIndex);
}
