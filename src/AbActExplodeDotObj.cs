/*
 * Detonates explosion effects either on every enemy a radar search finds around the owner or
 * directly on the avatar the owner attacked. Init reconfigures the radar and subscribes
 * GetSearchResult to its UpdateTargetEvent. ExecuteAction marks the action Running. In range mode
 * it spawns the trigger effect and starts the search, and the callback spawns an ExpDotObjEffect
 * on each enemy found. In hit mode one effect is spawned on the attacked avatar at once. The state
 * returns to ReadyOrFinished when a spawned effect raises AfterExplosionEvent, or straight away if
 * the search finds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ElementForP引爆流程：
/// ①触发特效Pre
/// ②Radar组件
/// ③爆炸特效Pre
/// </summary>
public class AbActExplodeDotObj : BasicAbAction
{
    public enum TypeOfExplode
    {
        RangeExplode,
        ProHitted,
    }
    public TypeOfExplode ExplodeType;
    [Header("引爆周围处于Dot状态的敌人")]
    //发动的特效
    [Tooltip("搜敌的特效")]
    public GameObject TriggerEffectPre;
    //特效管理
    [Tooltip("爆炸特效")]
    public GameObject ExplosionEffectPre;
    [Tooltip("搜敌组件 ")]
    public RadarDetecter MyRadar;
    [Tooltip("最多搜索结果个数")]
    public int MaxNumOfResult = 10;
    [Tooltip("新指定的搜索目标层级")]
    public LayerMask AssignedLayerMask;
    [Tooltip("新指定的搜索半径")]
    public float AssignedRadius;
    [Tooltip("重新指定的额外规则")]
    public RadarDetecter.ExtraRuleOfSearch ExtraRule;
    public List<Enemy> TargetObjList = new List<Enemy>();
    [HideInInspector]
    public List<float> TargetDisList = new List<float>();
    protected bool IsRadarRunning;
    protected ExpDotObjEffect SpawnedExpEffect;
    [Tooltip("击退速度")]
    public float HitBackV;
    [Tooltip("击退时长")]
    public float HitBackT;

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        //Radar
        if (ExplodeType == TypeOfExplode.RangeExplode)
        {
            MyRadar.AssignSearchData(AssignedLayerMask, AssignedRadius, MaxNumOfResult);
            MyRadar.ExtraSearchRule = ExtraRule;
            MyRadar.ClearMyEvent();
            MyRadar.UpdateTargetEvent += GetSearchResult;
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool returnBool = true;
        // Because && binds tighter than ||, this reads as (no trigger effect in range mode) or (no
        // explosion effect in either mode).
        if (TriggerEffectPre == null && ExplodeType == TypeOfExplode.RangeExplode || ExplosionEffectPre == null)
        {
            returnBool = false;
        }
        // Blocks a new run while a previous explosion is still Running.
        if (AbActionState != StateOfAbAction.ReadyOrFinished)
        {
            returnBool = false;
        }
        if (ExplodeType == TypeOfExplode.ProHitted && !AvaOwnerAtked)
        {
            returnBool = false;
        }
        return returnBool;
    }

    protected override void ExecuteAction()
    {
        AbActionState = StateOfAbAction.Running;
        switch (ExplodeType)
        {
            case TypeOfExplode.RangeExplode:
                SpawnEffectAttachtoAvaPos(TriggerEffectPre, MyAvaOwner, 1, TypeOfEffectRenderSort.AtBottom);
                MyRadar.StartSearchingTarget();
                break;
            case TypeOfExplode.ProHitted:
                DirectExplode();
                break;
        }
    }

    protected virtual void DirectExplode()
    {
        SpawnEffectAttachtoAvaPos(ExplosionEffectPre, AvaOwnerAtked, 1, TypeOfEffectRenderSort.CoverOwner);
        // Relies on SpawnEffectAttachtoAvaPos leaving the new instance in m_SpawnedEffectObj, and
        // on that instance carrying an ExpDotObjEffect.
        SpawnedExpEffect = m_SpawnedEffectObj.GetComponent<ExpDotObjEffect>();

        // The cast uses as, so an attacked avatar that is not an Enemy reaches
        // ReadyForDotExplosion as null.
        SpawnedExpEffect.ReadyForDotExplosion(AvaOwnerAtked as Enemy, this);

        SpawnedExpEffect.AfterExplosionEvent += AfterExplosion;
        AvaOwnerAtked.GetEffectObjAttachToSelf(SpawnedExpEffect);
        SpawnedExpEffect.transform.position = AvaOwnerAtked.transform.position;
    }

    protected virtual void GetSearchResult(List<GameObject> targetObjList, List<float> disList)
    {
        TargetObjList.Clear();
        for (int i = 0; i < targetObjList.Count; i++)
        {
            TargetObjList.Add(targetObjList[i].GetComponent<Enemy>());
        }
        // This assigns the radar's list object itself rather than a copy of its contents.
        TargetDisList = disList;

        //如果有搜到对象，则引爆其身上的能量方块，所有目标都炸一遍
        //如果没有搜到任何对象的话，直接返回Act
        if (TargetObjList.Count > 0)
        {
            for (int i = 0; i < TargetObjList.Count; i++)
            {
                SpawnEffectAttachtoAvaPos(ExplosionEffectPre, TargetObjList[i], 1, TypeOfEffectRenderSort.CoverOwner);
                // SpawnedExpEffect is overwritten on each pass, so after the loop it refers only
                // to the last target's effect. Each effect still keeps its own AfterExplosion
                // subscription.
                SpawnedExpEffect = m_SpawnedEffectObj.GetComponent<ExpDotObjEffect>();
                SpawnedExpEffect.ReadyForDotExplosion(TargetObjList[i], this);
                SpawnedExpEffect.AfterExplosionEvent += AfterExplosion;
                TargetObjList[i].GetEffectObjAttachToSelf(SpawnedExpEffect);
                SpawnedExpEffect.transform.position = TargetObjList[i].transform.position;
            }
        }
        else
        {
            AbActionState = StateOfAbAction.ReadyOrFinished;
        }
    }

    /// <summary>
    /// The first effect to finish sets ReadyOrFinished, even when several targets were hit.
    /// </summary>
    protected void AfterExplosion()
    {
        AbActionState = StateOfAbAction.ReadyOrFinished;
    }
}
