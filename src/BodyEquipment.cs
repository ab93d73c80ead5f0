/*
 * Handles a body-slot equipment piece. It forwards lifecycle, visibility, flash and sorting events
 * to an optional independent part and to up to two active abilities, the main one and an extra
 * one. Each LateUpdate it polls skill keys and sends press, hold and release to handlers chosen by
 * each ability's release type. The main and extra skills share one key-down flag and one
 * suspension flag. It also turns base projectile stats into current values: each is the base value
 * times player-wide rates and a one-shot ability modifier, clamped to the player's limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Projectile;
using Sirenix.OdinInspector;
using DG.Tweening;

/// <summary>
/// The main and extra abilities are optional and are null-checked before most calls. The key
/// handlers assume the ability they drive exists, because their callers check it first.
/// </summary>
public class BodyEquipment : Equipment
{
    [Header("BodyEquipment相关")]
    [Tooltip("可否改变朝向")] public bool CanTurnToward = true;

    [Tooltip("独立部件(若存在)")]
    public IndependentPartComp IndiePartObj;

    [Tooltip("装备的主动技能")] 
    public BasicBEActiveAb MyActiveAbility;

    [Tooltip("额外技能")] 
    public BasicBEActiveAb ExtraAbility; 

    [Tooltip("额外技能动画状态机")] 
    public Animator[] ExtraAbAnim; 
    
    /// <summary>
    /// Set to false by BanSkillReleaseByGo. It becomes true again only once LimitSkillReleaseGoList
    /// is empty.
    /// </summary>
    [HideInInspector]public bool CanReleaseSkillByGo = true;
    /// <summary>
    /// Entries can repeat, because BanSkillReleaseByGo adds without checking. Each
    /// RecoverSkillReleaseByGo removes one occurrence, so an object banned twice must be recovered
    /// twice before release is allowed again.
    /// </summary>
    [HideInInspector]public List<GameObject> LimitSkillReleaseGoList = new List<GameObject>();

    /// <summary>
    /// Copied from MyActiveAbility at spawn and used only for the main skill's dispatch. The extra
    /// skill reads its ability's release type on every call instead.
    /// </summary>
    [HideInInspector]public BasicBEActiveAb.TypeOfReleaseSkillAct ReleaseSkillActType;
    
    /// <summary>
    /// Shared by both skills. While it is true, a new press of either skill key is ignored.
    /// </summary>
    [HideInInspector]public bool IsSkillKeyDown;   //技能按键是否被按下了
    /// <summary>
    /// Set by SuspendMyActiveAbility and cleared by the next accepted press. While set, holds do
    /// nothing and a ComfirmReleaseOnKeyUp key-up does not release the skill.
    /// </summary>
    [HideInInspector]public bool SuspendedFlagInSkillKeyDown;   //在技能按下时技能流程被暂停的标志
    [HideInInspector]public bool IfSkillCostElec;
    [HideInInspector]public float SkillElecFixedCost;
    
    /// <summary>
    /// These three fields are working storage for the SyncIdleStateWithAnotherBE coroutine, which
    /// keeps them between its yields.
    /// </summary>
    protected string m_targetCName;
    protected Animator m_targetAnimator;
    protected bool m_targetAnimBool;
    
    /// <summary>
    /// IdleAnimSName and SwitchedIdleAnimSName name Animator states, which are restarted at time 0
    /// by the Recover methods and matched by ResetIdleStateByCurIdleState.
    /// </summary>
    protected string IdleAnimSName = "Idle";
    protected string SwitchedIdleAnimSName = "SwitchedIdle";
    protected string m_SwitchName = "Switch";
    protected string m_SwitchedStateName = "SwitchedState";
    protected string m_TargetOnceRelName = "OnceRelease";
    protected string m_CurOnceRelName = "OnceRelease";
    
    /// <summary>
    /// Button names queried through InputManager each frame. The main key is tested before the
    /// extra key, so if both change in the same frame only the main skill reacts.
    /// </summary>
    protected string MyBodyESkillKeyCode;
    protected string ExESkillKeyCode;
    [HideInInspector]public KeyCode ArmorSkillKeyCode = KeyCode.F;
    [HideInInspector]public KeyCode EngineSkillKeyCode = KeyCode.Space;
    [HideInInspector]public KeyCode ExArmorSkillKeyCode = KeyCode.F;
    [HideInInspector]public KeyCode ExEngineSkillKeyCode = KeyCode.Space;
    
    #region 整理后的新方法

    //====== 数据管理 ======
    //所有参数（血量与弹药除外）从外部修正，由绑定在装备上的类用私有且存于装备上的Cur+XX（如CurProDmg）命名来读取
    //动态参数（血量与弹药）存储在自己内部，通过自建接口动态修改
    #region 基础属性
    #region 属性初始值/初始计算值
    protected int OriProDmg;
    protected float OriProSpd;
    protected float OriProLifeTime;
    protected float OriProCritChance;
    protected float OriProHitForceV;
    protected float OriProHitTime;
    #endregion
    
    #region 临时区(计算时存储位置)
    protected float tempSkillCDTime;
    protected float tempSkillElecCost;
    protected float tempSkillEffectRate;

    /// <summary>
    /// The temp values hold the unclamped product so it can be compared with the player's limits
    /// before the Cur value is set.
    /// </summary>
    protected int tempProDmg;
    protected float tempProSpd;
    protected float tempProLifeTime;
    protected float tempProCritChance;
    protected float tempProHitForceV;
    protected float tempProHitTime;
    #endregion

    #region 最终值

    /// <summary>
    /// The Cur values are the final clamped projectile stats, refreshed only through
    /// UpdateProAllProp.
    /// </summary>
    [HideInInspector] public int CurProDmg;
    [HideInInspector] public float CurProSpd;
    [HideInInspector] public float CurProLifeTime;
    [HideInInspector] public float CurProCritChance;
    [HideInInspector] public float CurProHitForceV;
    [HideInInspector] public float CurProHitTime;
    #endregion
    #endregion
    
    #region 引入AAb系统新增参数
    /// <summary>
    /// The ability modifiers: three rates that multiply and default to 1, and a crit term that adds
    /// and defaults to 0. UpdateProAllProp resets them after use, so one GetPropRateFromAAbAct call
    /// affects a single recomputation.
    /// </summary>
    protected float DmgRateByAAb = 1f;
    protected float ProSpdRateByAAb = 1f;
    protected float CritChanceByAAb = 0; //*纯量化修正
    protected float HitBackRateByAAb = 1f;

    [HideInInspector] public Vector3 CurLaunchProVec = Vector3.right;
    #endregion

    /// <summary>
    /// Last level passed to UpdateAAbLvByStrength, which stores it after forwarding it to both
    /// abilities.
    /// </summary>
    [HideInInspector] public BasicBEActiveAb.LevelOfAAb CurAAbLevel;

    protected string PerPointAbUpDescStr;
    #endregion
    
    /// <summary>
    /// After base spawning, the independent part gets a partial setup, and the main ability's
    /// release type is cached for key dispatch.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        if (IndiePartObj)
        {
            // 这里只做部分初始化
            IndiePartObj.TheOriginalInit(this);
        }

        if (MyActiveAbility)
        {
            //获得技能的释放方式
            ReleaseSkillActType = MyActiveAbility.ReleaseSkillActType;
        }
        
    }

    /// <summary>
    /// Makes the independent part visible again after base despawn.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        if (IndiePartObj)
        {
            IndiePartObj.ToggleShow(true); //展示
        }
    }

    /// <summary>
    /// After the base pull, fills the story, ability and upgrade texts from GearData's common entry
    /// for eid.
    /// </summary>
    protected override void InitDescript(int eid)
    {
        //进行数据拉取至预设变量
        base.InitDescript(eid);

        CommonUIData relativeData;
        GearData.GetCommonData(eid, out relativeData);
        StoryInfo = relativeData.Description;
        AbilityInfo = relativeData.AbilityDescription;
        AbUpgradeInfo01 = relativeData.AbilityDescriptionUp1;
        AbUpgradeInfo02 = relativeData.AbilityDescriptionUp2;
        PerPointAbUpDescStr = relativeData.PerPointAbUpDesc;
    }

    

    /// <summary>
    /// Maps the facing to a sign, Right to 1 and Left to -1; any other value keeps 1. Every key in
    /// FollowGearProDict is flipped about the Y axis with that sign.
    /// </summary>
    public virtual void OnFlipBody(BasicAvatar.CharacterToward toward)
    {
        if (IndiePartObj)
            IndiePartObj.OnFlipBody(toward);

        int Move = 1;
        switch (toward)
        {
            case BasicAvatar.CharacterToward.Right:
                Move = 1;
                break;
            case BasicAvatar.CharacterToward.Left:
                Move = -1;
                break;
            default:
                break;
        }
        foreach (var kv in FollowGearProDict)
        {
            kv.Key.FlipProByYAxis(Move);
        }
    }
    
    /// <summary>
    /// Shows the independent part once the base equip handling is done.
    /// </summary>
    public override void OnBeEquiped(TypeOfEquipInstall actType)
    {
        base.OnBeEquiped(actType);
        if (IndiePartObj)
        {
            IndiePartObj.ToggleShow(true);
        }
    }

    /// <summary>
    /// After base unloading, resets the independent part and notifies both abilities that their
    /// body equipment was removed.
    /// </summary>
    public override void OnBeUnloaded(TypeOfEquipInstall actType)
    {
        base.OnBeUnloaded(actType);
        if (IndiePartObj)
        {
            IndiePartObj.OnMyBEUnloaded(); // 独立部件重置
        }
        if (MyActiveAbility)
        {
            MyActiveAbility.OnMyBodyEqBeUnload();
            
        }

        if (ExtraAbility)
        {
            ExtraAbility.OnMyBodyEqBeUnload();
        }
    }

    /// <summary>
    /// The order matters. Both abilities receive this equipment as their owner, then every
    /// ExtraAbAnim animator's event component is bound, then the part is readied, and only then is
    /// the player's current ability level pushed and the UI state box set up.
    /// </summary>
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
        //技能相关初始化
        if (MyActiveAbility)
        {
            MyActiveAbility.AssignRelativeObj<BodyEquipment>(this);
        }

        //额外技能相关初始化
        if (ExtraAbility)
        {
            ExtraAbility.AssignRelativeObj<BodyEquipment>(this);
        }

        // Every element of ExtraAbAnim must carry a CommonEqSkillAnimEvent component; otherwise
        // GetComponent returns null and InitData throws.
        for (int i = 0; i < ExtraAbAnim.Length; i++)
        {
            ExtraAbAnim[i].GetComponent<CommonEqSkillAnimEvent>().InitData(this);
        }
        
        if (IndiePartObj)
        {
            IndiePartObj.ReadyToWork();
        }

        UpdateAllProperty();

        UpdateAAbLvByStrength(RelativePlayer.CurAAbLevel);
        UIManager.UIMInstance.AAbStateBoxMng.InitAbStateBox();
    }

    /// <summary>
    /// Puts the independent part in its locked state and tells both abilities that the player
    /// entered the machine lab.
    /// </summary>
    public override void OnEnterMachineLab()
    {
        base.OnEnterMachineLab();
        if (IndiePartObj)
        {
            IndiePartObj.SetLockedState();
        }

        if (MyActiveAbility)
        {
            MyActiveAbility.OnPlayerEnterMachineLab();
        }

        if (ExtraAbility)
        {
            ExtraAbility.OnPlayerEnterMachineLab();
        }
    }

    /// <summary>
    /// Only forwards the room exit to the abilities; the base method is not called here.
    /// </summary>
    public override void OnPlayerLeaveCurRoom()
    {
        if (MyActiveAbility)
        {
            MyActiveAbility.OnPlayerLeaveCurRoom();
        }

        if (ExtraAbility)
        {
            ExtraAbility.OnPlayerLeaveCurRoom();
        }
    }
    public void UpdateAllProperty()
    {
        
    }

    protected override void Update()
    {
        base.Update();
    }
    
    /// <summary>
    /// Skill input is polled only when the equipment is not locked, the game is in fight mode, no
    /// UI module is open and the game state is Ongoing. Any failed check returns before polling.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
        
        switch (TotalState)
        {
            case EquipmentState.Locked:
                return;
        }

        if (MainLevelScene.Instance.GameActionMode !=
            MainLevelScene.ActionModeOfGame.FightMode)
        {
            return;
        }

        if (UIManager.UIMInstance.CurUITotalModule !=
            UIManager.TotalModuleOfUI.Null)
        {
            return;
        }

        if (MainLevelScene.Instance.GameState !=
            MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        // Press, hold and release are tested in this order within one frame. On the frame a key
        // goes down, the hold handler therefore runs right after the press handler.
        if (MyActiveAbility || ExtraAbility)
        {
            //当角色的行动允许状态为None时，响应技能输入指令
            if (RelativePlayer.PlayerTotalActPermitState == Player.PlayerTotalActPermit.Free)
            {
                //当玩家按下了技能键
                KeyAction_PressSkillKey();
                //当玩家保持按下技能键
                KeyAction_SkillKeyKeepDown();
                KeyAction_SkillKeyUp();
            }
        }
    }
    
    #region 当按住了指定技能键
    /// <summary>
    /// 当按下了指定技能键 
    /// </summary>
    protected void KeyAction_PressSkillKey()
    {
        if (InputManager.GetButtonDown(MyBodyESkillKeyCode) && MyActiveAbility)
        {
            //技能正在使用中就不再响应使用
            if (IsSkillKeyDown) return;
            
            KeyFunc_PressSkillKey();    //按下了技能键
        }
        else if (InputManager.GetButtonDown(ExESkillKeyCode))
        {
            if (!ExtraAbility) return;
            
            //技能正在使用中就不再响应使用
            if (IsSkillKeyDown) return;
            
            KeyFunc_ExSkillKeyPress();  //按下了额外技能键
        }
    }

    /// <summary>
    /// 当按住了指定技能键1
    /// </summary>
    protected void KeyAction_SkillKeyKeepDown()
    {
        if (InputManager.GetButton(MyBodyESkillKeyCode))
        {
            if (!MyActiveAbility) return;
            
            KeyFunc_SkillKeyKeepDown();
        }
        else if (InputManager.GetButton(ExESkillKeyCode))
        {
            if (!ExtraAbility) return;
            
            KeyFunc_ExSkillKeyKeepDown();
        }
    }
    
    /// <summary>
    /// Main key-up is handled only if an accepted press set IsSkillKeyDown. Extra key-up has no
    /// such check.
    /// </summary>
    protected void KeyAction_SkillKeyUp()
    {
        if (InputManager.GetButtonUp(MyBodyESkillKeyCode) && MyActiveAbility)
        {
            //没按下就不响应
            if (!IsSkillKeyDown) return;
            
            KeyFunc_SkillKeyUp();
        }
        else if (InputManager.GetButtonUp(ExESkillKeyCode))
        {
            if (!ExtraAbility) return;
            
            KeyFunc_ExSkillKeyUp();
        }

    }

    /// <summary>
    /// The conditions are checked first; a failure shows the disabled-skill tip for this equipment
    /// type and leaves the key flags unchanged. OnceRelease and EndSkillOnKeyUp start the skill at
    /// once. ComfirmReleaseOnKeyUp only shows the HUD and waits for key-up to release.
    /// </summary>
    protected void KeyFunc_PressSkillKey()
    {
        MyActiveAbility.CheckAAbExeCondition(); //一按下按键就检测条件
        
        if(!MyActiveAbility.CanReleaseSkill)
        {
            if (RelativePlayer)
            {
                //装备至少有一个才允许
                UIManager.ToggleSkillDisAnimTip(TypeOfEquipment);
            }
            
            return;
        }
        IsSkillKeyDown = true;
        SuspendedFlagInSkillKeyDown = false;
        switch (ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.OnceRelease:
                ReadyToReleaseSkill();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
                KeyFunc_OnPressDownSkillKey();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                ReadyToReleaseSkill();
                break;
        }
    }

    /// <summary>
    /// Re-checks the conditions every held frame. If they fail mid-hold, the HUD stops updating,
    /// but IsSkillKeyDown stays as the press left it.
    /// </summary>
    protected void KeyFunc_SkillKeyKeepDown()
    {
        MyActiveAbility.CheckAAbExeCondition(); //一长按就检测条件
        if(!MyActiveAbility.CanReleaseSkill) return;
        if (SuspendedFlagInSkillKeyDown) return; //在流程中的流程中被暂停就不响应任何技能操作
        IsSkillKeyDown = true;
        
        switch (ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                KeyFunc_FromPressUntilReleaseKey();
                break;
        }
    }
    
    /// <summary>
    /// ComfirmReleaseOnKeyUp closes the HUD, re-checks the conditions and releases unless the flow
    /// was suspended. EndSkillOnKeyUp ends the skill only while it is InReleasing. OnceRelease only
    /// clears the key flag.
    /// </summary>
    protected void KeyFunc_SkillKeyUp()
    {
        IsSkillKeyDown = false;
        switch (ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
                MyActiveAbility.CloseSkillHUD();
                MyActiveAbility.CheckAAbExeCondition(); //松开技能键后检测条件并实行技能 
                if (MyActiveAbility.CanReleaseSkill && !SuspendedFlagInSkillKeyDown) 
                    ReadyToReleaseSkill();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                if (MyActiveAbility.SkillReleaseState == BasicBEActiveAb.StateOfSkillRelease.InReleasing)
                    MyActiveAbility.EnterSkillEndByOutside();
                break;
        }
    }

    /// <summary>
    /// Mirrors KeyFunc_PressSkillKey for the extra skill, except that its release type is read from
    /// ExtraAbility on each call.
    /// </summary>
    protected void KeyFunc_ExSkillKeyPress()
    {
        ExtraAbility.CheckAAbExeCondition(); //一按下按键就检测条件
        if(!ExtraAbility.CanReleaseSkill)
        {
            if (RelativePlayer)
            {
                Debug.Log("此处处理UI上相应的CD状态提示");
            }
            
            return;
        }
        IsSkillKeyDown = true;
        SuspendedFlagInSkillKeyDown = false;
        switch (ExtraAbility.ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.OnceRelease:
                ReadyToReleaseExSkill();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
                KeyFunc_OnPressDownExSkillKey();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                ReadyToReleaseExSkill();
                break;
        }
    }

    /// <summary>
    /// Extra-skill counterpart of KeyFunc_SkillKeyKeepDown: it refreshes the HUD each held frame
    /// unless conditions fail or the flow is suspended.
    /// </summary>
    protected void KeyFunc_ExSkillKeyKeepDown()
    {
        ExtraAbility.CheckAAbExeCondition(); //一长按就检测条件
        if (!ExtraAbility.CanReleaseSkill) return; 
        if (SuspendedFlagInSkillKeyDown) return;    //在流程中的流程中被暂停就不响应任何技能操作
        IsSkillKeyDown = true;
        
        switch (ExtraAbility.ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                KeyFunc_FromPressUntilReleaseExKey();
                break;
        }
    }
    
    /// <summary>
    /// Carries its own ExtraAbility check, because SuspendMyActiveAbility calls it directly.
    /// </summary>
    protected void KeyFunc_ExSkillKeyUp()
    {
        if(!ExtraAbility) return;
        
        IsSkillKeyDown = false;
        switch (ExtraAbility.ReleaseSkillActType)
        {
            case BasicBEActiveAb.TypeOfReleaseSkillAct.ComfirmReleaseOnKeyUp:
                ExtraAbility.CloseSkillHUD();
                ExtraAbility.CheckAAbExeCondition(); //松开技能键后检测条件并实行技能 
                if(ExtraAbility.CanReleaseSkill && !SuspendedFlagInSkillKeyDown)
                    ReadyToReleaseExSkill();
                break;
            
            case BasicBEActiveAb.TypeOfReleaseSkillAct.EndSkillOnKeyUp:
                if (ExtraAbility.SkillReleaseState == BasicBEActiveAb.StateOfSkillRelease.InReleasing)
                    ExtraAbility.EnterSkillEndByOutside();
                break;
        }
    }
    #endregion
    
    /// <summary>
    /// Overridable entry that actually starts the main skill. The press and key-up handlers route
    /// through it.
    /// </summary>
    public virtual void ReadyToReleaseSkill()
    {
        if (MyActiveAbility == null) return;
        MyActiveAbility.ReadyToExeAAb();
    }

    protected virtual void KeyFunc_OnPressDownSkillKey()
    {
        MyActiveAbility.ShowSkillHUD();
    }

    protected virtual void KeyFunc_FromPressUntilReleaseKey()
    {
        MyActiveAbility.UpdateSkillHUD();
    }

    public virtual void ReadyToReleaseExSkill()
    {
        if (ExtraAbility == null) return;
        ExtraAbility.ReadyToExeAAb();
    }

    protected virtual void KeyFunc_OnPressDownExSkillKey()
    {
        ExtraAbility.ShowSkillHUD();
    }

    protected virtual void KeyFunc_FromPressUntilReleaseExKey()
    {
        ExtraAbility.UpdateSkillHUD();
    }

    //指令：播放身体部件指定动作
    public void PlayBodyTargetStateAnim(string stateName, float process)
    {
        EquipmentAnim.Play(stateName,0,process);
    }

    //指令：播放微控部件指定动作
    public void IndiePartPlayWorkStateAnim(string stateName)
    {
        if (IndiePartObj == null) return;
        IndiePartObj.ExecuteWorkByAnim(stateName);
    }

    //指令：身体部件恢复默认待机
    public void RecoverBodyAnimStateToIdle()
    {
        EquipmentAnim.Play(IdleAnimSName,0,0f);
    }

    public void RecoverBodyAnimStateToSwitchedIdle()
    {
        EquipmentAnim.Play(SwitchedIdleAnimSName,0,0f);
    }
    
    //指令：微控部件恢复默认待机
    public void RecoverIndiePAnimStateToIdle()
    {
        if (IndiePartObj == null) return;
    }
    
    //按照装备当前的待机状态来重置待机状态
    public void ResetIdleStateByCurIdleState()
    {
        if (AnimStateInfo.IsName(IdleAnimSName))
        {
            RecoverBodyAnimStateToIdle();
        }else if (AnimStateInfo.IsName(SwitchedIdleAnimSName))
        {
            RecoverBodyAnimStateToSwitchedIdle();
        }
    }

    /// <summary>
    /// Must run as a coroutine. It picks the other body piece's animator, Engine for an Armor and
    /// Armor for an Engine. One frame later it raises EnterLocked on both, and the next frame it
    /// lowers it, giving a one-frame pulse that both animators see together. For any other
    /// equipment type, m_targetAnimator keeps its previous value.
    /// </summary>
    public IEnumerator SyncIdleStateWithAnotherBE()
    {
        m_targetCName = "EnterLocked";
        m_targetAnimBool = true;
        switch (TypeOfEquipment)
        {
            case EquipmentType.Armor:
                m_targetAnimator = RelativePlayer.m_EngineAnim;
                break;
            case EquipmentType.Engine:
                m_targetAnimator = RelativePlayer.m_ArmorAnim;
                break;
        }
        yield return null;
        EquipmentAnim.SetBool(m_targetCName,m_targetAnimBool);
        m_targetAnimator.SetBool(m_targetCName,m_targetAnimBool);

        yield return null;
        EquipmentAnim.SetBool(m_targetCName,!m_targetAnimBool);
        m_targetAnimator.SetBool(m_targetCName,!m_targetAnimBool);
    }

    public void SetTargetAnimBool(string name,bool toggle)
    {
        EquipmentAnim.SetBool(name,toggle);
    }
    
    public void SetIndiePartTargetAnimBool(string name, bool toggle)
    {
        if (IndiePartObj == null) return;
        IndiePartObj.MyAnimator.SetBool(name,toggle);
    }
    
    public void SetTargetAnimTrigger(string name)
    {
        EquipmentAnim.SetTrigger(name);
    }
    
    public void SetIndiePartTargetAnimTrigger(string name)
    {
        if (IndiePartObj == null) return;
        IndiePartObj.MyAnimator.SetTrigger(name);
    }
    
    public void ResetTargetAnimTrigger(string name)
    {
        EquipmentAnim.ResetTrigger(name);
    }

    /// <summary>
    /// controllerIndex must be a valid index into ExtraAbAnim.
    /// </summary>
    public void PlayExtraAnim(int controllerIndex, string clipName)
    {
        ExtraAbAnim[controllerIndex].Play(clipName);
    }
    
    //暂时挂起技能流程的方法
    public void SuspendMyActiveAbility()
    {
        //如果正按着技能 则打一个标记
        if (IsSkillKeyDown)
        {
            SuspendedFlagInSkillKeyDown = true;
            KeyFunc_SkillKeyUp();
            KeyFunc_ExSkillKeyUp();
        }

        if (MyActiveAbility)
        {
            MyActiveAbility.SuspendAbility();
        }

        if (ExtraAbility)
        {
            ExtraAbility.SuspendAbility();
        }
    }

    //在hijack等状态下 为了机制顺畅 在禁区检测先检测一次是否可以使用技能
    public void CheckAAbExeCondition()
    {
        if (MyActiveAbility)
            MyActiveAbility.CheckAAbExeCondition();
        if (ExtraAbility)
            ExtraAbility.CheckAAbExeCondition();
    }

    public virtual void BanSkillReleaseByGo(GameObject go)
    {
        CanReleaseSkillByGo = false;
        LimitSkillReleaseGoList.Add(go);
    }

    public virtual void RecoverSkillReleaseByGo(GameObject go)
    {
        if (LimitSkillReleaseGoList.Contains(go)) LimitSkillReleaseGoList.Remove(go);
        if (LimitSkillReleaseGoList.Count == 0) CanReleaseSkillByGo = true;
        else CanReleaseSkillByGo = false;
    }

    #region 更新自我数据部分
    /// <summary>
    /// All six stats are recomputed with the current ability modifiers, which are then reset to
    /// neutral. To take effect, GetPropRateFromAAbAct must come before this call.
    /// </summary>
    protected void UpdateProAllProp()
    {
        UpdateProDmg();
        UpdateProSpd();
        UpdateProLifeTime();
        UpdateProCritChance();
        UpdateProHitForceV();
        UpdateProHitTime();
        
        RecoverPropRateByAAb();
    }

    /// <summary>
    /// Stores the launch action's modifiers until the next UpdateProAllProp consumes and resets
    /// them.
    /// </summary>
    public void GetPropRateFromAAbAct(AbActBodyEqLaunchPro act)
    {
        DmgRateByAAb = act.DmgRateByAAb;
        ProSpdRateByAAb = act.ProSpdRateByAAb;
        CritChanceByAAb = act.CritChanceByAAb;
        HitBackRateByAAb = act.HitBackRateByAAb;
    }

    protected void RecoverPropRateByAAb()
    {
        DmgRateByAAb = 1f;
        ProSpdRateByAAb = 1f;
        CritChanceByAAb = 0;
        HitBackRateByAAb = 1f;
    }

    /// <summary>
    /// For example, base 10 with a global rate of 1.25 and an ability rate of 1 gives 12.5.
    /// Mathf.RoundToInt rounds halves to even, so this becomes 12, which is then clamped to the
    /// player's damage limits.
    /// </summary>
    protected void UpdateProDmg()
    {
        tempProDmg = Mathf.RoundToInt(OriProDmg * RelativePlayer.GlobalDamageRate * DmgRateByAAb); //根据玩家强化情况修正（全局攻击力修正=所有数值执行"乘"的加法）
        //检测数值的合法性
        if (tempProDmg > RelativePlayer.DamageValueUpperLim)
            CurProDmg = RelativePlayer.DamageValueUpperLim;
        else if (tempProDmg < RelativePlayer.DamageValueLowerLim)
            CurProDmg = RelativePlayer.DamageValueLowerLim;
        else
            CurProDmg = tempProDmg;
    }

    /// <summary>
    /// For example, base 8 with a global rate of 1.5 and an ability rate of 1.2 gives 14.4 before
    /// clamping to the player's speed limits.
    /// </summary>
    protected void UpdateProSpd()
    {
        tempProSpd = OriProSpd * RelativePlayer.GlobalProSpdRate * ProSpdRateByAAb; //根据玩家强化情况修正（全局攻击力修正=所有数值执行"乘"的加法）
        //检测数值的合法性
        if (tempProSpd > RelativePlayer.ProSpdUpperLim)
            CurProSpd = RelativePlayer.ProSpdUpperLim;
        else if (tempProSpd < RelativePlayer.ProSpdLowerLim)
            CurProSpd = RelativePlayer.ProSpdLowerLim;
        else
            CurProSpd = tempProSpd;
    }

    /// <summary>
    /// Copied unchanged; neither player rates nor ability modifiers apply.
    /// </summary>
    protected void UpdateProLifeTime()
    {
        CurProLifeTime = OriProLifeTime; //根据玩家强化情况修正（无，目前基础伤难改数值大小）
    }

    /// <summary>
    /// Crit terms add rather than multiply. For example, 0.35 base plus 0.1 global plus 0.05 from
    /// the ability gives 0.5, which is then clamped.
    /// </summary>
    protected void UpdateProCritChance()
    {
        tempProCritChance = OriProCritChance + RelativePlayer.GlobalCritChanceDeltaValue + CritChanceByAAb; //样式为35%：0.35 //* 暂给AAb以纯加法影响 
        //检测数值的合法性
        if (tempProCritChance > RelativePlayer.CritChanceUpperLim)
            CurProCritChance = RelativePlayer.CritChanceUpperLim;
        else if (tempProCritChance < RelativePlayer.CritChanceLowerLim)
            CurProCritChance = RelativePlayer.CritChanceLowerLim;
        else
            CurProCritChance = tempProCritChance;
    }

    /// <summary>
    /// Both knockback stats, force here and time below, are scaled by the same HitBackRateByAAb.
    /// </summary>
    protected void UpdateProHitForceV()
    {
        tempProHitForceV = OriProHitForceV * RelativePlayer.GlobalHitForceRate * HitBackRateByAAb; //根据玩家强化情况修正（全局攻击力修正=所有数值执行"乘"的加法）
        //检测数值的合法性
        if (tempProHitForceV > RelativePlayer.HitForceUpperLim)
            CurProHitForceV = RelativePlayer.HitForceUpperLim;
        else if (tempProHitForceV < RelativePlayer.HitForceLowerLim)
            CurProHitForceV = RelativePlayer.HitForceLowerLim;
        else
            CurProHitForceV = tempProHitForceV;
    }

    protected void UpdateProHitTime()
    {
        tempProHitTime = OriProHitTime * RelativePlayer.GlobalHitTimeRate * HitBackRateByAAb; //根据玩家强化情况修正（全局攻击力修正=所有数值执行"乘"的加法）
        //检测数值的合法性
        if (tempProHitTime > RelativePlayer.HitTimeUpperLim)
            CurProHitTime = RelativePlayer.HitTimeUpperLim;
        else if (tempProHitTime < RelativePlayer.HitTimeLowerLim)
            CurProHitTime = RelativePlayer.HitTimeLowerLim;
        else
            CurProHitTime = tempProHitTime;
    }
    #endregion

    #region 快捷函数
    /// <summary>
    /// Vector3.Angle gives an unsigned angle from 0 to 180, so the z of the cross product chooses
    /// the turn direction. For example, with right at (1,0,0) and vec at (0,1,0), the angle is 90
    /// and z is 1, so the z rotation grows by 90. The rotation is rebuilt from z alone, which drops
    /// any x or y tilt.
    /// </summary>
    public void GeneralCorrectProVec(BasicProjectile pro, Vector3 vec)
    {
        float angle = Vector3.Angle(pro.transform.right, vec);

        //-----弹道纠正-------
        if (Vector3.Cross(pro.transform.right, vec).z > 0)
        {
            pro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, pro.transform.eulerAngles.z + angle));
        }
        else
        {
            pro.transform.rotation = Quaternion.Euler(new Vector3(0, 0, pro.transform.eulerAngles.z - angle));
        }
        //------------------
    }
    
    /// <summary>
    /// An offset of 1 degree or less gives no spread. Larger offsets pick a uniform angle in
    /// [-offset, offset] and rotate the normalized oriVec about z before aiming; for example, an
    /// offset of 10 can turn the shot up to 10 degrees either way.
    /// </summary>
    public void GeneralAccuracyCheck(BasicProjectile pro, Vector3 oriVec, float offsetAngle)
    {
        //如果不需要散射 则直接返回
        if (!pro.NeedToCorrectToward) return;

        //如果这个散射角度很小 则不偏移 单位为度
        float randomAngle;
        if (offsetAngle <= 1)
        {
            randomAngle = 0;
        }
        else
        {
            randomAngle = UnityEngine.Random.Range(-offsetAngle, offsetAngle);
        }
        //扇形弹幕来进行一定的偏移
        Vector3 vector =
            Quaternion.Euler(0, 0, randomAngle) //绕Z轴旋转randomAngle度
            * oriVec.normalized;

        GeneralCorrectProVec(pro, vector);//使hit-startpos 转向 比如一般战斗用的指向性伤害 来自弹幕Launcher的调用
    }
    #endregion

    /// <summary>
    /// Replaces all six base stats and immediately recomputes the current values.
    /// </summary>
    public virtual void UpdateProPropByOutside(int dmg, float spd, float lifeTime, float critChance, float hitForce, float hitTime)
    {
        OriProDmg = dmg;
        OriProSpd = spd;
        OriProLifeTime = lifeTime;
        OriProCritChance = critChance;
        OriProHitForceV = hitForce;
        OriProHitTime = hitTime;
        UpdateProAllProp();
    }

    #region 力量状态下的增幅更新
    /// <summary>
    /// Forwards the level to both abilities before recording it in CurAAbLevel.
    /// </summary>
    public virtual void UpdateAAbLvByStrength(BasicBEActiveAb.LevelOfAAb lv)
    {
        if (MyActiveAbility)
            MyActiveAbility.UpdateAAbLvByAAbStrength(lv);
        
        if (ExtraAbility)
            ExtraAbility.UpdateAAbLvByAAbStrength(lv);

        CurAAbLevel = lv;
    }
    #endregion
    
    #region 法线闪烁相关
    /// <summary>
    /// This and the following flash overrides run the base flash first, then mirror it on the
    /// independent part's renderer.
    /// </summary>
    public override void ColorFlashOnHitted()
    {
        base.ColorFlashOnHitted();
        if(IndiePartObj) IndiePartObj.SpriteCR.Z_StartFlashColorByHitted();
    }

    public override void ToggleShutdownFlash(bool toggle)
    {
        base.ToggleShutdownFlash(toggle);

        if (IndiePartObj)
        {
            switch (toggle)
            {
                case true:
                    IndiePartObj.SpriteCR.Z_StartContinueShutDownFlash();
                    break;
                case false:
                    IndiePartObj.SpriteCR.Z_StopShutDownFlash();
                    break;
            }
        }
    }

    public override void ToggleUnstoppableFlash(bool toggle)
    {
        base.ToggleUnstoppableFlash(toggle);
        
        if (IndiePartObj)
        {
            switch (toggle)
            {
                case true:
                    IndiePartObj.SpriteCR.Z_StartUnstoppableOLFlash();
                    break;
                case false:
                    IndiePartObj.SpriteCR.Z_StopUnstoppableOLFlash();
                    break;
            }
        }
    }

    public override void StartPureColorKeepFlash(Color c)
    {
        base.StartPureColorKeepFlash(c);
        
        if(IndiePartObj)
            IndiePartObj.SpriteCR.Z_StartKeepPureColorFlashing(c);
    }

    public override void StopPureColorKeepFlash()
    {
        base.StopPureColorKeepFlash();
        
        if(IndiePartObj)
            IndiePartObj.SpriteCR.Z_StopPureColorFlashing();
    }
    #endregion

    #region 坐标渐变切换相关
    /// <summary>
    /// TurnAlpha with time 0 sets the part's alpha at once; the timed overloads below fade it over
    /// the given time instead.
    /// </summary>
    public override void ShowEquip()
    {
        base.ShowEquip();
        if (IndiePartObj)
        {
            IndiePartObj.TurnAlpha(1f,0f);
        }
    }

    public override void HideEquip()
    {
        base.HideEquip();
        if (IndiePartObj)
        {
            IndiePartObj.TurnAlpha(0f,0f);
        }
    }

    public override void ShowEquip(float time)
    {
        base.ShowEquip(time);
        if (IndiePartObj)
        {
            IndiePartObj.TurnAlpha(1f,time);
        }
    }


    public override void HideEquip(float time)
    {
        base.HideEquip(time);
        if (IndiePartObj)
        {
            IndiePartObj.TurnAlpha(0f,time);
        }
    }
    #endregion

    #region 触发机关相关
    /// <summary>
    /// Starts the independent part's work animation in response to a weapon attack.
    /// </summary>
    public virtual void TriggerIndePartFireFunc()
    {
        if (IndiePartObj)
        {
            IndiePartObj.TriggerWorkAnimByWeaponAtk();
        }
    }
    #endregion

    /// <summary>
    /// Hides the independent part after the base hide.
    /// </summary>
    public override void BeHidden(int actionType)
    {
        base.BeHidden(actionType);
        if(IndiePartObj)
            IndiePartObj.ToggleShow(false);
    }

    #region 排序层级修改
    /// <summary>
    /// The independent part is sorted one above the body's order, so it draws in front within the
    /// same sorting layer. For example, a base order of 5 puts the part at 6.
    /// </summary>
    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        base.UpdateSpriteRenderSort(orderinlayer);
        if (IndiePartObj)
            IndiePartObj.MySpriteRenderer.sortingOrder = orderinlayer + 1;
    }

    public override void UpdateERenderSort(int baseSpriteSort)
    {
        base.UpdateERenderSort(baseSpriteSort);
        if (IndiePartObj)
            IndiePartObj.MySpriteRenderer.sortingOrder = baseSpriteSort + 1;
    }
    #endregion

    /// <summary>
    /// Returns the main ability's CDRate, or 0 when there is no main ability.
    /// </summary>
    public float GetActiveAbilityCDRate()
    {
        return MyActiveAbility ? MyActiveAbility.CDRate : 0f;
    }
}
