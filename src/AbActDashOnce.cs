/*
 * Dashes an avatar owner in two stages by setting its rigidbody velocity. CheckSpecificExtraCond
 * chooses the direction and stores it in TheDashVec. ExecuteAction turns the owner, starts the
 * dash through StartDashDisplace and spawns the trail and sound. StartDashDisplace launches
 * DoCurveSpdDisplace, which sets BeingDashFlag, DashVec and DashVelocity while DOTween eases
 * DashVelocity down to zero; FixedUpdate writes DashVec * DashVelocity to the rigidbody while the
 * flag is set. When the coroutine ends, or StopDashMovingOnce runs (on failure, suspension or a
 * new dash), the movement ban, unstoppable buff, trail and nav agent change are undone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AbActDashOnce : BasicAbAction
{
    /// <summary>
    /// Chooses where CheckSpecificExtraCond takes the dash direction from. ByOutside has no case
    /// there, so it keeps whatever AssignTheDashVec last stored.
    /// </summary>
    public enum VecTypeOfDash
    {
        OwnerCurAimVec,
        CursorVec,
        CustomAssigned,
        ByOutside,
        SameWithRelateDashAct,
        AntiOwnerCurAnimVec
    }

    public enum TypeOfSpawnTrail
    {
        AtOwnerSpecPos,
        AtAssignedPos
    }

    public enum AttachPosOfTrailEffect
    {
        AtBottom,
        AtCenter,
    }

    [HideInInspector]
    public GameObject HitBackBehavLimBuffPre;
    [HideInInspector]
    public GameObject UnStoppableBuffPre;

    protected Coroutine m_DashMoveCoro;

    protected Buff m_BehavLimBuffByDash;
    protected Buff m_UnStoppableBuffByDash;

    [HideInInspector]
    public bool BeingDashFlag;
    /// <summary>
    /// Normalized direction of the running dash. DoCurveSpdDisplace sets it, and FixedUpdate and
    /// the trail read it.
    /// </summary>
    protected Vector3 DashVec;
    /// <summary>
    /// Current dash speed, tweened from the start speed down to DashStage2V and then to zero; 8
    /// only holds before the first dash.
    /// </summary>
    protected float DashVelocity = 8;
    /// <summary>
    /// Speed at the end of stage one. StartDashDisplace clamps it, and a completed dash resets it
    /// to 3.
    /// </summary>
    protected float DashStage2V = 3;
    /// <summary>
    /// Length in seconds of the final slow-down from DashStage2V to zero.
    /// </summary>
    protected float DashStage2Time = 0.3f;

    protected Tweener DashTwStage1;
    protected Tweener DashTwStage2;

    [Header("单次冲刺行为")]
    [Tooltip("dash方向类型")]
    public VecTypeOfDash DashVecType;
    [Tooltip("dash自定义方向")]
    public Vector3 CustomDashVec;
    [Tooltip("关联的Dash Act")]
    public AbActDashOnce RelatedDashAct;
    [Tooltip("Dash方向是否取反")]
    public bool IfOppositeDashVec;
    [Tooltip("Dash方向是否做偏移")]
    public bool HasOffsetAngle;
    [Tooltip("Dash偏移角度")]
    public float OffsetAngle;
    /// <summary>
    /// Direction chosen for this activation and possibly unnormalized: ExecuteAction normalizes it,
    /// but SameWithRelateDashAct copies it raw from another dash act.
    /// </summary>
    [HideInInspector]
    public Vector3 TheDashVec;
    [Tooltip("dash初速度")]
    public float DashV1;
    [Tooltip("dash v1持续时间")]
    public float DashTime1;
    [Tooltip("dash减速阶段速度")]
    public float DashV2;
    [Tooltip("是否不可阻挡")]
    public bool IsUnstoppable;

    //反过来修改方向的行为
    [HideInInspector]
    public bool NeedFaceToDashVec;

    [Header("尾迹特效相关")]
    [Tooltip("尾迹特效")]
    public GameObject TrailEffectPre;
    protected EffectAnimObj TrailEffect;
    public TypeOfSpawnTrail SpawnTrailType;
    [Tooltip("在Owner特定位置")]
    public AttachPosOfTrailEffect AttachPosType;
    [Tooltip("指定的尾迹位置")]
    public Transform AssignedTrailPos;
    [Tooltip("尾迹特效是否朝向dash方向")]
    public bool IfTrailTowardDashVec = true;

    [Header("音效相关")]
    [Tooltip("dash一次性音效Pre")]
    public GameObject DashSFXPre;
    protected SoundEffectObj DashSFX;


    /// <summary>
    /// Always requires an avatar owner, and a player owner only for CursorVec, since that direction
    /// comes from the player's aim target. Also caches the two buff prefabs that StartDashDisplace
    /// spawns from.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        IfNeedAvaOwner = true;
        if (DashVecType == VecTypeOfDash.CursorVec)
        {
            IfNeedPlayerOwner = true;
        }

        HitBackBehavLimBuffPre = BuffPrefabBase.Instance.HitBackBehavLimBuffPre.Asset as GameObject;
        UnStoppableBuffPre = BuffPrefabBase.Instance.UnstopableBuff.Asset as GameObject;
    }

    public void AssignTheDashVec(Vector3 vec)
    {
        TheDashVec = vec;
    }

    public Vector3 GetDashVecThisTime()
    {
        return TheDashVec;
    }

    /// <summary>
    /// Fills TheDashVec and returns false only when the chosen source is missing: CursorVec without
    /// a player, or SameWithRelateDashAct without a related act. For OwnerCurAimVec and
    /// AntiOwnerCurAnimVec with neither player nor enemy, the previous value stays and the act
    /// still runs.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        bool _canAct = true;

        switch (DashVecType)
        {
            case VecTypeOfDash.OwnerCurAimVec:
                if (MyPlayer)
                {
                    TheDashVec = MyPlayer.WeaponAimDir;
                }
                else if (MyEnemy)
                {
                    TheDashVec = MyEnemy.CurAimVec;
                }

                break;
            case VecTypeOfDash.CursorVec:
                if (MyPlayer)
                {
                    TheDashVec = MyPlayer.AimTargetDir;
                }
                else
                    _canAct = false;
                break;

            case VecTypeOfDash.CustomAssigned:
                TheDashVec = CustomDashVec;
                break;
            case VecTypeOfDash.SameWithRelateDashAct:
                if (RelatedDashAct)
                {
                    TheDashVec = RelatedDashAct.TheDashVec;
                }
                else
                {
                    _canAct = false;
                }
                break;
            case VecTypeOfDash.AntiOwnerCurAnimVec:
                if (MyPlayer)
                {
                    TheDashVec = -MyPlayer.WeaponAimDir;
                }
                else if (MyEnemy)
                {
                    TheDashVec = -MyEnemy.CurAimVec;
                }
                break;

            default:
                break;
        }

        // The flip runs after the source is chosen, so AntiOwnerCurAnimVec with this flag set
        // yields the aim direction itself.
        if (IfOppositeDashVec)
        {
            TheDashVec *= -1;
        }

        // Rotates the direction in the XY plane by a random angle in [-OffsetAngle, OffsetAngle]
        // degrees. For example, OffsetAngle 15 turns it up to 15 degrees either way, with a fresh
        // angle on each check.
        if (HasOffsetAngle)
        {
            float _offsetFactor = UnityEngine.Random.Range(-OffsetAngle, OffsetAngle);
            TheDashVec = Quaternion.AngleAxis(_offsetFactor, -Vector3.forward) * TheDashVec;
        }


        return _canAct;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // Clears current motion before the dash velocity takes over.
        MyAvaOwner.StopMoving();
        if (NeedFaceToDashVec)
        {
            // A positive x component faces right; zero or negative, including a purely vertical
            // dash, faces left.
            if (Vector3.Dot(TheDashVec, Vector3.right) > 0)
            {
                MyAvaOwner.AssignAvaToward(BasicAvatar.CharacterToward.Right);
            }
            else
            {
                MyAvaOwner.AssignAvaToward(BasicAvatar.CharacterToward.Left);
            }
        }

        StartDashDisplace(this, TheDashVec.normalized, DashV1, DashTime1, DashV2, IsUnstoppable);

        #region 尾迹相关
        if (TrailEffectPre)
        {
            switch (SpawnTrailType)
            {
                case TypeOfSpawnTrail.AtOwnerSpecPos:
                    // Attach point 2 is used for the bottom and 1 for the center.
                    int _attachPointIndex = 2;
                    if (AttachPosType == AttachPosOfTrailEffect.AtCenter)
                        _attachPointIndex = 1;

                    TrailEffect =
                        SpawnEffectAttachtoAvaPos(TrailEffectPre, MyAvaOwner, _attachPointIndex, TypeOfEffectRenderSort.CoverOwner);
                    break;
                case TypeOfSpawnTrail.AtAssignedPos:
                    TrailEffect =
                        SpawnEffectAtSpecPos(TrailEffectPre, AssignedTrailPos.position, TypeOfEffectRenderSort.CoverOwner);
                    // Parenting keeps the trail on the assigned point as that point moves.
                    TrailEffect.transform.SetParent(AssignedTrailPos);
                    break;
                default:
                    break;
            }

            TrailEffect.SyncRenderSortWithAnObj(
                          MyAvaOwner,
                          EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget
                        );

            if (IfTrailTowardDashVec)
            {
                // DashVec is already set here, because StartCoroutine runs DoCurveSpdDisplace
                // synchronously up to its first yield, which assigns DashVec.
                TrailEffect.SetEffectToward(DashVec);
            }
        }
        #endregion

        #region spawn dash SFX
        if (DashSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(DashSFXPre, MyAvaOwner.transform.position);
        }
        #endregion
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // The velocity is rewritten on every physics step, so the owner's motion follows the
        // tweened DashVelocity for the whole dash.
        if (BeingDashFlag)
        {
            MyAvaOwner.AssignRigiVelocity(
                DashVec * DashVelocity
                );
        }
    }

    /// <summary>
    /// Failure and suspension both cut a running dash short through StopDashMovingOnce.
    /// </summary>
    public override void FailureAction()
    {
        base.FailureAction();

        StopDashMovingOnce();
    }

    public override void SuspendAction()
    {
        base.SuspendAction();

        StopDashMovingOnce();
    }



    /// <summary>
    /// sourceObj is only passed on as the source of the unstoppable buff. The running dash is
    /// stopped first, so its buff, trail and coroutine are released before new ones replace them;
    /// the owner's own movement is then banned, keyed by this game object.
    /// </summary>
    public virtual void StartDashDisplace<T>(T sourceObj, Vector3 vec, float velocity, float dashTime, float velocity02, bool ifUnstoppable)
    {
        StopDashMovingOnce();

        MyAvaOwner.BanCanMoveByGo(this.gameObject);

        if (ifUnstoppable)
        {
            Buff b_UnstoppableBuffByDash = MyAvaOwner.SpawnAndAssignBuff(UnStoppableBuffPre, sourceObj, SpecialStateBuff.TypeOfSpecialState.UnStoppable);
            MyAvaOwner.CheckBuffAndAdd(b_UnstoppableBuffByDash);

            m_UnStoppableBuffByDash = b_UnstoppableBuffByDash;
        }

        // Stage-two speed is clamped to [3, velocity]. With DashV1 8, DashV2 1 becomes 3 and
        // DashV2 10 becomes 8, so the speed never rises between stages. If velocity itself is
        // below 3, DoCurveSpdDisplace lowers the value to velocity again.
        if (velocity02 < 3)
        {
            velocity02 = 3;
        }
        else if (velocity02 > velocity)
        {
            velocity02 = velocity;
        }

        DashStage2V = velocity02;

        m_DashMoveCoro = StartCoroutine(DoCurveSpdDisplace(vec.normalized, velocity, dashTime));
    }

    /// <summary>
    /// Trace with velocity 8, time 0.2 and DashStage2V 3: speed eases in-sine from 8 to 3 over 0.2
    /// s, then from 3 to 0 over 0.3 s, so the dash lasts 0.5 s. Code after the first yield runs
    /// only if the dash is not stopped early; StopDashMovingOnce repeats the cleanup for that case.
    /// </summary>
    public virtual IEnumerator DoCurveSpdDisplace(Vector3 vec, float velocity, float time)
    {
        BeingDashFlag = true;

        // The nav agent stays off for the whole dash and is re-enabled at the end or in
        // StopDashMovingOnce.
        if (MyEnemy && MyEnemy.MyAgent)
        {
            MyEnemy.MyAgent.enabled = false;
        }

        DashVec = vec;
        DashVelocity = velocity;

        if (DashVelocity < DashStage2V)
        {
            DashStage2V = DashVelocity;
        }

        DashTwStage1 = DOTween.To(() => DashVelocity,
            (x) => DashVelocity = x,
            DashStage2V, time).SetEase(Ease.InSine);

        yield return new WaitForSeconds(time);

        DashTwStage2 = DOTween.To(() => DashVelocity,
            (x) => DashVelocity = x,
            0, DashStage2Time).SetEase(Ease.InSine);

        yield return new WaitForSeconds(DashStage2Time);

        // Velocity is zeroed explicitly because FixedUpdate stops writing it once the flag clears.
        MyAvaOwner.AssignRigiVelocity(Vector3.zero);
        BeingDashFlag = false;

        // Restores the defaults, so a clamped stage-two speed from this dash does not carry into
        // the next one.
        DashStage2V = 3;
        DashStage2Time = 0.3f;

        MyAvaOwner.RecoverCanMoveByGo(this.gameObject);

        //移除可阻挡Buff
        if (m_UnStoppableBuffByDash)
        {
            MyAvaOwner.RemoveBuffByIns(m_UnStoppableBuffByDash, Buff.TypeOfEnding.BeSuspended);
            m_UnStoppableBuffByDash = null;
        }

        m_DashMoveCoro = null;

        if (TrailEffect)
        {
            TrailEffect.DisappearSelf();
            TrailEffect = null;
        }

        if (MyEnemy && MyEnemy.MyAgent)
        {
            MyEnemy.MyAgent.enabled = true;
        }
    }
    

    /// <summary>
    /// Has no effect unless a dash is running, which lets StartDashDisplace, FailureAction and
    /// SuspendAction call it unconditionally.
    /// </summary>
    public virtual void StopDashMovingOnce()
    {
        if (BeingDashFlag == false)
        {
            return;
        }

        MyAvaOwner.StopMoving();
        // Killing both tweens stops them writing DashVelocity once the dash is over.
        DashTwStage1.Kill();
        DashTwStage2.Kill();

        BeingDashFlag = false;

        if (m_DashMoveCoro != null)
        {
            StopCoroutine(m_DashMoveCoro);
            m_DashMoveCoro = null;
        }

        MyAvaOwner.RecoverCanMoveByGo(this.gameObject);

        //移除可阻挡Buff
        if (m_UnStoppableBuffByDash)
        {
            MyAvaOwner.RemoveBuffByIns(m_UnStoppableBuffByDash, Buff.TypeOfEnding.BeSuspended);
            m_UnStoppableBuffByDash = null;
        }

        if (TrailEffect)
        {
            TrailEffect.DisappearSelf();
            TrailEffect = null;
        }

        if (DashSFX)
        {
            DashSFX.StopAndDespawnSFX();
            DashSFX = null;
        }

        if (MyEnemy && MyEnemy.MyAgent)
        {
            MyEnemy.MyAgent.enabled = true;
        }
    }

}
