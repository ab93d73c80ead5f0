/*
 * Adds no behavior of its own: the extra launch condition returns whatever the base class check
 * returns.
 */
using UnityEngine;

public class AbActBomberbot : AbActLaunchSinglePro
{
    protected override bool CheckSpecificExtraCond()
    {
        return base.CheckSpecificExtraCond();
    }
}
