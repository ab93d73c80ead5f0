/*
 * Counts down to a self-destruct once summoning finishes. It waits m_TimeDely seconds, then
 * m_SuicideTime seconds, then pauses the behaviour tree and starts the suicide ability. With the
 * defaults this is about 61 seconds after OnSummonComplete, and despawning cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BomberUAV01 : Enemy
{
    [Header("")]
    [Tooltip("追加的额外动画控制器")]
    public List<Animator> AdditAnimList = new List<Animator>();

    [Header("")]
    [SerializeField, Tooltip("")]
    protected float m_TimeDely = 1f;
    [SerializeField, Tooltip("")]
    protected float m_SuicideTime = 60f;
    [SerializeField, Tooltip("")]
    protected EnemyAbility.EnemySuicide m_SuicideAbility;

    protected float m_Timer;
    protected Coroutine m_CoroTimer;

    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_Timer = 0f;
        m_CoroTimer = null;
    }

    protected override void OnDespawned()
    {
        // Stops every coroutine on this object, not only the timer.
        if (m_CoroTimer != null) { StopAllCoroutines(); }
        m_CoroTimer = null;
        base.OnDespawned();
    }

    /// <summary>
    /// The null check ignores repeat calls while a countdown is running.
    /// </summary>
    public void OnSummonComplete()
    {
        if (m_CoroTimer == null)
        {
            m_CoroTimer = StartCoroutine(TimerDely());
        }
    }

    protected IEnumerator TimerDely()
    {
        while(m_Timer < m_TimeDely)
        {
            yield return null;
            // Time is added after each yield, so the frame the countdown starts on is not counted.
            m_Timer += Time.deltaTime;
        }

        // m_Timer is zeroed so the suicide phase counts from 0.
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

        PauseMyBt();
        m_SuicideAbility.ReadyToExeAbility();
        m_CoroTimer = null;
    }
}
