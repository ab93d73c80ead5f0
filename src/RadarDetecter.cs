/*
 * Finds game objects inside a sphere trigger and hands subscribers a filtered, ranked list of
 * targets with their distances. Callers configure the radar through AssignSearchData, which ends
 * in OriginInit. StartSearchingTarget then runs one coroutine search, or arms Update to repeat the
 * search every SearchBreakTime seconds. During a search the trigger collider is enabled briefly,
 * and OnTriggerEnter and OnTriggerExit fill DiscoveredObjList. SelectTargetObjList then prunes
 * that list, sorts it nearest first, applies exclusion rules, an optional reordering rule and a
 * count cap. It leaves FinalTargetObjList and FinalTargetDistanceList index-aligned for
 * UpdateTargetEvent, followed by OnSearchEndExtraEvent.
 */
using System.Collections;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RadarDetecter : MonoBehaviour
{
    /// <summary>
    /// Pool this instance belongs to. It is set in OnSpawned, or taken from the scene in
    /// SpawnInstanceAtPos, and DespawnSelf needs it to be non-null.
    /// </summary>
    protected SpawnPool GpCompPool;
    /// <summary>
    /// Holds the most recent instance spawned by SpawnInstanceAtPos; each call overwrites it.
    /// </summary>
    protected RadarDetecter SpawnedRadar;

    [Tooltip("是否为不覆盖当前目标对象的次级雷达")]
    public bool IsSubRadar = false;

    /// <summary>
    /// Tested bit by bit in CheckIfContainTheLayer; colliders on layers outside this mask are
    /// ignored by OnTriggerEnter.
    /// </summary>
    [Tooltip("要搜索对象的层级")]
    public LayerMask TargetObjLayerMask;
    public List<int> TargetLayerList = new List<int>();

    [HideInInspector]
    public BasicAvatar RelativeOwner;
    [Tooltip("搜敌半径")]
    public float SearchRadius;
    [Tooltip("搜敌碰撞体")]
    public Collider SearchCollider;

    [Tooltip("是否数量限制")]
    public bool IfLimitTargetNum = true;
    [Tooltip("获取目标上限")]
    public int MaxNumOfTargetObj = 1;

    [Tooltip("对搜索到的目标的排除规则")]
    public List<RuleOfExclude> ExcludeElementsRules = new List<RuleOfExclude>();
    [Tooltip("对搜索到的目标进行外部处理的方式排除")]
    public List<BasicRadarExcludeFunction> ExcludeFunctionByOutsideList = new List<BasicRadarExcludeFunction>();

    /// <summary>
    /// Scratch lists reused by ExcludeElementByTheRule and cleared at the start of every call to
    /// it.
    /// </summary>
    List<GameObject> toBeExcludedObj = new List<GameObject>();
    List<float> toBeExcludedDis = new List<float>();

    public ExtraRuleOfSearch ExtraSearchRule;
    public StateOfWork WorkState;
    [Tooltip("搜索目标方式")]
    public TypeOfSearch SearchType;

    /// <summary>
    /// Raw detections collected by the trigger callbacks; SearchTargetForOnce clears it at the
    /// start of each search.
    /// </summary>
    public List<GameObject> DiscoveredObjList = new List<GameObject>();

    [Tooltip("搜索间隔时间")]
    public float SearchBreakTime = 0.33f;

    /// <summary>
    /// Gates the repeat loop in Update; StartSearchingTarget sets it and StopSearchingTarget clears
    /// it.
    /// </summary>
    public bool m_ContinueSearchFlag = false;
    /// <summary>
    /// Accumulates deltaTime between repeated searches. StartSearchingTarget presets it to
    /// SearchBreakTime so the first search starts on the next Update.
    /// </summary>
    protected float m_searchPassedTime = 0;

    [HideInInspector]
    public bool IfBelongToOwnerFixedRadar = false;

    [HideInInspector]
    public List<DiscoveredObjStruct> DiscObjDataList = new List<DiscoveredObjStruct>();

    /// <summary>
    /// FinalTargetObjList and FinalTargetDistanceList are kept parallel, so the distance of target
    /// i sits at index i. When targets remain, SelectTargetObjList swaps in new list instances, and
    /// handlers that kept the old references keep the old contents.
    /// </summary>
    public List<GameObject> FinalTargetObjList = new List<GameObject>();
    [HideInInspector]
    public List<float> FinalTargetDistanceList = new List<float>();

    #region 对象池内容

    protected virtual void OnSpawned(SpawnPool pool)
    {
        // Turning the collider off first keeps a freshly spawned radar from collecting detections
        // before a search is requested.
        SearchCollider.enabled = false;
        OriginInit();

        // Remembered so that DespawnSelf can return this instance to the same pool.
        GpCompPool = pool;
    }//当Spawn时调用(在PoolManager.Spawn后, 前面的Instantiate前)

    protected virtual void OnDespawned()
    {
        // Drops every subscriber, so a pooled instance reused later does not call handlers left by
        // its previous user.
        ClearMyEvent();
    }//当从pool中Despawn时调用

    /// <summary>
    /// Spawns a copy of this GameObject from the pool, uses this object as the prefab, then moves
    /// the copy to spawnPos and returns it.
    /// </summary>
    public RadarDetecter SpawnInstanceAtPos(Vector3 spawnPos)
    {
        if (GpCompPool == null)
        {
            GpCompPool = MainLevelScene.Instance.GPComponentPool;
        }

        SpawnedRadar = GpCompPool.Spawn(gameObject).GetComponent<RadarDetecter>();
        SpawnedRadar.transform.position = spawnPos;
        return SpawnedRadar;
    }

    #endregion
    //清除Radar的所有事件
    public void ClearMyEvent()
    {
        // Assigning null to an event inside its declaring class removes all handlers at once.
        UpdateTargetEvent = null;
        OnSearchEndExtraEvent = null;
    }

    /// <summary>
    /// Applies the current settings: it sets the collider radius, clamps the target cap only when
    /// capping is on, and enforces the 0.2 second minimum interval.
    /// </summary>
    protected virtual void OriginInit()
    {
        SearchCollider.GetComponent<SphereCollider>().radius = SearchRadius;

        if (IfLimitTargetNum)
        {
            if (MaxNumOfTargetObj < 1)
            {
                MaxNumOfTargetObj = 1;
            }
            else if (MaxNumOfTargetObj > 10)
            {
                MaxNumOfTargetObj = 10;
            }
        }

        if (SearchBreakTime < 0.2f)
        {
            SearchBreakTime = 0.2f;
        }
    }

    /// <summary>
    /// Sets up a single search with no cap on the target count; SearchBreakTime is left as it was.
    /// </summary>
    public void AssignSearchData(LayerMask lm, float radius)
    {
        TargetObjLayerMask = lm;
        SearchRadius = radius;
        IfLimitTargetNum = false;

        SearchType = TypeOfSearch.Once;
        OriginInit();
    }

    /// <summary>
    /// 会按照与自己距离, 从近到远获取时的赋值
    /// </summary>
    /// <param name="lm"></param>
    /// <param name="radius"></param>
    /// <param name="maxTargetNum"></param>
    public void AssignSearchData(LayerMask lm, float radius, int maxTargetNum)
    {
        TargetObjLayerMask = lm;
        SearchRadius = radius;
        // OriginInit clamps the cap afterwards, so passing 15 stores 10 and passing 0 stores 1.
        IfLimitTargetNum = true;
        MaxNumOfTargetObj = maxTargetNum;

        SearchType = TypeOfSearch.Once;
        OriginInit();
    }

    /// <summary>
    /// Sets up repeated searches with no cap; OriginInit raises a breakTime of 0.1 to 0.2.
    /// </summary>
    public void AssignSearchData(LayerMask lm, float radius, float breakTime)
    {
        TargetObjLayerMask = lm;
        SearchRadius = radius;
        IfLimitTargetNum = false;

        SearchType = TypeOfSearch.ContinueSearch;
        SearchBreakTime = breakTime;
        OriginInit();
    }

    /// <summary>
    /// Sets up repeated searches with a clamped cap and a minimum 0.2 second interval.
    /// </summary>
    public void AssignSearchData(LayerMask lm, float radius, int maxTargetNum, float breakTime)
    {
        TargetObjLayerMask = lm;
        SearchRadius = radius;
        IfLimitTargetNum = true;
        MaxNumOfTargetObj = maxTargetNum;

        SearchType = TypeOfSearch.ContinueSearch;
        SearchBreakTime = breakTime;
        OriginInit();
    }

    /// <summary>
    /// 是否包含特定的层
    /// </summary>
    public bool CheckIfContainTheLayer(int theLayer)
    {
        // LayerMask converts to int here; for layer 12 the test bit is 1 << 12 = 4096, and the
        // result is true only if that bit is set in the mask.
        if ((TargetObjLayerMask & (1 << theLayer)) != 0)
        {
            return true;
        }
        return false;
    }

    protected virtual void Start()
    {
    }

    #region 独立访问

    public void StartSearchingTarget()
    {
        // Once starts its search coroutine immediately, while ContinueSearch only arms the flag
        // and leaves the searching to Update. Calling this again in ContinueSearch just resets the
        // timer.
        switch (SearchType)
        {
            case TypeOfSearch.Once:
                StartCoroutine(SearchTargetForOnce());
                break;
            case TypeOfSearch.ContinueSearch:
                m_ContinueSearchFlag = true;
                m_searchPassedTime = SearchBreakTime;
                break;
        }
    }

    public void StopSearchingTarget()
    {
        // Has no effect for Once radars. For ContinueSearch it also stops any search coroutine in
        // progress, so that search never publishes, and it raises only OnSearchEndExtraEvent,
        // never UpdateTargetEvent.
        if (SearchType == TypeOfSearch.ContinueSearch)
        {
            m_ContinueSearchFlag = false;
            // StopAllCoroutines stops every coroutine started on this behaviour, not only the
            // search coroutines.
            StopAllCoroutines();
            SearchCollider.enabled = false;

            if (OnSearchEndExtraEvent != null)
            {
                OnSearchEndExtraEvent(this);
            }
        }

        
    }

    /// <summary>
    /// 一次性搜敌
    /// </summary>
    /// <returns></returns>
    public IEnumerator SearchTargetForOnce()
    {
        //清空上一次余留的对象列表
        DiscoveredObjList.Clear();

        //开启碰撞区域
        SearchCollider.enabled = true;

        // Waiting one frame and then one fixed update gives the physics step a chance to report
        // OnTriggerEnter for colliders already inside the newly enabled sphere. Disabling the
        // collider earlier would leave the list empty.
        yield return null;

        yield return new WaitForFixedUpdate();

        //关闭碰撞区域, 完成搜敌
        SearchCollider.enabled = false;

        // Outside the Ongoing state nothing is filtered or published, and the final lists keep
        // whatever the previous search left in them.
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
        {
            //对搜索到的对象进行筛选
            if (DiscoveredObjList.Count > 0)
            {
                SelectTargetObjList();
            }
            else
            {
                // With no detections both final lists are emptied, so subscribers receive empty
                // lists instead of stale targets.
                FinalTargetObjList.Clear();
                FinalTargetDistanceList.Clear();
            }
            
            //发布搜索结果事件
            if (UpdateTargetEvent != null)
            {
                UpdateTargetEvent(FinalTargetObjList, FinalTargetDistanceList);
            }
            //发布额外的统一事件
            if (OnSearchEndExtraEvent != null)
            {
                // Raised after UpdateTargetEvent, so these handlers can read the radar's updated
                // final lists.
                OnSearchEndExtraEvent(this);
            }
        }
    }

    //Once类型的另一个开启搜索方式
    public void SearchForOnce()
    {
        // Unlike SearchTargetForOnce, this neither clears DiscoveredObjList nor toggles the
        // collider, so it ranks whatever the triggers have collected so far. It also never raises
        // OnSearchEndExtraEvent.
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
        {
            //对搜索到的对象进行筛选
            if (DiscoveredObjList.Count > 0)
            {
                SelectTargetObjList();
            }
            else
            {
                FinalTargetObjList.Clear();
                FinalTargetDistanceList.Clear();
            }

            //发布搜索结果事件
            if (UpdateTargetEvent != null)
            {
                UpdateTargetEvent(FinalTargetObjList, FinalTargetDistanceList);
            }
        }
    }


    //如果存在发现的目标列表中存在死亡的敌人对象, 则剔除
    protected void CheckDiscoveredObjList()
    {
        // Removals are collected first and applied in a second pass, so DiscoveredObjList is not
        // changed while the first loop indexes it.
        List<GameObject> toBeErasedObjList = new List<GameObject>();
        for (int a = 0; a < DiscoveredObjList.Count; a++)
        {
            //根据目标的layer分类, 动态生命活动物体
            if (DiscoveredObjList[a].layer == 12)
            {
                // Objects on layer 12 are read through their Enemy component, and objects on layer
                // 15 through Automata; objects on other layers are never pruned here.
                if(DiscoveredObjList[a].GetComponent<Enemy>().AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                {
                    toBeErasedObjList.Add(DiscoveredObjList[a]);
                }
            }
            else if (DiscoveredObjList[a].layer == 15)
            {
                Automata tempAm = DiscoveredObjList[a].GetComponent<Automata>();
                // An Automata is dropped if it is dead or if it is flagged as not searchable, even
                // while it is alive.
                if (tempAm.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead
                    || !tempAm.CanBeSearchedAsEnemyTarget)
                {
                    toBeErasedObjList.Add(DiscoveredObjList[a]);
                }
            }
        }

        for (int at = 0; at < toBeErasedObjList.Count; at++)
        {
            DiscoveredObjList.Remove(toBeErasedObjList[at]);
        }
    }

    //对发现的目标进一步筛选, 如按距离大小排序
    public void SelectTargetObjList()
    {
        //先检查列表中是否有已死亡或失用的对象
        CheckDiscoveredObjList();

        //获取对象列表中的对象的距离
        DiscObjDataList.Clear();
        // All three result containers are reset before rebuilding, so no entry from an earlier
        // search can leak into this one.
        FinalTargetObjList.Clear();
        FinalTargetDistanceList.Clear();
        for (int ao = 0; ao < DiscoveredObjList.Count; ao++)
        {
            float dis = Vector3.Distance(DiscoveredObjList[ao].transform.position, transform.position);

            DiscoveredObjStruct dderp = new DiscoveredObjStruct();
            dderp.DiscoveredObj = DiscoveredObjList[ao];
            dderp.Distance = dis;
            DiscObjDataList.Add(dderp);
        }

        // Runs after DiscObjDataList holds every candidate with its distance and before that list
        // is sorted.
        ExcludeElementByOutsideRule();

        //按距离进行排序
        DiscObjDataList = DiscObjDataList.OrderBy(d => d.Distance).ToList();
        //确认目标对象列表的顺序和距离列表的顺序
        for (int a = 0; a < DiscObjDataList.Count; a++)
        {
            // Copying from the sorted pairs keeps each object and its distance at the same index.
            // For example, distances 5, 2 and 8 come out as 2, 5, 8. OrderBy is a stable sort, so
            // equal distances keep their detection order.
            FinalTargetObjList.Add(DiscObjDataList[a].DiscoveredObj);
            FinalTargetDistanceList.Add(DiscObjDataList[a].Distance);
        }

        //存在排除规则时, 对目标列表进行排除
        if(ExcludeElementsRules.Count > 0)
        {
            // Rules run in list order, and each removes entries from the already sorted final
            // lists.
            for (int a = 0; a < ExcludeElementsRules.Count; a++)
            {
                ExcludeElementByTheRule(ExcludeElementsRules[a]);
            }
        }

        // May reorder and shrink the lists, and it recomputes distances in the new order.
        SelectByExtraRule();

        //列表尝试改变
        if (FinalTargetObjList.Count > 0)
        {
            List<GameObject> tempTargetOjbList = new List<GameObject>();
            List<float> tempTargetDisList = new List<float>();

            // Keeps the highest-ranked entries. With a cap of 3 and 5 candidates the first 3
            // remain; with 2 candidates both remain.
            if (IfLimitTargetNum)
            {
                int tempIndex = 1;
                if (MaxNumOfTargetObj <= FinalTargetObjList.Count)
                {
                    tempIndex = MaxNumOfTargetObj;
                }
                else
                {
                    tempIndex = FinalTargetObjList.Count;
                }

                for(int fto = 0; fto < tempIndex; fto++)
                {
                    tempTargetOjbList.Add(FinalTargetObjList[fto]);
                    tempTargetDisList.Add(FinalTargetDistanceList[fto]);
                }
            }
            else
            {
                // With no cap, every ranked entry is copied into the new lists unchanged.
                for (int at = 0; at < FinalTargetObjList.Count; at++)
                {
                    tempTargetOjbList.Add(FinalTargetObjList[at]);
                    tempTargetDisList.Add(FinalTargetDistanceList[at]);
                }
            }

            FinalTargetObjList = tempTargetOjbList;
            FinalTargetDistanceList = tempTargetDisList;
        }
    }

    

    /// <summary>
    /// Only alive avatars flagged as invisible or invincible are removed. Objects without a
    /// BasicAvatar, and avatars that are not alive, stay in the lists.
    /// </summary>
    protected virtual void ExcludeElementByTheRule(RuleOfExclude rule)
    {
        //先清空临时容器
        toBeExcludedObj.Clear();
        toBeExcludedDis.Clear();
        switch (rule)
        {
            // None, and any value without a case, removes nothing.
            default:
                break;
            case RuleOfExclude.InvisibleAva:
                for(int a = 0; a < FinalTargetObjList.Count; a++)
                {
                    BasicAvatar tempAva = FinalTargetObjList[a].GetComponent<BasicAvatar>();
                    if(tempAva)
                    {
                        if(tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                        {
                            if(tempAva.IsInvisible)
                            {
                                toBeExcludedObj.Add(FinalTargetObjList[a]);
                                toBeExcludedDis.Add(FinalTargetDistanceList[a]);
                            }
                        }
                    }
                }
                break;
            case RuleOfExclude.InvincibleAva:
                for (int a = 0; a < FinalTargetObjList.Count; a++)
                {
                    BasicAvatar tempAva = FinalTargetObjList[a].GetComponent<BasicAvatar>();
                    if (tempAva)
                    {
                        if (tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                        {
                            if (tempAva.Invincible)
                            {
                                toBeExcludedObj.Add(FinalTargetObjList[a]);
                                toBeExcludedDis.Add(FinalTargetDistanceList[a]);
                            }
                        }
                    }
                }
                break;
        }

        //处理集合
        for (int at = 0; at < toBeExcludedObj.Count; at++)
        {
            FinalTargetObjList.Remove(toBeExcludedObj[at]);
        }
        for (int at = 0; at < toBeExcludedDis.Count; at++)
        {
            FinalTargetDistanceList.Remove(toBeExcludedDis[at]);
        }

    }

    /// <summary>
    /// Calls every external exclusion function in order; it passes no arguments, and no return
    /// value is read.
    /// </summary>
    protected virtual void ExcludeElementByOutsideRule()
    {
        for(int i = 0; i < ExcludeFunctionByOutsideList.Count; i++)
        {
            ExcludeFunctionByOutsideList[i].ExecuteExclude();
        }
    }

    protected void SelectByExtraRule()
    {
        // NoRule, and any value without a case, leaves the distance order untouched.
        switch (ExtraSearchRule)
        {
            default:
                break;
            case ExtraRuleOfSearch.GetEnemyWithLowerHPRate:
                OrderTargetListByEnemyHpRate();
                break;
            case ExtraRuleOfSearch.GetEnemyWithDotLayers:
                OrderTargetListByDotBuffLayers();
                break;
            case ExtraRuleOfSearch.GetEnemyWithShieldValue:
                OrderTargetListByShieldV();
                break;
            case ExtraRuleOfSearch.NoRule:
                break;
        }
    }

    /// <summary>
    /// Targets without an Enemy component are dropped. The rest are sorted by ascending
    /// EntireHPRate, so rates 0.8 and 0.3 come out as 0.3 first; the cap then keeps the weakest
    /// targets.
    /// </summary>
    protected void OrderTargetListByEnemyHpRate()
    {
        List<Enemy> tempEnemyList = new List<Enemy>();
        if (FinalTargetObjList.Count > 0)
        {
            //判断是否有Enemy组件
            for(int eo = 0; eo < FinalTargetObjList.Count; eo++)
            {
                Enemy tempEnemy = FinalTargetObjList[eo].GetComponent<Enemy>();
                if(tempEnemy)
                {
                    tempEnemyList.Add(tempEnemy);
                }
            }

            tempEnemyList = tempEnemyList.OrderBy(e => e.EntireHPRate).ToList();
            FinalTargetObjList.Clear();
            for(int eo = 0; eo < tempEnemyList.Count; eo++)
            {
                FinalTargetObjList.Add(tempEnemyList[eo].gameObject);
            }

            //距离同样需要调整
            FinalTargetDistanceList.Clear();
            for(int fto = 0; fto < tempEnemyList.Count; fto++)
            {
                // Distances are measured again because the old distance list no longer matches the
                // new order.
                float dis = Vector3.Distance(FinalTargetObjList[fto].transform.position, transform.position);
                FinalTargetDistanceList.Add(dis);
            }
        }
    }

    /// <summary>
    /// Enemies whose FlameDotBuff is null are dropped before sorting. The rest are sorted by
    /// descending FlameDotLayers, so 4 layers ranks ahead of 1.
    /// </summary>
    protected void OrderTargetListByDotBuffLayers()
    {
        List<Enemy> tempEnemyList = new List<Enemy>();
        if (FinalTargetObjList.Count > 0)
        {
            //判断是否有Enemy组件
            for (int eo = 0; eo < FinalTargetObjList.Count; eo++)
            {
                Enemy tempEnemy = FinalTargetObjList[eo].GetComponent<Enemy>();
                if (tempEnemy)
                {
                    tempEnemyList.Add(tempEnemy);
                }
            }

            //去掉不具备持续层数的, 避免参与排序
            List<Enemy> TempToRemoveList = new List<Enemy>();
            for(int i = 0; i < tempEnemyList.Count; i++)
            {
                if(tempEnemyList[i].FlameDotBuff == null)
                {
                    TempToRemoveList.Add(tempEnemyList[i]);
                }
            }
            for(int i = 0; i < TempToRemoveList.Count; i++)
            {
                tempEnemyList.Remove(TempToRemoveList[i]);
            }

            tempEnemyList = tempEnemyList.OrderByDescending(e => e.FlameDotLayers).ToList();
            FinalTargetObjList.Clear();
            for (int eo = 0; eo < tempEnemyList.Count; eo++)
            {
                FinalTargetObjList.Add(tempEnemyList[eo].gameObject);
            }

            //距离同样需要调整
            FinalTargetDistanceList.Clear();
            for (int fto = 0; fto < tempEnemyList.Count; fto++)
            {
                float dis = Vector3.Distance(FinalTargetObjList[fto].transform.position, transform.position);
                FinalTargetDistanceList.Add(dis);
            }
        }
    }

    /// <summary>
    /// Enemies with a ShieldValue of 0 are dropped. The rest are sorted by descending ShieldValue,
    /// so with a cap of 1 only the largest shield remains.
    /// </summary>
    protected void OrderTargetListByShieldV()
    {
        List<Enemy> tempEnemyList = new List<Enemy>();
        if (FinalTargetObjList.Count > 0)
        {
            //判断是否有Enemy组件
            for (int eo = 0; eo < FinalTargetObjList.Count; eo++)
            {
                Enemy tempEnemy = FinalTargetObjList[eo].GetComponent<Enemy>();
                if (tempEnemy)
                {
                    tempEnemyList.Add(tempEnemy);
                }
            }

            //去掉不具备护盾的, 避免参与排序
            List<Enemy> TempToRemoveList = new List<Enemy>();
            for (int i = 0; i < tempEnemyList.Count; i++)
            {
                if (tempEnemyList[i].ShieldValue == 0)
                {
                    TempToRemoveList.Add(tempEnemyList[i]);
                }
            }
            for (int i = 0; i < TempToRemoveList.Count; i++)
            {
                tempEnemyList.Remove(TempToRemoveList[i]);
            }

            tempEnemyList = tempEnemyList.OrderByDescending(e => e.ShieldValue).ToList();
            FinalTargetObjList.Clear();
            for (int eo = 0; eo < tempEnemyList.Count; eo++)
            {
                FinalTargetObjList.Add(tempEnemyList[eo].gameObject);
            }

            //距离同样需要调整
            FinalTargetDistanceList.Clear();
            for (int fto = 0; fto < tempEnemyList.Count; fto++)
            {
                float dis = Vector3.Distance(FinalTargetObjList[fto].transform.position, transform.position);
                FinalTargetDistanceList.Add(dis);
            }
        }
    }

    #endregion

    #region 碰撞侦测
    /// <summary>
    /// Records a detection only while the game is Ongoing and only when the collider's layer is in
    /// the mask.
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        //在广播模式下不可侦测
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        if (CheckIfContainTheLayer(other.gameObject.layer))
        {

            if (other.gameObject.layer == 10)
            {
                // For layer 10 it stores the avatar that AvaSelfCollDetecter refers to, not the
                // collider's own object, and only if that avatar is alive.
                BasicAvatar tempAva = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                if (tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                {
                    DiscoveredObjList.Add(tempAva.gameObject);
                }
            }
            else if (other.gameObject.layer == 12)
            {
                // The as-cast returns null when the referenced avatar is not an Enemy, and such a
                // collider is ignored.
                Enemy tempEnemy = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva as Enemy;
                if(tempEnemy == null)
                {
                    return;
                }
                // Only Working, Alive enemies are added, and the Contains check keeps each one
                // from being added twice.
                if (tempEnemy.BehavAvaWorkState == BehavAvatar.WorkStateOfBehavAva.Working)
                {
                    if (tempEnemy.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                    {
                        if (!DiscoveredObjList.Contains(tempEnemy.gameObject))
                        {
                            DiscoveredObjList.Add(tempEnemy.gameObject);
                        }
                    }
                }
            }
            else if (other.gameObject.layer == 15)
            {
                Automata tempEnemy = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva as Automata;
                if (tempEnemy == null)
                {
                    return;
                }
                if (tempEnemy.BehavAvaWorkState == BehavAvatar.WorkStateOfBehavAva.Working)
                {
                    if (tempEnemy.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
                    {
                        if (!DiscoveredObjList.Contains(tempEnemy.gameObject))
                        {
                            DiscoveredObjList.Add(tempEnemy.gameObject);
                        }
                    }
                }
            }
            else
            {
                // Colliders on any other layer in the mask are stored as their own GameObject,
                // with no state check or duplicate check.
                DiscoveredObjList.Add(other.gameObject);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        //在广播模式下不可侦测
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        // Removes the exiting collider's own GameObject if it is present; the list is also cleared
        // at the start of every SearchTargetForOnce.
        if (DiscoveredObjList.Contains(other.gameObject))
        {
            DiscoveredObjList.Remove(other.gameObject);
        }
    }
    #endregion

    protected virtual void Update()
    {
        if (SearchType == TypeOfSearch.ContinueSearch)
        {
            if (m_ContinueSearchFlag)
            {
                // With SearchBreakTime 0.33 the timer grows by deltaTime until it reaches 0.33,
                // then resets to 0 and starts a search. The gap is therefore about the interval
                // plus one frame.
                if (m_searchPassedTime < SearchBreakTime)
                {
                    m_searchPassedTime += Time.deltaTime;
                }
                else
                {
                    m_searchPassedTime = 0;
                    StartCoroutine(SearchTargetForOnce());
                }
            }
        }
    }

    #region 额外事件
    /// <summary>
    /// Handlers receive the radar's own final lists rather than copies, so editing them changes the
    /// radar's results until the next selection replaces them.
    /// </summary>
    public delegate void UpdateTargetListHandle(List<GameObject> targetList, List<float> disList);
    public event UpdateTargetListHandle UpdateTargetEvent;

    //执行搜敌完毕后的额外事件
    public delegate void OnSearchEndExtraHandle(RadarDetecter radar);
    /// <summary>
    /// Raised after a completed Ongoing search, and by StopSearchingTarget for ContinueSearch
    /// radars.
    /// </summary>
    public event OnSearchEndExtraHandle OnSearchEndExtraEvent;
    #endregion



    #region 特定场合
    //清理自己, 主要为了召唤物
    public void DespawnSelf()
    {
        //检查是否为对象池生成的物体
        if (GpCompPool.IsSpawned(transform))
        {
            // Despawns only when the pool reports this transform as spawned. The local position is
            // then reset so the next reuse starts at zero.
            GpCompPool.Despawn(transform);
            transform.localPosition = Vector3.zero;
        }
    }

    #endregion

    /// <summary>
    /// Value type pairing a detected object with its distance from the radar; it is sorted in
    /// SelectTargetObjList.
    /// </summary>
    public struct DiscoveredObjStruct
    {
        public GameObject DiscoveredObj;
        public float Distance;
    }

    #region 雷达属性枚举
    /// <summary>
    /// Selects which avatars ExcludeElementByTheRule removes; None removes nothing.
    /// </summary>
    [Serializable]
    public enum RuleOfExclude
    {
        None,
        InvisibleAva,
        InvincibleAva,
    }

    /// <summary>
    /// These rules reorder and filter the ranked list; a target cap of 1 leaves only the top entry.
    /// </summary>
    public enum ExtraRuleOfSearch
    {
        NoRule,
        GetEnemyWithLowerHPRate,    //仅返回血量最少的敌人为目标
        GetEnemyWithDotLayers,      //仅返回携带着最多持续伤害buff的敌人为目标
        GetEnemyWithShieldValue,    //仅返回拥有最多护盾值的敌人为目标
    }

    public enum StateOfWork
    {
        Inactived,
        Actived
    }

    /// <summary>
    /// Once runs a single search per request, while ContinueSearch repeats through Update until
    /// stopped.
    /// </summary>
    public enum TypeOfSearch
    {
        Once,
        ContinueSearch,
    }
    #endregion
}
