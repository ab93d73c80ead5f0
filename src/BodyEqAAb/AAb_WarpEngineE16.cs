/*
 * Warp variant where strength extends the maximum jump distance. It also launches EMPs: from Lv2
 * at the start of each use, and at Lv3 again on completion.
 */
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_WarpEngineE16: AAb_WarpWithoutAnim
    {
        [Header("WarpEngineE16")]
        [Tooltip("每一点强度提升最大跳跃距离比率")]
        public float WarpMaxDisRateByEachPoint = 0.002f;
        [Tooltip("释放EMP的act")]
        public AbActBodyEqLaunchPro EMPAct;
        
        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            if(CurAAbLevel >= LevelOfAAb.Lv2)
            {
                EMPAct.ReadyToExeAction();
            }
        }
        public override void CompleteActiveAb()
        {
            base.CompleteActiveAb();
            if(CurAAbLevel == LevelOfAAb.Lv3)
            {
                EMPAct.ReadyToExeAction();
            }
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            var disRate = MyPlayerOwner.CurAAbStrength * WarpMaxDisRateByEachPoint;
            // E.g. strength 100 × 0.002 gives a rate of 1.2; zero strength keeps the base
            // distance.
            WarpAct.UpdateTransMaxDisByRate(1+disRate);
        }
    }
}
