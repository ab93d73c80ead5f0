/*
 * Moves a transform toward a target transform at a fixed speed in a coroutine, using only the XY
 * direction, then snaps it onto the target and triggers an optional follow-up action. The start
 * position is stored on each execute, so that failure or suspension can put the object back and
 * stop the coroutine.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbActMoveToTargetPos : BasicAbAction
{
    [Tooltip("直接移动对象")]
    public Transform TranToMove;

    [Tooltip("移动目标终点")]
    public Transform TargetPos;

    [Tooltip("移动速度")]
    public float MoveSpd;

    [Tooltip("移动结束后行为")]
    public BasicAbAction ActAfterMoveComplete;

    protected Vector3 m_MoveDir;
    protected Coroutine m_MoveCoro;

    [Tooltip("被打断或终止时是否复原位置")]
    public bool ResetPosOnFailOrSus = true;
    protected Vector3 m_OriPos;

    protected override void ExecuteAction()
    {
        m_OriPos = TranToMove.position;
        base.ExecuteAction();
        // A running move is not restarted. A repeated execute still overwrites m_OriPos, so a
        // later reset returns the object to where it was at that latest call.
        if (m_MoveCoro == null)
        {
            m_MoveDir = (TargetPos.position - TranToMove.position);
            m_MoveDir = new Vector3(m_MoveDir.x, m_MoveDir.y, 0f).normalized;
            m_MoveCoro = StartCoroutine(Move());
        }
    }

    protected System.Collections.IEnumerator Move()
    {
        do
        {
            yield return null;
            TranToMove.position += m_MoveDir * Time.deltaTime * MoveSpd;
        }
        while (Vector3.Angle(m_MoveDir, TargetPos.position - TranToMove.position) <= 90f);
        TranToMove.position = TargetPos.position;
        m_MoveCoro = null;

        if(ActAfterMoveComplete)
        {
            ActAfterMoveComplete.ReadyToExeAction();
        }
    }

    public override void FailureAction()
    {
        base.FailureAction();
        if (ResetPosOnFailOrSus)
            TranToMove.position = m_OriPos;
        if (m_MoveCoro != null)
        {
            StopCoroutine(m_MoveCoro);
            m_MoveCoro = null;
        }
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
        if (ResetPosOnFailOrSus)
            TranToMove.position = m_OriPos;
        if (m_MoveCoro != null)
        {
            StopCoroutine(m_MoveCoro);
            m_MoveCoro = null;
        }
    }
}
