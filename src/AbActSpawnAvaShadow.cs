/*
 * Spawns colored afterimages of the owning player, either one per execution or one every BreakTime
 * seconds for ContinTime seconds. The repeating mode runs two coroutines that share IsInTime:
 * Timer holds it true for the duration, and KeepSpawnShadow keeps spawning while it stays true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//生成角色被动教残影 根据trigger
public class AbActSpawnAvaShadow : BasicAbAction
{
    public enum TypeOfSpawn
    { Once,OneByOneUntilTimeUp }
    [Tooltip("")]
    public TypeOfSpawn SpawnType;
    [Tooltip("残影颜色")]
    public Color FakeImageColor;
    [Tooltip("残影持续时间")]
    public float FakeImageLastTime = 0.2f;
    [Tooltip("残影Alpha初始值")]
    public byte FakeImageAlpha = 255;

    [Tooltip("持续生成的时间")]
    public float ContinTime;
    [Tooltip("间隔时间")]
    public float BreakTime;
    protected bool IsInTime;

    /// <summary>
    /// The timings are clamped before use. BreakTime is at least 0.05 s, so the loop always waits
    /// between shadows, and ContinTime is at least 0.1 s. The action is usable only with a player
    /// owner.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        if(BreakTime<0.05f)
        {
            BreakTime = 0.05f;
        }
        ContinTime = ContinTime < 0.1f ? 0.1f : ContinTime;
        if (MyPlayer)
        { return true; }
        else 
        { return false; }
    }
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        switch(SpawnType)
        {
            case TypeOfSpawn.Once:
                SpawnOneShadow();
                break;

            case TypeOfSpawn.OneByOneUntilTimeUp:
                // Timer must start first. StartCoroutine runs it up to its first yield, which sets
                // IsInTime true before KeepSpawnShadow tests its loop. Example: with ContinTime 1
                // and BreakTime 0.25, shadows appear at about 0, 0.25, 0.5 and 0.75 s.
                StartCoroutine(Timer());
                StartCoroutine(KeepSpawnShadow());
                break;
        }
    }
    protected void SpawnOneShadow()
    {
        MyPlayer.SpawnColorFakeImageOnce(FakeImageColor, FakeImageAlpha, FakeImageLastTime, true);
    }
    protected IEnumerator KeepSpawnShadow()
    {
        
       while(IsInTime)
        {
            SpawnOneShadow();
            yield return new WaitForSeconds(BreakTime);
        }
        
    }

    protected IEnumerator Timer()
    {
        IsInTime = true;
        yield return new WaitForSeconds(ContinTime);
        IsInTime = false;
    }

    public override void FailureAction()
    {
        // Clearing IsInTime as well as stopping the coroutines leaves the flag false for the next
        // run.
        StopAllCoroutines();
        IsInTime = false;
    }

    public override void SuspendAction()
    {
        StopAllCoroutines();
        IsInTime = false;
    }
}
