/*
 * Hides the enemy, waits a set time, then warps it, in one of two modes chosen by ExeWarpType.
 * Starting the ability subscribes to the hide action's hide-complete and show-complete events.
 * Hide-complete starts a timer coroutine, which on expiry runs the warp and fails the hide action.
 * Show-complete ends the ability only in the alpha mode. The logic collider can be switched off
 * for the ability and is switched back on by both end and suspend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbility
{
    /// <summary>
    /// 基础的"进入隐身状态，传送，现身"能力。根据传送方式可分为改变transparency和执行动画两种
    /// </summary>
    public class EnemyAb_InvisibleWarp : BasicEnemyAbility
    {
        public enum TypeOfExeWarp
        {
            ByAlphaTween = 0, //通过改变自身及武器透明度完成隐身及显现
            ByAnimEvent = 1 //通过改变动画执行隐身及显现(如enemy_A的动画传送)
        }

        [Header("隐身 传送")] [Tooltip("")] public AbActEnemyWarp WarpAction;
        [Tooltip("进入传送的方式")] public TypeOfExeWarp ExeWarpType;


        [Tooltip("隐身action")] public AbActAvaHideSelf Act_HideSelf; //所需的隐身action

        [Tooltip("现身时 要执行的动画转换Action")]
        public AbActEnemyPlayTargetAnim ActTransAnim;

        [Tooltip("不可见状态持续时长")] public float InvisibleKeepTime;
        
        [Tooltip("现身后是否强制朝向玩家")] public bool FacePlayerWhenShow=false;
        
        [Tooltip("技能期间是否关闭逻辑碰撞器")] public bool IfCloseLogicCollDuringAb = true;

        protected float invisibleLastTime; //隐身状态持续时间
        protected Coroutine m_InviTimer;


        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            InvincibleDuringAb = true; //瞬移阶段强制免疫 伤害闪避断手等
        }

        protected override void ExeAbilityFunc()
        {
            base.ExeAbilityFunc();
            // Handlers are removed before they are added, so repeated runs of the ability do not
            // stack duplicate subscriptions.
            Act_HideSelf.OnHideCompleteEvent -= OnHideComplete;
            Act_HideSelf.OnShowCompleteEvent -= OnShowComplete;
            Act_HideSelf.OnHideCompleteEvent += OnHideComplete;
            Act_HideSelf.OnShowCompleteEvent += OnShowComplete;
            switch (ExeWarpType)
            {
                case TypeOfExeWarp.ByAlphaTween:
                {
                    Act_HideSelf.ReadyToExeAction();
                }
                    break;
                case TypeOfExeWarp.ByAnimEvent:
                {
                    // In the animation mode the hide action is not started here. Only an
                    // independent weapon is hidden, and only when TargetIndiWeaponAnimStateName is
                    // empty.
                    if (MyEnemyOwner.IndieWeaponObj)
                    {
                        if (TargetIndiWeaponAnimStateName == "")
                        {
                            MyEnemyOwner.IndieWeaponObj.HideIndieWeapon();
                        }
                    }
                }
                    break;
            }

            if (IfCloseLogicCollDuringAb)
            {
                MyEnemyOwner.LogicCollider.SetActive(false);
            }
        }

        public void OnHideComplete()
        {
            // Any running timer is stopped first, so a second hide-complete restarts the wait
            // instead of running two timers.
            if (m_InviTimer != null)
            {
                StopCoroutine(m_InviTimer);
            }

            m_InviTimer = StartCoroutine(InvisibleTimer());
        }

        protected IEnumerator InvisibleTimer()
        {
            // Counts frame time upward from invisibleLastTime. For example, with InvisibleKeepTime
            // 1.5 at 60 fps this takes about 90 frames. With a keep time of zero or less, the loop
            // body never runs and the warp happens in the same frame.
            while (invisibleLastTime < InvisibleKeepTime)
            {
                yield return null;
                invisibleLastTime += Time.deltaTime;
            }

            //时间达到预设时长
            invisibleLastTime = 0f;
            m_InviTimer = null;
            WarpAction.ReadyToExeAction();
            Act_HideSelf.FailureAction();
            switch (ExeWarpType)
            {
                case TypeOfExeWarp.ByAlphaTween:
                    break;
                case TypeOfExeWarp.ByAnimEvent:
                {
                    ActTransAnim.ReadyToExeAction();
                }
                    break;
            }
        }

        public void OnShowComplete()
        {
            if (FacePlayerWhenShow)
            {
                MyEnemyOwner.FaceToMyTargetVec();
            }

            switch (ExeWarpType)
            {
                case TypeOfExeWarp.ByAlphaTween:
                {
                    // Only the alpha mode ends the ability here. In the animation mode this
                    // handler only turns toward the target and shows the weapon, and does not end
                    // the ability.
                    EndAbility();
                }
                    break;
                case TypeOfExeWarp.ByAnimEvent:
                {
                    if (MyEnemyOwner.IndieWeaponObj)
                    {
                        if (TargetIndiWeaponAnimStateName == "")
                        {
                            MyEnemyOwner.IndieWeaponObj.ShowIndieWeapon();
                        }
                    }
                }
                    break;
            }
        }

        public override void EndAbility()
        {
            base.EndAbility();
            // Restores the collider under the same flag check used to switch it off in
            // ExeAbilityFunc.
            if (IfCloseLogicCollDuringAb)
            {
                MyEnemyOwner.LogicCollider.SetActive(true);
            }
        }

        public override void SuspendAbility()
        {
            base.SuspendAbility();
            // Unlike end, suspend unsubscribes both handlers and stops the timer. A suspended
            // ability therefore cannot later warp or end through these callbacks.
            Act_HideSelf.OnHideCompleteEvent -= OnHideComplete;
            Act_HideSelf.OnShowCompleteEvent -= OnShowComplete;
            if (m_InviTimer != null)
            {
                StopCoroutine(m_InviTimer);
                m_InviTimer = null;
            }

            Act_HideSelf.SuspendAction();
            if (IfCloseLogicCollDuringAb)
            {
                MyEnemyOwner.LogicCollider.SetActive(true);
            }
        }
    }
}
