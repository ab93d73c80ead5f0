/*
 * Configures a black-hole ability. On execution it aims with a ray cast from the body equipment's
 * owner, limited to MaxLaunchDis. Each level sets the black hole's scale and whether it may deal
 * damage, and ability strength lengthens its duration.
 */
using UnityEngine;
using DG.Tweening;

namespace BodyEqAAb
{
    public class AAb_GravityBreaker : BasicBEActiveAb
    {
        [Header("GravityBreaker")]
        #region //GripShot
        public AbActBodyEqLaunchPro LaunchProAct;
        [Tooltip("最大投射距离")]
        public float MaxLaunchDis = 15;
        #endregion

        #region Black Hole
        [Tooltip("1级时黑洞半径")]
        public float OriBlackHoleRadius = 5f;
        /// <summary>
        /// Public but hidden from the Inspector, because the level and strength methods below write
        /// this value.
        /// </summary>
        [HideInInspector]
        public float CurBlackHoleScaleRate = 1f;
        [Tooltip("2级时黑洞范围变化倍率")]
        public float ScaleRateOfLv2 = 1.5f;
        [HideInInspector]
        public float CurBlackHoleLastTime = 3f;
        /// <summary>
        /// The base duration that strength scales from. CurBlackHoleLastTime is recomputed from
        /// this value rather than from its own previous value, so repeated updates do not compound.
        /// </summary>
        protected float OriBlackHoleLastTime = 3f;
        [HideInInspector]
        public bool CauseDmgPermit = false;
        #endregion

        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            GetCursorTargetPosByRay(this.MyBodyEqOwner.transform.position, MaxLaunchDis);

        }

        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // CurAAbStrength 100 gives a rate of 1 and a duration of 3 × 2 = 6. A strength of 200
            // would give 9, which the cap trims to 7.
            float tempPAbStrengthRate = MyPlayerOwner.CurAAbStrength / 100;

            CurBlackHoleLastTime = OriBlackHoleLastTime * (1 + tempPAbStrengthRate);

            if(CurBlackHoleLastTime > 7)
                CurBlackHoleLastTime = 7;


        }

        protected override void ChangeAAbFuncByLv1()
        {
            CurBlackHoleScaleRate = 1;
            CauseDmgPermit = false;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            CurBlackHoleScaleRate = ScaleRateOfLv2;
            CauseDmgPermit = false;
        }
        /// <summary>
        /// Level 3 keeps the level 2 scale and only adds permission to deal damage.
        /// </summary>
        protected override void ChangeAAbFuncByLv3()
        {
            CurBlackHoleScaleRate = ScaleRateOfLv2;
            CauseDmgPermit = true;
        }

    }
}
