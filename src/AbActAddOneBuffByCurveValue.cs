/*
 * Re-adds a property buff on each run with a strength read from a curve, by driving a linked
 * AbActAddOneBuff. Each run removes the buff recorded last time from MyPlayer and asks
 * GetBuffCurveValue for a new value. It writes that value into the linked action's
 * PropertyEffectValue, runs that action, and records its SpawnedBuffThisTime. The base
 * GetBuffCurveValue leaves the value unchanged, so without an override the value stays at its
 * starting level.
 */
using UnityEngine;

public class AbActAddOneBuffByCurveValue : BasicAbAction
{

    /// <summary>
    /// 该递增只作用于属性类buff
    /// </summary>
    [Header("按曲线值决定buff作用值")]
    [Tooltip("相关联的AddOneBuff")]
    public AbActAddOneBuff MyAddBuffAction;

    /// <summary>
    /// 相关曲线
    /// </summary>
    [Tooltip("相关值的曲线")]
    public AnimationCurve BuffValueCurve;

    protected Buff m_lastTimeAddedBuff;

    /// <summary>
    /// buff的最大值
    /// </summary>
    [Tooltip("Buff最高值")]
    public float MaxValueOfBuff;

    /// <summary>
    /// 当前帧buff值
    /// </summary>
    protected float m_BuffValueThisTime;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        if (MyAddBuffAction.AddedBuffType == AbActAddOneBuff.TypeOfAddedBuff.BehavLimit && MyAddBuffAction.BehavLimLv == BehavLimitDebuff.TypeOfBehavLimit.Lv2)
        {
            TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnEnterShutDown;
        }
    }

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        if (MyAddBuffAction)
        {
            MyAddBuffAction.TotalInitAbAction(RelativeAb);
        }
        // Starting value is the curve at 0 times MaxValueOfBuff; with curve(0) = 0.5 and a maximum
        // of 0.4, it is 0.2.
        m_BuffValueThisTime = BuffValueCurve.Evaluate(0f) * MaxValueOfBuff;
    }

    protected override bool CheckSpecificExtraCond()
    {
        if (MyAddBuffAction != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据PAb得到某个曲线相关值的作用效果值
    /// </summary>
    protected virtual void GetBuffCurveValue()
    {

    }

    /// <summary>
    /// 将值传给AddOneBuffAction
    /// </summary>
    protected virtual void PassValueToAbAct()
    {
        MyAddBuffAction.PropertyEffectValue = m_BuffValueThisTime;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // 移除上一帧的Buff
        if (m_lastTimeAddedBuff)
        {
            // The previous buff is removed before a new one is added, so only one buff from this
            // action is recorded at a time.
            MyPlayer.RemoveBuffByIns(m_lastTimeAddedBuff, Buff.TypeOfEnding.NaturalEnding);
            m_lastTimeAddedBuff = null;
        }

        // 获取值
        GetBuffCurveValue();
        // 传值给actAddOneBuff
        PassValueToAbAct();

        // 填写相关参数，执行
        MyAddBuffAction.ReadyToExeAction();

        // 记录该帧执行afBuff
        m_lastTimeAddedBuff = MyAddBuffAction.SpawnedBuffThisTime;
    }

    public override void FailureAction()
    {
        base.FailureAction();
        // Removal is delegated to the linked action, which removes its buff only when its own
        // IfRemoveBuffWhenFailureAct is set; the value then returns to its starting level.
        if (m_lastTimeAddedBuff)
        {
            // 调用子类移除buff的方法
            MyAddBuffAction.FailureAction();
        }
        m_lastTimeAddedBuff = null;
        m_BuffValueThisTime = BuffValueCurve.Evaluate(0f) * MaxValueOfBuff;
    }
}
