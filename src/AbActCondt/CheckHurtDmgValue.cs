/*
 * Compares a damage amount against a share of the ability owner's combined maximum shield and
 * structure. For Owner it reads the damage the owner took, MyAbAct.DmgValueTaken, and only when
 * the passive ability triggers on OnOwnerHurt or OnBeHitted. For HurtedTarget it reads
 * FinalHurtVThisTime of the avatar hit by the ability's MainAction, and only for OnOwnerDmgAva.
 * Under any other trigger type, IfPassCond keeps the false set by the base reset.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckHurtDmgValue : AbActCondition
    {
        public enum TypeOfCheck
        {
            Higher, Lower
        }

        public enum TargetOfCheck
        {
            Owner, HurtedTarget
        }
        
        [Header("检查受伤害值大小")]
        [Tooltip("")]
        public TargetOfCheck CheckTarget;

        [Tooltip("比较是大于或小于")]
        public TypeOfCheck CheckType;

        /// <summary>
        /// A fraction of the owner's maximum shield plus maximum structure; for example, 0.25 means
        /// one quarter.
        /// </summary>
        [Tooltip("比较的值（总生命值百分比）")]
        public float CompareRate;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            switch (CheckTarget)
            {
                case TargetOfCheck.Owner:
                    if (MyPAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerHurt
                        || MyPAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnBeHitted)
                    {
                        float tempHurtValue = MyAbAct.DmgValueTaken;
                        // With shield 100, structure 300 and CompareRate 0.25, the threshold is
                        // 100, so a hit of 120 passes Higher and fails Lower.
                        float tempTargetValue = (MyPAb.MyAvaOwner.MaxShieldValue
                                                 + MyPAb.MyAvaOwner.MaxStructValue)
                                                 * CompareRate;
                        
                        switch (CheckType)
                        {
                            case TypeOfCheck.Higher:
                                // Both comparisons are inclusive, so damage exactly at the
                                // threshold passes Higher and Lower alike.
                                if (tempHurtValue >= tempTargetValue)
                                {
                                    IfPassCond = true;
                                }

                                break;

                            case TypeOfCheck.Lower:
                                if (tempHurtValue <= tempTargetValue)
                                {
                                    IfPassCond = true;
                                }

                                break;
                            
                        }
                    }
                    break;

                case TargetOfCheck.HurtedTarget:
                    if (MyPAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva
                        && MyPAb.MainAction.AvaOwnerAtked)
                    {
                        float tempHurtValue = MyPAb.MainAction.AvaOwnerAtked.FinalHurtVThisTime;
                        // The threshold still uses the owner's maximums rather than the hit
                        // target's, so the damage dealt is measured against the owner's own
                        // durability.
                        float tempTargetValue = (MyPAb.MyAvaOwner.MaxShieldValue
                                                 + MyPAb.MyAvaOwner.MaxStructValue)
                                                * CompareRate;
                        
                        switch (CheckType)
                        {
                            case TypeOfCheck.Higher:
                                if (tempHurtValue >= tempTargetValue)
                                {
                                    IfPassCond = true;
                                }

                                break;

                            case TypeOfCheck.Lower:
                                if (tempHurtValue <= tempTargetValue)
                                {
                                    IfPassCond = true;
                                }

                                break;
                        }
                    }
                    break;
            }
        }
    }
}
