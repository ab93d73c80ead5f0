/*
 * Behavior-tree action that runs one radar search at a time and turns the result into a task
 * status. OnStart picks the default or an indexed sub radar and gives it a layer mask, radius,
 * result cap, sort rule and exclusion rules. OnUpdate starts a search through
 * RunRadarForOnceSearch, and the radar later calls GetSearchResult. That callback copies and
 * filters the hits, sets the shared flags and tree variables, and stores Success or Failure in
 * AvaTaskResult. IsRadarRunning stops a second search from starting while one is pending, and
 * IsInCD with m_LastFinishTime keeps searches CDTime apart.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Behavior Avatar 雷达搜索
    /// </summary>
    [TaskCategory("BehavAvatar/General")]
    [TaskDescription("BehavAva用雷达搜索目标地点周围的目标")]
    public class BtActRadarSearchTargetObj : BtActBehavAvaAction
    {
        /// <summary>
        /// When true, OnStart ignores the inspector mask and radius, uses the avatar's alarm range
        /// and caps the radar at one result.
        /// </summary>
        [Tooltip("是否被用作ava的原始警戒雷达(若是，雷达范围为ava警戒范围，目标Layer为默认对立层级)")]
        public bool IsForOriRadar = true;
        [Tooltip("作为敌人的默认雷达时，是否忽略搜索无人机")]
        public bool IfIgnoreAmAsEnemyOriRadar;
        [Tooltip("搜索位置")]
        public TargetPosOfSearch SearchPos;   
        /// <summary>
        /// Read only when SearchPos is AtSpecificPos; OnUpdate fails while it is null.
        /// </summary>
        protected SharedTransform TargetSearchPos;  // 被搜索的目标点
        [Tooltip("是否使用默认雷达")]
        public bool UseDefRadar = true;
        [Tooltip("使用分支雷达时，要使用的雷达的序号")]
        public int SubRadarIndex;
        /// <summary>
        /// Chosen again in every OnStart, so switching UseDefRadar or SubRadarIndex takes effect on
        /// the next run of the task.
        /// </summary>
        protected RadarDetecter m_CurRadar;
        [Tooltip("新指定的搜索目标层级")]
        public LayerMask AssignedLayerMask;
        [Tooltip("新指定的搜索半径")]
        public float AssignedRadius;
        [Tooltip("是否限制搜索结果个数")]
        public bool IfLimitResultNum = true;
        [Tooltip("最多搜索结果个数")]
        public int MaxNumOfResult = 1;
        [Tooltip("指定搜索目标排序的额外规则")]
        public RadarDetecter.ExtraRuleOfSearch ExtraRule;
        [Tooltip("是否排除掉与自己ID相同的敌人和无人机")]
        public bool IfExceptSameIDEnemyOrAm; 
        [Tooltip("仅检测敌人，不按检测敌人情况改变返回结果")]
        public bool CheckEnemyWithoutChangeRes;
        [Tooltip("是否只搜索指定ID的敌人和无人机")]
        public bool IfOnlyTargetIDEnemyOrAm;
        [Tooltip("是否限制搜索的敌人ID")]
        public bool IfTargetIDEnemy;    
        [Tooltip("指定搜索的敌人或无人机的ID")]
        public List<int> TargetEnemyOrAmIDList;
        /// <summary>
        /// Set when a search is launched and cleared in GetSearchResult, so OnUpdate starts at most
        /// one search per radar callback.
        /// </summary>
        protected bool IsRadarRunning;
        [Tooltip("存储对玩家的检测结果")]
        public SharedBool PlayerCheckRes;
        [Tooltip("存储对敌人的检测结果")]
        public SharedBool EnemyCheckRes;
        [Tooltip("存储对无人机的检测结果")]
        public SharedBool AutomataCheckRes;

        [Header("")]

        [Tooltip("仅在雷达捕捉为空时执行射线检测")]
        public bool NeedRayCondFirstTime;
        /// <summary>
        /// Only read for the original radar: after a search that kept targets, the enemy's search
        /// range replaces the alarm range.
        /// </summary>
        public bool ChangeRadiusAfterCatch;
        RaycastHit _rayRes;
        /// <summary>
        /// Mask with only bit 11 set, used for the line-of-sight raycasts in
        /// ExcludeElementIfInNeed.
        /// </summary>
        private LayerMask _obsMask = 1 << 11;
        /// <summary>
        /// 对搜索到的目标的排除规则
        /// </summary>
        [Tooltip("对搜索到的目标的排除规则")]
        public List<RadarDetecter.RuleOfExclude> ExcludeElementsRules = new List<RadarDetecter.RuleOfExclude>();
        /// <summary>
        /// Scratch lists holding the exclusion candidates, so the result lists are not changed
        /// while they are being walked by index.
        /// </summary>
        private List<GameObject> toBeExcludedObj = new List<GameObject>();
        private List<float> toBeExcludedDis = new List<float>();
        /// <summary>
        /// 结果列表
        /// </summary>
        public List<GameObject> TargetObjList = new List<GameObject>();

        /// <summary>
        /// 结果距离列表
        /// </summary>
        [HideInInspector]
        public List<float> TargetDisList = new List<float>();
        /// <summary>
        /// Tells whether the previous search left no targets. Starts true, so the first search
        /// counts as coming after an empty one.
        /// </summary>
        protected bool m_LastTargetIsEmpty = true;
        public enum TargetPosOfSearch 
        {
            AtAvaOwnerPos,          // 搜索Ava自身周围
            AtSpecificPos           // 搜索指定位置周围
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // Sets the minimum gap between searches. Example: a search that finishes at t=5.0
            // makes OnUpdate fail until t=5.2.
            CDTime = 0.2f;
        }

        public override void OnStart()
        {
            base.OnStart();

            // 搜索开始时, 首先向雷达分配搜索指令
            IsRadarRunning = false;
            if (UseDefRadar)
            { 
                m_CurRadar = MyBehavAva.MyRadar;
            }
            else
            {   
                // Any index outside SubRadarList throws here.
                m_CurRadar = MyBehavAva.SubRadarList[SubRadarIndex];
            }

            if (IsForOriRadar)
            {
                // With neither an enemy nor an automata, AssignedLayerMask keeps its inspector
                // value and only the radius is replaced.
                if (MyEnemy)
                {
                    if (!IfIgnoreAmAsEnemyOriRadar)
                    {
                        // Mask with bits 10 and 15 set. IfIgnoreAmAsEnemyOriRadar drops bit 15.
                        AssignedLayerMask = (1 << 10) + (1 << 15);
                    }
                    else
                    {
                        AssignedLayerMask = (1 << 10);
                    }
                }
                else if (MyAutomata)
                {
                    AssignedLayerMask = (1 << 12);
                }
                AssignedRadius = MyBehavAva.AlarmRange;
                if (ChangeRadiusAfterCatch)
                {
                    // TargetObjList is a field and is not cleared at the start, so this sees what
                    // the last search left after filtering.
                    if (TargetObjList.Count != 0 && MyEnemy)
                    {
                        AssignedRadius = MyEnemy.SearchRange;
                    }
                }
                // The original radar always gets a cap of one result, whatever IfLimitResultNum
                // and MaxNumOfResult say.
                m_CurRadar.AssignSearchData(AssignedLayerMask, AssignedRadius, 1);
            }
            else
            {
                if (!IfLimitResultNum)
                {
                    m_CurRadar.AssignSearchData(AssignedLayerMask, AssignedRadius);
                }
                else
                {
                    m_CurRadar.AssignSearchData(AssignedLayerMask, AssignedRadius, MaxNumOfResult);
                }
            }

            // 额外搜索规则
            m_CurRadar.ExtraSearchRule = ExtraRule;
            // 排除规则
            m_CurRadar.ExcludeElementsRules = ExcludeElementsRules;
        }

        public override TaskStatus OnUpdate()
        {
            // A missing or disabled radar fails the task at once, before any search is started.
            if(m_CurRadar == null ||!m_CurRadar.isActiveAndEnabled)
            {
                return TaskStatus.Failure;
            }

            // 如果指定搜索位置时传入的点丢失
            if (SearchPos == TargetPosOfSearch.AtSpecificPos && TargetSearchPos == null)
            {
                return TaskStatus.Failure;
            }

            // An enemy that is forced to know the player succeeds without searching.
            if (MyEnemy && MyEnemy.ForceToKnowPlayer)
            {
                return TaskStatus.Success;
            }

            // A stored result that is not Running is recomputed from the current list. This keeps
            // the status matching the list even when ClearSearchedTarget has emptied it since the
            // last callback.
            if (AvaTaskResult != BehavAvatar.BtTaskResult.None)
            {
                if (AvaTaskResult == BehavAvatar.BtTaskResult.Running)
                {
                    return ReturnTaskResult();
                }
                else
                {
                    if (TargetObjList.Count > 0)
                    {
                        AvaTaskResult = BehavAvatar.BtTaskResult.Success;
                    }
                    else
                    {
                        AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
                    }
                }
                return ReturnTaskResult();
            }

            //进入CD则不再执行
            if (IsInCD)
            {
                // The cooldown ends only once CDTime has passed since the last callback. Until
                // then the task fails without searching.
                if (Time.time < m_LastFinishTime + CDTime)
                {
                    return TaskStatus.Failure;
                }
                else
                {
                    IsInCD = false;
                }
            }
            // 开始搜索
            if (!IsRadarRunning)
            {
                // Running is stored after the search is launched. If the radar calls back during
                // StartSearchingTarget, the Success or Failure it writes is replaced by Running,
                // and the next OnUpdate recomputes it from the list.
                RunRadarForOnceSearch();
                AvaTaskResult = BehavAvatar.BtTaskResult.Running;
            }
            
            return ReturnTaskResult();
        }

        /// <summary>
        /// 把雷达本体传送到指定位置并执行一次搜索动作
        /// </summary>
        public virtual void RunRadarForOnceSearch()
        {
            // Set before the radar is moved and started, so OnUpdate will not launch a second
            // search while this one is pending.
            IsRadarRunning = true;
            // 将雷达移动到目标点
            switch (SearchPos) 
            {
                case TargetPosOfSearch.AtAvaOwnerPos:
                    m_CurRadar.transform.position = MyBehavAva.transform.position;
                    break;
                case TargetPosOfSearch.AtSpecificPos:
                    // Uses the transform's current position at launch time; the radar is not moved
                    // again if that transform moves later.
                    m_CurRadar.transform.position = TargetSearchPos.Value.position;
                    break;
            }

            // 清除雷达的事件，以免在一次新的搜索结束后被加多次结果监听
            m_CurRadar.ClearMyEvent();
            // 更新监听
            m_CurRadar.UpdateTargetEvent += new RadarDetecter.UpdateTargetListHandle(GetSearchResult);
            // 开始搜索
            m_CurRadar.StartSearchingTarget();
        }
        /// <summary>
        /// radar搜索结束后的回调函数
        /// </summary>
        protected virtual void GetSearchResult(List<GameObject> targetObjList, List<float> disList)
        {
            
            // 获取搜索到的结果
            if (TargetObjList != null && TargetObjList.Count != 0)
            {
                // This checks the list before it is overwritten, so the flag describes the
                // previous search, not this one.
                m_LastTargetIsEmpty = false;
            }
            else
            {
                m_LastTargetIsEmpty = true;
            }
            TargetObjList.Clear();
            TargetDisList.Clear();
            // The radar's lists are copied item by item, so the filtering below does not change
            // the lists the radar passed in.
            foreach (GameObject targetObj in targetObjList)
            {
                TargetObjList.Add(targetObj);
            }
            foreach (float dis in disList)
            {
                TargetDisList.Add(dis);
            }

            // 按条件排除搜索结果
            ExcludeElementIfInNeed();

            // 对检测结果的分类
            if (EnemyCheckRes != null)
                EnemyCheckRes.Value = false;
            // The null check in the loop condition skips the whole scan when no enemy flag is
            // bound.
            for (int i = 0; i < TargetObjList.Count && EnemyCheckRes != null; i++)
            {
                if (TargetObjList[i].GetComponent<Enemy>())
                {
                    EnemyCheckRes.Value = true;
                }
            }

            if (PlayerCheckRes != null)
                PlayerCheckRes.Value = false;

            // AutomataCheckRes is only reset to false here and is never set to true.
            if(AutomataCheckRes != null)
                AutomataCheckRes.Value = false;
            for (int i = 0; i < TargetObjList.Count && PlayerCheckRes!=null; i++)
            {
                if (TargetObjList[i].GetComponent<Player>())
                {
                    PlayerCheckRes.Value = true;
                }
            }
            MyBT.SetVariableValue("SearchedObjList", TargetObjList);
            MyBT.SetVariableValue("SearchedObjDisList", TargetDisList);
            // 如果是ava原始雷达，则发布到ava身上
            if (!m_CurRadar.IsSubRadar)
            {
                // The avatar gets the radar's raw lists, not the filtered TargetObjList.
                MyBehavAva.OnFoundTargetByRadar(targetObjList, disList);
            }

            if (TargetObjList.Count > 0)
            {
                AvaTaskResult = BehavAvatar.BtTaskResult.Success;
                // 敌人找到自身目标，通知附近其他敌人
                if (MyEnemy)
                { 
                    // Nearby enemies are told only when at least one target is left after
                    // filtering.
                    MyEnemy.FindByBTToTirggerNearby();
                }
            }
            else
            {
                AvaTaskResult = BehavAvatar.BtTaskResult.Failure;
            }

            // The callback ends the search and starts the cooldown, which OnUpdate checks against
            // CDTime.
            IsRadarRunning = false;
            m_LastFinishTime = Time.time;
            IsInCD = true;
        }

        /// <summary>
        /// Applies the ID rules first, then the optional line-of-sight check. Each pass collects
        /// candidates and then removes them from both result lists.
        /// </summary>
        protected virtual void ExcludeElementIfInNeed()
        {
            toBeExcludedObj.Clear();
            toBeExcludedDis.Clear();
            // 如果指定排除同一派系的敌人或无人机
            if (IfExceptSameIDEnemyOrAm)
            {
                if (MyEnemy)
                {
                    for (int i = 0; i < TargetObjList.Count; i++)
                    {
                        // Only targets that have the same enemy ID as this enemy are marked;
                        // players and automata stay.
                        if (TargetObjList[i].GetComponent<Enemy>() 
                            && TargetObjList[i].GetComponent<Enemy>().EnermyID == MyEnemy.EnermyID)
                        {
                            toBeExcludedObj.Add(TargetObjList[i]);
                            toBeExcludedDis.Add(TargetDisList[i]);
                        }
                    }
                }
                else if(MyAutomata)
                {
                    for (int i = 0; i < TargetObjList.Count; i++)
                    {
                        if (TargetObjList[i].GetComponent<Automata>() 
                            && TargetObjList[i].GetComponent<Automata>().AutomataID == MyAutomata.AutomataID)
                        {
                            toBeExcludedObj.Add(TargetObjList[i]);
                            toBeExcludedDis.Add(TargetDisList[i]);
                        }
                    }
                }
            }
            // 如果只指定某种ID的敌人或无人机
            if (IfOnlyTargetIDEnemyOrAm)
            {
                // idOfSearch is not reset for each target. A target with neither component is
                // judged by the ID of the last enemy or automata before it, or by 0 if there was
                // none.
                int idOfSearch = 0;
                for (int i = 0; i < TargetObjList.Count; i++)
                {
                    if (TargetObjList[i].GetComponent<Enemy>())
                    {
                        idOfSearch = TargetObjList[i].GetComponent<Enemy>().EnermyID;
                    }
                    else if(TargetObjList[i].GetComponent<Automata>())
                    {
                        idOfSearch = TargetObjList[i].GetComponent<Automata>().AutomataID;
                    }
                    // An empty TargetEnemyOrAmIDList marks every target, players included.
                    if (!TargetEnemyOrAmIDList.Contains(idOfSearch))
                    {
                        toBeExcludedObj.Add(TargetObjList[i]);
                        toBeExcludedDis.Add(TargetDisList[i]);
                    }
                }
            }
            // 只检测部分ID敌人的情况下, 则不管玩家(即只针对敌人)
            if (IfTargetIDEnemy)
            {
                int idOfSearch = 0;
                for (int i = 0; i < TargetObjList.Count; i++)
                {
                    if (TargetObjList[i].GetComponent<Enemy>())
                    {
                        idOfSearch = TargetObjList[i].GetComponent<Enemy>().EnermyID;
                    }
                    else if (TargetObjList[i].GetComponent<Player>())
                    {
                        // Players are skipped, so this rule only removes enemies whose ID is
                        // missing from the list. Other objects keep the last ID seen.
                        continue;
                    }
                    if (!TargetEnemyOrAmIDList.Contains(idOfSearch))
                    {
                        toBeExcludedObj.Add(TargetObjList[i]);
                        toBeExcludedDis.Add(TargetDisList[i]);
                    }
                }
            }
            for (int i = 0; i < toBeExcludedObj.Count; i++)
            {
                // Objects are removed by reference, and distances by value. Each call removes the
                // first element equal to the candidate.
                TargetObjList.Remove(toBeExcludedObj[i]);
            }
            for (int i = 0; i < toBeExcludedDis.Count; i++)
            {
                TargetDisList.Remove(toBeExcludedDis[i]);
            }
            toBeExcludedObj.Clear();
            toBeExcludedDis.Clear();

            // 仅第一次 需要射线判断结果
            if (m_LastTargetIsEmpty && NeedRayCondFirstTime)
            {
                for (int i = 0; i < TargetObjList.Count; i++)
                {
                    // The ray runs from the avatar to each target and stops at the target's
                    // distance, so obstacles behind the target are not hit.
                    RaycastHit[] rayhits = Physics.RaycastAll(MyBehavAva.transform.position, TargetObjList[i].transform.position - MyBehavAva.transform.position, Vector3.Distance(MyBehavAva.transform.position, TargetObjList[i].transform.position), _obsMask);
                    for (int j = 0; j < rayhits.Length; j++)
                    {
                        // Every hit tagged TerrainObs adds the target again, so one target can be
                        // queued several times.
                        if (rayhits[j].collider.CompareTag("TerrainObs"))
                        {
                            toBeExcludedObj.Add(TargetObjList[i]);
                            toBeExcludedDis.Add(TargetDisList[i]);
                        }
                    }
                }
                for (int i = 0; i < toBeExcludedObj.Count; i++)
                {
                    TargetObjList.Remove(toBeExcludedObj[i]);
                }
                for (int i = 0; i < toBeExcludedDis.Count; i++)
                {
                    TargetDisList.Remove(toBeExcludedDis[i]);
                }
            }
        }

        /// <summary>
        /// 修改搜索的目标，先清除已经存储的数据，保证搜索一次只指定一个
        /// </summary>
        protected void ClearSearchedTarget()
        {
            // Empties the results and publishes the empty lists to the tree variables and to the
            // avatar.
            TargetObjList.Clear();
            TargetDisList.Clear();
            MyBT.SetVariableValue("SearchedObjList", TargetObjList);
            MyBT.SetVariableValue("SearchedObjDisList", TargetDisList);
            MyBehavAva.OnFoundTargetByRadar(TargetObjList, TargetDisList);
        }

    }

}
