/*
 * Switches an aim laser's animator between an idle state and a warning state by playing
 * inspector-named states on layer 0.
 */
using UnityEngine;

public class Effect_AimLaser : EffectAnimObj
{
    [Header("瞄准线相关")]

    [Tooltip("原始状态动画名")]
    public string OriAnimStateName = "Idle";

    [Tooltip("警示状态动画名")]
    public string WarningAnimStateName = "Warning";

    /// <summary>
    /// 瞄准激光的状态
    /// </summary>
    public enum StateOfAimLaer
    {
        Idle,
        Warning
    }

    /// <summary>
    /// 恢复至原始状态
    /// </summary>
    public void RecoverOriAnimState()
    {
        // Normalized time 0 restarts the state from its first frame, even if it is already
        // playing.
        MyAnimator.Play(OriAnimStateName,0,0);
    }

    /// <summary>
    /// 播放目标状态动画
    /// </summary>
    public void PlayTargetStateAnim(StateOfAimLaer state)
    {
        switch (state)
        {
            case StateOfAimLaer.Idle:
                RecoverOriAnimState();
                break;

            case StateOfAimLaer.Warning:
                MyAnimator.Play(WarningAnimStateName, 0, 0);
                break;
        }
    }
}
