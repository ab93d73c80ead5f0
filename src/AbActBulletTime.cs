/*
 * Slows time for a fixed span. ExecuteAction asks MainLevelScene to change the time scale to
 * m_EffectValue under the BulletTime type, then starts a coroutine. After m_PassiveWorkTime the
 * coroutine calls FailureAction, which restores the scale. m_IsNowWorking blocks re-execution
 * while the effect is active.
 */
using System.Collections;
using UnityEngine;

public class AbActBulletTime : BasicAbAction
{
    protected bool m_IsNowWorking;
    public float m_EffectValue;
    public float m_PassiveWorkTime;

    public void InitClock(float passiveWorkTime, float effectValue)
    {
        m_PassiveWorkTime = passiveWorkTime;
        m_EffectValue = effectValue;
        // The stored duration is multiplied by the effect value, so passiveWorkTime 2 and
        // effectValue 0.5 give 1.
        m_PassiveWorkTime *= effectValue;
    }

    protected override bool CheckSpecificExtraCond()
    {
        var isMeet = true;

        isMeet &= base.CheckSpecificExtraCond();

        if (m_IsNowWorking)
        {
            isMeet = false;
        }

        return isMeet;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        MainLevelScene.Instance.ChangeTimeScale(gameObject, m_EffectValue,
            MainLevelScene.ETypeOfTimeChange.BulletTime);
        m_IsNowWorking = true;

        StartCoroutine(Timer());
    }

    public IEnumerator Timer()
    {
        var timer = 0f;
        // The do-while waits at least one frame before counting, then adds Time.deltaTime each
        // frame until the total reaches m_PassiveWorkTime.
        do
        {
            yield return null;
            timer += Time.deltaTime;
        } while (timer < m_PassiveWorkTime);

        FailureAction();

        yield break;
    }

    public override void FailureAction()
    {
        base.FailureAction();

        m_IsNowWorking = false;
        MainLevelScene.Instance.RestoreTimeScale(gameObject, m_EffectValue,
            MainLevelScene.ETypeOfTimeChange.BulletTime);
    }
}
