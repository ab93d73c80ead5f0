/*
 * Runs one active ability of a body equipment piece as a release state machine. A release request
 * first checks the owner's permission, cooldown, electricity and extra conditions. It then spends
 * electricity, bans owner controls keyed by this GameObject, and plays animations and sounds.
 * Animation callbacks end the body part of the skill, which lifts those bans, starts cooldown and
 * moves to InExtraSkillLogic; the state returns to NotWorking only once the configured logic-end
 * checks pass, and these are checked again when a summoned automaton is called back. Transforming
 * skills move SwitchAnimState through Origin, PositiveSwitch, SwitchedState and NegativeSwitch,
 * swapping which buff list is active and which animation names the next release uses.
 */
using System.Collections.Generic;
using Pixeye.Unity;
using UnityEngine;

public class BasicBEActiveAb : BasicAbility
{
    /// <summary>
    /// 技能释放操作类型
    /// </summary>
    public enum TypeOfReleaseSkillAct
    {
        OnceRelease,
        ComfirmReleaseOnKeyUp,
        EndSkillOnKeyUp,
    }
    /// <summary>
    /// 技能状态机状态
    /// </summary>
    public enum StateOfSkillRelease
    {
        NotWorking, //能量应该在除了本状态的任一状态上限制或恢复
        InReleasing,
        InExtraSkillLogic,//结束了 【身体 动画逻辑】 但还没有【完成部分或全部额外逻辑(比如等生成的子弹命中了，或等武器重新组装为原始状态)】
    }/// <summary>
     /// 技能逻辑结束判定 类型
     /// </summary>
    public enum TypeOfSkillLogicEnd
    {
        OnFinishAnim,
        Custom
    }
    /// <summary>
    /// 技能动画状态机状态
    /// </summary>
    public enum StateOfSwitchAnim
    {
        /// <summary>
        /// Cycle driven by animation callbacks: Origin goes to PositiveSwitch on
        /// OnEnterPositiveSwitchAnim, then to SwitchedState on OnExitPositiveSwitchAnim, then to
        /// NegativeSwitch on OnEnterNegativeSwitchAnim, and back to Origin on
        /// OnExitNegativeSwitchAnim.
        /// </summary>
        Origin,
        PositiveSwitch,
        SwitchedState,
        NegativeSwitch
    }
    /// <summary>
    /// 技能等级
    /// </summary>
    public enum LevelOfAAb
    {
        /// <summary>
        /// The explicit values 1 to 3 are the cases UpdateAAbLvByAAbStrength switches on; any other
        /// value runs no level hook.
        /// </summary>
        Lv1 = 1,
        Lv2 = 2,
        Lv3 = 3
    }

    [Foldout("技能释放相关选项", true)]
    [Header("技能释放相关选项")]

    [Tooltip("技能释放操作类型")]
    public TypeOfReleaseSkillAct ReleaseSkillActType;

    /// <summary>
    /// When false, fire is banned in ExecuteActiveAb and recovered in GeneralFuncOnSkillEnd; both
    /// steps read this same flag, so changing it mid-skill would leave the pair unmatched.
    /// </summary>
    [Tooltip("释放技能时可否武器攻击")]
    public bool CanAtkWhenSkill = true;

    /// <summary>
    /// On release the body turns Right or Left to follow AimDirToward; any other aim direction
    /// leaves the facing unchanged.
    /// </summary>
    [Tooltip("释放技能时是否需要身体面向鼠标瞄准方向")]
    public bool IfBodyTowardAimVecOnSkill;
    [Tooltip("释放技能时是否可旋转武器")]
    public bool CanRotWWhenSkill = true;
    [Tooltip("释放技能时是否可翻转身体")]
    public bool CanFlipBodyWhenSkill = true;
    [Tooltip("释放技能时可否移动")]
    public bool CanWalkInSkill = true;

    /// <summary>
    /// The buff is created only if none is held, and it is removed at skill end, so repeated
    /// releases never stack a second one.
    /// </summary>
    [Tooltip("技能释放过程中是否不可阻挡")]
    public bool IfUnstoppableWhenSkill;
    [Foldout("技能释放相关选项", false)]

    [Tooltip("技能释放过程中是否无敌")]
    public bool IfInvincWhenSkill;
    /// <summary>
    /// Extra abilities skip TriggerOnReleaseSkillPAb and never write their release type into the
    /// body equipment.
    /// </summary>
    [Tooltip("是否为额外型技能，该类技能不触发以触发技能为条件的被动")]
    public bool IsExtraAbility;
    /// <summary>
    /// The exact buff instances are kept so GeneralFuncOnSkillEnd can remove those same instances;
    /// null means none is currently held.
    /// </summary>
    protected Buff UnstopBuffWhenSkill;
    protected Buff InvincBuffWhenSkill;

    //基础
    [Foldout("基础相关", true)]

    public StateOfSkillRelease SkillReleaseState = StateOfSkillRelease.NotWorking;
    /// <summary>
    /// -1 selects the named body and independent-part states; any other index plays
    /// ExtraExeClipName through PlayExtraAnim on release, and ExtraIdleClipName when the animation
    /// ends in Origin.
    /// </summary>
    [Tooltip("额外技能对应的动画状态机序号")]
    public int ExtraAnimIndex = -1;
    [Tooltip("额外技能对应动画切片名")]
    public string ExtraExeClipName = "";
    [Tooltip("额外技能对应待机动画名")]
    public string ExtraIdleClipName = "Idle";

    [Tooltip("技能释放 身体动画状态名")]
    public string SkillBodyAnimStateName;
    [Tooltip("技能释放 独立部件动画状态名")]
    public string IndiePSkillStateName;

    /// <summary>
    /// Each action is marked as a main action and initialised with this ability in
    /// AssignRelativeObj, and is told SuspendAction when the skill is cut off while InReleasing.
    /// </summary>
    [Tooltip("技能所有行为")]
    public List<BasicAbAction> AllAbActList;
    /// <summary>
    /// When set, EnterSkillEndByOutside runs this action instead of calling OnEndSkillReleaseAnim
    /// directly.
    /// </summary>
    [Tooltip("在技能被外界操作中止时，转置动画的act(非必有)")]
    public Act_BodyEqPlayTargetAnim PlayEndAnimActByOutSide;
    [Tooltip("显示技能范围指示的act(非必有)")]
    public AbActShowSkillAreaHUD ShowSkillAreaAbAct;//注意:技能范围相关的逻辑部分 还需要其他动作提供
    /// <summary>
    /// Lets UpdateSkillHUD show the area once rather than re-running the show action every update;
    /// CloseSkillHUD clears it.
    /// </summary>
    protected bool HasShownSkillArea;

    /// <summary>
    /// Every condition must pass for ReleaseExtraCond to be true; an empty list counts as passing
    /// because 0 equals Count 0.
    /// </summary>
    [Tooltip("执行该技能所需的额外条件(从各action上拉来)")]
    public List<AbActCondt.AbActCondition> ExtraCondition = new List<AbActCondt.AbActCondition>();
    [HideInInspector] public bool ReleaseExtraCond = true;

    /// <summary>
    /// Recomputed by CheckAAbExeCondition and read straight after it in ReadyToExeAAb.
    /// </summary>
    [Foldout("基础相关", false)]
    public bool CanReleaseSkill = true;
    //技能结束逻辑判定
    [Header("判定技能逻辑结束相关")]
    [Tooltip("需要没有该技能召唤出的仍存活的无人机")]
    public bool LogicEnd_NeedNoAliveAm;
    /// <summary>
    /// With this set, the skill leaves InExtraSkillLogic only when the body equipment has an
    /// independent part that is in Idle.
    /// </summary>
    [Tooltip("需要独立部件不为工作状态")]
    public bool LogicEnd_IndiePartIdleState;

    //音效
    [Header("音效")]
    [Tooltip("身体部位音效")]
    public GameObject BodySFXPre;
    [Tooltip("独立部件音效")]
    public GameObject IndiePartSFXPre;
    /// <summary>
    /// Kept so GeneralFuncOnSkillEnd can stop and despawn the sounds started at release, then clear
    /// them.
    /// </summary>
    protected SoundEffectObj BodySFX;
    protected SoundEffectObj IndiePartSFX;

    /// <summary>
    /// Set by SyncArmorAndEngineAnimWithIdle at skill end and stopped by the next ExecuteActiveAb,
    /// so only one sync coroutine runs at a time.
    /// </summary>
    protected Coroutine syncIdleAnimCoro = null;

    //变形类
    [Foldout("变形类相关", true)]
    //基础
    [Header("基础")]

    [Tooltip("正向变形动画状态名")]
    public string PosSwitchAnimStateName;
    [Tooltip("反向变形动画状态名")]
    public string NegSwitchAnimStateName;
    [Tooltip("独立部件正向变形动画名")]
    public string IndiePartPosSwitchAnimSName;
    [Tooltip("独立部件反向变形动画名")]
    public string IndiePartNegSwitchAnimSName;
    /// <summary>
    /// Read by OnEndSkillReleaseAnim, AnimStateResetOnSuspended, ReplaceBodySwitchAnimSName and
    /// TotalFailureAbility to choose the animation branch.
    /// </summary>
    [HideInInspector] public StateOfSwitchAnim SwitchAnimState = StateOfSwitchAnim.Origin;

    /// <summary>
    /// Executed once in AssignRelativeObj, failed on entering the switched state and executed again
    /// on leaving it, so only one of the two lists is active at a time.
    /// </summary>
    [Tooltip("原始状态要添加的buff")]
    public List<AbActAddTimelessBuff> BuffActInOriginState;
    [Tooltip("进入变形状态后要添加的buff")]
    public List<AbActAddTimelessBuff> BuffActInSwitchedState;
    /// <summary>
    /// The after-switch bans are applied in OnExitPositiveSwitchAnim and lifted in
    /// OnExitNegativeSwitchAnim or TotalFailureAbility.
    /// </summary>
    [Tooltip("进入变形后是否可旋转武器")]
    public bool CanRotWAfterSwitch = true;
    [Tooltip("进入变形后是否可翻转身体")]
    public bool CanFlipBodyAfterSwitch = true;
    [Tooltip("进入变形后可否移动")]

    public bool CanWalkAfterSwitch = true;
    [Tooltip("进入变形后可否武器攻击")]
    public bool CanAtkAfterSwitch = true;

    //音效
    [Header("音效")]
    [Tooltip("变形音效prefab")]
    public GameObject SwitchAnimSFXPre;
    [Foldout("变形类相关", false)]
    [HideInInspector] public SoundEffectObj SFX_SwitchAnim;

    [Foldout("电量消耗", true)]
    [Tooltip("技能是否需要消耗电力")]
    public bool IfCostElec;
    /// <summary>
    /// Key of a float node in PlayerExtraData that multiplies the cost; an empty key skips the
    /// multiplier.
    /// </summary>
    [Tooltip("外部全局电量消耗百分比")]
    [SerializeField] protected string m_ExEleCostEffectRate = "PlayerSkillEleCostEffectRate";
    [Foldout("电量消耗", false)]
    [Tooltip("技能电力固定值消耗")]
    public float ElecFixedCost; //附加消耗看技能行为节点
    /// <summary>
    /// Written by CheckIfHasEnoughElec each time it runs.
    /// </summary>
    [HideInInspector] public bool IfHasEnoughElec = true;
    /// <summary>
    /// Holds the cost from the last CheckIfHasEnoughElec; SkillCost spends this stored value
    /// without recomputing it.
    /// </summary>
    [HideInInspector] public float SkillElecCostV;//实际消耗值
    /// <summary>
    /// Kept in 0 to 1 by UpdateLocalElecCostVoidRate; the cost is multiplied by one minus this
    /// value, so 0.25 leaves 75% of the fixed cost.
    /// </summary>
    protected float LocalElecCostVoidRate;//移除指定电量消耗(用作参考，技能无法精确控制随玩家多大而消耗力多大)

    protected int m_preLvAAbStrV = 100;
    /// <summary>
    /// Before the first level update this holds the enum default 0, which matches no level, so the
    /// first UpdateAAbLvByAAbStrength always runs a level hook.
    /// </summary>
    [HideInInspector] public LevelOfAAb CurAAbLevel;
    protected LevelOfAAb theLastAAbLv;

    //召唤相关
    //召唤物相关
    [HideInInspector] public List<Automata> SummonedAliveAmList = new List<Automata>();

    //技能指向点相关
    protected LayerMask SkillOrderPosDetectLM = (LayerMask)(1 << 11);//指向
    /// <summary>
    /// Written by GetCursorTargetPosByRay and returned from it as well.
    /// </summary>
    [HideInInspector] public Vector3 SkillOrderedTargetPos;
    //==========技能CD/释放相关逻辑=================
    public float CDRate { get { return IsInCD == true ? (m_passedCDTime > CurCDTime ? 1 : (m_passedCDTime / CurCDTime)) : 1; } }

    /// <summary>
    /// Clamps the original cooldown to at least 0.1 seconds before copying it into CurCDTime, so an
    /// authored 0 becomes 0.1.
    /// </summary>
    protected override void InitOriginProp()
    {
        base.InitOriginProp();
        if (OriCDTime < 0.1f) OriCDTime = 0.1f;//不允许0间歇
        CurCDTime = OriCDTime;
    }
    /// <summary>
    /// Order matters: the base call assigns the owners used below, then the actions are
    /// initialised, the player's current level is applied, and the origin-state buffs are started.
    /// </summary>
    public override void AssignRelativeObj<T>(T abOwner)
    {
        base.AssignRelativeObj<T>(abOwner);

        AbilityTotalType = TotalTypeOfAbility.BodyEqActiveAb;

        for (int i = 0; i < AllAbActList.Count; i++)
        {
            AllAbActList[i].IsMainAction = true;
            AllAbActList[i].TotalInitAbAction(this);
        }

        UpdateAAbLvByAAbStrength(MyPlayerOwner.CurAAbLevel);

        for (int i = 0; i < BuffActInOriginState.Count; i++)
        {
            BuffActInOriginState[i].ReadyToExeAction();
        }
    }

    /// <summary>
    /// Only non-extra abilities copy their release type onto the owning body equipment.
    /// </summary>
    protected virtual void PassDataToMyBodyEq()
    {
        if (IsExtraAbility == false)
        {
            MyBodyEqOwner.ReleaseSkillActType = ReleaseSkillActType;
        }
    }
    //技能范围指示相关功能
    public virtual void ShowSkillHUD()
    {
        // Every HUD method does nothing when no area action is assigned.
        if (!ShowSkillAreaAbAct) return;

        ShowSkillAreaAbAct.ReadyToExeAction();
        HasShownSkillArea = true;
    }
    public virtual void UpdateSkillHUD()
    {
        if (!ShowSkillAreaAbAct) return;

        // Shows the area if it was never shown, for example when the update arrives without a
        // prior press.
        if (!HasShownSkillArea) ShowSkillHUD();   //不经过技能按下时显示技能范围，更新时强制显示
    }
    public virtual void CloseSkillHUD()
    {
        if (!ShowSkillAreaAbAct) return;

        // FailureAction withdraws the area display, and the reset flag lets a later ShowSkillHUD
        // or UpdateSkillHUD show it again.
        ShowSkillAreaAbAct.FailureAction();
        HasShownSkillArea = false;
    }

    public virtual void CheckAAbExeCondition()
    {
        // With no body equipment the method returns early, and CanReleaseSkill keeps its previous
        // value.
        if (MyBodyEqOwner == null) return;

        // Also fills SkillElecCostV, which ExecuteActiveAb spends through SkillCost, so this check
        // has to run before every release.
        IfHasEnoughElec = CheckIfHasEnoughElec();
        CheckExtraCondition();

        // All five must hold; for example a skill still in InExtraSkillLogic cannot be released
        // again even after its cooldown ends.
        if (MyBodyEqOwner.CanReleaseSkillByGo
            && !IsInCD && IfHasEnoughElec
            && SkillReleaseState == StateOfSkillRelease.NotWorking
            && ReleaseExtraCond)
        {
            CanReleaseSkill = true;
        }
        else
        {
            CanReleaseSkill = false;
        }
    }
    protected void CheckExtraCondition()
    {
        // Every condition's CheckCondition is called, even after one fails, before the pass count
        // is compared with the list size.
        int satisfiedCondV = 0;
        for (int i = 0; i < ExtraCondition.Count; i++)
        {
            ExtraCondition[i].CheckCondition();
            if (ExtraCondition[i].IfPassCond == true) satisfiedCondV++;
        }
        if (satisfiedCondV == ExtraCondition.Count) ReleaseExtraCond = true;
        else ReleaseExtraCond = false;
    }

    #region --技能释放部分--
    /// <summary>
    /// Entry point for a release request: it rechecks every condition, then executes only if
    /// allowed.
    /// </summary>
    public virtual void ReadyToExeAAb()
    {
        CheckAAbExeCondition();
        if (CanReleaseSkill == true) ExecuteActiveAb();
    }
    /// <summary>
    /// 执行主动技能
    /// </summary>
    protected virtual void ExecuteActiveAb()
    {
        // The player-level state and this ability's state are both set at the start, so callers
        // checking either see the skill as running.
        MyPlayerOwner.ReleaseAAbState = Player.StateOfReleaseAAb.ReleasingSkill;
        SkillReleaseState = StateOfSkillRelease.InReleasing;

        // Spends the cost computed by the most recent CheckIfHasEnoughElec.
        SkillCost();
        if (!IsExtraAbility)
        {
            MyPlayerOwner.TriggerOnReleaseSkillPAb(MyBodyEqOwner, SkillElecCostV);
        }

        //身体朝向
        if (IfBodyTowardAimVecOnSkill)
        {
            // Only the Right and Left aim directions change the body's facing.
            switch (MyPlayerOwner.AimDirToward)
            {
                case AvaWithIndeWeapon.TowardOfAimDir.Right:
                    MyPlayerOwner.AssignAvaToward(BasicAvatar.CharacterToward.Right);
                    break;
                case AvaWithIndeWeapon.TowardOfAimDir.Left:
                    MyPlayerOwner.AssignAvaToward(BasicAvatar.CharacterToward.Left);
                    break;
            }
        }

        //锁正/篡位特殊效果 约定技能释放中harmLieu，harmGuai 两属性都用这个(持有时间设置999s，因为是合理情况)
        if (IfUnstoppableWhenSkill && UnstopBuffWhenSkill == null)
        {
            // The null check stops a second buff from stacking, and the stored instance is the one
            // removed at skill end.
            UnstopBuffWhenSkill = MyPlayerOwner.MakeMeUnstoppable();
        }
        if (IfInvincWhenSkill && InvincBuffWhenSkill == null)
        {
            InvincBuffWhenSkill = MyPlayerOwner.MakeMeInvincible();
        }

        //禁用武器/装甲相关的逻辑模块部分(装甲和动力取反)
        switch (MyBodyEqOwner.TypeOfEquipment)
        {
            // Armor bans the engine's skills and Engine bans the armor's, so the two cannot
            // release together; other equipment types ban neither. GeneralFuncOnSkillEnd recovers
            // both with the same GameObject key.
            case Equipment.EquipmentType.Armor:
                MyPlayerOwner.EngineMode.BanSkillReleaseByGo(this.gameObject);
                break;
            case Equipment.EquipmentType.Engine:
                MyPlayerOwner.ArmorMode.BanSkillReleaseByGo(this.gameObject);
                break;
        }
        // The owning equipment is banned too, which makes CanReleaseSkillByGo fail for it until
        // the bans are recovered.
        MyBodyEqOwner.BanSkillReleaseByGo(this.gameObject);

        if (CanRotWWhenSkill == false)//该状态禁止武器行为
        {
            MyPlayerOwner.BanCanRotWByGo(this.gameObject);
        }
        if (CanFlipBodyWhenSkill == false)//该状态禁止翻转身体
        {
            MyPlayerOwner.BanCanFlipBodyByGo(this.gameObject);
        }
        if (CanWalkInSkill == false)//技能释放时不可走动
        {
            MyPlayerOwner.BanCanMoveByGo(this.gameObject);
        }
        if (CanAtkWhenSkill == false)//该状态禁止武器射击
        {
            MyPlayerOwner.BanFireByGo(this.gameObject);
        }

        if (syncIdleAnimCoro != null)//防止狂按Q时，出现两个等待同步动画的协程
        {
            // This coroutine was started by the previous skill end; if it were left running it
            // could force idle animations onto this new release.
            StopCoroutine(syncIdleAnimCoro);
            syncIdleAnimCoro = null;
        }

        // Animation choice: -1 plays the named body and independent-part states, each skipped when
        // its name is empty; any other index plays ExtraExeClipName.
        if (ExtraAnimIndex == -1)
        {
            if (SkillBodyAnimStateName != "")//身体播动画
            {
                MyBodyEqOwner.PlayBodyTargetStateAnim(SkillBodyAnimStateName, 0);
            }
            if (IndiePSkillStateName != "")//独立部件播动画
            {
                MyBodyEqOwner.IndiePartPlayWorkStateAnim(IndiePSkillStateName);
            }
        }
        else
        {
            if (ExtraExeClipName != "")
            {
                MyBodyEqOwner.PlayExtraAnim(ExtraAnimIndex, ExtraExeClipName);
            }
        }

        //播放音效
        if (BodySFXPre)
        {
            // Both sounds are played at the equipment's position and kept so they can be stopped
            // when the skill ends.
            BodySFX = AudioManager.PlaySoundEffectWithOverride(BodySFXPre, MyBodyEqOwner.transform.position);
        }
        if (IndiePartSFXPre)
        {
            IndiePartSFX = AudioManager.PlaySoundEffectWithOverride(IndiePartSFXPre, MyBodyEqOwner.transform.position);
        }
    }
    /// <summary>
    /// 成功结束主动技能
    /// </summary>
    public virtual void CompleteActiveAb()
    {
        // Shares all end handling with suspension through GeneralFuncOnSkillEnd.
        GeneralFuncOnSkillEnd();
    }
    public override void SuspendAbility()
    {
        // Only InReleasing is interrupted; NotWorking and InExtraSkillLogic return untouched, so
        // pending extra logic keeps running.
        switch (SkillReleaseState)
        {
            case StateOfSkillRelease.NotWorking:
                return;
            case StateOfSkillRelease.InReleasing://释放中(动画/身体与独立部件的逻辑尚未结束)
                // Order: the animation is reset first, then each action is suspended, then the
                // shared end step runs (state, bans, cooldown, sounds), and the subclass hook runs
                // last.
                AnimStateResetOnSuspended();
                for (int i = 0; i < AllAbActList.Count; i++)
                {
                    AllAbActList[i].SuspendAction();
                }
                GeneralFuncOnSkillEnd();
                SubFuncOnSkillSuspended();
                break;
            case StateOfSkillRelease.InExtraSkillLogic://进入额外逻辑(比如等生成的子弹命中了才恢复工作状态的技能行为) 赛纬的踢，边缘黄只有技能身体动画部分释放完毕之后的武器重新组装为另一状态的过程
                return;
        }
    }

    protected void GeneralFuncOnSkillEnd()//技能结束后，【身体 动画】逻辑最终情况
    {
        // Without a player owner nothing is changed, not even the state.
        if (MyPlayerOwner == null) return;//比如场景中提前放上的机甲人物

        MyPlayerOwner.ReleaseAAbState = Player.StateOfReleaseAAb.None;
        // The state is set to InExtraSkillLogic before the check, so with no logic-end flag set
        // the check drops it to NotWorking straight away.
        SkillReleaseState = StateOfSkillRelease.InExtraSkillLogic;
        TotalCheckIfEndExtraLogicEnd();

        // This runs because the state is no longer InReleasing; it restarts the idle sync
        // coroutine if the object is active.
        SyncArmorAndEngineAnimWithIdle();

        // These recoveries mirror the bans in ExecuteActiveAb and read the same flags, so each ban
        // is paired with one recovery.
        if (CanWalkInSkill == false)//技能释放结束后恢复可走动
        {
            MyPlayerOwner.RecoverCanMoveByGo(this.gameObject);
        }
        if (CanRotWWhenSkill == false)//该状态恢复武器行为
        {
            MyPlayerOwner.RecoverRotWByGo(this.gameObject);
        }
        if (CanFlipBodyWhenSkill == false)//该状态恢复翻转身体
        {
            MyPlayerOwner.RecoverFlipBodyByGo(this.gameObject);
        }
        if (CanAtkWhenSkill == false)//该状态恢复武器射击
        {
            MyPlayerOwner.RecoverCanFireByGo(this.gameObject);
        }
        if (IfUnstoppableWhenSkill && UnstopBuffWhenSkill != null)
        {
            MyPlayerOwner.RemoveBuffByIns(UnstopBuffWhenSkill, Buff.TypeOfEnding.NaturalEnding);
            UnstopBuffWhenSkill = null;
        }
        if (IfInvincWhenSkill && InvincBuffWhenSkill != null)
        {
            MyPlayerOwner.RemoveBuffByIns(InvincBuffWhenSkill, Buff.TypeOfEnding.NaturalEnding);
            InvincBuffWhenSkill = null;
        }

        // Both modes are recovered whatever the equipment type; this matches the ban of the other
        // mode in ExecuteActiveAb.
        MyPlayerOwner.ArmorMode.RecoverSkillReleaseByGo(this.gameObject);
        MyPlayerOwner.EngineMode.RecoverSkillReleaseByGo(this.gameObject);

        // Cooldown starts when the body part of the skill ends, not at release.
        EnterCoolDown();

        //停止音效
        if (BodySFX)
        {
            BodySFX.StopAndDespawnSFX();
            BodySFX = null;
        }
        if (IndiePartSFX)
        {
            IndiePartSFX.StopAndDespawnSFX();
            IndiePartSFX = null;
        }
    }
    protected virtual void SubFuncOnSkillSuspended()
    {
        //中断技能后，所需动作，比如充能炮台的重置武器充能，赛维的噢伊希拉重置等等
    }
    //继续等待
    protected void SyncArmorAndEngineAnimWithIdle()
    {
        // Does nothing while the skill is still releasing.
        if (SkillReleaseState == StateOfSkillRelease.InReleasing) return;
        // Unity cannot start a coroutine on an inactive GameObject, so the sync is skipped when
        // the object is inactive.
        if (this.gameObject.activeInHierarchy == true)
        {
            syncIdleAnimCoro = StartCoroutine(MyBodyEqOwner.SyncIdleStateWithAnotherBE());
        }
    }
    /// <summary>
    /// Restores the idle state that fits the current form: Origin and PositiveSwitch go to normal
    /// idle, SwitchedState and NegativeSwitch go to switched idle. SwitchAnimState itself is left
    /// unchanged here.
    /// </summary>
    protected virtual void AnimStateResetOnSuspended()//技能释放中断了的动画复原
    {
        switch (SwitchAnimState)
        {
            case StateOfSwitchAnim.Origin:
            case StateOfSwitchAnim.PositiveSwitch:
                MyBodyEqOwner.RecoverBodyAnimStateToIdle();
                break;
            case StateOfSwitchAnim.SwitchedState:
            case StateOfSwitchAnim.NegativeSwitch:
                MyBodyEqOwner.RecoverBodyAnimStateToSwitchedIdle();
                break;
        }
        StopSwitchAnimSFX();//防止播放变形动画中被切断
    }

    public virtual void ReplaceSkillBodyAnimSName(string stateName)
    {
        SkillBodyAnimStateName = stateName;
    }
    public virtual void ReplaceSkillIndiePAnimSName(string stateName)
    {
        IndiePSkillStateName = stateName;
    }
    /// <summary>
    /// Besides storing both names, this sets the next release animation: positive from Origin or
    /// NegativeSwitch, negative from PositiveSwitch or SwitchedState.
    /// </summary>
    public virtual void ReplaceBodySwitchAnimSName(string posSName, string negSName)
    {
        PosSwitchAnimStateName = posSName;
        NegSwitchAnimStateName = negSName;

        switch (SwitchAnimState)
        {
            case StateOfSwitchAnim.Origin:
                ReplaceSkillBodyAnimSName(PosSwitchAnimStateName);
                break;
            case StateOfSwitchAnim.PositiveSwitch:
                ReplaceSkillBodyAnimSName(NegSwitchAnimStateName);
                break;
            case StateOfSwitchAnim.SwitchedState:
                ReplaceSkillBodyAnimSName(NegSwitchAnimStateName);
                break;
            case StateOfSwitchAnim.NegativeSwitch:
                ReplaceSkillBodyAnimSName(PosSwitchAnimStateName);
                break;
        }
    }

    /// <summary>
    /// When an end-animation action is assigned, it is left to trigger the normal end path;
    /// otherwise the end logic runs at once.
    /// </summary>
    public void EnterSkillEndByOutside()//供外部功能如进入维修界面/进入机甲室 等调用，让技能进入Exit状态(Enter动画会被强行打断
    {
        if (PlayEndAnimActByOutSide)
        {
            PlayEndAnimActByOutSide.ReadyToExeAction();
        }
        //若不是变形类，直接调用OnEndSkillRelease方法
        else
        {
            OnEndSkillReleaseAnim();
        }
    }

    /// <summary>
    /// 该方法供技能动画自己(通常是原始状态动画的最后一个切片)调用
    /// 功能是：非变形技能的，释放切片(或有时叫尾摇片)的最后一个切片帧调用复位为待机动画，此时为技能逻辑结束逻辑检查
    /// 变形技能的，是变形动画中间过程，调用时复位为变形后的待机动画
    /// </summary>
    public void OnEndSkillReleaseAnim() //该方法只能供身体动画调用(其一定包括身心、大清、武器2-识朦光号)
    {
        // Only Origin resets the animation. After a positive switch the state is already
        // SwitchedState, so the switched pose is kept; after a negative switch it is already
        // Origin, so idle is restored.
        switch (SwitchAnimState)
        {
            case StateOfSwitchAnim.Origin:
                if (ExtraAnimIndex == -1)
                {
                    //回到待机动画(NextState = Exit为远程小子 赛雅的射击片段等等行为) 或 切换成其对应的尾摇动画行为 (NextState = ExitEnergyBall为大柯 的行为)
                    if (SkillBodyAnimStateName != "")
                    {
                        MyBodyEqOwner.RecoverBodyAnimStateToIdle();
                    }
                }
                else
                {
                    MyBodyEqOwner.PlayExtraAnim(ExtraAnimIndex, ExtraIdleClipName);
                }
                break;
        }

        // Runs whatever the state, so every call to this method also ends the skill and starts
        // cooldown.
        CompleteActiveAb();
    }

    public void OnEnterPositiveSwitchAnim()
    {
        // The switch sound started here is stopped when the switch exits or is suspended.
        SwitchAnimState = StateOfSwitchAnim.PositiveSwitch;

        PlaySwitchAnimSFX();
    }
    public void OnExitPositiveSwitchAnim()
    {
        // The state is set before OnEndSkillReleaseAnim so that method skips its reset to normal
        // idle.
        SwitchAnimState = StateOfSwitchAnim.SwitchedState;

        OnEndSkillReleaseAnim();

        // These bans are applied after the skill-end recoveries, so they last for as long as the
        // transformed form lasts.
        if (!CanWalkAfterSwitch) MyPlayerOwner.BanCanMoveByGo(this.gameObject);
        if (!CanRotWAfterSwitch) MyPlayerOwner.BanCanRotWByGo(this.gameObject);//该状态禁止武器行为
        if (!CanFlipBodyAfterSwitch) MyPlayerOwner.BanCanFlipBodyByGo(this.gameObject);//该状态禁止翻转身体
        if (!CanAtkAfterSwitch) MyPlayerOwner.BanFireByGo(this.gameObject);//该状态禁止武器射击

        ExtraFuncOnEnterSwitchState();

        //复原动画父状态名
        ReplaceSkillBodyAnimSName(NegSwitchAnimStateName);
        // The next release will play the reverse switch; the independent-part name changes only
        // when that part exists.
        if (MyBodyEqOwner.IndiePartObj) ReplaceSkillIndiePAnimSName(IndiePartNegSwitchAnimSName);

        StopSwitchAnimSFX();
    }

    public void OnEnterNegativeSwitchAnim()
    {
        SwitchAnimState = StateOfSwitchAnim.NegativeSwitch;

        PlaySwitchAnimSFX();
    }
    public void OnExitNegativeSwitchAnim()
    {
        // The state is set to Origin first, so OnEndSkillReleaseAnim restores normal idle.
        SwitchAnimState = StateOfSwitchAnim.Origin;

        OnEndSkillReleaseAnim();

        // Lifts the bans that OnExitPositiveSwitchAnim applied, using the same flags.
        if (!CanWalkAfterSwitch) MyPlayerOwner.RecoverCanMoveByGo(this.gameObject);
        if (!CanRotWAfterSwitch) MyPlayerOwner.RecoverRotWByGo(this.gameObject);//该状态恢复武器行为
        if (!CanFlipBodyAfterSwitch) MyPlayerOwner.RecoverFlipBodyByGo(this.gameObject);//该状态恢复翻转身体
        if (!CanAtkAfterSwitch) MyPlayerOwner.RecoverCanFireByGo(this.gameObject);//该状态恢复武器射击

        ExtraFuncOnExitSwitchState();

        //复原动画父状态名
        ReplaceSkillBodyAnimSName(PosSwitchAnimStateName);
        // The next release will transform again.
        if (MyBodyEqOwner.IndiePartObj) ReplaceSkillIndiePAnimSName(IndiePartPosSwitchAnimSName);

        StopSwitchAnimSFX();
    }
    /// <summary>
    /// Activates the switched-form buffs and withdraws the origin-form ones.
    /// </summary>
    protected virtual void ExtraFuncOnEnterSwitchState()//变形buff正向执行
    {
        for (int i = 0; i < BuffActInSwitchedState.Count; i++)
        {
            BuffActInSwitchedState[i].ReadyToExeAction();
        }
        for (int i = 0; i < BuffActInOriginState.Count; i++)
        {
            BuffActInOriginState[i].FailureAction();
        }
    }
    /// <summary>
    /// The exact reverse of ExtraFuncOnEnterSwitchState.
    /// </summary>
    protected virtual void ExtraFuncOnExitSwitchState()//变形buff反向执行
    {
        for (int i = 0; i < BuffActInSwitchedState.Count; i++)
        {
            BuffActInSwitchedState[i].FailureAction();
        }
        for (int i = 0; i < BuffActInOriginState.Count; i++)
        {
            BuffActInOriginState[i].ReadyToExeAction();
        }
    }

    protected void PlaySwitchAnimSFX()
    {
        // With no prefab assigned, no sound is played and SFX_SwitchAnim keeps its old value.
        if (SwitchAnimSFXPre)
        {
            SFX_SwitchAnim = AudioManager.PlaySoundEffectWithOverride(SwitchAnimSFXPre, MyBodyEqOwner.transform.position);
        }
    }
    protected void StopSwitchAnimSFX()
    {
        // Stopping is guarded and the field is cleared, so repeated calls do nothing.
        if (SFX_SwitchAnim)
        {
            SFX_SwitchAnim.StopAndDespawnSFX();
            SFX_SwitchAnim = null;
        }
    }
    #endregion

    #region --技能电量消耗部分--

    /// <summary>
    /// Cost = fixed cost × (1 − void rate) × global rate. For example 20 × 0.75 × 0.8 = 12, and a
    /// player with exactly 12 electricity passes because the test is &gt;=. Skills that cost
    /// nothing store 0 and always pass.
    /// </summary>
    public virtual bool CheckIfHasEnoughElec() //检测电量够不够释放该技能
    {
        if (IfCostElec)
        {
            SkillElecCostV = ElecFixedCost;
            SkillElecCostV *= (1 - LocalElecCostVoidRate);

            if (m_ExEleCostEffectRate != "")
            {
                SkillElecCostV *= PlayerExtraData.GetValueNode<float>(m_ExEleCostEffectRate).NodeValue;
            }

            if (MyPlayerOwner.ElectricityValue >= SkillElecCostV)
            {
                IfHasEnoughElec = true;
                return true;
            }
            else
            {
                IfHasEnoughElec = false;
                return false;
            }
        }
        else
        {
            SkillElecCostV = 0;
            IfHasEnoughElec = true;
            return true;
        }
    }

    public virtual void SkillCost()
    {
        if (IfCostElec)
        {
            MyPlayerOwner.CostElectricity(SkillElecCostV);
        }
    }
    /// <summary>
    /// Clamps into 0 to 1: for example 1.5 becomes 1 (no cost) and −0.2 becomes 0 (full cost).
    /// </summary>
    protected virtual void UpdateLocalElecCostVoidRate(float newRate) //专供强化天赋数值型含有从根本效果上减少电力消耗的技能使用，比如终帝-雷击火雾，远程小子-陵兽噗噗，边缘黄-闪林狂鸟，边缘绿-Tomato标记炸弹
    {
        if (newRate > 1) LocalElecCostVoidRate = 1;
        else if (newRate < 0) LocalElecCostVoidRate = 0;
        else LocalElecCostVoidRate = newRate;
    }
    #endregion

    #region --技能等级提升相关数值部分--
    /// <summary>
    /// The numeric hook runs on every call, while the per-level behaviour hook runs only when the
    /// level actually changes.
    /// </summary>
    public virtual void UpdateAAbLvByAAbStrength(LevelOfAAb lv)
    {
        UpdateAAbFuncByEachAAbStrength();//Lv1~3的数值强化提供

        theLastAAbLv = CurAAbLevel;
        CurAAbLevel = lv;

        if (theLastAAbLv != lv)//Lv1~3的行为提升提供
        {
            switch (CurAAbLevel)
            {
                case LevelOfAAb.Lv1: ChangeAAbFuncByLv1(); break;
                case LevelOfAAb.Lv2: ChangeAAbFuncByLv2(); break;
                case LevelOfAAb.Lv3: ChangeAAbFuncByLv3(); break;
            }
        }
    }

    protected virtual void UpdateAAbFuncByEachAAbStrength() //Lv 1~3 增加的数值部分在这里扩展
    {
    }
    protected virtual void ChangeAAbFuncByLv1()//变动逻辑流程等行为的部分可以放这里，比如充能炮台积蓄充能达到10发能量开始增加 技能伤害提升
    {
    }
    protected virtual void ChangeAAbFuncByLv2()
    {

    }
    protected virtual void ChangeAAbFuncByLv3()
    {

    }
    #endregion

    #region =====技能逻辑结束标志判定部分=====
    /// <summary>
    /// Only moves InExtraSkillLogic to NotWorking; while the state is InReleasing or NotWorking
    /// this changes nothing. A disabled condition counts as passed.
    /// </summary>
    public virtual void TotalCheckIfEndExtraLogicEnd()
    {
        bool ifAmCondPass = true;
        bool ifIndiePartCondPass = true;

        if (LogicEnd_NeedNoAliveAm)
        {
            ifAmCondPass = CheckLogicEnd_AliveAmCondit();
        }
        if (LogicEnd_IndiePartIdleState)
        {
            ifIndiePartCondPass = CheckLogicEnd_IndiePartIdleState();
        }
        if (ifAmCondPass && ifIndiePartCondPass && SkillReleaseState == StateOfSkillRelease.InExtraSkillLogic)
        {
            SkillReleaseState = StateOfSkillRelease.NotWorking;
        }
    }
    //判定技能逻辑结束需要的第一个条件，召唤物数量为0(考虑到即使技能召唤物场上只存在1个，召唤物在其它途径被销毁时也能反馈到Ab总体上)
    public virtual void OnSummonedMyAm(Automata am)//召唤无人机时将该无人机添加进列表中
    {
        // Duplicates are ignored, so each automaton is counted once.
        if (!SummonedAliveAmList.Contains(am))
        {
            SummonedAliveAmList.Add(am);
        }
    }
    /// <summary>
    /// Rechecks the end condition, so removing the last automaton can end the skill; an unknown
    /// automaton still triggers the check.
    /// </summary>
    public virtual void OnMyAmCalledBack(Automata am)//无人机被外界销毁，从列表中移除
    {
        if (SummonedAliveAmList.Contains(am))
        {
            SummonedAliveAmList.Remove(am);
        }
        if (LogicEnd_NeedNoAliveAm)
        {
            TotalCheckIfEndExtraLogicEnd();
        }
    }
    /// <summary>
    /// Returns true whenever the flag is off, so calling it directly cannot block the end.
    /// </summary>
    protected virtual bool CheckLogicEnd_AliveAmCondit() //无人机对象成功被销毁，此时列表减1，
    {
        bool amCondPass = true;
        if (LogicEnd_NeedNoAliveAm)
        {
            if (SummonedAliveAmList.Count == 0)
            {
                amCondPass = true;
            }
            else
            {
                amCondPass = false;
            }
        }
        return amCondPass;
    }
    /// <summary>
    /// True only when an independent part exists and is in Idle.
    /// </summary>
    protected virtual bool CheckLogicEnd_IndiePartIdleState()//技能的额外逻辑执行完，武器变回IDLE等工作态
    {
        bool ifIdleState = false;
        if (MyBodyEqOwner.IndiePartObj && MyBodyEqOwner.IndiePartObj.WorkState == IndependentPartComp.StateOfWork.Idle)
        {
            ifIdleState = true;
        }
        return ifIdleState;
    }
    #endregion

    #region --发生游戏事件时的功能--
    public virtual void OnPlayerEnterMachineLab()
    {

    }
    public virtual void OnPlayerLeaveCurRoom()
    {

    }
    public virtual void OnMyBodyEqBeUnload()
    {
        // Unloading fully resets the ability, including summons and transformation.
        TotalFailureAbility();
    }
    #endregion
    public override void TotalFailureAbility()
    {
        // The shared end step may leave InExtraSkillLogic, so the state is then forced to
        // NotWorking, ignoring the logic-end conditions.
        GeneralFuncOnSkillEnd();
        SkillReleaseState = StateOfSkillRelease.NotWorking;
        // The after-switch bans are lifted only in the states where OnExitPositiveSwitchAnim had
        // applied them.
        if (SwitchAnimState == StateOfSwitchAnim.SwitchedState || SwitchAnimState == StateOfSwitchAnim.NegativeSwitch)
        {
            if (!CanWalkAfterSwitch) MyPlayerOwner.RecoverCanMoveByGo(this.gameObject);
            if (!CanRotWAfterSwitch) MyPlayerOwner.RecoverRotWByGo(this.gameObject);
            if (!CanFlipBodyAfterSwitch) MyPlayerOwner.RecoverFlipBodyByGo(this.gameObject);
            if (!CanAtkAfterSwitch) MyPlayerOwner.RecoverCanFireByGo(this.gameObject);
        }
        SwitchAnimState = StateOfSwitchAnim.Origin;

        // Animation names are reset only when both switch names are set, so the next release
        // starts the transformation from the original form.
        if (PosSwitchAnimStateName != "" && NegSwitchAnimStateName != "")//有才进行替换
        {
            ReplaceSkillBodyAnimSName(PosSwitchAnimStateName);
            if (MyBodyEqOwner.IndiePartObj) ReplaceSkillIndiePAnimSName(IndiePartPosSwitchAnimSName);
        }

        // Both buff lists are failed, leaving no form buff active; the origin buffs are not
        // started again here.
        for (int i = 0; i < BuffActInOriginState.Count; i++)
        {
            BuffActInOriginState[i].FailureAction();
        }
        for (int i = 0; i < BuffActInSwitchedState.Count; i++)
        {
            BuffActInSwitchedState[i].FailureAction();
        }

        for (int i = 0; i < SummonedAliveAmList.Count; i++)
        {
            // Each summoned automaton is killed, then the list is emptied, so the
            // no-alive-automaton condition passes afterwards.
            SummonedAliveAmList[i].Death();
        }
        SummonedAliveAmList.Clear();
    }
    //—————————————————技能指向点功能————————————————
    protected virtual Vector3 GetCursorTargetPosByRay(Vector3 startPos, float maxDis)
    {
        // Aims from startPos toward the player's cursor and clamps the length to maxDis. For
        // example, a cursor 10 units away with maxDis 6 gives the point 6 units along; a raycast
        // hit on the detect layer before that distance replaces it.
        SkillOrderedTargetPos = startPos;
        var vec = (MyPlayerOwner.MyCursorWorldPos - startPos).normalized;
        float dis = Vector3.Distance(MyPlayerOwner.MyCursorWorldPos, startPos);
        if (dis > maxDis) dis = maxDis;//起点是在玩家脚下的，所以可以根据起点-光标世界坐标距离 与 最大技能距离 进行比较，取较小值，作为射线的长度

        SkillOrderedTargetPos = startPos + vec * dis;

        if (Physics.Raycast(startPos, vec, out RaycastHit rayHit, dis, SkillOrderPosDetectLM))
        {
            SkillOrderedTargetPos = rayHit.point;
        }
        return SkillOrderedTargetPos;
    }
    /// <summary>
    /// Uses the virtual cursor and this object's position and does no raycast. For example, a
    /// cursor 8 units away with maxRange 5 yields the point 5 units toward it; within range the
    /// cursor position is returned unchanged.
    /// </summary>
    protected Vector3 GetCursorPosInMaxRange(float maxRange)
    {
        Vector3 targetPos;

        var cursorPos = VirtualCursorManager.VCursorMngIns.GetCursorCurrentWorldPos();
        var dis = Vector3.Distance(cursorPos, transform.position);

        if (dis <= maxRange)
        {
            targetPos = cursorPos;
        }
        else
        {
            var vec = (cursorPos - transform.position).normalized;
            targetPos = transform.position + vec * maxRange;
        }
        return targetPos;
    }
}
