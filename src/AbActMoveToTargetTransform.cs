/*
 * Moves an enemy owner to a target transform, either along the corners of a navigation path or in
 * a straight line, writing the transform while its agent is off. CheckSpecificExtraCond enables
 * the agent and computes the path. ExecuteAction reads that path, so the condition check has to
 * run first. On arrival the coroutine fires an optional follow-up action and can re-enable the
 * agent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AbActMoveToTargetTransform : BasicAbAction
{
    [Tooltip("目标点")] public Transform TargetTran;
    /// <summary>
    /// When true, speed is reread from the owner every frame; otherwise MoveSpeed is fixed at
    /// execution.
    /// </summary>
    [Tooltip("是否使用角色移动速度")] public bool UseOwnerMoveSpeed = true;
    [SerializeField, Tooltip("")] public bool m_UseNavPath = true;
    [Tooltip("移动速度")] public float MoveSpeed;
    [Tooltip("移动结束后行为")] public BasicAbAction OnMoveCompleteAct;
    [Tooltip("")] public bool ReopenAgentAfterComplete;

    protected float m_ActuMoveSpd;

    protected NavMeshPath m_PathCarrier;
    protected Vector3[] m_Path;
    protected int m_CurIndex;

    protected Coroutine m_MoveCoro;

    protected Vector3 m_MoveDisThisTime;
    protected Vector3 m_MoveDir;
    protected bool m_StartSideFlagX;
    protected bool m_StartSideFlagY;
   
    /// <summary>
    /// Enables the agent and fills m_PathCarrier; a missing target or a failed path query fails the
    /// condition.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        MyEnemy.MyAgent.enabled = true;
        m_PathCarrier = new NavMeshPath();
        if (!TargetTran)
        {
            return false;
        }
        if (MyEnemy.GetPath(TargetTran.position, m_PathCarrier))
        {
            return true;
        }

        return false;

    }
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        MyEnemy.MyAgent.enabled = false;
        if (!UseOwnerMoveSpeed)
        {
            m_ActuMoveSpd = MoveSpeed;
        }

        if (m_MoveCoro == null)
        {
            // Index 1 skips corner 0, the path's start, so the path needs at least two corners.
            m_CurIndex = 1;
            m_MoveDir = (m_PathCarrier.corners[m_CurIndex] - MyAvaOwner.transform.position).normalized;
            m_MoveCoro = StartCoroutine(StartMove());
        }
    }

    protected IEnumerator StartMove()
    {
        if (m_UseNavPath)
        {
            while (m_CurIndex < m_PathCarrier.corners.Length)
            {
                if (UseOwnerMoveSpeed)
                {
                    m_ActuMoveSpd = MyAvaOwner.CurMoveSpeed;
                }
                m_MoveDisThisTime = m_ActuMoveSpd * m_MoveDir * Time.deltaTime;
                // An angle of 170 degrees or more from the heading to the corner, seen from the
                // next position, means this step would reach or pass the corner. The owner then
                // snaps onto the corner and turns toward the next one.
                if (Vector3.Angle(m_PathCarrier.corners[m_CurIndex] - (m_MoveDisThisTime + MyAvaOwner.transform.position), m_MoveDir) >= 180 - 10)
                {
                    MyAvaOwner.transform.position = m_PathCarrier.corners[m_CurIndex];
                    m_CurIndex++;
                    if (m_CurIndex < m_PathCarrier.corners.Length)
                    {
                        m_MoveDir = (m_PathCarrier.corners[m_CurIndex] - MyAvaOwner.transform.position).normalized;
                    }
                }
                else
                {
                    MyAvaOwner.transform.position += m_MoveDisThisTime;
                }
                yield return null;
            }
        }
        else
        {
            // Straight mode records, per axis, which side of the target the owner starts on. A
            // flip on either axis after a step means it overshot, which ends the loop before the
            // final snap onto the target.
            Vector3 direction = TargetTran.position - MyAvaOwner.transform.position;
            m_StartSideFlagX = direction.x > 0 ? true : false;
            m_StartSideFlagY = direction.y > 0 ? true : false;
            direction = direction.normalized;
            while (Vector3.Distance(MyAvaOwner.transform.position, TargetTran.position) > 0.1f)
            {
                if (UseOwnerMoveSpeed)
                {
                    m_ActuMoveSpd = MyAvaOwner.CurMoveSpeed;
                }
                m_MoveDisThisTime = m_ActuMoveSpd * direction * Time.deltaTime;
                MyAvaOwner.transform.position += m_MoveDisThisTime;
                Vector3 tempV3 = TargetTran.position - MyAvaOwner.transform.position;
                if (tempV3.x > 0 != m_StartSideFlagX || tempV3.y > 0 != m_StartSideFlagY)
                {
                    break;
                }
                yield return null;
            }
            MyAvaOwner.transform.position = TargetTran.position;
        }
        m_MoveCoro = null;
        if (OnMoveCompleteAct)
        {
            OnMoveCompleteAct.ReadyToExeAction();
        }

        if (ReopenAgentAfterComplete)
        {
            MyEnemy.MyAgent.enabled = true;
        }

    }
    /// <summary>
    /// Stopping the coroutine also skips the follow-up action and the agent reopening.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();
        if (m_MoveCoro != null)
        {
            StopCoroutine(m_MoveCoro);
            m_MoveCoro = null;
        }
    }
    public override void SuspendAction()
    {
        base.SuspendAction();
        if (m_MoveCoro != null)
        {
            StopCoroutine(m_MoveCoro);
            m_MoveCoro = null;
        }
    }



}
