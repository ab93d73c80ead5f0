/*
 * Despawns enemies when the ability action runs, optionally spawning a pooled effect at each enemy
 * first. ExecuteAction picks the enemies by RecycleSource: the alive list of a spawner ability,
 * one TargetEnemy, or a List<Enemy> read from a behaviour tree variable. With RecycleDely at zero,
 * everything happens in that same call. Otherwise the effects are spawned at once, and the
 * RecycleAfterEffect coroutine waits and then recycles. Both paths raise OnReadyToRecycleEnemey
 * after recycling and may then drop its subscribers, while m_RecycleCoro keeps only one delayed
 * recycle running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AbActDespawnEnemy : BasicAbAction
{
    /// <summary>
    /// Chooses which enemies the immediate path recycles: ABILITY takes EnemyListSource's alive
    /// list, ENEMY takes TargetEnemy, and BEHAVIOUR_TREE reads a List&lt;Enemy&gt; from the owner's
    /// behaviour tree. In the delayed path, EnemyListSource and TargetEnemy are recycled whenever
    /// assigned, and only the behaviour tree list depends on this value.
    /// </summary>
    public enum RECYCLE_SOURCE
    {
        ABILITY,
        ENEMY,
        BEHAVIOUR_TREE
    }
    /// <summary>
    /// Sorting order for the pre-despawn effect. FIXED uses FixedLayer, COVER_ENEMY puts it 5 above
    /// the enemy's BaseSprite order, and UNDER_ENEMY puts it 5 below. For an enemy at order 10,
    /// COVER_ENEMY gives 15 and UNDER_ENEMY gives 5.
    /// </summary>
    public enum ADDIT_EFFECT_SORT_ORDER
    {
        FIXED,
        COVER_ENEMY,
        UNDER_ENEMY
    }

    /// <summary>
    /// When set, enemies leave through DespawnByTransportEffect instead of RecycleByRecycleAction.
    /// The exception is the immediate per-index loops chosen by ByRecycleActionWithDely, which call
    /// RecycleByRecycleAction regardless.
    /// </summary>
    [Tooltip("是否通过敌人的传送特效形式进行回收")]
    public bool IsRecycleByEnemyEffect;

    [Tooltip("")]
    public RECYCLE_SOURCE RecycleSource;

    /// <summary>
    /// Spawner whose HasSummonedAliveEnemyList supplies the enemies for the ABILITY source, and
    /// also for the delayed path whenever it is assigned.
    /// </summary>
    [Tooltip("队列敌人来源")]
    public EnemyAbility.SpawnEnemyUntilNum EnemyListSource;

    /// <summary>
    /// Single enemy for the ENEMY source, also recycled by the delayed path whenever it is
    /// assigned.
    /// </summary>
    [Tooltip("单体敌人来源")]
    public Enemy TargetEnemy;

    [Tooltip("回收前额外特效")]
    public GameObject EffectBeforeDespawn;

    /// <summary>
    /// Seconds between spawning the effects and recycling the enemies. Exactly 0 runs everything
    /// inside ExecuteAction; any other value goes through RecycleAfterEffect.
    /// </summary>
    [Tooltip("特效生成后延迟")]
    public float RecycleDely;

    [Tooltip("追加特效层级")]
    public ADDIT_EFFECT_SORT_ORDER AdditEffectSortOrder;

    [Tooltip("固定层级用层级数")]
    public int FixedLayer;

    [Tooltip("执行回收前Event后是否清空事件")]
    public bool ClearEventAfterExe;

    /// <summary>
    /// Selects between walking the list by index (true) and draining it from index 0 until it is
    /// empty (false).
    /// </summary>
    [Tooltip("非特效回收情况下，对敌人进行延迟回收")]
    public bool ByRecycleActionWithDely;

    /// <summary>
    /// Passed unchanged to every RecycleByRecycleAction call made by this action.
    /// </summary>
    [SerializeField, Tooltip("")]
    protected bool m_DirectDespawn = true;

    /// <summary>
    /// Name of the behaviour tree variable that is read and cast to List&lt;Enemy&gt; for the
    /// BEHAVIOUR_TREE source.
    /// </summary>
    [Tooltip("")]
    public string BTreeListName = "MySummonedPawnList";

    /// <summary>
    /// Holds the pending delayed recycle. While it is non-null, ExecuteAction will not start
    /// another one; RecycleAfterEffect resets it to null at its end.
    /// </summary>
    protected Coroutine m_RecycleCoro;

    /// <summary>
    /// Raised once after each recycle pass, in either path. ClearEventAfterExe decides whether its
    /// subscribers survive that pass.
    /// </summary>
    public event Action OnReadyToRecycleEnemey;

    /// <summary>
    /// Fails only when the source is not the behaviour tree and neither EnemyListSource nor
    /// TargetEnemy is assigned. Unity's object-to-bool conversion also treats destroyed objects as
    /// unassigned. The behaviour tree list is read at run time, so nothing is required for that
    /// source.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        if(RecycleSource != RECYCLE_SOURCE.BEHAVIOUR_TREE && !EnemyListSource && !TargetEnemy)
        {
            return false;
        }

        return true;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // Compared against exact zero, so a small value such as 0.01 still takes the delayed
        // coroutine path.
        if(RecycleDely == 0)
        {
            switch (RecycleSource)
            {
                case RECYCLE_SOURCE.ABILITY:
                    // 逻辑实施在此处：
                    // 1. 如果通过敌人传送特效执行消失动作，则直接通过敌人的特效模式进行处理
                    // 2. 所谓延迟消失为对整个队列同时/同队列指定序列延迟消失；也可以通过切换模式，立刻全部执行或者队列间逐个执行

                    // 观察者视角：表现为“在传送完成后所有敌人消失”，或者“传送完成后依然等待一定时间再统一执行消失”，或者“传送通过后分时逐个消失”，以及“执行消失前生成一次特效然后再消失敌人”
                    // 默认执行模式 “同队列敌人同时消失”
                    
                    if (ByRecycleActionWithDely)
                    {
                        // Visits the alive list by index, spawning the optional effect and calling
                        // RecycleByRecycleAction for each enemy. IsRecycleByEnemyEffect is not
                        // consulted in this loop.
                        for (int i = 0; i < EnemyListSource.HasSummonedAliveEnemyList.Count; i++)
                        {
                            if (EffectBeforeDespawn!=null)
                            {
                                // The effect is first looked up by the prefab's name. If the
                                // loader yields null, the assigned prefab itself is pooled
                                // instead.
                                var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                                var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();
                                    
                                switch (AdditEffectSortOrder)
                                {
                                    case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                        effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[i].BaseSprite.sortingOrder + 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                        effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[i].BaseSprite.sortingOrder - 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                        effInst.AssignSpriteRenderSort(FixedLayer);
                                            
                                        break;
                                }
                                // Placed on the enemy's position after its sort order is set, so
                                // the effect shows where that enemy stood when it was recycled.
                                effInst.transform.position = EnemyListSource.HasSummonedAliveEnemyList[i].transform.position;
                            }

                            EnemyListSource.HasSummonedAliveEnemyList[i].RecycleByRecycleAction(m_DirectDespawn);
                        }
                    }
                    else
                    {
                        // Always acts on index 0 and loops until the list is empty. Each despawn
                        // call must therefore take that enemy out of HasSummonedAliveEnemyList, or
                        // this loop does not end.
                        while(EnemyListSource.HasSummonedAliveEnemyList.Count != 0)
                        {
                            if(EffectBeforeDespawn!=null)
                            {
                                var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                                var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();
                                    
                                switch (AdditEffectSortOrder)
                                {
                                    case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                        effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[0].BaseSprite.sortingOrder + 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                        effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[0].BaseSprite.sortingOrder - 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                        effInst.AssignSpriteRenderSort(FixedLayer);
                                            
                                        break;
                                }
                                effInst.transform.position = EnemyListSource.HasSummonedAliveEnemyList[0].transform.position;
                            }
                            // Transport despawn is chosen per enemy here, unlike the per-index
                            // loop above.
                            if(IsRecycleByEnemyEffect)
                            {
                                EnemyListSource.HasSummonedAliveEnemyList[0].DespawnByTransportEffect();
                            }
                            else
                            {
                                EnemyListSource.HasSummonedAliveEnemyList[0].RecycleByRecycleAction(m_DirectDespawn);
                            }
                        }
                    }

                    break;

                case RECYCLE_SOURCE.ENEMY:
                    // Unlike the list cases, the ENEMY case pools EffectBeforeDespawn directly,
                    // without the EffectLoader lookup by name.
                    if(EffectBeforeDespawn!=null)
                    {
                        var effInst = MainLevelScene.EffectPool.Spawn(EffectBeforeDespawn).GetComponent<EffectAnimObj>();
                                
                        switch (AdditEffectSortOrder)
                        {
                            case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                effInst.AssignSpriteRenderSort(TargetEnemy.BaseSprite.sortingOrder + 5);
                                    
                                break;
                            case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                effInst.AssignSpriteRenderSort(TargetEnemy.BaseSprite.sortingOrder - 5);
                                    
                                break;
                            case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                effInst.AssignSpriteRenderSort(FixedLayer);
                                    
                                break;
                        }
                        effInst.transform.position = TargetEnemy.transform.position;
                    }

                    if(IsRecycleByEnemyEffect)
                    {
                        TargetEnemy.DespawnByTransportEffect();
                    }
                    else
                    {
                        TargetEnemy.RecycleByRecycleAction(m_DirectDespawn);
                    }

                    break;
                
                case RECYCLE_SOURCE.BEHAVIOUR_TREE:
                    // Fetched from the variable named BTreeListName on MyEnemy's tree. The as-cast
                    // yields null when the stored value is not a List<Enemy>.
                    var BTspawnList = MyEnemy.MyBT.GetVariable(BTreeListName).GetValue() as List<Enemy>;
                    if (ByRecycleActionWithDely)
                    {
                        // Same per-index walk as the ABILITY case, applied to the list taken from
                        // the behaviour tree.
                        for (int i = 0; i < BTspawnList.Count; i++)
                        {
                            if (EffectBeforeDespawn!=null)
                            {
                                var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                                var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();
                                    
                                switch (AdditEffectSortOrder)
                                {
                                    case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                        effInst.AssignSpriteRenderSort(BTspawnList[i].BaseSprite.sortingOrder + 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                        effInst.AssignSpriteRenderSort(BTspawnList[i].BaseSprite.sortingOrder - 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                        effInst.AssignSpriteRenderSort(FixedLayer);
                                            
                                        break;
                                }
                                effInst.transform.position = BTspawnList[i].transform.position;
                            }

                            BTspawnList[i].RecycleByRecycleAction(m_DirectDespawn);
                        }
                    }
                    else
                    {
                        // Same draining rule as the ABILITY case: each despawn call has to remove
                        // BTspawnList[0] for the loop to finish.
                        while(BTspawnList.Count != 0)
                        {
                            if(EffectBeforeDespawn!=null)
                            {
                                var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                                var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();
                                    
                                switch (AdditEffectSortOrder)
                                {
                                    case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                        effInst.AssignSpriteRenderSort(BTspawnList[0].BaseSprite.sortingOrder + 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                        effInst.AssignSpriteRenderSort(BTspawnList[0].BaseSprite.sortingOrder - 5);
                                            
                                        break;
                                    case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                        effInst.AssignSpriteRenderSort(FixedLayer);
                                            
                                        break;
                                }
                                effInst.transform.position = BTspawnList[0].transform.position;
                            }
                            if(IsRecycleByEnemyEffect)
                            {
                                BTspawnList[0].DespawnByTransportEffect();
                            }
                            else
                            {
                                BTspawnList[0].RecycleByRecycleAction(m_DirectDespawn);
                            }
                        }
                    }

                    break;
            }

            // Subscribers run only after every chosen enemy has been handed to its despawn call.
            // Clearing afterwards drops all of them, so later executions raise nothing until
            // something subscribes again.
            if (OnReadyToRecycleEnemey != null)
            {
                OnReadyToRecycleEnemey.Invoke();

                if (ClearEventAfterExe)
                {
                    OnReadyToRecycleEnemey = null;
                }
            }
        }
        else
        {
            // In the delayed path, effects are spawned at once, before the wait, for
            // EnemyListSource's list and for TargetEnemy whenever they are assigned, regardless of
            // RecycleSource. The behaviour tree list gets no effect here.
            if (EffectBeforeDespawn != null)
            {
                if (EnemyListSource)
                {
                    for (int i = 0; i < EnemyListSource.HasSummonedAliveEnemyList.Count; i++)
                    {
                        var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                        var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();

                        switch (AdditEffectSortOrder)
                        {
                            case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                                effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[i].BaseSprite.sortingOrder + 5);

                                break;
                            case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                                effInst.AssignSpriteRenderSort(EnemyListSource.HasSummonedAliveEnemyList[i].BaseSprite.sortingOrder - 5);

                                break;
                            case ADDIT_EFFECT_SORT_ORDER.FIXED:
                                effInst.AssignSpriteRenderSort(FixedLayer);

                                break;
                        }
                        effInst.transform.position = EnemyListSource.HasSummonedAliveEnemyList[i].transform.position;
                    }
                }

                if (TargetEnemy)
                {
                    var eff = EffectLoader.GetEffectObj(EffectBeforeDespawn.name)??EffectBeforeDespawn;
                    var effInst = MainLevelScene.EffectPool.Spawn(eff).GetComponent<EffectAnimObj>();

                    switch (AdditEffectSortOrder)
                    {
                        case ADDIT_EFFECT_SORT_ORDER.COVER_ENEMY:
                            effInst.AssignSpriteRenderSort(TargetEnemy.BaseSprite.sortingOrder + 5);

                            break;
                        case ADDIT_EFFECT_SORT_ORDER.UNDER_ENEMY:
                            effInst.AssignSpriteRenderSort(TargetEnemy.BaseSprite.sortingOrder - 5);

                            break;
                        case ADDIT_EFFECT_SORT_ORDER.FIXED:
                            effInst.AssignSpriteRenderSort(FixedLayer);

                            break;
                    }
                    effInst.transform.position = TargetEnemy.transform.position;
                }
            }

            // While a delayed recycle is pending, a repeated execution still spawns fresh effects
            // but does not start a second coroutine. The enemies are recycled once, at the end of
            // the first wait.
            if(m_RecycleCoro == null)
            {
                m_RecycleCoro = StartCoroutine(RecycleAfterEffect());
            }
        }
    }
    
    /// <summary>
    /// Waits RecycleDely seconds of scaled game time. It then recycles the list source, the single
    /// target and, for the behaviour tree source, the tree's list, in that order, and finally
    /// raises the event.
    /// </summary>
    protected IEnumerator RecycleAfterEffect()
    {
        yield return new WaitForSeconds(RecycleDely);

        if(EnemyListSource)
        {
            RecycleList(EnemyListSource.HasSummonedAliveEnemyList);
        }

        if(TargetEnemy)
        {
            if(IsRecycleByEnemyEffect)
            {
                TargetEnemy.DespawnByTransportEffect();
            }
            else
            {
                TargetEnemy.RecycleByRecycleAction(m_DirectDespawn);
            }
        }

        if(RecycleSource == RECYCLE_SOURCE.BEHAVIOUR_TREE)
        {
            // The behaviour tree list is read only after the wait, so enemies added to it during
            // the delay are included.
            RecycleList(MyEnemy.MyBT.GetVariable(BTreeListName).GetValue() as List<Enemy>);
        }

        if (OnReadyToRecycleEnemey != null)
        {
            OnReadyToRecycleEnemey.Invoke();

            if (ClearEventAfterExe)
            {
                OnReadyToRecycleEnemey = null;
            }
        }

        // Reset last so that a later ExecuteAction can schedule another delayed pass.
        m_RecycleCoro = null;

        // Local helper for the delayed path. If transport despawn is on, or
        // ByRecycleActionWithDely is off, it drains the list from index 0 and relies on each call
        // to remove that enemy. Otherwise it walks the list by index with RecycleByRecycleAction.
        // When both flags are set, transport despawn takes precedence here.
        void RecycleList(List<Enemy> enemyList)
        {
            if(IsRecycleByEnemyEffect || !ByRecycleActionWithDely)
            {
                while(enemyList.Count != 0)
                {
                    if(IsRecycleByEnemyEffect)
                    {
                        enemyList[0].DespawnByTransportEffect();
                    }
                    else
                    {
                        enemyList[0].RecycleByRecycleAction(m_DirectDespawn);
                    }
                }
            }
            else
            {
                for (int i = 0; i < enemyList.Count; i++)
                {
                    enemyList[i].RecycleByRecycleAction(m_DirectDespawn);
                }
            }
        }
    }
}
