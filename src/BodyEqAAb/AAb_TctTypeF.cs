/*
 * Strength lowers the electricity cost. From Lv2, each use also launches a heat wave at the start,
 * and at Lv3 each completion launches a flame ring, keeping only the latest one alive.
 */
using Projectile;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_TctTypeF: BasicBEActiveAb
    {
        [Header("涡轮增压F")]
        [Tooltip("每一点强度减少耗电量比率")]
        public float PerPointElecCostReduRate = 0.002f;
        [Tooltip("")]
        public AbActBodyEqLaunchPro HeatWaveAct;
        [Tooltip("")]
        public AbActBodyEqLaunchPro FlameRingAct;
        protected BasicProjectile FlameRingPro;
        
        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            // This is an enum comparison, so both Lv2 and Lv3 pass.
            if(CurAAbLevel >= LevelOfAAb.Lv2)
            {
                HeatWaveAct.ReadyToExeAction();
            }
        }
        public override void CompleteActiveAb()
        {
            base.CompleteActiveAb();
            if (CurAAbLevel >= LevelOfAAb.Lv3)
            {
                // The previous ring is ended naturally before a new one spawns, so at most one
                // ring is tracked; the check also skips a ring that was already destroyed.
                if (FlameRingPro)
                {
                    FlameRingPro.EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
                }
                FlameRingAct.ReadyToExeAction();
                FlameRingPro = FlameRingAct.SpawnedPro;
            }
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // E.g. strength 100 × 0.002 gives a reduction rate of 0.2.
            var localReduceRate = MyPlayerOwner.CurAAbStrength* PerPointElecCostReduRate;
            UpdateLocalElecCostVoidRate(localReduceRate);
        }
        protected override void ChangeAAbFuncByLv1()
        {
            
        }
        protected override void ChangeAAbFuncByLv2()
        {
            
        }
        protected override void ChangeAAbFuncByLv3()
        {
            

        }
    }
}
