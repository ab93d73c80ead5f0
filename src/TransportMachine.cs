/*
 * Teleporter object with an animated base and pillar. A machine moves from Closed through Opening
 * and Idle to Approaching and Arrived, via ActiveTPMachine, Approaching, EnterIdleState and
 * EnterArrivedState, and interaction is allowed only while it is Idle or Arrived. A FixedTarget
 * machine sends the player to its paired machine, records the player's position and room on itself
 * and makes the target approach. An AnyTarget machine in Arrived sends the player back to its
 * recorded position. Both transport coroutines lock interaction, player actions and camera follow
 * for about 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransportMachine : InteractiveObj
{
    [Header("传送器相关")]
    [Tooltip("底座动画器")]
    public Animator BottomAnim;

    [Tooltip("柱子动画器")]
    public Animator PillarAnim;

    [Tooltip("柱子整体")]
    public GameObject PillarPart;

    [Tooltip("踩踏部分")]
    public Animator StepOnPart;

    [Tooltip("传送到的位置")]
    public Transform TransportTrans;

    [Tooltip("传送器类型")]
    public TypeOfTPMachine TPMachineType;

    /// <summary>
    /// 记录传送器所在下状态
    /// </summary>
    public StateOfTP TPState;

    /// <summary>
    /// 记录角色上次位置，用于任意出入传送器的情况
    /// </summary>
    protected Vector3 LastPosition;

    /// <summary>
    /// The room that is told the player entered after an AnyTarget return, and whose room mask is
    /// hidden when the return starts.
    /// </summary>
    protected DungeonRoom LastDungRoom;

    [Tooltip("1对1时对应传送器（若存在）")]
    public TransportMachine FixedTargetTPM;
    #region 内嵌枚举类型

    /// <summary>
    /// 传送器类型枚举
    /// </summary>
    public enum TypeOfTPMachine
    {
        AnyTarget,
        FixedTarget

    }

    /// <summary>
    /// 传送器状态枚举
    /// </summary>
    public enum StateOfTP
    {
        /// <summary>
        /// CloseTPMachine reaches Closed from any state. The other moves are each guarded: Opening
        /// only from Closed, Approaching only from Idle, and Idle again only from Arrived via
        /// ReturnIdleState.
        /// </summary>
        Closed,//未出现
        Opening,
        Idle,
        Approaching,
        Arrived
    }

    #endregion
    public override void Initial()
    {
        base.Initial();
        // The object holding BottomAnim must carry a TPMachineAnimEvent, which receives this
        // machine.
        BottomAnim.gameObject.GetComponent<TPMachineAnimEvent>().MyTPM = this;
    }
    public override void AssignRelativeRoom(DungeonRoom room)
    {
        base.AssignRelativeRoom(room);
        // PillarPart must carry a BasicObj; it is added to the room's render-sort list with the
        // room's other objects.
        RelativeDungRoom.NeedSortRenderObjList.Add(PillarPart.GetComponent<BasicObj>());
    }
    protected override bool CheckInteractCondition()
    {
        if (this.TPState == StateOfTP.Idle || this.TPState == StateOfTP.Arrived)
        {
            return true;
        }
        return false;
    }
    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
        switch (this.TPMachineType)
        {    
            case TypeOfTPMachine.AnyTarget:
                // AnyTarget in Idle starts no transport; only the Arrived state sends the player
                // back.
                switch (this.TPState)
                {
                    case StateOfTP.Idle:
                        break;
                    case StateOfTP.Arrived:
                        StartCoroutine(this.Transport(this.LastPosition));
                        break;
                }
                break;      
            case TypeOfTPMachine.FixedTarget:
                // FixedTarget does not check this machine's state here, since
                // CheckInteractCondition already limits interaction to Idle or Arrived.
                StartCoroutine(this.Transport(this.FixedTargetTPM));
                break;
        }
    }

    /// <summary>
    /// 任意出入传送器传送方法
    /// </summary>
    /// <param name="targetPos">目标传送器位置</param>
    /// <returns></returns>
    public IEnumerator Transport(Vector3 targetPos)
    {
        MainLevelScene.PlayerOnTransport = true;
        if (LastDungRoom && LastDungRoom.RoomMask)
        {
            LastDungRoom.RoomMask.SetActive(false);
        }
        if (RelativePlayer.CurrentWeapon)
        {
            RelativePlayer.CurrentWeapon.InterruptFire();
        }
        // Interaction is banned with this object as the source and lifted the same way at the end,
        // so bans from other sources still hold afterwards.
        this.ToggleInteractPermit(false, gameObject);
        //传送期间关闭地图显示，当前房间在开始传送时也不要显示
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);
        RelativePlayer.MoveOutRenderSort();
        MainLevelScene.PlayerSc.OnPlayerLeaveCurRoom();
        MainLevelScene.Instance.SpawnPlayerTransportEffect(TransportTrans.position);
        AudioManager.AudioMngIns.PlayTransportAwaySE(RelativePlayer.transform.position);
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
        // Timeline: 0.5 s after the start the camera jumps to the target. At 1.0 s the player is
        // placed there with z forced to 0, and at 1.5 s camera follow, interaction and actions
        // return.
        yield return new WaitForSeconds(0.5f);
        RelativePlayer.ResetMyCameraPos(targetPos);
        yield return new WaitForSeconds(0.5f);
        MainLevelScene.Instance.SpawnPlayerTransportEffect(targetPos);
        AudioManager.AudioMngIns.PlayTransportArriveSE(targetPos);
        RelativePlayer.AssignNewPosition(new Vector3(targetPos.x, targetPos.y, 0));
        RelativePlayer.MoveInRenderSort();
        if (LastDungRoom)
        {
            LastDungRoom.OnPlayerEnterRoom();
        }
        // Sets this machine back to Idle only if it is in Arrived; otherwise it does nothing.
        ReturnIdleState();
        yield return new WaitForSeconds(0.5f);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        this.ToggleInteractPermit(true, gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        //进入地图后根据显示条件判断是否是否允许显示小地图
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
        MainLevelScene.PlayerOnTransport = false;

    }
    /// <summary>
    /// 1对1传送器传送方法
    /// </summary>
    /// <param name="targetTP"></param>
    /// <returns></returns>
    public IEnumerator Transport(TransportMachine targetTP)
    {
        MainLevelScene.PlayerOnTransport = true;
        this.ToggleInteractPermit(false, gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);
        RelativePlayer.MoveOutRenderSort();
        MainLevelScene.PlayerSc.OnPlayerLeaveCurRoom();
        if (RelativePlayer.CurrentWeapon)//使用武器时被传送瞬间停止使用武器
        {
            RelativePlayer.CurrentWeapon.InterruptFire();
        }
        MainLevelScene.Instance.SpawnPlayerTransportEffect(TransportTrans.position);
        AudioManager.AudioMngIns.PlayTransportAwaySE(RelativePlayer.transform.position);
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
        // Recorded on this machine before the player moves, so these hold the departure point and
        // room.
        this.LastPosition = RelativePlayer.transform.position;
        this.LastDungRoom = RelativePlayer.RelativeDungRoom;
        
        yield return new WaitForSeconds(0.5f);
        RelativePlayer.ResetMyCameraPos(targetTP.TransportTrans.position);
        // The target starts its arrive animation only if it is Idle.
        targetTP.Approaching();
        yield return new WaitForSeconds(0.5f);
        MainLevelScene.Instance.SpawnPlayerTransportEffect(targetTP.TransportTrans.position);
        AudioManager.AudioMngIns.PlayTransportArriveSE(targetTP.transform.position);
        RelativePlayer.AssignNewPosition(new Vector3(targetTP.TransportTrans.position.x, targetTP.TransportTrans.position.y, 0));
        RelativePlayer.MoveInRenderSort();
        if (targetTP.RelativeDungRoom)
        {
            targetTP.RelativeDungRoom.OnPlayerEnterRoom();
        }
        // Resets this machine, the departure one, not the target.
        ReturnIdleState();
        yield return new WaitForSeconds(0.5f);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        this.ToggleInteractPermit(true, gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.PlayerOnTransport = false;
    }
    public override void ToggleInterTip(bool toggle)
    {
        //传送器在出现后才有交互提示

        if (toggle)
        {
            // Unlike the base, the tip shows only in Arrived, so an Idle machine still gets an
            // outline but no key tip.
            if (this.TPState == StateOfTP.Arrived)
            {
                if (InterTipPos && CanInteract && !m_SpawnedTip)
                {
                    this.m_SpawnedTip = BattleInfoShowMng.BIMInstance.SpawnInteractionKeyTip(InterTipPos.position);
                }
            }
        }
        else
        {
            if (m_SpawnedTip)
            {
                BattleInfoShowMng.BIMInstance.RecyleKeyTip(m_SpawnedTip);
                m_SpawnedTip = null;
            }
        }
    }

    public void TogglePillarRenderSort(bool toggle)
    {
        PillarPart.GetComponent<BasicObj>().ToggleRenderSort(toggle);
    }

    /// <summary>
    /// 记录上次位置和传送器所处房间
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="room"></param>
    public void RecordLastPosAndRoom(Vector3 pos, DungeonRoom room)
    {
        LastPosition = pos;
        // A null room keeps the previous room, while the position is still overwritten.
        if (room != null)
        {
            LastDungRoom = room;
        }
        
    }

    /// <summary>
    /// 激活传送器
    /// </summary>
    public void ActiveTPMachine()
    {
        // Calling it again while opening or open does nothing.
        if (TPState != StateOfTP.Closed)
        {
            return;
        }
        // Both animators get the Open flag; EnterIdleState clears it again.
        BottomAnim.SetBool("Open", true);
        PillarAnim.SetBool("Open", true);
        TPState = StateOfTP.Opening;
    }



    /// <summary>
    /// 传送到指定传送器
    /// </summary>
    public void Approaching()
    {
        if (this.TPState == StateOfTP.Idle)
        {
            BottomAnim.SetBool("Arrive", true);
            PillarAnim.SetBool("Arrive", true);
            TPState = StateOfTP.Approaching;
        }
    }
    /// <summary>
    /// 传送器到达时由动画回到空闲状态
    /// </summary>
    public void ReturnIdleState()
    {
        if (TPState == StateOfTP.Arrived)
        {
            BottomAnim.SetTrigger("Idle");
            PillarAnim.SetTrigger("Idle");
            TPState = StateOfTP.Idle;
        }
    }

    /// <summary>
    /// 关闭传送器
    /// </summary>
    public void CloseTPMachine()
    {
        // Jumps both animators straight to Closed from any state.
        BottomAnim.Play("Closed", 0);
        PillarAnim.Play("Closed", 0);
        TPState = StateOfTP.Closed;
    }
    /// <summary>
    /// 高亮
    /// </summary>
    /// <param name="toggle"></param>
    public override void ToggleOutLine(bool toggle)
    {
        // A Closed machine neither shows an outline nor animates the pillar.
        if (TPState == StateOfTP.Closed)
        {  
            return;
        }
        base.ToggleOutLine(toggle);
        if (toggle)
        {
            AnimatorStateInfo temInfo;
            temInfo = PillarAnim.GetCurrentAnimatorStateInfo(0);
            // If the pillar is partway through a Down-tagged state, the matching Up clip starts at
            // the mirrored time, so a drop that is 30% done starts the rise at 70%. An Approaching
            // machine is left alone.
            if (temInfo.IsTag("Down"))
            {
                if (TPState != StateOfTP.Approaching)
                {
                    switch (TPState)
                    {
                        case StateOfTP.Idle:
                            PillarAnim.Play("PillarUp_Normal", 0, 1f - temInfo.normalizedTime);
                            break;

                        case StateOfTP.Arrived:
                            PillarAnim.Play("PillarUp_Arrived", 0, 1f - temInfo.normalizedTime);
                            break;
                    }
                }
          
            }
            PillarAnim.SetBool("PlayerEnter", true);
            if (StepOnPart)
            {
                StepOnPart.SetBool("PlayerEnter", true);
            }
        }
        else
        {
            AnimatorStateInfo temInfo;
            temInfo = PillarAnim.GetCurrentAnimatorStateInfo(0);
            // The same mirroring applies in reverse to an Up-tagged state when the player leaves.
            if (temInfo.IsTag("Up"))
            {
                if (TPState != StateOfTP.Approaching)
                {
                    switch (TPState)
                    {
                        case StateOfTP.Idle:
                            PillarAnim.Play("PillarDown_Normal", 0, 1f - temInfo.normalizedTime);
                            break;

                        case StateOfTP.Arrived:
                            PillarAnim.Play("PillarDown_Arrived", 0, 1f - temInfo.normalizedTime);

                            break;
                    }
                }
                

            }
            PillarAnim.SetBool("PlayerEnter", false);
            if (StepOnPart)
            {
                StepOnPart.SetBool("PlayerEnter", false);
            }
        }
    }

    /// <summary>
    /// 动画打开完成后进入到Idle状态
    /// </summary>
    public void EnterIdleState()
    {
        // Clears Open and marks the machine Idle without checking the current state.
        this.BottomAnim.SetBool("Open",false);
        this.PillarAnim.SetBool("Open",false);
        TPState = StateOfTP.Idle;
    }
    /// <summary>
    /// 动画部署后进入Arrived状态
    /// </summary>
    public void EnterArrivedState()
    {
        // Clears Arrive and marks the machine Arrived without checking the current state, after
        // which the machine accepts interaction.
        this.BottomAnim.SetBool("Arrive", false);
        this.PillarAnim.SetBool("Arrive", false);
        TPState = StateOfTP.Arrived;
    }
    



}
