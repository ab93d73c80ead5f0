/*
 * Sets up a dash-and-strike ability at each level. InitOriginProp stores the launcher's original
 * projectile prefab so that levels 1 and 2 can put it back. Level 1 also returns the dash's top
 * speed to its original value. Level 2 raises the top speed by MaxDashSpdUpRate, and level 3 keeps
 * that raise while launching Lv3MeleePro instead.
 */
using Pixeye.Unity;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_WildRush : BasicBEActiveAb
    {
        [Header("Wild Rusher")] [Tooltip("")] public AbAct_EngineTurningDash DashAct;

        [Tooltip("")] public AbActBodyEqLaunchPro LaunchProAct;

        protected GameObject OriMeleePro;

        [Tooltip("Lv3时使用的连击弹道")] public GameObject Lv3MeleePro;

        [Tooltip("Lv2时提升的最大冲刺速度")] public float MaxDashSpdUpRate = 0.2f;

        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            OriMeleePro = LaunchProAct.TheProPre;
        }

        protected override void UpdateAAbFuncByEachAAbStrength()
        {
        }

        protected override void ChangeAAbFuncByLv1()
        {
            DashAct.RecoverDashMaxSpdToOrigin();
            LaunchProAct.TheProPre = OriMeleePro;
        }

        protected override void ChangeAAbFuncByLv2()
        {
            // With the default MaxDashSpdUpRate of 0.2, the rate passed here is 1.2.
            DashAct.UpdateDashMaxSpdByRate(1f + MaxDashSpdUpRate);
            LaunchProAct.TheProPre = OriMeleePro;
        }

        protected override void ChangeAAbFuncByLv3()
        {
            DashAct.UpdateDashMaxSpdByRate(1f + MaxDashSpdUpRate);
            LaunchProAct.TheProPre = Lv3MeleePro;
        }
    }
}
