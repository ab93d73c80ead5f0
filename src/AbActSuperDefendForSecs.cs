/*
 * Opens a timed super-defend window. ExecuteAction starts the SuperDefendHelper's judgement for
 * the player and subscribes SDTest, whose body is empty, to the helper's success event. It also
 * starts a coroutine that waits LastTime seconds and then calls FailureAction to stop judgement.
 * IfInSDTimer blocks re-execution until the window ends.
 */
using System.Collections;
using UnityEngine;

public class AbActSuperDefendForSecs : BasicAbAction
{
    [Tooltip("盾反判定协助者")]
    public SuperDefendHelper SDH;

    protected float LastTime;


    protected bool IfInSDTimer;

    /// <summary>
    /// Sets the base ExecuteChance and the window length in seconds.
    /// </summary>
    public void InitAbActSDForSecs(float exeChance, float lastTime)
    {
        ExecuteChance = exeChance;
        LastTime = lastTime;
    }

    protected override bool CheckSpecificExtraCond()
    {
        if (IfInSDTimer)
        {
            return false;
        }
        else return true;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        SDH.StartSuperDefendJudge(MyPlayer);
        SDH.SuperDefendEvent += SDTest;
        StartCoroutine(SuperDefendTimer());
    }

    public override void FailureAction()
    {
        base.FailureAction();
        SDH.StopSuperDefendJudge();
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
        SDH.StopSuperDefendJudge();
    }

    private IEnumerator SuperDefendTimer()
    {
        IfInSDTimer = true;
        // WaitForSeconds counts scaled time, so time-scale changes stretch or shorten the window.
        yield return new WaitForSeconds(LastTime);
        FailureAction();
        // The flag is cleared only after FailureAction has stopped judgement, so the next execute
        // cannot begin inside the old window.
        IfInSDTimer = false;
    }

    private void SDTest(Vector3 hitFromVec, Vector3 hitPos)
    {
        
    }
}
