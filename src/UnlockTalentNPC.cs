/*
 * Opens the talent unlock panel when its event fires while the NPC is active, and after the panel
 * closes switches the check collider off for one frame and back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayTextSupport;

public class UnlockTalentNPC : BasicNPC
{
    public override void ActiveNPC()
    {
        base.ActiveNPC();
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowTalentUnlockPanel", ShowTalentUnlockPanel);
    }
    public override void InactiveNPC()
    {
        base.InactiveNPC();
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("ShowTalentUnlockPanel", ShowTalentUnlockPanel);
    }
    public void ShowTalentUnlockPanel(List<EventValueClass> val)
    {
        MachineLabUI.Instance.TalentPoolManager.OpenTalentUnlockPanel();
        // Subscribes Recheck on each opening of the panel.
        MachineLabUI.Instance.TalentPoolManager.CurTalentUnlockPanel.OnCloseComplete += Recheck;
    }
    protected void Recheck()
    {
        if (CheckCollider)
        {
            CheckCollider.enabled = false;
            StartCoroutine(ReOpen());
        }
    }
    protected IEnumerator ReOpen()
    {
        // Waits one frame before switching the collider back on, so the off state takes effect
        // first.
        yield return null;
        CheckCollider.enabled = true;
    }
}
