/*
 * Copies RelHand.AbleToSpawnDmg into IfPassCond each time the condition is checked.
 */
using UnityEngine;

namespace AbActCondt
{
    public class InquisitorHandNotHitDrill : AbActCondition
    {
        [Tooltip("")]
        public InquisitorHand_PunchHand RelHand;
        public override void CheckCondition()
        {
            base.CheckCondition();
            IfPassCond = RelHand.AbleToSpawnDmg;
        }
    }
}
