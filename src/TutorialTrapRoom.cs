/*
 * Drives a laser trap that sweeps from StartPos toward EndPos. StartRayTrap resets the trap and
 * waits WaitTimeBeforeMove, then Update moves it each frame, its speed rising from TrapMoveOriSpd
 * by TrapMoveAcce per second up to TrapMoveMaxSpd. StopRayTrap switches it off and tweens it back
 * to StartPos over TrapBackTime. Both use StopMoveProcess, which cancels a pending delayed start,
 * a running return tween and the per-frame movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 教学关 陷阱房间类
/// </summary>
public class TutorialTrapRoom : BasicTutorialRoom
{
    [Header("教程陷阱房")]
    [Tooltip("玩家入场位置")]
    public Transform PlayerStartPos;
    [Tooltip("激光陷阱开始移动前时间")]
    public float WaitTimeBeforeMove = 0.5f;
    [Tooltip("激光初始速度")]
    public float TrapMoveOriSpd = 4f;
    [Tooltip("激光最大速度")]
    public float TrapMoveMaxSpd = 10f;
    [Tooltip("激光移动加速度")]
    public float TrapMoveAcce = 2.6f;
    protected Vector3 TrapMoveVec = Vector3.right;
    [Tooltip("激光陷阱返回时间")]
    public float TrapBackTime = 4f;

    [Tooltip("")]
    public BasicTrap MyRayTrap;
    protected bool RayTrapMoveFlag;
    protected float TrapCurSpd;
    [Tooltip("起点")]
    public Transform StartPos;
    [Tooltip("终点")]
    public Transform EndPos;
    [Tooltip("TrailObj")]
    public GameObject TrapTrail;
    protected Tweener TrapMoveTw;
    protected Coroutine StartTrapMoveCoro;
    public override void InitRoomData()
    {
        base.InitRoomData();
        TutorialManager.TutorialMngIns.AssignMyTrapRoom(this);
    }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        // Entering the room shuts all of its doors.
        SetRoomAllDoorsClosed();
    }
    protected override void Update()
    {
        base.Update();
        if (RayTrapMoveFlag)
        {
            TrapMovingToEndPos();
        }

    }

    public void StartRayTrap()
    {
        // Cancelling earlier movement first means a restart during a sweep or a return begins
        // again from StartPos.
        StopMoveProcess();
        MyRayTrap.transform.position = StartPos.position;
        MyRayTrap.EnterWork();

        StartTrapMoveCoro = StartCoroutine(DelayMoveTrap());
    }
    IEnumerator DelayMoveTrap()
    {
        RayTrapMoveFlag = false;
        yield return new WaitForSeconds(WaitTimeBeforeMove);
        // The direction is taken from the two markers on each run, so moving them in the scene
        // changes the sweep path.
        TrapMoveVec = (EndPos.position - StartPos.position).normalized;
        TrapCurSpd = TrapMoveOriSpd;
        RayTrapMoveFlag = true;

        TrapTrail.SetActive(true);
    }
    protected void TrapMovingToEndPos()
    {
        // Example with the defaults: speed starts at 4, grows by 2.6 per second and reaches the
        // cap of 10 after about 2.3 s.
        TrapCurSpd += TrapMoveAcce * Time.deltaTime;
        if (TrapCurSpd > TrapMoveMaxSpd)
        {
            TrapCurSpd = TrapMoveMaxSpd;
        }
        MyRayTrap.transform.position += TrapMoveVec * TrapCurSpd * Time.deltaTime;

        // Movement ends once the trap is at or past EndPos on the x axis, or within 0.5 units of
        // it, whichever comes first.
        if ((EndPos.position - MyRayTrap.transform.position).x <= 0)
        {
            RayTrapMoveFlag = false;
        }

        if (Vector3.Distance(MyRayTrap.transform.position, EndPos.position) <= 0.5f)
        {
            RayTrapMoveFlag = false;
        }
    }

    public void StopRayTrap()
    {
        //retreat 的移动结束后自动向后退退回去
        MyRayTrap.TrapAbilitiesList[0].TrapActions[2].ReadyToExeAction();
        MyRayTrap.QuitWork();
        StopMoveProcess();
        StartCoroutine(DelayBackToStartPos());
        TrapTrail.SetActive(false);
    }
    IEnumerator DelayBackToStartPos()
    {
        yield return new WaitForSeconds(WaitTimeBeforeMove);
        // The DOTween tween is kept in TrapMoveTw so that StopMoveProcess can kill it.
        TrapMoveTw = MyRayTrap.transform.DOMove(StartPos.position, TrapBackTime);
    }
    void StopMoveProcess()
    {
        RayTrapMoveFlag = false;
        TrapCurSpd = TrapMoveOriSpd;
        if (StartTrapMoveCoro != null)
        {
            StopCoroutine(StartTrapMoveCoro);
            StartTrapMoveCoro = null;
        }
        if (TrapMoveTw != null)
        {
            TrapMoveTw.Kill();
            TrapMoveTw = null;
        }
    }
}
