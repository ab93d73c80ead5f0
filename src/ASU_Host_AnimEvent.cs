/*
 * Animation events for the host that relay the end of its on-stage animation and play the
 * door-open sound. They also drive the boss HP bar's hit-down bar, which is set to 0.9 and then
 * drained by a per-frame coroutine over HitDownBarExistTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ASU_Host_AnimEvent : BDGeneratorBAnimEvent
{
    [Tooltip("")]public ASU_Host RelHost;
    [Tooltip("")]public float HitDownBarExistTime;
    [Tooltip("")]public GameObject HostOpenSE;

    public void OnStageAnimEnd()
    {
        RelHost.OnStageAnimEnd();
    }

    public void ShowHitDown()
    {
        var per = 0.90f;
        RelHost.MyBossHPBar.UpdateHitDownBar(per);
        StartCoroutine(HitDownBarTimer());
    }

    IEnumerator HitDownBarTimer()
    {
        // Each update waits one frame first, so the bar starts at 1 and falls toward 0; with 2
        // seconds, at timer 1 it shows 0.5, and a time of 0 skips the loop.
        for (float timer = 0; timer < HitDownBarExistTime; timer += Time.deltaTime)
        {
            yield return null;
            RelHost.MyBossHPBar.UpdateHitDownBar(1-timer/HitDownBarExistTime);
        }
    }

    public void DoorOpenSE()
    {
        AudioManager.PlaySoundEffectWithOverride(HostOpenSE);
    }

}
