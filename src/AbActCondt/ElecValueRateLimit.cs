/*
 * Compares the player's electricity, as a fraction of its maximum, against RateOfElec; both
 * HigherThan and LowerThan are inclusive. The player comes from the passive ability's owner when
 * MyPAb is set, and otherwise from the action's MyPlayer. The maximum is the core's
 * ExtraElecMaxLim when a CoreMode is fitted, and CurElecMaxLim otherwise.
 */
using UnityEngine;

namespace AbActCondt
{
    public class ElecValueRateLimit : AbActCondition
    {
        public enum TypeOfLim
        {
            HigherThan, LowerThan
        }

        [Header("电力值必须高于/低于 某个百分比")]
        [Tooltip("限制方式")]
        public TypeOfLim LimType;

        [Tooltip("")]
        public float RateOfElec;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            float tempRateOfElec;
            if (MyPAb)
            {
                if (MyPAb.MyPlayerOwner.CoreMode)
                {
                    // Example: 30 electricity with a core ExtraElecMaxLim of 120 gives 0.25. At a
                    // RateOfElec of 0.25, that passes both LowerThan and HigherThan.
                    tempRateOfElec = MyPAb.MyPlayerOwner.ElectricityValue / MyPAb.MyPlayerOwner.CoreMode.ExtraElecMaxLim;
                }
                else
                {
                    tempRateOfElec = MyPAb.MyPlayerOwner.ElectricityValue / MyPAb.MyPlayerOwner.CurElecMaxLim;
                }
            }
            else if (MyAbAct.MyPlayer)
            {
                if (MyAbAct.MyPlayer.CoreMode)
                {
                    tempRateOfElec = MyAbAct.MyPlayer.ElectricityValue / MyAbAct.MyPlayer.CoreMode.ExtraElecMaxLim;
                }
                else
                {
                    tempRateOfElec = MyAbAct.MyPlayer.ElectricityValue / MyAbAct.MyPlayer.CurElecMaxLim;
                }
            }
            else
            {
                // With neither source available the rate falls back to 0. LowerThan then passes
                // for any RateOfElec of 0 or more, and HigherThan passes only when RateOfElec is 0
                // or less.
                Debug.LogError("SOMETHING WRONG HERE");
                tempRateOfElec = 0f;
            }

            switch (LimType)
            {
                case TypeOfLim.HigherThan:
                    if (tempRateOfElec >= RateOfElec)
                    {
                        IfPassCond = true;
                    }
                    break;

                case TypeOfLim.LowerThan:
                    if (tempRateOfElec <= RateOfElec)
                    {
                        IfPassCond = true;
                    }
                    break;
            }
        }
    }
}
