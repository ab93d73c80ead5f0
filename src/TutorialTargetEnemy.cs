/*
 * Marks a target enemy for the tutorial range room. On spawn it caches the room from the tutorial
 * manager instance. After its death finishes, during the Combat01, Combat02 or TalentBattle
 * phases, it asks that room to check whether every enemy has been cleared.
 */
using UnityEngine;

public class TutorialTargetEnemy : Enemy
{
    [Header("教程靶子")]
    [Tooltip("归属于教程的某个阶段")]
    public TutorialManager.PhaseOfTutorial TagOfTutorial;

    protected TutorialRangeRoom MyRangeRoom;
    
    protected override void OnSpawned()
    {
        base.OnSpawned();
        MyRangeRoom = TutorialManager.TutorialMngIns.MyRangeRoom;
    }

    public override void InitAvatar()
    {
        base.InitAvatar();
        SetAsTutorialPhaseEnemy();
    }

    public void SetAsTutorialPhaseEnemy()
    {
        
    }

    public override void OnEndDeath()
    {
        base.OnEndDeath();
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.Combat01:
            case TutorialManager.PhaseOfTutorial.Combat02:
            case TutorialManager.PhaseOfTutorial.TalentBattle:
                // In any other phase no clearing check runs.
                MyRangeRoom.CheckIfCleanAllEnemy(this);
                break;
        }
    }
}
