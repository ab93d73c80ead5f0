/*
 * Compares the current weapon's CurHeatValue with TargetValue. Both modes are strict, so a value
 * equal to TargetValue fails Bigger and Less alike. A missing action, player or weapon leaves the
 * base reset's false in place.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckWeaponHeatValue : AbActCondition
    {
        public enum CheckType
        {
            Bigger,
            Less
        }

        [Tooltip("目标数值")]
        public float TargetValue;

        [Tooltip("对比方式")]
        public CheckType CheckFunc;
        
        public override void CheckCondition()
        {
            base.CheckCondition();
            switch (CheckFunc)
            {
                case CheckType.Bigger:
                    if (MyAbAct && MyAbAct.MyPlayer && MyAbAct.MyPlayer.CurrentWeapon)
                    {
                        IfPassCond = MyAbAct.MyPlayer.CurrentWeapon.CurHeatValue > TargetValue;
                    }
                    break;

                case CheckType.Less:
                    if(MyAbAct && MyAbAct.MyPlayer && MyAbAct.MyPlayer.CurrentWeapon)
                    {
                        IfPassCond = MyAbAct.MyPlayer.CurrentWeapon.CurHeatValue < TargetValue;
                    }
                    break;
            }
        }
    }
}
