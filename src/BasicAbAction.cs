/*
 * Base component for one step of an ability: it is bound to an owner, collects the parameters of
 * the trigger that fired it, decides whether it may run, and then runs. TotalInitAbAction or
 * TotalInitForGizmos must be called first. They reset the owner references, derive the owner
 * requirements, fetch the object pools from MainLevelScene, initialise each condition and set the
 * state to ReadyOrFinished. A trigger fills fields through a GetParaBy method and then calls
 * ReadyToExeAction, which runs CheckExeCondition and then either ExecuteAction or
 * OnDidntPassExeCondition, and afterwards raises OnActExeEvent. Subclasses supply the effect and
 * may call CompleteAction; both event lists are cleared on despawn.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using UnityEngine.UI;

public class BasicAbAction : MonoBehaviour
{
    // 技能行为本体应该要引用的东西

    [HideInInspector] public bool IsMainAction = true; // 主行为为true，是造成该技能效果的单元

    /// <summary>
    /// Set by CheckDirectCauseTriggerType at the start of each init and compared with the passive
    /// ability's trigger type in CheckIfCauseCircleTrigger; the value Null turns that loop check
    /// off.
    /// </summary>
    [HideInInspector] public BasicPassiveAbility.TypeOfTriggerAction TriggerTypeActWillDirectCause;
    [HideInInspector] public BasicAbility RelativeAb; // 对应的能力
    [HideInInspector] public BasicPassiveAbility RelativePAb; // 对应的被动能力
    [HideInInspector] public BasicWeaponFireAb RelativeWeaponFireAb;
    [HideInInspector] public BasicBEActiveAb RelativeBEAAb;
    [HideInInspector] public EnemyAbility.BasicEnemyAbility RelativeEnemyAb;
    [HideInInspector] public AutomataAbility.BasicAmAbility RelativeAmAb;
    [HideInInspector] public TrapAbility.BasicTrapAbility RelativeTrapAb;


    /// <summary>
    /// Each init clears these owner references and refills them from the ability's owners or from
    /// the gizmo.
    /// </summary>
    [HideInInspector] public BasicAvatar MyAvaOwner;
    [HideInInspector] public Player MyPlayer;
    [HideInInspector] public Enemy MyEnemy;
    [HideInInspector] public Automata MyAutomata;
    [HideInInspector] public BodyEquipment RelativeBodyEq;
    [HideInInspector] public Weapon.BasicWeapon RelativeWeapon;
    [HideInInspector] public BasicGizmos RelativeGizmos;
    [HideInInspector] public BasicTrap RelativeTrap;


    /// <summary>
    /// Only read for non-main actions of a passive ability; when false, those actions pass the
    /// chance check without rolling.
    /// </summary>
    [Tooltip("是否受存在执行几率")]public bool IfHasExeChance;//是否存在执行几率


    /// <summary>
    /// Both init methods leave this at ReadyOrFinished; no other value is assigned in this class.
    /// </summary>
    [HideInInspector] public StateOfAbAction AbActionState;
    [HideInInspector] public List<Projectile.BasicProjectile> LaunchedProThisAtk; // 创建的该次攻击弹的信息， 由ProContainer.InitContainer()赋值


    /// <summary>
    /// The trigger parameter fields below are written only by the GetParaBy methods and are never
    /// cleared here, so a value from an earlier trigger stays until a later call overwrites it.
    /// </summary>
    [HideInInspector] public BasicAvatar AvaOwnerAtked; // 角色持有者造成伤害的对象
    [HideInInspector] public int OwnerCausedDmgV; // 角色持有者造成的伤害值
    [HideInInspector] public Vector3 PosOwnerAtked; // 受击时的位置

    [HideInInspector] public Projectile.BasicProjectile ProWhichHitTarget; // 让技能效果击中目标的弹体， 在OnKillingA触发的情况下赋值

    [HideInInspector] public BasicAvatar AvaWhoAtkOwner; // 对（玩家）造成伤害的Npc Ava
    [HideInInspector] public int DmgValueTaken;//（玩家）受到的伤害值

    [HideInInspector] public Enemy EnemyWhoPlayerKilled; // 被玩家击杀的敌人

    [HideInInspector] public Weapon.BasicWeapon ExchTargertWeapon; // 能力中切换的目标武器
    [HideInInspector] public Weapon.BasicWeapon OverHeatWeapon; // 过热的武器
    [HideInInspector] public float HeatValueWhenExchange; // 换弹时的热量
    [HideInInspector] public float HeatRateWhenExchange; // 换弹时的热度比

    [HideInInspector] public BodyEquipment ReleasingBodyE; // 释放的能力身体装备
    [HideInInspector] public float SkillElecCost;// 释放的记忆体消耗 

    [HideInInspector] public Enemy EnemyHurtByDot; // 玩家引发的dot伤害敌人

    [HideInInspector] public Automata TheTriggerAm; // 触发该Ability的机器人

    public delegate void AfterExecuteAct();  // 完成了行动的委托
    /// <summary>
    /// Raised at the end of every ReadyToExeAction, whether the action executed or failed its
    /// conditions.
    /// </summary>
    public event AfterExecuteAct OnActExeEvent; // 行动完成事件

    public delegate void OnActCompleted(); // 行动完成了的委托
    /// <summary>
    /// Raised only from CompleteAction, so it fires only if the action calls that method.
    /// </summary>
    public event OnActCompleted OnActCompletedEvent; // 行动完成事件


    // 出行动对象用的
    protected SpawnPool ProPool; // 生成弹幕的对象池
    /// <summary>
    /// The pools are filled lazily by CheckAssignPools and are kept once set.
    /// </summary>
    protected SpawnPool BuffPool; // 生成buff动画的对象池
    protected SpawnPool AudioPool; // 音效
    protected SpawnPool GPComponentPool; // GPSCprite组件


    /// <summary>
    /// Each effect-spawning helper overwrites this field and the next one, so they refer only to
    /// the most recently spawned effect.
    /// </summary>
    protected GameObject m_SpawnedEffectObj; // 生成的特效
    protected EffectAnimObj m_SpawnedEffectAnim; // 特效的动画


    /// <summary>
    /// Each entry is initialised with this action during init, and every entry must pass for the
    /// action to run; an empty list passes.
    /// </summary>
    [Tooltip("各执行前须检测的条件")] public List<AbActCondt.AbActCondition> ConditionsList; // 检测该行动是否可执行的条件
    /// <summary>
    /// Recomputed at the start of every CheckExeCondition.
    /// </summary>
    protected bool IfPassExeChance = true;

    /// <summary>
    /// Both init methods overwrite these requirement flags depending on the ability type and its
    /// owners, so the values set in the inspector are not final.
    /// </summary>
    [Tooltip("该Act的执行是否需要Ava类的Owner")]public bool IfNeedAvaOwner = true;
    [Tooltip("")]public bool IfNeedPlayerOwner = true;
    [Tooltip("是否需要Owner存活状态")] public bool IfNeedOwnerAlive = true; // 是否需要拥有者存活

    /// <summary>
    /// Compared against Random.Range(0f, 1f). For example, 0.3 passes roughly three rolls in ten, a
    /// value of 0 or below never passes, and a value above 1 always passes.
    /// </summary>
    [Tooltip("执行该行为的几率")] public float ExecuteChance = 1f;


    /// <summary>
    /// Written by CheckExeCondition and read straight afterwards by ReadyToExeAction.
    /// </summary>
    [HideInInspector] public bool ConditionOfExe = true; // 最终结果



    public enum StateOfAbAction
    {
        Inactived,
        ReadyOrFinished,
        Running,
    }

    



    protected virtual void Awake()
    {
        
    } // ★★★★★★★★★★初始化尽量在OnSpawn中  Awake是预制体内只加载被激活的一次



    protected virtual void OnSpawned()
    {
        

    }





    /// <summary>
    /// Removes every subscriber so a reused pooled instance does not call handlers registered
    /// during its previous use.
    /// </summary>
    protected virtual void OnDespawned()
    {
        OnActExeEvent = null; // 动作执行结束后的一个响应
        OnActCompletedEvent = null; //动作完全完成后的响应
    }



    /// <summary>
    /// Binds the action to an ability: it clears most links and owners, then rebuilds them from the
    /// ability's total type and its owner fields before the pools and conditions are set up.
    /// </summary>
    public virtual void TotalInitAbAction(BasicAbility ab)
    {
        // Runs first so the subclass has declared the trigger type it causes before any check
        // reads it.
        CheckDirectCauseTriggerType();

        RelativeAb = ab;

        RelativePAb = null;
        RelativeBEAAb = null;
        RelativeEnemyAb = null;
        RelativeAmAb = null;
        RelativeTrapAb = null;


        MyAvaOwner = null;
        MyPlayer = null;
        MyEnemy = null;
        MyAutomata = null;
        RelativeBodyEq = null;
        RelativeWeapon = null;
        RelativeGizmos = null;
        RelativeTrap = null;

        var tempTotalType = RelativeAb.AbilityTotalType;


        // The IfNeedPlayerOwner values set in this switch are always replaced by the owner checks
        // below. IfNeedAvaOwner and IfNeedOwnerAlive stay as set here unless the ability has a
        // trap owner.
        switch (tempTotalType)
        {
            case BasicAbility.TotalTypeOfAbility.Passive:
                RelativePAb = RelativeAb.GetComponent<BasicPassiveAbility>();
                break;
            case BasicAbility.TotalTypeOfAbility.WeaponFireAb:
                RelativeWeaponFireAb = RelativeAb.GetComponent<BasicWeaponFireAb>();
                RelativeWeapon = RelativeWeaponFireAb.MyWeaponOwner;

                IfNeedAvaOwner = true;
                IfNeedPlayerOwner = true;
                break;
            case BasicAbility.TotalTypeOfAbility.BodyEqActiveAb:
                RelativeBEAAb = RelativeAb.GetComponent<BasicBEActiveAb>();
                RelativeBodyEq = RelativeBEAAb.MyBodyEqOwner;


                IfNeedAvaOwner = true;
                IfNeedPlayerOwner = true;
                break;
            case BasicAbility.TotalTypeOfAbility.EnemyAbility:
                RelativeEnemyAb = RelativeAb.GetComponent<EnemyAbility.BasicEnemyAbility>();
                IfNeedAvaOwner = true;
                IfNeedPlayerOwner = false;
                break;
            case BasicAbility.TotalTypeOfAbility.AutomataAb:
                RelativeAmAb = RelativeAb.GetComponent<AutomataAbility.BasicAmAbility>();
                IfNeedAvaOwner = true;
                IfNeedPlayerOwner = false;
                break;
            case BasicAbility.TotalTypeOfAbility.TrapAbility:
                RelativeTrapAb = RelativeAb.GetComponent<TrapAbility.BasicTrapAbility>();
                IfNeedAvaOwner = false;
                IfNeedPlayerOwner = false;
                IfNeedOwnerAlive = false;
                break;
        }

        
        // 先检测是否是Player拥有再看Enemy拥有
        if(RelativeAb.MyAvaOwner)
        {
            MyAvaOwner = RelativeAb.MyAvaOwner;
        }

        if (RelativeAb.MyPlayerOwner)
        {
            MyPlayer = RelativeAb.MyPlayerOwner;
            IfNeedPlayerOwner = true;
        }
        else
        {
            IfNeedPlayerOwner = false;
        }

        if(RelativeAb.MyEnemyOwner)
        {
            MyEnemy = RelativeAb.MyEnemyOwner;
            IfNeedPlayerOwner = false;
        }

        if (RelativeAb.MyAutomataOwner)
        {
            MyAutomata = RelativeAb.MyAutomataOwner;
            MyPlayer = MyAutomata.RelativePlayer;
        }

        // A trap owner clears all three requirements, so the action can run with no avatar owner,
        // alive or not.
        if(RelativeAb.MyTrapOwner)
        {
            RelativeTrap = RelativeAb.MyTrapOwner;
            IfNeedAvaOwner = false;
            IfNeedPlayerOwner = false;
            IfNeedOwnerAlive = false;
        }

        // Must come after MyPlayer is known, because the choice of projectile pool depends on it.
        CheckAssignPools();


        // Conditions are initialised after the owner fields are filled, so they receive the action
        // in its final state.
        for (int i = 0; i < ConditionsList.Count; i++)
        {
            ConditionsList[i].Init(this);
        }


        InitAbActionProperty(); // 初始化数据
        AbActionState = StateOfAbAction.ReadyOrFinished;
       
    }

    /// <summary>
    /// Binds the action to a gizmo instead of an ability. With RelativePAb null, the chance check
    /// passes without rolling and CheckIfCauseCircleTrigger returns false.
    /// </summary>
    public virtual void TotalInitForGizmos(BasicGizmos giz)
    {
        CheckDirectCauseTriggerType();

        
        RelativeAb = null;



        RelativePAb = null;
        RelativeEnemyAb = null;
        RelativeTrapAb = null;

        MyAvaOwner = giz.MyOwner;
        MyPlayer = giz.MyPlayer;
        MyEnemy = giz.MyEnemy;
        MyAutomata = null;
        RelativeBodyEq = null;
        RelativeWeapon = null;
        RelativeGizmos = giz;
        RelativeTrap = null;

        // A gizmo-bound action needs an avatar owner but not a player owner; IfNeedOwnerAlive is
        // left as it was.
        IfNeedAvaOwner = true;
        IfNeedPlayerOwner = false;


        CheckAssignPools();


        for (int i = 0; i < ConditionsList.Count; i++)
        {
            ConditionsList[i].Init(this);
        }


        InitAbActionProperty(); // 初始化数据
        AbActionState = StateOfAbAction.ReadyOrFinished;

    }





    /// <summary>
    /// The base version declares that the action causes no trigger, which disables the first loop
    /// case; subclasses override it to declare the trigger they cause.
    /// </summary>
    protected virtual void CheckDirectCauseTriggerType()
    {
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.Null;
    }

    /// <summary>
    /// Fills only the pools that are still null. The projectile pool is the player pool when
    /// MyPlayer is set at the first fill and the enemy pool otherwise, including actions with no
    /// player; later calls do not switch it.
    /// </summary>
    protected virtual void CheckAssignPools()
    {
        if(ProPool == null)
        {
            if(MyPlayer)
            {
                ProPool = MainLevelScene.Instance.PlayerProjectilePool;
            }
            else
            {
                ProPool = MainLevelScene.Instance.EnermyProjectilePool;
            }
        }

        if(BuffPool == null)
        {
            BuffPool = MainLevelScene.Instance.BuffPool;
        }

        if(AudioPool == null)
        {
            AudioPool = MainLevelScene.Instance.AudioPool;
        }

        if(GPComponentPool == null)
        {
            GPComponentPool = MainLevelScene.Instance.GPComponentPool;
        }
    }

    public virtual void InitAbActionProperty()
    {
        // 这里没啥需要加载的，都是加载到动作里的
    }

    /// <summary>
    /// Stores the caller's list reference rather than a copy of its contents.
    /// </summary>
    public virtual void GetParaByOwnerAtkTrigger(List<Projectile.BasicProjectile> proList)
    {
        LaunchedProThisAtk = proList;
    }


    public virtual void GetParaByDmgOtherTrigger(BasicAvatar avaBeAtked, int causedDmgV, Vector3 posOwnerAtked)
    {
        AvaOwnerAtked = avaBeAtked;
        OwnerCausedDmgV = causedDmgV;
        PosOwnerAtked = posOwnerAtked;
    }


    /// <summary>
    /// avaBeKilled must not be null. If it has no Enemy component, EnemyWhoPlayerKilled becomes
    /// null and ProWhichHitTarget keeps its previous value.
    /// </summary>
    public virtual void GetParaByKillOtherTrigger(BasicAvatar avaBeKilled)
    {
        EnemyWhoPlayerKilled = avaBeKilled.GetComponent<Enemy>();

        if(EnemyWhoPlayerKilled && EnemyWhoPlayerKilled.ProHurtMeThisTime)
        {
            ProWhichHitTarget = EnemyWhoPlayerKilled.ProHurtMeThisTime;
        }
    }


    public virtual void GetParaByOwnerProHitAva(BasicAvatar hittedAva , Projectile.BasicProjectile thePro, Vector3 hitPos)
    {
        AvaOwnerAtked = hittedAva;
        ProWhichHitTarget = thePro;
        PosOwnerAtked = hitPos;

    }

    public virtual void GetParaByBeHittedTrigger(BasicAvatar avaAtkedOwner, int dmgV)
    {
        AvaWhoAtkOwner = avaAtkedOwner;
        DmgValueTaken = dmgV;
    }

    /// <summary>
    /// The same weapon is stored as both the exchange target and the overheated weapon.
    /// </summary>
    public virtual void GetParaByWeaponTrigger(Weapon.BasicWeapon bw, float heatV, float heatRate)
    {
        ExchTargertWeapon = bw;
        OverHeatWeapon = bw;
        HeatValueWhenExchange = heatV;
        HeatRateWhenExchange = heatRate;
    }

    // 对释放的身体装备参数赋值
    public virtual void GetParaByBodyEquipTrigger(BodyEquipment be , float elecCost)
    {
        ReleasingBodyE = be;
        SkillElecCost = elecCost;
    }

    public virtual void GetParaByPlayersFlameDot(Enemy enemyInDot)
    {
        EnemyHurtByDot = enemyInDot;
    }

    public virtual void GetParaByRelativeAutomata(Automata am)
    {
        TheTriggerAm = am;
    }

    /// <summary>
    /// Sets both the automata and the damage fields, so actions that read AvaOwnerAtked and
    /// OwnerCausedDmgV work for automata damage too.
    /// </summary>
    public virtual void GetParaByAmCauseDmg(Automata am, BasicAvatar targetAva, int dmgV)
    {
        TheTriggerAm = am;
        AvaOwnerAtked = targetAva;
        OwnerCausedDmgV = dmgV;
    }




    protected virtual void Start()
    {
        
    }


    protected virtual void Update()
    {

    }


    protected virtual void FixedUpdate()
    {
        
    }


    // 用来接受触发参数，准备检测条件是否满足行动条件的
    public virtual void ReadyToExeAction()
    {
        // Pools are checked again here in case the action runs before they were assigned.
        CheckAssignPools();
        CheckExeCondition();

        

        if (ConditionOfExe)
        {
            ExecuteAction();
        }
        else 
        {
            OnDidntPassExeCondition();
        }



        // Fires whether or not the action executed, so listeners cannot tell the two cases apart
        // from this event.
        if (OnActExeEvent != null)
        {
            OnActExeEvent();
        }
    }

    protected virtual void OnDidntPassExeCondition()
    {

    }

    // 动作执行前的条件判定
    // 动作执行前，需要继承的方法（检测后的执行条件设定），当使用该动作需要额外增加条件时，执行该函数
    public virtual void CheckExeCondition()
    {
        // 计算Act执行几率，以防非主动态技能也会执行
        if (RelativePAb)
        {
            // The roll happens only for a non-main action of a passive ability with IfHasExeChance
            // set; all other cases pass.
            IfPassExeChance = false;

            if (IsMainAction)
            {
                IfPassExeChance = true;
            }
            else
            {
                if (IfHasExeChance)
                {
                    if (Random.Range(0f, 1f) < ExecuteChance)
                    {
                        IfPassExeChance = true;
                    }
                    else
                    {
                        IfPassExeChance = false;
                    }
                }
                else
                {
                    IfPassExeChance = true;
                }

            }

        }
        else
        {
            IfPassExeChance = true;
        }
        // 这一句检测Ability有没有（角色）拥有者， 当没有能力的执行时候，一定要赋值


        // 检测是否拥有Owner
        bool ifHasAvaOwner = false;

        // Later checks replace earlier ones. With IfNeedPlayerOwner, MyPlayer decides the result,
        // and for an enemy ability MyEnemy decides it. For example, an enemy ability whose
        // MyAvaOwner is set but whose MyEnemy is null fails.
        if(IfNeedAvaOwner)
        {
            ifHasAvaOwner = (MyAvaOwner == null) ? false : true;

            if (IfNeedPlayerOwner)
            {
                ifHasAvaOwner = (MyPlayer == null) ? false : true;
            }

            if(RelativeEnemyAb)
            {
                ifHasAvaOwner = (MyEnemy == null) ? false : true;
            }
        }
        else
        {
            ifHasAvaOwner = true;
        }


        // 检测是否拥有者存活
        bool ifNeedOwnerAlive = true;
        // The alive check applies only when an avatar owner is present; a Dead owner blocks
        // execution, while a null MyAvaOwner skips the check.
        if(ifHasAvaOwner && IfNeedOwnerAlive && MyAvaOwner != null)
        {
            if (MyAvaOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
            {
                ifNeedOwnerAlive = false;
            }
        }



        // 检测 此次触发的【能力，行为】是否会使自动循环触发
        bool ifCauseCircleTrigger = CheckIfCauseCircleTrigger();
        


        // The && chain short-circuits: if the chance check fails, CheckBaseExtraCondition does not
        // run and the conditions' CheckCondition is not called this time.
        if (IfPassExeChance && CheckBaseExtraCondition() && CheckSpecificExtraCond() && ifHasAvaOwner && ifNeedOwnerAlive && !ifCauseCircleTrigger)
        {
            ConditionOfExe = true;
        }
        else
        {
            ConditionOfExe = false;
        }
    }





    /// <summary>
    /// 用于检测( 能力，行为) 本身是否会与触发设置相悖，使得循环自动触发 
    /// (两种情况：1.两者触发条件相同，2.Ab使角色触发了另一个循环触发的 Ab，而单纯的Ab则无需检测)
    /// </summary>
    /// <returns></returns>
    public virtual bool CheckIfCauseCircleTrigger()
    {
        bool ifCauseCircleTrigger = false;
        bool ifCheckedCircle_01 = false;
        bool ifCheckedCircle_02 = false;

        if (RelativeBodyEq || RelativeEnemyAb) // 该能力是装备能力
        {
            return ifCauseCircleTrigger;
        }

        
        if(RelativePAb && RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.Null && RelativePAb.TriggerActionType != BasicPassiveAbility.TypeOfTriggerAction.OnEquiped && TriggerTypeActWillDirectCause != BasicPassiveAbility.TypeOfTriggerAction.Null)
        {
            // 行为用于检测是否会使的被动重复循环触发的条件满足
            if (RelativePAb.TriggerActionType == TriggerTypeActWillDirectCause)
            {
                ifCheckedCircle_01 = true;
                Debug.Log("危！---循环触发 情况01。。。 行为：" + this.name);
            }

            
            // MyAvaOwner的检测是用于当触发该行为Ab的被动，会间接引起(角色)再触发本身被动的情况发生
            if (MyAvaOwner)
            {
                // Second loop case: the owner reports whether this action would indirectly fire a
                // passive that leads back to it.
                ifCheckedCircle_02 = MyAvaOwner.CheckIfWillCausePAbCircleTrigger(this);

                if (ifCheckedCircle_02)
                {
                    Debug.Log("危！---循环触发 情况02。。。 行为：" + this.name);
                }
            }
               
            
            

            if (ifCheckedCircle_01 || ifCheckedCircle_02)
            {
                Debug.Log("危！ 行为：" + this.name + "  将构成循环触发，不执行");
                ifCauseCircleTrigger = true;
            }

        }


        return ifCauseCircleTrigger;
    }


    /// <summary>
    /// Hook for subclass-specific conditions; the base version always allows execution.
    /// </summary>
    protected virtual bool CheckSpecificExtraCond()
    {
        return true;

    }



    /// <summary>
    /// Calls CheckCondition on every entry without stopping early, then requires the pass count to
    /// equal the list size; an empty list gives 0 == 0 and passes.
    /// </summary>
    protected bool CheckBaseExtraCondition()
    {
        int hasPassedConditions = 0;

        for (int i = 0; i < ConditionsList.Count; i++)
        {
            ConditionsList[i].CheckCondition();

            if(ConditionsList[i].IfPassCond)
            {
                hasPassedConditions++;
            }
        }

        if (hasPassedConditions == ConditionsList.Count)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    
    /// <summary>
    /// Subclasses put the action's effect here; it runs only after ConditionOfExe is true.
    /// </summary>
    protected virtual void ExecuteAction()
    {
        //在出行动实际效果前的操作始终放在对应的CheckExeCondition()里，方便校验
    }


    public virtual void FailureAction()
    {
        
    } // 行为失败时执行


    public virtual void SuspendAction()
    {

    } // 行为执行被挂起，以供可能的恢复


    /// <summary>
    /// Subclasses call this when the action's effect has finished, which raises
    /// OnActCompletedEvent.
    /// </summary>
    public virtual void CompleteAction()
    {
        // 技能行为执行完毕时完成

        if (OnActCompletedEvent != null)
        {
            OnActCompletedEvent();
        }

    }





    // 生成特效在角色某部位上（身上）
    protected virtual EffectAnimObj SpawnEffectAttachtoAvaPos(GameObject effectPre, BasicAvatar targetAva, int posTypeIndex, TypeOfEffectRenderSort effectSortType)
    {
        GameObject effectObj = EffectLoader.GetEffectObj(effectPre.name);
        effectObj = effectObj ? effectObj : effectPre;


        Transform trans = MainLevelScene.EffectPool.Spawn(effectObj);


        


        // Index 0 parents the effect to the top anchor, 1 to the centre and 2 to the bottom. Any
        // other index leaves the parent unchanged, but localPosition is still zeroed.
        switch (posTypeIndex)
        {
            case 0: // 头部
                trans.parent = targetAva.VEffectTrans_Top;
                break;
            case 1: // 身体
                trans.parent = targetAva.VEffectTrans_Center;
                break;
            case 2: // 底部
                trans.parent = targetAva.VEffectTrans_Bottom;
                break;
        }
        trans.localPosition = Vector3.zero;

        // The default sort order is 500; AtTop uses 550, AtBottom uses 0, and CoverOwner uses the
        // owner sprite's order plus LayersNumPerUnit. CoverCoverOwner adds 6, so a sprite order of
        // 100 gives 106.
        int effectSort = 500;

        switch (effectSortType)
        {
            case TypeOfEffectRenderSort.AtTop:
                effectSort = 550;
                break;
            case TypeOfEffectRenderSort.AtBottom:
                effectSort = 0;
                break;
            case TypeOfEffectRenderSort.CoverOwner:
                effectSort = targetAva.BaseSprite.sortingOrder + MainLevelScene.Instance.LayersNumPerUnit;
                break;
            case TypeOfEffectRenderSort.CoverCoverOwner:
                effectSort = targetAva.BaseSprite.sortingOrder + 6;
                break;
        }

        m_SpawnedEffectObj = trans.gameObject;
        m_SpawnedEffectAnim = trans.GetComponent<EffectAnimObj>();

        m_SpawnedEffectAnim.AssignSpriteRenderSort(effectSort);
        m_SpawnedEffectAnim.AssignParticleRenderSort(effectSort);

        return m_SpawnedEffectAnim;

    }

    // 在指定位置生成特效
    protected virtual EffectAnimObj SpawnEffectAtSpecPos(GameObject effectPre, Vector3 pos, TypeOfEffectRenderSort effectSortType)
    {
        // Uses MyAvaOwner as the reference for the CoverOwner sort rules.
        return SpawnEffectAtSpecPos(effectPre , pos, effectSortType, MyAvaOwner);
    }

    /// <summary>
    /// Uses the same sort rules as the attached version, but the owner may be null. The fallbacks
    /// are then 500 and 501, which keeps a cover-cover effect one order above a cover effect.
    /// </summary>
    protected virtual EffectAnimObj SpawnEffectAtSpecPos(GameObject effectPre, Vector3 pos, TypeOfEffectRenderSort effectSortType , BasicAvatar owner)
    {
        GameObject effectObj = EffectLoader.GetEffectObj(effectPre.name);
        effectObj = effectObj ? effectObj : effectPre;

        Transform trans = MainLevelScene.EffectPool.Spawn(effectObj);
        trans.position = pos;

        int effectSort = 500;

        switch (effectSortType)
        {
            case TypeOfEffectRenderSort.AtTop:
                effectSort = 550;
                break;
            case TypeOfEffectRenderSort.AtBottom:
                effectSort = 0;
                break;
            case TypeOfEffectRenderSort.CoverOwner:
                if (owner)
                {
                    effectSort = owner.BaseSprite.sortingOrder + MainLevelScene.Instance.LayersNumPerUnit;
                }
                else
                {
                    effectSort = 500;
                }
                    
                break;
            case TypeOfEffectRenderSort.CoverCoverOwner:
                if (owner)
                {
                    effectSort = owner.BaseSprite.sortingOrder + 6;
                }
                else
                {
                    effectSort = 501;
                }
                break;
        }

        m_SpawnedEffectObj = trans.gameObject;
        m_SpawnedEffectAnim = trans.GetComponent<EffectAnimObj>();

        m_SpawnedEffectAnim.AssignSpriteRenderSort(effectSort);
        m_SpawnedEffectAnim.AssignParticleRenderSort(effectSort);

        return m_SpawnedEffectAnim;

    }

    public enum TypeOfEffectRenderSort
    {
        AtTop, // 在顶部
        AtBottom, // 在底部
        CoverOwner, // 覆盖角色自己
        CoverCoverOwner // 覆盖跟在角色身上的特效
    }

}
