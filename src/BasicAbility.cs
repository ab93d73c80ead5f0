/*
 * Base component for abilities owned by an avatar, weapon, body equipment or trap: it records the
 * owner, picks projectile and audio pools from the level scene and runs a cooldown timer. Awake
 * and OnSpawned reset the cooldown state and clamp OriCDTime into 0..300. AssignRelativeObj must
 * run before any per-frame logic, because the Update, FixedUpdate and LateUpdate hooks only reach
 * their overridable Func methods while HasBeenInit is true and the game state is Ongoing.
 * EnterCoolDown sets IsInCD, then FuncOnUpdate counts frame time up to CurCDTime and calls
 * FinishCoolDown.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using Sirenix.OdinInspector;
using PathologicalGames;
using DG.Tweening;

public class BasicAbility : MonoBehaviour
{
    public enum TotalTypeOfAbility
    {
        Passive, //角色被动技能
        BodyEqActiveAb, //角色装备栏技能技能
        EnemyAbility,//敌人技能
        TrapAbility,//陷阱技能
        WeaponFireAb,//武器开火技能
        AutomataAb,//机灵精灵技能
    }
    //由预制体本身携带，仅备注，不作为组件逻辑参数
    public int ID;

    //以下需要人为分配
    [HideInInspector]
    public BasicAvatar MyAvaOwner;
    [HideInInspector]
    public Player MyPlayerOwner;
    [HideInInspector]
    public Enemy MyEnemyOwner;
    [HideInInspector]
    public Weapon.BasicWeapon MyWeaponOwner;
    [HideInInspector]
    public BodyEquipment MyBodyEqOwner;
    [HideInInspector]
    public Automata MyAutomataOwner;
    [HideInInspector]
    public BasicTrap MyTrapOwner;

    /// <summary>
    /// Gate for the per-frame hooks: AssignRelativeObj sets it and OnDespawned clears it.
    /// </summary>
    [HideInInspector]
    public bool HasBeenInit;

    /// <summary>
    /// Pool this instance was spawned from, recorded in OnSpawned.
    /// </summary>
    protected SpawnPool AbilityPool;
    [Tooltip("技能总类型")]
    public TotalTypeOfAbility AbilityTotalType;

    /// <summary>
    /// Set once in CheckAssignPools and only while null, so it keeps its first choice across later
    /// reassignments.
    /// </summary>
    protected SpawnPool ProPool;

    protected SpawnPool AudioPool;

    [Tooltip("技能原CD时长")]
    public float OriCDTime; //技能的原CD时间
    /// <summary>
    /// Effective cooldown: the clamped OriCDTime, or the value scaled by the owner's rate in
    /// UpdateValueOfCDTime.
    /// </summary>
    [HideInInspector]
    public float CurCDTime;
    protected float tempCDTime;
    [HideInInspector]
    public float CDTimeLowerLim;
    [HideInInspector]
    public float CDTimeUpperLim = 300f;
    [HideInInspector]
    public bool IsInCD;//正在冷却状态
    /// <summary>
    /// Reset to 0 only inside FuncOnUpdate when the count reaches CurCDTime; calling FinishCoolDown
    /// directly leaves it as it is.
    /// </summary>
    protected float m_passedCDTime; //已在cd中经过的时间，用于计算是否冷却完毕

    /// <summary>
    /// Runs when the pool spawns this object; it stores the pool and resets the cooldown so a
    /// reused instance starts out of cooldown.
    /// </summary>
    protected virtual void OnSpawned(SpawnPool pool)
    {
        AbilityPool = pool;
        InitOriginProp();
    }

    /// <summary>
    /// With HasBeenInit false, the update hooks stay idle until AssignRelativeObj runs again after
    /// the next spawn.
    /// </summary>
    protected virtual void OnDespawned()
    {
        HasBeenInit = false;
    }

    protected virtual void Awake()
    {
        InitOriginProp();
    }

    /// <summary>
    /// The limits are restored before clamping so that runtime changes do not carry over. Example:
    /// an OriCDTime of 450 becomes 300, -2 becomes 0, and CurCDTime copies the clamped value.
    /// </summary>
    protected virtual void InitOriginProp()
    {
        IsInCD = false;
        CDTimeLowerLim = 0; //下限规范
        CDTimeUpperLim = 300;
        if (OriCDTime > CDTimeUpperLim)
        {
            OriCDTime = CDTimeUpperLim;
        }
        else if (OriCDTime < CDTimeLowerLim)
        {
            OriCDTime = CDTimeLowerLim;
        }
        CurCDTime = OriCDTime;//最后再初始化当前cd
    }

    /// <summary>
    /// Branches on the type argument T, not on the runtime type of abOwner, so the owner must be
    /// passed typed as one of the four owner families; any other T leaves the cleared fields null.
    /// Pools are assigned and HasBeenInit is set last, because CheckAssignPools reads
    /// MyPlayerOwner.
    /// </summary>
    public virtual void AssignRelativeObj<T>(T abOwner)
    {
        //清理赋值
        MyAvaOwner = null;
        MyPlayerOwner = null;
        MyBodyEqOwner = null;
        MyEnemyOwner = null;
        MyAutomataOwner = null;
        MyTrapOwner = null;

        //开始对有关变量进行赋值(角色，武器，身体装备，自动机)
        if (typeof(T) == typeof(BasicAvatar) || typeof(T).IsSubclassOf(typeof(BasicAvatar)))
        {
            // Boxing to object lets the generic value be cast; "as" yields null when it is not a
            // BasicAvatar, and the check below skips that case.
            MyAvaOwner = (T)(object)abOwner as BasicAvatar; //角色的读取
            if (MyAvaOwner)
            {

                switch (MyAvaOwner.ClassType)
                {
                    case BasicAvatar.TypeOfClass.Player:
                        MyPlayerOwner = MyAvaOwner.GetComponent<Player>();
                        break;
                    case BasicAvatar.TypeOfClass.Enemy:
                        MyEnemyOwner = MyAvaOwner.GetComponent<Enemy>();
                        break;
                    case BasicAvatar.TypeOfClass.Automata:
                        MyAutomataOwner = MyAvaOwner.GetComponent<Automata>();
                        break;
                    default:
                        break;
                }
            }
        }
        else if (typeof(T) == typeof(Weapon.BasicWeapon) || typeof(T).IsSubclassOf(typeof(Weapon.BasicWeapon))) //武器的读取
        {
            // Weapons and body equipment both take their RelativePlayer as the avatar owner and
            // the player owner.
            MyWeaponOwner = (T)(object)abOwner as Weapon.BasicWeapon;
            MyAvaOwner = MyWeaponOwner.RelativePlayer;
            MyPlayerOwner = MyWeaponOwner.RelativePlayer;
        }
        else if (typeof(T) == typeof(BodyEquipment) || typeof(T).IsSubclassOf(typeof(BodyEquipment))) //身体装备的读取
        {
            MyBodyEqOwner = (T)(object)abOwner as BodyEquipment;
            MyAvaOwner = MyBodyEqOwner.RelativePlayer;
            MyPlayerOwner = MyBodyEqOwner.RelativePlayer;
        }
        else if (typeof(T) == typeof(BasicTrap) || typeof(T).IsSubclassOf(typeof(BasicTrap))) //陷阱的读取
        {
            MyTrapOwner = (T)(object)abOwner as BasicTrap;
        }
        CheckAssignPools();
        HasBeenInit = true;
    }

    //为字段 池 分配资源
    protected virtual void CheckAssignPools()
    {
        //表示ProPool未被分配
        if (ProPool == null)
        {
            // MyPlayerOwner stays null for enemy, automata and trap owners, so those owners get
            // the enemy projectile pool.
            if (MyPlayerOwner)
            {
                ProPool = MainLevelScene.Instance.PlayerProjectilePool;
            }
            else
            {
                ProPool = MainLevelScene.Instance.EnermyProjectilePool;
            }
        }
        if (AudioPool == null)
        {
            AudioPool = MainLevelScene.Instance.AudioPool;
        }

    }

    #region 基本技能liftcycle
    /// <summary>
    /// Needs MyAvaOwner to be set. Example: OriCDTime 10 with rate 0.8 gives 8; with rate 40 it
    /// gives 400, which is clamped to 300.
    /// </summary>
    public virtual void UpdateValueOfCDTime() //冷却状态改变时
    {
        tempCDTime = OriCDTime * MyAvaOwner.GlobalPassiveAbCDRate;
        if (tempCDTime > CDTimeUpperLim)
        {
            CurCDTime = CDTimeUpperLim;
        }
        else if (tempCDTime < CDTimeLowerLim)
        {
            CurCDTime = CDTimeLowerLim;
        }
        else
        {
            CurCDTime = tempCDTime;
        }
    }

	//外部调用，将进入冷却状态
    public virtual void EnterCoolDown() //冷却开始
    {
        // With a cooldown of zero the ability never enters the cooldown state.
        if (CurCDTime > 0) //表示具有冷却性质
        {
            IsInCD = true;
        }
    }

	//冷却结束
    public virtual void FinishCoolDown() //冷却完毕
    {
        IsInCD = false;
    }
    #endregion

    protected virtual void Start()
    {
    }

    protected virtual void FixedUpdate()
    {
        if (CheckUpdateFuncCondition())
        {
            FuncOnFixedUpdate();
        }
    }

    protected virtual void Update()
    {
        if (CheckUpdateFuncCondition())
        {
            FuncOnUpdate();
        }
    }

    protected virtual void LateUpdate()
    {
        if (CheckUpdateFuncCondition())
        {
            FuncOnLateUpdate();
        }
    }

	//Update函数进入条件
    protected virtual bool CheckUpdateFuncCondition()
    {
        bool allCondition = false;
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing && HasBeenInit)
        {
            allCondition = true;
        }
        return allCondition;
    }

    protected virtual void FuncOnFixedUpdate()
    {

    }

	//冷却逻辑
    protected virtual void FuncOnUpdate()
    {
        if (IsInCD) //进入冷却开始计时
        {
            // Example: with CurCDTime 2 at 60 fps, about 0.0167 is added each frame; on the first
            // frame after the count reaches 2, it resets and the cooldown ends.
            if (m_passedCDTime < CurCDTime)
            {
                m_passedCDTime += Time.deltaTime;
            }
            else
            {
                m_passedCDTime = 0;
                FinishCoolDown();
            }
        }
    }

    protected virtual void FuncOnLateUpdate()
    {

    }

	//失能此技能
    public virtual void TotalFailureAbility()
    {

    }

	//暂停此技能（无需时间抵消）
    public virtual void SuspendAbility()
    {

    }
}
