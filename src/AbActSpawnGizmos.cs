/*
 * Spawns pooled gizmo prefabs at a position taken from a passive ability's trigger context, the
 * owner's target, or an assigned transform, optionally scattered around that point inside the
 * owner's dungeon room. CheckSpecificExtraCond resolves m_spawnedPos, and m_StartPos when
 * scattering. ExecuteAction then picks the count and spawns either all at once or one per
 * SpawnBreakTime in a coroutine. Each gizmo goes through the same steps: optional effect, random
 * prefab pick, placement, owner link, type-specific init, render sort, and its first post-spawn
 * call. Virtual hooks before and after each spawn let subclasses add steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AbActSpawnGizmos : BasicAbAction
{
    /// <summary>
    /// 这里的Gizmos只包括基础的瓦片、怪物、陷阱等
    /// 不包括UI和机关，机关类的Gizmos需要独特的预制体等
    /// </summary>

    //基础参数
    [HeaderAttribute("SpawnGizmos")]
    [Tooltip("Giz直接指定的生成位置（非被动情况）")]
    public Transform AssignedSpawnPos;

    [Tooltip("Giz被动生成的起点类型")]
    public SpawnPosByPAb SpawnPosForPAb;
    public enum SpawnPosByPAb
    {
        AtProPos, AtKilledAva, AtOwnerPos, AtHittedAvaPos,
        AtBehAvaOwnerTargetPos, RandomPosInRoom, AssignedPos
    }

    [Tooltip("是否在起点周围随机选取一点")]
    public bool IfRandomSelectPosAroundStartPos;
    [Tooltip("若范围内随机取点，半径")]
    public float RandomRadius = 3;

    [Tooltip("生成Giz的方式")]
    public TypeOfSpawn SpawnType;
    public enum TypeOfSpawn { AllAtSameTime, OneByOne}

    [Tooltip("Gizmos Prefab")]
    public List<GameObject> GizObjList = new List<GameObject>();

    [Tooltip("一次生成的Giz数量")]
    public int SpawnBaseNum = 1;
    /// <summary>
    /// Count used on the latest execute, taken from SpawnBaseNum or the random range and raised to
    /// at least 1.
    /// </summary>
    protected int m_FinalSpawnNum = 1;
    [Tooltip("生成每个Giz的间隔时间(针对OneByOne)")]
    public float SpawnBreakTime = 0.1f;

    [Tooltip("生成Giz的初始化方式")]
    public TypeOfInitSpawnedGiz InitSpawnedGizType;
    public enum TypeOfInitSpawnedGiz { ByPieces, ByThrowedType, ByCustomed}

    [Tooltip("是否在基数附近随机生成量")]
    public bool IfRandomSpawnNumOnce;
    [Tooltip("随机数量下限")]
    public int MinRandomNum;
    [Tooltip("随机数量上限")]
    public int MaxRandomNum;

    //位置相关
    protected Vector3 m_spawnedPos;
    /// <summary>
    /// Centre for random scatter. Further gizmos draw fresh points around it rather than around the
    /// previous gizmo, so they do not drift away from the source.
    /// </summary>
    protected Vector3 m_StartPos;

    //Giz相关
    protected List<BasicGizmos> m_SpawnedGizList = new List<BasicGizmos>();
    /// <summary>
    /// The gizmo currently being set up, read by AssignGizRenderSort. The list above is cleared by
    /// SpawnGizmosByOnce, while the one-by-one coroutine appends to it without clearing.
    /// </summary>
    protected BasicGizmos SpawnedGizThisTime;

    //特效相关
    [HeaderAttribute("特效相关")]
    [Tooltip("是否拥有生成时特效")]
    public bool IfHasSpawnEffect;

    [Tooltip("特效是否需要跟随")]
    public bool IfEffectTrack;

    [Tooltip("生成Gizmos时的特效")]
    public GameObject EffectPreOnSpawn;
    protected EffectAnimObj m_EffectOnGizSpawn;

    [Tooltip("Giz渲染排序")]
    public TypeOfGizRenderSort GizRenderSortType;

    [Tooltip("生成特效渲染排序")]
    public TypeOfGizRenderSort EffectRenderSortType;
    /// <summary>
    /// AtTop maps to sort order 550, AtGround to 0, and CoverOwner to five above the owner's base
    /// sprite.
    /// </summary>
    public enum TypeOfGizRenderSort {AtTop, CoverOwner, AtGround, }


    //音效相关
    [HeaderAttribute("音效相关")]
    [Tooltip("音效预制体")]
    public GameObject SFXPre;



    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        // Clamps SpawnBaseNum into 1 to 20, so 0 becomes 1 and 35 becomes 20.
        if(SpawnBaseNum <= 0)
        {
            SpawnBaseNum = 1;
        }
        if(SpawnBaseNum > 20)
        {
            SpawnBaseNum = 20;
        }

        if(MaxRandomNum <= 0)
        {
            MaxRandomNum = 1;
        }
        // Keeps the random range non-empty. With MaxRandomNum 3 and MinRandomNum 5, min becomes 2,
        // so the later Random.Range(2, 4) yields 2 or 3.
        if(MinRandomNum >= MaxRandomNum)
        {
            MinRandomNum = MaxRandomNum - 1;
        }
        
    }


    protected override bool CheckSpecificExtraCond()
    {
        bool Cdt = true;

        if(GizObjList.Count == 0)
        {
            Cdt = false;
        }

        // With a related passive ability, the position comes from its trigger data and Cdt takes
        // the result of SetSpanwPos.
        if(RelativePAb)
        {
            Cdt = SetSpanwPos();
        }
        else if(SpawnPosForPAb == SpawnPosByPAb.AtBehAvaOwnerTargetPos)
        {
            // Without a passive ability, the target of an enemy or automata owner is used. The
            // enemy is checked first, and a missing target fails the check.
            if(MyEnemy == null && MyAutomata == null)
            {
                Cdt = false;
            }
            else
            {
                if (MyEnemy)
                {
                    if (MyEnemy.TargetAvatar)
                    {
                        m_spawnedPos = MyEnemy.TargetAvatar.transform.position;
                    }
                    else
                    {
                        Cdt = false;
                    }
                }
                else if (MyAutomata)
                {
                    if (MyAutomata.TargetAvatar)
                    {
                        m_spawnedPos = MyAutomata.TargetAvatar.transform.position;
                    }
                    else
                    {
                        Cdt = false;
                    }
                }
            }

        }
        else
        {
            // Every other setting falls back to AssignedSpawnPos, which must be set.
            if (AssignedSpawnPos == null)
            {
                Cdt = false;
            }
            else
            {
                m_spawnedPos = AssignedSpawnPos.position;
            }
        }

        // Scattering needs the owner's dungeon room. The resolved point becomes m_StartPos, and a
        // random ground point within RandomRadius of it becomes the spawn position.
        if(Cdt && IfRandomSelectPosAroundStartPos)
        {
            if(MyAvaOwner.RelativeDungRoom)
            {
                m_StartPos = m_spawnedPos;
                m_spawnedPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(m_spawnedPos, RandomRadius, 0f);
            }
            else
            {
                Cdt = false;
            }
        }

        return Cdt;
    }

    //对于一些长周期技能，需要动态设置位置
    protected void ResetPosForLongTimeAbility()
    {
        // Repeats the position lookup of CheckSpecificExtraCond without failing: when a source is
        // missing, the previous m_spawnedPos stays. Scattering also resets m_StartPos to the
        // refreshed source.
        if (RelativePAb)
        {
            SetSpanwPos();
        }
        else if (SpawnPosForPAb == SpawnPosByPAb.AtBehAvaOwnerTargetPos)
        {
            if (MyEnemy != null || MyAutomata != null)
            {
                if (MyEnemy)
                {
                    if (MyEnemy.TargetAvatar)
                    {
                        m_spawnedPos = MyEnemy.TargetAvatar.transform.position;
                    }
                }
                else if (MyAutomata)
                {
                    if (MyAutomata.TargetAvatar)
                    {
                        m_spawnedPos = MyAutomata.TargetAvatar.transform.position;
                    }
                }
            }

        }
        else
        {
            if (AssignedSpawnPos != null)
            {
                m_spawnedPos = AssignedSpawnPos.position;
            }
        }

        if (IfRandomSelectPosAroundStartPos)
        {
            if (MyAvaOwner.RelativeDungRoom)
            {
                m_StartPos = m_spawnedPos;
                m_spawnedPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(m_spawnedPos, RandomRadius, 0f);
            }
        }
    }

    protected virtual bool SetSpanwPos()
    {
        // Returns false when the trigger type does not supply the needed object, for example
        // AtProPos under an OnOwnerDmgAva trigger. Cases not listed, such as
        // AtBehAvaOwnerTargetPos, keep the previous position and return true.
        switch (SpawnPosForPAb)
        {
            case SpawnPosByPAb.AtProPos:
                if(RelativePAb.TriggerActionType != 
                    BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva && 
                    RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle)
                {
                    return false;
                }
                m_spawnedPos = ProWhichHitTarget.transform.position;
                break;
            case SpawnPosByPAb.AtHittedAvaPos:
                if(RelativePAb.TriggerActionType != 
                    BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva && 
                    RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva)
                {
                    return false;
                }
                m_spawnedPos = AvaOwnerAtked.transform.position;

                break;
            case SpawnPosByPAb.AtOwnerPos:
                m_spawnedPos = MyAvaOwner.transform.position;
                break;
            case SpawnPosByPAb.AtKilledAva:
                if(RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy)
                {
                    return false;
                }

                if(!EnemyWhoPlayerKilled)
                {
                    return false;
                }              
                m_spawnedPos = EnemyWhoPlayerKilled.transform.position;
                break;

            case SpawnPosByPAb.RandomPosInRoom:
                // Sets the scatter flag on the component itself, so it stays on for later
                // executes, and the owner's position becomes the scatter centre.
                IfRandomSelectPosAroundStartPos = true;
                m_spawnedPos = MyAvaOwner.transform.position;
                break;
            case SpawnPosByPAb.AssignedPos:
                m_spawnedPos = AssignedSpawnPos.position;
                break;
        }

        return true;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // When the related enemy ability forces facing its target, the position is looked up again
        // at execute time instead of reusing the one from the check.
        if(RelativeEnemyAb && RelativeEnemyAb.IfForceFaceToTarget)
        {
            ResetPosForLongTimeAbility();
        }
        
        if(IfRandomSpawnNumOnce)
        {
            // The integer Random.Range excludes its upper bound, so the +1 makes MaxRandomNum
            // reachable: min 1 and max 3 yield 1, 2 or 3.
            m_FinalSpawnNum = Random.Range(MinRandomNum, MaxRandomNum + 1);
        }
        else
        {
            m_FinalSpawnNum = SpawnBaseNum;
        }

        if(m_FinalSpawnNum < 1)
        {
            m_FinalSpawnNum = 1;
        }

        switch (SpawnType)
        {
            case TypeOfSpawn.AllAtSameTime:
                SpawnGizmosByOnce();
                break;
            case TypeOfSpawn.OneByOne:
                StartCoroutine(BreakSpawnGizmosOneByOne());
                break;
        }
    }

    protected virtual void BeforeSpawnAGizmos()
    {
         
    }

    protected virtual void SpawnEffectAtGizSpawnPos()
    {
        if(IfHasSpawnEffect)
        {
            // An effect loaded under the prefab's name is preferred, with the prefab itself as
            // fallback.
            GameObject tarPre = EffectLoader.GetEffectObj(EffectPreOnSpawn.name);
            tarPre = tarPre ? tarPre : EffectPreOnSpawn;

            m_EffectOnGizSpawn = MainLevelScene.EffectPool.Spawn(tarPre).GetComponent<EffectAnimObj>();

            m_EffectOnGizSpawn.transform.position = m_spawnedPos;

            int renderSort = 0;
            switch (EffectRenderSortType)
            {
                case TypeOfGizRenderSort.AtTop:
                    renderSort = 550;
                    break;
                case TypeOfGizRenderSort.AtGround:
                    renderSort = 0;
                    break;
                case TypeOfGizRenderSort.CoverOwner:
                    renderSort = MyAvaOwner.BaseSprite.sortingOrder + 5;
                    break;
            }
            m_EffectOnGizSpawn.AssignSpriteRenderSort(renderSort);

            if (IfEffectTrack)
            {
                // Tracking follows AssignedSpawnPos when set, otherwise this component's
                // transform.
                m_EffectOnGizSpawn.StarttoFollowTrans(AssignedSpawnPos ? AssignedSpawnPos : transform);
            }
        }
    }

    protected virtual void AssignGizRenderSort()
    {
        if(SpawnedGizThisTime)
        {
            int renderSort = 0;
            switch (GizRenderSortType)
            {
                case TypeOfGizRenderSort.AtTop:
                    renderSort = 550;
                    break;
                case TypeOfGizRenderSort.AtGround:
                    renderSort = 0;
                    break;
                case TypeOfGizRenderSort.CoverOwner:
                    renderSort = MyAvaOwner.BaseSprite.sortingOrder + 5;
                    break;
            }
            SpawnedGizThisTime.UpdateSpriteRenderSort(renderSort);
        }
    }

    protected virtual void AfterSpawnAGizmos()
    {
         
    }

    protected virtual bool CheckContiSpawnGizCdt()
    {
        bool Cdt = true;
        // A new scatter point is drawn around m_StartPos before every gizmo, including the first,
        // which replaces the point chosen in CheckSpecificExtraCond.
        if (Cdt && IfRandomSelectPosAroundStartPos)
        {
            if (MyAvaOwner.RelativeDungRoom)
            {
                m_spawnedPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(m_StartPos, RandomRadius, 0f);
            }
            else
            {
                Cdt = false;
            }
        }
        return Cdt;
    }

    protected virtual void SpawnGizmosByOnce()
    {
        m_SpawnedGizList.Clear();

        // Stops at the first failed condition, so later gizmos are not attempted. The sound then
        // plays once, at the last position.
        for (int i = 0; i < m_FinalSpawnNum; i++)
        {
            if(!CheckContiSpawnGizCdt())
            {
                break;
            }

            BeforeSpawnAGizmos();

            SpawnEffectAtGizSpawnPos();

            int randomIndex = Random.Range(0, GizObjList.Count);

            SpawnedGizThisTime = MainLevelScene.Instance.GizmosPool.Spawn(GizObjList[randomIndex]).GetComponent<BasicGizmos>();
            SpawnedGizThisTime.transform.position = m_spawnedPos;

            SpawnedGizThisTime.InitGizOnGetRelatedObj(MyAvaOwner);

            InitSpawnedGizmos(SpawnedGizThisTime);

            m_SpawnedGizList.Add(SpawnedGizThisTime);

            AfterSpawnAGizmos();

            AssignGizRenderSort();
            SpawnedGizThisTime.FirstFuncAfterSpawned();
        }

        if (SFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(SFXPre, m_spawnedPos);
        }
    }

    protected virtual IEnumerator BreakSpawnGizmosOneByOne()
    {
        for (int i = 0; i < m_FinalSpawnNum; i++)
        {
            // Here a failed condition skips only this gizmo and moves on without waiting.
            if (!CheckContiSpawnGizCdt())
            {
                continue;
            }

            BeforeSpawnAGizmos();

            SpawnEffectAtGizSpawnPos();

            int randomIndex = Random.Range(0, GizObjList.Count);

            // Refreshing here overwrites the scatter point drawn above. With scattering on,
            // ResetPosForLongTimeAbility draws its own point around the refreshed source.
            ResetPosForLongTimeAbility();

            SpawnedGizThisTime = MainLevelScene.Instance.GizmosPool.Spawn(GizObjList[randomIndex]).GetComponent<BasicGizmos>();
            SpawnedGizThisTime.transform.position = m_spawnedPos;

            SpawnedGizThisTime.InitGizOnGetRelatedObj(MyAvaOwner);

            InitSpawnedGizmos(SpawnedGizThisTime);

            m_SpawnedGizList.Add(SpawnedGizThisTime);

            AfterSpawnAGizmos();

            AssignGizRenderSort();
            SpawnedGizThisTime.FirstFuncAfterSpawned();

            if (SFXPre)
            {
                AudioManager.PlaySoundEffectWithOverride(SFXPre, m_spawnedPos);
            }

            // The wait follows each spawn, so the first gizmo appears at once, and N gizmos take N
            // waits in all, the last one after the final spawn.
            yield return new WaitForSeconds(SpawnBreakTime);
        }

    }

    protected virtual void InitSpawnedGizmos(BasicGizmos giz)
    {
        giz.IfFromSpawn = true;

        // ByCustomed gets no extra init here. The other two types need a PiecesGizmos component on
        // the gizmo.
        switch(InitSpawnedGizType)
        {
            case TypeOfInitSpawnedGiz.ByPieces:
                giz.GetComponent<PiecesGizmos>().InitPieceByGizmos(m_spawnedPos, Vector3.zero);
                break;
            case TypeOfInitSpawnedGiz.ByThrowedType:
                giz.GetComponent<PiecesGizmos>().InitThrowedTypeGiz(MyAvaOwner);
                break;
        }
    }

}
