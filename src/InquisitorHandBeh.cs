/*
 * Specializes the Inquisitor arm for its arm types and adds the punch fist, its drill-hit trigger
 * and the drill enemy. Each arm tells the boss through WaveActionComplete that its wave action is
 * done. The electric arm reports after a timed run, the fire arm after a random number of
 * animation marks, the drill arm when its cell action finishes or it is recycled, and the fist on
 * its turn-end mark. The punch arm is a shoulder that spawns a separate fist enemy, copies its
 * health onto it and routes the fist's damage back through itself, with a guard so that one frame
 * counts one hit. The fist moves through SYNC_STATE values, which its behavior tree sets by index,
 * and coordinates the paired sync attack with the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;


//宗教裁判长电击手手臂
public class InquisitorHand_ElectricHand : InquisitorHand
{
    protected Coroutine m_CoroTimer;

    [SerializeField, Tooltip("手臂存在时长")]
    protected float m_WorkTime = 20.0f;



    public override void OnBuildComplete()
    {
        base.OnBuildComplete();

        // The timer is restarted rather than stacked, so a repeated build completion still reports
        // only once per work period.
        if (m_CoroTimer != null)
        {
            StopCoroutine(m_CoroTimer);
        }
        m_CoroTimer = StartCoroutine(CallWaveComplete());
    }
    public override void Death()
    {
        // Stopping the timer keeps a dead arm from reporting wave completion later.
        if (m_CoroTimer != null)
        {
            StopCoroutine(m_CoroTimer);
            m_CoroTimer = null;
        }
        base.Death();
    }

    protected IEnumerator CallWaveComplete()
    {
        float passedTime = 0.0f;

        // Frame time accumulates until it reaches m_WorkTime. With the default of 20, the report
        // comes on the first frame at or past 20 seconds. The do-while always waits at least one
        // frame, even for zero.
        do
        {
            passedTime += Time.deltaTime;
            yield return null;
        } while (passedTime < m_WorkTime);

        m_RelInquisitor.WaveActionComplete(HandSide);
        m_CoroTimer = null;
    }
}
//宗教裁判长火炮手臂
public class InquisitorHand_FirePower : InquisitorHand
{
    [SerializeField, Tooltip("技能完成标记事件")]
    protected CommonAnimEvent CompleteMarkEvent;
    /// <summary>
    /// Number of completion marks needed before the wave ends; m_TurnCompleteTime counts the marks
    /// seen so far.
    /// </summary>
    protected int m_WaveCompleteTime;
    protected int m_TurnCompleteTime;

    protected override void OnSpawned()
    {
        base.OnSpawned();

        m_TurnCompleteTime = 0;
        // The handler is added on spawn and removed on despawn, so a pooled reuse does not
        // register it twice.
        CompleteMarkEvent.StandbyActionGroup.Add(OnMarkActComplete);
        // Random.Range with int arguments excludes the upper bound, so a wave needs 3 or 4 marks.
        m_WaveCompleteTime = Random.Range(3, 5);
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();

        CompleteMarkEvent.StandbyActionGroup.Remove(OnMarkActComplete);
    }
    protected virtual void OnMarkActComplete()
    {
        m_TurnCompleteTime++;
        // The equality test reports once per spawn; later marks push the count past the target and
        // report nothing.
        if (m_TurnCompleteTime == m_WaveCompleteTime)
        {
            m_RelInquisitor.WaveActionComplete(HandSide);
        }
    }
}
//宗教裁判长钻机手臂
public class InquisitorHand_Drill : InquisitorHand
{
    [Header("")]
    [Tooltip("钻头生成行为")]
    public EnemyAbility.SpawnEnemyUntilNum SpawnAbility;
    [Tooltip("钻头生成位置选择行为")]
    public AbActInquisitorHandCellSpawn CellAct;
    protected SharedEnemyList m_SpawnedEnemyList;
    [Tooltip("")]
    public GameObject DrillSE;
    protected SoundEffectObj m_SpawnedDrillSE;
    public override void OnBuildComplete()
    {
        base.OnBuildComplete();

        // Only one drill sound is created. It is parented at the arm's origin so that it moves
        // with the arm.
        if (!m_SpawnedDrillSE)
        {
            m_SpawnedDrillSE = AudioManager.PlaySoundEffectWithOverride(DrillSE);
            m_SpawnedDrillSE.transform.SetParent(transform);
            m_SpawnedDrillSE.transform.localPosition = Vector3.zero;
        }
    }
    public override void Death()
    {
        // The sound is stopped and despawned before base.Death runs.
        if (m_SpawnedDrillSE)
        {
            m_SpawnedDrillSE.StopAndDespawnSFX();
            m_SpawnedDrillSE = null;
        }

        base.Death();
    }
    public void DestroyRecycle()
    {
        // Recycling reports false as the last argument, while a finished summon reports true; the
        // arm then dies.
        m_RelInquisitor.WaveActionComplete(HandSide, CellAct.DestroyBreak, false);
        Death();
    }
    public override void AssignMyRelatedBoss(BasicBoss boss)
    {
        base.AssignMyRelatedBoss(boss);
        m_SpawnedEnemyList = MyBT.GetVariable("MySummonedPawnList") as SharedEnemyList;
    }
    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);

        BossRoom_Inquisitor temRoom = dr as BossRoom_Inquisitor;
        // The room must be a BossRoom_Inquisitor; its cell corners bound where the cell action may
        // place drills.
        CellAct.UpdateBoundary(temRoom.CellLeftTop, temRoom.CellRightBottom);
    }
    public override void ActiveAndGetReady()
    {
        // Removing before adding keeps exactly one subscription when the arm is readied more than
        // once.
        CellAct.OnSummonComplete -= OnCellSummonComplete;
        CellAct.OnSummonComplete += OnCellSummonComplete;

        // Publishes CellAct.SpawnedDrill to the boss in the slot for this arm's side.
        switch (HandSide)
        {
            case Inquisitor.HAND_SIDE.LEFT:
                m_RelInquisitor.LeftHandSpawnedDrill = CellAct.SpawnedDrill;
                break;
            case Inquisitor.HAND_SIDE.RIGHT:
                m_RelInquisitor.RightHandSpawnedDrill = CellAct.SpawnedDrill;
                break;
        }

        base.ActiveAndGetReady();
    }
    private void OnCellSummonComplete()
    {
        m_RelInquisitor.WaveActionComplete(HandSide, CellAct.DestroyBreak, true);
    }
}
//宗教裁判长同步击杀手臂
public class InquisitorHand_Punch : InquisitorHand
{
    [Tooltip("关联手掌部分预制体")]
    public GameObject HandPre;
    [Tooltip("手掌生成位置")]
    public Transform HandSpanwPos;
    [HideInInspector]
    public InquisitorHand_PunchHand RelHand;
    /// <summary>
    /// Holds the sync flag while no fist exists, so a fist spawned later starts with the last value
    /// set.
    /// </summary>
    protected bool m_SyncStore;

    /// <summary>
    /// m_HurtFromPunch marks damage routed from the fist, whose number is already shown at the
    /// fist. m_HurtThisFrame lets only the first hit of each frame through and is cleared in
    /// LateUpdate.
    /// </summary>
    protected bool m_HurtFromPunch;
    protected bool m_HurtThisFrame;


    protected Coroutine m_DelyActive;

    protected override void SetSyncAtk(bool value)
    {
        if (RelHand)
        {
            RelHand.AbleSyncAtk = value;
        }
        m_SyncStore = value;
    }
    protected override bool GetSyncAtk()
    {
        return RelHand.AbleSyncAtk;
    }

    public override void ActiveAndGetReady()
    {
        base.ActiveAndGetReady();

        // The fist is a separate enemy spawned at HandSpanwPos and wired back to this shoulder and
        // the boss. It copies the shoulder's structure, shield and sync flag, and it stays hidden
        // until OnBuildComplete shows it.
        Enemy tem = MainLevelScene.Instance.GenerateEnemyByPrefab(HandPre, HandSpanwPos.position);
        RelHand = tem as InquisitorHand_PunchHand;
        RelHand.RelShoulder = this;
        RelHand.RelInquisitor = m_RelInquisitor;
        RelHand.ReciveHPChange(StructValue, ShieldValue);
        RelHand.AbleSyncAtk = m_SyncStore;
        RelHand.AssignEnemyRelatedRoom(MainLevelScene.PlayerSc.RelativeDungRoom);
        RelHand.AssignRoomActRelation(null);
        RelHand.ActiveAndGetReady();
        RelHand.ToggleSprite(false);
    }
    public override void OnEnterDeath()
    {
        base.OnEnterDeath();

        if (m_DelyActive != null)
        {
            StopCoroutine(m_DelyActive);
        }
        m_DelyActive = null;

        m_SyncStore = false;
    }

    /// <summary>
    /// Shows the damage number at the fist's position, then runs Hurt with m_HurtFromPunch set, so
    /// Hurt does not show a second number at the shoulder.
    /// </summary>
    public void HurtParamFromPunch<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb, Vector3 dmgTipPos)
    {
        if (m_HurtThisFrame)
        {
            return;
        }
        m_HurtFromPunch = true;

        Projectile.BasicProjectile tempProj = sourceObj as Projectile.BasicProjectile;
        bool tempCrit = false;
        if (tempProj)
        {
            tempCrit = tempProj.IsCritThisTime;
        }
        BattleInfoShowMng.BIMInstance.ShowBattleInfoText(tempCrit ? BattleInfoShowMng.TypeOfDmgInfo.CriticDamage : BattleInfoShowMng.TypeOfDmgInfo.NormalDamage, damage, dmgTipPos, true);

        Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);

        m_HurtFromPunch = false;
    }

    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        if (m_HurtThisFrame)
        {
            return;
        }
        // The flag is set before the building check, so even a blocked hit uses up this frame's
        // one hit.
        m_HurtThisFrame = true;

        if (m_Building.Value)
        {
            return;
        }

        if (!m_HurtFromPunch)
        {
            Projectile.BasicProjectile tempProj = sourceObj as Projectile.BasicProjectile;
            bool tempCrit = false;
            if (tempProj)
            {
                tempCrit = tempProj.IsCritThisTime;
            }
            BattleInfoShowMng.BIMInstance.ShowBattleInfoText(tempCrit ? BattleInfoShowMng.TypeOfDmgInfo.CriticDamage : BattleInfoShowMng.TypeOfDmgInfo.NormalDamage, damage, transform.position, true);
        }

        ColorFlashOnHited();
        m_RelInquisitor.HurtArms(damage);

        // The shoulder's structure and shield are copied to the fist. ReciveHPChange kills the
        // fist when structure is zero.
        if (RelHand)
        {
            RelHand.ReciveHPChange(StructValue, ShieldValue);
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Clearing the flag after the frame's updates lets the next frame accept one hit again.
        m_HurtThisFrame = false;
    }
    public override void Death()
    {
        base.Death();
        // Only a fist that is still alive is killed here.
        if (RelHand.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
        {
            RelHand.Death();
        }
    }
    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
        if (RelHand)
        {
            RelHand.ColorFlashOnHited();
        }
    }
    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();
        if (RelHand)
        {
            RelHand.CancleColorFlashOnHited();
        }
    }

    public override void OnBuildComplete()
    {
        base.OnBuildComplete();

        // The fist is shown at once. During the boss's entry phase its BuildingComplete runs 0.1 s
        // later; otherwise it runs immediately.
        RelHand.ToggleSprite(true);

        if (m_RelInquisitor.OnEnterState)
        {
            if (m_DelyActive == null)
            {
                m_DelyActive = StartCoroutine(DelyActiveHand());
            }
        }
        else
        {
            RelHand.BuildingComplete();
        }
    }
    protected IEnumerator DelyActiveHand()
    {
        yield return new WaitForSeconds(0.1f);

        RelHand.BuildingComplete();
        m_DelyActive = null;
    }
}

//同步击杀手臂拳头部分
public class InquisitorHand_PunchHand : BossBodyPartEnemy
{
    [HideInInspector]
    public InquisitorHand_Punch RelShoulder;

    //同步状态
    [HideInInspector]
    public SYNC_STATE SyncState = SYNC_STATE.NORMAL;

    //追踪状态时粒子尾迹
    [Tooltip("追踪状态时粒子尾迹")]
    public ParticleSystem OnTrackParticle;
    /// <summary>
    /// Cached emission module of the trail particle. Toggling enabled starts or stops emission, and
    /// StartTrackPlayer and EndTrackPlayer drive it.
    /// </summary>
    protected ParticleSystem.EmissionModule m_SingleTrackEmissModule;
    
    [HideInInspector]
    public Inquisitor RelInquisitor;

    [Header("")]
    [SerializeField, Tooltip("")]
    protected int m_NormalTurnsToSyncAtk = 3;
    [SerializeField, Tooltip("")]
    protected CommonAnimEvent m_TurnEndMarkEvent;
  

    [Tooltip("图像显示部分")]
    public GameObject SpritePart;

    protected List<SpriteCustomRender> m_CustomSpriteRenderList = new List<SpriteCustomRender>();
    protected List<SpriteRenderer> m_AdditSpriteList = new List<SpriteRenderer>();

    [Tooltip("同步攻击攻击行为")]
    public EnemyAbility.BasicEnemyAbility SyncAbility;
    [Tooltip("行为_前往同步攻击的开始位置")]
    public AbActMoveToTargetTransform ActMove2SyncStartPos;
    [Tooltip("行为_在垂直方向上追击玩家")]
    public AbActTrackPlayerInCoordinate ActTrackPlayer;

    //hit down before move to center

    [Tooltip("向中心移动前的捶地行为")]
    public BasicAbAction SyncHitBeforeMoveToCenter;
    protected string m_BuildCompleteName = "BuildComplete";
    protected SharedBool m_BuildComplete;


    //钻机击中后的副作用
    [HideInInspector]
    public string EnterShutdownName = "HitDownLoop";
    [HideInInspector]
    public string ExitShutdownBool = "ExitShutDown";
    [Header("")]
    [Tooltip("击中钻头时的额外特动画组件")]
    public Animator HitDrillEffect;
    [Tooltip("击中钻头时的额外特效渲染组件")]
    public SpriteRenderer HitDrillEffectSprite;
    [HideInInspector]
    public bool AbleToSpawnDmg = true;

    //同步攻击
    [Tooltip("同步攻击，拳头向场地中央移动合拢行为")]
    public AbActMoveToTargetTransform SyncHitDownAct;

    /// <summary>
    /// Point the sync hit-down move aims at. BeforeSyncToCenter rewrites its y to the fist's height
    /// just before the move.
    /// </summary>
    [HideInInspector]
    public Transform SyncCenterTran;

    [Header("")]
    [Tooltip("")]
    public ParticleSystem ParticleToCenter;
    private ParticleSystem.EmissionModule m_SyncTrailEmitModule;



    protected string m_AbleSycnAtkName = "AbleSyncAtk";
    protected SharedBool m_AbleSyncAtk;
    protected string m_StartSyncAtkName = "StartSyncAtk";
    protected SharedBool m_StartSyncAtk;

    protected int m_CompleteTurnCount;

    protected Buff m_ShutdownBuff;
    protected Coroutine m_CoroShutdown;

    /// <summary>
    /// Reads and writes the behavior-tree variable directly, so it works only after OnSpawned has
    /// fetched it.
    /// </summary>
    public bool AbleSyncAtk
    {
        set
        {
            m_AbleSyncAtk.Value = value;
        }
        get
        {
            return m_AbleSyncAtk.Value;
        }
    }
    public bool StartSyncAtk
    {
        set
        {
            m_StartSyncAtk.Value = value;
        }
        get
        {
            return m_StartSyncAtk.Value;
        }
    }

    public bool SyncIsInCD
    {
        get
        {
            return SyncAbility.IsInCD;
        }
    }

    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
    }
    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();
    }

    public void StartTrackPlayer()
    {
        m_SingleTrackEmissModule.enabled = true;
    }
    public void EndTrackPlayer()
    {
        m_SingleTrackEmissModule.enabled = false;
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();

        m_SingleTrackEmissModule = OnTrackParticle.emission;
        m_SingleTrackEmissModule.enabled = false;

        m_CustomSpriteRenderList.Clear();
        m_AdditSpriteList.Clear();

        m_AbleSyncAtk = MyBT.GetVariable(m_AbleSycnAtkName) as SharedBool;
        m_StartSyncAtk = MyBT.GetVariable(m_StartSyncAtkName) as SharedBool;
        m_BuildComplete = MyBT.GetVariable(m_BuildCompleteName) as SharedBool;

        // The drill checker starts off and is switched on only through AbleDestoryDrill.
        PunchChecker.gameObject.SetActive(false);

        SyncHitBeforeMoveToCenter.OnActExeEvent += BeforeSyncToCenter;

        m_SyncTrailEmitModule = ParticleToCenter.emission;
        m_SyncTrailEmitModule.enabled = false;

        // Both handlers run on every turn-end mark: one counts turns, and the other reports wave
        // completion each time.
        m_TurnEndMarkEvent.StandbyActionGroup.Add(MarkOneTurnComplete);
        m_TurnEndMarkEvent.StandbyActionGroup.Add(SyncAtkComplete);

        m_CompleteTurnCount = 0;
    }
    protected void MarkOneTurnComplete()
    {
        m_CompleteTurnCount++;
        // With the default of 3, the third mark asks for permission. Because the test is equality,
        // the request is made only once per spawn.
        if (m_CompleteTurnCount== m_NormalTurnsToSyncAtk)
        {
            RelInquisitor.AbleSyncAtkPermission();
        }
    }
    protected void SyncAtkComplete()
    {
        RelInquisitor.WaveActionComplete(RelShoulder.HandSide); 
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();

        // Despawn resets the flags that OnSpawned does not, so a pooled fist returns in NORMAL
        // state, able to deal damage and not built.
        if (m_CoroShutdown != null)
        {
            StopCoroutine(m_CoroShutdown);
        }
        m_CoroShutdown = null;

        m_TurnEndMarkEvent.StandbyActionGroup.Remove(MarkOneTurnComplete);
        m_TurnEndMarkEvent.StandbyActionGroup.Remove(SyncAtkComplete);

        AbleToSpawnDmg = true;
        SyncState = SYNC_STATE.NORMAL;
        StartSyncAtk = false;
        m_BuildComplete.Value = false;
    }

    public override void ActiveComponent()
    {
        base.ActiveComponent();
        ToggleSelfLogicCollider(false);
    }
    public override bool CheckSpecificStateByIndex(int index)
    {
        // SYNC_STATE values start at 1, so index 1 is NORMAL and index 5 is READY_TO_SYNC_ATK.
        return ((int)SyncState == index);
    }
    public override void ChangeCurSpecStateByIndex(int index)
    {
        base.ChangeCurSpecStateByIndex(index);

        // Index 2 marks a request and tells the boss this fist is waiting. Index 3 asks the boss
        // to pass the request to the other fist and waits only if that succeeds. Index 4 changes
        // nothing here. Index 5 reports arrival before the fist becomes ready.
        switch (index)
        {
            case 1:
                SyncState = SYNC_STATE.NORMAL;
                break;
            case 2:
                SyncState = SYNC_STATE.REQUEST_SYNC;
                RelInquisitor.ReadyWait(this);
                break;
            case 3:
                SyncState = SYNC_STATE.WAITING_SYNC;
                if (RelInquisitor.SendSyncRequestToOther(this))
                    RelInquisitor.ReadyWait(this);
                break;
            case 4:
                break;
            case 5:
                RelInquisitor.HandMoveToDefPosComplete(this);
                SyncState = SYNC_STATE.READY_TO_SYNC_ATK;
                break;
        }
    }
    public void ReciveHPChange(int structV, int shieldV)
    {
        StructValue = structV;
        ShieldValue = shieldV;

        // Sets both stored and current values. A structure of zero kills the fist, so a shoulder
        // at zero takes its fist with it.
        AdjustCurStructV(structV);
        AdjustCurShieldV(shieldV);

        if (structV == 0)
        {
            Death();
        }
    }
    protected void BeforeSyncToCenter()
    {
        // Keeps the center's x and takes the fist's y, so the closing move is horizontal; for
        // example, a fist at y=3 moves the center from (5, -1) to (5, 3, 0).
        SyncCenterTran.position = new Vector3(SyncCenterTran.position.x, transform.position.y, 0);
    }

    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // The fist takes no damage itself: everything goes to the shoulder, which receives the
        // fist's position for the damage number.
        RelShoulder.HurtParamFromPunch(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb, transform.position);
    }

    public void HitDrill()
    {
        // Only a fist in NORMAL state is shut down by a drill.
        if (SyncState != SYNC_STATE.NORMAL)
        {
            return;
        }
        
        AbleToSpawnDmg = false;

        // While a shutdown runs, further drill hits only clear AbleToSpawnDmg again; the timer is
        // not restarted.
        if (m_CoroShutdown == null)
        {
            MyAnim.SetBool("ExitShutdownBool", true);
            HitDrillEffect.Play("Shutdown");
            // The effect draws two orders above the fist's base sprite.
            HitDrillEffectSprite.sortingOrder = BaseSprite.sortingOrder + 2;
            m_ShutdownBuff = SpawnAndAssignBuff<InquisitorHand_PunchHand>(RelInquisitor.PunchShutdownBuff, this, BehavLimitDebuff.TypeOfBehavLimit.Lv2);
            CheckBuffAndAdd(m_ShutdownBuff);
            MyAnim.Play(EnterShutdownName);

            m_CoroShutdown = StartCoroutine(Shutdown());

            // Disables the drill checker; it comes back on only through AbleDestoryDrill.
            PunchChecker.gameObject.SetActive(false);
        }
    }
    protected IEnumerator Shutdown()
    {
        // The boss sets the duration. Afterwards the buff ends naturally, damage is re-enabled and
        // the navigation agent is turned back on.
        yield return new WaitForSeconds(RelInquisitor.PunchShutdownTime);
        RemoveBuffByIns(m_ShutdownBuff, Buff.TypeOfEnding.NaturalEnding);
        MyAnim.SetBool("ExitShutdownBool", false);

        m_CoroShutdown = null;
        AbleToSpawnDmg = true;
        MyAgent.enabled = true;

    }

    //钻机击中判定区
    [Tooltip("钻头摧毁检测器")]
    public InquisitorHand_PunchChecker PunchChecker;

    public void AbleDestoryDrill()
    {
        PunchChecker.gameObject.SetActive(true);
    }
    public void UnableDestoryDrill()
    {
        PunchChecker.gameObject.SetActive(false);
    }

    public void ShowToCenterParticle()
    {
        m_SyncTrailEmitModule.enabled = true;
    }
    public void CloseToCenterParticle()
    {
        m_SyncTrailEmitModule.enabled = false;
    }

    public void BuildingComplete()
    {
        BossRoom_Inquisitor room = RelativeDungRoom as BossRoom_Inquisitor;
        // Outside an Inquisitor boss room the fist has no targets to bind, so it dies instead.
        if(!room)
        {
            Death();
            return;
        }

        m_BuildComplete.Value = true;

        // Each side gets its own start and center points. The hit-down move targets the same
        // center transform that BeforeSyncToCenter adjusts.
        switch (RelShoulder.HandSide)
        {
            case Inquisitor.HAND_SIDE.LEFT:
                ActMove2SyncStartPos.TargetTran = room.LeftSyncStartPos;
                SyncCenterTran = room.SyncCenterTranLeft;
                SyncHitDownAct.TargetTran = SyncCenterTran;
                break;
            case Inquisitor.HAND_SIDE.RIGHT:
                ActMove2SyncStartPos.TargetTran = room.RightSyncStartPos;
                SyncCenterTran = room.SyncCenterTranRight;
                SyncHitDownAct.TargetTran = SyncCenterTran;
                break;
        }

        ActTrackPlayer.MinPos = room.TrackMin;
        ActTrackPlayer.MaxPos = room.TrackMax;

        MyAgent.enabled = true;
    }

    public override void Death()
    {
        // Sprites and collider are shown before dying, because a fist that dies before build
        // completion is still hidden.
        ToggleSprite(true);
        base.Death();
    }

    public void ToggleSprite(bool toggle)
    {
        SpritePart.gameObject.SetActive(toggle);
        ToggleSelfLogicCollider(toggle);
    }

    public enum SYNC_STATE
    {
        //正常状态
        NORMAL = 1,
        //请求同步
        REQUEST_SYNC = 2,
        //等待对方进入同步
        WAITING_SYNC = 3,
        //移动到开始位置
        MOVE_TO_START_POS = 4,
        //完成前置工作，准备同步击杀
        READY_TO_SYNC_ATK = 5
    }

}
//击中判定区
public class InquisitorHand_PunchChecker : MonoBehaviour
{
    [Tooltip("关联拳头")]
    public InquisitorHand_PunchHand RelHand;

    protected void OnTriggerEnter(Collider other)
    {
        // Only objects on layer 12 are checked, and only if their self-collision detector points
        // at a drill.
        if (other.gameObject.layer == 12)
        {
            Inquisitor_Drill tem = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva as Inquisitor_Drill;
            if (tem)
            {
                tem.HitByPunch();
                //判断是否处于同步状态 若不是 开始播放捶地行为
                if (!RelHand.StartSyncAtk)
                {
                    RelHand.HitDrill();
                }
            }

            return;
        }
    }
}

//钻子
public class Inquisitor_Drill : Enemy
{
    [Tooltip("无敌buff预制体")]
    public GameObject InviBuffPre;
    [SerializeField,Tooltip("")]
    protected BasicAbAction m_ActOnBeenDestroyByWaveEnd;

    protected Buff m_SpawnedInviBuff;

    public void DestroyByWaveEnd()
    {
        // Runs the configured action first, then dies.
        m_ActOnBeenDestroyByWaveEnd.ReadyToExeAction();
        Death();
    }

    public void HitByPunch()
    {
        // Deals 9999 normal damage with itself as the source and no triggered abilities.
        Hurt(this, BasicAvatar.TypeOfDmgOrHeal.Normal, 9999, transform.position, false);
    }

    public void SpawnInviBuff()
    {
        // Repeated calls keep a single invincibility buff, and the logic collider is off while the
        // buff lasts.
        if (m_SpawnedInviBuff != null)
        {
            return;
        }
        LogicCollider.SetActive(false);

        m_SpawnedInviBuff = SpawnAndAssignBuff<Inquisitor_Drill>(InviBuffPre, this, SpecialStateBuff.TypeOfSpecialState.Invincible);
        CheckBuffAndAdd(m_SpawnedInviBuff);
    }
    public void RemoveInviBuff()
    {
        if (m_SpawnedInviBuff == null)
        {
            return;
        }
        LogicCollider.SetActive(true);

        RemoveBuffByIns(m_SpawnedInviBuff, Buff.TypeOfEnding.NaturalEnding);
        m_SpawnedInviBuff = null;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Dropping the reference on despawn lets a pooled drill gain a new buff; the collider is
        // re-enabled as well.
        if (m_SpawnedInviBuff != null)
        {
            m_SpawnedInviBuff = null;
        }

        LogicCollider.SetActive(true);
    }
}
