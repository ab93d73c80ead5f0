/*
 * Moves a transform along one axis toward the player's x or y plus EndOffset, one step per frame,
 * between MinPos and MaxPos. CheckSpecificExtraCond resolves the moved transform, either
 * EffectTran or the enemy's own. ExecuteAction starts PosCheck if it is not already running.
 * PosCheck disables the enemy's nav agent, steps until the transform reaches the target, then
 * triggers ActOnEnd. FailureAction and SuspendAction stop the coroutine without triggering
 * ActOnEnd; the agent is turned back on only when ReopenAgentAfterComplete is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActTrackPlayerInCoordinate : BasicAbAction
{
    public enum TRACK_COORDINATE
    {
        HOR,
        VERT
    }

    [Tooltip("进行追踪移动的坐标轴")]
    public TRACK_COORDINATE TracklCoordinate;
    /// <summary>
    /// Added to the player's coordinate to form the target; player x 4 with EndOffset -1 gives a
    /// target of 3.
    /// </summary>
    [Tooltip("判断到位的偏移量")]
    public float EndOffset;
    [Tooltip("是否使用敌人默认速度")]
    public bool UseSelfSpeed = true;
    [Tooltip("会被该行为移动的Transform组件")]
    public Transform EffectTran;
    protected Transform m_EffectTran;
    [Tooltip("指定的自定义速度")]
    public float CustomMoveSpd;
    /// <summary>
    /// Within this distance of the target, the transform snaps onto it and tracking ends.
    /// </summary>
    [Tooltip("视为完成跟随的最大距离")]
    public float CondDis = 0.1f;

    /// <summary>
    /// MinPos and MaxPos bound the target on the tracked axis; the target must lie strictly between
    /// them for direct tracking.
    /// </summary>
    [Tooltip("最大移动点位")]
    public Transform MaxPos;
    [Tooltip("最小移动点位")]
    public Transform MinPos;

    [Tooltip("结束时触发行为")]
    public BasicAbAction ActOnEnd;
    [Tooltip("行为结束后是否重新打开寻路")]
    public bool ReopenAgentAfterComplete;

    protected Coroutine m_PosCheckCoro;

    /// <summary>
    /// Read on every frame, so changes to the enemy's current speed apply while tracking.
    /// </summary>
    protected float m_MoveSpd
    {
        get
        {
            if (UseSelfSpeed)
            {
                return MyEnemy.CurMoveSpeed;
            }
            else
            {
                return CustomMoveSpd;
            }
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        // Resolved before each execution, so PosCheck has the transform it moves.
        m_EffectTran = EffectTran ? EffectTran : MyEnemy.transform;

        return base.CheckSpecificExtraCond();
    }

    protected override void ExecuteAction()
    {
        // Prevents a second execution from starting a parallel coroutine while one is still
        // tracking.
        if (m_PosCheckCoro == null)
        {
            m_PosCheckCoro = StartCoroutine(PosCheck());
        }
    }

    protected IEnumerator PosCheck()
    {
        // The agent stays disabled for the whole track.
        if (MyEnemy && MyEnemy.MyAgent)
        {
            MyEnemy.MyAgent.enabled = false;
        }

        float _dis;
        float _moveDisThisFrame;
        float _unAbsDis;

        float _offsetPos;

        switch (TracklCoordinate)
        {
            case TRACK_COORDINATE.HOR:
                while (true)
                {
                    // The target is recomputed every frame, so it follows a moving player.
                    _offsetPos = MainLevelScene.PlayerSc.transform.position.x + EndOffset;
                    _unAbsDis = m_EffectTran.position.x - _offsetPos;
                    _dis = Mathf.Abs(_unAbsDis);

                    if (_dis < CondDis)
                    {
                        m_EffectTran.position = new Vector3(_offsetPos, m_EffectTran.position.y, m_EffectTran.position.z);
                        break;
                    }
                    // Step length for this frame; speed 4 and deltaTime 0.02 give 0.08.
                    _moveDisThisFrame = Time.deltaTime * m_MoveSpd;


                    // Direct tracking moves one step toward the target, or snaps and finishes when
                    // the step would overshoot. Example: position 5, target 8 and step 0.08 give
                    // _unAbsDis -3, so x becomes 5.08.
                    if (_offsetPos > MinPos.position.x && _offsetPos < MaxPos.position.x)
                    {
                        if (_unAbsDis > 0)
                        {
                            if (_moveDisThisFrame > _dis)
                            {
                                m_EffectTran.position = new Vector3(_offsetPos, m_EffectTran.position.y, m_EffectTran.position.z);
                                break;
                            }
                            else
                            {
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x - _moveDisThisFrame, m_EffectTran.position.y, m_EffectTran.position.z);
                            }
                        }
                        else
                        {
                            if (_moveDisThisFrame > _dis)
                            {
                                m_EffectTran.position = new Vector3(_offsetPos, m_EffectTran.position.y, m_EffectTran.position.z);
                                break;
                            }
                            else
                            {
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x + _moveDisThisFrame, m_EffectTran.position.y, m_EffectTran.position.z);
                            }
                        }
                    }
                    else
                    {
                        // When the target is outside the bounds, the coordinate is lowered toward
                        // MinPos if the target is nearer it, otherwise raised toward MaxPos, by
                        // the smaller of the step and the distance to that bound. The loop does
                        // not end here: with Min 0, Max 10 and target 12, the transform parks at
                        // 10 and waits until the target returns in range or within CondDis.
                        if (Mathf.Abs(_offsetPos - MaxPos.position.x) > Mathf.Abs(_offsetPos - MinPos.position.x))
                        {
                            _dis = Mathf.Abs(m_EffectTran.position.x - MinPos.position.x);
                            _dis = _dis <= _moveDisThisFrame ? _dis : _moveDisThisFrame;
                            m_EffectTran.position = new Vector3(m_EffectTran.position.x - _dis, m_EffectTran.position.y, m_EffectTran.position.z);
                        }
                        else
                        {
                            _dis = Mathf.Abs(m_EffectTran.position.x - MaxPos.position.x);
                            _dis = _dis <= _moveDisThisFrame ? _dis : _moveDisThisFrame;
                            m_EffectTran.position = new Vector3(m_EffectTran.position.x + _dis, m_EffectTran.position.y, m_EffectTran.position.z);
                        }
                    }

                    yield return null;
                }
                break;
            case TRACK_COORDINATE.VERT:
                while (true)
                {
                    // Same stepping as the horizontal case, on the y axis.
                    _offsetPos = MainLevelScene.PlayerSc.transform.position.y + EndOffset;
                    _unAbsDis = m_EffectTran.position.y - _offsetPos;
                    _dis = Mathf.Abs(_unAbsDis);

                    if (_dis < CondDis)
                    {
                        m_EffectTran.position = new Vector3(m_EffectTran.position.x, _offsetPos, m_EffectTran.position.z);
                        break;
                    }
                    _moveDisThisFrame = Time.deltaTime * m_MoveSpd;

                    if (_offsetPos > MinPos.position.y && _offsetPos < MaxPos.position.y)
                    {
                        if (_unAbsDis > 0)
                        {
                            if (_moveDisThisFrame > _dis)
                            {
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x, _offsetPos, m_EffectTran.position.z);
                                break;
                            }
                            else
                            {
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x, m_EffectTran.position.y - _moveDisThisFrame, m_EffectTran.position.z);
                            }
                        }
                        else
                        {
                            if (_moveDisThisFrame > _dis)
                            {
                                Debug.LogError("bug check");
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x, _offsetPos, m_EffectTran.position.z);
                                break;
                            }
                            else
                            {
                                m_EffectTran.position = new Vector3(m_EffectTran.position.x, m_EffectTran.position.y + _moveDisThisFrame, m_EffectTran.position.z);
                            }
                        }
                    }
                    else
                    {
                        if (Mathf.Abs(_offsetPos - MaxPos.position.y) > Mathf.Abs(_offsetPos - MinPos.position.y))
                        {
                            _dis = Mathf.Abs(m_EffectTran.position.y - MinPos.position.y);
                            _dis = _dis <= _moveDisThisFrame ? _dis : _moveDisThisFrame;
                            m_EffectTran.position = new Vector3(m_EffectTran.position.x, m_EffectTran.position.y - _dis, m_EffectTran.position.z);
                        }
                        else
                        {
                            _dis = Mathf.Abs(m_EffectTran.position.y - MaxPos.position.y);
                            _dis = _dis <= _moveDisThisFrame ? _dis : _moveDisThisFrame;
                            m_EffectTran.position = new Vector3(m_EffectTran.position.x, m_EffectTran.position.y + _dis, m_EffectTran.position.z);
                        }
                    }

                    yield return null;
                }
                break;
            default:
                break;
        }

        // Reached only once the target is reached, not when tracking is stopped by failure or
        // suspension.
        if (ActOnEnd)
        {
            ActOnEnd.ReadyToExeAction();
        }

        m_PosCheckCoro = null;
        // Without this flag, the enemy's agent stays disabled after tracking.
        if (ReopenAgentAfterComplete)
        {
            MyEnemy.MyAgent.enabled = true;
        }
    }

    /// <summary>
    /// Stops tracking without triggering ActOnEnd.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();

        if (m_PosCheckCoro != null)
        {
            StopCoroutine(m_PosCheckCoro);
            m_PosCheckCoro = null;
        }
        if (ReopenAgentAfterComplete)
        {
            MyEnemy.MyAgent.enabled = true;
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
        if (ReopenAgentAfterComplete)
        {
            MyEnemy.MyAgent.enabled = true;
        }
    }

}
