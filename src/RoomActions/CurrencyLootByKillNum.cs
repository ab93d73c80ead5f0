/*
 * Currency loot whose amounts grow with kills. After the base decision, each amount is raised by a
 * fixed rate for every kill beyond a base target, and that rate is capped.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RoomActions
{
    public class CurrencyLootByKillNum : RActSpawnLoot
    {

        [Header("根据击杀数奖励货币")]
        [Tooltip("基础目标击杀数")] public int BaseTargetKillNum = 7;

        [Tooltip("每一个击杀 所提升的货币比率")] public float ExtraBonusRate = 0.1f;

        [Tooltip("最高提升比率限制(提升比率)")] public float MaxBonusRate = 1.5f;

        protected float DecidedBonusRate;

        public override void InitRoomAction(DungeonRoom room)
        {
            base.InitRoomAction(room);
            // Set after base init, so the loot class is currency whatever the base assigned.
            OriginLootClass = LootManager.ClassOfLoot.Currency;
        }

        public override void DecideTheLoot()
        {
            base.DecideTheLoot();

            // Worked example with the defaults: 12 kills gives 5 extra and a rate of 0.5, so 10
            // currency becomes 15. With 30 kills the rate would be 2.3, which is capped to 1.5, so
            // 10 becomes 25. At 7 or fewer kills the amounts stay as the base decided them.
            if (RelativeRoom.TotalKilledEnemyNum > BaseTargetKillNum)
            {
                int rate = RelativeRoom.TotalKilledEnemyNum - BaseTargetKillNum;
                if (rate < 0) { rate = 0; }

                DecidedBonusRate = rate * ExtraBonusRate;
                if (DecidedBonusRate > MaxBonusRate) { DecidedBonusRate = MaxBonusRate; }

                for (int i = 0; i < LootCurrencyList.Count; i++)
                {
                    LootCurrencyInfo temp;
                    temp = new LootCurrencyInfo();

                    temp.CurrencyType = LootCurrencyList[i].CurrencyType;
                    temp.CurrencyNum = LootCurrencyList[i].CurrencyNum +
                        Mathf.RoundToInt(LootCurrencyList[i].CurrencyNum * DecidedBonusRate);
                    LootCurrencyList[i] = temp;
                }
            }
        }
    }
}
