/*
 * Drives a pooled 2D projectile from spawn to recycle. A launcher (weapon, enemy, body equipment,
 * automata, ability action, trap or parent projectile) calls one of the InitData methods, which
 * pull damage, speed, lifetime, crit and knockback from the owner, set the camp and target layers,
 * roll a crit and run a spawn-point overlap check. Each FixedUpdate then resolves trigger-based
 * wall bounces, counts lifetime and moves the projectile freely, along a tracking turn, or by
 * raycasts that handle walls, avatars, breakables and hostile projectiles ahead of it. Hits fan
 * out to configurable action lists and to passive abilities on the projectile and its owner.
 * EnterTheEndOfPro is the main exit: it waits for trails or a "Bloom" disappear animation, then
 * OnRecycle resets per-life state and returns the instance to its SpawnPool, whose despawn
 * callback clears the owner links.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using PathologicalGames;
using static UnityEngine.UI.GridLayoutGroup;

namespace Projectile
{
    /// <summary>
    /// Instances are pooled and reused, so any per-life field has to be reset in OnRecycle or
    /// OnDespawned; inspector fields that are changed at runtime, such as CanThrough for melee
    /// projectiles, stay changed on the reused instance.
    /// </summary>
    public class BasicProjectile : MonoBehaviour
    {
        #region Type
        /// <summary>
        /// AssignProjectileCamp turns the camp into TargetLayer: PlayerPro targets layer 12,
        /// EnemyPro layers 10 and 15, and Unallied all three; Null leaves TargetLayer as it was.
        /// </summary>
        public enum CampOfProjectile
        {
            Null,
            PlayerPro,
            EnemyPro,
            Unallied
        }

        public enum StateOfProSpawn
        {
            Despawned,
            Spawned
        }
        //伤害等级类型
        public enum LvOfHurtToHostilePro
        {
            /// <summary>
            /// Null turns off every hostile-projectile check; Lv1 and Lv2 are handled the same way
            /// by the hit code in this class, and both allow destroying bullets of another camp.
            /// </summary>
            Null,
            Lv1, //Ⅰ级可以造成类似导弹、反弹镭射同级摧毁
            Lv2, //Ⅱ级可以造成类似炸弹模组同级摧毁
        }

        //造成伤害类型
        public enum TypeOfDamage
        {
            Normal,
            ToStruct,
            ToShield
        }

        //发射物移动法则
        public enum TypeOfProSelfMove
        {
            /// <summary>
            /// BanSelfMove makes ProjectileMovement return before any movement, tracking or ray
            /// detection.
            /// </summary>
            FreeSelfMove,
            BanSelfMove
        }


        /// <summary>
        /// Tells UpdateProDmgByRate and UpdateProSpdByRate whether to add the given rate to the
        /// accumulated multiplier or subtract it.
        /// </summary>
        public enum TypeOfProExtraRate
        {
            Increase,
            Reduce
        }

        //击退方向类型
        public enum TypeOfHitBackVec
        {
            /// <summary>
            /// Read by ExecuteOnceForceMove. ProTowardVec pushes along the projectile's facing,
            /// BloomVec pushes away from the projectile and SuckVec toward it, HVVec pushes along
            /// the dominant axis of the away vector, and VerVec and HorVec push along a single
            /// axis.
            /// </summary>
            ProTowardVec,
            BloomVec,
            HVVec,
            SuckVec,
            VerVec,
            HorVec,
        }

        //行为限制类型(击退时的行为限制)
        public enum LevelOfHitBehavLim
        {
            None,
            Lv1,
            Lv2,
        }

        /// <summary>
        /// Naturally fires the recycle passives in GeneralFuncOnProLifeEnd; BeEliminated, used when
        /// another projectile destroys this one, skips them.
        /// </summary>
        public enum TypeOfProEndLife
        {
            Naturally,
            BeEliminated
        }

        /// <summary>
        /// Chooses which owner object supplies render order, local passives and hit callbacks. Each
        /// InitData method sets it, and it can differ from the class of RelativeAvatar.
        /// </summary>
        public enum TypeOfOwner
        {
            Weapon,
            Avatar,
            BodyEquipment,
            PAbAct,
            Trap
        }
        /// <summary>
        /// ByTime ends the projectile once m_lifeTimer reaches CurProLifeTime; ByMechanical leaves
        /// the end to hits, animation events or other callers.
        /// </summary>
        public enum TypeOfLifeTime
        {
            ByTime,
            ByMechanical
        }

        /// <summary>
        /// MeleeRange projectiles are forced to pierce, ignore terrain, hit each avatar once per
        /// life unless the impact lists are cleared, and are never destroyed by hostile-projectile
        /// checks. Bullet ones stop on terrain and are ended when spawned inside an obstacle.
        /// </summary>
        public enum TypeOfProjectile
        {
            Bullet,
            MeleeRange
        }

        /// <summary>
        /// ChangeSort maps these to sorting order 500, sorting order 0, and the base order plus
        /// one.
        /// </summary>
        public enum TypeOfEffectRenderSort
        {
            AtTop,
            AtBottom,
            CoverOwner
        }

        /// <summary>
        /// Set once in InitColliderStuff from the type of MyNormalCollider, so AssignColliderRadius
        /// knows which cast to use.
        /// </summary>
        protected enum EColliderType
        {
            UNDEFINED,
            CAPSULE,
            SPHERE,
            BOX
        }
        #endregion

        #region Event

        /// <summary>
        /// Raised by ToggleProCollision after MyNormalCollider has been enabled or disabled; the
        /// close event fires after the impact bookkeeping has been cleared.
        /// </summary>
        public delegate void OpenCollisionHandle();
        public event OpenCollisionHandle OnOpenCollisionEvent;

        public delegate void CloseCollisionHandle();
        public event CloseCollisionHandle OnCloseCollisionEvent;
        #endregion

        #region Member

        /// <summary>
        /// Subscribers receive this projectile when it is despawned. Both TriggerOnDespawnRR and
        /// OnDespawned drop all subscribers after one call, so each registration fires at most
        /// once.
        /// </summary>
        public delegate void OnDespawnRemoveRelationHandle(BasicProjectile bp);
        public event OnDespawnRemoveRelationHandle OnDespawnRR;
        public void TriggerOnDespawnRR()
        {
            if (OnDespawnRR != null)
            {
                OnDespawnRR(this);
                OnDespawnRR = null;
            }    
        }

        [HideInInspector] public bool IsChargePro = false;

        //可对敌对发射物造成伤害时的等级（fix）
        [Tooltip("对敌对发射物造成伤害的等级")] public LvOfHurtToHostilePro HurtHostileProLv = LvOfHurtToHostilePro.Null;
        /// <summary>
        /// Spawned between OnSpawned and OnDespawned. AssignTrackData only starts tracking, and
        /// OnRecycle and DelayDespawnPro only despawn, while the state is Spawned, which keeps a
        /// recycled instance from being despawned a second time.
        /// </summary>
        public StateOfProSpawn ProSpawnState = StateOfProSpawn.Despawned;

        public CampOfProjectile ProjectileCamp = CampOfProjectile.Null;

        /// <summary>
        /// Read by the enemy, body equipment, automata and ability init paths to replace the camp
        /// with Unallied; the weapon, trap and explosion init paths ignore it.
        /// </summary>
        [Tooltip("是否强制修正为对所有可伤害对象能造成伤害")] public bool ForceToSetUnallied = false;

        [Tooltip("发射物当前类型")] public TypeOfProjectile ProjectileType = TypeOfProjectile.Bullet;

        [Tooltip("是否是激光型Pro")] public bool IsLaserRayPro = false;

        /// <summary>
        /// When set, OnTriggerEnter and OnTriggerExit only count colliders on layer 19, and they
        /// judge the target layer by the layer of the avatar the collider belongs to instead of the
        /// collider's own layer.
        /// </summary>
        [Tooltip("是否给予BasePoint判定")] public bool IfJudgeByBasePoint = false;

        [Tooltip("是否可被强制位移(固有属性)")] public bool CanBeForcedToMove = false;

        public TypeOfProSelfMove ProSelfMovePermit = TypeOfProSelfMove.FreeSelfMove;

        [Tooltip("生命周期类型")] public TypeOfLifeTime LifeTimeType = TypeOfLifeTime.ByTime;
        /// <summary>
        /// Inspector value of ProSelfMovePermit, captured at spawn or when the delayed toggle
        /// fires, and written back in OnDespawned so a toggled permit does not carry over into the
        /// next use of the pooled instance.
        /// </summary>
        protected TypeOfProSelfMove m_OriMovePermit = TypeOfProSelfMove.FreeSelfMove;


        public bool IsCritThisTime { get { return m_CritThisTime; } }
        /// <summary>
        /// True when the launching weapon reported OverHeat at init time, either directly or
        /// through a parent projectile's weapon.
        /// </summary>
        public bool SpawnWithOverHeat { get; protected set; }

        [HideInInspector]
        public bool IfTriggerProHitPAb = true;

        protected bool m_isRequCamShake = false;

        /// <summary>
        /// Bit mask of avatar layers this projectile damages, built by AssignProjectileCamp. Hit
        /// code accepts a layer L only when (1 &lt;&lt; L) &amp; TargetLayer.value equals 1
        /// &lt;&lt; L.
        /// </summary>
        [HideInInspector]
        public LayerMask TargetLayer;

        [Tooltip("状态机")] public Animator ProjectileAnim;

        [Tooltip("图片")] public GameObject MySprite;

        [Tooltip("是否强制不执行根据发射者调整层级的行为")] public bool OverrideTypeSortOrder = false;

        /// <summary>
        /// Any value other than -1 starts DelyChangeMovePermit on spawn, which flips
        /// ProSelfMovePermit after that many seconds.
        /// </summary>
        [Tooltip("延迟触发移动许可变更（-1则不变更）")] public float DelyChangeMovePermitTime = -1;

        [Header("弹射")]
        [Tooltip("该发射物本身是否可弹射")] public bool CanBounce = false;

        /// <summary>
        /// Granted through ToggleProBounceByOutside and only kept when CanBeChangedBounce is set;
        /// either this flag or CanBounce turns on reflection.
        /// </summary>
        [HideInInspector] public bool BouncePermitByOutside = false;

        [Tooltip("该发射物是否可被转变成反弹")] public bool CanBeChangedBounce = true;

        /// <summary>
        /// Raised to at least 1 on spawn and copied into CurMaxBounceTimes; AssginBounceEffect can
        /// later change the current budget, up to 4.
        /// </summary>
        [Tooltip("原始最大弹跳次数")] public int OriMaxBounceTimes = 1;
        [HideInInspector] public int CurMaxBounceTimes = 1;

        /// <summary>
        /// Bounces used in this life. PassiveBounce adds one, corner cases in ObsReflect add two,
        /// and OnSpawned and OnRecycle reset it.
        /// </summary>
        protected int m_currentBounceTimes = 0;

        [Header("穿透")]
        [Tooltip("发射物本身是否可穿透目标")] public bool CanThrough = false;

        [HideInInspector] public bool ThroughPermitByOutside = false;

        [Tooltip("发射物本身是否可被转变成穿透型")] public bool CanBeChangedThrough;

        [Header("追踪")]
        [Tooltip("本身是否可跟踪")] public bool CanTrack = false;

        /// <summary>
        /// Only honoured in the non-ray movement branch: the projectile stays still until
        /// DelayTrackTimer sets m_canStartTrack, and again after a timed track has expired.
        /// </summary>
        [Tooltip("仅追踪生效期间移动")] public bool MoveOnlyWhenTrack = false;
        /// <summary>
        /// Adds the swinging m_CircusAngle to the turn rate in UpdateDirectionFoTrack, so the turn
        /// rate varies around its base value.
        /// </summary>
        [Tooltip("")] public bool CircusTrack = false;

        [Tooltip("接近阶段是否开始减速")] public bool ReduceSpdWhenArrive = false;

        [Tooltip("减速开始距离")] public float ReduceSpdStartDis = 3f;

        [Tooltip("追踪转向速度（角度）")] public float TrackRotateSpd = 120f;
        /// <summary>
        /// Seconds over which the turn rate ramps from TrackRotateSpd to 1.4 times that value. With
        /// 120 degrees per second the rate is 144 after one second and stays at 168 from two
        /// seconds on.
        /// </summary>
        protected float m_TrackASpdChangeTime = 2f; //2320时新增，防止开始时角度差较大导致转向半径变化过大

        /// <summary>
        /// When assigned, tracking rotates this child instead of the root, and non-ray movement
        /// follows its right vector, so the sprite keeps its facing while the path curves.
        /// </summary>
        [Tooltip("维持追踪期间发射物朝向不变情况下，用于存储移动朝向信息的Transform")] public Transform SubNodeForTrackDirection = null;

        [HideInInspector] public bool TrackPermitByOutside = false;

        [Tooltip("本身是否可被转变成跟踪型")] public bool CanBeChangedTrack;


        protected float m_TrackRotSpdBackup;

        /// <summary>
        /// Written by AssignTrackData. DelayTrackTimer waits TrackDelayTime before tracking starts
        /// and, for the four-argument overload, stops it TrackMaxLastTime seconds later.
        /// </summary>
        [HideInInspector] public float TrackDelayTime = 0;
        [HideInInspector] public float TrackMaxLastTime = 0;
        protected float m_TrackCurTime = 0;
        protected float m_TrackTimer = 0;
        /// <summary>
        /// Gate for UpdateTrackTowardVec and for MoveOnlyWhenTrack; only DelayTrackTimer sets it to
        /// true.
        /// </summary>
        protected bool m_canStartTrack = false;

        /// <summary>
        /// m_OffsetParam is the direction (-1, 0 or 1) in which m_CircusAngle currently moves, and
        /// m_OriCircusAngle is its starting value, whose magnitude bounds the swing.
        /// </summary>
        protected float m_CircusAngle;
        protected int m_OffsetParam;
        protected float m_OriCircusAngle;
        protected bool m_ReachTheBoundary;

        [HideInInspector]
        public Transform CurTrackObj = null;

        [HideInInspector]
        public BasicAvatar CurTrackAva = null;


        /// <summary>
        /// The three avatar-hit lists split hits by layer. TriggerByHitTargetLayerList fires for
        /// target-layer hits, TriggerByHitSelfLayerList fires for owner-layer hits when
        /// CheckOwnerLayer is on, and the combined list fires for both. OnSpawned calls
        /// InitProAction on each entry, and only entries whose WorkFlag is set are run.
        /// </summary>
        [Tooltip("击中目标层级物体时调用")]
        public List<BasicProAction> TriggerByHitTargetLayerList = new List<BasicProAction>();

        [Tooltip("击中自身层级物体时调用")]
        public List<BasicProAction> TriggerByHitSelfLayerList = new List<BasicProAction>();

        [Tooltip("击中目标及自身层级物体时调用")]
        public List<BasicProAction> TriggerByHitTargetAndSelfLayerList = new List<BasicProAction>();


        [Tooltip("击中掩体时调用")]
        public List<BasicProHitBunkerAction> TriggerByHitBunkerList = new List<BasicProHitBunkerAction>();
        #region ActOnUpdate
        /// <summary>
        /// Each entry whose WorkFlag is set runs OnUpdateBegin at the start of every Update while
        /// IsWorking is true.
        /// </summary>
        [Tooltip("Update方法工作前调用")]
        public List<ProActOnUpdateBegin> TriggerOnUpdateBegin = new List<ProActOnUpdateBegin>();
        #endregion

        [Header("击中判定action 和 被动")]
        [Tooltip("是否强制要求检测拥有者层级")] public bool CheckOwnerLayer = false;

        /// <summary>
        /// Copied into CanJudgeTrigger on spawn; OnAtkJudgeStart and OnAtkJudgeEnd then open and
        /// close the window in which trigger hits count.
        /// </summary>
        [Tooltip("是否一生成就可进行攻击判定")]
        public bool IfCanJudgeTriggerOnSpawned = true;

        [HideInInspector]
        public bool CanJudgeTrigger = true;

        /// <summary>
        /// Only consulted for owner-layer hits, where the owner avatar itself is skipped when this
        /// is set.
        /// </summary>
        [Tooltip("")]
        public bool IgnoreAvaOwner = false;

        /// <summary>
        /// The four local passive lists are bound to the owner in ActiveLocalPrefabTPAb
        /// (RelativeAvatar, or RelativeTrap for trap owners) and fired by the matching Trigger
        /// methods near the end of the class.
        /// </summary>
        [Tooltip("当击中敌人时触发的本地被动")]
        public List<BasicPassiveAbility> OnHitLocalPAbList = new List<BasicPassiveAbility>();

        [Tooltip("击中目标或障碍物的本地被动")]
        public List<BasicPassiveAbility> OnHitAandOLocalPAbList = new List<BasicPassiveAbility>();

        [Tooltip("发射物回收时的本地被动")]
        public List<BasicPassiveAbility> OnProRecyclePAbList = new List<BasicPassiveAbility>();

        [Tooltip("当对敌人造成伤害时的本地被动")]
        public List<BasicPassiveAbility> OnDmgAvaLocPAbList = new List<BasicPassiveAbility>();

        #region DataInheritanceZone

        //====前缀为Ori的为原型数据，由武器、Avatar或发射器预赋值
        //========Ori数据赋值后，会产生Cur数据，一些情况下会对Cur数据中的某些属性进行修正
        [Tooltip("单发伤害")]
        public int ExtraOriDmg;
        /// <summary>
        /// Damage actually dealt. It starts equal to OriProDamage and may be multiplied by a crit
        /// roll and by UpdateProDmgByRate; only the latter clamps it to the owner's damage limits.
        /// </summary>
        [HideInInspector]
        public int CurProDmg = 0;
        /// <summary>
        /// Base damage read from the owner during init; ProjectileDamage exposes this value, not
        /// CurProDmg.
        /// </summary>
        protected int OriProDamage;

        [Tooltip("发射物速度")]
        public float ExtraOriProSpd;
        /// <summary>
        /// Units per second along the facing. Movement multiplies it by fixedDeltaTime and
        /// m_TimeScaleParam. The rocket effect, the arrival slowdown and the end-of-life decay
        /// change it.
        /// </summary>
        [HideInInspector]
        public float CurProSpd = 0;
        protected float OriProSpeed;

        [Tooltip("发射物时长")]
        public float ExtraOriProLifeTime;
        protected float CurProLifeTime;

        [Tooltip("热量增量")]
        public float ExtraOriHeatIncreaseV = 0f;

        [Tooltip("暴击几率")]
        public float ExtraOriCritChance;

        [Tooltip("额外暴击伤害")]
        public float ExtraOriCritDmgRate = 0f;
        protected float CurCritChance;

        [Tooltip("精准度")]
        public float ExtraOriAccuracy;

        [Tooltip("击退力度")]
        public float ExtraOriHitForceV;
        protected float CurHitForceV;

        [Tooltip("击退时间")]
        public float ExtraOriHitTime;
        protected float CurHitBackTime;

        protected int tempProDmg;
        protected float tempProSpd;
        protected float tempProLifeTime;

        /// <summary>
        /// Passed unchanged to StartHitBackForceMove with every knockback.
        /// </summary>
        [SerializeField][Tooltip("击倒值")]
        protected int m_ExtraHitDownValue;

        //表征额外伤害类型，是否为真实伤害（无视防护与闪避）【暂时未使用】
        [Tooltip("伤害类型，是否直接对结构值造成伤害")]
        public TypeOfDamage DamageType = TypeOfDamage.Normal;

        #endregion
        /// <summary>
        /// Result of the last crit roll; explosion projectiles copy it from their parent instead of
        /// rolling.
        /// </summary>
        protected bool m_CritThisTime = false;


        [Tooltip("击退方向类型")]public TypeOfHitBackVec HitBackVecType = TypeOfHitBackVec.ProTowardVec;

        [Tooltip("击退的行为限制debuff的等级")] public LevelOfHitBehavLim HitBehavLimLevel = LevelOfHitBehavLim.None;

        /// <summary>
        /// Used only by the body-equipment, ability and explosion init paths: knockback equals the
        /// base value times HitBackParamMu plus HitBackParamPlus, before the cap of 400.
        /// </summary>
        [Tooltip("击退加法参数")] public float HitBackParamPlus = 0f;

        [Tooltip("击退乘法参数")] public float HitBackParamMu = 0.5f;

        //允许被伤害的判定条件
        [Tooltip("子弹能造成伤害的角色类型")]
        protected string m_targetTag = null;

        /// <summary>
        /// Set through IgnoreCollider. OnTriggerEnter skips target hits on exactly this collider,
        /// and OnRecycle clears it.
        /// </summary>
        [Tooltip("需要忽略的碰撞器")]
        protected Collider m_ignoreCollider;
        /// <summary>
        /// Avatar skipped by every hit path, trigger and ray alike; OnRecycle clears it.
        /// </summary>
        public BasicAvatar IgnoredAva = null;

        /// <summary>
        /// Together with DisappearAnim, limits the "Bloom" animation to lifetime expiry, so ends
        /// caused by hits recycle at once.
        /// </summary>
        [Tooltip("消失动画是否只用于声明周期结束")]public bool DisAnimOnly4Life = false;

        [Tooltip("是否强制允许消失动画播放")]public bool Force2PlayDisAnim = false;

        /// <summary>
        /// While the projectile is ending, speed is multiplied by (1 - SpdRedParam) at each step
        /// instead of dropping to zero. With speed 20 and SpdRedParam 0.1 the next values are 18,
        /// 16.2 and so on.
        /// </summary>
        [Tooltip("消失时是否按速度衰减方式保持位移（只针对正常生命周期结束时的消失方式）")] public bool DisWithMoving = false;

        [Tooltip("速度衰减参数")] public float SpdRedParam;

        /// <summary>
        /// Only grows while IsWorking is true; OnRecycle resets it.
        /// </summary>
        protected float m_lifeTimer;//弹体当前时间
        protected TrailRenderer m_trailRenderer;

        /// <summary>
        /// Owner links set by the InitData methods and cleared in OnDespawned. Render order,
        /// passives and the knockback source read whichever link OwnerType selects.
        /// </summary>
        [HideInInspector]
        public Weapon.BasicWeapon RelativeWeapon;

        [HideInInspector]
        public BasicAvatar RelativeAvatar;

        [HideInInspector]
        public BodyEquipment RelativeBodyEq;

        [HideInInspector]
        public BasicTrap RelativeTrap;


        /// <summary>
        /// Launch actions that fired this projectile. Only RelaPAbLaunchAct is read in this class,
        /// by the PAbAct branches of the owner passive triggers; explosion projectiles copy the
        /// others from their parent.
        /// </summary>
        [HideInInspector]
        public AbActLaunchProjectile RelaPAbLaunchAct;

        [HideInInspector]
        public AbActWeaponLaunchPro RelaWLaunchAct;

        [HideInInspector]
        public AbActBodyEqLaunchPro RelaBELaunchAct;

        [HideInInspector]
        public AbActEnemyLaunchPro RelaEnemyLaunchAct;

        [HideInInspector]
        public AbActAmLaunchPro RelaAmLaunchAct;

        [HideInInspector]
        public AbActTrapLaunchProjectile RelaTrapLaunchAct;

        [HideInInspector]
        public TypeOfOwner OwnerType = TypeOfOwner.Weapon;

        /// <summary>
        /// Pool that spawned this instance, stored in OnSpawned; OnRecycle hands the transform back
        /// to it.
        /// </summary>
        protected SpawnPool m_MySpawnPool;

        protected bool m_hasInitAnimEvent = false;
        protected EColliderType m_ColliderType = EColliderType.UNDEFINED;

        /// <summary>
        /// The last entry of ProjCollList, chosen in InitColliderStuff. ToggleProCollision and
        /// AssignColliderRadius act only on this collider.
        /// </summary>
        [HideInInspector]
        public Collider MyNormalCollider;

        [Tooltip("开始时的一次性音效Pre")]
        public GameObject OnceSFXPreOnSpawn;
        protected SoundEffectObj OnceSFXOnSpawn;

        [Header("发射物特殊属性相关")]
        protected SpawnPool m_GPComponentPool;

        [Tooltip("击中目标层对象特效")] public GameObject HitTargetObjEffectPre;
        [Tooltip("击中障碍物特效")] public GameObject HitObsEffectPre;

        [Tooltip("尾迹用粒子发射器预组件（该组件用于生成式")]
        public GameObject TrailParticleObj;

        [Tooltip("粒子发射器位置")] public Transform ParticleTrackingPosition;

        /// <summary>
        /// When set, spawn starts the trail, and the end of the projectile waits TrailExistTime in
        /// DelayDespawnPro so the trail can fade before recycling.
        /// </summary>
        [Tooltip("是否存在尾迹")] public bool HasTrailRender = false;
        [Tooltip("尾迹持续时间")] public float TrailExistTime = 0f;

        //The Transform For this instance in active game
        [HideInInspector]
        public Transform CurrentTrailObj;

        //The Particle Group
        protected ProTrailObj m_ProTrailObj;

        //独立特效动画
        [Tooltip("额外的独立特效prefab")]
        public GameObject IndieEffectAnimPre = null;

        /// <summary>
        /// Collider that ObsReflect has just found by raycast and added on its own. OnTriggerEnter
        /// ignores one enter from it within a physics step of NonEffectColliderAddTime, so the same
        /// wall is not listed twice.
        /// </summary>
        public Collider NonEffectCollider;
        public float NonEffectColliderAddTime;

        //击中音效
        [Tooltip("通用击中音效质感类型")]public AudioManager.ProTypeOfProHit HitTargetSETexture;

        [Header("击中音效")]
        [Tooltip("是否采用通用击中音效")] public bool IfUseGeneralHitSFX = true;

        protected SpawnPool m_AudioPool;

        [Tooltip("特制击中音效Prefab")]public GameObject SpecificHitSFXPre;

        //音效(环境音效)
        [Tooltip("循环音效开启延迟")]
        public float LoopSEDely = 0f;

        [Tooltip("循环音效Prefab")]
        public GameObject LifeLoopSFXPre;

        [HideInInspector]
        public SoundEffectObj LifeLoopSFX;

        /// <summary>
        /// Colliders with the time they were recorded. OnTriggerStay ends the projectile when any
        /// entry is older than 0.2 seconds, and OnTriggerExit removes entries.
        /// </summary>
        protected Dictionary<Collider, float> m_ImpactList = new Dictionary<Collider, float>();
        /// <summary>
        /// Avatars already hit. Melee projectiles add every avatar they hit, so each one is hit
        /// once per life; owner-layer hits are recorded for every projectile type.
        /// </summary>
        [HideInInspector]
        public List<BasicAvatar> m_ImpactChar = new List<BasicAvatar>();
        /// <summary>
        /// Bunkers a melee projectile has already struck; an entry blocks further bunker hits until
        /// CleanImpactInfo or recycle clears the list.
        /// </summary>
        protected List<GameObject> m_ImpactBunkerList = new List<GameObject>();
        /// <summary>
        /// Counts how many of an avatar's colliders currently overlap this projectile. The first
        /// enter produces the hit, later enters only raise the count, and OnTriggerExit removes the
        /// avatar when the count returns to zero, so an avatar with several colliders is hit once
        /// per overlap.
        /// </summary>
        protected Dictionary<BasicAvatar, int> m_ImpactState = new Dictionary<BasicAvatar, int>();

        //渲染层级控制
        /// <summary>
        /// 粒子对象是否与帧动画或角色绑定渲染层级
        /// </summary>
        protected bool IfSyncRenderSortWithAnObj = false;

        /// <summary>
        /// 用于绑定渲染层级的目标对象
        /// </summary>
        protected BasicObj SyncRenderSortObj = null;

        protected EffectAnimObj.TypeOfSyncWithObjSort SyncRSortType;
        #endregion

        /// <summary>
        /// Master switch checked by Update, movement, lifetime, trigger handling and the ray hit
        /// handlers. The end sequence clears it, and ray bounces clear it for one frame.
        /// </summary>
        [HideInInspector]
        public bool IsWorking = true;
        [HideInInspector]
        public bool CanMove = true;

        /// <summary>
        /// Normal and frame of the last trigger-based bounce. A second bounce on the same normal
        /// within two frames clears ColliderList instead of reflecting again, so the projectile
        /// does not turn back into the wall.
        /// </summary>
        protected Vector3 m_LastNormal = Vector3.zero;
        protected long m_LastImpactFrame = -1;

        /// <summary>
        /// Makes EnterTheEndOfPro and GeneralFuncOnProLifeEnd run once per life; OnSpawned clears
        /// it.
        /// </summary>
        protected bool HasEnterTheEndOfPro = false;

        [Tooltip("发射时是否需要被矫正朝向")] public bool NeedToCorrectToward = true;

        //障碍物反弹相关
        [Tooltip("障碍物反弹层级")]
        public LayerMask ReflectionLayer;
        /// <summary>
        /// Candidate colliders. SwitchCollider enables exactly one of them by index, and
        /// DisableAllJudgement turns all of them off.
        /// </summary>
        [Tooltip("发射物碰撞体组")] public List<Collider> ProjCollList;

        /// <summary>
        /// Terrain colliders entered since the last step by a bouncing, non-ray projectile.
        /// ObsReflect works out the reflection from how many there are and how their centres line
        /// up, then empties the list.
        /// </summary>
        [HideInInspector]
        public List<Collider> ColliderList = new List<Collider>();

        //状态机相关
        [HideInInspector]
        public AnimatorStateInfo ProjAnimStateInfo;
        /// <summary>
        /// Set by SetAsSpawnInObs. A flagged Bullet does not move and is ended after two frames
        /// unless SetAsNotSpawnInObs clears the flag first.
        /// </summary>
        [HideInInspector] public bool SpawnInObsFlag = false;
        protected Coroutine EndProCoro_SpawnInObs = null;


        protected Coroutine m_CoroSpdCoro;

        #region  Follow Special
        protected bool m_IfFollowATrans = false;
        protected Transform m_targetFollowTrans;
        protected Vector3 m_FollowRelativeVec;

        protected bool m_IfSyncTowardATrans = false;
        protected Transform m_syncTowardTargetTrans;

        #endregion

        [HideInInspector]
        public SpriteRenderer MySpriteRenderer;

        protected bool m_ObsCheckedFlag = false;
        /// <summary>
        /// Obstacle most recently resolved by ray detection. The same object is skipped on the next
        /// cast, so a projectile that was just placed on it or reflected off it does not hit it
        /// again at once; the field is cleared when a step finds nothing.
        /// </summary>
        protected GameObject m_ObsLastImpact = null;

        /// <summary>
        /// Upper bound applied to CurHitForceV by most init paths; the enemy and automata paths
        /// take the owner's value without it.
        /// </summary>
        protected float m_MaxHitForce = 400f;

        #region Ray Detect
        //射线检测相关
        [Tooltip("是否采用射线检测碰撞")] public bool UseRayDetect = false;
        //ray detect
        [Tooltip("射线1中心点")]
        public Transform RayDe1Center;
        /// <summary>
        /// The two ray origins, offset along local x from the projectile centre. CompleteRayDetect
        /// uses the absolute x offset of the chosen origin to place the projectile centre at the
        /// hit.
        /// </summary>
        [Tooltip("射线2中心点")]
        public Transform RayDe2Center;

        [Tooltip("射线检测的层级")]
        public LayerMask RayDetectLayer;

        /// <summary>
        /// Hits gathered in the inside-obstacle branch of ProjectileMovement; they become
        /// FinalHitThroughGoList entries and are cleared every step.
        /// </summary>
        protected List<RaycastHit> m_SingleRayList = new List<RaycastHit>();

        protected GameObject m_NextHit01GO;
        protected GameObject m_NextHit02GO;
        protected GameObject m_NextHitGO;

        /// <summary>
        /// Per-ray hit objects, points and distances from PerRayDetect, kept in ascending distance
        /// order; CompleteRayDetect merges them into the Final lists.
        /// </summary>
        protected List<GameObject> HitThroughGoList01 = new List<GameObject>();
        protected List<Vector3> HitThrounghPos01 = new List<Vector3>();
        protected List<GameObject> HitThroughGoList02 = new List<GameObject>();
        protected List<Vector3> HitThrounghPos02 = new List<Vector3>();

        //在循环中被添加或清理，以保证对象只被伤害到1次（不可以为局部变量）
        protected List<GameObject> FinalHitThroughGoList = new List<GameObject>();
        protected List<Vector3> FinalHitThroughPosList = new List<Vector3>();
        protected List<GameObject> m_IgnoreObjList = new List<GameObject>();

        /// <summary>
        /// Objects found again while already listed as hit. Hit handlers skip them, and at the next
        /// step, or when nothing is detected, they are put back into FinalHitThroughGoList so they
        /// stay excluded while the ray still touches them.
        /// </summary>
        protected List<GameObject> RepateTarget = new List<GameObject>();


        [Tooltip("是否指定特效朝向")]
        public bool IfAssignEffectToward = true;

        protected List<Transform> m_TrailObjList = new List<Transform>();

        /// <summary>
        /// Position the projectile should take after the current ray hit: 01 and 02 come from each
        /// ray, and the unsuffixed field holds the chosen result.
        /// </summary>
        protected Vector3 m_NextCorrectedPos01;
        protected Vector3 m_NextCorrectedPos02;
        protected Vector3 m_NextCorrectedPos;

        protected RaycastHit m_NextHitP01;
        protected RaycastHit m_NextHitP02;
        protected RaycastHit m_NextHitP;


        protected bool m_HasRay01Detected = false;
        protected bool m_HasRay02Detected = false;
        protected bool m_FinalRayDetected = false;

        protected List<float> m_Ray01Dis = new List<float>();
        protected List<float> m_Ray02Dis = new List<float>();

        /// <summary>
        /// While any object is held here, OnHitObsByRay, OnHitTargetByRay and OnHitProByRay do
        /// nothing. Callers add and remove objects through AddRayHitReject and RemoveRayHitReject,
        /// and each add needs its own remove.
        /// </summary>
        protected LinkedList<GameObject> m_RayHitEventRejectCond = new LinkedList<GameObject>();
        #endregion



        /// <summary>
        /// Collider setup runs once per instance, not once per spawn; the camera controller is
        /// cached here for DoProShake.
        /// </summary>
        protected virtual void Awake()
        {
            InitColliderStuff();
            m_CameraController = MainLevelScene.Instance.MainCamControl;
        }

        #region 开启弹体相关
        /// <summary>
        /// Runs each time the SpawnPool hands out this instance, before the launcher calls an
        /// InitData method. It resets per-life flags, moves the instance under the pool, enables
        /// the first collider, binds every hit and update action to this projectile, and starts the
        /// trail and the delayed permit toggle.
        /// </summary>
        protected virtual void OnSpawned(SpawnPool pool)
        {
            m_currentBounceTimes = 0;

            IsChargePro = false;
            HasEnterTheEndOfPro = false;
            m_MySpawnPool = pool;
            m_GPComponentPool = MainLevelScene.Instance.GPComponentPool;
            m_AudioPool = MainLevelScene.Instance.AudioPool;
            transform.parent = pool.transform;
            m_trailRenderer = GetComponent<TrailRenderer>();
            IsWorking = true;
            CanMove = true;
            m_IfFollowATrans = false;
            m_IfSyncTowardATrans = false;
            // Hit judging starts open or closed according to the prefab; animation events can
            // change it later.
            CanJudgeTrigger = IfCanJudgeTriggerOnSpawned;
            IfTriggerProHitPAb = true;
            //将射线检测的物体每次置NULL
            m_NextHit01GO = null;
            m_NextHit02GO = null;
            if (MySprite != null)
            {
                MySpriteRenderer = MySprite.GetComponent<SpriteRenderer>();
                MySpriteRenderer.enabled = true;
                if (!m_hasInitAnimEvent)
                {
                    // The ProjectileAnimEvent component on MySprite is required here; it receives
                    // this projectile through AssignProjectile.
                    MySprite.GetComponent<ProjectileAnimEvent>().AssignProjectile(this);
                }
            }
            InitSpecialPropertyOnSpawned();
            // Only the first collider in ProjCollList is active at spawn; later SwitchCollider
            // calls enable the others.
            SwitchCollider(0);
            ProSpawnState = StateOfProSpawn.Spawned;


            for (int i = 0; i < TriggerByHitTargetLayerList.Count; i++)
            {
                TriggerByHitTargetLayerList[i].InitProAction(this);
            }

            for (int i = 0; i < TriggerByHitBunkerList.Count; i++)
            {
                TriggerByHitBunkerList[i].InitProAction(this);
            }

            for (int i = 0; i < TriggerByHitSelfLayerList.Count; i++)
            {
                TriggerByHitSelfLayerList[i].InitProAction(this);
            }

            for (int i = 0; i < TriggerByHitTargetAndSelfLayerList.Count; i++)
            {
                TriggerByHitTargetAndSelfLayerList[i].InitProAction(this);
            }

            for (int i = 0; i < TriggerOnUpdateBegin.Count; i++)
            {
                TriggerOnUpdateBegin[i].InitProAction(this);
            }


            if (HasTrailRender)
            {
                SetTrail(TrailExistTime);
            }


            // A value of -1 turns off the delayed toggle; in that case the current permit is
            // stored as the one to restore on despawn.
            if (DelyChangeMovePermitTime != -1)
            {
                StartCoroutine(DelyChangeMovePermit());
            }
            else
            {
                m_OriMovePermit = ProSelfMovePermit;
            }
        }

        /// <summary>
        /// Stores the original permit before swapping it, so OnDespawned can restore it; the swap
        /// turns Free into Ban and Ban into Free. If the projectile despawns first,
        /// StopAllCoroutines in OnDespawned cancels the toggle.
        /// </summary>
        protected IEnumerator DelyChangeMovePermit()
        {
            yield return new WaitForSeconds(DelyChangeMovePermitTime);
            m_OriMovePermit = ProSelfMovePermit;
            if (ProSelfMovePermit == TypeOfProSelfMove.BanSelfMove)
            {
                ProSelfMovePermit = TypeOfProSelfMove.FreeSelfMove;
            }
            else if (ProSelfMovePermit == TypeOfProSelfMove.FreeSelfMove)
            {
                ProSelfMovePermit = TypeOfProSelfMove.BanSelfMove;
            }
        }

        #endregion

        /// <summary>
        /// Pool callback after the instance has been despawned. It restores the move permit, clears
        /// outside permits, the crit flag, ray state and hit lists, resets the rate multipliers to
        /// 1, fires and drops OnDespawnRR subscribers, clears every owner and launch link, and
        /// stops the loop sound and all coroutines.
        /// </summary>
        protected virtual void OnDespawned()
        {
            ProSelfMovePermit = m_OriMovePermit;
            ProSpawnState = StateOfProSpawn.Despawned;
            m_ImpactState.Clear();
            BouncePermitByOutside = false;
            ThroughPermitByOutside = false;
            TrackPermitByOutside = false;


            m_CritThisTime = false;
            SpawnInObsFlag = false;

            m_FinalRayDetected = false; //可能影响到DisWithMoving，暂时在弹体进入回收状态恒置为false，除非产生衍生影响
            m_NextCorrectedPos01 = Vector3.zero;
            m_NextHit01GO = null;
            m_NextHit02GO = null;
            HitThroughGoList01.Clear();
            HitThroughGoList02.Clear();
            HitThrounghPos01.Clear();
            HitThrounghPos02.Clear();


            m_ImpactChar.Clear();
            // While inactive, the instance is kept under a dedicated parent rather than under the
            // pool.
            transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;

            DmgExtraChangeRate = 1f;
            SpdExtraChangeRate = 1f;
            CurPropRate_Dmg = 1f;

            if (OnDespawnRR != null)
            {
                OnDespawnRR(this);
                OnDespawnRR = null;
            }

            RelativeAvatar = null;
            RelativeWeapon = null;
            RelativeBodyEq = null;
            RelativeTrap = null;


            RelaPAbLaunchAct = null;
            RelaWLaunchAct = null;
            RelaBELaunchAct = null;
            RelaEnemyLaunchAct = null;
            RelaAmLaunchAct = null;
            RelaTrapLaunchAct = null;

            DespawnLifeLoopSFX();
            StopAllCoroutines();
        }

        #region 尾迹相关
        /// <summary>
        /// Handles two kinds of trail. The TrailRenderer is cleared, and its time, which the
        /// previous end set to 0, is restored one frame later through StartTrail. A particle trail
        /// prefab, or an EffectLoader override with the same name, is spawned from the effect pool,
        /// attached at ParticleTrackingPosition, drawn one sorting order above the sprite and
        /// recorded in m_TrailObjList for later despawn.
        /// </summary>
        protected void SetTrail(float trailKeptTime)
        {
            TrailExistTime = trailKeptTime;
            if (m_trailRenderer != null)
            {
                m_trailRenderer.Clear();
                Invoke("StartTrail", Time.deltaTime); //懵逼的弹孔，弹体尾迹
            }
            if (TrailParticleObj != null)//幻影突击炮
            {
                if (ParticleTrackingPosition == null)
                {
                    ParticleTrackingPosition = transform;
                }
                GameObject curPrefab = EffectLoader.GetEffectObj(TrailParticleObj.name);
                curPrefab = curPrefab == null ? TrailParticleObj : curPrefab;

                CurrentTrailObj = MainLevelScene.EffectPool.Spawn(curPrefab);
                CurrentTrailObj.parent = ParticleTrackingPosition;
                CurrentTrailObj.localPosition = Vector3.zero;
                CurrentTrailObj.rotation = ParticleTrackingPosition.rotation;
                CurrentTrailObj.localScale = Vector3.one;
                ParticleSystem ps = CurrentTrailObj.GetComponent<ParticleSystem>();

                if (ps != null)
                {
                    // Needs MySpriteRenderer, which OnSpawned sets when MySprite exists.
                    ps.GetComponent<Renderer>().sortingOrder = MySpriteRenderer.sortingOrder + 1;
                }
                m_TrailObjList.Add(CurrentTrailObj);
            }
        }

        protected void StartTrail()
        {
            m_trailRenderer.time = TrailExistTime;
        }

        protected void CloseTrail()
        {
            if (TrailParticleObj != null)
            {
                TrailParticleObj.GetComponent<ParticleSystem>().Stop();
                TrailParticleObj.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Turns the projectile so its right vector matches assignVec in the XY plane: the rotation
        /// is reset, the unsigned angle is measured, and its sign comes from the z of the cross
        /// product. For (0,1,0) the angle is 90 with positive z, giving 90 degrees; for (-1,0,0)
        /// the cross product is zero and the result is -180, which faces the same way.
        /// </summary>
        public virtual void SetTowardVec(Vector3 assignVec)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            float angle = Vector3.Angle(transform.right, assignVec);
            if (Vector3.Cross(transform.right, assignVec).z > 0)
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.eulerAngles.z + angle));
            }
            else
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.eulerAngles.z - angle));
            }
        }

        /// <summary>
        /// Scale x and y are made positive first, so repeated calls do not add up flips; -1 mirrors
        /// y, while 1 or any other index leaves the unflipped scale.
        /// </summary>
        public virtual void FlipProByYAxis(int index)
        {
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y), transform.localScale.z);
            switch (index)
            {
                case -1:
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * -1, transform.localScale.z);
                    break;
                case 1:
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * 1, transform.localScale.z);
                    break;
            }
        }

        #region Rocket Effect Type

        [Tooltip("发射初期是否需要减缓移速")]
        public bool IsRocketType = false;

        [Tooltip("速度回复消耗时长")]
        public float AccKeepTime = 0f;

        [Tooltip("减速效果持续时长")]
        public float RocketEffectTime = 0f;

        [Tooltip("减速状态下速度占原速度百分比")]
        public float RocketTypeSpdReduPercent = 0f;

        protected Coroutine m_CoroRocketEffect;
        /// <summary>
        /// Lowers speed through UpdateProSpdByRate at launch, holds it for RocketEffectTime, then
        /// ramps back up with SpeedUp. With CurProSpd 20 and RocketTypeSpdReduPercent 0.5 the
        /// multiplier drops from 1 to 0.5 and the speed to 10, before the owner's speed limits. A
        /// projectile whose speed is 0 by then stays at 0.
        /// </summary>
        protected virtual IEnumerator RocketEffect()
        {
            float timer = 0f;
            float curSpdBackup = CurProSpd;
            UpdateProSpdByRate(TypeOfProExtraRate.Reduce, RocketTypeSpdReduPercent);
            while (timer < RocketEffectTime)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (CurProSpd != 0)
            {
                if (m_CoroSpdCoro != null) StopCoroutine(m_CoroSpdCoro);
                m_CoroSpdCoro = StartCoroutine(SpeedUp(curSpdBackup));
            }
        }
        /// <summary>
        /// Adds a fixed acceleration each frame until the pre-rocket speed is reached, then snaps
        /// to that speed. The rate is backup * (1 - percent) / AccKeepTime, with 0.06 seconds used
        /// when AccKeepTime is 0. Backup 20, percent 0.5 and AccKeepTime 0.5 give 20 per second, so
        /// speed climbs from 10 back to 20 in about half a second.
        /// </summary>
        protected virtual IEnumerator SpeedUp(float curSpdBackup)
        {
            float spdUpParam = curSpdBackup * (1 - RocketTypeSpdReduPercent) / (AccKeepTime == 0f ? 0.06f : AccKeepTime);
            bool flag = true;
            while (flag)
            {
                if (CurProSpd >= curSpdBackup)
                {
                    CurProSpd = curSpdBackup;
                    flag = false;
                }
                else
                {
                    CurProSpd += spdUpParam * Time.deltaTime;
                }
                yield return null;
            }
            StopCoroutine(m_CoroSpdCoro);
            m_CoroSpdCoro = null;
        }
        #endregion

        #region 开始时初始化属性赋值

        /// <summary>
        /// Recomputes the outside bounce and through permits from the owner player's passive lists;
        /// init paths call it after RelativeAvatar has been set.
        /// </summary>
        protected void GeneralProCheck()
        {
            CheckBouncePermitPAb();
            CheckThroughPermitPAb();
        }
        /// <summary>
        /// The weapon first folds this prefab's extra values into its own stats, then the
        /// projectile copies the weapon's resulting Cur values. Knockback is capped at
        /// m_MaxHitForce, and current damage and speed start at the base values.
        /// </summary>
        protected void MyBasicInitDataByW(Weapon.BasicWeapon w)
        {
            w.BeUpdatedByPro(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriHeatIncreaseV, ExtraOriCritChance, ExtraOriAccuracy, ExtraOriHitForceV, ExtraOriHitTime);
            OriProDamage = w.CurDamage;
            OriProSpeed = w.CurProSpeed;
            CurCritChance = w.CurCritChance;
            CurProLifeTime = w.CurProLifeTime;
            CurHitForceV = w.CurHitForceV;
            if (CurHitForceV > m_MaxHitForce)
            {
                CurHitForceV = m_MaxHitForce;
            }
            CurHitBackTime = w.CurHitBackTime;
            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;
        }
        /// <summary>
        /// For ray-detected projectiles, checks what already overlaps the spawn point, because the
        /// movement rays only look ahead. A box with half extents (0, 0, 2) at the current position
        /// finds hostile projectiles, target-layer avatars and layer 20 breakables. Avatars are hit
        /// at once and recorded in the Final lists, so the first movement step does not hit them
        /// again.
        /// </summary>
        protected void RayDetectCheckWhenInit()
        {
            //初次射线检测
            if (UseRayDetect)
            {
                Collider[] ci = Physics.OverlapBox(
                    transform.position, new Vector3(0, 0, 2f),
                    transform.rotation, RayDetectLayer);
                for (int i = 0; i < ci.Length; i++)
                {
                    bool ifTargetObjIsAva = false;

                    #region 射线一开始识别到弹体
                    //判断弹体的问题
                    if (ci[i].gameObject.layer == 8 && HurtHostileProLv != LvOfHurtToHostilePro.Null)
                    {
                        BasicProjectile oriPro = ci[i].GetComponent<ProCollider>().RelativePro;
                        if (oriPro == null)
                            Debug.LogError("检测到发射物 ： " + ci[i] + " 未绑定碰撞器相关代码");
                        if (oriPro == null || oriPro.ProjectileCamp == ProjectileCamp || oriPro.ProjectileType == TypeOfProjectile.MeleeRange)
                        {
                            //重叠层级有相互影响
                            continue;
                        }
                        // Lv1 and Lv2 both allow the hit; Null, which the outer condition already
                        // excludes, would leave the flag false.
                        bool canHurtHostilePro = false;
                        switch (HurtHostileProLv)
                        {
                            case LvOfHurtToHostilePro.Lv1:
                                canHurtHostilePro = true;
                                break;
                            case LvOfHurtToHostilePro.Lv2:
                                canHurtHostilePro = true;
                                break;
                        }

                        if (canHurtHostilePro)
                        {
                            m_NextHitGO = oriPro.gameObject;
                            OnHitProByRay();
                            ifTargetObjIsAva = true;
                        }
                    }
                    else if (((1 << ci[i].gameObject.layer) & TargetLayer.value) == (1 << ci[i].gameObject.layer))
                    {
                        BasicAvatar hitAva = ci[i].gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                        if (hitAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead || hitAva == IgnoredAva)
                        {
                            continue;
                        }
                        Debug.Log("添加对象 ： " + hitAva.name + " 来自 发射帧检测");
                        Vector3 ImpactPoint = ci[i].ClosestPoint(transform.position);
                        FinalHitThroughGoList.Add(hitAva.gameObject);
                        FinalHitThroughPosList.Add(ImpactPoint);
                        TriggerActionByHitTargetLayer(hitAva, ImpactPoint);
                        ifTargetObjIsAva = true;
                    }
                    else if (ci[i].gameObject.layer == 20)
                    {

                        // Breakables accept damage by source limit: Unlim from any camp, OnlyEnemy
                        // from EnemyPro and OnlyPlayer from PlayerPro, so an Unallied projectile
                        // damages only Unlim ones. Breakables neither end the scan nor the
                        // projectile here.
                        IBreakableObj bka = ci[i].GetComponent<IBreakableObj>();
                        if (bka != null && (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim || 
                            (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy && ProjectileCamp == CampOfProjectile.EnemyPro)
                            || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro)))
                        {
                            bka.TakeDamage(CurProDmg);
                        }
                        continue;
                    }
                    // After a projectile or avatar hit, a piercing projectile stops scanning and
                    // keeps flying, and any other projectile is ended.
                    if (ifTargetObjIsAva)
                    {
                        if (CanThrough || ThroughPermitByOutside && CanBeChangedThrough)
                        {
                            break;
                        }
                        EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        return;
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// 被武器赋值原始数值
        /// </summary>
        /// <param name="w"></param>
        public virtual void InitDataByWeapon(Weapon.BasicWeapon w,AbActWeaponLaunchPro wLaunchAct)
        {
            // Weapon launches always belong to the player camp and do not read ForceToSetUnallied.
            // The order matters: owner links come before render order and target layers, permits
            // before stats, and AfterAssignedCurProp last, because it rolls the crit and runs the
            // spawn overlap hits with the finished values.
            RelaWLaunchAct = wLaunchAct;
            RelativeWeapon = w;
            RelativeAvatar = w.RelativeAvatar;
            OwnerType = TypeOfOwner.Weapon;
            ProjectileCamp = CampOfProjectile.PlayerPro;
            AssignRenderSortIndex();

            AssignProjectileCamp();

            //PAb-bounce-through check
            GeneralProCheck();
            #region Own data base initialize
            //===Weapon自己的数值赋值
            MyBasicInitDataByW(w);
            #endregion

            AfterAssignedCurProp(true);

            //判断武器的过热状态，如果满足条件，则将当前发射的子弹带类型标签
            if ((w.ProCheckHeatState()) == Weapon.BasicWeapon.StateOfHeat.OverHeat)
            {
                SpawnWithOverHeat = true;
            }
            else
            {
                SpawnWithOverHeat = false;
            }

            #region Note : RocketEffect Co Routine
            // Stopping a running rocket coroutine first keeps a reused instance from running two
            // rocket effects at once.
            if (IsRocketType)
            {
                if (m_CoroRocketEffect != null) StopCoroutine(m_CoroRocketEffect);
                m_CoroRocketEffect = StartCoroutine(RocketEffect());
            }
            #endregion
        }

        /// <summary>
        /// Enemy launches take their stats from the enemy after it has folded in this prefab's
        /// extras; this path applies no knockback cap and no rocket effect.
        /// </summary>
        public virtual void InitDataByEnemy(Enemy ea, AbActEnemyLaunchPro act)
        {
            RelaEnemyLaunchAct = act;
            RelativeAvatar = ea;
            OwnerType = TypeOfOwner.Avatar;
            ProjectileCamp = ForceToSetUnallied ? CampOfProjectile.Unallied : CampOfProjectile.EnemyPro;
            AssignRenderSortIndex();
            AssignProjectileCamp();


            //PAb-bounce-through check
            GeneralProCheck();

            // Makes a later InitDataByAbAction on this instance push the inspector extras into its
            // ability action.
            IfAcceptOwnerData = false;

            ea.UpdateAtkPropByPro(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriAccuracy, ExtraOriHitForceV, ExtraOriHitTime);

            //===Avatar专属
            OriProSpeed = ea.CurProSpd;
            OriProDamage = ea.CurPerHitDamage;
            CurCritChance = ea.CurCritChance;
            CurProLifeTime = ea.CurProLifeTime;
            CurHitForceV = ea.CurHitBackForceV;
            CurHitBackTime = ea.CurHitBackTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            AfterAssignedCurProp(true);
        }

        /// <summary>
        /// The equipment first receives the launch action's property rates, then folds in the
        /// prefab extras. Knockback is scaled: equipment force 300 with HitBackParamMu 0.5 and
        /// HitBackParamPlus 20 gives 170, and any result above 400 is cut to 400.
        /// </summary>
        public virtual void InitDataByBodyEquip(BodyEquipment e,AbActBodyEqLaunchPro act)
        {
            RelaBELaunchAct = act;
            RelativeBodyEq = e;
            RelativeAvatar = e.RelativeAvatar;
            OwnerType = TypeOfOwner.BodyEquipment;
            ProjectileCamp = CampOfProjectile.PlayerPro;
            // On this path ForceToSetUnallied overrides the player camp.
            ProjectileCamp = ForceToSetUnallied ? CampOfProjectile.Unallied : ProjectileCamp;
            AssignRenderSortIndex();
            AssignProjectileCamp();
            GeneralProCheck();
            e.GetPropRateFromAAbAct(act);
            //大写计算赋值-1
            e.UpdateProPropByOutside(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriCritChance, ExtraOriHitForceV, ExtraOriHitTime);
            OriProDamage = e.CurProDmg;
            OriProSpeed = e.CurProSpd;
            CurCritChance = e.CurProCritChance;
            CurProLifeTime = e.CurProLifeTime;
            CurHitForceV = e.CurProHitForceV * HitBackParamMu + HitBackParamPlus;
            if (CurHitForceV > m_MaxHitForce)
            {
                CurHitForceV = m_MaxHitForce;
            }
            CurHitBackTime = e.CurProHitTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            AfterAssignedCurProp(true);
        }

        /// <summary>
        /// Automata projectiles belong to the player camp unless forced to Unallied, and are
        /// treated as avatar-owned for render order and passives; their stats come from the
        /// automata after it has folded in the prefab extras.
        /// </summary>
        public virtual void InitDataByAutomata(Automata am, AbActAmLaunchPro act)
        {
            RelaAmLaunchAct = act;
            RelativeAvatar = am;
            OwnerType = TypeOfOwner.Avatar;
            ProjectileCamp = CampOfProjectile.PlayerPro; //将阵营设置为玩家//修正测试伤害问题
            ProjectileCamp = ForceToSetUnallied ? CampOfProjectile.Unallied : ProjectileCamp;
            AssignRenderSortIndex();
            AssignProjectileCamp();

            //PAb-bounce-through check
            GeneralProCheck();
            IfAcceptOwnerData = false;

            am.UpdateAtkPropByPro(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriAccuracy, ExtraOriHitForceV, ExtraOriHitTime);

            //===Avatar专属
            OriProSpeed = am.CurProSpd;
            OriProDamage = am.CurPerHitDamage;
            CurCritChance = am.CurCritChance;
            CurProLifeTime = am.CurProLifeTime;
            CurHitForceV = am.CurHitBackForceV;
            CurHitBackTime = am.CurHitBackTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            AfterAssignedCurProp(true);
        }

        //自己的数值进行计算后的赋值
        public virtual void InitDataByAbAction(AbActLaunchProjectile abAct)
        {
            // The owner is the ability's avatar, or the action's own avatar when there is no
            // ability. Player owners keep OwnerType PAbAct, enemy and automata owners make it
            // Avatar, and with no avatar a trap on the action makes it Trap. Player and enemy
            // owners set the camp; other cases keep the current camp unless ForceToSetUnallied
            // applies.
            RelaPAbLaunchAct = abAct;

            if (abAct.RelativeAb != null)
            {
                RelativeAvatar = abAct.RelativeAb.MyAvaOwner;
            }
            else
            {
                RelativeAvatar = abAct.MyAvaOwner;
            }

            OwnerType = TypeOfOwner.PAbAct; //是一种从被动中产生的发射物
            if (RelativeAvatar != null)
            {
                switch (RelativeAvatar.ClassType)
                {
                    case BasicAvatar.TypeOfClass.Player:
                        break;
                    case BasicAvatar.TypeOfClass.Enemy:
                        OwnerType = TypeOfOwner.Avatar;
                        break;
                    case BasicAvatar.TypeOfClass.Automata:
                        OwnerType = TypeOfOwner.Avatar;
                        break;
                }
            }
            else
            {
                if (RelaPAbLaunchAct.RelativeTrap != null)
                {
                    RelativeTrap = RelaPAbLaunchAct.RelativeTrap;
                    OwnerType = TypeOfOwner.Trap;
                }
            }


            if (RelativeAvatar != null)
            {
                //这里对阵营属性进行了成片赋值
                switch (RelativeAvatar.ClassType)
                {
                    case BasicAvatar.TypeOfClass.Player:
                        ProjectileCamp = CampOfProjectile.PlayerPro;
                        break;
                    case BasicAvatar.TypeOfClass.Enemy:
                        ProjectileCamp = CampOfProjectile.EnemyPro;
                        break;
                }
            }
            ProjectileCamp = ForceToSetUnallied ? CampOfProjectile.Unallied : ProjectileCamp;


            AssignRenderSortIndex();
            AssignProjectileCamp();

            //PAb-bounce-through check
            GeneralProCheck();

            // When IfAcceptOwnerData is false, the prefab's extras are pushed into the action
            // before its Cur values are read; when it is true, the action's values are used as
            // they are.
            if (!IfAcceptOwnerData)
            {
                //大写计算赋值-0
                abAct.BeUpdatedProDataByProInspector(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriCritChance, ExtraOriHitForceV, ExtraOriHitTime);
            }

            OriProDamage = abAct.CurProDmg;
            OriProSpeed = abAct.CurProSpd;
            CurCritChance = abAct.CurProCritChance;
            CurProLifeTime = abAct.CurProLifeTime;
            // Here knockback comes from damage, not from a force stat: damage 100 with
            // HitBackParamMu 0.5 and Plus 0 gives 50, and damage 1000 gives 500, which is cut to
            // 400.
            CurHitForceV = abAct.CurProDmg * HitBackParamMu + HitBackParamPlus;
            if (CurHitForceV > m_MaxHitForce)
            {
                CurHitForceV = m_MaxHitForce;
            }
            CurHitBackTime = abAct.CurProHitTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            AfterAssignedCurProp(true);


            #region Note : RocketEffect Co Routine
            if (IsRocketType)
            {
                if (m_CoroRocketEffect != null) StopCoroutine(m_CoroRocketEffect);
                m_CoroRocketEffect = StartCoroutine(RocketEffect());
            }
            #endregion
        }

        /// <summary>
        /// 用于乘法叠加发射物的初始化
        /// </summary>
        /// <param name="motherPro"></param>
        public virtual void InitDataAsProExplosionPro(BasicProjectile motherPro, AbActLaunchProjectile act)
        {

            // A child projectile takes every launch link, the owner and the camp from motherPro
            // and copies its current values, so a crit-boosted parent passes on the boosted
            // damage. For player parents OwnerType ends up Weapon or BodyEquipment when they had
            // one (body equipment wins when both are set); other parents with an avatar give
            // Avatar, and parents without an avatar but with a trap give Trap.
            RelaPAbLaunchAct = act;
            RelaWLaunchAct = motherPro.RelaWLaunchAct;
            RelaBELaunchAct = motherPro.RelaBELaunchAct;
            RelaAmLaunchAct = motherPro.RelaAmLaunchAct;
            RelaEnemyLaunchAct = motherPro.RelaEnemyLaunchAct;
            RelaTrapLaunchAct = motherPro.RelaTrapLaunchAct;

            if (motherPro.RelativeAvatar)
            {
                RelativeAvatar = motherPro.RelativeAvatar;
                OwnerType = TypeOfOwner.Avatar;
                if (RelativeAvatar.ClassType == BasicAvatar.TypeOfClass.Player)
                {
                    if (motherPro.RelativeWeapon)
                    {
                        OwnerType = TypeOfOwner.Weapon;
                        RelativeWeapon = motherPro.RelativeWeapon;
                        if ((RelativeWeapon.ProCheckHeatState()) == Weapon.BasicWeapon.StateOfHeat.OverHeat)
                        {
                            SpawnWithOverHeat = true;
                        }
                        else
                        {
                            SpawnWithOverHeat = false;
                        }
                    }
                    if (motherPro.RelativeBodyEq)
                    {
                        OwnerType = TypeOfOwner.BodyEquipment;
                        RelativeBodyEq = motherPro.RelativeBodyEq;
                    }
                }
            }
            else
            {
                if (motherPro.RelativeTrap)
                {
                    RelativeTrap = motherPro.RelativeTrap;
                    OwnerType = TypeOfOwner.Trap;
                }
            }
            ProjectileCamp = motherPro.ProjectileCamp;
            AssignRenderSortIndex();
            AssignProjectileCamp();

            //PAb-bounce-through check
            GeneralProCheck();

            OriProDamage = motherPro.CurProDmg;
            OriProSpeed = motherPro.CurProSpd;
            CurCritChance = motherPro.CurCritChance;
            CurProLifeTime = motherPro.CurProLifeTime;
            CurHitForceV = motherPro.CurProDmg * HitBackParamMu + HitBackParamPlus;
            if (CurHitForceV > m_MaxHitForce)
            {
                CurHitForceV = m_MaxHitForce;
            }
            CurHitBackTime = motherPro.CurHitBackTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            // No new crit roll happens here: AfterAssignedCurProp receives false, and the crit
            // flag is copied from the parent.
            if (motherPro.IsCritThisTime)
            {
                m_CritThisTime = true;
            }
            AfterAssignedCurProp(false);
        }
        /// <summary>
        /// Copies the weapon and body equipment links from thePro when they are present and leaves
        /// the others unchanged; a null or destroyed thePro does nothing.
        /// </summary>
        public virtual void InheritOwnerFromTriggeredPro(BasicProjectile thePro)
        {
            if (!thePro)
            {
                return;
            }
            if (thePro.RelativeWeapon)
            {
                this.RelativeWeapon = thePro.RelativeWeapon;
            }
            if (thePro.RelativeBodyEq)
            {
                this.RelativeBodyEq = thePro.RelativeBodyEq;
            }
        }
        //武器AvatarActFinal方法赋值数值
        public virtual void InitWProDataByAutomata(Weapon.BasicWeapon w, Automata am, AbActAmLaunchPro act)
        {

            // Runs the weapon step first, so the weapon updates itself with the prefab extras,
            // then replaces every stat with the automata's values. RelativeAvatar is taken from
            // the automata's RelativeAvatar, and no RelativeWeapon is stored.
            RelaAmLaunchAct = act;

            RelativeAvatar = am.RelativeAvatar;
            OwnerType = TypeOfOwner.Avatar;
            ProjectileCamp = CampOfProjectile.PlayerPro; //将阵营设置为玩家
            AssignRenderSortIndex();

            AssignProjectileCamp();

            //PAb-bounce-through check
            GeneralProCheck();

            //===Weapon自己的数值赋值
            MyBasicInitDataByW(w);

            am.UpdateAtkPropByPro(ExtraOriDmg, ExtraOriProSpd, ExtraOriProLifeTime, ExtraOriAccuracy, ExtraOriHitForceV, ExtraOriHitTime);

            OriProSpeed = am.CurProSpd;
            OriProDamage = am.CurPerHitDamage;
            CurCritChance = am.CurCritChance;
            CurProLifeTime = am.CurProLifeTime;
            CurHitForceV = am.CurHitBackForceV;
            CurHitBackTime = am.CurHitBackTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;

            AfterAssignedCurProp(true);
        }

        /// <summary>
        /// 在WeaponAvatarApp阶段发射的弹体，也就是说武器已经完成结算
        /// </summary>
        /// <param name="w"></param>
        /// <param name="abAct"></param>
        public virtual void InitWProByAbAction(Weapon.BasicWeapon w, AbActLaunchProjectile abAct)
        {
            // Requires abAct.RelativeAb to be set. The stats come from the weapon alone; the
            // ability action only supplies the owner avatar.
            RelaPAbLaunchAct = abAct;

            RelativeAvatar = abAct.RelativeAb.MyAvaOwner;
            OwnerType = TypeOfOwner.PAbAct;
            ProjectileCamp = CampOfProjectile.PlayerPro;
            AssignRenderSortIndex();
            AssignProjectileCamp();
            //PAb-bounce-through check
            GeneralProCheck();
            MyBasicInitDataByW(w);
            AfterAssignedCurProp(true);
        }

        /// <summary>
        /// Trap projectiles use their own inspector values directly as base stats, with knockback
        /// capped at 400, and never roll a crit.
        /// </summary>
        public virtual void InitDataByTrap(CampOfProjectile projectileCamp, BasicTrap relativeTrap, AbActTrapLaunchProjectile act)
        {
            OwnerType = TypeOfOwner.Trap;
            ProjectileCamp = projectileCamp;
            RelativeTrap = relativeTrap;
            RelaTrapLaunchAct = act;
            AssignRenderSortIndex();
            AssignProjectileCamp();

            GeneralProCheck();

            OriProDamage = ExtraOriDmg;
            OriProSpeed = ExtraOriProSpd;
            CurCritChance = ExtraOriCritChance;
            CurProLifeTime = ExtraOriProLifeTime;
            CurHitForceV = ExtraOriHitForceV;
            if (CurHitForceV > m_MaxHitForce)
            {
                CurHitForceV = m_MaxHitForce;
            }
            CurHitBackTime = ExtraOriHitTime;

            CurProDmg = OriProDamage;
            CurProSpd = OriProSpeed;


            AfterAssignedCurProp(false);
        }

        /// <summary>
        /// Shared final step of every init path. At this point CurProDmg still equals OriProDamage,
        /// so CurPropRate_Dmg is 1, and it is also 1 when the base is 0. It then rolls the crit if
        /// asked, binds the local passives to the owner, runs the spawn overlap check with the
        /// possibly crit-boosted damage and starts the sounds; a looping sound with a delay waits
        /// in DelyStartLoopSFX.
        /// </summary>
        protected void AfterAssignedCurProp(bool ifNeedCheckCrit)
        {
            m_TimeScaleParam = 1;

            if (OriProDamage == 0)
            {
                CurPropRate_Dmg = 1f;
            }
            else
            {
                CurPropRate_Dmg = CurProDmg / OriProDamage;
            }
            //判断是否会触发暴击
            if (ifNeedCheckCrit)
            {
                CheckIfCritical(CurCritChance);
            }

            ActiveLocalPrefabTPAb();
            RayDetectCheckWhenInit();




            //生成发射物播放 声音
            if (OnceSFXPreOnSpawn != null)
            {
                OnceSFXOnSpawn = AudioManager.PlaySoundEffectWithOverride(OnceSFXPreOnSpawn, transform.position);
                OnceSFXOnSpawn.AssignPlayType(SoundEffectObj.TypeOfPlay.Once);
            }

            //循环音效播放
            if (LifeLoopSFXPre != null)
            {
                if (LoopSEDely == 0)
                {
                    SpawnLifeLoopSFX();
                }
                else
                {
                    // Only one delayed loop start can be pending at a time; DespawnLifeLoopSFX
                    // cancels it.
                    if (m_CoroLoopSFXDely == null)
                    {
                        m_CoroLoopSFXDely = StartCoroutine(DelyStartLoopSFX());
                    }
                }
            }
        }

        protected Coroutine m_CoroLoopSFXDely;
        protected IEnumerator DelyStartLoopSFX()
        {
            yield return new WaitForSeconds(LoopSEDely);
            SpawnLifeLoopSFX();
            m_CoroLoopSFXDely = null;
        }

        /// <summary>
        /// Projectiles without an owning avatar never crit. Otherwise a uniform roll in [0, 1] at
        /// or below critChance multiplies the damage by the avatar's crit multiplier plus
        /// ExtraOriCritDmgRate and rounds it: 40 damage with 1.5 and 0.2 becomes 68. A chance of 1
        /// or more always crits.
        /// </summary>
        protected void CheckIfCritical(float critChance)
        {
            if (RelativeAvatar == null)
            {
                m_CritThisTime = false;
                return;
            }
            float ranV = Random.Range(0f, 1f);
            if(ranV <= critChance)
            {
                CurProDmg = Mathf.RoundToInt(CurProDmg * (RelativeAvatar.CurCritDmg + ExtraOriCritDmgRate));
                m_CritThisTime = true;
            }
            else
            {
                m_CritThisTime = false;
            }
        }
        #endregion

        #region Assign Camp of Projectile
        /// <summary>
        /// Rebuilds TargetLayer from the camp. With CheckOwnerLayer the owner avatar's own layer is
        /// added, and OnTriggerEnter then sends hits on it to the owner-layer actions. A Null camp
        /// leaves the mask unchanged.
        /// </summary>
        protected void AssignProjectileCamp()
        {
            switch (ProjectileCamp)
            {
                case CampOfProjectile.PlayerPro:
                    TargetLayer = (1 << 12);
                    break;

                case CampOfProjectile.EnemyPro:
                    TargetLayer = (1 << 10) | (1 << 15);
                    break;

                case CampOfProjectile.Unallied:
                    TargetLayer = (1 << 10) | (1 << 15) | (1 << 12);
                    break;
            }

            if (CheckOwnerLayer)
            {
                TargetLayer |= (1 << RelativeAvatar.gameObject.layer);
            }
        }
        #endregion

        #region 渲染相关

        #region 层级渲染修改
        /// <summary>
        /// Draws the projectile above its owner: 10 orders above a weapon sprite, and 5 above an
        /// avatar, body equipment or trap. Nothing changes without a sprite renderer or when
        /// OverrideTypeSortOrder is set; the owner reference chosen by OwnerType must be present.
        /// </summary>
        protected virtual void AssignRenderSortIndex()
        {
            if (MySpriteRenderer == null && (MySprite != null))
            {
                MySpriteRenderer = MySprite.GetComponent<SpriteRenderer>();
            }
            if (MySpriteRenderer == null || OverrideTypeSortOrder)
            {
                return;
            }

            switch (OwnerType)
            {
                case TypeOfOwner.Weapon:
                    ChangeRenderSortIndex(RelativeWeapon.MySpriteRender.sortingOrder + 10);
                    break;

                case TypeOfOwner.Avatar:
                case TypeOfOwner.PAbAct:
                    ChangeRenderSortIndex(RelativeAvatar.BaseSprite.sortingOrder + 5);
                    break;

                case TypeOfOwner.BodyEquipment:
                    ChangeRenderSortIndex(RelativeBodyEq.MySpriteRender.sortingOrder + 5);
                    break;

                case TypeOfOwner.Trap:
                    ChangeRenderSortIndex(RelativeTrap.BaseSprite.sortingOrder + 5);
                    break;
            }
        }
        public virtual void ChangeRenderSortIndex(int index)
        {
            if (MySpriteRenderer == null)
            {
                return;
            }
            MySpriteRenderer.sortingOrder = index;
        }
        #endregion

        #region 数值修改相关
        /// <summary>
        /// Accumulated multipliers; OnDespawned resets them to 1.
        /// </summary>
        [HideInInspector]
        public float DmgExtraChangeRate = 1f;
        [HideInInspector]
        public float SpdExtraChangeRate = 1f;
        [HideInInspector]
        public float CurPropRate_Dmg = 1f;
        /// <summary>
        /// Adds rate to the accumulated multiplier or subtracts it, then applies the whole
        /// multiplier to the current damage and clamps the result to the owner's damage limits.
        /// From 100 damage, two Increase calls of 0.2 give 120 (multiplier 1.2) and then 168
        /// (multiplier 1.4). A rate of 0 or less leaves the multiplier as it is but still applies
        /// it again.
        /// </summary>
        public virtual void UpdateProDmgByRate(TypeOfProExtraRate extraRateType, float rate)
        {
            if (rate > 0)
            {
                switch (extraRateType)
                {
                    case TypeOfProExtraRate.Increase:
                        DmgExtraChangeRate += rate;
                        break;
                    case TypeOfProExtraRate.Reduce:
                        DmgExtraChangeRate -= rate;
                        break;
                }
            }
            CurPropRate_Dmg *= DmgExtraChangeRate;
            tempProDmg = Mathf.RoundToInt(CurProDmg * DmgExtraChangeRate);
            CurProDmg = CheckCurDmgInLimit(tempProDmg);
        }

        /// <summary>
        /// Same scheme for speed, clamped to the owner's speed limits: from speed 20, a Reduce of
        /// 0.5 gives multiplier 0.5 and speed 10.
        /// </summary>
        public virtual void UpdateProSpdByRate(TypeOfProExtraRate extraRateType, float rate)
        {
            if (rate > 0)
            {
                switch (extraRateType)
                {
                    case TypeOfProExtraRate.Increase:
                        SpdExtraChangeRate += rate;
                        break;
                    case TypeOfProExtraRate.Reduce:
                        SpdExtraChangeRate -= rate;
                        break;
                }
            }
            tempProSpd = CurProSpd * SpdExtraChangeRate;
            CurProSpd = CheckCurSpdInLimit(tempProSpd);

        }

        /// <summary>
        /// 检测数值是否超过武器LIMIT
        /// </summary>
        /// <param name="tempDmgV"></param>
        /// <returns></returns>
        protected int CheckCurDmgInLimit(int tempDmgV)
        {
            // Clamps into [DamageValueLowerLim, DamageValueUpperLim] of RelativeAvatar, which must
            // be set; the upper bound is tested first.
            int backIndex;
            if (tempDmgV > RelativeAvatar.DamageValueUpperLim)
            {
                backIndex = RelativeAvatar.DamageValueUpperLim;
            }
            else if (tempDmgV < RelativeAvatar.DamageValueLowerLim)
            {
                backIndex = RelativeAvatar.DamageValueLowerLim;
            }
            else
            {
                backIndex = tempDmgV;
            }
            return backIndex;
        }

        /// <summary>
        /// 检测速度是否超过武器LIMIT
        /// </summary>
        /// <param name="tempSpd"></param>
        /// <returns></returns>
        protected float CheckCurSpdInLimit(float tempSpd)
        {
            // Same clamp against the owner's ProSpdLowerLim and ProSpdUpperLim.
            float backIndex;
            if (tempSpd > RelativeAvatar.ProSpdUpperLim)
            {
                backIndex = RelativeAvatar.ProSpdUpperLim;
            }
            else if (tempSpd < RelativeAvatar.ProSpdLowerLim)
            {
                backIndex = RelativeAvatar.ProSpdLowerLim;
            }
            else
            {
                backIndex = tempSpd;
            }
            return backIndex;
        }
        #endregion

        /// <summary>
        /// Repeated calls do nothing. Only non-laser bullets get the delayed end. The flag alone
        /// also stops any Bullet in ProjectileMovement and keeps bunker and terrain contacts in
        /// OnTriggerEnter from ending the projectile.
        /// </summary>
        public virtual void SetAsSpawnInObs()
        {
            if(SpawnInObsFlag)
            {
                return;
            }
            SpawnInObsFlag = true;
            if (ProjectileType == TypeOfProjectile.Bullet && !IsLaserRayPro)
            {
                EndProCoro_SpawnInObs = StartCoroutine(DespawnProOnSpawnInObs());
            }
        }
        /// <summary>
        /// Waits two frames, giving SetAsNotSpawnInObs a chance to cancel, then ends the
        /// projectile.
        /// </summary>
        protected IEnumerator DespawnProOnSpawnInObs()
        {
            yield return null;
            yield return null;
            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            
        }
        public virtual void SetAsNotSpawnInObs()
        {
            if(!SpawnInObsFlag)
            {
                return;
            }
            SpawnInObsFlag = false;
            if (EndProCoro_SpawnInObs != null)
            {
                StopCoroutine(EndProCoro_SpawnInObs);
            }
        }
        /// <summary>
        /// Melee non-laser projectiles are made piercing and immune to forced movement. These
        /// writes go to inspector fields, so they stay on the pooled instance.
        /// </summary>
        protected void InitSpecialPropertyOnSpawned()
        {
            if (OriMaxBounceTimes < 1)
            {
                OriMaxBounceTimes = 1;
            }
            CurMaxBounceTimes = OriMaxBounceTimes;

            if (ProjectileType == TypeOfProjectile.MeleeRange && !IsLaserRayPro)
            {
                CanThrough = true;
                CanBeForcedToMove = false;
            }
        }

        #region GPBase Setting
        /// <summary>
        /// Only player-owned projectiles are affected: any entry in the player's ProBouncePAbList
        /// grants the outside permit, and an empty list takes it away. Non-player or missing owners
        /// keep whatever permit is already set.
        /// </summary>
        protected void CheckBouncePermitPAb()
        {
            if (!RelativeAvatar)
            {
                return;
            }
            if (RelativeAvatar.ClassType != BasicAvatar.TypeOfClass.Player)
            {
                return;
            }
            if (RelativeAvatar.GetComponent<Player>().ProBouncePAbList.Count > 0)
            {
                ToggleProBounceByOutside(true);
            }
            else
            {
                ToggleProBounceByOutside(false);
            }
        }
        /// <summary>
        /// Same rule for piercing, driven by ProThroughPAbList.
        /// </summary>
        protected void CheckThroughPermitPAb()
        {
            if (!RelativeAvatar)
            {
                return;
            }
            if (RelativeAvatar.ClassType != BasicAvatar.TypeOfClass.Player)
            {
                return;
            }
            if (RelativeAvatar.GetComponent<Player>().ProThroughPAbList.Count > 0)
            {
                ToggleProThroughByOutside(true);
            }
            else
            {
                ToggleProThroughByOutside(false);
            }
        }

        /// <summary>
        /// A grant only takes effect when the prefab allows the change; taking the permit away
        /// always applies.
        /// </summary>
        public void ToggleProBounceByOutside(bool toggle)
        {
            if (toggle)
            {
                BouncePermitByOutside = CanBeChangedBounce ? true : false;
            }
            else
            {
                BouncePermitByOutside = false;
            }
        }

        public void ToggleProThroughByOutside(bool toggle)
        {
            if (toggle)
            {
                ThroughPermitByOutside = CanBeChangedThrough ? true : false;
            }
            else
            {
                ThroughPermitByOutside = false;
            }
        }

        public void ToggleProTrackByOutside(bool toggle)
        {
            if (toggle)
            {
                TrackPermitByOutside = CanBeChangedTrack ? true : false;
            }
            else
            {
                TrackPermitByOutside = false;
            }
        }
        #endregion

        /// <summary>
        /// Values above 4 are stored as 4; lower values, including 0 and negatives, are stored as
        /// given.
        /// </summary>
        public virtual void AssginBounceEffect(int maxtimes)
        {
            if (maxtimes > 4)
            {
                maxtimes = 4;
            }
            CurMaxBounceTimes = maxtimes;
        }



        /// <summary>
        /// Ignored for inactive, despawned or laser projectiles. Stores the target and turn
        /// settings, resets the ramp timer and records the current speed for the arrival slowdown.
        /// Random.Range with int bounds excludes 2, so the circus offset is -1, 0 or 1 and one call
        /// in three gets no swing; the swing size is 45 to 90 degrees. Tracking starts after
        /// TrackDelayTime and has no time limit.
        /// </summary>
        public virtual void AssignTrackData(Transform target, float rotateSpd, float delayTime)
        {
            if (!IsWorking || ProSpawnState != StateOfProSpawn.Spawned)
            {
                return;
            }
            if (IsLaserRayPro)
            {
                return;
            }
            CurTrackObj = target;
            CurTrackAva = target.GetComponent<BasicAvatar>();
            TrackRotateSpd = rotateSpd;
            TrackDelayTime = delayTime;
            m_TrackCurTime = 0;


            m_OffsetParam = Random.Range(-1, 2);
            m_CircusAngle = m_OffsetParam * Random.Range(45f, 90f);
            m_OriCircusAngle = m_CircusAngle;
            m_OffsetParam *= -1;

            _proSpdBeforeChange = CurProSpd;




            StartCoroutine(DelayTrackTimer(false));
        }

        /// <summary>
        /// Timed variant: a zero offset becomes 1, so the swing is never zero, the size is 30 to 90
        /// degrees, and tracking stops TrackMaxLastTime seconds after it starts.
        /// </summary>
        public virtual void AssignTrackData(Transform target, float rotateSpd, float delayTime, float lastTime)
        {
            if (!IsWorking || ProSpawnState != StateOfProSpawn.Spawned)
            {
                return;
            }
            if (IsLaserRayPro)
            {
                return;
            }
            CurTrackObj = target;
            CurTrackAva = target.GetComponent<BasicAvatar>();
            TrackRotateSpd = rotateSpd;
            TrackDelayTime = delayTime;
            TrackMaxLastTime = lastTime;
            m_TrackCurTime = 0;

            m_OffsetParam = Random.Range(-1, 2);
            m_OffsetParam = m_OffsetParam == 0 ? 1 : m_OffsetParam;
            m_CircusAngle = m_OffsetParam * Random.Range(30f, 90f);
            m_OriCircusAngle = m_CircusAngle;
            m_OffsetParam *= -1;

            _proSpdBeforeChange = CurProSpd;

            StartCoroutine(DelayTrackTimer(true));
        }

        /// <summary>
        /// Closes tracking, opens it after TrackDelayTime and, when timed, closes it again after
        /// TrackMaxLastTime.
        /// </summary>
        IEnumerator DelayTrackTimer(bool ifHasTimeLim)
        {
            m_canStartTrack = false;
            yield return new WaitForSeconds(TrackDelayTime);
            m_canStartTrack = true;

            if (ifHasTimeLim)
            {
                yield return new WaitForSeconds(TrackMaxLastTime);
                m_canStartTrack = false;
            }
        }
        #region 本地被动预制体绑定
        /// <summary>
        /// Binds all four local passive lists to the owning avatar, or to the trap for trap-owned
        /// projectiles.
        /// </summary>
        protected void ActiveLocalPrefabTPAb()
        {
            switch (OwnerType)
            {
                case TypeOfOwner.PAbAct:
                case TypeOfOwner.BodyEquipment:
                case TypeOfOwner.Weapon:
                case TypeOfOwner.Avatar:
                    for (int i = 0; i < OnHitLocalPAbList.Count; i++)
                    {
                        OnHitLocalPAbList[i].InitAsLocPAbByPrefab(RelativeAvatar);
                    }
                    for (int i = 0; i < OnHitAandOLocalPAbList.Count; i++)
                    {
                        OnHitAandOLocalPAbList[i].InitAsLocPAbByPrefab(RelativeAvatar);
                    }
                    for (int i = 0; i < OnProRecyclePAbList.Count;i++)
                    {
                        OnProRecyclePAbList[i].InitAsLocPAbByPrefab(RelativeAvatar);
                    }
                    for (int i = 0; i < OnDmgAvaLocPAbList.Count; i++)
                    {
                        OnDmgAvaLocPAbList[i].InitAsLocPAbByPrefab(RelativeAvatar);
                    }
                    break;
                case TypeOfOwner.Trap:
                    for (int i = 0; i < OnHitLocalPAbList.Count; i++)
                    {
                        OnHitLocalPAbList[i].InitAsLocPAbByPrefab(RelativeTrap);
                    }
                    for (int i = 0; i < OnHitAandOLocalPAbList.Count; i++)
                    {
                        OnHitAandOLocalPAbList[i].InitAsLocPAbByPrefab(RelativeTrap);
                    }
                    for (int i = 0; i < OnProRecyclePAbList.Count; i++)
                    {
                        OnProRecyclePAbList[i].InitAsLocPAbByPrefab(RelativeTrap);
                    }
                    for (int i = 0; i < OnDmgAvaLocPAbList.Count; i++)
                    {
                        OnDmgAvaLocPAbList[i].InitAsLocPAbByPrefab(RelativeTrap);
                    }
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Takes the last collider in ProjCollList as MyNormalCollider and records its kind by full
        /// type name; an empty list leaves the projectile without one. The collider is enabled at
        /// the end, which also raises OnOpenCollisionEvent.
        /// </summary>
        protected virtual void InitColliderStuff()
        {
            m_trailRenderer = GetComponent<TrailRenderer>();

            Collider[] colliderArr = ProjCollList.ToArray();
            if (colliderArr.Length == 0)
            {
                return;
            }

            string teststring = colliderArr[colliderArr.Length - 1].GetType().ToString();
            MyNormalCollider = colliderArr[colliderArr.Length - 1];
            if (MyNormalCollider)
            {
                teststring = MyNormalCollider.GetType().ToString();
            }
            switch (teststring)
            {
                case "UnityEngine.SphereCollider":
                    m_ColliderType = EColliderType.SPHERE;
                    break;

                case "UnityEngine.BoxCollider":
                    m_ColliderType = EColliderType.BOX;
                    break;

                case "UnityEngine.CapsuleCollider":
                    m_ColliderType = EColliderType.CAPSULE;
                    break;
            }

            ToggleProCollision(true);
        }

        /// <summary>
        /// Only sphere and capsule colliders have a radius to set; box and unknown types are left
        /// as they are.
        /// </summary>
        public virtual void AssignColliderRadius(float radius)
        {
            switch (m_ColliderType)
            {
                case EColliderType.SPHERE:
                    (MyNormalCollider as SphereCollider).radius = radius;
                    break;

                case EColliderType.CAPSULE:
                    (MyNormalCollider as CapsuleCollider).radius = radius;
                    break;
            }
        }

        /// <summary>
        /// Closing also clears the hit bookkeeping, so avatars, bunkers and overlap counts start
        /// fresh when the collider reopens, and the same targets can be hit again.
        /// </summary>
        public virtual void ToggleProCollision(bool toggle)
        {
            if (!MyNormalCollider)
            {
                return;
            }
            MyNormalCollider.enabled = toggle;

            if (toggle)
            {
                if (OnOpenCollisionEvent != null)
                {
                    OnOpenCollisionEvent();
                }
            }
            else
            {
                CleanImpactInfo();
                if (OnCloseCollisionEvent != null)
                {
                    OnCloseCollisionEvent();
                }
            }
        }

        /// <summary>
        /// Melee only. Keeps the current offset to targetTrans; SyncTransformWithATransOnFixUpdate
        /// applies it again every physics step, and ProjectileMovement stops self-movement while
        /// following is active.
        /// </summary>
        public void StartFollowTargetTrans (Transform targetTrans)
        {
            if (ProjectileType != TypeOfProjectile.MeleeRange)
            {
                return;
            }
            m_IfFollowATrans = true;
            m_targetFollowTrans = targetTrans;
            m_FollowRelativeVec = transform.position - targetTrans.position;
        }

        /// <summary>
        /// Copies targetTrans's facing every physics step, unless a tracking target is already set,
        /// in which case syncing is turned off here.
        /// </summary>
        public void StartSyncTowardWithATrans(Transform targetTrans)
        {
            if (CurTrackObj != null)
            {
                m_IfSyncTowardATrans = false;
                return;
            }
            m_IfSyncTowardATrans = true;
            m_syncTowardTargetTrans = targetTrans;
        }

        /// <summary>
        /// 弹体主要使用SpawnHitEffectObj用于绑定行为
        /// </summary>
        /// <param name="targetObj"></param>
        /// <param name="type"></param>
        public void SyncRenderSortWithTargetObj(BasicObj targetObj, EffectAnimObj.TypeOfSyncWithObjSort type)
        {
            // Update then keeps the projectile 5 sorting orders above (CoverTarget) or below
            // (UnderTarget) the object's base sprite, as long as MySprite is set and the object
            // exists.
            IfSyncRenderSortWithAnObj = true;
            SyncRenderSortObj = targetObj;
            SyncRSortType = type;
        }

        #region 前置守护方法
        /// <summary>
        /// Bounce resolution runs before the lifetime count and movement, so a reflection from this
        /// step's trigger contacts changes the direction before the move. Following and facing sync
        /// run last and override the moved position and rotation.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            ObsReflect();
            OnLifeTimeUpdate();

            ProjectileMovement();

            SyncTransformWithATransOnFixUpdate();
        }

        /// <summary>
        /// Update-begin actions run first; then the animator state is cached in ProjAnimStateInfo
        /// and the render order is synced.
        /// </summary>
        protected virtual void Update()
        {
            if (!IsWorking)
            {
                return;
            }

            //====新内容 20230216 - 运行update前的控制方法
            for (int i = 0; i < TriggerOnUpdateBegin.Count; i++)
            {
                if (TriggerOnUpdateBegin[i].WorkFlag)
                {
                    TriggerOnUpdateBegin[i].OnUpdateBegin();
                }
            }



            if (MySprite != null)
            {
                if (ProjectileAnim != null && ProjectileAnim.isActiveAndEnabled && ProjectileAnim.runtimeAnimatorController)
                {
                    ProjAnimStateInfo = ProjectileAnim.GetCurrentAnimatorStateInfo(0);
                }
                
                if (IfSyncRenderSortWithAnObj && SyncRenderSortObj)
                {
                    switch (SyncRSortType)
                    {
                        case EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget:
                            ChangeRenderSortIndex(SyncRenderSortObj.BaseSprite.sortingOrder + 5);
                            break;
                        case EffectAnimObj.TypeOfSyncWithObjSort.UnderTarget:
                            ChangeRenderSortIndex(SyncRenderSortObj.BaseSprite.sortingOrder - 5);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 弹体移动部分
        /// </summary>
        protected virtual void ProjectileMovement()
        {
            // Self-movement is skipped when moving is off, when the projectile has ended, while it
            // follows a transform, for a bullet spawned inside an obstacle, and under BanSelfMove.
            // Tracking turns the projectile before it moves.
            if (!CanMove)
            {
                return;
            }
            if (!IsWorking)
            {
                return;
            }
            if (m_IfFollowATrans)
            {
                return;
            }
            if (ProjectileType == TypeOfProjectile.Bullet && SpawnInObsFlag)
            {
                return;
            }
            switch (ProSelfMovePermit)
            {
                case TypeOfProSelfMove.FreeSelfMove:
                    break;

                case TypeOfProSelfMove.BanSelfMove:
                    return;
            }
            if (CanTrack || TrackPermitByOutside)
            {
                UpdateTrackTowardVec();
            }
            // Ray-detected projectiles move in one of three ways each step: through the
            // inside-obstacle branch when a ray origin already sits inside a ReflectionLayer
            // collider, through CompleteRayDetect otherwise, and straight forward when nothing is
            // found.
            if (UseRayDetect)
            {
                // A box that is almost zero in x and y and only extends along z tests whether each
                // ray origin lies inside an obstacle.
                Vector3 detectSize = new Vector3(0.0000001f, 0.0000001f, 1);

                bool ray01Check = Physics.CheckBox(RayDe1Center.position, detectSize, transform.rotation, ReflectionLayer);
                bool ray02Check = Physics.CheckBox(RayDe2Center.position, detectSize, transform.rotation, ReflectionLayer);
                m_ObsCheckedFlag = ray01Check || ray02Check;

                // Objects marked as repeats in the last step go back into the hit list, so they
                // stay excluded while the projectile still overlaps them.
                for (int i = 0; i < RepateTarget.Count; i++)
                {
                    if (!FinalHitThroughGoList.Contains(RepateTarget[i]))
                    {
                        FinalHitThroughGoList.Add(RepateTarget[i]);
                    }
                }
                RepateTarget.Clear();

                // Avatars overlapping the projectile centre are hit before any ray is cast, and
                // one already in FinalHitThroughGoList is only marked as a repeat. A non-piercing
                // projectile stops moving for this step at the first live, non-ignored
                // target-layer avatar it meets, whether hit or repeated.
                Collider[] ci = Physics.OverlapBox(
                    transform.position, new Vector3(0, 0, 2f),
                    transform.rotation, TargetLayer);
                if (ci.Length != 0)
                {//存在碰撞
                    int objCheck = 0;
                    for (int i = 0; i < ci.Length; i++)
                    {
                        objCheck = 1 << ci[i].gameObject.layer;
                        if ((objCheck & TargetLayer.value) == objCheck)
                        {
                            BasicAvatar hitAva = ci[i].gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                            if (hitAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead || hitAva == IgnoredAva)
                            {

                                continue;
                            }
                            if (FinalHitThroughGoList.Contains(hitAva.gameObject))
                            {
                                Debug.Log("因已造成过伤害跳过 : " + hitAva.name);
                                RepateTarget.Add(hitAva.gameObject);
                            }
                            else
                            {
                                Debug.Log("对 " + hitAva.name + " 造成伤害");
                                Vector3 ImpactPoint = ci[i].ClosestPoint(transform.position);
                                TriggerActionByHitTargetLayer(hitAva, ImpactPoint);
                                FinalHitThroughGoList.Add(hitAva.gameObject);
                                FinalHitThroughPosList.Add(ImpactPoint);

                            }

                            if (!(CanThrough || (CanBeChangedThrough && ThroughPermitByOutside)))
                            {
                                return;
                            }
                        }
                    }

                }

                //该方式仍存在bug，如果在弹体距离地形较近时，发射弹体会出现错误射线结果
                if (m_ObsCheckedFlag)
                {
                    // Inside an obstacle: a single ray from the centre, as long as this step's
                    // travel and sorted by distance, decides where the projectile ends up.
                    m_FinalRayDetected = false;
                    Debug.DrawRay(transform.position, transform.right * CurProSpd * Time.fixedDeltaTime, Color.red);

                    RaycastHit[] cdh = Physics.RaycastAll(
                    transform.position, transform.right,
                    CurProSpd * Time.fixedDeltaTime,
                    RayDetectLayer).OrderBy(h => h.distance).ToArray();

                    // Nothing ahead: the hit list is reset and the projectile moves its full step.
                    if (cdh.Length == 0)
                    {//无碰撞
                        //重置
                        FinalHitThroughGoList.Clear();
                        FinalHitThroughPosList.Clear();
                        m_ObsLastImpact = null;
                        transform.position += transform.right * CurProSpd * Time.fixedDeltaTime * m_TimeScaleParam;
                        return;
                    }
                    //有碰撞
                    m_NextHitGO = null;
                    bool ifEnemyDetected = false;
                    // idSet keeps an avatar with several colliders from being listed twice in this
                    // scan.
                    bool ifAllowHitThrough = CanThrough || (ThroughPermitByOutside && CanBeChangedThrough);
                    HashSet<BasicAvatar> idSet = new HashSet<BasicAvatar>();
                    for (int i = 0; i < cdh.Length; i++)
                    {
                        //最新逻辑：
                        //  掩体特殊设计
                        if (cdh[i].collider.gameObject.layer == 11)
                        {
                            // A terrain obstacle or bunker stops the scan and becomes the next
                            // hit. Bunkers always fire the bunker actions, even when one was the
                            // last impact; a terrain obstacle that was the last impact is skipped
                            // so the projectile can leave it.
                            if (cdh[i].collider.gameObject.CompareTag("TerrainObs") || cdh[i].collider.gameObject.CompareTag("Bunker"))
                            {
                                if(cdh[i].collider.gameObject.tag == "Bunker")
                                {
                                    TriggerActionByHitBunker(cdh[i].collider.gameObject.GetComponent<IBreakableObj>(), transform.position, MySpriteRenderer.sortingOrder);
                                }
                                else if (m_ObsLastImpact && m_ObsLastImpact == cdh[i].collider.transform.gameObject)
                                {
                                    continue;
                                }

                                m_NextHitGO = cdh[i].collider.transform.gameObject;
                                m_NextCorrectedPos = cdh[i].point;
                                m_NextHitP = cdh[i];
                                m_ObsLastImpact = m_NextHitGO;
                                m_SingleRayList.Add(cdh[i]);
                                break;
                            }
                        }
                        // Target-layer hits record the avatar, not the collider; dead, ignored,
                        // repeated or already-listed avatars are skipped.
                        if (((1 << cdh[i].collider.transform.gameObject.layer) & TargetLayer.value) == (1 << cdh[i].collider.transform.gameObject.layer))
                        {
                            BasicAvatar tempAva = cdh[i].collider.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;

                            if (tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead || tempAva == IgnoredAva)
                            {
                                continue;
                            }

                            if (FinalHitThroughGoList.Contains(tempAva.gameObject))
                            {
                                RepateTarget.Add(tempAva.gameObject);
                                continue;
                            }

                            if (idSet.Contains(tempAva)) continue;
                            idSet.Add(tempAva);
                            m_SingleRayList.Add(cdh[i]);
                            m_NextCorrectedPos = cdh[i].point;
                            m_NextHitP = cdh[i];
                            m_NextHitGO = tempAva.gameObject;
                            ifEnemyDetected = true;
                        }
                        else if (cdh[i].collider.transform.gameObject.layer == 8 && HurtHostileProLv != LvOfHurtToHostilePro.Null)
                        {
                            // A projectile on layer 8 becomes the next hit, but only a bullet of
                            // another camp is added to the hit list.
                            BasicProjectile proPros = cdh[i].collider.transform.GetComponent<ProCollider>().RelativePro;
                            if (!proPros)
                            {
                                continue;
                            }
                            bool canHurtHostilePro = false;
                            switch (HurtHostileProLv)
                            {
                                case LvOfHurtToHostilePro.Lv1:
                                    canHurtHostilePro = true;
                                    break;
                                case LvOfHurtToHostilePro.Lv2:
                                    canHurtHostilePro = true;
                                    break;
                            }
                            if (canHurtHostilePro)
                            {
                                if (proPros.ProjectileType == TypeOfProjectile.Bullet && proPros.ProjectileCamp != ProjectileCamp)
                                {
                                    m_SingleRayList.Add(cdh[i]);
                                }
                            }
                            m_NextCorrectedPos = cdh[i].point;
                            m_NextHitGO = proPros.gameObject;
                            m_NextHitP = cdh[i];
                            ifEnemyDetected = true;
                        }

                        //该部分完全可以做到若击中敌人则发射物停下,不过一致处理几乎是百利无一害（虽然一开始用不到)
                        //====将障碍物检测和穿透交换位置至贯穿判定之后
                        else if (cdh[i].collider.transform.gameObject.layer == 20 && cdh[i].collider.transform.GetComponent<BreakAbleGizmos>())
                        {
                            // Breakables on layer 20 that carry BreakAbleGizmos are listed for
                            // damage without becoming the next hit.
                            m_SingleRayList.Add(cdh[i]);
                        }
                        else
                        {
                            continue;
                        }
                        // A non-piercing projectile stops the scan at the first avatar or
                        // projectile.
                        if (ifEnemyDetected && !ifAllowHitThrough)
                        {
                            break;
                        }
                    }

                    #region 允许贯穿后只能伤害到一个敌人的解决方式
                    //防止出现射线发射起始点的对象先被击中导致射线检测来自于发射物本身

                    FinalHitThroughGoList.Clear();
                    FinalHitThroughPosList.Clear();
                    // The hit list is rebuilt from this scan alone; target-layer colliders are
                    // mapped to their avatar's GameObject, so OnHitTargetByRay can find
                    // BasicAvatar on it.
                    GameObject tempObj = null;
                    for (int i = 0; i < m_SingleRayList.Count; i++)
                    {
                        //====20230320将获取到的对象统一为AvatarGO直接进行获取
                        int objCheck2 = 1 << m_SingleRayList[i].collider.gameObject.layer;
                        if ((objCheck2 & TargetLayer.value) == objCheck2)
                        {
                            tempObj = m_SingleRayList[i].collider.GetComponent<AvaSelfCollDetecter>().RelativeAva.gameObject;
                        }
                        else 
                        {
                            tempObj = m_SingleRayList[i].collider.gameObject;
                        }
                        FinalHitThroughGoList.Add(tempObj);
                        FinalHitThroughPosList.Add(m_SingleRayList[i].point);
                    }
                    m_SingleRayList.Clear();


                    OnHitTargetByRay();

                    // Nothing became the next hit, so the projectile moves on and forgets the last
                    // obstacle.
                    if (!m_NextHitGO)
                    {
                        m_ObsLastImpact = null;
                        transform.position += CurProSpd * Time.fixedDeltaTime * transform.right * m_TimeScaleParam;
                        return;
                    }

                    #endregion
                    // An obstacle puts the projectile at the hit point and runs bounce or end
                    // handling; a piercing projectile moves its full step; any other projectile
                    // stops at the hit point.
                    if (m_NextHitGO.layer == 11)
                    {
                        transform.position = m_NextCorrectedPos;
                        OnHitObsByRay();
                    }
                    else if (ifAllowHitThrough)
                    {
                        transform.position += CurProSpd * Time.fixedDeltaTime * transform.right;
                    }
                    else
                    {
                        transform.position = m_NextHitP.point;
                    }
                    return;
                }
                // Usual case: two parallel rays from RayDe1Center and RayDe2Center, each as long
                // as this step's travel.
                CompleteRayDetect(RayDe1Center.position, RayDe2Center.position, CurProSpd * Time.fixedDeltaTime);
                if (m_FinalRayDetected)
                {
                    // Piercing projectiles move their full step and apply every listed hit; a
                    // non-piercing one that hit a target-layer avatar moves to the corrected
                    // position, applies the hit and returns.
                    bool ifAllowPenetrate = CanThrough || ThroughPermitByOutside;


                    if (ifAllowPenetrate)
                    {
                        transform.position += (CurProSpd * Time.fixedDeltaTime) * m_TimeScaleParam * transform.right;
                        OnHitTargetByRay();
                    }
                    else if (((1 << m_NextHitGO.layer) & TargetLayer.value) == (1 << m_NextHitGO.layer))
                    {
                        transform.position = m_NextCorrectedPos;
                        OnHitTargetByRay();
                        return;
                    }

                    // Past that, the kind of the next hit decides the move. Obstacles on layer 11
                    // put the projectile at the corrected position, where a Bunker fires its
                    // actions and ends the projectile and terrain goes to bounce handling. Layer
                    // 16 lets it pass, a hostile projectile on layer 8 puts it at the position and
                    // destroys that projectile, and a layer 20 breakable lets a non-piercing
                    // projectile pass and applies the listed hits.
                    if (m_NextHitGO.layer == 11)
                    {
                        if (!ifAllowPenetrate)
                        {
                            OnHitTargetByRay();
                        }
                        transform.position = m_NextCorrectedPos;
                        if (m_NextHitGO.tag == "Bunker")
                        {
                            TriggerActionByHitBunker(m_NextHitGO.GetComponent<IBreakableObj>(), m_NextHitP.point, MySpriteRenderer.sortingOrder);
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        }
                        else
                        {
                            OnHitObsByRay();
                        }
                    }
                    else if (m_NextHitGO.layer == 16)
                    {
                        transform.position += (CurProSpd * Time.fixedDeltaTime) * m_TimeScaleParam * transform.right;
                    }
                    else if (m_NextHitGO.layer == 8)
                    {
                        transform.position = m_NextCorrectedPos;
                        OnHitProByRay();
                    }
                    else if (m_NextHitGO.layer == 20 && !ifAllowPenetrate)//指的是技术竞赛中制造的特挑可击破障碍物
                    {
                        transform.position += (CurProSpd * Time.fixedDeltaTime) * m_TimeScaleParam * transform.right;
                        OnHitTargetByRay();
                    }
                }
                else
                {
                    transform.position += transform.right * CurProSpd * m_TimeScaleParam * Time.fixedDeltaTime;
                    m_ObsLastImpact = null;
                }
                return;
            }
            else
            {
                // Non-ray projectiles move along their facing, or along SubNodeForTrackDirection
                // when one is set; with MoveOnlyWhenTrack they wait for tracking to open.
                if (MoveOnlyWhenTrack && !m_canStartTrack)
                {
                    return;
                }
                if(SubNodeForTrackDirection)
                {
                    transform.position += SubNodeForTrackDirection.right * CurProSpd * m_TimeScaleParam * Time.fixedDeltaTime;
                }
                else
                {
                    transform.position += transform.right * CurProSpd * m_TimeScaleParam * Time.fixedDeltaTime;
                }
            }
        }

        /// <summary>
        /// Applies the stored offset to the followed transform, and copies the facing of the sync
        /// transform while no tracking target is set.
        /// </summary>
        protected virtual void SyncTransformWithATransOnFixUpdate()
        {
            if (m_IfFollowATrans && ProjectileType == TypeOfProjectile.MeleeRange)
            {
                transform.position = m_targetFollowTrans.position + m_FollowRelativeVec;
            }


            if (m_IfSyncTowardATrans && !CurTrackObj)
            {
                SetTowardVec(m_syncTowardTargetTrans.right);
            }
        }
        #endregion


        #region 追踪相关
        /// <summary>
        /// Only projectiles with CanBeForcedToMove react: the projectile turns to vec and moves
        /// velocity units per second, scaled by this frame's deltaTime.
        /// </summary>
        public virtual void BeForcedToMove(Vector3 vec, float velocity)
        {
            if (!CanBeForcedToMove)
            {
                return;
            }
            transform.right = vec;
            transform.position += vec * velocity * Time.deltaTime;
        }

        /// <summary>
        /// Turning stops while the tracked avatar is dead, and before DelayTrackTimer opens
        /// tracking.
        /// </summary>
        protected virtual void UpdateTrackTowardVec()
        {
            if (CurTrackAva && CurTrackAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
            {
                return;
            }

            if (CurTrackObj && m_canStartTrack)
            {
                if(SubNodeForTrackDirection)
                {
                    UpdateDirectionFoTrack(SubNodeForTrackDirection);
                }
                else
                {
                    UpdateDirectionFoTrack(transform);
                }
            }
        }

        /// <summary>
        /// Turns curTran in the XY plane toward the target by the current turn rate, taking the
        /// turn direction from the z of the cross product as SetTowardVec does.
        /// </summary>
        private void UpdateDirectionFoTrack(Transform curTran)
        {
            Vector3 trackVec = (CurTrackObj.position - curTran.position).normalized;

            Vector3 convertVec = new Vector3(trackVec.x, trackVec.y, 0.0f);

            float angle = Vector3.Angle(curTran.right, convertVec);

            m_TrackCurTime += Time.deltaTime;

            // The turn rate ramps linearly from TrackRotateSpd to 1.4 times that value over
            // m_TrackASpdChangeTime and then stays there.
            float totalSpd = Mathf.Lerp(TrackRotateSpd, TrackRotateSpd * 1.4f, m_TrackCurTime / m_TrackASpdChangeTime);

            // The circus angle moves 200 degrees per second in the direction of m_OffsetParam and
            // reverses whenever its magnitude is not below the starting magnitude; its current
            // value is added to the turn rate.
            if (CircusTrack)
            {
                if (Mathf.Abs(m_CircusAngle) < Mathf.Abs(m_OriCircusAngle))
                {
                    m_CircusAngle += m_OffsetParam * Time.deltaTime * 200f;
                }
                else
                {
                    m_OffsetParam *= -1;
                    m_CircusAngle += m_OffsetParam * Time.deltaTime * 200f;
                }
                totalSpd += m_CircusAngle;
            }

            // When one frame's turn would pass the remaining angle, totalSpd is replaced by that
            // angle before it is scaled by deltaTime.
            if (totalSpd * Time.deltaTime > angle)
            {
                totalSpd = angle;
            }

            if (Vector3.Cross(curTran.right, convertVec).z > 0)
            {
                curTran.rotation = Quaternion.Euler(new Vector3(0, 0, curTran.eulerAngles.z + totalSpd * Time.deltaTime));
            }
            else
            {
                curTran.rotation = Quaternion.Euler(new Vector3(0, 0, curTran.eulerAngles.z - totalSpd * Time.deltaTime));
            }

            // Inside ReduceSpdStartDis, speed scales with distance from the value stored by
            // AssignTrackData: with a start distance of 3, a distance of 1.5 and 20 stored, the
            // speed is 10. Outside that distance the stored speed is restored.
            if (ReduceSpdWhenArrive)
            {
                _curDisBetweenTarget = Vector3.Distance(curTran.position, CurTrackObj.transform.position);
                if (_curDisBetweenTarget <= ReduceSpdStartDis)
                {
                    CurProSpd = Mathf.Lerp(0, _proSpdBeforeChange, _curDisBetweenTarget / ReduceSpdStartDis);
                }
                else
                {
                    CurProSpd = _proSpdBeforeChange;
                }
            }
        }
        private float _curDisBetweenTarget = 0.0f;
        /// <summary>
        /// Speed recorded when tracking was assigned; the arrival slowdown scales it and restores
        /// it.
        /// </summary>
        private float _proSpdBeforeChange;
        #endregion
        /// <summary>
        /// Combines the two rays. Each PerRayDetect fills its own hit lists, then the nearer hit,
        /// measured as squared distance from its origin (10000 when a ray found nothing), becomes
        /// m_NextHitGO. The projectile centre position is derived from that hit, and both rays' hit
        /// lists are merged into the Final lists in distance order.
        /// </summary>
        protected virtual void CompleteRayDetect(Vector3 startPos01, Vector3 startPos02, float dis)
        {
            PerRayDetect(startPos01, dis, ref m_NextHit01GO, ref m_NextCorrectedPos01,ref m_NextHitP01, ref m_HasRay01Detected, HitThroughGoList01, HitThrounghPos01,m_Ray01Dis,  1);
            PerRayDetect(startPos02, dis, ref m_NextHit02GO, ref m_NextCorrectedPos02,ref m_NextHitP02, ref m_HasRay02Detected, HitThroughGoList02, HitThrounghPos02,m_Ray02Dis, 2);

            FinalHitThroughGoList.Clear();
            FinalHitThroughPosList.Clear();
            if (m_HasRay01Detected || m_HasRay02Detected)
            {
                m_FinalRayDetected = true;
                float ray01ToEndPoint = m_HasRay01Detected ? (Vector3.SqrMagnitude(m_NextCorrectedPos01 - startPos01)) : 10000f;
                float ray02ToEndPoint = m_HasRay02Detected ? (Vector3.SqrMagnitude(m_NextCorrectedPos02 - startPos02)) : 10000f;
                Transform selectTransform;
                Vector3 selectMCP;
                if (ray01ToEndPoint < ray02ToEndPoint)
                {
                    m_NextHitGO = m_NextHit01GO;
                    m_NextHitP = m_NextHitP01;
                    selectTransform = RayDe1Center;
                    selectMCP = m_NextCorrectedPos01;
                }
                else
                {
                    m_NextHitGO = m_NextHit02GO;
                    m_NextHitP = m_NextHitP02;
                    selectTransform = RayDe2Center;
                    selectMCP = m_NextCorrectedPos02;
                }
                // The chosen ray origin sits this far along local x from the centre, so the centre
                // must be placed that far from the hit point.
                float distanceFromCenterToProCenter = Mathf.Abs(selectTransform.localPosition.x);

                // extraDis starts at -0.01, adds d * tan of the angle between the backward facing
                // and the wall normal, and is then capped at 0. With d = 0.5, a head-on hit (angle
                // 0) gives -0.01, while 45 degrees gives 0.49, which the cap turns into 0.
                float angleBetweenProAndNormalWall = Vector3.Angle(-transform.right, m_NextHitP.normal);

                float extraDis = -0.01f;
                if (angleBetweenProAndNormalWall != 90 && angleBetweenProAndNormalWall != 270)
                {
                    extraDis += distanceFromCenterToProCenter * Mathf.Tan(angleBetweenProAndNormalWall * Mathf.Deg2Rad);
                }
                extraDis = extraDis > 0 ? 0 : extraDis;
                // scaleParam is +1 or -1 by the sign of localScale.x, so a mirrored projectile
                // shifts the other way; a ray 1 hit shifts forward by d and a ray 2 hit shifts
                // backward by d.
                int scaleParam = (int)(Mathf.Abs(transform.localScale.x) / transform.localScale.x);
                m_NextCorrectedPos = selectMCP + (transform.right * extraDis) + (transform.right * distanceFromCenterToProCenter * scaleParam * (ray01ToEndPoint < ray02ToEndPoint ? 1 : -1));
                // Objects seen by both rays keep only their ray 1 entry; the two sorted lists are
                // then merged by distance. With ray 1 at distances 1 and 4 and ray 2 at 2 and 5,
                // the order is 1, 2, 4, 5: the loop ends when one list is empty, and the rest of
                // the other is appended.
                if (HitThroughGoList01.Count > 0 || HitThroughGoList02.Count > 0)
                {
                    for (int i = 0; i < HitThroughGoList02.Count; i++)
                    {
                        if (HitThroughGoList01.Contains(HitThroughGoList02[i]))
                        {
                            HitThroughGoList02.RemoveAt(i);
                            HitThrounghPos02.RemoveAt(i);
                            m_Ray02Dis.RemoveAt(i);
                            i--;
                        }
                    }

                    while (m_Ray01Dis.Count != 0 && m_Ray02Dis.Count != 0)
                    {
                        if (m_Ray01Dis[0] <= m_Ray02Dis[0])
                        {
                            {
                                FinalHitThroughGoList.Add(HitThroughGoList01[0]);
                                FinalHitThroughPosList.Add(HitThrounghPos01[0]);
                                m_Ray01Dis.RemoveAt(0);
                                HitThrounghPos01.RemoveAt(0);
                                HitThroughGoList01.RemoveAt(0);
                            }
                        }
                        else
                        {
                            FinalHitThroughGoList.Add(HitThroughGoList02[0]);
                            FinalHitThroughPosList.Add(HitThrounghPos02[0]);
                            m_Ray02Dis.RemoveAt(0);
                            HitThrounghPos02.RemoveAt(0);
                            HitThroughGoList02.RemoveAt(0);
                        }
                    }

                    List<GameObject> backupList = m_Ray01Dis.Count == 0 ? HitThroughGoList02 : HitThroughGoList01;
                    List<Vector3> backupPosV = m_Ray01Dis.Count == 0 ? HitThrounghPos02 : HitThrounghPos01;
                    for (int i = 0; i < backupList.Count; i++)
                    {
                        FinalHitThroughGoList.Add(backupList[i]);
                        FinalHitThroughPosList.Add(backupPosV[i]);
                    }
                }

                m_ObsLastImpact = m_NextHitGO;
                return;
            }

            // No hit on either ray: objects marked as repeats become the new hit list, so they
            // stay excluded at the next step.
            m_ObsLastImpact = null;
            m_FinalRayDetected = false;
            FinalHitThroughGoList.Clear();
            FinalHitThroughPosList.Clear();
            for (int i = 0; i < RepateTarget.Count; i++)
            {
                FinalHitThroughGoList.Add(RepateTarget[i]);
            }
            RepateTarget.Clear();
        }


        /// <summary>
        /// Casts one ray along the facing, sorted by distance, and reports through the ref
        /// parameters; by default nothing is hit and the corrected position is the ray's end.
        /// Terrain or bunker obstacles other than the last impact, and layer 16, stop the scan at
        /// once. Target-layer avatars, layer 20 breakables and bullets of another camp are
        /// collected with their points and distances, and a non-piercing projectile stops after the
        /// first collected avatar or projectile.
        /// </summary>
        protected virtual void PerRayDetect(Vector3 startPos, float dis, ref GameObject nextHitObj, ref Vector3 nextCorPos,ref RaycastHit rayHitInfor, ref bool hasRayDetected, List<GameObject> hitThroughObjList, List<Vector3> hitPos,List<float> rayDisList, int rayIndex)
        {
            Debug.DrawRay(startPos, transform.right * dis, Color.red);

            RaycastHit[] cdh = Physics.RaycastAll(
                startPos, transform.right, dis,
                RayDetectLayer).OrderBy(h => h.distance).ToArray();
            rayDisList.Clear();
            nextHitObj = null;
            nextCorPos = startPos + transform.right * dis;
            hasRayDetected = false;
            hitThroughObjList.Clear();
            hitPos.Clear();
            if (cdh.Length == 0)
            {
                return;
            }

            int i = 0;
            bool ifAllowHitThrough = CanThrough || ThroughPermitByOutside;
            for (; i < cdh.Length; i++)
            {
                if (cdh[i].collider.transform.gameObject.layer == 11)
                {
                    if (cdh[i].collider.transform.gameObject.CompareTag("TerrainObs") || cdh[i].collider.transform.gameObject.CompareTag("Bunker"))
                    {
                        if (m_ObsLastImpact && m_ObsLastImpact == cdh[i].collider.transform.gameObject)
                        {
                            continue;
                        }
                        hasRayDetected = true;
                        nextHitObj = cdh[i].collider.transform.gameObject;
                        nextCorPos = cdh[i].point;
                        rayHitInfor = cdh[i];
                        return;
                    }
                }

                if (((1 << cdh[i].collider.transform.gameObject.layer) & TargetLayer.value) == (1 << cdh[i].collider.transform.gameObject.layer))
                {
                    BasicAvatar tempAva = cdh[i].collider.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;

                    // Dead, ignored and already-collected avatars are skipped; an avatar hit in an
                    // earlier step is added to RepateTarget once and skipped.
                    if (tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead || tempAva == IgnoredAva
                        || hitThroughObjList.Contains(tempAva.gameObject))
                    {
                        nextCorPos = startPos + transform.right * dis;
                        hasRayDetected = false;
                        continue;
                    }

                    if (FinalHitThroughGoList.Contains(tempAva.gameObject))
                    {
                        if(RepateTarget.Contains(tempAva.gameObject))
                        {
                            continue;
                        }
                        RepateTarget.Add(tempAva.gameObject);
                        continue;
                    }

                    hasRayDetected = true;
                    nextHitObj = tempAva.gameObject;
                    nextCorPos = cdh[i].point;
                    rayHitInfor = cdh[i];
                    hitThroughObjList.Add(tempAva.gameObject);
                    hitPos.Add(cdh[i].point);
                    rayDisList.Add(cdh[i].distance);
                }
                else
                {
                    // Breakables are collected but leave the corrected position at the ray's end
                    // and do not stop the scan.
                    if (cdh[i].collider.transform.gameObject.layer == 20)
                    {
                        if (!cdh[i].collider.transform.GetComponent<BreakAbleGizmos>())
                        {
                            continue;
                        }
                        hasRayDetected = true;

                        nextHitObj = cdh[i].collider.transform.gameObject;
                        nextCorPos = startPos + transform.right * dis;
                        rayHitInfor = cdh[i];
                        hitThroughObjList.Add(cdh[i].collider.transform.gameObject);
                        hitPos.Add(cdh[i].point);
                        rayDisList.Add(cdh[i].distance);
                        continue;
                    }
                    else if (cdh[i].collider.transform.gameObject.layer == 16)
                    {
                        hasRayDetected = true;
                        nextHitObj = cdh[i].collider.transform.gameObject;
                        // Layer 16 places the projectile just past the hit point.
                        nextCorPos = cdh[i].point + (transform.right * 0.01f);
                        rayHitInfor = cdh[i];
                        return;
                    }
                    else if (cdh[i].collider.transform.gameObject.layer == 8 && HurtHostileProLv != LvOfHurtToHostilePro.Null)
                    {
                        BasicProjectile proPros = cdh[i].collider.transform.GetComponent<ProCollider>().RelativePro;
                        if (!proPros)
                        {
                            continue;
                        }
                        bool canHurtHostilePro = false;
                        switch (HurtHostileProLv)
                        {
                            case LvOfHurtToHostilePro.Lv1:
                                canHurtHostilePro = true;
                                break;
                            case LvOfHurtToHostilePro.Lv2:
                                canHurtHostilePro = true;
                                break;
                        }
                        if (!canHurtHostilePro)
                        {
                            continue;
                        }
                        // Only bullets of another camp can be destroyed; other projectiles are
                        // passed over.
                        if (proPros.ProjectileType != TypeOfProjectile.Bullet || proPros.ProjectileCamp == ProjectileCamp)
                        {
                            continue;
                        }
                        hasRayDetected = false;
                        nextCorPos = transform.position + transform.right * dis;
                        if (FinalHitThroughGoList.Contains(proPros.gameObject))
                        {
                            RepateTarget.Add(proPros.gameObject);
                            continue;
                        }

                        if(proPros.gameObject != nextHitObj)
                        {
                            hasRayDetected = true;
                            nextHitObj = cdh[i].collider.transform.gameObject;
                            nextCorPos = cdh[i].point;
                            rayHitInfor = cdh[i];
                            hitThroughObjList.Add(proPros.gameObject);
                            hitPos.Add(cdh[i].point);
                            rayDisList.Add(cdh[i].distance);
                        }

                    }
                    else
                    {
                        hasRayDetected = false;
                        nextCorPos = transform.position + transform.right * dis;
                        continue;
                    }
                }
                if (!(ifAllowHitThrough))
                {
                    break;
                }
            }
        }

        public void AddRayHitReject(GameObject obj)
        {
            m_RayHitEventRejectCond.AddLast(obj);
        }
        /// <summary>
        /// Removes one occurrence; the block lifts once every added object has been removed.
        /// </summary>
        public void RemoveRayHitReject(GameObject obj)
        {
            m_RayHitEventRejectCond.Remove(obj);
        }



        /// <summary>
        /// Fires the owner and local hit-anything passives with no target avatar at the projectile
        /// position, then lets CheckReflection bounce or end the projectile.
        /// </summary>
        protected virtual void OnHitObsByRay()
        {
            if (!IsWorking)
            {
                return;
            }
            if(m_RayHitEventRejectCond.Count!=0)
            {
                 return;
            }
            TriggerOwnerProHitAandOPAb(null, transform.position);
            TriggerOnHitAandOLocalPab(null, transform.position);
            CheckReflection();
        }

        /// <summary>
        /// Applies the hits in FinalHitThroughGoList and skips repeats. A non-piercing projectile
        /// works through the entries in order until the first projectile or avatar: a projectile is
        /// destroyed through OnHitProByRay, breakables before it take damage by source limit, and
        /// an avatar hit uses m_NextHitGO with that entry's point. A piercing projectile applies
        /// every entry.
        /// </summary>
        protected virtual void OnHitTargetByRay()
        {
            if (!IsWorking)
            {
                return;
            }
            if (m_RayHitEventRejectCond.Count != 0)
            {
                return;
            }
            if (!(CanThrough || ThroughPermitByOutside))
            {
                for (int i = 0; i < FinalHitThroughGoList.Count; i++)
                {
                    if (!RepateTarget.Contains(FinalHitThroughGoList[i]))
                    {
                        if (FinalHitThroughGoList[i].layer == 8)
                        {
                            // OnHitProByRay reads m_NextHitGO, so the entry is swapped in for the
                            // call and the previous value is restored afterwards.
                            GameObject tempObj = m_NextHitGO;
                            m_NextHitGO = FinalHitThroughGoList[i];
                            OnHitProByRay();
                            m_NextHitGO = tempObj;
                            return;
                        }
                        else if (FinalHitThroughGoList[i].layer == 20)
                        {
                            IBreakableObj bka = FinalHitThroughGoList[i].GetComponent<IBreakableObj>();
                            if (bka != null && (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim
                                || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy && ProjectileCamp == CampOfProjectile.EnemyPro)
                                || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro)))
                            {
                                bka.TakeDamage(CurProDmg);
                            }
                        }
                        else
                        {
                            BasicAvatar thita = m_NextHitGO.GetComponent<BasicAvatar>();
                            if (thita != IgnoredAva && thita != null)
                            {
                                Debug.Log("hit");
                                TriggerActionByHitTargetLayer(thita, FinalHitThroughPosList[i]);
                            }
                            return;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("check hit object : " + FinalHitThroughGoList.Count.ToString());
                for (int i = 0; i < FinalHitThroughGoList.Count; i++)
                {
                    if (!RepateTarget.Contains(FinalHitThroughGoList[i]))
                    {
                        if (FinalHitThroughGoList[i].layer == 8)
                        {
                            GameObject tempObj = m_NextHitGO;
                            m_NextHitGO = FinalHitThroughGoList[i];
                            OnHitProByRay();
                            m_NextHitGO = tempObj;
                        }
                        else if (FinalHitThroughGoList[i].layer == 20)
                        {
                            IBreakableObj bka = FinalHitThroughGoList[i].GetComponent<IBreakableObj>();
                            if (bka != null && (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim
                                || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy && ProjectileCamp == CampOfProjectile.EnemyPro)
                                || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro)))
                            {
                                bka.TakeDamage(CurProDmg);
                            }
                        }
                        else
                        {
                            Debug.Log("check as avatar");
                            BasicAvatar thita = FinalHitThroughGoList[i].GetComponent<BasicAvatar>();
                            if (thita != IgnoredAva && thita != null)
                            {
                                TriggerActionByHitTargetLayer(thita, FinalHitThroughPosList[i]);
                                Debug.Log("对目标造成伤害 : " + thita.gameObject.name);
                            }
                            else
                            {
                                Debug.Log("ignore case Ignored Mark");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the projectile in m_NextHitGO through BeEliminated, which skips that
        /// projectile's natural-end passives, and ends this one unless it pierces.
        /// </summary>
        protected virtual void OnHitProByRay()
        {
            if(m_RayHitEventRejectCond.Count != 0)
            {
                return;
            }
            BasicProjectile oriPro = m_NextHitGO?.GetComponent<ProCollider>()?.RelativePro;
            if (!oriPro)
            {
                Debug.LogError("检测到发射物 ： " + m_NextHitGO.transform.name + " 未绑定碰撞器代码");
            }
            if (oriPro)
            {
                oriPro.BeEliminated();
            }
            
            if (!(CanThrough || ThroughPermitByOutside))
            {
                EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
        }

        /// <summary>
        /// With a bounce permit and budget left, a ray projectile pauses for one frame and bounces
        /// off the ray's hit normal in DelyTrailCoro, while a trigger projectile casts from one
        /// unit behind to find the wall normal and ends if none lies within 10 units. The hit
        /// effect goes at the ray hit point shifted by the chosen origin's offset, and repeats are
        /// removed from the hit list. Without a permit or budget, the effect spawns at the
        /// corrected position and the projectile ends.
        /// </summary>
        protected virtual void CheckReflection()
        {
            if (BouncePermitByOutside || CanBounce)
            {
                if (m_currentBounceTimes < CurMaxBounceTimes)
                {
                    Vector3 backwardRayStartPos = transform.position - transform.right * 1f;
                    Debug.DrawLine(transform.position, (transform.right) * 10 + transform.position);
                    if (!UseRayDetect)
                    {
                        if (Physics.Raycast(backwardRayStartPos, transform.right, out RaycastHit hit, 10f, ReflectionLayer))
                        {
                            Vector3 normal = hit.normal;
                            PassiveBounce(normal);
                        }
                        else
                        {
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        }
                    }
                    else
                    {
                        IsWorking = false;
                        StartCoroutine(DelyTrailCoro());
                    }

                    Vector3 effectPos = m_NextHitP.point;
                    if (m_NextHitP.point == m_NextHitP01.point)
                    {
                        effectPos += transform.right * Mathf.Abs(RayDe1Center.localPosition.x);
                    }
                    else
                    {
                        effectPos -= transform.right * Mathf.Abs(RayDe2Center.localPosition.x);
                    }
                    if (HitObsEffectPre)
                    {
                        SpawnHitEffectObj(HitObsEffectPre,effectPos, Vector3.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                    }

                    for (int i = 0; i < RepateTarget.Count; i++)
                    {
                        int localIndex = FinalHitThroughGoList.IndexOf(RepateTarget[i]);
                        if (localIndex != -1)
                        {
                            FinalHitThroughGoList.RemoveAt(localIndex);
                            FinalHitThroughPosList.RemoveAt(localIndex);
                        }
                    }
                    RepateTarget.Clear();
                }
                else
                {
                    SpawnHitEffectObj(HitObsEffectPre, m_NextCorrectedPos, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                    EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                }
            }
            else
            {
                SpawnHitEffectObj(HitObsEffectPre, m_NextCorrectedPos, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
        }

        protected virtual void PassiveBounce(Vector3 normal)
        {
            // Reaching CurMaxBounceTimes clears the trigger-collected obstacle list and enters the
            // end of the projectile.
            if (m_currentBounceTimes >= CurMaxBounceTimes)
            {
                ColliderList.Clear();
                EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }

            // Reflects the facing about normal. A particle trail is left behind under the effect
            // pool root and a fresh one is attached, so the old segment stays at the bounce point.
            if (CurrentTrailObj)
            {
                CurrentTrailObj.parent = MainLevelScene.EffectPool.transform;
                CurrentTrailObj.localScale = Vector3.one;
            }

            Vector3 newTowardVec = Vector3.Reflect(transform.right, normal);
            transform.right = newTowardVec;

            if (CurrentTrailObj)
            {
                GameObject curPrefab = EffectLoader.GetEffectObj(TrailParticleObj.name);
                curPrefab = curPrefab == null ? TrailParticleObj : curPrefab;

                CurrentTrailObj = MainLevelScene.EffectPool.Spawn(curPrefab);
                CurrentTrailObj.parent = ParticleTrackingPosition;
                CurrentTrailObj.localPosition = Vector3.zero;
                CurrentTrailObj.rotation = ParticleTrackingPosition.rotation;
                CurrentTrailObj.localScale = Vector3.one;
                ParticleSystem ps = CurrentTrailObj.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.GetComponent<Renderer>().sortingOrder = MySpriteRenderer.sortingOrder + 1;
                }
                m_TrailObjList.Add(CurrentTrailObj);
            }

            // The small nudge along the new facing, the bounce count, and the cleared hit lists
            // let targets hit before the bounce be hit again.
            transform.position += transform.right * 0.0001f;
            ++m_currentBounceTimes;
            FinalHitThroughGoList.Clear();
            FinalHitThroughPosList.Clear();
            RepateTarget.Clear();
            m_ImpactState.Clear();
        }

        /// <summary>
        /// Waits one frame with IsWorking off, so no ray handling runs in between, then bounces and
        /// resumes work.
        /// </summary>
        protected IEnumerator DelyTrailCoro()
        {
            yield return null;
            PassiveBounce(m_NextHitP.normal);
            IsWorking = true;
        }

        /// <summary>
        /// World centre of a box collider: its transform position plus its centre scaled by
        /// localScale, ignoring rotation and z. Sphere, capsule and any other collider give
        /// Vector3.zero.
        /// </summary>
        public Vector3 GetCorrectCenterPosition(Collider targetCollider)
        {
            string type = targetCollider.GetType().ToString();
            Vector3 retPos = Vector3.zero;
            switch (type)
            {
                case "UnityEngine.SphereCollider":

                    break;
                case "UnityEngine.BoxCollider":
                    BoxCollider tempbc = targetCollider as BoxCollider;
                    retPos = targetCollider.transform.position + new Vector3(tempbc.center.x * targetCollider.transform.localScale.x, tempbc.center.y * targetCollider.transform.localScale.y, 0);
                    break;
                case "UnityEngine.CapsuleCollider":

                    break;
            }
            return retPos;
        }
        /// <summary>
        /// Works out trigger-based bounces from the terrain colliders entered since the last step.
        /// Disabled colliders are dropped first, then the count decides: one wall is resolved by
        /// raycast, two by comparing their centres, and three or more by checking whether all
        /// centres line up.
        /// </summary>
        protected void ObsReflect()
        {
            if( UseRayDetect)
            {
                return;
            }
            if (!CanBounce && !BouncePermitByOutside)
            {
                return;
            }
            Vector3 tempNormal = Vector3.zero;

            for (int tempCheck = 0; tempCheck < ColliderList.Count; tempCheck++)
            {
                if (!ColliderList[tempCheck].enabled)
                {
                    ColliderList.RemoveAt(tempCheck);
                    tempCheck--;
                }
            }
            int tempCount = ColliderList.Count;
            switch (tempCount)
            {
                case 0:
                    return;
                case 1:
                    // If the centre is inside an obstacle, the projectile is moved back along its
                    // path onto the surface, 0.01 short of the hit point, so the next raycast
                    // starts outside.
                    if (Physics.CheckBox(transform.position, new Vector3(0f, 0f, 1f), transform.rotation, ReflectionLayer))
                    {
                        float backV = CurProSpd * Time.fixedDeltaTime;
                        if (Physics.Raycast(transform.position - transform.right * backV, transform.right, out RaycastHit hitx, backV, ReflectionLayer))
                        {
                            transform.position = hitx.point;
                            transform.position -= transform.right * 0.01f;
                        }
                    }

                    Vector3 CircleCenterToProCenter = transform.position - ColliderList[0].ClosestPoint(transform.position);

                    Vector3 boundaryOutVector = -CircleCenterToProCenter.normalized;

                    boundaryOutVector = transform.right;

                    Debug.DrawRay(transform.position, boundaryOutVector * 5f, Color.blue);

                    // The wall normal comes from a 5-unit ray along the facing. Hitting a
                    // different collider adds it to the list and runs the whole method again with
                    // two colliders; NonEffectCollider keeps that collider's trigger enter from
                    // adding it a second time.
                    if (Physics.Raycast(transform.position, boundaryOutVector, out RaycastHit hit, 5, ReflectionLayer))
                    {
                        if (hit.collider != ColliderList[0])
                        {
                            NonEffectCollider = hit.collider;
                            NonEffectColliderAddTime = Time.time;
                            ColliderList.Add(hit.collider);

                            ObsReflect();
                            return;
                        }
                        else
                        {
                            tempNormal = hit.normal;
                        }

                        // The same normal within two frames means this wall was just bounced off,
                        // so the list is cleared instead of reflecting back.
                        if (m_LastNormal == hit.normal && Time.frameCount - m_LastImpactFrame <= 2)
                        {
                            ColliderList.Clear();
                            return;
                        }
                        else
                        {
                            m_LastNormal = tempNormal;
                            m_LastImpactFrame = Time.frameCount;
                        }
                        PassiveBounce(tempNormal);
                    }
                    else
                    {
                        // No wall ahead: the contact is dropped without a bounce.
                        ColliderList.Clear();
                        return;
                    }
                    break;

                case 2:
                    if (Physics.CheckBox(transform.position, new Vector3(0f, 0f, 1f), transform.rotation, ReflectionLayer))
                    {
                        float backV = CurProSpd * Time.fixedDeltaTime;
                        if (Physics.Raycast(transform.position - transform.right * backV, transform.right, out RaycastHit hitx, backV, ReflectionLayer))
                        {
                            transform.position = hitx.point;
                            transform.position -= transform.right * 0.01f;
                        }
                    }

                    // Two boxes with the same centre count as a dead end and turn the projectile
                    // around. Centres stacked vertically (x within 0.01) form a vertical wall with
                    // normal (1,0,0), and centres side by side (y within 0.01) form a horizontal
                    // one with normal up. Otherwise the projectile is in a corner: it is turned
                    // around and uses two bounces, ending when that goes past the budget.
                    Vector3 convertPos01 = GetCorrectCenterPosition(ColliderList[0]);
                    Vector3 convertPos02 = GetCorrectCenterPosition(ColliderList[1]);

                    float offsetLocX = Mathf.Abs(convertPos01.x - convertPos02.x);
                    float offsetLocY = Mathf.Abs(convertPos01.y - convertPos02.y);

                    if (offsetLocX < 0.01f && offsetLocY < 0.01f)
                    {
                        m_currentBounceTimes += 1;
                        transform.Rotate(new Vector3(0, 0, 180f));
                    }
                    else if (offsetLocX < 0.01f)
                    {
                        tempNormal = new Vector3(1, 0, 0);
                        if (m_LastNormal == tempNormal && Time.frameCount - m_LastImpactFrame <= 2)
                        {
                            ColliderList.Clear();
                            return;
                        }
                        else
                        {
                            m_LastNormal = tempNormal;
                            m_LastImpactFrame = Time.frameCount;
                        }
                        PassiveBounce(tempNormal);
                    }
                    else if (offsetLocY < 0.01f)
                    {
                        tempNormal = new Vector3(0, 1, 0);
                        if (m_LastNormal == tempNormal && Time.frameCount - m_LastImpactFrame <= 2)
                        {
                            ColliderList.Clear();
                            return;
                        }
                        else
                        {
                            m_LastNormal = tempNormal;
                            m_LastImpactFrame = Time.frameCount;
                        }
                        PassiveBounce(tempNormal);
                    }
                    else
                    {
                        m_currentBounceTimes += 2;//不知道为什么缺陷回加，可以暂时忽视
                        if (m_currentBounceTimes > CurMaxBounceTimes)
                        {
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        }
                        transform.Rotate(new Vector3(0, 0, 180f));
                    }
                    break;

                default:
                    // Walks consecutive centres: all x equal means a vertical run and all y equal
                    // a horizontal run. Any mix, including a horizontal step after a vertical one,
                    // counts as a corner and is treated like the two-collider corner case.
                    bool ifHorHit = false;
                    bool ifVerHit = false;
                    bool ifMixedHit = false;
                    for(int i = 1;i<ColliderList.Count;i++)
                    {
                        Vector3 tempC = GetCorrectCenterPosition(ColliderList[i - 1]) - GetCorrectCenterPosition(ColliderList[i]);
                        if(Mathf.Abs(tempC.x) < 0.001f)
                        {
                            if (ifHorHit)
                            {
                                ifMixedHit = true;
                                break;
                            }
                            ifVerHit = true;
                        }
                        else if (Mathf.Abs(tempC.y) < 0.001f && !ifVerHit)
                        {
                            ifHorHit = true;
                        }
                        else
                        {
                            ifMixedHit = true;
                            break;
                        }
                    }

                    if (ifMixedHit)
                    {
                        m_currentBounceTimes += 2;//不知道为什么缺陷回加，可以暂时忽视
                        if (m_currentBounceTimes > CurMaxBounceTimes)
                        {
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        }
                        transform.Rotate(new Vector3(0, 0, 180f));
                    }
                    else
                    {
                        tempNormal = ifHorHit ? Vector3.up : Vector3.right;
                        PassiveBounce(tempNormal);
                    }
                    break;
            }
            // Reached only when a case breaks rather than returns; spawns the wall effect and
            // clears the list for the next step.
            SpawnHitEffectObj(HitObsEffectPre, transform.position, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
            ColliderList.Clear();
        }

        /// <summary>
        /// Trigger-based hit handling for projectiles that do not use ray detection, while
        /// IsWorking is true. Obstacles are handled first: bunkers and layer 20 virtual breakables
        /// take damage by source limit, and terrain ends a bullet or queues a bounce. Then the
        /// collider is classed as target layer and owner layer: target-layer avatars run the target
        /// and combined actions once per overlap, and owner-layer avatars run the owner and
        /// combined actions once per life. Last, a hostile bullet on layer 8 is destroyed.
        /// </summary>
        public virtual void OnTriggerEnter(Collider other)
        {
            if (UseRayDetect)
            {
                return;
            }
            if (!IsWorking)
            {
                return;
            }
            #region DamageToObsValue
            // A melee projectile records each bunker so it is struck only once until the lists are
            // cleared; a bullet that may damage the bunker ends here unless it spawned inside an
            // obstacle.
            if (other.gameObject.layer == 11 && other.gameObject.CompareTag("Bunker") && !m_ImpactBunkerList.Contains(other.gameObject))
            {
                IBreakableObj bka = other.gameObject.GetComponent<IBreakableObj>();
                if (bka != null && bka.CurGizmosTotalType == BasicGizmos.TotalTypeOfGiz.BreakableObstacle)
                {
                    if (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy && ProjectileCamp == CampOfProjectile.EnemyPro)
                        || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro))
                    {
                        // Without a sprite renderer the bunker actions use sorting order 300.
                        TriggerActionByHitBunker(bka, other.ClosestPoint(transform.position), MySpriteRenderer ? MySpriteRenderer.sortingOrder : 300);

                        if (ProjectileType == TypeOfProjectile.Bullet && !SpawnInObsFlag)//近战弹需要看命中非队伍对象
                        {
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                            return;
                        }
                    }
                }
                if (TypeOfProjectile.MeleeRange == ProjectileType)
                {
                    m_ImpactBunkerList.Add(other.gameObject);
                }
            }
            else if (other.gameObject.layer == 20)
            {
                IBreakableObj bka = other.gameObject.GetComponent<IBreakableObj>();
                if (bka != null && bka.CurGizmosTotalType == BasicGizmos.TotalTypeOfGiz.BreakableVirtual 
                    && (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy&&ProjectileCamp == CampOfProjectile.EnemyPro)
                    || (bka.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro)))
                {
                    bka.TakeDamage(CurProDmg);
                }
            }
            else if (other.gameObject.layer == 11 && other.gameObject.CompareTag("TerrainObs"))
            {
                // Melee projectiles ignore terrain. Others fire the hit-anything passives at the
                // closest point, then either queue the wall for ObsReflect or, unless spawned
                // inside an obstacle, spawn the hit effect and end.
                if (ProjectileType == TypeOfProjectile.MeleeRange)
                {
                    return;
                }
                TriggerOwnerProHitAandOPAb(null, other.ClosestPoint(transform.position));
                TriggerOnHitAandOLocalPab(null, other.ClosestPoint(transform.position));


                if (CanBounce || BouncePermitByOutside)
                {
                    if (NonEffectCollider == other && Time.time - NonEffectColliderAddTime <= Time.fixedDeltaTime)
                    {
                        NonEffectCollider = null;
                        return;
                    }
                    ColliderList.Add(other);
                }
                else if (!SpawnInObsFlag)
                {
                    if (HitTargetObjEffectPre && MySpriteRenderer)
                    {
                        SpawnHitEffectObj(HitTargetObjEffectPre, transform.position, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                    }
                    EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                    return;
                }
            }

            #endregion
            //是否击中目标层次或己方层次 
            bool ifHitTargetLayer = false;
            BasicAvatar basePointAva = null;
            // With base-point judging, only layer 19 colliders count and the avatar's layer is
            // tested; otherwise the collider's own layer is tested.
            if (IfJudgeByBasePoint)
            {
                if (other.gameObject.layer == 19)
                {
                    basePointAva = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                    int avaLayerCheck = 1 << basePointAva.gameObject.layer;
                    ifHitTargetLayer = (avaLayerCheck & TargetLayer.value) == avaLayerCheck;
                }
            }
            else
            {
                int layerCheck = 1 << other.gameObject.layer;
                ifHitTargetLayer = (layerCheck & TargetLayer.value) == layerCheck;
            }
            bool ifHitOwnerLayer = false;
            // Trap-owned projectiles have no owner layer. For the others, the owner-layer flag
            // needs both CheckOwnerLayer and a layer equal to RelativeAvatar's.
            if (OwnerType != TypeOfOwner.Trap)
            {
                bool ifHitEqOwnerLayer;
                if (IfJudgeByBasePoint && basePointAva)
                {
                    ifHitEqOwnerLayer = basePointAva.gameObject.layer == RelativeAvatar.gameObject.layer;
                }
                else
                {
                    ifHitEqOwnerLayer = RelativeAvatar.gameObject.layer == other.gameObject.layer;
                }
                ifHitOwnerLayer = CheckOwnerLayer & ifHitEqOwnerLayer;
            }

            if (ifHitTargetLayer && !ifHitOwnerLayer && m_ignoreCollider != other)
            {
                if (CanJudgeTrigger)
                {
                    BasicAvatar tempAva = IfJudgeByBasePoint ? basePointAva : other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                    // m_ImpactState makes only an avatar's first overlapping collider count; later
                    // ones only raise the count for OnTriggerExit.
                    if (m_ImpactState.ContainsKey(tempAva))
                    {
                        m_ImpactState[tempAva] += 1;
                        return;
                    }

                    m_ImpactState.Add(tempAva, 1);
                    if (m_ImpactChar.Contains(tempAva))
                    {
                        return;
                    }

                    if (tempAva == null)
                    {
                        return;
                    }
                    if (tempAva == null || tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead
                        || tempAva.IgnoreAllPro)
                    {
                        return;
                    }
                    if(IgnoredAva && tempAva.gameObject == IgnoredAva.gameObject)
                    {
                        return;
                    }

                    // Melee projectiles hit each avatar once per life; bullets can hit again after
                    // the avatar has fully left and entered again.
                    if (BasicProjectile.TypeOfProjectile.MeleeRange == ProjectileType)
                    {
                        if (m_ImpactChar.Contains(tempAva))
                        {
                            return;
                        }
                        m_ImpactChar.Add(tempAva);
                    }

                    TriggerActionByHitTargetLayer(tempAva, other.ClosestPoint(transform.position));
                    TriggerActionByHitTargetAndOwnerLayer(tempAva, other.ClosestPoint(transform.position));
                }
            }
            else if (ifHitTargetLayer && ifHitOwnerLayer)
            {
                // Owner-layer hits: with IgnoreAvaOwner the owner itself is skipped, and each
                // avatar is hit once until the impact lists are cleared.
                BasicAvatar tempAva = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                if (IgnoreAvaOwner && RelativeAvatar && RelativeAvatar == tempAva)
                {
                    return;
                }
                if(m_ImpactChar.Contains(tempAva))
                {
                    return;
                }
                m_ImpactChar.Add(tempAva);
                TriggerActionByHitOwnerLayer(tempAva, other.ClosestPoint(transform.position));
                TriggerActionByHitTargetAndOwnerLayer(tempAva, other.ClosestPoint(transform.position));
            }
            //判断是否击中敌对发射物
            if (CanJudgeTrigger && other.gameObject.layer == 8 && HurtHostileProLv != LvOfHurtToHostilePro.Null)
            {
                // Hostile projectiles that use ray detection are not destroyed here.
                var proPros = other.GetComponent<ProCollider>().RelativePro;

                if (proPros == null)
                {
                    Debug.LogError("检测到发射物 ： " + other.transform.name + " 未绑定碰撞器相关代码");
                    return;
                }
                if (proPros.UseRayDetect)
                {
                    return;
                }

                bool canHurtHostilePro = false;
                switch (HurtHostileProLv)
                {
                    case LvOfHurtToHostilePro.Lv1:
                        canHurtHostilePro = true;
                        break;
                    case LvOfHurtToHostilePro.Lv2:
                        canHurtHostilePro = true;
                        break;
                }
                if (canHurtHostilePro)
                {
                    if (proPros.ProjectileCamp != ProjectileCamp && proPros.ProjectileType == TypeOfProjectile.Bullet)
                    {
                        proPros.BeEliminated();
                        // A bullet that cannot pierce ends after destroying the hostile bullet;
                        // melee projectiles carry on.
                        if (!(CanThrough || ThroughPermitByOutside) && ProjectileType != TypeOfProjectile.MeleeRange)
                        {
                            SpawnHitEffectObj(HitTargetObjEffectPre, transform.position, transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer.sortingOrder);
                            EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While hit judging is open, ends a non-melee projectile once any collider in m_ImpactList
        /// has been recorded for more than 0.2 seconds.
        /// </summary>
        protected virtual void OnTriggerStay(Collider collision)
        {
            if (!CanJudgeTrigger || BasicProjectile.TypeOfProjectile.MeleeRange == ProjectileType)
            {
                return;
            }
            bool ifFoundOutDatedCol = false;
            foreach (KeyValuePair<Collider, float> item in m_ImpactList)
            {
                if (Time.time - item.Value > 0.2f)
                {
                    ifFoundOutDatedCol = true;
                    break;
                }
            }
            if (ifFoundOutDatedCol)
            {
                EnterTheEndOfPro(TypeOfProEndLife.Naturally);
            }
        }

        /// <summary>
        /// Undoes the bookkeeping of OnTriggerEnter: the collider leaves m_ImpactList, a matching
        /// layer 11 object can leave the bunker list, and the owning avatar's overlap count drops
        /// by one, which removes the avatar at zero so its next entry counts as a new hit.
        /// </summary>
        protected virtual void OnTriggerExit(Collider other)
        {
            m_ImpactList.Remove(other);
            if (other.gameObject.layer == 11 && other.CompareTag("BreakableGiz") && m_ImpactBunkerList.Contains(other.gameObject))
            {
                m_ImpactBunkerList.Remove(other.gameObject);
            }
            switch (IfJudgeByBasePoint)
            {
                case true:
                    if (other.gameObject.layer == 19)
                    {
                        var oriAva = other.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                        if (oriAva && m_ImpactState.ContainsKey(oriAva))
                        {
                            int nextState = m_ImpactState[oriAva] - 1;
                            if (nextState == 0)
                            {
                                m_ImpactState.Remove(oriAva);
                            }
                            else
                            {
                                m_ImpactState[oriAva] = nextState;
                            }
                        }
                    }
                    break;
                case false:
                    int exitLayerCheck = 1 << other.gameObject.layer;
                    if ((exitLayerCheck & TargetLayer.value) == exitLayerCheck)
                    {
                        var oriAva = other.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                        if (oriAva && m_ImpactState.ContainsKey(oriAva))
                        {
                            int nextState = m_ImpactState[oriAva] - 1;
                            if (nextState == 0)
                            {
                                m_ImpactState.Remove(oriAva);
                            }
                            else
                            {
                                m_ImpactState[oriAva] = nextState;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region 特效相关
        public void ChangeSort(EffectAnimObj targetSprite, TypeOfEffectRenderSort renderType, int baseSortOrder)
        {
            switch (renderType)
            {
                case TypeOfEffectRenderSort.AtBottom:
                    targetSprite.AssignSpriteRenderSort(0);
                    break;
                case TypeOfEffectRenderSort.AtTop:
                    targetSprite.AssignSpriteRenderSort(500);
                    break;
                case TypeOfEffectRenderSort.CoverOwner:
                    targetSprite.AssignSpriteRenderSort(baseSortOrder + 1);
                    break;
            }
        }
        /// <summary>
        /// Spawns the effect prefab, or its EffectLoader override, at the projectile with no
        /// rotation; melee projectiles place it at the point of other that lies closest to them.
        /// The sort is only applied when this projectile has a sprite renderer.
        /// </summary>
        public virtual Transform SpawnEffectObj(GameObject effectObj, Collider other, TypeOfEffectRenderSort renderType, int baseSortOrder)
        {

            GameObject curPrefab = EffectLoader.GetEffectObj(effectObj.name);
            curPrefab = curPrefab == null ? effectObj : curPrefab;

            Transform tempObj = MainLevelScene.EffectPool.Spawn(curPrefab);
            EffectAnimObj tempSprite = tempObj.GetComponent<EffectAnimObj>();
            if (MySpriteRenderer != null)
            {
                ChangeSort(tempSprite, renderType, baseSortOrder);
            }


            tempObj.position = transform.position;
            tempObj.rotation = Quaternion.Euler(0, 0, 0);

            if (TypeOfProjectile.MeleeRange == ProjectileType)
            {
                tempObj.position = other.ClosestPoint(transform.position);
            }

            return tempObj;
        }

        /// <summary>
        /// Returns null without spawning when effectObj is null; otherwise the effect is placed at
        /// position and, with IfAssignEffectToward, turned to face dir.
        /// </summary>
        public virtual Transform SpawnHitEffectObj(GameObject effectObj,Vector3 position,Vector3 dir,TypeOfEffectRenderSort renderType,int baseSortOrder)
        {
            if (effectObj == null)
            {
                return null;
            }

            GameObject curPrefab = EffectLoader.GetEffectObj(effectObj.name);
            curPrefab = curPrefab == null ? effectObj : curPrefab;
            Transform tempObj = MainLevelScene.EffectPool.Spawn(curPrefab);
            EffectAnimObj tempSprite = tempObj.GetComponent<EffectAnimObj>();
            ChangeSort(tempSprite, renderType, baseSortOrder);

            tempObj.position = position;
            if (IfAssignEffectToward)
            {
                CorrectEffectAnimToward(tempObj, dir);
            }
            return tempObj;
        }

        /// <summary>
        /// Same signed-angle rotation as SetTowardVec, but measured from the effect's current
        /// rotation rather than from zero.
        /// </summary>
        protected void CorrectEffectAnimToward(Transform trans, Vector3 towardV)
        {
            float angle = Vector3.Angle(trans.right, towardV);
            if (Vector3.Cross(trans.right, towardV).z > 0)
            {
                trans.rotation = Quaternion.Euler(new Vector3(0, 0, trans.eulerAngles.z + angle));
            }
            else
            {
                trans.rotation = Quaternion.Euler(new Vector3(0, 0, trans.eulerAngles.z - angle));
            }
        }


        /// <summary>
        /// 生成通用的击中音效
        /// </summary>
        /// <param name="pos"></param>
        public void SpawnHitTargetSE(Vector3 pos)
        {
            // The general sound is chosen by HitTargetSETexture; with it off, only a set
            // SpecificHitSFXPre plays.
            if (IfUseGeneralHitSFX)
            {
                AudioManager.AudioMngIns.PlayProHitGeneralSFX(HitTargetSETexture, pos);
            }
            else
            {
                if (SpecificHitSFXPre)
                {
                    AudioManager.PlaySoundEffectWithOverride(SpecificHitSFXPre, pos);
                }
            }
        }
        #endregion

        #region 音频相关

        /// <summary>
        /// 循环音效
        /// </summary>
        protected virtual void SpawnLifeLoopSFX()
        {
            // The loop sound is told to follow this GameObject.
            if (LifeLoopSFXPre != null)
            {
                LifeLoopSFX = AudioManager.PlaySoundEffectWithOverride(LifeLoopSFXPre, transform.position);
                LifeLoopSFX.StartToFollowTargetObj(gameObject);
            }
        }

        /// <summary>
        /// Cancels a pending delayed start and stops the playing loop; once both are cleared,
        /// another call does nothing.
        /// </summary>
        protected virtual void DespawnLifeLoopSFX()
        {
            if(m_CoroLoopSFXDely != null)
            {
                StopCoroutine(m_CoroLoopSFXDely);
                m_CoroLoopSFXDely = null;
            }
            if(LifeLoopSFX)
            {
                LifeLoopSFX.StopAndDespawnSFX();
                LifeLoopSFX = null;
            }
        }

        #endregion

        #region 射程(生命周期方面的一种属性)

        /// <summary>
        /// Counts physics time while working. At expiry, DisWithMoving slows and moves the
        /// projectile. If a lifetime-only disappear animation is set, "Bloom" is set and the
        /// projectile keeps working, so this repeats every step; otherwise the projectile ends.
        /// </summary>
        protected virtual void OnLifeTimeUpdate()
        {
            switch(LifeTimeType)
            {
                case TypeOfLifeTime.ByTime:
                    if (!IsWorking)
                    {
                        break;
                    }
                    m_lifeTimer += Time.fixedDeltaTime;
                    if (m_lifeTimer >= CurProLifeTime)
                    {
                        if(DisWithMoving)
                        {
                            CurProSpd -= (CurProSpd * SpdRedParam);
                            transform.position += CurProSpd * Time.fixedDeltaTime * transform.right;
                        }
                        if (DisappearAnim && MySpriteRenderer && DisAnimOnly4Life)
                        {
                            ProjectileAnim.SetBool("Bloom", true);
                            break;
                        }
                        EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                    }
                    break;
                case TypeOfLifeTime.ByMechanical:
                    break;
            }
        }

        protected virtual void LateUpdate()
        {
        }
        #endregion

        #region 被动调用
        /// <summary>
        /// 触发与发射物附属主被动（击中敌人）
        /// </summary>
        public void TriggerOwnerProHitAvaPAb(BasicAvatar targetAva, Vector3 hitPos)
        {
            // Fires the owner avatar's passives first, then the local ones of the launching weapon
            // or body equipment that OwnerType selects. Ability launches go through the action's
            // weapon or equipment, and automata forward to their player. Nothing fires without
            // RelativeAvatar, so projectiles owned only by a trap are skipped.
            if (RelativeAvatar)
            {

                RelativeAvatar.TriggerOnProHitAvaPAb(targetAva, this, hitPos);
                switch (OwnerType)
                {
                    
                    case TypeOfOwner.BodyEquipment:
                        RelativeBodyEq.TriggerOnProHitAvaLocPAb(targetAva, this, hitPos);
                        break;
                    case TypeOfOwner.Weapon:
                        RelativeWeapon.TriggerOnProHitAvaLocPAb(targetAva, this, hitPos);
                        break;
                    case TypeOfOwner.PAbAct:
                        if (RelaPAbLaunchAct.RelativeWeapon)
                        {
                            RelaPAbLaunchAct.RelativeWeapon.TriggerOnProHitAvaLocPAb(targetAva, this, hitPos);
                        }
                        if (RelaPAbLaunchAct.RelativeBodyEq)
                        {
                            RelaPAbLaunchAct.RelativeBodyEq.TriggerOnProHitAvaLocPAb(targetAva, this, hitPos);
                        }
                        break;
                    case TypeOfOwner.Avatar:
                        if (RelativeAvatar.ClassType == BasicAvatar.TypeOfClass.Automata)
                        {
                            (RelativeAvatar as Automata).RelativePlayer.TriggerOnProHitAvaPAb(targetAva, this, hitPos);
                        }
                        break;
                }
            }
        }
        public void TriggerOwnerProHitAandOPAb(BasicAvatar targetAva, Vector3 hitPos)
        {
            if (RelativeAvatar)
            {

                // Same routing for hits on targets or obstacles; obstacle hits pass a null avatar.
                RelativeAvatar.TriggerOnProHitAandOPAb(targetAva, this, hitPos);
                switch (OwnerType)
                {

                    case TypeOfOwner.BodyEquipment:
                        RelativeBodyEq.TriggerOnProHitAandOLocalPAb(targetAva, this, hitPos);
                        break;
                    case TypeOfOwner.Weapon:
                        RelativeWeapon.TriggerOnProHitAandOLocalPAb(targetAva, this, hitPos);
                        break;
                    case TypeOfOwner.PAbAct:
                        if (RelaPAbLaunchAct.RelativeWeapon)
                        {
                            RelaPAbLaunchAct.RelativeWeapon.TriggerOnProHitAandOLocalPAb(targetAva, this, hitPos);
                        }
                        if (RelaPAbLaunchAct.RelativeBodyEq)
                        {
                            RelaPAbLaunchAct.RelativeBodyEq.TriggerOnProHitAandOLocalPAb(targetAva, this, hitPos);
                        }
                        break;
                    case TypeOfOwner.Avatar:
                        if (RelativeAvatar.ClassType == BasicAvatar.TypeOfClass.Automata)
                        {
                            (RelativeAvatar as Automata).RelativePlayer.TriggerOnProHitAandOPAb(targetAva, this, hitPos);
                        }
                        break;
                }
            }
        }

        public void TriggerOnHitLocalProPAb(BasicAvatar targetAva, Vector3 hitPos)
        {
            // Each local passive first receives the hit data and is then marked ready.
            for (int i = 0; i < OnHitLocalPAbList.Count; i++)
            {
                OnHitLocalPAbList[i].GetParaByProHitAva(targetAva, this, hitPos);
                OnHitLocalPAbList[i].PAbReadyToWork();
            }
        }
        public void TriggerOnHitAandOLocalPab(BasicAvatar targetAva, Vector3 hitPos)
        {
            for (int i = 0; i < OnHitAandOLocalPAbList.Count; i++)
            {
                OnHitAandOLocalPAbList[i].GetParaByProHitAva(targetAva, this, hitPos);
                OnHitAandOLocalPAbList[i].PAbReadyToWork();
            }
        }

        public void TriggerOwnerOnProRecycle()
        {
            // Only weapon-owned projectiles with an avatar notify the weapon's recycle passives.
            if (RelativeAvatar)
            {
                switch(OwnerType)
                {
                    case TypeOfOwner.Weapon:
                        RelativeWeapon.TriggerOnProRecycleLocalPAb(this);
                        break;

                }
            }
        }

        /// <summary>
        /// 弹体回收时压入本地被动
        /// </summary>
        protected void TriggerOnProRecyclePAb()
        {
            for (int i = 0; i < OnProRecyclePAbList.Count; i++)
            {
                // Recycle passives receive a null avatar and the current position.
                OnProRecyclePAbList[i].GetParaByProHitAva(null, this, transform.position);
                OnProRecyclePAbList[i].PAbReadyToWork();
            }
        }

        /// <summary>
        /// 对角色造成伤害时压入本地被动
        /// </summary>
        public void TriggerOnDmgAvaLocPab(BasicAvatar hittedAva, int causedDmgV, Vector3 hitPos)
        {
            for (int i = 0; i< OnDmgAvaLocPAbList.Count; i++)
            {
                OnDmgAvaLocPAbList[i].GetParaByDmgOtherTrigger(hittedAva, causedDmgV, hitPos);
                OnDmgAvaLocPAbList[i].PAbReadyToWork();
            }
        }
        protected void TriggerEventBySelf()
        {

        }
        /// <summary>
        /// 击中目标层级触发的action
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="hitPos"></param>
        public void TriggerActionByHitTargetLayer(BasicAvatar ba, Vector3 hitPos)
        {
            // Actions whose WorkFlag is off are skipped; the owner-layer, combined and bunker
            // lists below follow the same rule.
            for (int i = 0; i < TriggerByHitTargetLayerList.Count; i++)
            {
                if (TriggerByHitTargetLayerList[i].WorkFlag)
                {
                    TriggerByHitTargetLayerList[i].HitAvatarFunction(ba, hitPos);
                }
            }
        }

        /// <summary>
        /// 击中自身层级触发的Action
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="hitPos"></param>
        public void TriggerActionByHitOwnerLayer(BasicAvatar ba, Vector3 hitPos)
        {
            for (int i = 0; i < TriggerByHitSelfLayerList.Count; i++)
            {
                if (TriggerByHitSelfLayerList[i].WorkFlag)
                {
                    TriggerByHitSelfLayerList[i].HitAvatarFunction(ba, hitPos);
                }
            }
        }

        /// <summary>
        /// 击中同时指定目标与自身层级的Action
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="hitPos"></param>
        public void TriggerActionByHitTargetAndOwnerLayer(BasicAvatar ba, Vector3 hitPos)
        {
            for (int i = 0; i < TriggerByHitTargetAndSelfLayerList.Count; i++)
            {
                if (TriggerByHitTargetAndSelfLayerList[i].WorkFlag)
                {
                    TriggerByHitTargetAndSelfLayerList[i].HitAvatarFunction(ba, hitPos);
                }
            }
        }

        /// <summary>
        /// 击中掩体时计算行为
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="hitPos"></param>
        /// <param name="sortOrder"></param>
        public void TriggerActionByHitBunker(IBreakableObj bag,Vector3 hitPos,int sortOrder)
        {
            for (int i = 0; i < TriggerByHitBunkerList.Count; i++)
            {
                if (TriggerByHitBunkerList[i].WorkFlag)
                {
                    TriggerByHitBunkerList[i].HitBunkerFunction(bag,hitPos,sortOrder);
                }
            }
        }
        #endregion

        #region  ProjectileAnimEvent
        //休闲动画开始加载后
        public virtual void OnProjAnimStart()
        {

        }
        //开始可以被防护识别伤害
        public virtual void OnAtkJudgeStart()
        {
            // These animation-event handlers open and close hit judging; OnTriggerEnter and
            // OnTriggerStay read CanJudgeTrigger.
            CanJudgeTrigger = true;
        }
        //颜色无伤害判定区域，如果需要设置销毁则显示区域
        public virtual void OnAtkJudgeEnd()
        {
            CanJudgeTrigger = false;
        }

        public virtual void EnterProEndAnim()
        {
            // Runs the end bookkeeping without recycling; OnProjAnimEnd does the recycling.
            GeneralFuncOnProLifeEnd(TypeOfProEndLife.Naturally);
        }

        //弹体休闲动画结束时回城
        public virtual void OnProjAnimEnd()
        {
            // OnRecycle also runs the end bookkeeping, which does nothing if it has already run.
            OnRecycle(TypeOfProEndLife.Naturally);
        }

        public virtual void SpecialAction()
        {

        }
        #endregion
        #region 动画特效生成
        public virtual void SpawnIndieEffectAnim()
        {
            // Places an independent effect at the projectile; it is neither parented nor sorted
            // here.
            if (IndieEffectAnimPre == null)
            {
                return;
            }

            GameObject curPrefab = EffectLoader.GetEffectObj(IndieEffectAnimPre.name);
            curPrefab = curPrefab == null ? IndieEffectAnimPre : curPrefab;
            Transform tempObj = MainLevelScene.EffectPool.Spawn(curPrefab);

            tempObj.position = transform.position;

        }
        #endregion
        #region 方法主体
        #region 攻击物震动方式以及状态机相关
        [Tooltip("震动速度")]
        public float ShakeSpeed;
        [Tooltip("震动距离")]
        public float ShakeRange;
        [Tooltip("震动次数")]
        public int ShakeTime;
        [Tooltip("震动衰减")]
        public float ShakeDecay = 0.6f;

        protected CameraController m_CameraController;
        public void DoProShake()
        {
            // The default decay of 0.6 uses the camera overload without a decay argument; any
            // other value is passed explicitly.
            if (ShakeDecay != 0.6f)
            {
                m_CameraController.DoCameraShake(Vector3.one, ShakeSpeed, ShakeRange, ShakeTime, ShakeDecay);
            }
            else
            {
                m_CameraController.DoCameraShake(Vector3.one, ShakeSpeed, ShakeRange, ShakeTime);
            }
        }
        //=====拍电影码预需求
        public virtual void ChangeProjState(string targetBoolName)
        {
            ProjectileAnim.SetBool(targetBoolName, true);
        }
        #endregion
        #region 击中判定相关
        public virtual void SwitchCollider(int index)
        {
            // Enables only the collider at index; an index outside the list disables all of them.
            for (int i=0;i<ProjCollList.Count;i++)
            {
                if(i==index)
                {
                    ProjCollList[i].enabled = true;
                }
                else
                {
                    ProjCollList[i].enabled = false;
                }
            }
        }
        public virtual void BeEliminated()
        {
            // Called when another projectile destroys this one. Sorting order 100 is used when
            // there is no sprite renderer, and the BeEliminated end type skips the natural recycle
            // passives.
            SpawnHitEffectObj(HitTargetObjEffectPre, transform.position, this.transform.right, TypeOfEffectRenderSort.CoverOwner, MySpriteRenderer ? MySpriteRenderer.sortingOrder : 100);
            EnterTheEndOfPro(TypeOfProEndLife.BeEliminated);
        }
        

        public virtual void UpdateHitBackIndexValue()
        {

        }

        /// <summary>
        /// 按击退方向类型对目标施加击退
        /// </summary>
        /// <param name="targetAvatar"></param>
        public virtual void ExecuteOnceForceMove(BasicAvatar targetAvatar)
        {
            // With no behaviour-limit level, no knockback is applied at all. Otherwise the force,
            // time, hit-down value and limit level go to StartHitBackForceMove, with the trap as
            // the source for trap-owned projectiles and the owner avatar for all others.
            if (HitBehavLimLevel == LevelOfHitBehavLim.None)
            {
                return;
            }
            BehavLimitDebuff.TypeOfBehavLimit typeOfBehavLimit = BehavLimitDebuff.TypeOfBehavLimit.Lv1;
            switch (HitBehavLimLevel)
            {
                case LevelOfHitBehavLim.Lv1:
                    typeOfBehavLimit = BehavLimitDebuff.TypeOfBehavLimit.Lv1;
                    break;
                case LevelOfHitBehavLim.Lv2:
                    typeOfBehavLimit = BehavLimitDebuff.TypeOfBehavLimit.Lv2;
                    break;
            }
            switch (HitBackVecType) 
            {
                case TypeOfHitBackVec.ProTowardVec:
                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap, transform.right, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue,typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar, transform.right, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;

                case TypeOfHitBackVec.BloomVec:
                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap,
                        (targetAvatar.transform.position - transform.position).normalized, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar,
                        (targetAvatar.transform.position - transform.position).normalized, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;

                case TypeOfHitBackVec.HVVec:
                    // HVVec snaps the away vector to its dominant axis, with ties going to the
                    // vertical: (0.6, -0.8) gives (0, -1, 0).
                    Vector3 tempBackVec = ((targetAvatar.transform.position - transform.position).normalized);
                    Vector3 finalBackVec;
                    if (Mathf.Abs(tempBackVec.x) > Mathf.Abs(tempBackVec.y))
                    {
                        if (tempBackVec.x > 0)
                            finalBackVec = new Vector3(1f, 0f, 0f);
                        else
                            finalBackVec = new Vector3(-1f, 0f, 0f);
                    }
                    else
                    {
                        if (tempBackVec.y > 0)
                            finalBackVec = new Vector3(0f, 1f, 0f);
                        else
                            finalBackVec = new Vector3(0f, -1f, 0f);
                    }

                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap, finalBackVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar, finalBackVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;

                case TypeOfHitBackVec.SuckVec:
                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap,
                        -(targetAvatar.transform.position - transform.position).normalized, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar,
                        -(targetAvatar.transform.position - transform.position).normalized, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;

                case TypeOfHitBackVec.VerVec:
                    // Equal heights push down here, and equal x in HorVec pushes left.
                    Vector3 tempVVec = ((targetAvatar.transform.position.y - transform.position.y > 0) ? (new Vector3(0, 1f, 0)) : (new Vector3(0, -1f, 0)));
                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap, tempVVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar, tempVVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;
                case TypeOfHitBackVec.HorVec:
                    Vector3 tempHVec = ((targetAvatar.transform.position.x - transform.position.x > 0) ? (new Vector3(1f, 0, 0)) : (new Vector3(-1f, 0, 0)));

                    if (OwnerType == TypeOfOwner.Trap)
                    {
                        targetAvatar.StartHitBackForceMove<BasicTrap>(RelativeTrap, tempHVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    else
                    {
                        targetAvatar.StartHitBackForceMove<BasicAvatar>(RelativeAvatar, tempHVec, CurHitForceV, CurHitBackTime, m_ExtraHitDownValue, typeOfBehavLimit);
                    }
                    break;
                default:
                    break;
            }
        }
        public virtual void DisableAllJudgement()
        {
            CanJudgeTrigger = false;
            IsWorking = false;
            for (int i = 0; i < ProjCollList.Count; i++)
            {
                ProjCollList[i].enabled = false;
            }
        }
        #endregion

        #region 生命周期相关
        //===信号传递===
        public void CleanImpactInfo()
        {
            m_ImpactChar.Clear();
            m_ImpactBunkerList.Clear();
            m_ImpactState.Clear();
        }
        /// <summary>
        /// Main entry to a projectile's end; a second call in the same life returns at once. The
        /// end bookkeeping runs first. With a trail, an active projectile waits TrailExistTime in
        /// DelayDespawnPro, while an inactive one clears its trail at once. Without a trail, a
        /// disappear animation not limited to lifetime sets "Bloom", and every other case recycles
        /// immediately.
        /// </summary>
        public virtual void EnterTheEndOfPro(TypeOfProEndLife endLifeType)
        {
            if (HasEnterTheEndOfPro)
            {
                return;
            }
            GeneralFuncOnProLifeEnd(endLifeType);

            if (HasTrailRender)
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(DelayDespawnPro(TrailExistTime));
                }
                else
                {
                    if (null != m_trailRenderer)
                    {
                        m_trailRenderer.time = 0f;
                        m_trailRenderer.Clear();
                    }
                    // Every spawned trail segment goes back to the effect pool, and the last one
                    // is moved under the pool root.
                    if (m_TrailObjList.Count != 0)
                    {
                        for (int i = 0; i < m_TrailObjList.Count; i++)
                        {
                            if (MainLevelScene.EffectPool.IsSpawned(m_TrailObjList[i]))
                            {
                                MainLevelScene.EffectPool.Despawn(m_TrailObjList[i]);
                            }
                        }
                        m_TrailObjList[m_TrailObjList.Count - 1].parent = MainLevelScene.EffectPool.transform;
                        m_TrailObjList.Clear();
                    }
                    if (ProSpawnState == StateOfProSpawn.Spawned)
                    {
                        if (DisappearAnim)
                        {
                            ProjectileAnim.SetBool("Bloom", true);
                        }
                        else
                        {
                            OnRecycle(TypeOfProEndLife.Naturally);
                        }
                        transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;
                    }
                }
            }
            else if (DisappearAnim && !DisAnimOnly4Life)
            {
                ProjectileAnim.SetBool("Bloom", true);
            }
            else if (!DisappearAnim || DisAnimOnly4Life)
            {
                // This condition is the complement of the previous one, so every remaining case
                // recycles here.
                OnRecycle(endLifeType);
            }
        }

        /// <summary>
        /// Runs once per life: stops work and judging, sets speed to zero or decays it, fires
        /// recycle passives for natural ends, stops the loop sound, and notifies the weapon and the
        /// body equipment.
        /// </summary>
        protected virtual void GeneralFuncOnProLifeEnd(TypeOfProEndLife endLifeType)
        {
            if (HasEnterTheEndOfPro)
            {
                return;
            }
            HasEnterTheEndOfPro = true;
            IsWorking = false;
            if (DisWithMoving)
            {
                CurProSpd -= (CurProSpd * SpdRedParam);
            }
            else
            {
                CurProSpd = 0f;
            }
            DisableAllJudgement();
            switch (endLifeType)
            {
                case TypeOfProEndLife.Naturally:
                    TriggerOnProRecyclePAb();//触发本地PAb方法
                    TriggerOwnerOnProRecycle();//触发持有武器方法
                    break;
                case TypeOfProEndLife.BeEliminated:

                    break;
            }
            //循环音效相关
            DespawnLifeLoopSFX();

            //===PAb==武器提供回调
            if(RelativeWeapon)
            {
                RelativeWeapon.OnMySpawnedProEndLife(this);
            }
            if(RelativeBodyEq)
            {
                RelativeBodyEq.OnMySpawnedProEndLife(this);
            }
        }

        /// <summary>
        /// Resets per-life movement, hit, bounce, tracking and render-sync state, makes the scale
        /// positive to undo flips, rewinds the animator, and hands the transform back to the pool
        /// only while still Spawned, so repeated calls do not despawn twice.
        /// </summary>
        protected virtual void OnRecycle(TypeOfProEndLife endLifeType)
        {
            IsWorking = false;
            GeneralFuncOnProLifeEnd(endLifeType);

            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y), Mathf.Abs(transform.localScale.z));

            m_LastNormal = Vector3.zero;
            m_LastImpactFrame = -1;
            m_ObsCheckedFlag = false;
            m_ObsLastImpact = null;

            m_ImpactList.Clear();

            m_isRequCamShake = false;
            //回收状态，重置 跟踪状态
            m_IfFollowATrans = false;
            m_IfSyncTowardATrans = false;

            //===重置数据

            SpawnInObsFlag = false;
            EndProCoro_SpawnInObs = null;

            CurProSpd = 0f;
            m_lifeTimer = 0;

            RepateTarget.Clear();
            FinalHitThroughGoList.Clear();
            FinalHitThroughPosList.Clear();

            m_ignoreCollider = null;
            IgnoredAva = null;
            if (ProjectileAnim && ProjectileAnim.isInitialized)
                ProjectileAnim.Rebind();
            m_currentBounceTimes = 0;
            NonEffectCollider = null;
            NonEffectColliderAddTime = 0;
            
            m_ImpactChar.Clear();
            m_ImpactBunkerList.Clear();
            ColliderList.Clear();
            CurTrackObj = null;
            CurTrackAva = null;
            m_TrackCurTime = 0;
            m_canStartTrack = false;

            IfSyncRenderSortWithAnObj = false;
            SyncRenderSortObj = null;

            if (ProSpawnState == StateOfProSpawn.Spawned)
            {
                m_MySpawnPool.Despawn(transform);
                transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;
            }
        }

        /// <summary>
        /// Hides the sprite while the trail fades, then clears the trails and either plays "Bloom"
        /// or recycles, if the projectile is still Spawned. It needs MySpriteRenderer.
        /// </summary>
        public virtual IEnumerator DelayDespawnPro(float trailKeepTime)
        {
            MySpriteRenderer.enabled = false;
            yield return new WaitForSeconds(trailKeepTime);
            if (null != m_trailRenderer)
            {
                m_trailRenderer.time = 0f;
                m_trailRenderer.Clear();
            }
            if(m_TrailObjList.Count != 0)
            {
                for (int i = 0; i < m_TrailObjList.Count; i++)
                {
                    if (MainLevelScene.EffectPool.IsSpawned(m_TrailObjList[i]))
                    {
                        MainLevelScene.EffectPool.Despawn(m_TrailObjList[i]);
                    }
                }
                m_TrailObjList[m_TrailObjList.Count - 1].parent = MainLevelScene.EffectPool.transform;
                m_TrailObjList.Clear();
            }
            if (ProSpawnState == StateOfProSpawn.Spawned)
            {
                if (DisappearAnim)
                {
                    ProjectileAnim.SetBool("Bloom", true);
                }
                else
                {
                    OnRecycle(TypeOfProEndLife.Naturally);
                }
                transform.parent = MainLevelScene.Instance.DespawnedProjectileGrave.transform;
            }
        }
        #endregion 
        #endregion
        #region SetProMethod&GetProMethod
        public int ProjectileDamage
        {
            // Reads and writes the base damage only; CurProDmg is not touched.
            get { return OriProDamage; }
            set { OriProDamage = value; }
        }

        public float ProjectileSpeed
        {
            get { return OriProSpeed; }
            set { OriProSpeed = value; }
        }

        public float ProjectileLifeTime
        {
            get { return CurProLifeTime; }
            set { CurProLifeTime = value; }
        }

        public string TargetTag
        {
            get { return m_targetTag; }
            set { m_targetTag = value; }
        }

        public float TimeScaleParam
        {
            // Extra multiplier on the move distance per step; init resets it to 1.
            set { m_TimeScaleParam = value; }
        }

        public Collider IgnoreCollider
        {
            set { m_ignoreCollider = value; }
        }

        public float LifeTimer
        {
            get { return m_lifeTimer; }
        }
        #endregion

        #region 数据相关参数
        /// <summary>
        /// Read only by InitDataByAbAction; the enemy and automata paths set it to false.
        /// </summary>
        [Tooltip("是否接受Owner的赋值")]
        public bool IfAcceptOwnerData = true;

        /// <summary>
        /// Multiplies the move distance per step in most movement branches; AfterAssignedCurProp
        /// resets it to 1.
        /// </summary>
        [Tooltip("移动时间缩放量")]
        protected float m_TimeScaleParam = 1f;

        /// <summary>
        /// When set, ends play the "Bloom" animation instead of recycling at once, subject to
        /// DisAnimOnly4Life.
        /// </summary>
        [Tooltip("是否存在消失动画")]
        public bool DisappearAnim = true;

        [Tooltip("x轴向差值")]public float XAxisOffset = 14f;
        [Tooltip("y轴向差值")]public float YAxisOffset = 3f;
        #endregion
    }
}
