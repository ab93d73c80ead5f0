/*
 * Core holding settings for a layered damage buff: the layer cap, the value per layer and an
 * LTWPropByCountLayers skill prefab; initialization only calls BasicCore.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;

public class CoreSpoils : BasicCore
{
    [Header("核心相关")]
    [Tooltip("Buff相关")]
    public Buff DmgBuff;
    [Tooltip("最大叠加层数")]

    public int MaxLayer;
    [Tooltip("每层作用量")]

    public float EachEffectValue;
    [Tooltip("技能预制体")]
    public LTWPropByCountLayers SkillPAbPre;
    protected LTWPropByCountLayers m_Skill;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }
}
