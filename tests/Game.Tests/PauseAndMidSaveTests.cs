// A run in the first level: the pause menu (MainPauseMenu, UIManager, TutorialBookMng) and the mid-run save continued from the title (MidwaySaveManager, MainLevelScene).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PauseAndMidSaveTests : HallTest, IDisposable
    {
        const int Talent = 10001;
        BasicTalentPAbBoxUI m_Talent;
        HardLevelSelect m_Select;

        // A part of a prefab: a child object holding the component, its own references filled.
        static T Child<T>(Component prefab) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(prefab.transform, false);
            var part = go.AddComponent<T>();
            Fill(part, 0);
            return part;
        }

        static GameObject Prefab<T>() where T : Component
        {
            var c = EngineLoop.CreatePrefab(typeof(T).Name, typeof(T)).GetComponent<T>();
            Fill(c, 0);
            return c.gameObject;
        }

        // A room prefab of the level: its four door areas (the wall as built, the opened way), door anchors and its own parts.
        static GameObject Room<T>(int id) where T : DungeonRoom
        {
            var room = Prefab<T>().GetComponent<T>();
            room.DungRoomID = id;
            for (int i = 0; i < 4; i++)
            {
                Child<ChangableRoomArea>(room.DoorOriAreaParent);
                Child<RoomNewArea>(room.DoorNewAreaParent).NewAreaDir = (RoomNewArea.DirOfNewArea)i;
                new GameObject("Door" + i).transform.SetParent(room.DoorTransParent, false);
            }
            if (room is OriginDungRoom origin)
            {
                origin.IfClearedAtBegin = true;
                origin.PoorRobot = origin.CabinFallingSEPre = origin.CabinLandSEPre = null; // the cabin lands; its sounds left out
                origin.PlayerCabin = Child<OriRoomCabin>(origin);
                origin.PlayerCabin.MyOriRoom = origin;
                origin.PlayerCabin.BodyAnim.gameObject.AddComponent<OriRoomCabinAnimEvent>().MyCabin = origin.PlayerCabin;
            }
            if (room is MerchantRoom shop) shop.MyMerchantNPC = Child<MerchantNPC>(shop);
            if (room is BasicBossRoom boss) boss.CabinToNextLv = Child<BossRoomCabin>(boss);
            return room.gameObject;
        }

        static GameObject Weapon(int id)
        {
            var weapon = Gear<TutorialWeapon>(id).GetComponent<TutorialWeapon>();
            weapon.CanFireDetectArea = Child<FirePositionDetect>(weapon);
            return weapon.gameObject;
        }

        // The hall with what a run reaches: the first level's rooms and doors (as the loading scene leaves them), the shop and help
        // panels, the pause menu's confirm box, a fixed talent, the midway save.
        void LoadRunHall(Action more = null)
        {
            DataPreLoad.OriginRoomPre = Room<OriginDungRoom>(100);
            DataPreLoad.MerchantRoomPre = Room<MerchantRoom>(200);
            DataPreLoad.NormalRoomList = new List<GameObject> { Room<DungeonRoom>(301), Room<DungeonRoom>(302) };
            DataPreLoad.BossRoomList = new List<GameObject> { Room<BasicBossRoom>(400) };
            DataPreLoad.GenUnderRoomGroup = new List<GameObject>();
            DataPreLoad.DeadPieceList_BioSmall = DataPreLoad.DeadPieceList_BioLarge = DataPreLoad.DeadPieceList_MacSmall = DataPreLoad.DeadPieceList_MacLarge = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                DataPreLoad.NormalDoorGroup[i] = Prefab<Door>();
                DataPreLoad.NormalDoorGroup[i].GetComponent<Door>().DoorAnim.gameObject.AddComponent<DoorAnimEvent>();
                DataPreLoad.BossRoomPortal[i] = Prefab<BossRoomDoorPortal>();
                DataPreLoad.BossRoomPortal[i].GetComponent<BossRoomDoorPortal>().InteractAreaSprite.AddComponent<SpriteCustomRender>();
            }
            LoadHall(() =>
            {
                Make<LevelAdjuster>(depth: 0);
                m_Select = Make<HardLevelSelect>(depth: 1);
                Make<MidwaySaveManager>(depth: 0);
                Object.FindObjectOfType<MMDungeonGenerator>().AbdLabLvProp = Make<PropertyForPlacingRoom>(depth: 0);
                Fill(Object.FindObjectOfType<LootManager>().LootInfoMng.GoodsPanel.AddComponent<GoodsSellPanel>(), 1);
                var icons = Object.FindObjectOfType<IconManager>();
                icons.UpRoad = icons.DownRoad = icons.LeftRoad = icons.RightRoad = Prefab<GenPosTip>(); // a door's tip off screen
                var ui = Object.FindObjectOfType<UIManager>();
                ui.GeneralPureTextTipBox.gameObject.SetActive(false); // shown only with a tip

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

                var text = ScriptableObject.CreateInstance<TalentTextData>();
                var name = new TalentTextData.TalentTextContainer { Name = "FixedGeneral", Description = "", Lv1Value = "", Lv2Value = "", Lv3Value = "", Lv4Value = "", Lv5Value = "" };
                text.data = new Dictionary<int, TalentTextData.TalentTextContainer[]> { [Talent] = new[] { name, name, name, name, name, name, name, name, name } };
                Set(Object.FindObjectOfType<TotalMMManager>(), "m_TalentTextData", text);
                var pool = Lab.TalentPoolManager;
                var group = new GameObject("FixGroup_General", typeof(RectTransform)).GetComponent<RectTransform>();
                group.SetParent(pool.transform, false);
                pool.FixPAbGroupList.Add(group);
                for (int i = 0; i < 4; i++) pool.PAbInfoBox.TextBoxList.Add(Part<UnityEngine.UI.Text>(pool.PAbInfoBox));
                m_Talent = Part<BasicTalentPAbBoxUI>(group);
                m_Talent.RelativePAbID = Talent;
                pool.TalentHoldSFXPre = pool.TalentAddSFXPre = pool.TalentRemoveSFXPre = Sound<SoundEffectObj>();
                for (int i = 0; i < 3; i++) pool.TotalTagManager.TagButtonList.Add(Part<BasicTagButton>(pool.TotalTagManager));
                more?.Invoke();
            }, Weapon(GearData.OriginWeapon01), Weapon(GearData.OriginWeapon02));
        }

        // The launch into the first level on the Hard difficulty (the rocket's difficulty panel), then the cabin lands in the origin room.
        void LandCabin()
        {
            Frames(150);
            MMDungeonGenerator.MMDGIns.OriginDungRoom.PlayerCabin.BodyAnim.GetComponent<OriRoomCabinAnimEvent>().SpawnLandEffect(); // the fall clip's event
            Frames(150);
        }

        // The mouse button held on the object for the frames, as the event system sends it.
        static void Hold(Component target, int frames)
        {
            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            Frames(frames);
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerUpHandler);
            Frames(1);
        }

        // The game started again and continued from the title: StartByContinue on the TotalMMManager the title hands on;
        // the game's midway save version the run was saved under ("") or another.
        void Continue(string saveVersion = "")
        {
            EngineLoop.Reset();
            LoadRunHall(() =>
            {
                var total = Object.FindObjectOfType<TotalMMManager>();
                total.MidwaySaveVersion = saveVersion;
                Set(total, "m_StartByContinue", true);
                Level.AbleToContinue = true; // as the scene holds it: nothing else sets it before the first launch
            });
        }

        // The level's rooms are not left to the next test.
        void IDisposable.Dispose()
        {
            DataPreLoad.OriginRoomPre = DataPreLoad.MerchantRoomPre = null;
            DataPreLoad.NormalRoomList = DataPreLoad.BossRoomList = DataPreLoad.GenUnderRoomGroup = null;
            Array.Clear(DataPreLoad.NormalDoorGroup);
            Array.Clear(DataPreLoad.BossRoomPortal);
            Dispose();
        }

        [Fact]
        public void StartPausesTheRunWithTheMenuThatResumesShowsTheHelpBookAndSavesAndQuits()
        {
            LoadRunHall();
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

            Click(menu.Btn_SaveAndQuit);
            Assert.Equal(Vector3.one, menu.ConfirmBox.transform.localScale);
            Click(menu.ConfirmBox.LeftButton);
            Assert.True(MidwaySaveManager.PreMidSave()); // a readable save of this version, as the title's Continue asks
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ARunSavedAndContinuedComesBackWithItsLevelGearCurrenciesAndTalents()
        {
            LoadRunHall();
            Click(m_Select.Btn_Hard);
            LandCabin();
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

            Continue();
            Assert.Equal(1, Level.CurSelectLv);
            Assert.Equal(1, LevelAdjuster.InsLevelAdjuster.CurHardLevel);
            Assert.Equal(1, MMDungeonGenerator.MMDGIns.CurLevelIndex);
            Assert.Equal(GearData.OriginWeapon01, Robot.Weapon01.EquipmentID);
            Assert.Null(Robot.Weapon02);
            Assert.True(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(GearData.OriginWeapon02));
            Assert.Equal((345, data), (CurrencyMng.CurrencyMngIns.SynMetalNum, CurrencyMng.CurrencyMngIns.SecDataNum));
            Assert.Equal(1, m_Talent.CurPAbLevel);
            Assert.Contains(Talent, Lab.TalentPoolManager.ActivedPAbIDList);

            // A save of another version is not continued: the run starts afresh.
            Continue("2");
            Frames(60);
            Assert.Equal(0, Level.CurSelectLv);
            Assert.Equal(GearData.OriginWeapon02, Robot.Weapon02.EquipmentID);
            Assert.Equal(0, m_Talent.CurPAbLevel);
        }
    }
}
