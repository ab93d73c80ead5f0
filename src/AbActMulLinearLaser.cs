/*
 * Sweeps several ground lasers at once. On execute, each line gets a random length. Each ground
 * point may then be re-placed inside the boundary box, and each line gets a sweep direction. Each
 * line then spawns its head, beam and ground effects and starts a coroutine that slides the ground
 * point along x with an eased curve, dropping projectiles at fixed distance steps as it goes. All
 * per-line state lives in parallel lists indexed by the position in LinePropertyList, so
 * InitAbActionProperty must fill them before the first run and CheckExeCondition resets their
 * counters. The last coroutine to finish fires EndAction, while FailureAction and SuspendAction
 * tear the lines down and give the dropped projectiles staggered expiry times.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Projectile;
using UnityEngine;

/// <summary>
/// Boss波古神王第二阶段的多地面激光执行器
/// </summary>
public class AbActMulLinearLaser : AbActEnemyLaunchPro
{
    /// <summary>
    /// Per-line inspector settings. Because this is a struct held in a List, changing a field means
    /// copying the element out, editing the copy and writing it back, as ExecuteAction does for
    /// MoveDirection.
    /// </summary>
    [System.Serializable]
    public struct LineProperty
    {
        [Tooltip("地面效果点位")] public Transform GroundHitPos;
        [Tooltip("是否按预制朝向控制朝向，false则按照生成的半场位置选取朝向")] public bool FixedDirection;
        [Tooltip("线段移动朝向")] public MOVE_DIRECTION MoveDirection;
        [Header("")]
        [Tooltip("激光头部排序同步对象")] public BasicObj HeadSortPart;
        [Tooltip("激光主体排序同步对象")] public BasicObj MainSortPart;
        [Tooltip("激光地面排序同步对象")] public BasicObj GroundSortPart;
        [Tooltip("是否必须处于坐标范围内")]public bool MustInXCoordinateRange;
    }

    /// <summary>
    /// Sets the sign of the x offset applied to the ground point: LEFT_TO_RIGHT adds the travelled
    /// distance and RIGHT_TO_LEFT subtracts it.
    /// </summary>
    public enum MOVE_DIRECTION
    {
        LEFT_TO_RIGHT,
        RIGHT_TO_LEFT
    }

    /// <summary>
    /// One effect slot per line, filled by ActionFunction and released in EndThisAction.
    /// </summary>
    protected List<EffectAnimObj> m_SpawnedLaserMainList = new List<EffectAnimObj>();
    protected List<EffectAnimObj> m_SpawnedLaserHeadList = new List<EffectAnimObj>();
    protected List<EffectAnimObj> m_SpawnedLaserGroundHitEffectList = new List<EffectAnimObj>();
    [Header("激光主体特效预制体")] [Tooltip("激光主体特效预制体")]
    public GameObject LaserMainPre;
    [Tooltip("激光头部特效预制体")] public GameObject LaserHeadPre;
    [Tooltip("激光地面打击点特效预制体")] public GameObject LaserGroundEffectPre;
    [Header("")] [Tooltip("效果型激光发出点")] public Transform LaserEffectStartPos;

    /// <summary>
    /// Passed as the second size argument to SetMySpriteSize on the beam; the first argument is the
    /// beam's current length.
    /// </summary>
    [Tooltip("")] public float LaserWidth = 1f;

    /// <summary>
    /// With Ease.Unset, UpdateSpawnedLaserEffectParam keeps the travelled distance at 0, so the
    /// ground point stays at its start.
    /// </summary>
    [Tooltip("")] public Ease CurveType;

    /// <summary>
    /// Used as a divisor to turn elapsed time into a 0..1 progress value; CheckExeCondition
    /// replaces 0 with 0.001.
    /// </summary>
    [Tooltip("完成移动需要消耗的总时长")] public float PathTimeCost = 0.5f;
    /// <summary>
    /// In EndThisAction each projectile of a line gets lifetime j * GroundProExplosionBreak +
    /// BaseGroundLifeTime. With 1 and 0.2, the third projectile (j = 2) expires after 1.4 s.
    /// </summary>
    [Header("")] [Tooltip("地面爆炸范围基础爆炸延迟")] public float BaseGroundLifeTime = 1f;
    [Tooltip("地面爆炸范围爆炸间隔")] public float GroundProExplosionBreak = 0.2f;
    /// <summary>
    /// Distance between projectiles dropped along the path; a value of 0 or less disables the while
    /// loop that spawns them.
    /// </summary>
    [Tooltip("地面发射物生成距离间隔")] public float GroundProSpawnBreak;
    [Tooltip("地面生成物左端点")] public GameObject LeftPartObj;
    [Tooltip("地面生成物右端点")] public GameObject RightPartObj;
    [Tooltip("")] public GameObject MainPartObj;
    [Tooltip("用于触发行为结束事件的Action")] public BasicAbAction EndAction;

    [Header("起始偏移相关")] [Tooltip("x方向起始偏移")] public float XOffsetParam;
    [Tooltip("y方向起始偏移")] public float YOffsetParam;
    /// <summary>
    /// When set, ExecuteAction overwrites every GroundHitPos with a random point inside the
    /// boundary box before the lines start.
    /// </summary>
    [Tooltip("每次执行前是否重新修正起始点位置")] public bool CalcStartPosWhenExe;
    /// <summary>
    /// When set, EndThisAction moves each GroundHitPos back to the position captured when its line
    /// started.
    /// </summary>
    [Tooltip("执行完毕后是否重新设置到初始点位")] public bool BackToOriStartPos;

    [Header("")] [Tooltip("")] public List<LineProperty> LinePropertyList;
    /// <summary>
    /// Number of checks for a y value that keeps LineMinBreak distance from the lines already
    /// placed in the same pass.
    /// </summary>
    [Header("")] [Tooltip("查找合适间隔点位的最大次数")] public int MaxPathFindTime = 3;
    /// <summary>
    /// When set, even-indexed lines get x in the left half of the box and odd-indexed lines get x
    /// in the right half.
    /// </summary>
    [Header("")] [Tooltip("")] public bool PlaceInBothSide;

    /// <summary>
    /// Box for random placement and length clamping, normally filled through SetLineBoundary.
    /// </summary>
    [Tooltip("最大Y坐标")] public float MaxYPos;
    [Tooltip("最小Y坐标")] public float MinYPos;
    [Tooltip("最大X坐标")] public float MaxXPos;
    [Tooltip("最小X坐标")] public float MinXPos;
    [Header("")] [Tooltip("线段最大长度")] public float MaxLineLength;
    [Tooltip("线段最小长度")] public float MinLineLength;

    /// <summary>
    /// Minimum y gap between lines; it is also added to a line's y to form the lower bound of the
    /// next line's band.
    /// </summary>
    [Tooltip("线段最小间隔")] public float LineMinBreak = 5f;
    [Tooltip("地面特效用伤害跟随物体")] public GameObject GroundHitEffectDmgProPre;

    /// <summary>
    /// Ground point position captured when a line starts; every x offset during the sweep is
    /// measured from it.
    /// </summary>
    protected List<Vector3> m_StartPosList = new List<Vector3>();
    protected List<Vector3> m_CurPosList = new List<Vector3>();
    protected List<float> m_LineLengthList = new List<float>();
    /// <summary>
    /// Projectiles spawned for each line in spawn order, kept so EndThisAction can stagger their
    /// lifetimes.
    /// </summary>
    protected List<List<BasicProjectile>> m_SpawnedProList = new List<List<BasicProjectile>>();
    /// <summary>
    /// Has slots only if GroundHitEffectDmgProPre was set when InitAbActionProperty ran.
    /// </summary>
    protected List<BasicProjectile> m_DmgAreaList = new List<BasicProjectile>();
    /// <summary>
    /// Eased distance each ground point has travelled along x.
    /// </summary>
    private List<float> _curDisList = new List<float>(){};
    /// <summary>
    /// Distance at which the next mid-path projectile of each line spawns.
    /// </summary>
    private List<float> _curSpawnedProDisList = new List<float>();
    /// <summary>
    /// Seconds elapsed in each line's sweep.
    /// </summary>
    private List<float> _curPassedTimeList = new List<float>();
    /// <summary>
    /// Running sweep coroutine per line; null means the line is idle, and ActionFunction starts a
    /// line only while its slot is null.
    /// </summary>
    protected List<Coroutine> m_CoroMoveGroundPointList = new List<Coroutine>();
    private Vector3 _newPos;


    /// <summary>
    /// 提前设置线段可生成的边界
    /// </summary>
    /// <param name="topY"></param>
    /// <param name="minY"></param>
    /// <param name="leftX"></param>
    /// <param name="rightX"></param>
    public void SetLineBoundary(float topY, float minY, float leftX, float rightX)
    {
        // leftX becomes MinXPos and rightX becomes MaxXPos, so callers pass the left edge before
        // the right edge.
        MaxYPos = topY;
        MinYPos = minY;
        MaxXPos = rightX;
        MinXPos = leftX;
    }

    /// <summary>
    /// Appends one slot to every per-line list for each configured line so that all lists can be
    /// indexed by the same line index.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        var tInitIndex = 0;
        while (tInitIndex < LinePropertyList.Count)
        {
            m_SpawnedLaserHeadList.Add(null);
            m_SpawnedLaserMainList.Add(null);
            m_SpawnedLaserGroundHitEffectList.Add(null);
            m_CoroMoveGroundPointList.Add(null);
            m_StartPosList.Add(Vector3.zero);
            m_LineLengthList.Add(0);

            _curSpawnedProDisList.Add(0);
            _curDisList.Add(0);
            _curPassedTimeList.Add(0);
            
            m_SpawnedProList.Add(new List<BasicProjectile>());
            if (GroundHitEffectDmgProPre)
            {
                m_DmgAreaList.Add(null);
            }

            tInitIndex++;
        }
    }

    /// <summary>
    /// Zeroes each line's travelled distance, next spawn distance and elapsed time before the base
    /// condition check, so a new run starts its sweep from the beginning.
    /// </summary>
    public override void CheckExeCondition()
    {
        int t_DisListIndex = 0;
        while (t_DisListIndex < _curDisList.Count)
        {
            _curDisList[t_DisListIndex] = 0;
            t_DisListIndex++;
        }

        t_DisListIndex = 0;
        while (t_DisListIndex < _curSpawnedProDisList.Count)
        {
            _curSpawnedProDisList[t_DisListIndex] = 0;
            t_DisListIndex++;
        }

        t_DisListIndex = 0;
        while (t_DisListIndex < _curPassedTimeList.Count)
        {
            _curPassedTimeList[t_DisListIndex] = 0;
            t_DisListIndex++;
        }


        // Keeps the progress division in UpdateSpawnedLaserEffectParam from dividing by zero.
        if (PathTimeCost == 0f)
        {
            PathTimeCost = 0.001f;
        }

        base.CheckExeCondition();
    }

    protected override void ExecuteAction()
    {
        // Midpoint of the x range; a ground point left of it sweeps rightwards, otherwise
        // leftwards.
        var halfX = (MaxXPos - MinXPos) * 0.5f + MinXPos;

        var tRandomIndex = 0;
        float tRandomYPos;
        int i;
        bool tFlag;
        while (tRandomIndex < LinePropertyList.Count)
        {
            //随机生成线段长度
            m_LineLengthList[tRandomIndex] = Random.Range(MinLineLength, MaxLineLength);
            tRandomIndex++;
        }

        if (CalcStartPosWhenExe)
        {
            //重新计算线段起写点加入间隔点判定
            var tPreviousMaxY = MinYPos;
            var tGapOfRange = (MaxYPos - MinYPos) / LinePropertyList.Count;
            var tRangeMaxEnd = tGapOfRange + MinYPos;
            var tRandomXPos = 0f;
            float halfXInRange;
            halfXInRange = (MaxXPos - MinXPos) * 0.5f + MinXPos;
            for (int j = 0; j < LinePropertyList.Count; j++)
            {
                tRandomYPos = Random.Range(tPreviousMaxY, tRangeMaxEnd);
                // Checks the drawn y against the ground points of earlier lines. If the check
                // fails on every attempt, the value drawn after the last failed check is used
                // without being checked again.
                for (i = 0; i < MaxPathFindTime; i++)
                {
                    tFlag = true;
                    for (int k = 0; k < j; k++)
                    {
                        if (Mathf.Abs(tRandomYPos - LinePropertyList[k].GroundHitPos.transform.position.y) <
                            LineMinBreak)
                        {
                            tFlag = false;
                        }
                    }

                    if (tFlag)
                    {
                        break;
                    }

                    tRandomYPos = Random.Range(tPreviousMaxY, tRangeMaxEnd);
                }

                if (PlaceInBothSide)
                {
                    if (j % 2 == 0)
                    {
                        tRandomXPos = Random.Range(MinXPos, halfXInRange);
                    }
                    else
                    {
                        tRandomXPos = Random.Range(halfXInRange, MaxXPos);
                    }
                }
                else
                {
                    tRandomXPos = Random.Range(MinXPos, MaxXPos);
                }


                LinePropertyList[j].GroundHitPos.transform.position =
                    new Vector3(tRandomXPos, tRandomYPos, 0f);

                // The next band starts LineMinBreak above this line and ends at the top of band j
                // + 1.
                tPreviousMaxY = tRandomYPos + LineMinBreak;
                tRangeMaxEnd = (j + 2) * tGapOfRange + MinYPos;
            }
        }


        // Chooses a sweep direction for each line, shortens its length where it must stay inside
        // the x range, then starts it.
        for (int j = 0; j < LinePropertyList.Count; j++)
        {
            //如果不是修正过了的朝向
            if (!LinePropertyList[j].FixedDirection)
            {
                //判断x轴位置    如果位于左侧
                if (LinePropertyList[j].GroundHitPos.transform.position.x < halfX)
                {
                    //设置方向为从左侧试图生成
                    {
                        var tPro = LinePropertyList[j];
                        tPro.MoveDirection = MOVE_DIRECTION.LEFT_TO_RIGHT;
                        LinePropertyList[j] = tPro;
                    }
                    // Shortens the line to stop 1 unit short of the right edge. For example, with
                    // MaxXPos 20, x 15 and length 8, 15 + 8 ≥ 20, so the length becomes 5 − 1 = 4
                    // and the line ends at 19.
                    if (LinePropertyList[j].MustInXCoordinateRange &&
                        LinePropertyList[j].GroundHitPos.transform.position.x + m_LineLengthList[j] >= MaxXPos)
                    {
                        m_LineLengthList[j] =
                            Mathf.Abs(MaxXPos - LinePropertyList[j].GroundHitPos.transform.position.x) - 1;
                    }
                }
                else
                {
                    {
                        var tPro = LinePropertyList[j];
                        tPro.MoveDirection = MOVE_DIRECTION.RIGHT_TO_LEFT;
                        LinePropertyList[j] = tPro;
                    }
                    if (LinePropertyList[j].MustInXCoordinateRange &&
                        LinePropertyList[j].GroundHitPos.transform.position.x - m_LineLengthList[j] <= MinXPos)
                    {
                        m_LineLengthList[j] =
                            Mathf.Abs(LinePropertyList[j].GroundHitPos.transform.position.x - MinXPos) - 1;
                    }
                }
            }
            else
            {
                // Lines with a fixed direction keep their preset MoveDirection and use the same
                // edge clamping.
                if (LinePropertyList[j].MustInXCoordinateRange)
                    switch (LinePropertyList[j].MoveDirection)
                    {
                        case MOVE_DIRECTION.LEFT_TO_RIGHT:
                            if (LinePropertyList[j].MustInXCoordinateRange &&
                                LinePropertyList[j].GroundHitPos.transform.position.x + m_LineLengthList[j] >= MaxXPos)
                            {
                                m_LineLengthList[j] =
                                    Mathf.Abs(MaxXPos - LinePropertyList[j].GroundHitPos.transform.position.x) - 1;
                            }

                            break;
                        case MOVE_DIRECTION.RIGHT_TO_LEFT:
                            if (LinePropertyList[j].MustInXCoordinateRange &&
                                LinePropertyList[j].GroundHitPos.transform.position.x - m_LineLengthList[j] <= MinXPos)
                            {
                                m_LineLengthList[j] =
                                    Mathf.Abs(LinePropertyList[j].GroundHitPos.transform.position.x - MinXPos) - 1;
                            }

                            break;
                    }
            }


            ActionFunction(j);
        }
    }

    /// <summary>
    /// Starts one line: it captures the start point, spawns the pooled effects, drops the starting
    /// end cap, sizes the beam once and launches the sweep coroutine.
    /// </summary>
    protected void ActionFunction(int index)
    {
        if (m_CoroMoveGroundPointList[index] == null)
        {
            m_StartPosList[index] = LinePropertyList[index].GroundHitPos.transform.position;
            if (LaserHeadPre)
            {
                // A loaded effect registered under the prefab's name is preferred; the inspector
                // prefab is used when none is found.
                var thePreTrue = EffectLoader.GetEffectObj(this.LaserHeadPre.name);
                thePreTrue = thePreTrue == null ? LaserHeadPre : thePreTrue;
                m_SpawnedLaserHeadList[index] = MainLevelScene.EffectPool.Spawn(thePreTrue).GetComponent<EffectAnimObj>();
                m_SpawnedLaserHeadList[index].transform.position = LaserEffectStartPos.position;
                if (LinePropertyList[index].HeadSortPart)
                {
                    // Registered sort parts are removed again in EndThisAction.
                    MainLevelScene.Instance.AddToRenderSortList(LinePropertyList[index].HeadSortPart);
                    m_SpawnedLaserHeadList[index].SyncRenderSortWithAnObj(LinePropertyList[index].HeadSortPart,
                        EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }
            }

            if (LaserMainPre)
            {
                var thePreTrue = EffectLoader.GetEffectObj(this.LaserMainPre.name);
                thePreTrue = thePreTrue == null ? LaserMainPre : thePreTrue;
                m_SpawnedLaserMainList[index] = MainLevelScene.EffectPool.Spawn(thePreTrue).GetComponent<EffectAnimObj>();
                m_SpawnedLaserMainList[index].transform.position = LaserEffectStartPos.position;
                if (LinePropertyList[index].MainSortPart)
                {
                    MainLevelScene.Instance.AddToRenderSortList(LinePropertyList[index].MainSortPart);
                    m_SpawnedLaserMainList[index].SyncRenderSortWithAnObj(LinePropertyList[index].MainSortPart,
                        EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }
            }

            if (LaserGroundEffectPre)
            {
                var thePreTrue = EffectLoader.GetEffectObj(this.LaserGroundEffectPre.name);
                thePreTrue = thePreTrue == null ? LaserGroundEffectPre : thePreTrue;
                m_SpawnedLaserGroundHitEffectList[index] =
                    (MainLevelScene.EffectPool.Spawn(thePreTrue).GetComponent<EffectAnimObj>());
                m_SpawnedLaserGroundHitEffectList[index].transform.position =
                    LinePropertyList[index].GroundHitPos.position;
                m_SpawnedLaserGroundHitEffectList[index].StarttoFollowTrans(LinePropertyList[index].GroundHitPos);
                if (LinePropertyList[index].GroundSortPart)
                {
                    MainLevelScene.Instance.AddToRenderSortList(LinePropertyList[index].GroundSortPart);
                    m_SpawnedLaserGroundHitEffectList[index]
                        .SyncRenderSortWithAnObj(LinePropertyList[index].GroundSortPart,
                            EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
                }

                // The damage projectile follows the ground effect, which in turn follows
                // GroundHitPos, so damage tracks the moving point.
                if (GroundHitEffectDmgProPre)
                {
                    var tPro = MainLevelScene.Instance.EnermyProjectilePool.Spawn(GroundHitEffectDmgProPre).GetComponent<Projectile.BasicProjectile>();
                    tPro.InitDataByEnemy(MyEnemy, this);
                    tPro.transform.position = m_SpawnedLaserGroundHitEffectList[index].transform.position;
                    tPro.StartFollowTargetTrans(m_SpawnedLaserGroundHitEffectList[index].transform);
                    m_DmgAreaList[index] = tPro;
                }
            }

            // The cap on the side the sweep starts from goes at the start point; EndThisAction
            // places the opposite cap at the far end. base.ExecuteAction launches TheProPre at
            // AssignedLaunchPos, and the result is read back from SpawnedPro.
            if (LinePropertyList[index].MoveDirection == MOVE_DIRECTION.LEFT_TO_RIGHT)
            {
                if (LeftPartObj)
                {
                    TheProPre = LeftPartObj;
                    AssignedLaunchPos.position = LinePropertyList[index].GroundHitPos.position;
                    base.ExecuteAction();
                    m_SpawnedProList[index].Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
            }
            else
            {
                if (RightPartObj)
                {
                    TheProPre = RightPartObj;
                    AssignedLaunchPos.position = LinePropertyList[index].GroundHitPos.position;
                    base.ExecuteAction();
                    m_SpawnedProList[index].Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
            }


            // The first mid-path projectile is due one spacing from the start, since the start
            // already has its cap.
            _curSpawnedProDisList[index] = GroundProSpawnBreak;
            _curDisList[index] = 0;
            // The first update runs before the coroutine so the beam is aimed and sized in the
            // same frame it appears.
            UpdateSpawnedLaserEffectParam(index);
            m_CoroMoveGroundPointList[index] = StartCoroutine(MoveGroundPoint(index));
        }
    }



    /// <summary>
    /// Advances the line once per frame until the eased distance reaches the line length, which
    /// happens once progress hits 1 after PathTimeCost seconds.
    /// </summary>
    protected IEnumerator MoveGroundPoint(int index)
    {
        while (_curDisList[index] < m_LineLengthList[index])
        {
            yield return null;
            UpdateSpawnedLaserEffectParam(index);
        }

        // Clears this line's handle, then scans all handles; only when none is still running does
        // EndAction fire, so only the last line to finish triggers it.
        m_CoroMoveGroundPointList[index] = null;
        var tStopFlag = 0;
        while (tStopFlag < m_CoroMoveGroundPointList.Count)
        {
            if (m_CoroMoveGroundPointList[tStopFlag] != null)
            {
                break;
            }

            tStopFlag++;
        }

        if (tStopFlag == m_CoroMoveGroundPointList.Count)
        {
            //下一个行动的事件触发
            if (EndAction)
            {
                EndAction.ReadyToExeAction();
            }
        }
    }


    protected void UpdateSpawnedLaserEffectParam(int index)
    {
        // For example, with PathTimeCost 0.5 and 0.25 s elapsed, progress is 0.5, and a linear
        // ease gives half the line length.
        var tPercent = _curPassedTimeList[index] / PathTimeCost;
        tPercent = tPercent > 1 ? 1 : tPercent;
        if (CurveType == Ease.Unset)
        {
            _curDisList[index] = 0f;
        }
        else
        {
            _curDisList[index] = DOVirtual.EasedValue(0f, m_LineLengthList[index],
                tPercent
                , CurveType);
        }

        // Time is added after the distance is computed, so the first call uses 0 s and each
        // distance lags one frame behind the clock.
        _curPassedTimeList[index] += Time.deltaTime;
        //修改激光地面特效点位
        _newPos = new Vector3(
            m_StartPosList[index].x + (LinePropertyList[index].MoveDirection == MOVE_DIRECTION.LEFT_TO_RIGHT
                ? _curDisList[index]
                : -_curDisList[index]),
            LinePropertyList[index].GroundHitPos.position.y, 0f);

        // Only x changes; y is kept from the ground point's current position.
        LinePropertyList[index].GroundHitPos.position
            = _newPos;
        //调整主体的长度和方向
        m_SpawnedLaserMainList[index].transform.right =
            LinePropertyList[index].GroundHitPos.position - LaserEffectStartPos.position;
        // After the beam's right axis is turned toward the ground point, its length is set to the
        // start-to-point distance so it spans exactly between them.
        m_SpawnedLaserMainList[index].SetMySpriteSize(
            Vector3.Distance(LaserEffectStartPos.position, LinePropertyList[index].GroundHitPos.position),
            LaserWidth);

        // Spawns every projectile whose distance has been passed this frame. With spacing 2 and
        // the next spawn due at 4, a jump to 7.1 spawns at 4 and 6 and leaves 8 pending. These
        // projectiles use the start point's y.
        while (GroundProSpawnBreak > 0f && _curSpawnedProDisList[index] <= _curDisList[index])
        {
            TheProPre = MainPartObj;
            AssignedLaunchPos.position =
                new Vector3(
                    m_StartPosList[index].x + (LinePropertyList[index].MoveDirection == MOVE_DIRECTION.LEFT_TO_RIGHT
                        ? _curSpawnedProDisList[index]
                        : -_curSpawnedProDisList[index]), m_StartPosList[index].y, 0f);
            _curSpawnedProDisList[index] += GroundProSpawnBreak;
            base.ExecuteAction();
            m_SpawnedProList[index].Add(SpawnedPro);
            SpawnedPro.LifeTimeType = BasicProjectile.TypeOfLifeTime.ByMechanical;
        }
    }


    /// <summary>
    /// Failure tears down every line the same way a suspend does.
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

    /// <summary>
    /// Releases effects, damage areas and render sorting, stops the sweeps, drops the closing cap
    /// of each line and gives all recorded projectiles staggered time-based lifetimes.
    /// </summary>
    protected void EndThisAction()
    {
        for (int i = 0; i < LinePropertyList.Count; i++)
        {
            //提前终结边缘伤害物刷新
            if (GroundHitEffectDmgProPre && m_DmgAreaList[i] != null &&
                MainLevelScene.Instance.EnermyProjectilePool.IsSpawned(m_DmgAreaList[i].transform))
            {
                MainLevelScene.Instance.EnermyProjectilePool.Despawn(m_DmgAreaList[i].transform);
            }

            //解除排序问题
            if (LinePropertyList[i].HeadSortPart)
            {
                MainLevelScene.Instance.RemoveFromRenderSortList(LinePropertyList[i].HeadSortPart);
            }

            if (LinePropertyList[i].MainSortPart)
            {
                MainLevelScene.Instance.RemoveFromRenderSortList(LinePropertyList[i].MainSortPart);
            }

            if (LinePropertyList[i].GroundSortPart)
            {
                MainLevelScene.Instance.RemoveFromRenderSortList(LinePropertyList[i].GroundSortPart);
            }

            // Stopping the coroutine here means its completion scan and EndAction trigger never
            // run for this line.
            if (m_CoroMoveGroundPointList[i] != null)
            {
                {
                    StopCoroutine(m_CoroMoveGroundPointList[i]);
                    m_CoroMoveGroundPointList[i] = null;
                }
            }

            // Resets the line's travelled distance to 0.
            _curDisList[i] = 0;


            //如果执行完毕后需要重新生成事件实体
            if (LinePropertyList[i].MoveDirection == MOVE_DIRECTION.LEFT_TO_RIGHT)
            {
                // The closing cap sits at the next pending spawn distance, not at the point's
                // current position. With spacing 2 and projectiles at 2, 4 and 6, the pending
                // value is 8, so the cap lands at start.x + 8.
                if (RightPartObj)
                {
                    TheProPre = RightPartObj;
                    AssignedLaunchPos.position = new Vector3(
                        m_StartPosList[i].x + _curSpawnedProDisList[i],
                        m_StartPosList[i].y, 0f);
                    // Cleared after it positions the cap so a later run does not reuse the old
                    // distance.
                    _curSpawnedProDisList[i] = 0;
                    base.ExecuteAction();
                    m_SpawnedProList[i].Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
            }
            else
            {
                if (LeftPartObj)
                {
                    TheProPre = LeftPartObj;
                    AssignedLaunchPos.position = new Vector3(
                        m_StartPosList[i].x - _curSpawnedProDisList[i],
                        m_StartPosList[i].y, 0f);
                    _curSpawnedProDisList[i] = 0;
                    base.ExecuteAction();
                    m_SpawnedProList[i].Add(SpawnedPro);
                    SpawnedPro.LifeTimeType = BasicProjectile.TypeOfLifeTime.ByMechanical;
                }
            }

            //执行完后回收效果
            if (m_SpawnedLaserHeadList[i])
            {
                // The head and ground effects use DisappearSelf, while the beam uses
                // TriggerRecycleOutside.
                m_SpawnedLaserHeadList[i].DisappearSelf();
            }

            if (m_SpawnedLaserMainList[i])
            {
                m_SpawnedLaserMainList[i].TriggerRecycleOutside();
            }

            if (m_SpawnedLaserGroundHitEffectList[i])
            {
                m_SpawnedLaserGroundHitEffectList[i].DisappearSelf();
            }
        }

        //如果执行完要重新归位点位
        if (BackToOriStartPos)
        {
            for (int i = 0; i < LinePropertyList.Count; i++)
            {
                LinePropertyList[i].GroundHitPos.position = m_StartPosList[i];
            }
        }

        //回收伤害物体
        for (int i = 0; i < m_SpawnedProList.Count; i++)
        {
            // Lifetimes rise with spawn order: starting cap first, then mid-path projectiles, then
            // the closing cap. This makes the projectiles expire in sequence from the start point
            // outward. The list is then cleared so the next run records only its own projectiles.
            for (int j = 0; j < m_SpawnedProList[i].Count; j++)
            {
                m_SpawnedProList[i][j].LifeTimeType = BasicProjectile.TypeOfLifeTime.ByTime;
                m_SpawnedProList[i][j].ProjectileLifeTime = j * GroundProExplosionBreak + BaseGroundLifeTime;
            }

            m_SpawnedProList[i].Clear();
        }
    }
}
