/*
 * Runs a heat-dissipation skill: starting it readies the dissipation action and starts a per-frame
 * coroutine, which ends the skill as soon as the heat condition fails while the player holds a
 * weapon. Completing or suspending the skill fails the action, and only suspension or a failed
 * check stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 系列 - HE 散热端
/// 技能二
/// </summary>
public class AAb_DBreathHE2 : BasicBEActiveAb
{

    //需要智能检测的 热量条件
    [Tooltip("执行行为的最低热量需求")]
    public float MinHeatValue;

    [Tooltip("每秒热量减少量")]
    public float DissHeatPreSec;

    [Tooltip("散热行为")]
    public AbActKeepBreakExeAct DissHeatAct;
    [Tooltip("热量条件检测")]
    public AbActCondt.AbActCondition HeatCheck;


    [Tooltip("行为终止行为")]
    public Act_BodyEqPlayTargetAnim ActEndAct;

    protected Coroutine m_OnCheckCor;


    protected override void ExecuteActiveAb()
    {
        base.ExecuteActiveAb();

        //开启update
        if (m_OnCheckCor == null)
        {
            // The null check stops repeated executions from starting a second watcher while one is
            // still running.
            m_OnCheckCor = StartCoroutine(OnWorkingCheck());
        }

        DissHeatAct.ReadyToExeAction();

    }

    public override void CompleteActiveAb()
    {
        base.CompleteActiveAb();

        DissHeatAct.FailureAction();
    }


    public override void SuspendAbility()
    {
        base.SuspendAbility();

        DissHeatAct.FailureAction();

        if (m_OnCheckCor != null)
        {
            StopCoroutine(m_OnCheckCor);
            m_OnCheckCor = null;
        }

    }

    protected IEnumerator OnWorkingCheck()
    {
        while (true)
        {

            // Yielding first means the heat condition is first read one frame after the skill
            // starts.
            yield return null;

            //热量状态检测
            if(MyPlayerOwner.CurrentWeapon == true)
            {

                if(HeatCheck.IfPassCond == false)       //热量不满足时，直接结束行为
                {
                    EnterSkillEndByOutside();
                    DissHeatAct.FailureAction();

                    if (m_OnCheckCor != null)
                    {
                        StopCoroutine(m_OnCheckCor);
                        m_OnCheckCor = null;
                    }
                }

            }




        }
    }






}
