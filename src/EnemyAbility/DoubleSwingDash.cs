/*
 * Runs two dash actions in sequence and turns the second one toward the enemy's target. FirstDash
 * starts the first action and records its dash vector. SecondDash, called after it, rotates that
 * vector toward the target and hands it to the second action. Until FirstDash runs, the recorded
 * vector is Vector3.right.
 */
using UnityEngine;

namespace EnemyAbility
{
    public class DoubleSwingDash : BasicEnemyAbility
    {
        [Header("2连挥击")]
        [Tooltip("第一次Dash Act")]
        public AbActDashOnce DashAct01;
        [Tooltip("第二次Dash Act")]
        public AbActDashOnce DashAct02;

        #region PrivateProp

        protected Vector3 SecondDashVec;
        protected Vector3 FirstDashVec = Vector3.right;
        protected float FinalOffsetAngle;
        [Tooltip("第二次Dash偏转基础比率")]
        public float SecondDashTurnRate = 0.6f;

        #endregion


        public void FirstDash()
        {
            DashAct01.ReadyToExeAction();
            FirstDashVec = DashAct01.TheDashVec;
            
        }

        public void SecondDash()
        {
            //计算目标角度
            var tempTargetNmlzDir = (MyEnemyOwner.TargetAvatar.transform.position 
                                     - MyEnemyOwner.transform.position).normalized;
            //判断旋转方向
            var symbolOfCross = 1;
            // The sign of the cross product's z and the negated z rotation axis combine so the
            // vector turns toward the target's side.
            symbolOfCross = Vector3.Cross(FirstDashVec, tempTargetNmlzDir).z > 0 ? -1 : 1;

            var tempAngleFrwardToTarget = Vector3.Angle(FirstDashVec, tempTargetNmlzDir);
            //用角度绝对值的随机比率计算出随机的偏转角度
            if (tempAngleFrwardToTarget < 120)
            {
                // Below 120 degrees the turn is 65 to 100 percent of the angle; 80 degrees gives
                // 52 to 80. At 120 or more the turn is a fixed 120.
                FinalOffsetAngle = tempAngleFrwardToTarget * Random.Range(0.65f, 1f);
            }
            else
            {
                FinalOffsetAngle = 120;
            }
            SecondDashVec =  Quaternion.AngleAxis(FinalOffsetAngle * symbolOfCross, -Vector3.forward) * FirstDashVec;
            
            DashAct02.AssignTheDashVec(SecondDashVec);
            DashAct02.ReadyToExeAction();
        }
    }
}
