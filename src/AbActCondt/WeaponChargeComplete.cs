/*
 * CheckCondition has an empty body, so IfPassCond keeps whatever value it already held.
 */
using UnityEngine;

namespace AbActCondt
{
    public class WeaponChargeComplete : AbActCondition
    {
        public override void CheckCondition()
        {
            
        }
    }
}
