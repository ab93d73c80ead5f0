/*
 * Drives pooled debris pieces from spawn to despawn: an init method draws random speed, spin,
 * direction and landing height, then each fixed step flies the piece along a parabola with ground
 * bounces or along a damped straight line. When self-driven motion ends, ChangeMoveState hands the
 * piece to outside-force drift, while trigger contacts handle obstacle bounces, cliff falls and
 * jam-based recycling. Lifetime fading, explosion flight and spawn, loop and bounce sounds run
 * alongside, and OnSpawned and OnDespawned reset shared state for reuse from GizmosPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Pixeye.Unity;

/// <summary>
/// 全功能的碎片型gizmos，其他碎片型gizmos请继承此类
/// </summary>
public class PiecesGizmos : BasicGizmos
{
    /// <summary>
    /// 碎片控制包
    /// </summary>
    [Serializable]
    public struct GizmovementOption
    {
        /// <summary>
        /// 是否可弹跳
        /// </summary>
        [Tooltip("不可弹跳则撞击障碍物后直接消失")]
        public bool CanBounce;

        /// <summary>
        /// 最大弹跳次数
        /// </summary>
        [Tooltip("最大弹跳次数")]
        public int MaxBounceTime;

        /// <summary>
        /// 灵活弹跳时可碰撞障碍物层级
        /// </summary>
        [Tooltip("弹跳用障碍物层级")]
        public LayerMask BounceLayer;

        /// <summary>
        /// 是否具有重力
        /// </summary>
        [Tooltip("无重力移动按直线移动，不具备撞击地面弹跳的效果")]
        public bool MoveWithGravity;

        /// <summary>
        /// 重力大小
        /// </summary>
        [Tooltip("重力弹跳方式下重力大小")]
        public float Gravity;

        /// <summary>
        /// 是否自身旋转
        /// </summary>
        [Tooltip("移动时是否旋转")]
        public bool MoveWithRotate;

        /// <summary>
        /// 初始最小移动速度
        /// </summary>
        [Tooltip("初始最小移动速度")]
        public float MinMoveSpd;

        /// <summary>
        /// 初始最大移动速度
        /// </summary>
        [Tooltip("初始最大移动速度")]
        public float MaxMoveSpd;

        /// <summary>
        /// 初始最小旋转速度
        /// </summary>
        [Tooltip("初始最小旋转速度")]
        public float MinRotateSpd;

        /// <summary>
        /// 初始最大旋转速度
        /// </summary>
        [Tooltip("初始最大旋转速度")]
        public float MaxRotateSpd;

        /// <summary>
        /// 移动高度
        /// </summary>
        [Tooltip("最小移动高度（用于重力移动）")]
        public float MinHeight;
        /// <summary>
        /// MinHeight and MaxHeight are offsets added to a reference y to pick the landing height
        /// for gravity movement.
        /// </summary>
        [Tooltip("最大移动高度（用于重力移动）")]
        public float MaxHeight;

        /// <summary>
        /// 初始朝向
        /// </summary>
        [Tooltip("最小初始朝向角度（与水平方向）")]
        public float MinOriHAngle;
        [Tooltip("最大初始朝向角度（与水平方向）")]
        public float MaxOriHAngle;

        /// <summary>
        /// 移动时长
        /// </summary>
        [Tooltip("最小位移时长（用于直线移动）")]
        public float MinMoveTime;
        [Tooltip("最大移动时长（用于直线移动）")]
        public float MaxMoveTime;

        /// <summary>
        /// 速度衰减曲线（当其他参数均为真值才生效）
        /// </summary>
        [Tooltip("抛物线移动是否生效速度衰减曲线")]
        public bool EffectDampWhenGravityMove;
        /// <summary>
        /// Sampled at elapsed/target move time and subtracted from 1, so a curve value of 0.25
        /// leaves 75% speed.
        /// </summary>
        [Tooltip("速度衰减曲线（兼用于旋转速度衰减，如果有旋转的话）")]
        public AnimationCurve DampCurve;
    }
    /// <summary>
    /// 卡住时的最大等待时间
    /// </summary>
    [Header("生成出的碎片型gizmos")]
    [Tooltip("等待多长时间后会被自动回收")]
    public float MaxJamWaitTime;

    /// <summary>
    /// 是否在卡住时自动回收
    /// </summary>
    [Tooltip("卡住时是否自动回收")]
    public bool AutoKilledWhenJam;

    /// <summary>
    /// Set by the init methods and cleared by ChangeMoveState; while true the piece moves itself,
    /// afterwards only outside force moves it.
    /// </summary>
    [HideInInspector]
    public bool CanMove;

    /// <summary>
    /// 是否在变速结束时改变层级
    /// </summary>
    [Tooltip("运动结束时是否对层级进行调整")]
    public bool WillChangeLayerByEndState;

    /// <summary>
    /// 是否在视觉遮挡物内
    /// </summary>
    protected bool m_IsInVisualObs;

    /// <summary>
    /// 当前的移动选项
    /// </summary>
    public GizmovementOption CurGizmovementOption;

    /// <summary>
    /// 已经弹跳的次数 (地面）
    /// </summary>
    public int m_BounceTimeOnGround;

    /// <summary>
    /// 期望地面高度
    /// </summary>
    protected float m_ExpectGroundHeight;

    /// <summary>
    /// 竖直方向期望位移距离
    /// </summary>
    protected float m_ExpectVertMovementDis;

    /// <summary>
    /// 当前竖直方向上的速度
    /// </summary>
    protected float m_SpdOfG;

    /// <summary>
    /// 已经弹跳的次数（障碍物）
    /// </summary>
    protected int m_BounceTimeOnObstacle;

    /// <summary>
    /// 旋转速度
    /// </summary>
    protected float m_RotateSpd;

    /// <summary>
    /// 移动速度
    /// </summary>
    protected float m_CurSpd;

    /// <summary>
    /// 当前运动朝向
    /// </summary>
    protected Vector3 m_CurrentOri;

    /// <summary>
    /// 期望运动时间（直线移动）
    /// </summary>
    protected float m_TargetMoveTime;

    /// <summary>
    /// 已运行时间（直线移动）
    /// </summary>
    protected float m_PassedMoveTime;

    /// <summary>
    /// 是否具有甲壳特性
    /// </summary>
    protected bool m_IsShellType;

    /// <summary>
    /// 甲壳的额外移动协程参照物
    /// </summary>
    protected Coroutine m_ShellAdditiMovement;

    /// <summary>
    /// 基础GIz初始化方法，本身不执行任何操作
    /// </summary>
    [Tooltip("")]
    public GizmosAct_BasicOnInitFunction GizInitFunction;

    /// <summary>
    /// 当前碰撞体
    /// </summary>
    public Collider CurCollider;

    /// <summary>
    /// 消失过程时间
    /// </summary>
    [Tooltip("")]
    public float DelayRecycleTime = 0.6f;

    /// <summary>
    /// 生成时产生音效
    /// </summary>
    [Foldout("音效相关", true)]
    [Tooltip("生成时产生的一次性音效")]
    public GameObject OnSpawnOnceSFXPre;

    /// <summary>
    /// 生命周期内循环的音效
    /// </summary>
    [Tooltip("生命周期内循环的音效")]
    public GameObject LifeLoopSFXPre;
    /// <summary>
    /// Handle of the playing loop sound, kept so StopLifeLoopSFX can stop and despawn it.
    /// </summary>
    protected SoundEffectObj LifeLoopSFX;

    /// <summary>
    /// 弹跳时产生音效
    /// </summary>
    [Foldout("音效相关", false)]
    [Tooltip("弹跳时产生的音效")]
    public List<GameObject> BounceSFXPreList;

    /// <summary>
    /// 消失动画
    /// </summary>
    protected Tweener m_DisappearAnim;

    /// <summary>
    /// 是否在回收中
    /// </summary>
    protected bool m_IsOnRecycle;

    /// <summary>
    /// 卡住持续的时间
    /// </summary>
    protected float m_JammdTime;

    /// <summary>
    /// 接触到障碍物的数量
    /// </summary>
    protected int m_AttachedObsNum;

    /// <summary>
    /// 进入障碍物的数量
    /// </summary>
    protected int m_enterObs;

    /// <summary>
    /// 离开障碍物的数量
    /// </summary>
    protected int m_leftObs;

    /// <summary>
    /// 是否在悬崖边上
    /// </summary>
    protected bool m_IsOnCliff;

    /// <summary>
    /// 被爆炸时的飞行协程
    /// </summary>
    protected Coroutine m_FlyCoro;

    /// <summary>
    /// 是否受爆炸效果
    /// </summary>
    protected bool m_EffectByExplosion;

    /// <summary>
    /// Cached one-fixed-step wait, created by FlyToTheMoon and yielded by ExplosionFly after each
    /// move.
    /// </summary>
    protected WaitForSeconds m_PhyBreak;

    /// <summary>
    /// 是否需要下一帧变换方向
    /// </summary>
    protected bool m_NeedChangeOriNextTurn;

    /// <summary>
    /// 下一帧方向
    /// </summary>
    protected Vector3 m_OriNextTurn;

    /// <summary>
    /// 是否禁止碰撞
    /// </summary>
    protected bool m_IgnoreCollider;
    /// <summary>
    /// Readies a reused piece: clears recycle state and lifetime, fades the sprite back to opaque,
    /// starts spawn and loop sounds, and kills any leftover disappear tween so its completion
    /// cannot despawn the new life.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_IsOnRecycle = false;
        m_CurLifeTime = 0;
        if(BaseSprite)
            BaseSprite.DOFade(1, 0.01f);
        PlayOnSpawnOnceSFX();
        PlayLifeLoopSFX();
        if(m_DisappearAnim!=null)
        {
            m_DisappearAnim.Kill();
            m_DisappearAnim = null;
        }
    }

    /// <summary>
    /// Clears bounce counts, obstacle tally, explosion and collider-ignore flags and the move timer
    /// so the next spawn starts fresh, then kills the fade tween and stops the loop sound.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        m_IsInVisualObs = false;
        m_BounceTimeOnGround = 0;
        m_BounceTimeOnObstacle = 0;
        m_AttachedObsNum = 0;
        m_EffectByExplosion = false;
        m_FlyCoro = null;
        m_IgnoreCollider = false;
        m_PassedMoveTime = 0;
        if (m_DisappearAnim != null)
        {
            m_DisappearAnim.Kill();
            m_DisappearAnim = null;
        }
        StopLifeLoopSFX();
    }
    /// <summary>
    /// 初始化公共参数
    /// </summary>
    /// <param name="expectHeight">期望最低高度</param>
    /// <param name="expectVertMoveDis">竖直方向期望位移</param>
    /// <param name="spdOfG">竖直方向的初始速度夹角参数</param>
    /// <param name="curSpd">当前速度</param>
    /// <param name="rotateSpd">旋转速度</param>
    /// <param name="currentOri">当前方向</param>
    /// <param name="isShellType">是否是外壳</param>
    public virtual void InitCommonData(float expectHeight, float expectVertMoveDis, float spdOfG,float curSpd,float rotateSpd,Vector3 currentOri, bool isShellType)
    {
        // Takes motion state straight from the caller instead of randomising it; the ground bounce
        // count is reset so the first landing bounces again.
        m_BounceTimeOnGround = 0;
        m_ExpectGroundHeight = expectHeight;
        m_ExpectVertMovementDis = expectVertMoveDis;
        m_SpdOfG = spdOfG;
        m_CurSpd = curSpd;
        m_RotateSpd = rotateSpd;
        m_CurrentOri = currentOri;
        m_IsShellType = isShellType;
    }

    public virtual void InitCommonData(float expectHeight, float expectVertMoveDis, float spdOfG, float curSpd, float rotateSpd, Vector3 currentOri)
    {
        // Same setup for pieces that are not shells.
        InitCommonData(expectHeight, expectVertMoveDis, spdOfG, curSpd, rotateSpd, currentOri, false);

    }

    /// <summary>
    /// 初始化配置
    /// </summary>
    /// <typeparam name="T">对应类型</typeparam>
    /// <param name="callingSource">调用源</param>
    public virtual void InitGizmos<T>(T callingSource)
    {
        // Passes the caller on to the optional init component; without one nothing happens.
        if(GizInitFunction)
            GizInitFunction.OnInit(callingSource);
    }

    /// <summary>
    /// 从父物体初始化时的初始化方法
    /// </summary>
    /// <param name="centerPosition">中心生成物的质心位置</param>
    /// <param name="outsideForce">方向控制力</param>
    public virtual void InitPieceByGizmos(Vector3 centerPosition, Vector3 outsideForce)
    {
        // Marks the piece as spawned and self-moving, then draws a speed and, when spinning, a
        // spin speed with a random sign.
        CanMove = true;
        IfFromSpawn = true;
        m_CurSpd = UnityEngine.Random.Range(CurGizmovementOption.MinMoveSpd, CurGizmovementOption.MaxMoveSpd);
        if(CurGizmovementOption.MoveWithRotate)
            m_RotateSpd = UnityEngine.Random.Range(CurGizmovementOption.MinRotateSpd, CurGizmovementOption.MaxRotateSpd) * (UnityEngine.Random.value >= 0.5f ? 1 : -1);
        // A near-zero outside force keeps the current up as base direction; either way it is
        // turned by a random angle within plus or minus 90 degrees about z.
        if(outsideForce.magnitude <= 0.01f)
            transform.up = Quaternion.Euler(0, 0, (UnityEngine.Random.Range(-1f, 1f)) * 90) * transform.up;
        else
            transform.up = Quaternion.Euler(0, 0, (UnityEngine.Random.Range(-1f, 1f)) * 90) * outsideForce;
        // Velocity is direction times speed; for gravity movement it is split into vertical speed
        // and horizontal velocity. Example: up turned 30 degrees with speed 4 gives (-2, 3.46), so
        // m_SpdOfG is 3.46 and m_CurrentOri is (-2, 0, 0).
        m_CurrentOri = transform.up * m_CurSpd;
        if (CurGizmovementOption.MoveWithGravity)
        {
            // A positive MaxHeight is overwritten with -0.5 in the stored options, so the upper
            // bound of the landing offset stays -0.5 for this and later spawns.
            if(CurGizmovementOption.MaxHeight > 0)
            {
                CurGizmovementOption.MaxHeight = -0.5f;
            }
            m_ExpectGroundHeight = centerPosition.y + UnityEngine.Random.Range(CurGizmovementOption.MinHeight, CurGizmovementOption.MaxHeight);
            m_SpdOfG = Vector3.Project(m_CurrentOri, Vector3.up).y;
            m_CurrentOri = Vector3.Project(m_CurrentOri, Vector3.right);
        }
        // The target time drives damp curve progress for both movement kinds.
        m_TargetMoveTime = UnityEngine.Random.Range(CurGizmovementOption.MinMoveTime, CurGizmovementOption.MaxMoveTime);

        // Sorting order -5 while flying; ChangeMoveState later drops it to -6 unless the piece is
        // despawned.
        BaseSprite.sortingOrder = -5;
    }

    public virtual void InitThrowedTypeGiz(BasicObj baseObj)
    {
        // Thrown pieces always use gravity and spin; this writes into the stored options, so it
        // persists for later spawns of this instance.
        IfFromSpawn = true;
        CanMove = true;
        CurGizmovementOption.MoveWithGravity = true;
        CurGizmovementOption.MoveWithRotate = true;
        // Random sign, -1 or 1 with equal chance, mirroring the launch angle left or right.
        int index = UnityEngine.Random.Range(0, 1f) < 0.5f ? -1 : 1;
        // Landing height is the base object's y plus a random offset between MinHeight and
        // MaxHeight.
        m_ExpectGroundHeight = baseObj.transform.position.y + UnityEngine.Random.Range(CurGizmovementOption.MinHeight, CurGizmovementOption.MaxHeight);
        m_BounceTimeOnGround = 0;
        m_RotateSpd = UnityEngine.Random.Range(CurGizmovementOption.MinRotateSpd, CurGizmovementOption.MaxRotateSpd);
        m_CurSpd = UnityEngine.Random.Range(CurGizmovementOption.MinMoveSpd, CurGizmovementOption.MaxMoveSpd);
        var randHAngle = UnityEngine.Random.Range(CurGizmovementOption.MinOriHAngle, CurGizmovementOption.MaxOriHAngle);
        // Turns up by the mirrored angle, then splits velocity into vertical speed and horizontal
        // velocity as in InitPieceByGizmos.
        transform.up = Quaternion.Euler(0, 0, randHAngle * index) * transform.up;
        m_CurrentOri = transform.up * m_CurSpd;
        m_SpdOfG = Vector3.Project(m_CurrentOri, Vector3.up).y;
        m_CurrentOri = Vector3.Project(m_CurrentOri, Vector3.right);
        m_TargetMoveTime = UnityEngine.Random.Range(CurGizmovementOption.MinMoveTime, CurGizmovementOption.MaxMoveTime);
        // Draws one order above the base object's sprite.
        BaseSprite.sortingOrder = baseObj.BaseSprite.GetComponent<SpriteRenderer>().sortingOrder + 1;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        OnLifeTimeUpdate();
    }

    protected virtual void OnLifeTimeUpdate()
    {
        // Movement runs while spawned or while outside force is allowed; the lifetime and jam
        // timers below run only for spawned pieces.
        if (CanMoveByOutside || IfFromSpawn)
            GizmosMovement();
        if (!IfFromSpawn)
            return;
        if(TypeOfExist.Duration == ExistType)
        {
            m_CurLifeTime += Time.fixedDeltaTime;
            // m_IsOnRecycle ensures the one-second fade starts once; its completion despawns only
            // if the pool still lists the piece as spawned, avoiding a second despawn when another
            // path already returned it.
            if (m_CurLifeTime >= LifeTime && !m_IsOnRecycle)
            {
                m_IsOnRecycle = true;
                if(BaseSprite)
                    m_DisappearAnim = BaseSprite.DOFade(0, 1).OnComplete(() =>
                    {
                        if (MainLevelScene.Instance.GizmosPool.IsSpawned(transform))
                            MainLevelScene.Instance.GizmosPool.Despawn(transform);
                    }) ;
            }
        }
        if(IfFromSpawn && AutoKilledWhenJam)
        {
            // Adds the net obstacle enters minus exits seen since the last step, then resets the
            // per-step counts. Example: 2 enters and 1 exit raise the tally to 1, so jam time
            // grows by fixedDeltaTime each step until the piece leaves.
            m_AttachedObsNum += m_enterObs - m_leftObs;
            if (m_AttachedObsNum <= 0)
                m_JammdTime = 0;
            else
                m_JammdTime += Time.fixedDeltaTime;
            m_enterObs = 0;
            m_leftObs = 0;
            // Once jammed for MaxJamWaitTime in total, the piece is returned to the pool.
            if(m_JammdTime >= MaxJamWaitTime)
            {
                MainLevelScene.Instance.GizmosPool.Despawn(transform);
            }
        }
    }

    /// <summary>
    /// Gizmos的移动
    /// </summary>
    protected virtual void GizmosMovement()
    {
        if(CanMove)
        {
            // Spin turns only the sprite's transform, so transform.up used for direction and
            // raycasts is unchanged.
            if(CurGizmovementOption.MoveWithRotate)
                BaseSprite.transform.Rotate(new Vector3(0, 0, m_RotateSpd) * Time.fixedDeltaTime);
            // Gravity movement takes precedence; line movement runs only when gravity is off.
            if (CurGizmovementOption.MoveWithGravity)
            {
                if (!CanMove){
                    return;
                }
                MoveWithGravity();
                return;
            }
            if (!CanMove){
                return;
            }
            MoveWithLine();
        }else if(CanMoveByOutside)
        {
            // After self-motion ends, the piece drifts by OutsideForce per second.
            transform.position += OutsideForce * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// 带重力的移动（抛物线）
    /// </summary>
    protected virtual void MoveWithGravity()
    {
        float xMovementCurSpd = m_CurrentOri.x;
        if (CurGizmovementOption.EffectDampWhenGravityMove)
        {
            // Horizontal speed scales by 1 minus the damp curve at elapsed/target time; elapsed is
            // clamped at the target, so the curve is never sampled past 1.
            xMovementCurSpd = m_CurrentOri.x * (1 - CurGizmovementOption.DampCurve.Evaluate(m_PassedMoveTime / m_TargetMoveTime));
            m_PassedMoveTime += Time.fixedDeltaTime;
            if (m_PassedMoveTime >= m_TargetMoveTime)
            {
                m_PassedMoveTime = m_TargetMoveTime;
            }
        }
        // Moves by horizontal and vertical speed, then adds Gravity to the vertical speed, so a
        // negative Gravity turns a rise into a fall.
        transform.position += xMovementCurSpd * Vector3.right * Time.fixedDeltaTime + m_SpdOfG * Time.fixedDeltaTime * Vector3.up;
        m_SpdOfG += CurGizmovementOption.Gravity * Time.fixedDeltaTime;
        // On reaching landing height: over a cliff the piece falls off, the first ground contact
        // bounces off an upward normal, and later contacts go to HeightCheck to settle.
        if (transform.position.y <= m_ExpectGroundHeight)
        {
            if(m_IsOnCliff)
            {
                OnFall();
                return;
            }
            if (m_BounceTimeOnGround == 0)
            {
                Reflect(Vector3.up);
                m_BounceTimeOnGround++;
                return;
            }
            HeightCheck();
        }
    }

    /// <summary>
    /// 无重力，直线运动
    /// </summary>
    protected virtual void MoveWithLine()
    {
        // Speed is scaled by 1 minus the damp curve at elapsed/target time. Example: target 1 s,
        // at 0.5 s with curve 0.25, the piece moves at 75% speed.
        transform.position += m_CurrentOri * (m_CurSpd * ( 1 - CurGizmovementOption.DampCurve.Evaluate(m_PassedMoveTime / m_TargetMoveTime))) * Time.fixedDeltaTime;
        m_PassedMoveTime += Time.fixedDeltaTime;
        // When the target time is reached, self-motion ends and the timer resets for reuse.
        if (m_PassedMoveTime >= m_TargetMoveTime)
        {
            ChangeMoveState();
            m_PassedMoveTime = 0;
        }
    }

    /// <summary>
    /// 切换为物理运动
    /// </summary>
    protected virtual void ChangeMoveState()
    {
        // With the flag set, a piece ending inside a visual obstacle is returned to the pool;
        // otherwise it is drawn further back at order -6.
        if (WillChangeLayerByEndState && m_IsInVisualObs)
            MainLevelScene.Instance.GizmosPool.Despawn(transform);
        else
        {
            BaseSprite.sortingOrder = -6;
        }
        // Handing over to outside-force drift in GizmosMovement; gravity pieces also play a bounce
        // sound here.
        CanMove = false;
        CanMoveByOutside = true;
        if(CurGizmovementOption.MoveWithGravity)
            PlayBounceSFX();
    }

    /// <summary>
    /// 甲壳类额外移动协程(更加平滑）
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator AdditiMovement()
    {
        ChangeMoveState();
        // Shell slide trace: start speed 0.5 in the travel direction, reduced by 2 per second; the
        // loop ends when the sign flips, after about 0.25 s and 0.0625 units.
        int index = m_CurrentOri.x > 0 ? 1 : -1;
        float startSpd = UnityEngine.Random.Range(0.5f, 0.5f) * index;
        float curSpd = startSpd;
        while(curSpd * startSpd > 0)
        {
            yield return null;
            transform.position += curSpd * Time.deltaTime * Vector3.right;
            curSpd -= 2 * index * Time.deltaTime;
        }
        m_ShellAdditiMovement = null;

    }

    /// <summary>
    /// 根据法线进行方向变换(弹跳时执行）
    /// </summary>
    /// <param name="normal"></param>
    protected virtual void Reflect(Vector3 normal)
    {
        // Current velocity built from horizontal speed and vertical speed.
        Vector3 curDir = new Vector3(m_CurrentOri.x, m_SpdOfG, 0);
        // When the angle between normal and velocity is at most about 90 degrees the piece is not
        // moving into the surface, so motion ends instead of bouncing.
        if((Mathf.Abs(Vector2.Angle(normal, curDir)) - 90f) < 0.001f)
        {
            ChangeMoveState();
            return;
        }
        // Only the reflected direction is kept; its length comes back from m_CurSpd, damped by a
        // random factor of 0.1 to 0.5, or 0.3 to 0.5 for shells. Example: reflected (0.6, 0.8),
        // speed 5 and factor 0.4 give vertical speed 1.6.
        var afterReflect = Vector3.Reflect(curDir, normal).normalized;
        float bounceEnergyPar = m_IsShellType ? UnityEngine.Random.Range(0.3f, 0.5f) : UnityEngine.Random.Range(0.1f, 0.5f);
        m_SpdOfG = Vector3.Project(afterReflect * m_CurSpd, Vector3.up).y * bounceEnergyPar;
        if(m_IsShellType)
        {
            // For shells, a normal with no x component raises the rebound sixfold, halves it if it
            // reaches m_CurSpd, and caps it by the allowed rise; other normals shrink that allowed
            // rise by 20%.
            if(normal.x == 0)
            {
                m_SpdOfG *= 6;
                StartCoroutine(TestForCheckSpd());
                if (m_SpdOfG >= m_CurSpd)
                    m_SpdOfG /= 2;
                // Cap example: Gravity -30 and allowed rise 1.5 give sqrt(2 times 30 times 1.5)
                // times 0.8, about 7.59.
                if(m_SpdOfG * m_SpdOfG / 2 / 30 >= m_ExpectVertMovementDis)
                {
                    //确保跳不出屏幕上方
                    m_SpdOfG = Mathf.Sqrt(2 * Mathf.Abs((CurGizmovementOption.Gravity) * m_ExpectVertMovementDis)) * 0.8f;
                }
            }
            else
            {
                m_ExpectVertMovementDis *= 0.8f;
            }
        }
        // Horizontal speed keeps its magnitude scaled by 0.6 to 1 (0.3 to 1 for shells) and takes
        // its sign from the reflected direction.
        bounceEnergyPar = m_IsShellType ? UnityEngine.Random.Range(0.3f, 1) : UnityEngine.Random.Range(0.6f, 1);
        m_CurrentOri = new Vector3(Mathf.Abs(m_CurrentOri.x * bounceEnergyPar) * (afterReflect.x >0 ? 1 : -1), 0, 0);
        // Shells lower their landing height by 0.05 per bounce, so each landing settles a little
        // deeper.
        m_ExpectGroundHeight = m_IsShellType ? m_ExpectGroundHeight - 0.05f : m_ExpectGroundHeight;
        PlayBounceSFX();
    }

    /// <summary>
    /// 检查速度是否会超过屏幕范围的测试性协程
    /// </summary>
    /// <returns></returns>
    public IEnumerator TestForCheckSpd()
    {
        while(m_SpdOfG > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 高度检测（当上升的竖直速度为0时）
    /// </summary>
    public void HeightCheck()
    {
        // Settles only once the piece is falling and below landing height; while still rising it
        // keeps flying.
        if (m_SpdOfG > 0)
            return;
        if (transform.position.y < m_ExpectGroundHeight)
            ChangeMoveState();
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Set by FlyToTheMoon and cleared only on despawn, so an exploded piece ignores every
        // trigger until reused.
        if (m_IgnoreCollider)
            return;
        //视野障碍物遮挡
        if ((1 << other.gameObject.layer) == 1 << 21)
        {
            m_IsInVisualObs = true;
        }
        // Counts entries into layer 11 for the jam tally, applied and reset in OnLifeTimeUpdate.
        if (AutoKilledWhenJam && ((1 << other.gameObject.layer) ==  1 << 11))
        {
            m_enterObs += 1;
        }
        // Only spawned pieces bounce off layer 11 objects tagged TerrainObs; without bounce
        // permission or once MaxBounceTime is used up, the piece is returned to the pool.
        if(IfFromSpawn && ((1 << other.gameObject.layer) == 1 << 11) && (other.gameObject.CompareTag("TerrainObs")))
        {
            if(CurGizmovementOption.CanBounce && m_BounceTimeOnObstacle < CurGizmovementOption.MaxBounceTime)
            {
                // The first ray starts 0.1 behind along up and aims at the collider's closest
                // point, length 1; on a miss a second ray from 0.5 behind along up, length 2, is
                // tried. Either hit on BounceLayer gives the reflect normal; if both miss the
                // piece is despawned and the cliff check is skipped.
                var closetPoint = other.ClosestPoint(transform.position);
                RaycastHit curHit;
                Vector3 biasedPos = transform.position - transform.up * 0.1f;
                var rayLeftVec = closetPoint - biasedPos;
                Debug.DrawRay(biasedPos, transform.up * 2);
                if (Physics.Raycast(biasedPos, rayLeftVec, out curHit, 1, CurGizmovementOption.BounceLayer.value))
                {
                    Reflect(curHit.normal);
                    m_BounceTimeOnObstacle++;
                }
                else if (Physics.Raycast(transform.position - transform.up * 0.5f, transform.up, out curHit, 2, CurGizmovementOption.BounceLayer.value))
                {
                    Reflect(curHit.normal);
                    m_BounceTimeOnObstacle++;
                }
                else
                {
                    MainLevelScene.Instance.GizmosPool.Despawn(transform);
                    return;
                }
            }
            else
            {
                MainLevelScene.Instance.GizmosPool.Despawn(transform);
            }
        }
        if ((1 << other.gameObject.layer) == 1 << 22)//进入边缘触发器
        {
            m_IsOnCliff = true;
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter: clears the visual obstacle and cliff flags and counts layer 11 exits
    /// for the jam tally.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if ((1 << other.gameObject.layer) == 1 << 21)
        {
            m_IsInVisualObs = false;
        }
        if (AutoKilledWhenJam && ((1 << other.gameObject.layer) ==  1<<11))
        {
            m_leftObs += 1;
        }
        if ((1 << other.gameObject.layer) == 1 << 22)//退出边缘触发器
        {
            m_IsOnCliff = false;
        }
    }

    /// <summary>
    /// 落下方式一 （掉落下地图外）
    /// </summary>
    protected void OnFall()
    {
        // Disables the collider and outside drift, and lowers landing height by 10 so gravity
        // keeps pulling the piece down past the edge while it fades.
        if(CurCollider)
            CurCollider.enabled = false;
        CanMoveByOutside = false;
        m_ExpectGroundHeight -= 10;
        // After fading over DelayRecycleTime, collider, scale, colour and cliff flag are restored
        // before despawning, since the pooled object will be reused.
        BaseSprite.DOColor(new Color(0, 0, 0, 0), DelayRecycleTime).OnComplete(delegate
        {
            //回收
            if (IfFromSpawn)
            {
                CurCollider.enabled = true;
                transform.localScale = Vector3.one;
                BaseSprite.color = new Color(1, 1, 1, 1);
                m_IsOnCliff = false;
                MainLevelScene.Instance.GizmosPool.Despawn(transform);
            }
        });
    }

    /// <summary>
    /// 碎片爆炸方式
    /// </summary>
    /// <param name="oriVec">原始方向</param>
    /// <param name="force">运动力</param>
    public void FlyToTheMoon(Vector3 oriVec, float force)
    {
        // Only one flight coroutine runs at a time; repeated calls while flying only reset the
        // flags, and triggers stay ignored from here until despawn.
        m_EffectByExplosion = true;
        m_NeedChangeOriNextTurn = false;
        if (m_FlyCoro == null)
        {
            m_IgnoreCollider = true;
            m_FlyCoro = StartCoroutine(ExplosionFly(oriVec, force));
            m_PhyBreak = new WaitForSeconds(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// 爆炸飞行协程
    /// </summary>
    /// <param name="oriVec">原始方向</param>
    /// <param name="force">运动力</param>
    /// <returns>空</returns>
    protected IEnumerator ExplosionFly(Vector3 oriVec,float force)
    {
        var curVec = oriVec;
        float passedTime = 0;
        // Each step raycasts ahead by this step's distance against layers 21 and 11; a hit
        // shortens the step to the hit point and queues the reflected direction for the next step.
        while (force >= 1.5f)
        {
            RaycastHit curHit;
            var curForce = force * Time.fixedDeltaTime;
            if (m_NeedChangeOriNextTurn)
            {
                curVec = m_OriNextTurn;//当前帧变换方向
                m_NeedChangeOriNextTurn = false;
            }
            m_NeedChangeOriNextTurn = Physics.Raycast(transform.position, curVec, out curHit, curForce, (1 << 21) | (1<<11));
            if (m_NeedChangeOriNextTurn)
            {
                m_OriNextTurn = Vector3.Reflect(curVec, curHit.normal);
                curForce = Vector3.Distance(transform.position, curHit.point);//修改速度
            }
            transform.position += curVec * curForce;
            // Force decays by force squared per second until below 1.5. Example at fixedDeltaTime
            // 0.02: 10 becomes 8, then 6.72. If force times fixedDeltaTime exceeds 1, as with 60
            // (60 minus 72), it turns negative and the flight ends after one step.
            force -= force * force * Time.fixedDeltaTime;
            passedTime += Time.fixedDeltaTime;
            yield return m_PhyBreak;
        }
        // Clearing the handle lets a later FlyToTheMoon start a new flight.
        m_FlyCoro = null;

    }

    protected void PlayOnSpawnOnceSFX()
    {
        if (OnSpawnOnceSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(OnSpawnOnceSFXPre, transform.position);
        }
    }

    protected void PlayLifeLoopSFX()
    {
        if (LifeLoopSFXPre)
        {
            // Keeps the returned handle so StopLifeLoopSFX can end the loop on despawn.
            LifeLoopSFX = AudioManager.PlaySoundEffectWithOverride(LifeLoopSFXPre, transform.position);
        }
    }

    protected void StopLifeLoopSFX()
    {
        if (LifeLoopSFX)
        {
            LifeLoopSFX.StopAndDespawnSFX();
            LifeLoopSFX = null;
        }
    }

    protected void PlayBounceSFX()
    {
        // An empty list plays nothing; the exclusive upper bound of the int Range makes every
        // entry selectable.
        if (BounceSFXPreList.Count > 0)
        {
            AudioManager.PlaySoundEffectWithOverride(BounceSFXPreList[UnityEngine.Random.Range(0, BounceSFXPreList.Count)], transform.position);
        }
    }
}
