/*
 * Teleports the owning enemy either to a fixed transform or to a random reachable point near the
 * player. In the player-based mode, ChooseWarpEndPos picks a direction and confirms that the point
 * at the outer radius lies on this room's ground. It then keeps sampling points along that
 * direction until one is on room ground, reachable by the enemy's nav agent and clear of
 * obstacles, for at most 50 tries.
 */
using ExcelDataReader;
using UnityEngine;
using UnityEngine.AI;
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActEnemyWarp : BasicAbAction
{

    protected LayerMask m_WalkableLayer = 1 << 18;
    protected LayerMask m_ObsLayer = 1 << 11;
    protected LayerMask m_CliffLayer = 1 << 22;


    public enum WARP_POS_SELECT_TYPE : int
    {
        BY_SELF = 0,

        BY_TRANSFORM = 1,

    }

    [Tooltip("")]
    public WARP_POS_SELECT_TYPE WarpPosSelectType;

    [Header("传送到玩家周围一个点")]
    [Tooltip("传送距离玩家 内圈半径")]
    public float InnerCircleRadius;

    [Tooltip("传送距离玩家 外圈半径")]
    public float OutterCircleRadius;

    [Header("传送到指定点")]
    [Tooltip("")]
    public Transform TargetPos;


    protected Coroutine m_Timer = null;


    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        IfNeedPlayerOwner = false;
    }

    protected override void ExecuteAction()
    {

        ChooseWarpEndPos();

    }

    protected void ChooseWarpEndPos()
    {
        switch(WarpPosSelectType)
        {

            case WARP_POS_SELECT_TYPE.BY_SELF:

                m_endPos = MyEnemy.transform.position;
                m_playerPos = MainLevelScene.PlayerSc.gameObject.transform.position;

                bool ifNeedOutterCircle = true;
                NavMeshPath path = new NavMeshPath();
                while(m_loopflag && m_searchCount < 50)
                {

                    m_searchCount++;

                    if(ifNeedOutterCircle)
                    {
                        // A random unit direction in the XY plane; the Vector2 converts to a
                        // Vector3 with z at 0.
                        m_ori = UnityEngine.Random.insideUnitCircle.normalized;

                        ifNeedOutterCircle = false;
                        curDis = OutterCircleRadius;

                        var tempPos = m_playerPos + m_ori * curDis;
                        // The probe starts at z -3 and casts 8 units along +Z, so it reaches
                        // ground lying between z -3 and z 5.
                        tempPos = new Vector3(tempPos.x, tempPos.y, -3f);


                        bool ifHitSomething = Physics.Raycast(tempPos, Vector3.forward, out m_rayInfor, 8f, m_WalkableLayer);
                        // If the outer point misses ground, or hits ground outside this room, a
                        // new direction is drawn on the next pass; otherwise later passes keep
                        // this direction.
                        if(ifHitSomething && !MyEnemy.RelativeDungRoom.RoomGroundCollList.Contains(m_rayInfor.collider) || !ifHitSomething)
                        {
                            ifNeedOutterCircle = true;
                            continue;
                        }

                    }

                    var dis = UnityEngine.Random.Range(InnerCircleRadius, curDis)*m_ori;

                    // Crossing with forward gives the in-plane perpendicular (y, -x, 0), so the
                    // point slides up to 5 units sideways. Example: ori (1,0), inner 2 and outer 6
                    // give end points 2 to 6 units right of the player and up to 5 units above or
                    // below.
                    var vOffset = UnityEngine.Random.Range(-5f, 5f) * Vector3.Cross(m_ori, Vector3.forward);

                    m_endPos = m_playerPos + dis + vOffset;


                    

                    //判断点位是否在地图中，在地图中则退出 寻找 循环
                    if(Physics.Raycast(m_endPos + new Vector3(0, 0, -3f), Vector3.forward, out m_rayInfor, 8f, m_WalkableLayer) 
                    && MyEnemy.RelativeDungRoom.RoomGroundCollList.Contains(m_rayInfor.collider) 
                    && MyEnemy.MyAgent.CalculatePath(m_endPos, path) 
                    && !Physics.CheckSphere(m_endPos, MyEnemy.RigiCollider.GetComponent<CapsuleCollider>().radius + 0.1f ,m_ObsLayer))
                    {
                        MyEnemy.PlaceMeAtAPos(m_endPos);
                        break;
                    }    

                }

                // If all 50 tries fail, the enemy is not moved; the counter is reset so the next
                // warp gets a full 50 tries.
                m_searchCount = 0;

                break;
            case WARP_POS_SELECT_TYPE.BY_TRANSFORM:

                MyEnemy.PlaceMeAtAPos(TargetPos.position);

                break;
            default:break;


        }
    }

    private bool m_loopflag = true;
    private Vector3 m_endPos = Vector3.zero;
    private Vector3 m_ori = Vector3.zero;
    private int m_searchCount;
    private Vector3 m_playerPos;
    private float curDis;
    private RaycastHit m_rayInfor;
}
