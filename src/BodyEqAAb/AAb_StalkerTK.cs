/*
 * Warp variant whose maximum jump distance grows with strength. Lv2 and Lv3 add a buff after each
 * completed warp, and Lv3 also cuts the electricity cost by CostReduceInLv3.
 */
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_StalkerTK: AAb_WarpWithoutAnim
    {
        [Header("")]
        protected float m_OriWarpDis;
        [Tooltip("每级传送距离增加量")]
        public float DisEffectInEachLvPoint;
        [Tooltip("三级消耗减少百分比")]
        public float CostReduceInLv3;
        protected float m_OriCost;
        [Tooltip("")]
        public AbActAddOneBuff AddAAbStBuff;
        protected bool m_CanAddAAbSt;

        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            m_OriWarpDis = WarpAct.MaxTransportDis;
            m_OriCost = ElecFixedCost;
        }
        public override void CompleteActiveAb()
        {
            base.CompleteActiveAb();
            if (m_CanAddAAbSt)
            {
                AddAAbStBuff.ReadyToExeAction();
            }
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // The rate is 1 plus the strength bonus, so zero strength keeps the base distance;
            // e.g. strength 50 at 0.01 per point gives 1.5.
            var disRate = MyPlayerOwner.CurAAbStrength * DisEffectInEachLvPoint + 1;
            WarpAct.UpdateTransMaxDisByRate(disRate);
        }
        protected override void ChangeAAbFuncByLv1()
        {
            base.ChangeAAbFuncByLv1();
            // Lv1 and Lv2 set the cost reduction back to 0, so an earlier Lv3 reduction does not
            // stay in place.
            UpdateLocalElecCostVoidRate(0);
            m_CanAddAAbSt = false;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            base.ChangeAAbFuncByLv2();
            UpdateLocalElecCostVoidRate(0);
            m_CanAddAAbSt = true;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            base.ChangeAAbFuncByLv3();
            UpdateLocalElecCostVoidRate(CostReduceInLv3);
            m_CanAddAAbSt = true;
        }
    }
}
