/*
 * Progress bar that can fill itself over a fixed time. InitialProcessBar resets the fill to its
 * start position and, unless the length is -1, restarts TimerCoro. TimerCoro advances by scaled
 * frame time and writes count / length through UpdateProcess. When time is up it fires
 * OnProcessOverEvent once and, if AutoHide is set, asks BattleInfoShowMng to hide the bar.
 * StopCount ends a run without doing either.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static BasicUI;

public class ProcessBarUI : BasicUI
{
    public enum ProcessbarType { LeftToRight, RightToLeft}

    public Image FrontImage;
    public Text ProcessText;
    [HideInInspector]
    public float CurValue;
    protected Coroutine m_CurCountCoro;


    [HideInInspector]
    public float MaxProcessbatCount;
    [HideInInspector]
    public BattleInfoShowMng BattleInforIns;
    [HideInInspector]
    public ProcessbarType ProcessType;
    [HideInInspector]
    public bool AutoHide;

    public event OnProcessOverHandle OnProcessOverEvent;

    public void InitialProcessBar(ProcessbarType processType, float maxProcessCount, bool autoHide,BattleInfoShowMng battleInfoMng)
    {
        MaxProcessbatCount = maxProcessCount;
        ProcessType = processType;
        AutoHide = autoHide;
        BattleInforIns = battleInfoMng;
        // RightToLeft starts full so the bar empties as time passes.
        switch (processType)
        {
            case ProcessbarType.LeftToRight:
                FrontImage.fillAmount = 0;
                break;
            case ProcessbarType.RightToLeft:
                FrontImage.fillAmount = 1;
                break;
        }

        // -1 means no timer: the bar stays at its start fill and changes only through
        // UpdateProcess calls. StopAllCoroutines drops any earlier run without firing its event.
        // With a length of 0 the loop is skipped and the event fires during this call.
        if(MaxProcessbatCount != -1)
        {
            StopAllCoroutines();
            m_CurCountCoro = StartCoroutine(TimerCoro());
        }
    }

    public IEnumerator TimerCoro()
    {
        float count = 0;
        while (count < MaxProcessbatCount)
        {
            yield return null;
            count += Time.deltaTime;
            // Example: length 4 and count 1 give 0.25, drawn as 0.25 fill for LeftToRight or 0.75
            // for RightToLeft.
            UpdateProcess(ProcessType, count / MaxProcessbatCount);
        }

        m_CurCountCoro = null;
        if (OnProcessOverEvent != null)
        {
            OnProcessOverEvent();
            // Handlers are cleared after firing, so a reused bar needs them added again.
            OnProcessOverEvent = null;
        }

        if (AutoHide)
        {
            BattleInforIns.HideProcessBar(this);
        }
    }

    public void UpdateProcess(ProcessbarType processType, float value)
    {
        switch (processType)
        {
            case ProcessbarType.LeftToRight:
                break;
            case ProcessbarType.RightToLeft:
                value = 1 - value;
                break;
            default:
                break;
        }
        FrontImage.fillAmount = value;
    }

    public void StopCount()
    {
        if(m_CurCountCoro != null)
        {
            StopCoroutine(m_CurCountCoro);
            m_CurCountCoro = null;
        }
    }

    public void UpdateBarInfo(float value)
    {

    }

    public void UpdateBarText(float text)
    {

    }
}
