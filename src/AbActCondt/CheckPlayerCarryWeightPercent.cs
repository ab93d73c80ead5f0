/*
 * Compares the player's carried mass, as a fraction of CurMaxCarryWeight, with m_Threshold. A
 * passive ability with no player owner fails.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckPlayerCarryWeightPercent : AbActCondition
    {
        public enum TypeOfCompare
        {
            LessThen,
            GreaterThan
        }
        
        [SerializeField] private float m_Threshold;
        [SerializeField] private TypeOfCompare m_PlayerCompareThreshold;
        [SerializeField] private bool m_CanEqual;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            Player playerOwner = this.MyPAb.MyPlayerOwner;
            if (playerOwner is null)
            {
                this.IfPassCond = false;
                return;
            }

            // Casting to float keeps the fraction: TotalMass 60 over CurMaxCarryWeight 80 gives
            // 0.75, which passes LessThen at a threshold of 0.8.
            var weightPercent = ((float)playerOwner.TotalMass) / ((float)playerOwner.CurMaxCarryWeight);

            switch (m_PlayerCompareThreshold)
            {
                case TypeOfCompare.LessThen:
                    this.IfPassCond = weightPercent < this.m_Threshold;
                    break;
                case TypeOfCompare.GreaterThan:
                    this.IfPassCond = weightPercent > this.m_Threshold;
                    break;
            }

            // Adds equality to either strict comparison. The match must be exact, so 0.75 equals a
            // threshold of 0.75 but not one of 0.7500001.
            if (m_CanEqual && m_Threshold == weightPercent)
            {
                IfPassCond = true;
            }
        }
    }
}
