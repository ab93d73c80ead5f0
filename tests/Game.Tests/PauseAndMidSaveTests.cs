// A run in the first level: the pause menu (MainPauseMenu, UIManager, TutorialBookMng, its settings' enemy HP bar option) and the mid-run save continued from the title (MidwaySaveManager, MainLevelScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PauseAndMidSaveTests : DungeonTest
    {
        const int Talent = 10001, RandomTalent = 20001;
        BasicTalentPAbBoxUI m_Talent;
        HardLevelSelect m_Select;
        (int Armor, int Engine)? m_StyleGear;

        // The dungeon with what a run reaches besides: the rocket's difficulty panel, the midway save, the pause menu's
        // confirm box and help book, a fixed talent, a random talent's box and the talent loot panel's button; the working
        // style's origin armour and engine among the gear, if it has its own.
        void LoadRun(Action more = null)
        {
            LoadDungeon(() =>
            {
                m_Select = Make<HardLevelSelect>(depth: 1);
                Make<MidwaySaveManager>(depth: 0);
                UI.GeneralPureTextTipBox.gameObject.SetActive(false); // shown only with a tip

                var menu = Object.FindObjectOfType<MainPauseMenu>();
                menu.Background.SetActive(false);
                menu.PrimaryMenuRoot.SetActive(false);
                Clickable(menu.ConfirmBox.LeftButton);
                Clickable(menu.ConfirmBox.RightButton);
                var book = menu.HelpPage;
                for (int i = 0; i < 2; i++)
                {
                    book.TagButtonList.Add(Part<TutorialBookTag>(book.TagScrRect.content, 1));
                    book.DetailScrollRectList.Add(Part<UnityEngine.UI.ScrollRect>(book));
                }

                TalentPoolContent(Talent, RandomTalent);
                m_Talent = FixedTalent(Talent);
                var random = Resources.Load<GameObject>("UI/TalentPool/RandomPool/General/RanPAbBox_" + RandomTalent).GetComponent<BasicTalentPAbBoxUI>();
                Fill(random, 0);
                random.RelativePAbID = RandomTalent; // a random talent's box, as the talent pool loads it
                var lootButton = EngineLoop.CreatePrefab("LootPAbButton", typeof(RectTransform), typeof(PAbLootButton)).GetComponent<PAbLootButton>();
                Fill(lootButton, 0);
                Object.FindObjectOfType<LootManager>().LootInfoMng.LootPAbButtonPre = lootButton.gameObject; // the talent loot panel's button
                more?.Invoke();
            }, m_StyleGear is { } style ? new[] { Gear<BasicArmor>(style.Armor), Gear<BasicEngine>(style.Engine) } : new GameObject[0]);
        }

        // The game started again and continued from the title: the loading scene, then StartByContinue on the TotalMMManager the
        // title hands on; the game's midway save version the run was saved under ("") or another. The hall launches the saved run,
        // which loads its level's rooms under their labels and builds the saved dungeon from them. (The stand-in's Addressables hold
        // no asset under the labels: once loaded, the level's lists are handed in as its labels would load them.)
        void Continue(string saveVersion = "")
        {
            EngineLoop.Reset();
            LoadingScene();
            (GameObject Origin, GameObject Merchant, List<GameObject> Normal, List<GameObject> Boss) level = default;
            HallFrames = 200; // short of the hall's launch, which comes once the robot stands in it
            LoadRun(() =>
            {
                var total = Object.FindObjectOfType<TotalMMManager>();
                total.MidwaySaveVersion = saveVersion;
                Set(total, "m_StartByContinue", true);
                Level.AbleToContinue = true; // as the scene holds it: nothing else sets it before the first launch
                level = (DataPreLoad.OriginRoomPre, DataPreLoad.MerchantRoomPre, DataPreLoad.NormalRoomList, DataPreLoad.BossRoomList);
            });
            for (int i = 0; i < 50 && (!DataPreLoad.OriginRoomPre || DataPreLoad.OriginRoomPre == level.Origin); i++)
                Frames(1); // until a blank stands for the origin room (a fresh run loads none)
            (DataPreLoad.OriginRoomPre, DataPreLoad.MerchantRoomPre, DataPreLoad.NormalRoomList, DataPreLoad.BossRoomList) = level;
            Frames(1); // the saved run's dungeon built from them
        }

        [Fact]
        public void StartPausesTheRunWithTheMenuThatResumesShowsTheHelpBookAndSavesAndQuits()
        {
            LoadRun();
            var menu = MainPauseMenu.InsMenu;
            var ui = UIManager.UIMInstance;
            Click(m_Select.Btn_Hard);
            Press("Start"); // while the level is generated: no run yet
            Assert.Equal(UIManager.TotalModuleOfUI.Null, ui.CurUITotalModule);
            Assert.False(menu.PrimaryMenuRoot.activeSelf);
            LandCabin();

            Press("Start");
            Assert.Equal(UIManager.TotalModuleOfUI.System, ui.CurUITotalModule);
            Assert.True(menu.PrimaryMenuRoot.activeSelf);
            Assert.Equal(0, Time.timeScale);
            Click(menu.Btn_Resume);
            Assert.Equal(UIManager.TotalModuleOfUI.Null, ui.CurUITotalModule);
            Assert.False(menu.PrimaryMenuRoot.activeSelf);
            Assert.Equal(1, Time.timeScale);

            Press("Start");
            Click(menu.Btn_Help);
            var book = menu.HelpPage;
            Assert.True(book.MainPart.activeSelf);
            Assert.Equal(0, Time.timeScale);
            Assert.True(book.MyTagList[0].RelativeContentPanel.activeSelf);
            Assert.False(book.MyTagList[1].RelativeContentPanel.activeSelf);
            Click(book.MyTagList[1]);
            Assert.False(book.MyTagList[0].RelativeContentPanel.activeSelf);
            Assert.True(book.MyTagList[1].RelativeContentPanel.activeSelf);
            Press("Start"); // closes the book, back to the menu
            Assert.False(book.MainPart.activeSelf);
            Assert.True(menu.PrimaryMenuRoot.activeSelf);
            Assert.Equal(0, Time.timeScale);

            // Both confirm boxes rejected with the mouse: a later Submit press answers neither, in the menu or in the run resumed.
            Click(menu.Btn_SaveAndQuit);
            Click(menu.ConfirmBox.RightButton);
            Click(menu.Btn_Giveup);
            Click(menu.ConfirmBox.RightButton);
            Frames(10);
            Press("Submit");
            Assert.False(EngineLoop.QuitRequested);
            Assert.False(Level.PlayerDeadThisTime);
            Click(menu.Btn_Resume);
            Frames(10);
            Press("Submit");
            Assert.False(EngineLoop.QuitRequested);
            Press("Start");

            Click(menu.Btn_SaveAndQuit);
            Assert.Equal(Vector3.one, menu.ConfirmBox.transform.localScale);
            Click(menu.ConfirmBox.LeftButton);
            Assert.True(MidwaySaveManager.PreMidSave()); // a readable save of this version, as the title's Continue asks
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void EnemyHPBarsTurnedOffAndBackOnInTheSettingsComeBackOverTheRoomsEnemy()
        {
            GamePlaySetting page = null;
            LoadRun(() => // the enemy HP bar's prefab (the bars shown always, the setting's default)
            {
                var bar = EngineLoop.CreatePrefab("EnemyHPBar", typeof(RectTransform), typeof(EnemyHPBar)).GetComponent<EnemyHPBar>();
                Fill(bar, 0);
                bar.FadGroup = new UnityEngine.UI.Image[0];
                Object.FindObjectOfType<BattleInfoShowMng>().EnemyHPBarPre = bar.gameObject;
                page = Object.FindObjectOfType<GamePlaySetting>(true); // the settings' game page and its four HP display options
                page.HPDisplaySelector.options = Enumerable.Range(0, 4).Select(_ => new UnityEngine.UI.Dropdown.OptionData()).ToList();
            });
            Click(m_Select.Btn_Hard);
            LandCabin();
            var menu = MainPauseMenu.InsMenu;
            void PickHPDisplay(int option) // in the pause menu's settings, on the game page
            {
                Press("Start");
                Click(menu.Btn_Setting);
                Click(menu.Second_SettingPage.Btn_GameSetting);
                Frames(1); // the page shown
                page.HPDisplaySelector.value = option;
            }

            PickHPDisplay(1); // always off
            for (int i = 0; i < 3; i++) Press("Start"); // out of the page, the settings and the menu
            var room = Gen.MainPath1RoomList[0];
            WalkThroughDoor(Gen.OriginDungRoom, room);
            var enemy = SpawnFromEffect(room);
            Assert.Null(enemy.MyHPBar);
            PickHPDisplay(0); // always on
            Assert.NotNull(enemy.MyHPBar);
        }

        // The dungeon's rooms: their IDs, coordinates and whether they are cleared.
        List<(int, int, int, bool)> Rooms() => Gen.PlacedUpperRoomsList.Select(r => (r.DungRoomID, r.Coordinate[0], r.Coordinate[1], r.IsCleared)).OrderBy(r => r).ToList();

        [Fact]
        public void ARunSavedAndContinuedComesBackWithItsLevelGearCurrenciesAndTalents()
        {
            LoadRun();
            HideBattleInfo();
            Click(m_Select.Btn_Hard); // the launch on the Hard difficulty
            LandCabin();
            var cleared = Gen.MainPath1RoomList[0];
            WalkThroughDoor(Gen.OriginDungRoom, cleared);
            ClearWaves(cleared);
            Assert.True(cleared.IsCleared);
            var info = LootManager.LootMngIns.LootInfoMng;
            LootManager.LootMngIns.OpenPAbLootListUI(new List<int> { RandomTalent }, null); // a talent box opened: the random talent picked up
            info.TotalPAbLootUIAnim.OpenComplete();
            Click(info.LootPAbListTrans.GetComponentInChildren<PAbLootButton>());
            info.TotalPAbLootUIAnim.CloseBox();
            UIManager.UIMInstance.OpenMachineLabByBackpack();
            Frames(30);
            Lab.EquipGearPanle.EquippedWpBox02.OnPointerEnter(new PointerEventData(EventSystem.current));
            Press("Unload");
            Frames(70);
            Press("R1");
            var currency = CurrencyMng.CurrencyMngIns;
            currency.SynMetalNum = 345;
            currency.SecDataNum = 300;
            Hold(m_Talent, 60);
            Assert.Equal(1, m_Talent.CurPAbLevel);
            MidwaySaveManager.Instance.Save(); // as save-and-quit does
            int data = currency.SecDataNum;
            var rooms = Rooms();

            // The dungeon rebuilt from the save: its rooms at their coordinates, cleared as they were; the robot lands in its origin room.
            Continue();
            Assert.Equal(rooms, Rooms());
            LandCabin();
            Assert.Same(Gen.OriginDungRoom, Robot.RelativeDungRoom);
            Assert.Equal(1, Level.CurSelectLv);
            Assert.Equal(1, LevelAdjuster.InsLevelAdjuster.CurHardLevel);
            Assert.Equal(1, MMDungeonGenerator.MMDGIns.CurLevelIndex);
            Assert.Equal(GearData.OriginWeapon01, Robot.Weapon01.EquipmentID);
            Assert.Null(Robot.Weapon02);
            Assert.True(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(GearData.OriginWeapon02));
            Assert.Equal((345, data), (CurrencyMng.CurrencyMngIns.SynMetalNum, CurrencyMng.CurrencyMngIns.SecDataNum));
            Assert.Equal(1, m_Talent.CurPAbLevel);
            Assert.Contains(Talent, Lab.TalentPoolManager.ActivedPAbIDList);
            Assert.Contains(RandomTalent, Lab.TalentPoolManager.RemainRandomPAbBoxList.Select(b => b.RelativePAbID));

            // A save of another version is not continued: the run starts afresh.
            Continue("2");
            Assert.Equal(0, Level.CurSelectLv);
            Assert.Equal(GearData.OriginWeapon02, Robot.Weapon02.EquipmentID);
            Assert.Equal(0, m_Talent.CurPAbLevel);
        }

        // The loot manager's random chip drop, a random talent's box, as the inspector sets it.
        static RActSpawnLoot ChipDrop(LootManager loot) => loot.transform.Find("m_GenericRandomChipLootAction").GetComponent<RActSpawnLoot>();

        [Fact]
        public void ATalentBoxLeftInARunSavedIsContinuedWithItsTalentsAndOpens()
        {
            LoadRun(() => ChipDrop(Object.FindObjectOfType<LootManager>()).OriginLootClass = LootManager.ClassOfLoot.RandomChip);
            HideBattleInfo();
            Click(m_Select.Btn_Hard);
            LandCabin();
            var loot = LootManager.LootMngIns;
            loot.CurrentRandomChipDropRate = 1; // the chip drop is due: the box drops in the origin room
            Assert.True(loot.RequsetDropRandomChipLoot(Gen.OriginDungRoom));
            var talents = ChipDrop(loot).LootPAbIDList.ToList();
            Assert.NotEmpty(talents);
            MidwaySaveManager.Instance.Save();

            // Continued, the box stands again in its room, holding its talents; the robot opens it and they are listed.
            Continue();
            LandCabin();
            var box = Assert.IsType<PAbLootBox>(LootManager.LootMngIns.CurLootBoxThisGame.Single());
            var clip = box.MainSpAnimator.GetComponent<LootBoxAnimEvent>();
            clip.OnAppearEnd();
            Robot.AssignNewPosition(box.transform.position);
            Frames(5);
            Press("Interact");
            Assert.Equal(1f, box.MainSpAnimator.GetFloat("OpenBox"));
            clip.OnExactlyOpened();
            Assert.Equal(talents, LootManager.LootMngIns.LootInfoMng.LootPAbListTrans.GetComponentsInChildren<PAbLootButton>(true).Select(b => b.RelativePAbID));
        }

        [Fact]
        public void ARunOfAnotherWorkingStyleContinuedWearsItsOriginArmourAndEngineWithNoFurtherCopy()
        {
            SaveArchive(new MMArchiveData { WorkingStyle = "1007", UnlockedStyleList = { "1000", "1007" } }); // the ninja style
            m_StyleGear = (GearData.OriginArmor_Ninja, GearData.OriginEngine_Ninja);
            LoadRun();
            HideBattleInfo();
            Click(m_Select.Btn_Hard);
            LandCabin();
            MidwaySaveManager.Instance.Save();

            Continue();
            Assert.Equal((GearData.OriginArmor_Ninja, GearData.OriginEngine_Ninja), (Robot.ArmorMode.EquipmentID, Robot.EngineMode.EquipmentID));
            // Besides the parts worn, only the origin ones the save restores for the lab.
            Assert.Single(Object.FindObjectsOfType<BasicArmor>(), a => a.EquipmentID == GearData.OriginArmor_Ninja && a != Robot.ArmorMode);
            Assert.Single(Object.FindObjectsOfType<BasicEngine>(), e => e.EquipmentID == GearData.OriginEngine_Ninja && e != Robot.EngineMode);
        }
    }
}
