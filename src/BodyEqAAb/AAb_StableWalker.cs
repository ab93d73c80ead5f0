/*
 * Fortress mode: entering the switched state applies a damage reduction buff, and strength raises
 * its rate. At Lv3 an extra act from the shared act list also runs while in the state, and each
 * level chooses the entry animation.
 */
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_StableWalker: BasicBEActiveAb
    {
        [Header("Stable Walker")]
        [Tooltip("伤害减免buff act")]
        public AbActAddTimelessBuff DmgVDBuffAct;
        [Tooltip("堡垒模式下 初始伤害减免率")]
        public float OriDmgVDRate = 0.35f;
        [Tooltip("每点技能强度提升的伤害减免率")]
        public float DmgVoidRateByEachStrength = 0.0012f;
        protected float curDmgVDRate;
        protected override void ExtraFuncOnEnterSwitchState()
        {
            base.ExtraFuncOnEnterSwitchState();
            if(CurAAbLevel == LevelOfAAb.Lv3)
            {
                // The fourth act in AllAbActList runs only at Lv3, but it is failed on every exit,
                // so it ends even if the level changed meanwhile.
                AllAbActList[3].ReadyToExeAction();
            }
        }
        protected override void ExtraFuncOnExitSwitchState()
        {
            base.ExtraFuncOnExitSwitchState();
            AllAbActList[3].FailureAction();
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // E.g. strength 100 gives 0.35 + 100 × 0.0012 = 0.47.
            curDmgVDRate = OriDmgVDRate + MyPlayerOwner.CurAAbStrength * DmgVoidRateByEachStrength;
            DmgVDBuffAct.BuffEffectValue = curDmgVDRate;

            // While already switched, the buff is removed and reapplied so the new rate takes
            // effect now instead of on the next entry.
            if (SwitchAnimState == StateOfSwitchAnim.SwitchedState)
            {
                DmgVDBuffAct.FailureAction();
                DmgVDBuffAct.ReadyToExeAction();
            }
        }
        protected override void ChangeAAbFuncByLv1()
        {
            ReplaceBodySwitchAnimSName("EnterFortress_Lv1", "ExitFortress");
        }
        protected override void ChangeAAbFuncByLv2()
        {
            ReplaceBodySwitchAnimSName("EnterFortress_Lv2", "ExitFortress");
        }
        protected override void ChangeAAbFuncByLv3()
        {
            ReplaceBodySwitchAnimSName("EnterFortress_Lv2", "ExitFortress");
        }
    }
}
