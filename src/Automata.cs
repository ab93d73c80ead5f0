/*
 * Drives a pooled automaton from spawn to despawn. On spawn it takes the automata pool, and a
 * Virtual automaton drops its nav agent and turns its colliders off. InitAutomata then follows the
 * summoner chain down to a Player, reads stats from the manager's data row, clamps the lifetime
 * and builds HP bar, weapon, navigation, behaviour tree, radar and abilities. GetReadyToWork sets
 * the Working state and optionally plays a call-out under an invincibility buff, and OnLifeTime
 * counts down ByTime lifetimes. EnterDyingInLogic tears everything down and notifies the player,
 * the summoning action and the BEAAb, and DelayDespawnDeadBehavAva hides the body and returns the
 * object to the pool.
 */
using Pixeye.Unity;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;

public class Automata : BehavAvatar
{
    public enum TotalClassOfAutomata
    {
        Virtual, Entity
    }
    public enum TypeOfCallBack
    {
        ByTime, Mechanical
    }
    public enum TypeOfSummoner
    {
        None, AbAction, BEAAb, Avatar
    }


    [Foldout("Automata基础相关", true)]
    [Tooltip("无人机ID")]
    public int AutomataID;


    [Tooltip("无人机总分类")]
    public TotalClassOfAutomata AmTotalClass;
    /// <summary>
    /// Set by InitAutomata from the generic type argument; an Equipment summoner is also recorded
    /// as Avatar, because its player becomes the Summoner.
    /// </summary>
    [HideInInspector] public TypeOfSummoner SummonerType;

    [HideInInspector] public AutomataManager AmManager;

    [HideInInspector] public AutomataAnimEvent AmAnimEvent;
    [HideInInspector] public AnimatorStateInfo AmAnimStateInfo;
    public TypeOfCallBack CallBackType;

    /// <summary>
    /// Seconds of Working time a ByTime automaton lives; taken from column 14 of the data row and
    /// then clamped by CorrectPropertyValue to the range 3 to 300.
    /// </summary>
    [HideInInspector] public float AutomataLastTime;
    /// <summary>
    /// Grows by Time.deltaTime in OnLifeTime only while Working and ByTime; OnDespawned zeroes it
    /// so a reused pooled instance starts a fresh countdown.
    /// </summary>
    protected float m_AmPassedTime;

    [Tooltip("在激活后是否播放登场动画")]
    public bool IfPlayCallOutAnimOnReady;
    protected string CallOutAnimSName = "CallOut";
    /// <summary>
    /// Non-null only between PlayCallOutAnim and OnCallOutAnimEnd, so it also serves as the
    /// "call-out in progress" flag read by ShowInvalidAtkTip and TriggerTheAbExecutionByPlayerAct.
    /// </summary>
    protected Buff InviBuffOnCallOut;

    [Tooltip("当主人进入新房间，无人机是否回收")]
    public bool IfRecycleOnOwnerEnterNewRoom;


    [HideInInspector] public GameObject Summoner;
    [HideInInspector] public AbActSummonAm RelativeAbAct;
    [HideInInspector] public BasicBEActiveAb RelativeBEAAb;
    [HideInInspector] public BasicAvatar RelativeAvatar;
    [HideInInspector] public Player RelativePlayer;



    protected float m_DisBtwOwner;
    protected float m_SqrDisBtwOwner;
    protected Vector3 m_ToSummonerVec;
    protected Vector3 m_ForwardVec;
    protected Vector3 m_ToTargetVec;
    protected Vector3 m_GuideVec;
    protected float m_DisBtwTarget;


    [Tooltip("可否被Enemy搜索作为目标")]
    public bool CanBeSearchedAsEnemyTarget = true;

    protected float MinAgentRadius = 0.01f;

    [Tooltip("是否一直瞄准向玩家光标位置")]
    public bool IfKeepAimToPlayerCursor;

    [Tooltip("无人机的所有技能")]
    public List<AutomataAbility.BasicAmAbility> MyAbilityList;

    [Tooltip("虚拟无人机的运动技能")]
    public AutomataAbility.AmAb_VirtualTypeMotion VirtualAmMotionAb;

    [Foldout("Automata基础相关", false)]
    [Tooltip("由玩家操作触发而执行的技能")]
    public AutomataAbility.BasicAmAbility AbExeByPlayerAction;

    /// <summary>
    /// Bounds applied by CorrectPropertyValue to AutomataLastTime.
    /// </summary>
    protected float AmLastTimeLowerLim = 3;
    protected float AmLastTimeUpperLim = 300;



    public AutomataManager GetManager()
    {
        return AmManager;
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        MySpawnPool = MainLevelScene.Instance.AutomataPool;
        ClassType = TypeOfClass.Automata;
        gameObject.layer = 15;
        AmCheckOnSpawned();
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();
        m_AmPassedTime = 0;
    }

    protected virtual void AmCheckOnSpawned()
    {
        // A Virtual automaton loses its agent here: disabling it and then nulling the reference
        // makes the later MyAgent checks in GetReadyToWork and EnterDyingInLogic skip it, so the
        // NavMesh test never fails for it.
        m_delayDespawnTime = 0;
        switch (AmTotalClass)
        {
            case TotalClassOfAutomata.Virtual:
                if(MyAgent)
                {
                    MyAgent.enabled = false;
                    MyAgent = null;
                }


                BodyPart.transform.localRotation = Quaternion.Euler(Vector3.zero); 
                if(IndieWeaponPart)
                {
                    IndieWeaponPart.transform.localRotation = Quaternion.Euler(Vector3.zero);
                }
                // For a Virtual automaton both toggles deactivate the collider objects whatever
                // argument is passed.
                ToggleSelfRigiCollider(false);
                ToggleSelfLogicCollider(false);
                break;
        }
    }

    protected override void InitSpriteObjComponent()
    {
        base.InitSpriteObjComponent();
        // BodySprite must carry an AutomataAnimEvent; it is linked back to this automaton so
        // animation events can reach it.
        AmAnimEvent = BodySprite.GetComponent<AutomataAnimEvent>();
        AmAnimEvent.AssignAutomata(this);
    }

    #region 初始赋值
    public virtual void InitAutomata<T>(T summoner)
    {
        InitAvatar();
        #region 再进行赋值
        // The object comes from a spawn pool, so every summoner link is cleared first; otherwise a
        // reused instance could keep links from its previous summoner.
        Summoner = null;
        RelativeAbAct = null;
        RelativeBEAAb = null;
        RelativeAvatar = null;
        RelativePlayer = null;
        // The branch is chosen by the compile-time type T, not by the runtime type of summoner, so
        // the caller must pass the argument typed as one of the four handled classes or a
        // subclass. RelativePlayer has to end up non-null, because the lines after the branches
        // read RelativePlayer.AMManager and its room.
        if (typeof(T) == typeof(AbActSummonAm) || typeof(T).IsSubclassOf(typeof(AbActSummonAm)))
        {
            SummonerType = TypeOfSummoner.AbAction;
            Summoner = (summoner as AbActSummonAm).gameObject;
            RelativeAbAct = Summoner.GetComponent<AbActSummonAm>();
            // The BEAAb link is copied only when the summoning ability is a body-equipment active
            // ability; otherwise it stays null and BuildLinkWithBEAAb is skipped.
            if (RelativeAbAct.RelativeAb.AbilityTotalType == BasicAbility.TotalTypeOfAbility.BodyEqActiveAb)
            {
                this.RelativeBEAAb = RelativeAbAct.RelativeBEAAb;
            }
            this.RelativeAvatar = RelativeAbAct.MyAvaOwner;
            this.RelativePlayer = RelativeAbAct.MyPlayer;
        }
        else if (typeof(T) == typeof(BasicBEActiveAb) || typeof(T).IsSubclassOf(typeof(BasicBEActiveAb)))
        {
            SummonerType = TypeOfSummoner.BEAAb;
            Summoner = (summoner as BasicBEActiveAb).gameObject;
            RelativeBEAAb = Summoner.GetComponent<BasicBEActiveAb>();
            RelativeAvatar = RelativeBEAAb.MyPlayerOwner;
            RelativePlayer = RelativeAvatar.GetComponent<Player>();
        }
        else if (typeof(T) == typeof(BasicAvatar) || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            SummonerType = TypeOfSummoner.Avatar;
            Summoner = (summoner as BasicAvatar).gameObject;
            RelativeAvatar = Summoner.GetComponent<BasicAvatar>();
            RelativePlayer = RelativeAvatar.GetComponent<Player>();
        }
        else if (typeof(T) == typeof(Equipment) || typeof(T).IsSubclassOf(typeof(Equipment)))
        {
            SummonerType = TypeOfSummoner.Avatar;
            Summoner = (summoner as Equipment).RelativePlayer.gameObject;
            RelativeAvatar = Summoner.GetComponent<BasicAvatar>();
            RelativePlayer = RelativeAvatar.GetComponent<Player>();
        }

        AmManager = RelativePlayer.AMManager;
        RelativeDungRoom = RelativePlayer.RelativeDungRoom;
        if (RelativeBEAAb)
        {
            BuildLinkWithBEAAb();
        }
        AssignRelativeRoom(RelativePlayer.RelativeDungRoom);

        // Columns 5 to 14 of the row fill ranges, speeds and defence values; float columns are
        // parsed with the invariant culture so a decimal point reads the same on every locale.
        // When no row is found the fields keep the values they already had.
        m_tableData = AmManager.GetAmDataByID(AutomataID);
        if (m_tableData != null)
        {
            AlarmRange = float.Parse(m_tableData[5], CultureInfo.InvariantCulture);
            StartAttackingRange = float.Parse(m_tableData[6], CultureInfo.InvariantCulture);
            StopDistance = float.Parse(m_tableData[7], CultureInfo.InvariantCulture);
            OriMoveSpeed = float.Parse(m_tableData[8], CultureInfo.InvariantCulture);
            TowardSpeed = float.Parse(m_tableData[9], CultureInfo.InvariantCulture);
            OriAimRotateSpd = float.Parse(m_tableData[10], CultureInfo.InvariantCulture);
            MaxShieldValue = int.Parse(m_tableData[11]);
            MaxStructValue = int.Parse(m_tableData[12]);
            ShieldDmgVoidRate = float.Parse(m_tableData[13], CultureInfo.InvariantCulture);
            AutomataLastTime = float.Parse(m_tableData[14], CultureInfo.InvariantCulture);
        }
        InitDetectData();

        #region V3.1_DamageVoidRate_Auto
        // Current values are refilled from the maximum and original values on every init, so a
        // reused instance starts with full structure and shield.
        StructValue = MaxStructValue;
        ShieldValue = MaxShieldValue;
        OriDamageVoidRate = 0;
        CurAimRotateSpd = OriAimRotateSpd;
        CurMoveSpeed = OriMoveSpeed;
        CurDamageVoidRate = OriDamageVoidRate;
        #endregion

        switch (AmTotalClass)
        {
            case TotalClassOfAutomata.Virtual:
                // A Virtual automaton gets no HP bar, no hit-back rigidity, no behaviour-limit
                // animation and cannot be picked as a target by enemies; the Entity case changes
                // only the HP-bar flag.
                IfHasMyHPBar = false;
                CanEnterHitBackRigidty = false;
                IfHasBehavLimAnim = false;
                CanBeSearchedAsEnemyTarget = false;
                break;
            case TotalClassOfAutomata.Entity:
                IfHasMyHPBar = true;
                break;
        }

        m_ImmuneHitBackTime = 2.2f;
        #region V3.1_HitBack_Auto
        m_TimeForCheckContinueHitBack = 1.8f;
        m_MaxContiHitBackTimes = 5;
        #endregion

        CheckFinalResistHitBackRate();
        // Runs after the table parse so the clamp applies to the value read from the row.
        CorrectPropertyValue();
        InitMyIndieWeapon();

        AssignAvaToward(CharacterToward.Right);

        MyBattleInfoMng = BattleInfoShowMng.BIMInstance;

        InitNavData();
        InitMyBT();
        InitRadarAsDefault();

        InitMyAbilities();
        #endregion

        // Set last, after every init step has run.
        CharacterInitCompleted = true;
    }

    #region 初始化执行函数
    public override void InitMyHpBar()
    {
        base.InitMyHpBar();
        // A bar is spawned only when the automaton wants one, does not already hold one and has an
        // HPBarPos anchor.
        if (IfHasMyHPBar)
        {
            if(!MyHPBar)
            {
                if(HPBarPos)
                {
                    MyBattleInfoMng.SpawnAmHpBar(this);
                }
            }
        }
    }
    public override void InitRadarAsDefault()
    {
        if (MyRadar == null)
            return;
        // Scans only physics layer 12, out to AlarmRange as read from the data row.
        LayerMask scanLayer = 1 << 12;

        float range = AlarmRange;
        MyRadar.AssignSearchData(scanLayer, range, 1);
    }
    protected virtual void BuildLinkWithBEAAb()
    {
        // Calling this without a BEAAb link does nothing.
        if (!RelativeBEAAb)
        {
            return;
        }

        RelativeBEAAb.OnSummonedMyAm(this);
    }
    protected void CorrectPropertyValue()
    {
        // Worked example: a table value of 1 becomes 3, 500 becomes 300, and 45 stays 45.
        if (AutomataLastTime < AmLastTimeLowerLim)
        {
            AutomataLastTime = AmLastTimeLowerLim;
        }
        else if(AutomataLastTime > AmLastTimeUpperLim)
        {
            AutomataLastTime = AmLastTimeUpperLim;
        }
    }
    #endregion

    public override void AssignCurPools()
    {
        base.AssignCurPools();
        ProPool = MainLevelScene.Instance.PlayerProjectilePool;
    }

    /// <summary>
    /// 继承该方法时必须记得调用AssignRelativeObj方法，以将AB和本类的对象连接
    /// </summary>
    public override void InitMyAbilities()
    {
        // Null entries in MyAbilityList are skipped rather than linked.
        base.InitMyAbilities();

        for (int i = 0; i < MyAbilityList.Count; i++)
        {
            if (MyAbilityList[i])
            {
                MyAbilityList[i].AssignRelativeObj(this);
            }
        }
    }

    public override void UpdateAtkPropertyByEffect()
    {
        base.UpdateAtkPropertyByEffect();
    }

    public override void EffectOnPerHitDamage()
    {
        //★用其最原初的伤害值，而不是当前数值
        tempPerHitDamage = Mathf.RoundToInt(OriPerHitDamage * GlobalDamageRate * RelativePlayer.GlobalDamageRate * RelativePlayer.CurAmDmgRate);
        if(tempPerHitDamage > DamageValueUpperLim)
        {
            CurPerHitDamage = DamageValueUpperLim;
        }
        else if(tempPerHitDamage <= DamageValueUpperLim && tempPerHitDamage >= DamageValueLowerLim)
        {
            CurPerHitDamage = tempPerHitDamage;
        }
        else
        {
            CurPerHitDamage = DamageValueLowerLim;
        }
    }

    public void GetAtkPropFromSelfOriProp()
    {
        UpdateAtkPropertyByEffect();
    }

    public void BeUpdatedByOutsideAtkProp(int dmg, float proSpd, float proLifeTime, float critChance, float hitF, float hitT)
    {
        // Overwrites the original attack values with the caller's, then recomputes the current
        // ones through UpdateAtkPropertyByEffect.
        OriPerHitDamage = dmg;
        OriProSpd = proSpd;
        OriProLifeTime = proLifeTime;
        OriCritChance = critChance;
        OriHitBackForceV = hitF;
        OriHitBackTime = hitT;

        UpdateAtkPropertyByEffect();
    }


    public virtual void SetPlaceNearToPlayer()
    {
        if (RelativePlayer == null)
            return;
        // Without a RelativePlayer nothing is moved. A Virtual automaton moves only when its
        // motion ability is of the Follow type.
        switch(AmTotalClass)
        {
            case TotalClassOfAutomata.Virtual:
                if (VirtualAmMotionAb && VirtualAmMotionAb.MotionType == AutomataAbility.AmAb_VirtualTypeMotion.TypeOfMotion.Follow)
                {
                    VirtualAmMotionAb.SetPosToFollowAnchor();
                }
                break;
            case TotalClassOfAutomata.Entity:
                // An Entity is placed at a random point inside a disc the size of the player's
                // rigid collider. Example: radius 0.5 and a random sample (0.3, -0.2) put it at
                // the player's x + 0.3, y - 0.2, with z forced to 0.
                Vector2 ranPoint = Random.insideUnitCircle * RelativePlayer.RigiCollider.radius;
                Vector3 targetPoint = new Vector3(RelativePlayer.transform.position.x + ranPoint.x, RelativePlayer.transform.position.y + ranPoint.y, 0);
                PlaceMeAtAPos(targetPoint);
                break;
        }   
    }
    #endregion

    public override void ToggleSelfRigiCollider(bool b)
    {
        if (RigiCollider == null)
            return;
        switch(AmTotalClass)
        {
            case TotalClassOfAutomata.Virtual:
                RigiCollider.gameObject.SetActive(false);
                break;
            case TotalClassOfAutomata.Entity:
                RigiCollider.gameObject.SetActive(b);
                break;
        }
    }
    public override void ToggleSelfLogicCollider(bool b)
    {
        if (LogicCollider == null)
            return;
        switch (AmTotalClass)
        {
            case TotalClassOfAutomata.Virtual:
                LogicCollider.gameObject.SetActive(false);
                break;
            case TotalClassOfAutomata.Entity:
                LogicCollider.gameObject.SetActive(b);
                break;
        }
    }

    #region 行为树相关
    IEnumerator DelyDead()
    {
        // Waits one frame before re-enabling the animator and calling Death; GetReadyToWork starts
        // it when the agent is off the NavMesh.
        yield return null;
        MyAnim.enabled = true;
        Death();
    }

    public override void ActiveComponent()
    {
        base.ActiveComponent();
        // Only an Entity turns its logic collider and BasePoint back on; a Virtual one keeps them
        // off.
        switch (AmTotalClass)
        { 
            case TotalClassOfAutomata.Entity:
                ToggleSelfLogicCollider(true);
                if(BasePoint)
                {
                    BasePoint.gameObject.SetActive(true);
                }
                break;
        }

    }

    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();

        // An Entity whose agent is not on the NavMesh gives up on readiness and dies one frame
        // later; the remaining setup is skipped.
        if (MyAgent && !MyAgent.isOnNavMesh)
        {
            Debug.Log("!!---------无人机: " + gameObject.name + " 不在NavMesh表面，准备失败");
            StartCoroutine(DelyDead());
            return;
        }

        ToggleMyAnimator(true);

        ToggleRenderSort(true);
        // A Surround-motion automaton drops automatic render sorting and uses the fixed sort value
        // 500 instead.
        if (VirtualAmMotionAb && VirtualAmMotionAb.MotionType == AutomataAbility.AmAb_VirtualTypeMotion.TypeOfMotion.Surround)
        {
            IfRenderSortOnSpawned = false;
            ToggleRenderSort(false);

            UpdateSpriteRenderSort(500);
        }


        if (IndieWeaponObj)
        {
            IndieWeaponObj.EnterWork();
        }

        // Entering Working is what lets OnLifeTime and TriggerTheAbExecutionByPlayerAct act.
        BehavAvaWorkState = WorkStateOfBehavAva.Working;

        if(RelativePlayer)
        {
            RelativePlayer.OnSummonMyAutomata(this);
        }
        ClearExeBTMainPartBanList();
        if (MyBT)
        {
            MyBT.enabled = true;
            MyBT.EnableBehavior();
        }

        //★为了使得开启MyBT.enable时不会先执行一遍新的目标状态，这里先悬停一下行为树
        SuspendAllBehaviour();
        DelayStartBTCoro = StartCoroutine(DelayStartBehavTree());

        //以下必须在最后面
        if((int)AmTotalClass == 0 && VirtualAmMotionAb)
        {
            VirtualAmMotionAb.ReadyToExeAbility();
            if(VirtualAmMotionAb.MotionType == AutomataAbility.AmAb_VirtualTypeMotion.TypeOfMotion.Follow)
            {
                FlipWithPlayerToward();
            }
        }
        #region V3.1_PAbOriginal_Auto
        InitMyOriginPAbOnPrefab();
        StartOnKeepAlivePAb();
        #endregion
        if (IfPlayCallOutAnimOnReady)
        {
            PlayCallOutAnim();
        }
    }

    public virtual void PlayCallOutAnim()
    {
        // The returned buff is kept so OnCallOutAnimEnd can remove exactly this instance; main
        // behaviour-tree execution is blocked under this gameObject as the key until then.
        InviBuffOnCallOut = MakeMeInvincible();
        ToggleExeBTMainPartPermission(false, gameObject);
        PlayBodyTargetAnimState(CallOutAnimSName, 0f);
        if (IndieWeaponObj)
        {
            IndieWeaponObj.HideIndieWeapon();
        }
    }

    public override void OnLifeTime()
    {
        // Does nothing unless Working, so the lifetime stops counting once EnterDyingInLogic sets
        // Inactive.
        if (BehavAvaWorkState != WorkStateOfBehavAva.Working)
            return;
        if (CallBackType == TypeOfCallBack.ByTime)
        {
            m_AmPassedTime += Time.deltaTime;
            // Example: with AutomataLastTime 10, Death fires on the first Working frame where the
            // summed deltaTime reaches 10 seconds; the Dead check keeps it from firing on an
            // automaton that is already dead.
            if (m_AmPassedTime >= AutomataLastTime && AvatarTotalState != TotalStateOfAvatar.Dead)
            {
                Death();
            }
        }
        //★无人机的重点是时刻瞄准玩家光标
        if(IfKeepAimToPlayerCursor)
        {
            // Needs RelativePlayer to be set; it reads the cursor position every frame.
            CheckDirection(RelativePlayer.MyCursorWorldPos);
        }
    }
    #endregion

    #region 战斗相关
    public override void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos)
    {
        // Only an Entity passes hits on to the base judgement; a Virtual automaton ignores every
        // hit in both overloads.
        switch(AmTotalClass)
        {
            case TotalClassOfAutomata.Entity:
                base.GetHittedJudgement<T>(sourceObj, dmgVType, damage, causeDmgPos);
                break;
        }
    }
    public override void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        switch (AmTotalClass)
        {
            case TotalClassOfAutomata.Entity:
                base.GetHittedJudgement<T>(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
                break;
        }
    }
    #endregion




    /// <summary>
    /// 提示“当前无人机不可被攻击”
    /// </summary>
    protected override void ShowInvalidAtkTip()
    {
        // The base tip is suppressed while the call-out invincibility buff is active.
        if (InviBuffOnCallOut == null)
        {
            base.ShowInvalidAtkTip();
        }
    }

    #region 朝向
    public virtual void FlipWithPlayerToward()
    {
        if (RelativePlayer == null)
            return;
        // The player's Right facing maps to FlipBodyByToward(2) and Left to FlipBodyByToward(1);
        // any other facing leaves the body as it is.
        switch (RelativePlayer.CharaToward)
        {
            case CharacterToward.Right:
                FlipBodyByToward(2);
                break;
            case CharacterToward.Left:
                FlipBodyByToward(1);
                break;
        }
    }
    public virtual void ChangeVirtualAmTowardVec(Vector3 towardV)
    {
        // Only a Virtual automaton is rotated. The angle is unsigned, so the cross product's z
        // sign picks the direction. Example: right (1,0,0) and towardV (0,1,0) give an angle of 90
        // and a cross z of 1, so z grows by 90 and right turns to point along +y.
        if ((int)AmTotalClass != 0)
            return;
        float dotValue = Vector3.Angle(transform.right, towardV);
        if (Vector3.Cross(transform.right, towardV).z > 0)
        {//当Cross叉乘大于0时，表示屏幕中向量a顺时针旋转得到向量b
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.localEulerAngles.z + dotValue));
        }
        else
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.localEulerAngles.z - dotValue));
        }
    }
    #endregion

    #region 死亡
    public override void Death()
    {
        base.Death();
    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();

        // The bar is shrunk before it is returned to the battle-info manager, and the reference is
        // cleared so InitMyHpBar spawns a new one after reuse.
        if (IfHasMyHPBar)
        {
            if(MyHPBar)
            {
                MyHPBar.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                BattleInfoShowMng.BIMInstance.DespawnAmHpBar(this);
                MyHPBar = null;
            }
        }

        // Setting Dead and Inactive here stops OnLifeTime and any later player-triggered ability.
        AvatarTotalState = TotalStateOfAvatar.Dead;
        BehavAvaWorkState = WorkStateOfBehavAva.Inactive;

        PauseMyBt();
        BanExeBTMainPartGoList.Clear();
        if(MyAgent)
        {
            MyAgent.enabled = false;
        }

        // Each ability, then the player, then the summoning action (only for AbAction summoners)
        // and the BEAAb are told of the death, in that order.
        for (int i = 0; i < MyAbilityList.Count; i++)
        {
            if (MyAbilityList[i])
            {
                MyAbilityList[i].OnMyAmOwnerDie();
            }
        }

        if(RelativePlayer)
        {
            RelativePlayer.OnRecycleMyAutomata(this);
        }
        if(SummonerType == TypeOfSummoner.AbAction && RelativeAbAct)
        {
            RelativeAbAct.OnSpawnedAmDespawn(this);
        }
        if (RelativeBEAAb)
        {
            RelativeBEAAb.OnMyAmCalledBack(this);
        }
    }

    public void OnCallOutAnimEnd()
    {
        // Undoes PlayCallOutAnim step by step, using the same gameObject key to lift the
        // behaviour-tree ban, then calls the subclass hook last.
        if(InviBuffOnCallOut)
        {
            RemoveBuffByIns(InviBuffOnCallOut, Buff.TypeOfEnding.BeSuspended);
            InviBuffOnCallOut = null;
        }
        RecoverBodyAnimToIdleState();
        ToggleExeBTMainPartPermission(true, gameObject);
        if (IndieWeaponObj)
        {
            IndieWeaponObj.ShowIndieWeapon();
        }

        OnCallOutAnimEndFunc();
    }
    /// <summary>
    /// Empty hook that subclasses override to act once the call-out has finished.
    /// </summary>
    protected virtual void OnCallOutAnimEndFunc()
    { 
        
    }

    protected override IEnumerator DelayDespawnDeadBehavAva()
    {
        // After one frame the animator is turned off, the body is hidden and the transform is
        // returned to the automata pool.
        yield return null;
        ToggleMyAnimator(false);

        BodyPart.SetActive(false);
        MySpawnPool.Despawn(transform);
    }

    #endregion


    #region 房间转移
    public override void AssignRelativeRoom(DungeonRoom room)
    {
        #region 初始化
        base.AssignRelativeRoom(room);
        #endregion
    }

    /// <summary>
    /// 角色在转移房间时，绑定的无人机需要对这一事件进行应对
    /// </summary>
    public virtual void OnOwnerEnterNewRoom()
    {
        // With recycling on, the automaton dies only when it has a room and that room differs from
        // the player's new room; with recycling off, it simply moves to the player's room.
        if(IfRecycleOnOwnerEnterNewRoom)
        {
            if (RelativeDungRoom)
            {
                if (RelativeDungRoom != RelativePlayer.RelativeDungRoom)
                {
                    Death();
                    return;
                }
            }
        }
        else
        {
            AssignRelativeRoom(RelativePlayer.RelativeDungRoom);
        }
    }

    #endregion


    public void TriggerTheAbExecutionByPlayerAct()
    {
        // Fires only when an ability is assigned, the automaton is Working and no call-out is
        // running.
        if (AbExeByPlayerAction == null)
            return;
        if (BehavAvaWorkState != WorkStateOfBehavAva.Working)
            return;
        if (InviBuffOnCallOut)
            return;

        AbExeByPlayerAction.ReadyToExeAbility();
    }
}
