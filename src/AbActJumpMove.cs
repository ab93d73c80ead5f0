/*
 * Moves the owning avatar in a straight line to a chosen landing point over a computed duration,
 * while an animation curve raises the listed child parts and lowers the shadow to fake a vertical
 * arc. ExecuteAction picks the landing point, derives direction, speed and duration, records the
 * parts' original local positions, turns off the enemy's colliders and navigation agent, and
 * starts the JumpMove coroutine. JumpMove steps once per frame until the elapsed time passes the
 * duration. It then restores parts and colliders through RecoverFromJump, snaps the avatar to the
 * landing point and triggers the optional follow-up action. FailureAction and SuspendAction end
 * the jump early through CommonStop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AbActJumpMove : BasicAbAction
{
    public enum MOVE_TYPE
    {
        FIXED_TIME,
        FIXED_GROUND_SPEED
    }

    public enum END_POS_SELECTOR
    {
        NEAR_PLAYER,
        PLAYER_POS,
        ASSIGN_POS,
        RANDOM_IN_ROOM
    }

    [Header("")]
    [Tooltip("移动方式")]
    public MOVE_TYPE MoveType;
    [Tooltip("水平分量移动速度")]
    public float FixedGroundSpd;
    protected float m_ActuSpd;

    [Tooltip("固定移动时长")]
    public float FixedTime;
    protected float m_PassedTime;
    protected float m_MaxTime;

    protected Vector3 m_ActuMoveDir;

    [Tooltip("")]
    public END_POS_SELECTOR EndPosSelector;
    [Tooltip("指定落点用Transform")]
    public Transform EndPosAssignTran;
    [Tooltip("玩家附近选点用半径")]
    public float NearPlayRadius;
    [Tooltip("自身碰撞半径")]
    public float SelfColliderRadius;
    protected Vector3 m_FinalPos;

    [Tooltip("需要调整y分量变化表现的对象")]
    public List<Transform> NeedYOffsetList = new List<Transform>();
    protected List<Vector3> m_OriPosForYOffset = new List<Vector3>();
    [Tooltip("高度变化曲线（0-1）")]
    public AnimationCurve VertHeightCurve;

    [Tooltip("运动过程中用无敌buff")]
    public GameObject InviBuff;
    [Tooltip("")]
    public Transform ShadowPart;
    protected Vector3 m_OriShadownPos;
    protected Buff m_SpawnedInviBuff;

    protected Coroutine m_MoveCoro;

    [Tooltip("结束调用Act")]
    public BasicAbAction ActTriggerOnMoveEnd;


    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        m_PassedTime = 0;
        m_ActuSpd = 0;

        switch (EndPosSelector)
        {
            case END_POS_SELECTOR.ASSIGN_POS:
                m_FinalPos = EndPosAssignTran.transform.position;
                break;
            case END_POS_SELECTOR.NEAR_PLAYER:
                m_FinalPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(MainLevelScene.PlayerSc.transform.position, NearPlayRadius, SelfColliderRadius);
                break;
            case END_POS_SELECTOR.PLAYER_POS:
                m_FinalPos = MainLevelScene.PlayerSc.transform.position;
                // If the player's spot cannot fit this avatar's collider radius, the landing point
                // falls back to a random room ground position within one collider radius of the
                // player.
                if (!MyAvaOwner.RelativeDungRoom.IsRoomPosAvailable(m_FinalPos, SelfColliderRadius))
                {
                    m_FinalPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(MainLevelScene.PlayerSc.transform.position, SelfColliderRadius, SelfColliderRadius);
                }
                break;
            case END_POS_SELECTOR.RANDOM_IN_ROOM:
                Debug.LogError(" NOT COMPLETE YET ");
                break;
        }

        m_ActuMoveDir = m_FinalPos - MyAvaOwner.transform.position;
        // Z is dropped, so the direction stays in the XY plane.
        m_ActuMoveDir = new Vector3(m_ActuMoveDir.x, m_ActuMoveDir.y, 0);
        m_ActuMoveDir = m_ActuMoveDir.normalized;

        switch (MoveType)
        {
            case MOVE_TYPE.FIXED_TIME:
                m_MaxTime = FixedTime;
                // Example: a distance of 6 with FixedTime 2 gives a speed of 3 per second.
                m_ActuSpd = Vector3.Distance(m_FinalPos, MyAvaOwner.transform.position) / m_MaxTime;
                break;
            case MOVE_TYPE.FIXED_GROUND_SPEED:
                m_ActuSpd = FixedGroundSpd;
                // Example: a speed of 3 over a distance of 6 gives a duration of 2 seconds.
                m_MaxTime = Vector3.Distance(m_FinalPos, MyAvaOwner.transform.position) / m_ActuSpd;
                break;
        }

        m_OriShadownPos = ShadowPart.localPosition;

        // Cleared and refilled so index i lines up with NeedYOffsetList, which JumpMove and
        // RecoverFromJump both rely on.
        m_OriPosForYOffset.Clear();
        for (int i = 0; i < NeedYOffsetList.Count; i++)
        {
            m_OriPosForYOffset.Add(NeedYOffsetList[i].localPosition);
        }

        // Colliders and the navigation agent are off during the jump so the direct transform
        // movement below is not blocked or driven by the agent.
        if (MyEnemy)
        {
            MyEnemy.ToggleSelfLogicCollider(false);
            MyEnemy.ToggleSelfRigiCollider(false);
            MyEnemy.ToggleSelfBasePointCollider(false);
            MyEnemy.MyAgent.enabled = false;
        }

        // A second call while a jump is running resets timing and target but does not start
        // another coroutine.
        if (m_MoveCoro == null)
        {
            m_MoveCoro = StartCoroutine(JumpMove());
        }
    }


    protected IEnumerator JumpMove()
    {
        while (true)
        {
            MyAvaOwner.transform.position += m_ActuMoveDir * m_ActuSpd * Time.deltaTime;
            // The curve input is elapsed time over duration, which can go slightly above 1 on the
            // last frame.
            float _yOffsetThisTime = VertHeightCurve.Evaluate(m_PassedTime / m_MaxTime);

            // The shadow sinks by the same amount the parts rise, and its local X and Z are reset
            // to 0.
            ShadowPart.localPosition = new Vector3(0, m_OriShadownPos.y - _yOffsetThisTime, 0);

            for (int i = 0; i < NeedYOffsetList.Count; i++)
            {
                NeedYOffsetList[i].transform.localPosition = new Vector3(m_OriPosForYOffset[i].x, _yOffsetThisTime + m_OriPosForYOffset[i].y, 0);
            }

            m_PassedTime += Time.deltaTime;
            // The frame that crosses the duration has already moved, so the snap to m_FinalPos
            // afterwards removes any overshoot.
            if (m_PassedTime > m_MaxTime)
            {
                break;
            }

            yield return null;
        }

        // Cleared before recovery, so a later CommonStop does not restore the jump state a second
        // time.
        m_MoveCoro = null;

        RecoverFromJump();
        MyAvaOwner.transform.position = m_FinalPos;

        if (ActTriggerOnMoveEnd != null)
        {
            ActTriggerOnMoveEnd.ReadyToExeAction();
        }
    }

    //跳跃中关闭的碰撞与寻路复原，偏移部件与影子归位
    protected void RecoverFromJump()
    {
        if (MyEnemy)
        {
            MyEnemy.ToggleSelfLogicCollider(true);
            MyEnemy.ToggleSelfRigiCollider(true);
            MyEnemy.ToggleSelfBasePointCollider(true);
            MyEnemy.MyAgent.enabled = true;
        }

        for (int i = 0; i < NeedYOffsetList.Count; i++)
        {
            NeedYOffsetList[i].transform.localPosition = m_OriPosForYOffset[i];
        }
        ShadowPart.localPosition = m_OriShadownPos;
    }

    public override void FailureAction()
    {
        CommonStop();

        base.FailureAction();
    }

    public override void SuspendAction()
    {
        CommonStop();

        base.SuspendAction();
    }

    protected void CommonStop()
    {
        // Recovery runs only while a jump is in progress; a jump that finished normally has
        // already recovered.
        if (m_MoveCoro != null)
        {
            StopCoroutine(m_MoveCoro);
            m_MoveCoro = null;
            RecoverFromJump();
        }

        // The buff is removed only while the enemy is still alive.
        if (m_SpawnedInviBuff && MyEnemy && MyEnemy.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
        {
            MyEnemy.RemoveBuffByIns(m_SpawnedInviBuff, Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedInviBuff = null;
        }
    }
}
