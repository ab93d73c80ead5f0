/*
 * Button that raises a click event and, when hold listeners exist, a delayed hold event,
 * optionally playing its own enter and confirm sounds. A click invokes OnClickEvent and then
 * restarts the HoldTimer coroutine, whose handle is kept in m_CurTimer so that a later click, a
 * button-up or CancleTimer can stop it. Button-down marks the button as held, and the timer clears
 * that mark when it fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拥有点击事件的SingleButton类
/// </summary>
public class EventSingleButton : BasicSingleButton
{
    /// <summary>
    /// 长按事件触发的最短时长
    /// </summary>
    public float HoldTriggerTime = 0.25f;

    /// <summary>
    /// 执行完毕后清除确认方法
    /// </summary>
    public bool ClearFunAfterRun;

    /// <summary>
    /// 长按事件间隔
    /// </summary>
    protected float m_HoldEventBreak = 0.2f;

    /// <summary>
    /// 正在运⾏的计时器
    /// </summary>
    protected Coroutine m_CurTimer;

    /// <summary>
    /// 是否正在被按住
    /// </summary>
    protected bool m_IsHold;

    /// <summary>
    /// 点击事件
    /// </summary>
    public event OnClickFunHandle OnClickEvent;


    /// <summary>
    /// 长按事件
    /// </summary>
    public event OnClickFunHandle OnHoldClickEvent;

    /// <summary>
    /// 是否需要以音效管理器进行音效管理
    /// <para/> 当仅EventSingleButton需要额外播放音效时使用
    /// </summary>
    public bool NeedSEAsESB;

    public override void PointerFunc_PEnter()
    {
        base.PointerFunc_PEnter();
        if(NeedSEAsESB)
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }
    #region 点击事件区域

    public override void PointerFunc_ConfirmButtonClick()
    {
        base.PointerFunc_ConfirmButtonClick();
        if (OnClickEvent != null)
        {
            OnClickEvent();
            // With ClearFunAfterRun set, all subscribers are dropped after the first click, so
            // each subscription fires once.
            if (ClearFunAfterRun)
                OnClickEvent= null;

        }


        //中断执行中的计时器事件
        if (m_CurTimer != null)
            StopCoroutine(m_CurTimer);

        if (OnHoldClickEvent != null)
            m_CurTimer = StartCoroutine(HoldTimer());

        if(NeedSEAsESB)
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
    }

    public override void PointerFunc_ConfirmButtonUp()
    {
        base.PointerFunc_ConfirmButtonUp();

        CancleTimer();

    }

    public override void PointerFunc_ConfirmButtonDown()
    {
        base.PointerFunc_ConfirmButtonDown();

        m_IsHold = true;
    }


    /// <summary>
    /// 长按判定计时器
    /// </summary>
    /// <returns></returns>
    protected IEnumerator HoldTimer()
    {
        //到达长按触发最短时间

        float passedBreak = Time.realtimeSinceStartup + HoldTriggerTime;
        // Waits HoldTriggerTime in real time, so Time.timeScale has no effect; with the default
        // 0.25 and a click at 10.0 s the wait ends at 10.25 s.
        while (Time.realtimeSinceStartup < passedBreak)
        {
            yield return null;
        }

        passedBreak = m_HoldEventBreak;
        //开始进行长按触发判断
        while (m_IsHold)
        {
            if (Time.realtimeSinceStartup >= passedBreak)
            {
                if(OnHoldClickEvent != null)
                    OnHoldClickEvent();
                // Clearing the held flag ends the loop after this single firing, so one timer run
                // raises the hold event at most once.
                m_IsHold = false;

                passedBreak = Time.realtimeSinceStartup + m_HoldEventBreak;
            }

            yield return null;
        }

        // Reached only when the coroutine finishes by itself; CancleTimer clears the handle when
        // it stops the timer early.
        m_CurTimer = null;
    }

    /// <summary>
    /// 取消执⾏中的计时器
    /// </summary>
    public void CancleTimer()
    {
        if (m_CurTimer != null)
        {
            StopCoroutine(m_CurTimer);
            m_CurTimer = null;
        }
    }
    #endregion

    public void ClearEvent()
    {
        OnClickEvent = null;
    }


    #region 回收机制

    public override void OnDespawned()
    {
        base.OnDespawned();

        // On despawn the click subscribers are dropped so a reused instance starts without them;
        // hold subscribers stay attached.
        if (OnClickEvent != null)
            OnClickEvent = null;
    }
    #endregion
}
