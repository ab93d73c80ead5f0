/*
 * Opens the gear unlock panel when its event fires while the NPC is active, and after the panel
 * closes switches the check collider off for one frame and back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayTextSupport;

public class UnlockGearNPC : BasicNPC
{
    public override void ActiveNPC()
    {
        base.ActiveNPC();
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowGearUnlockPanel", ShowGearUnlockPanel);
    }
    public override void InactiveNPC()
    {
        base.InactiveNPC();
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("ShowGearUnlockPanel", ShowGearUnlockPanel);
    }
    public void ShowGearUnlockPanel(List<EventValueClass> val)
    {
        LootManager.LootMngIns.LootInfoMng.EUnlockPanel.OpenUnlockPanel();
        // Subscribes ReCheck on each opening of the panel.
        LootManager.LootMngIns.LootInfoMng.EUnlockPanel.OnGearUnlockClose += ReCheck;
    }
    protected void ReCheck()
    {
        if (CheckCollider)
        {
            CheckCollider.enabled = false;
            StartCoroutine(ReOpen());
        }
    }
    protected IEnumerator ReOpen()
    {
        // Waits one frame so the off state takes effect before the collider is switched back on;
        // the null check covers a collider destroyed in between.
        yield return null;
        if (CheckCollider)
        {
            CheckCollider.enabled = true;
        }
    }

}
