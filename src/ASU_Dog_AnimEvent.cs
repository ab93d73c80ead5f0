/*
 * Animation events that put the linked dog into its catchable state and start a two-second
 * coroutine that sets it back to normal; a repeated event stops the pending coroutine first, so
 * the two seconds restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ASU_Dog_AnimEvent : EnemyAnimEvent
{
    protected Coroutine m_Count;

    public ASU_Dog RelDog;    
    
    public void ChangeDogToCanCatch()
    {
        RelDog.DogState = ASU_Dog.DOG_STATE.CAN_CATCH;
        if(m_Count != null)
        {
            StopCoroutine(m_Count);
        }        
        m_Count = StartCoroutine(DelyChange());
    }

    public void ChangeDogToNormal()
    {

    }

    protected IEnumerator DelyChange()
    {
        yield return new WaitForSeconds(2f);
        RelDog.DogState = ASU_Dog.DOG_STATE.NORMAL;
    }
}
