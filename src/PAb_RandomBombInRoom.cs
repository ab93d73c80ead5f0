/*
 * Drops a series of bombs at random ground points around the owner during room battles. On work,
 * one coroutine runs BombNum times: it picks a room ground point within RandomRadius and starts a
 * separate strike. Each strike shows a warning area for its fill time, then launches projectiles
 * and moves them to that point. The update override counts the break interval only while no series
 * is running and all acts are ready, then re-checks the condition before working again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class PAb_RandomBombInRoom : BasicPassiveAbility
{
    [Header("被动：房间内随机轰炸")]
    [Tooltip("显示预警范围的act")]
    public AbActShowWarnAreaEffect Act_ShowWarnArea;
    
    [Tooltip("生成Pro的act")]
    public AbActLaunchSinglePro Act_LaunchPro;
    
    [Tooltip("在玩家周围半径")]
    public float RandomRadius = 20f;
    
    [Tooltip("每次触发轰炸数量")]
    public int BombNum = 5;
    
    [Tooltip("单次轰炸中每发炮弹基础时间间隔")]
    public float EveryBombBreakTime = 0.25f;
    
    protected Vector3 DecidedPos;
    
    protected Coroutine BombCoro;
    protected bool InBombCoro;
    
    public override void AssignRelativeObj<T>(T abOwner)
    {
        TriggerActionType = TypeOfTriggerAction.OnRoomInBattle;
        base.AssignRelativeObj(abOwner);
        WorkStyleType = TypeOfWorkStyle.BreakWork;
        ContinueWorkEndType = TypeOfContinueWorkEnd.ByCondition;

        // No series is running at assignment, so the break timer is free to start counting.
        InBombCoro = false;
    }
    

    /// <summary>
    /// PAb即将被激活瞬间
    /// </summary>
    public override void PAbReadyToWork()
    {
        base.PAbReadyToWork();
    }
    

    /// <summary>
    /// PAb正式激活其作用，结束其准备！
    /// </summary>
    public override void PAbActualWork()
    {
        CheckAssignPools();
        // Only the series coroutine is stored. Single-strike coroutines started inside it are
        // separate, so stopping BombCoro does not stop strikes already under way.
        BombCoro = StartCoroutine(TotalBombing());
    }
    

    protected IEnumerator TotalBombing()
    {
        InBombCoro = true;

        // Each wait varies between 80% and 120% of EveryBombBreakTime, so 0.25 gives waits from
        // 0.2 to 0.3 seconds.
        for (int i = 0; i < BombNum; i++)
        {
            //随机生成一个点
            DecidedPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(MyAvaOwner.transform.position, RandomRadius, 0f);
            
            //启动单次爆炸
            StartCoroutine(SingleBomb(DecidedPos));
            
            //等待间隔
            yield return new WaitForSeconds(EveryBombBreakTime * UnityEngine.Random.Range(0.8f, 1.2f));
        }
        
        // The flag is cleared only after the last wait, so the break timer stays frozen until the
        // whole series ends.
        InBombCoro = false;
    }
    
    
    //...单次爆炸
    protected IEnumerator SingleBomb(Vector3 pos)
    {
        //显示预警
        Act_ShowWarnArea.ReadyToExeAction();
        Act_ShowWarnArea.SpawnedEffect.transform.position = pos;
        // Waits slightly longer than the warning fill time before the projectiles appear.
        yield return new WaitForSeconds(Act_ShowWarnArea.TimeForFill + 0.1f);
        
        //生成pro
        Act_LaunchPro.ReadyToExeAction();
        // Projectiles launched by the act are moved onto the strike point right after spawning.
        for (int i = 0; i < Act_LaunchPro.SpawnedProList.Count; i++)
        {
            Act_LaunchPro.SpawnedProList[i].transform.position = pos;
        }
    }


    public override void FailurePAb()
    {
        base.FailurePAb();
        if (BombCoro != null)
        {
            StopCoroutine(BombCoro);
        }
        // The flag is cleared here because a stopped coroutine never reaches its own reset at the
        // end of the series.
        InBombCoro = false;
    }


    public override void TotalFailureAbility()
    {
        base.TotalFailureAbility();
        if (BombCoro != null)
        {
            StopCoroutine(BombCoro);
        }
    }


    protected override void FuncOnUpdate()
    {
        // Replaces the base update, and counts only for break-style work with a non-zero interval.
        if (BreakWorkFlag && BreakWorkTime != 0f)
        {
            //可以开始计时：图标全部初始化，不在计算状态
            if (CheckIfAllActIsReady() && !InBombCoro)
            {
                if (m_breakWorkPassTime < BreakWorkTime)
                {
                    m_breakWorkPassTime += Time.deltaTime;
                }
                else
                {
                    m_breakWorkPassTime = 0f;
                    //重新验证条件
                    CheckConditionOfWork();
                    if (ConditionOfWork)
                    {
                        PAbActualWork();
                    }
                }
            }

            //持续作用时间计时器
            ContinueWorkTimer();
        }
    }
}
