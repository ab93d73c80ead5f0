/*
 * Cycles a boss through three stages. Stage01 lasts a random target time, Stage02 lasts a random
 * number of stone throws, and Stage03 ends on a time limit or when few ready rocks remain. The
 * ready medium-rock list, kept free of duplicates by OnGetNewReadyMRock and OnConsumeMRock, picks
 * the next stage, and CheckThrowStoneTimes counts throws for Stage02. The random targets are
 * written into the behaviour tree as variables on each stage change.
 */
using System.Collections.Generic;

using UnityEngine;

public class RobGorilla : BasicBoss
{
    [Header("RobGorilla")]
    [Header("阶段转换条件相关")]
    [Tooltip("1阶段最大持续时间")]
    public float MaxStage1Time = 15;
    
    [Tooltip("1阶段最小持续时间")]
    public float MinStage1Time = 6f;
    /// <summary>
    /// Used as the Stage01 target until the first ConvertToStage01 picks a random one.
    /// </summary>
    protected float TargetTimeOfStage01 = 13f;


    [Tooltip("2阶段最大扔石块次数")]
    public int MaxThrowStoneCount = 3;

    [Tooltip("2阶段最少扔石块次数")]
    public int MinThrowStoneCount = 1;

    protected int TargetThrowStoneCount = 2;
    protected int CurThrowStoneCount = 0;

    protected List<RobGorillaMRock> CurReadyMRockList = new List<RobGorillaMRock>();
    protected int CurReadyMRockNum = 0;

    [Tooltip("进入3阶段所需的中型石块数量")]
    public int MRockNumForStage03 = 9;

    [Tooltip("第3阶段最大停留时间")]
    public float MaxTimeForStage03 = 6;

    public override void FormallyEnterWork()
    {
        base.FormallyEnterWork();
    }

    protected override void Update()
    {
        base.Update();
    }

    #region 阶段判定 + 阶段转换

    public override void DecideWhichStage()
    {
        base.DecideWhichStage();
        switch (BossStage)
        {
            case StageOfBoss.Stage01:
                // Once past the target time, 25 or fewer ready rocks lead to Stage02, and more
                // lead to Stage03.
                if(TimeInStage01 > TargetTimeOfStage01)
                {
                    if(CurReadyMRockList.Count <= 25)
                    {
                        ConvertToStage02();
                    }
                    else
                    {
                        ConvertToStage03();
                    }
                }
                break;
            case StageOfBoss.Stage02:
                // The throw count resets before the choice. With 8 ready rocks and
                // MRockNumForStage03 = 9 the boss returns to Stage01; with 9 it goes to Stage03.
                if(CurThrowStoneCount >= TargetThrowStoneCount)
                {
                    CurThrowStoneCount = 0;
                    if(CurReadyMRockList.Count < MRockNumForStage03)
                    {
                        ConvertToStage01();
                    }
                    else
                    {
                        ConvertToStage03();
                    }
                }
                break;
            case StageOfBoss.Stage03:
                // Within MaxTimeForStage03 the boss leaves early for Stage02 once 3 or fewer rocks
                // remain; past that time it goes to Stage01 whatever the rock count.
                if(TimeInStage03 < MaxTimeForStage03)
                {
                    if(CurReadyMRockList.Count <= 3)
                    {
                        ConvertToStage02();
                    }
                }
                else
                {
                    ConvertToStage01();
                }
                break;
        }
    }

    public override void ConvertToStage01()
    {
        base.ConvertToStage01();

        // The float overload of Random.Range includes both ends, so with the defaults the target
        // falls between 6 and 15 seconds.
        TargetTimeOfStage01 = Random.Range(MinStage1Time, MaxStage1Time);

        int swingTimes = 1;

        // About one time in four, the stage swings twice.
        if (Random.Range(0f, 1f) > 0.75f)
        {
            swingTimes = 2;
        }

        MyBT.SetVariableValue("Stage01SwingTimes", swingTimes);
    }

    public override void ConvertToStage02()
    {
        base.ConvertToStage02();
        TimeInStage01 = 0;

        // The integer overload of Random.Range excludes its upper bound, hence the +1; with the
        // defaults the target is 1, 2 or 3.
        TargetThrowStoneCount = Random.Range(MinThrowStoneCount, MaxThrowStoneCount + 1);
        MyBT.SetVariableValue("ThrowStoneCount", TargetThrowStoneCount);
    }
    
    public override void ConvertToStage03()
    {
        base.ConvertToStage03();
    }
    #endregion

    #region get/lose石块相关
    public void OnGetNewReadyMRock(RobGorillaMRock rock)
    {
        if (!CurReadyMRockList.Contains(rock))
        {
            CurReadyMRockList.Add(rock);
        }
    }

    public void OnConsumeMRock(RobGorillaMRock rock)
    {
        if (CurReadyMRockList.Contains(rock))
        {
            CurReadyMRockList.Remove(rock);
        }
    }
    #endregion

    #region 扔石块逻辑
    /// <summary>
    /// Each call counts one throw toward the Stage02 target; DecideWhichStage resets the count when
    /// the target is reached.
    /// </summary>
    public void CheckThrowStoneTimes()
    {
        CurThrowStoneCount++;
    }
    #endregion
}
