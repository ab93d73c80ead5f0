/*
 * Drives a boss room through its battle states. Entering the room spawns the boss, and a chain of
 * coroutines locks player control, pans the camera to the boss and plays its intro. An
 * animation-event callback then hands control back and starts the fight. Defeat and
 * death-animation callbacks pan to the boss, clear the room, grant a short invincibility buff and
 * finally drop the cabin to the next level. A mid-fight hit-down camera sequence shares its
 * coroutine handle and invincibility buff with the defeat path, which cancels it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BasicBossRoom : DungeonRoom
{
    [Tooltip("当前Boss战状态")]
    public StateOfBossBattle BossBattleState;
    [Tooltip("该Boss房默认Boss预制体")]
    public GameObject BossPrefab;
    [Tooltip("Boss初始位置")]
    public Transform BossSpawnTrans;
    [Tooltip("boss血条类型")]
    public BattleInfoShowMng.BOSS_HP_BAR_TYPE BossHpBarType;
    protected BasicBoss m_CurMainBoss = null;   // 当前正在进行战斗的Boss
    /// <summary>
    /// Reset on spawn and set on defeat; it keeps a re-entered room from spawning the boss again.
    /// </summary>
    protected bool m_HasDefeatedBoss = false;
    [Tooltip("Boss倒地时是否看向Boss")] public bool IfLookAtBossOnHitDown;
    /// <summary>
    /// Derived in InitWhenSpawned as move + hold + move + 0.5, which matches the waits in
    /// CamMotionOnBossHitDown; with defaults 0.75 + 1.5 + 0.75 + 0.5 = 3.5 seconds.
    /// </summary>
    [HideInInspector] public float CamLookBossHitDownTotalTime;  // 镜头追踪Boss倒地一共耗时
    [HideInInspector] public Coroutine CamCoroOfBossHitDown;
    protected Buff InvinBuff_LookBossHitDown = null;     // Buff镜头锁定boss倒地时期的无敌Buff
    [Tooltip("玩家到达该boss房的点位")] public Transform PlayerArrivePos;
    [Tooltip("进入房间后 是否自动进行Boss登场演出")] public bool IfAutoOnStageShowAfterEnter = true;
    [Tooltip("进入房间后的等待时间")] public float WaitingTimeOnEnterRoom = 1.25f;
    [Tooltip("Boss登场时，镜头移动时间")] public float BossStageShowCamMoveTime = 1.25f;
    [Tooltip("Boss被击败时，镜头移动时间")] public float BossDeathCamMoveTime = 0.75f;
    [Tooltip("倒地时镜头移动时间")] public float CamMoveTimeOnHitDown = 0.75f;
    protected float StayLookBossHitDownTime = 1.5f; // 镜头锁定boss倒地时期维持时间
    [Tooltip("达到目标地点List")] public List<Transform> MoveDestinationPosList = new List<Transform>();  // 可能需要boss战开始时移动的自作y轴坐标改变 所以设为列表
    [Tooltip("前往下一关用空降仓")]
    public BossRoomCabin CabinToNextLv;  // 玩家击败boss后 会掉下一个安全舱 可以升到下一关
    [Tooltip("下一关ID")]
    public int NextLvIndex; // 下一关的ID 每个Boss的下一关ID都是定值 因此设为大关卡
    [Tooltip("空投舱降落音效")]
    public GameObject CabinFallingSEPre;
    [Header("")]
    [Tooltip("追加装备掉落位置")] public Transform AdditGearLootPos;
    [Tooltip("追加武器外装备掉落位置")] public Transform AdditExGearLootPos;
    [Tooltip("追加黄币掉落位置")] public Transform AdditSMLootPos;
    [Tooltip("追加蓝币掉落位置")] public Transform AdditSDLootPos;
    [Tooltip("追加红币箱掉落位置")] public Transform AdditHELootPos;
    /// <summary>
    /// Invincibility granted on boss defeat, kept so OnExitRoom can remove it if it is still
    /// active.
    /// </summary>
    private Buff _clearInviBuff;
    #region-Func-
    protected override void OnSpawned()
    {
        base.OnSpawned();
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();
    }
    protected override void InitWhenSpawned()
    {
        base.InitWhenSpawned();
        // 防止过小时间导致的bug
        if (WaitingTimeOnEnterRoom < 0.2f) WaitingTimeOnEnterRoom = 0.2f;
        // Clamps the intro pan to between 1 and 2.5 seconds, so 0.5 becomes 1 and 4 becomes 2.5;
        // later waits scale with this value.
        if (BossStageShowCamMoveTime < 1f) BossStageShowCamMoveTime = 1f;
        if (BossStageShowCamMoveTime > 2.5f) BossStageShowCamMoveTime = 2.5f;
        // 计算 镜头锁定boss坠落毯子时的总时间
        CamLookBossHitDownTotalTime = CamMoveTimeOnHitDown + StayLookBossHitDownTime + CamMoveTimeOnHitDown + 0.5f;
        m_HasDefeatedBoss = false;
        CurCanLinkIndexList.Clear();
    }
    public override void InitRoomData()
    {
        base.InitRoomData();
        // CabinToNextLv must be assigned in the inspector, or the next line throws.
        BossBattleState = StateOfBossBattle.Inactive;
        // 粗略确定下一层传送门的目标ID
        CabinToNextLv.NextLvIndex = NextLvIndex;
    }
    /// <summary>
    /// 在该房间生成Boss
    /// </summary>
    public virtual void SpawnTheBoss()
    {
        // The prefab must carry a BasicBoss component; the boss is readied first, then handed this
        // room.
        m_CurMainBoss = MainLevelScene.Instance.GenerateEnemyByPrefab(BossPrefab, BossSpawnTrans.position).GetComponent<BasicBoss>();
        m_CurMainBoss.ActiveAndGetReady();
        m_CurMainBoss.FuncAfterBossSpawn(this);
    }
    /// <summary>
    /// 在boss内部进入战场前
    /// </summary>
    public virtual void UpdateCurData() { }
    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        // Background music fades out on every entry, even into a cleared room.
        AudioManager.AudioMngIns.StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
        if (!IsCleared)
        {
            // Spawns only while uncleared, undefeated and with no boss alive, so leaving and
            // re-entering mid-fight does not duplicate the boss.
            if (!m_HasDefeatedBoss && m_CurMainBoss == null)
            {   // 只有无Boss时 玩家再次进入一次房间 才再次自动生成Boss
                FuncOnPlayerEnterBossRoom();
            }
        }
    }
    
    public override void OnExitRoom()
    {
        base.OnExitRoom();
        if (_clearInviBuff)
        {
            MainLevelScene.PlayerSc.RemoveBuffByIns(_clearInviBuff, Buff.TypeOfEnding.NaturalEnding);
            _clearInviBuff = null;
        }
    }

    /// <summary>
    /// 玩家进入boss房间时，需要执行的内容
    /// </summary>
    protected virtual void FuncOnPlayerEnterBossRoom()
    {
        SpawnTheBoss();
        UIManager.UIMInstance.LeaveCurUIModule();
        if (IfAutoOnStageShowAfterEnter)
        {
            LookAtBossFirstly();
        }
    }
    public void LookAtBossFirstly()
    {
        StartCoroutine(LookAtBossThenOnStageShow());
    }
    /// <summary>
    /// 在boss登台状态时，就是玩家刚进入BOSS房时 镜头先看boss的状态
    /// </summary>
    /// <returns></returns>
    protected IEnumerator LookAtBossThenOnStageShow()
    {
        BossBattleState = StateOfBossBattle.BossOnStageShow;    // boss战斗进度 切换至等待出场
        // Control and camera follow are toggled with this room as the source, and OnBossStageEnd
        // re-enables both with the same source.
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);
        yield return new WaitForSeconds(WaitingTimeOnEnterRoom);
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(m_CurMainBoss.transform.position, BossStageShowCamMoveTime);
        // The intro waits BossStageShowCamMoveTime + 0.8 before playing, e.g. 1.25 gives 2.05
        // seconds after the pan starts.
        StartCoroutine(BossOnStage());
    }
    protected virtual IEnumerator BossOnStage()
    {
        yield return new WaitForSeconds(BossStageShowCamMoveTime + 0.8f);
        m_CurMainBoss.PlayOnstageShow();
    }
    /// <summary>
    /// 在boss显现出来结束后（动画事件被调用）
    /// </summary>
    public virtual void AfterBossStageAnimEnd()
    {
        // Invoked by the boss intro animation's event; it is the only shown path to InBattle.
        StartCoroutine(OnBossStageEnd());
    }
    protected IEnumerator OnBossStageEnd()
    {
        AudioManager.AudioMngIns.PlayBossRoomBGM();
        BattleInfoShowMng.BIMInstance.SpawnBossHPBar(m_CurMainBoss, BossHpBarType);
        yield return new WaitForSeconds(0.8f);
        // The return pan takes 40% of the intro pan; with 1.25 that is 0.5 s, and control returns
        // after 0.5 + 0.15 = 0.65 s.
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(BossStageShowCamMoveTime * 0.4f);
        yield return new WaitForSeconds(BossStageShowCamMoveTime * 0.4f + 0.15f);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        yield return new WaitForSeconds(0.33f);     // 让镜头和玩家恢复后，boss才进入战斗状态
        // Called 0.33 s after control returns, so the boss starts fighting only once the player
        // can act.
        m_CurMainBoss.FormallyEnterWork();
        BossBattleState = StateOfBossBattle.InBattle;   //  boss战斗进度 切换至进入boss战
        // MyTPM is hidden for the fight and shown again in DelayCamLookAtPlayer and
        // OnPlayFailedInTheRoom.
        if (MyTPM) MyTPM.gameObject.SetActive(false);
    }
    /// <summary>
    /// 当Boss被击败时
    /// </summary>
    public virtual void OnBossBeDefeated()
    {
        m_HasDefeatedBoss = true;   // 表明boss房间已经打赢过的
        BattleInfoShowMng.BIMInstance.HideBossHPBar(m_CurMainBoss);
        // Stops any ongoing fire so the player's weapon does not keep shooting through the death
        // cutscene.
        if (MainLevelScene.PlayerSc.CurrentWeapon) MainLevelScene.PlayerSc.CurrentWeapon.InterruptFire();
        LookAtDefeatedBoss();
        ClearThisRoom();
        AudioManager.AudioMngIns.StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
        // Clears leftover enemy projectiles, and the five-second invincibility below covers the
        // death sequence.
        MainLevelScene.Instance.EnermyProjectilePool.DespawnAll();
        _clearInviBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<GameObject>(
            BuffPrefabBase.Instance.InviBuff_OT.Asset as GameObject,
            MainLevelScene.Instance.gameObject, SpecialStateBuff.TypeOfSpecialState.Invincible, 5f);
        MainLevelScene.PlayerSc.CheckBuffAndAdd(_clearInviBuff);
        AudioManager.StopAllSE();
    }
    /// <summary>
    /// 房间被清除时要做的事情
    /// </summary>
    public override void ClearThisRoom()
    {
        base.ClearThisRoom();
        ThePlayer.StopOnRoomInBattlePAb();
        MMDungeonGenerator.MMDGIns.ReduceURoomPAbRemainTimes();
    }
    /// <summary>
    /// （闯过boss房后） 导向看向boss
    /// </summary>
    protected virtual void LookAtDefeatedBoss()
    {
        // Cancels a running hit-down sequence first; that call re-enables camera follow, so the
        // disabling lines must come after it.
        StopLookAtBossOnHitDown();
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(m_CurMainBoss.transform.position, BossDeathCamMoveTime);
    }
    /// <summary>
    /// boss死亡动画结束后
    /// </summary>
    public virtual void AfterBossDeathAnimEnd()
    {
        // Invoked after the boss death animation; the 1 s delay below lets the death pose stay in
        // view.
        StartCoroutine(DelayCamLookAtPlayer());
    }
    protected virtual IEnumerator DelayCamLookAtPlayer()
    {
        yield return new WaitForSeconds(1f);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(1.3f);
        // Marks the fight finished before the cabin drops, while the camera returns over 1.3 s.
        BossBattleState = StateOfBossBattle.BattleFinished;
        LandTheCabin();
        if (MyTPM) MyTPM.gameObject.SetActive(true);
    }
    /// <summary>
    /// 在boss倒地时 镜头看boss
    /// </summary>
    public void LookAtBossOnHitDown()
    {
        // Stopping first restarts the sequence on repeated hit-downs instead of stacking
        // coroutines or invincibility buffs.
        StopLookAtBossOnHitDown();
        CamCoroOfBossHitDown = StartCoroutine(CamMotionOnBossHitDown());
    }
    public void StopLookAtBossOnHitDown()
    {
        // Safe to call when nothing is running; camera follow is re-enabled either way.
        if (CamCoroOfBossHitDown != null)
        {
            StopCoroutine(CamCoroOfBossHitDown);
            CamCoroOfBossHitDown = null;
        }
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        if (InvinBuff_LookBossHitDown)
        {
            ThePlayer.RemoveBuffByIns(InvinBuff_LookBossHitDown, Buff.TypeOfEnding.BeSuspended);
            InvinBuff_LookBossHitDown = null;
        }
    }
    protected IEnumerator CamMotionOnBossHitDown()
    {
        // 暂时把镜头锁定在boss上
        InvinBuff_LookBossHitDown = ThePlayer.MakeMeInvincible();
        MainLevelScene.Instance.MainCamControl.MoveToAssignedPos(m_CurMainBoss.transform.position, CamMoveTimeOnHitDown);
        float holdTimeTotal = CamMoveTimeOnHitDown + StayLookBossHitDownTime;
        MainLevelScene.Instance.ToggleCameraFollow(false, gameObject);
        // Holds for the pan plus StayLookBossHitDownTime, 0.75 + 1.5 = 2.25 s with defaults,
        // before panning back.
        yield return new WaitForSeconds(holdTimeTotal);
        MainLevelScene.Instance.ToggleCameraFollow(true, gameObject);
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(CamMoveTimeOnHitDown);
        yield return new WaitForSeconds(CamMoveTimeOnHitDown + 0.5f);
        // Invincibility lasts until the return pan plus 0.5 s has passed, and is skipped if
        // StopLookAtBossOnHitDown already removed it.
        if(InvinBuff_LookBossHitDown)
        {
            ThePlayer.RemoveBuffByIns(InvinBuff_LookBossHitDown, Buff.TypeOfEnding.BeSuspended);
            InvinBuff_LookBossHitDown = null;
        }
    }
    /// <summary>
    /// 落地下一层的传送门舱
    /// </summary>
    protected virtual void LandTheCabin()
    {
        StartCoroutine(DelyWithFallSE());
    }
    public override void OnPlayFailedInTheRoom()
    {
        base.OnPlayFailedInTheRoom();
        // A failed run hides the boss HP bar, ends the battle state and shows MyTPM again.
        BattleInfoShowMng.BIMInstance.HideBossHPBar(m_CurMainBoss);
        BossBattleState = StateOfBossBattle.BattleFinished;
        if (MyTPM) MyTPM.gameObject.SetActive(true);
    }
    public void ShowMechanismInfoWord(int wordInfoID, float messageDely = 0.15f, float msgLiftTime = -1)
    {
        string[] textLines = UITextManager.Instance.GetUITextDataByID(wordInfoID);
        if (textLines == null) return;
        // The language value plus one picks the column, so language 0 reads textLines[1]; a
        // missing ID returns silently.
        string message = textLines[(int)TotalMMManager.TotalMMMng.GameLanguage + 1];
        UIManager.UIMInstance.AnnBoardMng.DelayShowASimpleAnnBox(messageDely, message, AnnouncementBoardMng.TypeOfSimpleAnnBox.Normal, msgLiftTime);
    }
    protected IEnumerator DelyWithFallSE()
    {
        ShowCabinLand();
        yield return new WaitForSeconds(0.5f);
        // The cabin appears at once, and its falling sound plays 0.5 s later at the cabin's
        // position only if a sound prefab is set.
        if (CabinFallingSEPre)
            AudioManager.PlaySoundEffectWithOverride(CabinFallingSEPre, CabinToNextLv.transform.position);
    }
    public void ShowCabinLand()
    {
        CabinToNextLv.gameObject.SetActive(true);
        // The fall coroutine runs on this room, so it stops if this room's coroutines are stopped.
        StartCoroutine(CabinToNextLv.StartFallCabin());
    }
    /// <summary>
    /// The values are numbered in battle order, from not started to finished.
    /// </summary>
    public enum StateOfBossBattle
    {
        Inactive = 0,
        BossOnStageShow = 1,
        InBattle = 2,
        BattleFinished = 3,
    }
    #endregion
}
