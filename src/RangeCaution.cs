/*
 * Alerts nearby enemies by turning a capsule trigger on for a single frame. Any other enemy whose
 * self collider enters the trigger during that frame has TriggerByOutside called, while the owning
 * enemy is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RangeCaution : MonoBehaviour
{
    protected Enemy RelEnemy;
    [Tooltip("")]
    public CapsuleCollider RelCollider;

    protected Coroutine m_CoroCloseCollider;
    public void InitCollider(float radius,Enemy enemy)
    {
        RelEnemy = enemy;
        RelCollider.radius=radius;
        // The collider stays off until TriggerNearbyEnemy opens it.
        RelCollider.enabled=false;
    }

    public void TriggerNearbyEnemy()
    {
        // Calls made while the pulse is still running are ignored, so only one coroutine runs at a
        // time.
        if (m_CoroCloseCollider==null)
        {
            m_CoroCloseCollider = StartCoroutine(CloseCollider());
        }
    }
    
    protected void OnTriggerEnter(Collider other)
    {
        AvaSelfCollDetecter otherColl= other.GetComponent<AvaSelfCollDetecter>();
        if (otherColl==null)
        {
            return;
        }
        Enemy otherEnemy = otherColl.MyEnemy;
        if (otherEnemy&&otherEnemy!=RelEnemy) //不对自身生效
        {
            otherEnemy.TriggerByOutside();
        }
    }
    
    //打开碰撞
    protected IEnumerator CloseCollider()
    {
        RelCollider.enabled = true;
        // The collider stays on for one frame so trigger contacts can register.
        yield return null;
        RelCollider.enabled=false;
        // Clearing the handle lets the next TriggerNearbyEnemy start a new pulse.
        m_CoroCloseCollider = null;
    }
}
