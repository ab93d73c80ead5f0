/*
 * Turns damage on a breakable trap into a single break, with an optional three-stage damage
 * animation, a timed or animation-driven delay, and an automatic reset. The IBreakableObj methods
 * forward to protected virtual counterparts. ActuTakeDamage lowers HP or a hit count, derives
 * curHPRate and picks a stage; stage 3 or a zero rate leads to ActuBrokenOnce. ActuBrokenOnceFunc
 * runs the break effects once, guarded by m_ExcuteFlag, then reaches OnBreakDown either directly
 * or, with stages, through EnterDestroyedState. OnBreakDown hides or moves the trap and may
 * schedule AutoReset, whose TirggerReset restores the counters and clears the flag.
 * AssignRelativeRoom must run before damage, because it fills HP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrapAbility;
using Random = UnityEngine.Random;
using System;

public class BasicBreakableTrap : BasicTrap, IBreakableObj
{
    /// <summary>
    /// Animator bool parameter names. ActuBreakActionByDmg and ActuBrokenOnceFunc set them, and
    /// TirggerReset clears them.
    /// </summary>
    protected string BreakProg01BoolName = "Progress01";
    protected string BreakProg02BoolName = "Progress02";
    protected string BreakDownBoolName = "BreakDown";
    protected string DestroyBoolName = "Destroyed";

    [Header("破坏参数")]
    [Tooltip("是否是生成出来的")]
    public bool IfFromSpawn = false;
    /// <summary>
    /// Captured in Start, and again on every AssignRelativeRoom for spawned traps. OnBreakDown
    /// offsets the trap from this position and TirggerReset returns it here.
    /// </summary>
    protected Vector3 m_oriLocPos = new();

    /// <summary>
    /// Set once the break has executed, so repeated damage, stage 3 and DelyAnimEnd cannot run it
    /// twice. Only TirggerReset clears it.
    /// </summary>
    protected bool m_ExcuteFlag = false;

    [Tooltip("Gizmos的总分类")]
    public BasicGizmos.TotalTypeOfGiz GizmosTotalType;

    [Tooltip("是否有动画")]
    public bool IfHasAnim = false;

    [Tooltip("最大生命值")]
    public int MaxHP = 0;
    protected int CurHP = 0;
    /// <summary>
    /// Remaining fraction of HP or hits, from 1 down to 0, which ActuTakeDamage compares against
    /// the stage bands.
    /// </summary>
    protected float curHPRate = 1;
    [Tooltip("最大承受次数")]
    public int MaxTakeTimes;
    protected int CurTakeTimes = 0;

    [Tooltip("承受伤害的方式")]
    public BreakAbleGizmos.TypeOfDamageTaking DamageTakingType;

    [Tooltip("是否有损坏过程")]
    public bool IfHasBrokenProgress;
    /// <summary>
    /// Highest damage stage reached so far, with 0 meaning intact. Stages only move forward, up to
    /// 3.
    /// </summary>
    protected int CurBrokenProgIndex = 0;
    protected int BrokenProgressLimIndex = 3;

    [Tooltip("损坏状态")]
    public BreakAbleGizmos.StateOfBreak BreakState;
    

    [Header("毁坏相关参数")]
    
    [Tooltip("允许造成损坏的伤害来源")]
    public BreakAbleGizmos.TypeOfDmgSourceLim DmgSourceLim;
    public BreakAbleGizmos.TypeOfDmgSourceLim CurDmgSourceLim
    {
        get { return DmgSourceLim; }
    }
    public BasicGizmos.TotalTypeOfGiz CurGizmosTotalType
    { 
        get { return GizmosTotalType;} 
    }


    [Header("摧毁效果相关")]
    [Tooltip("摧毁时是否有碎片弹出")]
    public bool IfHasPiecesWhenDes = false;
    [Tooltip("飞散残片")]
    public List<GameObject> PiecesList;
    
    [Tooltip("摧毁时是否生成可交互物体")]
    public bool IfHasInteractObjWhenDes = false;
    [Tooltip("可交互物体链表")]
    public List<GameObject> InteractObjList;
    [Tooltip("可交互物体生成位置")]
    public Transform InteractObjPos;

    [Tooltip("光效列表")]
    public List<GameObject> LightEffectList = new List<GameObject>();


    [Tooltip("摧毁时是否有额外特效")]
    public bool IfHasEffectWhenDes = false;
    [Tooltip("摧毁时的特效Prefab")]
    public GameObject EffectPreWhenDes = null;
    [Tooltip("摧毁特效生成位置（如果需要额外指定")]
    public Transform EffectPos;
    protected Vector3 m_desEffectPos = new Vector3();
    protected EffectAnimObj m_EffectOnDes = null;

    [Tooltip("摧毁时是否需要关闭阴影")]
    public bool CloseShadowWhenDes = false;
    [Tooltip("摧毁后是否关闭图像")]
    public bool HideSpriteAfterBreakdown = false;

    [Header("屏幕抖动相关")]
    [Tooltip("抖动速度")]
    public float ShakeSpeed;
    [Tooltip("抖动距离")]
    public float ShakeDistance;
    [Tooltip("抖动次数")]
    public int ShakeNumber;

    [Header("")]
    [Tooltip("BrokenOnce是否延迟执行")]
    public bool DelyBroken;
    [Tooltip("执行BrokenOnce前延迟")]
    public float DelyBeforeBroken = 0.0f;
    [Tooltip("是否有延时动画")]
    public bool HasDelyAnim;
    [Tooltip("延时结束是否由动画触发")]
    public bool DelyContByAnim;
    /// <summary>
    /// Handle of the pending DelyBrokenOnce timer. While it is non-null no second timer starts, and
    /// EndLife stops and clears it.
    /// </summary>
    protected Coroutine m_DelyBrokenCoro;

    [Header("自动重置相关")]   
    
    [SerializeField]
    [Tooltip("破坏后是否自动重置，与生成型条件互斥")]
    protected bool m_AutoResetAfterBroken = false;
    [SerializeField]
    [Tooltip("自动重置等待时长")]
    protected float m_AutoResetWaitTime = 0.1f;
    [SerializeField]
    [Tooltip("")]
    protected string m_ResetAnimName;
    [SerializeField]
    [Tooltip("重置前显示特效")]
    protected GameObject m_ResetEffectPre = null;
    [SerializeField]
    [Tooltip("重置前特效生成位置，空默认使用陷阱Transform")]
    protected Transform m_ResetEffectTran = null;
    protected SpriteCustomRender SpriteCR;    
    /// <summary>
    /// Handle of the pending AutoReset, kept so that OnBreakDown can restart the wait instead of
    /// running two resets.
    /// </summary>
    protected Coroutine m_CoroAutoReset;

    [SerializeField]
    [Tooltip("被摧毁时是否移动碰撞器")]
    protected bool m_MoveColliderWhenDestroy = true;

    protected override void Start()
    {
        base.Start();
        m_oriLocPos = transform.localPosition;
    }
    public override void AssignRelativeRoom(DungeonRoom room)
    {
        base.AssignRelativeRoom(room);
        // Falls back to the given room when the base call leaves RelativeDungRoom empty.
        if(RelativeDungRoom == null)
        {
            RelativeDungRoom = room;
        }
        // Resets the trap to intact on every room assignment, so a reused instance starts with
        // full HP or hits and no stage.
        SpriteCR = BaseSprite.GetComponent<SpriteCustomRender>();
        BaseSprite.gameObject.SetActive(true);
        CurHP = MaxHP;
        CurTakeTimes = MaxTakeTimes;
        curHPRate = 1;
        CurBrokenProgIndex = 0;
        BreakState = BreakAbleGizmos.StateOfBreak.Intact;
        if(IfFromSpawn)
        {
            m_oriLocPos = this.transform.localPosition;
        }
        // Links the animator's BreakableTrapAnimEvent back to this trap, so that animator object
        // must carry the component whenever HasAnim is set.
        if(HasAnim && MyAnimator)
        {
            MyAnimator.GetComponent<BreakableTrapAnimEvent>().MyBreakableTrap = this;
        }
    }
    /// <summary>
    /// Applies one hit. With ActualValue and MaxHP 90, 40 damage leaves 50 (rate 0.556, stage 1),
    /// another 40 leaves 10 (0.111, stage 2), and a third clamps HP to 0 (stage 3 and the break).
    /// </summary>
    protected virtual void ActuTakeDamage(int actualDmg)
    {
        switch(DamageTakingType)
        {
            case BreakAbleGizmos.TypeOfDamageTaking.ActualValue:
                if(CurHP - actualDmg > 0)
                {
                    CurHP -= actualDmg;
                }
                else
                {
                    CurHP = 0;
                }
                curHPRate = (float)CurHP / (float)MaxHP;
                break;
            // Each hit costs one take, whatever its damage. With MaxTakeTimes 3 the rates are
            // 0.667 (above 0.6666, so no stage), then 0.333 (stage 1), then 0, which jumps
            // straight to stage 3.
            case BreakAbleGizmos.TypeOfDamageTaking.FixedTimes:
                if(CurTakeTimes - 1 > 0)
                {
                    CurTakeTimes -= 1;
                }
                else
                {
                    CurTakeTimes = 0;
                }
                curHPRate = (float)CurTakeTimes / (float)MaxTakeTimes;
                break;
            // Breaks on any hit without touching curHPRate, so the stage checks below still see
            // the earlier rate.
            case BreakAbleGizmos.TypeOfDamageTaking.DestroyOnceTrigger:
                ActuBrokenOnce();
                break;
            default:
                break;
        }
        // The hit flash plays on every hit, including the one that breaks the trap.
        if(SpriteCR)
        {
            SpriteCR.Z_StartFlashColorByHitted();
        }
        // The bands are (0.3333, 0.6666] for stage 1, (0, 0.3333] for stage 2 and 0 or below for
        // stage 3, and nothing happens above 0.6666. Repeated hits inside one band are ignored by
        // the index check in ActuBreakActionByDmg.
        if(IfHasBrokenProgress)
        {
            if(curHPRate > 0.3333f && curHPRate <= 0.6666f)
            {
                ActuBreakActionByDmg(1);
            }
            else if(curHPRate > 0f && curHPRate <= 0.3333f)
            {
                ActuBreakActionByDmg(2);
            }
            else if(curHPRate <= 0f)
            {
                ActuBreakActionByDmg(3);
            }
        }
        else
        {
            // Without stages, only a fully depleted rate breaks the trap.
            if(curHPRate <= 0f)
            {
                ActuBrokenOnce();
            }
        }

    }

    /// <summary>
    /// Advances to a damage stage. It is also reachable directly through
    /// IBreakableObj.BreakActionByDmg, so a stage can be forced without any damage.
    /// </summary>
    protected virtual void ActuBreakActionByDmg(int breakProgIndex)
    {
        // Requests at or below the current stage are ignored, so stages never regress or repeat
        // their events.
        if(breakProgIndex <= CurBrokenProgIndex)
        {
            return;
        }
        CurBrokenProgIndex = breakProgIndex;
        switch(breakProgIndex)
        {
            case 1:
                this.MyAnimator.SetBool(BreakProg01BoolName, true);
                BreakState = BreakAbleGizmos.StateOfBreak.Broken;
                BreakLv1Event();
                break;
            case 2:
                this.MyAnimator.SetBool(BreakProg02BoolName, true);
                // Clearing Progress01 here keeps only one progress bool true at a time.
                this.MyAnimator.SetBool(BreakProg01BoolName, false);
                BreakState = BreakAbleGizmos.StateOfBreak.Broken;
                BreakLv2Event();
                break;
            case 3:
                BreakState = BreakAbleGizmos.StateOfBreak.Destroyed;
                BreakLv3Event();
                // Stage 3 marks the trap Destroyed and starts the break. For staged traps that
                // sets BreakDown instead of calling OnBreakDown immediately.
                ActuBrokenOnce();
                
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Takes the broken trap out of play: it hides the shadow, hides the sprite of traps without
    /// animation, leaves render sorting, ends its life after a short wait and may queue a reset.
    /// </summary>
    protected virtual void OnBreakDown()
    {
        if(IfHasShadow)
        {
            ShadowSprite.gameObject.SetActive(false);
        }
        if(!IfHasAnim)
        {
            BaseSprite.gameObject.SetActive(false);
        }
        QuitRoomRenderSort();
        // Either pushes the trap 20 units along local z from its original position or strips its
        // tag. TirggerReset undoes whichever branch ran, restoring the position or the Bunker tag.
        if (m_MoveColliderWhenDestroy)
        {
            transform.localPosition = m_oriLocPos + new Vector3(0, 0, 20f);   
        }
        else 
        {
            tag = "Untagged";
        }
        // After 0.1 s EndLife returns spawned instances to the pool.
        StartCoroutine(DelayEndLife());
        if (HideSpriteAfterBreakdown && BaseSprite)
        {
            BaseSprite.gameObject.SetActive(false);
        }
        // Auto reset applies only to traps not created by spawning. Restarting the coroutine keeps
        // a single pending reset.
        if(!IfFromSpawn)
        {
            if(m_AutoResetAfterBroken)
            {
                if(m_CoroAutoReset != null)
                {
                    StopCoroutine(m_CoroAutoReset);
                }
                m_CoroAutoReset = StartCoroutine(AutoReset());
            }
        }
    }
    protected virtual IEnumerator DelayEndLife()
    {
        yield return new WaitForSeconds(0.1f);
        EndLife();
    }
    /// <summary>
    /// Returns the instance to GizmosPool only while the pool still reports it as spawned, so a
    /// second call does not despawn it again. It also cancels a pending delayed break.
    /// </summary>
    public virtual void EndLife()
    {
        if(IfFromSpawn && MainLevelScene.Instance.GizmosPool.IsSpawned(this.transform))
        {
            MainLevelScene.Instance.GizmosPool.Despawn(this.transform);
        }
        if(m_DelyBrokenCoro != null)
        {
            StopCoroutine(m_DelyBrokenCoro);
            m_DelyBrokenCoro = null;
        }
    }
    /// <summary>
    /// Entry point for breaking. With DelyBroken, every call before the break runs
    /// WorkBeforeBrokenOnceCount and sets the DelyBroken bool again, but only the first call starts
    /// the timer.
    /// </summary>
    protected void ActuBrokenOnce()
    {
        if(DelyBroken)
        {
            if(m_ExcuteFlag)
            {
                return;
            }
            WorkBeforeBrokenOnceCount();
            if(HasDelyAnim)
            {
                MyAnimator.SetBool("DelyBroken", true);
            }
            // In timer mode DelyBrokenOnce finishes the break after DelyBeforeBroken. In animation
            // mode the delay is zeroed and DelyAnimEnd finishes the break instead.
            if(!DelyContByAnim)
            {
                if(m_DelyBrokenCoro == null)
                m_DelyBrokenCoro = StartCoroutine(DelyBrokenOnce());
            }
            else
            {
                DelyBeforeBroken = 0f;
            }
            return;
        }
        else
        {
            ActuBrokenOnceFunc();
        }
    }
    protected IEnumerator DelyBrokenOnce()
    {
        yield return new WaitForSeconds(DelyBeforeBroken);
        ActuBrokenOnceFunc();
    }
    protected virtual void WorkBeforeBrokenOnceCount()
    {}
    /// <summary>
    /// Performs the break effects once: it stops the hit flash, spawns pieces, interactables and
    /// the effect as configured, turns off the shadow and the light effects, then moves on to the
    /// final state.
    /// </summary>
    protected virtual void ActuBrokenOnceFunc()
    {
        if(m_ExcuteFlag)
        {
            return;
        }
        m_ExcuteFlag = true;
        if(SpriteCR)
        {
            SpriteCR.Z_StopFlashHittedColor();
        }
        if(IfHasPiecesWhenDes)
        {
            SpawnPiecesWhenDes();
        }
        if(IfHasInteractObjWhenDes)
        {
            SpawnInteractObj();
        }
        if(IfHasEffectWhenDes)
        {
            SpawnEffectWhenDes();
        }
        if(IfHasShadow && CloseShadowWhenDes)
        {
            ShadowSprite.enabled = false;
        }
        for(int i = 0; i < LightEffectList.Count; ++i)
        {
            LightEffectList[i].SetActive(false);
        }
        // Staged traps only set BreakDown here and leave OnBreakDown to EnterDestroyedState. Traps
        // without stages break down immediately.
        if(IfHasBrokenProgress)
        {
            MyAnimator.SetBool(BreakDownBoolName, true);
            MyAnimator.SetBool(BreakProg01BoolName, false);
            MyAnimator.SetBool(BreakProg02BoolName, false);
        }
        else
        {
            OnBreakDown();
        }
    }
    protected virtual void SpawnPiecesWhenDes()
    {
        // Each piece comes from GizmosPool and is placed at the trap's x and y with z set to 0.
        for(int i = 0; i < PiecesList.Count; ++i)
        {
            Transform thisPiece = MainLevelScene.Instance.GizmosPool.Spawn(PiecesList[i].transform);
            Vector3 v = new Vector3(this.transform.position.x, this.transform.position.y, 0f);
            thisPiece.transform.position = v;
            PiecesGizmos pg = thisPiece.GetComponent<PiecesGizmos>();
            if(pg)
            {
                pg.InitPieceByGizmos(v, Vector3.zero);
            }
        }        
    }
    protected virtual void SpawnInteractObj()
    {
        // InteractObjPos must be assigned whenever this list is not empty, because every spawned
        // object is placed at its x and y.
        for(int i = 0; i < InteractObjList.Count; ++i)
        {
            Transform thisInteractObj = MainLevelScene.Instance.InteractObjPool.Spawn(InteractObjList[i].transform);
            Vector3 v = new Vector3(this.InteractObjPos.position.x, this.InteractObjPos.position.y, 0f);
            thisInteractObj.transform.position = v;
        }
    }

    protected virtual void SpawnEffectWhenDes()
    {
        if(EffectPreWhenDes == null)
        {
            return;
        }
        // The effect spawns at EffectPos when it is set, otherwise at the trap.
        m_desEffectPos = EffectPos ? EffectPos.position : this.transform.position;
        // Prefers the object EffectLoader returns for the prefab's name and falls back to the
        // prefab itself.
        GameObject aa = EffectLoader.GetEffectObj(EffectPreWhenDes.name);
        aa = aa ? aa : EffectPreWhenDes;
        m_EffectOnDes = MainLevelScene.EffectPool.Spawn(aa).GetComponent<EffectAnimObj>();
        m_EffectOnDes.transform.position = m_desEffectPos;
        // A sorting order one above the base sprite draws the effect in front of the trap.
        m_EffectOnDes.AssignSpriteRenderSort(this.BaseSprite.sortingOrder + 1);
    }


    /// <summary>
    /// Removes the trap from the room's render-sort list and gives its sprite a fixed sorting
    /// order.
    /// </summary>
    public virtual void QuitRoomRenderSort()
    {
        if(RelativeDungRoom)
        {
            RelativeDungRoom.UpdateNeedRenderSortObjList(this, false);
        }
        UpdateSpriteRenderSort(-11);
    }
    public virtual void SpecialAnimAction()
    {}
    /// <summary>
    /// Completes a break: it clears BreakDown, disables the animator so it stops updating, then
    /// runs OnBreakDown.
    /// </summary>
    public virtual void EnterDestroyedState()
    {
        if(IfHasBrokenProgress && MyAnimator)
        {
            MyAnimator.SetBool(BreakDownBoolName, false);
        }

        if(MyAnimator)
        {
            MyAnimator.enabled = false;
        }
        
        OnBreakDown();
    }
    /// <summary>
    /// Continues an animation-driven delayed break. It does nothing unless DelyContByAnim is set,
    /// and the m_ExcuteFlag check in ActuBrokenOnceFunc prevents a second run.
    /// </summary>
    public virtual void DelyAnimEnd()
    {
        if(!DelyContByAnim)
        {
            return;
        }
        MyAnimator.SetBool("PreComplete", false);
        ActuBrokenOnceFunc();
    }


    protected virtual void BreakLv1Event()
    {}
    protected virtual void BreakLv2Event()
    {}
    protected virtual void BreakLv3Event()
    {}
    /// <summary>
    /// The explicit interface members route to protected virtual methods, so subclasses change
    /// behaviour by overriding the Actu methods.
    /// </summary>
    void IBreakableObj.BreakActionByDmg(int breakProgIndex)
    {
        ActuBreakActionByDmg(breakProgIndex);
    }
    void IBreakableObj.TakeDamage(int actualDmg)
    {
        ActuTakeDamage(actualDmg);
    }
    void IBreakableObj.BrokenOnce()
    {
        ActuBrokenOnce();
    }
    /// <summary>
    /// After m_AutoResetWaitTime, resets the trap and spawns the optional effect only when
    /// m_ResetAnimName is empty. The effect goes to m_ResetEffectTran or the trap, with sorting
    /// order 400. The handle is cleared in every case.
    /// </summary>
    protected IEnumerator AutoReset()
    {
        yield return new WaitForSeconds(m_AutoResetWaitTime);
        if(m_ResetAnimName == "")
        {
            TirggerReset();
            if(m_ResetEffectPre)
            {
                Transform thisEffect = MainLevelScene.EffectPool.Spawn(m_ResetEffectPre);
                thisEffect.position = m_ResetEffectTran ? m_ResetEffectTran.position : this.transform.position;
                EffectAnimObj thisEffectComp = thisEffect.GetComponent<EffectAnimObj>();
                thisEffectComp.AssignSpriteRenderSort(400);
            }
        }
        m_CoroAutoReset = null;
    }
    /// <summary>
    /// Undoes a break: lights, shadow and sprite come back, and the animator is re-enabled and
    /// rebound to its default state with its bools cleared. It also rejoins render sorting, refills
    /// the counters and restores the position or tag, leaving the trap Intact and able to break
    /// again.
    /// </summary>
    public virtual void TirggerReset()
    {
        for(int i = 0; i < LightEffectList.Count; ++i)
        {
            LightEffectList[i].SetActive(true);
        }
        if(IfHasShadow)
        {
            ShadowSprite.gameObject.SetActive(true);
        }
        BaseSprite.gameObject.SetActive(true);
        MyAnimator.enabled = true;
        MyAnimator.Rebind();
        MyAnimator.SetBool(BreakDownBoolName, false);
        MyAnimator.SetBool(BreakProg01BoolName, false);
        MyAnimator.SetBool(BreakProg02BoolName, false);
        if(RelativeDungRoom)
        {
            RelativeDungRoom.UpdateNeedRenderSortObjList(this, true);
        }
        curHPRate = 1f;
        CurHP = MaxHP;
        CurTakeTimes = MaxTakeTimes;
        if (m_MoveColliderWhenDestroy)
        {
            transform.localPosition = m_oriLocPos; 
        }
        else 
        {
            tag = "Bunker";
        }
        BreakState = BreakAbleGizmos.StateOfBreak.Intact;
        m_ExcuteFlag = false;
        CurBrokenProgIndex = 0;
    }
}
