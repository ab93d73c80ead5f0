/*
 * Passes when the avatar hit by the action is an Enemy carrying a FlameDotBuff. Every other case
 * writes false directly, so the method does not rely on the base reset.
 */
using UnityEngine;

namespace AbActCondt
{
    public class CheckHittedAvaIsInDot : AbActCondition
    {
        public override void CheckCondition()
        {
            if (MyAbAct.AvaOwnerAtked
                && MyAbAct.AvaOwnerAtked.ClassType == BasicAvatar.TypeOfClass.Enemy
                && MyAbAct.AvaOwnerAtked.GetComponent<Enemy>().FlameDotBuff)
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
