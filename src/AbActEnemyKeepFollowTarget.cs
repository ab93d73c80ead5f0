/*
 * Makes an enemy chase its target avatar with its nav agent, optionally drawing a stretched link
 * effect between the two. ExecuteAction registers this action with the target, sets the stopping
 * distance and starts a coroutine that samples the straight-line distance every 0.1 s. Update then
 * runs FollowTarget on each frame while KeepFollowFlag is set. The chase ends on a time limit, a
 * distance limit, the target's death or an outside call, and every ending goes through
 * GeneralStopFollowFunc. That method unregisters the action, resets the stopping distance, stops
 * the coroutine, removes the link and raises OnFollowEndEvent. The event is raised as well when
 * the execute conditions fail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbActEnemyKeepFollowTarget : BasicAbAction
{
    public delegate void OnFollowEndHandle();
    /// <summary>
    /// Raised from GeneralStopFollowFunc and from OnDidntPassExeCondition, so listeners are told
    /// both when a chase ends and when one never starts.
    /// </summary>
    public event OnFollowEndHandle OnFollowEndEvent;

    [Header("敌人持续跟随它的目标")]
    [Tooltip("是否有保持跟随的最大时间")]
    public bool IfHasFollowTime = true;
    [Tooltip("保持跟随的持续时间")]
    public float KeepFollowTime = 5f;
    protected float m_startTime;

    [Tooltip("是否应用Enemy的停止距离")]
    public bool IfUseEnemyStopDis = true;
    [Tooltip("指定的停止距离")]
    public float AssignedStopDis = 1;
    /// <summary>
    /// Used as the stopping distance while no clear aim line to the target exists, which makes the
    /// enemy close in further.
    /// </summary>
    protected float ClosestDisForFollow = 1.5f;

    [Tooltip("是否需要追逐到可以瞄准目标")]
    public bool IfNeedChaseToAimTarget;
    protected bool canAimCondt = false;

    [Tooltip("执行时是否需要目标可见")]
    public bool IfNeedTargetVisible = true;

    [Tooltip("跟随期间，是否会因为超出直线距离导致行为fail")]
    public bool WillFailForOutOfDis = true;

    [Tooltip("若会因距离fail， 能保持跟随的最大距离")]
    public float MaxDisBeforeFail = 5;

    /// <summary>
    /// Written only by CalculateLineDis, so the distance check in FollowTarget can lag the real
    /// distance by up to 0.1 s.
    /// </summary>
    protected float m_LineDisBtwTarget;

    protected Coroutine DisCalcuCoro;
    protected BasicAvatar MyTargetAva;



    /// <summary>
    /// Gates both the per-frame follow in Update and the loop in CalculateLineDis.
    /// </summary>
    protected bool KeepFollowFlag;
    /// <summary>
    /// A unit vector from the enemy to the target. It is refreshed on each follow frame and aims
    /// the link effect.
    /// </summary>
    protected Vector3 FollowTowardVec;
    protected float LinkEffectLength;

    [Header(" ")]
    [Tooltip("是否与目标间建立连接特效")]
    public bool IfBuildLinkEffect;

    [Tooltip("起点")]
    public Transform StartPoint;
    [Tooltip("起点特效")]
    public GameObject StartPEffectPre;
    protected EffectAnimObj StartPEffect;

    [Tooltip("终点特效")]
    public GameObject EndPEffectPre;
    protected EffectAnimObj EndPEffect;

    [Tooltip("连接特效")]
    public GameObject LinkEffectPre;
    protected EffectAnimObj LinkEffect;
    
    protected override bool CheckSpecificExtraCond()
    {
        bool ExtraCondPassFlag = false;


        // Requires a nav agent and a target avatar. The visibility test applies only when
        // IfNeedTargetVisible is set.
        if(MyEnemy && MyEnemy.MyAgent && MyEnemy.TargetAvatar)
        {
            if (IfNeedTargetVisible)
            {
                if (!MyEnemy.TargetAvatar.IsInvisible)
                {
                    ExtraCondPassFlag = true;
                }
            }
            else
            {
                ExtraCondPassFlag = true;
            }
        }
        return ExtraCondPassFlag;

    }

    protected override void OnDidntPassExeCondition()
    {
        if(OnFollowEndEvent != null)
        {
            OnFollowEndEvent();
        }
    }

    protected override void ExecuteAction()
    {
        MyTargetAva = MyEnemy.TargetAvatar;
        // Paired with RemoveAKeepRelateActFromMe in GeneralStopFollowFunc.
        MyTargetAva.AddAKeepRelateActToMe(this);
        FollowTowardVec = (MyTargetAva.transform.position - MyEnemy.transform.position).normalized;

        if (IfUseEnemyStopDis)
        {
            MyEnemy.ResetEnemyStopDis();
        }
        else
        {
            // A fixed stopping distance replaces the enemy's own value. GeneralStopFollowFunc
            // restores the enemy's value when the chase ends.
            MyEnemy.MyAgent.stoppingDistance = AssignedStopDis;
        }

        KeepFollowFlag = true;
        AbActionState = StateOfAbAction.Running;
        m_startTime = Time.time;
        DisCalcuCoro = StartCoroutine(CalculateLineDis());
        if (IfBuildLinkEffect)
        {
            BuilLinkEffectBtwTarget();
        }
    }

    public override void FailureAction()
    {
        GeneralStopFollowFunc();
    }

    public override void SuspendAction()
    {
        GeneralStopFollowFunc();
    }

    public override void CompleteAction()
    {
        GeneralStopFollowFunc();
    }

    protected virtual void GeneralStopFollowFunc()
    {
        if (MyTargetAva)
        {
            MyTargetAva.RemoveAKeepRelateActFromMe(this);
        }
        KeepFollowFlag = false;
        AbActionState = StateOfAbAction.ReadyOrFinished;
        MyEnemy.ResetEnemyStopDis();
        // The coroutine handle exists only after ExecuteAction, which is why it is checked before
        // stopping.
        if (DisCalcuCoro != null)
        {
            StopCoroutine(DisCalcuCoro);
        }
        if (OnFollowEndEvent != null)
        {
            OnFollowEndEvent();
        }
        if (IfBuildLinkEffect)
        {
            DespawnLinkEffect();
        }
    }

    protected override void Update()
    {
        base.Update();
        if(AbActionState == StateOfAbAction.Running && KeepFollowFlag)
        {
            FollowTarget();
        }
    }

    protected virtual void FollowTarget()
    {
        // The checks run in this order: time, distance, then death. For example, with
        // KeepFollowTime 5 and a start at time 10, the chase completes on the first frame after
        // time 15.
        if (IfHasFollowTime && Time.time > m_startTime + KeepFollowTime)
        {
            CompleteAction();
            return;
        }

        // For example, with MaxDisBeforeFail 5, a sampled distance of 5.2 fails the action.
        if(WillFailForOutOfDis && m_LineDisBtwTarget > MaxDisBeforeFail)
        {
            FailureAction();
            return;
        }

        if (MyTargetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
        {
            FailureAction();
            return;
        }

        AbActionState = StateOfAbAction.Running;
        MyEnemy.MoveToTargetPos(MyTargetAva.transform.position, true);
        FollowTowardVec = (MyTargetAva.transform.position - MyEnemy.transform.position).normalized;

        if (IfNeedChaseToAimTarget)
        {
            // The remaining path distance serves as the ray length for the aim test.
            canAimCondt = CheckIfCanAimtoTarget(MyTargetAva.gameObject, MyEnemy.MyAgent.remainingDistance);
            if (canAimCondt)
            {
                // With a clear aim line the enemy's normal stopping distance returns, and it halts
                // once inside it.
                MyEnemy.ResetEnemyStopDis();
                if (MyEnemy.MyAgent.remainingDistance < MyEnemy.MyAgent.stoppingDistance)
                {
                    MyEnemy.StopMoving();
                }
            }
            else
            {
                MyEnemy.OverrideEnemyStopDis(ClosestDisForFollow);
            }
        }
        else
        {
            if (MyEnemy.MyAgent.remainingDistance < MyEnemy.MyAgent.stoppingDistance)
            {
                MyEnemy.StopMoving();
            }
        }

        if (IfBuildLinkEffect)
        {
            UpdateLinkEffect();
        }

    }

    /// <summary>
    /// Exits by itself once KeepFollowFlag is cleared. GeneralStopFollowFunc also stops it
    /// directly.
    /// </summary>
    protected IEnumerator CalculateLineDis()
    {
        while (KeepFollowFlag)
        {
            m_LineDisBtwTarget = Vector3.Distance(MyEnemy.transform.position, MyTargetAva.transform.position);
            yield return new WaitForSeconds(0.1f);
        }
    }

    #region 连接目标
    protected virtual void BuilLinkEffectBtwTarget()
    {
        // The start and link effects follow StartPoint. The end effect is spawned at StartPoint
        // and is moved to the far end in UpdateLinkEffect.
        StartPEffect = SpawnEffectAtSpecPos(StartPEffectPre, StartPoint.position, TypeOfEffectRenderSort.CoverOwner);
        StartPEffect.StarttoFollowTrans(StartPoint);
        StartPEffect.SyncRenderSortWithAnObj(MyEnemy, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);

        LinkEffect = SpawnEffectAtSpecPos(LinkEffectPre, StartPoint.position, TypeOfEffectRenderSort.CoverOwner);
        // A zero height keeps the link invisible until the first UpdateLinkEffect stretches it.
        LinkEffect.MySprite.size = new Vector2(1,0);
        LinkEffect.StarttoFollowTrans(StartPoint);
        LinkEffect.SyncRenderSortWithAnObj(MyEnemy, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);

        EndPEffect = SpawnEffectAtSpecPos(EndPEffectPre, StartPoint.position, TypeOfEffectRenderSort.CoverOwner);
        EndPEffect.SyncRenderSortWithAnObj(MyTargetAva, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
    }

    protected virtual void UpdateLinkEffect()
    {
        if (LinkEffect)
        {
            LinkEffect.SetEffectToward(FollowTowardVec);
            // Both collider radii are subtracted, so the link spans the gap between the two
            // bodies. For example, a distance of 4 with radii 0.5 and 0.3 gives 3.2. When the
            // bodies overlap and the result is 0 or less, the full distance is used instead.
            LinkEffectLength = m_LineDisBtwTarget - MyEnemy.RigiCollider.radius - MyTargetAva.RigiCollider.radius;
            if (LinkEffectLength <= 0)
            {
                LinkEffectLength = m_LineDisBtwTarget;
            }

            LinkEffect.MySprite.size = new Vector2(1, LinkEffectLength);
        }

        if (EndPEffect)
        {
            // Places the end effect at the tip of the link, measured from the link's own position
            // along the follow direction.
            EndPEffect.transform.position = LinkEffect.transform.position + FollowTowardVec * LinkEffectLength;
        }
    }

    protected void DespawnLinkEffect()
    {
        if (StartPEffect)
        {
            StartPEffect.DisappearSelf();
        }

        if (LinkEffect)
        {
            LinkEffect.DisappearSelf();
        }

        if (EndPEffect)
        {
            EndPEffect.DisappearSelf();
        }
        // The references are cleared so that a later build starts from empty.
        StartPEffect = null;
        LinkEffect = null;
        EndPEffect = null;
    }
    #endregion

    /// <summary>
    /// Casts from the weapon part, or from the body when there is no weapon part, along the current
    /// aim vector up to checkDis. The mask covers layer 11 and the target's layer. The test passes
    /// only when the first hit lies on the target's layer, so terrain in between blocks it. A null
    /// target and a checkDis below 1 both count as aimable.
    /// </summary>
    protected bool CheckIfCanAimtoTarget(GameObject targetGo, float checkDis)
    {
        if(targetGo == null)
        {
            return true;
        }
        bool IfCanAimToTarget = false;
        LayerMask CheckMask = (LayerMask)(1 << 11 | (1 << targetGo.layer)); //mask也侦测地形的物体，顺便可用于checkdis
        Vector3 canAimOriPos = MyEnemy.transform.position;

        if (MyEnemy.IndieWeaponPart)
        {
            canAimOriPos = MyEnemy.IndieWeaponPart.position;
        }
        RaycastHit ShootHitInfor;
        if (Physics.Raycast(canAimOriPos, MyEnemy.CurAimVec.normalized, out ShootHitInfor, checkDis, CheckMask))
        {
            // Compares layers, not objects, so any object on the target's layer counts as a hit.
            if (ShootHitInfor.transform.gameObject.layer == targetGo.layer)
            {
                IfCanAimToTarget = true;
            }
            else
            {
                IfCanAimToTarget = false;
            }
        }
        else
        {
            IfCanAimToTarget = false;
        }

        // For example, a remaining distance of 0.8 passes no matter what the ray hit.
        if(checkDis < 1)
        {
            IfCanAimToTarget = true;
        }

        return IfCanAimToTarget;
    }
}
