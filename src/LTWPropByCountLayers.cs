/*
 * Scales a long-term property buff with a quantity read from the owning player, such as automata
 * count, shield, kills, non-overheat time, lost heat, electricity or payload. On attach it
 * registers itself in a player list chosen by LTWPropWorkType, and detach removes it from that
 * same list. When PAbActualWork runs, it reads the quantity and divides it by NumOfPerLayer to get
 * a layer count, optionally capped. It then calls FailurePAb and spawns each related buff again
 * with its per-layer value multiplied by the layers. Per-layer values are loaded from the level
 * effect list at spawn and on every level update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Serialization;

public class LTWPropByCountLayers : LTWPropertyPAb
{
    /// <summary>
    /// LTWPropWorkType picks both the player registration list and the player quantity that
    /// PAbActualWork reads.
    /// </summary>
    [Header("层数叠加型LTW属性PAb")]
    //长期作用属性 的作用方式
    [Tooltip("长期作用属性 的作用方式")]
    public LTWPropByCountLayers.TypeOfLTWPropWork LTWPropWorkType;

    //--levelData----
    [Tooltip("")]
    [SerializeField]
    protected bool OverrideNumOfPerLayerByEffectList;

    /// <summary>
    /// NumOfPerLayer is the divisor that turns the counted quantity into layers, and it is expected
    /// to be positive. For example, a count of 7 with a divisor of 2 gives 3 layers in the integer
    /// path.
    /// </summary>
    [Tooltip("达到下层级所需的数值")]
    public float NumOfPerLayer = 1f;

    /// <summary>
    /// PerLayerValueList is indexed in step with RelativeBuffPreList, and CheckConditionOfWork
    /// fails when the two lengths differ.
    /// </summary>
    [Tooltip("每层buff的属性变化值")]
    public List<float> PerLayerValueList = new List<float>();

    /// <summary>
    /// The layer cap applies only when this flag is set, and UpdatePAbToLvEffect only refreshes
    /// MaxLayerLim when it is set.
    /// </summary>
    [Tooltip("是否有最大层数限制")]
    public bool IfHasMaxLayer;

    [Tooltip("叠加最大层数")]
    public int MaxLayerLim;


    /// <summary>
    /// Every member except AssignedValue selects a registration list in AttachToOwner.
    /// LayersByCurStructV and ToggleInOneWeaponEquip register, but PAbActualWork computes nothing
    /// for them.
    /// </summary>
    public enum TypeOfLTWPropWork {
        //长期作用-根据指定数值上升
        AssignedValue,
        //根据飞机数量
        LayersByAmNum,
        //根据当前护盾
        LayersByCurShieldV,
        //根据当前结构
        LayersByCurStructV,
        //根据击杀敌方个数
        LayersByKillEnemy,
        //根据武器数量
        ToggleByWeaponNum,
        //单武器装备时生效
        ToggleInOneWeaponEquip,
        //根据保持不过热的时间
        LayersByNonOHTime,
        //根据损失热量
        LayersByCurLostHeat,
        //根据当前电量
        LayersByCurElecV,
        //根据损失电量
        LayersByCurLostElecV,
        //根据当前载重百分比
        LayerByPayloadPercent,
    }

    //==========================
    //...PAbAction...
    protected override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);

        // With level data present, the per-layer values are reset from the first level entry,
        // replacing the inspector list. Without level data, the serialized list is kept.
        if (LvEffectList.Count > 0)
        {
            PerLayerValueList.Clear();
            for (int i = 0; i < LvEffectList[0].LTWBuffValueThisLv.Count; i++)
            {
                PerLayerValueList.Add(LvEffectList[0].LTWBuffValueThisLv[i]);
            }
        }
    }

    public override void AttachToOwner(bool needReparent)
    {
        base.AttachToOwner(needReparent);

        // Registers with the player list that matches the work type, and AssignedValue matches no
        // case, so it registers nothing. Some cases pass this component and others pass
        // GetComponent's result, which is the first matching component on this object.
        switch (LTWPropWorkType)
        {
            case TypeOfLTWPropWork.LayersByAmNum:
            {
                MyPlayerOwner.AddToLTWPAbByAmNum(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurShieldV:
            {
                MyPlayerOwner.AddToLTWPAbByShieldNum(this);
                break;
            }
            case TypeOfLTWPropWork.LayersByCurStructV:
            {
                MyPlayerOwner.AddToLTWPAbByStructV(this);
                break;
            }
            case TypeOfLTWPropWork.LayersByKillEnemy:
            {
                MyPlayerOwner.AddToLTWPAbByKillEnemy(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.ToggleByWeaponNum:
            {
                MyPlayerOwner.AddToLTWPAbByWeaponNum(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.ToggleInOneWeaponEquip:
            {
                MyPlayerOwner.AddToLTWPAbInOneWeapon(GetComponent<LTWPropertyPAb>());
                break;
            }
            case TypeOfLTWPropWork.LayersByNonOHTime:
            {
                MyPlayerOwner.AddToLTWPAbByNonOHTime(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostHeat:
            {
                MyPlayerOwner.AddToLTWPAbByCurLostHeat(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurElecV:
            {
                MyPlayerOwner.AddToLTWPAbByCurElecV(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostElecV:
            {
                MyPlayerOwner.AddToLTWPAbByCurLostElecV(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayerByPayloadPercent:
            {
                MyPlayerOwner.AddToByPayloadPercent(this);
                break;
            }
        }
    }

    public override void DetachFromOwner()
    {
        // Uses the same cases as AttachToOwner, so the removal reaches the same list the passive
        // joined. The base detach runs only after unregistering.
        switch (LTWPropWorkType)
        {
            case TypeOfLTWPropWork.LayersByAmNum:
            {
                MyPlayerOwner.RemoveLTWPAbByAmNum(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurShieldV:
            {
                MyPlayerOwner.RemoveLTWPAbByShieldNum(this);
                break;
            }
            case TypeOfLTWPropWork.LayersByCurStructV:
            {
                MyPlayerOwner.RemoveLTWPAbByStructV(this);
                break;
            }
            case TypeOfLTWPropWork.LayersByKillEnemy:
            {
                MyPlayerOwner.RemoveLTWPAbByKillEnemy(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.ToggleByWeaponNum:
            {
                MyPlayerOwner.RemoveLTWPAbByWeaponNum(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.ToggleInOneWeaponEquip:
            {
                MyPlayerOwner.RemoveLTWPAbInOneWeapon(GetComponent<LTWPropertyPAb>());
                break;
            }
            case TypeOfLTWPropWork.LayersByNonOHTime:
            {
                MyPlayerOwner.RemoveLTWPAbByNonOHTime(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostHeat:
            {
                MyPlayerOwner.RemoveLTWPAbByCurLostHeat(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurElecV:
            {
                MyPlayerOwner.RemoveLTWPAbByCurElecV(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostElecV:
            {
                MyPlayerOwner.RemoveLTWPAbByCurLostElecV(GetComponent<LTWPropByCountLayers>());
                break;
            }
            case TypeOfLTWPropWork.LayerByPayloadPercent:
            {
                MyPlayerOwner.RemoveLTWPAbByPayloadPercent(this);
                break;
            }
        }

        base.DetachFromOwner();
    }


    public override void CheckConditionOfWork()
    {
        base.CheckConditionOfWork();
        // The value list and buff list must line up index by index, because
        // CalculateEffectVByStage reads PerLayerValueList[i] for each related buff.
        if (RelativeBuffPreList.Count != PerLayerValueList.Count)
        {
            ConditionOfWork = false;
        }
        // A buff that changes max shield or max structure disqualifies the passive. Nothing in
        // this method sets ConditionOfWork back to true, so any earlier failure stands.
        List<PropertyBuff.TypeOfProperty> CheckPropTypes = new List<PropertyBuff.TypeOfProperty>();
        CheckPropTypes.Add(PropertyBuff.TypeOfProperty.MaxShieldV);
        CheckPropTypes.Add(PropertyBuff.TypeOfProperty.MaxStructV);
        for (int i = 0; i < CheckPropTypes.Count; i++)
        {
            if (IfContainTargetPropInMyBuff(CheckPropTypes[i]))
            {
                ConditionOfWork = false;
            }
        }
    }


    protected bool IfContainTargetPropInMyBuff(PropertyBuff.TypeOfProperty propType)
    {
        bool result = false;
        // Loops over RelativeBuffPreList's count but reads ActuBuffPreList, so both lists are
        // expected to be the same length. It returns true at the first buff whose PropertyBuff
        // type matches, and false for an empty list.
        for (int i = 0; i < RelativeBuffPreList.Count; i++)
        {
            if (ActuBuffPreList[i].GetComponent<PropertyBuff>().PropertyType == propType)
            {
                result = true;
                break;
            }
        }
        return result;
    }


    //动态层级升级
    public override void UpdatePAbToLvEffect(int LvIndex)
    {
        // LvIndex is one-based, so level 1 reads LvEffectList[0]. An index of zero or below, or
        // one larger than the list's count, leaves every value unchanged.
        int relativeLvIndex = LvIndex - 1;
        if (relativeLvIndex < 0)
            return;
        if (LvEffectList.Count < LvIndex)
            return;

        PerLayerValueList.Clear();
        for (int i = 0; i < LvEffectList[relativeLvIndex].LTWBuffValueThisLv.Count; i++)
        {
            PerLayerValueList.Add(LvEffectList[relativeLvIndex].LTWBuffValueThisLv[i]);
        }

        // The layer cap and the per-layer divisor are taken from level data only when their own
        // flags are set, otherwise the current values stay.
        if (IfHasMaxLayer)
        {
            MaxLayerLim = LvEffectList[relativeLvIndex].MaxLTWLayers;
        }

        if (OverrideNumOfPerLayerByEffectList)
        {
            NumOfPerLayer = LvEffectList[relativeLvIndex].NumOfPerLayer;
        }
    }


    protected virtual void CalculateEffectVByStage(int targetCountNum)
    {
        // Integer count over a float divisor is truncated toward zero. A count of 7 over 2 gives
        // 3.5, cast to 3 layers, and with the cap on and MaxLayerLim 2 it becomes 2.
        int l = (int)(targetCountNum / NumOfPerLayer);
        if (IfHasMaxLayer && l > MaxLayerLim)
        {
            l = MaxLayerLim;
        }

        //如果有层数显示，那么更新层数显示
        if (m_SpawnedBuffNode)
        {
            // Zero layers hides the layer counter node, and any other count shows the number.
            if (l == 0)
            {
                m_SpawnedBuffNode.gameObject.SetActive(false);
            }
            else
            {
                m_SpawnedBuffNode.ChangeText(l.ToString());
                m_SpawnedBuffNode.gameObject.SetActive(true);
            }
        }

        // Effect values are rebuilt from scratch on each call. Per-layer values [5, 0.1] with 3
        // layers become [15, 0.3], and zero layers give all zeros.
        EffectValueList.Clear();

        for (int i = 0; i < RelativeBuffPreList.Count; i++)
        {
            EffectValueList.Add(PerLayerValueList[i] * l);
        }

        // The previous effect is ended through FailurePAb before the new buffs are spawned, so
        // each call recomputes the whole effect instead of adding to it.
        FailurePAb();

        Buff spawnedB;
        for (int j = 0; j < RelativeBuffPreList.Count; j++)
        {
            // Each buff prefab is spawned on the owner avatar with the effect value at the same
            // index.
            spawnedB = MyAvaOwner.SpawnAndAssignBuff(ActuBuffPreList[j], MyAvaOwner, EffectValueList[j]);
            MyAvaOwner.CheckBuffAndAdd(spawnedB);

            //添加buff只有真实添加了buff才会记录
            if (MyAvaOwner.AddedBuffThisTime)
            {
                m_SpawnedBuffList.Add(spawnedB);
            }
        }
    }


    protected virtual void CalculateEffectVByStage(float targetCountNum)
    {
        // Rounds to the nearest integer instead of truncating. Lost heat 7.6 over 2 gives 3.8,
        // which becomes 4 layers. Mathf.RoundToInt rounds halves to even, so 5 over 2 gives 2.
        // Only the lost-heat case reaches this overload, and the remaining steps match the integer
        // one.
        int l = Mathf.RoundToInt(targetCountNum / NumOfPerLayer);
        if (IfHasMaxLayer && l > MaxLayerLim)
        {
            l = MaxLayerLim;
        }

        //如果有层数显示，那么更新层数显示
        if (m_SpawnedBuffNode)
        {
            if (l == 0)
            {
                m_SpawnedBuffNode.gameObject.SetActive(false);
            }
            else
            {
                m_SpawnedBuffNode.ChangeText(l.ToString());
                m_SpawnedBuffNode.gameObject.SetActive(true);
            }
        }

        EffectValueList.Clear();

        for (int i = 0; i < RelativeBuffPreList.Count; i++)
        {
            EffectValueList.Add(PerLayerValueList[i] * l);
        }

        FailurePAb();

        Buff spawnedB;
        for (int j = 0; j < RelativeBuffPreList.Count; j++)
        {
            spawnedB = MyAvaOwner.SpawnAndAssignBuff(ActuBuffPreList[j], MyAvaOwner, EffectValueList[j]);
            MyAvaOwner.CheckBuffAndAdd(spawnedB);

            //添加buff只有真实添加了buff才会记录
            if (MyAvaOwner.AddedBuffThisTime)
            {
                m_SpawnedBuffList.Add(spawnedB);
            }
        }
    }


    //...PAb动态层数结果变化
    public override void PAbActualWork()
    {
        // Reads the player quantity for the work type and sends it to the matching overload. Every
        // case except lost heat casts to int first, so fractional values are truncated, not
        // rounded.
        switch (LTWPropWorkType)
        {
            case TypeOfLTWPropWork.LayersByAmNum:
            {
                int l = MyPlayerOwner.MyAutomataList.Count;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByCurShieldV:
            {
                int l = MyPlayerOwner.ShieldValue;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByKillEnemy:
            {
                int l = MyPlayerOwner.KilledEnemyCount;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.ToggleByWeaponNum:
            {
                // Counts the occupied weapon slots, giving 0, 1 or 2.
                int l = (MyPlayerOwner.Weapon01 == null ? 0 : 1) + (MyPlayerOwner.Weapon02 == null ? 0 : 1);
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByNonOHTime:
            {
                // Non-overheat time is truncated to whole units, so 4.9 counts as 4.
                int l = (int)MyPlayerOwner.KeepNonOverHeatTime;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostHeat:
            {
                float l = MyPlayerOwner.CurLostHeatValue;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByCurElecV:
            {
                int l = (int)MyPlayerOwner.ElectricityValue;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayersByCurLostElecV:
            {
                int l = (int)MyPlayerOwner.CurLostElecV;
                CalculateEffectVByStage(l);

                break;
            }
            case TypeOfLTWPropWork.LayerByPayloadPercent:
            {
                // Payload is expressed as a whole percentage, and the 1f factor forces float
                // division. A mass of 45 with a max carry of 60 gives 0.75 × 100 = 75.
                int l = (int)(MyPlayerOwner.TotalMass * 1f / MyPlayerOwner.CurMaxCarryWeight * 100);
                CalculateEffectVByStage(l);
                break;
            }
            // Structure and one-weapon types register on attach but compute nothing here, and the
            // same holds for AssignedValue and any other value.
            case TypeOfLTWPropWork.LayersByCurStructV:
            case TypeOfLTWPropWork.ToggleInOneWeaponEquip:
            default:
                break;
        }
    }
}
