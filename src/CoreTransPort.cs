/*
 * Core holding a trigger chance, cooldown, passive prefab and an Inspector-edited list of buff
 * groups; initialization only calls BasicCore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreTransPort : BasicCore
{
    /// <summary>
    /// Serializable so the list can be edited in the Inspector; each entry pairs a buff prefab with
    /// its value and a string tag.
    /// </summary>
    [Serializable]
    public struct BuffGroup
    {
        public Buff BuffPre;
        public float BuffEffectValue;
        public string GroupFlag;
    }
    [Header("被动相关")]
    [Tooltip("触发概率")]
    public float TriggerChance;
    [Tooltip("触发CD")]
    public float TriggerCD;
    [Tooltip("技能预组件")]
    public BasicPassiveAbility SkillPAbPre;
    protected BasicPassiveAbility SkillPAb;
    [Header("参数相关")]
    [Tooltip("buff参数列表")]
    public List<BuffGroup> BuffGroupList = new List<BuffGroup>();

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }

}
