/*
 * Passes the ability-action condition by comparing the level player's super-cool state with the
 * inspector-chosen TargetState. IfPassCond is reset to false first, so any target value the switch
 * does not handle leaves the condition failing.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace AbActCondt
{
    public class AbActCondPlayerSpecialState : AbActCondition
    {
        [Tooltip("比对的目标状态")]
        public PLAYER_SPECIAL_STATE TargetState;

        public enum PLAYER_SPECIAL_STATE
        {
            NORMAL,
            SUPER_COOL,
            IN_ANY_SPECIAL_STATE
        }

        public override void CheckCondition()
        {
            IfPassCond = false;

            switch (TargetState)
            {
                case PLAYER_SPECIAL_STATE.NORMAL:
                    IfPassCond = MainLevelScene.PlayerSc.SuperCoolState == Player.SUPER_COOL_STATE.NORMAL_HEATING;
                    break;
                case PLAYER_SPECIAL_STATE.SUPER_COOL:
                    IfPassCond = MainLevelScene.PlayerSc.SuperCoolState == Player.SUPER_COOL_STATE.IN_SUPER_COOL;
                    break;
                // Uses the same test as SUPER_COOL, so it passes only while the player is
                // IN_SUPER_COOL.
                case PLAYER_SPECIAL_STATE.IN_ANY_SPECIAL_STATE:
                    IfPassCond = MainLevelScene.PlayerSc.SuperCoolState == Player.SUPER_COOL_STATE.IN_SUPER_COOL;
                    break;
                default:
                    break;
            }
        }
    }
}
