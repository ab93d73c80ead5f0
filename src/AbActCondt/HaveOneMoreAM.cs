/*
 * Passes when the action's player exists and its MyAutomataList holds at least one entry.
 */
using UnityEngine;

namespace AbActCondt
{
    public class HaveOneMoreAM : AbActCondition
    {
        public override void CheckCondition()
        {
            base.CheckCondition();
            if (MyAbAct.MyPlayer && MyAbAct.MyPlayer.MyAutomataList.Count != 0)
            {
                IfPassCond = true;
            }
        }
    }
}
