// Talents unlocked at the talent unlock panel: the advanced talent joins the loot, and the unlock is kept in the archive.
using Xunit;

namespace Game.Tests
{
    public class TalentTests : LevelTest
    {
        [Fact]
        public void UnlockedAdvancedTalentIsArchivedAndStaysInTheLoot()
        {
            TalentUnlockPanel panel = null;
            LoadMainLevel(() => panel = Make<TalentUnlockPanel>(depth: 0));
            // This is the live list, so the asserts below see every later change to it.
            var unlocked = TalentData.Ins.CurAllUnlockedTalentIDList;
            TalentData.UpdateTalentUnlockSitu();
            Assert.DoesNotContain(20002, LootManager.LootMngIns.GeneralPAbIDList);

            panel.UnlockATalent(20002);
            // Unlocking the same talent twice keeps a single entry.
            panel.UnlockATalent(20002);
            Assert.Equal(new[] { 20002 }, unlocked);
            Assert.Contains(20002, LootManager.LootMngIns.GeneralPAbIDList);

            // Emptying the live list and reading the archive shows the unlock came from the
            // archive.
            unlocked.Clear();
            MMArchiveManager.ArchiveMngIns.ReadArchive();
            Assert.Equal(new[] { 20002 }, unlocked);
            TalentData.UpdateTalentUnlockSitu();
            Assert.Contains(20002, LootManager.LootMngIns.GeneralPAbIDList);
        }
    }
}
