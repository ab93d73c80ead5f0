/*
 * Passes when the avatar hit by the action is an Enemy whose EnermyID matches TargetID, or, in
 * DISMATCH_ID mode, differs from it.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckHitTargetID : AbActCondition
    {
        public enum MATCH_TYPE
        {
            MATCH_ID, DISMATCH_ID
        }

        [Tooltip("目标id")]
        public int TargetID;

        [Tooltip("目标ID匹配模式")]
        public MATCH_TYPE MatchType;

        protected Enemy m_TempEnemy;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            if (MyAbAct.AvaOwnerAtked)
            {
                m_TempEnemy = MyAbAct.AvaOwnerAtked as Enemy;
                // Comparing the two booleans selects the mode. With TargetID 5 in MATCH_ID, ID 5
                // gives true==true and passes. In DISMATCH_ID, ID 7 gives false==false and passes.
                // Non-Enemy avatars fail the cast and so fail the check.
                if (m_TempEnemy && (m_TempEnemy.EnermyID == TargetID) == (MatchType == MATCH_TYPE.MATCH_ID))
                {
                    IfPassCond = true;
                }
            }
        }
    }
}
