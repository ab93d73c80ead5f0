/*
 * Decides whether the player's weapons are in a configured heat state by reading HeatState from
 * MainLevelScene.PlayerSc.CurrentWeapon and, when required, from UnuseWeapon. CheckCondition first
 * resets IfPassCond to false and then sets it true only on a match, so a failed check never leaves
 * an earlier pass standing. When there is no current weapon, the result depends only on
 * m_CondPassIfNonWeapon.
 */
using UnityEngine;

namespace AbActCondt
{
    public class AbActCondWeaponHeatCond : AbActCondition
    {
        /// <summary>
        /// CheckCondition maps these targets onto BasicWeapon.StateOfHeat: NONE to None, RECOVERING
        /// to Recovering, and OVER_HEAT, SUPER_HEAT and OVER_HEAT_OR_SUPER_HEAT all to OverHeat.
        /// </summary>
        public enum TARGET_HEAT_STATE
        {
            NONE,
            OVER_HEAT,
            SUPER_HEAT,
            OVER_HEAT_OR_SUPER_HEAT,
            RECOVERING,
        }
        [Tooltip("需求的武器过热值类型")]
        public TARGET_HEAT_STATE TargetHeatState = TARGET_HEAT_STATE.OVER_HEAT;
        /// <summary>
        /// When true, the unequipped weapon must also exist and be in the same state, so a player
        /// holding only one weapon fails the check.
        /// </summary>
        [Tooltip("是否需要所有装备的武器都处于该状态")]
        public bool NeedBothWeaponInThisState;

        /// <summary>
        /// Read only when CurrentWeapon is missing; leaving it false keeps the condition failing in
        /// that case.
        /// </summary>
        [Tooltip("无当前装备武器情况下是否直接通过条件")]
        [SerializeField] protected bool m_CondPassIfNonWeapon;

        public override void CheckCondition()
        {
            IfPassCond = false;
            if (MainLevelScene.PlayerSc.CurrentWeapon)
            {
                switch (TargetHeatState)
                {
                    case TARGET_HEAT_STATE.NONE:
                        if (NeedBothWeaponInThisState)
                        {
                            // UnuseWeapon is tested for existence before its HeatState is read, so
                            // a missing second weapon makes the check fail instead of
                            // dereferencing null.
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.None
                                && MainLevelScene.PlayerSc.UnuseWeapon
                                && MainLevelScene.PlayerSc.UnuseWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.None)
                            {
                                IfPassCond = true;
                            }
                        }
                        else
                        {
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.None)
                            {
                                IfPassCond = true;
                            }
                        }
                        break;

                    // These three targets share one branch, so each of them passes only on
                    // StateOfHeat.OverHeat.
                    case TARGET_HEAT_STATE.OVER_HEAT:
                    case TARGET_HEAT_STATE.SUPER_HEAT:
                    case TARGET_HEAT_STATE.OVER_HEAT_OR_SUPER_HEAT:
                        if (NeedBothWeaponInThisState)
                        {
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat
                                && MainLevelScene.PlayerSc.UnuseWeapon
                                && MainLevelScene.PlayerSc.UnuseWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat)
                            {
                                IfPassCond = true;
                            }
                        }
                        else
                        {
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.OverHeat)
                            {
                                IfPassCond = true;
                            }
                        }
                        break;

                    case TARGET_HEAT_STATE.RECOVERING:
                        if (NeedBothWeaponInThisState)
                        {
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.Recovering
                                && MainLevelScene.PlayerSc.UnuseWeapon
                                && MainLevelScene.PlayerSc.UnuseWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.Recovering)
                            {
                                IfPassCond = true;
                            }
                        }
                        else
                        {
                            if (MainLevelScene.PlayerSc.CurrentWeapon.HeatState == Weapon.BasicWeapon.StateOfHeat.Recovering)
                            {
                                IfPassCond = true;
                            }
                        }
                        break;
                }
            }
            else if (m_CondPassIfNonWeapon)
            {
                IfPassCond = true;
            }
        }
    }
}
