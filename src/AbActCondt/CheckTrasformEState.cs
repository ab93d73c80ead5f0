/*
 * Tells whether the player's engine or armor active ability is in its original or its transformed
 * switch-animation state. IfPassCond first records whether SwitchAnimState is Origin, and it is
 * then inverted for Transformed, so Transformed means any state other than Origin. With no player
 * owner it stays false for both choices.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckTrasformEState : AbActCondition
    {
        public enum TypeOfTargetEqupiment
        {
            Engine, Armor
        }

        public enum TypeOfState
        {
            Origin,
            Transformed
        }

        [Tooltip("需要检测状态的目标装备类型")]
        public TypeOfTargetEqupiment TargetEquip;

        [Tooltip("变形状态")]
        public TypeOfState StateType;

        public override void CheckCondition()
        {
            BasicBEActiveAb tempActAb = null;
            IfPassCond = false;
            if (MyPAb.MyPlayerOwner)
            {
                switch (TargetEquip)
                {
                    case TypeOfTargetEqupiment.Engine:
                        tempActAb = MyPAb.MyPlayerOwner.EngineMode.MyActiveAbility;
                        break;

                    case TypeOfTargetEqupiment.Armor:
                        tempActAb = MyPAb.MyPlayerOwner.ArmorMode.MyActiveAbility;
                        break;
                }

                if (tempActAb)
                {
                    IfPassCond = tempActAb.SwitchAnimState == BasicBEActiveAb.StateOfSwitchAnim.Origin;
                }
                else
                {
                    // Returning here skips the inversion, so a missing active ability fails even
                    // when Transformed is requested.
                    return;
                }

                switch (StateType)
                {
                    case TypeOfState.Transformed:
                        IfPassCond = !IfPassCond;
                        break;
                }
            }
        }
    }
}
