/*
 * Runs a weapon's fire ability in one of three modes: a single fire animation, a charge that fires
 * at the level reached when the key is released, and a charge that fires by itself on reaching max
 * and stops when the key is released. Input handlers call ReadyToStartFireAb, which checks start
 * conditions, copies the current combo step into the ability's fields when combos are on, and then
 * starts firing or charging; callbacks such as OnLvChargeCompleted, OnFallBackChargeEnd and
 * OnFireAnimEnd move the charge process forward. FireWorkState, CurChargeProcess and
 * CurChargeLvState are shared state that nearly every method reads or writes, and CurrentFireAct
 * is picked in turn by outside switch acts, the combo step and the charge level. Each ending goes
 * through CompleteFireAb, which resets that state, fails all acts, restores idle animation and
 * rotation, and picks the next combo step. The per-frame update counts charge rise time and bends
 * the pitch of the charge sound.
 */
using System.Collections.Generic;
using DG.Tweening;
using Pixeye.Unity;
using Sirenix.OdinInspector;
using UnityEngine;
using static BasicAbAction;

/// <summary>
/// Subclasses hook in through the virtual key handlers, charge-level hooks and weapon lifecycle
/// methods; most base versions of these hooks are empty.
/// </summary>
public class BasicWeaponFireAb : BasicAbility
{
    #region 枚举相关
    /// <summary>
    /// 开火动作类型
    /// </summary>
    public enum ActTypeOfFire
    {
        OnceRelease,//单次释放
        /// <summary>
        /// Releasing the key fires with the act and animation of the level reached; releasing
        /// before any level, or when the weapon cannot fire, falls the charge back instead.
        /// </summary>
        ChargeWithPhaseThenRelease,//分段蓄力攻击后释放
        /// <summary>
        /// On reaching Max the fire act runs at once from OnReachChargeLvMax, and releasing the key
        /// at Max stops firing through StopCurrentFire instead of letting the animation finish.
        /// </summary>
        ChargeMaxAutoAtkThenStop//蓄力最大攻击后自动射击
    }
    
    /// <summary>
    /// 开火工作状态
    /// </summary>
    public enum WorkStateOfFire
    {
        NotWorking,//未工作
        Working,//工作中
    }

    /// <summary>
    /// 蓄力流程类型
    /// </summary>
    public enum ProcessOfCharge
    {
        /// <summary>
        /// Usual path is Null, then Rise, optionally ChargeIdle, then ChargeFire; a release with no
        /// level or no ability to fire goes from Rise or ChargeIdle to FallBack and back to Null in
        /// OnFallBackChargeEnd, and GeneralFuncOnFireEnd always resets it to Null.
        /// </summary>
        Null,//当前不处于蓄力流程中
        Rise,//蓄力上升过程
        ChargeIdle,//蓄力顶峰
        ChargeFire,//蓄力开火
        FallBack//退场样式
    }

    /// <summary>
    /// 蓄力时所处的分段蓄力状态类型
    /// </summary>
    public enum StateOfChargeLv
    {
        Null,//无蓄力lv分段（或者使用用默认fire act）
        Lv1,//蓄力1级
        Lv2,//蓄力2级
        Max,//蓄力max级
    }
    
    /// <summary>
    /// 技能执行结束的结束类型
    /// </summary>
    public enum TypeOfFinishFire
    {
        Naturally,//自然结束
        Suspend,//挂起结束
        /// <summary>
        /// Naturally and Suspend send the combo back to its head in CheckNextCombo, while
        /// CancelByNextCombo sets AutoEnterNextComboFlag so the next ActiveCurComboData moves one
        /// step forward.
        /// </summary>
        CancelByNextCombo//通过允许执行下一个combo而强行终止
    }
    #endregion
    
    #region 开火动作
    
    [Foldout("基础",true)]
    [Header("武器开火技能")]
    [Tooltip("开火操作类型")]
    public ActTypeOfFire FireActionType;
    [Tooltip("开火工作状态")]
    public WorkStateOfFire FireWorkState;
    [Tooltip("普通开火状态名")]
    public string NormalFireAnimSName = "Fire";
    [Tooltip("包含的所有行为")]
    public List<BasicAbAction> AllAbActList;
    [Tooltip("当前的开火act(如果为空则为默认开火act)")]
    public BasicAbAction CurrentFireAct;
    [Tooltip("默认的开火act(如果为空则默认是所有act中的第一个)")]
    public BasicAbAction DefaultFireAct;
    [Tooltip("执行该技能所需的额外条件(从各action上拉来)")]
    public List<AbActCondt.AbActCondition> ExtraCondition = new List<AbActCondt.AbActCondition>();
    [Tooltip("显示技能范围区域的act")]
    public AbActShowSkillAreaHUD ShowAbAreaAct;
    [Tooltip("该次开火过程中可否转动武器")]
    public bool CanRotateWeapon = true;
    [Tooltip("max攻击是否存在后摇动画")]
    public bool HasEndAnimAfterLvMaxFire = false;//用于判断max攻击是否存在一个max发动后的后摇动画，这个属性基本上只有feixing的大剑用
    [Tooltip("max攻击后摇动画状态名")]
    public string LvMaxFireEndAnimSName;//如果上为真了，则指示后摇动画状态名

    [Foldout("基础", false)]
    [HideInInspector]
    public bool CanExeFire = true;
    [HideInInspector] 
    public bool FireExtraCond = true;
    [HideInInspector] 
    public List<AbActSwitchWFireAbFireAct> EffectingSwitchFireActList = new List<AbActSwitchWFireAbFireAct>();

    /// <summary>
    /// Starting a non-combo fire, the first combo step, or a charge all require the weapon animator
    /// to be in a state with this tag.
    /// </summary>
    protected string IdleAnimTag = "Idle";
    protected string FireAnimTag = "Fire";
    #endregion
        
    #region 蓄力动作
    [Foldout("蓄力相关",false)]
    [HideInInspector]
    public int TestIndex;
    [Foldout("蓄力相关",true)]
    [Tooltip("蓄力动画状态名")]
    public string ChargeAnimSName = "Charge";
    [Tooltip("回退动画状态名")]
    public string FallBackAnimSName = "FallBackCharge";
    public ProcessOfCharge CurChargeProcess;
    public StateOfChargeLv CurChargeLvState;
    [Tooltip("1级蓄力开火动画状态名")]
    public string Lv1ChargeFireSName = "Lv1Fire";
    [Tooltip("2级蓄力开火动画状态名")]
    public string Lv2ChargeFireSName = "Lv2Fire";
    [Tooltip("max级蓄力开火动画状态名")]
    public string LvMaxChargeFireSName = "LvMaxFire";
    [Tooltip("1级蓄力的开火Act")]
    public BasicAbAction Lv1ChargeFireAct;
    [Tooltip("2级蓄力的开火Act")]
    public BasicAbAction Lv2ChargeFireAct;
    [Tooltip("Max级蓄力的开火Act")]
    public BasicAbAction LvMaxChargeFireAct;
    /// <summary>
    /// Only FallBackCharge uses this, as the point of the charge animation from which the fallback
    /// animation is started.
    /// </summary>
    protected float m_CurChargeNormalizedTime;
    
    /// <summary>
    /// Grows only while CurChargeProcess is Rise and is cleared by StartCharge, ReleaseChargeFire
    /// and RemoveAllChargeLvEffect.
    /// </summary>
    public float passedChargeRiseTime;//处于蓄力上升阶段时所经过的时间
    protected string ChargeRiseAnimTag = "ChargeRise";
    protected string ChargeIdleAnimTag = "ChargeIdle"; 
    #endregion

    [Header("特效/音效")]
    [Tooltip("是否采用通用蓄力音效")]
    public bool IfUseGeneralChargeSE = true;
    [Tooltip("蓄力音效音高提升速度")]
    public float ChargeSEPitchUpSpd = 1.3f;
    [Tooltip("蓄力阶段音效(该音效持续至保持阶段结束)")]
    public GameObject ChargeRiseSoundPre;
    /// <summary>
    /// Upper limit for the rise pitch in UpdateRiseSEPitch, whatever the sound's starting pitch.
    /// </summary>
    protected float maxChargeRiseSEPitch = 3;
    protected SoundEffectObj m_ChargeRiseSE;
    protected float curChargeRiseSEPitch;
    /// <summary>
    /// AssignRelativeObj sets this to three times the rise speed, and each StartCharge then sets it
    /// equal to the rise speed.
    /// </summary>
    protected float ChargeSEPitchDownSpd = 1.3f;//蓄力音效下降时音高速度
    [Tooltip("蓄力完成时的特效(不填则使用默认通用特效)")]
    public GameObject ChargeCompleteEffectPre;
    /// <summary>
    /// Keeps only the most recently spawned completion effect; each new spawn replaces the
    /// reference.
    /// </summary>
    protected EffectAnimObj ChargeCompEffect;
    #region 连招相关
    [Foldout("Combo相关",true)]
    [Tooltip("是否启用连招")]
    public bool EnableCombo;
    [Tooltip("开火连招信息队列")]
    public List<SingleComboFireData> FireComboQueue;
    
    /// <summary>
    /// Index into FireComboQueue of the step that will run next; ActiveCurComboData ignores values
    /// outside the queue.
    /// </summary>
    public int CurrentComboIndex;
    
    [HideInInspector]
    public SingleComboFireData CurComboFireData;

    
    
    [Foldout("Combo相关",false)]
    public bool NextComboTriggerFlag;
    /// <summary>
    /// Set by CheckNextCombo on CancelByNextCombo and read by ActiveCurComboData to decide whether
    /// to advance the index.
    /// </summary>
    protected bool AutoEnterNextComboFlag;//当该开火技能被中断时，是否允许自动触发下一个连招
    #endregion

    protected Coroutine CurComboTriggerTimerCoro;
    
    
    

    #region 开火动作

    /// <summary>
    /// 开火操作连招的结构体
    /// </summary>
    [System.Serializable]
    public struct SingleComboFireData
    {
        [Tooltip("该combo操作类型")]
        public ActTypeOfFire ComboActionType;
        [Tooltip("普通开火的动画状态名")]
        public string NormalFireAnimSName;
        [Tooltip("普通开火对应的开火act")]
        public BasicAbAction NormalFireAct;
        [Tooltip("该combo中是否可转动武器")]
        public bool Combo_CanRotWeapon;
        [Header("蓄力相关")]
        [Tooltip("蓄力动画状态名")]
        public string Combo_ChargeAnimSName;
        [Tooltip("回退动画状态名")]
        public string Combo_FallBackAnimSName;
        [Tooltip("Lv1开火动画状态名")]
        public string Combo_ChaLv1FireAnimSName;
        [Tooltip("Lv2开火动画状态名")]
        public string Combo_ChaLv2FireAnimSName;
        [Tooltip("LvMax开火动画状态名")]
        public string Combo_ChaLvMaxFireAnimSName;
        [Tooltip("Lv1开火Act")]
        public BasicAbAction Combo_ChaLv1FireAct;
        [Tooltip("Lv2开火Act")]
        public BasicAbAction Combo_ChaLv2FireAct;
        [Tooltip("LvMax开火Act")]
        public BasicAbAction Combo_ChaLvMaxFireAct;
        [Tooltip("max攻击是否存在后摇动画")]
        public bool HasEndAnimAfterLvMaxFire;//用于判断max攻击是否存在一个max发动后的后摇动画，这个属性基本上只有feixing的大剑用
        [Tooltip("max攻击后摇动画状态名")]
        public string Combo_LvMaxFireEndAnimSName;
        
    }

    #endregion
    
    protected override void InitOriginProp()
    {
        base.InitOriginProp();
        
        // Weapon fire has no cooldown at the ability level; both the original and current cooldown
        // are zero.
        OriCDTime = 0;
        CurCDTime = 0;

        // Combos need at least one queue entry, since ActiveCurComboData and InitComboStuff index
        // into the queue.
        if (FireComboQueue.Count == 0)
        {
            EnableCombo = false;
        }
    }

    public override void AssignRelativeObj<T>(T abOwner)
    {
        base.AssignRelativeObj(abOwner);
        // Marks the ability as weapon fire and puts all fire state back to idle before any act is
        // set up.
        AbilityTotalType = TotalTypeOfAbility.WeaponFireAb;//标注为武器类型技能

        FireWorkState = WorkStateOfFire.NotWorking;
        CurChargeProcess = ProcessOfCharge.Null;
        CurChargeLvState = StateOfChargeLv.Null;
        
        // Every listed act is flagged as a main action and initialised with this ability as its
        // owner, so later index switches pick an act that is ready to run.
        for (int i = 0; i < AllAbActList.Count; i++)
        {
            AllAbActList[i].IsMainAction = true;//这些actionlist中的action都设置为true
            AllAbActList[i].TotalInitAbAction(this);
        }

        // With an empty AllAbActList both DefaultFireAct and CurrentFireAct stay null, and
        // ExeFireAct then does nothing.
        if (DefaultFireAct == null && AllAbActList.Count > 0)
        {
            DefaultFireAct = AllAbActList[0];//如果为空那么默认是act列表中的第一个
        }

        if (CurrentFireAct == null)
        {
            CurrentFireAct = DefaultFireAct;//如果当前开火act为空那么则使用默认开火act
        }
        
        // Fallback pitch speed starts at three times the rise speed, but StartCharge resets it to
        // the rise speed before any charge can fall back.
        ChargeSEPitchDownSpd = ChargeSEPitchUpSpd *3;
        
        InitComboStuff();
    }

    protected override bool CheckUpdateFuncCondition()
    {
        bool enable = false;
        // Update work runs only when the base checks pass and a weapon owner exists whose state is
        // not InActive.
        if (base.CheckUpdateFuncCondition() && MyWeaponOwner && MyWeaponOwner.TotalState != Equipment.EquipmentState.InActive)
        {
            enable = true;
        }

        return enable;
    }

    protected override void FuncOnFixedUpdate()
    {
        base.FuncOnFixedUpdate();
    }

    protected override void FuncOnUpdate()
    {
        base.FuncOnUpdate();
        
        // Counts rise time before updating the pitch each frame; neither does anything outside a
        // charge or without a playing charge sound.
        CountChargeRiseTime();
        UpdateRiseSEPitch();
    }

    #region 输入
    /// <summary>
    /// 按下/长按下开火键时触发
    /// </summary>
    public virtual void OnNormalKeyClick()
    {
        
    }

    /// <summary>
    /// 按住开火键所触发
    /// </summary>
    public virtual void OnHoldNormalKey()
    {
        ReadyToStartFireAb();
    }
    /// <summary>
    /// 松开开火键时触发
    /// </summary>
    public virtual void OnNormalKeyUp()
    {
        // OnceRelease has no key-up behaviour; its fire ends through OnFireAnimEnd or
        // StopCurrentFire.
        switch (FireActionType)
        {
            case ActTypeOfFire.ChargeWithPhaseThenRelease:
            case ActTypeOfFire.ChargeMaxAutoAtkThenStop:
                FuncOnChargeKeyUp();
                break;
        }
    }

    #endregion

    #region 武器开火动作
    
    /// <summary>
    /// 判断是否可以进入到开火状态中
    /// </summary>
    /// <returns></returns>
    public virtual bool CheckStartFireAbCondition()
    {
        // Without combos, a fire can start only from NotWorking with the weapon able to fire and
        // in an idle-tagged animation.
        CanExeFire = false;
        
        if (!EnableCombo)
        {
            if (FireWorkState == WorkStateOfFire.NotWorking && MyWeaponOwner.AbleToFire() && MyWeaponOwner.CheckWAnimInTargetTag(IdleAnimTag))
            {
                //如果不启用combo且当前状态处于not work状态且可开火相关()条件为真的情况下，可以进入到开火工作状态中
                CanExeFire = true;
            }
        }
        else
        {
            // With combos, a Working fire may be cut into the next step once NextComboTriggerFlag
            // is raised, with no idle check; otherwise only the first step (index 0) may start,
            // from NotWorking and idle.
            if (FireWorkState == WorkStateOfFire.Working && NextComboTriggerFlag && MyWeaponOwner.AbleToFire())
            {
                //如果处于work状态中且combo触发标记为真，那么进入到下一个combo中（既销毁掉上一个combo的进程，然后进入到下一个combo中）
                CanExeFire = true;
            } 
            else if (FireWorkState == WorkStateOfFire.NotWorking && CurrentComboIndex == 0 && MyWeaponOwner.AbleToFire()  && MyWeaponOwner.CheckWAnimInTargetTag(IdleAnimTag))
            {
                //如果处于not work状态且不能继续执行combo且已经处于idle状态中且满足可开火条件，那么开始第一个combo
                CanExeFire = true;
            }
        }
        return CanExeFire;
    }

    protected void CheckExtraCondition()
    {
        
    }

    /// <summary>
    /// 预备开始开火
    /// </summary>
    public virtual void ReadyToStartFireAb()
    {
        CheckStartFireAbCondition();//决定是否可以进入到开火状态中
        if (CanExeFire)
        {
            // Combo data must be loaded before the switch below, because ActiveCurComboData
            // overwrites FireActionType and the animation names it uses.
            if (EnableCombo)
            {
                ActiveCurComboData();
            }
            
            // Both charge modes start the same way; they differ only in what OnReachChargeLvMax
            // and key-up do later.
            switch (FireActionType)
            {
                case ActTypeOfFire.OnceRelease:
                    ExeOnceReleaseFire();
                    break;
                case ActTypeOfFire.ChargeWithPhaseThenRelease:
                    StartCharge();
                    break;
                case ActTypeOfFire.ChargeMaxAutoAtkThenStop:
                    StartCharge();
                    break;
            }
            // The area display and the rotation ban are applied whenever the start check passes,
            // and are undone in GeneralFuncOnFireEnd.
            ShowFireAbArea();

            if (!CanRotateWeapon)
            {
                MyPlayerOwner.BanCanRotWByGo(gameObject);//禁止旋转武器
            }
        }
    }

    /// <summary>
    /// 开始单次释放式的开火（若为lancher等式的需要装弹的该则需要装弹到结束后再进行开火），（该方式的开火无法蓄力）
    /// </summary>
    public virtual void ExeOnceReleaseFire()
    {
        switch (FireActionType)
        {
            case ActTypeOfFire.OnceRelease:
            {
                FireWorkState = WorkStateOfFire.Working;
                // An empty state name skips the animation but the ability is still marked Working
                // until something completes or stops it.
                if (NormalFireAnimSName != "")
                {
                    MyWeaponOwner.PlayAnimByStateName(NormalFireAnimSName, 0f);
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// 开始蓄力
    /// </summary>
    protected virtual void StartCharge()
    {
        // A charge starts only from the Null process, so holding the key and calling this every
        // frame does not restart an ongoing charge.
        if (CurChargeProcess != ProcessOfCharge.Null)
        {
            return;
        }

        if (!MyWeaponOwner.CheckWAnimInTargetTag(IdleAnimTag))
        {//非idle状态时无法蓄力
            return;
        }
        
        FireWorkState = WorkStateOfFire.Working;
        CurChargeProcess = ProcessOfCharge.Rise;//过程处于蓄力上升阶段
        CurChargeLvState = StateOfChargeLv.Null;//lv处于空阶段
        passedChargeRiseTime = 0;//已过去的蓄力上升时间清零

        // Makes the fallback pitch fall at the same rate it rose, replacing the value set in
        // AssignRelativeObj.
        ChargeSEPitchDownSpd = ChargeSEPitchUpSpd;//蓄力音效下降速度同于上升速度
        if (ChargeAnimSName != "")
        {
            MyWeaponOwner.PlayAnimByStateName(ChargeAnimSName, 0f);
        }

        // The sound is started before the weapon and player charge effects; StopChargeRiseSE and
        // FallBackCharge later end them separately.
        PlayChargeRiseSE();//播放蓄力上升阶段的声音

        // Both the weapon's and the player's charge effects are started here and stopped together
        // in FallBackCharge, ReleaseChargeFire, OnReachChargeLvMax and GeneralFuncOnFireEnd.
        MyWeaponOwner.StartOnWeaponChargeLocPAb();//播放一个武器.
        MyWeaponOwner.RelativePlayer.StartOnWeaponChargePAb();
    }

    /// <summary>
    /// 统计蓄力已过去的时间
    /// </summary>
    protected void CountChargeRiseTime()
    {
        // Time is counted only in Rise, so it stops growing in ChargeIdle and after release.
        if (CurChargeProcess == ProcessOfCharge.Rise)
        {
            passedChargeRiseTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// 达到特定的蓄力等级
    /// </summary>
    public void OnLvChargeCompleted(int lv)
    {
        // Values above 3 clamp to Max, e.g. 5 becomes 3; values of 0 or below match no case and
        // leave the current level unchanged, though the act switch and hooks below still run for
        // it.
        if (lv > 3)
        {
            lv = 3;
        }
                
        switch (lv)
        {
            case 1:
                CurChargeLvState = StateOfChargeLv.Lv1;
                break;
            case 2:
                CurChargeLvState = StateOfChargeLv.Lv2;
                break;
            case 3:
                CurChargeLvState = StateOfChargeLv.Max;
                break;
        }

        // The act is switched before the level hook runs, so OnReachChargeLvMax fires with the Max
        // act already chosen.
        SwitchCurFireActByChargeLv();//那哥按照最新的蓄力状态切换对应的开火动作
        switch (CurChargeLvState)
        {
            case StateOfChargeLv.Lv1:
                OnReachChargeLv1();
                break;
            case StateOfChargeLv.Lv2:
                OnReachChargeLv2();
                break;
            case StateOfChargeLv.Max:
                OnReachChargeLvMax();
                break;
        }
    }

    protected virtual void OnReachChargeLv1()
    {
        
    }

    protected virtual void OnReachChargeLv2()
    {
        
    }

    /// <summary>
    /// 达到max级蓄力时
    /// </summary>
    protected virtual void OnReachChargeLvMax()
    {
        switch (FireActionType)
        {
            case ActTypeOfFire.ChargeWithPhaseThenRelease:
                // In the phased mode reaching Max only moves the process to ChargeIdle, and only
                // while the animation is still in a ChargeRise-tagged state; otherwise it stays in
                // Rise.
                if (CurChargeProcess == ProcessOfCharge.Rise)
                {//保持阶段达到一定时间后
                    if (MyWeaponOwner.CheckWAnimInTargetTag(ChargeRiseAnimTag))
                    {//要保证动画到达稳定时间后（可能会有延迟），才返回保持阶段
                        CurChargeProcess = ProcessOfCharge.ChargeIdle;
                    } 
                }
                break;
            case ActTypeOfFire.ChargeMaxAutoAtkThenStop:
                // In the auto mode the Max fire animation plays, the process moves to ChargeFire
                // and the current (Max) act runs at once, then all charge effects and sound stop.
                if (CurChargeProcess == ProcessOfCharge.Rise)
                {//达到max lv后立刻开火
                    if (MyWeaponOwner.CheckWAnimInTargetTag(ChargeRiseAnimTag))
                    {
                        if (LvMaxChargeFireSName != "")
                        {
                            MyWeaponOwner.PlayAnimByStateName(LvMaxChargeFireSName, 0f);//播放max lv的开火动画
                        }
                        CurChargeProcess = ProcessOfCharge.ChargeFire;                     
                        ExeFireAct();       
                        
                        MyWeaponOwner.StopOnWeaponChargeLocPAb();//武器.停止充能特效循环OneHand/TwoHand
                        MyWeaponOwner.RelativePlayer.StopOnWeaponChargePAb();
                        StopChargeRiseSE();
                    }
                }
                break;
        }

        // The completion effect is shown on every Max arrival, whichever branch ran above.
        ShowChargeCompletedEffect();//同时播放一段特效
    }

    /// <summary>
    /// 回退蓄力等级
    /// </summary>
    protected virtual void FallBackCharge()
    {
        // Leaves Rise or ChargeIdle before the animation changes, so CountChargeRiseTime stops and
        // UpdateRiseSEPitch starts lowering the pitch.
        CurChargeProcess = ProcessOfCharge.FallBack;//先到退场阶段
        m_CurChargeNormalizedTime = 0.05f;//哪怕刚放完蓄力，也不为0，万一比0.2要小，那么动画播放倒退会播放一部分

        // Picks the start point: mid-rise it is the rise animation's current normalized time, in
        // ChargeIdle it is 0.95, otherwise 0.05.
        if (MyWeaponOwner.CheckWAnimInTargetTag(ChargeRiseAnimTag))
        {
            m_CurChargeNormalizedTime = MyWeaponOwner.AnimStateInfo.normalizedTime;
        }
        else if (MyWeaponOwner.CheckWAnimInTargetTag(ChargeIdleAnimTag))
        {
            m_CurChargeNormalizedTime = 0.95f;
        }

        // The fallback animation is given the complement, e.g. a rise 0.3 of the way through
        // passes 0.7, and a charge held in ChargeIdle passes 0.05.
        MyWeaponOwner.PlayAnimByStateName(FallBackAnimSName,1 - m_CurChargeNormalizedTime);//播放fallback蓄力动画

        DecideChargeRiseSEFallBackSpd();
        
        // Clears the level and rise time, so the act returns to the default unless outside switch
        // acts are active.
        RemoveAllChargeLvEffect();

        MyWeaponOwner.StopOnWeaponChargeLocPAb();
        MyWeaponOwner.RelativePlayer.StopOnWeaponChargePAb();
    }

    /// <summary>
    /// 退场动画结束
    /// </summary>
    public virtual void OnFallBackChargeEnd()
    {
        // The rise sound is stopped only here, after the fallback finishes, so its pitch can fall
        // during the fallback animation.
        CurChargeProcess = ProcessOfCharge.Null;
        StopChargeRiseSE();
        //结束到待机状态
        CompleteFireAb(TypeOfFinishFire.Suspend);
    }
    
    /// <summary>
    /// 移除所有的蓄力等级特效效果
    /// </summary>
    protected virtual void RemoveAllChargeLvEffect()
    {
        // Resetting the level to Null makes the act switch below pick DefaultFireAct.
        CurChargeLvState = StateOfChargeLv.Null;
        passedChargeRiseTime = 0;//也可选是否将蓄力Rise重新开始
        SwitchCurFireActByChargeLv();
    }

    /// <summary>
    /// 按照蓄力等级切换当前开火act
    /// </summary>
    protected void SwitchCurFireActByChargeLv()
    {
        // Outside switch acts take priority; the charge level is applied again from
        // RecoverFireActByOutsideAct once the last of them is removed.
        if (EffectingSwitchFireActList.Count > 0)
        {//如果当前有切换开火act的开火动作，那么按前述step来切换开火act
            return;
        }
        switch (CurChargeLvState)
        {
            case StateOfChargeLv.Null:
                CurrentFireAct = DefaultFireAct;
                break;
            case StateOfChargeLv.Lv1:
                // A level whose act is null keeps whatever act was current, e.g. reaching Lv2 with
                // no Lv2 act keeps the Lv1 act.
                if (Lv1ChargeFireAct != null)
                {
                    CurrentFireAct = Lv1ChargeFireAct;
                }
                break;
            case StateOfChargeLv.Lv2:
                if (Lv2ChargeFireAct != null)
                {
                    CurrentFireAct = Lv2ChargeFireAct;
                }
                break;
            case StateOfChargeLv.Max:
                if (LvMaxChargeFireAct != null)
                {
                    CurrentFireAct = LvMaxChargeFireAct;
                }
                break;
        }
    }

    /// <summary>
    /// 蓄力的松开键处理
    /// </summary>
    public virtual void FuncOnChargeKeyUp()
    {
        switch (FireActionType)
        {
            case ActTypeOfFire.ChargeWithPhaseThenRelease:
                ReleaseChargeFire();//松开键时立刻蓄力，但动画播放完才结束开火
                break;
            case ActTypeOfFire.ChargeMaxAutoAtkThenStop:
                // Below Max the auto mode behaves like the phased mode on release; at Max the auto
                // attack is already running and release ends it.
                switch (CurChargeLvState)
                {//最大攻击实在蓄力max后自动射击的，
                    //自动射击的攻击有两种可以中断攻击的方式，都是通过StopCurrentFire()完成的
                    //1.按下中断键metaphor，立刻中断
                    //2.当攻击次数完成后，自动中断
                    case StateOfChargeLv.Null:
                    case StateOfChargeLv.Lv1:
                    case StateOfChargeLv.Lv2:
                        ReleaseChargeFire();
                        break;
                    case StateOfChargeLv.Max:
                        StopCurrentFire(TypeOfFinishFire.Naturally);//蓄力max的情况下的最大攻击，一旦松开则立刻强行停止开火结束，而不是完成动画进程
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// 当松开键时的蓄力流程
    /// </summary>
    protected void ReleaseChargeFire()
    {
        // Releases count only while Working, in Rise or ChargeIdle, and never for OnceRelease, so
        // a second key-up after firing does nothing.
        if (FireWorkState != WorkStateOfFire.Working)
        {//只有开火在工作时才执行该函数
            return;
        }
        if (CurChargeProcess != ProcessOfCharge.Rise && CurChargeProcess != ProcessOfCharge.ChargeIdle)
        {//只有处于蓄力上升和蓄力保持状态时才能触发该句話
            return;
        }
        if (FireActionType == ActTypeOfFire.OnceRelease)
        {//如果开火动作是常规开火的话，就不执行该函数
            return;
        }

        // If the weapon cannot fire, any charge level is discarded through FallBackCharge.
        if (MyWeaponOwner.AbleToFire())
        {//在蓄力拉取阶段中可开火机瞄准时
            // Reaching any level moves the process to ChargeFire and stops the rise sound; with no
            // level the sound keeps playing for the fallback.
            switch (CurChargeLvState)
            {
                case StateOfChargeLv.Lv1:
                case StateOfChargeLv.Lv2:
                case StateOfChargeLv.Max:
                    StopChargeRiseSE();
                    CurChargeProcess = ProcessOfCharge.ChargeFire;
                    break;
            }
            
            // Each level plays its own fire animation, skipped when its state name is empty;
            // running the act is left to later ExeFireAct calls.
            switch (CurChargeLvState)
            {
                case StateOfChargeLv.Null:
                {//在不能开火且未达到任意lvict时，回退蓄力（（瞄准武器不会回退蓄力了，unity动画的blend树实在没法搞））
                    FallBackCharge();
                    break;
                }
                case StateOfChargeLv.Lv1://蓄力lv1开火
                {
                    if (Lv1ChargeFireSName != "")
                    {
                        MyWeaponOwner.PlayAnimByStateName(Lv1ChargeFireSName, 0f);
                    }
                    break;
                }
                case StateOfChargeLv.Lv2://蓄力lv2开火
                {
                    if (Lv2ChargeFireSName != "")
                    {
                        MyWeaponOwner.PlayAnimByStateName(Lv2ChargeFireSName, 0f);
                    }
                    break;
                }
                case StateOfChargeLv.Max://蓄力lvmax开火
                {
                    if (LvMaxChargeFireSName != "")
                    {
                        MyWeaponOwner.PlayAnimByStateName(LvMaxChargeFireSName, 0f);
                    }
                    break;
                }
            }
            
            MyWeaponOwner.StopOnWeaponChargeLocPAb();//武器.停止充能特效循环OneHand/TwoHand
            MyWeaponOwner.RelativePlayer.StopOnWeaponChargePAb();
        }
        else
        {//不可开火或未瞄准时
            FallBackCharge();//则蓄力回退
        }
        
        // Cleared in every path that passes the guards above, including the fallback.
        passedChargeRiseTime =0;//在进入到正常开火后，重计时
    }
    
    /// <summary>
    /// 由外部触发act来切换fire act，同时将act收集到list中方便自动恢复
    /// </summary>
    public void SwitchCurFireActByOutsideAct(AbActSwitchWFireAbFireAct switchAct)
    {
        // Removing first and re-adding puts this act at the end, so a repeated switch always
        // becomes the newest entry.
        if (EffectingSwitchFireActList.Contains(switchAct))
        {//如果存在该effecting act则，首先先移除掉然后再切换（为了防止上一次效果导致新一次的效果失效的问题）
            EffectingSwitchFireActList.Remove(switchAct);
        }
        
        // Indexes outside AllAbActList leave the current act unchanged but the act is still
        // recorded.
        SwitchCurFireActByIndex(switchAct.TargetFireActSortIndex);//该函数会在list最后一个位置中加入一个act
       
        EffectingSwitchFireActList.Add(switchAct);
    }

    /// <summary>
    /// 由外部触发act来恢复fire act（后继act）
    /// </summary>
    public void RecoverFireActByOutsideAct(AbActSwitchWFireAbFireAct switchAct)
    {
        // When the removed act is the newest and older ones remain, the one just below it is run
        // again so its switch takes effect.
        if (EffectingSwitchFireActList.Count > 0 && EffectingSwitchFireActList[EffectingSwitchFireActList.Count - 1] == switchAct && EffectingSwitchFireActList.Count > 1)
        {//如果当前活动的这一个action是所有action中的最后一个，并且还存在其他的action，那么触发上游的那个action的准备动作（这样达到向后继恢复的效果）
            EffectingSwitchFireActList[EffectingSwitchFireActList.Count - 2].ReadyToExeAction();
        }
        EffectingSwitchFireActList.Remove(switchAct);

        // With no switch acts left, the combo act is applied and then the charge-level act; at
        // level Null the second step sets DefaultFireAct over the combo act.
        if (EffectingSwitchFireActList.Count == 0)
        {//如果此时没有启用任何act了，那么立刻恢复到combo状态和蓄力lv状态的act中去
            SwitchCurFireActByCombo();
            SwitchCurFireActByChargeLv();
        }
    }
    
    /// <summary>
    /// 按照索引存取fire act
    /// </summary>
    protected void SwitchCurFireActByIndex(int actIndex)
    {
        // Negative indexes clamp to 0; indexes at or past the list size are ignored, e.g. with 3
        // acts index 3 gives 3 < 4 and returns.
        if (actIndex < 0)
        {//输入负数将默认为0
            actIndex = 0;
        }
        
        if (AllAbActList.Count < actIndex+1)
        {//如果超出索引那么则不执行转变act，也就是转不转都无所谓了
            return;
        }
        
        CurrentFireAct = AllAbActList[actIndex];
    }

    /// <summary>
    /// 停止当前开火（按照类型要求来）
    /// </summary>
    public virtual void StopCurrentFire(TypeOfFinishFire stopType)
    {
        // Stopping is ignored unless Working, so repeated stops or a stop before any start have no
        // effect.
        if (FireWorkState != WorkStateOfFire.Working)
        {
            return;
        }

        StopChargeRiseSE();
        switch (FireActionType)
        {
            case ActTypeOfFire.OnceRelease:
                CompleteFireAb(stopType);
                break;
            case ActTypeOfFire.ChargeWithPhaseThenRelease:
                CompleteFireAb(stopType);
                break;
            case ActTypeOfFire.ChargeMaxAutoAtkThenStop:
                switch (stopType)
                {//最大攻击实在蓄力max后自动射击的，自动射击的攻击有两种停止的方式都是通过StopCurrentFire()完成的
                    //1.按下中断键metaphor，立刻停止
                    //2.当攻击次数完成后，自动结束
                    case TypeOfFinishFire.Naturally:
                        bool needEndAnim = false;
                        // The Max end animation is needed only when it is configured, the Max fire
                        // animation is playing, and the end animation has not started yet.
                        if (HasEndAnimAfterLvMaxFire && LvMaxFireEndAnimSName != "" && MyWeaponOwner.CheckWAnimInTargetState(LvMaxChargeFireSName) && !MyWeaponOwner.CheckWAnimInTargetState(LvMaxFireEndAnimSName))
                        {
                            needEndAnim = true;
                        }
                        
                        if (needEndAnim)
                        {
                            // The fire stays Working while the end animation plays; the current
                            // act is failed so it stops, and completion is left to a later call
                            // such as OnFireAnimEnd.
                            if (CurrentFireAct)
                            {
                                CurrentFireAct.FailureAction();//缓存的fire Act可能还在执行中，所以notifyfailure
                            }
                            MyWeaponOwner.PlayAnimByStateName(LvMaxFireEndAnimSName, 0f);//如果需要播放后摇动画，那么播放后摇动画
                        }
                        else
                        {
                            CompleteFireAb(stopType);
                        }
                        break;
                    case TypeOfFinishFire.Suspend:
                    case TypeOfFinishFire.CancelByNextCombo:
                        CompleteFireAb(stopType);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// 技能执行结束
    /// </summary>
    public virtual void CompleteFireAb(TypeOfFinishFire endType)
    {
        // Shared cleanup runs before the per-weapon hook, so subclasses see the state already
        // reset to NotWorking.
        GeneralFuncOnFireEnd();//流程上每次开火都要执行的函数（开火结束时）
        SubFuncOnFireEnd();//独属于某把枪的开火结束时执行的函数

        // The end type decides whether the combo returns to its head or advances on the next
        // start.
        if (EnableCombo)
        {
            CheckNextCombo(endType);//检验是否可以开启其它combo进程
        }
    }

    /// <summary>
    /// 通用的流程上的fire结束时的处理
    /// </summary>
    protected void GeneralFuncOnFireEnd()
    {
        // Marked NotWorking before the acts are failed, so any ExeFireAct reached during cleanup
        // returns without running an act.
        FireWorkState = WorkStateOfFire.NotWorking;

        // Each act in AllAbActList is failed, not only CurrentFireAct, so acts left running by
        // earlier levels or combo steps are also ended.
        foreach (var ab in AllAbActList)
        {//通知部分执行fail事务
            ab.FailureAction();
        }
        
        MyWeaponOwner.StopOnWeaponChargeLocPAb();//武器.停止充能特效循环OneHand/TwoHand
        MyWeaponOwner.RelativePlayer.StopOnWeaponChargePAb();
        // Animation is returned to idle, which lets the idle-tag checks in
        // CheckStartFireAbCondition and StartCharge pass for the next fire.
        MyWeaponOwner.RecoverAnimToIdleState();
        CurChargeProcess = ProcessOfCharge.Null;
        // Clears the charge level and returns the act to the default unless outside switch acts
        // are active.
        RemoveAllChargeLvEffect();//移除掉所有相关的蓄力lv特效
        
        MyWeaponOwner.StartNonFireAnimTimer();//使得武器开始计时，当超过非开火状态时，武器将移到后面（为了今后队友射击时提供的功能）

        HideFireAbArea();
        
        // Undoes the rotation ban from ReadyToStartFireAb, keyed by this GameObject.
        MyPlayerOwner.RecoverRotWByGo(gameObject);//恢复角色旋转
    }

    /// <summary>
    /// 子流程上，即具体到每一把枪的开火结束时执行的函数处理
    /// </summary>
    protected virtual void SubFuncOnFireEnd()
    {
        
    }
    #endregion

    /// <summary>
    /// 技能挂起（当该技能被其他技能中断或基本上要被中断时执行）（用于动画状态的缓存恢复）
    /// </summary>
    public override void SuspendAbility()
    {
        // Uses Suspend, so combos return to their head and the auto mode skips its Max end
        // animation.
        StopCurrentFire(TypeOfFinishFire.Suspend);
    }

    #region 连招流程相关 
    /// <summary>
    /// 初始化连招所需
    /// </summary>
    protected void InitComboStuff()
    {
        // Repeats the empty-queue check because this runs from AssignRelativeObj, where
        // EnableCombo may be set again.
        if (FireComboQueue.Count == 0)
        {
            EnableCombo = false;
        }  
        
        if (EnableCombo)
        {
            CurrentComboIndex = 0;
            CurComboFireData = FireComboQueue[0];
            NextComboTriggerFlag = false;
            AutoEnterNextComboFlag = false;
        }
    }

    /// <summary>
    /// 激活并生效当前combo中的内容
    /// </summary>
    protected void ActiveCurComboData()
    {
        // Indexes outside the queue leave all current settings as they are.
        if (CurrentComboIndex < 0)
        {//是当前的comboindex为负
            return;
        }

        if (CurrentComboIndex > FireComboQueue.Count - 1)
        {
            return;
        }
        
        NextComboTriggerFlag = false;//默认还是重置下一个combo触发为假吧
        // Ends a running fire with CancelByNextCombo, which through CheckNextCombo sets
        // AutoEnterNextComboFlag; from NotWorking this returns at once and the flag keeps its
        // earlier value.
        StopCurrentFire(TypeOfFinishFire.CancelByNextCombo);//不仅会结束动画还会结束相关流程
        
        // Advances only while a next step exists, e.g. with 3 steps at index 2 the index stays at
        // 2 and that step runs again.
        if (AutoEnterNextComboFlag && CurrentComboIndex + 1 < FireComboQueue.Count)
        {//如果允许自动进入到下一个combo中，例如开火被中断时
            CurComboFireData = FireComboQueue[CurrentComboIndex + 1];
            CurrentComboIndex++;
        }
        else
        {
            CurComboFireData = FireComboQueue[CurrentComboIndex];
        }
        
        // The step at the final index is loaded, and every fire and charge setting below is
        // overwritten from it.
        CurComboFireData = FireComboQueue[CurrentComboIndex];//更改当前的combo为下一个
        
        FireActionType = CurComboFireData.ComboActionType;//依据combo内容重设开火相关信息
        NormalFireAnimSName = CurComboFireData.NormalFireAnimSName;
        CanRotateWeapon = CurComboFireData.Combo_CanRotWeapon;
        
        ChargeAnimSName = CurComboFireData.Combo_ChargeAnimSName;
        FallBackAnimSName = CurComboFireData.Combo_FallBackAnimSName;
        Lv1ChargeFireSName = CurComboFireData.Combo_ChaLv1FireAnimSName;
        Lv2ChargeFireSName = CurComboFireData.Combo_ChaLv2FireAnimSName;
        LvMaxChargeFireSName = CurComboFireData.Combo_ChaLvMaxFireAnimSName;
        Lv1ChargeFireAct = CurComboFireData.Combo_ChaLv1FireAct;
        Lv2ChargeFireAct = CurComboFireData.Combo_ChaLv2FireAct;
        LvMaxChargeFireAct = CurComboFireData.Combo_ChaLvMaxFireAct;
        HasEndAnimAfterLvMaxFire = CurComboFireData.HasEndAnimAfterLvMaxFire;
        LvMaxFireEndAnimSName = CurComboFireData.Combo_LvMaxFireEndAnimSName;
        
        // Applies the step's normal act unless outside switch acts are active.
        SwitchCurFireActByCombo();
    }

    /// <summary>
    /// 按照combo来切换当前开火act
    /// </summary>
    protected void SwitchCurFireActByCombo()
    {
        if (EffectingSwitchFireActList.Count > 0)
        {//如果当前有切换开火act的开火动作，那么按前述step来切换开火act
            return;
        }
        
        // A step with no normal act keeps the current act.
        if (CurComboFireData.NormalFireAct)
        {
            CurrentFireAct = CurComboFireData.NormalFireAct;
        }
    }

    /// <summary>
    /// 检验是否能进入到某combo状态中
    /// </summary>
    protected virtual void CheckNextCombo(TypeOfFinishFire finishType)
    {
        if (!EnableCombo)
        {
            return;
        }
        // Cleared on every combo completion, so a trigger raised during one step cannot carry over
        // to another.
        NextComboTriggerFlag = false;
        
        switch (finishType)
        {
            case TypeOfFinishFire.Naturally://结束时是自然结束，那么将直接切为comboINDEX为0的状态
            case TypeOfFinishFire.Suspend://结束时是挂起状态，同样回到combo队列头部
            {
                AutoEnterNextComboFlag = false;
                BackToComboHead();
                break;
            }
            case TypeOfFinishFire.CancelByNextCombo://本身是强制结束，但由下一个连招强行终止开火状态，所以是自动自动继续执行下一个combo的一个类型
                // Index is not changed here; ActiveCurComboData advances it on the next start.
                AutoEnterNextComboFlag = true;
                break;
            default:
                return;
        } 
    }

    /// <summary>
    /// 回到combo队列头部
    /// </summary>
    protected void BackToComboHead()
    {
        // The queue is checked because this also runs from OnWeaponBeStored, where combos may be
        // disabled with an empty queue.
        if (FireComboQueue.Count > 0)
        {
            CurComboFireData = FireComboQueue[0];
        }
        CurrentComboIndex = 0;
        NextComboTriggerFlag = false;
        AutoEnterNextComboFlag = false;
    }

    /// <summary>
    /// 设置下一个combo触发标志为真
    /// </summary>
    public void JudgeNextComboFlag()
    {
        NextComboTriggerFlag = true;
    }
    #endregion
    
    /// <summary>
    /// 执行开火act
    /// </summary>
    public virtual void ExeFireAct()
    {
        // Acts run only while Working, so calls arriving after CompleteFireAb do nothing.
        if (FireWorkState != WorkStateOfFire.Working)
        {//只有在开火状态的时候才是有效的
            return;
        }
        
        if (CurrentFireAct)
        {
            CurrentFireAct.ReadyToExeAction();
        }
    }

    /// <summary>
    /// 当开火动画结束时（各个动画的EndState都会激活该函数）（为了统一实现开火结束效果）
    /// </summary>
    public void OnFireAnimEnd()
    {
        // Counts as a natural end, so combos return to their head.
        CompleteFireAb(TypeOfFinishFire.Naturally);
    }

    #region 音效与特效

    /// <summary>
    /// 播放蓄力上升阶段的声音
    /// </summary>
    protected virtual void PlayChargeRiseSE()
    {
        // When no sound is assigned and the general sound is allowed, the shared AudioManager
        // sound is stored in the field and reused by later charges.
        if (ChargeRiseSoundPre == null && IfUseGeneralChargeSE)
        {
            ChargeRiseSoundPre = AudioManager.AudioMngIns.ChargeRise;
        }
        
        if (ChargeRiseSoundPre == null)
        {
            return;
        }
        
        // The sound instance is kept so UpdateRiseSEPitch can bend it and StopChargeRiseSE can
        // despawn it.
        m_ChargeRiseSE = AudioManager.PlaySoundEffectWithOverride(ChargeRiseSoundPre, transform.position);
        m_ChargeRiseSE.StartToFollowTargetObj(gameObject);
        // Pitch changes start from the sound's own pitch, which is also the floor during fallback.
        curChargeRiseSEPitch = m_ChargeRiseSE.OriginSEPitch;//为改变pitch做准备
    }

    /// <summary>
    /// 停止蓄力上升阶段的声音
    /// </summary>
    protected void StopChargeRiseSE()
    {
        // Clearing the reference makes UpdateRiseSEPitch return early until a new charge starts a
        // sound.
        if (m_ChargeRiseSE)
        {
            m_ChargeRiseSE.StopAndDespawnSFX();
            m_ChargeRiseSE = null;
        }
    }

    /// <summary>
    /// 决定蓄力准备阶段声音回退阶段的速度
    /// </summary>
    protected void DecideChargeRiseSEFallBackSpd()
    {
    }
    
    /// <summary>
    /// 更新蓄力音效的pitch
    /// </summary>
    protected virtual void UpdateRiseSEPitch()
    {
        if (m_ChargeRiseSE == null)
        {
            return;
        }
        // E.g. with starting pitch 1 and rise speed 1.3, the pitch reaches 2.3 after one second
        // and is capped at 3 about 1.54 seconds in; at Max it holds.
        switch (CurChargeProcess)
        {
            case ProcessOfCharge.Rise:
                if (CurChargeLvState != StateOfChargeLv.Max)
                {//蓄力阶段声音频率只到max蓄力lv前都是提高的
                    curChargeRiseSEPitch += ChargeSEPitchUpSpd * Time.deltaTime;
                    if (curChargeRiseSEPitch > maxChargeRiseSEPitch)
                    {
                        curChargeRiseSEPitch = maxChargeRiseSEPitch;
                    }
                }
                break;
            // During fallback the pitch drops at ChargeSEPitchDownSpd and never goes below the
            // starting pitch; in other processes it is left unchanged.
            case ProcessOfCharge.FallBack:
                curChargeRiseSEPitch -= ChargeSEPitchDownSpd * Time.deltaTime;
                if (curChargeRiseSEPitch < m_ChargeRiseSE.OriginSEPitch)
                {
                    curChargeRiseSEPitch = m_ChargeRiseSE.OriginSEPitch;
                }
                break;
        }
        m_ChargeRiseSE.UpdateSEPitch(curChargeRiseSEPitch);
    }

    /// <summary>
    /// 展示充能完成的特效
    /// </summary>
    protected void ShowChargeCompletedEffect()
    {
        // With no effect of its own the player's shared completion effect is used and stored for
        // later calls.
        if (ChargeCompleteEffectPre == null)
        {
            ChargeCompleteEffectPre = MyPlayerOwner.WChargeCompleteEffectPre;
        }
        
        if (ChargeCompleteEffectPre)
        {
            // A loaded effect with the same name is preferred, with the assigned prefab used when
            // none is found.
            var effectPre = EffectLoader.GetEffectObj(ChargeCompleteEffectPre.name);
            effectPre = effectPre ? effectPre : ChargeCompleteEffectPre;
            ChargeCompEffect = MainLevelScene.EffectPool.Spawn(effectPre).GetComponent<EffectAnimObj>();
            ChargeCompEffect.transform.position = MyWeaponOwner.transform.position;
            // Sorting 20 above the player's base sprite keeps the effect drawn over the weapon and
            // the character.
            ChargeCompEffect.AssignSpriteRenderSort(MyPlayerOwner.BaseSprite.sortingOrder + 20);//使得特效生成在武器和角色上面一层
            ChargeCompEffect.StarttoFollowTrans(MyWeaponOwner.transform);
        }
    }

    /// <summary>
    /// 显示开火范围区域
    /// </summary>
    public void ShowFireAbArea()
    {
        // Shown at each fire start and hidden in GeneralFuncOnFireEnd; nothing happens when no
        // area act is assigned.
        if (ShowAbAreaAct)
        {
            ShowAbAreaAct.ReadyToExeAction();
        }
    }

    /// <summary>
    /// 隐藏开火范围区域
    /// </summary>
    public void HideFireAbArea()
    {
        if (ShowAbAreaAct)
        {
            ShowAbAreaAct.FailureAction();
        }
    }

    /// <summary>
    /// 更改开火范围区域数据
    /// </summary>
    public void ChangeFireAbAreaData()
    {
        
    }   
    #endregion
    #region 武器装备、卸除、打开/折叠、收纳武器时执行的函数

    /// <summary>
    /// 当该武器被装备时
    /// </summary>
    public virtual void OnWeaponEquiped()
    {
        
    }

    /// <summary>
    /// 当该武器被卸载时
    /// </summary>
    public virtual void OnWeaponUnloaded()
    {
        
    }        
    
    /// <summary>
    /// 当武器被折叠/打开时
    /// </summary>
    public virtual void OnWeaponOpenIntoUsing()
    {
        
    }
    
    /// <summary>
    /// 当武器被收纳时
    /// </summary>
    public virtual void OnWeaponBeStored()
    {
        // Storing the weapon resets the combo to its first step and clears both combo flags.
        BackToComboHead();
    }

    
    #endregion
    #region 武器指示线相关

    /// <summary>
    /// 当武器进入开火状态时触发
    /// </summary>
    public virtual void OnWeaponEnterFireState()
    {
        
    }
    #endregion


    #region 战技相关

    /// <summary>
    /// 当战技角色进入到过载状态时
    /// </summary>
    public virtual void OnWeaponEnterOH()
    {
        
    }

    /// <summary>
    /// 当战技角色离开过载状态时
    /// </summary>
    public virtual void OnWeaponExitOH()
    {
        
    }

    #endregion
    #region LCaim激光指示线相关

    public virtual void OnUpdateAimLaserEnd(bool isAimLaserInfoCorrect, RaycastHit aimLaserInfo)
    {
        
    }  
    #endregion
}
