/*
 * Long-term passive that grants a set of permanent stat buffs. On spawn it resolves each buff
 * prefab from its addressable GUID and seeds the values from level 1. The prefab and value lists
 * are kept index-aligned, so buff i gets value i. Equipping refreshes the values and starts work,
 * the work step spawns and adds each buff, and failure removes exactly the instances that were
 * added. Attaching and detaching register the passive with the owner and manage its buff icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class LTWPropertyPAb : BasicPassiveAbility
{
    [Tooltip("是否是Core的电量属性专属LTW")]
    public bool IsCoreElecLTW;

    [Header("LTW长期作用属性型被动")]
    [Tooltip("相关属性buff List（此类buff都为永久型且不可消除）")]
    public List<AssetReferenceGameObject> RelativeBuffPreList = new List<AssetReferenceGameObject>();
    [HideInInspector]
    public List<GameObject> ActuBuffPreList = new List<GameObject>();
    [Tooltip("对应的buff的属性影响值")]
    public List<float> EffectValueList = new List<float>();
    protected List<Buff> m_SpawnedBuffList = new List<Buff>();

    [Tooltip("")]
    public Sprite BuffIcon;
    protected PlayerBuffStateNode m_SpawnedBuffNode;


    protected override void OnSpawned(PathologicalGames.SpawnPool pool)
    {

        ActuBuffPreList.Clear();

        //转换  知晓最终type
        for (int i = 0; i < RelativeBuffPreList.Count; i++)
        {
            // Each GUID is looked up through BuffPrefabBase and cast with as. An asset that is not
            // a GameObject therefore leaves a null entry, which CheckConditionOfWork rejects.
            ActuBuffPreList.Add(BuffPrefabBase.GetBuffPre(RelativeBuffPreList[i].AssetGUID).Asset as GameObject);
        }


        base.OnSpawned(pool);
        // Set after base.OnSpawned, so this is the type that remains.
        PassiveTotalType = TotalTypeOfPassive.LongTermWork;

        // Level 1 (index 0) values replace the inspector values only when level data exists.
        if (LvEffectList.Count > 0)
        {
            EffectValueList.Clear();

            //如果LTW有被动lv的话，将对应值传到 EffectValueList 中
            for (int i = 0; i < LvEffectList[0].LTWBuffValueThisLv.Count; i++)
            {
                EffectValueList.Add(LvEffectList[0].LTWBuffValueThisLv[i]);
            }
        }
    }

    public override void UpdatePAbToLvEffect(int LvIndex)
    {
        // LvIndex is 1-based. A value of 0 or less returns, and so does a level beyond
        // LvEffectList.Count, leaving the current values. For example, LvIndex 2 with three
        // entries copies LvEffectList[1].
        int index = LvIndex - 1;

        if (index < 0)
        {
            return;
        }

        if (LvEffectList.Count < LvIndex)
        {
            return;
        }

        EffectValueList.Clear();

        //如果LTW有被动lv的话，将对应值传到 EffectValueList 中
        for (int i = 0; i < LvEffectList[index].LTWBuffValueThisLv.Count; i++)
        {
            EffectValueList.Add(LvEffectList[index].LTWBuffValueThisLv[i]);
        }


    }

    public override void AttachToOwner(bool needReparent)
    {
        // The Contains check keeps repeated attaches from listing this passive twice.
        if (MyAvaOwner.AllLTWPAbList.Contains(this) == false)
        {
            MyAvaOwner.AllLTWPAbList.Add(this);
        }

        InstallState = StateOfInstall.Installed;

        if (needReparent == true)
        {
            //player enemy automata
            if (MyPlayerOwner || MyEnemyOwner || MyAutomataOwner)
            {
                transform.parent = MyAvaOwner.GlobalPAbInstGroup;
                transform.localPosition = Vector3.zero;
            }

        }

        //从对象池中生成BuffIcon UI
        if (BuffIcon && !m_SpawnedBuffNode)
        {
            //连接GNode
            m_SpawnedBuffNode = MainLevelScene.Instance.UIPool.Spawn(
                UIManager.UIMInstance.PlayerBuffStateNodePre.transform).GetComponent<PlayerBuffStateNode>();

            //初始化
            m_SpawnedBuffNode.InitNode(UIManager.UIMInstance.PlayerBuffStateRoot, BuffIcon);
            // The icon is created once per attachment and stays hidden until PAbActualWork
            // actually adds a buff.
            m_SpawnedBuffNode.gameObject.SetActive(false);

        }

    }

    public override void DetachFromOwner()
    {
        if (MyAvaOwner.AllLTWPAbList.Contains(this))
        {
            MyAvaOwner.AllLTWPAbList.Remove(this);
        }

        DespawnThisPAb();
        InstallState = StateOfInstall.NotInstalled;

        //归还缓存BuffIcon
        if (m_SpawnedBuffNode)
        {
            // Returning the node to the pool and clearing the field lets the next attach spawn a
            // fresh one.
            MainLevelScene.Instance.UIPool.Despawn(m_SpawnedBuffNode.transform);
            m_SpawnedBuffNode = null;
        }


    }

    /// <summary>
    /// 检测 在玩家装备被装备上时，是否需要更新 LTW属性值
    /// </summary>
    public override void OnEquipedFunc()
    {
        // The core-electricity variant discards the inspector and level values and replaces them
        // with two values from the core. With no core it returns without starting work.
        if (IsCoreElecLTW)
        {
            //赋值Core上的 LTW属性值
            BasicCore thisCore = MyPlayerOwner.CoreMode;

            if (thisCore == null)
            {
                return;
            }

            EffectValueList.Clear();

            // Index 0 holds the extra max limit and index 1 the extra recovery. The first two buff
            // prefabs must follow this order, and there must be exactly two prefabs for the count
            // check to pass.
            EffectValueList.Add(thisCore.ExtraElecMaxLim);
            EffectValueList.Add(thisCore.ExtraElecRecover);
        }


        PAbReadyToWork();
    }

    public override void CheckConditionOfWork()
    {
        // The flag starts true and any failed check clears it. The counts of prefabs and values
        // must match and no prefab may be null; for example, three prefabs with two values never
        // work.
        ConditionOfWork = true;

        //Buff数量 不等于 期望生成的数量
        if (ActuBuffPreList.Count != EffectValueList.Count)
        {
            ConditionOfWork = false;
        }
        else
        {
            for (int i = 0; i < ActuBuffPreList.Count; i++)
            {
                if (ActuBuffPreList[i] == null)
                {
                    ConditionOfWork = false;
                    break;
                }
            }
        }



        //若是Local型LTW，且PAbRElativeEquip有填写，且装备不处于激活态时，不能让PAb生效
        //第一个判定条件是为了保证   1.为Local型LTW  2.具备装备拥有类绑定
        if (ConditionOfWork == true &&
            TriggerArea == AreaOfTrigger.LocalTrigger
            && PAbRelativeEquipment &&
            PAbRelativeEquipment.TotalState != Equipment.EquipmentState.Active)
        {
            ConditionOfWork = false;
        }


    }

    public override void PAbActualWork()
    {
        for (int i = 0; i < ActuBuffPreList.Count; i++)
        {
            // Buff i is spawned with value i, which relies on the two lists being aligned.
            Buff thisBuff = MyAvaOwner.SpawnAndAssignBuff<BasicAvatar>(ActuBuffPreList[i], MyAvaOwner, EffectValueList[i]);

            //生效buff
            MyAvaOwner.CheckBuffAndAdd(thisBuff);

            // Only buffs the owner actually accepted are tracked, so FailurePAb removes nothing it
            // did not add.
            if (MyAvaOwner.AddedBuffThisTime)
            {
                m_SpawnedBuffList.Add(thisBuff);

                if (m_SpawnedBuffNode)
                {
                    m_SpawnedBuffNode.gameObject.SetActive(true);
                }

            }
        }
    }

    public override void FailurePAb()
    {
        base.FailurePAb();

        if (m_SpawnedBuffList.Count > 0)
        {
            for (int i = 0; i < m_SpawnedBuffList.Count; i++)
            {
                //按照 实例 移除buff
                MyAvaOwner.RemoveBuffByIns(m_SpawnedBuffList[i], Buff.TypeOfEnding.NaturalEnding);
            }

            // Clearing the list keeps a later failure from removing the same instances twice.
            m_SpawnedBuffList.Clear();
        }
    }

    public override void TotalFailureAbility()
    {
        base.TotalFailureAbility();

        // FailurePAb runs after base.TotalFailureAbility, so total failure also removes the buffs
        // this passive added.
        FailurePAb();
    }
}
