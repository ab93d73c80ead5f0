/*
 * Base component for gizmo objects that either come from the level's gizmo pool or are placed in
 * the scene. OnSpawned and Start both run InitialGizOnSpawned to pick the default sprite, link the
 * animation event helper and set the animator state. InitGizOnGetRelatedObj then records the
 * owning avatar and initializes the prefab-bound passives and actions against it. Outside force is
 * a running sum of added vectors that can each be removed later, and OnDespawned clears every
 * owner link and that force before the object is reused.
 */
using System.Collections;
using System.Collections.Generic;
using DungeonManage;
using Pixeye.Unity;
using UnityEngine;

public class BasicGizmos : BasicObj
{
    public enum TotalTypeOfGiz
    {
        UnbreakableVirtual,
        BreakableVirtual,
        BreakableObstacle,
        UnbreakableObstacle
    }

    public enum TypeOfExist
    {
        Mechanical,
        Duration
    }

    [Header("Giz基础设置")]
    [Tooltip("是否是生成出来的")]
    public bool IfFromSpawn;

    [Tooltip("是否有动画")]
    public bool IfHasAnim;

    [Tooltip("是否默认开启Animator")]
    public bool IfDefaultOpenAnim;

    public Animator GizAnimator;

    protected AnimatorStateInfo GizAnimInfo;

    [HideInInspector]
    public SpriteRenderer DefaultSprite;

    [Tooltip("Gizmos的总分类")]
    public TotalTypeOfGiz GizmosTotalType;

    [Tooltip("存在类型")]
    public TypeOfExist ExistType;

    [Tooltip("存在时间")]
    public float LifeTime;

    protected float m_CurLifeTime;

    protected GizmosAnimEvent MyAnimEvent;

    /// <summary>
    /// Set by InitGizOnGetRelatedObj; at most one of MyPlayer, MyEnemy or MyAutomata is filled,
    /// matching the owner's ClassType, and all are cleared on despawn.
    /// </summary>
    [HideInInspector]
    public BasicAvatar MyOwner;

    [HideInInspector]
    public Player MyPlayer;

    [HideInInspector]
    public Enemy MyEnemy;

    [HideInInspector]
    public Automata MyAutomata;

    [HideInInspector]
    public BasicAvatar AttachedAva;

    [Tooltip("是否可受外部力影响")]
    public bool CanMoveByOutside;

    /// <summary>
    /// Sum of every outside force still active; each AddOutsideForce adds to it and
    /// RemoveOutsideForce subtracts the same vector.
    /// </summary>
    [HideInInspector]
    public Vector3 OutsideForce = Vector3.zero;

    [Foldout("本地绑定的被动相关", true)]
    [Tooltip("预制体上绑定的被动")]
    public List<BasicPassiveAbility> LocPrePAbList = new List<BasicPassiveAbility>();

    [Tooltip("预制体上绑的action")]
    [Foldout("本地绑定的被动相关", false)]
    public List<BasicAbAction> GeneralActionList = new List<BasicAbAction>();

    protected override void OnSpawned()
    {
        base.OnSpawned();
        InitialGizOnSpawned();
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Only pool-spawned gizmos are put back under the pool root, so scene-placed ones keep
        // their parent.
        if (IfFromSpawn)
        {
            base.transform.parent = MainLevelScene.Instance.GizmosPool.transform;
        }
        MyOwner = null;
        MyPlayer = null;
        MyEnemy = null;
        MyAutomata = null;
        AttachedAva = null;
        OutsideForce = Vector3.zero;
    }

    /// <summary>
    /// Animator cases: a scene-placed gizmo without IfDefaultOpenAnim is switched off, any gizmo
    /// with IfDefaultOpenAnim is switched on, and a spawned gizmo without it keeps whatever state
    /// the animator already has.
    /// </summary>
    protected virtual void InitialGizOnSpawned()
    {
        if ((bool)BaseSprite)
        {
            DefaultSprite = BaseSprite;
            BaseSprite.gameObject.SetActive(true);
        }
        if (IfHasAnim)
        {
            // Reads the component from BaseSprite without a null check, so a gizmo with IfHasAnim
            // needs BaseSprite assigned.
            MyAnimEvent = BaseSprite.GetComponent<GizmosAnimEvent>();
            if ((bool)MyAnimEvent)
            {
                MyAnimEvent.MyGizmos = this;
            }
        }
        if (!IfFromSpawn && !IfDefaultOpenAnim)
        {
            ToggleMyAnimator(false);
        }
        if (IfDefaultOpenAnim)
        {
            ToggleMyAnimator(true);
        }
    }

    /// <summary>
    /// Prefab passives and actions are initialized after the owner fields are set, so they can read
    /// MyOwner and the typed reference.
    /// </summary>
    public virtual void InitGizOnGetRelatedObj(BasicAvatar owner)
    {
        MyOwner = owner;
        switch (MyOwner.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                MyPlayer = MyOwner.GetComponent<Player>();
                break;
            case BasicAvatar.TypeOfClass.Enemy:
                MyEnemy = MyOwner.GetComponent<Enemy>();
                break;
            case BasicAvatar.TypeOfClass.Automata:
                MyAutomata = MyOwner.GetComponent<Automata>();
                break;
        }
        for (int i = 0; i < LocPrePAbList.Count; i++)
        {
            LocPrePAbList[i].InitAsLocPAbByPrefab(MyOwner);
        }
        for (int j = 0; j < GeneralActionList.Count; j++)
        {
            GeneralActionList[j].TotalInitForGizmos(this);
        }
    }

    public virtual void FirstFuncAfterSpawned()
    {
    }

    public virtual void ToggleMyAnimator(bool toggle)
    {
        if ((bool)GizAnimator)
        {
            GizAnimator.enabled = toggle;
        }
    }

    /// <summary>
    /// Scene-placed gizmos are never spawned, so Start runs the same setup for them.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        InitialGizOnSpawned();
    }

    protected virtual void FixedUpdate()
    {
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Takes the gizmo out of its room's render-sort list, then passes the fixed order -11 to
    /// UpdateSpriteRenderSort.
    /// </summary>
    public virtual void QuitRoomRenderSort()
    {
        if ((bool)RelativeDungRoom)
        {
            RelativeDungRoom.UpdateNeedRenderSortObjList(this, false);
        }
        UpdateSpriteRenderSort(-11);
    }

    public virtual void ChangeSortOrder(int index)
    {
        BaseSprite.sortingOrder = index;
    }

    /// <summary>
    /// Rotates about z so transform.right points along towardVec. Example: right is (1,0,0) and
    /// towardVec is (0,-1,0), so the angle is 90 and the cross product's z is -1, which subtracts
    /// 90 from z; for (0,1,0) the z is +1 and 90 is added.
    /// </summary>
    public void AssignTowardVec(Vector3 towardVec)
    {
        float num = Vector3.Angle(base.transform.right, towardVec);
        if (Vector3.Cross(base.transform.right, towardVec).z < 0f)
        {
            base.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, base.transform.eulerAngles.z - num));
        }
        else
        {
            base.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, base.transform.eulerAngles.z + num));
        }
    }

    public virtual void AttachToAvatar(BasicAvatar targetAva)
    {
        targetAva.GetGizmosAttachToSelf(this);
        AttachedAva = targetAva;
    }

    /// <summary>
    /// Despawns and resets to the pool root only when pool-spawned and still spawned; AttachedAva
    /// is left untouched here.
    /// </summary>
    public virtual void DetachFromTargetAva()
    {
        if (IfFromSpawn && MainLevelScene.Instance.GizmosPool.IsSpawned(base.transform))
        {
            MainLevelScene.Instance.GizmosPool.Despawn(base.transform);
            base.transform.parent = MainLevelScene.Instance.GizmosPool.transform;
            base.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// A removeAtTime of 0 keeps the force until RemoveOutsideForce is called; any other value
    /// starts a coroutine that subtracts the same vector after that many seconds.
    /// </summary>
    public void AddOutsideForce(Vector3 outForce, float removeAtTime)
    {
        OutsideForce += outForce;
        if (removeAtTime != 0f)
        {
            StartCoroutine(AutoRemoveOutsideForce(removeAtTime, outForce));
        }
    }

    public void AddOutsideForce(Vector3 outForce)
    {
        AddOutsideForce(outForce, 0f);
    }

    public void RemoveOutsideForce(Vector3 outForce)
    {
        OutsideForce -= outForce;
        // Snaps small leftovers from repeated float additions and subtractions to exactly zero.
        if (OutsideForce.magnitude <= 0.01f)
        {
            OutsideForce = Vector3.zero;
        }
    }

    protected IEnumerator AutoRemoveOutsideForce(float waitTime, Vector3 force)
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(waitTime);
        yield return waitForSeconds;
        RemoveOutsideForce(force);
    }

    public void DelyRemoveForce(float delyTime, Vector3 force)
    {
        StartCoroutine(AutoRemoveOutsideForce(delyTime, force));
    }

    /// <summary>
    /// Unlinks from the attached avatar first, then despawns only if pool-spawned and still
    /// spawned.
    /// </summary>
    public virtual void EndLife()
    {
        if ((bool)AttachedAva)
        {
            AttachedAva.RemoveAttachedGiz(this);
        }
        if (IfFromSpawn && MainLevelScene.Instance.GizmosPool.IsSpawned(base.transform))
        {
            MainLevelScene.Instance.GizmosPool.Despawn(base.transform);
        }
    }

    public virtual void SpecialAnimAction()
    {
    }
}
