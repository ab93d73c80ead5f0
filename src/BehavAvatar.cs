/*
 * BehavAvatar extends BasicAvatar with what a behavior-tree-driven combatant needs: a weapon aim
 * vector that turns toward its target a bounded step per call and flips the body when it crosses
 * sides, NavMeshAgent movement, damage that hits the shield before the structure, healing,
 * knockback with a rigidity animation, and HP bar icons. OnSpawned switches the collider, tree,
 * agent and radars off, the Init methods configure them, and ActiveAndGetReady brings the avatar
 * to work. Behavior Designer tasks call the BtTaskResult methods every tick, and
 * BanExeBTMainPartGoList lets animations, buffs and coroutines hold the tree's main part, keyed by
 * source. Death runs its logic at once but waits for any running knockback before the death
 * animation, and the body returns to its SpawnPool after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using UnityEngine.AI;
using Defination;
using Pixeye.Unity;

public class BehavAvatar : BasicAvatar
{
    #region IndieWeapon相关(InitAvatar())

    //武器
    [HideInInspector] public Vector3 TargetAimVec = Vector3.right;
    /// <summary>
    /// TargetAimVec is the offset from the avatar to the aimed position. CurAimVec is where the
    /// weapon actually points: CheckDirection turns it toward TargetAimVec a bounded step per call,
    /// and WeaponTransCorrect, ChangeCharaToward and the aim raycast read it.
    /// </summary>
    [HideInInspector] public Vector3 CurAimVec = Vector3.right;

    public enum TagOfSpecState
    {
        SpecState01 = 1,
        SpecState02,
        SpecState03,
        SpecState04,
        SpecState05,
    }

    [Tooltip("是否有自己的血条")] public bool IfHasMyHPBar = true;
    [Foldout("BehavAvatar基础相关", true)]
    [Header("BehavAvatar")]
    public WorkStateOfBehavAva BehavAvaWorkState;
    /// <summary>
    /// While Inactive, Update returns before refreshing MyAnimInfo or calling OnLifeTime, and
    /// ForceToGetAvaAsTarget ignores every call.
    /// </summary>
    public enum WorkStateOfBehavAva
    {
        Inactive,
        Working,
    }

    //用构造性属性设置部分
    protected SpawnPool MySpawnPool;
    protected BattleInfoShowMng MyBattleInfoMng;

    [Tooltip("血条位置")] public Transform HPBarPos;
    [HideInInspector] public BehavAvaHPBar MyHPBar;
    [HideInInspector] public EnemyPosTip MyPosTip; //仅在出生时生成的出生坐标提示

    [Tooltip("除武器外整个身体部分")] public GameObject BodyPart;
    [Tooltip("独立武器部分")] public Transform IndieWeaponPart;
    //原始本地坐标
    protected Vector3 OriginAnchorLocalPos;

    [Tooltip("独立武器本体")] public BehavAvaIndieWeapon IndieWeaponObj;
    protected Vector3 OriginIWLocalPos;
    /// <summary>
    /// Set once the original local positions are recorded and never cleared here, so a pooled
    /// instance keeps its first recording. Recording again after BodyPartSpriteCorrect had mirrored
    /// the weapon to the left would store the mirrored positions as the originals.
    /// </summary>
    protected bool m_HasSetIWLocPos = false;

    protected Animator MyIndieWAnim = null;

    [HideInInspector] public bool CanRotateWeapon = true;
    //限制角色武器旋转的物体列表
    [HideInInspector] public List<GameObject> LimitWeaponRotGoList = new List<GameObject>();

    /// <summary>
    /// Quadrants follow the signs of the dot products with transform.right and transform.up: 1 is
    /// right and up, 2 left and up, 3 left and down, 4 right and down. The _Aim fields describe
    /// TargetAimVec and are filled by CheckAimDir; the fields without the suffix describe CurAimVec
    /// and are filled by ChangeCharaToward.
    /// </summary>
    protected int quadrant_Aim = 1;

    protected float dotResult_h_Aim = 0; //与水平轴单位向量点积结果
    protected float dotResult_v_Aim = 0; //与垂直轴单位向量点积结果
    protected float angle_up_Aim = 0; //与上轴正方向的夹角
    protected float angle_down_Aim = 0; //与上轴负方向的夹角
    //Aim相关朝向
    [HideInInspector] public TowardOfAimDir AimDirToward;
    public enum TowardOfAimDir { Right, Left }

    protected int quadrant = 1;
    protected float dotResult_h = 0; //与水平轴单位向量点积结果
    protected float dotResult_v = 0; //与垂直轴单位向量点积结果
    protected float angle_up = 0; //与上轴正方向的夹角
    protected float angle_down = 0; //与上轴负方向的夹角

    //武器行为与Aim行为是否是对等的，依据调整的结果进行判断
    [HideInInspector] public bool HasAimedLockedArea;
    /// <summary>
    /// CheckDirection keeps turning the weapon unless both flags are true. CheckAimDir sets
    /// HasAimedLockedArea for the new target before the test, but HasWEnterLockedArea still holds
    /// the result of the previous ChangeCharaToward.
    /// </summary>
    [HideInInspector] public bool HasWEnterLockedArea;

    /// <summary>
    /// Turn rates in radians per second: CheckDirection multiplies the current rate by
    /// Time.deltaTime and passes the product to Vector3.RotateTowards as the largest step.
    /// AssignNewAimSpd replaces the current rate until RecoverOriAimSpd copies the original back.
    /// </summary>
    protected float OriAimRotateSpd;
    protected float CurAimRotateSpd;

    //锁定状态播放的动作名
    protected string LockedAnimTransName = "Locked";

    public enum TypeOfBodyRenderSort
    {
        Null,
        BodyBehindWeapon,
        WeaponBehindBody,
        Auto
    }
    [Tooltip("武器和身体之间的渲染关系")] public TypeOfBodyRenderSort BodyRenderSortType;

    //现阶段其实代表的是ImageBox的层级参考点，是保证层级正常工作的核心部件
    [HideInInspector] public GameObject BodySprite;
    protected SpriteRenderer BodySpriteRender;

    #endregion
    
    #region 目标相关 面向方向
    
    protected string IdleAnimStateName = "Idle";

    //雷达探测到的目标
    [HideInInspector] public List<GameObject> SearchedTargetObjList;
    //雷达探测到的目标距离
    [HideInInspector] public List<float> SearchedTargetDisList;
    //敌人的当前目标
    [HideInInspector] public GameObject CurrentTarget;
    [HideInInspector] public Vector3 CurrentTargetPos;
    //当前目标角色
    public BasicAvatar TargetAvatar;
    //自身与目标之间的距离
    protected float TargetDistance;


    [HideInInspector] public float AlarmRange;
    [HideInInspector] public float StartAttackingRange;
    [HideInInspector] public float StopDistance;    //停止距离
    protected float TowardSpeed;        //转向速度
    protected float MinDisBtwTarget;  //与目标的最小距离

    /// <summary>
    /// Results of the last CheckDisBtwTarget and CheckIfHasObsBtwTarget calls; nothing refreshes
    /// them between calls, and OnDespawned clears them.
    /// </summary>
    [HideInInspector] public bool IfTarInAtkRange;  //是否进入攻击范围
    [HideInInspector] public bool IfNoneObsBtwTarget;   //攻击目标与自己之间是否有障碍物
    [HideInInspector] public bool IfTarInStopDis;   //是否进入停止距离

    #endregion

    #region 行为判定
    [HideInInspector] public bool NeedToMoveToPoint;   //是否需要移动到某个位置
    protected bool IfHasMoveToPoint;    //是否到达了某个位置

    protected Vector3 DirOfTarget;

    #endregion

    #region 障碍物避让
    [HideInInspector] public GameObject CurrentObstacle;
    protected float m_detectBreakTime;  //减缓探测时间间隔，防止探测频繁
    protected float m_detectTime;   //更新探测面对角度时间间隔

    protected float m_detectDis;  //探测距离
    protected int m_detectAngle;  //探测的射线角度
    protected int m_detectNum;    //探测射线数量为两组90°

    protected float m_clockwiseAngle;   //角色目前面向方向同时顺时针转动m_detectAngle后朝向的相对方向
    protected float m_antiClockwiseAngle;   //角色目前面向方向同时逆时针转动m_detectAngle后朝向的相对方向
    protected float m_disWithObs;   //与前后相隔的探测射线碰到的障碍物碰撞器的距离差
    protected float m_standardDis;   //与origin和前后相隔的探测射线碰到的障碍物碰撞器的距离差

    protected int m_rotateIndex; //index为1时顺时针，-1时逆时针
    protected int m_lastRoIndex; //上一次的RotateIndex，避免重复调整方向导致卡顿
    #endregion

    protected string[] m_tableData;
    
    #region 动画控制相关

    [HideInInspector] public Animator MyAnim;
    [HideInInspector] public AnimatorStateInfo MyAnimInfo;
    protected AnimatorStateInfo m_weaponAnimInfo;

    protected string RigiAnimTagName = "BehavLim";
    protected string DeathAnimTagName = "Death";
    protected string RigidityAnimStateName = "RigidityState";
    protected string ExitRigStateBoolName = "RecoverRigidity";
    protected string ShutDownStateName = "ShutDownState";
    protected string ExitShutDownBoolName = "ExitShutDown";
    protected string DeathStateName = "Death";

    protected string FireAnimBoolName = "NormalAtk";

    [HideInInspector] public EnemyAnimEvent EnemyAnimEvent;

    #endregion

    #region 特性相关

    [Header("特性相关")] [Tooltip("是否在改变面向时翻转身体")]
    public bool IfFlipBodyOnChangeToward = true;
    [Tooltip("是否拥有行动受限类的动画(击退与瘫痪)")]
    public bool IfHasBehavLimAnim = true;

    [Tooltip("对击退效果的抵抗率（作为该种avatar的特性）")]
    public float ResistHitBackRate;
    protected float FinalResistHitBackRate;
    protected float FixedResistHitBackRate = 0.3f;    //当有护盾的时候会增加的固定抵抗率
    [Tooltip("是否会进入被击退的僵直状态")] public bool CanEnterHitBackRigidty = true;

    protected float m_delayDespawnTime = 0.1f;

    /// <summary>
    /// Each mask selects one physics layer by its bit index (18, 11 and 22). CheckIfHasObsBtwTarget
    /// writes the same obstacle value out as 1 &lt;&lt; 11.
    /// </summary>
    protected LayerMask m_WalkableLayer = 1 << 18;
    protected LayerMask m_ObsLayer = 1 << 11;
    protected LayerMask m_CliffLayer = 1 << 22;

    [Foldout("BehavAvatar基础相关", false)]
    [Tooltip("该BehavAvatar自带的被动")]
    public List<BasicPassiveAbility> MyOriginPAbList;
    #endregion
    
    //AI主体部分
    [Foldout("AI 相关", true)]
    [Tooltip("BehaviorTree")]
    public BehaviorTree MyBT;

    [Foldout("AI 相关", false)]
    [HideInInspector] public bool IfExeBTMainPart = true;
    /// <summary>
    /// One entry for each pending request to hold the tree's main part, keyed by the requesting
    /// GameObject. IfExeBTMainPart is true only while the list is empty. Many callers pass this
    /// avatar's own gameObject, so their requests share one key, and each release removes a single
    /// entry.
    /// </summary>
    [HideInInspector] public List<GameObject> BanExeBTMainPartGoList = new List<GameObject>();
    /// <summary>
    /// PauseMyBt stops this handle and clears it before it disables the tree.
    /// </summary>
    protected Coroutine DelayStartBTCoro = null;

    [Tooltip("Agent组件")] public NavMeshAgent MyAgent;
    [Tooltip("是否无视NavMesh情况强制准备完毕")] public bool ForceToReady;
    //原始半径（用于打开永久的逻辑碰撞时的值）
    protected float OriginAgentRadius;
    //用于处理蛇爬墙现象
    [HideInInspector] public bool AgentFindPathFlag;
    [Tooltip("Radar")] public RadarDetecter MyRadar;
    [Tooltip("子雷达列表")] public List<RadarDetecter> SubRadarList = new List<RadarDetecter>();
    [Tooltip("行为树激活延迟")] public float ActiveBtDely = 0.1f;

    /// <summary>
    /// ActiveAndGetReady invokes this and then sets it to null, so each subscription fires at most
    /// once and must be added again for the next activation.
    /// </summary>
    public Action OnReady;
    
    /// <summary>
    /// Non-null while DelyReactiveBT is waiting; ReActiveBTInSec ignores new requests until that
    /// wait ends.
    /// </summary>
    protected Coroutine m_CoroReactiveBT = null;

    /// <summary>
    /// Handle to the running SyncAnimWithHitBack coroutine. The coroutine clears it when it
    /// finishes, and StopBeingForcedMoveOnce clears it when it stops the coroutine early.
    /// </summary>
    protected Coroutine m_SyncHitBackAnimCoro = null;

    #region BehaviorTree BTTask返回值
    public enum BtTaskResult
    {
        None,
        Running,
        Success,
        Failure,
    }
    #endregion

    #region 设置时隐去相关
    private Tween m_selfAlpha = null;
    private Tween m_weaponAlpha = null;
    #endregion
    
    #region 外部接口
    /// <summary>
    /// EnterDyingInLogic raises this once with this avatar and then removes every handler.
    /// </summary>
    public event OnDeathHandle OnDeathDelEvent;
    public delegate void OnDeathHandle(BehavAvatar ava);
    #endregion

    #region 生成和回收相关
    /// <summary>
    /// Switches off the logic collider, behavior tree, NavMeshAgent and all radars but shows the
    /// body, so a pooled instance stays idle until it is activated; ActiveComponent turns the agent
    /// and radars back on.
    /// </summary>
    protected override void OnSpawned()            //生成时调用
    {
        base.OnSpawned();

        ToggleSelfLogicCollider(false);
        BodyPart.SetActive(true);

        if (MyBT) MyBT.enabled = false;
        if (MyAgent)
        {
            MyAgent.enabled = false;
        }

        //关闭雷达
        if (MyRadar) MyRadar.gameObject.SetActive(false);
        for (int i = 0; i < SubRadarList.Count; i++)
        {
            SubRadarList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears per-life flags and target references, so a pooled instance does not carry the
    /// previous target, range results or HP bar into its next spawn.
    /// </summary>
    protected override void OnDespawned()          //回收时调用
    {
        base.OnDespawned();

        IfTarInAtkRange = false;
        IfNoneObsBtwTarget = false;
        IfTarInStopDis = false;

        NeedToMoveToPoint = false;
        IfHasMoveToPoint = false;

        IsFallingIntoCliff = false;

        MyHPBar = null;

        CurrentTarget = null;
        TargetAvatar = null;
    }
    #endregion


    #region 初始化
    public override void InitAvatar()
    {
        base.InitAvatar();

        PreInitPropertyData();

        //再初始化配置
        #region 阶段2
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                if (IndieWeaponObj)
                {
                    // The weapon starts one sorting order above the body sprite;
                    // UpdateSpriteRenderSort later reorders it by BodyRenderSortType.
                    IndieWeaponObj.UpdateRenderSort(BaseSprite.sortingOrder + 1);
                }
                else
                {
                    // A WithIndieWeapon avatar with no IndieWeaponObj is downgraded to Whole,
                    // because the WithIndieWeapon branches of ColorFlashOnHited, the vision effect
                    // methods, CancleAimLaser and OnEndNormalAtk use IndieWeaponObj directly.
                    BodyStruct = StructOfBody.Whole;
                }
                break;
            case StructOfBody.Whole:
                break;
        }

        // The root is reset to unit scale and zero rotation because CheckAimDir, ChangeCharaToward
        // and WeaponTransCorrect measure against transform.right and transform.up.
        // BodyPartSpriteCorrect mirrors BodyPart and the weapon instead of the root.
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        #endregion

        //再初始化组件
        #region 阶段3

        BodySprite = BaseSprite.gameObject;
        BodySprite.SetActive(true);
        BodySpriteRender = BaseSprite;
        MyAnim = BodySprite.GetComponent<Animator>();
        //InitSpriteObjComponent要放在MyAnimInfo初始化前
        InitSpriteObjComponent();

        // Both animators start disabled, so ToggleMyAnimator(true) must run before any body or
        // weapon animation plays; Update refreshes MyAnimInfo only while MyAnim is enabled.
        ToggleMyAnimator(false);
        #endregion
    }

    //初始化武器对象
    protected virtual void InitMyIndieWeapon()
    {
        CurAimVec = Vector3.right;
        TargetAimVec = Vector3.right;
        // The anchor and weapon local positions are captured only on the first call, before any
        // flip, because BodyPartSpriteCorrect later writes mirrored copies of them into the same
        // transforms.
        if (!m_HasSetIWLocPos && IndieWeaponPart)
        {
            //记录下原始的Anchor local位置，用于翻转使用
            OriginAnchorLocalPos = IndieWeaponPart.localPosition;
            if (IndieWeaponObj)
            {
                OriginIWLocalPos = IndieWeaponObj.transform.localPosition;
            }
            m_HasSetIWLocPos = true;
        }

        if (IndieWeaponObj)
        {
            // The weapon is linked back to this avatar, and its animator is cached for
            // PlayIndieWeaponTargetAnimState and SetWeaponTargetAnimBool.
            IndieWeaponObj.InitBehavAvaIW(this);
            MyIndieWAnim = IndieWeaponObj.MyAnimator;
        }
    }

    //初始化BT对象
    protected void InitMyBT()
    {
        if (MyBT)
        {
            // The tree pauses rather than resets when disabled and restarts when it completes, and
            // it is switched off here. Resetting IfExeBTMainPart and the ban list below drops any
            // hold left from an earlier life.
            MyBT.PauseWhenDisabled = true;
            MyBT.RestartWhenComplete = true;
            MyBT.DisableBehavior();
        }

        //其他状态（动画等）是否允许行为树继续执行
        IfExeBTMainPart = true;
        BanExeBTMainPartGoList.Clear();
    }

    public void PauseMyBt()
    {
        // Any pending delayed start is cancelled first. DisableBehavior(true) then pauses the tree
        // instead of ending it, and the component is disabled.
        if (DelayStartBTCoro != null)
        {
            StopCoroutine(DelayStartBTCoro);
            DelayStartBTCoro = null;
        }

        if (MyBT)
        {
            MyBT.DisableBehavior(true);
            MyBT.enabled = false;
        }
    }

    protected void InitNavData()
    {
        if (MyAgent == null) return;
        MyAgent.enabled = false;
        // updateRotation is off because facing is done by mirroring BodyPart; a rotating root
        // would change the transform.right and transform.up that the aim quadrants measure
        // against. OriginAgentRadius is saved here for RecoverAgentRadius, so this must run before
        // any ChangeAgentRadius.
        MyAgent.updateRotation = false;
        MyAgent.speed = OriMoveSpeed;
        MyAgent.stoppingDistance = StopDistance;
        MyAgent.angularSpeed = TowardSpeed;

        OriginAgentRadius = MyAgent.radius;
    }

    public virtual void InitRadarAsDefault()
    {
        
    }

    public void AddLayerToAgentAreaMask(string layerName)
    {
        if (!MyAgent) return;
        // XOR toggles the area bit, so it is applied only while the bit is clear and the net
        // effect is to set it; a second call leaves it set. Example: areaMask 0b0001 with area
        // index 2 becomes 0b0101.
        if ((MyAgent.areaMask & 1 << NavMesh.GetAreaFromName(layerName)) == 0)
        {
            MyAgent.areaMask ^= 1 << NavMesh.GetAreaFromName(layerName);
        }
    }

    public void RemoveLayerFromAgentAreaMask(string layerName)
    {
        if (!MyAgent) return;
        // The reverse of AddLayerToAgentAreaMask: XOR is applied only while the bit is set, so the
        // net effect is to clear it. Example: 0b0101 with area 2 becomes 0b0001, and a repeat call
        // changes nothing.
        if ((MyAgent.areaMask & (1 << NavMesh.GetAreaFromName(layerName))) == (1 << NavMesh.GetAreaFromName(layerName)))
        {
            MyAgent.areaMask ^= 1 << NavMesh.GetAreaFromName(layerName);
        }
    }

    public virtual void PlaceMeAtAPos(Vector3 position)
    {
        // z is forced to 0 to keep the avatar on the 2D plane. With an agent, Warp moves the agent
        // and the transform together.
        Vector3 targePos = new Vector3(position.x, position.y, 0);
        if (MyAgent == null)
        {
            transform.position = targePos;
            return;
        }
        MyAgent.Warp(targePos);
        CheckPointOnNavMeshIfWalkable(position);
    }

    public virtual void ChangeAgentRadius(float radius)
    {
        if (!MyAgent) return;
        MyAgent.radius = radius;
    }

    public void RecoverAgentRadius()
    {
        if (!MyAgent) return;
        // Restores the radius saved by InitNavData, undoing ChangeAgentRadius.
        MyAgent.radius = OriginAgentRadius;
    }

    //初始话ObsDetect射线探测数据
    protected virtual void InitDetectData()
    {
        m_detectBreakTime = 0.2f;
        m_detectTime = 0;

        m_detectAngle = 3;
        m_detectDis = 2;

        m_rotateIndex = 1;
        m_lastRoIndex = 0;

        // With a 3° step this gives 180 / 3 = 60 rays.
        m_detectNum = 180 / m_detectAngle;

        m_MoveVec = Vector3.right;

        // Raising StartAttackingRange to at least StopDistance means that, in CheckDisBtwTarget,
        // IfTarInStopDis being true implies IfTarInAtkRange is true. Example: StopDistance 3 and
        // StartAttackingRange 2 give an attack range of 3.
        if (StartAttackingRange < StopDistance)
        {
            StartAttackingRange = StopDistance;
        }
    }

    //平衡性调整
    public virtual void UpdateAtkPropByPro(int dmg, float spd, float lifeTime, float accuracy, float hitForce, float hitTime)
    {
        OriPerHitDamage = dmg;
        OriProSpd = spd;
        OriProLifeTime = lifeTime;
        OriAtkAccuracy = accuracy;
        OriHitBackForceV = hitForce;
        OriHitBackTime = hitTime;

        // All six base values are written before UpdateAtkPropertyByEffect runs.
        UpdateAtkPropertyByEffect();
    }

    public virtual void InitMyHpBar()
    {

    }

    public virtual void RemoveRoomRelation()
    {

    }

    public virtual void ToggleMyAnimator(bool toggle)
    {
        // MyAnim must already be assigned by InitAvatar; the weapon animator takes the same
        // setting when a weapon exists.
        MyAnim.enabled = toggle;
        if (IndieWeaponObj)
        {
            IndieWeaponObj.MyAnimator.enabled = toggle;
        }
    }

    protected virtual void InitSpriteObjComponent() { }

    public virtual void InitMyAbilities() { }

    //初始化预制体上自带的被动
    public void InitMyOriginPAbOnPrefab()
    {
        for (int i = 0; i < MyOriginPAbList.Count; i++)
        {
            // Null slots are skipped. Each passive is initialised with this avatar as owner, then
            // attached, then equipped, in that order.
            if (MyOriginPAbList[i])
            {
                MyOriginPAbList[i].InitAsBehavAvaOriginPAb(this);
                MyOriginPAbList[i].AttachToOwner(false);
                MyOriginPAbList[i].OnEquipedFunc();
            }
        }
    }

    //依据护盾状态计算最终的击退抵抗率
    protected virtual void CheckFinalResistHitBackRate()
    {
        // Having any shield adds the fixed 0.3 to the avatar's own rate, and the sum is capped at
        // 1. Example: ResistHitBackRate 0.8 with a shield gives 1.1, capped to 1; without a shield
        // it stays 0.8.
        if (ShieldValue > 0)
        {
            FinalResistHitBackRate = FixedResistHitBackRate + ResistHitBackRate;
        }
        else
        {
            FinalResistHitBackRate = ResistHitBackRate;
        }

        if (FinalResistHitBackRate > 1f)
        {
            FinalResistHitBackRate = 1f;
        }
    }
    #endregion

    #region 生命周期
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        // Nothing runs while the game is not Ongoing or before initialisation. base.Update still
        // runs for an inactive or dead avatar; only the animation snapshot and OnLifeTime are
        // skipped in those states.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        if (!CharacterInitCompleted)
        {
            return;
        }

        base.Update();

        if (BehavAvaWorkState == WorkStateOfBehavAva.Inactive)
        {
            return;
        }
        if (AvatarTotalState == TotalStateOfAvatar.Dead)
        {
            return;
        }

        if (MyAnim && MyAnim.isActiveAndEnabled)
        {
            // Only layer 0 is sampled, once per frame. SyncAnimWithHitBack,
            // DisableShutDownVisionEffect and AfterHitBackFinished read this snapshot, which is
            // not refreshed while the avatar is inactive or dead or its animator is off.
            MyAnimInfo = MyAnim.GetCurrentAnimatorStateInfo(0);
        }

        OnLifeTime();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    public virtual void OnLifeTime() { }
    #endregion

    #region 武器旋转和身体朝向
    public void AssignNewAimSpd(float newAimSpd)
    {
        CurAimRotateSpd = newAimSpd;
    }

    public void RecoverOriAimSpd()
    {
        CurAimRotateSpd = OriAimRotateSpd;
    }

    //武器指向相关(外部函数)
    public override void CheckDirection(Vector3 targetPos)
    {
        //读取瞄准方向
        TargetAimVec = (targetPos - transform.position);

        //检测目标对象是否已经进入Locked状态区域
        CheckAimDir();

        // TargetAimVec and the aim lock are updated before this return, so they stay current while
        // weapon rotation is banned; only CurAimVec, the weapon transform and the facing stop
        // changing.
        if (CanRotateWeapon == false) return;
        //如果还未进入Locked状态
        if (HasAimedLockedArea == false || HasWEnterLockedArea == false)
        {
            // Each call turns CurAimVec toward TargetAimVec by at most CurAimRotateSpd × deltaTime
            // radians. Example: 3 rad/s at 60 frames per second is 0.05 rad, about 2.9°, per
            // frame, so a 90° turn takes about 32 frames.
            float aimRotateSpeed = CurAimRotateSpd * Time.deltaTime;
            CurAimVec = Vector3.RotateTowards(CurAimVec, TargetAimVec, aimRotateSpeed, 0.0f);

            Debug.DrawRay(transform.position, CurAimVec, Color.blue);
        }

        // The weapon transform follows CurAimVec only for weapons flagged to turn with the owner's
        // aim. ChangeCharaToward then uses the updated CurAimVec to decide whether the body flips.
        if (IndieWeaponObj && IndieWeaponObj.IfRotateWithOwnerAim == true) WeaponTransCorrect();

        //依据目标位置改变朝向
        ChangeCharaToward();
    }

    /// <summary>
    /// Turns the given transform instead of the weapon. newCenter.right becomes one bounded step
    /// from CurAimVec, which this overload does not update, and it does not call CheckAimDir, so
    /// the lock flags keep their last values.
    /// </summary>
    public void CheckDirection(Transform newCenter, Vector3 targetPos)
    {
        //读取瞄准方向
        TargetAimVec = (targetPos - newCenter.position);

        if (CanRotateWeapon == false) return;
        //如果还未进入Locked状态
        if (HasAimedLockedArea == false || HasWEnterLockedArea == false)
        {
            float aimRotateSpeed = CurAimRotateSpd * Time.deltaTime;
            newCenter.right = Vector3.RotateTowards(CurAimVec, TargetAimVec, aimRotateSpeed, 0.0f);

            Debug.DrawRay(newCenter.position, TargetAimVec, Color.blue);
        }
    }

    //是否进入武器瞄准锁定状态之后，武器旋转方向向量与XAis的夹角小于5度时回到锁定状态并停止旋转
    public override void CheckAimDir()
    {
        // The flag is cleared first and is set only when CanFlipBody is false, so an avatar that
        // can flip never locks its aim here.
        HasAimedLockedArea = false;
        //与角色水平轴的点积
        dotResult_h_Aim = Vector3.Dot(TargetAimVec.normalized, transform.right);
        //与角色垂直轴的点积
        dotResult_v_Aim = Vector3.Dot(TargetAimVec.normalized, transform.up);
        //TargetAimVec分别与物体两个轴的夹角
        angle_up_Aim = Vector3.Angle(TargetAimVec.normalized, transform.up);
        angle_down_Aim = Vector3.Angle(TargetAimVec.normalized, -transform.up);

        //该版本下Avatar无法翻转，一半区域的误差值edge为180/4=45度
        if (dotResult_h_Aim < 0 && dotResult_v_Aim >= 0)
        {
            quadrant_Aim = 2;
            AimDirToward = TowardOfAimDir.Left;
        }
        else if (dotResult_h_Aim < 0 && dotResult_v_Aim < 0)
        {
            quadrant_Aim = 3;
            AimDirToward = TowardOfAimDir.Left;
        }
        else if (dotResult_h_Aim >= 0 && dotResult_v_Aim >= 0)
        {
            quadrant_Aim = 1;
            AimDirToward = TowardOfAimDir.Right;
        }
        else if (dotResult_h_Aim >= 0 && dotResult_v_Aim < 0)
        {
            quadrant_Aim = 4;
            AimDirToward = TowardOfAimDir.Right;
        }

        // Facing right, a target within 5° of straight up (quadrant 1), or on the left more than
        // 5° from straight down (quadrants 2 and 3), sets the lock. Facing left, quadrants 1 and 4
        // more than 5° from straight up, or quadrant 3 within 5° of straight down, set it.
        // Example: facing right, a target at (-1, 0.2) is in quadrant 2 and about 101° from down,
        // so it locks.
        switch (CharaToward)
        {
            case CharacterToward.Right:
                switch (quadrant_Aim)
                {
                    case 1:
                        if (angle_up_Aim < 5)
                        {
                            HasAimedLockedArea = CanFlipBody ? false : true;
                        }
                        break;
                    case 2:
                    case 3:
                        if (angle_down_Aim > 5)
                        {
                            HasAimedLockedArea = CanFlipBody ? false : true;
                        }
                        break;
                }
                break;
            case CharacterToward.Left:
                switch (quadrant_Aim)
                {
                    case 1:
                    case 4:
                        if (angle_up_Aim > 5)
                        {
                            HasAimedLockedArea = CanFlipBody ? false : true;
                        }
                        break;
                    case 3:
                        if (angle_down_Aim < 5)
                        {
                            HasAimedLockedArea = CanFlipBody ? false : true;
                        }
                        break;
                }
                break;
        }
    }

    public override void WeaponTransCorrect()
    {
        if (IndieWeaponObj == null) return;
        //夹角(夹角恒正)
        float Angle = Vector3.Angle(CurAimVec, transform.right);
        //判断角度朝向
        if (Vector3.Dot(CurAimVec, Vector3.up) > 0)
        {
            Angle = Angle * 1;
        }
        else
        {
            Angle = Angle * (-1);
        }
        // Vector3.Angle gives no sign, so the sign comes from whether CurAimVec points above the
        // world horizontal. Example: CurAimVec (0, -1, 0) is 90° from transform.right and becomes
        // a local z rotation of -90°.
        IndieWeaponObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Angle));
    }

    public override void ChangeCharaToward()
    {
        // Applies the CheckAimDir quadrant tests to CurAimVec with a 22.5° margin. When the
        // current aim crosses sides, it sets HasWEnterLockedArea and flips the body: index 1 when
        // leaving a right facing, index 2 when leaving a left facing.
        HasWEnterLockedArea = false;
        dotResult_h = Vector3.Dot(CurAimVec.normalized, transform.right);
        dotResult_v = Vector3.Dot(CurAimVec.normalized, transform.up);
        angle_up = Vector3.Angle(CurAimVec.normalized, transform.up);
        angle_down = Vector3.Angle(CurAimVec.normalized, -transform.up);

        //该版本下Avatar无法翻转，一半区域的误差值edge为180/4=45度
        if (dotResult_h < 0 && dotResult_v >= 0)
        {
            quadrant = 2;
        }
        else if (dotResult_h < 0 && dotResult_v < 0)
        {
            quadrant = 3;
        }
        else if (dotResult_h >= 0 && dotResult_v >= 0)
        {
            quadrant = 1;
        }
        else if (dotResult_h >= 0 && dotResult_v < 0)
        {
            quadrant = 4;
        }

        if (IfFlipBodyOnChangeToward)
        {
            // Example: facing right with CurAimVec (-1, 0.2, 0) gives quadrant 2 and angle_down of
            // about 101°, above 22.5°, so the body flips with index 1. Facing left with (1, 0.2,
            // 0) gives quadrant 1 and angle_up of about 79°, so it flips with index 2.
            switch (CharaToward)
            {
                case CharacterToward.Right:
                    switch (quadrant)
                    {
                        case 1:
                            if (angle_up < 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(1);
                            }
                            break;
                        case 2:
                        case 3:
                            if (angle_down > 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(1);
                            }
                            break;
                    }
                    break;
                case CharacterToward.Left:
                    switch (quadrant)
                    {
                        case 1:
                        case 4:
                            if (angle_up > 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(2);
                            }
                            break;
                        case 3:
                            if (angle_down < 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(2);
                            }
                            break;
                    }
                    break;
            }
        }
    }

    public override void FlipBodyByToward(int typeIndex)
    {
        // Blocks every flip, including those from FaceToMyTargetVec and AssignAvaToward, for
        // avatars that do not flip when turning.
        if (!IfFlipBodyOnChangeToward)
        {
            return;
        }
        base.FlipBodyByToward(typeIndex);
    }

    //身体水平翻转矫正
    public override void BodyPartSpriteCorrect(CharacterToward toward)
    {
        // The body is mirrored with a negative x scale. The weapon is flipped on y instead,
        // because when pointing left it is rotated near 180° about z and a y flip keeps its sprite
        // upright. The anchor and weapon local positions are mirrored in x from the originals
        // recorded in InitMyIndieWeapon.
        switch (toward)
        {
            case CharacterToward.Right:
                BodyPart.transform.localScale = new Vector3(1f, 1, 1);
                break;
            case CharacterToward.Left:
                BodyPart.transform.localScale = new Vector3(-1f, 1, 1);
                break;
        }

        if (BodyStruct == StructOfBody.WithIndieWeapon
            && IndieWeaponPart != null && IndieWeaponObj != null)
        {
            switch (toward)
            {
                case CharacterToward.Right:
                    IndieWeaponObj.transform.localScale = new Vector3(1, 1, 1);
                    IndieWeaponPart.localPosition = OriginAnchorLocalPos;
                    IndieWeaponObj.transform.localPosition = OriginIWLocalPos;
                    break;
                case CharacterToward.Left:
                    IndieWeaponObj.transform.localScale = new Vector3(1, -1, 1);
                    IndieWeaponPart.localPosition = new Vector3(-OriginAnchorLocalPos.x, OriginAnchorLocalPos.y, OriginAnchorLocalPos.z);
                    IndieWeaponObj.transform.localPosition = new Vector3(-OriginIWLocalPos.x, OriginIWLocalPos.y, OriginIWLocalPos.z);
                    break;
            }
        }
    }

    //依据关系设置层级，body后置位朝向会变更层级，weapon后置位则不会
    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        //记录当前层级产量
        base.UpdateSpriteRenderSort(orderinlayer);

        if (BodyStruct == StructOfBody.WithIndieWeapon && IndieWeaponObj)
        {
            switch (BodyRenderSortType)
            {
                case TypeOfBodyRenderSort.BodyBehindWeapon:
                    IndieWeaponObj.UpdateRenderSort(orderinlayer + 1);
                    break;
                case TypeOfBodyRenderSort.WeaponBehindBody:
                    IndieWeaponObj.UpdateRenderSort(orderinlayer - 1);
                    break;
                // Auto puts the weapon in front of the body when facing right and behind it when
                // facing left. Example: order 10 puts the weapon at 11 facing right and at 9
                // facing left.
                case TypeOfBodyRenderSort.Auto:
                    if (CharaToward == CharacterToward.Left)
                    {
                        IndieWeaponObj.UpdateRenderSort(orderinlayer - 1);
                    }
                    else
                    {
                        IndieWeaponObj.UpdateRenderSort(orderinlayer + 1);
                    }
                    break;
            }
        }
    }

    public virtual void FaceToMyTargetVec()
    {
        if (!TargetAvatar) return;
        Vector3 dir = (TargetAvatar.transform.position - transform.position).normalized;

        // A target with a negative x offset turns the avatar with index 1 and any other target
        // with index 2. The aim is then snapped straight to the target instead of turning over
        // several frames.
        if (Vector3.Dot(dir, Vector3.right) < 0)
        {
            FlipBodyByToward(1);
        }
        else
        {
            FlipBodyByToward(2);
        }

        TargetAimVec = dir;
        CurAimVec = dir;
    }

    //强制初始化朝向（不会触发镜面翻转）
    public override void AssignAvaToward(CharacterToward toward)
    {
        base.AssignAvaToward(toward);

        switch (toward)
        {
            case CharacterToward.Right:
                CurAimVec = transform.right;
                AimDirToward = TowardOfAimDir.Right;
                quadrant = 1;

                HasWEnterLockedArea = false;
                HasAimedLockedArea = false;

                // Each facing snaps the aim along ±transform.right, sets the matching weapon angle
                // and clears both lock flags, so the next CheckDirection starts unlocked. When a
                // weapon exists, AssignCurWeaponRotation then rebuilds CurAimVec from that angle.
                FlipBodyByToward(2);
                AssignCurWeaponRotation(new Vector3(0f, 0f, 0f));
                break;
            case CharacterToward.Left:
                CurAimVec = -transform.right;
                AimDirToward = TowardOfAimDir.Left;
                quadrant = 2;

                HasWEnterLockedArea = false;
                HasAimedLockedArea = false;

                FlipBodyByToward(1);
                AssignCurWeaponRotation(new Vector3(0f, 0f, 180f));
                break;
        }
    }

    public void AssignCurWeaponRotation(Vector3 eulerAngle)
    {
        if (IndieWeaponObj == null) return;

        IndieWeaponObj.transform.localRotation = Quaternion.Euler(eulerAngle);
        // CurAimVec is rebuilt from the z angle in world axes. Example: 180° gives (cos 180°, sin
        // 180°) = (-1, 0), up to rounding.
        float x = Mathf.Cos(Mathf.Deg2Rad * eulerAngle.z);
        float y = Mathf.Sin(Mathf.Deg2Rad * eulerAngle.z);
        CurAimVec = new Vector3(x, y, 0f).normalized;
    }

    public virtual void BanCanRotWByGo(GameObject go)
    {
        // Every call adds an entry, duplicates included, and RecoverRotWByGo removes one per call,
        // so two bans from the same object need two recoveries before CanRotateWeapon is true
        // again.
        LimitWeaponRotGoList.Add(go);
        CanRotateWeapon = false;
    }

    public virtual void RecoverRotWByGo(GameObject go)
    {
        if (LimitWeaponRotGoList.Contains(go))
        {
            LimitWeaponRotGoList.Remove(go);
        }
        if (LimitWeaponRotGoList.Count == 0)
        {
            CanRotateWeapon = true;
        }
    }
    #endregion

    #region 伤害相关方法
    public override void AdjustCurShieldV(int targetV)
    {
        //受到的护盾值不能超过最大护盾值
        if (targetV <= MaxShieldValue && targetV >= 0)
        {
            // A target above MaxShieldValue or below 0 leaves the shield unchanged, but the HP
            // rate and shield bar are refreshed either way. OnGetShieldVFromZero runs whenever the
            // shield is currently 0 and the target is in range, including a target of 0.
            if (ShieldValue == 0)
            {
                OnGetShieldVFromZero();
            }
            ShieldValue = targetV;
        }

        CalculateHPRate();
        if (MyHPBar) MyHPBar.UpdateShieldBar(m_curShieldVRate);
    }

    public override void AdjustCurStructV(int targetV)
    {
        //受到的结构值不能超过最大结构值
        if (targetV <= MaxStructValue && targetV > 0)
        {
            StructValue = targetV;
        }
        else if (targetV == 0)
        {
            // A target of exactly 0 is raised to 1, so this method never sets structure to 0 and
            // never causes death; negative or over-maximum targets are ignored.
            StructValue = 1;
        }

        CalculateHPRate();
        if (MyHPBar) MyHPBar.UpdateStructBar(m_curStructVRate);
    }

    public override void Hurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        base.Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);

        ColorFlashOnHited();

        Projectile.BasicProjectile pro = sourceObj as Projectile.BasicProjectile;
        bool ifCritThisTime = false;
        if (pro)
        {
            ifCritThisTime = pro.IsCritThisTime;
        }

        // Recorded before any damage, so the break check after settlement can tell a shield that
        // has just reached 0 from one that was already empty.
        bool ifHasShieldOriginally = false;
        if (ShieldValue > 0)
        {
            ifHasShieldOriginally = true;
        }

        FinalHurtVThisTime = 0;

        // Damage goes through CheckHurtRateBySpecificPAb and the general void rate before any
        // per-type rule. Example: 100 with CurDamageVoidRate 0.2 gives 80.
        int finalDamage = CheckHurtRateBySpecificPAb(damage);
        finalDamage = Mathf.RoundToInt(finalDamage * (1 - CurDamageVoidRate));

        switch (dmgVType)
        {
            //普通伤害(护盾伤害+结构伤害)
            case TypeOfDmgOrHeal.Normal:
                //护盾存在
                if (ShieldValue > 0)
                {
                    // Shield modifiers apply only while a shield exists, and NormalShieldHurt
                    // passes the excess to structure with these modifiers already applied.
                    // Example: 80 with ShieldDmgVoidRate 0.25 gives 60, and an attacker's
                    // CurExDmgRate2Shield of 0.5 raises it to 90; against a 30-point shield, 60
                    // reaches structure.
                    finalDamage = Mathf.RoundToInt(finalDamage * (1 - ShieldDmgVoidRate));

                    if (AvaHurtMeThisTime)
                    {
                        finalDamage = Mathf.RoundToInt(finalDamage * (1 + AvaHurtMeThisTime.CurExDmgRate2Shield));
                    }
                }
                NormalShieldHurt(finalDamage);
                break;
            //护盾伤害
            case TypeOfDmgOrHeal.OnlyShield:
                //护盾存在
                if (ShieldValue > 0)
                {
                    finalDamage = Mathf.RoundToInt(finalDamage * (1 - ShieldDmgVoidRate));

                    if (AvaHurtMeThisTime)
                    {
                        finalDamage = Mathf.RoundToInt(finalDamage * (1 + AvaHurtMeThisTime.CurExDmgRate2Shield));
                    }
                }
                else
                {
                    // Shield-only damage does nothing when there is no shield, and the recorded
                    // and displayed value is then 0.
                    finalDamage = 0;
                }
                PureShieldHurt(finalDamage);
                break;
            //结构伤害
            case TypeOfDmgOrHeal.OnlyStruct:
                if (AvaHurtMeThisTime)
                {
                    // Structure-only damage ignores the shield and its void rate and uses the
                    // attacker's structure bonus instead.
                    finalDamage = Mathf.RoundToInt(finalDamage * (1 + AvaHurtMeThisTime.CurExDmgRate2Struct));
                }
                StructHurt(finalDamage);
                break;
        }

        // Holds the value handed to the shield or structure method, not the amount actually
        // removed, so damage beyond what remains is still counted.
        FinalHurtVThisTime = finalDamage;
        CalculateHPRate();

        //伤害结算后判断是否会触发各种条件
        if (ifTriggerPAb)
        {
            if (AvaHurtMeThisTime)
            {
                AvaHurtMeThisTime.TriggerOnDmgAvaPAb(this, FinalHurtVThisTime, causeDmgPos);

                if (AvaHurtMeThisTime.ClassType == TypeOfClass.Automata)
                {
                    Automata AM = AvaHurtMeThisTime as Automata;
                    AM.RelativePlayer.TriggerOnAmDealDmgPAb(AM, this, FinalHurtVThisTime, causeDmgPos);
                    AM.RelativePlayer.TriggerOnDmgAvaPAb(this, FinalHurtVThisTime, causeDmgPos);
                }
            }

            if (ProHurtMeThisTime)
            {
                ProHurtMeThisTime.TriggerOnDmgAvaLocPab(this, FinalHurtVThisTime, causeDmgPos);
            }

            // On-hurt passives and OnShieldTotallyBroken run only if this hit left the avatar
            // alive; the attacker and projectile triggers above also run after a fatal hit.
            if (AvatarTotalState == TotalStateOfAvatar.Alive)
            {
                this.TriggerOnHurtPAb(sourceObj, dmgVType, FinalHurtVThisTime);
                OnGetDamageSpecFunc(sourceObj, dmgVType, FinalHurtVThisTime);

                if (ifHasShieldOriginally && ShieldValue == 0)
                {
                    OnShieldTotallyBroken();
                }
            }
        }

        // Only enemies show a floating number: finalDamage after every modifier, styled as
        // critical when the projectile reported a crit.
        if (ClassType == TypeOfClass.Enemy)
        {
            BattleInfoShowMng.BIMInstance.ShowBattleInfoText(ifCritThisTime ? BattleInfoShowMng.TypeOfDmgInfo.CriticDamage : BattleInfoShowMng.TypeOfDmgInfo.NormalDamage,
                finalDamage, transform.position, true);
        }
    }

    //受到普通伤害的时候
    protected override void NormalShieldHurt(int damageV)
    {
        base.NormalShieldHurt(damageV);

        int stuctLost = 0;
        //-
        if (ShieldValue - damageV >= 0)
        {
            ShieldValue -= damageV;
            m_LostShieldVThisTime = damageV;
        }
        else if (ShieldValue - damageV < 0)
        {
            // The shield absorbs what it can and the rest becomes stuctLost. Example: shield 30
            // and damage 50 leave the shield at 0 and 20 for structure.
            stuctLost = damageV - ShieldValue;

            m_LostShieldVThisTime = ShieldValue;
            ShieldValue = 0;
        }

        m_curShieldVRate = (float)ShieldValue / CurMaxShieldV;
        if (MyHPBar) MyHPBar.UpdateShieldBar(m_curShieldVRate);

        ShieldHurtTrigger();
        if (ShieldValue - damageV < 0)
        {
            StructHurt(stuctLost);
        }
    }

    //受到无视护盾伤害
    protected override void PureShieldHurt(int damageV)
    {
        // Damage beyond the remaining shield is dropped instead of reaching structure; both rates
        // are recomputed, but only the shield bar is refreshed.
        base.PureShieldHurt(damageV);

        //-
        if (ShieldValue - damageV >= 0)
        {
            ShieldValue -= damageV;
            m_LostShieldVThisTime = damageV;
        }
        else
        {
            m_LostShieldVThisTime = ShieldValue;
            ShieldValue = 0;
        }
        m_curShieldVRate = (float)ShieldValue / CurMaxShieldV;
        m_curStructVRate = (float)StructValue / CurMaxStructV;
        CalculateHPRate();
        if (MyHPBar) MyHPBar.UpdateShieldBar(m_curShieldVRate);

        ShieldHurtTrigger();
    }

    protected override void StructHurt(int damageV)
    {
        base.StructHurt(damageV);

        //-
        if (StructValue - damageV > 0)
        {
            StructValue -= damageV;
            m_LostStrcutVThisTime = damageV;
        }
        else
        {
            // Damage equal to or above the remaining structure takes it to exactly 0, and the
            // recorded loss is capped at what was left. Example: 20 structure and 25 damage record
            // 20 lost.
            m_LostStrcutVThisTime = StructValue;
            StructValue = 0;
        }
        m_curShieldVRate = (float)ShieldValue / CurMaxShieldV;
        m_curStructVRate = (float)StructValue / CurMaxStructV;
        CalculateHPRate();
        if (MyHPBar) MyHPBar.UpdateStructBar(m_curStructVRate);

        StructHurtTrigger();
        // Death is requested only at 0 and only from Alive, so hits landing after death do not
        // start it again.
        if (StructValue == 0 && AvatarTotalState == TotalStateOfAvatar.Alive)
        {
            Death();
        }
    }
    #endregion

    #region 治疗相关方法
    public override void BeHealed<T>(T sourceObj, TypeOfDmgOrHeal healType, int value)
    {
        base.BeHealed(sourceObj, healType, value);

        switch (healType)
        {
            //普通治疗(护盾伤害+结构伤害)
            case TypeOfDmgOrHeal.Normal:
                // Normal healing fills structure first and pours the rest into the shield.
                // Example: structure 80 of 100 healed by 30 gives structLack 20, so structure
                // reaches 100 and the shield gains 10.
                if (StructValue + value <= MaxStructValue)
                {
                    RecoverStruct(value);
                }
                else
                {
                    if (ShieldValue == 0)
                    {
                        OnGetShieldVFromZero();
                    }
                    int structLack = MaxStructValue - StructValue;
                    RecoverStruct(structLack);
                    RecoverShield(value - structLack);
                }
                break;
            //护盾治疗
            case TypeOfDmgOrHeal.OnlyShield:
                if (ShieldValue == 0)
                {
                    OnGetShieldVFromZero();
                }
                RecoverShield(value);
                break;
            //结构治疗
            case TypeOfDmgOrHeal.OnlyStruct:
                RecoverStruct(value);
                break;
        }

        m_curShieldVRate = (float)ShieldValue / CurMaxShieldV;
        m_curStructVRate = (float)StructValue / CurMaxStructV;
        CalculateHPRate();
        if (MyHPBar)
        {
            MyHPBar.UpdateShieldBar(m_curShieldVRate);
            MyHPBar.UpdateStructBar(m_curStructVRate);
        }

        // The text shows the requested value, even when clamping at the maximums restored less.
        BattleInfoShowMng.BIMInstance.ShowBattleInfoText(BattleInfoShowMng.TypeOfDmgInfo.NormalHeal, value, transform.position, true);
    }

    //被治疗护盾
    protected override void RecoverShield(int Value)
    {
        // Healing past MaxShieldValue stops at it; RecoverStruct does the same with
        // MaxStructValue.
        base.RecoverShield(Value);
        //+
        if (ShieldValue + Value <= MaxShieldValue)
        {
            ShieldValue += Value;
        }
        else
        {
            ShieldValue = MaxShieldValue;
        }
    }

    //被治疗结构值
    protected override void RecoverStruct(int Value)
    {
        base.RecoverStruct(Value);
        //+
        if (StructValue + Value <= MaxStructValue)
        {
            StructValue += Value;
        }
        else
        {
            StructValue = MaxStructValue;
        }
    }
    #endregion

    #region 各种功能地方法

    /// <summary>
    /// Both shield transitions recompute knockback resistance, because only an avatar with a shield
    /// gets the fixed bonus.
    /// </summary>
    protected override void OnShieldTotallyBroken()
    {
        base.OnShieldTotallyBroken();
        //护盾状态切换的时候调整
        CheckFinalResistHitBackRate();

        AudioManager.AudioMngIns.PlayShieldBreakSE(transform.position);
    }

    public override void OnGetShieldVFromZero()
    {
        base.OnGetShieldVFromZero();
        CheckFinalResistHitBackRate();
    }
    #endregion

    #region 角色移动、朝向旋转以及相关方法

    public override void Move()
    {
        if (CanMove == false)
        {
            return;
        }

        MyAnim.SetBool("Run", true);
        base.Move();
    }

    public virtual void MoveToDestination(Vector3 des)
    {
        if (CanMove == false || MyAgent == null || !MyAgent.isOnNavMesh)
        {
            return;
        }
        // isStopped must be cleared here because StopMoving and ForcedToMoveByCurveRigSpd set it.
        // No destination is set unless CanMove allows it and the agent exists and is on the
        // NavMesh.
        MyAgent.isStopped = false;
        MyAgent.destination = des;
        MyAgent.destination = des;
    }

    public override void StopMoving()
    {
        base.StopMoving();

        if (MyAgent && MyAgent.isActiveAndEnabled && MyAgent.isOnNavMesh == true)
        {
            MyAgent.isStopped = true;
            MyAgent.velocity = Vector3.zero;
        }
        StopMovementAnim();

        // Leaves m_MoveVec pointing at the current target after the avatar stops.
        if (CurrentTarget)
        {
            m_MoveVec = (CurrentTarget.transform.position - transform.position).normalized;
        }
    }

    public virtual void PlayMovementAnim()
    {
        MyAnim.SetBool("Run", true);
        return;
    }

    public virtual void StopMovementAnim()
    {
        MyAnim.SetBool("Run", false);
        return;
    }

    public override void Death()
    {
        base.Death();
        // EnterDyingInLogic sets Dead, so a second call returns here and the steps below run at
        // most once.
        if (AvatarTotalState == TotalStateOfAvatar.Dead)
        {
            return;
        }
        EnterDyingInLogic();

        // While a knockback is still moving the body, the death animation and weapon hiding are
        // deferred; AfterHitBackFinished plays them when the knockback ends.
        if (!IsBeingHittedBack)
        {
            PlayDeathAnim();
            IndieWeaponFuncOnDeath();
        }
    }

    public override void EnterDyingInLogic()
    {
        // Death passives fire before the state becomes Dead. Then targets are cleared, keep-alive
        // passives are stopped, and the death event is raised once and emptied.
        TriggerOnDeathPAb();

        AvatarTotalState = TotalStateOfAvatar.Dead;

        CleanMyTargetObj();
        StopOnKeepAlivePAb();

        if (OnDeathDelEvent != null)
        {
            OnDeathDelEvent(this);
            OnDeathDelEvent = null;
        }
    }

    protected virtual void PlayDeathAnim()
    {
        MyAnim.Play(DeathStateName, 0, 0);
    }

    //角色死亡时
    protected virtual void IndieWeaponFuncOnDeath()
    {
        if (IndieWeaponObj)
        {
            IndieWeaponObj.HideWhenDeath();
        }

        if (BodyStruct == StructOfBody.WithIndieWeapon)
        {
            IndieWeaponObj.CancleAimLaser();
        }
    }

    protected virtual IEnumerator DelayDespawnDeadBehavAva()
    {
        // After m_delayDespawnTime (0.1 s by default) the animators and body are switched off and
        // the root returns to MySpawnPool, which must be assigned.
        yield return new WaitForSeconds(m_delayDespawnTime);
        ToggleMyAnimator(false);
        BodyPart.SetActive(false);
        MySpawnPool.Despawn(transform);
    }

    public override void FallIntoCliff(float fallTime, float fallSpd)
    {
        // IsFallingIntoCliff lets AfterHitBackFinished skip the normal death animation. The body
        // tilts by a random 40–120° about z, with its sign from Random.Range(0, 2), which returns
        // 0 or 1. Over the same fallTime it drops 4 units and shrinks to 0.01, and only the scale
        // tween's completion ends the fall and starts the despawn.
        IsFallingIntoCliff = true;
        EnterDyingInLogic();
        OnEnterDeath();
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(MainLevelScene.Instance.CliffBackRenderSort + 1);
        float randomZ = UnityEngine.Random.Range(40f, 120f);
        int ranNum = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        transform.DORotate(new Vector3(-90f, 0, randomZ * ranNum), fallTime);
        Vector3 fallDes = transform.position + new Vector3(0f, -4f, 0f);
        transform.DOMove(fallDes, fallTime);
        transform.DOScale(0.01f, fallTime).OnComplete(
                () =>
                {
                    ToggleSelfLogicCollider(false);
                    ToggleMyAnimator(false);
                    StopBeingForcedMoveOnce();
                    IsFallingIntoCliff = false;
                    StartCoroutine(DelayDespawnDeadBehavAva());
                });
    }

    public virtual void Suicide()
    {
        // The recorded damage sources are cleared first, so this death is not attributed to the
        // attacker, projectile, buff or trap that last hit the avatar.
        AvaHurtMeThisTime = null;
        ProHurtMeThisTime = null;
        BuffHurtMeThisTime = null;
        TrapHurtMeThisTime = null;

        Death();
    }

    //掉落特定条件后的状态判定功能
    //护盾值为0时
    public virtual void ShieldHurtTrigger() { }
    //濒死时
    public virtual void StructHurtTrigger() { }
    //行为判定是否可以位移的函数，如果没有就返回空
    public virtual void DecideChaseSuccessCondition() { }
    #endregion

    #region 在逻辑层准备就绪时，执行的行为
    public virtual void ActiveAndGetReady()
    {
        ActiveComponent();
        GetReadyToWork();
        OnReady?.Invoke();
        OnReady = null;
    }

    public virtual void ReActiveBTInSec(float waitTime)
    {
        // Only one delayed reactivation runs at a time, and a call during the wait is ignored
        // rather than extending it. Example: ReActiveBTInSec(2) followed a second later by
        // ReActiveBTInSec(5) resumes 2 seconds after the first call.
        if (m_CoroReactiveBT == null)
        {
            m_CoroReactiveBT = StartCoroutine(DelyReactiveBT(waitTime));
        }
    }

    protected IEnumerator DelyReactiveBT(float time)
    {
        // The hold and its release both use this gameObject as key, so they cancel each other
        // without lifting holds from other sources.
        ToggleExeBTMainPartPermission(false, gameObject);
        yield return new WaitForSeconds(time);
        ToggleExeBTMainPartPermission(true, gameObject);
        m_CoroReactiveBT = null;
    }
    //生成时负责激活开启各种组件的工作
    public virtual void ActiveComponent()
    {
        if (IndieWeaponObj)
        {
            IndieWeaponObj.GetPreparation();
        }

        if (MyAgent)
        {
            MyAgent.enabled = true;
            // When the enabled agent is off the NavMesh and ForceToReady is false, the radars stay
            // inactive; ActiveAndGetReady still continues to GetReadyToWork and OnReady.
            if ((MyAgent.isOnNavMesh == false) && ForceToReady == false)
            {
                Debug.Log("!!---------BehavAva: " + name + " 不在NavMesh表面，准备失败");
                return;
            }
        }
        if (MyRadar)
        {
            MyRadar.gameObject.SetActive(true);
            MyRadar.SearchCollider.enabled = false;
        }

        //启动雷达
        for (int i = 0; i < SubRadarList.Count; i++)
        {
            SubRadarList[i].gameObject.SetActive(true);
            SubRadarList[i].SearchCollider.enabled = false;
        }
    }

    //包括其他相关工作就绪后的各种激活
    protected virtual void GetReadyToWork()
    {

    }

    protected IEnumerator DelayStartBehavTree()
    {
        // Holds the tree's main part for ActiveBtDely seconds (0.1 by default), keyed by this
        // gameObject.
        ToggleExeBTMainPartPermission(false, gameObject);

        yield return new WaitForSeconds(ActiveBtDely);

        //正式激活BT
        ToggleExeBTMainPartPermission(true, gameObject);
    }
    #endregion

    #region 停止工作
    public virtual void StopWorking()
    {
        // SuspendAllBehaviour also cancels the aim laser here, and the tree is then paused rather
        // than reset.
        SuspendAllBehaviour();

        if (MyBT)
        {
            PauseMyBt();
        }

    }
    #endregion

    #region 行为树行为

    #region 身体动画切换状态相关方法
    public void FirstEnterIdle()
    {

    }

    public virtual void EnterIdleState()
    {
        StopMoving();
    }

    public void ChangeBodyIdleAnimSName(string newSName)
    {
        IdleAnimStateName = newSName;
    }

    public void ChangeIndWIdleAnimSName(string newSName)
    {
        if (IndieWeaponObj)
        {
            IndieWeaponObj.ChangeIdleSName(newSName);
        }
    }

    public void RecoverBodyIdleSNameToOrigin()
    {
        IdleAnimStateName = "Idle";
    }

    public void RecoverIndWIdleSnameToOrigin()
    {
        if (IndieWeaponObj)
        {
            IndieWeaponObj.RecoverIdleSNameToOrigin();
        }
    }

    public void PlayBodyTargetAnimState(string stateName, float process)
    {
        MyAnim.Play(stateName, 0, process);
    }

    public void PlayIndieWeaponTargetAnimState(string stateName, float process)
    {
        if (IndieWeaponObj == null) return;
        // Uses the animator cached by InitMyIndieWeapon, which must have run before this call.
        MyIndieWAnim.Play(stateName, 0, process);
    }

    public void RecoverBodyAnimToIdleState()
    {
        // Refused unless Alive, so a dead avatar keeps its death animation.
        if(AvatarTotalState != TotalStateOfAvatar.Alive)
        {
            return;
        }
        PlayBodyTargetAnimState(IdleAnimStateName, 0f);
    }

    public void RecoverIndieWAnimToIdleState()
    {
        if (IndieWeaponObj == null) return;
        if(AvatarTotalState != TotalStateOfAvatar.Alive)
        {
            return;
        }
        PlayIndieWeaponTargetAnimState(IndieWeaponObj.IdleStateAnimName, 0f);
    }

    public void SetTargetAnimBool(string name, bool toggle)
    {
        MyAnim.SetBool(name, toggle);
    }

    public void SetWeaponTargetAnimBool(string name, bool toggle)
    {
        if (IndieWeaponObj == null) return;
        MyIndieWAnim.SetBool(name, toggle);
    }

    public void SetTargetAnimTrigger(string name)
    {
        MyAnim.SetTrigger(name);
    }

    public void ResetTargetAnimTrigger(string name)
    {
        MyAnim.ResetTrigger(name);
    }

    public virtual void PlayPerformanceAnim(string stateName)
    {
        // The tree's main part stays held until OnEndPerformanceAnim releases it. Both use this
        // gameObject as key, so every performance needs its matching end call.
        ToggleExeBTMainPartPermission(false, gameObject);
        MyAnim.Play(stateName, 0, 0);
    }

    //是否允许行为树继续执行
    public void ToggleExeBTMainPartPermission(bool toggle, GameObject sourceGo)
    {
        if (toggle == false)
        {
            // Holds are counted by entries, not by source: every false adds an entry, even for a
            // source already listed, and every true removes one. Example: a buff and a performance
            // animation both keyed by gameObject add two entries, and after one release
            // IfExeBTMainPart is still false.
            BanExeBTMainPartGoList.Add(sourceGo);
        }
        else
        {
            if (BanExeBTMainPartGoList.Contains(sourceGo))
            {
                BanExeBTMainPartGoList.Remove(sourceGo);
            }
        }

        if (BanExeBTMainPartGoList.Count == 0)
        {
            IfExeBTMainPart = true;
        }
        else
        {
            IfExeBTMainPart = false;
        }
    }

    //强制移除所有条
    public void ClearExeBTMainPartBanList()
    {
        // Drops every hold at once, whatever its source, so later releases find nothing to remove.
        BanExeBTMainPartGoList.Clear();
        IfExeBTMainPart = true;
    }
    #endregion

    public virtual bool CheckSpecificStateByIndex(int index)
    {
        // Base versions do nothing and report false.
        return false;
    }
    public virtual void ChangeCurSpecStateByIndex(int index)
    {

    }

    #region 雷达相关方法
    //雷达探测到目标后被调用
    public virtual void OnFoundTargetByRadar(List<GameObject> targetList, List<float> disList)
    {
        // The radar's lists are copied rather than kept, and the first entry becomes the current
        // target, in whatever order the radar supplied them; an empty list clears the target. Both
        // Searched lists must already exist.
        SearchedTargetObjList.Clear();
        SearchedTargetDisList.Clear();
        if (targetList.Count > 0)
        {
            for (int i = 0; i < targetList.Count; i++)
            {
                SearchedTargetObjList.Add(targetList[i]);
            }
            for (int i = 0; i < disList.Count; i++)
            {
                SearchedTargetDisList.Add(disList[i]);
            }

            //默认第一个为当前目标
            CurrentTarget = targetList[0];
            TargetAvatar = targetList[0].GetComponent<BasicAvatar>();
        }
        else
        {
            CurrentTarget = null;
            TargetAvatar = null;
        }
    }

    //强制设置Avatar为当前目标
    public virtual void ForceToGetAvaAsTarget(BasicAvatar theAvatar)
    {
        if (BehavAvaWorkState == WorkStateOfBehavAva.Inactive) return;
        if (theAvatar == null)
        {
            return;
        }

        // A target on a layer the radar does not search is rejected, so forcing cannot give the
        // avatar a target its radar would ignore.
        if (MyRadar && !MyRadar.CheckIfContainTheLayer(theAvatar.LogicCollider.layer)) return;

        GameObject theObj = theAvatar.gameObject;

        if (MyBT)
        {
            List<GameObject> tempObjList = new List<GameObject>();
            tempObjList.Add(theObj);

            List<float> tempObjDisList = new List<float>();
            float dis = Vector3.Distance(theObj.transform.position, transform.position);
            tempObjDisList.Add(dis);

            // The tree's search variables become one-item lists holding this avatar and its
            // distance, so tree tasks reading them see only this target.
            MyBT.SetVariableValue("SearchedObjList", tempObjList);
            MyBT.SetVariableValue("SearchedObjDisList", tempObjDisList);
        }
        CurrentTarget = theObj;
        TargetAvatar = theAvatar;
    }

    public virtual void CleanMyTargetObj()
    {
        CurrentTarget = null;
        TargetAvatar = null;
        SearchedTargetObjList.Clear();
        SearchedTargetDisList.Clear();
        if (MyBT)
        {
            // The tree variables are set to null rather than to empty lists, so tasks reading them
            // must handle null.
            MyBT.SetVariableValue("SearchedObjList", null);
            MyBT.SetVariableValue("SearchedObjDisList", null);
        }
    }
    #endregion

    #region BehaviorTree BTTask用方法

    //检测是否保存有攻击目标
    public BtTaskResult CheckIfFindMyTarget()
    {
        // Uses Unity's object test, so a destroyed target counts as missing even while the
        // reference remains.
        if (CurrentTarget)
        {
            return BtTaskResult.Success;
        }
        else
        {
            return BtTaskResult.Failure;
        }
    }

    //瞄准目标物体
    public virtual BtTaskResult AimTargetObj(GameObject targetObj)
    {
        // This base version only turns toward the target and always reports Running, so the
        // calling task does not finish on its own unless a subclass returns another result.
        CheckDirection(targetObj.transform.position);
        return BtTaskResult.Running;
    }

    //追踪某个目标
    public virtual BtTaskResult ChaseTargetObj(GameObject targetObj)
    {
        // Aims at and paths to the target's current position on every tick, and reports Running in
        // this base version.
        CheckDirection(targetObj.transform.position);
        MoveToDestination(targetObj.transform.position);
        return BtTaskResult.Running;
    }

    //使角色移动到某个坐标
    public virtual BtTaskResult MoveToTargetPos(Vector3 targetPos, bool faceTargetPos)
    {
        if (faceTargetPos == true)
        {
            //面向目标坐标
            CheckDirection(targetPos);
        }

        //追踪目标坐标
        MoveToDestination(targetPos);
        // The run animation starts even when MoveToDestination returned early because movement is
        // blocked or the agent is off the NavMesh.
        PlayMovementAnim();
        return BtTaskResult.Running;
    }

    public virtual bool GetPath(Vector3 targetPos, NavMeshPath pathCarrier)
    {
        // Requires MyAgent; CalculatePath fills pathCarrier and returns whether a path was found.
        return MyAgent.CalculatePath(targetPos, pathCarrier);
    }

    public void ResetEnemyStopDis()
    {
        if (!MyAgent) return;
        MyAgent.stoppingDistance = StopDistance;
    }

    public void OverrideEnemyStopDis(float stopDis)
    {
        if (!MyAgent) return;
        MyAgent.stoppingDistance = stopDis;
    }

    //检测敌人是否能对角色发动攻击
    public bool CheckIfCanAtkTarget()
    {
        if (CurrentTarget == null)
        {
            return false;
        }

        if (IsShutDown)
        {
            return false;
        }

        // CheckDisBtwTarget must run first: it updates TargetDistance, which sets the length of
        // the obstacle ray in CheckIfHasObsBtwTarget.
        CheckDisBtwTarget();
        CheckIfHasObsBtwTarget();

        //与目标的距离在攻击范围内
        if (IfTarInAtkRange)
        {
            //没有障碍物
            if (IfNoneObsBtwTarget)
            {
                return true;
            }
            else
            {
                if (CurrentObstacle)
                {
                    return false;
                }
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    //旋转武器面向敌人
    public virtual BtTaskResult RotateWeaponToTarget()
    {
        // CurrentTarget must be set. The weapon keeps turning on every tick, and Success comes
        // only once the aim ray reaches the target.
        CheckDirection(CurrentTarget.transform.position);

        if (CheckIfWeaponAimToTarget(CurrentTarget))
        {
            return BtTaskResult.Success;
        }
        else
        {
            return BtTaskResult.Running;
        }
    }

    //检测角色是否已经瞄准玩家，瞄准玩家后再发射子弹
    protected virtual bool CheckIfWeaponAimToTarget(GameObject target)
    {
        // The ray along CurAimVec tests only the target's own layer, so colliders on other layers
        // do not block it, and its length is the TargetDistance from the last CheckDisBtwTarget.
        // Success needs one of the hits to be the target object itself.
        RaycastHit[] hitResult = Physics.RaycastAll(transform.position, CurAimVec, TargetDistance, (1 << target.layer));

        if (hitResult.Length != 0)
        {
            List<GameObject> hitObjList = new List<GameObject>();

            for (int i = 0; i < hitResult.Length; i++)
            {
                hitObjList.Add(hitResult[i].transform.gameObject);
            }

            if (hitObjList.Contains(target))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        else
        {
            return false;
        }
    }

    //检测目标点是否在可行走Layer的面板之上
    public bool CheckPointOnNavMeshIfWalkable(Vector3 targetPos)
    {
        bool IfOnWalkableLayer = false;
        // The ray starts at z - 3 and travels 8 units along +z, so it finds walkable colliders
        // from z - 3 to z + 5 under the point.
        if (Physics.Raycast(targetPos + new Vector3(0, 0, -3), Vector3.forward, out RaycastHit heightHit, 8, m_WalkableLayer))
        {
            IfOnWalkableLayer = true;
        }

        return IfOnWalkableLayer;
    }

    public void WarpToRandomPosAroundTargetPos(Vector3 targetPos, float radius)
    {
        // Returns without moving if there is no room or the agent is off the NavMesh. Otherwise it
        // makes up to 50 attempts, and the avatar stays where it is if none succeeds.
        if (RelativeDungRoom == null || MyAgent == null) return;
        if (MyAgent.isOnNavMesh == false) return;
        bool ifFindPlace = true;
        int searchTime = 0;
        //random offset target pos
        Vector3 placePos = Vector3.zero;
        Vector3 directionFromTarget = Vector3.zero;
        placePos = transform.position;

        RaycastHit heightHit;

        bool ifRecalculate = true;
        NavMeshPath pathTest = new NavMeshPath();
        while (ifFindPlace == true && searchTime < 50)
        {
            searchTime++;
            if (ifRecalculate == true)
            {
                // A direction is kept only once targetPos itself is confirmed on this room's
                // ground. Until then every attempt draws again and continues, so a target outside
                // the room uses up all 50 attempts. After that only the distance along the same
                // direction is drawn again.
                directionFromTarget = UnityEngine.Random.insideUnitCircle.normalized;
                ifRecalculate = false;

                //如果先前的目标坐标
                if ((Physics.Raycast(new Vector3(targetPos.x, targetPos.y, -3), Vector3.forward, out heightHit, 8, m_WalkableLayer) == true
                    && RelativeDungRoom.RoomGroundCollList.Contains(heightHit.collider) == false)
                    || (Physics.Raycast(new Vector3(targetPos.x, targetPos.y, -3), Vector3.forward, out heightHit, 8, m_WalkableLayer) == false))
                {
                    ifRecalculate = true;
                    continue;
                }
            }

            // Example: radius 3, a roll of 1.5 and direction (0, 1) test targetPos + (0, 1.5, 0).
            // A point is accepted when it is on walkable ground in this room's list, the agent can
            // plan a path to it, and no obstacle lies within the rigid collider's radius plus 0.1.
            Vector3 offSetPos = UnityEngine.Random.Range(0, radius) * directionFromTarget;
            placePos = targetPos + offSetPos;

            //首先检测该点是否为可行走区域
            if (Physics.Raycast(placePos + new Vector3(0, 0, -3), Vector3.forward, out heightHit, 8, m_WalkableLayer))
            {
                if (RelativeDungRoom.RoomGroundCollList.Contains(heightHit.collider))
                {
                    //进一步检测该点是否可以到达目标点，防止像蛇一样爬墙
                    if (MyAgent.CalculatePath(placePos, pathTest))
                    {
                        //最后检测该点周围是否有障碍物
                        if (!Physics.CheckSphere(placePos, RigiCollider.radius + 0.1f, m_ObsLayer))
                        {
                            //找到可行点
                            ifFindPlace = false;
                            PlaceMeAtAPos(placePos);
                        }
                    }
                }
            }
        }
    }

    //检测与目标物体之间是否有障碍物相隔
    protected virtual void CheckIfHasObsBtwTarget()
    {
        RaycastHit hitResult;
        // The ray runs from the avatar toward the target over TargetDistance on layer 11 only. A
        // hit records the first obstacle; a clear ray leaves CurrentObstacle as it was.
        if (Physics.Raycast(transform.position, (CurrentTarget.transform.position - transform.position).normalized,
            out hitResult, TargetDistance, 1 << 11))
        {
            IfNoneObsBtwTarget = false;
            CurrentObstacle = hitResult.transform.gameObject;
        }
        else
        {
            IfNoneObsBtwTarget = true;
        }
    }

    //检测与目标的距离判定是否需要移动
    public virtual void CheckDisBtwTarget()
    {
        // Both flags use inclusive comparisons, so a target exactly at StartAttackingRange counts
        // as in range. IfHasMoveToPoint changes only while NeedToMoveToPoint is set and counts as
        // reached within 0.2 units of CurrentTarget.
        TargetDistance = Vector3.Distance(transform.position, CurrentTarget.transform.position);
        IfTarInAtkRange = TargetDistance <= StartAttackingRange ? true : false;
        IfTarInStopDis = TargetDistance <= StopDistance ? true : false;

        if (NeedToMoveToPoint == true)
        {
            IfHasMoveToPoint = TargetDistance <= 0.2f ? true : false;
        }
    }
    #endregion

    protected override void ForcedToMoveByCurveRigSpd()
    {
        base.ForcedToMoveByCurveRigSpd();
        // The agent is stopped so it does not steer against the forced movement; MoveToDestination
        // clears isStopped when moving resumes.
        if (MyAgent && MyAgent.isOnNavMesh) MyAgent.isStopped = true;
    }

    public override void StartHitBackForceMove<T>(T sourceObj, Vector3 vec, float velocity, float time, int hitdown, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
        //如果降低击退效果抵抗虽然减少击退时间但是击退力度不变
        velocity *= (1 - FinalResistHitBackRate);
        // Resistance scales both the knockback speed and its duration. Example: a rate of 0.3
        // turns speed 10 and time 0.5 into 7 and 0.35, and a rate of 1 reduces both to 0. The z
        // component is dropped to keep the push on the 2D plane.
        time *= (1 - FinalResistHitBackRate);
        vec = new Vector3(vec.x, vec.y, 0);
        base.StartHitBackForceMove(sourceObj, vec, velocity, time, hitdown, LimLevel);

        // The base call has already run, so only the rigidity animation and the Cliff area change
        // are skipped for invincible, unstoppable or immune avatars.
        if (Invincible || UnStoppable || IfImmuneHitBackNow)
        {
            return;
        }
        //只有当击退限制等级为level2时(及时)，才会通过硬直动画表现击退僵直
        if(LimLevel == BehavLimitDebuff.TypeOfBehavLimit.Lv2 && CanEnterHitBackRigidty)
        {
            // The rigidity animation uses the reduced time and plays only for Lv2 knockbacks on
            // avatars allowed to enter rigidity.
            m_SyncHitBackAnimCoro = StartCoroutine(SyncAnimWithHitBack(time));
        }
        // Cliff is added to the agent's areas during the knockback; AfterHitBackFinished removes
        // it only if the avatar is still alive.
        AddLayerToAgentAreaMask("Cliff");
    }

    protected override void GetHitBackDebuff<T>(T sourceObj, BehavLimitDebuff.TypeOfBehavLimit LimLevel)
    {
        // For avatars that cannot enter rigidity, every knockback debuff is downgraded to Lv1
        // before the base class applies it.
        if (!CanEnterHitBackRigidty)
        {
            LimLevel = BehavLimitDebuff.TypeOfBehavLimit.Lv1;
        }
        base.GetHitBackDebuff(sourceObj, LimLevel);
    }

    public override void StopBeingForcedMoveOnce()
    {
        base.StopBeingForcedMoveOnce();
        // Stopping the knockback early also stops the animation coroutine, so its closing step
        // runs here: a living avatar gets the exit bool, and its weapon leaves rigidity too.
        if (m_SyncHitBackAnimCoro != null)
        {
            StopCoroutine(m_SyncHitBackAnimCoro);
            if (AvatarTotalState == TotalStateOfAvatar.Alive)
            {
                MyAnim.SetBool(ExitRigStateBoolName, true);
                if (IndieWeaponObj)
                {
                    IndieWeaponObj.ExitRigidityAnim();
                }
            }
            m_SyncHitBackAnimCoro = null;
        }
    }

    //保持击退的时候，播放对应的击退受击动画
    protected virtual IEnumerator SyncAnimWithHitBack(float hitBackTime)
    {
        // Rigidity plays only if the snapshot does not already show the rigidity state, so
        // repeated hits do not restart it from frame 0, and only for avatars that have limit
        // animations.
        if ((AvatarTotalState == TotalStateOfAvatar.Alive) && (MyAnimInfo.IsName(RigidityAnimStateName) == false)
            && (IfHasBehavLimAnim == true))
        {
            PlayRigidityAnim();
            if (IndieWeaponObj)
            {
                IndieWeaponObj.PlayRigidityAnim();
            }
        }

        yield return new WaitForSeconds(hitBackTime);

        if (AvatarTotalState == TotalStateOfAvatar.Alive)
        {
            MyAnim.SetBool(ExitRigStateBoolName, true);
            if (IndieWeaponObj)
            {
                IndieWeaponObj.ExitRigidityAnim();
            }
        }
        m_SyncHitBackAnimCoro = null;
    }

    protected override void AfterHitBackFinished()
    {
        base.AfterHitBackFinished();
        if (AvatarTotalState == TotalStateOfAvatar.Alive)
        {
            RemoveLayerFromAgentAreaMask("Cliff");
        }
        else
        {
            if (AvatarTotalState == TotalStateOfAvatar.Dead)
            {
                // For an avatar that died during the knockback, the death animation and weapon
                // hiding deferred by Death run now, unless it is falling into a cliff or the
                // snapshot already shows a state tagged Death.
                if (!IsFallingIntoCliff && !MyAnimInfo.IsTag(DeathAnimTagName))
                {
                    PlayDeathAnim();
                    IndieWeaponFuncOnDeath();
                }
            }
        }
    }

    protected virtual void PlayRigidityAnim()
    {
        // The exit bool is cleared before playing, so a value left by an earlier exit does not
        // take the animator straight out of rigidity.
        MyAnim.SetBool(ExitRigStateBoolName, false);
        MyAnim.Play(RigidityAnimStateName, 0, 0);
    }
    #endregion

    //通过与目标向量比较，检测子弹坐标是否需要校准
    public void GeneralCorrectProVec(Projectile.BasicProjectile pro, Vector3 targetVec)
    {
        float angle;

        // Projectiles that do not follow the aim are forced horizontal along the current facing,
        // and targetVec is ignored.
        if (pro.NeedToCorrectToward == false)
        {
            //策划需求需要子弹方向恒为水平时
            switch (CharaToward)
            {
                case CharacterToward.Right:
                    targetVec = Vector3.right;
                    break;
                case CharacterToward.Left:
                    targetVec = Vector3.left;
                    break;
            }
        }

        //夹角(夹角恒正)
        angle = Vector3.Angle(pro.transform.right, targetVec);
        //判断角度朝向
        if (Vector3.Cross(pro.transform.right, targetVec).z > 0)
        {
            // Vector3.Angle has no sign, so the z of the cross product decides the turn direction.
            // Example: a projectile facing (1, 0, 0) and a target (0, 1, 0) give 90° and cross z =
            // 1, so 90 is added to the projectile's z angle.
            pro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, pro.transform.eulerAngles.z + angle));
        }
        else
        {
            pro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, pro.transform.eulerAngles.z - angle));
        }
    }


    //检测子弹的精密值，向子弹发射方向增加随机抖动
    public void GeneralAccuracyCheck(Projectile.BasicProjectile pro, Vector3 oriVec)
    {
        if (pro.NeedToCorrectToward == false) return;

        float ranAngle;
        // CurAtkAccuracy is the largest deviation in degrees on each side of oriVec, drawn
        // uniformly; values at or below 0.001 give none. Example: 10 rotates the shot by a random
        // angle between -10° and 10°.
        if (CurAtkAccuracy <= 0.001f)
        {
            ranAngle = 0f;
        }
        else
        {
            ranAngle = UnityEngine.Random.Range(-CurAtkAccuracy, CurAtkAccuracy);
        }

        Vector3 targetVec = Quaternion.Euler(0f, 0f, ranAngle) * oriVec.normalized;
        GeneralCorrectProVec(pro, targetVec);
    }
    
    #region 状态相关方法
    public override void SuspendAllBehaviour()
    {
        base.SuspendAllBehaviour();
        CancleAimLaser();
    }
    #endregion
    public void RestartMyBT()
    {
        StartCoroutine(SuspendBTForOneFrame());
    }

    protected virtual IEnumerator SuspendBTForOneFrame()
    {
        // After one frame the tree's main part is held for one frame and then released, both keyed
        // by this gameObject.
        yield return null;
        ToggleExeBTMainPartPermission(false, gameObject);
        yield return null;
        ToggleExeBTMainPartPermission(true, gameObject);
    }

    public override void BanAllBehaviourByBuff(Buff b)
    {
        base.BanAllBehaviourByBuff(b);
        // Buff holds and releases use this gameObject as key, so each hold needs its matching
        // RecoverAllBehavByB; avatars without a tree skip both.
        if (MyBT)
        {
            ToggleExeBTMainPartPermission(false, gameObject);
        }
    }

    public override void RecoverAllBehavByB(Buff b)
    {
        base.RecoverAllBehavByB(b);
        if (MyBT)
        {
            ToggleExeBTMainPartPermission(true, gameObject);
        }
    }

    public override void JudgeCanMove()
    {
        base.JudgeCanMove();
    }

    #region 角色受到增益减益效果

    public override void CheckBuffAndAdd(Buff thebuff)
    {
        base.CheckBuffAndAdd(thebuff);
        CheckAndChangeBuffStateIcon();
    }

    //更新BehavAva状态图标UI
    public void CheckAndChangeBuffStateIcon()
    {
        if (MyHPBar)
        {
            // Multiplier stats are shown as their difference from 1 and additive stats as they
            // are. Example: GlobalDamageRate 1.2 passes 0.2. The three-argument CheckIcon is
            // called directly because of the MyHPBar check above.
            CheckIcon(IconManager.IconForBehavAva.Atk, GlobalDamageRate - 1f, false);
            CheckIcon(IconManager.IconForBehavAva.Spd, GlobalMoveSpeedRate - 1f, false);
            CheckIcon(IconManager.IconForBehavAva.DmgAvoid, GlobalDmgVoidDeltaValue, false);
            CheckIcon(IconManager.IconForBehavAva.AtkSpd, GlobalAttackSpeedRate - 1f, false);
            CheckIcon(IconManager.IconForBehavAva.CritChance, GlobalCritChanceDeltaValue, false);
        }
    }

    //生成对应的buff
    public override Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType)
    {
        // Unstoppable and invincible icons are switched on before the buff is spawned; the
        // two-argument CheckIcon skips them when there is no HP bar.
        if (ssType == SpecialStateBuff.TypeOfSpecialState.UnStoppable)
        {
            CheckIcon(IconManager.IconForBehavAva.Unstop, 1);
        }
        if (ssType == SpecialStateBuff.TypeOfSpecialState.Invincible)
        {
            CheckIcon(IconManager.IconForBehavAva.Invincible, 1);
        }
        return base.SpawnAndAssignBuff(thebuff, sourceObj, ssType);
    }

    public override Buff SpawnAndAssignBuff<T>(GameObject thebuff, T sourceObj, SpecialStateBuff.TypeOfSpecialState ssType, float durationTime)
    {
        if (ssType == SpecialStateBuff.TypeOfSpecialState.UnStoppable)
        {
            CheckIcon(IconManager.IconForBehavAva.Unstop, 1);
        }
        if (ssType == SpecialStateBuff.TypeOfSpecialState.Invincible)
        {
            CheckIcon(IconManager.IconForBehavAva.Invincible, 1);
        }
        return base.SpawnAndAssignBuff(thebuff, sourceObj, ssType, durationTime);
    }

    public override void RemoveBuffByIns(Buff theBuff, Buff.TypeOfEnding endingType)
    {
        base.RemoveBuffByIns(theBuff, endingType);

        //结束之后到buff彻底消失前这一帧被打到会有误差
        if (MyHPBar)
        {
            // An icon is cleared only when the avatar no longer has that state after the buff is
            // removed.
            if (!UnStoppable)
            {
                CheckIcon(IconManager.IconForBehavAva.Unstop, 0f);
            }
            if (!Invincible)
            {
                CheckIcon(IconManager.IconForBehavAva.Invincible, 0f);
            }
        }

        CheckAndChangeBuffStateIcon();
    }

    //对MoveSpeed的影响
    public override void EffectOnMoveSpeed()
    {
        base.EffectOnMoveSpeed();

        // The animator's MoveSpeedRate follows the global speed rate, and the agent takes the
        // CurMoveSpeed computed by the base call.
        MyAnim.SetFloat("MoveSpeedRate", GlobalMoveSpeedRate);

        if (MyAgent)
        {
            MyAgent.speed = CurMoveSpeed;
        }
    }
    #endregion

    #region 角色状态相关的特效显示

    //被击闪颜色
    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();

        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                // In this and the following effect methods, WithIndieWeapon avatars run the same
                // effect on the weapon as on the body sprite.
                BaseSpriteCR.Z_StartFlashColorByHitted();
                IndieWeaponObj.FlashWhenHitted();
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartFlashColorByHitted();
                break;
        }
    }

    //停止被击闪颜色
    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();

        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopFlashHittedColor();
                IndieWeaponObj.StopHittedFlash();
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopFlashHittedColor();
                break;
        }
    }

    public override void EnableShutDownVisionEffect()
    {
        base.EnableShutDownVisionEffect();
        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(true);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                break;
        }
        if(IfHasBehavLimAnim == true)
        {
            MyAnim.SetBool(ExitShutDownBoolName, false);
            // The exit bool is cleared before the shutdown state plays, so a value left by an
            // earlier exit does not end it at once.
            MyAnim.Play(ShutDownStateName, 0, 0);
        }
    }

    public override void DisableShutDownVisionEffect()
    {
        base.DisableShutDownVisionEffect();

        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(false);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopShutDownFlash();
                break;
        }
        // The exit bool is set only if the last animation snapshot shows the shutdown state.
        if(MyAnimInfo.IsName(ShutDownStateName))
        {
            MyAnim.SetBool(ExitShutDownBoolName, true);
        }
    }

    public override void EnableUnstoppableVisionEffect()
    {
        base.EnableUnstoppableVisionEffect();

        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(true);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                break;
        }
    }

    public override void DisableUnstoppableVisionEffect()
    {
        base.DisableUnstoppableVisionEffect();

        switch(BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(false);
                break;
            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                break;
        }
    }
    #endregion

    #region 角色隐藏和显示
    public override void HideCharacter()
    {
        base.HideCharacter();

        DisableShutDownVisionEffect();

        if (BaseSprite)
        {
            // A running fade is killed without completing, so its OnComplete, including the HP bar
            // change, does not run; the colours and HP bar are set directly instead.
            if (m_selfAlpha != null)
            {
                m_selfAlpha.Kill(false);
                m_selfAlpha = null;
            }

            BaseSprite.color = ConstValue.Color_InvisibleWhite;
        }
        if (IndieWeaponObj)
        {
            if (m_weaponAlpha != null)
            {
                m_weaponAlpha.Kill(false);
                m_weaponAlpha = null;
            }

            IndieWeaponObj.MainSpriteRender.color = ConstValue.Color_InvisibleWhite;
        }
        if(ShadowSprite)
        {
            ShadowSprite.gameObject.SetActive(false);
        }

        if (MyHPBar) MyHPBar.SetHPBarInvisible();
    }

    public override void ShowCharacter()
    {
        base.ShowCharacter();

        if (BaseSprite)
        {
            if (m_selfAlpha != null)
            {
                m_selfAlpha.Kill(false);
                m_selfAlpha = null;
            }

            BaseSprite.color = ConstValue.Color_VisibleWhite;
        }
        if (IndieWeaponObj)
        {
            if (m_weaponAlpha != null)
            {
                m_weaponAlpha.Kill(false);
                m_weaponAlpha = null;
            }

            IndieWeaponObj.MainSpriteRender.color = ConstValue.Color_VisibleWhite;
        }
        if(ShadowSprite)
        {
            ShadowSprite.gameObject.SetActive(true);
        }

        if (MyHPBar) MyHPBar.SetHPBarVisible();
    }

    public override void HideCharacter(float time)
    {
        base.HideCharacter(time);

        DisableUnstoppableVisionEffect();
        DisableShutDownVisionEffect();

        if (BaseSprite)
        {
            if (m_selfAlpha != null)
            {
                m_selfAlpha.Kill(false);
            }
            // The previous fade is killed first so two tweens do not fight over the colour. The HP
            // bar hides only when the body fade completes, and not at all if this fade is later
            // killed.
            m_selfAlpha = BaseSprite.DOColor(ConstValue.Color_InvisibleWhite, time).OnComplete(() =>
            {
                m_selfAlpha = null;

                if (MyHPBar) MyHPBar.SetHPBarInvisible();
            });
        }
        if (IndieWeaponObj)
        {
            if (m_weaponAlpha != null)
            {
                m_weaponAlpha.Kill(false);
            }
            m_weaponAlpha = IndieWeaponObj.MainSpriteRender.DOColor(ConstValue.Color_InvisibleWhite, time).OnComplete(() =>
            {
                m_weaponAlpha = null;
            });
        }
        if(ShadowSprite)
        {
            ShadowSprite.gameObject.SetActive(false);
        }
    }

    public override void ShowCharacter(float time)
    {
        base.ShowCharacter(time);

        if (BaseSprite)
        {
            if (m_selfAlpha != null)
            {
                m_selfAlpha.Kill(false);
            }
            m_selfAlpha = BaseSprite.DOColor(ConstValue.Color_VisibleWhite, time).OnComplete(() =>
            {
                m_selfAlpha = null;

                if (MyHPBar) MyHPBar.SetHPBarVisible();
            });
        }
        if (IndieWeaponObj)
        {
            if (m_weaponAlpha != null)
            {
                m_weaponAlpha.Kill(false);
            }
            m_weaponAlpha = IndieWeaponObj.MainSpriteRender.DOColor(ConstValue.Color_VisibleWhite, time).OnComplete(() =>
            {
                m_weaponAlpha = null;
            });
        }
        if(ShadowSprite)
        {
            ShadowSprite.gameObject.SetActive(true);
        }
    }
    #endregion

    #region 武器射线锁瞄准相关
    //开始瞄准
    public void StartAimLaser()
    {
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                break;
            case StructOfBody.Whole:
                break;
        }
    }

    //取消瞄准
    public void CancleAimLaser()
    {
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                IndieWeaponObj.CancleAimLaser();
                break;
            case StructOfBody.Whole:
                break;
        }
    }
    #endregion

    #region HPBar相关
    public override void CheckIcon(IconManager.IconForBehavAva iconType, float actionIndex)
    {
        if (MyHPBar)
        {
            // Forwards only when an HP bar exists.
            CheckIcon(iconType, actionIndex, true);
        }
    }

    public override void CheckIcon(IconManager.IconForBehavAva iconType, float actionIndex, bool needCheckTargetUIElement)
    {
        MyHPBar.CheckBuffIcon(iconType, actionIndex);
    }
    #endregion

    #region 状态机状态进入与退出方法
    //普通攻击状态进入
    public virtual void OnEnterAtk()
    {
    }
    //执行普通攻击
    public virtual void ExecuteAtk()
    {
    }
    //结束普通攻击状态
    public virtual void OnEndNormalAtk()
    {
        // Weapon avatars end the attack on the weapon, and whole-body avatars clear the fire bool
        // on the body animator; both then stop moving through EnterIdleState.
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                IndieWeaponObj.OnNormalAtkEnd();
                break;
            case StructOfBody.Whole:
                MyAnim.SetBool(FireAnimBoolName, false);
                break;
        }
        EnterIdleState();
    }

    public virtual void OnEnterDeath()
    {
        ToggleSelfLogicCollider(false);
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                break;
            case StructOfBody.Whole:
                break;
        }
    }

    public virtual void OnEndDeath()
    {
        // The corpse moves to the ground-effect sorting order and its shadow is hidden before the
        // delayed despawn; ShadowSprite must be set whenever IfHasShadow is true.
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(MainLevelScene.Instance.GroundEffectRenderSort);
        if (IfHasShadow == true)
        {
            ShadowSprite.gameObject.SetActive(false);
        }

        StartCoroutine(DelayDespawnDeadBehavAva());
    }

    public void OnEndPerformanceAnim()
    {
        // Releases the hold added by PlayPerformanceAnim.
        ToggleExeBTMainPartPermission(true, gameObject);
    }
    #endregion
}
