/*
 * On each completion, summons one or two blade automata and tracks them until they die. The level
 * picks the slash projectile prefab and the blade count, and strength lowers the electricity cost.
 * Blades leave the tracking list through their death event, and unloading the equipment kills
 * every tracked blade.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_SamuraiLegacy : BasicBEActiveAb
    {
        [Tooltip("斩击Pro01 Prefab")]
        public GameObject MSlashPro01;
        [Tooltip("斩击Pro02 Prefab")]
        public GameObject MSlashPro02;
        [Header("SamuraiLegacy")]
        [Tooltip("每一点强度耗电量减少比率")]
        public float ElecReduceRate = 0.002f;
        [Tooltip("Eq发射Pro Action")]
        public AbActBodyEqLaunchPro LaunchProAct;
        [Tooltip("召唤无人机Action")]
        public AbActSummonAm SummonAmAct;
        protected List<Automata> ActivedKatanaList = new List<Automata>();
        public override void CompleteActiveAb()
        {
            base.CompleteActiveAb();
            // Blades from earlier uses stay in the list, so repeated uses add blades until the
            // older ones die.
            for (int i=0;i<CurCallNumOfBlade; i++)
            {
                SummonAmAct.ReadyToExeAction();
                SummonAmAct.SpawnedAMThisTime.OnDeathDelEvent += WhenFkCallBack;
                ActivedKatanaList.Add(SummonAmAct.SpawnedAMThisTime);
            }
        }
        public void WhenFkCallBack(BehavAvatar fk)
        {
            var fkCast = fk as Automata;
            if (ActivedKatanaList.Contains(fkCast))
            {
                ActivedKatanaList.Remove(fkCast);
            }
        }
        public void RecycleAllBlades()
        {
            // The blades are copied first so the loop stays valid if Death raises the death event
            // and WhenFkCallBack removes entries from ActivedKatanaList.
            m_tempRecycleAmList.Clear();
            for(int i = 0; i < ActivedKatanaList.Count; i++)
            {
                m_tempRecycleAmList.Add(ActivedKatanaList[i]);
            }
            
            for(int j = 0; j < m_tempRecycleAmList.Count; j++)
            {
                m_tempRecycleAmList[j].Death();
            }
        }
        protected int CurCallNumOfBlade = 1;
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // E.g. strength 100 at 0.002 per point gives a reduction rate of 0.2.
            var localReduceRate = MyPlayerOwner.CurAAbStrength* ElecReduceRate;
            UpdateLocalElecCostVoidRate(localReduceRate);
        }
        protected override void ChangeAAbFuncByLv1()
        {
            LaunchProAct.TheProPre = MSlashPro01;
            CurCallNumOfBlade = 1;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            LaunchProAct.TheProPre = MSlashPro02;
            CurCallNumOfBlade = 1;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            LaunchProAct.TheProPre = MSlashPro02;
            // Lv3 keeps the Lv2 prefab but summons 2 blades per use.
            CurCallNumOfBlade = 2;
        }

        public override void OnMyBodyEqBeUnload()
        {
            base.OnMyBodyEqBeUnload();
            RecycleAllBlades();
        }
        protected List<Automata> m_tempRecycleAmList = new List<Automata>();
    }
}
