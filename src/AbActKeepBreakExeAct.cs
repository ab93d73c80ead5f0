/*
 * Triggers another act again and again with a pause between runs. It stops after a time span,
 * after a run count, or only when stopped from outside. ExecuteAction clears old coroutines, may
 * start a timer, and launches the loop. The loop checks the stop condition right after each run,
 * waits the pause, and calls CompleteAction once the condition turns false. FailureAction and
 * SuspendAction stop every coroutine and pass the call on to the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

//간헐적
public class AbActKeepBreakExeAct : BasicAbAction
{
    //运作类型
    public enum TypeOfWork
    {
        UntilTimeUp,
        UntilTargetNum,
        ControlByOutside
    }


    [Header("持续 间歇性地执行一个act")]
    [Tooltip("运行方式")]
    public TypeOfWork WorkType;

    [Tooltip("持续时间")]
    public float ContinTime;

    [Tooltip("目标执行次数")]
    public int TargetExeNum = 1;

    protected int executedTimes;

    [Tooltip("间歇时间")]
    public float BreakTime;

    [Tooltip("是否随机间歇时间")]
    public bool IfRandomBreakTime;

    [Tooltip("")]
    public float MinBreakTime;

    [Tooltip("")]
    public float MaxBreakTime;

    protected float curBreakTime;

    [Tooltip("")]
    public BasicAbAction ActToBeExe;

    protected Coroutine BreakExeCoro;

    protected bool InContinTime;
    protected Coroutine TimerCoro;

    protected bool KeepExeCondition;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        if (ActToBeExe)
        {
            TriggerTypeActWillDirectCause = ActToBeExe.TriggerTypeActWillDirectCause;
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool basicCondMet = true;

        // Raises the run count to at least 1, and rejects targets that are themselves delay or
        // repeat acts.
        if(TargetExeNum<1)
        {
            TargetExeNum = 1;
        }

        if (ActToBeExe == null)
        {
            basicCondMet = false;
            return basicCondMet;
        }
        var Com = ActToBeExe.GetComponent<AbActDelayExeOrFailAnAct>();
        var Com1 = ActToBeExe.GetComponent<AbActKeepBreakExeAct>();
        if (Com || Com1)
        {
            basicCondMet = false;
        }

       
        return basicCondMet;
    }

    protected override void ExecuteAction()
    {
        StopAllCoroutines();
        KeepExeCondition = true;
        executedTimes = 0;

        switch (WorkType)
        {
            case TypeOfWork.UntilTimeUp:
                // StartCoroutine runs Timer up to its first yield at once, so InContinTime is
                // already true when UpdateKeepExeCondition runs below.
                TimerCoro = StartCoroutine(Timer());
                break;
            case TypeOfWork.UntilTargetNum:

                break;
        }

        UpdateKeepExeCondition();
      
        BreakExeCoro = StartCoroutine(ContinBreakExeAct());
    }

    protected void UpdateKeepExeCondition()
    {
        // ControlByOutside matches no case, so KeepExeCondition stays true from ExecuteAction and
        // the loop runs until its coroutine is stopped.
        switch (WorkType)
        {
            case TypeOfWork.UntilTimeUp:
                KeepExeCondition = InContinTime;
                break;
            case TypeOfWork.UntilTargetNum:
                KeepExeCondition = executedTimes<TargetExeNum?true:false;
                break;
        }
    }


    protected IEnumerator ContinBreakExeAct()
    {
        while (KeepExeCondition == true)
        {
            ActToBeExe.ReadyToExeAction();
            if (IfRandomBreakTime)
            {
                curBreakTime = Random.Range(MinBreakTime, MaxBreakTime);
            }
            else
            {
                curBreakTime = BreakTime;
            }

            // Pauses shorter than 0.05 seconds, negatives included, are raised to 0.05.
            if (curBreakTime < 0.05)
            {
                curBreakTime = 0.05f;
            }

            executedTimes += 1; //次数增加

            // With TargetExeNum 3, the count reaches 1, 2 and 3; after the third run the condition
            // is false, so the loop waits one last pause and exits. For UntilTimeUp the condition
            // is read just after a run, so one more run can follow after ContinTime ends.
            UpdateKeepExeCondition();
            yield return new WaitForSeconds(curBreakTime);
        }

        CompleteAction();
    }

    protected IEnumerator Timer()
    {
        InContinTime = true;
        yield return new WaitForSeconds(ContinTime);
        InContinTime = false;
    }


    public override void CompleteAction()
    {
        base.CompleteAction();
        StopAllCoroutines();
    }

    public override void FailureAction()
    {
        StopAllCoroutines();
        ActToBeExe.FailureAction();
    }

    public override void SuspendAction()
    {
        StopAllCoroutines();
        ActToBeExe.SuspendAction();
    }
}
