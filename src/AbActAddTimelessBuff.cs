/*
 * Adds a buff with no duration to one avatar, removes it on failure, and removes it on suspend
 * when configured. The prefab is resolved from PropBuffPre each time the component is enabled.
 * CheckSpecificExtraCond picks TargetAva from TargetType and replaces AddedBuffType with the kind
 * read from the prefab's Buff, so the inspector value matters only until the first passing check.
 * ExecuteAction spawns with the argument set for that kind, keeps the buff only if the target
 * really added it, and then clears TargetAva. With IsSingleton, a recorded buff blocks further
 * spawns until the record is cleared.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// 该Action  预制buff进某种玩家对象的身上
/// <para>添加的buff所对应GameObject能够被habor销毁</para>
/// </summary>
public class AbActAddTimelessBuff : BasicAbAction
{
    #region 内部数据
    public enum TargetTypeOfAvatar
    {
        ToBeConfirmed = 0,
        ToOwner = 1,
        ToAtkedTarget = 2,
        AddToTargetOfEnemy = 3,
    }

    public enum TypeOfAddedBuff
    {
        /// <summary>
        /// Set by the check from the prefab's BuffTotalType, with the buff and debuff property
        /// kinds both mapping to Property.
        /// </summary>
        Property=0,
        SpecialState=1,
        BehavLimit=2,
    }

    #endregion


    #region 内部数据

    public TargetTypeOfAvatar TargetType;

    /// <summary>
    /// buff加载目标
    /// </summary>
    [HideInInspector]
    public BasicAvatar TargetAva;


    /// <summary>
    /// 属性buff预制体
    /// </summary>
    [Tooltip("属性buff预制体")]
    public AssetReferenceGameObject PropBuffPre;

    /// <summary>
    /// Set in OnEnable; the check fails while it is null.
    /// </summary>
    protected GameObject m_ActuBuffPre;

    protected Buff RelativeBuffSc;

    /// <summary>
    /// 添加的buff类型
    /// </summary>
    [Tooltip("添加的buff的类型")]
    public TypeOfAddedBuff AddedBuffType = TypeOfAddedBuff.Property;

    /// <summary>
    /// 该Action被执行时添加的Buff
    /// </summary>
    [HideInInspector]
    public Buff SpawnedBuffThisTime;

    #endregion


    #region 专属于某一类 添加buff add Action的参数

    //=============================
    // 类型 属性Buff所需数据

    /// <summary>
    /// 
    /// <para>带属性的 预制buff的作用效果值 按字面含义 加减0.2都是0.2f</para>
    /// </summary>
    [Tooltip("属性型BUff作用效果值")]
    public float BuffEffectValue;

    //===============================
    // 类型 状态类buff
    /// <summary>
    /// 状态类buff 状态ID
    /// </summary>
    [Tooltip("特殊状态型buff 种类")]
    public SpecialStateBuff.TypeOfSpecialState SStateType;

    /// <summary>
    /// 行为限制类描述
    /// </summary>
    [Tooltip("行为限制类buff 的限制等级")]
    public BehavLimitDebuff.TypeOfBehavLimit BehavLimLv;


    #endregion


    
    [Tooltip("被中断时是否移除buff")]
    public bool IfRemoveBuffOnSuspend = false;

    /// <summary>
    /// 添加的buff是否只允许一个存在
    /// </summary>
    public bool IsSingleton = false;


    #region 代码部分

    /// <summary>
    /// Clears the recorded buff whenever the component is spawned, so a leftover reference neither
    /// blocks a singleton spawn nor gets removed on failure.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        SpawnedBuffThisTime = null;
    }

    private void OnEnable()
    {
        // Resolves the loaded asset by the reference's GUID each time the component is enabled.
        m_ActuBuffPre = BuffPrefabBase.GetBuffPre(PropBuffPre.AssetGUID).Asset as GameObject;
    }

    /// <summary>
    /// A value set here is overwritten by the check except with ToBeConfirmed, and ExecuteAction
    /// sets TargetAva to null after each run.
    /// </summary>
    public void GetTargetAvaFromOutside(BasicAvatar ava)
    {
        TargetAva = ava;
    }

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        // A level-2 behaviour-limit buff makes this action report OnEnterShutDown as the trigger
        // it directly causes.
        if (AddedBuffType == TypeOfAddedBuff.BehavLimit && BehavLimLv == BehavLimitDebuff.TypeOfBehavLimit.Lv2)
        {
            TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnEnterShutDown;
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool _return = true;

        // 确定目标
        switch (TargetType)
        {
            case TargetTypeOfAvatar.ToOwner:
                TargetAva = MyAvaOwner;
                break;
            case TargetTypeOfAvatar.ToAtkedTarget:
                TargetAva = AvaOwnerAtked;
                break;
            case TargetTypeOfAvatar.AddToTargetOfEnemy:
                if (MyEnemy)
                {
                    TargetAva = MyEnemy.TargetAvatar;
                }
                else
                {
                    _return = false;
                }
                break;
        }

        if (m_ActuBuffPre != null)
        {
            RelativeBuffSc = m_ActuBuffPre.GetComponent<Buff>();
            // The check passes only with a Buff component on the prefab and a living target.
            if (RelativeBuffSc && TargetAva  && TargetAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
            {
                // Buff kinds other than the four listed leave AddedBuffType unchanged.
                switch (RelativeBuffSc.BuffTotalType)
                {
                    case Buff.TotalTypeOfBuff.PropertyBuff:
                    case Buff.TotalTypeOfBuff.PropertyDebuff:
                        AddedBuffType = TypeOfAddedBuff.Property;
                        break;

                    case Buff.TotalTypeOfBuff.SpecialState:
                        AddedBuffType = TypeOfAddedBuff.SpecialState;
                        break;

                    case Buff.TotalTypeOfBuff.BehavLimit:
                        AddedBuffType = TypeOfAddedBuff.BehavLimit;
                        break;
                }
            }
            else
            {
                _return = false;
            }
        }
        else
        {
            _return = false;
        }

        return _return;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // With IsSingleton on, a buff still recorded from an earlier run stops another spawn; the
        // record is cleared by removal, by the target refusing the buff, or by OnSpawned.
        if (IsSingleton && SpawnedBuffThisTime != null)
        {
            return;
        }

        switch (AddedBuffType)
        {
            case TypeOfAddedBuff.Property:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddTimelessBuff>(m_ActuBuffPre, this, BuffEffectValue);
                break;
            case TypeOfAddedBuff.SpecialState:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddTimelessBuff>(m_ActuBuffPre, this, SStateType);
                break;
            case TypeOfAddedBuff.BehavLimit:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddTimelessBuff>(m_ActuBuffPre, this, BehavLimLv);
                break;
        }
        TargetAva.CheckBuffAndAdd(SpawnedBuffThisTime);

        //防止同种buff 被后添加的同名  无负面效果buff 顶替前面的buff
        if (TargetAva.AddedBuffThisTime == null)
        {
            SpawnedBuffThisTime = null;
        }

        // Clearing the target makes every run depend on a fresh check to choose one.
        TargetAva = null;
    }

    public override void SuspendAction()
    {
        base.SuspendAction();
        if (IfRemoveBuffOnSuspend)
        {
            DespawnMyTimelessBuff();
        }
    }

    public override void FailureAction()
    {
        base.FailureAction();
        // Failure removes the recorded buff regardless of any flag.
        DespawnMyTimelessBuff();
    }

    protected void DespawnMyTimelessBuff()
    {
        if (SpawnedBuffThisTime)
        {
            // The buff removes itself from whichever avatar holds it, so TargetAva is not needed,
            // and ExecuteAction has already cleared it.
            SpawnedBuffThisTime.RemoveSelfFromTargetAva();
            SpawnedBuffThisTime = null;
        }
    }
}
#endregion
