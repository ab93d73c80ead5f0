/*
 * Gives a pooled piece of gear its stats from GearData, binds it to an owning player and avatar,
 * and manages the passive abilities it carries, its animator, trail, sprite colour effects and the
 * projectiles that follow it. Passives come from prefabs in MyPAbPreGroup, which are instanced, or
 * from components bound on the prefab, which are initialised in place. SpecialInitAction sorts
 * each one into global or local, long-term or trigger lists, and local trigger passives also go
 * into one bucket per trigger action. The Trigger, Start and End methods then feed parameters to
 * only the matching bucket and fire it, and SpecialUnloadAction tears all the lists down. The
 * owner must be bound through GetMyOwner or BeEquipedWhenInit before OnBeEquiped or
 * SpecialInitAction, since both read RelativePlayer and RelativeAvatar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class Equipment : BasicObj
{
    [Header("Equipment")]
    public GameObject Owner;
    [HideInInspector]
    public AvaWithIndeWeapon RelativeAvatar;
    [HideInInspector]
    public Player RelativePlayer;
    [HideInInspector]
    public GameObject RelativeSimpleDataBox;

    /// <summary>
    /// Key into GearData; a value of 0 skips stat and text loading in OnSpawned, so those fields
    /// keep whatever values they already hold.
    /// </summary>
    [Tooltip("装备ID（唯一）")]
    public int EquipmentID;
    [HideInInspector]
    public int QualityIndex;
    /// <summary>
    /// Added to RelativePlayer.TotalMass each time OnBeEquiped runs.
    /// </summary>
    [HideInInspector]
    public int Mass;
    [HideInInspector]
    public string EquipmentName;

    /// <summary>
    /// Filled from GearData by InitDescript; the two upgrade texts are not set in this class.
    /// </summary>
    protected string StoryInfo;
    protected string AbilityInfo;
    protected string AbUpgradeInfo01;
    protected string AbUpgradeInfo02;

    /// <summary>
    /// RepairEquipment sets this flag and zeroes HasRepairedTime; nothing in this class advances
    /// the timer.
    /// </summary>
    [HideInInspector]
    public bool IsRepairing;
    [HideInInspector]
    public float HasRepairedTime;

    /// <summary>
    /// Driven through the "EnterLocked" and "Run" bools; Update caches layer 0 state from it while
    /// the gear is not Locked.
    /// </summary>
    public Animator EquipmentAnim;
    [HideInInspector]
    public AnimatorStateInfo AnimStateInfo;
    /// <summary>
    /// Child whose active state is the gear's basic visibility; its SpriteRenderer and
    /// SpriteCustomRender are fetched on every spawn.
    /// </summary>
    public GameObject MySprite;
    [HideInInspector]
    public SpriteRenderer MySpriteRender;
    /// <summary>
    /// All hit, shutdown, unstoppable and pure-colour flashes are delegated to this component.
    /// </summary>
    protected SpriteCustomRender SpriteCR;
    /// <summary>
    /// May be null if the object has no BoxCollider; OpenCollider tolerates that.
    /// </summary>
    protected BoxCollider ECollider;

    /// <summary>
    /// Reset to Locked on spawn, on unload and in BeHidden; while Locked, Update does no work.
    /// </summary>
    public Equipment.EquipmentState TotalState;
    public Equipment.EquipmentType TypeOfEquipment;

    [HideInInspector]
    public bool IfInMachineLabProcess;

    /// <summary>
    /// These pool references are refreshed from MainLevelScene on every spawn by AssignCurPools.
    /// </summary>
    [HideInInspector]
    public SpawnPool m_BuffPool;
    [HideInInspector]
    public SpawnPool m_ProjectilePool;
    [HideInInspector]
    public SpawnPool m_AttendantPool;
    [HideInInspector]
    public SpawnPool m_AbPool;
    [HideInInspector]
    public SpawnPool m_AudioPool;

    #region 装备携带的被动

    /// <summary>
    /// Prefabs whose BasicPassiveAbility is instanced in SpecialInitAction; null entries are
    /// skipped.
    /// </summary>
    [Tooltip("所携带被动的Prefab")]
    public List<GameObject> MyPAbPreGroup;

    /// <summary>
    /// Passives already on this prefab; they are initialised in place rather than instanced.
    /// </summary>
    [Tooltip("本装备预制体上绑定的被动(不实例化)")]
    public List<BasicPassiveAbility> MyPrefabBindPAbList;
    /// <summary>
    /// Long-term passives with Global or Null area; ones with Local area go into the next list.
    /// </summary>
    public List<BasicPassiveAbility> AllGlobalLTWPAbList = new List<BasicPassiveAbility>();
    public List<BasicPassiveAbility> AllLocalLTWPAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// Global trigger passives, both instanced and prefab-bound; RemoveAllMyGlobalPAb fails and
    /// detaches each one.
    /// </summary>
    protected List<BasicPassiveAbility> AllMyGlobalPAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// Master list of local trigger passives; each one is also held in at most one of the trigger
    /// buckets below.
    /// </summary>
    public List<BasicPassiveAbility> AllLocalTPAbList = new List<BasicPassiveAbility>();

    /// <summary>
    /// Trigger buckets keyed by TriggerActionType; AddToLocPAbListByTriggerType fills them and
    /// RemoveAssignedPAbFromLocPAb empties them, so the two switches must stay in step.
    /// </summary>
    protected List<BasicPassiveAbility> OnAtkLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnProHitAvaLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnProHitAandOPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnProRecyclePAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnKillEnermyLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnDmgEnemyLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnStoreWeaponLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnOpenWeaponLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnEnterOverHeatLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnDissHeatLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnLastOverHeatLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnKeepFireLocPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> OnWeaponChargeLocPAbList = new List<BasicPassiveAbility>();

    #endregion

    #region 特效相关

    [Pixeye.Unity.Foldout("特效相关", true)]
    [Tooltip("自带的尾迹特效")]
    public EffectAnimObj TrailParticle;
    [Pixeye.Unity.Foldout("特效相关", false)]
    [Tooltip("停止移动时是否关闭尾迹")]
    public bool IfStopTrailOnStopMoving = true;

    /// <summary>
    /// Length of each half of the red/white twinkle; at 0.3 seconds one full red-to-white cycle
    /// takes 0.6 seconds.
    /// </summary>
    protected float m_TwinkleBreakTime = 0.3f;
    public Tweener SpritePositiveTw;
    public Tweener SpriteNegativeTw;
    /// <summary>
    /// The current fade tween, if any; it is killed before a new fade starts so two fades never
    /// fight over the colour.
    /// </summary>
    protected Tween SpriteAlpha;

    #endregion

    /// <summary>
    /// Projectiles currently following a transform on this gear; a key is only added once, and the
    /// whole map is cleared on unload.
    /// </summary>
    protected Dictionary<Projectile.BasicProjectile, Transform> FollowGearProDict = new Dictionary<Projectile.BasicProjectile, Transform>();

    protected override void OnSpawned()
    {
        base.OnSpawned();

        // Fetched on each spawn, before anything that tints or flashes the sprite runs.
        MySpriteRender = MySprite.GetComponent<SpriteRenderer>();
        SpriteCR = MySprite.GetComponent<SpriteCustomRender>();

        // A zero ID leaves quality, mass and text untouched.
        if (EquipmentID != 0)
        {
            InitData(EquipmentID);
            InitDescript(EquipmentID);
        }

        // New spawns start Locked, so Update skips its animator read until another part of the
        // game changes the state.
        TotalState = Equipment.EquipmentState.Locked;

        ECollider = gameObject.GetComponent<BoxCollider>();
        // The collider is on while the gear lies unequipped; equipping turns it off.
        OpenCollider(true);

        AssignCurPools();

        // A pooled instance keeps its lists from its previous life, so every passive list is
        // emptied here.
        AllGlobalLTWPAbList.Clear();
        AllLocalLTWPAbList.Clear();
        ClearAllLocalTPAbList();
        AllMyGlobalPAbList.Clear();
    }

    #region For Initialize
    /// <summary>
    /// Reads MainLevelScene.Instance, so a level scene must exist when the gear spawns.
    /// </summary>
    public virtual void AssignCurPools()
    {
        m_ProjectilePool = MainLevelScene.Instance.PlayerProjectilePool;
        m_AttendantPool = MainLevelScene.Instance.AutomataPool;
        m_BuffPool = MainLevelScene.Instance.BuffPool;
        m_AbPool = MainLevelScene.Instance.AbilityPool;
        m_AudioPool = MainLevelScene.Instance.AudioPool;
    }

    protected virtual void InitData(int gearID)
    {
        QualityIndex = GearData.GetQuality(gearID);
        Mass = GearData.GetMass(gearID);
        // The twinkle speed is reset on every init, so a value changed during an earlier life does
        // not carry over.
        m_TwinkleBreakTime = 0.3f;
    }

    protected virtual void InitDescript(int gearID)
    {
        EquipmentName = GearData.GetName(gearID);
        StoryInfo = GearData.GetDescript(gearID);
        AbilityInfo = GearData.GetAbilityInfo(gearID);
    }

    /// <summary>
    /// 表面上成为仓库里可召唤的形态
    /// </summary>
    public void OnBeCollectedToMachineLab()
    {
        // Turns off render sorting and, when the gear sits in a room, drops it from that room's
        // sort list.
        ToggleRenderSort(false);
        if (RelativeDungRoom)
        {
            RelativeDungRoom.UpdateNeedRenderSortObjList(this, false);
        }
    }

    /// <summary>
    /// Binds owner references only; unlike BeEquipedWhenInit it leaves the collider and sprite as
    /// they are.
    /// </summary>
    public void GetMyOwner(GameObject owner)
    {
        Owner = owner;
        RelativePlayer = Owner.GetComponent<Player>();
        RelativeAvatar = Owner.GetComponent<AvaWithIndeWeapon>();
    }

    /// <summary>
    /// Used when gear starts equipped: it binds the owner, turns the collider off and shows the
    /// sprite, without adding mass or starting the trail.
    /// </summary>
    public virtual void BeEquipedWhenInit(GameObject owner)
    {
        Owner = owner;
        RelativePlayer = Owner.GetComponent<Player>();
        RelativeAvatar = Owner.GetComponent<AvaWithIndeWeapon>();
        OpenCollider(false);
        MySprite.SetActive(true);
    }

    /// <summary>
    /// The install type is not used by the base version; RelativePlayer must already be set for the
    /// mass update.
    /// </summary>
    public virtual void OnBeEquiped(TypeOfEquipInstall actType)
    {
        OpenCollider(false);

        MySprite.SetActive(true);
        SetAnimToIdle();
        RelativePlayer.TotalMass += Mass;

        PlayTrailEffect();
    }

    public virtual void OnBeUnloaded(TypeOfEquipInstall actType)
    {
        // Locks the gear, parks it under the equipment pool with zero rotation, stops the trail
        // and forgets any following projectiles.
        TotalState = Equipment.EquipmentState.Locked;
        SetAnimToLocked();
        transform.parent = MainLevelScene.Instance.EquipmentPool.gameObject.transform;

        transform.rotation = Quaternion.Euler(Vector3.zero);

        StopTrailEffect();

        RemoveAllRelationWithMySpawnedPro();
    }

    /// <summary>
    /// Prefab passives are instanced first, then the prefab-bound ones are initialised; both need
    /// RelativeAvatar and RelativePlayer set.
    /// </summary>
    public virtual void SpecialInitAction()
    {
        //遍历Prefab组里的被动
        for (int i = 0; i < MyPAbPreGroup.Count; i++)
        {
            if (MyPAbPreGroup[i] == null)
            {
                continue;
            }

            ActiveAssignedPAb(MyPAbPreGroup[i]);
        }

        //遍历预制体绑定组里的被动
        for (int i = 0; i < MyPrefabBindPAbList.Count; i++)
        {
            if (MyPrefabBindPAbList[i] == null)
            {
                continue;
            }

            InitMyPrefabBindPAb(MyPrefabBindPAbList[i]);
        }
    }

    public virtual void SpecialUnloadAction()
    {
        // Long-term passives are removed first, then global trigger passives, then local trigger
        // passives.
        RemoveAllLTWPAb();
        RemoveAllMyGlobalPAb();
        RemoveAllLocalTPAb();
    }

    public virtual void OnEnterMachineLab()
    {
        // Flag set before PackageDataForUI so subclass packaging can see it.
        IfInMachineLabProcess = true;

        PackageDataForUI();
    }

    public virtual void OnLeaveMachineLab()
    {
        IfInMachineLabProcess = false;
    }

    public virtual void OnPlayerLeaveCurRoom()
    {

    }
    #endregion

    #region OtherFunc

    public virtual void ChangeMyBuffPropertyValue()
    {

    }

    /// <summary>
    /// 显示Sprite
    /// </summary>
    public virtual void ShowSpriteAndInitAnim()
    {
        MySprite.SetActive(true);
    }

    public virtual void UpdateERenderSort(int baseSpriteSort)
    {

    }
    #endregion

    #region 动画相关

    /// <summary>
    /// Core gear never touches its animator; Engine and Armor also clear "Run" so the locked state
    /// is not mixed with movement.
    /// </summary>
    public virtual void SetAnimToLocked()
    {
        if (TypeOfEquipment == EquipmentType.Core)
        {
            return;
        }

        if (TypeOfEquipment == EquipmentType.Engine ||
            TypeOfEquipment == EquipmentType.Armor)
        {
            EquipmentAnim.SetBool("Run", false);
        }

        EquipmentAnim.SetBool("EnterLocked", true);
    }

    /// <summary>
    /// Clearing "EnterLocked" lets the animator return to idle; Core gear is skipped as in
    /// SetAnimToLocked.
    /// </summary>
    public virtual void SetAnimToIdle()
    {
        if (TypeOfEquipment == EquipmentType.Core)
        {
            return;
        }

        EquipmentAnim.SetBool("EnterLocked", false);
    }
    #endregion

    #region UnityFunc
    protected virtual void FixedUpdate()
    {

    }

    protected virtual void Update()
    {
        if(TotalState == EquipmentState.Locked)
        {
            return;
        }

        // The state is only read while the animator is active and enabled; otherwise the last
        // cached value stays.
        if (EquipmentAnim.isActiveAndEnabled)
        {
            AnimStateInfo = EquipmentAnim.GetCurrentAnimatorStateInfo(0);
        }
    }

    protected virtual void LateUpdate()
    {

    }

    #endregion

    #region Other Api
    public virtual void RepairEquipment()
    {
        HasRepairedTime = 0;
        IsRepairing = true;
    }

    public void OpenCollider(bool b)
    {
        // Quietly does nothing when no BoxCollider was found.
        if(ECollider == null)
        {
            return;
        }

        ECollider.enabled = b;
    }

    public virtual void ShowDetailBox()
    {
        
    }

    public virtual void UpdatePropertyRate()
    {

    }

    #endregion

    #region 被动相关

    /// <summary>
    /// 激活被动
    /// </summary>
    /// <param name="PAbPre"></param>
    /// <returns></returns>
    public virtual BasicPassiveAbility ActiveAssignedPAb(GameObject PAbPre)
    {
        // Reads the component from the prefab itself; the instance is made by the routed method.
        BasicPassiveAbility thePAb = PAbPre.GetComponent<BasicPassiveAbility>();

        if(thePAb == null)
        {
            return null;
        }

        if(thePAb.PassiveTotalType == BasicPassiveAbility.TotalTypeOfPassive.TriggerType)
        {
            if(thePAb.TriggerArea == BasicPassiveAbility.AreaOfTrigger.GlobalTrigger)
            {
                return ActiveAssignedGlobalTPAb(thePAb);
            }
            else
            {
                return ActiveAssignedLocalTPAb(thePAb);
            }
        }
        else
        {
            return ActiveAssignedLTWPAb(thePAb);
        }
    }

    #region LongTermWork Type Ability
    /// <summary>
    /// The instance is attached to the owner and tagged with this gear; an area other than Global,
    /// Null or Local places it in neither long-term list, though OnEquipedFunc still runs.
    /// </summary>
    protected virtual BasicPassiveAbility ActiveAssignedLTWPAb(BasicPassiveAbility thePAb)
    {
        BasicPassiveAbility abIns = thePAb.InstanPAb(RelativeAvatar);
        abIns.AttachToOwner(true);
        abIns.PAbRelativeEquipment = this;

        BasicPassiveAbility.AreaOfTrigger Area = abIns.TriggerArea;
        if (Area == BasicPassiveAbility.AreaOfTrigger.GlobalTrigger || 
            Area == BasicPassiveAbility.AreaOfTrigger.Null)
        {
            AllGlobalLTWPAbList.Add(abIns);
        }
        else if(Area == BasicPassiveAbility.AreaOfTrigger.LocalTrigger)
        {
            AllLocalLTWPAbList.Add(abIns);
        }

        abIns.OnEquipedFunc();
        return abIns;
    }

    protected virtual void RemoveAllLTWPAb()
    {
        // Only passives still Installed are failed and detached; both lists are cleared afterwards
        // either way.
        for(int i=0; i<AllGlobalLTWPAbList.Count; i++)
        {
            if(AllGlobalLTWPAbList[i].InstallState == BasicPassiveAbility.StateOfInstall.Installed)
            {
                AllGlobalLTWPAbList[i].TotalFailureAbility();
                AllGlobalLTWPAbList[i].DetachFromOwner();
            }
        }

        for (int i = 0; i < AllLocalLTWPAbList.Count; i++)
        {
            if (AllLocalLTWPAbList[i].InstallState == BasicPassiveAbility.StateOfInstall.Installed)
            {
                AllLocalLTWPAbList[i].TotalFailureAbility();
                AllLocalLTWPAbList[i].DetachFromOwner();
            }
        }

        AllGlobalLTWPAbList.Clear();
        AllLocalLTWPAbList.Clear();
    }

    /// <summary>
    /// Fails the local long-term passives but keeps them listed and attached, so
    /// MakeAllLocalLTWPAbWork can restart them later.
    /// </summary>
    protected virtual void FailureAllLocalLTWPAb()
    {
        for (int i = 0; i < AllLocalLTWPAbList.Count; i++)
        {
            if (AllLocalLTWPAbList[i].InstallState == BasicPassiveAbility.StateOfInstall.Installed)
            {
                AllLocalLTWPAbList[i].TotalFailureAbility();
            }
        }
    }

    protected virtual void MakeAllLocalLTWPAbWork()
    {
        for (int i = 0; i < AllLocalLTWPAbList.Count; i++)
        {
            if (AllLocalLTWPAbList[i].InstallState == BasicPassiveAbility.StateOfInstall.Installed)
            {
                AllLocalLTWPAbList[i].PAbReadyToWork();
            }
        }
    }

    #endregion

    #region Temporary Type Ability(Local)

    /// <summary>
    /// Only empties the lists; it neither fails nor despawns anything, so RemoveAllLocalTPAb calls
    /// it after doing that work.
    /// </summary>
    public void ClearAllLocalTPAbList()
    {
        AllLocalTPAbList.Clear();
        OnAtkLocPAbList.Clear();
        OnProHitAvaLocPAbList.Clear();
        OnDmgEnemyLocPAbList.Clear();
        OnKillEnermyLocPAbList.Clear();
        OnProHitAandOPAbList.Clear();
        OnProRecyclePAbList.Clear();

        OnStoreWeaponLocPAbList.Clear();
        OnOpenWeaponLocPAbList.Clear();
        OnEnterOverHeatLocPAbList.Clear();
        OnDissHeatLocPAbList.Clear();
        OnLastOverHeatLocPAbList.Clear();
        OnKeepFireLocPAbList.Clear();

        OnWeaponChargeLocPAbList.Clear();
    }

    /// <summary>
    /// Local trigger instances are parented under the player's group at zero offset instead of
    /// being attached to the owner.
    /// </summary>
    protected virtual BasicPassiveAbility ActiveAssignedLocalTPAb(BasicPassiveAbility thePAb)
    {
        BasicPassiveAbility abIns = thePAb.InstanPAb(RelativeAvatar, this);
        abIns.transform.parent = RelativePlayer.EquipmentLocPAbInsGroup;
        abIns.transform.localPosition = Vector3.zero;
        AllLocalTPAbList.Add(abIns);
        AddToLocPAbListByTriggerType(abIns);

        abIns.OnEquipedFunc();
        return abIns;
    }

    /// <summary>
    /// A trigger type missing from this switch leaves the passive only in AllLocalTPAbList, where
    /// no trigger method reaches it.
    /// </summary>
    protected void AddToLocPAbListByTriggerType(BasicPassiveAbility pab)
    {
        switch (pab.TriggerActionType)
        {
            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerAtk:
                OnAtkLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva:
                OnProHitAvaLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva:
                OnDmgEnemyLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy:
                OnKillEnermyLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerStoreWeapon:
                OnStoreWeaponLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerOpenWeapon:
                OnOpenWeaponLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerEnterOverHeat:
                OnEnterOverHeatLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerDissHeat:
                OnDissHeatLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerInOverHeat:
                OnLastOverHeatLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAandO:
                OnProHitAandOPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle:
                OnProRecyclePAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerWKeepFiring:
                OnKeepFireLocPAbList.Add(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerWeaponCharge:
                OnWeaponChargeLocPAbList.Add(pab);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Each local trigger passive is failed and despawned before the lists are emptied.
    /// </summary>
    public virtual void RemoveAllLocalTPAb()
    {
        for (int i = 0; i < AllLocalTPAbList.Count; i++)
        {
            AllLocalTPAbList[i].TotalFailureAbility();
            AllLocalTPAbList[i].DespawnThisPAb();
        }

        ClearAllLocalTPAbList();
    }
    #endregion

    #region Temporary Type Ability(Global)
    /// <summary>
    /// Global trigger instances are attached to the owner and tracked in AllMyGlobalPAbList.
    /// </summary>
    protected virtual BasicPassiveAbility ActiveAssignedGlobalTPAb(BasicPassiveAbility thePAb)
    {
        BasicPassiveAbility abIns = thePAb.InstanPAb(RelativeAvatar, this);
        abIns.AttachToOwner(true);
        AllMyGlobalPAbList.Add(abIns);
        abIns.OnEquipedFunc();
        return abIns;
    }

    public virtual void RemoveAllMyGlobalPAb()
    {
        for (int i = 0; i < AllMyGlobalPAbList.Count; i++)
        {
            AllMyGlobalPAbList[i].TotalFailureAbility();
            AllMyGlobalPAbList[i].DetachFromOwner();
        }

        AllMyGlobalPAbList.Clear();
    }
    #endregion

    /// <summary>
    /// Fails one local trigger passive, returns it to the ability pool, reparents it under the
    /// scene's pool object and removes it from the master list and its bucket.
    /// </summary>
    public virtual void RemoveAssignedPAbFromLocPAb(BasicPassiveAbility pab)
    {
        pab.FailurePAb();
        m_AbPool.Despawn(pab.transform);
        pab.transform.parent = MainLevelScene.Instance.AbilityPool.transform;
        AllLocalTPAbList.Remove(pab);

        switch (pab.TriggerActionType)
        {
            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerAtk:
                OnAtkLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva:
                OnProHitAvaLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva:
                OnDmgEnemyLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy:
                OnKillEnermyLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerStoreWeapon:
                OnStoreWeaponLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerOpenWeapon:
                OnOpenWeaponLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerEnterOverHeat:
                OnEnterOverHeatLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerDissHeat:
                OnDissHeatLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerInOverHeat:
                OnLastOverHeatLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAandO:
                OnProHitAandOPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle:
                OnProRecyclePAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerWKeepFiring:
                OnKeepFireLocPAbList.Remove(pab);
                break;

            case BasicPassiveAbility.TypeOfTriggerAction.OnPlayerWeaponCharge:
                OnWeaponChargeLocPAbList.Remove(pab);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Prefab-bound passives skip instancing; global trigger ones are also registered with the
    /// owner, while long-term ones are only listed. A Null area counts as global here.
    /// </summary>
    public void InitMyPrefabBindPAb(BasicPassiveAbility pab)
    {
        pab.InitByEquipmentPrefabBind(RelativePlayer, this);

        switch (pab.PassiveTotalType)
        {
            case BasicPassiveAbility.TotalTypeOfPassive.TriggerType:
                if(pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.GlobalTrigger || 
                    pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.Null)
                {
                    AllMyGlobalPAbList.Add(pab);
                    pab.AddToOwnerGlobalPAbList();
                }
                else if(pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.LocalTrigger)
                {
                    AllLocalTPAbList.Add(pab);
                    AddToLocPAbListByTriggerType(pab);
                }
                
                break;

            case BasicPassiveAbility.TotalTypeOfPassive.LongTermWork:
                if (pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.GlobalTrigger || pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.Null)
                {
                    AllGlobalLTWPAbList.Add(pab);
                }
                else if (pab.TriggerArea == BasicPassiveAbility.AreaOfTrigger.LocalTrigger)
                {
                    AllLocalLTWPAbList.Add(pab);
                }
                break;

            default:
                break;
        }

        pab.OnEquipedFunc();
    }
    #endregion

    #region 被动触发时机相关
    public void TriggerOnAtkLocPAb(List<Projectile.BasicProjectile> launchedProList)
    {
        // Skipped unless the owner's avatar is spawned, which stops passives firing during spawn
        // or death.
        if(RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        // Each passive receives its parameters before PAbReadyToWork, so its work sees the
        // launched projectiles.
        for(int i=0; i<OnAtkLocPAbList.Count; i++)
        {
            OnAtkLocPAbList[i].GetParaByOwnerAtkTrigger(launchedProList);
            OnAtkLocPAbList[i].PAbReadyToWork();
        }
    }

    public virtual void TriggerOnProHitAvaLocPAb(BasicAvatar hittedAva, Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        // Projectiles can opt out of hit passives with IfTriggerProHitPAb.
        if (!thePro.IfTriggerProHitPAb)
        {
            return;
        }

        for (int i = 0; i < OnProHitAvaLocPAbList.Count; i++)
        {
            OnProHitAvaLocPAbList[i].GetParaByProHitAva(hittedAva, thePro, hitPos);
            OnProHitAvaLocPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnProHitAandOLocalPAb(BasicAvatar hittedAva, Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        if (!thePro.IfTriggerProHitPAb)
        {
            return;
        }

        for (int i = 0; i < OnProHitAandOPAbList.Count; i++)
        {
            OnProHitAandOPAbList[i].GetParaByProHitAva(hittedAva, thePro, hitPos);
            OnProHitAandOPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnProRecycleLocalPAb(Projectile.BasicProjectile thePro)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        if (!thePro.IfTriggerProHitPAb)
        {
            return;
        }

        for (int i = 0; i < OnProRecyclePAbList.Count; i++)
        {
            // Reuses the hit-parameter call with no target and the projectile's current position
            // as the point.
            OnProRecyclePAbList[i].GetParaByProHitAva(null, thePro, thePro.transform.position);
            OnProRecyclePAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnDmgEnemyLocalPAb(BasicAvatar targetAva, int dmgValue, Vector3 dmgPos)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnDmgEnemyLocPAbList.Count; i++)
        {
            OnDmgEnemyLocPAbList[i].GetParaByDmgOtherTrigger(targetAva, dmgValue, dmgPos);
            OnDmgEnemyLocPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnKillEnemyLocPAb(BasicAvatar enermyBeKilled)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnKillEnermyLocPAbList.Count; i++)
        {
            OnKillEnermyLocPAbList[i].GetParaByKillOtherTrigger(enermyBeKilled);
            OnKillEnermyLocPAbList[i].PAbReadyToWork();
        }
    }

    /// <summary>
    /// Fails the kill passives, undoing what TriggerOnKillEnemyLocPAb started.
    /// </summary>
    public void TriggerOffKillEnemyLocPAb()
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnKillEnermyLocPAbList.Count; i++)
        {
            OnKillEnermyLocPAbList[i].FailurePAb();
        }
    }

    public void TriggerOnStoreWeaponLocPAb(Weapon.BasicWeapon targetWeapon)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnStoreWeaponLocPAbList.Count; i++)
        {
            OnStoreWeaponLocPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnStoreWeaponLocPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnOpenWeaponLocPAb(Weapon.BasicWeapon targetWeapon)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnOpenWeaponLocPAbList.Count; i++)
        {
            OnOpenWeaponLocPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnOpenWeaponLocPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnEnterOverHeatLocPAb(Weapon.BasicWeapon targetWeapon)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnEnterOverHeatLocPAbList.Count; i++)
        {
            OnEnterOverHeatLocPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnEnterOverHeatLocPAbList[i].PAbReadyToWork();
        }
    }

    /// <summary>
    /// Fires every heat-dissipation passive without parameters and without checking the avatar's
    /// spawn state.
    /// </summary>
    public void TriggerOnDissHeatLocPAb()
    {
        for (int i = 0; i < OnDissHeatLocPAbList.Count; i++)
        {
            OnDissHeatLocPAbList[i].PAbReadyToWork();
        }
    }

    /// <summary>
    /// Paired with EndOnLastOverHeatLocPAb; both are skipped unless the avatar is spawned, while
    /// TotalFailureLastOHLocPAb runs regardless.
    /// </summary>
    public void StartOnLastOverHeatLocPAb(Weapon.BasicWeapon targetWeapon)
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnLastOverHeatLocPAbList.Count; i++)
        {
            OnLastOverHeatLocPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnLastOverHeatLocPAbList[i].PAbReadyToWork();
        }
    }

    public void EndOnLastOverHeatLocPAb()
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnLastOverHeatLocPAbList.Count; i++)
        {
            OnLastOverHeatLocPAbList[i].FailurePAb();
        }
    }

    public void TotalFailureLastOHLocPAb()
    {
        for (int i = 0; i < OnLastOverHeatLocPAbList.Count; i++)
        {
            OnLastOverHeatLocPAbList[i].TotalFailureAbility();
        }
    }

    /// <summary>
    /// Paired with EndOnKeepFireLocPAb in the same way as the overheat pair.
    /// </summary>
    public void StartOnKeepFireLocPAb()
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnKeepFireLocPAbList.Count; i++)
        {
            OnKeepFireLocPAbList[i].PAbReadyToWork();
        }
    }

    public void EndOnKeepFireLocPAb()
    {
        if (RelativeAvatar.SpawnState != BasicAvatar.StateOfSpawn.Spawned)
        {
            return;
        }

        for (int i = 0; i < OnKeepFireLocPAbList.Count; i++)
        {
            OnKeepFireLocPAbList[i].FailurePAb();
        }
    }

    public void TotalFailureKeepFireLocPAb()
    {
        for (int i = 0; i < OnKeepFireLocPAbList.Count; i++)
        {
            OnKeepFireLocPAbList[i].TotalFailureAbility();
        }
    }

    /// <summary>
    /// Neither this method nor StopOnWeaponChargeLocPAb checks the avatar's spawn state.
    /// </summary>
    public virtual void StartOnWeaponChargeLocPAb()
    {
        foreach (BasicPassiveAbility pab in OnWeaponChargeLocPAbList)
        {
            pab.PAbReadyToWork();
        }
    }

    public virtual void StopOnWeaponChargeLocPAb()
    {
        foreach (BasicPassiveAbility pab in OnWeaponChargeLocPAbList)
        {
            pab.FailurePAb();
        }
    }

    public void TotalFailureWeaponChargeLocPAb()
    {
        for (int i = 0; i < OnWeaponChargeLocPAbList.Count; i++)
        {
            OnWeaponChargeLocPAbList[i].TotalFailureAbility();
        }
    }

    #endregion

    #region 特效相关
    //此装备喷射特殊的特效
    /// <summary>
    /// 根据传入类型生成指定的特效
    /// </summary>
    /// <param name="effectPre"></param>
    /// <param name="pos"></param>
    /// <param name="renderType"></param>
    /// <returns></returns>
    public virtual EffectAnimObj SpawnEffectAtPos(GameObject effectPre, 
        Transform pos, 
        TypeOfEffectRenderSort renderType)
    {
        GameObject m = EffectLoader.GetEffectObj(effectPre.name);
        m = m ? m : effectPre;

        EffectAnimObj effectIns = MainLevelScene.EffectPool.Spawn(m).GetComponent<EffectAnimObj>();
        effectIns.transform.position = pos.position;

        switch (renderType)
        {
            case TypeOfEffectRenderSort.CoverE:
                effectIns.AssignSpriteRenderSort(BaseSprite.sortingOrder + 5);
                break;

            case TypeOfEffectRenderSort.AtTop:
                effectIns.AssignSpriteRenderSort(500);
                break;

            case TypeOfEffectRenderSort.AtBottom:
                effectIns.AssignSpriteRenderSort(0);
                break;

            case TypeOfEffectRenderSort.UnderE:
                effectIns.AssignSpriteRenderSort(BaseSprite.sortingOrder - 5);
                break;
        }

        return effectIns;
    }

    public virtual void PlayTrailEffect()
    {
        if (TrailParticle)
        {
            TrailParticle.PlayMyParticle();
        }
    }

    public virtual void StopTrailEffect()
    {
        if (TrailParticle)
        {
            TrailParticle.StopMyParticle();
        }
    }

    /// <summary>
    /// When the flag is false, movement leaves the trail in whatever state equip or show left it.
    /// </summary>
    public virtual void OnPlayerStartMoving()
    {
        if(IfStopTrailOnStopMoving)
        {
            PlayTrailEffect();
        }
    }

    public virtual void OnPlayerStopMoving()
    {
        if(IfStopTrailOnStopMoving)
        {
            StopTrailEffect();
        }
    }
    #endregion

    /// <summary>
    /// 使装备表现上消失
    /// 还未制作任何效果，是个占位函数
    /// 都是无特殊动画的，transform瞬间隐藏
    /// </summary>
    public virtual void BeHidden(int actionType)
    {
        TotalState = Equipment.EquipmentState.Locked;
        MySprite.SetActive(false);
        OpenCollider(false);

        switch (actionType)
        {
            case 1:
                break;

            case 2:
                break;

            case 3:
                break;
        }
    }

    //////////////////////////////////////////////////////////////////////
    ///UI相关改变颜色
    #region
    public void SpritePositiveTurn()
    {
        // Tweens to red, and on completion SpriteNegativeTurn tweens back to white and calls this
        // again, so the twinkle loops until ClearSpriteColorAnim kills both tweens.
        SpritePositiveTw = (MySpriteRender.DOColor(new Color32(255, 0, 0, 255), m_TwinkleBreakTime)).OnComplete(() => SpriteNegativeTurn());
    }

    public void SpriteNegativeTurn()
    {
        SpriteNegativeTw = (MySpriteRender.DOColor(new Color32(255, 255, 255, 255), m_TwinkleBreakTime)).OnComplete(() => SpritePositiveTurn());
    }

    /// <summary>
    /// 清除该装备所有动画协程且置于1f
    /// </summary>
    public void ClearSpriteColorAnim()
    {
        SpritePositiveTw.Kill();
        SpriteNegativeTw.Kill();
        // Restores opaque white after the twinkle tweens are killed.
        MySpriteRender.color = new Color32(255, 255, 255, 255);
    }

    public virtual void ColorFlashOnHitted()
    {
        // Hit flash and the toggles below are delegated to SpriteCustomRender.
        SpriteCR.Z_StartFlashColorByHitted();
    }

    public virtual void StopColorFlashOnHitted()
    {
        SpriteCR.Z_StopFlashHittedColor();
    }

    public virtual void ToggleShutdownFlash(bool toggle)
    {
        if (toggle)
        {
            SpriteCR.Z_StartContinueShutDownFlash();
        }
        else
        {
            SpriteCR.Z_StopShutDownFlash();
        }
    }

    public virtual void ToggleUnstoppableFlash(bool toggle)
    {
        if (toggle)
        {
            SpriteCR.Z_StartUnstoppableOLFlash();
        }
        else
        {
            SpriteCR.Z_StopUnstoppableOLFlash();
        }
    }

    public virtual void StartPureColorKeepFlash(Color c)
    {
        SpriteCR.Z_StartKeepPureColorFlashing(c);
    }

    public virtual void StopPureColorKeepFlash()
    {
        SpriteCR.Z_StopPureColorFlashing();
    }
    #endregion

    /// <summary>
    /// Instant hide: disables the renderer and tells the player at once that hiding is complete.
    /// </summary>
    public virtual void HideEquip()
    {
        ClearSpriteColorAnim();
        MySpriteRender.enabled = false;
        RelativePlayer.TriggerOnHideCompleteEvent();

        StopTrailEffect();
    }

    public virtual void ShowEquip()
    {
        MySpriteRender.enabled = true;
        // Kills any running fade first so it cannot overwrite the colour set next.
        SpriteAlpha?.Kill();
        MySpriteRender.color = Defination.ConstValue.Color_VisibleWhite;
        RelativePlayer.TriggerOnShowCompleteEvent();

        PlayTrailEffect();
    }

    //随时间逐渐失去光泽
    public virtual void HideEquip(float time)
    {
        StopTrailEffect();
        ClearSpriteColorAnim();
        SpriteAlpha?.Kill();
        // Fades to invisible white but leaves the renderer enabled; the player is told only when
        // the fade finishes, and clearing SpriteAlpha marks that no fade is running.
        SpriteAlpha = MySpriteRender.DOColor(Defination.ConstValue.Color_InvisibleWhite, time).OnComplete(() =>
        {
            SpriteAlpha = null;
            RelativePlayer.TriggerOnHideCompleteEvent();
        });
    }

    //随时间逐渐变得有光泽
    public virtual void ShowEquip(float time)
    {
        PlayTrailEffect();
        MySpriteRender.enabled = true;
        // Starts fully transparent so the fade always runs from invisible to visible.
        MySpriteRender.color = new Color(1, 1, 1, 0);
        SpriteAlpha?.Kill();
        SpriteAlpha = MySpriteRender.DOColor(Defination.ConstValue.Color_VisibleWhite, time).OnComplete(() => {
            RelativePlayer.TriggerOnShowCompleteEvent();
            SpriteAlpha = null;
            });

    }

    public void OnMySpawnedProEndLife(Projectile.BasicProjectile pro)
    {
        // Called when a projectile spawned by this gear ends its life, so the map holds no dead
        // projectiles.
        RemoveMyFollowPro(pro);
    }

    public void RemoveAllRelationWithMySpawnedPro()
    {
        FollowGearProDict.Clear();
    }

    public void AddMyFollowPro(Projectile.BasicProjectile pro, Transform followPos)
    {
        // A projectile already in the map is ignored, so follow, facing and sort syncing are set
        // up only once per projectile.
        if (!FollowGearProDict.ContainsKey(pro))
        {
            FollowGearProDict.Add(pro, followPos);
            pro.StartFollowTargetTrans(followPos);
            pro.StartSyncTowardWithATrans(followPos);
            pro.SyncRenderSortWithTargetObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        }
    }

    public void RemoveMyFollowPro(Projectile.BasicProjectile pro)
    {
        if (FollowGearProDict.ContainsKey(pro))
        {
            FollowGearProDict.Remove(pro);
        }
    }

    public virtual void PackageDataForUI()
    {

    }
    /// <summary>
    /// Passed to OnBeEquiped and OnBeUnloaded; the base versions ignore it.
    /// </summary>
    public enum TypeOfEquipInstall
    {
        Normal = 0,
        ByMechanical = 1,//机械师装备状态
    }

    /// <summary>
    /// Chooses how SpawnEffectAtPos sorts an effect: above or below this gear, or at fixed top or
    /// bottom values.
    /// </summary>
    public enum TypeOfEffectRenderSort
    {
        CoverE = 0,
        AtTop,
        AtBottom,
        UnderE,
    }

    public enum EquipmentState
    {
        Locked = 0,//锁定而不能使用
        Active = 1,//激活且工作中
        InActive = 2,//不工作但解锁状态
    }

    /// <summary>
    /// Core is skipped by the animator helpers, and Engine and Armor also clear "Run" when locked.
    /// </summary>
    public enum EquipmentType
    {
        Null = 0,
        Weapon = 1,
        Armor = 2,
        Engine = 3,
        Core = 4,
    }
}
