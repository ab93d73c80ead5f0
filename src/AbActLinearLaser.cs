/*
 * Sweeps a ground hit point along x from a start position, covering Length over PathTimeCost
 * seconds on an eased curve. Each frame it stretches a beam effect from LaserEffectStartPos to
 * that point and drops a MainPartObj projectile every GroundProSpawnBreak of distance. A start run
 * spawns head, beam and ground effects plus a start-cap projectile. It then runs the
 * MoveGroundPoint coroutine, which calls EndAction once the distance reaches Length. On failure or
 * suspend, EndThisAction stops the sweep, places the opposite cap and dismisses the effects. It
 * then gives every projectile spawned so far a staggered timed lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Projectile;
using DG.Tweening;

// 用于控制激光移动并分割发射子弹完成线性激光效果的行为
public class AbActLinearLaser : AbActEnemyLaunchPro
{
    /// <summary>
    /// LEFT_TO_RIGHT has int value 0, which makes the sweep add distance to x; RIGHT_TO_LEFT
    /// subtracts it.
    /// </summary>
    public enum MOVE_DIRECTION
    {
        LEFT_TO_RIGHT,
        RIGHT_TO_LEFT
    }

    [Header("")]
    // -- 与激光移动路径相关基础数据
    [Tooltip("扫射移动方式")]
    public MOVE_DIRECTION MoveDirection;

    [Header("")]
    // -- 与激光主体效果相关数据
    [Tooltip("激光主体特效预制体")]
    public GameObject LaserMainPre;
    protected EffectAnimObj m_SpawnedLaser;

    [Tooltip("激光主体排序同步对象")]
    public BasicObj LaserMainSortPoint;

    [Tooltip("激光宽度")]
    public float LaserWidth = 1f;


    // -- 与激光头部效果相关数据
    [Tooltip("激光头部特效预制体")]
    public GameObject LaserHeadPre;
    protected EffectAnimObj m_SpawnedLaserHead;

    [Tooltip("激光头部排序同步对象")]
    public BasicObj LaserHeadSortPoint;

    // -- 激光到达地面的撞击点效果
    [Tooltip("激光地面打击点特效预制体")]
    public GameObject LaserGroundEffectPre;
    protected EffectAnimObj m_SpawnedLaserGroundHitEffect;

    [Tooltip("激光地面打击点同步排序对象")]
    public BasicObj LaserGroundSortPoint;

    [Header("")]
    // -- 转译型三点位
    [Tooltip("效果型激光发出点")]
    public Transform LaserEffectStartPos;
    [Tooltip("激光地面撞击点")]
    public Transform LaserHitPointOnGround;


    [Tooltip("移动结束后是否重置地面点位到初始位置")]
    public bool BackToOriPosAfterMove;
    /// <summary>
    /// Distance in world x units; the coroutine loop ends once the eased distance reaches it.
    /// </summary>
    [Tooltip("移动总长")]
    public float Length;
    /// <summary>
    /// A value of zero is replaced with 0.001 in CheckExeCondition, so the division that computes t
    /// never divides by zero.
    /// </summary>
    [Tooltip("完成移动需要消耗的总时长")]
    public float PathTimeCost;
    [Tooltip("")]
    public Ease CurveType;

    [Tooltip("地面发射物生成距离间隔")]
    public float GroundProSpawnBreak;

    [Tooltip("地面生成物左端点")]
    public GameObject LeftPartObj;
    [Tooltip("地面生成物右端点")]
    public GameObject RightPartObj;
    [Tooltip("")]
    public GameObject MainPartObj;

    // -- 结束点发射数据
    [Tooltip("用于触发行为结束事件的Action")]
    public BasicAbAction EndAction;

    [Header("起始偏移相关")]
    // -- 起始位置偏移相关
    [Tooltip("x方向起始偏移")]
    public float XOffsetParam;
    [Tooltip("y方向起始偏移")]
    public float YOffsetParam;


    [Tooltip("每次执行前是否重新修正起始点位置")]
    public bool CalcStartPosWhenExe;

    /// <summary>
    /// Ground point position captured when a run starts; every sweep and spawn offset is measured
    /// from it.
    /// </summary>
    protected Vector3 m_StartPos;
    protected Vector3 m_CurPos;

    /// <summary>
    /// Holds every projectile from one sweep, caps included, in spawn order; EndThisAction re-times
    /// the entries and then clears the list.
    /// </summary>
    protected List<BasicProjectile> m_SpawnedProList = new List<BasicProjectile>();

    [Header("")]
    [Tooltip("地面爆炸范围基础爆炸延迟")]
    public float BaseGroundLifeTime = 1;

    [Tooltip("地面爆炸范围爆炸间隔")]
    public float GroundProExplosionBreak = 0.05f;

    private Vector3 _newPos;

    /// <summary>
    /// Eased distance covered so far, the distance of the next main-part spawn, and the seconds
    /// elapsed in the sweep.
    /// </summary>
    private float _curDis;
    private float _curSpawnedProDis;
    private float _curPassedTime;

    /// <summary>
    /// Resets the sweep counters before the base check, so a new run starts from zero time and
    /// distance.
    /// </summary>
    public override void CheckExeCondition()
    {
        _curDis = 0;
        _curSpawnedProDis = 0;
        _curPassedTime = 0;

        if (PathTimeCost == 0)
        {
            PathTimeCost = 0.001f;
        }

        base.CheckExeCondition();
    }
    protected override void ExecuteAction()
    {
        ActionFunction();
    }


    protected void ActionFunction()
    {
        // A running coroutine means a sweep is in progress, so a second execution does nothing.
        if (m_CoroMoveGroundPoint == null)
        {
            // Puts the ground point on the player, shifted by the x and y offsets, with z forced
            // to 0.
            if (CalcStartPosWhenExe)
            {
                LaserHitPointOnGround.position = MainLevelScene.PlayerSc.transform.position;
                LaserHitPointOnGround.position = new Vector3(LaserHitPointOnGround.position.x + XOffsetParam, LaserHitPointOnGround.position.y + YOffsetParam, 0);
            }
            m_StartPos = LaserHitPointOnGround.transform.position;


            if (LaserHeadPre)
            {
                // Uses the effect that EffectLoader finds under the prefab's name, or the prefab
                // itself when none is found.
                var tarPre = EffectLoader.GetEffectObj(LaserHeadPre.name);
                tarPre = tarPre ? tarPre : LaserHeadPre;
                m_SpawnedLaserHead = MainLevelScene.EffectPool.Spawn(tarPre).GetComponent<EffectAnimObj>();
                m_SpawnedLaserHead.transform.position = LaserEffectStartPos.position;

                if (LaserHeadSortPoint)
                {
                    MainLevelScene.Instance.AddToRenderSortList(LaserHeadSortPoint);
                    m_SpawnedLaserHead.SyncRenderSortWithAnObj(LaserHeadSortPoint, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }
            }

            if (LaserMainPre)
            {
                var tarPre = EffectLoader.GetEffectObj(LaserMainPre.name);
                tarPre = tarPre ? tarPre : LaserMainPre;
                m_SpawnedLaser = MainLevelScene.EffectPool.Spawn(tarPre).GetComponent<EffectAnimObj>();
                m_SpawnedLaser.transform.position = LaserEffectStartPos.position;

                if (LaserMainSortPoint)
                {
                    MainLevelScene.Instance.AddToRenderSortList(LaserMainSortPoint);
                    m_SpawnedLaser.SyncRenderSortWithAnObj(LaserMainSortPoint, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }
            }
            if (LaserGroundEffectPre)
            {
                var tarPre = EffectLoader.GetEffectObj(LaserGroundEffectPre.name);
                tarPre = tarPre ? tarPre : LaserGroundEffectPre;
                m_SpawnedLaserGroundHitEffect = MainLevelScene.EffectPool.Spawn(tarPre).GetComponent<EffectAnimObj>();
                m_SpawnedLaserGroundHitEffect.transform.position = LaserHitPointOnGround.position;
                m_SpawnedLaserGroundHitEffect.StarttoFollowTrans(LaserHitPointOnGround);

                if (LaserGroundSortPoint)
                {
                    MainLevelScene.Instance.AddToRenderSortList(LaserGroundSortPoint);
                    m_SpawnedLaserGroundHitEffect.SyncRenderSortWithAnObj(LaserGroundSortPoint, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }
            }

            // Places the start cap at the ground point. ByMechanical lifetime keeps it alive until
            // EndThisAction switches it to ByTime.
            switch (MoveDirection)
            {
                case MOVE_DIRECTION.LEFT_TO_RIGHT:
                    if (LeftPartObj)
                    {
                        TheProPre = LeftPartObj;
                        AssignedLaunchPos.position = LaserHitPointOnGround.position;
                        base.ExecuteAction();
                        m_SpawnedProList.Add(SpawnedPro);
                        SpawnedPro.LifeTimeType = Projectile.BasicProjectile.TypeOfLifeTime.ByMechanical;
                    }
                    break;
                case MOVE_DIRECTION.RIGHT_TO_LEFT:
                    if (RightPartObj)
                    {
                        TheProPre = RightPartObj;
                        AssignedLaunchPos.position = LaserHitPointOnGround.position;
                        base.ExecuteAction();
                        m_SpawnedProList.Add(SpawnedPro);
                        SpawnedPro.LifeTimeType = Projectile.BasicProjectile.TypeOfLifeTime.ByMechanical;
                    }
                    break;
            }
            // The first main part is due one break past the start, since the cap already sits on
            // the start point.
            _curSpawnedProDis = GroundProSpawnBreak;
            _curDis = 0;
            // One update runs now so the beam shows on the first frame; after that, the coroutine
            // yields before each update.
            UpdateSpawnedLaserEffectParam();
            m_CoroMoveGroundPoint = StartCoroutine(MoveGroundPoint());
        }
    }

    protected Coroutine m_CoroMoveGroundPoint;
    /// <summary>
    /// Updates once per frame until the eased distance reaches Length. It then clears the handle so
    /// a later run can start, and triggers EndAction if one is set.
    /// </summary>
    protected IEnumerator MoveGroundPoint()
    {
        while (_curDis < Length)
        {
            yield return null;
            UpdateSpawnedLaserEffectParam();
        }
        m_CoroMoveGroundPoint = null;

        if (EndAction)
        {
            EndAction.ReadyToExeAction();
        }
    }

    protected void UpdateSpawnedLaserEffectParam()
    {
        // Time is added only after t is read, so the first call uses t = 0. For example, with
        // PathTimeCost 2, 1 second elapsed, Linear ease and Length 10, t is 0.5 and _curDis is 5.
        float t = _curPassedTime / PathTimeCost;
        t = t > 1 ? 1 : t;
        _curDis = DOVirtual.EasedValue(0, Length, t, CurveType);

        _curPassedTime += Time.deltaTime;

        // x is the start x plus or minus the distance; y keeps the point's current y.
        _newPos = new Vector3(((int)MoveDirection == 0 ? _curDis : -_curDis) + m_StartPos.x, LaserHitPointOnGround.position.y, 0);
        LaserHitPointOnGround.position = _newPos;


        if (m_SpawnedLaser)
        {
            // Points the beam's right axis at the ground point and sizes it to the start-to-ground
            // distance and LaserWidth.
            m_SpawnedLaser.transform.right = LaserHitPointOnGround.position - LaserEffectStartPos.position;
            m_SpawnedLaser.SetMySpriteSize(Vector3.Distance(LaserEffectStartPos.position, LaserHitPointOnGround.position), LaserWidth);
        }

        // At most one main part spawns per call; if the distance jumps past several marks, the
        // remaining marks are filled on later frames while the sweep continues.
        if (_curSpawnedProDis <= _curDis)
        {
            TheProPre = MainPartObj;
            // Example: start x 4, break 1.5, RIGHT_TO_LEFT. The first part lands at x 2.5 and the
            // second at x 1.
            AssignedLaunchPos.position = new Vector3(m_StartPos.x + ((int)MoveDirection == 0 ? _curSpawnedProDis : -_curSpawnedProDis), m_StartPos.y, 0);
            _curSpawnedProDis += GroundProSpawnBreak;
            base.ExecuteAction();
            m_SpawnedProList.Add(SpawnedPro);
            SpawnedPro.LifeTimeType = Projectile.BasicProjectile.TypeOfLifeTime.ByMechanical;
        }
    }

    /// <summary>
    /// Failure and suspend both end the sweep through EndThisAction.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();
        EndThisAction();
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
        EndThisAction();
    }
    protected void EndThisAction()
    {
        if (m_CoroMoveGroundPoint != null)
        {
            StopCoroutine(m_CoroMoveGroundPoint);
            m_CoroMoveGroundPoint = null;
        }
        _curDis = 0;

        if (LaserHeadSortPoint)
        {
            MainLevelScene.Instance.RemoveFromRenderSortList(LaserHeadSortPoint);
        }
        if (LaserMainSortPoint)
        {
            MainLevelScene.Instance.RemoveFromRenderSortList(LaserMainSortPoint);
        }
        if (LaserGroundSortPoint)
        {
            MainLevelScene.Instance.RemoveFromRenderSortList(LaserGroundSortPoint);
        }


        // The closing cap is the opposite part, placed at the next unspawned spawn mark, one break
        // beyond the last main part.
        switch (MoveDirection)
        {
            case MOVE_DIRECTION.LEFT_TO_RIGHT:
                if (RightPartObj)
                {
                    TheProPre = RightPartObj;
                    AssignedLaunchPos.position = new Vector3(m_StartPos.x + _curSpawnedProDis, m_StartPos.y, 0);
                    // The position has already been set from this value, so resetting it before
                    // launching does not move the cap.
                    _curSpawnedProDis = 0;
                    base.ExecuteAction();
                    m_SpawnedProList.Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = Projectile.BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
                break;
            case MOVE_DIRECTION.RIGHT_TO_LEFT:
                if (LeftPartObj)
                {
                    TheProPre = LeftPartObj;
                    AssignedLaunchPos.position = new Vector3(m_StartPos.x - _curSpawnedProDis, m_StartPos.y, 0);
                    _curSpawnedProDis = 0;
                    base.ExecuteAction();
                    m_SpawnedProList.Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = Projectile.BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
                break;
        }

        // Head and ground effects are dismissed with DisappearSelf, while the beam is recycled.
        if (m_SpawnedLaserHead)
        {
            m_SpawnedLaserHead.DisappearSelf();
        }
        if (m_SpawnedLaserGroundHitEffect)
        {
            m_SpawnedLaserGroundHitEffect.DisappearSelf();
        }
        if (m_SpawnedLaser)
        {
            m_SpawnedLaser.TriggerRecycleOutside();
        }

        if (BackToOriPosAfterMove)
        {
            LaserHitPointOnGround.transform.position = m_StartPos;
        }
        // Lifetimes grow with list index, so projectiles expire one after another in the order
        // they were spawned.
        for (int i = 0; i < m_SpawnedProList.Count; i++)
        {
            m_SpawnedProList[i].LifeTimeType = BasicProjectile.TypeOfLifeTime.ByTime;
            m_SpawnedProList[i].ProjectileLifeTime = i * GroundProExplosionBreak + BaseGroundLifeTime;
        }
        m_SpawnedProList.Clear();
    }
}
