/*
 * Waits frame by frame in a coroutine until CheckTran comes within CheckDis of RecyclePosTran,
 * along one axis or by full distance. It then snaps CheckTran onto that axis or position and
 * either executes or fails TargetAction. The extra condition only requires both transforms to be
 * set. ExecuteAction starts the coroutine only when none is running. Failing or suspending this
 * action stops the coroutine and clears the handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Required Material:
/// TargetAction
/// Transform-RecyclePos
/// Transform-Check
/// </summary>
public class AbActTriggerExeOrFailActByPosCheck : BasicAbAction
{
    [Tooltip("检查方式")]
    public CONDITION_TYPE ConditionType = CONDITION_TYPE.CHECK_BOTH_HORIZONTAL_VERTICAL;
    [Tooltip("目标点")]
    public Transform RecyclePosTran;
    [Tooltip("目标点匹配检查对象")]
    public Transform CheckTran;
    [Tooltip("到达检测点后需要触发的行为")]
    public BasicAbAction TargetAction;
    [Tooltip("视为到达目的地的最大距离")]
    public float CheckDis = 0.1f;
    [Tooltip("行为的触发方式")]
    public TRIGGER_TYPE TriggerType;

    public enum CONDITION_TYPE
    {
        CHECK_HORIZONTAL,
        CHECK_VERTICAL,
        CHECK_BOTH_HORIZONTAL_VERTICAL,
    }

    public enum TRIGGER_TYPE
    {
        EXECUTE,
        FAIL,
    }

    protected Coroutine m_PosCheckCoro;
    float _dis;
    
    protected override bool CheckSpecificExtraCond()
    {
        if (CheckTran != null && RecyclePosTran != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void ExecuteAction()
    {
        // A second execution while a check is running is ignored rather than starting a parallel
        // check.
        if (m_PosCheckCoro == null)
        {
            m_PosCheckCoro = StartCoroutine(PosCheck());
        }
    }

    protected IEnumerator PosCheck()
    {
        switch (ConditionType)
        {
            case CONDITION_TYPE.CHECK_BOTH_HORIZONTAL_VERTICAL:
            do
            {
                // The test uses full 3D distance and is strict, so with CheckDis 0.1 a gap of
                // exactly 0.1 keeps waiting.
                _dis = Vector3.Distance(RecyclePosTran.position, CheckTran.position);
                if (_dis < CheckDis)
                {
                    CheckTran.position = RecyclePosTran.position;
                    // This break leaves the do-while loop, not the switch; the break after the
                    // loop then ends the case.
                    break;
                }
                else
                    yield return null;
            } while (true);
            break;
            case CONDITION_TYPE.CHECK_HORIZONTAL:
            do
            {
                // Only x is compared and only x is snapped, e.g. x 3.05 against a target of 3.0
                // with CheckDis 0.1 ends with x set to 3.0, while y and z are kept.
                _dis = Mathf.Abs(RecyclePosTran.position.x - CheckTran.position.x);
                if (_dis < CheckDis)
                {
                    CheckTran.position = new Vector3(RecyclePosTran.position.x, CheckTran.position.y, CheckTran.position.z);
                    break;
                }
                else
                    yield return null;
            } while (true);
            break;
            case CONDITION_TYPE.CHECK_VERTICAL:
            do
            {
                _dis = Mathf.Abs(RecyclePosTran.position.y - CheckTran.position.y);
                if (_dis < CheckDis)
                {
                    CheckTran.position = new Vector3(CheckTran.position.x, RecyclePosTran.position.y, CheckTran.position.z);
                    break;
                }
                else
                    yield return null;
            } while (true);
            break;
        }

        switch (TriggerType)
        {
            case TRIGGER_TYPE.EXECUTE:
                // This is reached only after the loop ends, so TargetAction is triggered once per
                // started check.
                TargetAction.ReadyToExeAction();
                break;
            case TRIGGER_TYPE.FAIL:
                TargetAction.FailureAction();
                break;
        }

        // Clearing the handle lets a later ExecuteAction start a new check.
        m_PosCheckCoro = null;
    }

    public override void FailureAction()
    {
        base.FailureAction();

        if (m_PosCheckCoro != null)
        {
            StopCoroutine(m_PosCheckCoro);
            m_PosCheckCoro = null;
        }
    }

    public override void SuspendAction()
    {
        base.SuspendAction();

        if (m_PosCheckCoro != null)
        {
            StopCoroutine(m_PosCheckCoro);
            m_PosCheckCoro = null;
        }
    }
}
