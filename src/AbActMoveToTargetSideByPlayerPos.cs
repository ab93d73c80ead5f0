/*
 * Moves an enemy horizontally to the side away from the player, optionally waits, then walks it
 * back to a default point and hands off to a follow-up action. CheckExeCondition picks the side
 * and direction and resets the turn state. ExecuteAction starts MoveAndCheck, whose first leg
 * starts WaitForNextMove, which restarts MoveAndCheck for the return leg. FailureAction and
 * SuspendAction stop both coroutines and clear their handles.
 */
using ExcelDataReader;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActMoveToTargetSideByPlayerPos : BasicAbAction
{

    [Header("移动相关")]
    [Tooltip("移动速度")]
    public float MoveSpd = 10f;
    [Tooltip("到达目标点后折返前等待时长")]
    public float WaitTime = 0;

    /// <summary>
    /// Sign of the per-frame x step: -1 moves left, +1 moves right.
    /// </summary>
    protected float m_AccParam = 1f;

    [HideInInspector]
    public Transform LeftsidePos;
    [HideInInspector]
    public Transform RightsidePos;
    [HideInInspector]
    public Transform DefaultPos;

    protected Transform m_TargetPosThisTime = null;

    /// <summary>
    /// False during the outbound leg and true once the return leg is under way; MoveAndCheck reads
    /// it to choose between waiting and finishing.
    /// </summary>
    protected bool m_OneTurnEnd = false;

    public BasicAbAction OnMoveEndAct = null;

    protected Coroutine m_CoroMoveAndCheck = null;
    protected float m_CurDisWithTargetPos;

    public override void CheckExeCondition()
    {
        base.CheckExeCondition();

        if(MyEnemy.transform.position.x > MainLevelScene.PlayerSc.transform.position.x)
        {
            m_TargetPosThisTime = LeftsidePos;
            m_AccParam = -1f;
        }
        else
        {
            m_TargetPosThisTime = RightsidePos;
            m_AccParam = 1f;
        }

        m_OneTurnEnd = false;
        _passedTime = 0;

    }


    protected override void ExecuteAction()
    {
        
        base.ExecuteAction();

        // The null check keeps a repeated ExecuteAction from starting a second movement loop.
        if(m_CoroMoveAndCheck == null)
        {
            m_CoroMoveAndCheck = StartCoroutine(MoveAndCheck());
        }
    }

    public override void FailureAction()
    {
        base.FailureAction();

        if(m_CoroMoveAndCheck != null)
        {
            StopCoroutine(m_CoroMoveAndCheck);
            m_CoroMoveAndCheck = null;
        }

        if(m_CoroWaitCoro != null)
        {
            StopCoroutine(m_CoroWaitCoro);
            m_CoroWaitCoro = null;
        }
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
        
        if(m_CoroMoveAndCheck != null)
        {
            StopCoroutine(m_CoroMoveAndCheck);
            m_CoroMoveAndCheck = null;
        }

        if(m_CoroWaitCoro != null)
        {
            StopCoroutine(m_CoroWaitCoro);
            m_CoroWaitCoro = null;
        }
    }

    

    protected IEnumerator MoveAndCheck()
    {  

        m_CurDisWithTargetPos = Mathf.Abs(m_TargetPosThisTime.position.x - MyEnemy.transform.position.x);


        // Only x is compared. With MoveSpd 10 and a 0.02 s frame the step is 0.2, so the loop
        // stops once within 0.5 units, short of the exact point.
        while(m_CurDisWithTargetPos >= 0.5f)
        {

            yield return null;  

            var _newPos = new Vector3(m_AccParam * Time.deltaTime * MoveSpd + MyEnemy.transform.position.x , MyEnemy.transform.position.y, 0);
            MyEnemy.transform.position = _newPos;


            m_CurDisWithTargetPos = Mathf.Abs(m_TargetPosThisTime.position.x - MyEnemy.transform.position.x);

        }

        if(m_TargetPosThisTime == LeftsidePos)
        {
            m_AccParam *= -1f;
        }
        else
        {
            m_AccParam *= -1f;
        }

        m_TargetPosThisTime = DefaultPos;
        m_CoroMoveAndCheck = null;

        if(m_OneTurnEnd == false)
        {

            // This runs on the first leg only. m_OneTurnEnd is set true below before the return
            // leg can finish, so that leg ends in the else branch.
            m_CoroWaitCoro = StartCoroutine(WaitForNextMove());


        }
        else
        {

            // Snapping to DefaultPos removes the remainder of up to 0.5 units left by the loop
            // before the follow-up action is triggered.
            MyEnemy.transform.position = DefaultPos.position;
            OnMoveEndAct.ReadyToExeAction();

        }


        
        m_OneTurnEnd = true;

    }


    protected Coroutine m_CoroWaitCoro = null;
    private float _passedTime;

    protected IEnumerator WaitForNextMove()
    {
        while(_passedTime < WaitTime)
        {
            yield return null;
            _passedTime += Time.deltaTime;
        }

        m_CoroWaitCoro = null;

        m_CoroMoveAndCheck = StartCoroutine(MoveAndCheck());
    }

}
