/*
 * Adds one buff, built from an addressable prefab, to an avatar chosen at check time, and can take
 * it off again when the action fails or is suspended. CheckSpecificExtraCond runs first. It picks
 * TargetAva from AddToAvaType, resolves the prefab through BuffPrefabBase, and refuses when the
 * prefab has no Buff component or the target is missing or not Alive. ExecuteAction depends on the
 * TargetAva and m_ActuBuffPre that this check set. It spawns the buff with the argument set
 * matching AddedBuffType, lets the target decide whether the buff is really added, and keeps the
 * result in SpawnedBuffThisTime, which FailureAction and SuspendAction later read to remove it.
 */
using Pixeye.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// 该Action 添加预制buff进玩家的玩家的身上
/// <para>添加的buff所对应GameObject能够被habor销毁</para>
/// <para>该类编写合并了对各种类型Buff的操作，如果后续出现新的 类型Buff 需要继承</para>
/// </summary>
public class AbActAddOneBuff : BasicAbAction
{
    #region 枚举
    /// <summary>
    /// 添加给谁的枚举
    /// </summary>
    public enum TypeOfAddToAva
    {
        /// <summary>
        /// 该类型点可能弃用
        /// <para>苹果的话每次面对的敌人是随机的，又由于目前绝大多数action是给自己加的，因此与其搞这个不如移除之</para>
        /// </summary>
        ToBeConfirmed = 0,
        AddToOwner = 1,
        AddToAtkedTarget = 2,
        /// <summary>
        /// The target becomes the avatar that MyEnemy is aiming at; the check fails when there is
        /// no MyEnemy.
        /// </summary>
        AddToTargetOfEnemy = 3,
    }

    /// <summary>
    /// Selects the SpawnAndAssignBuff call in ExecuteAction. The property kinds pass
    /// PropertyEffectValue, the duration kinds pass ValuePerHop and HopBreakTime, and the WithSup
    /// kinds add SuperposMaxLayers as a last argument.
    /// </summary>
    public enum TypeOfAddedBuff
    {
        PropertyNoSup = 0,
        PropertyWithSup = 1,
        DurationNoSup = 2,
        DurationWithSup = 3,
        SpecialState = 4,
        BehavLimit =5,
    }
    #endregion

    [Header("添加buff型 行为")]
    [Tooltip("该buff添加给哪个目标")]
    public TypeOfAddToAva AddToAvaType = TypeOfAddToAva.ToBeConfirmed;

    [Tooltip("添加的buff的类型")]
    public TypeOfAddedBuff AddedBuffType = TypeOfAddedBuff.PropertyNoSup;

    /// <summary>
    /// 该类型point只由program决定
    /// <para>添加至actOwner</para>
    /// <para>添加至攻击者</para>
    /// <para>添加至敌人目标</para>
    /// </summary>
    protected BasicAvatar TargetAva;

    /// <summary>
    /// buff类prefab
    /// </summary>
    [Tooltip("相关联的buff预制体")]
    public AssetReferenceGameObject RelativeBuffPre;

    /// <summary>
    /// Loaded prefab found from RelativeBuffPre's asset GUID during CheckSpecificExtraCond;
    /// ExecuteAction spawns from it, so a passing check must come first.
    /// </summary>
    protected GameObject m_ActuBuffPre;

    /// <summary>
    /// Buff component of m_ActuBuffPre, only tested for presence in the check.
    /// </summary>
    protected Buff RelativeBuffSc;

    /// <summary>
    /// buff持续时间
    /// </summary>
    [Tooltip("buff持续时间")]
    public float EffectTime;

    /// <summary>
    /// 并非abtemplate的作用效果 
    /// <para>属性型buff  对属性的影响值(按字面意义, 加减20%都为0.2f;或者是直接的属性值)</para>
    /// </summary>
    [Tooltip("属性型buff  对属性的影响值 (按字面意义, 加减20%都为0.2f;或者是直接的属性值)")]
    public float PropertyEffectValue;

    /// <summary>
    /// 属性型buff 可叠加层数
    /// </summary>
    [Tooltip("最大叠加层数")]
    public int SuperposMaxLayers = 2;

    /// <summary>
    /// 持续作用型buff 每跳影响的值
    /// </summary>
    [Tooltip("持续作用型buff 每跳影响的值 ")]
    public float ValuePerHop;

    /// <summary>
    /// 持续作用型buff 
    /// </summary>
    [Tooltip("持续作用型buff 每跳间隔时间")]
    public float HopBreakTime;

    /// <summary>
    /// 状态类buff 状态ID
    /// </summary>
    [Tooltip("特殊状态buff 特殊状态的种类")]
    public SpecialStateBuff.TypeOfSpecialState SsBuffType;

    /// <summary>
    /// 行为限制类描述
    /// </summary>
    [Tooltip("行为限制类buff 的限制等级")]
    public BehavLimitDebuff.TypeOfBehavLimit BehavLimLv;

    /// <summary>
    /// Clamped into 1..10 by CheckValue at initialisation.
    /// </summary>
    [Tooltip("单次叠加层数,只由该Act决定")]
    public int SuperposLayersPerTime = 1;

    /// <summary>
    /// 每次执行该帧action 会新加的buff
    /// </summary>
    [HideInInspector]
    public Buff SpawnedBuffThisTime;

    #region 失效和打断时自身添加的Buff的 查询、处理

    /// <summary>
    /// 失效时是否移除Buff
    /// </summary>
    [Tooltip("失效action时是否移除buff")]
    public bool IfRemoveBuffWhenFailureAct = false;

    /// <summary>
    /// 打断时是否移除Buff
    /// </summary>
    [Tooltip("打断action时是否移除buff")]
    public bool IfRemoveBuffWhenSuspend = false;


    #endregion


    #region 表现相关

    /// <summary>
    /// When true, the effect spawned on add is attached to the target so it follows it; otherwise
    /// it stays where it was spawned.
    /// </summary>
    [Foldout("表现相关", true)]
    [Tooltip("")]
    public bool SyncEffect;

    /// <summary>
    /// 添加buff时的 特效
    /// </summary>
    [Tooltip("添加时的特效")]
    public GameObject EffectPreOnAdd;

    [Foldout("表现相关", false)]
    [Tooltip("添加时的音效")]
    public GameObject SFXPreOnAdd;


    #endregion



    /// <summary>
    /// Base initialisation runs first, then the layer settings are clamped, so out-of-range
    /// inspector values are corrected before any execution.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        CheckValue();
    }

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        // A level-2 behaviour-limit buff makes this action report OnEnterShutDown as the trigger
        // it directly causes, replacing what the base set.
        if (AddedBuffType == TypeOfAddedBuff.BehavLimit && BehavLimLv == BehavLimitDebuff.TypeOfBehavLimit.Lv2)
        {
            TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnEnterShutDown;
        }
    }

    /// <summary>
    /// The check overwrites TargetAva for AddToOwner, AddToAtkedTarget and AddToTargetOfEnemy, so a
    /// value set here survives only with ToBeConfirmed, which has no case in the switch.
    /// </summary>
    public void GetTargetAvaFromOutside(BasicAvatar ava)
    {
        TargetAva = ava;
    }

    protected override bool CheckSpecificExtraCond()
    {
        // Failing cases only lower this flag, so the prefab lookup below still runs after a
        // missing enemy.
        bool _return = true;

        // 确定目标
        switch (AddToAvaType)
        {
            case TypeOfAddToAva.AddToOwner:
                TargetAva = MyAvaOwner;
                break;
            case TypeOfAddToAva.AddToAtkedTarget:
                TargetAva = AvaOwnerAtked;
                break;
            case TypeOfAddToAva.AddToTargetOfEnemy:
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
        if (RelativeBuffPre != null)
        {

            // Resolves the loaded asset through BuffPrefabBase by the reference's GUID rather than
            // through the reference itself.
            m_ActuBuffPre = BuffPrefabBase.GetBuffPre(RelativeBuffPre.AssetGUID).Asset as GameObject;
            RelativeBuffSc = m_ActuBuffPre.GetComponent<Buff>();
            // For example, an attacked target that has already died makes the check fail, so
            // nothing is spawned.
            if (!RelativeBuffSc || !TargetAva || TargetAva.AvatarTotalState != BasicAvatar.TotalStateOfAvatar.Alive)
            {
                _return = false;
            }
        }
        else
        {
            // A missing prefab reference is logged with the owner's and this object's names, and
            // the check fails.
            Debug.LogError("buff pre is null : " + MyAvaOwner.name + " | " + gameObject.name);
            _return = false;
        }

        return _return;
    }

    /// <summary>
    /// Clamps SuperposMaxLayers into 2..100 and SuperposLayersPerTime into 1..10; for example, a
    /// maximum of 0 becomes 2 and 150 becomes 100.
    /// </summary>
    protected void CheckValue()
    {
        // 叠加层数
        if (SuperposMaxLayers < 2)
        {
            SuperposMaxLayers = 2;
        }
        else if (SuperposMaxLayers > 100)
        {
            SuperposMaxLayers = 100;
        }

        // 单次叠加层数
        if (SuperposLayersPerTime < 1)
        {
            SuperposLayersPerTime = 1;
        }
        else if (SuperposLayersPerTime > 10)
        {
            SuperposLayersPerTime = 10;
        }

    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // deal with the Buff
        switch (AddedBuffType)
        {
            case TypeOfAddedBuff.PropertyNoSup:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, PropertyEffectValue, EffectTime);
                break;
            case TypeOfAddedBuff.PropertyWithSup:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, PropertyEffectValue, EffectTime, SuperposMaxLayers);
                break;
            case TypeOfAddedBuff.DurationNoSup:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, ValuePerHop, HopBreakTime, EffectTime);
                break;
            case TypeOfAddedBuff.DurationWithSup:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, ValuePerHop, HopBreakTime, EffectTime, SuperposMaxLayers);
                break;
            case TypeOfAddedBuff.SpecialState:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, SsBuffType, EffectTime);
                break;
            case TypeOfAddedBuff.BehavLimit:
                SpawnedBuffThisTime = TargetAva.SpawnAndAssignBuff<AbActAddOneBuff>(m_ActuBuffPre, this, BehavLimLv, EffectTime);
                break;
        }
        // The target decides whether the spawned buff is really added; its decision is read back
        // from AddedBuffThisTime.
        TargetAva.CheckBuffAndAdd(SpawnedBuffThisTime);
        // SpawnedBuffThisTime ends up as whatever the target reports as added this time, possibly
        // null, and the effect and sound below depend on that.
        SpawnedBuffThisTime = TargetAva.AddedBuffThisTime;

        // 特效
        if (SpawnedBuffThisTime)
        {
            if (EffectPreOnAdd)
            {
                // The effect is spawned at the target's current position and sorted to cover it;
                // attaching it afterwards makes it follow the target.
                EffectAnimObj _effectTmp = SpawnEffectAtSpecPos(EffectPreOnAdd, TargetAva.transform.position, TypeOfEffectRenderSort.CoverOwner, TargetAva);
                if (SyncEffect)
                {
                    _effectTmp.AttachToAvatar(TargetAva);
                }
            }

            if(SFXPreOnAdd)
            {
                AudioManager.PlaySoundEffectWithOverride(SFXPreOnAdd, TargetAva.transform.position);
            }
        }

    }

    public override void FailureAction()
    {
        base.FailureAction();

        // Removal on failure is opt-in; with the flag off, the buff stays on the target and
        // SpawnedBuffThisTime still points at it.
        if (!IfRemoveBuffWhenFailureAct)
        {
            return;
        }

        if (TargetAva == null || SpawnedBuffThisTime == null)
        {
            return;
        }
        // The buff is removed as a natural ending; clearing the field afterwards makes a repeated
        // failure call do nothing.
        TargetAva.RemoveBuffByIns(SpawnedBuffThisTime, Buff.TypeOfEnding.NaturalEnding);
        SpawnedBuffThisTime = null;
    }

    public override void SuspendAction()
    {
        base.SuspendAction();

        // Unlike FailureAction, the null checks come before the flag, but the result is the same:
        // removal happens only when the flag is set and a buff is recorded.
        if (TargetAva == null || SpawnedBuffThisTime == null)
        {
            return;
        }

        if (IfRemoveBuffWhenSuspend)
        {
            TargetAva.RemoveBuffByIns(SpawnedBuffThisTime, Buff.TypeOfEnding.NaturalEnding);
            SpawnedBuffThisTime = null;
        }
    }

}
