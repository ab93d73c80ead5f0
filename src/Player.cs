/*
 * Drives the player's avatar. Update runs movement through the engine part and each frame ticks
 * active-cooling cooldown, overheat self-damage and electricity regeneration. LateUpdate reads
 * fire and cooling input only in fight mode, with no UI module open and no action ban. Armor,
 * engine, core and two weapon slots are changed through GetNewEqiupment, TakenAwayEquipment and
 * the machine-lab mass checks, which refresh TotalMass against CurMaxCarryWeight and derive a
 * move-speed penalty from the load. Most stats follow an Ori, temp, Cur chain: a base value is
 * combined with a global rate or delta and clamped between limits that PreInitPropertyData sets.
 * Passive abilities sit in per-trigger lists fired by the matching Trigger, Start and Stop
 * methods, and PlayerSaveData with ResetMidway saves and rebuilds the loadout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using JetBrains.Annotations;
using MMMobile;
using Pixeye.Unity;
using UnityEngine;

/// <summary>
/// Saved and restored mid-run through ExtractMidway and ResetMidway, which pair with the nested
/// PlayerSaveData.
/// </summary>
public class Player : AvaWithIndeWeapon, IMidwaySaveable
{
    /// <summary>
    /// Wraps a PlayerSaveData snapshot of the current loadout; ResetMidway reads it back with
    /// Unbox.
    /// </summary>
    public override MMMobile.SaveDataContainer ExtractMidway()
    {
        return new MMMobile.SaveDataContainer(new PlayerSaveData(this));
    }
    
    public override void ResetMidway(MMMobile.SaveDataContainer _container)
    {
        PlayerSaveData _data = _container.Unbox<PlayerSaveData>();
        // The working style is restored first, because TakenAwayEquipment picks the origin armor
        // and engine IDs from CurWorkingStyle; with an old style it would build the wrong origin
        // parts.
        TechUpgradeManager.TechUpgradeManagerIns.DirChangeWorkingStyle(
            _data.WorkingStyle);
        // The saved origin armor and engine are spawned and recorded before any swap, so
        // MyOriginArmor and MyOriginEngine exist when later steps read them; both are also
        // registered with the machine lab as special equipment.
        BasicArmor ori_armor = GenerateEquipment(_data.OriginArmorID)
            .GetComponent<BasicArmor>();
        BasicEngine ori_engine = GenerateEquipment(_data.OriginEngineID)
            .GetComponent<BasicEngine>();
        GetMyOriginBodyGear(ori_armor, ori_engine);
        MachineLabUI.Instance.AddSpecialEquipment(ori_armor);
        MachineLabUI.Instance.AddSpecialEquipment(ori_engine);
        // When the armor now worn is not the saved origin, it is taken away, which installs an
        // origin armor. The saved armor is then equipped on top only when it differs from the
        // origin, so a run saved in origin armor ends with just the origin.
        if (ArmorMode.EquipmentID != _data.OriginArmorID)
        {
            TakenAwayEquipment(ArmorMode);
        }
        if (_data.ArmorId != _data.OriginArmorID)
        {
            Equip(GenerateEquipment(_data.ArmorId));
        }
        // Structure is written after the armor swap so it lands on the armor that is finally worn,
        // not on one about to be unloaded.
        ArmorMode.SetArmorAssignedStruct(
            _data.ArmorStruct);
        // Same two-step rule for the engine: strip any non-origin engine, then equip the saved one
        // when it is not the origin.
        if (EngineMode.EquipmentID != _data.OriginEngineID)
        {
            TakenAwayEquipment(EngineMode);
        }
        if (_data.EngineId != _data.OriginEngineID)
        {
            Equip(GenerateEquipment(_data.EngineId));
        }
        // Nullable IDs mark empty slots: a null core or weapon ID leaves that slot untouched.
        // GetValueOrDefault is safe here only because HasValue was checked by the null test just
        // above.
        if (_data.CoreId != null)
        {
            int _cid = _data.CoreId.GetValueOrDefault();
            Equip(GenerateEquipment(_cid));
        }
        if (_data.Weapon01Id != null)
        {
            int _wid1 = _data.Weapon01Id.GetValueOrDefault();
            // Weapons use the slot overload so each returns to slot 1 or 2 as saved, instead of
            // the slot selected in the lab panel.
            Equip(GenerateEquipment(_wid1), 1);
        }
        if (_data.Weapon02Id != null)
        {
            int _wid2 = _data.Weapon02Id.GetValueOrDefault();
            Equip(GenerateEquipment(_wid2), 2);
        }
        // The base restore runs after all gear is in place. Shields come next through
        // AddShieldOnce, which trims to MaxShieldValue and to the carry limit, so fewer shields
        // than ShieldNumber return when the rebuilt loadout allows fewer.
        base.ResetMidway(_container);
        AddShieldOnce(_data.ShieldNumber);
        // The same refresh tail as GetNewEqiupment: sprite facing, speed penalty, property scan,
        // animation events and shield-purchase permission for the rebuilt loadout.
        CheckSpriteDisplay();
        CalculateMoveSpeedPunishment();
        UIManager.UIMInstance.UpdatePropertyScan();
        InitAnimEvent();
        CheckIfCanCustomShield();
        // Looks the prefab up by ID (the Dictionary indexer throws KeyNotFoundException for an
        // unknown ID), spawns it from the equipment pool at the world origin, binds this player as
        // owner, locks its animation and bans that ID from dropping as loot, so a restored part
        // cannot appear again as a pickup.
        Equipment GenerateEquipment(int _id)
        {
            GameObject _eqpre = LootManager.LootMngIns.AllEquipmentDict[_id];
            Transform _tran = MainLevelScene.Instance
                .EquipmentPool.Spawn(_eqpre);
            _tran.position = new Vector3(0f, 0f, 0f);
            Equipment _equipment = _tran.GetComponent<Equipment>();
            _equipment.GetMyOwner(this.gameObject);
            _equipment.SetAnimToLocked();
            LootManager.LootMngIns.BanGearDropPermission(_id);
            return _equipment;
        }
        // Unloads whatever occupies the target slot, subtracting its mass, before installing with
        // a normal install. It mirrors GetNewEqiupment but takes the weapon slot as a parameter
        // instead of reading the lab panel. A weapon with no slot, or a slot other than 1 or 2, is
        // not installed.
        void Equip(Equipment _e, int? _weaponSlot = null)
        {
            _e.GetMyOwner(this.gameObject);
            switch (_e.TypeOfEquipment)
            {
                case Equipment.EquipmentType.Armor:
                    if (ArmorMode != null)
                    {
                        UnloadEquipment(ArmorMode);
                    }
                    _e.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                    break;
                case Equipment.EquipmentType.Engine:
                    if (EngineMode != null)
                    {
                        UnloadEquipment(EngineMode);
                    }
                    _e.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                    break;
                case Equipment.EquipmentType.Weapon:
                    if (_weaponSlot != null)
                    {
                        switch (_weaponSlot)
                        {
                            case 1:
                                if (Weapon01 != null)
                                {
                                    UnloadEquipment(Weapon01.GetComponent<Equipment>());
                                }
                                ((Weapon.BasicWeapon)_e).BeEquippedByMechanical(1);
                                break;
                            case 2:
                                if (Weapon02 != null)
                                {
                                    UnloadEquipment(Weapon02.GetComponent<Equipment>());
                                }
                                ((Weapon.BasicWeapon)_e).BeEquippedByMechanical(2);
                                break;
                        }
                    }
                    break;
                case Equipment.EquipmentType.Core:
                    
                    if (CoreMode != null)
                    {
                        UnloadEquipment(CoreMode);
                    }
                    _e.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                    
                    break;
            }
        }
    }
    
    // 玩家的角色参数
    [System.Serializable]
    public class PlayerSaveData : BasicAvatarSaveData
    {
        // 护盾数量
        public int ShieldNumber;
        // 盔甲数据
        public int ArmorId;
        /// <summary>
        /// Structure of the worn armor at save time, written back by ResetMidway through
        /// SetArmorAssignedStruct once that armor is equipped.
        /// </summary>
        public int ArmorStruct;
        // 引擎数据
        public int EngineId;
        // 核心数据
        public int? CoreId;
        // 武器数据
        public int? Weapon01Id;
        /// <summary>
        /// Weapon and core IDs are null when the slot was empty at save time, because the
        /// constructor reads them with the null-conditional operator.
        /// </summary>
        public int? Weapon02Id;
        // 流派名称
        public string WorkingStyle;
        // 初始|出厂盔甲
        public int OriginArmorID;
        // 初始|出厂引擎
        public int OriginEngineID;
        
        /// <summary>
        /// Reads the live loadout. With a null player the base constructor still runs and every
        /// field here keeps its default. ArmorMode, EngineMode, MyOriginArmor and MyOriginEngine
        /// are read without null checks and must be set; core and weapons may be missing.
        /// </summary>
        public PlayerSaveData(Player _p)
            :base(_p)
        {
            if (_p == null)
                return;
            ShieldNumber = _p.ShieldValue;
            ArmorId = _p.ArmorMode.EquipmentID;
            ArmorStruct = _p.ArmorMode.currentStructV;
            EngineId = _p.EngineMode.EquipmentID;
            CoreId = _p.CoreMode?.EquipmentID;
            Weapon01Id = _p.Weapon01?.EquipmentID;
            Weapon02Id = _p.Weapon02?.EquipmentID;
            // The working style is taken from the global tech-upgrade manager, not from the
            // player, so it must already reflect the current run when the save is built.
            WorkingStyle = TechUpgradeManager
                .TechUpgradeManagerIns.CurWorkingStyle;
            OriginArmorID = _p.MyOriginArmor.EquipmentID;
            OriginEngineID = _p.MyOriginEngine.EquipmentID;
        }
    }
    
    /// <summary>
    /// Assigned in InitAvatar from the scene's main camera controller; Death reads its curtain sort
    /// order to draw the dying player above the curtain.
    /// </summary>
    [HideInInspector]
    public CameraController MyCamera;
    
    /// <summary>
    /// InitAvatar hands this transform to the camera as its follow target.
    /// </summary>
    [Header("Player相关")]
    [Tooltip("摄像机跟随点位")]
    public Transform CameraPos;
    [Tooltip("过热条UI跟随点位")]
    public Transform HeatBarTrans;
    [Tooltip("")]
    public Transform FollowPos;
    
    [HideInInspector]
    public Vector3 MyCursorScreenPos;
    /// <summary>
    /// World-space cursor point refreshed by GetMousePosition; ReupdateAimPos passes it to
    /// CheckDirection as the aim target.
    /// </summary>
    [HideInInspector]
    public Vector3 MyCursorWorldPos;
    
    // 坐标轴/轴向坐标系下 方向输入变量
    protected float h, v;
    // 通过坐标轴输入+无线轮盘转化向量后得出的 方向输入变量
    protected float m_hvSpeed;

    // 角色加权总质量
    public int TotalMass;
    // 裸机载重　不受玩家操作影响　只根据引擎类型进行载重容量定义
    [HideInInspector]
    public int OriMaxCarryWeight;
    /// <summary>
    /// Scratch value for carry-limit math, written by EffectOnMaxCarryWeight and both
    /// CalculateExpectPayload overloads before the result is clamped.
    /// </summary>
    protected int tempMaxCarryWeight;
    // 玩家当前载重量　小于等于OriginalMaxCarryWeight　每帧都检测真实载重大小
    [HideInInspector]
    public int CurMaxCarryWeight;
    // 是否超载
    [HideInInspector]
    public bool IfOverWeight = false;
    // 护盾总质量
    protected int m_TotalShieldMass;
    // 因超载而进行惩罚后的残余移动速度百分比
    [HideInInspector]
    public float MoveSpeedPunishRate;
    // 该变量是由天赋池里的重量值增加而赋予的变量
    protected int m_ExtraMassFromTalentPool;
    protected float PanelDPS;
    
    // 状态量相关
    public enum StateOfPlayerMove
    {
        /// <summary>
        /// Update only polls input in Idle, and in Walk polls and then moves, so the engine's input
        /// check is what moves the player from Idle into Walk.
        /// </summary>
        Idle,
        Walk,
    }
    public enum StateOfReleaseAAb
    {
        None,      // 未释放状态
        ReleasingSkill,    // 释放了主动技能
    }
    /// <summary>
    /// BanAll holds while BanActPermitObjList is non-empty. LateUpdate reads combat input only when
    /// the state is Free, and Update skips after-images, weapon switching and interaction under
    /// BanAll.
    /// </summary>
    public enum PlayerTotalActPermit
    {
        Free,
        BanAll
    }
    //-----------------------------------
    public StateOfPlayerMove PlayerMoveState = StateOfPlayerMove.Idle;
    public StateOfReleaseAAb ReleaseAAbState = StateOfReleaseAAb.None;
    public PlayerTotalActPermit PlayerTotalActPermitState = PlayerTotalActPermit.Free;
    
    // 角色死亡状态量
    [HideInInspector]
    public bool IsBanActByMap = false;
    /// <summary>
    /// Death guard: set by the first Death call that gets past AvaDeathLock so later calls return
    /// early; OnSpawned and OnStageComplete clear it.
    /// </summary>
    [HideInInspector]
    public bool IsDying = false;
    
    // 玩家角色交互相关
    // 这个变量用于识别距离玩家素质的交互目标
    [HideInInspector]
    public Equipment InteractingE;
    /// <summary>
    /// Current interaction target and the target it replaced. SetCurInteractObj, RemoveInteractObj
    /// and SwitchLNCInteractObj keep the pair in step so that, of two overlapping objects, the
    /// second can take over when the first goes away.
    /// </summary>
    [SerializeField]
    protected InteractiveObj m_CurInteractObj;    // 玩家交互对象
    [SerializeField]
    protected InteractiveObj m_LastInteractObj;
    /// <summary>
    /// Equipment waiting on a shield-unload confirmation. CheckEquipmentMassThenEquip and
    /// ReplaceArmorWithOrigin set it, UnloadAndEquip installs and clears it, and UnloadShield skips
    /// its property-bar refresh while it is set.
    /// </summary>
    [HideInInspector]
    public Equipment EquipmentToBeEquipped;

    [HideInInspector]
    public InteractiveObj CurInteractObj
    {
        get { return m_CurInteractObj; }
    }

    // 玩家核心部件
    [HideInInspector]
    // 玩家的引擎
    public BasicEngine EngineMode;
    /// <summary>
    /// Body animators driven through the EnterLocked and Run bools by ActiveAnim and the
    /// Set*Animator helpers.
    /// </summary>
    [HideInInspector]
    public Animator m_EngineAnim;
    [HideInInspector]
    // 玩家的盔甲
    public BasicArmor ArmorMode;
    [HideInInspector]
    public Animator m_ArmorAnim;
    // 玩家的核心
    [HideInInspector]
    public BasicCore CoreMode;

    //裸机状态相关参数
    // 玩家出厂盔甲：裸盔在buff性质转交盔甲后的原本盔甲数据
    protected BasicArmor MyOriginArmor;
    // 玩家出厂引擎
    protected BasicEngine MyOriginEngine;
    public Transform ArmorPos;
    public Transform EnginePos;

    // 鼠标拖动护盾的提升过程
    protected bool IsAddingShield = false;
    
    // 玩家角色基本属性
    
    // 玩家电力数值
    [HideInInspector]
    public float ElectricityValue;
    // 玩家损失的电力值
    [HideInInspector]
    public float CurLostElecV;
    // 属性对应的全局变量：
    // 过热伤害系数
    [HideInInspector]
    public float OriOHSelfDmgRate;
    /// <summary>
    /// Base values for the electricity, cooling, self-damage, ability-strength and automata-damage
    /// stats; the EffectOn* methods combine them with the global rates or deltas below.
    /// </summary>
    [HideInInspector]
    public float OriActDissHeatRate;
    [HideInInspector]
    public float OriActDissHeatCD;
    [HideInInspector]
    public float OriElecMaxLim, OriElecRecover;
    [HideInInspector]
    public int OriAAbStrength;
    [HideInInspector]
    public float OriAmDmgRate;
    /// <summary>
    /// Unclamped intermediates of the EffectOn* methods. Each Cur value below is its temp value
    /// forced into the matching lower and upper limit pair.
    /// </summary>
    protected float tempOHSelfDmgRate;
    protected float tempActDissHeatRate;
    protected float tempActDissHeatCD;
    protected float tempElectMaxLim, tempElectRecover;
    protected int tempAAbStrength;
    protected float tempAmDmgRate;
    /// <summary>
    /// Clamped values the rest of the game reads; only the EffectOn* methods and
    /// PreInitPropertyData rewrite them here, apart from CurAAbStrength, which ActionBeforeRespawn
    /// zeroes.
    /// </summary>
    [HideInInspector]
    public float CurOHSelfDmgRate;
    [HideInInspector]
    public float CurActDissHeatRate;
    [HideInInspector]
    public float CurActDissHeatCD;
    [HideInInspector]
    public float CurElecMaxLim, CurElecRecover;
    [HideInInspector]
    public int CurAAbStrength;
    [HideInInspector]
    public float CurAmDmgRate;
    /// <summary>
    /// Additive bonuses. Electricity cap, electricity recovery, ability strength and active cooling
    /// rate are computed as base plus delta, while the Global*Rate fields further down multiply the
    /// base.
    /// </summary>
    [HideInInspector]
    public float GlobalElecMaxLimDeltaV = 0f;
    [HideInInspector]
    public float GlobalElecRecoverDeltaV = 0f;
    [HideInInspector]
    public int GlobalAAbStrengthDeltaV = 0;
    [HideInInspector]
    public float GlobalActDissHeatRateDeltaV = 0f;
    
    [HideInInspector]
    public float HeatIncreaseLowerLim;
    [HideInInspector]
    public float ElecRecoverLowerLim;
    [HideInInspector]
    public int AAbStrengthLowerLim = 0;

    // 护盾相关参数
    [HideInInspector]
    public int PerShieldMass = 1;
    /// <summary>
    /// Fraction of MaxShieldValue added per half-second step by GuideToAddShield; with a maximum of
    /// 50, one step adds (int)(50 * 0.1) = 5 shields.
    /// </summary>
    protected float m_ShieldAddingRate = 0.1f;
    [HideInInspector]
    public bool CanRecoverElec = true;

    // 全局属性系数
    [HideInInspector]
    public float GlobalHeatIncreaseRate = 1f;
    /// <summary>
    /// Multipliers start at 1 so a fresh player has no bonus; PreInitPropertyData resets most of
    /// them to 1 again on each initialisation.
    /// </summary>
    [HideInInspector]
    public float GlobalOverHeatTimeTake = 1f;
    [HideInInspector]
    public float GlobalRecoveringFromSuperHeatTimeRate = 1f;
    [HideInInspector]
    public float GlobalOHSelfDmgRateRate = 1f;
    [HideInInspector]
    public float GlobalActDissHeatCDRate = 1f;
    [HideInInspector]
    public float GlobalMaxCarryWeightRate = 1f;
    [HideInInspector]
    public float GlobalWeaponChargeSpdRate = 1f;
    [HideInInspector]
    public float GlobalWDmgRate = 1f;
    [HideInInspector]
    public float GlobalAmDmgRate = 1f;

    // 属性上阈值
    [HideInInspector]
    public float HeatIncreaseUpperLim = 100f;
    [HideInInspector]
    public float ActDissHeatRateUpperLim = 1f;
    [HideInInspector]
    public float RecoverFromSuperHeatTimeUpperLim = 99f;
    [HideInInspector]
    public float ActDissHeatCDUpperLim = 10f;
    /// <summary>
    /// Several of these defaults are overwritten in PreInitPropertyData, for example
    /// ElecMaxLimUpperLim goes from 300 to 500, ElecRecoverUpperLim from 30 to 10 and
    /// MaxCarryWeightUpperLim from 3000 to 65000, so the initializers only hold until it runs.
    /// </summary>
    [HideInInspector]
    public float ElecMaxLimUpperLim = 300f;
    [HideInInspector]
    public float ElecRecoverUpperLim = 30f;
    [HideInInspector]
    public float OverHeatTimeTakeUpperLim = 15f;
    [HideInInspector]
    public float OHSelfDmgRateUpperLim = 0.03f;
    [HideInInspector]
    public int MaxCarryWeightUpperLim = 3000;
    [HideInInspector]
    public int AAbStrengthUpperLim = 300;
    [HideInInspector]
    public float ChargeSpdRateUpperLim = 3f;
    [HideInInspector]
    public float AmDmgRateUpperLim = 10f;

    // 属性下阈值
    [HideInInspector]
    public float RecoverFromSuperHeatTimeLowerLim = 0.1f;
    [HideInInspector]
    public float ActDissHeatRateLowerLim = 0.1f;
    [HideInInspector]
    public float ActDissHeatCDLowerLim = 0.1f;
    [HideInInspector]
    public float ElecMaxLimLowerLim = 25f;
    [HideInInspector]
    public float OverHeatTimeTakeLowerLim = 0.1f;
    [HideInInspector]
    public float OHSelfDmgRateLowerLim = 0.001f;
    [HideInInspector]
    public int MaxCarryWeightLowerLim = 200;
    [HideInInspector]
    public float ChargeSpdRateLowerLim = 0.1f;
    [HideInInspector]
    public float AmDmgRateLowerLim = 0.2f;

    // 被动能力触发列表
    [HideInInspector]
    public List<BasicPassiveAbility> OnEquipedPAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// Trigger lists. The Add* methods insert an ability once and also add it to AllTPAbList; the
    /// Remove* methods drop it from both. The Trigger*, Start*, Stop* and TotalFailure* methods
    /// walk a list in insertion order.
    /// </summary>
    [HideInInspector]
    public List<BasicPassiveAbility> OnKillEnemyPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnStoreWeaponPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnOpenWeaponPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnReleaseActSkillPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnEnterOverHeatPAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// Kept protected, so abilities reach these two lists only through AddOnActiveDissHeat,
    /// AddOnPassiveDisHeat and the matching remove methods.
    /// </summary>
    protected List<BasicPassiveAbility> m_OnActiveDissHeatPAbList = new List<BasicPassiveAbility>();
    protected List<BasicPassiveAbility> m_OnPassiveDissHeatPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnFlameDotPerHopPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnFlameDotEndPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnSummonAmPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnRecycleAmPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnAMDealDmgPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnKeepMovingPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnKeepStaticPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> InOverHeatPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> InFullElecPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnWeaponChargePAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnWeaponKeepFirePAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnEnterUnexploredRoomPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> OnMyRoomInBattlePAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// Count-layer abilities. The TriggerLTWPAbBy* methods re-evaluate them whenever the counted
    /// quantity changes. Unlike the trigger lists, they are not mirrored in AllTPAbList.
    /// </summary>
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByAmNum = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByShieldNum = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByStructV = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByKillEnemy = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByWeaponNum = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByNonOHTime = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropertyPAb> LTWPAbListInOneWeapon = new List<LTWPropertyPAb>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByCurLostHeat = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByCurElecV = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByAAbStrength = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByCurLostElecV = new List<LTWPropByCountLayers>();
    [HideInInspector]
    public List<LTWPropByCountLayers> LTWPAbListByPayloadPercent = new List<LTWPropByCountLayers>();
    /// <summary>
    /// Any entry here turns overheat self-damage off; AddNewElementToPreventOHDmg and
    /// RemoveElementOfPreventOHDmg recompute m_IfOpenOHSelfDmg from the count.
    /// </summary>
    [HideInInspector]
    public List<BasicPassiveAbility> PreventOHDmgPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> PreventOHSlowRotPAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> ProBouncePAbList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> ProThroughPAbList = new List<BasicPassiveAbility>();
    /// <summary>
    /// A non-empty list keeps AbleWeaponAimLaser true.
    /// </summary>
    [HideInInspector]
    public List<BasicPassiveAbility> WeaponAimLaserList = new List<BasicPassiveAbility>();
    [HideInInspector]
    public List<BasicPassiveAbility> MapToggleList = new List<BasicPassiveAbility>();

    // 自动机列表
    [HideInInspector]
    public List<Automata> MyAutomataList = new List<Automata>();
    /// <summary>
    /// Every summoned automaton is in MyAutomataList. VirtualAmList and EntityAmList split them by
    /// AmTotalClass, and AmList_TriggerAbByPlayerAct holds those whose ability fires from
    /// TriggerExtraFuncOnWeaponFire.
    /// </summary>
    [HideInInspector]
    public List<Automata> VirtualAmList = new List<Automata>();
    [HideInInspector]
    public List<Automata> EntityAmList = new List<Automata>();
    [HideInInspector]
    public List<Automata> AmList_TriggerAbByPlayerAct = new List<Automata>();

    // 免疫辅助列表
    [HideInInspector]
    public List<SuperDefendHelper> SuperDefendHelperList = new List<SuperDefendHelper>();

    // 禁止角色行动的来源物体
    [HideInInspector]
    public List<GameObject> BanActPermitObjList = new List<GameObject>();

    /// <summary>
    /// Child named EquipmentLocPAbGroup, found by name in InitAvatar; it is null when the prefab
    /// lacks that child.
    /// </summary>
    [HideInInspector]
    public Transform EquipmentLocPAbInsGroup;
    // 触发被动效果计时器：KeepMoving
    [HideInInspector]
    public float KeepMovingTime = 0f;
    // 触发被动效果计时器：KeepStatic
    [HideInInspector]
    public float KeepStaticTime = 0f;
    /// <summary>
    /// Electricity-based count-layer abilities are re-triggered every 0.5 seconds by
    /// AutoRecoverElectricity, with m_AutoRecoverEPAbPassedTime as the accumulator.
    /// </summary>
    protected float m_AutoRecoverEPAbBreakTime = 0.5f;
    protected float m_AutoRecoverEPAbPassedTime = 0f;
    // 触发被动效果计数器：杀死敌人的数量
    [HideInInspector]
    public int KilledEnemyCount = 0;
    // 触发被动效果计时器：非过热状态的持续时长
    [HideInInspector]
    public float KeepNonOverHeatTime = 0f;

    [HideInInspector] 
    public float CurLostHeatValue;
    
    [HideInInspector]
    public BasicBEActiveAb.LevelOfAAb CurAAbLevel;
    /// <summary>
    /// Strength per active-ability level. EffectOnAAbStrength divides CurAAbStrength by it: with
    /// the default 100 and the 300 cap, 0 to 99 is Lv1, 100 to 199 is Lv2, and 200 or more is Lv3.
    /// </summary>
    protected int m_preLvAAbStrength = 100;
    
    // 玩家散热相关
    protected bool m_ActDissHeatIsCD = false;
    /// <summary>
    /// Seconds since the last active cooling; CheckRobSysDissHeatCD ends the cooldown once this
    /// reaches CurActDissHeatCD.
    /// </summary>
    protected float m_passTimeOfActDissHeatCD = 0f;
    
    // 超载相关状态和变量
    [SerializeField]
    [Tooltip("当前是否开启过热损伤")]
    protected bool m_IfOpenOHSelfDmg = true;
    /// <summary>
    /// Overheat self-damage ticks. For each OHDmgBreakTime seconds of continuous overheat,
    /// CheckWeaponOHSelfDmg applies one hit of OHDmgPerHop.
    /// </summary>
    protected int OHDmgPerHop;
    protected float OHDmgPassedTime;
    protected float OHDmgBreakTime = 0.5f;
    
    // 超载状态给予角色移速相关：状态量
    protected GameObject WRotSpdDebuffPreInOH;
    // 超载状态给予角色移速减益
    protected Buff m_WRotSpdDebuffInOH;
    /// <summary>
    /// Defaults only; PreInitPropertyData replaces both strengths with values from BuffPrefabBase.
    /// </summary>
    protected float WRotSpdDebuffValue = 0.3f;

    protected GameObject HurtExtraRateDebuffPreInOH;
    // 超载状态给予角色伤害的承受
    protected Buff m_HurtExtraRateDebuffInOH;
    protected float HurtExtraRateInOH = 0.2f;

    // 是否允许开启武器射击激光
    protected bool m_AbleWeaponAimLaser = false;
    public bool AbleWeaponAimLaser
    {
        get { return m_AbleWeaponAimLaser; }
    }

    // 玩家角色相关情景量
    [HideInInspector]
    public AutomataManager AMManager;
    [HideInInspector]
    public bool IfHasAm = false;

    // 玩家是否成功免疫本次伤害
    [HideInInspector]
    public bool IfSuccessSDThisHit = false;
    
    // 玩家探测半径
    [Tooltip("")]
    public RadarDetecter MyRadar;
    /// <summary>
    /// Replaced on each radar update by OnRadarSearchTarget.
    /// </summary>
    public List<GameObject> SearchedTargetList;

    [Foldout("通用特效相关", true)]
    [Tooltip("死亡爆炸特效01")]
    public GameObject DeathEffect01;
    [Tooltip("死亡爆炸特效02")]
    public GameObject DeathEffect02;
    /// <summary>
    /// Handle of the looping explosion coroutine started in Death, kept so StopDeathBoom01Effect
    /// can end it.
    /// </summary>
    protected Coroutine DeathBoomEffect01Coro;
    [Tooltip("满电力状态时显示的特效prefab")]
    public GameObject FullElecEffectPre;
    /// <summary>
    /// Live full-electricity effect. CheckCurElecValue keeps it non-null only while electricity is
    /// full and at least one full-electricity ability is registered.
    /// </summary>
    protected EffectAnimObj m_fullElecEffect;

    [Tooltip("通用散热特效")]
    public GameObject DissHeatEffectPre;

    // 过热状态特效
    [Tooltip("武器过热状态时显示的烟火粒子")]
    public List<GameObject> OHSmokeParticleList;
    [Tooltip("")]
    public Transform OHParticleOriginTrans;
    /// <summary>
    /// Smoke particles currently parented to the weapon. m_HasToggleOHParticle makes the attach and
    /// the return each run once per overheat.
    /// </summary>
    protected List<GameObject> InUseOHParticleList = new List<GameObject>();
    protected bool m_HasToggleOHParticle = false;

    [Tooltip("武器蓄力完成时的特效")]
    public GameObject WChargeCompleteEffectPre;
    
    [Tooltip("一次性治疗特效")]
    public GameObject OnceHealEffectPre;
    
    // 残影特效
    protected bool SpawnFakeImageFlag = false;
    /// <summary>
    /// Interval between continuous after-images; 0.07 seconds gives about 14 images a second while
    /// any requester remains.
    /// </summary>
    protected float ContinueFakeImageBreakTime = 0.07f;
    protected float m_fakeImagePassedTime = 0f;
    [Tooltip("残影预制体")]
    public GameObject FakePlayerImagePre;
    /// <summary>
    /// Requesters of continuous after-images, keyed by GameObject. Images keep spawning while at
    /// least one remains.
    /// </summary>
    protected List<GameObject> CallForFakeImageObjList = new List<GameObject>();
    
    [Foldout("通用特效相关", false)]
    [HideInInspector]
    public int TestPP;
    
    // 音效分割
    [Tooltip("武器变形音效")]
    public List<GameObject> WeaponTransSoundPreList;
    /// <summary>
    /// Only one weapon transform sound is kept; PlayWeaponTransformSound stops this one before
    /// starting another.
    /// </summary>
    protected SoundEffectObj m_TransSoundEffect;
    [Tooltip("过热音效")]
    public GameObject OverHeatSoundPre;
    [Tooltip("散热音效")]
    public GameObject DissHeatSoundPre;

    // 玩家核心特效部分
    public enum SUPER_COOL_STATE
    {
        NORMAL_HEATING,    // 正常充能状态
        IN_SUPER_COOL,     // 过冷状态
    }
    
    /// <summary>
    /// LateUpdate accepts active-cooling input only in NORMAL_HEATING.
    /// </summary>
    protected SUPER_COOL_STATE m_SuperCoolState = SUPER_COOL_STATE.NORMAL_HEATING;
    public SUPER_COOL_STATE SuperCoolState { get { return m_SuperCoolState; } }

    // 过冷状态能够增加跳过冷冻模式的时间
    protected float m_AdditSuperCoolTimeValue = 0f;
    protected float m_AdditSuperCoolTimePercent = 1f;
    public float AdditSuperCoolTimeValue
    {
        get { return m_AdditSuperCoolTimeValue; }
        set { m_AdditSuperCoolTimeValue = value; }
    }
    public float AdditSuperCoolTimePercent
    {
        get { return m_AdditSuperCoolTimePercent; }
        set { m_AdditSuperCoolTimePercent = value; }
    }

    // 玩家核心特效变化
    [Tooltip("")]
    public PlayerSpecialStateEffect SuperCoolEffect;

    /// <summary>
    /// Stores the new state on every call but plays the enter or exit effect only on a real change,
    /// so repeating the current state does not restart the effect.
    /// </summary>
    public void ChangeSuperCoolState(SUPER_COOL_STATE newState)
    {
        bool if_real_change = false;
        UnityEngine.Debug.Log("before change : " + m_SuperCoolState.ToString());
        if (m_SuperCoolState != newState)
        {
            if_real_change = true;
        }
        m_SuperCoolState = newState;
        // 正常充能模式初始化
        if (if_real_change)
        {
            switch (m_SuperCoolState)
            {
                case SUPER_COOL_STATE.NORMAL_HEATING:
                    SuperCoolEffect.ExitState();
                    break;
                case SUPER_COOL_STATE.IN_SUPER_COOL:
                    SuperCoolEffect.EnterState();
                    break;
            }
        }
        UnityEngine.Debug.Log("change superCool to : " + m_SuperCoolState.ToString());
    }
    
    //  关于开始角色行为移速降低的参数
    public bool SpdUpAfterClear;

    /// <summary>
    /// Clears the death guards on each pool spawn so a reused instance can die again.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        ClassType = TypeOfClass.Player;
        AvaDeathLock = false;
        IsDying = false;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
    }

    // 玩家角色属性初始化
    public override void PreInitPropertyData()
    {
        // Runs the base setup first, then overwrites limits, base values and current values.
        // Several field initializers above are replaced here, so changing a default means editing
        // this method as well.
        base.PreInitPropertyData();

        // 全局属性相关：
        // 武器热量生成速度系数
        GlobalHeatIncreaseRate = 1f;
        // 超载时间消耗系数
        GlobalOverHeatTimeTake = 1f;
        // 武器充能时间系数
        GlobalWeaponChargeSpdRate = 1f;
        // 总载重量上限系数
        GlobalMaxCarryWeightRate = 1f;
        // 全局武器伤害系数
        GlobalWDmgRate = 1f;
        // 全局自动机总伤害系数
        GlobalAmDmgRate = 1f;

        // 相关属性范围值定义：
        // 移动速度上下阈值
        MoveSpeedUpperLim = 16f;
        DamageValueUpperLim = 9999;
        DmgVoidRateUpperLim = 0.9f;
        AtkSpeedUpperLim = 0.05f;

        // 角色热量值上限
        HeatIncreaseUpperLim = 100f;
        ActDissHeatRateUpperLim = 1f;
        ActDissHeatCDUpperLim = 10f;
        // These override the field defaults: electricity cap limit 500 instead of 300 and recovery
        // limit 10 instead of 30.
        ElecMaxLimUpperLim = 500f;
        ElecRecoverUpperLim = 10f;

        OverHeatTimeTakeUpperLim = 15f;
        OHSelfDmgRateUpperLim = 0.03f;

        // From here on, carry-limit calculations clamp at 65000 instead of the 3000 initializer.
        MaxCarryWeightUpperLim = 65000;

        AAbStrengthUpperLim = 300;
        ChargeSpdRateUpperLim = 5f;

        // 下阈值设置
        AtkSpeedLowerLim = 10f;
        HeatIncreaseLowerLim = 1f;
        ActDissHeatRateLowerLim = 0.1f;
        ActDissHeatCDLowerLim = 0.1f;
        ElecMaxLimLowerLim = 25f;
        ElecRecoverLowerLim = 0f;

        OverHeatTimeTakeLowerLim = 0.1f;
        OHSelfDmgRateLowerLim = 0.001f;
        
        MaxCarryWeightLowerLim = 200;
        AAbStrengthLowerLim = 0;

        ChargeSpdRateLowerLim = 0.1f;

        // 玩家基础攻击相关
        OriCritDmg = 1.5f;
        CurCritDmg = OriCritDmg;

        // 玩家电力相关参数
        OriElecMaxLim = 25f;
        OriElecRecover = 0.5f;
        // Electricity starts full: with no bonuses CurElecMaxLim is 25 and ElectricityValue is set
        // to the same 25.
        CurElecMaxLim = OriElecMaxLim;
        CurElecRecover = OriElecRecover;
        ElectricityValue = CurElecMaxLim;

        // 更换武器的时长
        OriWExchangeSpdRate = 1f;
        tempWExchangeSpdRate = 1f;

        // 角色的自动机总伤害相关
        OriAmDmgRate = 1f;

        // 玩家热量相关数值
        OriOHSelfDmgRate = 0.01f;
        OriActDissHeatRate = 0.3f;
        OriActDissHeatCD = 5f;
        CurWExchangeSpdRate = 1f;
        // Current values equal the base values until the EffectOn* methods apply the global rates.
        CurAmDmgRate = OriAmDmgRate;
        CurOHSelfDmgRate = OriOHSelfDmgRate;
        CurActDissHeatRate = OriActDissHeatRate;
        CurActDissHeatCD = OriActDissHeatCD;

        // 玩家超载效果初始化
        WRotSpdDebuffPreInOH = 
            BuffPrefabBase.Instance.WRotSpdDebuffPreInOH.Asset as GameObject;
        // The prefabs above are read with an 'as' cast, so an asset that is not a GameObject
        // leaves the field null and CheckDebuffWhenOverHeat then returns early.
        WRotSpdDebuffValue = BuffPrefabBase.Instance.OHWRotDebuffValue;

        HurtExtraRateDebuffPreInOH = 
            BuffPrefabBase.Instance.HurtExtraRateDebuffPreInOH.Asset as GameObject;
        HurtExtraRateInOH = BuffPrefabBase.Instance.HurtExtraRateInOH;

        m_TimeForCheckContinueShutDown = 5f;
        
        m_TimeForCheckContinueHitBack = 2.5f;

        IfCheckBehavLimImmune = true;
    }

    // ---------------------------------------事件--------------------------------------
    // 离开战斗状态的回调
    public event System.Action OnOutOfCombat;
    // 进入一个全新的包含事件目标的房间里
    public event System.Action OnEnterNewEventRoom;
    // 在目标房间中开始事件战斗
    public event System.Action OnStartEventRoomBattle;
    // 获得诅咒时触发
    public event System.Action OnGetCurse;
    
    // 角色死亡的回调
    public event System.Action OnPlayerDead;
    
    // 角色结束游戏进入结算页面回调
    public event System.Action OnPlayerCompleteGame;
    
    /// <summary>
    /// Order matters. The camera and automata manager are bound, the animator unlock is scheduled,
    /// animation events are wired to the worn parts, and stats are read from armor and engine. Only
    /// then does CharacterInitCompleted let Update run the per-frame logic. ArmorMode and
    /// EngineMode must already be equipped.
    /// </summary>
    public override void InitAvatar()
    {
        base.InitAvatar();
        MyCamera = MainLevelScene.Instance.MainCamControl;
        MyCamera.AssignFollowTarget(CameraPos);
        EquipmentLocPAbInsGroup = transform.Find("EquipmentLocPAbGroup");
        // 玩家周身的自动机逻辑
        AMManager = MainLevelScene.Instance.PlayerAmManager;

        // 仍然不知为何纯逻辑层会导致Animtor无法正确获得数据
        StartCoroutine(ActiveAnim());
        
        InitAnimEvent();
        
        DelayInitPlayerData();
        
        // 角色 ｜ 其他
        InitPlayerComponent();

        // Until this flag is set, Update returns right after base.Update, so movement, cooling,
        // overheat damage and electricity are frozen.
        CharacterInitCompleted = true;
        UIManager.UIMInstance.WeaponStateBoxMng.PlayerDissHeatCDImg.fillAmount = 0f;
    }

    /// <summary>
    /// Seeds shields, structure and their maxima from the armor, and speed and carry capacity from
    /// the engine. The first TotalMass sum counts only the current weapon, but the closing
    /// CalculateMoveSpeedPunishment rebuilds it from both weapon slots, the core and talent-pool
    /// mass.
    /// </summary>
    public void DelayInitPlayerData()
    {
        // 全局角色参数初始化
        // 当前护盾值
        ShieldValue = 0;
        // 当前盔甲值
        StructValue = ArmorMode.currentStructV;
        // 第一次初始化角色的当前最大护盾值
        MaxShieldValue = ArmorMode.CurMaxShieldV;
        // 当前最大盔甲值
        MaxStructValue = ArmorMode.CurMaxStructV;
        // 当前加权质量 ＝ 玩家盔甲质量 + 玩家引擎质量  + 玩家盾牌总质量
        OriDamageVoidRate = 0f;
        TotalMass = ArmorMode.Mass + EngineMode.Mass + CalculateShieldMass();

        if (CurrentWeapon)
        {
            TotalMass += CurrentWeapon.Mass;
        }

        // The carry limit starts at the engine's raw value with no global rate;
        // EffectOnMaxCarryWeight applies the rate and limits later.
        OriMaxCarryWeight = EngineMode.MaxCarryWeight;
        CurMaxCarryWeight = OriMaxCarryWeight;
        // 玩家角色的移动速度
        OriMoveSpeed = EngineMode.MaxSpeed;
        if (CurrentWeapon)
        {
            // 玩家角色的武器旋转速度
            OriWRotateSpeed = CurrentWeapon.OriRotateSpeed;
            // 玩家角色基础武器精准度
            OriCritChance = CurrentWeapon.CurCritChance;
        }
        
        CalculateMoveSpeedPunishment();
    }

    /// <summary>
    /// Parks every overheat smoke particle, disabled, under OHParticleOriginTrans and clears the
    /// in-use list, so no particle stays attached to a previous weapon.
    /// </summary>
    protected void InitPlayerComponent()
    {
        // 武器过热状态显示部分
        // 初始化OPSmoke部分
        for (int i = 0; i < OHSmokeParticleList.Count; i++)
        {
            OHSmokeParticleList[i].SetActive(false);
            OHSmokeParticleList[i].transform.parent = OHParticleOriginTrans;
            OHSmokeParticleList[i].transform.localPosition = Vector3.zero;
        }
        InUseOHParticleList.Clear();
        // 初始化MyRadar
        LayerMask targetLayer = 1 << 12;
        MyRadar.AssignSearchData(targetLayer, 2f);
        MyRadar.UpdateTargetEvent += OnRadarSearchTarget;
    }

    protected void OnRadarSearchTarget(List<GameObject> targetList, List<float> disList)
    {
        SearchedTargetList = targetList;
    }
    
    // 为目标武器分配玩家自身的射击预制体
    public void AssignPlayerCurPools()
    {
        // 武器在玩家身上时分配弹药池
        if (Weapon01)
        {
            Weapon01.AssignCurPools();
        }
        if (Weapon02)
        {
            Weapon02.AssignCurPools();
        }

        // 依次为角色载体各部位分配玩家自身预制体
        if (ArmorMode)
        {
            ArmorMode.AssignCurPools();
        }
        if (EngineMode)
        {
            EngineMode.AssignCurPools();
        }
        if (CoreMode)
        {
            CoreMode.AssignCurPools();
        }
        // After the parts receive their pools, the avatar's own projectile pool is switched to the
        // scene's player pool.
        ProPool = MainLevelScene.Instance.PlayerProjectilePool;
    }
    
    // 角色主要逻辑
    // 对引擎动画 ｜ 盔甲动画赋予动画
    public IEnumerator ActiveAnim()
    {
        AssignAvaToward(CharaToward);
        // Waits half a second before clearing EnterLocked on both body animators and returning to
        // Idle; the facing set above applies at once.
        yield return new WaitForSeconds(0.5f);
        m_EngineAnim.SetBool("EnterLocked", false);
        m_ArmorAnim.SetBool("EnterLocked", false);
        PlayerMoveState = StateOfPlayerMove.Idle;
    }

    /// <summary>
    /// Rebinds animation-event handlers on every equipped part, since each part's sprite carries
    /// its own event component. Run it after any loadout change. Armor and engine must exist;
    /// weapons are optional.
    /// </summary>
    public void InitAnimEvent()
    {
        if (Weapon01)
        {
            Weapon01.MySprite.GetComponent<WeaponAnimEvent>().UpdateWeaponAnimtor();
        }
        if (Weapon02)
        {
            Weapon02.MySprite.GetComponent<WeaponAnimEvent>().UpdateWeaponAnimtor();
        }
        ArmorMode.MySprite.GetComponent<BodyEquipAnimEvent>().InitAnimEvent(ArmorMode);
        EngineMode.MySprite.GetComponent<BodyEquipAnimEvent>().InitAnimEvent(EngineMode);
    }

    // 控制摄像机跳转到指定位置
    public void ResetMyCameraPos(Vector3 targetPos)
    {
        MainLevelScene.Instance.MainCamControl.ResetCamPos(targetPos);
    }

    public void SetPlayerAtZeroPos()
    {
        transform.position = Vector3.zero;
        PlaceAllAmBackToPlayer();
    }

    // 角色面向改变
    public override void AssignAvaToward(CharacterToward toward)
    {
        base.AssignAvaToward(toward);
        // The engine sprite has its own flip that runs in addition to the base body flip.
        switch (toward)
        {
            case CharacterToward.Right:
                EngineMode.FlipEngine(BasicEngine.TowardOfEngine.Right);
                break;
            case CharacterToward.Left:
                EngineMode.FlipEngine(BasicEngine.TowardOfEngine.Left);
                break;
        }
    }

    public void OnStageStart(MainLevelScene.PartOfGame gamepart)
    {
        // Only refreshes the lab's snapshot of equipment data; gamepart is not used.
        MachineLabUI.Instance.EquipGearPanle.GetCurrentAllEData();
    }
    
    public void OnStageComplete(MainLevelScene.PartOfGame gamepart, bool recoverToBest)
    {
        // Per-area rules come first, then common resets. At the birthplace the weapon's fire area
        // is turned off and bans are cleared only when rebirth is not open. In the dungeon firing
        // is enabled, the battle HUD is initialized and all bans are cleared. In the tutorial only
        // the scene object's ban is lifted.
        HasCollideObs = false;
        switch (gamepart)
        {
            case MainLevelScene.PartOfGame.AtBornPlace:
                // 出生点特殊部分：不允许武器射击
                if (CurrentWeapon)
                {
                    CurrentWeapon.CanFireDetectArea.ToggleSelf(false);
                }
                // 启用角色出生点
                BornPlaceManager.BornPlaceMIns.ActiveOriginPlace();
                // 如果下次依然是新生命，则从这里开始继续游戏
                if (!MainLevelScene.Instance.RebornOpen)
                {
                    ClearAllActBan();
                    MainLevelScene.Instance.RecoverCamAllPermission();
                }
                break;
            case MainLevelScene.PartOfGame.InDungeon:
                if (CurrentWeapon)
                {
                    CurrentWeapon.CanFireDetectArea.ToggleSelf(true);
                }
                UIManager.UIMInstance.ShowBattleStateBox(true, true);
                UIManager.UIMInstance.WeaponStateBoxMng.InitWeaponBoxState(CurrentWeaponIndex);
                UIManager.UIMInstance.AAbStateBoxMng.InitAbStateBox();
                ClearAllActBan();
                MainLevelScene.Instance.RecoverCamAllPermission();
                break;
            case MainLevelScene.PartOfGame.InTutorial:
                TogglePlayerActionPermit(true, MainLevelScene.Instance.gameObject);
                break;
        }
        PlayerMoveState = StateOfPlayerMove.Idle;
        AvatarTotalState = TotalStateOfAvatar.Alive;
        IsDying = false;
        // A full recovery needs both the caller's request and a scene where continuing is not
        // allowed; Death sets AbleToContinue to false, which meets the second condition.
        if (recoverToBest)
        {
            if (!MainLevelScene.Instance.AbleToContinue)
            {
                RecoverToBestState(true);
            }
        }
        CheckSpriteDisplay();
        CheckCurElecValue();
        // 角色进入游戏房间时重设自动机位置：附近
        PlaceAllAmBackToPlayer();
        // 离开游戏出生点即可打开
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true,
            gameObject);
    }

    protected override void Update()
    {
        // Nothing runs, not even base.Update, unless the game is Ongoing. After that, the player's
        // own logic also waits for CharacterInitCompleted.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        
        base.Update();

        if (!CharacterInitCompleted)
        {
            return;
        }
        
        // Idle still polls input so the engine can start a walk; Walk polls first and then moves.
        switch (PlayerMoveState)
        {
            case StateOfPlayerMove.Idle:
                CheckMoveInput();
                break;
            case StateOfPlayerMove.Walk:
                CheckMoveInput();
                Move();
                break;
        }

        // 检测玩家是否可以使用主动散热
        CheckRobSysDissHeatCD();
        // Cooldown, overheat self-damage and electricity ticks run even under BanAll.
        CheckWeaponOHSelfDmg();
        AutoRecoverElectricity();
        MachineLabUI.Instance.UpdateElectricityBar();

        // 是否切换当前武器
        if (PlayerTotalActPermitState != PlayerTotalActPermit.BanAll)
        {
            // After-images, weapon switching and interaction all stop under BanAll. Switching also
            // needs fight mode.
            CheckContinueSpawnFakeImage();
            if (MainLevelScene.Instance.GameActionMode == MainLevelScene.ActionModeOfGame.FightMode)
            {
                if (InputManager.GetButtonDown("SwitchWeapon"))
                {
                    ExchangeWeapon();
                }
            }
  
            // Interaction is blocked while a dialog is open, so the same key cannot both advance
            // the dialog and interact.
            if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing
            &&
                InputManager.GetButtonDown("Interact") && !DialogManager.IsInDialog)
            {
                InteractAction();
            }
        }

        // The weapon-direction HUD also follows the weapon's rotation when the weapon rotates
        // naturally; otherwise it uses only the aim direction.
        if (BattleInfoShowMng.BIMInstance.IfOpenWeaponRotHUD)
        {
            if (CurrentWeapon)
            {
                // 玩家角色可以选择武器方向的逻辑
                if (CurrentWeapon.CanRotateNaturally)
                {
                    BattleInfoShowMng.BIMInstance.UpdateWeaponRotHUDPos(WeaponInstallPos.position, AimTargetDir, CurrentWeapon.transform.rotation);
                }
                else
                {
                    BattleInfoShowMng.BIMInstance.UpdateWeaponRotHUDPos(WeaponInstallPos.position, AimTargetDir);
                }
            }
            else
            {
                BattleInfoShowMng.BIMInstance.UpdateWeaponRotHUDPos(WeaponInstallPos.position, AimTargetDir);
            }
        }
    }

    /// <summary>
    /// Refreshes the cursor position and aiming unless all actions are banned; Update in this class
    /// does not call it.
    /// </summary>
    public void ReupdateAimPos()
    {
        // 是否可以瞄准（禁止
        if (PlayerTotalActPermitState != PlayerTotalActPermit.BanAll)
        {
            // 获取鼠标位置作为坐标
            GetMousePosition();
            // 检测鼠标方向：包含角色侧向以及武器方向
            CheckDirection(MyCursorWorldPos);
        }
    }
    
    protected override void LateUpdate()
    {
        // Fire and cooling input are read only in fight mode, with no UI module open, while the
        // game is Ongoing, the avatar is not shut down and the action state is Free. Click
        // handlers run before hold handlers each frame.
        base.LateUpdate();
        // 处于战斗状态时
        if (MainLevelScene.Instance.GameActionMode !=
            MainLevelScene.ActionModeOfGame.FightMode)
        {
            return;
        }
        // 如果不在主要界面，则不允许进行相关操作
        if (UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.Null)
        {
            return;
        }
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
        {
            if (IsShutDown || PlayerTotalActPermitState != PlayerTotalActPermit.Free)
            {
                return;
            }
            ClickNormalKeyAction();
            HoldNormalKeyAction();
            ClickSpecialKeyAction();
            HoldSpecialKeyAction();
        }
    }

    // 点击普通攻击按键
    #region 点击普通攻击按键
    protected void ClickNormalKeyAction()
    {
        if (InputManager.GetButtonDown("Fire"))
        {
            // 点击武器射击按键
            ClickNormalKeyFunc();
        }
    }

    protected void HoldNormalKeyAction()
    {
        if (InputManager.GetButton("Fire"))
        {
            // 按住武器射击按键
            HoldNormalKeyFunc();
        }
    }
    
    ///// 点击特殊按键
    protected void ClickSpecialKeyAction()
    {
        // Active-cooling input is ignored in the super-cool state, for both click and hold.
        if (InputManager.GetButtonDown("ActiveCool") && m_SuperCoolState == SUPER_COOL_STATE.NORMAL_HEATING)
        {
            ClickSpecialKeyFunc();
        }
    }

    protected void HoldSpecialKeyAction()
    {
        if (InputManager.GetButton("ActiveCool") && m_SuperCoolState == SUPER_COOL_STATE.NORMAL_HEATING)
        {
            HoldSpecialKeyFunc();
        }
    }
    #endregion

    // 武器切换时的CD时长逻辑
    protected override void WhenExchangeOnCD()
    {
        UIManager.UIMInstance.WeaponStateBoxMng.ShowCDBanTip();
    }
    
    // 预制的点击普通攻击按键
    public virtual void ClickNormalKeyFunc()
    {
        // Click and hold both run only the extra on-fire logic here; both are virtual, so a
        // subclass can replace the behaviour.
        TriggerExtraFuncOnWeaponFire();
    }

    // 预制的按住普通攻击按键
    public virtual void HoldNormalKeyFunc()
    {
        TriggerExtraFuncOnWeaponFire();
    }

    // 预制的点击特殊攻击按键
    public virtual void ClickSpecialKeyFunc()
    {
        // 点击特殊按键
        ActiveDissCurWeaponHeat();
    }

    // 预制的按住特殊攻击按键
    public virtual void HoldSpecialKeyFunc()
    {
        // 点击特殊按键
        ActiveDissCurWeaponHeat();
    }

    // 角色收到许可控制 ｜ 封锁
    public void TogglePlayerActionPermit(bool toggle, GameObject sourceObj)
    {
        // A ban stops motion, interrupts fire and records the source. Each ban adds an entry even
        // if that source is already listed, and each release removes one entry, so bans and
        // releases from one source must be paired. The state returns to Free only when the list is
        // empty.
        if (!toggle)
        {
            StopMoving();
            PlayerTotalActPermitState = PlayerTotalActPermit.BanAll;
            EngineMode.StartCheckIfStoppedMoving();
            BanActPermitObjList.Add(sourceObj);
            if (CurrentWeapon)
            {
                CurrentWeapon.InterruptFire();
            }
        }
        else
        {
            if (BanActPermitObjList.Contains(sourceObj))
            {
                BanActPermitObjList.Remove(sourceObj);
            }

            if (BanActPermitObjList.Count == 0)
            {
                PlayerTotalActPermitState = PlayerTotalActPermit.Free;
            }
        }
    }

    public void TogglePlayerActionPermitByMap(bool toggle, GameObject gameObject)
    {
        // IsBanActByMap records the last call through this path: true after a ban, false after a
        // release.
        IsBanActByMap = !toggle;
        TogglePlayerActionPermit(toggle, gameObject);
    }
    
    public void CheckPlayerActPermit()
    {
        // Re-derives the state from the list alone.
        if (BanActPermitObjList.Count == 0)
        {
            PlayerTotalActPermitState = PlayerTotalActPermit.Free;
        }
        else
        {
            PlayerTotalActPermitState = PlayerTotalActPermit.BanAll;
        }
    }

    public void ClearAllActBan()
    {
        // Drops every source at once, whoever placed the ban.
        PlayerTotalActPermitState = PlayerTotalActPermit.Free;
        BanActPermitObjList.Clear();
    }

    public override void SuspendAllBehaviour()
    {
        base.SuspendAllBehaviour();
        
        // Beyond the base suspension, weapon fire is interrupted and the active abilities on armor
        // and engine are suspended.
        if (CurrentWeapon)
        {
            CurrentWeapon.InterruptFire();
        }

        SuspendAllActiveSkill();
    }
    
    public void SuspendAllActiveSkill()
    {
        ArmorMode.SuspendMyActiveAbility();
        EngineMode.SuspendMyActiveAbility();
    }

    // 通过buff禁止角色的所有行为
    public override void BanAllBehaviourByBuff(Buff b)
    {
        // Skill bans are keyed by the buff's GameObject, so RecoverAllBehavByB lifts exactly this
        // buff's ban.
        base.BanAllBehaviourByBuff(b);
        ArmorMode.BanSkillReleaseByGo(b.gameObject);
        EngineMode.BanSkillReleaseByGo(b.gameObject);
    }

    public override void RecoverAllBehavByB(Buff b)
    {
        base.RecoverAllBehavByB(b);
        ArmorMode.RecoverSkillReleaseByGo(b.gameObject);
        EngineMode.RecoverSkillReleaseByGo(b.gameObject);
        
        // 回复旋转
        RecoverRotWByGo(b.gameObject);
    }

    public override void BanCanMoveByGo(GameObject go)
    {
        base.BanCanMoveByGo(go);
        EngineMode.StopMovingOnBanMove();
    }

    public override void RecoverCanMoveByGo(GameObject go)
    {
        base.RecoverCanMoveByGo(go);
    }

    public override void BanFireByGo(GameObject go)
    {
        // Fire bans go to both weapon slots, not only the current weapon, so a stored weapon stays
        // banned when it is switched in.
        if (Weapon01)
        {
            Weapon01.BanFireByGo(go);
        }

        if (Weapon02)
        {
            Weapon02.BanFireByGo(go);
        }
    }

    public override void RecoverCanFireByGo(GameObject go)
    {
        if (Weapon01)
        {
            Weapon01.RecoverCanFireByGo(go);
        }

        if (Weapon02)
        {
            Weapon02.RecoverCanFireByGo(go);
        }
    }

    public override void JudgeIsShutDown()
    {
        base.JudgeIsShutDown();
        UIManager.ToggleShutdownEffect(IsShutDown);
    }

    // -------------角色移动---------------
    // 检测角色输入
    public void CheckMoveInput()
    {
        if (EngineMode)
        {
            EngineMode.CheckMovementInput();
        }
    }
    
    // 角色进行移动
    public override void Move()
    {
        if (EngineMode)
        {
            EngineMode.Movement();
        }
    }

    public override void StopMoving()
    {
        base.StopMoving();
        EngineMode.PureStopMoving();
    }

    public void AutoMove(Vector3 targetPos, float moveTime, CharacterToward toward)
    {
        // Moves the rigidbody in a straight line to targetPos over moveTime, with actions banned
        // under the player's own GameObject. The completion callback lifts that same ban, restores
        // idle animation and the HUD, and commits the position. Facing changes at once, before the
        // tween runs.
        UIManager.UIMInstance.BattleInfoMng.ToggleWeaponRotHUDByGo(false, gameObject);
        TogglePlayerActionPermit(false, gameObject);
        SetWalkAnimator();
        m_rigid.DOMove(targetPos, moveTime)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                SetIdelAnimator();
                UIManager.UIMInstance.BattleInfoMng.ToggleWeaponRotHUDByGo(true,
                    gameObject);
                TogglePlayerActionPermit(true, gameObject);
                AssignNewPosition(targetPos);
            });
        
        switch (toward)
        {
            case CharacterToward.Right:
                AutoRotWeaponAndToward(CharacterToward.Right);
                EngineMode.FlipEngine(BasicEngine.TowardOfEngine.Right);
                break;
            case CharacterToward.Left:
                AutoRotWeaponAndToward(CharacterToward.Left);
                EngineMode.FlipEngine(BasicEngine.TowardOfEngine.Left);
                break;
        }
    }

    // 角色被强制移动
    public override void BeForcedKeepMoving(Vector3 vec, float velocity)
    {
        // A dead avatar ignores forced movement.
        if (AvatarTotalState == TotalStateOfAvatar.Dead)
        {
            return;
        }
        base.BeForcedKeepMoving(vec, velocity);
    }

    // --------------对于角色的调整---------------
    // ------玩家角色受伤部分---------
    // Hurt之前的判定
    public override void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos)
    {
        // No damage is taken at the birthplace.
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.AtBornPlace)
        {
            return;
        }
        
        // 检测是否能够免疫
        CheckAndExeSuperDefend(sourceObj);
        // 检测是否触发效果，若正反馈效果生效则不执行受击行为
        int _value = TriggerOnBeHittedPAb(sourceObj, dmgVType, damage);
        // Damage lands only if no super-defend helper absorbed this projectile, the hurt condition
        // passes and the on-hit passive abilities returned 0; any non-zero result skips the hit.
        if (!IfSuccessSDThisHit 
            && 
            IfPassHurtCondition(sourceObj, dmgVType, damage)
            &&
            _value == 0)
            // 是否可以受击反应
        {
            Hurt(sourceObj, dmgVType, damage, causeDmgPos, true);
        }
    }

    // 角色收到伤害的判定：PAb机制执行期间不允许执行
    public override void GetHittedJudgement<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // Same gate as the overload above but without the birthplace check, and ifTriggerPAb is
        // passed through so this hit can be dealt without triggering abilities.
        CheckAndExeSuperDefend(sourceObj);
        int _value = TriggerOnBeHittedPAb(sourceObj, dmgVType, damage);
        if (!IfSuccessSDThisHit 
            &&
        IfPassHurtCondition(sourceObj, dmgVType, damage)
        &&
        _value == 0)
        {
            Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
        }
    }
    
    // 通过增加类似相位门免疫功能的SuperDefendHelper完成角色免疫
    public void AddNewSuperDefendHelper(SuperDefendHelper sdh)
    {
        // Each helper is stored once, so a repeated add does not give extra chances to absorb.
        if (!SuperDefendHelperList.Contains(sdh))
        {
            SuperDefendHelperList.Add(sdh);
        }
    }

    public void RemoveSuperDefendHelper(SuperDefendHelper sdh)
    {
        if (SuperDefendHelperList.Contains(sdh))
        {
            SuperDefendHelperList.Remove(sdh);
        }
    }

    /// <summary>
    /// Only projectile sources can be absorbed. The test uses the generic type argument,
    /// BasicProjectile or a subclass, not the runtime object. Helpers are checked in list order;
    /// the first whose condition passes executes and stops the search, so at most one helper acts
    /// per hit. IfSuccessSDThisHit records the outcome for the judgement that follows.
    /// </summary>
    public void CheckAndExeSuperDefend<T>(T sourceObj)
    {
        // 判断伤害来源：只会接受子弹伤害
        if (typeof(T) == typeof(Projectile.BasicProjectile) 
            ||
            typeof(T).IsSubclassOf(typeof(Projectile.BasicProjectile)))
        {
            Projectile.BasicProjectile proSource = sourceObj as Projectile.BasicProjectile;
            int _successCount = 0;
            for (int i = 0; i < SuperDefendHelperList.Count; i++)
            {
                SuperDefendHelperList[i].CheckIfPassCondition();
                if (SuperDefendHelperList[i].IfPassCondThisTime)
                {
                    SuperDefendHelperList[i].ExecuteRelativeFunc(proSource);
                    _successCount++;
                    break;
                }
            }
            IfSuccessSDThisHit = _successCount > 0 ? true : false;
        }
        else
        {
            // Other sources reset the flag so a result from an earlier hit cannot carry over.
            IfSuccessSDThisHit = false;
        }
    }
    
    // 角色最终收伤判定
    public override void Hurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        base.Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
        // Whether shields are present is captured before the armor takes the damage, so the break
        // callback below fires only on the hit that takes shields from positive to zero.
        bool HasShield = false;
        if (ShieldValue > 0)
        {
            HasShield = true;
        }
        // 作为最终行为反馈默认情况：包含盾牌受击反应
        ColorFlashOnHited();

        // The armor works out the real damage; its final value becomes FinalHurtVThisTime for the
        // abilities below.
        FinalHurtVThisTime = 0;
        ArmorMode.Hurt(sourceObj, dmgVType, damage);
        FinalHurtVThisTime = ArmorMode.FinalHurtVThisTime;

        // Abilities and on-damage callbacks run only when requested and only if the player is
        // still alive after the hit.
        if (ifTriggerPAb && AvatarTotalState == TotalStateOfAvatar.Alive)
        {
            if (AvaHurtMeThisTime)
            {
                AvaHurtMeThisTime.TriggerOnDmgAvaPAb(this, FinalHurtVThisTime, causeDmgPos);
            }
            if (ProHurtMeThisTime)
            {
                ProHurtMeThisTime.TriggerOnDmgAvaLocPab(this, FinalHurtVThisTime, causeDmgPos);
            }
            TriggerOnHurtPAb(sourceObj, dmgVType, FinalHurtVThisTime);
            OnGetDamageSpecFunc(sourceObj, dmgVType, FinalHurtVThisTime);
            if (HasShield && ShieldValue == 0)
            {
                OnShieldTotallyBroken();
            }
            TriggerLTWPAbByPayloadPercent();
        }
    }
    
    public override void BeHealed<T>(T sourceObj, TypeOfDmgOrHeal healType, int value)
    {
        // Healing is applied to the armor after the base step, then payload-percent abilities
        // re-evaluate.
        base.BeHealed(sourceObj, healType, value);
        ArmorMode.BeHealed(healType, value);
        TriggerLTWPAbByPayloadPercent();
    }
    
    public void DirectHurt(int dmgValue)
    {
        // 重写simpleHurt
        ColorFlashOnHited();
        // Skips the judgement chain: no super-defend or passive checks, only the flash. Shields
        // absorb first and the rest goes to structure. For 30 damage against 10 shields, shields
        // drop to 0 and 20 reaches structure; Death follows if 20 exceeds StructValue. Mass and
        // speed penalty are refreshed afterwards because shields carry mass.
        int shield_Res = dmgValue - ShieldValue;
        if (shield_Res > 0)
        {
            ShieldValue -= ShieldValue;
            // 直接伤害可以避免护盾损失
            if (shield_Res > StructValue)
            {
                Death();
            }
            else
            {
                StructValue -= shield_Res;
            }
        }
        else
        {
            ShieldValue -= dmgValue;
        }
        CalculateTotalMass();
        CalculateMoveSpeedPunishment();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }
    
    // 调整护甲 ｜ 护盾相关参数函数
    public void SetArmorFullStruct()
    {
        ArmorMode.SetArmorFullStruct();
        TriggerLTWPAbByPayloadPercent();
    }

    // 调整护盾数值
    public override void AdjustCurShieldV(int targetV)
    {
        ArmorMode.SetArmorAssignedShield(targetV);
        TriggerLTWPAbByPayloadPercent();
    }
    
    public override void AdjustCurStructV(int targetV)
    {
        ArmorMode.SetArmorAssignedStruct(targetV);
    }

    // 角色能量调整
    public virtual void AdjustCurElecV(float targetV)
    {
        // Only the top is clamped here; CheckCurElecValue then handles the floor at 0, the
        // full-electricity effects and active-ability readiness.
        if (targetV <= CurElecMaxLim)
        {
            ElectricityValue = targetV;
        }
        else
        {
            ElectricityValue = CurElecMaxLim;
        }
        CheckCurElecValue();
        TriggerLTWPAbByCurElecV();
        TriggerLTWPAbByCurLostElecV();
    }

    // 玩家角色死亡逻辑
    public override void Death()
    {
        // base.Death runs before the guards, so the base logic executes even when the death lock
        // or a death already in progress ends this override early.
        base.Death();
        // 死亡禁止状态下角色不会死亡
        if (AvaDeathLock)
        {
            return;
        }
        if (IsDying)
        {
            // 已经在死亡过程中
            return;
        }
        
        // 避免触发两次
        IsDying = true;
        
        // 角色停止活动
        // 角色死亡回调事件
        OnPlayerDead?.Invoke();
        // IsDying is already set when OnPlayerDead fires, so any Death call made by a listener
        // returns early.
        EnterDyingInLogic();
        
        // Setting AbleToContinue to false is also what lets a later OnStageComplete with
        // recoverToBest run RecoverToBestState.
        MainLevelScene.Instance.AbleToContinue = false;
        //调用Death的自身逻辑
        MainLevelScene.Instance.IfPlayerDeadThisTime(true, true, false);
        // 角色死亡时将角色贴图层级拉到最高层
        UpdateSpriteRenderSort(MyCamera.EnviCurtainTopRenderSort + 3);
        // 摄像机回归玩家 ｜ 在玩家身上显示黑夜迷雾
        MyCamera.OpenEnviCurtainAsPlayerPreDeath();
        // 自动机死亡逻辑
        AMManager.OnPlayerDead();
        // 摄像机处理角色死亡
        MainLevelScene.Instance.MainCamControl.DealOnPlayerDeath();
        // 停止BGM播放
        AudioManager.AudioMngIns.StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
        // 播放角色死亡音效
        AudioManager.AudioMngIns.PlayPlayerDeadSE();
        
        // 关闭UI摄像机
        UIManager.UIMInstance.ToggleUICamera(false);
        // 播放死亡效果
        StartCoroutine(SceneCurtainCtrl.CurtainCtrlIns.StartPlayerDeathCurtainShow());
        // 红色渐变
        StartRedFlashOnDeath();
        // Explosions keep spawning until StopDeathBoom01Effect ends this coroutine.
        DeathBoomEffect01Coro = StartCoroutine(SpawnDeathBoom01());
    }

    public override void EnterDyingInLogic()
    {
        // Fails the current room, pauses the game and bans actions under the player's own
        // GameObject. It then removes all automata, closes the map and leaves the machine lab.
        base.EnterDyingInLogic();

        // 当前房间事件失败
        RelativeDungRoom.OnPlayFailedInTheRoom();
        MainLevelScene.Instance.GameState = MainLevelScene.GameTotalState.OnPause;
        // 禁止角色行动
        TogglePlayerActionPermit(false, gameObject);
        // 死亡时清除所有召唤物
        DespawnAllMyAutomata();
        // 因角色死亡关闭地图显示
        UIManager.UIMInstance.LMapManager.ToggleMap(false);
        // 因角色死亡离开机械工坊显示
        MachineLabUI.Instance.LeaveMachineLab();
    }
    
    // 角色死亡爆炸效果
    protected IEnumerator SpawnDeathBoom01()
    {
        // Endless loop: one top-sorted explosion every 0.2 to 0.35 seconds, offset by up to 1.5
        // units on each axis. x and y come from two separate insideUnitCircle samples, so the
        // offsets cover a square rather than a circle.
        while (true)
        {
            EffectAnimObj boomEffect = 
                SpawnEffectAtSpecificPos(DeathEffect01, VEffectTrans_Center.position, TypeOfEffectRenderSort.AtTop);
            boomEffect.transform.position +=
                new Vector3(UnityEngine.Random.insideUnitCircle.x * 1.5f,
                    UnityEngine.Random.insideUnitCircle.y * 1.5f, 0);
            boomEffect.AssignSpriteRenderSort(MyCamera.EnviCurtainTopRenderSort + 5);
            float waitTime = UnityEngine.Random.Range(0.2f, 0.35f);
            yield return new WaitForSeconds(waitTime);
        }
    }

    public void StopDeathBoom01Effect()
    {
        if (DeathBoomEffect01Coro != null)
        {
            StopCoroutine(DeathBoomEffect01Coro);
            DeathBoomEffect01Coro = null;
        }
    }
    
    public void SpawnDeathBoom02()
    {
        // The final explosion also ends the red death flash.
        EffectAnimObj boomEffect =
            SpawnEffectAtSpecificPos(DeathEffect02, VEffectTrans_Center.position, TypeOfEffectRenderSort.AtTop);
        boomEffect.AssignSpriteRenderSort(MyCamera.EnviCurtainTopRenderSort + 5);
        StopRedFlashOnDeath();
    }

    public void ActionBeforeRespawn()
    {
        // Returns the player to a neutral state: hit and status visuals, buffs, automata and
        // weapon heat are cleared. TakenAwayAllGears then strips the gear, leaving origin armor
        // and engine on, and the level-2 passive abilities are dropped.
        CancleColorFlashOnHited();
        DisableShutDownVisionEffect();

        DisableUnstoppableVisionEffect();
        // 清理Buff
        DespawnAllBuff();
        // 清理召唤物
        DespawnAllMyAutomata();
        
        // 清空武器的热量值相关
        if (Weapon01)
        {
            Weapon01.ClearHeatBeforeRespawn();
        }
        if (Weapon02)
        {
            Weapon02.ClearHeatBeforeRespawn();
        }
        
        // 清除机械相关
        TakenAwayAllGears();
        
        // 取消玩家所有等级2被动能力
        DespawnAllMyPAb();

        // 清空所有核心参数
        CurAAbStrength = 0;
        KilledEnemyCount = 0;

        // Parks the body at a fixed point away from the origin until it is placed again.
        transform.position = new Vector3(-50f, -50f, 0);

        // 隐藏角色周围显示标识
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, gameObject);
        BattleInfoShowMng.BIMInstance.WeaponHUD.ClearHUDHeat();
        
        // 清除交互物体
        m_LastInteractObj = null;
        // The current target is told to end the interaction; m_CurInteractObj itself is not
        // cleared here.
        if (m_CurInteractObj)
        {
            m_CurInteractObj.ExitInteract();
        }
        
        PlayerAimPos.instance.ClearAllEnterData();
    }
    
    // ----角色受击判定部分-------
    // 角色判定是否进入受击状态的第二条件判定
    protected override bool CheckSecCondtOfHitBack()
    {
        // Hit-back is allowed only when no super-defend helper passes its condition. Like
        // CheckAndExeSuperDefend, the loop stops at the first pass, but here no helper executes.
        int count = 0;
        for (int i = 0; i < SuperDefendHelperList.Count; i++)
        {
            SuperDefendHelperList[i].CheckIfPassCondition();
            if (SuperDefendHelperList[i].IfPassCondThisTime)
            {
                count++;
                break;
            }
        }
        if (count <= 0)
        {
            return true;
        }
        return false;
    }

    // 角色恢复到最佳状态情况：武器解除过热，复活护盾以及电力
    public void RecoverToBestState(bool ifMaxShield)
    {
        // Shields refill to MaxShieldValue through the armor, without the carry-limit trimming
        // that AddShieldOnce applies.
        MakeAllWeaponExitOH();
        SetArmorFullStruct();
        if (ifMaxShield)
        {
            AdjustCurShieldV(MaxShieldValue);
        }
        AdjustCurElecV(CurElecMaxLim);
    }
    
    // ---------玩家角色检测输入---------
    
    // 获取光标位置：此时光标位置作为角色面向与身体部件面向的指引
    public void GetMousePosition()
    {
        MyCursorWorldPos = VirtualCursorManager.VCursorMngIns.GetCursorCurrentWorldPos();
    }
    
    // 重写角色和身体面向变化感应 
    public override void CheckDirection(Vector3 targetPos)
    {
        // The aim pivot depends on the cursor mode: the body position in FIX_RANGE, the current
        // weapon mount in FREE_MOVE and UI_MODULE.
        switch (VirtualCursorManager.VCursorMngIns.MoveType)
        {
            case VirtualCursorManager.MOVE_TYPE.FIX_RANGE:
                AimDirCheck(transform.position);
                break;
            case VirtualCursorManager.MOVE_TYPE.FREE_MOVE:
            {
                AimDirCheck(m_CurrentWeaponPos.position);
                break;
            }
            case VirtualCursorManager.MOVE_TYPE.UI_MODULE:
            {
                AimDirCheck(m_CurrentWeaponPos.position);
                break;
            }
        }
        
        // Turns WeaponAimDir toward the cursor by at most CurWRotateSpeed * deltaTime radians per
        // frame, the unit Vector3.RotateTowards uses; at 3 per second and 60 frames that is 0.05
        // radians a frame. The weapon stops turning only when both lock flags are set. BodyAimDir
        // takes one more step from the weapon direction toward the target.
        void AimDirCheck(Vector3 startCenter)
        {
            // 坐标转换：将目标的坐标转换为后方人物坐标系下的坐标
            Vector3 _pppp = transform.InverseTransformPoint(targetPos);

            // 修改角色武器方向 ｜ 修改角色面向
            AimTargetDir = targetPos - startCenter;
            // 绘制射线
            Debug.DrawRay(startCenter, AimTargetDir, Color.green);
            // 判定鼠标位置所处象限情况：不会影响武器面向
            CheckAimDir();
            // 根据武器旋转规则调整武器面向
            // 如果角色可以改变面向
            if (CanRotateWeapon)
            {
                // 包括武器体在内的旋转逻辑
                if (HasAimedLockedArea == false || HasWEnterLockedArea == false)
                {
                    float _adjustRotRate = CurWRotateSpeed * Time.deltaTime;
                    if (CurrentWeapon == null)
                    {
                        // With no weapon, AimSpdWhenNonWeapon replaces the weapon's turn speed.
                        _adjustRotRate = AimSpdWhenNonWeapon * Time.deltaTime;
                    }
                    WeaponAimDir = Vector3.RotateTowards(WeaponAimDir, AimTargetDir,
                        _adjustRotRate, 0);
                }
                Debug.DrawRay(startCenter, WeaponAimDir, Color.blue);
                // 不包含武器体在内的旋转逻辑
                BodyAimDir = Vector3.RotateTowards(WeaponAimDir, AimTargetDir,
                    CurWRotateSpeed * Time.deltaTime, 0);
                // 针对不同的武器调整武器方向和武器显示
                if (CurrentWeapon)
                {
                    WeaponTransCorrect();
                }
        
                // 根据武器方向或者啥都不是方向调整人物整体朝向
                ChangeCharaToward();
            }
        }
    }

    public override void WeaponTransCorrect()
    {
        // 调整玩家武器的位置
        base.WeaponTransCorrect();
    }
    
    // 玩家角色朝向和身体面向的改变
    public override void ChangeCharaToward()
    {
        base.ChangeCharaToward();
    }
    
    public override void FlipBodyByToward(int typeIndex)
    {
        base.FlipBodyByToward(typeIndex);
        // Case 1 mirrors the attendant automata group on X and case 2 restores it. Virtual
        // automata that follow the player and opt in through IfFlipWithPlayerToward are then
        // flipped one by one.
        switch (typeIndex)
        {
            case 1:
                // 当向右时人物面向朝右，将自动机所有投射方向改为向左
                AMManager.AttendentAmGroupTrans.localScale = new Vector3(-1f, 1f, 1f);
                break;
            case 2:
                // 当向左时人物面向朝右，将自动机所有方向都设置为朝右
                AMManager.AttendentAmGroupTrans.localScale = Vector3.one;
                break;
        }
        for (int i = 0; i < VirtualAmList.Count; i++)
        {
            if (VirtualAmList[i].VirtualAmMotionAb)
            {
                if (VirtualAmList[i].VirtualAmMotionAb.MotionType == AutomataAbility.AmAb_VirtualTypeMotion.TypeOfMotion.Follow)
                {
                    if (VirtualAmList[i].VirtualAmMotionAb.IfFlipWithPlayerToward)
                    {
                        VirtualAmList[i].FlipWithPlayerToward();
                    }
                }
            }
        }
    }
    
    public void CheckSpriteDisplay()
    {
        BodyPartSpriteCorrect(CharaToward);
    }

    public override void BodyPartSpriteCorrect(CharacterToward toward)
    {
        // 依次对玩家身体各组件调整样貌
        base.BodyPartSpriteCorrect(toward);
        // Armor that can turn is mirrored by local scale, X = -1 for Left, and then notified;
        // armor that cannot turn keeps its scale.
        if (ArmorMode.CanTurnToward)
        {
            switch (toward)
            {
                case CharacterToward.Right:
                    ArmorMode.transform.localScale = new Vector3(1, 1, 1);
                    break;
                case CharacterToward.Left:
                    ArmorMode.transform.localScale = new Vector3(-1, 1, 1);
                    break;
            }
            ArmorMode.OnFlipBody(toward);
        }
    }

    // 角色所有物体的渲染次序类型
    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        base.UpdateSpriteRenderSort(orderinlayer);
        if (ArmorMode)
        {
            ArmorMode.UpdateERenderSort(orderinlayer);
        }
    }
    
    // 角色颜色闪烁
    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
        ArmorMode.ColorFlashOnHitted();
        EngineMode.ColorFlashOnHitted();
        if (CurrentWeapon)
        {
            CurrentWeapon.ColorFlashOnHitted();
        }
    }

    // 与世界中物体的碰撞检测部分：
    // 交互判定
    protected override void OnTriggerEnter(Collider collision)
    {
        base.OnTriggerEnter(collision);
    }

    protected override void OnTriggerStay(Collider collision)
    {
        base.OnTriggerStay(collision);
    }

    protected override void OnTriggerExit(Collider collision)
    {
        base.OnTriggerExit(collision);
    }

    // 交互检测
    // 根据InteractObj的回调调整当前交互目标
    public void SetCurInteractObj(InteractiveObj obj)
    {
        // The previous target becomes the fallback before the new one takes over.
        if (m_CurInteractObj)
        {
            m_LastInteractObj = m_CurInteractObj;
        }
        m_CurInteractObj = obj;
        // 如果是因为Equip触发的交互，关闭Equip声音
        if (EngineMode)
        {
            // The engine's move sound stops whenever a new interaction target is set.
            EngineMode.EndMoveSE();
        }
    }
    
    // Interactable的主动空引用行为
    public void RemoveInteractObj(InteractiveObj obj)
    {
        // Clears whichever slot holds obj. If a fallback remains, its collider is disabled and
        // re-enabled so Unity raises its trigger enter again, and the fallback slot is emptied.
        if (m_CurInteractObj == obj)
        {
            m_CurInteractObj = null;
        }
        else if (m_LastInteractObj == obj)
        {
            m_LastInteractObj = null;
        }

        if (m_LastInteractObj)
        {
            // 强制刷新OnTrigger
            m_LastInteractObj.GetComponent<Collider>().enabled = false;
            m_LastInteractObj.GetComponent<Collider>().enabled = true;
            m_LastInteractObj = null;
        }
    }
    
    protected void SwitchLNCInteractObj()
    {
        // 实现LastInteractObj和CurInteractObj之间的紧急交换
        var temp = m_CurInteractObj;
        m_CurInteractObj = m_LastInteractObj;
        m_LastInteractObj = temp;

        if (m_CurInteractObj)
        {
            if (m_CurInteractObj.MainTrigger)
            {
                // 强制刷新OnTrigger
                m_CurInteractObj.MainTrigger.enabled = false;
                m_CurInteractObj.MainTrigger.enabled = true;
            }
        }

    }
    
    // Interactable的主动交互行为
    public void InteractAction()
    {
        // After an interaction, the fallback target, if any, becomes current.
        if (m_CurInteractObj)
        {
            m_CurInteractObj.OnBeInteracted();
            if (m_LastInteractObj)
            {
                SwitchLNCInteractObj();
            }
        }
    }

    public void SetIdelAnimator()
    {
        m_ArmorAnim.SetBool("EnterLocked", false);
        m_EngineAnim.SetBool("EnterLocked", false);
        m_ArmorAnim.SetBool("Run", false);
        m_EngineAnim.SetBool("Run", false);
    }
    
    public void SetWalkAnimator()
    {
        m_ArmorAnim.SetBool("Run", true);
        m_EngineAnim.SetBool("Run", true);
    }
    
    public void SetLockedAnimator()
    {
        m_ArmorAnim.SetBool("EnterLocked", true);
        m_EngineAnim.SetBool("EnterLocked", true);
    }

    /// 玩家装备机制部分
    // 替换游戏开始前从配置中读取的盔甲和引擎
    public void OriginEquiping(GameObject e)
    {
        // Every type takes the same path, owner binding followed by a mechanical install, since
        // the switch branches do nothing.
        Equipment OriEquipment = e.GetComponent<Equipment>();
        OriEquipment.GetMyOwner(gameObject);
        switch (OriEquipment.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                
                break;
            case Equipment.EquipmentType.Armor:
                
                break;
            case Equipment.EquipmentType.Engine:
                
                break;
        }
        OriEquipment.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);
    }
    
    // 获得玩家机械状态下的出厂装备
    public void GetMyOriginBodyGear(BasicArmor a, BasicEngine e)
    {
        // Records the factory armor and engine and binds this player as owner without equipping
        // them.
        MyOriginArmor = a;
        MyOriginEngine = e;
        // 获得裸装身上的装备
        MyOriginArmor.GetMyOwner(gameObject);
        MyOriginEngine.GetMyOwner(gameObject);
    }

    // 进入机械进程后装备加载的一系列装备机制
    public void EnterEquipmentActionMode(GameObject mlm)
    {
        // Entering the lab bans actions under the lab object; ExitEquipmentActionMode must pass
        // that same object to lift the ban.
        TogglePlayerActionPermit(false, mlm);
        SetIdelAnimator();
        Vector3 originalRot = Vector3.zero;
        switch (CharaToward)
        {
            case CharacterToward.Right:
                originalRot = new Vector3(0f, 0, 0);
                break;
            case CharacterToward.Left:
                originalRot = new Vector3(0f, 0, 180f);
                break;
        }

        // A weapon that rotates naturally turns over one second to 0 or 180 degrees on Z, by
        // facing. Aim is then reset to point left, in quadrant 2.
        if (CurrentWeapon && CurrentWeapon.CanRotateNaturally)
        {
            CurrentWeapon.gameObject.transform.DORotate(originalRot, 1f);
        }
        
        WeaponAimDir = Vector3.left;
        quadrant_Aim = 2;
        quadrant = 2;
        ArmorMode.OnEnterMachineLab();
        EngineMode.OnEnterMachineLab();
        if (Weapon01)
        {
            Weapon01.OnEnterMachineLab();
        }
        if (Weapon02)
        {
            Weapon02.OnEnterMachineLab();
        }
        if (CoreMode)
        {
            CoreMode.OnEnterMachineLab();
        }
        CheckIfCanCustomShield();
        UIManager.UIMInstance.ShowBattleStateBox(false, false);
    }
    
    public void EnterEquipmentActionModeByBackpack()
    {
        // The backpack path bans under the scene object instead, matched by
        // ExitEquipmentActionModeByBackpack, and skips the weapon rotation and aim reset.
        TogglePlayerActionPermit(false, MainLevelScene.Instance.gameObject);
        SetIdelAnimator();
        ArmorMode.OnEnterMachineLab();
        EngineMode.OnEnterMachineLab();
        if (Weapon01)
        {
            Weapon01.OnEnterMachineLab();
        }
        if (Weapon02)
        {
            Weapon02.OnEnterMachineLab();
        }
        if (CoreMode)
        {
            CoreMode.OnEnterMachineLab();
        }
        CheckIfCanCustomShield();
        UIManager.UIMInstance.ShowBattleStateBox(false, false);
    }
    
    // 离开机械进程后装备停用的一系列装备机制
    public void ExitEquipmentActionMode(GameObject mlm)
    {
        // 1、角色面向处理
        StartCoroutine(ActiveAnim());
        SetIdelAnimator();
        PlayerMoveState = StateOfPlayerMove.Idle;
        // Releases the ban placed by EnterEquipmentActionMode; another source still on the list
        // keeps the player banned.
        TogglePlayerActionPermit(true, mlm);
        UIManager.UIMInstance.ShowBattleStateBox(true, true);
        ArmorMode.OnLeaveMachineLab();
        EngineMode.OnLeaveMachineLab();
        if (CoreMode)
        {
            CoreMode.OnLeaveMachineLab();
        }
        if (Weapon01)
        {
            Weapon01.OnLeaveMachineLab();
        }

        if (Weapon02)
        {
            Weapon02.OnLeaveMachineLab();
        }

        CheckCurElecValue();
    }

    public void ExitEquipmentActionModeByBackpack()
    {
        StartCoroutine(ActiveAnim());
        SetIdelAnimator();
        PlayerMoveState = StateOfPlayerMove.Idle;
        TogglePlayerActionPermit(true, MainLevelScene.Instance.gameObject);
        UIManager.UIMInstance.ShowBattleStateBox(true, true);
        ArmorMode.OnLeaveMachineLab();
        EngineMode.OnLeaveMachineLab();
        if (CoreMode)
        {
            CoreMode.OnLeaveMachineLab();
        }

        if (Weapon01)
        {
            Weapon01.OnLeaveMachineLab();
        }

        if (Weapon02)
        {
            Weapon02.OnLeaveMachineLab();
        }

        CheckCurElecValue();
    }

    // 角色获得新装备：当角色获得新装备时，对应栏位下的装备会陷入强制脱落状态
    public void GetNewEqiupment(Equipment equipment)
    {
        // Whatever occupies the slot is unloaded, with its mass subtracted, before the new part
        // installs. The weapon slot comes from the lab panel's SelectedWSort; any value other than
        // 1 or 2 installs nothing, yet the refresh tail still runs.
        Equipment temp = equipment;
        temp.GetMyOwner(gameObject);
        switch (temp.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                if (ArmorMode != null)
                {
                    UnloadEquipment(ArmorMode);
                }
                temp.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                break;
            case Equipment.EquipmentType.Engine:
                if (EngineMode != null)
                {
                    UnloadEquipment(EngineMode);
                }
                temp.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                break;
            case Equipment.EquipmentType.Weapon:
                switch (MachineLabUI.Instance.EquipGearPanle.SelectedWSort)
                {
                    case 1:
                        if (Weapon01 != null)
                        {
                            UnloadEquipment(Weapon01.GetComponent<Equipment>());
                        }
                        temp.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                        break;
                    case 2:
                        if (Weapon02 != null)
                        {
                            UnloadEquipment(Weapon02.GetComponent<Equipment>());
                        }
                        temp.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                        break;
                }
                break;
            case Equipment.EquipmentType.Core:
                if (CoreMode != null)
                {
                    UnloadEquipment(CoreMode);
                }
                temp.OnBeEquiped(Equipment.TypeOfEquipInstall.Normal);
                break;
        }
        
        CheckSpriteDisplay();
        CalculateMoveSpeedPunishment();
        UIManager.UIMInstance.UpdatePropertyScan();
        InitAnimEvent();
        CheckIfCanCustomShield();
    }
    
    // 让玩家装备武器
    public void AssignCurrentWeapon(int index)
    {
        // Makes the chosen slot current and stores the other weapon, if present, as UnuseWeapon;
        // an index other than 1 or 2 changes nothing.
        switch (index)
        {
            case 1:
                CurrentWeapon = Weapon01;
                CurrentWeaponIndex = index;
                if (Weapon02 != null)
                {
                    Weapon02.BeStored();
                    UnuseWeapon = Weapon02;
                }
                else
                {
                    UnuseWeapon = null;
                }
                break;
            case 2:
                CurrentWeapon = Weapon02;
                CurrentWeaponIndex = index;
                if (Weapon01 != null)
                {
                    Weapon01.BeStored();
                    UnuseWeapon = Weapon01;
                }
                else
                {
                    UnuseWeapon = null;
                }
                break;
        }
    }
    
    public void DirectSwitchWeaponBySortIndex(int sortIndex)
    {
        
    }

    protected override void WhenExchangeWeapon()
    {
        base.WhenExchangeWeapon();
        // The HUD switches to the other slot only when that slot holds a weapon.
        // CurrentWeaponIndex is read after base.WhenExchangeWeapon returns.
        switch (CurrentWeaponIndex)
        {
            case 1:
                if (Weapon02)
                    UIManager.UIMInstance.WeaponStateBoxMng.SwitchWeaponBox(2);
                break;
            case 2:
                if (Weapon01)
                    UIManager.UIMInstance.WeaponStateBoxMng.SwitchWeaponBox(1);
                break;
        }
    }

    // 核心的卸载和装备逻辑
    // 移除装备：会影响到当前重量逻辑
    public void UnloadEquipment(Equipment e)
    {
        // Mass is subtracted directly rather than recomputed; GetNewEqiupment's later
        // CalculateMoveSpeedPunishment rebuilds TotalMass from the parts.
        TotalMass -= e.Mass;
        e.OnBeUnloaded(Equipment.TypeOfEquipInstall.Normal);
        CheckIfCanCustomShield();
    }

    // 类似上面 但不会被销毁
    public void TakenAwayEquipment(Equipment e)
    {
        // Null is ignored. Mass is removed up front and added back if the part turns out to be the
        // origin part, which is kept on.
        if (e == null)
        {
            return;
        }
        TotalMass -= e.Mass;

        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                int originArmorID = 0;
                // The origin armor ID depends on the working style; any unlisted style, as well as
                // the case commented as the standard one, uses GearData.OriginArmor.
                switch (TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle)
                {
                    // 1000：标准职业
                    case "1000":
                    default:
                        originArmorID = GearData.OriginArmor;
                        break;
                    case "1007":
                        originArmorID = GearData.OriginArmor_Ninja;
                        break;
                    case "1005":
                        originArmorID = GearData.OriginArmor_Hercules;
                        break;
                    case "1006":
                        originArmorID = GearData.OriginArmor_Ultraheat;
                        break;
                    case "1008":
                        originArmorID = GearData.OriginArmor_Warrior;
                        break;
                }
                // The origin armor is never removed. The early return also skips recycling and
                // every refresh at the end.
                if (e.EquipmentID == originArmorID)
                {
                    TotalMass += e.Mass;
                    return;
                }
                else
                {
                    // Any other armor is unloaded. A fresh origin armor is generated, registered
                    // with the lab, installed by mechanical install and recorded as MyOriginArmor.
                    e.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                }

                Equipment OriEquipment =
                    MainLevelScene.Instance.GenerateEquipmentByID(originArmorID);
                MachineLabUI.Instance.AddSpecialEquipment(OriEquipment);
                OriEquipment.GetMyOwner(gameObject);
                OriEquipment.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);
                MyOriginArmor = OriEquipment as BasicArmor;

                break;
            case Equipment.EquipmentType.Engine:
                int originEngineID = 0;
                switch (TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle)
                {
                    // 1000：标准职业
                    case "1000":
                    default:
                        originEngineID = GearData.OriginEngine;
                        break;
                    case "1007":
                        originEngineID = GearData.OriginEngine_Ninja;
                        break;
                    case "1005":
                        originEngineID = GearData.OriginEngine_Hercules;
                        break;
                    case "1006":
                        originEngineID = GearData.OriginEngine_Ultraheat;
                        break;
                    case "1008":
                        originEngineID = GearData.OriginEngine_Warrior;
                        break;
                }
                // Engines follow the same rule: the origin engine stays, and any other engine is
                // replaced by a newly generated origin engine.
                if (e.EquipmentID == originEngineID)
                {
                    TotalMass += e.Mass;
                    return;
                }
                else
                {
                    e.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                }

                Equipment OriEquipment_E =
                    MainLevelScene.Instance.GenerateEquipmentByID(originEngineID);
                MachineLabUI.Instance.AddSpecialEquipment(OriEquipment_E);
                OriEquipment_E.GetMyOwner(gameObject);
                OriEquipment_E.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);
                MyOriginEngine = OriEquipment_E as BasicEngine;
                break;
            // Cores and weapons leave their slot empty, and their lab display boxes are cleared.
            case Equipment.EquipmentType.Core:
                e.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                MachineLabUI.Instance.EquipGearPanle.EquippedCoreBox.ClearProperty();
                break;
            case Equipment.EquipmentType.Weapon:
                // Any weapon that is not Weapon01 is treated as slot 2 when its lab box is
                // cleared.
                if (Weapon01 && e == Weapon01)
                {
                    MachineLabUI.Instance.EquipGearPanle.EquippedWpBox01.ClearProperty();
                }
                else
                {
                    MachineLabUI.Instance.EquipGearPanle.EquippedWpBox02.ClearProperty();
                }
                e.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                UIManager.UIMInstance.WeaponStateBoxMng.InitWeaponBoxState(CurrentWeaponIndex);
                break;
        }
        
        // Only parts other than the origin armor and engine reach here. The removed part goes to
        // the scene's RecycleEquipment before the loadout refresh.
        MainLevelScene.Instance.RecycleEquipment(e);
        CheckSpriteDisplay();
        CorrectWeaponRotation();
        CalculateMoveSpeedPunishment();
        UIManager.UIMInstance.UpdatePropertyScan();
        InitAnimEvent();
        CheckIfCanCustomShield();
    }

    public void TakenAwayAllGears()
    {
        // Armor goes first and the engine last; armor and engine end up as origin parts.
        TakenAwayEquipment(ArmorMode);
        if (CoreMode)
        {
            TakenAwayEquipment(CoreMode);
        }
        if (Weapon01)
        {
            TakenAwayEquipment(Weapon01);
        }
        if (Weapon02)
        {
            TakenAwayEquipment(Weapon02);
        }
        TakenAwayEquipment(EngineMode);
    }

    // 当装备更换后角色相关信息之间的联动
    public void UpdatePropByArmor(BasicArmor ar)
    {
        MaxShieldValue = ar.CurMaxShieldV;
        MaxStructValue = ar.CurMaxStructV;
        StructValue = ar.currentStructV;
        ShieldDmgVoidRate = ar.MyShieldDmgVoidRate;
    }
    
    public void UpdatePropByEngine(BasicEngine en)
    {
        // Takes the engine's raw speed and carry capacity, then EffectOnMaxCarryWeight re-applies
        // the global rate and limits.
        OriMoveSpeed = en.MaxSpeed;
        CurMoveSpeed = en.CurMoveSpeed;
        OriMaxCarryWeight = en.MaxCarryWeight;
        EffectOnMaxCarryWeight();
    }

    public void UpdatePropByWeapon(Weapon.BasicWeapon we)
    {
        OriWRotateSpeed = we.OriRotateSpeed;
        EffectOnWRotSpeed();
    }

    public void UpdatePropByCore(BasicCore core)
    {
        
    }

    // 计算护盾的总质量
    public int CalculateShieldMass()
    {
        // Each shield weighs PerShieldMass: 40 shields at mass 1 weigh 40. The result is also
        // cached in m_TotalShieldMass.
        m_TotalShieldMass = PerShieldMass * ShieldValue;
        return m_TotalShieldMass;
    }

    // 计算总质量：用于计量是否超载
    public void CalculateTotalMass()
    {
        // TotalMass and IfOverWeight are left unchanged while armor or engine is missing, as
        // during a restore.
        if (ArmorMode == null || EngineMode == null)
        {
            return;
        }

        // Sum of armor, shields, engine, both weapon slots, core and talent-pool mass, rebuilt
        // from scratch on every call.
        int _tempMass = ArmorMode.Mass + CalculateShieldMass()
                                       + EngineMode.Mass;
        if (Weapon01 != null)
        {
            _tempMass += Weapon01.Mass;
        }

        if (Weapon02 != null)
        {
            _tempMass += Weapon02.Mass;
        }

        if (CoreMode != null)
        {
            _tempMass += CoreMode.Mass;
        }

        _tempMass += m_ExtraMassFromTalentPool;

        TotalMass = _tempMass;
        // Overweight only when strictly above the limit; a mass equal to the limit counts as fine.
        IfOverWeight = TotalMass > CurMaxCarryWeight ? true : false;
    }

    public int CalcuTempTotalMass(int changedShieldNum)
    {
        // Refreshes TotalMass first, then projects the mass after adding changedShieldNum shields;
        // a negative count projects removal.
        CalculateTotalMass();
        return TotalMass + changedShieldNum * PerShieldMass;
    }
    
    // 当Player穿戴装备后超载状态检测
    public void CalculateMoveSpeedPunishment()
    {
        if (ArmorMode == null || EngineMode == null)
        {
            // 脱掉盔甲和引擎情况下会出现这种情况
            // 情景还原时也会出现这种情况
            return;
        }
        // Mass is recomputed first so the penalty never reads a stale TotalMass.
        CalculateTotalMass();
        
        // Within the limit, the penalty scales with load once mass passes the engine's free
        // threshold. Load percent is rounded to a whole number, multiplied by PercentPunishRate
        // and capped at ChangeableSpeedRate: for 600 of 1000 at a rate of 0.005, 60 * 0.005 = 0.3,
        // so base speed becomes 70% of MaxSpeed. Above the limit only the warning shows and speed
        // keeps its last value.
        if (TotalMass <= CurMaxCarryWeight)
        {
            MachineLabUI.Instance.ShowOverWeightWarning(false);
            float tempWeightPercent = (float)TotalMass / CurMaxCarryWeight;
            if (TotalMass > EngineMode.FreeMassThresold)
            {
                // 固化疲劳 ｜ 动态计算
                MoveSpeedPunishRate =
                    Mathf.RoundToInt(tempWeightPercent * 100) * EngineMode.PercentPunishRate;
                if (MoveSpeedPunishRate > EngineMode.ChangeableSpeedRate)
                {
                    MoveSpeedPunishRate = EngineMode.ChangeableSpeedRate;
                }
            }
            else
            {
                MoveSpeedPunishRate = 0f;
            }
            
            OriMoveSpeed =
                (1 - MoveSpeedPunishRate) * EngineMode.MaxSpeed;
            EngineMode.UpdateMoveSpeed();
            UIManager.UIMInstance.UpdatePropertyScan();
        }
        else
        {
            // 载重过高状态
            MachineLabUI.Instance.ShowOverWeightWarning(true);
        }
    }
    
    /// <summary>
    /// Projects TotalMass and the carry limit after installing eq, without changing anything. If
    /// the projection is over the limit, it asks the lab to prompt for unloading shields and parks
    /// eq in EquipmentToBeEquipped; if even unloading every shield is not enough, it refuses.
    /// Otherwise it equips at once, unless an armor with a smaller shield capacity needs an unload
    /// prompt first.
    /// </summary>
    public void CheckEquipmentMassThenEquip(Equipment eq)
    {
        Equipment _eq = eq;
        CalculateTotalMass();
        // 当前重量
        int temp_tmass = TotalMass;
        // 当前载重上限
        int temp_mcweight = CurMaxCarryWeight;
        // 可提供脱无用盾数量
        int expectDeleteShieldNum = 0;
        
        // 不同模块
        switch (_eq.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                Debug.Log("<color=red> ------------- 检查负重不正确 ------------ </color>");
                // expectDeleteShieldNum counts shields above the new armor's expected maximum; it
                // sets the minimum unload even when weight is not a problem.
                var expectShieldV =
                    CalculateExpectShieldNum(_eq.GetComponent<BasicArmor>()
                        .OriMaxShieldValue);
                if (ShieldValue > expectShieldV)
                {
                    expectDeleteShieldNum = ShieldValue - expectShieldV;
                    temp_tmass = TotalMass - ArmorMode.Mass + _eq.Mass;
                }
                else
                {
                    temp_tmass = TotalMass - ArmorMode.Mass + _eq.Mass;
                }
                break;
            case Equipment.EquipmentType.Engine:
                BasicEngine engine = eq.GetComponent<BasicEngine>();
                temp_tmass = TotalMass - EngineMode.Mass + _eq.Mass;
                // A new engine also changes the limit, projected from its capacity with the global
                // rate and the carry limits.
                temp_mcweight = CalculateExpectPayload(engine.MaxCarryWeight);
                break;
            case Equipment.EquipmentType.Weapon:
                // Weapons replace whatever sits in the slot selected in the lab panel; an empty
                // slot only adds mass.
                switch (MachineLabUI.Instance.EquipGearPanle.SelectedWSort)
                {
                    case 1:
                        if (Weapon01 == null)
                        {
                            temp_tmass = TotalMass + _eq.Mass;
                        }
                        else
                        {
                            temp_tmass = TotalMass - Weapon01.Mass + _eq.Mass;
                        }
                        break;
                    case 2:
                        if (Weapon02 == null)
                        {
                            temp_tmass = TotalMass + _eq.Mass;
                        }
                        else
                        {
                            temp_tmass = TotalMass - Weapon02.Mass + _eq.Mass;
                        }
                        break;
                }
                break;
            case Equipment.EquipmentType.Core:
                if (CoreMode == null)
                {
                    temp_tmass = TotalMass + _eq.Mass;
                }
                else
                {
                    temp_tmass = TotalMass - CoreMode.Mass + _eq.Mass;
                }
                break;
        }
        
        // 所得结果判定
        if (temp_tmass > temp_mcweight)
        {
            // 此时超载
            // 需要脱掉的护盾数量情况
            int needUnloadNum = (temp_tmass - temp_mcweight + PerShieldMass - 1) / PerShieldMass;
            // 在可以脱掉的盾之内
            if (needUnloadNum <= ShieldValue)
            {
                // 当盔甲时
                if (needUnloadNum < expectDeleteShieldNum)
                {
                    // The shields to drop are the excess mass divided by PerShieldMass and rounded
                    // up: 7 excess at 3 per shield gives (7 + 2) / 3 = 3. For armor, the larger of
                    // that count and the capacity excess wins.
                    needUnloadNum = expectDeleteShieldNum;
                }
                // EquipmentToBeEquipped is what UnloadAndEquip installs after it unloads the
                // shields.
                MachineLabUI.Instance.ShieldActManager.AutoUnloadShieldTipWhenChangeE(needUnloadNum);
                EquipmentToBeEquipped = eq;
            }
            else
            {
                UIManager.UIMInstance.ShowCantEquipTip();
            }
        }
        else
        {
            // 替换盔甲
            if (_eq.TypeOfEquipment == Equipment.EquipmentType.Armor)
            {
                Debug.Log("<color=red> ------------- 检查负重不正确 ------------ </color>");
                var expectShieldV =
                    CalculateExpectShieldNum(_eq.gameObject.GetComponent<BasicArmor>()
                        .OriMaxShieldValue);
                if (ShieldValue > expectShieldV)
                {
                    // Weight is fine, but the new armor holds fewer shields than are present, so
                    // the excess must go before equipping.
                    int needUnloadNum = ShieldValue - expectShieldV;
                    MachineLabUI.Instance.ShieldActManager.AutoUnloadShieldTipWhenChangeE(needUnloadNum);
                    EquipmentToBeEquipped = eq;
                }
                else
                {
                    MachineLabUI.Instance.StartActingEquipment(eq,
                        MachineLabUI.TypeOfCurCommand.Equip);
                }
            }
            else
            {
                MachineLabUI.Instance.StartActingEquipment(eq,
                    MachineLabUI.TypeOfCurCommand.Equip);
            }
        }
    }

    // 检测脱掉盔甲时需要脱掉的护盾数量
    public int CheckUnloadShieldNumWhenUnloadArmor()
    {
        // Shields above the origin armor's capacity must go when reverting to it; returns 0 when
        // none exceed.
        int expectDeleteShieldNum = 0;
        if (ShieldValue > MyOriginArmor.CurMaxShieldV)
        {
            expectDeleteShieldNum = ShieldValue - MyOriginArmor.CurMaxShieldV;
        }

        return expectDeleteShieldNum;
    }

    public void ReplaceArmorWithOrigin()
    {
        // The armor reverts to the origin only through the shield-unload flow, which unloads every
        // shield, while ReplaceEngineWithOrigin equips the origin engine at once.
        EquipmentToBeEquipped = MachineLabUI.Instance.OriginSkeletonArmor;
        MachineLabUI.Instance.ShieldActManager.UnloadAllShieldWhenUnloadArmor(ShieldValue);
    }

    public void ReplaceEngineWithOrigin()
    {
        EquipmentToBeEquipped = MachineLabUI.Instance.OriginSkeletonEngine;
        MachineLabUI.Instance.StartActingEquipment(EquipmentToBeEquipped,
            MachineLabUI.TypeOfCurCommand.Equip);
    }
    
    // 玩家护盾动态提升逻辑：
    public IEnumerator GuideToAddShield()
    {
        // Each call flips IsAddingShield, so a second call stops a running fill at its next check.
        // While on, every half second it adds 10% of MaxShieldValue, truncated, if that fits under
        // the carry limit, tops up to the maximum when a full step would overshoot, or adds only
        // what the remaining capacity allows and stops. The speed penalty is recomputed when the
        // loop ends.
        if (MaxShieldValue > 0)
        {
            IsAddingShield = !IsAddingShield;
        
            while (IsAddingShield)
            {
                if (TotalMass + (int)(MaxShieldValue * m_ShieldAddingRate) * PerShieldMass
                    <= CurMaxCarryWeight)
                {
                    // 情况1:在护盾最大值之内，
                    if (ShieldValue + (int)(MaxShieldValue * m_ShieldAddingRate) <= MaxShieldValue)
                    {
                        ShieldValue += (int)(MaxShieldValue * m_ShieldAddingRate);
                        TotalMass += (int)(MaxShieldValue * m_ShieldAddingRate) *
                                     PerShieldMass;
                        UIManager.UIMInstance.UpdatePropertyScan();
                        MachineLabUI.Instance.UpdateAllPropertyBar();
                    }
                    else
                    {
                        // 情况2：将进入到护盾最大值的时候
                        // 护盾量的差
                        int _shieldValueDif = MaxShieldValue - ShieldValue;
                        ShieldValue += _shieldValueDif;
                        TotalMass += _shieldValueDif * PerShieldMass;
                        UIManager.UIMInstance.UpdatePropertyScan();
                        MachineLabUI.Instance.UpdateAllPropertyBar();
                        IsAddingShield = false;
                    }
                }
                else
                {
                    // 护盾量正常但超载
                    if (ShieldValue < MaxShieldValue && TotalMass < CurMaxCarryWeight)
                    {
                        // Remaining capacity in whole shields: 7 mass to spare at 2 per shield
                        // gives 3.
                        int _changeV = (CurMaxCarryWeight - TotalMass) / PerShieldMass;
                        if (ShieldValue + _changeV > MaxShieldValue)
                        {
                            _changeV = MaxShieldValue - ShieldValue;
                        }
                        ShieldValue += _changeV;
                        TotalMass += _changeV * PerShieldMass;
                        UIManager.UIMInstance.UpdatePropertyScan();
                        MachineLabUI.Instance.UpdateAllPropertyBar();
                    }
                    IsAddingShield = false;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
        CalculateMoveSpeedPunishment();
    }

    // 添加护盾后的所有逻辑
    public int AddShieldOnce(int shieldNum)
    {
        // Trims the request first to the carry limit, then to the shield maximum, and returns the
        // number actually added. With 10 requested, 1 mass per shield, TotalMass 995 and limit
        // 1000, the projection is 1005, 5 over, leaving 5; with 48 of 50 shields the cap then cuts
        // that to 2.
        int _onceShieldNum = shieldNum;
        int tempTotalMass = CalcuTempTotalMass(shieldNum);
        if (tempTotalMass > CurMaxCarryWeight)
        {
            // 此情况下会发生超载
            int _deltaMass = tempTotalMass - CurMaxCarryWeight;
            // Max(0, ...) stops an already-overweight state from turning the request negative.
            _onceShieldNum = Mathf.Max(0, _onceShieldNum -
                             (_deltaMass + PerShieldMass - 1) / PerShieldMass);
        }
        else
        {
            _onceShieldNum = shieldNum;
        }
        // 查看是否发生在上线附近
        if (ShieldValue + _onceShieldNum > MaxShieldValue)
        {
            // If ShieldValue already exceeds MaxShieldValue, this difference is negative and the
            // call removes shields.
            _onceShieldNum = MaxShieldValue - ShieldValue;
        }
        ShieldValue += _onceShieldNum;
        CalculateTotalMass();
        CalculateMoveSpeedPunishment();
        CalculateHPRate();
        UIManager.UIMInstance.UpdatePropertyScan();
        MachineLabUI.Instance.UpdateAllPropertyBar();
        CheckIfCanCustomShield();
        TriggerLTWPAbByShieldNum();
        return _onceShieldNum;
    }

    // 角色扩展功能：过热声效过滤器 ｜ 当角色当前HP值低于30%时 ｜ 界面发生变化
    public override void CalculateHPRate()
    {
        base.CalculateHPRate();
        // The low-structure warnings show at 30% or below, for example 30 of 100, and are hidden
        // only when the in-game warning is active.
        if ((float)StructValue / (float)MaxStructValue <= 0.3f)
        {
            UIManager.UIMInstance.LowStructCautionEffect.gameObject.SetActive(true);
            MachineLabUI.Instance.StructCautionImg.gameObject.SetActive(true);
        }
        else
        {
            if (UIManager.UIMInstance.LowStructCautionEffect.gameObject.activeInHierarchy)
            {
                UIManager.UIMInstance.LowStructCautionEffect.gameObject.SetActive(false);
                MachineLabUI.Instance.StructCautionImg.gameObject.SetActive(false);
            }
        }
    }
    
    // 根据当前剩余空间减少应添加护盾数量
    public int CalculateAddToMaxShieldNum(int expectMaxShield)
    {
        // Room left to the shield maximum, optionally capped by expectMaxShield (-1 means no cap),
        // then reduced by the shields whose mass would pass the carry limit. With 20 missing, 1
        // mass each and 12 mass to spare, adding 20 projects 8 over, so 12 remain.
        int _shieldDif = MaxShieldValue - ShieldValue;
        if (expectMaxShield != -1)
        {
            _shieldDif = _shieldDif >= expectMaxShield
                ? expectMaxShield
                : _shieldDif;
        }
        int _tmpTotalMass = CalcuTempTotalMass(_shieldDif);
        if (_tmpTotalMass > CurMaxCarryWeight)
        {
            int _changedCutNum = (_tmpTotalMass - CurMaxCarryWeight + PerShieldMass - 1) / PerShieldMass;
            _shieldDif -= _changedCutNum;
        }
        return _shieldDif;
    }
    
    public int CalculateAddToMaxShieldNum()
    {
        return CalculateAddToMaxShieldNum(-1);
    }
    
    public void AddShieldToMaxOnce()
    {
        AddShieldOnce(CalculateAddToMaxShieldNum());
    }
    
    // 提示框中的装备替换逻辑：
    public void UnloadAndEquip(int num)
    {
        // Shields are dropped before EquipmentToBeEquipped is cleared, because UnloadShield skips
        // its property-bar refresh while an equip is pending.
        UnloadShield(num);
        MachineLabUI.Instance.StartActingEquipment(EquipmentToBeEquipped, MachineLabUI.TypeOfCurCommand.Equip);
        EquipmentToBeEquipped = null;
    }

    // 卸载护盾：玩家角色直接卸载护盾
    public void UnloadShield(int num)
    {
        // Never goes below zero; unloading more than is present empties the shields.
        if (ShieldValue - num >= 0)
        {
            ShieldValue -= num;
        }
        else 
        {
            ShieldValue = 0;
        }
        CalculateTotalMass();
        CalculateMoveSpeedPunishment();
        TriggerLTWPAbByShieldNum();
        UIManager.UIMInstance.UpdatePropertyScan();
        if (EquipmentToBeEquipped == null)
        {
            MachineLabUI.Instance.UpdateAllPropertyBar();
        }
        CheckIfCanCustomShield();
    }

    // 检测当前角色护盾功能能否激活
    public void CheckIfCanCustomShield()
    {
        // Shield actions are turned off only when no shields remain and SynMetalNum is below
        // Param_SMToShield.
        if (ShieldValue == 0 &&
            CurrencyMng.CurrencyMngIns.Param_SMToShield >
            CurrencyMng.CurrencyMngIns.SynMetalNum)
        {
            MachineLabUI.Instance.ShieldActManager.ToggleActionPermission(false);
        }
        else
        {
            MachineLabUI.Instance.ShieldActManager.ToggleActionPermission(true);
        }
    }

    // 检测是否需要在同时存在两把武器时切换武器
    public void CheckIfNeedExchangeWeapon()
    {
        // When the current index points at an empty slot, the player falls back to the only
        // remaining weapon.
        if (Weapon01 && Weapon02 == null)
        {
            // 同时存在只有一把武器时
            // 如果当前武器是第二把，则回归第一把武器
            if (CurrentWeaponIndex == 2)
            {
                CheckToOpenTheOnlyWeapon();
            }
        }
        else if (Weapon01 == null && Weapon02)
        {
            // 同时存在只有一把武器时
            // 如果当前武器是第一把，则回归第二把武器
            if (CurrentWeaponIndex == 1)
            {
                CheckToOpenTheOnlyWeapon();
            }
        }
    }
    
    // 载具类系别相关逻辑
    public override void UpdateAtkPropertyByEffect()
    {
        base.UpdateAtkPropertyByEffect();
        if (CurrentWeapon)
        {
            UpdateNewWRotSpd(CurrentWeapon.OriRotateSpeed);
        }
    }
    
    // 天赋池相关逻辑
    public void AddExtraMassFromTalentPool(int massValue)
    {
        // The running total lives in m_ExtraMassFromTalentPool; the CalculateTotalMass call that
        // follows rebuilds TotalMass from the parts plus that total, which sets the final value.
        m_ExtraMassFromTalentPool += massValue;
        TotalMass += m_ExtraMassFromTalentPool;
        CalculateTotalMass();
        CalculateMoveSpeedPunishment();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }

    public void RemoveExtraMassFromTalentPool(int massValue)
    {
        m_ExtraMassFromTalentPool -= massValue;
        TotalMass -= m_ExtraMassFromTalentPool;
        CalculateTotalMass();
        CalculateMoveSpeedPunishment();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }

    /// 各项属性的Effect机制： CalBonuce + GlobalBonuce
    ///------- 重量下降 -------
    public int CalculateExpectPayload(int expectCarryWeight)
    {
        // Projects a carry limit for a candidate engine: capacity times the global rate,
        // truncated, then clamped to the carry limits. 1000 at a rate of 1.25 gives 1250; anything
        // below 200 becomes 200.
        tempMaxCarryWeight = (int)(expectCarryWeight * GlobalMaxCarryWeightRate);
        if (tempMaxCarryWeight > MaxCarryWeightUpperLim)
        {
            expectCarryWeight = MaxCarryWeightUpperLim;
        }
        else if (tempMaxCarryWeight < MaxCarryWeightLowerLim)
        {
            expectCarryWeight = MaxCarryWeightLowerLim;
        }
        else
        {
            expectCarryWeight = tempMaxCarryWeight;
        }

        return expectCarryWeight;
    }

    // 根据增幅buff/负载buff计算应该变化为的负载量
    public int CalculateExpectPayload(PropertyBuff payloadBuff, float effectValue,
        float lastEffectValue)
    {
        // Turns buff strengths into multipliers. A positive buff or a negative debuff becomes 1 +
        // value; the other two cases become 1 - value, floored at 0. The limit is rescaled by the
        // new multiplier over the old one: a positive buff moving from 0.1 to 0.2 on base 1000 at
        // rate 1 gives 1000 / 1.1 * 1.2 = 1090.9, rounded to 1091, then clamped.
        switch (payloadBuff.BuffTotalType)
        {
            case Buff.TotalTypeOfBuff.PropertyBuff:
                if (payloadBuff.ValueType == PropertyBuff.TypeOfValue.Positive)
                {
                    effectValue += 1;
                    lastEffectValue += 1;
                }
                else
                {
                    // (1 - effectV) -> 百分比移动速度
                    effectValue = 1 - effectValue;
                    effectValue = effectValue > 0 ? effectValue : 0;
                    lastEffectValue = 1 - lastEffectValue;
                    lastEffectValue = lastEffectValue > 0 ? lastEffectValue : 0;
                }
                break;
            case Buff.TotalTypeOfBuff.PropertyDebuff:
                if (payloadBuff.ValueType == PropertyBuff.TypeOfValue.Positive)
                {
                    effectValue = 1 - effectValue;
                    effectValue = effectValue > 0 ? effectValue : 0;
                    lastEffectValue = 1 - lastEffectValue;
                    lastEffectValue = lastEffectValue > 0 ? lastEffectValue : 0;
                }
                else
                {
                    effectValue += 1;
                    lastEffectValue += 1;
                }
                break;
        }

        tempMaxCarryWeight =
            Mathf.RoundToInt(OriMaxCarryWeight * GlobalMaxCarryWeightRate / lastEffectValue * effectValue);
        if (tempMaxCarryWeight > MaxCarryWeightUpperLim)
        {
            tempMaxCarryWeight = MaxCarryWeightUpperLim;
        }
        else if (tempMaxCarryWeight < MaxCarryWeightLowerLim)
        {
            tempMaxCarryWeight = MaxCarryWeightLowerLim;
        }
        return tempMaxCarryWeight;
    }

    // 计算护盾期望值
    public int CalculateExpectShieldNum(int expectOriginShieldNum)
    {
        // Same truncate-and-clamp scheme for shields, using GlobalMaxShieldVRate and the worn
        // armor's shield limits.
        int tempShieldNum = (int)(expectOriginShieldNum * GlobalMaxShieldVRate);
        if (tempShieldNum > ArmorMode.MaxShieldVUpperLim)
        {
            expectOriginShieldNum = ArmorMode.MaxShieldVUpperLim;
        }
        else if (tempShieldNum < ArmorMode.MaxShieldVLowerLim)
        {
            expectOriginShieldNum = ArmorMode.MaxShieldVLowerLim;
        }
        else
        {
            expectOriginShieldNum = tempShieldNum;
        }

        return expectOriginShieldNum;
    }
    
    public void RecoverEquipmentToOrigin()
    {
        // Unlike TakenAwayAllGears, weapons and core go before armor and engine.
        if (Weapon01)
        {
            TakenAwayEquipment(Weapon01);
        }

        if (Weapon02)
        {
            TakenAwayEquipment(Weapon02);
        }

        if (CoreMode)
        {
            TakenAwayEquipment(CoreMode);
        }
        
        TakenAwayEquipment(ArmorMode);

        TakenAwayEquipment(EngineMode);
    }
    
    // Player效果驱动相关组件
    // 这段内容可以总体合并 ｜ 组件之间的联动数据上面有必要区别一下
    // 移动速度联动
    public override void EffectOnMoveSpeed()
    {
        EngineMode.UpdateMoveSpeed();
    }
    // 角色的伤害
    public override void EffectOnPerHitDamage()
    {
        if (CurrentWeapon)
            CurrentWeapon.UpdatePerHitDamage();
    }
    // 角色的射击速度
    public override void EffectOnAtkSpeed()
    {
        if (CurrentWeapon)
            CurrentWeapon.UpdateAtkSpeed();
    }
    // 角色射击的暴击倍率
    public override void EffectOnCritDmg()
    {
        base.EffectOnCritDmg();
    }
    public override void EffectOnCritChance()
    {
        base.EffectOnCritChance();
    }
    public override void EffectOnAccuracy()
    {
        base.EffectOnAccuracy();
    }
    public override void EffectOnDmgVoidRate()
    {
        ArmorMode.UpdateDmgVoidRate();
    }
    public void EffectOnHeatIncrease()
    {
        if (CurrentWeapon)
            CurrentWeapon.UpdateHeatIncrease();
    }
    public void EffectOnOverHeatTimeTake()
    {
        if (CurrentWeapon)
            CurrentWeapon.UpdateOverHeatTimeTake();
    }

    public void EffectOnRecoverFromSuperHeatTime()
    {
        if (CurrentWeapon)
            CurrentWeapon.UpdateRecoveringTime();
    }
    
    public void EffectOnOHSelfDmgRate()
    {
        // Base times rate, then clamped: 0.01 * 2 = 0.02 stays, while 0.01 * 5 = 0.05 is cut to
        // the 0.03 ceiling.
        tempOHSelfDmgRate = OriOHSelfDmgRate * GlobalOHSelfDmgRateRate;
        if (tempOHSelfDmgRate > OHSelfDmgRateUpperLim)
        {
            CurOHSelfDmgRate = OHSelfDmgRateUpperLim;
        } else if (tempOHSelfDmgRate < OHSelfDmgRateLowerLim)
        {
            CurOHSelfDmgRate = OHSelfDmgRateLowerLim;
        }
        else
        {
            CurOHSelfDmgRate = tempOHSelfDmgRate;
        }
    }

    public void EffectOnActDissHeatRate()
    {
        // Additive: a 0.3 base plus a 0.2 delta gives 0.5, kept within 0.1 to 1.
        tempActDissHeatRate = OriActDissHeatRate + GlobalActDissHeatRateDeltaV;
        if (tempActDissHeatRate > ActDissHeatRateUpperLim)
        {
            CurActDissHeatRate = ActDissHeatRateUpperLim;
        } else if (tempActDissHeatRate < ActDissHeatRateLowerLim)
        {
            CurActDissHeatRate = ActDissHeatRateLowerLim;
        }
        else
        {
            CurActDissHeatRate = tempActDissHeatRate;
        }
    }

    public void EffectOnActDissHeatCD()
    {
        // Multiplicative: 5 seconds times 0.5 gives 2.5, kept within 0.1 to 10.
        tempActDissHeatCD = OriActDissHeatCD * GlobalActDissHeatCDRate;
        if (tempActDissHeatCD > ActDissHeatCDUpperLim)
        {
            CurActDissHeatCD = ActDissHeatCDUpperLim;
        } else if (tempActDissHeatCD < ActDissHeatCDLowerLim)
        {
            CurActDissHeatCD = ActDissHeatCDLowerLim;
        }
        else
        {
            CurActDissHeatCD = tempActDissHeatCD;
        }
    }

    public void EffectOnElecMaxLim()
    {
        // 25 plus a 30 delta gives 55, within 25 to 500 once PreInitPropertyData has run.
        // ElectricityValue is not clamped here; CheckCurElecValue does that when it next runs.
        tempElectMaxLim= OriElecMaxLim + GlobalElecMaxLimDeltaV;
        if (tempElectMaxLim > ElecMaxLimUpperLim)
        {
            CurElecMaxLim = ElecMaxLimUpperLim;
        } else if (tempElectMaxLim < ElecMaxLimLowerLim)
        {
            CurElecMaxLim = ElecMaxLimLowerLim;
        }
        else
        {
            CurElecMaxLim = tempElectMaxLim;
        }
    }

    public void EffectOnElecRecover()
    {
        tempElectRecover = OriElecRecover + GlobalElecRecoverDeltaV;
        if (tempElectRecover > ElecRecoverUpperLim)
        {
            CurElecRecover = ElecRecoverUpperLim;
        }
        else if (tempElectRecover < ElecRecoverLowerLim)
        {
            CurElecRecover = ElecRecoverLowerLim;
        }
        else
        {
            CurElecRecover = tempElectRecover;
        }
    }

    public void EffectOnAAbStrength()
    {
        // Clamped to 0 to 300 once PreInitPropertyData has run, then bucketed by strength / 100: 0
        // gives Lv1, 1 gives Lv2, 2 or 3 gives Lv3. For example 250 gives 2, so Lv3.
        tempAAbStrength = OriAAbStrength + GlobalAAbStrengthDeltaV;
        if (tempAAbStrength > AAbStrengthUpperLim)
        {
            CurAAbStrength = AAbStrengthUpperLim;
        }
        else if (tempAAbStrength < AAbStrengthLowerLim)
        {
            CurAAbStrength = AAbStrengthLowerLim;
        }
        else
        {
            CurAAbStrength = tempAAbStrength;
        }
        
        // Lv定义部分
        switch (CurAAbStrength / m_preLvAAbStrength)
        {
            case 0:
                CurAAbLevel = BasicBEActiveAb.LevelOfAAb.Lv1;
                break;
            case 1:
                CurAAbLevel = BasicBEActiveAb.LevelOfAAb.Lv2;
                break;
            case 2:
                CurAAbLevel = BasicBEActiveAb.LevelOfAAb.Lv3;
                break;
            case 3:
                CurAAbLevel = BasicBEActiveAb.LevelOfAAb.Lv3;
                break;
        }
        // The armor and engine active abilities take the new level; the lab panels refresh only
        // while they are shown.
        ArmorMode.UpdateAAbLvByStrength(CurAAbLevel);
        EngineMode.UpdateAAbLvByStrength(CurAAbLevel);
        TriggerLTWPAbByAAbStrength();

        // 如果此时玩家/载具UI可见
        if (MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel.gameObject.activeInHierarchy)
        {
            MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel
                .UpdateSkillColor();
            if (MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel
                .gameObject.activeInHierarchy)
            {
                MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel
                    .UpdateSkillColor();
            }
        }
        if (MachineLabUI.Instance.ScanInfoManager.IsPropertyPanelOpen)
        {
            MachineLabUI.Instance.ScanInfoManager.UpdatePropTotalScanBox();
        }
        MachineLabUI.Instance.UpdateCombatHUDAAbInfor();
    }

    public void EffectOnMaxCarryWeight()
    {
        // Rounded base times rate, clamped, then mass is recomputed so IfOverWeight reflects the
        // new limit; the speed penalty is not recomputed here.
        tempMaxCarryWeight = Mathf.RoundToInt(OriMaxCarryWeight * GlobalMaxCarryWeightRate);
        if (tempMaxCarryWeight > MaxCarryWeightUpperLim)
        {
            CurMaxCarryWeight = MaxCarryWeightUpperLim;
        } else if (tempMaxCarryWeight < MaxCarryWeightLowerLim)
        {
            CurMaxCarryWeight = MaxCarryWeightLowerLim;
        }
        else
        {
            CurMaxCarryWeight = tempMaxCarryWeight;
        }

        CalculateTotalMass();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }

    public void EffectOnChargeTime()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.UpdateChargeTime();
        }
    }
    
    public void EffectOnAmDmgRate()
    {
        tempAmDmgRate = OriAmDmgRate * GlobalAmDmgRate;
        if (tempAmDmgRate > AmDmgRateUpperLim)
        {
            CurAmDmgRate = AmDmgRateUpperLim;
        } else if (tempAmDmgRate < AmDmgRateLowerLim)
        {
            CurAmDmgRate = AmDmgRateLowerLim;
        }
        else
        {
            CurAmDmgRate = tempAmDmgRate;
        }
    }

    public override void EffectOnMaxShieldV()
    {
        // Both the worn armor and the origin armor update their shield maximum, so
        // CheckUnloadShieldNumWhenUnloadArmor reads a current value.
        ArmorMode.UpdateMaxShieldV();
        MyOriginArmor.UpdateMaxShieldV();
    }
    
    public override void EffectOnMaxStructV()
    {
        ArmorMode.UpdateMaxStructV();
    }
    
    // Player自动机召唤与回收
    public void OnSummonMyAutomata(Automata am)
    {
        // Registers the automaton once in each list it belongs to and updates IfHasAm, then fires
        // the summon abilities and the automata-count layers. OnRecycleMyAutomata undoes each step
        // in the same order.
        if (!MyAutomataList.Contains(am))
        {
            MyAutomataList.Add(am);
        }

        IfHasAm = MyAutomataList.Count > 0 ? true : false;
        switch (am.AmTotalClass)
        {
            case Automata.TotalClassOfAutomata.Virtual:
                AddToVirtualAmList(am);
                break;
            case Automata.TotalClassOfAutomata.Entity:
                AddToEntityAmList(am);
                break;
        }

        if (am.AbExeByPlayerAction)
        {
            if (!AmList_TriggerAbByPlayerAct.Contains(am))
            {
                AmList_TriggerAbByPlayerAct.Add(am);
            }
        }

        TriggerOnSummonAM(am);
        TriggerLTWPAbByAmNum();
    }

    public void OnRecycleMyAutomata(Automata am)
    {
        if (MyAutomataList.Contains(am))
        {
            MyAutomataList.Remove(am);
        }
        IfHasAm = MyAutomataList.Count > 0 ? true : false;
        switch (am.AmTotalClass)
        {
            case Automata.TotalClassOfAutomata.Virtual:
                RemoveFromVirtualAmList(am);
                break;
            case Automata.TotalClassOfAutomata.Entity:
                RemoveFromEntityAmList(am);
                break;
        }

        if (AmList_TriggerAbByPlayerAct.Contains(am))
        {
            AmList_TriggerAbByPlayerAct.Remove(am);
        }
        TriggerOnRecycleAM(am);
        TriggerLTWPAbByAmNum();
    }

    public void AddToVirtualAmList(Automata am)
    {
        if (!VirtualAmList.Contains(am))
        {
            VirtualAmList.Add(am);
        }
    }

    public void RemoveFromVirtualAmList(Automata am)
    {
        if (VirtualAmList.Contains(am))
        {
            VirtualAmList.Remove(am);
        }
    }

    public void AddToEntityAmList(Automata am)
    {
        if (!EntityAmList.Contains(am))
        {
            EntityAmList.Add(am);
        }
    }

    public void RemoveFromEntityAmList(Automata am)
    {
        if (EntityAmList.Contains(am))
        {
            EntityAmList.Remove(am);
        }
    }

    // 将所有自动机摆到玩家角色身边
    public void PlaceAllAmBackToPlayer()
    {
        // Automata flagged to be recycled when their owner enters a new room are left where they
        // are.
        for (int i = 0; i < MyAutomataList.Count; i++)
        {
            if (!MyAutomataList[i].IfRecycleOnOwnerEnterNewRoom)
            {
                MyAutomataList[i].SetPlaceNearToPlayer();
            }
        }
    }

    // 站内封装：花括号内表示的位置一段逻辑都可以被替换成玩家武器射击动作后的逻辑
    // Player武器射击额外逻辑
    public virtual void TriggerExtraFuncOnWeaponFire()
    {
        // 此处添加绑定在武器射击事件上的Extra逻辑
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        // Runs only during play in fight mode. Each player-action automaton then fires its
        // ability, and armor and engine run their fire hooks. ActiveDissCurWeaponHeat calls this
        // too, so the hooks fire on active cooling as well as on shooting.
        if (MainLevelScene.Instance.GameActionMode !=
            MainLevelScene.ActionModeOfGame.FightMode)
        {
            return;
        }
        // 自动机被玩家战斗动作触发能力
        for (int i = 0; i < AmList_TriggerAbByPlayerAct.Count; i++)
        {
            AmList_TriggerAbByPlayerAct[i].TriggerTheAbExecutionByPlayerAct();
        }
        
        ArmorMode.TriggerIndePartFireFunc();
        EngineMode.TriggerIndePartFireFunc();
    }

    public void AmActionOnOwnerEnterNewRoom()
    {
        // Iterates a snapshot, so callbacks that remove automata from MyAutomataList do not
        // disturb the loop.
        List<Automata> _cmpList = new List<Automata>();
        for (int i = 0; i < MyAutomataList.Count; i++)
        {
            _cmpList.Add(MyAutomataList[i]);
        }

        for (int i = 0; i < _cmpList.Count; i++)
        {
            _cmpList[i].OnOwnerEnterNewRoom();
        }
    }

    // Player自动机机制部分
    // 清除自动机的方法
    // 虚体和实体自动机的死亡方法
    public void DespawnAllMyAutomata()
    {
        // A snapshot again, since Death on an automaton may unregister it mid-loop; the list is
        // cleared afterwards whatever Death did to it.
        List<Automata> tempList = new List<Automata>();
        // 死亡之前逐一添加
        for (int i = 0; i < MyAutomataList.Count; i++)
        {
            tempList.Add(MyAutomataList[i]);
        }
        
        // 依次清除
        for (int i = 0; i < tempList.Count; i++)
        {
            tempList[i].Death();
        }
        // 清除列表中的召唤物
        MyAutomataList.Clear();
    }

    // 散热systemActiveAb
    public void ActiveDissCurWeaponHeat()
    {
        // 当武器不存在时
        if (CurrentWeapon == null)
        {
            // Four gates each show the disabled tip and stop: no weapon, cooldown running, weapon
            // not in Normal heat state, or no heat to remove.
            ShowDisableTip();
            return;
        }
        // 当乌羽散热机制在cd期间不可发动
        if (m_ActDissHeatIsCD)
        {
            ShowDisableTip();
            return;
        }
        // 当武器处于过热状态时也无法散热
        if (CurrentWeapon.HeatState != Weapon.BasicWeapon.StateOfHeat.Normal)
        {
            ShowDisableTip();
            return;
        }
        // 当武器已经散热完毕时无法使用
        if (CurrentWeapon.CurHeatValue == 0)
        {
            ShowDisableTip();
            return;
        }
        
        // 如果不在过热状态可以触发正常的主动散热
        CurrentWeapon.DissHeatOnce(CurActDissHeatRate * CurrentWeapon.MaxHeat, true, true);
        // The call above removed CurActDissHeatRate of the weapon's maximum heat (0.3 * 100 = 30
        // with the defaults); the cooldown image and timer start here.
        UIManager.UIMInstance.WeaponStateBoxMng.PlayerDissHeatCDImg.enabled = true;
        m_ActDissHeatIsCD = true;
        m_passTimeOfActDissHeatCD = 0f;
        
        // 玩家射击额外触发功能
        TriggerExtraFuncOnWeaponFire();
    }
    
    /// 主动散热提示框显示
    private void ShowDisableTip()
    {
        // The tip restarts only when its animator is disabled, so repeated presses do not reset an
        // animation already playing.
        if (!UIManager.UIMInstance.WeaponStateBoxMng.ActiveCoolDisableAnim
                .enabled)
        {
            UIManager.UIMInstance.WeaponStateBoxMng.ActiveCoolDisableAnim.enabled = true;
            UIManager.UIMInstance.WeaponStateBoxMng.ActiveCoolDisableAnim.Rebind();
        }
    }

    // 主动散热CD检测部分
    protected virtual void CheckRobSysDissHeatCD()
    {
        // 传入系数为true则散热
        if (m_ActDissHeatIsCD)
        {
            // The cooldown image drains from full: with a 5 second cooldown, 2 seconds in gives 1
            // - 2/5 = 0.6.
            m_passTimeOfActDissHeatCD += Time.deltaTime;
            UIManager.UIMInstance.WeaponStateBoxMng.ToggleActiveCool(false);
            UIManager.UIMInstance.WeaponStateBoxMng.PlayerDissHeatCDImg.fillAmount =
                1 - m_passTimeOfActDissHeatCD / CurActDissHeatCD;
            // On expiry the timer resets, the image hides and the ready tip plays.
            if (m_passTimeOfActDissHeatCD >= CurActDissHeatCD)
            {
                m_ActDissHeatIsCD = false;
                m_passTimeOfActDissHeatCD = 0f;
                UIManager.UIMInstance.WeaponStateBoxMng.PlayerDissHeatCDImg.enabled = false;
                UIManager.UIMInstance.WeaponStateBoxMng.ActiveCoolCompleteTip.enabled = true;
                UIManager.UIMInstance.WeaponStateBoxMng.ActiveCoolCompleteTip.Rebind();
            }
        }
        else
        {
            // Outside cooldown the cooling button is offered only when the current weapon has heat
            // and is in Normal state; with no weapon the button is left as it was.
            if (CurrentWeapon)
            {
                if (CurrentWeapon.CurHeatValue > 0f
                    &&
                    CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.Normal)
                {
                    UIManager.UIMInstance.WeaponStateBoxMng.ToggleActiveCool(true);
                }
                else
                {
                    UIManager.UIMInstance.WeaponStateBoxMng.ToggleActiveCool(false);
                }
            }
        }
    }

    // 过热自伤状态
    public void AddNewElementToPreventOHDmg(BasicPassiveAbility pab)
    {
        // Self-damage stays off while at least one preventing ability is registered.
        if (!PreventOHDmgPAbList.Contains(pab))
        {
            PreventOHDmgPAbList.Add(pab);
        }
        // 录入到本地预防自伤数组中
        m_IfOpenOHSelfDmg = PreventOHDmgPAbList.Count > 0 ? false : true;
    }

    public void RemoveElementOfPreventOHDmg(BasicPassiveAbility pab)
    {
        if (PreventOHDmgPAbList.Contains(pab))
        {
            PreventOHDmgPAbList.Remove(pab);
        }
        m_IfOpenOHSelfDmg = PreventOHDmgPAbList.Count > 0 ? false : true;
    }
    
    // 武器过热状态收到的伤害
    // 1、当武器在过热状态时获得掉血逻辑
    private void CheckWeaponOHSelfDmg()
    {
        if (!m_IfOpenOHSelfDmg || CurrentWeapon == null)
        {
            return;
        }

        // The tick timer resets whenever the weapon leaves overheat, so each overheat starts with
        // a full 0.5 second interval.
        if (CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat)
        {
            OHDmgPassedTime += Time.deltaTime;
            if (OHDmgPassedTime >= OHDmgBreakTime)
            {
                OHDmgPassedTime = 0f;
                // Damage per tick is the self-damage rate times the combined shield and structure
                // maxima, rounded down, with a minimum of 1: 0.01 * (100 + 200) = 3.
                OHDmgPerHop = Mathf.FloorToInt(CurOHSelfDmgRate *
                                               (MaxShieldValue + MaxStructValue));
                // 暂时将伤害限定在保底值
                OHDmgPerHop = OHDmgPerHop == 0 ? 1 : OHDmgPerHop;
                // The tick is dealt only when the armor reports that ten times its damage would
                // not kill.
                if (!ArmorMode.CheckDmgCauseDeathThisTime(TypeOfDmgOrHeal.Normal,
                        OHDmgPerHop * 10))
                {
                    // Goes through the full hit judgement with the player as source, so hurt
                    // conditions and on-hit abilities still apply; super-defend never absorbs it
                    // because the source is not a projectile.
                    GetHittedJudgement(this, TypeOfDmgOrHeal.Normal,
                        OHDmgPerHop, transform.position);
                }
            }
        }
        else
        {
            OHDmgPassedTime = 0f;
        }
    }

    // 2、当武器在过热状态下收到减速和伤害提升
    // 角色在武器超载时获得的旋转速度降低部分
    public void CheckDebuffWhenOverHeat()
    {
        // Needs a current weapon. On entering overheat it spawns one rotation-speed debuff and
        // removes it as a natural ending on leaving; the stored reference prevents stacking.
        if (WRotSpdDebuffPreInOH == null)
        {
            return;
        }

        if (CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat)
        {
            if (m_WRotSpdDebuffInOH == null)
            {
                m_WRotSpdDebuffInOH =
                    SpawnAndAssignBuff(WRotSpdDebuffPreInOH, this, WRotSpdDebuffValue);
                CheckBuffAndAdd(m_WRotSpdDebuffInOH);
            }
        }
        else
        {
            if (m_WRotSpdDebuffInOH)
            {
                RemoveBuffByIns(m_WRotSpdDebuffInOH, Buff.TypeOfEnding.NaturalEnding);
                m_WRotSpdDebuffInOH = null;
            }
        }
    }

    // 过热内容之特效内容部分：
    // 角色冒烟过热逻辑
    public void CheckAndToggleOHParticle()
    {
        if (!CurrentWeapon)
        {
            return;
        }

        if (OHSmokeParticleList.Count == 0
            ||
            CurrentWeapon.OHEffectPointList.Count == 0)
        {
            return;
        }
        
        // Only the first smoke particle and the first effect point are used. The flag makes the
        // attach happen once per overheat and the return once afterwards.
        if (CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat)
        {
            if (!m_HasToggleOHParticle)
            {
                m_HasToggleOHParticle = true;
                // 将当前武器OHPoint出过热烟尘效果
                InUseOHParticleList.Clear();
                OHSmokeParticleList[0].SetActive(true);
                OHSmokeParticleList[0].transform.parent = CurrentWeapon.OHEffectPointList[0];
                OHSmokeParticleList[0].transform.localPosition = Vector3.zero;
                OHSmokeParticleList[0].transform.localRotation = Quaternion.identity;
                OHSmokeParticleList[0].transform.localScale = Vector3.one;
                InUseOHParticleList.Add(OHSmokeParticleList[0]);
            }
        }
        else
        {
            if (m_HasToggleOHParticle)
            {
                m_HasToggleOHParticle = false;
                // 将过热烟尘效果收回原位
                for (int i = 0; i < InUseOHParticleList.Count; i++)
                {
                    InUseOHParticleList[i].SetActive(false);
                    InUseOHParticleList[i].transform.parent = OHParticleOriginTrans;
                    InUseOHParticleList[i].transform.localPosition = Vector3.zero;
                    InUseOHParticleList[i].transform.localRotation = Quaternion.identity;
                    InUseOHParticleList[i].transform.localScale = Vector3.one;
                }
                InUseOHParticleList.Clear();
            }
        }
    }
    
    // 3、过热时的效果强制退出
    public void MakeAllWeaponExitOH()
    {
        if (Weapon01)
        {
            Weapon01.ExitOHStateImmediately();
        }
        if (Weapon02)
        {
            Weapon02.ExitOHStateImmediately();
        }
    }

    // 角色自动回复电能
    public void AutoRecoverElectricity()
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            // 游戏状态不对不记录电能
            return;
        }
        // 被动逻辑ES
        m_AutoRecoverEPAbPassedTime += Time.deltaTime;
        // Ability re-evaluation runs on this half-second timer even when recovery is disabled
        // below.
        if (m_AutoRecoverEPAbPassedTime >= m_AutoRecoverEPAbBreakTime)
        {
            m_AutoRecoverEPAbPassedTime = 0f;
            TriggerLTWPAbByCurElecV();
            TriggerLTWPAbByCurLostElecV();
        }
        
        if (!CanRecoverElec)
        {
            return;
        }
        // 逐渐恢复电量
        if (ElectricityValue >= CurElecMaxLim)
        {
            // At full charge nothing is added; the ability box refreshes only while an armor or
            // engine active ability is in cooldown.
            if (ArmorMode.MyActiveAbility && ArmorMode.MyActiveAbility.IsInCD ||
                EngineMode.MyActiveAbility && EngineMode.MyActiveAbility.IsInCD)
            {
                UIManager.UIMInstance.AAbStateBoxMng.UpdateAAbStateBox();
            }
            return;
        }
        // Recovery is per second: 0.5 per second at 60 frames adds about 0.0083 each frame.
        ElectricityValue += CurElecRecover * Time.deltaTime;
        CheckCurElecValue();
    }

    // 对当前电能进行单次回复
    public void RecoverElecOnce(float value)
    {
        if (ElectricityValue + value <= CurElecMaxLim)
        {
            ElectricityValue += value;
        }
        else
        {
            ElectricityValue = CurElecMaxLim;
        }
        CheckCurElecValue();
        TriggerLTWPAbByCurElecV();
        TriggerLTWPAbByCurLostElecV();
    }

    // 电能是否达到最大值：弹出特殊效果数值是否需要进行特殊动画UI显示 ｜
    // 当前电能减少为0时也会触发事件
    public void CheckCurElecValue()
    {
        // Clamps to the cap. At the cap the full-electricity effect exists only while such
        // abilities are registered, and those abilities are started on every call that finds the
        // charge full.
        if (ElectricityValue >= CurElecMaxLim)
        {
            ElectricityValue = CurElecMaxLim;
            if (InFullElecPAbList.Count > 0)
            {
                if (m_fullElecEffect == null)
                {
                    m_fullElecEffect =
                        SpawnEffectAtSpecificPos(FullElecEffectPre, VEffectTrans_Center.position, TypeOfEffectRenderSort.AtBottom);
                    m_fullElecEffect.transform.parent = VEffectTrans_Center;
                    m_fullElecEffect.transform.localPosition = Vector3.zero;
                    m_fullElecEffect.SyncRenderSortWithAnObj(this,
                        EffectAnimObj.TypeOfSyncWithObjSort.UnderTarget);
                }
            }
            else
            {
                if (m_fullElecEffect != null)
                {
                    m_fullElecEffect.DisappearSelf();
                    m_fullElecEffect = null;
                }
            }
            
            StartOnLastFullElecPAb();
        }
        else
        {
            // Between 0 and the cap the effect is removed and full-electricity abilities stop; a
            // negative value is only raised to 0 in this call.
            if (ElectricityValue >= 0)
            {
                if (m_fullElecEffect)
                {
                    m_fullElecEffect.DisappearSelf();
                    m_fullElecEffect = null;
                }
                StopOnFullElecPAb();
            }
            else
            {
                ElectricityValue = 0f;
            }
        }

        // 刷新角色现在的损失电能状态
        CurLostElecV = CurElecMaxLim - ElectricityValue;
        
        // 检测是否有需要启用的主动技能
        if (ArmorMode.MyActiveAbility != null)
        {
            // Active abilities marked as lacking electricity re-check their conditions after every
            // change.
            if (!ArmorMode.MyActiveAbility.IfHasEnoughElec)
            {
                ArmorMode.CheckAAbExeCondition();
            }
        }

        if (EngineMode.MyActiveAbility != null)
        {
            if (!EngineMode.MyActiveAbility.IfHasEnoughElec)
            {
                EngineMode.CheckAAbExeCondition();
            }
        }
        MachineLabUI.Instance.UpdateElectricityBar();
        UIManager.UIMInstance.AAbStateBoxMng.UpdateAAbStateBox();
    }
    
    // 消耗电能参数
    public void CostElectricity(float value)
    {
        // Overdrawing empties the charge instead of going negative.
        if (ElectricityValue >= value)
        {
            ElectricityValue -= value;
        }
        else
        {
            ElectricityValue = 0f;
        }

        CheckCurElecValue();
        TriggerLTWPAbByCurElecV();
        TriggerLTWPAbByCurLostElecV();
    }

    // PAb触发等级机制部分
    // 基于各种不同需求的被动效果执行
    // 添加角色的各种触发时间上都会执行的逻辑
    // 装备被动
    public virtual void AddOnEquipedPAb(BasicPassiveAbility PAb)
    {
        // Each add and remove pair keeps a trigger list and AllTPAbList in step; an ability
        // already in the trigger list is not added to AllTPAbList again.
        if (!OnEquipedPAbList.Contains(PAb))
        {
            OnEquipedPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    // 击杀时的被动
    public void AddOnKillEnermyPAb(BasicPassiveAbility PAb)
    {
        if (!OnKillEnemyPAbList.Contains(PAb))
        {
            OnKillEnemyPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }

    public void AddOnReleaseActSkillPAb(BasicPassiveAbility PAb)
    {
        if (!OnReleaseActSkillPAbList.Contains(PAb))
        {
            OnReleaseActSkillPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    // 武器被动1：（CD/CD/Always）
    public void AddOnStartExchWPAb(BasicPassiveAbility PAb)
    {
        if (!OnStoreWeaponPAbList.Contains(PAb))
        {
            OnStoreWeaponPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnFinishExchWPAb(BasicPassiveAbility PAb)
    {
        if (!OnOpenWeaponPAbList.Contains(PAb))
        {
            OnOpenWeaponPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnEnterOverHeatPAb(BasicPassiveAbility PAb)
    {
        if (!OnEnterOverHeatPAbList.Contains(PAb))
        {
            OnEnterOverHeatPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }

    // 武器被动2：（OverHeat/Full/Run）
    public void AddOnLastOverHeatPAb(BasicPassiveAbility PAb)
    {
        if (!InOverHeatPAbList.Contains(PAb))
        {
            InOverHeatPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnLastFullElecPAb(BasicPassiveAbility PAb)
    {
        if (!InFullElecPAbList.Contains(PAb))
        {
            InFullElecPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnWeaponChargePAb(BasicPassiveAbility PAb)
    {
        if (!OnWeaponChargePAbList.Contains(PAb))
        {
            OnWeaponChargePAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnMoveForSecsPAb(BasicPassiveAbility PAb)
    {
        if (!OnKeepMovingPAbList.Contains(PAb))
        {
            OnKeepMovingPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnStayForSecsPAb(BasicPassiveAbility PAb)
    {
        if (!OnKeepStaticPAbList.Contains(PAb))
        {
            OnKeepStaticPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    public void AddOnEquipOneWeapon(BasicPassiveAbility PAb)
    {
        // Uses OnEquipOneWeaponList, declared near the end of the class.
        if (!OnEquipOneWeaponList.Contains(PAb))
        {
            OnEquipOneWeaponList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnEnterUnexploredRoom(BasicPassiveAbility PAb)
    {
        if (!OnEnterUnexploredRoomPAbList.Contains(PAb))
        {
            OnEnterUnexploredRoomPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    // 角色在当前位置处于战斗状态（仅限于位于房间内）

    public void AddOnMyRoomInBattlePAb(BasicPassiveAbility PAb)
    {
        if (!OnMyRoomInBattlePAbList.Contains(PAb))
        {
            OnMyRoomInBattlePAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }

    public void AddOnActiveDissHeat(BasicPassiveAbility PAb)
    {
        if (!m_OnActiveDissHeatPAbList.Contains(PAb))
        {
            m_OnActiveDissHeatPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }

    public void AddOnPassiveDisHeat(BasicPassiveAbility PAb)
    {
        if (!m_OnPassiveDissHeatPAbList.Contains(PAb))
        {
            m_OnPassiveDissHeatPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnWeaponKeepFiring(BasicPassiveAbility PAb)
    {
        if (!OnWeaponKeepFirePAbList.Contains(PAb))
        {
            OnWeaponKeepFirePAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    // 添加角色Flame逻辑
    public void AddOnFlameDotPerHopPAb(BasicPassiveAbility PAb)
    {
        if (!OnFlameDotPerHopPAbList.Contains(PAb))
        {
            OnFlameDotPerHopPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnFlameDotEndPAb(BasicPassiveAbility PAb)
    {
        if (!OnFlameDotEndPAbList.Contains(PAb))
        {
            OnFlameDotEndPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    // 关于自动机伤害生成和是否触发的回调
    public void AddOnSummonAM(BasicPassiveAbility PAb)
    {
        if (!OnSummonAmPAbList.Contains(PAb))
        {
            OnSummonAmPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnRecycleSummonAm(BasicPassiveAbility PAb)
    {
        if (!OnRecycleAmPAbList.Contains(PAb))
        {
            OnRecycleAmPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    public void AddOnAmDealDmgPAb(BasicPassiveAbility PAb)
    {
        if (!OnAMDealDmgPAbList.Contains(PAb))
        {
            OnAMDealDmgPAbList.Add(PAb);
            AllTPAbList.Add(PAb);
        }
    }
    
    // Remove相关逻辑：
    // 角色离开装备效果的回调
    public virtual void RemoveOnEquipedPAb(BasicPassiveAbility PAb)
    {
        if (OnEquipedPAbList.Contains(PAb))
        {
            OnEquipedPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    // 角色离开击杀触发效果的回调
    public void RemoveOnKillEnermyPAb(BasicPassiveAbility PAb)
    {
        if (OnKillEnemyPAbList.Contains(PAb))
        {
            OnKillEnemyPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnReleaseActSkillPAb(BasicPassiveAbility PAb)
    {
        if (OnReleaseActSkillPAbList.Contains(PAb))
        {
            OnReleaseActSkillPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    // 武器被动1：（CD/CD/Always）
    public void RemoveOnStartExchWPAb(BasicPassiveAbility PAb)
    {
        if (OnStoreWeaponPAbList.Contains(PAb))
        {
            OnStoreWeaponPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnFinishExchWPAb(BasicPassiveAbility PAb)
    {
        if (OnOpenWeaponPAbList.Contains(PAb))
        {
            OnOpenWeaponPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnEnterOverHeatPAb(BasicPassiveAbility PAb)
    {
        if (OnEnterOverHeatPAbList.Contains(PAb))
        {
            OnEnterOverHeatPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    // 武器被动2：（OverHeat/Full/Run）
    public void RemoveOnLastOverHeatPAb(BasicPassiveAbility PAb)
    {
        if (InOverHeatPAbList.Contains(PAb))
        {
            InOverHeatPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnLastFullElecPAb(BasicPassiveAbility PAb)
    {
        if (InFullElecPAbList.Contains(PAb))
        {
            InFullElecPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnWeaponChargePAb(BasicPassiveAbility PAb)
    {
        if (OnWeaponChargePAbList.Contains(PAb))
        {
            OnWeaponChargePAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnMoveForSecsPAb(BasicPassiveAbility PAb)
    {
        if (OnKeepMovingPAbList.Contains(PAb))
        {
            OnKeepMovingPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnStayForSecsPAb(BasicPassiveAbility PAb)
    {
        if (OnKeepStaticPAbList.Contains(PAb))
        {
            OnKeepStaticPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    public void RemoveOnEquipOneWeapon(BasicPassiveAbility PAb)
    {
        if (OnEquipOneWeaponList.Contains(PAb))
        {
            OnEquipOneWeaponList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnEnterUnexploredRoom(BasicPassiveAbility PAb)
    {
        if (OnEnterUnexploredRoomPAbList.Contains(PAb))
        {
            OnEnterUnexploredRoomPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    // 角色在当前位置处于战斗状态（仅限于位于房间内）

    public void RemoveOnMyRoomInBattlePAb(BasicPassiveAbility PAb)
    {
        if (OnMyRoomInBattlePAbList.Contains(PAb))
        {
            OnMyRoomInBattlePAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnWeaponKeepFiring(BasicPassiveAbility PAb)
    {
        if (OnWeaponKeepFirePAbList.Contains(PAb))
        {
            OnWeaponKeepFirePAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnActiveDissHeat(BasicPassiveAbility PAb)
    {
        if (m_OnActiveDissHeatPAbList.Contains(PAb))
        {
            m_OnActiveDissHeatPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }

    public void RemoveOnPassiveDissHeat(BasicPassiveAbility PAb)
    {
        if (m_OnPassiveDissHeatPAbList.Contains(PAb))
        {
            m_OnPassiveDissHeatPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    // 角色Flame相关逻辑
    public void RemoveOnFlameDotPerHopPAb(BasicPassiveAbility PAb)
    {
        if (OnFlameDotPerHopPAbList.Contains(PAb))
        {
            OnFlameDotPerHopPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnFlameDotEndPAb(BasicPassiveAbility PAb)
    {
        if (OnFlameDotEndPAbList.Contains(PAb))
        {
            OnFlameDotEndPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    // 角色于自动机相关的逻辑
    public void RemoveOnSummonAM(BasicPassiveAbility PAb)
    {
        if (OnSummonAmPAbList.Contains(PAb))
        {
            OnSummonAmPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnRecycleAM(BasicPassiveAbility PAb)
    {
        if (OnRecycleAmPAbList.Contains(PAb))
        {
            OnRecycleAmPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }
    
    public void RemoveOnAmDealDmgPAb(BasicPassiveAbility PAb)
    {
        if (OnAMDealDmgPAbList.Contains(PAb))
        {
            OnAMDealDmgPAbList.Remove(PAb);
            AllTPAbList.Remove(PAb);
        }
    }

    // 角色PAb触发动作
    public void TriggerOnKillPAb(BasicAvatar enermyBeKilled)
    {
        // Each kill ability receives the killed avatar before it is told to work, so it acts on
        // the current kill.
        for (int i = 0; i < OnKillEnemyPAbList.Count; i++)
        {
            OnKillEnemyPAbList[i].GetParaByKillOtherTrigger(enermyBeKilled);
            OnKillEnemyPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnReleaseSkillPAb(BodyEquipment be, float elecCost)
    {
        for (int i = 0; i < OnReleaseActSkillPAbList.Count; i++)
        {
            OnReleaseActSkillPAbList[i].GetParaByBodyEquipTrigger(be, elecCost);
            OnReleaseActSkillPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnStoreWeaponPAb(Weapon.BasicWeapon targetWeapon)
    {
        for (int i = 0; i < OnStoreWeaponPAbList.Count; i++)
        {
            OnStoreWeaponPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnStoreWeaponPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnOpenWeaponPAb(Weapon.BasicWeapon targetWeapon)
    {
        for (int i = 0; i < OnOpenWeaponPAbList.Count; i++)
        {
            OnOpenWeaponPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnOpenWeaponPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnEnterOverHeatPAb(Weapon.BasicWeapon targetWeapon)
    {
        for (int i = 0; i < OnEnterOverHeatPAbList.Count; i++)
        {
            OnEnterOverHeatPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            OnEnterOverHeatPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnEnterUnexpRoomPAb()
    {
        for (int i = 0; i < OnEnterUnexploredRoomPAbList.Count; i++)
        {
            OnEnterUnexploredRoomPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnActiveDissHeat()
    {
        for (int i = 0; i < m_OnActiveDissHeatPAbList.Count; i++)
        {
            m_OnActiveDissHeatPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnPassiveDissHeat()
    {
        // Uses foreach, so an ability must not add or remove passive-cooling entries from inside
        // PAbReadyToWork; List enumeration throws on modification.
        foreach (var VARIABLE in m_OnPassiveDissHeatPAbList)
        {
            VARIABLE.PAbReadyToWork();
        }
    }
    
    public void TriggerOnEquipOneWeapon()
    {
        // Exactly one occupied slot starts the abilities; zero or two slots send them FailurePAb.
        if (Weapon01 != null && Weapon02 == null
            ||
            Weapon01 == null && Weapon02 != null)
        {
            TriggerOnOnEquipOneWeapon();
        }
        else
        {
            TriggerOffOnEquipOneWeapon();
        }
    }

    public void TriggerOnFlameDotPerHop(Enemy theEnemyInDot)
    {
        for (int i = 0; i < OnFlameDotPerHopPAbList.Count; i++)
        {
            OnFlameDotPerHopPAbList[i].GetParaByPlayersFlameDot(theEnemyInDot);
            OnFlameDotPerHopPAbList[i].PAbReadyToWork();
        }
    }

    public void TriggerOnFlameDotEnd(Enemy theEnemyInDot)
    {
        for (int i = 0; i < OnFlameDotEndPAbList.Count; i++)
        {
            OnFlameDotEndPAbList[i].GetParaByPlayersFlameDot(theEnemyInDot);
            OnFlameDotEndPAbList[i].PAbReadyToWork();
        }
    }

    protected void TriggerOnOnEquipOneWeapon()
    {
        for (int i = 0; i < OnEquipOneWeaponList.Count; i++)
        {
            OnEquipOneWeaponList[i].PAbReadyToWork();
        }
    }

    protected void TriggerOffOnEquipOneWeapon()
    {
        for (int i = 0; i < OnEquipOneWeaponList.Count; i++)
        {
            OnEquipOneWeaponList[i].FailurePAb();
        }
    }

    public void TriggerOnSummonAM(Automata am)
    {
        // The ability is started before it receives the automaton, the reverse of the order in
        // TriggerOnAmDealDmgPAb.
        for (int i = 0; i < OnSummonAmPAbList.Count; i++)
        {
            OnSummonAmPAbList[i].PAbReadyToWork();
            OnSummonAmPAbList[i].GetParaByRelativeAutomata(am);
        }
    }
    
    public void TriggerOnRecycleAM(Automata am)
    {
        for (int i = 0; i < OnRecycleAmPAbList.Count; i++)
        {
            OnRecycleAmPAbList[i].PAbReadyToWork();
            OnRecycleAmPAbList[i].GetParaByRelativeAutomata(am);
        }
    }

    public void TriggerOnAmDealDmgPAb(Automata am, BasicAvatar targetAva, int causedDmg, Vector3 pos)
    {
        for (int i = 0; i < OnAMDealDmgPAbList.Count; i++)
        {
            OnAMDealDmgPAbList[i].GetParaByRelativeAutomata(am);
            OnAMDealDmgPAbList[i].GetParaByDmgOtherTrigger(targetAva, causedDmg, pos);
            OnAMDealDmgPAbList[i].PAbReadyToWork();
        }
    }

    public void StartOnLastOverHeatPAb(Weapon.BasicWeapon targetWeapon)
    {
        // Continuous abilities follow three calls: Start sends PAbReadyToWork, Stop sends
        // FailurePAb and TotalFailure sends TotalFailureAbility. The full-electricity, charging,
        // keep-firing, moving, static and room-in-battle lists work the same way.
        for (int i = 0; i < InOverHeatPAbList.Count; i++)
        {
            InOverHeatPAbList[i].GetParaByWeaponTrigger(targetWeapon);
            InOverHeatPAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnLastOverHeatPAb()
    {
        for (int i = 0; i < InOverHeatPAbList.Count; i++)
        {
            InOverHeatPAbList[i].FailurePAb();
        }
    }

    public void TotalFailureLastOHPAb()
    {
        for (int i = 0; i < InOverHeatPAbList.Count; i++)
        {
            InOverHeatPAbList[i].TotalFailureAbility();
        }
    }
    
    public void StartOnLastFullElecPAb()
    {
        for (int i = 0; i < InFullElecPAbList.Count; i++)
        {
            InFullElecPAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnFullElecPAb()
    {
        for (int i = 0; i < InFullElecPAbList.Count; i++)
        {
            InFullElecPAbList[i].FailurePAb();
        }
    }
    
    public void TotalFailureOnFullElecPAb()
    {
        for (int i = 0; i < InFullElecPAbList.Count; i++)
        {
            InFullElecPAbList[i].TotalFailureAbility();
        }
    }
    
    public void StartOnWeaponChargePAb()
    {
        for (int i = 0; i < OnWeaponChargePAbList.Count; i++)
        {
            OnWeaponChargePAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnWeaponChargePAb()
    {
        for (int i = 0; i < OnWeaponChargePAbList.Count; i++)
        {
            OnWeaponChargePAbList[i].FailurePAb();
        }
    }

    public void TotalFailureOnWChargePAb()
    {
        for (int i = 0; i < OnWeaponChargePAbList.Count; i++)
        {
            OnWeaponChargePAbList[i].TotalFailureAbility();
        }
    }
    
    #region 开火效果
    public void StartOnWeaponKeepFirePAb()
    {
        for (int i = 0; i < OnWeaponKeepFirePAbList.Count; i++)
        {
            OnWeaponKeepFirePAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopWeaponKeepFirePAb()
    {
        for (int i = 0; i < OnWeaponKeepFirePAbList.Count; i++)
        {
            OnWeaponKeepFirePAbList[i].FailurePAb();
        }
    }
    
    public void TotalFailureOnKeepFirePAb()
    {
        for (int i = 0; i < OnWeaponKeepFirePAbList.Count; i++)
        {
            OnWeaponKeepFirePAbList[i].TotalFailureAbility();
        }
    }
    #endregion
    
    public void StartOnKeepMovingPAb()
    {
        for (int i = 0; i < OnKeepMovingPAbList.Count; i++)
        {
            OnKeepMovingPAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnKeepMovingPAb()
    {
        for (int i = 0; i < OnKeepMovingPAbList.Count; i++)
        {
            OnKeepMovingPAbList[i].FailurePAb();
        }
    }
    
    public void TotalFailureOnKeepMovingPAb()
    {
        for (int i = 0; i < OnKeepMovingPAbList.Count; i++)
        {
            OnKeepMovingPAbList[i].TotalFailureAbility();
        }
    }
    
    public void StartOnKeepStaticPAb()
    {
        for (int i = 0; i < OnKeepStaticPAbList.Count; i++)
        {
            OnKeepStaticPAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnKeepStaticPAb()
    {
        for (int i = 0; i < OnKeepStaticPAbList.Count; i++)
        {
            OnKeepStaticPAbList[i].FailurePAb();
        }
    }
    
    public void TotalFailureOnKeepStaticPAb()
    {
        for (int i = 0; i < OnKeepStaticPAbList.Count; i++)
        {
            OnKeepStaticPAbList[i].TotalFailureAbility();
        }
    }
    
    public void StartOnRoomInBattlePAb()
    {
        for (int i = 0; i < OnMyRoomInBattlePAbList.Count; i++)
        {
            OnMyRoomInBattlePAbList[i].PAbReadyToWork();
        }
    }
    
    public void StopOnRoomInBattlePAb()
    {
        for (int i = 0; i < OnMyRoomInBattlePAbList.Count; i++)
        {
            OnMyRoomInBattlePAbList[i].FailurePAb();
        }
    }
    
    public void TotalFailureOnRoomInBattlePAb()
    {
        for (int i = 0; i < OnMyRoomInBattlePAbList.Count; i++)
        {
            OnMyRoomInBattlePAbList[i].TotalFailureAbility();
        }
    }

    // 被SO表达式调用的逻辑
    // 角色属性效果被动
    // LayerTimesWithProPAb属性增幅属性减益相关逻辑：
    // 添加相应层数但不会被死亡行为打断的PAb
    // 角色自动机数量
    public void AddToLTWPAbByAmNum(LTWPropByCountLayers pab)
    {
        // Count-layer registrations are deduplicated like the trigger lists but are kept out of
        // AllTPAbList.
        if (!LTWPAbListByAmNum.Contains(pab))
        {
            LTWPAbListByAmNum.Add(pab);
        }
    }
    // 护盾数量
    public void AddToLTWPAbByShieldNum(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByShieldNum.Contains(pab))
        {
            LTWPAbListByShieldNum.Add(pab);
        }
    }
    // 角色盔甲值数量
    public void AddToLTWPAbByStructV(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByStructV.Contains(pab))
        {
            LTWPAbListByStructV.Add(pab);
        }
    }
    // 角色击杀敌人数量
    public void AddToLTWPAbByKillEnemy(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByKillEnemy.Contains(pab))
        {
            LTWPAbListByKillEnemy.Add(pab);
        }
    }
    // 角色拥有武器数量
    public void AddToLTWPAbByWeaponNum(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByWeaponNum.Contains(pab))
        {
            LTWPAbListByWeaponNum.Add(pab);
        }
    }
    // 角色查看副武器是否在安全位置
    public void AddToLTWPAbInOneWeapon(LTWPropertyPAb pab)
    {
        if (!LTWPAbListInOneWeapon.Contains(pab))
        {
            LTWPAbListInOneWeapon.Add(pab);
        }
    }
    // 角色无热量时间
    public void AddToLTWPAbByNonOHTime(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByNonOHTime.Contains(pab))
        {
            LTWPAbListByNonOHTime.Add(pab);
        }
    }
    // 角色当前损失热量数值
    public void AddToLTWPAbByCurLostHeat(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByCurLostHeat.Contains(pab))
        {
            LTWPAbListByCurLostHeat.Add(pab);
        }
    }
    // 角色当前电能数值
    public void AddToLTWPAbByCurElecV(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByCurElecV.Contains(pab))
        {
            LTWPAbListByCurElecV.Add(pab);
        }
    }
    // 主动技能强度
    public void AddToLTWPAbByAAbStrength(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByAAbStrength.Contains(pab))
        {
            LTWPAbListByAAbStrength.Add(pab);
        }
    }
    // 角色当前损失电能数值
    public void AddToLTWPAbByCurLostElecV(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByCurLostElecV.Contains(pab))
        {
            LTWPAbListByCurLostElecV.Add(pab);
        }
    }

    // 角色CD机制的PAb
    [HideInInspector]
    public List<BasicPassiveAbility> OnCDPAbList = new List<BasicPassiveAbility>();
    
    // 角色负载百分比机制的PAb
    public void AddToByPayloadPercent(LTWPropByCountLayers pab)
    {
        if (!LTWPAbListByPayloadPercent.Contains(pab))
        {
            LTWPAbListByPayloadPercent.Add(pab);
        }
    }

    // 移除回调
    public void RemoveLTWPAbByAmNum(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByAmNum.Contains(pab))
        {
            LTWPAbListByAmNum.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByShieldNum(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByShieldNum.Contains(pab))
        {
            LTWPAbListByShieldNum.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByStructV(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByStructV.Contains(pab))
        {
            LTWPAbListByStructV.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByKillEnemy(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByKillEnemy.Contains(pab))
        {
            LTWPAbListByKillEnemy.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByWeaponNum(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByWeaponNum.Contains(pab))
        {
            LTWPAbListByWeaponNum.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbInOneWeapon(LTWPropertyPAb pab)
    {
        if (LTWPAbListInOneWeapon.Contains(pab))
        {
            LTWPAbListInOneWeapon.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByNonOHTime(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByNonOHTime.Contains(pab))
        {
            LTWPAbListByNonOHTime.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByCurLostHeat(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByCurLostHeat.Contains(pab))
        {
            LTWPAbListByCurLostHeat.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByCurElecV(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByCurElecV.Contains(pab))
        {
            LTWPAbListByCurElecV.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByAAbStrength(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByAAbStrength.Contains(pab))
        {
            LTWPAbListByAAbStrength.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByCurLostElecV(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByCurLostElecV.Contains(pab))
        {
            LTWPAbListByCurLostElecV.Remove(pab);
        }
    }
    
    public void RemoveLTWPAbByPayloadPercent(LTWPropByCountLayers pab)
    {
        if (LTWPAbListByPayloadPercent.Contains(pab))
        {
            LTWPAbListByPayloadPercent.Remove(pab);
        }
    }
    
    // Trigger逻辑
    public void TriggerLTWPAbByAmNum()
    {
        // Each call asks every layer ability to re-read its counted value, so it belongs after
        // each change to that count.
        for (int i = 0; i < LTWPAbListByAmNum.Count; i++)
        {
            LTWPAbListByAmNum[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByShieldNum()
    {
        for (int i = 0; i < LTWPAbListByShieldNum.Count; i++)
        {
            LTWPAbListByShieldNum[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByStructV()
    {
        for (int i = 0; i < LTWPAbListByStructV.Count; i++)
        {
            LTWPAbListByStructV[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByKillEnemy(BasicAvatar ba)
    {
        // The ba parameter is not passed on to the abilities.
        for (int i = 0; i < LTWPAbListByKillEnemy.Count; i++)
        {
            LTWPAbListByKillEnemy[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByWeaponNum()
    {
        for (int i = 0; i < LTWPAbListByWeaponNum.Count; i++)
        {
            LTWPAbListByWeaponNum[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByNonOHTime()
    {
        for (int i = 0; i < LTWPAbListByNonOHTime.Count; i++)
        {
            LTWPAbListByNonOHTime[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByCurLostHeat()
    {
        for (int i = 0; i < LTWPAbListByCurLostHeat.Count; i++)
        {
            LTWPAbListByCurLostHeat[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByCurElecV()
    {
        for (int i = 0; i < LTWPAbListByCurElecV.Count; i++)
        {
            LTWPAbListByCurElecV[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByAAbStrength()
    {
        for (int i = 0; i < LTWPAbListByAAbStrength.Count; i++)
        {
            LTWPAbListByAAbStrength[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByCurLostElecV()
    {
        for (int i = 0; i < LTWPAbListByCurLostElecV.Count; i++)
        {
            LTWPAbListByCurLostElecV[i].PAbReadyToWork();
        }
    }
    public void TriggerLTWPAbByPayloadPercent()
    {
        for (int i = 0; i < LTWPAbListByPayloadPercent.Count; i++)
        {
            LTWPAbListByPayloadPercent[i].PAbReadyToWork();
        }
    }
    
    // 根据伤害类型执行PAb的逻辑
    // 克制：子弹减伤
    public void AddNewPAbForProBounce(BasicPassiveAbility pab)
    {
        if (!ProBouncePAbList.Contains(pab))
        {
            ProBouncePAbList.Add(pab);
            AllTPAbList.Add(pab);
        }
    }
    // 暗杀：子弹穿透
    public void AddNewPAbForProThrough(BasicPassiveAbility pab)
    {
        if (!ProThroughPAbList.Contains(pab))
        {
            ProThroughPAbList.Add(pab);
            AllTPAbList.Add(pab);
        }
    }
    // 圣骑士：允许武器瞄准激光
    public void AddNewPAbForWeaponAimLaser(BasicPassiveAbility pab)
    {
        if (!WeaponAimLaserList.Contains(pab))
        {
            WeaponAimLaserList.Add(pab);
            AllTPAbList.Add(pab);
            m_AbleWeaponAimLaser = true;
        }
    }
    
    // 移除
    // 克制：子弹减伤
    public void RemovePAbForProBounce(BasicPassiveAbility pab)
    {
        if (ProBouncePAbList.Contains(pab))
        {
            ProBouncePAbList.Remove(pab);
            AllTPAbList.Remove(pab);
        }
    }
    // 暗杀：子弹穿透
    public void RemovePAbForProThrough(BasicPassiveAbility pab)
    {
        if (ProThroughPAbList.Contains(pab))
        {
            ProThroughPAbList.Remove(pab);
            AllTPAbList.Remove(pab);
        }
    }
    // 圣骑士：允许武器瞄准激光
    public void RemovePAbForWeaponAimLaser(BasicPassiveAbility pab)
    {
        if (WeaponAimLaserList.Contains(pab))
        {
            WeaponAimLaserList.Remove(pab);
        }
        // The laser flag turns off only once the last registered ability is removed.
        if (WeaponAimLaserList.Count == 0)
        {
            m_AbleWeaponAimLaser = false;
        }
    }

    // 玩家只装备一把武器时触发，并且当条件解除时会回调
    [HideInInspector]
    public List<BasicPassiveAbility> OnEquipOneWeaponList = new List<BasicPassiveAbility>();
    
    // 角色触发外围 ｜ 离开外围的回调
    public void TriggerOnOutOfCombat()
    {
        OnOutOfCombat?.Invoke();
    }
    
    // 角色触发新事件房间的方法
    public void TriggerOnEnterNewEventRoom()
    {
        OnEnterNewEventRoom?.Invoke();
    }

    // 角色在一个新房间里开始事件
    public void TriggerOnStartEventRoomBattle()
    {
        OnStartEventRoomBattle?.Invoke();
    }

    // 触发获得诅咒状态
    public void TriggerOnGetCurse()
    {
        OnGetCurse?.Invoke();
    }

    // 角色结束游戏
    public void TriggerOnPlayerCompleteGame()
    {
        OnPlayerCompleteGame?.Invoke();
    }
    // 天赋池菜谱扩展部分
    // 打开地图：关闭地图相关
    public void AddPAbForMapToggle(BasicPassiveAbility pab)
    {
        if (!MapToggleList.Contains(pab))
        {
            MapToggleList.Add(pab);
            AllTPAbList.Add(pab);
        }
    }

    public void RemovePAbFroMapToggle(BasicPassiveAbility pab)
    {
        if (MapToggleList.Contains(pab))
        {
            MapToggleList.Remove(pab);
            AllTPAbList.Remove(pab);
        }
    }
    // -------

    public bool AbleToSee = true;
    
    // 隐身状态：根据是否在战斗状态分为可以隐身以及不可隐身
    public void MoveOutRenderSort()
    {
        // Hides by pushing the sort order to -30, turning rendering off and hiding the shadow and
        // weapon HUD; MoveInRenderSort reverses each step with sort order 5.
        AbleToSee = false;
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(-30);
        // 角色游荡环境影随之消失
        ShadowSprite.gameObject.SetActive(false);
        // 武器方向HUD消失
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, gameObject);
    }

    public void MoveInRenderSort()
    {
        AbleToSee = true;
        UpdateSpriteRenderSort(5);
        ToggleRenderSort(true);
        ShadowSprite.gameObject.SetActive(true);
        // 武器方向HUD显示
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, gameObject);
    }

    // 关于残影出现的相关逻辑
    public void SpawnNormalFakeImageOnce(byte originAlpha, float lastTime, bool ifFade)
    {
        // After-images come from the shared component pool and are placed at the player's current
        // position.
        Transform _im = GpCompPool.Spawn(FakePlayerImagePre);
        _im.position = transform.position;
        _im.GetComponent<FakePlayerImage>().AssignNormalProp(originAlpha, lastTime, ifFade);
    }

    public void SpawnColorFakeImageOnce(Color imageColor ,byte originAlpha, float lastTime, bool ifFade)
    {
        Transform _im = GpCompPool.Spawn(FakePlayerImagePre);
        _im.position = transform.position;
        _im.GetComponent<FakePlayerImage>().AssignPureColorProp(imageColor, originAlpha, lastTime, ifFade);
    }

    protected void CheckContinueSpawnFakeImage()
    {
        if (SpawnFakeImageFlag)
        {
            // Continuous images get no properties assigned, unlike the single-shot spawns above.
            m_fakeImagePassedTime += Time.deltaTime;
            if (m_fakeImagePassedTime >= ContinueFakeImageBreakTime)
            {
                m_fakeImagePassedTime = 0f;
                Transform _im = GpCompPool.Spawn(FakePlayerImagePre);
                _im.position = transform.position;
            }
        }
    }

    public void ToggleSpawnFakeImageFlag(GameObject obj, bool toggle)
    {
        // Requesters are tracked by GameObject, so overlapping effects each keep images on until
        // all of them release. Turning on presets the timer to the interval so the first image
        // appears on the next Update.
        if (toggle)
        {
            if (!CallForFakeImageObjList.Contains(obj))
            {
                CallForFakeImageObjList.Add(obj);
            }
        }
        else
        {
            if (CallForFakeImageObjList.Contains(obj))
            {
                CallForFakeImageObjList.Remove(obj);
            }
        }

        if (CallForFakeImageObjList.Count > 0)
        {
            SpawnFakeImageFlag = true;
            m_fakeImagePassedTime = ContinueFakeImageBreakTime;
        }
        else
        {
            SpawnFakeImageFlag = false;
        }
    }

    public void DespawnFakeImage(Transform trans)
    {
        GpCompPool.Despawn(trans);
    }

    // 玩家通用星芒效果
    public void PlayDissHeatEffect()
    {
        GameObject _pre = DissHeatEffectPre;
        Transform _pointTrans = VEffectTrans_Center;
        // The effect is parented to the centre point so it moves with the player.
        Transform effectTrans = SpawnEffectAtSpecificPos(_pre, VEffectTrans_Center.position, TypeOfEffectRenderSort.CoverOwner, true)
            .transform;
        effectTrans.parent = _pointTrans;
    }
    
    // 玩家死亡彩光闪烁
    public void StartRedFlashOnDeath()
    {
        // The same colour goes to armor, engine and the current weapon; StopRedFlashOnDeath clears
        // those three.
        Color32 tempColor = new Color32(254, 0, 27, 255);
        ArmorMode.StartPureColorKeepFlash(tempColor);
        EngineMode.StartPureColorKeepFlash(tempColor);
        if (CurrentWeapon)
        {
            CurrentWeapon.StartPureColorKeepFlash(tempColor);
        }
    }

    public void StopRedFlashOnDeath()
    {
        ArmorMode.StopPureColorKeepFlash();
        EngineMode.StopPureColorKeepFlash();
        if (CurrentWeapon)
        {
            CurrentWeapon.StopPureColorKeepFlash();
        }
    }

    // 玩家扩展受击效果
    // 颜色扩散闪烁机制
    public override void CancleColorFlashOnHited()
    {
        // Stops flashing on both weapon slots, not only on the current weapon that
        // ColorFlashOnHited started.
        base.CancleColorFlashOnHited();
        ArmorMode.StopColorFlashOnHitted();
        EngineMode.StopColorFlashOnHitted();
        if (Weapon01)
        {
            Weapon01.StopColorFlashOnHitted();
        }

        if (Weapon02)
        {
            Weapon02.StopColorFlashOnHitted();
        }
    }

    // 开启Shutdown视觉表现
    public override void EnableShutDownVisionEffect()
    {
        base.EnableShutDownVisionEffect();
        ArmorMode.ToggleShutdownFlash(true);
        EngineMode.ToggleShutdownFlash(true);
        if (Weapon01)
        {
            Weapon01.ToggleShutdownFlash(true);
        }

        if (Weapon02)
        {
            Weapon02.ToggleShutdownFlash(true);
        }
    }
    
    public override void DisableShutDownVisionEffect()
    {
        base.DisableShutDownVisionEffect();
        ArmorMode.ToggleShutdownFlash(false);
        EngineMode.ToggleShutdownFlash(false);
        if (Weapon01)
        {
            Weapon01.ToggleShutdownFlash(false);
        }

        if (Weapon02)
        {
            Weapon02.ToggleShutdownFlash(false);
        }
    }

    // 玩家特殊效果闪烁
    public override void EnableUnstoppableVisionEffect()
    {
        base.EnableUnstoppableVisionEffect();
        ArmorMode.ToggleUnstoppableFlash(true);
        EngineMode.ToggleUnstoppableFlash(true);
        if (Weapon01)
        {
            Weapon01.ToggleUnstoppableFlash(true);
        }

        if (Weapon02)
        {
            Weapon02.ToggleUnstoppableFlash(true);
        }
    }
    
    public override void DisableUnstoppableVisionEffect()
    {
        base.DisableUnstoppableVisionEffect();
        ArmorMode.ToggleUnstoppableFlash(false);
        EngineMode.ToggleUnstoppableFlash(false);
        if (Weapon01)
        {
            Weapon01.ToggleUnstoppableFlash(false);
        }

        if (Weapon02)
        {
            Weapon02.ToggleUnstoppableFlash(false);
        }
    }
    // Player角色隐藏与显示完成回调
    public delegate void OnHideCompleteDelegate();
    public event OnHideCompleteDelegate OnHideCompleteEvent;
    
    public delegate void OnShowCompleteDelegate();
    public event OnShowCompleteDelegate OnShowCompleteEvent;

    public override void HideCharacter()
    {
        // Hiding touches only the current weapon, while ShowCharacter restores both slots.
        base.HideCharacter();
        if (ArmorMode)
        {
            ArmorMode.HideEquip();
        }

        if (EngineMode)
        {
            EngineMode.HideEquip();
        }
        if (CurrentWeapon)
        {
            CurrentWeapon.HideEquip();
        }
    }

    public override void ShowCharacter()
    {
        base.ShowCharacter();
        if (ArmorMode)
        {
            ArmorMode.ShowEquip();
        }

        if (EngineMode)
        {
            EngineMode.ShowEquip();
        }

        if (Weapon01)
        {
            Weapon01.ShowEquip();
        }

        if (Weapon02)
        {
            Weapon02.ShowEquip();
        }
    }
    
    public override void HideCharacter(float time)
    {
        base.HideCharacter(time);
        if (ArmorMode)
        {
            ArmorMode.HideEquip(time);
        }

        if (EngineMode)
        {
            EngineMode.HideEquip(time);
        }
        if (CurrentWeapon)
        {
            CurrentWeapon.HideEquip(time);
        }
    }

    public override void ShowCharacter(float time)
    {
        base.ShowCharacter(time);
        if (ArmorMode)
        {
            ArmorMode.ShowEquip(time);
        }

        if (EngineMode)
        {
            EngineMode.ShowEquip(time);
        }

        if (Weapon01)
        {
            Weapon01.ShowEquip(time);
        }

        if (Weapon02)
        {
            Weapon02.ShowEquip(time);
        }
    }

    public void TriggerOnHideCompleteEvent()
    {
        // Handlers are one-shot: the event is cleared after firing, so a subscriber must subscribe
        // again for the next hide.
        if (OnHideCompleteEvent != null)
        {
            OnHideCompleteEvent();
            OnHideCompleteEvent = null;
        }
    }

    public void TriggerOnShowCompleteEvent()
    {
        if (OnShowCompleteEvent != null)
        {
            OnShowCompleteEvent();
            OnShowCompleteEvent = null;
        }
    }

    public void PlayWeaponTransformSound()
    {
        // Only one transform sound plays at a time. Random.Range with int arguments excludes the
        // upper bound, so the index stays inside the list.
        StopWeaponTransformSound();
        
        int randomIndex = UnityEngine.Random.Range(0, WeaponTransSoundPreList.Count);
        m_TransSoundEffect = AudioManager.PlaySoundEffectWithOverride(
            WeaponTransSoundPreList[randomIndex], transform.position);
    }

    public void StopWeaponTransformSound()
    {
        if (m_TransSoundEffect)
        {
            m_TransSoundEffect.StopAndDespawnSFX();
            m_TransSoundEffect = null;
        }
    }

    public void PlayOverHeatSound()
    {
        AudioManager.PlaySoundEffectWithOverride(OverHeatSoundPre, transform.position);
    }
    
    public void PlayDissHeatSound()
    {
        AudioManager.PlaySoundEffectWithOverride(DissHeatSoundPre, transform.position);
    }

    public void StopMovingSE()
    {
        if (EngineMode)
        {
            EngineMode.EndMoveSE();
        }
    }

    // 角色进入一个全新的房间后执行
    public override void TransToRoom(DungeonRoom room)
    {
        base.TransToRoom(room);
        // An unexplored room is marked on first entry only.
        if (!room.HasBeenExplored)
        {
            // 当进入这个房间后将其置为已被探索状态
            room.OnPlayerEnterRoom();
        }
    }

    public override void AssignNewPosition(Vector3 pos)
    {
        // The automata manager moves to the player before the automata are gathered around it.
        base.AssignNewPosition(pos);
        AMManager.transform.position = transform.position;
        PlaceAllAmBackToPlayer();
    }

    // 属性面板显示用的数值文本
    public List<string> UpdatePropertytoPass()
    {
        // Returns 14 strings in a fixed order that the panel reads by position. Without a weapon,
        // weapon stats become "--" and crit chance falls back to the player's own value.
        List<string> propTextList = new List<string>();
        propTextList.Add(EngineMode.CurMoveSpeed.ToString("F2"));
        propTextList.Add((ArmorMode.CurDmgVoidRate * 100f).ToString("F1") + "%");
        if (CurrentWeapon)
        {
            propTextList.Add(CurrentWeapon.CurDamage.ToString());
            propTextList.Add(CurrentWeapon.CurAtkSpeed.ToString());
            propTextList.Add((CurrentWeapon.CurCritChance * 100f).ToString("F1") + "%");
            propTextList.Add((CurCritDmg * 100f).ToString("F0") + "%");
            propTextList.Add(CurrentWeapon.CurHeatIncrease.ToString());
            propTextList.Add(CurrentWeapon.CurOverHeatTime.ToString());
            propTextList.Add(CurWRotateSpeed.ToString());
        }
        else
        {
            propTextList.Add("--");
            propTextList.Add("--");
            propTextList.Add((CurCritChance * 100f).ToString("F1") + "%");
            propTextList.Add((CurCritDmg * 100f).ToString("F0") + "%");
            propTextList.Add("--");
            propTextList.Add("--");
            propTextList.Add("--");
        }
        propTextList.Add(CurElecRecover.ToString());
        propTextList.Add(CurAAbStrength.ToString());
        propTextList.Add((MoveSpeedPunishRate * 100f).ToString("F1") + "%");
        propTextList.Add((CurActDissHeatRate * 100f).ToString("F1") + "%");
        propTextList.Add(CurActDissHeatCD.ToString());
        return propTextList;
    }

    // 角色离开当前房间时通知各部件
    public void OnPlayerLeaveCurRoom()
    {
        // Notifies each occupied part; empty slots are skipped.
        if (ArmorMode)
        {
            ArmorMode.OnPlayerLeaveCurRoom();
        }
        if (CoreMode)
        {
            CoreMode.OnPlayerLeaveCurRoom();
        }
        if (EngineMode)
        {
            EngineMode.OnPlayerLeaveCurRoom();
        }
        if (Weapon01)
        {
            Weapon01.OnPlayerLeaveCurRoom();
        }
        if (Weapon02)
        {
            Weapon02.OnPlayerLeaveCurRoom();
        }
    }
}
