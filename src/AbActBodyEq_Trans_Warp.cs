/*
 * Moves the player instantly along an aim or weapon direction, by a distance taken from the
 * cursor, from a fixed setting, or from the cursor capped by a maximum. ExecuteAction first sets
 * the distance and the unit direction. It then asks CheckWarpWithCapCollider whether the
 * full-length destination is open ground. If it is not, CheckWarpWithRay shortens the distance to
 * stop before obstacles, or sets it to zero. Both checks read and write m_ActuTransportDis and
 * m_CurTransVec, so they must run after those are set and before the target position is computed.
 */
using UnityEngine;

public class AbActBodyEq_Trans_Warp : BodyEqAbAction
{
    /// <summary>
    /// Ceiling that CheckTransDisLimit applies to MaxTransportDis at init and after each rate
    /// change.
    /// </summary>
    protected float TransMaxDisUpperLimit = 24;
    /// <summary>
    /// Identity rotation, so the box overlap checks stay axis-aligned.
    /// </summary>
    protected Quaternion m_ZeroQuater = Quaternion.Euler(0f, 0f, 0f);

    [Tooltip("最大传输距离设定类型")]
    public TypeOfTransportDis TransportDisType;

    [Tooltip("最大传输移动距离")]
    public float MaxTransportDis;
    /// <summary>
    /// Clamped MaxTransportDis captured at init; rate scaling and recovery both start from this
    /// value.
    /// </summary>
    protected float OriTransportDis;
    /// <summary>
    /// Distance for the current cast; ExecuteAction sets it and CheckWarpWithRay may then shorten
    /// it.
    /// </summary>
    protected float m_ActuTransportDis;

    protected CapsuleCollider m_RelCollider;
    protected BoxCollider m_BasePointCollider;

    /// <summary>
    /// 微调碰撞体的包围范围
    /// </summary>
    protected Vector3 m_BoxCheckHalfSize_CheckWarp = Vector3.zero;
    /// <summary>
    /// 碰撞开始计算判断点
    /// </summary>
    protected Vector3 m_BasePos = Vector3.zero;
    /// <summary>
    /// 虚拟碰撞体胶囊起始点
    /// </summary>
    protected Vector3 m_StartPos_CheckWarp = Vector3.zero;
    /// <summary>
    /// 虚拟碰撞体胶囊结束点
    /// </summary>
    protected Vector3 m_EndPos_CheckWarp = Vector3.zero;

    [Tooltip("传输移动方向类型")]
    public TypeOfTransVec TransVecType;
    protected Vector3 m_CurTransVec;

    /// <summary>
    /// Three parallel ray origins: the player centre and one capsule radius to each side.
    /// </summary>
    private Vector3[] m_startPosArr = new Vector3[3];
    private RaycastHit[] rayInforArray = new RaycastHit[3];
    
    [Tooltip("传输中断层级")]
    public LayerMask ObsLayer;

    protected WaitForSeconds TransportedEffectDely;

    protected Buff m_InviBuff4Hide;

    protected Vector3 m_TargetPos;

    private Transform m_tempEffectTran;
    private Vector3 m_crossRight;
    protected RaycastHit m_RayInfor;
    private Vector3 m_endPos;
    private float m_actuWorkDis;

    public override void TotalInitAbAction(BasicAbility ab)
    {
        base.TotalInitAbAction(ab);

        // The clamp runs before the original is captured, so OriTransportDis never exceeds the
        // limit: a configured 30 is stored as 24.
        CheckTransDisLimit();
        OriTransportDis = MaxTransportDis;
        m_RelCollider = MyPlayer.RigiCollider.GetComponent<CapsuleCollider>();
        m_BasePointCollider = MyPlayer.BasePoint.GetComponent<BoxCollider>();
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        switch (TransportDisType)
        {
            case TypeOfTransportDis.AccordingCursor:
                
                // The cursor distance also overwrites MaxTransportDis, which keeps that value
                // until UpdateTransMaxDisByRate or RecoverTransDisToOrigin sets it again.
                MaxTransportDis = Vector3.Distance(MyPlayer.transform.position, MyPlayer.MyCursorWorldPos);
                m_ActuTransportDis = MaxTransportDis;
                break;

            case TypeOfTransportDis.WithMaxRange:
                m_ActuTransportDis = Vector3.Distance(MyPlayer.transform.position, MyPlayer.MyCursorWorldPos);
                // Takes the smaller of the cursor distance and the maximum: a cursor 30 away with
                // a maximum of 12 gives 12, and a cursor 5 away gives 5.
                m_ActuTransportDis = m_ActuTransportDis >= MaxTransportDis ? MaxTransportDis : m_ActuTransportDis;
                break;

            case TypeOfTransportDis.FixedDis:
                m_ActuTransportDis = MaxTransportDis;
                break;

            default:
                break;
        }

        // A type that matches no case keeps the direction from the previous cast.
        switch (TransVecType)
        {
            case TypeOfTransVec.AimVec:
                m_CurTransVec = MyPlayer.AimTargetDir.normalized;
                break;

            case TypeOfTransVec.WeaponVec:
                m_CurTransVec = MyPlayer.WeaponAimDir.normalized;
                break;

            default:
                break;
        }

        // Only a destination that fails the open-ground test goes through the ray check, which
        // lengthens its rays by the capsule radius.
        if(!CheckWarpWithCapCollider())
        {
            CheckWarpWithRay(m_RelCollider.radius);
        }

        // Uses the possibly shortened distance; a distance of zero leaves the player where it is.
        m_TargetPos = MyPlayer.transform.position + m_ActuTransportDis * m_CurTransVec;

        ///传送
        MyPlayer.transform.position = m_TargetPos;
    }

    public override void FailureAction()
    {
        base.FailureAction();
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
    }

    /// <summary>
    /// 检查移动目的地是否可搁置
    /// </summary>
    /// <returns></returns>
    protected bool CheckWarpWithCapCollider()
    {
        // Destination at full distance. The ray starts 10 units behind it at the base point's
        // local height and travels 20 units along +Z, so it spans depth -10 to +10 looking for a
        // collider on layer 18.
        m_BasePos = m_ActuTransportDis * m_CurTransVec + MyPlayer.transform.position;

        m_StartPos_CheckWarp = m_BasePos + (new Vector3(0,0,-10));
        m_EndPos_CheckWarp = m_BasePos + (new Vector3(0,0,10));

        if(Physics.Raycast(m_BasePos + new Vector3(0, m_BasePointCollider.transform.localPosition.y, -10), Vector3.forward, out m_RayInfor, 20, 1 << 18))
        {
            // Three conditions must all hold: the hit collider is in the current room's ground
            // list, a box sized by the base point collider and 10 deep in Z overlaps nothing on
            // layer 22, and a capsule of body radius spanning Z -10 to +10 overlaps nothing on
            // layer 11.
            if( MyPlayer.RelativeDungRoom.RoomGroundCollList.Contains(m_RayInfor.collider) &&
            !Physics.CheckBox(m_BasePos + new Vector3(0,m_BasePointCollider.transform.localPosition.y, 0) , 0.5f * new Vector3(m_BasePointCollider.size.x, m_BasePointCollider.size.y, 10f), m_ZeroQuater, 1 << 22) &&
            !Physics.CheckCapsule(m_StartPos_CheckWarp,m_EndPos_CheckWarp,m_RelCollider.radius,1 << 11))
            {
                return true;         
            }
        }

        return false;
    }

    /// <summary>
    /// 射线碰撞检测
    /// </summary>
    protected void CheckWarpWithRay(float addDis)
    {
        // Keeps the unshortened distance for the case where no ray hits.
        float requestedDis = m_ActuTransportDis;
        // The cross product with +Z gives the in-plane perpendicular, scaled to the body radius,
        // so the three rays cover the body's width.
        m_crossRight = Vector3.Cross(m_CurTransVec, Vector3.forward).normalized * m_RelCollider.radius;
        m_startPosArr[0] = MyPlayer.transform.position;
        m_startPosArr[1] = MyPlayer.transform.position + m_crossRight;
        m_startPosArr[2] = MyPlayer.transform.position - m_crossRight;
        m_actuWorkDis = requestedDis + addDis;
        // Starts above any possible hit distance, so the first hit always becomes the nearest.
        float m_diss = m_actuWorkDis + 100f;
        int rayGetTheMaxDisId = -1;

        for(int i = 0; i < m_startPosArr.Length; i++)
        {
            Debug.DrawLine(m_startPosArr[i],m_startPosArr[i] + m_actuWorkDis * m_CurTransVec, Color.cyan);
            if(Physics.Raycast(m_startPosArr[i], m_CurTransVec , out rayInforArray[i] , m_actuWorkDis , (int)ObsLayer))
            {
                // After the loop this holds the nearest hit among the three rays, because a
                // farther hit is replaced by the running minimum: hits at 6 and 4 plus one miss
                // give 4.
                m_ActuTransportDis = Vector3.Distance(m_startPosArr[i] , rayInforArray[i].point);
                if(m_ActuTransportDis < m_diss)
                {
                    m_diss = m_ActuTransportDis;
                    rayGetTheMaxDisId = i;
                }
                else
                {
                    m_ActuTransportDis = m_diss;
                }
            }
        }

        m_ActuTransportDis = rayGetTheMaxDisId != -1 ? m_ActuTransportDis :  requestedDis;
        if (rayGetTheMaxDisId != -1)
        {
            // The player stops short by the radius plus 0.1: a radius of 0.5 and a nearest hit at
            // 4 give 3.4, and a hit at 0.6 or less gives 0.
            if (m_ActuTransportDis > m_RelCollider.radius + 0.1f)
            {
                m_ActuTransportDis -= (m_RelCollider.radius + 0.1f);   
            }
            else
            {
                m_ActuTransportDis = 0f;
            }
           
        }
        else
        {
            m_ActuTransportDis = requestedDis;
        }

        m_endPos = MyPlayer.transform.position + m_ActuTransportDis * m_CurTransVec +
                    new Vector3(0, m_BasePointCollider.transform.localPosition.y, 0);
        // If a box at the shortened destination still overlaps an ObsLayer collider, the distance
        // becomes zero and the warp does not move the player.
        if (Physics.CheckBox(m_endPos,  0.5f * new Vector3(m_BasePointCollider.size.x, m_BasePointCollider.size.y, 10f), m_ZeroQuater, (int)ObsLayer))
        {
            m_ActuTransportDis = 0f;
        }
    }

    /// <summary>
    /// 更新传输最大距离 基于原始距离比率
    /// </summary>
    /// <param name="rate"></param>
    public void UpdateTransMaxDisByRate(float rate) {
        // Scales from the original and not from the current value, so calls don't compound: an
        // original of 12 at rate 3 gives 36, which is clamped to 24.
        MaxTransportDis = OriTransportDis * rate;
        CheckTransDisLimit();
    }

    protected void CheckTransDisLimit() {
        if (MaxTransportDis > TransMaxDisUpperLimit) {
            MaxTransportDis = TransMaxDisUpperLimit;
        }
    }

    /// <summary>
    /// 还原最大传输距离
    /// </summary>
    public void RecoverTransDisToOrigin() {
        // Needs no clamp, because OriTransportDis was clamped at init.
        MaxTransportDis = OriTransportDis;
    }
    
    public enum TypeOfTransportDis
    {
        FixedDis,
        AccordingCursor,
        WithMaxRange
    }

    public enum TypeOfTransVec
    {
        AimVec,
        WeaponVec
    }
}
