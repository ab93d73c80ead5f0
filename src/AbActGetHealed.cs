/*
 * Heals the owning avatar when the action executes. It computes a struct, a shield and a total
 * amount from one of three modes, then applies only the one that HealType selects. PERCENT scales
 * the owner's max values by the configured rate plus an optional extra-data bonus.
 * HEAL_BY_OWNER_CAUSED_DMG converts the damage the owner dealt, and FIXED_VALUE truncates the rate
 * fields themselves to integers. An optional limit caps each amount at a fraction of the owner's
 * combined max shield and struct, and a heal effect is spawned on the owner when a prefab is set.
 */
using UnityEngine;


public class AbActGetHealed : BasicAbAction
{

    //相关基础修改
    [HeaderAttribute("获得治疗")]
    [Tooltip("治疗类型(需要选定对装甲值或结构值)")]
    public BasicAvatar.TypeOfDmgOrHeal HealType;
    [Tooltip("治疗数值的决定方式")]
    public AssignTypeOfHealV HealVAssignType;
    /// <summary>
    /// In FIXED_VALUE the three rate fields are read as absolute amounts rather than fractions.
    /// </summary>
    public enum AssignTypeOfHealV {PERCENT, HEAL_BY_OWNER_CAUSED_DMG, FIXED_VALUE}

    [Tooltip("治疗特效pre")]
    public GameObject HealEffectPre;

    //直接赋值方式
    [HeaderAttribute("直接赋值方式")]
    [Tooltip("针对结构值的 治疗百分比")]
    public float StructHealRate;
    [Tooltip("针对装甲值的 治疗百分比")]
    public float ShieldHealRate;
    [Tooltip("当治疗方式是Normal，总的治疗HP比率")]
    public float TotalHPHealRate;
    /// <summary>
    /// Key of a float node in PlayerExtraData. When non-empty, its value is added to each rate in
    /// PERCENT and FIXED_VALUE modes, but not in the damage-conversion mode.
    /// </summary>
    [Tooltip("")]
    [SerializeField]
    protected string m_ExEffectData;

    //根据造成的伤害类型
    [HeaderAttribute("根据造成的伤害转化方式")]
    [Tooltip("转化比率")]
    public float ConvertToHealRate;

    /// <summary>
    /// Results of the latest ExecuteAction. All three are computed each time, though only the one
    /// matching HealType is applied.
    /// </summary>
    protected int m_actualStructV;
    protected int m_actualShieldV;
    protected int m_actualTotalV;


    [HeaderAttribute("限制")]
    [Tooltip("是否限制单次治疗量")]
    public bool IfLimitHealValue;
    [Tooltip("单次治疗量不超过Owner生命值百分比")]
    public float HealVLimitHPRate = 0.1f;



    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnOwnerGetHeal;
    }


    protected override bool CheckSpecificExtraCond()
    {
        bool Cdt = true;

        if (!MyAvaOwner)
        {
            Cdt = false;
        }

        // The damage-conversion mode fails the check unless there is a related passive ability
        // whose trigger type is OnOwnerDmgAva.
        if (HealVAssignType == AssignTypeOfHealV.HEAL_BY_OWNER_CAUSED_DMG)
        {
            if (RelativePAb == null)
            {
                Cdt = false;
            }
            else
            {
                if(RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva)
                {
                    Cdt = false;
                }
            }
        }

        return Cdt;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        
        float exEffectV = m_ExEffectData != "" ? PlayerExtraData.GetValueNode<float>(m_ExEffectData).NodeValue : 0f;

        switch (HealVAssignType)
        {
            case AssignTypeOfHealV.PERCENT:
                // Rounds up. With MaxStructValue 150, StructHealRate 0.1 and no bonus the heal is
                // 15; a rate of 0.11 gives 16.5, which becomes 17.
                m_actualStructV = Mathf.CeilToInt(MyAvaOwner.MaxStructValue * (StructHealRate + exEffectV));

                m_actualShieldV = Mathf.CeilToInt(MyAvaOwner.MaxShieldValue * (ShieldHealRate + exEffectV));

                m_actualTotalV = Mathf.CeilToInt((MyAvaOwner.MaxShieldValue + MyAvaOwner.MaxStructValue) * 
                    (TotalHPHealRate + exEffectV));
                break;
            case AssignTypeOfHealV.HEAL_BY_OWNER_CAUSED_DMG:
                m_actualStructV = Mathf.CeilToInt(OwnerCausedDmgV * ConvertToHealRate);
                m_actualShieldV = Mathf.CeilToInt(OwnerCausedDmgV * ConvertToHealRate);
                m_actualTotalV = Mathf.CeilToInt(OwnerCausedDmgV * ConvertToHealRate);
                break;
            case AssignTypeOfHealV.FIXED_VALUE:
                // The cast truncates toward zero, so a rate of 12.9 heals 12.
                m_actualStructV = (int)(StructHealRate + exEffectV);
                m_actualShieldV = (int)(ShieldHealRate + exEffectV);
                m_actualTotalV = (int)(TotalHPHealRate + exEffectV);
                break;
        }

        if(IfLimitHealValue)
        {
            m_actualStructV = LimitHealValue(m_actualStructV);
            m_actualShieldV = LimitHealValue(m_actualShieldV);
            m_actualTotalV = LimitHealValue(m_actualTotalV);
        }


        // Any HealType other than these three cases heals nothing.
        switch(HealType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                MyAvaOwner.BeHealed(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, m_actualShieldV);
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                MyAvaOwner.BeHealed(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, m_actualStructV);
                break;
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
                MyAvaOwner.BeHealed(MyAvaOwner, BasicAvatar.TypeOfDmgOrHeal.Normal, m_actualTotalV);
                break;
        }

        if(HealEffectPre)
        {
            SpawnEffectAttachtoAvaPos(HealEffectPre, MyAvaOwner, 1,
            BasicAbAction.TypeOfEffectRenderSort.CoverOwner);
        }
    }

    protected int LimitHealValue(int oriValue)
    {
        int finV = oriValue;
        // Example: max shield 100 plus max struct 200 at the default rate of 0.1 gives a limit of
        // 30, so a computed 45 becomes 30 while 20 passes unchanged.
        int limitV = (int)((MyAvaOwner.MaxShieldValue + MyAvaOwner.MaxStructValue) * HealVLimitHPRate);
        if (oriValue > limitV)
        {
            finV = limitV;
        }
        return finV;
    }
}
