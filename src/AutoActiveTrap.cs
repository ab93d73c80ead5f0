/*
 * Fires the first trap ability over and over while the trap works. Starting work launches a
 * coroutine that calls LoopFunc every TriggerBreak seconds, and can also call it once right away.
 * QuitWork stops the coroutine and clears the handle, so a later start can launch a new loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoActiveTrap:BasicTrap
{
    [Tooltip("")]public float TriggerBreak;
    [Tooltip("")]public bool WorkAtOnce;
    
    protected Coroutine m_WorkCoro;

    protected WaitForSeconds m_WaitSec;
    protected override void StartWorkingFunc()
    {
        base.StartWorkingFunc();

        m_WaitSec = new WaitForSeconds(TriggerBreak);
        // The null check keeps a repeated start from running two loops at once.
        if (m_WorkCoro == null)
        {
            if (WorkAtOnce)
            {
                LoopFunc();
            }
            
            m_WorkCoro = StartCoroutine(WorkFunc());  
        }
        
    }

    public override void QuitWork()
    {
        base.QuitWork();
        if (m_WorkCoro != null)
        {
            StopCoroutine(m_WorkCoro);
            m_WorkCoro = null;
        }
    }


    protected IEnumerator WorkFunc()
    {
        while (true)
        {
            yield return m_WaitSec;
            LoopFunc();
        }
    }

    protected virtual void LoopFunc()
    {
        TrapAbilitiesList[0].ReadyToExeTrapAb();
    }


}
