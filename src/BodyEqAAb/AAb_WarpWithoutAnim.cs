/*
 * Runs a warp as a timed chain without an animation: hide, wait WarpDelayTime, warp and spawn the
 * effect, wait ShowSelfDelayTime, show again, then complete after 0.05 s. With the default values,
 * completion comes 0.75 s after the hide finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_WarpWithoutAnim: BasicBEActiveAb
    {
        [Header("无动画的 Warp 技能")]
        [Tooltip("隐身act")]
        public AbActAvaHideSelf HideSelfAct;
        [Tooltip("跃迁延迟时间")]
        public float WarpDelayTime = 0.5f;
        [Tooltip("跃迁act")]
        public AbActBodyEq_Trans_Warp WarpAct;
        [Tooltip("跃迁完成特效act")]
        public AbActSpawnEffectObj SpawnEffectAct;
        [Tooltip("现身延迟时间")]
        public float ShowSelfDelayTime = 0.2f;

        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            HideSelfAct.ReadyToExeAction();
            // The warp chain only starts when the hide act raises its completion event.
            HideSelfAct.OnHideCompleteEvent += StartDelayWarp;
        }
        protected void StartDelayWarp()
        {
            StartCoroutine(DelayThenWarp());
        }
        protected IEnumerator DelayThenWarp()
        {
            yield return new WaitForSeconds(WarpDelayTime);
            WarpAct.ReadyToExeAction();
            SpawnEffectAct.ReadyToExeAction();
            StartCoroutine(DelayShowSelf());
        }
        protected IEnumerator DelayShowSelf()
        {
            yield return new WaitForSeconds(ShowSelfDelayTime);
            HideSelfAct.FailureAction();
            // The short pause after showing comes before CompleteActiveAb, so subclass completion
            // actions run after the owner is visible again.
            yield return new WaitForSeconds(0.05f);
            CompleteActiveAb();
        }
    }
}
