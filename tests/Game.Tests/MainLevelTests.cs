// The main level: the data tables it reads on Awake (CSV/BaseData), the loot pools built from them, enemies spawned from them and hit.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Unlike the LevelTest subclasses, this class builds the main level's managers itself and
    /// fills in the gear text asset's names, so the weapon name lookup has entries to read.
    /// </summary>
    public class MainLevelTests : EngineTest
    {
        /// <summary>
        /// These three fields are set inside the LoadScene callback and stay null until
        /// LoadMainLevelData has run.
        /// </summary>
        LootManager m_Loot;
        CurrencyMng m_Currency;
        MainLevelScene m_Level;

        // The main level's data managers, with the gear text asset the inspector names on TotalMMManager.
        void LoadMainLevelData()
        {
            var gearText = ScriptableObject.CreateInstance<GearTextData>();
            // Nine containers keyed by TutorialWeapon01 alone; the name assertion in
            // MainLevelReadsGearAndEnemyTables expects "Blade 1", the entry at index 1, so the
            // array must reach past that index.
            var names = new GearTextData.GearTextContainer[9];
            for (int i = 0; i < names.Length; i++) names[i] = new GearTextData.GearTextContainer { Name = "Blade " + i };
            gearText.data = new Dictionary<int, GearTextData.GearTextContainer[]> { [GearData.TutorialWeapon01] = names };
            // An empty preload list means no gear prefab is registered for these tests.
            DataPreLoad.EquipmentPreList = new List<GameObject>();
            LoadScene(() =>
            {
                var total = Make<TotalMMManager>(depth: 0);
                total.GameLanguage = TotalMMManager.LanguageOfGame.English;
                // The field is private, so reflection needs NonPublic; GetField returns null if
                // the field is renamed, and SetValue then throws a NullReferenceException.
                typeof(TotalMMManager).GetField("m_GearTextData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(total, gearText);
                m_Loot = Make<LootManager>(depth: 0);
                Make<BattleInfoShowMng>(depth: 0);
                m_Currency = Make<CurrencyMng>(depth: 0);
                Make<BuffPrefabBase>(depth: 0);
                m_Level = Make<MainLevelScene>(depth: 0);
            });
        }

        [Fact]
        public void MainLevelReadsGearAndEnemyTables()
        {
            // No frame is advanced before the table reads below, so these assertions rely on data
            // the managers read when they are created.
            LoadMainLevelData();
            var blade = GearData.GetWeaponDetailInfor(GearData.TutorialWeapon01);
            Assert.Equal("12~16", blade.Dmg);
            Assert.Equal(16, blade.MaxDmg);
            Assert.Equal(0.5f, blade.AtkSpd);
            Assert.Equal(4f, blade.HeatIncr);
            Assert.Equal(400, GearData.GetMass(GearData.TutorialWeapon01));
            Assert.Equal("Blade 1", GearData.GetWeaponDetailInfor(GearData.TutorialWeapon01).Name);
            Assert.Equal(1, GearData.GetQuality(GearData.OriginArmor));
            Assert.True(GearData.IsOriginEquipment(GearData.OriginEngine_Ninja));
            // An ID absent from the tables gives a quality of -1 rather than throwing.
            Assert.Equal(-1, GearData.GetQuality(5000000));

            var breaker = EnemyData.GetEnemyDataByID(1102);
            Assert.Equal("Breaker", breaker.Name);
            Assert.Equal(20, breaker.MaxShieldV);
            Assert.Equal(0.1f, breaker.DmgVoidRate);
            Assert.False(EnemyData.CheckIfExistEnemyID(9999));
            Assert.NotNull(TalentData.GetTalentPointDataByID(20002));
            Assert.Null(TalentData.GetTalentPointDataByID(99999));
        }

        [Fact]
        public void LockedAdvancedTalentsStayOutOfTheLootUntilUnlocked()
        {
            LoadMainLevelData();
            // The loot lists are asserted only after one frame, unlike the table lookups in the
            // previous test.
            Frames(1);
            Assert.Contains(20002, m_Loot.GeneralPAbIDList);
            Assert.Contains(31001, m_Loot.HeatDissPAbIDList);
            Assert.Contains(1001610, m_Loot.AllEIDList);

            // Refreshing the unlock state drops 20002 from both the general list and the
            // not-yet-dropped list while 20001 stays, so the lock check runs per talent.
            TalentData.UpdateTalentUnlockSitu();
            Assert.DoesNotContain(20002, m_Loot.GeneralPAbIDList);
            Assert.DoesNotContain(20002, m_Loot.HasnotDropedPAbIDList);
            Assert.Contains(20001, m_Loot.HasnotDropedPAbIDList);

            m_Loot.OnUnlockAdvPAb(20002);
            Assert.Contains(20002, m_Loot.GeneralPAbIDList);
            Assert.Contains(20002, m_Loot.HasnotDropedPAbIDList);
            // Unlocking 30005 does not put it into the not-yet-dropped list, which shows the
            // unlock call only re-adds some IDs.
            m_Loot.OnUnlockAdvPAb(30005);
            Assert.DoesNotContain(30005, m_Loot.HasnotDropedPAbIDList);
        }
    
        [Fact]
        public void SpawnedEnemyTakesDamageOnItsShieldThenItsStructureAndDies()
        {
            LoadMainLevelData();
            var prefab = BreakerPrefab();

            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            var enemy = m_Level.GenerateEnemyByPrefab(prefab, Vector3.zero);
            // The state is set to Alive by hand; the last assertion then checks that the killing
            // hit switches it to Dead.
            enemy.AvatarTotalState = BasicAvatar.TotalStateOfAvatar.Alive;
            Assert.Equal(20, enemy.ShieldValue);
            Assert.Equal(80, enemy.StructValue);

            // Traced: a Normal hit of 50 empties the 20-point shield and takes structure from 80
            // to 55, and the enemy stays alive.
            enemy.GetHittedJudgement(this, BasicAvatar.TypeOfDmgOrHeal.Normal, 50, Vector3.zero, false);
            Assert.Equal(0, enemy.ShieldValue);
            Assert.Equal(55, enemy.StructValue);
            Assert.Equal(BasicAvatar.TotalStateOfAvatar.Alive, enemy.AvatarTotalState);

            // The death check sits exactly at the remaining structure: 55 kills, 54 does not.
            Assert.True(enemy.CheckIfCauseDeathByAHurt(BasicAvatar.TypeOfDmgOrHeal.Normal, 55));
            Assert.False(enemy.CheckIfCauseDeathByAHurt(BasicAvatar.TypeOfDmgOrHeal.Normal, 54));
            // An OnlyStruct hit of 60 against 55 structure leaves 0, not -5, and marks the enemy
            // Dead.
            enemy.GetHittedJudgement(this, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 60, Vector3.zero, false);
            Assert.Equal(0, enemy.StructValue);
            Assert.Equal(BasicAvatar.TotalStateOfAvatar.Dead, enemy.AvatarTotalState);
        }
    
        [Fact]
        public void PricesFollowQualityFromTheTables()
        {
            LoadMainLevelData();
            // The origin armour recycles for nothing, while the tutorial weapon gives 30 and 6.
            Assert.Equal(new[] { 0, 0 }, m_Currency.GetGearRecyclePrice(GearData.OriginArmor));
            Assert.Equal(new[] { 30, 6 }, m_Currency.GetGearRecyclePrice(GearData.TutorialWeapon01));
            Assert.Equal(16, m_Currency.GetPAbInstallPrice(24001, false));
            Assert.Equal(6, m_Currency.GetPAbUpdatePrice(24001, false));
            // An unknown talent ID still gets an install price of 8 rather than an error.
            Assert.Equal(8, m_Currency.GetPAbInstallPrice(99999, false));
            // The sell price is one total for the whole list: two chips together give 20.
            Assert.Equal(20, m_Currency.GetAListChipSellPrice(new List<int> { 10001, 22001 }));
        }

        [Fact]
        public void RecyclePriceAppliesTheGearTypeFactor()
        {
            LoadMainLevelData();
            // Only the first price entry is checked, and the expected 39 comes from the tutorial
            // armour's table row with its gear type factor applied.
            Assert.Equal(39, m_Currency.GetGearRecyclePrice(GearData.TutorialArmor)[0]);
        }
    }
}
