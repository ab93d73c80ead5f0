/*
 * Places pillar automata near the cursor, up to a level-dependent cap, and links pillars that lie
 * close together. Each use summons a pillar, appends it to ActivedWPList and kills the oldest
 * pillars beyond the cap, and pillars report their death through WhenPillarAmDeath.
 * CheckPillarLink gives a new pillar at most one partner. Strength sets a damage increase rate,
 * and Lv3 raises a flag for an EMP on placement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_Warden: BasicBEActiveAb
    {
        [Tooltip("投放最大距离")]
        public float MaxReleaseDis = 15;
        [Tooltip("原始pillar个数上限")]
        public int OriginMaxNumOfPillar = 5;
        [Tooltip("Lv2时 Pillar个数上限")]
        public int Lv2MaxNumOfPillar = 9;
        protected int CurMaxNumOfPillar = 5;
        [Tooltip("Pillar间触发链接的距离")]
        public float TriggerLinkDis = 10;
        [HideInInspector]
        public List<WardenPillar> ActivedWPList = new List<WardenPillar>();
        protected List<float> ActivedWpDisList = new List<float>();
        [Header("Warden")]
        [Tooltip("")]
        public AbActSummonAm SummonAmAct;
        protected WardenPillar m_wp;
        protected List<WPSituStruct> OtherWpSituation = new List<WPSituStruct>();

        public override void AssignRelativeObj<ABOwnerKind>(ABOwnerKind abOwner)
        {
            base.AssignRelativeObj(abOwner);
            // Both lists are emptied on assignment, so no pillars from a previous owner remain.
            ActivedWPList.Clear();
            OtherWpSituation.Clear();
        }
        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            GetCursorTargetPosByRay(MyBodyEqOwner.transform.position,MaxReleaseDis);
            SummonAmAct.ReadyToExeAction();
            m_wp= SummonAmAct.SpawnedAMThisTime.GetComponent<WardenPillar>();
            ActivedWPList.Add(m_wp);
            // The oldest pillars sit at the front. E.g. a cap of 5 with 6 pillars gives one extra,
            // so index 0 dies; at exactly the cap the extra count is 0 and none die.
            if(ActivedWPList.Count>= CurMaxNumOfPillar)
            {
                var extraPillarNum = ActivedWPList.Count - CurMaxNumOfPillar;
                for (int i=0;i< extraPillarNum;i++)
                {
                    ActivedWPList[i].Death();
                }
            }
            // There is no release animation, so the end-of-animation step is triggered right away.
            OnEndSkillReleaseAnim();
        }
        public struct WPSituStruct
        {
            public WardenPillar WP;
            public float WpDis;
        }
        [HideInInspector]
        public float CurrentDmgUpRate;
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // E.g. strength 100 gives a rate of 0.3.
            CurrentDmgUpRate = MyPlayerOwner.CurAAbStrength * 0.003f;
        }
        protected override void ChangeAAbFuncByLv1()
        {
            CurMaxNumOfPillar = OriginMaxNumOfPillar;
            DealEMPOnPlacedFlag = false;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            CurMaxNumOfPillar = Lv2MaxNumOfPillar;
            DealEMPOnPlacedFlag = false;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            CurMaxNumOfPillar = Lv2MaxNumOfPillar;
            DealEMPOnPlacedFlag = true;
        }
        [HideInInspector]
        public bool DealEMPOnPlacedFlag;

        public void CheckPillarLink(WardenPillar newPillar)
        {
            // The buffer is rebuilt on each call and holds every other active pillar with its
            // distance to the new one.
            OtherWpSituation.Clear();
            for(int i = 0; i < ActivedWPList.Count; i++)
            {
                if(ActivedWPList[i] != newPillar)
                {
                    var disNow = Vector3.Distance(newPillar.transform.position, ActivedWPList[i].transform.position);
                    WPSituStruct myStruct;
                    myStruct.WP = ActivedWPList[i];
                    myStruct.WpDis = disNow;

                    OtherWpSituation.Add(myStruct);
                }
            }

            // Ascending order means the nearest eligible pillar is tried first.
            OtherWpSituation = OtherWpSituation.OrderBy(d => d.WpDis).ToList<WPSituStruct>();

            for(int j = 0; j < OtherWpSituation.Count; j++)
            {
                if (OtherWpSituation[j].WpDis <= TriggerLinkDis)
                {
                    // A partner must not already be linked by another pillar and must not already
                    // link to the new pillar, which prevents a two-way pair. E.g. with pillars at
                    // 4 and 7 and the one at 4 already linked, the one at 7 is chosen, and the
                    // break stops the search.
                    if (OtherWpSituation[j].WP.WpWhichLinkMe == null && 
                        OtherWpSituation[j].WP.WpWhichILink != newPillar)
                    {
                        newPillar.LinkTheWp(OtherWpSituation[j].WP, OtherWpSituation[j].WpDis);
                        
                        break;
                    }
                }
                
                
            }
        }
        public void WhenPillarAmDeath(WardenPillar wp)
        {
            ActivedWPList.Remove(wp);
        }
        [Tooltip("Pillar Am")]
        public GameObject PillarAmPre;
    }
}
