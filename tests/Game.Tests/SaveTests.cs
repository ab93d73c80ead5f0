// The midway save: Save/Mid.sav under the data folder, nested SaveDataContainers through IOHelper, its version check.
using System.IO;
using MMMobile;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : EngineTest
    {
        /// <summary>
        /// Path of the midway save under the test data folder. Both tests use this file, and each
        /// one writes the contents it needs before checking them.
        /// </summary>
        string MidFile => Path.Combine(DataDir, "Save", "Mid.sav");

        /// <summary>
        /// Makes a TotalMMManager and a MidwaySaveManager. The version given here is the one the
        /// tests compare with a save's MidwaySaveVer: "1.2" against "1.2" is accepted, and "1.1"
        /// against "1.2" is refused.
        /// </summary>
        TotalMMManager Managers(string saveVersion)
        {
            var total = new GameObject("TotalMMManager").AddComponent<TotalMMManager>();
            total.MidwaySaveVersion = saveVersion;
            new GameObject("MidwaySaveManager").AddComponent<MidwaySaveManager>();
            return total;
        }

        [Fact]
        public void MidwaySaveRoundTripsNestedContainers()
        {
            Managers("1.2");
            var currency = new GameObject("CurrencyMng").AddComponent<CurrencyMng>();
            currency.SynMetalNum = 345;
            currency.SecDataNum = 12;
            // The file holds a container around MidwaySaveData. Its Currency is itself a container
            // from ExtractMidway, so reading it back takes two Unbox steps.
            IOHelper.SetData(MidFile, new SaveDataContainer(new MidwaySaveManager.MidwaySaveData
            {
                HardLv = 2, Currency = currency.ExtractMidway(), MidwaySaveVer = "1.2",
            }));

            // The file exists, reads back, and its version "1.2" equals the manager's, so
            // PreMidSave accepts it.
            Assert.True(MidwaySaveManager.PreMidSave());
            var read = ((SaveDataContainer)IOHelper.GetData(MidFile, typeof(SaveDataContainer))).Unbox<MidwaySaveManager.MidwaySaveData>();
            var money = read.Currency.Unbox<CurrencyMng.CurrencySaveData>();
            Assert.Equal(2, read.HardLv);
            // SynMetalNum 345 and SecDataNum 12 come back as SMNum and SDNum through the inner
            // container.
            Assert.Equal(345, money.SMNum);
            Assert.Equal(12, money.SDNum);
        }

        [Fact]
        public void NoContinueWithoutAMatchingReadableSave()
        {
            Managers("1.2");
            // No file has been written yet.
            Assert.False(MidwaySaveManager.PreMidSave());

            IOHelper.SetData(MidFile, new SaveDataContainer(new MidwaySaveManager.MidwaySaveData { MidwaySaveVer = "1.1" }));
            // The file exists, so MidSaveExist is true, but its version "1.1" is not "1.2".
            Assert.True(MidwaySaveManager.MidSaveExist());
            Assert.False(MidwaySaveManager.PreMidSave());

            // Text that cannot be read as a save must give false, not an exception.
            File.WriteAllText(MidFile, "{ not a save");
            Assert.False(MidwaySaveManager.PreMidSave());
        }
    }
}
