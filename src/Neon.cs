/*
 * Declares neon gizmo settings: whether it can break, which layers damage it, its flicker mode and
 * linked light effect objects; no behaviour is defined here.
 */
using System.Collections.Generic;
using UnityEngine;

public class Neon : BasicGizmos
{
    /// <summary>
    /// 闪烁方式
    /// </summary>
    public enum ESparkType
    {
        DONT_SPARK,
        SPRITE_CHANGE,
        ALPHA_CHANGE,
    }

    public bool CanBeBreak;

    /// <summary>
    /// 当碰撞到关联物体层级的物体时
    /// </summary>
    [Tooltip("从属于哪些层级的物体与霓虹碰撞时会引起霓虹受损")]
    public LayerMask BreakInterLayer;

    public ESparkType SparkType;

    public List<GameObject> RelativeLightEffect;
}
