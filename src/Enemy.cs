/*
 * Runs a pooled enemy on top of BehavAvatar. On spawn it binds itself to the enemy pool and caches
 * two shared lists from its behavior tree. InitAvatar then loads stats by EnermyID, fills shield
 * and structure to their maxima and sets up navigation, tree, radar and abilities. GetReadyToWork
 * starts the tree only when the agent is on the NavMesh. Room and spawn-source links are set by
 * the Assign methods and torn down in EnterDyingInLogic. A hit can force awareness of the player
 * by writing the player into the tree's searched lists for a short time, and the range cautioner
 * passes that alert to nearby enemies.
 */
using BehaviorDesigner.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : BehavAvatar
{
    [Header("Enemy相关")]

    public int EnermyID;

    [HideInInspector]
    public TotalClassOfEnemy EnemyTotalClass;

    [Tooltip("敌人强度类型")]
    public StrengthOfEnemy EnemyStrengthClass;

    [Tooltip("Enemy形象分类")]
    public ImageClassOfEnemy EnemyImageClass;

    [Tooltip("所拥有的Ability list")]
    public List<EnemyAbility.BasicEnemyAbility> MyAbilityList;

    [HideInInspector]
    public DotFromPlayer FlameDotBuff;
    [HideInInspector]
    public int FlameDotLayers;

    [HideInInspector]
    public bool ForceToKnowPlayer
    {
        get { return m_ForceToKnowPlayer; }
        set { m_ForceToKnowPlayer = value; }
    }

    [HideInInspector]
    public RoomActions.SpawnSpecificWaveEnemy SpawnSourceRoomAct;
    [HideInInspector]
    public AbActSpawnEnemy SpawnSourceAbAct;

    [Header("")]
    [Tooltip("")]
    public bool ActiveAfterHit;
    /// <summary>
    /// Backing field for ForceToKnowPlayer. TriggerByOutside sets it true, and it is cleared on
    /// spawn and when the awareness coroutine finishes.
    /// </summary>
    protected bool m_ForceToKnowPlayer;
    [Header("")]
    [Tooltip("")]
    public RangeCaution RangeCautioner;

    /// <summary>
    /// Handle returned by SpdAdjuster.AddBuff in GetReadyToWork, kept so OnDespawned can remove
    /// that same buff.
    /// </summary>
    protected Buff m_TempSpdBuff;

    /// <summary>
    /// Seconds that ToActiveAfterHurt keeps the player in the searched lists; m_PassedTime adds up
    /// Time.deltaTime against this limit.
    /// </summary>
    protected float m_ActiveKeepTime = 2;
    [HideInInspector]
    public float SearchRange;
    [HideInInspector]
    public float CautionRange;

    protected EnemyDataDetail m_EnemyData;
    /// <summary>
    /// Looked up by variable name in OnSpawned; the as cast leaves this null if the tree has no
    /// such variable of this type.
    /// </summary>
    protected SharedGameObjectList m_SearchedObjList;
    /// <summary>
    /// Index-aligned with m_SearchedObjList: entry i holds the distance to object i, and
    /// ToActiveAfterHurt keeps both lists in step.
    /// </summary>
    protected SharedFloatList m_SearchObjDisList;


    public enum TotalClassOfEnemy
    {
        General,
        Boss,
        BossPartEnemy,
        TaskSpecial,
    }

    public enum StrengthOfEnemy
    {
        /// <summary>
        /// Numbering starts at 1, so Elite is 2, Boss is 3 and Null is 4.
        /// </summary>
        Normal = 1,
        Elite,
        Boss,
        Null,
    }

    //Mac: 机械
    //Bio: 生物
    //MacAndBio: 参半
    public enum ImageClassOfEnemy
    {
        Machanical,
        Biological,
        MacAndBio,
        Null, 
    }

    public enum JobOfEnemy
    {
        Null = 0,
        LightMelee, HeavyMelee, LightRange, HeavyRange, Tank, FireSupport, FuncSupport,
        ConsumableT1,
        ConsumableT2,
        ConsumableT3,
    }

    /// <summary>
    /// Runs on every pool spawn and resets the total class to General, so any other class has to be
    /// assigned after this.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        MySpawnPool = MainLevelScene.Instance.EnemyPool;
        ClassType = TypeOfClass.Enemy;
        gameObject.layer = 12;
        EnemyTotalClass = TotalClassOfEnemy.General;
        ForceToKnowPlayer = false;

        m_SearchedObjList = MyBT.GetVariable("SearchedObjList") as SharedGameObjectList;
        m_SearchObjDisList = MyBT.GetVariable("SearchedObjDisList") as SharedFloatList;
    }

    /// <summary>
    /// Clears per-life state so a reused instance starts clean. If m_CoroActive were not nulled,
    /// TriggerByOutside would never start a new awareness coroutine after reuse.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        RelativeDungRoom = null;

        if (SpdAdjuster.Adjuster)
        {
            SpdAdjuster.RemoveBuff(m_TempSpdBuff, this);
        }

        BehavAvaWorkState = WorkStateOfBehavAva.Inactive;
        if (m_CoroActive != null)
            StopCoroutine(m_CoroActive);
        m_CoroActive = null;
        m_PassedTime = 0;
    }

    public override void InitAvatar()
    {
        base.InitAvatar();
        InitEnemyData();
        // Set only after InitEnemyData has finished the whole setup chain.
        CharacterInitCompleted = true;
    }


    protected virtual void InitEnemyData()
    {
        m_EnemyData = EnemyData.GetEnemyDataByID(EnermyID);

        // An ID of 0 counts as no data row, so the ranges, speeds and maxima already on the prefab
        // are kept.
        if (m_EnemyData.ID != 0)
        {
            AlarmRange = m_EnemyData.AlarmRange;
            StartAttackingRange = m_EnemyData.StartAtkRange;
            StopDistance = m_EnemyData.StopDistance;

            OriMoveSpeed = m_EnemyData.MoveSpd;
            TowardSpeed = m_EnemyData.TowardSpd;
            OriAimRotateSpd = m_EnemyData.AimRotateSpd;

            MaxShieldValue = m_EnemyData.MaxShieldV;
            MaxStructValue = m_EnemyData.MaxStructV;

            ShieldDmgVoidRate = m_EnemyData.DmgVoidRate;

            SearchRange = m_EnemyData.SearchRange;
            CautionRange = m_EnemyData.CautionRange;
        }

        InitDetectData();

        // Current and max values restart from the maxima on every init. The original damage-void
        // rate is zeroed whatever the data says.
        StructValue = MaxStructValue;
        CurMaxStructV = MaxStructValue;
        ShieldValue = MaxShieldValue;
        CurMaxShieldV = MaxShieldValue;
        OriDamageVoidRate = 0;

        CurAimRotateSpd = OriAimRotateSpd;
        CurMoveSpeed = OriMoveSpeed;
        CurDamageVoidRate = OriDamageVoidRate;

        // Only Normal enemies turn the check off; Elite and Boss keep the value they already had.
        if (EnemyStrengthClass == StrengthOfEnemy.Normal)
        {
            IfCheckBehavLimImmune = false;
        }

        // These hit-back timings are the same for every enemy and are set before
        // CheckFinalResistHitBackRate runs.
        m_ImmuneHitBackTime = 2.2f;
        m_TimeForCheckContinueHitBack = 1.8f;
        m_MaxContiHitBackTimes = 5;
        CheckFinalResistHitBackRate();

        InitMyIndieWeapon();
        AssignAvaToward(CharacterToward.Right);
        MyBattleInfoMng = BattleInfoShowMng.BIMInstance;

        // The radar uses AlarmRange, which was loaded from data above, so data loading must come
        // before this chain.
        InitNavData();
        InitMyBT();
        InitRadarAsDefault();
        InitMyAbilities();

        // The caution collider's size comes from CautionRange, taken from data when an ID row
        // exists.
        if (RangeCautioner)
        {
            RangeCautioner.InitCollider(CautionRange, this);
        }
    }

    public override void InitMyHpBar()
    {
        base.InitMyHpBar();

        // Spawns a bar only when bars are enabled, none exists yet and an anchor is set, so the
        // repeated calls from the Assign methods don't create duplicates.
        if (IfHasMyHPBar && !MyHPBar && HPBarPos)
        {
            MyBattleInfoMng.SpawnEnemyHPBar(this);
        }
    }

    public override void InitRadarAsDefault()
    {
        if (MyRadar == null)
            return;

        // Fixed mask value given to the radar. Its radius equals AlarmRange, so detection distance
        // follows the data row.
        LayerMask visudMask = 33792;
        float radius = AlarmRange;

        MyRadar.AssignSearchData(visudMask, radius, 1);
    }

    protected override void InitSpriteObjComponent()
    {
        base.InitSpriteObjComponent();
        EnemyAnimEvent = BodySprite.GetComponent<EnemyAnimEvent>();
        EnemyAnimEvent.Init(this);
        var m = BodyStruct;
    }

    public override void InitMyAbilities()
    {
        base.InitMyAbilities();
        // Null slots in the list are skipped here and in every other loop over MyAbilityList.
        for (int index = 0; index < MyAbilityList.Count; index++)
        {
            if (MyAbilityList[index])
                MyAbilityList[index].AssignRelativeObj(this);
        }
    }

    /// <summary>
    /// dr is used without a null check. The HP bar is shown only when the player is in the same
    /// room.
    /// </summary>
    public virtual void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        RelativeDungRoom = dr;
        RelativeDungRoom.CurRoomAliveEnemyList.Add(this);
        if (MainLevelScene.PlayerSc.RelativeDungRoom == RelativeDungRoom)
        {
            InitMyHpBar();
        }
    }

    /// <summary>
    /// Compares the player's room against RelativeDungRoom as it is already set, so the bar appears
    /// only if the room was assigned first.
    /// </summary>
    public virtual void AssignRoomActRelation(RoomActions.SpawnSpecificWaveEnemy roomAct)
    {
        SpawnSourceRoomAct = roomAct;
        if (MainLevelScene.PlayerSc.RelativeDungRoom == RelativeDungRoom)
        {
            InitMyHpBar();
        }
    }

    public virtual void AssignSummonAbAct(AbActSpawnEnemy abAct)
    {
        SpawnSourceAbAct = abAct;

        if (MainLevelScene.PlayerSc.RelativeDungRoom == RelativeDungRoom)
        {
            InitMyHpBar();
        }
    }

    public override void RemoveRoomRelation()
    {
        base.RemoveRoomRelation();

        if (RelativeDungRoom)
        {
            // The Contains check guards against the enemy having already been removed from the
            // room's alive list.
            if (RelativeDungRoom.CurRoomAliveEnemyList.Contains(this))
                RelativeDungRoom.CurRoomAliveEnemyList.Remove(this);

            RelativeDungRoom = null;
        }
    }

    /// <summary>
    /// Notifies the spawning room action once, then drops the link so a second call does nothing.
    /// </summary>
    public virtual void RemoveRoomActRelation()
    {
        if (SpawnSourceRoomAct)
        {
            SpawnSourceRoomAct.OnMyEnemyDie(this);
            SpawnSourceRoomAct = null;
        }
    }

    public virtual void RemoveAbActRelation()
    {
        if (SpawnSourceAbAct)
        {
            SpawnSourceAbAct.OnMyEnemyDie(this);
            SpawnSourceAbAct = null;
        }
    }

    public override void ActiveComponent()
    {
        base.ActiveComponent();

        ToggleSelfRigiCollider(true);
        ToggleSelfLogicCollider(true);

        if (BasePoint)
            BasePoint.gameObject.SetActive(true);
    }

    /// <summary>
    /// If the agent is off the NavMesh this returns early: the work state stays unchanged and the
    /// tree is not started.
    /// </summary>
    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();

        if (MyAgent && !MyAgent.isOnNavMesh)
        {
            Debug.Log("!!---------Enemy: " + this.name + " 不在NavMesh表面，准备失败");
            return;
        }

        ToggleMyAnimator(true);
        ToggleRenderSort(true);

        if (IndieWeaponObj)
        {
            IndieWeaponObj.EnterWork();
        }

        BehavAvaWorkState = WorkStateOfBehavAva.Working;
        ClearExeBTMainPartBanList();
        if (MyBT)
        {
            MyBT.enabled = true;
            MyBT.EnableBehavior();
        }

        // The tree is enabled but every behaviour is suspended straight away. The actual start is
        // left to DelayStartBehavTree, whose handle is kept in DelayStartBTCoro.
        SuspendAllBehaviour();
        DelayStartBTCoro = StartCoroutine(DelayStartBehavTree());
        InitMyOriginPAbOnPrefab();
        StartOnKeepAlivePAb();

        if (SpdAdjuster.Adjuster)
        {
            m_TempSpdBuff = SpdAdjuster.AddBuff(this);
        }
    }

    /// <summary>
    /// With directDespawn true the enemy dies in logic and goes straight back to the pool with no
    /// death sequence; with false it goes through Death instead.
    /// </summary>
    public virtual void RecycleByRecycleAction(bool directDespawn = true)
    {
        if (directDespawn)
        {
            SuspendAllBehaviour();
            DespawnAllBuff();
            EnterDyingInLogic();
            ToggleSelfLogicCollider(false);
            ToggleRenderSort(false);
            MySpawnPool.Despawn(transform);
        }
        else
        {
            Death();
        }
    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();

        if (IfHasMyHPBar && MyHPBar)
        {
            // The bar is shrunk before it is handed back to BattleInfoShowMng.
            MyHPBar.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
            BattleInfoShowMng.BIMInstance.DespawnEnemyHpBar(this);
            MyHPBar = null;
        }

        AvatarTotalState = TotalStateOfAvatar.Dead;
        BehavAvaWorkState = WorkStateOfBehavAva.Inactive;
        MainLevelScene.Instance.RemoveEnemy(this);

        PauseMyBt();
        BanExeBTMainPartGoList.Clear();

        if (MyAgent)
        {
            MyAgent.enabled = false;
        }

        BattleInfoShowMng.BIMInstance.DespawnEnemyPosTip(this);

        // The room-action and ability-action links are released only inside this block, so an
        // enemy with no room keeps its spawn sources un-notified.
        if (RelativeDungRoom)
        {
            RelativeDungRoom.OnMyEnemyDie(this);
            RemoveRoomRelation();
            RemoveRoomActRelation();
            RemoveAbActRelation();
        }

        for (int index = 0; index < MyAbilityList.Count; index++)
        {
            if (MyAbilityList[index])
                MyAbilityList[index].OnMyEnemyDie();
        }

        // The null-conditional skips this when no PlayerAimPos instance exists.
        PlayerAimPos.instance?.TryToRemoveEnemyWhenItDead(this);
    }

    /// <summary>
    /// Spawns the transport effect at the enemy's position, then does the same teardown as a direct
    /// recycle.
    /// </summary>
    public void DespawnByTransportEffect()
    {
        SuspendAllBehaviour();

        MainLevelScene.EffectPool.Spawn(MMDungeonGenerator.MMDGIns.EnemyTransportEffect).transform.position
            = transform.position;

        EnterDyingInLogic();
        ToggleSelfLogicCollider(false);
        ToggleRenderSort(false);
        MySpawnPool.Despawn(transform);
    }


    /// <summary>
    /// Stores the dot and its current stack count; call this again whenever the stacks change so
    /// FlameDotLayers stays current.
    /// </summary>
    public void UpdateMyFlameDotInfo(DotFromPlayer dot)
    {
        FlameDotBuff = dot;
        FlameDotLayers = dot.CurSuperposTimes;
    }

    public void OnMyFlameDotEnd()
    {
        FlameDotBuff = null;
        FlameDotLayers = 0;
    }

    public override void EffectOnMoveSpeed()
    {
        base.EffectOnMoveSpeed();

        // The as cast makes sure the label update only runs for an EnemyHPBar. The label gets the
        // max shield, max structure and current speed.
        if (MyHPBar && MyHPBar as EnemyHPBar)
        {
            (MyHPBar as EnemyHPBar).UpdateTextLab(CurMaxShieldV, CurMaxStructV, CurMoveSpeed);
        }
    }

    public void UpdateHPToMax()
    {
        ShieldValue = CurMaxShieldV;
        StructValue = CurMaxStructV;
        // The shield rate is set to 1 to match a full shield.
        m_curShieldVRate = 1;

        if (MyHPBar)
        {
            (MyHPBar as EnemyHPBar).UpdateTextLab(ShieldValue, StructValue, CurMoveSpeed);
        }
    }

    public override void SuspendAllBehaviour()
    {
        base.SuspendAllBehaviour();

        for (int index = 0; index < MyAbilityList.Count; index++)
        {
            if (MyAbilityList[index])
                MyAbilityList[index].SuspendAbility();
        }
    }

    public virtual void CheckIfShowPosTip()
    {
        // Bosses and boss parts never get an off-screen position tip.
        if (EnemyTotalClass == TotalClassOfEnemy.Boss || EnemyTotalClass == TotalClassOfEnemy.BossPartEnemy)
        {
            return;
        }

        bool ifInCamera = MyBattleInfoMng.MainCamCtrl.CheckWorldPosIfInCamera(transform.position);
        // A tip is spawned when tips are enabled, the enemy is off camera and it has no tip yet.
        // For example, an on-screen enemy with a tip, or any enemy while tips are disabled, falls
        // to the despawn branch below.
        if (BattleInfoShowMng.BIMInstance.EnemyPosTipEnable && !ifInCamera
            && MyPosTip == null)
        {
            MyBattleInfoMng.SpawnEnemyPosTip(this);
        }

        if ((ifInCamera && MyPosTip) || !BattleInfoShowMng.BIMInstance.EnemyPosTipEnable)
        {
            MyBattleInfoMng.DespawnEnemyPosTip(this);
        }
    }

    /// <summary>
    /// When ActiveAfterHit is set, every hit goes on to TriggerByOutside after the base damage
    /// handling.
    /// </summary>
    public override void Hurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        base.Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);

        if (ActiveAfterHit)
        {
            TriggerByOutside();
        }
    }

    /// <summary>
    /// Runs each frame after the first yield. If the player is already in the searched list, its
    /// distance is refreshed at the same index; otherwise the player and its distance are appended
    /// together so both lists stay aligned. With m_ActiveKeepTime at 2 and 60 fps this lasts about
    /// 120 frames. It stops early if the enemy dies or the list is null, and then clears the timer,
    /// the handle and the flag.
    /// </summary>
    protected IEnumerator ToActiveAfterHurt()
    {
        while (m_PassedTime < m_ActiveKeepTime)
        {
            yield return null;
            if (AvatarTotalState == TotalStateOfAvatar.Dead || m_SearchedObjList.Value == null)
                break;

            if (m_SearchedObjList.Value.Contains(MainLevelScene.PlayerSc.gameObject))
            {
                m_IndexForPlayer = m_SearchedObjList.Value.IndexOf(MainLevelScene.PlayerSc.gameObject);
                m_SearchObjDisList.Value[m_IndexForPlayer] = Vector3.Distance(transform.position, MainLevelScene.PlayerSc.transform.position);
            }
            else
            {
                m_SearchedObjList.Value.Add(MainLevelScene.PlayerSc.gameObject);
                m_SearchObjDisList.Value.Add(Vector3.Distance(transform.position, MainLevelScene.PlayerSc.transform.position));
            }

            m_PassedTime += Time.deltaTime;
        }

        m_PassedTime = 0;
        m_CoroActive = null;
        ForceToKnowPlayer = false;
    }

    protected float m_PassedTime;
    protected Coroutine m_CoroActive;
    protected int m_IndexForPlayer;

    public void TriggerByOutside()
    {
        // && binds tighter than ||, so this returns when the enemy is dead or its list already
        // holds searched objects. Forced awareness therefore only starts for an enemy that
        // currently sees nothing.
        if (AvatarTotalState == TotalStateOfAvatar.Dead || m_SearchedObjList.Value != null && m_SearchedObjList.Value.Count != 0)
            return;

        ForceToKnowPlayer = true;
        // Only one awareness coroutine runs at a time. A repeat call while it runs still alerts
        // nearby enemies.
        if (m_CoroActive == null)
        {
            m_CoroActive = StartCoroutine(ToActiveAfterHurt());
        }

        if (RangeCautioner)
        {
            RangeCautioner.TriggerNearbyEnemy();
        }
    }

    /// <summary>
    /// Passes the alert to nearby enemies without forcing this enemy's own awareness.
    /// </summary>
    public void FindByBTToTirggerNearby()
    {
        if (RangeCautioner)
        {
            RangeCautioner.TriggerNearbyEnemy();
        }
    }

    /// <summary>
    /// Holds at most one slow buff: SpawnSlowBuff does nothing while it is set, and RemoveSlowBuff
    /// clears it.
    /// </summary>
    protected Buff m_SpawnedSlowBuff;

    public void SpawnSlowBuff()
    {
        if (!m_SpawnedSlowBuff)
        {
            m_SpawnedSlowBuff = this.SpawnAndAssignBuff((BuffPrefabBase.Instance.EnemyRayFailSlowBuff.Asset as GameObject), this, 0.2f);
            CheckBuffAndAdd(m_SpawnedSlowBuff);
        }
    }

    public void RemoveSlowBuff()
    {
        if (m_SpawnedSlowBuff)
        {
            // Ends the buff as a natural ending, then drops the handle so a later SpawnSlowBuff
            // can create a new one.
            RemoveBuffByIns(m_SpawnedSlowBuff, Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedSlowBuff = null;
        }
    }
}
