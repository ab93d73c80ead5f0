/*
 * Marker that a MiniAC ability places at its target point to guide its flying units. While Actived
 * it follows a live target found by its radar, and once all units are released it counts its
 * lifetime and checks its distance to the weapon. When the lifetime ends or the distance reaches
 * MaxReturnDistance, ReturnToBase hides it under the equipment owner, sends every active unit
 * home, and enters Waiting. In Waiting a return countdown runs, and when it ends all units are
 * force-recycled unless CancleReturnTimer stops it first.
 */
using System.Collections.Generic;
using UnityEngine;
using BodyEqAAb;


public class FlightFlagOfAC : MonoBehaviour
{
    /// <summary>
    /// 飞行标记的状态
    /// </summary>
    public enum FlightFlagState
    {
        Null,
        Waiting,
        Actived
    }

    public AAb_MiniAC MiniACAb;

    [HideInInspector]
    public GameObject CurrentTargetObj;
    [HideInInspector]
    public BasicAvatar CurTargetAva;

    [HideInInspector]
    public bool FollowTarget = true;

    public FlightFlagState WorkState;

    public List<Enemy> DiscoveredObjList = new List<Enemy>();

    /// <summary>
    /// Lifetime in seconds. InitData replaces the 15 default with the ability's FlightFlagLastTime.
    /// </summary>
    protected float CurLastTime = 15;

    [Tooltip("搜敌半径")]
    public float SearchRadius;

    [Tooltip("雷达组件")]
    public RadarDetecter MyRadar;
 
    public GameObject MySprite;
    public Animator MyAnimator;




    protected float m_tempClosestDis;
    protected GameObject m_tempClosestGo;

    protected float m_TotalPassedTime;
    protected bool m_IfOverTime;

    /// <summary>
    /// Set once the followed target is no longer alive, so the radar restarts only once.
    /// StopSearchWork clears it.
    /// </summary>
    protected bool ReSearchFlag;

    [Tooltip("原地继续搜寻时间")]
    public float ContinueSearchTime;
    protected float m_passedSearchTime;

    [Tooltip("最大返航距离")]
    public float MaxReturnDistance;

    /// <summary>
    /// CheckDistance measures only after 0.25 s of accumulated frame time, not on every frame.
    /// </summary>
    protected float m_CheckBreakTime = 0.25f;
    protected float m_CurrentDis;
    protected float m_CurrentCheckTime;

    /// <summary>
    /// True means no return countdown is running. ReturnToBase sets it false to start one.
    /// </summary>
    protected bool m_ReturnTimeOver = true;
    protected float m_CurrentReturnTime;
    protected float m_MaxReturnTime = 5;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void InitData()
    {
        // Moves to the ability's target point and enters Actived with a fresh lifetime and the
        // configured radar radius.
        transform.position = MiniACAb.TargetPos;
        MySprite.gameObject.SetActive(true);

        m_TotalPassedTime = 0;
        m_IfOverTime = false;

        MyRadar.SearchRadius = SearchRadius;
        WorkState = FlightFlagState.Actived;
        CurLastTime = MiniACAb.FlightFlagLastTime;

        ReSearchFlag = false;

    }

    #region 搜敌相关

    /// <summary>
    /// 开启搜敌工作并订阅雷达事件
    /// </summary>
    public void StartSearchWork()
    {
        MyRadar.ClearMyEvent();
        MyRadar.UpdateTargetEvent += OnFindTargetByRadar;
        MyRadar.StartSearchingTarget();
    }

    /// <summary>
    /// 停止搜索工作
    /// </summary>
    public void StopSearchWork()
    {
        MyRadar.StopSearchingTarget();
        ReSearchFlag = false;
    }


    // Update is called once per frame
    void Update()
    {
        switch (WorkState)
        {
            case FlightFlagState.Waiting:

                // While the countdown runs, the flag is held at its parent's origin.
                if (!m_ReturnTimeOver)
                {
                    ReturnTimer();

                    transform.localPosition = Vector3.zero;

                }
                break;

            case FlightFlagState.Actived:

                // TotalPassedTimeCounter sets this flag on an earlier frame, so the return happens
                // on the frame after the lifetime ends.
                if (m_IfOverTime)
                {
                    ReturnToBase();
                }
                else
                {
                    // The lifetime and distance checks only start once the ability reports that
                    // all units are released.
                    if(MiniACAb.AllFvHasReleased)
                    {
                        TotalPassedTimeCounter();
                    }

                    {
                        if (!m_IfOverTime)
                        {
                            if (MiniACAb.AllFvHasReleased)
                            {
                                CheckDistance();
                            }

                            if (CurrentTargetObj)
                            {
                                // Follows the target only while it is alive. Otherwise the flag
                                // stays where it is and the radar restarts once to find a new
                                // target.
                                if (CurTargetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                                {
                                    transform.position = CurrentTargetObj.transform.position;
                                }
                                else
                                {
                                    if (!ReSearchFlag)
                                    {
                                        ReSearchFlag = true;
                                        StartSearchWork();
                                    }
                                }
                            }
                        }
                    }
                }
                break;
        }
    }
    #endregion

    #region 飞行标记状态工作流程

    public void TotalPassedTimeCounter()
    {
        m_TotalPassedTime += Time.deltaTime;
        // E.g. with CurLastTime 15, after 15 s of accumulated deltaTime the counter resets to 0
        // and m_IfOverTime becomes true.
        if (m_TotalPassedTime >= CurLastTime)
        {
            m_TotalPassedTime = 0;
            m_IfOverTime = true;
        }
        else
        {
            m_IfOverTime = false;
        }
    }

    /// <summary>
    /// 每次搜索到敌人列表时执行必要动作
    /// </summary>
    /// <param name="objList"></param>
    /// <param name="disList"></param>
    protected void OnFindTargetByRadar(List<GameObject> objList, List<float> disList)
    {
        // The first entry of the radar list becomes the target for the flag and the ability, and
        // searching stops. An empty list clears the target on the flag and on all units.
        if (objList.Count > 0)
        {
            CurrentTargetObj = objList[0];
            CurTargetAva = CurrentTargetObj.GetComponent<BasicAvatar>();
            MiniACAb.ReceiveTargetFromFlag(CurrentTargetObj);

            StopSearchWork();
        }
        else
        {
            CurrentTargetObj = null;
            CurTargetAva = null;
            MiniACAb.CleanTargetOfAllFv();
        }
    }

    /// <summary>
    /// 返回至武器自身所在点
    /// </summary>
    public void ReturnToBase()
    {

        WorkState = FlightFlagState.Waiting;
        StopSearchWork();
        // SetParent with false keeps the local values, and localPosition is then zeroed, so the
        // flag ends up at the owner's origin.
        transform.position = MiniACAb.transform.position;
        transform.SetParent(MiniACAb.MyBodyEqOwner.transform, false);
        transform.localPosition = Vector3.zero;
        MySprite.gameObject.SetActive(false);
        // Units are suspended before each active unit's fly mode is switched to ReturnToBase.
        MiniACAb.SuspendAllFvBehav();

        for(int i = 0; i < MiniACAb.MyActivedFVList.Count; i++)
        {
            MiniACAb.MyActivedFVList[i].MyMotionAb.ChangeFlyMode(AutomataAbility.AmAb_ACFlyMotion.FlyVehicleState.ReturnToBase);
        }

        m_TotalPassedTime = 0;
        m_IfOverTime = false;

        m_CurrentCheckTime = 0;
        m_CurrentReturnTime = 0;
        // Starts the countdown that ReturnTimer advances in the Waiting state.
        m_ReturnTimeOver = false;
        m_CurrentDis = 0;

        m_passedSearchTime = 0;

        CurrentTargetObj = null;
    }

    /// <summary>
    /// 检查飞行标记与武器距离
    /// </summary>
    public void CheckDistance()
    {
        // E.g. at 60 fps about 15 frames accumulate the interval, and the measurement happens on
        // the frame after that.
        if (m_CurrentCheckTime < m_CheckBreakTime)
        {
            m_CurrentCheckTime += Time.deltaTime;
        }
        else
        {
            m_CurrentCheckTime = 0;
            m_CurrentDis = Vector3.Distance(transform.position, MiniACAb.transform.position);
            // Reaching MaxReturnDistance from the weapon sends the flag home before its lifetime
            // ends.
            if (m_CurrentDis >= MaxReturnDistance)
            {
                MiniACAb.SuspendAllFvBehav();
                ReturnToBase();
            }
        }
    }

    /// <summary>
    /// 返回计时器
    /// </summary>
    public void ReturnTimer()
    {
        // After m_MaxReturnTime (5 s) of accumulated time, the countdown ends and the ability
        // force-recycles all units.
        if (m_CurrentReturnTime < m_MaxReturnTime)
        {
            m_CurrentReturnTime += Time.deltaTime;
        }
        else
        {
            m_ReturnTimeOver = true;
            m_CurrentReturnTime = 0;
            MiniACAb.ForceRecycleAllFv();
        }
    }

    /// <summary>
    /// 取消返回计时器
    /// </summary>
    public void CancleReturnTimer()
    {
        // Ends the countdown without calling ForceRecycleAllFv. WorkState is left unchanged.
        m_ReturnTimeOver = true;
        m_CurrentReturnTime = 0;
    }
    #endregion
}
