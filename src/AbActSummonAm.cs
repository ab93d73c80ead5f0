/*
 * Summons drones for the player through AMManager, either one per run or repeatedly until a target
 * count is reached. The target is TargetSummonNum plus an optional extra read from
 * PlayerExtraData, and an optional cap limits how many drones from this action may be alive at
 * once. SummonOneAm spawns, places, registers and decorates each drone. SummonedAndAliveAmList
 * tracks drones across runs and shrinks through OnSpawnedAmDespawn, while SpawnedAmListThisTime
 * counts only the current run. On failure or suspension the repeat coroutine stops and, if
 * m_RecycleUAVWhenActFail is set, all tracked drones are killed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActSummonAm : BasicAbAction
{
    [Header("召唤无人机")] [Tooltip("召唤方式")]
    public TypeOfSummon SummonType;

    [Tooltip("要召唤的无人机预制体")]
    public GameObject TheAmPrefab;

    [Tooltip("无人机生成位置类型")]
    public SpawnPosTypeOfAm AmSpawnPosType;

    [Tooltip("指定的出生位置")]
    public Transform AssignedBornPos;

    protected Vector3 DecidedSpawnPos;

    [Tooltip("是否在指定出生位置周围偏移")]
    public bool IfRandomPosAroundBornPos;

    [Tooltip("出生点位随机偏移半径")]
    public float RadiusAroundBornPos = 2f;

    [Tooltip("目标召唤个数")]
    public int TargetSummonNum = 1;

    /// <summary>
    /// Target for one run, including the extra count; recalculated by CalcActuTargetUAVNum.
    /// </summary>
    protected int m_ActuTargetSummonNum;

    [Tooltip("召唤间隔时间")]
    public float SummonBreakTime = 0.2f;

    /// <summary>
    /// Emptied at the start of each ExecuteAction and compared with the target to decide when a run
    /// is done.
    /// </summary>
    [HideInInspector] public List<Automata> SpawnedAmListThisTime = new List<Automata>();


    protected bool CanContinSummonAm;
    /// <summary>
    /// Spans runs; drives the MaxNumOfThisAm cap and the recycling on failure.
    /// </summary>
    [HideInInspector] public List<Automata> SummonedAndAliveAmList = new List<Automata>();


    [Tooltip("追加召唤数量数据来源")] [SerializeField]
    protected string m_ExNumName;

    /// <summary>
    /// The latest drone produced by SummonOneAm, or null when the run has none; read by other
    /// actions after they trigger this one.
    /// </summary>
    [HideInInspector]
    public Automata SpawnedAMThisTime;


    [Tooltip("是否有个数限制")]
    public bool IfLimitNum;

    [Tooltip("同时间存在的该种无人机数量限制")]
    public int MaxNumOfThisAm = 3;


    [Header("特效相关")] [Tooltip("")]
    public GameObject SummonEffectPre;

    [Tooltip("特效生成位置")]
    public Transform EffectPos;

    [Tooltip("特效朝向是否需要与生成位置相同")]
    public bool EffectRotToPosDir;

    [Tooltip("")]
    public TypeOfEffectRenderSort RenderSortType = TypeOfEffectRenderSort.CoverOwner;

    [Header("音效相关")] [Tooltip("召唤音效Prefab")]
    public GameObject SummonSFXPre;
    protected SoundEffectObj SummonSFX; // 使用音效时


    [Header("")] [Tooltip("关联的敌人用无人机生成行为（若存在）")]
    public EnemyAbility.SpawnAmUntilNum RelEnemyAmSpawnAbil; // 用于让生成的无人机被销毁

    [Tooltip("行为失效时是否回收无人机")] [SerializeField]
    protected bool m_RecycleUAVWhenActFail;


    public enum TypeOfSummon
    {
        JustOne,
        OneByOneUntilNum //逐个召唤直到目标数量
    }

    public enum SpawnPosTypeOfAm
    {
        AtPlayerPos,
        AtAssignedTrans,
        AtPlayerBEAbOrderPos
    }

    public event OnEachAmSummoned EachAmSummonedEvent;


    public delegate void OnEachAmSummoned();


    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_ActuTargetSummonNum = TargetSummonNum;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Clears subscribers so handlers attached before this point are not invoked after the
        // object is spawned again.
        EachAmSummonedEvent = null;
    }


    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnSummonAM;
    }


    protected void CalcActuTargetUAVNum()
    {
        m_ActuTargetSummonNum = TargetSummonNum;
        if (m_ExNumName != "")
        {
            // The float node value is truncated: TargetSummonNum 2 with an extra of 1.7 gives 3.
            m_ActuTargetSummonNum = TargetSummonNum + (int) PlayerExtraData.GetValueNode<float>(m_ExNumName).NodeValue; // 追加无人机数量
        }
    }


    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        CalcActuTargetUAVNum();
        // Makes the cap at least TargetSummonNum: a target of 5 with a cap of 3 raises the cap to
        // 5, so a one-by-one run is not stopped by the cap before its base count.
        if (SummonType == TypeOfSummon.OneByOneUntilNum && IfLimitNum) // 若召唤方式是直到个数且限制个数
        {
            if (MaxNumOfThisAm < TargetSummonNum)
            {
                MaxNumOfThisAm = TargetSummonNum;
            }
        }
    }


    protected override bool CheckSpecificExtraCond()
    {
        bool result = false;
        if (MyPlayer && TheAmPrefab)
        {
            if (IfLimitNum) // 若有限制召唤个数的设置
            {
                if (SummonedAndAliveAmList.Count < MaxNumOfThisAm) // 若当前保留得无人机数量小于召唤限制个数
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
        }

        return result;
    }


    protected override void ExecuteAction()
    {
        // Per-run tracking is reset before either summon mode so counts from earlier runs do not
        // end this one.
        SpawnedAMThisTime = null;
        SpawnedAmListThisTime.Clear();
        switch (SummonType)
        {
            case TypeOfSummon.JustOne:
                SummonOneAm();
                break;
            case TypeOfSummon.OneByOneUntilNum:
                // Computed before the coroutine starts so its first loop test sees a current
                // value.
                CheckCanContinSummon();
                StartCoroutine(KeepSummonUntilNum());
                break;
        }
    }


    /// <summary>
    /// 生成单个无人机，并处理位置、动态血条UI的初始化、数据
    /// </summary>
    protected void SummonOneAm()
    {
        SpawnedAMThisTime = MyPlayer.AMManager.SpawnAutomataByPrefab<AbActSummonAm>(this.TheAmPrefab, this);
        // AMManager receives this action as the source; on a null result nothing is counted,
        // placed or announced.
        if (SpawnedAMThisTime == null)
        {
            return;
        }

        // Activated before placement and HP bar setup.
        SpawnedAMThisTime.ActiveAndGetReady();
        SetAmAtSpawnPos(SpawnedAMThisTime);

        SpawnedAMThisTime.InitMyHpBar(); // 初始化动态UI
        SpawnedAmListThisTime.Add(SpawnedAMThisTime);
        SummonedAndAliveAmList.Add(SpawnedAMThisTime);
        if (EachAmSummonedEvent != null)
        {
            EachAmSummonedEvent.Invoke();
        }

        // Weapon heat rises only when this action is the weapon-fire ability's current fire action
        // and a weapon is linked.
        if (RelativeAb && RelativeAb.AbilityTotalType == BasicAbility.TotalTypeOfAbility.WeaponFireAb) // 在执行该行为时，PlayerWeapon可增加热度
        {
            BasicWeaponFireAb weaFireAb = RelativeAb as BasicWeaponFireAb;
            if (weaFireAb && weaFireAb.CurrentFireAct == this && RelativeWeapon)
            {
                RelativeWeapon.IncreaseHeat();
            }
        }

        if (SummonEffectPre) //召唤时赋予特效
        {
            if (EffectPos) // 若指定特效生成位置
            {
                SpawnEffectAtSpecPos(SummonEffectPre, EffectPos.position, RenderSortType);
                if (EffectRotToPosDir) // 并且需要特效指向与生成位置trans相同
                {
                    // Turns m_SpawnedEffectAnim to point along EffectPos's x axis.
                    m_SpawnedEffectAnim.SetEffectToward(EffectPos.right);
                }
            }
            else
            {
                SpawnEffectAtSpecPos(SummonEffectPre, this.SpawnedAMThisTime.transform.position, RenderSortType);
            }
        }


        if (this.SummonSFXPre)
        {
            SummonSFX =
                AudioManager.PlaySoundEffectWithOverride(this.SummonSFXPre, this.SpawnedAMThisTime.transform
                    .position);
            SummonSFX.AssignPlayType(SoundEffectObj.TypeOfPlay.Once);
        }
    }


    /// <summary>
    /// 持续召唤的协程等待
    /// </summary>
    /// <returns></returns>
    protected IEnumerator KeepSummonUntilNum()
    {
        AbActionState = StateOfAbAction.Running; // 设置为target未达成 前均为Running状态，目的是为了确保该行为开始后其他需要该行为的逻辑均无法开始
        // Each pass summons, rechecks, then waits, so completion comes one SummonBreakTime after
        // the last drone. A target of 3 with a 0.2 s break summons at 0, 0.2 and 0.4 s and
        // finishes at 0.6 s. A failed spawn adds nothing to SpawnedAmListThisTime, so the next
        // pass tries again.
        while (CanContinSummonAm)
        {
            SummonOneAm();
            CheckCanContinSummon();
            yield return new WaitForSeconds(SummonBreakTime);
        }


        AbActionState = StateOfAbAction.ReadyOrFinished;
        CompleteAction(); //假如设置为ReadyOrFinish 无法完成 CompleteAction 的Invoke
    }


    /// <summary>
    /// 检测是否需要继续生成无人机
    /// </summary>
    protected void CheckCanContinSummon()
    {
        this.CanContinSummonAm = false;
        // The target is recalculated on every check, so a change in the extra count during a run
        // takes effect at the next check.
        CalcActuTargetUAVNum();
        if (SpawnedAmListThisTime.Count < m_ActuTargetSummonNum) // 若本次生成无人机数量小于目标
        {
            // Summoning continues only while this run is short of its target and, with a cap,
            // fewer than MaxNumOfThisAm tracked drones are alive.
            this.CanContinSummonAm = true;
            if (IfLimitNum) // 若有限制召唤个数的设置
            {
                if (SummonedAndAliveAmList.Count < MaxNumOfThisAm) // 若当前保留得无人机数量小于召唤限制个数
                {
                    this.CanContinSummonAm = true;
                }
                else
                {
                    this.CanContinSummonAm = false;
                }
            }
        }
    }


    public override void FailureAction()
    {
        StopAllCoroutines(); // 停止持续召唤
        AbActionState = StateOfAbAction.ReadyOrFinished; // 不允许使用无人机时，应设置为1，否则使用AbAction将被阻断无法继续生成无人机
        if (m_RecycleUAVWhenActFail) // 若需要召回无人机
        {
            RecycleAllUAV();
        }
    }


    /// <summary>
    /// Same steps as FailureAction.
    /// </summary>
    public override void SuspendAction()
    {
        StopAllCoroutines(); // 停止持续召唤
        AbActionState = StateOfAbAction.ReadyOrFinished; // 不允许使用无人机时，应设置为1，否则使用AbAction将被阻断无法继续生成无人机
        if (m_RecycleUAVWhenActFail) // 若需要召回无人机
        {
            RecycleAllUAV();
        }
    }


    /// <summary>
    /// 回收当前生效能力生成的无人机
    /// </summary>
    protected void RecycleAllUAV()
    {
        // Entries leave the list here once they are in the Dead state, or through
        // OnSpawnedAmDespawn. The loop moves on only when Death brings about one of these for the
        // first entry.
        while (SummonedAndAliveAmList.Count != 0)
        {
            if (SummonedAndAliveAmList[0].AvatarTotalState != BasicAvatar.TotalStateOfAvatar.Dead)
            {
                SummonedAndAliveAmList[0].Death();
            }
            else
            {
                SummonedAndAliveAmList.RemoveAt(0);
            }
        }

        this.SummonedAndAliveAmList.Clear();
    }


    protected void SetAmAtSpawnPos(Automata am)
    {
        switch (AmSpawnPosType)
        {
            case SpawnPosTypeOfAm.AtPlayerPos: //以放置 玩家位置+随机距离 处理 无人机生成位置
                am.SetPlaceNearToPlayer();
                break;
            case SpawnPosTypeOfAm.AtAssignedTrans: // 在指定位置生成无人机
                if (this.AssignedBornPos) // 若指定了生成位置
                {
                    am.PlaceMeAtAPos(this.AssignedBornPos.position);
                }
                else
                {
                    am.SetPlaceNearToPlayer(); // 若未指定则在玩家附近生成
                }

                break;
            case SpawnPosTypeOfAm.AtPlayerBEAbOrderPos: // 生成在B技能范围内
                if (RelativeBEAAb)
                {
                    am.PlaceMeAtAPos(RelativeBEAAb.SkillOrderedTargetPos);
                }
                else
                {
                    am.SetPlaceNearToPlayer(); // 若未指定则在玩家附近生成
                }

                break;
        }


        // The random offset is applied around wherever the drone was just placed, including the
        // fallback near the player.
        if (IfRandomPosAroundBornPos) // 若在指定范围内随机生成无人机
        {
            am.WarpToRandomPosAroundTargetPos(am.transform.position, this.RadiusAroundBornPos);
        }
    }

    
    /// <summary>
    /// 被生成的无人机销毁时调用交互
    /// </summary>
    /// <param name="am"></param>
    public void OnSpawnedAmDespawn(Automata am)
    {
        if (this.RelEnemyAmSpawnAbil) // 当前生成行为不是敌人无人机生成行为时，该户不会被调用
        {
            this.RelEnemyAmSpawnAbil.OnSpawnedAmDespawn(am);
        }

        // Removing the drone frees a slot under MaxNumOfThisAm for later runs.
        if (this.SummonedAndAliveAmList.Contains(am))
        {
            this.SummonedAndAliveAmList.Remove(am);
        }
    }
}
