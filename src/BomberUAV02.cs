/*
 * Runs the same two-phase countdown once summoning finishes: m_TimeDely seconds, then
 * m_SuicideTime seconds. At the end it pauses the behaviour tree and calls Death. Because Death
 * stops a running countdown, dying early cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BomberUAV02 : Enemy
{
    [SerializeField, Tooltip("")]
    protected float m_TimeDely = 1f;
    [SerializeField, Tooltip("")]
    protected float m_SuicideTime = 60f;

    protected float m_Timer;
    protected Coroutine m_CoroTimer;

    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_Timer = 0f;
        m_CoroTimer = null;
    }

    /// <summary>
    /// The null check ignores repeat calls while a countdown is running.
    /// </summary>
    public void SummonComplete()
    {
        if(m_CoroTimer == null)
        {
            m_CoroTimer = StartCoroutine(TimerDely());
        }
    }

    protected IEnumerator TimerDely()
    {
        while (m_Timer < m_TimeDely)
        {
            yield return null;
            m_Timer += Time.deltaTime;
        }

        m_Timer = 0f;

        m_CoroTimer = StartCoroutine(StartSuicideTimer());
    }

    protected IEnumerator StartSuicideTimer()
    {
        while (m_Timer < m_SuicideTime)
        {
            yield return null;
            m_Timer += Time.deltaTime;
        }

        m_Timer = 0f;
        // Cleared before Death, so the Death override skips StopAllCoroutines when called from
        // inside this coroutine.
        m_CoroTimer = null;

        PauseMyBt();
        Death();
    }

    public override void Death()
    {
        if (m_CoroTimer != null) { StopAllCoroutines(); }
        m_CoroTimer = null;
        base.Death();
    }
}
