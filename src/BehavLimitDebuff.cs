/*
 * Behaviour-limiting debuff built on Buff: level Lv1 bans the target's movement and level Lv2
 * shuts the target down. Its ChangeBuffProperty overloads set the limit level, and optionally the
 * duration, either from their arguments or from the source prefab. StartTheBuff then decides by
 * target kind whether to apply the limit at all. EndTheBuffWork lifts the limit before the base
 * cleanup runs.
 */
using UnityEngine;

public class BehavLimitDebuff : Buff
{
    [Header("行动限制debuff 相关")]
    public TypeOfBehavLimit BehavLimitType;
    [HideInInspector]
    public SubClassOfLv2BehavLim Lv2BehavLimSubClass;

    #region ChangeBuffProperty函数组
    /// <summary>
    /// The base call resolves the owner and sets DurationType to ByTime. With
    /// IfGetPropertyFromOwner false, the level and duration are copied from the source prefab's
    /// BehavLimitDebuff instead of the arguments. GetSourceBuffPrefab must therefore have been
    /// called first, with a prefab carrying that component.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, TypeOfBehavLimit behavLimType, float durationTime)
    {
        base.ChangeBuffProperty(sourceObj, behavLimType, durationTime);

        if (IfGetPropertyFromOwner)
        {
            BehavLimitType = behavLimType;
            DurationTime = durationTime;
        }
        else
        {
            BehavLimitDebuff bld = SourceBuffPreSc.GetComponent<BehavLimitDebuff>();
            BehavLimitType = bld.BehavLimitType;
            DurationTime = bld.DurationTime;
        }
    }
    /// <summary>
    /// Untimed variant: the base sets DurationType to Forever, and only the limit level is taken,
    /// from the argument or from the source prefab.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, TypeOfBehavLimit behavLimType)
    {
        base.ChangeBuffProperty(sourceObj, behavLimType);

        if (IfGetPropertyFromOwner)
        {
            BehavLimitType = behavLimType;
        }
        else
        {
            BehavLimitDebuff bld = SourceBuffPreSc.GetComponent<BehavLimitDebuff>();
            BehavLimitType = bld.BehavLimitType;
        }
    }
    #endregion

    #region prepare functions
    /// <summary>
    /// Resetting the sub-class after the base binding keeps a pooled instance from carrying a
    /// ShutDownDebuff marking into its next use.
    /// </summary>
    public override void InitBuff(BasicAvatar targetAva)
    {
        base.InitBuff(targetAva);

        Lv2BehavLimSubClass = SubClassOfLv2BehavLim.NormalLv2Limit;
    }

    #endregion

    #region workflow functions
    /// <summary>
    /// Players that are walking are stopped through their engine before the limit applies. General
    /// enemies are always limited, boss parts only by Forever debuffs, and other enemy classes not
    /// at all. Automata are limited only when Entity. Any other target class gets no limit, though
    /// the base buff still starts.
    /// </summary>
    public override void StartTheBuff()
    {
        base.StartTheBuff();


        switch (TargetAvatar.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                Player pl = TargetAvatar.GetComponent<Player>();
                if (pl.PlayerMoveState == Player.StateOfPlayerMove.Walk)
                {
                    pl.EngineMode.PureStopMoving();
                }
                LimitBehaviour();
                break;
            case BasicAvatar.TypeOfClass.Enemy:
                Enemy.TotalClassOfEnemy tce = TargetAvatar.GetComponent<Enemy>().EnemyTotalClass;
                switch (tce)
                {
                    case Enemy.TotalClassOfEnemy.General:
                        LimitBehaviour();
                        break;
                    case Enemy.TotalClassOfEnemy.BossPartEnemy:
                        if(DurationType == TypeOfDuration.Forever)
                        {
                            LimitBehaviour();
                        }
                        break;
                }
                break;
            case BasicAvatar.TypeOfClass.Automata:
                Automata autom = TargetAvatar.GetComponent<Automata>();
                if(autom.AmTotalClass == Automata.TotalClassOfAutomata.Entity)
                {
                    LimitBehaviour();
                }

                break;
        }

    }
    /// <summary>
    /// Anything other than Lv1 or Lv2 applies nothing.
    /// </summary>
    public virtual void LimitBehaviour()
    {
        switch (BehavLimitType)
        {
            case TypeOfBehavLimit.Lv1:
                TargetAvatar.BanCanMoveByGo(gameObject);
                break;
            case TypeOfBehavLimit.Lv2:
                TargetAvatar.ShutDownByBuff(this);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns quietly when no target is bound, for example after OnDespawned has cleared it.
    /// </summary>
    public virtual void RecoverBehaviour()
    {
        if (TargetAvatar == null)
            return;

        switch (BehavLimitType)
        {
            case TypeOfBehavLimit.Lv1:
                TargetAvatar.RecoverCanMoveByGo(gameObject);
                break;
            case TypeOfBehavLimit.Lv2:
                TargetAvatar.RecoverShutDownByBuff(this);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Recovery runs before the base's NotSpawned check, and whether or not StartTheBuff actually
    /// applied a limit.
    /// </summary>
    public override void EndTheBuffWork(TypeOfEnding endingType)
    {
        RecoverBehaviour();

        base.EndTheBuffWork(endingType);
    }

    #endregion





    /// <summary>
    /// Explicit values 0 and 1 keep serialized inspector settings stable if members are reordered.
    /// </summary>
    public enum TypeOfBehavLimit
    {
        Lv1     = 0,
        Lv2     = 1,
    }

    /// <summary>
    /// debuff阶级返回时新增的属性 再新开类型不知道何必，而且如果只是用OverTimeEventAction新建其他定时类buff的话会需要较多的额外功能代码
    /// </summary>
    public enum SubClassOfLv2BehavLim
    {
        NormalLv2Limit  = 0,
        ShutDownDebuff  = 1,
    }


}
