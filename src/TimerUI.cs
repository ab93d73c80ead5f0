/*
 * Countdown that only tracks time; the shown text is set from outside through UpdateTimer.
 * InitialTimer restarts the coroutine unless the time is -1. When scaled frame time reaches
 * MaxTime, the timer fires OnTimeOverEvent once, clears its handlers, and can ask
 * BattleInfoShowMng to hide it. A MaxTime of 0 finishes during InitialTimer itself.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static BasicUI;

public class TimerUI : BasicUI
{
    
    [Tooltip("")]
    public Text TextComponent;

    [HideInInspector]
    public float MaxTime;
    [HideInInspector]
    public bool AutoHide;
    [HideInInspector]
    public BattleInfoShowMng RelMng;

    protected Coroutine m_CurCountCoro;
    public event Action OnTimeOverEvent;

    public void InitialTimer(float maxTime, bool autoHideWhenFinish, BattleInfoShowMng relMng)
    {
        MaxTime = maxTime;
        AutoHide = autoHideWhenFinish;
        RelMng = relMng;
        
        if (MaxTime != -1)
        {
            StopAllCoroutines();
            m_CurCountCoro = StartCoroutine(TimerForUITimer(autoHideWhenFinish));
        }
    }
    public void UpdateTimer(string times)
    {
        TextComponent.text = times;
    }

    protected IEnumerator TimerForUITimer(bool callHideFun)
    {
        for (var timer = 0f; timer < MaxTime; timer += Time.deltaTime)
        {
            yield return null;
        }

        m_CurCountCoro = null;
        if(OnTimeOverEvent != null)
        {
            OnTimeOverEvent();
            OnTimeOverEvent = null;
        }

        // The hide choice is the argument captured at start, so changing AutoHide later does not
        // affect a running timer.
        if (callHideFun)
        {
            RelMng.HideTimer(this);
        }
    }
}
