/*
 * Runs one enemy skill through a Ready, Working and InCD cycle for the enemy that owns it.
 * AssignRelativeObj must run first. It caches a typed boss reference, sets a cooldown floor of 0.1
 * seconds and initialises every action in EnemyAbActionList. ReadyToExeAbility then calls
 * ExeAbilityFunc, which marks the skill Working, grants optional unstoppable and invincible buffs,
 * plays animations and can start a timer that ends the skill. EndAbility finishes the skill
 * normally and enters cooldown. SuspendAbility interrupts a Working skill and returns it to Ready
 * without cooldown. Both remove the buffs, restore animations, fire OnAbEndEvent and notify the
 * behaviour tree task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using Pixeye.Unity;
using UnityEngine;

namespace EnemyAbility
{
    /// <summary>
    /// 敌人能力，Ability类型的子类，所有敌人技能由该类控制
    /// </summary>
    public class BasicEnemyAbility : BasicAbility
    {
        //技能状态枚举
        public enum StateOfEnAb
        {
            Ready = 0, //在状态
            Working = 1, //执行中
            InCD = 2 //冷却中
        }

        /// <summary>
        /// -1 means no indexed animation is played. Any other value requires the owner to implement
        /// IIndexAnimPlayer, because the start, end and suspend paths cast the owner to it and a
        /// failed cast throws.
        /// </summary>
        [Header("EnemyAbility")] [Tooltip("目标动画组件Index")]
        public int TargetAnimContIndex = -1;

        [Tooltip("目标动画切片名")]public string TargetClipNameOnExe;
        [Tooltip("技能结束时跳转用动画名")] public string TargetClipNameOnEnd = "Idle";
        [Tooltip("技能返回待机时动画名")] public string TargetClipNameOnIdle = "Idle";

        
        /// <summary>
        /// An empty state name skips that animation channel on start and on end. A non-empty name
        /// also makes InitOriginProp raise a cooldown below 0.1 seconds to 0.1.
        /// </summary>
        [Header("")] [Tooltip("对象本身目标动画状态名")]
        public string TargetBodyAnimStateName;

        [Tooltip("对象持有武器目标动画状态名")] public string TargetIndiWeaponAnimStateName;
        /// <summary>
        /// When false, EndAbility returns to idle only the channels this skill drove. When true, it
        /// plays NewBodyAnimStateOnEnd and NewIndieWAnimStateOnEnd instead, skipping either one if
        /// it is empty.
        /// </summary>
        [Tooltip("技能结束时是否重新指定播放动画状态（默认回到Idle）")] public bool IfAssignNewAnimStateOnEnd = false;
        [Tooltip("结束时 本体指定动画状态名")] public string NewBodyAnimStateOnEnd;
        [Tooltip("结束时 独立武器指定动画状态名")] public string NewIndieWAnimStateOnEnd;
        
        [Foldout("变更待机状态名相关", true)]
        [Tooltip("技能执行后，默认待机状态名是否变更")] public bool IfChangeIdleSNameOnEndAb;
        [Tooltip("新的 本体待机状态名")] public string NewBodyIdleAnimSName;

        [Foldout("变更待机状态名相关", false)]
        [Tooltip("新的独立武器待机状态名")] public string NewIndWIdleAnimSName;

        [HideInInspector] public StateOfEnAb EnemyAbState;
        [HideInInspector] public ExeEnemyAbility MyBtTask; //所配套的BT任务对象

        [Tooltip("释放技能时是否立刻面对目标方向")] public bool IfForceFaceToTarget = false;

        [Tooltip("释放时是否需要停止移动")] public bool NeedStopMoving = true;

        [Tooltip("技能过程中 是否不可阻挡")] public bool UnStoppableDuringAb = false; //boss技能执行时拥有霸体
        /// <summary>
        /// Holding the buff here stops a repeated ExeAbilityFunc from requesting a second one.
        /// EndAbility and SuspendAbility remove it and reset the field to null.
        /// </summary>
        protected Buff m_UnstoppableBuff; //执行霸体的buff对象

        [Tooltip("技能过程中 是否无敌")] public bool InvincibleDuringAb = false; //boss技能执行时拥有无敌
        protected Buff m_InvincibleBuff; //执行无敌的buff对象

        /// <summary>
        /// With ClearEndEventAfterExeIt true, every subscriber is dropped after one firing and must
        /// subscribe again for the next use.
        /// </summary>
        public event System.Action OnAbEndEvent;

        /// <summary>
        /// When true, ExeAbilityFunc starts EndAbilityAfterTime, so the skill ends by itself
        /// DurationTime seconds later (one second with the default).
        /// </summary>
        [Tooltip("技能是否按固定时间结束")] public bool IfEndByFixedTime;
        [Tooltip("技能维持时间")] public float DurationTime = 1f;
        protected Coroutine EndAbAfterTimeCoro;


        [Tooltip("所包含的Action")] public List<BasicAbAction> EnemyAbActionList = new List<BasicAbAction>();
        public bool ClearEndEventAfterExeIt = true;
        [Tooltip("是否初始就进入CD")] public bool IfEnterCDInOrigin = false;
        [HideInInspector] public bool IfPassExeCondt;

        /// <summary>
        /// EndAbility and SuspendAbility set this to true and ExeAbilityFunc clears it. While it is
        /// true, ExecuteAssignedMyAct ignores requests.
        /// </summary>
        [HideInInspector] public bool BeFailedFlag;

        /// <summary>
        /// AssignRelativeObj fills these only when the owner's class is Boss or BossPartEnemy. For
        /// any other class both stay null.
        /// </summary>
        protected BasicBoss MyBossOwner;
        protected BossBodyPartEnemy MyBossPartEnemyOwner;

        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            // The floor applies only when an animation state is assigned; with neither name set, a
            // cooldown of 0 is kept. Example: OriCDTime 0 with TargetBodyAnimStateName set gives
            // 0.1 for both values.
            if (TargetBodyAnimStateName != "" || TargetIndiWeaponAnimStateName != "")
            {
                if (OriCDTime < 0.1f)
                {
                    CurCDTime = 0.1f; //分配动画时 CD不为0
                    OriCDTime = 0.1f;
                }
            }

            CurCDTime = OriCDTime;
        }

        /// <summary>
        /// 和敌人本身分配关系，技能激活时启动
        /// </summary>
        /// <param name="abOwner"></param>
        /// <typeparam name="T"></typeparam>
        public override void AssignRelativeObj<T>(T abOwner)
        {
            AbilityTotalType = TotalTypeOfAbility.EnemyAbility;
            base.AssignRelativeObj(abOwner);
            var myEnClass = MyEnemyOwner.EnemyTotalClass;
            switch (myEnClass)
            {
                case Enemy.TotalClassOfEnemy.Boss:
                {
                    MyBossOwner = MyEnemyOwner as BasicBoss;
                }
                    break;
                case Enemy.TotalClassOfEnemy.BossPartEnemy:
                {
                    MyBossPartEnemyOwner = MyEnemyOwner as BossBodyPartEnemy;
                }
                    break;
            }


            EnemyAbState = StateOfEnAb.Ready;
            // Unlike InitOriginProp, this floor applies whether or not animations are set, so
            // after assignment both cooldown values are at least 0.1.
            if (OriCDTime < 0.1f)
            {
                CurCDTime = 0.1f; //分配动画时 CD不为0
                OriCDTime = 0.1f;
            }

            CurCDTime = OriCDTime;
            //分配Action相关
            for (int i = 0; i < EnemyAbActionList.Count; i++)
            {
                // Each action gets this skill as its owner. Later, ExecuteAssignedMyAct and
                // FailAssignedMyAct accept only actions from this same list.
                EnemyAbActionList[i].TotalInitAbAction(this);
            }

            // Ready was set above, so EnterCoolDown here replaces it with InCD and the skill
            // starts on cooldown.
            if (IfEnterCDInOrigin)
            {
                EnterCoolDown();
            }
        }

        public virtual void OnMyEnemyDie()
        {
        }

        /// <summary>
        /// 逐个Action进行检查（所有遍历完毕且值均为true后进入执行状态）
        /// </summary>
        protected virtual void CheckAbExeCondition()
        {
            // In the Ready state, each action's CheckExeCondition runs and passes are counted; an
            // empty list counts as all passed. The assignment after the switch sets IfPassExeCondt
            // to true in every state, whatever the loop found.
            IfPassExeCondt = false;
            switch (EnemyAbState)
            {
                case StateOfEnAb.Ready:
                {
                    int totalPassTimes = 0;
                    for (int i = 0; i < EnemyAbActionList.Count; i++)
                    {
                        EnemyAbActionList[i].CheckExeCondition();
                        if (EnemyAbActionList[i].ConditionOfExe)
                        {
                            totalPassTimes++;
                        }
                    }

                    if (totalPassTimes == EnemyAbActionList.Count && !IsInCD)
                    {
                        IfPassExeCondt = true;
                    }
                }
                    break;
            }

            IfPassExeCondt = true; //不需要检测执行条件
        }


        /// <summary>
        /// EnemyAbState follows the base cooldown through these two overrides: InCD on entry and
        /// Ready when the cooldown finishes.
        /// </summary>
        public override void EnterCoolDown()
        {
            base.EnterCoolDown();
            EnemyAbState = StateOfEnAb.InCD;
        }

        public override void FinishCoolDown()
        {
            base.FinishCoolDown();
            EnemyAbState = StateOfEnAb.Ready;
        }

        /// <summary>
        /// 技能执行条件达成后，准备执行技能
        /// </summary>
        public virtual void ReadyToExeAbility()
        {
            CheckAbExeCondition(); //检查一遍执行条件
            if (IfPassExeCondt)
            {
                ExeAbilityFunc();
            }
        }

        /// <summary>
        /// 执行技能内容，对敌人可能的执行行为有：1改变动画 2施加buff 等
        /// </summary>
        protected virtual void ExeAbilityFunc()
        {
            EnemyAbState = StateOfEnAb.Working;
            // Clearing the flag lets ExecuteAssignedMyAct run actions again for this run.
            BeFailedFlag = false;

            if (UnStoppableDuringAb)
            {
                if (!m_UnstoppableBuff)
                {
                    m_UnstoppableBuff = MyEnemyOwner.MakeMeUnstoppable();
                }
            }

            if (InvincibleDuringAb)
            {
                if (!m_InvincibleBuff)
                {
                    m_InvincibleBuff = MyEnemyOwner.MakeMeInvincible();
                }
            }

            if (TargetAnimContIndex != -1)
            {
                ((IIndexAnimPlayer)MyEnemyOwner).PlayTargetAnim(TargetAnimContIndex, TargetClipNameOnExe);
            }

            if (TargetBodyAnimStateName != "")
            {
                MyEnemyOwner.PlayBodyTargetAnimState(TargetBodyAnimStateName, 0f);
            }

            if (TargetIndiWeaponAnimStateName != "")
            {
                MyEnemyOwner.PlayIndieWeaponTargetAnimState(TargetIndiWeaponAnimStateName, 0f);
            }

            if (IfForceFaceToTarget)
            {
                MyEnemyOwner.FaceToMyTargetVec();
            }

            if (NeedStopMoving)
            {
                MyEnemyOwner.StopMoving();
            }

            if (IfEndByFixedTime)
            {
                // A timer left over from an earlier run is stopped first, so only the newest run's
                // timer can end the skill.
                if (EndAbAfterTimeCoro != null)
                {
                    StopCoroutine(EndAbAfterTimeCoro);
                }

                EndAbAfterTimeCoro = StartCoroutine(EndAbilityAfterTime());
            }
        }

        /// <summary>
        /// 技能被正常结束
        /// </summary>
        public virtual void EndAbility()
        {
            // Set first so that no action can run through ExecuteAssignedMyAct once the skill is
            // ending.
            BeFailedFlag = true;
            if (OnAbEndEvent != null)
            {
                OnAbEndEvent();
                if (ClearEndEventAfterExeIt)
                {
                    OnAbEndEvent = null;
                }
            }

            // The idle names change before the animation recovery below, and they change whether
            // or not the owner is alive.
            if(IfChangeIdleSNameOnEndAb)
            {
                if (NewBodyIdleAnimSName != "")
                {
                    MyEnemyOwner.ChangeBodyIdleAnimSName(NewBodyIdleAnimSName);
                }
                if(NewIndWIdleAnimSName != "")
                {
                    MyEnemyOwner.ChangeIndWIdleAnimSName(NewIndWIdleAnimSName);
                }
            }

            // Animations are left untouched when the owner is dead or shut down.
            if (MyEnemyOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
            {
                if (MyEnemyOwner.IsShutDown)
                {
                    //do not change anim name
                }
                else
                {
                    if (!IfAssignNewAnimStateOnEnd)
                    {
                        if (TargetBodyAnimStateName != "")
                        {
                            if (this.gameObject.name=="EnemyAb_RecycleMiddleSpider")
                            {
                                Debug.LogError("jumpback");
                            }
                            MyEnemyOwner.RecoverBodyAnimToIdleState();
                        }
                        

                        if (TargetIndiWeaponAnimStateName != "")
                        {
                            MyEnemyOwner.RecoverIndieWAnimToIdleState();
                        }
                    }
                    else
                    {
                        if (NewBodyAnimStateOnEnd != "")
                        {
                            MyEnemyOwner.PlayBodyTargetAnimState(NewBodyAnimStateOnEnd, 0f);
                        }

                        if (NewIndieWAnimStateOnEnd != "")
                        {
                            MyEnemyOwner.PlayIndieWeaponTargetAnimState(NewIndieWAnimStateOnEnd, 0f);
                        }
                    }


                    // Needs both an index and a non-empty end clip; with the default, the clip
                    // name is Idle.
                    if (TargetAnimContIndex != -1 && TargetClipNameOnEnd != "")
                    {
                        ((IIndexAnimPlayer)MyEnemyOwner).PlayTargetAnim(TargetAnimContIndex, TargetClipNameOnEnd);
                    }
                }
            }

            // Buffs end with a natural ending and the fields are cleared, so the next
            // ExeAbilityFunc requests new ones.
            if (m_UnstoppableBuff)
            {
                MyEnemyOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
                m_UnstoppableBuff = null;
            }

            if (m_InvincibleBuff)
            {
                MyEnemyOwner.RemoveBuffByIns(m_InvincibleBuff, Buff.TypeOfEnding.NaturalEnding);
                m_InvincibleBuff = null;
            }

            if (MyBtTask != null)
            {
                MyBtTask.OnAbilityEnd();
            }

            if (EndAbAfterTimeCoro != null)
            {
                StopCoroutine(EndAbAfterTimeCoro);
            }

            // Ready is set and then EnterCoolDown moves the state to InCD; FinishCoolDown later
            // returns it to Ready.
            EnemyAbState = StateOfEnAb.Ready;
            EnterCoolDown();
        }


        public override void SuspendAbility()
        {
            // Ready and InCD skills are ignored, so suspending twice, or after EndAbility, does
            // nothing.
            if (EnemyAbState != StateOfEnAb.Working)
            {
                return; //之前并未执行该技能
            }

            // Unlike EndAbility, buffs are removed before animations are restored and the end
            // event fires after them. No idle names change and no cooldown starts.
            BeFailedFlag = true;
            if (m_UnstoppableBuff)
            {
                MyEnemyOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
                m_UnstoppableBuff = null;
            }

            if (m_InvincibleBuff)
            {
                MyEnemyOwner.RemoveBuffByIns(m_InvincibleBuff, Buff.TypeOfEnding.NaturalEnding);
                m_InvincibleBuff = null;
            }

            if (MyEnemyOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
            {
                if (MyEnemyOwner.IsShutDown)
                {
                    //do not change anim name
                }
                else
                {
                    if (TargetBodyAnimStateName != "")
                    {
                        MyEnemyOwner.RecoverBodyAnimToIdleState();
                    }

                    if (TargetIndiWeaponAnimStateName != "")
                    {
                        MyEnemyOwner.RecoverIndieWAnimToIdleState();
                    }

                    // The indexed animation goes to the idle clip, not the end clip that
                    // EndAbility uses.
                    if (TargetAnimContIndex != -1)
                    {
                        ((IIndexAnimPlayer)MyEnemyOwner).PlayTargetAnim(TargetAnimContIndex, TargetClipNameOnIdle);
                    }
                }
            }

            if (OnAbEndEvent != null)
            {
                OnAbEndEvent();
                if (ClearEndEventAfterExeIt)
                {
                    OnAbEndEvent = null;
                }
            }


            if (MyBtTask != null)
            {
                MyBtTask.OnAbilitySuspended();
            }


            // Every action is told to stop, which EndAbility does not do.
            for (int i = 0; i < EnemyAbActionList.Count; i++)
            {
                EnemyAbActionList[i].SuspendAction();
            }

            if (EndAbAfterTimeCoro != null)
            {
                StopCoroutine(EndAbAfterTimeCoro);
            }


            // Ending in Ready without EnterCoolDown lets the skill start again at once.
            EnemyAbState = StateOfEnAb.Ready;
        }

        protected IEnumerator EndAbilityAfterTime()
        {
            // WaitForSeconds counts scaled game time, so a lower Time.timeScale delays the end.
            yield return new WaitForSeconds(DurationTime);
            EndAbility();
            EndAbAfterTimeCoro = null;
        }

        /// <summary>
        /// 执行已将分配的action
        /// </summary>
        /// <param name="theAct"></param>
        public virtual void ExecuteAssignedMyAct(BasicAbAction theAct)
        {
            // Requests that arrive after EndAbility or SuspendAbility are dropped until
            // ExeAbilityFunc runs again.
            if (BeFailedFlag)
            {
                return;
            }

            if (!EnemyAbActionList.Contains(theAct))
            {
                return;
            }

            theAct.ReadyToExeAction();
        }
        /// <summary>
        /// 执行已将分配的action
        /// </summary>
        /// <param name="theAct"></param>
        public virtual void FailAssignedMyAct(BasicAbAction theAct)
        {
            // Unlike ExecuteAssignedMyAct, this does not check BeFailedFlag, so failures still
            // reach actions after the skill has ended.
            if (!EnemyAbActionList.Contains(theAct))
            {
                return;
            }

            theAct.FailureAction();
        }


        protected virtual void TriggerOnAbEndEventOnChild()
        {
            // Lets subclasses fire OnAbEndEvent under the same clearing rule without running the
            // rest of EndAbility.
            if (OnAbEndEvent != null)
            {
                OnAbEndEvent();
                if (ClearEndEventAfterExeIt)
                {
                    OnAbEndEvent = null;
                }
            }

        }
    }
}
