/*
 * Holds an enemy in a timed windup before its ability ends. ExecuteAction starts one coroutine
 * that, every frame for DelyTime seconds, keeps the linked weapon's passive laser aim on and turns
 * the enemy toward its current target. It then turns the aim off, waits 0.2 seconds and ends the
 * owning ability. Failure or suspension stops the coroutine early, clears its handle and turns the
 * aim off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActEnemyDelyAtk : BasicAbAction
{
    [Tooltip("")]
    public float DelyTime;
    /// <summary>
    /// Handle of the running delay; non-null means a delay is in progress, so ExecuteAction will
    /// not start a second one.
    /// </summary>
    protected Coroutine m_OnlineDely;
    public Weapon.BasicWeapon m_RelativeWeaon;
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (m_OnlineDely == null)
        {
            m_RelativeWeaon.CanLaserAimPassive = true;
            m_OnlineDely = StartCoroutine(TimeDely());
        }
    }

    #region 逻辑
    public IEnumerator TimeDely()
    {
        float timer = 0;
        while (timer < DelyTime)
        {
            yield return null;
            m_RelativeWeaon.CanLaserAimPassive = true;
            timer += Time.deltaTime;
            // CurrentTarget must stay non-null for the whole delay, since it is read every frame.
            MyEnemy.FaceToMyTargetVec();
            MyEnemy.CheckDirection(MyEnemy.CurrentTarget.transform.position);
        }
        m_RelativeWeaon.CanLaserAimPassive = false;

        var tempWait = new WaitForSeconds(0.2f);
        yield return tempWait;
        //done
        m_OnlineDely = null;
        this.RelativeEnemyAb.EndAbility();
    }
    #endregion

    #region 被动
    public override void FailureAction()
    {
        base.FailureAction();
        StopAllCoroutines();
        m_OnlineDely = null;
        m_RelativeWeaon.CanLaserAimPassive = false;
    }
    public override void SuspendAction()
    {
        base.SuspendAction();
        StopAllCoroutines();
        m_OnlineDely = null;
        m_RelativeWeaon.CanLaserAimPassive = false;
    }
    #endregion
}
