/*
 * Waits a set time after being triggered, then either runs or fails another BasicAbAction, but
 * only if the linked ability still has an avatar or trap owner. ExecuteAction starts the delay
 * coroutine and keeps its handle, so FailureAction and SuspendAction can cancel a pending step
 * before passing the same call on to the target act. The trigger type this act reports is copied
 * from the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

//延迟一段事件执行一个行为
public class AbActDelayExeOrFailAnAct : BasicAbAction
{
    //执行或取消
    public enum TypeOfAct
    {
        Execute,
        Failure
    }

    [Header("延迟一段时间 执行/停止 一个指定的Act")]
    [Tooltip("执行还是停止")]
    public TypeOfAct ActType;

    [Tooltip("")]
    public float DelayTime;

    [Tooltip("")]
    public BasicAbAction ActToBeExe;

    protected Coroutine DelayCoro;

    protected bool IfPassLastCheck = true;

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
    }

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

        // The check fails when there is no target, or when the target's GameObject also carries a
        // delay act of this type, which includes a target on this same GameObject.
        if(ActToBeExe==null)
        {
            basicCondMet = false;
            return basicCondMet;
        }
        var Com = ActToBeExe.GetComponent<AbActDelayExeOrFailAnAct>();
        if (Com)
        {
            basicCondMet = false;
        }
        return basicCondMet;
    }

    protected void LastCheckCondt()
    {
        IfPassLastCheck = true;

        // Fails only when an ability is linked and it has lost both owners; with no linked ability
        // the check passes.
        if (RelativeAb &&
            RelativeAb.MyAvaOwner == null &&
            RelativeAb.MyTrapOwner == null)
        {
            IfPassLastCheck = false;
        }
    }

    protected override void ExecuteAction()
    {
        DelayCoro = StartCoroutine(DelayExecute());
    }

    protected virtual IEnumerator DelayExecute()
    {
        yield return new WaitForSeconds(DelayTime);


        LastCheckCondt();

        if (IfPassLastCheck == true)
        {
            switch (ActType)
            {
                case TypeOfAct.Execute:

                    ActToBeExe.ReadyToExeAction();
                    yield break;

                case TypeOfAct.Failure:

                    ActToBeExe.FailureAction();
                    break;
            }
        }
       
    }


    /// <summary>
    /// The failure is passed on even when the delay has already ended and the target was run.
    /// </summary>
    public override void FailureAction()
    {
        if (DelayCoro != null)
        {
            StopCoroutine(DelayCoro);
            DelayCoro = null;
        }
        ActToBeExe.FailureAction();
    }

    public override void SuspendAction()
    {
        if (DelayCoro != null)
        {
            StopCoroutine(DelayCoro);
            DelayCoro = null;
        }
        ActToBeExe.SuspendAction();
    }

   

   
}
