/*
 * Passes when the player's EngineMode.virtual_hvMax is at least MinEffectiveInputValue. With the
 * default of 0.01, zero input fails and 0.01 passes.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckPlayerMovementInputValid : AbActCondition
    {
        [Tooltip("玩家移动最小有效输入量")]
        public float MinEffectiveInputValue = 0.01f;
        public override void CheckCondition()
        {
            base.CheckCondition();
            if (MyAbAct.MyPlayer.EngineMode.virtual_hvMax >= MinEffectiveInputValue)
            {
                IfPassCond = true;
            }
            else
            {
                IfPassCond = false;
            }
        }
    }
}
