/*
 * An enemy ability that makes its owner kill itself as soon as it is readied, without calling the
 * base ready method. It clears the failed flag and applies an unstoppable buff. It optionally
 * faces the target and stops moving, then calls Suicide. Suspending does nothing. Ending only
 * reports to the behaviour-tree task and removes the buff, without calling the base.
 */
using UnityEngine;

namespace EnemyAbility
{
    public class EnemySuicide : BasicEnemyAbility
    {
        public override void ReadyToExeAbility()
        {
            BeFailedFlag = false;
            m_UnstoppableBuff = MyEnemyOwner.MakeMeUnstoppable();
            if (IfForceFaceToTarget)
            {
                MyEnemyOwner.FaceToMyTargetVec();
            }

            if (NeedStopMoving)
            {
                MyEnemyOwner.StopMoving();
            }

            MyEnemyOwner.Suicide();
        }

        public override void SuspendAbility()
        {
            return;
        }

        /// <summary>
        /// 技能被正常结束
        /// </summary>
        public override void EndAbility()
        {
            if (MyBtTask != null)
            {
                MyBtTask.OnAbilityEnd();
            }

            if (m_UnstoppableBuff)
            {
                MyEnemyOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
                m_UnstoppableBuff = null;
            }

            return;
        }
    }
}
