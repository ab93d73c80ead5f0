/*
 * Exchanges the player's current and unused weapons once the current weapon's animation reaches an
 * Idle-tagged state. ExecuteAction interrupts firing and starts a per-frame polling coroutine.
 * m_OnlineChecker stops repeat executions from starting a second poll while one is waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//切换武器
public class AbActSwitchWeapon : BasicAbAction
{

    protected Coroutine m_OnlineChecker;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnPlayerStoreWeapon;

    }

    protected override bool CheckSpecificExtraCond()
    {
        if (MyPlayer.CurrentWeapon && MyPlayer.UnuseWeapon)
        {
            return true;
        }
        return false;
    }
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        MyPlayer.CurrentWeapon.InterruptFire();
        if(m_OnlineChecker==null)
        {
            m_OnlineChecker = StartCoroutine(Per2ChangeWeapon());
        }
        
    }

    //强制
    public IEnumerator Per2ChangeWeapon()
    {
        while(true)
        {
            if(MyPlayer.CurrentWeapon.AnimStateInfo.IsTag("Idle"))
            {
                MyPlayer.ExchangeWeapon();
                // Clearing the handle lets a later execution start a new poll; StopAllCoroutines
                // ends this loop at its next yield.
                m_OnlineChecker = null;
                StopAllCoroutines();
            }
            yield return null;
        }
    }
}
