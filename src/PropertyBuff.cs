/*
 * A pooled buff component that shifts one numeric stat on its target avatar, chosen by
 * PropertyType, and undoes the change when it ends. StartTheBuff calls UpdateTargetAvaProperty,
 * which turns EffectValue into ActualEffectValue and either multiplies a Global*Rate field or adds
 * to a Global*Delta field on TargetAvatar, TargetPlayer or TargetAvaWiw, then calls the matching
 * EffectOn* refresh. RecoverTargetAvaProperty reverses the change by dividing or subtracting,
 * mostly with the stored ActualEffectValue, so that value must not change between apply and
 * recover. Stacking reverses the old change, sets EffectValue to layers times the per-layer value,
 * and applies again. For player targets with an icon, a pooled UI node shows the icon, the
 * remaining time and the layer count until EndTheBuffWork returns it to the pool.
 */
using System;
using UnityEngine;

/// <summary>
/// 玩家属性状态,继承自状态类,用于增益减益,如减速,暴击,弱点等
/// </summary>
public class PropertyBuff : Buff
{
    /// <summary>
    /// Unity saves an enum field as its integer value, so inserting or reordering members changes
    /// what existing assets mean. Members before RecoverTimeFromSH count up from Null = 0 to
    /// DmgRateToOHPlayer = 30, and RecoverTimeFromSH is fixed at 37, leaving 31 to 36 unused.
    /// </summary>
    public enum TypeOfProperty
    {
        /// <summary>
        /// Null reaches the default branch of every switch in this class, so such a buff changes no
        /// stat.
        /// </summary>
        Null,
        MoveSpeed,              //移速
        Damage,                 //整体的攻伤
        DamageVoidRate,         //伤害偏差修正
        AtkSpeed,               //射速
        CritChance,             //暴击率,可达到0
        CritDmg,                //暴击伤害
        WRotSpeed,              //武器转速
        Accuracy,               //射击精准值
        FlameDotDmg,            //火焰dotdamage

        HeatIncrease,           //热量产生大幅度降低

        WSwitchSpd,             //武器切换速度
        ElecMaxLim, 
        ElecRecover,            //呼吸回复
        OverHeatTimeTake,       //过热时间
        MaxCarryWeight,         //魔力携带

        WChargeSpd,             //装弹速度

        DmgRateToDotObj,        //造成dot物体的伤害
        DmgRateToSDObj,         //特定对象可停转的对象

        AAbStrength,            //攻击强度，1增加敌人一段
        WDmgRate,               //武器基础伤害
        AmDmgRate,              //弹药伤害修正
        MaxShieldV,             //敌人生命
        MaxStructV,             //敌人血量
        OHSelfDmgRate,          //过热自身伤害百分比减免
        SelfShutDownTime,       //自己停转时间百分比修正
        ActDissHeatRate,        //动态耗散热量,速度修正,以及操作耗散修正
        ActDissHeatCD,          //动态耗散热量冷却

        ExDmgRate2Shield,       //额外护盾伤害修正率
        ExDmgRate2Struct,       //额外结构伤害修正率

        DmgRateToOHPlayer,      //target is over heat player or not

        RecoverTimeFromSH = 37, //从过热中恢复的时间比
    }

    /// <summary>
    /// Together with BuffTotalType, this picks the direction of the change in
    /// CalculateActualValueByMulti and CalculateActualValueByPlus: a Positive buff raises the stat,
    /// while a Positive debuff or a Negative buff lowers it.
    /// </summary>
    public enum TypeOfValue
    {
        Positive,   //表示值越正其效果越好,值越负则效果越差,攻击速度,精准度,移动速度
        Negative    //表示值越正其效果越差,值越负效果越好,火焰
    }

    /// <summary>
    /// Picks both the target field and whether it is scaled by a factor or shifted by a signed
    /// delta; see UpdateTargetAvaProperty.
    /// </summary>
    public PropertyBuff.TypeOfProperty PropertyType;

    /// <summary>
    /// 属性的变化幅度
    /// </summary>
    [Tooltip("属性影响值,如加速减速20%都为0.2")]
    public float EffectValue;
    /// <summary>
    /// Read only inside the two CalculateActualValue methods, so changing it while the buff is
    /// active breaks the match between apply and recover.
    /// </summary>
    [Tooltip("buff数值与效果是正向关系或反向关系")]
    public TypeOfValue ValueType;

    /// <summary>
    /// buff生成图标
    /// </summary>
    [Tooltip("")]
    public Sprite BuffIcon;
    /// <summary>
    /// Set only in StartTheBuff, and only for a player target with SelfIcon and BuffIcon set;
    /// otherwise it stays null, and Update, stacking and ending skip all icon work.
    /// </summary>
    protected PlayerBuffStateNode m_SpawnedBuffStateNode;       //生成的buff结点类

    /// <summary>
    /// 实际影响值，如减速20%,移速比率为0.8
    /// </summary>
    protected float ActualEffectValue;

    /// <summary>
    /// 额外值影响类型
    /// </summary>
    [Tooltip("")]
    [SerializeField]
    protected EXTRA_VALUE_EFFECT_TYPE m_ExValueEffectType;

    /// <summary>
    /// 额外影响buff效果的值
    /// </summary>
    [Tooltip("")]
    [SerializeField]
    protected string m_ExValue = "";

    //每次叠加层次的属性影响值
    protected float m_EachLayerEffectValue;

    /// <summary>
    /// After a pooled instance is returned, the stored factor is cleared so none of it carries into
    /// the next spawn; the next UpdateTargetAvaProperty computes it again before use.
    /// </summary>
    public override void OnDespawned()
    {
        base.OnDespawned();
        //回收时需要将额外值影响效果给移除
        ActualEffectValue = 0;
    }

    /// <summary>
    /// IfGetPropertyFromOwner chooses whether the caller's value or the EffectValue of the
    /// PropertyBuff on the source prefab SourceBuffPreSc is used; the prefab must carry a
    /// PropertyBuff for the second path.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, float effectV)
    {
        base.ChangeBuffProperty(sourceObj, effectV);
        if (IfGetPropertyFromOwner)
        {
            EffectValue = effectV;
        }
        else
        {
            EffectValue = SourceBuffPreSc.GetComponent<PropertyBuff>().EffectValue;
        }
    }

    /// <summary>
    /// Same choice as the two-argument overload, now also for DurationTime.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, float effectV, float durationTime)
    {
        base.ChangeBuffProperty(sourceObj, effectV, durationTime);
        if (IfGetPropertyFromOwner)
        {
            EffectValue = effectV;
            DurationTime = durationTime;
        }
        else
        {
            var sourcePre = SourceBuffPreSc.GetComponent<PropertyBuff>();
            EffectValue = sourcePre.EffectValue;
            DurationTime = sourcePre.DurationTime;
        }
        // A zero or negative duration becomes 0.5 seconds, which keeps DurationTime positive for
        // the fill ratio that Update divides by.
        if (DurationTime <= 0) DurationTime = 0.5f;
    }

    /// <summary>
    /// Also saves one layer's effect in m_EachLayerEffectValue, which SuperpositionByLayers
    /// multiplies by the layer count. In this class only this overload sets it, and
    /// superposMaxLayers is passed only to the base call.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, float effectV, float durationTime, int superposMaxLayers)
    {
        base.ChangeBuffProperty(sourceObj, effectV, durationTime, superposMaxLayers);
        if (IfGetPropertyFromOwner)
        {
            EffectValue = effectV;
            DurationTime = durationTime;
            m_EachLayerEffectValue = EffectValue;
        }
        else
        {
            var sourcePre = SourceBuffPreSc.GetComponent<PropertyBuff>();
            EffectValue = sourcePre.EffectValue;
            m_EachLayerEffectValue = EffectValue;
            DurationTime = sourcePre.DurationTime;
        }
        if (DurationTime <= 0) DurationTime = 0.5f;
    }

    /// <summary>
    /// 决定目标类型,设置需生效的player或enemy,并判断限制类型
    /// </summary>
    protected override void DecideTargetAvaType()
    {
        // Records which kind of avatar may receive each property. Null and any unlisted value
        // leave TargetAvaLimitType as it was.
        switch (PropertyType)
        {
            case TypeOfProperty.MoveSpeed:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.Damage:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.DamageVoidRate:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.AtkSpeed:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.CritChance:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.CritDmg:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            // WRotSpeed is unrestricted here, but its apply and recover branches only touch
            // TargetAvaWiw when the target is a Player, so on other avatars it does nothing.
            case TypeOfProperty.WRotSpeed:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.Accuracy:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.FlameDotDmg:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            // The OnlyPlayer cases are the properties whose apply and recover branches go through
            // TargetPlayer or TargetAvaWiw, not TargetAvatar.
            case TypeOfProperty.HeatIncrease:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.WSwitchSpd:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.ElecMaxLim:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.ElecRecover:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.OverHeatTimeTake:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.MaxCarryWeight:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.WChargeSpd:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.DmgRateToDotObj:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.DmgRateToSDObj:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.AAbStrength:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.WDmgRate:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.AmDmgRate:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.MaxShieldV:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.MaxStructV:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.OHSelfDmgRate:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.SelfShutDownTime:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            // The only enemy-only property: it scales damage from the target against overheated
            // players.
            case TypeOfProperty.DmgRateToOHPlayer:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyEnemy;
                break;
            case TypeOfProperty.ActDissHeatRate:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.ActDissHeatCD:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            case TypeOfProperty.ExDmgRate2Shield:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.ExDmgRate2Struct:
                TargetAvaLimitType = LimitTypeOfTargetAva.NoLim;
                break;
            case TypeOfProperty.RecoverTimeFromSH:
                TargetAvaLimitType = LimitTypeOfTargetAva.OnlyPlayer;
                break;
            default:
                break;
        }
    }

    public override void StartTheBuff()
    {
        // The base start runs first and the stat is applied right after; each apply must be undone
        // by exactly one RecoverTargetAvaProperty before the next one, or the target field drifts.
        base.StartTheBuff();
        UpdateTargetAvaProperty();
        // The icon is shown only when all three hold: SelfIcon is set, the target is a Player, and
        // a BuffIcon sprite is assigned.
        if (SelfIcon && TargetAvatar.ClassType == BasicAvatar.TypeOfClass.Player && BuffIcon)
        {
            var parentTrans = UIManager.UIMInstance.PlayerBuffStateRoot;

            // Debuffs go under the debuff root; PropertyBuff and any other total type stay under
            // the buff root set above.
            switch (BuffTotalType)
            {
                case TotalTypeOfBuff.PropertyBuff:
                    parentTrans = UIManager.UIMInstance.PlayerBuffStateRoot;
                    break;
                case TotalTypeOfBuff.PropertyDebuff:
                    parentTrans = UIManager.UIMInstance.PlayerDebuffStateRoot;
                    break;
            }

            // Stackable buffs start with the text "1" showing the layer count, which
            // SuperpositionByLayers later updates; buffs that cannot stack use the overload
            // without text.
            if (CanSuperposition)
            {
                //有叠加
                m_SpawnedBuffStateNode = MainLevelScene.Instance.UIPool.
                    Spawn(UIManager.UIMInstance.PlayerBuffStateNodePre.transform).GetComponent<PlayerBuffStateNode>();
                m_SpawnedBuffStateNode.InitNode(parentTrans, "1", BuffIcon);
                // Set after InitNode, so the node sits at the origin of the chosen root.
                m_SpawnedBuffStateNode.RectTrans.localPosition = Vector3.zero;
            }
            else
            {
                //无叠加
                m_SpawnedBuffStateNode = MainLevelScene.Instance.UIPool.
                    Spawn(UIManager.UIMInstance.PlayerBuffStateNodePre.transform).GetComponent<PlayerBuffStateNode>();
                m_SpawnedBuffStateNode.InitNode(parentTrans, BuffIcon);
                m_SpawnedBuffStateNode.RectTrans.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Each case first computes ActualEffectValue, then changes the shared target field and calls
    /// its EffectOn* method so the target takes up the new total. Factor cases multiply a rate: a
    /// 0.2 move-speed buff with Positive gives 1.2, so a rate of 1.0 becomes 1.2. Delta cases add a
    /// signed amount.
    /// </summary>
    public override void UpdateTargetAvaProperty()
    {
        switch (PropertyType)
        {
            case TypeOfProperty.MoveSpeed:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalMoveSpeedRate *= ActualEffectValue;
                TargetAvatar.EffectOnMoveSpeed();
                break;
            case TypeOfProperty.Damage:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalDamageRate *= ActualEffectValue;
                TargetAvatar.EffectOnPerHitDamage();
                break;
            case TypeOfProperty.DamageVoidRate:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalDmgVoidDeltaValue += ActualEffectValue;
                TargetAvatar.EffectOnDmgVoidRate();
                break;
            case TypeOfProperty.AtkSpeed:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalAttackSpeedRate *= ActualEffectValue;
                TargetAvatar.EffectOnAtkSpeed();
                break;
            case TypeOfProperty.CritChance:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalCritChanceDeltaValue += ActualEffectValue;
                TargetAvatar.EffectOnCritChance();
                break;
            case TypeOfProperty.CritDmg:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalCritDmgDeltaValue += ActualEffectValue;
                TargetAvatar.EffectOnCritDmg();
                break;
            case TypeOfProperty.WRotSpeed:
                CalculateActualValueByMulti();
                // The factor is still computed for non-player targets, but no field changes; the
                // recover branch skips them the same way.
                if (TargetAvatar.ClassType == BasicAvatar.TypeOfClass.Player)
                {
                    TargetAvaWiw.GlobalWRotateSpeedRate *= ActualEffectValue;
                    TargetAvaWiw.EffectOnWRotSpeed();
                }
                break;
            case TypeOfProperty.Accuracy:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalAccuracyRate *= ActualEffectValue;
                TargetAvatar.EffectOnAccuracy();
                break;
            case TypeOfProperty.FlameDotDmg:
                CalculateActualValueByPlus();
                // Unlike the other rate fields this one is additive, so the matching recover
                // branch subtracts.
                TargetAvatar.GlobalFalmeDotDmgRate += ActualEffectValue;
                TargetAvatar.EffectOnFlameDotDmgRate();
                break;
            case TypeOfProperty.HeatIncrease:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalHeatIncreaseRate *= ActualEffectValue;
                TargetPlayer.EffectOnHeatIncrease();
                break;
            case TypeOfProperty.WSwitchSpd:
                CalculateActualValueByPlus();
                // Stored through TargetAvaWiw but shifted additively, even though the field is
                // named a rate.
                TargetAvaWiw.GlobalWExchangeSpdRate += ActualEffectValue;
                TargetAvaWiw.EffectOnWExchangeSpd();
                break;
            case TypeOfProperty.ElecMaxLim:
                CalculateActualValueByPlus();
                TargetPlayer.GlobalElecMaxLimDeltaV += ActualEffectValue;
                TargetPlayer.EffectOnElecMaxLim();
                break;
            case TypeOfProperty.ElecRecover:
                CalculateActualValueByPlus();
                TargetPlayer.GlobalElecRecoverDeltaV += ActualEffectValue;
                TargetPlayer.EffectOnElecRecover();
                break;
            case TypeOfProperty.OverHeatTimeTake:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalOverHeatTimeTake *= ActualEffectValue;
                TargetPlayer.EffectOnOverHeatTimeTake();
                break;
            case TypeOfProperty.RecoverTimeFromSH:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalRecoveringFromSuperHeatTimeRate *= ActualEffectValue;
                TargetPlayer.EffectOnRecoverFromSuperHeatTime();
                break;
            case TypeOfProperty.MaxCarryWeight:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalMaxCarryWeightRate *= ActualEffectValue;
                TargetPlayer.EffectOnMaxCarryWeight();
                break;
            case TypeOfProperty.WChargeSpd:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalWeaponChargeSpdRate *= ActualEffectValue;
                TargetPlayer.EffectOnChargeTime();
                break;
            case TypeOfProperty.DmgRateToDotObj:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalDmgRateToDotObj *= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToDotObj();
                break;
            case TypeOfProperty.DmgRateToSDObj:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalDmgRateToShutDownObj *= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToSDObj();
                break;
            case TypeOfProperty.DmgRateToOHPlayer:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalDmgRateToOHPlayer *= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToOHPlayer();
                break;
            case TypeOfProperty.AAbStrength:
                CalculateActualValueByPlus();
                // The delta is truncated toward zero before it is added: 1.7 adds 1 and -1.7 adds
                // -1. Recover truncates the same stored value, so the two steps still cancel.
                TargetPlayer.GlobalAAbStrengthDeltaV += (int)ActualEffectValue;
                TargetPlayer.EffectOnAAbStrength();
                break;
            case TypeOfProperty.WDmgRate:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalWDmgRate *= ActualEffectValue;
                // The weapon damage rate lives on TargetPlayer, but the refresh goes through
                // TargetAvatar.EffectOnPerHitDamage, the same refresh Damage uses.
                TargetAvatar.EffectOnPerHitDamage();
                break;
            case TypeOfProperty.AmDmgRate:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalAmDmgRate *= ActualEffectValue;
                TargetPlayer.EffectOnAmDmgRate();
                break;
            case TypeOfProperty.MaxShieldV:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalMaxShieldVRate *= ActualEffectValue;
                TargetAvatar.EffectOnMaxShieldV();
                break;
            case TypeOfProperty.MaxStructV:
                CalculateActualValueByMulti();
                TargetAvatar.GlobalMaxStructVRate *= ActualEffectValue;
                TargetAvatar.EffectOnMaxStructV();
                break;
            case TypeOfProperty.OHSelfDmgRate:
                CalculateActualValueByPlus();
                TargetPlayer.GlobalOHSelfDmgRateRate += ActualEffectValue;
                TargetPlayer.EffectOnOHSelfDmgRate();
                break;
            case TypeOfProperty.SelfShutDownTime:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalShutDownTimeRate += ActualEffectValue;
                TargetAvatar.EffectOnShutDownTimeRate();
                break;
            case TypeOfProperty.ActDissHeatRate:
                CalculateActualValueByPlus();
                TargetPlayer.GlobalActDissHeatRateDeltaV += ActualEffectValue;
                TargetPlayer.EffectOnActDissHeatRate();
                break;
            case TypeOfProperty.ActDissHeatCD:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalActDissHeatCDRate *= ActualEffectValue;
                TargetPlayer.EffectOnActDissHeatCD();
                break;
            case TypeOfProperty.ExDmgRate2Shield:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalExDmgRate2Shield += ActualEffectValue;
                TargetAvatar.EffectOnExDmg2Shield();
                break;
            case TypeOfProperty.ExDmgRate2Struct:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalExDmgRate2Struct += ActualEffectValue;
                TargetAvatar.EffectOnExDmg2Struct();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 额外值的影响
    /// </summary>
    private void EffectByExValue()
    {
        // An empty key skips the extra value. Otherwise the float stored under m_ExValue in
        // PlayerExtraData is read on every call, not cached, and then added to or multiplied into
        // ActualEffectValue.
        if (m_ExValue == "") return;
        // Effect types other than PLUS and MUL leave the computed value unchanged.
        switch (m_ExValueEffectType)
        {
            case EXTRA_VALUE_EFFECT_TYPE.PLUS:
                ActualEffectValue += PlayerExtraData.GetValueNode<float>(m_ExValue).NodeValue;
                break;
            case EXTRA_VALUE_EFFECT_TYPE.MUL:
                ActualEffectValue *= PlayerExtraData.GetValueNode<float>(m_ExValue).NodeValue;
                break;
        }
    }

    /// <summary>
    /// 校正为乘算效果值
    /// </summary>
    protected void CalculateActualValueByMulti()
    {
        // Gives the factor that Update multiplies and Recover divides by. A Positive buff gives 1
        // + E. A Negative buff or a Positive debuff gives 1 - E, floored at 0.0001. A Negative
        // debuff gives 1 + E. Example: a 0.2 slow debuff gives 0.8; a 1.5 one would give -0.5 and
        // so becomes 0.0001, which keeps the factor positive and the later division finite.
        switch (BuffTotalType)
        {
            case TotalTypeOfBuff.PropertyBuff:
                if (ValueType == TypeOfValue.Positive)
                    ActualEffectValue = 1 + EffectValue;   
                //反向影响值
                else
                {
                    if (1 - EffectValue > 0) ActualEffectValue = 1 - EffectValue;
                    else ActualEffectValue = 0.0001f;
                }
                break;
            case TotalTypeOfBuff.PropertyDebuff:
                if (ValueType == TypeOfValue.Positive)
                {
                    if (1 - EffectValue > 0) ActualEffectValue = 1 - EffectValue;
                    else ActualEffectValue = 0.0001f;
                }
                else
                {
                    ActualEffectValue = 1 + EffectValue;
                }
                break;
            // For any other total type, ActualEffectValue keeps its previous value (0 right after
            // a pooled reset), and only the extra value is then applied to it.
            default:
                break;
        }
        // The extra value is applied after the direction rule, so a MUL extra of 2 turns a 1.2
        // factor into 2.4, not 1.4.
        EffectByExValue();
    }

    /// <summary>
    /// 校正为加算效果值
    /// </summary>
    protected void CalculateActualValueByPlus()
    {
        // Gives the signed delta that Update adds and Recover subtracts: +E for a Positive buff or
        // a Negative debuff, -E for a Negative buff or a Positive debuff. Example: a 0.1 crit
        // chance debuff with Positive adds -0.1. Values are not clamped here.
        switch (BuffTotalType)
        {
            case TotalTypeOfBuff.PropertyBuff:
                if (ValueType == TypeOfValue.Positive)
                    ActualEffectValue = EffectValue;
                //反向影响值
                else
                {
                    ActualEffectValue = -EffectValue;
                }
                break;
            case TotalTypeOfBuff.PropertyDebuff:
                if (ValueType == TypeOfValue.Positive)
                {
                    ActualEffectValue = -EffectValue;
                }
                else
                {
                    ActualEffectValue = EffectValue;
                }
                break;
            default:
                break;
        }
        EffectByExValue();
    }

    /// <summary>
    /// Adds nothing to the base calculation.
    /// </summary>
    public override void CalculateCurRemainValue()
    {
        base.CalculateCurRemainValue();
    }

    protected override void Update()
    {
        base.Update();
        // The icon fills by the share of time left: with a 4 second duration and 1 second left,
        // the fill is 0.25. DurationTime is kept positive by the ChangeBuffProperty overloads that
        // set it.
        if (DurationType == TypeOfDuration.ByTime && m_SpawnedBuffStateNode)
            m_SpawnedBuffStateNode.ChangeIconFillAmount(
                (FinishTime - Time.time) / DurationTime);
    }

    public override void EndTheBuffWork(TypeOfEnding endingType)
    {
        // The stat is restored first, while the stored factor and the target are still in place,
        // and the layer count goes back to one before the base ending runs.
        RecoverTargetAvaProperty();
        CurSuperposTimes = 1;       //回退到一层
        base.EndTheBuffWork(endingType);        //通过自动回收
        // The icon node goes back to the UI pool, and the field is cleared so later Update or
        // stacking calls do not touch a node that is pooled again.
        if (m_SpawnedBuffStateNode)
        {
            //游戏关卡
            MainLevelScene.Instance.UIPool.Despawn(m_SpawnedBuffStateNode.transform);
            m_SpawnedBuffStateNode = null;
        }
    }

    /// <summary>
    /// Undoes UpdateTargetAvaProperty case by case, dividing where it multiplied and subtracting
    /// where it added, so 1.0 * 1.2 / 1.2 gives 1.0 back up to float rounding, in any order across
    /// several buffs. Most cases reuse the stored ActualEffectValue. WChargeSpd, ActDissHeatRate,
    /// ActDissHeatCD, ExDmgRate2Shield and ExDmgRate2Struct compute it again first, so their undo
    /// matches only while EffectValue, the type settings and the extra value are the same as at
    /// apply time.
    /// </summary>
    public override void RecoverTargetAvaProperty()
    {
        // With no target there is nothing to restore, and the stored value is left as is.
        if (TargetAvatar == null) return;
        switch (PropertyType)
        {
            case TypeOfProperty.MoveSpeed:
                // Only this case checks for a zero factor, as left by the pooled reset with no
                // apply since; it logs and then divides anyway.
                if (ActualEffectValue == 0) Debug.LogError("find zero");
                TargetAvatar.GlobalMoveSpeedRate /= ActualEffectValue;
                TargetAvatar.EffectOnMoveSpeed();
                break;
            case TypeOfProperty.Damage:
                TargetAvatar.GlobalDamageRate /= ActualEffectValue;
                TargetAvatar.EffectOnPerHitDamage();
                break;
            case TypeOfProperty.DamageVoidRate:
                TargetAvatar.GlobalDmgVoidDeltaValue -= ActualEffectValue;
                TargetAvatar.EffectOnDmgVoidRate();
                break;
            case TypeOfProperty.AtkSpeed:
                TargetAvatar.GlobalAttackSpeedRate /= ActualEffectValue;
                TargetAvatar.EffectOnAtkSpeed();
                break;
            case TypeOfProperty.WRotSpeed:
                if (TargetAvatar.ClassType == BasicAvatar.TypeOfClass.Player)
                {
                    TargetAvaWiw.GlobalWRotateSpeedRate /= ActualEffectValue;
                    TargetAvaWiw.EffectOnWRotSpeed();
                }
                break;
            case TypeOfProperty.CritChance:
                TargetAvatar.GlobalCritChanceDeltaValue -= ActualEffectValue;
                TargetAvatar.EffectOnCritChance();
                break;
            case TypeOfProperty.CritDmg:
                TargetAvatar.GlobalCritDmgDeltaValue -= ActualEffectValue;
                TargetAvatar.EffectOnCritDmg();
                break;
            case TypeOfProperty.Accuracy:
                TargetAvatar.GlobalAccuracyRate /= ActualEffectValue;
                TargetAvatar.EffectOnAccuracy();
                break;
            case TypeOfProperty.FlameDotDmg:
                TargetAvatar.GlobalFalmeDotDmgRate -= ActualEffectValue;
                TargetAvatar.EffectOnFlameDotDmgRate();
                break;
            case TypeOfProperty.HeatIncrease:
                TargetPlayer.GlobalHeatIncreaseRate /= ActualEffectValue;
                TargetPlayer.EffectOnHeatIncrease();
                break;
            case TypeOfProperty.WSwitchSpd:
                TargetAvaWiw.GlobalWExchangeSpdRate -= ActualEffectValue;
                TargetAvaWiw.EffectOnWExchangeSpd();
                break;
            case TypeOfProperty.ElecMaxLim:
                TargetPlayer.GlobalElecMaxLimDeltaV -= ActualEffectValue;
                TargetPlayer.EffectOnElecMaxLim();
                break;
            case TypeOfProperty.ElecRecover:
                TargetPlayer.GlobalElecRecoverDeltaV -= ActualEffectValue;
                TargetPlayer.EffectOnElecRecover();
                break;
            case TypeOfProperty.OverHeatTimeTake:
                TargetPlayer.GlobalOverHeatTimeTake /= ActualEffectValue;
                TargetPlayer.EffectOnOverHeatTimeTake();
                break;
            case TypeOfProperty.RecoverTimeFromSH:
                TargetPlayer.GlobalRecoveringFromSuperHeatTimeRate /= ActualEffectValue;
                TargetPlayer.EffectOnRecoverFromSuperHeatTime();
                break;
            case TypeOfProperty.MaxCarryWeight:
                TargetPlayer.GlobalMaxCarryWeightRate /= ActualEffectValue;
                TargetPlayer.EffectOnMaxCarryWeight();
                break;
            case TypeOfProperty.WChargeSpd:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalWeaponChargeSpdRate /= ActualEffectValue;
                TargetPlayer.EffectOnChargeTime();
                break;
            case TypeOfProperty.DmgRateToDotObj:
                TargetAvatar.GlobalDmgRateToDotObj /= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToDotObj();
                break;
            case TypeOfProperty.DmgRateToSDObj:
                TargetAvatar.GlobalDmgRateToShutDownObj /= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToSDObj();
                break;
            case TypeOfProperty.DmgRateToOHPlayer:
                TargetAvatar.GlobalDmgRateToOHPlayer /= ActualEffectValue;
                TargetAvatar.EffectOnDmgRateToOHPlayer();
                break;
            case TypeOfProperty.AAbStrength:
                // Uses the same truncation as the apply branch, so a stored 1.7 removes exactly
                // the 1 that was added.
                TargetPlayer.GlobalAAbStrengthDeltaV -= (int)ActualEffectValue;
                TargetPlayer.EffectOnAAbStrength();
                break;
            case TypeOfProperty.WDmgRate:
                TargetPlayer.GlobalWDmgRate /= ActualEffectValue;
                TargetAvatar.EffectOnPerHitDamage();
                break;
            case TypeOfProperty.AmDmgRate:
                TargetPlayer.GlobalAmDmgRate /= ActualEffectValue;
                TargetPlayer.EffectOnAmDmgRate();
                break;
            case TypeOfProperty.MaxShieldV:
                TargetAvatar.GlobalMaxShieldVRate /= ActualEffectValue;
                TargetAvatar.EffectOnMaxShieldV();
                break;
            case TypeOfProperty.MaxStructV:
                TargetAvatar.GlobalMaxStructVRate /= ActualEffectValue;
                TargetAvatar.EffectOnMaxStructV();
                break;
            case TypeOfProperty.OHSelfDmgRate:
                TargetPlayer.GlobalOHSelfDmgRateRate -= ActualEffectValue;
                TargetPlayer.EffectOnOHSelfDmgRate();
                break;
            case TypeOfProperty.SelfShutDownTime:
                TargetAvatar.GlobalShutDownTimeRate -= ActualEffectValue;
                TargetAvatar.EffectOnShutDownTimeRate();
                break;
            case TypeOfProperty.ActDissHeatRate:
                CalculateActualValueByPlus();
                TargetPlayer.GlobalActDissHeatRateDeltaV -= ActualEffectValue;
                TargetPlayer.EffectOnActDissHeatRate();
                break;
            case TypeOfProperty.ActDissHeatCD:
                CalculateActualValueByMulti();
                TargetPlayer.GlobalActDissHeatCDRate /= ActualEffectValue;
                TargetPlayer.EffectOnActDissHeatCD();
                break;
            case TypeOfProperty.ExDmgRate2Shield:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalExDmgRate2Shield -= ActualEffectValue;
                TargetAvatar.EffectOnExDmg2Shield();
                break;
            case TypeOfProperty.ExDmgRate2Struct:
                CalculateActualValueByPlus();
                TargetAvatar.GlobalExDmgRate2Struct -= ActualEffectValue;
                TargetAvatar.EffectOnExDmg2Struct();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The layer count rises by the requested amount but never above SuperpositionMaxTimes: with
    /// max 5 and 3 current layers, adding 4 gives 5 and adding 1 gives 4. If the count is already
    /// at or above the max, it does not change. oriLayerCount and newMaxSupLayers are passed only
    /// to the base call.
    /// </summary>
    public override void SuperpositionByLayers(int oriLayerCount, int layersToBeSuperpos, int newMaxSupLayers)
    {
        base.SuperpositionByLayers(oriLayerCount, layersToBeSuperpos, newMaxSupLayers);

        if (CurSuperposTimes < SuperpositionMaxTimes)
        {
            if (SuperpositionMaxTimes - CurSuperposTimes >= layersToBeSuperpos)
                CurSuperposTimes += layersToBeSuperpos;
            else
                CurSuperposTimes = SuperpositionMaxTimes;
        }

        if (m_SpawnedBuffStateNode)
        {
            // Updates the number shown on the stackable icon that StartTheBuff created with "1".
            m_SpawnedBuffStateNode.ChangeText(CurSuperposTimes.ToString());
        }
        RefreshBuff();      //叠加增加持续时间

        // The old change must be undone while EffectValue still holds the value used to apply it.
        // With a 0.1 per-layer move speed buff going from 2 to 3 layers, the rate goes 1.0 * 1.2 =
        // 1.2, then / 1.2 = 1.0, then * 1.3 = 1.3; undoing with the new value instead would leave
        // 1.2 / 1.3 behind.
        RecoverTargetAvaProperty();
        //属性强行置为当前效果
        this.EffectValue = CurSuperposTimes * m_EachLayerEffectValue;

        // Applies the new total with the same rules as at start, including any extra value.
        UpdateTargetAvaProperty();
        // Players also get a full property refresh after the stacked value changes. TargetAvatar
        // is used here without the null check that Recover does.
        if (TargetAvatar.ClassType == BasicAvatar.TypeOfClass.Player)
        {
            TargetPlayer.UpdateAllPropertyByEffect();
        }
    }
}
