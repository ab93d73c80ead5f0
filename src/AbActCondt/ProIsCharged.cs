/*
 * Passes when the projectile that hit the target has IsChargePro equal to NeedChargedPro, so false
 * requires an uncharged projectile. With no projectile recorded, the check fails.
 */
using UnityEngine;

namespace AbActCondt
{
    public class ProIsCharged : AbActCondition
    {
        [Tooltip("检测是否按蓄力发射物通过")]
        public bool NeedChargedPro;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            
            if (MyAbAct.ProWhichHitTarget)
            {
                IfPassCond = NeedChargedPro
                    ? MyAbAct.ProWhichHitTarget.IsChargePro
                    : !MyAbAct.ProWhichHitTarget.IsChargePro;
            }
            else
            {
                IfPassCond = false;
            }
        }
    }
}
