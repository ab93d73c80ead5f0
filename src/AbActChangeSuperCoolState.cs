/*
 * Temporarily switches the player's super-cool state when the action runs, and restores the state
 * it found once a timer runs out or the action fails or is suspended. The original state is
 * captured only when no timer is running. A re-trigger during an active effect therefore restarts
 * the countdown and keeps the pre-effect state as the one to restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActChangeSuperCoolState : BasicAbAction
{
    [Tooltip("目标状态")] public Player.SUPER_COOL_STATE TargetFlameoutState;
    [Tooltip("效果是否有时限")] public bool WithEffectTime;
    [Tooltip("持续时长")] public float EffectTime;
    [Tooltip("持续时长是否受玩家时间参数影响")]public bool EffectWithPlayerBaseParam = true;
    /// <summary>
    /// Effect length actually timed, in seconds, after the player's time modifiers are applied.
    /// </summary>
    protected float m_ActuEffectTime;

    protected Player.SUPER_COOL_STATE m_OriFlameoutState;
    protected Coroutine m_CoroTimer;

    protected override void ExecuteAction()
    {
        if (m_CoroTimer != null)
        {
            StopCoroutine(m_CoroTimer);
        }
        else
        {
            // Captured only here, so the temporary state is never saved as the restore target.
            m_OriFlameoutState = MainLevelScene.PlayerSc.SuperCoolState;
        }
        MainLevelScene.PlayerSc.ChangeSuperCoolState(TargetFlameoutState);
        if (WithEffectTime)
        {
            m_ActuEffectTime = EffectTime;
            if (EffectWithPlayerBaseParam)
            {
                // Scaled and offset by the player's modifiers, e.g. EffectTime 5, percent 1.2 and
                // added value 1 give 5 * 1.2 + 1 = 7 seconds.
                m_ActuEffectTime = EffectTime * MainLevelScene.PlayerSc.AdditSuperCoolTimePercent + MainLevelScene.PlayerSc.AdditSuperCoolTimeValue;
            }
            m_CoroTimer = StartCoroutine(Timer());
        }
    }

    public override void FailureAction()
    {
        if (m_CoroTimer != null)
        {
            StopCoroutine(m_CoroTimer);
        }
        m_CoroTimer = null;
        MainLevelScene.PlayerSc.ChangeSuperCoolState(m_OriFlameoutState);
        base.FailureAction();
    }

    public override void SuspendAction()
    {
        if (m_CoroTimer != null)
        {
            StopCoroutine(m_CoroTimer);
        }
        m_CoroTimer = null;
        MainLevelScene.PlayerSc.ChangeSuperCoolState(m_OriFlameoutState);
        base.SuspendAction();
    }

    /// <summary>
    /// Elapsed time is counted in frames of Time.deltaTime, so the state is restored on the first
    /// frame at or past m_ActuEffectTime. Without WithEffectTime no timer runs, and the state stays
    /// changed until failure or suspension.
    /// </summary>
    protected IEnumerator Timer()
    {
        float passedTime = 0;
        do
        {
            yield return null;
            passedTime += Time.deltaTime;
        } while (passedTime < m_ActuEffectTime);
        MainLevelScene.PlayerSc.ChangeSuperCoolState(m_OriFlameoutState);
        m_CoroTimer = null;
    }
}
