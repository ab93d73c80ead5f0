/*
 * Compares the count of the player's MyAutomataList against TargetNum using the chosen
 * PassCondition, and stores whether it passes in IfPassCond for the base condition to read.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace AbActCondt
{
    public class AbActCondUAVNumber : AbActCondition
    {
        public enum PASS_CONDITION
        {
            GREAT,
            EUQAL,
            SMALL,
        }

        [Tooltip("")]
        public int TargetNum;

        [Tooltip("")]
        public PASS_CONDITION PassCondition;

        public override void CheckCondition()
        {
            // GREAT and SMALL are strict comparisons: with TargetNum 3, a count of 3 passes only
            // EUQAL, 4 passes GREAT and 2 passes SMALL.
            switch (PassCondition)
            {
                case PASS_CONDITION.EUQAL:
                    IfPassCond = MainLevelScene.PlayerSc.MyAutomataList.Count == TargetNum;
                    break;
                case PASS_CONDITION.GREAT:
                    IfPassCond = MainLevelScene.PlayerSc.MyAutomataList.Count > TargetNum;
                    break;
                case PASS_CONDITION.SMALL:
                    IfPassCond = MainLevelScene.PlayerSc.MyAutomataList.Count < TargetNum;
                    break;
            }
        }
    }
}
