/*
 * Plays the named clip on the target Animator when the action executes.
 */
using UnityEngine;

public class AbActChangeAnimClip : BasicAbAction
{
    [Tooltip("目标动画状态机")]
    public Animator TargetAnim;
    [Tooltip("动画切片名")]
    public string TargetClipName;

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        TargetAnim.Play(TargetClipName);
    }
}
