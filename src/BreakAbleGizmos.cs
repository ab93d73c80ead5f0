/*
 * A breakable scene object that is pooled and reset each time it spawns. Damage arrives through
 * the IBreakableObj methods and reduces either HP or a hit count to a remaining fraction in
 * curHPRate. That fraction picks a break stage, and each stage sets animator bools and may spawn
 * effects. Final destruction runs ActuBrokenOnce once per life, spawning pieces, interactive
 * objects and effects, then either hands over to the animator's BreakDown bool or calls
 * OnBreakDown. OnBreakDown hides sprites, pushes the object 20 units along z and ends its life
 * after 0.1 s; OnDespawned clears the guard flag and restores the position for reuse.
 */
using Pixeye.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakAbleGizmos : BasicGizmos, IBreakableObj {
    /// <summary>
    /// Exposed through CurDmgSourceLim; this class does not check it when taking damage.
    /// </summary>
    public enum TypeOfDmgSourceLim {
        Unlim = 0,
        OnlyPlayer,
        OnlyEnemy,
    }
    [Header("毁坏相关参数")]
    [Tooltip("允许造成损坏的伤害来源")]
    public TypeOfDmgSourceLim DmgSourceLim = TypeOfDmgSourceLim.Unlim;
    /// <summary>
    /// 其实除了 FixedTimes 和 ActualValue 没有其余区别.
    /// </summary>
    public enum TypeOfDamageTaking {
        FixedTimes = 0,
        ActualValue,
        /// <summary>
        /// Breaks on the first TakeDamage call, or on a trigger contact from layer 10 or 12.
        /// </summary>
        DestroyOnceTrigger,
    }
    [Tooltip("承受伤害的方式")]
    public TypeOfDamageTaking DamageTakingType = TypeOfDamageTaking.ActualValue;
    [Tooltip("是否有损坏过程")]
    public bool IfHasBrokenProgress = false;
    /// <summary>
    /// Highest break stage reached so far (0 to 3); it only rises until InitialGizOnSpawned resets
    /// it, so a stage never replays within one life.
    /// </summary>
    protected int CurBrokenProgIndex = 0;
    protected int BrokenProgressLimIndex = 3;
    public enum StateOfBreak {
        Intact = 0,
        Broken,
        Destroyed,
    }
    public StateOfBreak BreakState = StateOfBreak.Intact;
    /// <summary>
    /// Remaining fraction in 0..1, computed from HP or from take times depending on
    /// DamageTakingType; it selects the break stage.
    /// </summary>
    public float curHPRate = 1f;
    [Tooltip("最大生命值")]
    public int MaxHP = 100;
    [HideInInspector]
    public int CurHP = 0;
    [Tooltip("最大承受次数")]
    public int MaxTakeTimes = 3;
    [HideInInspector]
    public int CurTakeTimes = 0;

    /// <summary>
    /// Animator bool parameter names set by the stage and breakdown logic.
    /// </summary>
    protected string BreakProg01BoolName = "Progress01";
    protected string BreakProg02BoolName = "Progress02";
    protected string BreakDownBoolName = "BreakDown";
    protected string DestroyBoolName = "Destroyed";
    //-----
    //-----
    [Foldout("摧毁时效果相关", true)]
    [Tooltip("被摧毁后是否直接触发BaseSprite隐藏")]
    public bool DireDisableGizAfterOnBreakDown = new bool();
    [Tooltip("彻底摧毁后剩余部分，用于非动画型")]
    public GameObject RemainPart = null;
    [Tooltip("一阶段破坏时是否有额外特效")]
    public bool HasVFXOnDmgLv1 = false;
    [Tooltip("一阶段破坏特效预制体")]
    public GameObject VFXPreOnDmgLv1 = null;
    [Tooltip("一阶段破坏特效位置")]
    public Transform VFXPosDmgLv1 = null;
    [Tooltip("二阶段破坏是否有额外特效")]
    public bool HasVFXOnDmgLv2 = false;
    [Tooltip("二阶段破坏特效预制体")]
    public GameObject VFXPreWhenDmgLv2 = null;
    [Tooltip("二阶段破坏特效位置")]
    public Transform VFXPosDmgLv2 = null;
    [Tooltip("摧毁时是否有额外特效")]
    public bool IfHasEffectWhenDes = false;
    [Tooltip("摧毁时的特效Prefab")]
    public GameObject EffectPreWhenDes = null;
    [Tooltip("摧毁特效生成位置（如果需要额外指定")]
    public Transform EffectPos = null;
    [Tooltip("摧毁时是否有碎片弹出")]
    public bool IfHasPiecesWhenDes = false;
    [Tooltip("飞散残片")]
    public List<GameObject> PiecesList = null;
    [Tooltip("摧毁时是否生成可交互物体")]
    public bool IfHasInteractObjWhenDes = false;
    [Tooltip("可交互物体链表")]
    public List<GameObject> InteractObjList = null;
    [Tooltip("可交互物体生成位置")]
    [Foldout("摧毁时效果相关", false)]
    public Transform InteractObjPos = null;
    [Tooltip("当前使用的碰撞器")]
    public Collider CurrentCollider = null;

    [Tooltip("光效列表")]
    public List<GameObject> LightEffectList = new List<GameObject>();
    //-----读取公共资料-----
    private Vector3 m_desEffectPos = new Vector3();
    public Dictionary<Projectile.BasicProjectile, float> HittedProDic = new Dictionary<Projectile.BasicProjectile, float>();
    //存储原始坐标
    protected Vector3 m_oriLocPos = new Vector3();
    //-----
    //-----
    //-----调用生成的特效-----
    private EffectAnimObj m_EffectOnDes = null;
    [Tooltip("Close shadow when destroy")]
    public bool CloseShadowWhenDes = new bool();
    [Tooltip("")]
    public UnityEngine.AI.NavMeshObstacle NavObs = null;

    //清理
    protected Coroutine m_Cleaner = null;

    //-----
    protected bool m_ExcuteFlag = false;
    protected SpriteCustomRender SpriteCR;
    /// <summary>
    /// Captured in Awake so Start can restore the tag if it changed in between.
    /// </summary>
    protected string OriginGoTagOnAwake;
    public TypeOfDmgSourceLim CurDmgSourceLim {
        get { return DmgSourceLim; }
    }
    public TotalTypeOfGiz CurGizmosTotalType {
        get { return GizmosTotalType; }
    }

    void Awake() {
        OriginGoTagOnAwake = gameObject.tag;
    }
    protected override void Start() {
        base.Start();
        if (gameObject.tag != OriginGoTagOnAwake) {
            gameObject.tag = OriginGoTagOnAwake;
        }
        // Base position for the z offset in OnBreakDown and the reset in OnDespawned.
        m_oriLocPos = transform.localPosition;
    }
    protected override void InitialGizOnSpawned() {
        base.InitialGizOnSpawned();
        if (MyAnimEvent) {
            MyAnimEvent.MyBreakableGiz = this;
        }
        SpriteCR = BaseSprite.GetComponent<SpriteCustomRender>();
        BaseSprite.gameObject.SetActive(true);
        CurHP = MaxHP;
        CurTakeTimes = MaxTakeTimes;
        curHPRate = 1f;
        CurBrokenProgIndex = 0;
        BreakState = StateOfBreak.Intact;
        // Only spawned instances re-record their position; scene-placed ones keep the value taken
        // in Start.
        if (IfFromSpawn) {
            m_oriLocPos = transform.localPosition;
        }
    }
    /// <summary>
    /// With FixedTimes and MaxTakeTimes 3, the first hit gives 2/3 ≈ 0.66667, just above 0.6666, so
    /// no stage fires. The second gives 0.33333, which is stage 1, and the third gives 0, which
    /// destroys. With ActualValue, MaxHP 100, CurHP 50 and 30 damage, CurHP becomes 20 and the rate
    /// 0.2, which is stage 2.
    /// </summary>
    protected virtual void ActuTakeDamage(int actualDmg) {
        switch (DamageTakingType) {
            case TypeOfDamageTaking.ActualValue:
                // Clamped at zero so the rate never goes negative.
                if (CurHP - actualDmg > 0) {
                    CurHP -= actualDmg;
                }
                else {
                    CurHP = 0;
                }
                curHPRate = (float)CurHP / (float)MaxHP;
                break;
            case TypeOfDamageTaking.FixedTimes:
                if (CurTakeTimes - 1 > 0) {
                    CurTakeTimes -= 1;
                }
                else {
                    CurTakeTimes = 0;
                }
                curHPRate = (float)CurTakeTimes / (float)MaxTakeTimes;
                break;
            case TypeOfDamageTaking.DestroyOnceTrigger:
                // Breaks at once and leaves curHPRate unchanged; m_ExcuteFlag stops any later call
                // from repeating the destruction.
                ActuBrokenOnce();
                break;
        }
        //-----受损闪烁-----
        if (SpriteCR) {
            SpriteCR.Z_StartFlashColorByHitted();
        }
        //-----损毁进度触发-----
        if (IfHasBrokenProgress) {
            // Bands are (0.3333, 0.6666] for stage 1, (0, 0.3333] for stage 2 and ≤0 for
            // destruction; a rate above 0.6666 triggers nothing.
            if (curHPRate > 0.3333f && curHPRate <= 0.6666f) {
                ActuBreakActionByDmg(1);
            }
            else if (curHPRate > 0f && curHPRate <= 0.3333f) {
                ActuBreakActionByDmg(2);
            }
            else if (curHPRate <= 0f) {
                ActuBreakActionByDmg(3);
            }
        }
        else if (curHPRate <= 0f) {
            // Without break progress, only reaching zero breaks the object.
            ActuBrokenOnce();
        }
        //-----
    }
    protected virtual void ActuBreakActionByDmg(int breakProgIndex) {
        // Repeated hits in the same band do nothing, and a jump straight to stage 2 skips stage 1
        // and its effect.
        if (breakProgIndex <= CurBrokenProgIndex) {
            return;
        }
        CurBrokenProgIndex = breakProgIndex;
        switch (breakProgIndex) {
            case 1:
                GizAnimator.SetBool(BreakProg01BoolName, true);
                if (HasVFXOnDmgLv1) {
                    SpanwLvDmgEffect(VFXPreOnDmgLv1, VFXPosDmgLv1);
                }
                BreakState = StateOfBreak.Broken;
                break;
            case 2:
                GizAnimator.SetBool(BreakProg02BoolName, true);
                // Clears the stage-1 bool so only one progress bool is set at a time.
                GizAnimator.SetBool(BreakProg01BoolName, false);
                if (HasVFXOnDmgLv2) {
                    SpanwLvDmgEffect(VFXPreWhenDmgLv2, VFXPosDmgLv2);
                }
                BreakState = StateOfBreak.Broken;
                break;
            case 3:
                BreakState = StateOfBreak.Destroyed;
                ActuBrokenOnce();
                break;
            default:
                break;
        }
    }
    protected virtual void SpawnPiecesWhenDes() {
        for (int i = 0; i < PiecesList.Count; i++) {
            var PieceLs = MainLevelScene.Instance.GizmosPool.Spawn(PiecesList[i].transform);
            // Pieces appear at this object's x and y with z forced to 0, and get a zero initial
            // vector.
            Vector3 GenLocPos = new Vector3(transform.position.x, transform.position.y, 0f);
            PieceLs.transform.position = GenLocPos;
            var RelatedGiz = PieceLs.GetComponent<PiecesGizmos>();
            if (RelatedGiz) {
                RelatedGiz.InitPieceByGizmos(GenLocPos, Vector3.zero);
            }
        }
    }
    protected virtual void SpawnInteractObj() {
        for (int i = 0; i < InteractObjList.Count; i++) {
            var IObjLs = MainLevelScene.Instance.InteractObjPool.Spawn(InteractObjList[i].transform);
            // InteractObjPos is used without a null check, so it must be assigned whenever
            // IfHasInteractObjWhenDes is on.
            Vector3 GenLocPos = new Vector3(InteractObjPos.position.x, InteractObjPos.position.y, 0f);
            IObjLs.transform.position = GenLocPos;
        }
    }
    protected virtual void SpawnEffectWhenDes() {
        if (EffectPreWhenDes == null) {
            return;
        }
        if (EffectPos) {
            m_desEffectPos = EffectPos.position;
        }
        else {
            m_desEffectPos = transform.position;
        }
        // Looks up a loaded effect by the prefab's name and falls back to the assigned prefab
        // itself.
        var loadObj = EffectLoader.GetEffectObj(EffectPreWhenDes.name);
        loadObj = loadObj ? loadObj : EffectPreWhenDes;
        m_EffectOnDes = MainLevelScene.EffectPool.Spawn(loadObj).GetComponent<EffectAnimObj>();
        m_EffectOnDes.transform.position = m_desEffectPos;
        // One above BaseSprite so the effect draws over the object.
        m_EffectOnDes.AssignSpriteRenderSort(BaseSprite.sortingOrder + 1);
    }
    /// <summary>
    /// Same steps as SpawnEffectWhenDes with a given prefab and position; both write m_EffectOnDes
    /// and m_desEffectPos, so those hold only the latest effect.
    /// </summary>
    protected virtual void SpanwLvDmgEffect(GameObject effectObj, Transform pos) {
        if (effectObj == null) {
            return;
        }
        if (pos) {
            m_desEffectPos = pos.position;
        }
        else {
            m_desEffectPos = transform.position;
        }
        var loadObj = EffectLoader.GetEffectObj(effectObj.name);
        loadObj = loadObj ? loadObj : effectObj;
        m_EffectOnDes = MainLevelScene.EffectPool.Spawn(loadObj).GetComponent<EffectAnimObj>();
        m_EffectOnDes.transform.position = m_desEffectPos;
        m_EffectOnDes.AssignSpriteRenderSort(BaseSprite.sortingOrder + 1);
    }
    protected virtual void ActuBrokenOnce() {
        if (m_ExcuteFlag) {
            return;
        }
        m_ExcuteFlag = true;
        if (SpriteCR) {
            SpriteCR.Z_StopFlashHittedColor();
        }
        //-------------生成碎片-------------
        if (IfHasPiecesWhenDes) {
            SpawnPiecesWhenDes();
        }
        //-------------生成可交互物体-------------
        if (IfHasInteractObjWhenDes) {
            SpawnInteractObj();
        }
        //-------------生成特效-------------
        if (IfHasEffectWhenDes) {
            SpawnEffectWhenDes();
        }
        //-------------
        if (IfHasShadow) {
            if (CloseShadowWhenDes) {
                ShadowSprite.enabled = false;
            }
        }
        // Lights are switched off whether or not the object uses break progress.
        for (int i = 0; i < LightEffectList.Count; i++) {
            LightEffectList[i].SetActive(false);
        }
        //-------------
        if (IfHasBrokenProgress) {
            GizAnimator.SetBool(BreakDownBoolName, true);
            GizAnimator.SetBool(BreakProg01BoolName, false);
            GizAnimator.SetBool(BreakProg02BoolName, false);
        }
        else {
            OnBreakDown();
        }
    }
    protected virtual void OnBreakDown() {
        if (IfHasShadow) {
            ShadowSprite.gameObject.SetActive(false);
        }
        // Non-animated objects swap BaseSprite for RemainPart; DireDisableGizAfterOnBreakDown
        // forces the same swap for animated ones.
        if (!IfHasAnim) {
            BaseSprite.gameObject.SetActive(false);
            if (RemainPart) {
                RemainPart.SetActive(true);
            }
        }
        if (DireDisableGizAfterOnBreakDown) {
            BaseSprite.gameObject.SetActive(false);
            if (RemainPart) {
                RemainPart.SetActive(true);
            }
        }
        QuitRoomRenderSort();
        // Offset from the stored origin rather than the current position, so repeated calls do not
        // accumulate.
        transform.localPosition = m_oriLocPos + new Vector3(0f, 0f, 20f);
        StartCoroutine(DelayEndLife());
    }
    protected virtual IEnumerator DelayEndLife() {
        yield return new WaitForSeconds(0.1f);
        EndLife();
    }
    protected virtual void OnTriggerEnter(Collider other) {
        // Only colliders on layers 10 or 12 count, and only in DestroyOnceTrigger mode.
        if (other.gameObject.layer == 10 || other.gameObject.layer == 12) {
            if (DamageTakingType == TypeOfDamageTaking.DestroyOnceTrigger) {
                ActuBrokenOnce();
            }
        }
    }

    protected override void OnSpawned() {
        gameObject.SetActive(true);
        base.OnSpawned();
    }
    protected override void OnDespawned() {
        if (RemainPart) {
            RemainPart.SetActive(false);
        }
        gameObject.SetActive(false);
        // Clears the guard so a reused instance can break again; the position is restored after
        // base.OnDespawned.
        m_ExcuteFlag = false;
        base.OnDespawned();
        transform.localPosition = m_oriLocPos;
    }
    public override void EndLife() {
        base.EndLife();
        return;
    }
    /// <summary>
    /// 如果从巡逻模式进入战斗模式时，就足以根据配置来判定自己应该有怎样的状态才对
    /// </summary>
    public virtual void EnterDestroyedState() {
        if (IfHasBrokenProgress) {
            GizAnimator.SetBool(BreakDownBoolName, false);
        }
        ToggleMyAnimator(false);
        OnBreakDown();
    }
    /// <summary>
    /// The interface members forward to the virtual Actu methods, so subclasses override those
    /// instead.
    /// </summary>
    void IBreakableObj.BreakActionByDmg(int breakProgIndex) {
        ActuBreakActionByDmg(breakProgIndex);
    }
    void IBreakableObj.TakeDamage(int actualDmg) {
        ActuTakeDamage(actualDmg);
    }
    void IBreakableObj.BrokenOnce() {
        ActuBrokenOnce();
    }
}
