// The dungeon's rooms on level 1 entered by the installed robot: waves and clearing, loot boxes, the merchant, traps.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class RoomTests : DungeonTest
    {
        LootInfoListMng Info;

        static bool Spawning(DungeonRoom room) => MainLevelScene.EffectPool.GetComponentsInChildren<EnemySpawnEffect>().Any(e => e.RelativeRoom == room);

        [Fact]
        public void EnteredRoomSpawnsTheWavesOfItsLevelInTurnAndTheLastClearsItWithItsLoot()
        {
            LoadDungeon();
            EnterLevel1();
            var room = Gen.MainPath1RoomList[0];
            WalkThroughDoor(Gen.OriginDungRoom, room);
            Assert.Same(room, Robot.RelativeDungRoom);
            Assert.Equal(2, room.DecidedSpawnWaveEActList.Count); // the waves of level 1, not the one of level 2
            var first = SpawnFromEffect(room);
            Assert.Equal(1102, first.EnermyID);
            Assert.Equal(0, room.CurEnemyWaveIndex);
            Frames(10);
            Assert.False(Spawning(room));

            room.OnPlayerEnterRoom(); // the room the robot is in
            Frames(10);
            Assert.False(Spawning(room));
            Assert.Same(first, room.CurRoomAliveEnemyList.Single());

            first.GetHittedJudgement(room, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 1000, Vector3.zero, false);
            Frames(10);
            Assert.Equal(1, room.CurEnemyWaveIndex);
            var second = SpawnFromEffect(room);
            Assert.NotSame(first, second);
            Assert.False(room.IsCleared);
            Frames(10);

            second.GetHittedJudgement(room, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 1000, Vector3.zero, false);
            Frames(10);
            Assert.True(room.IsCleared);
            Assert.Equal(1, Gen.PlayerHasClearedNormalRoomNum);
            var box = Assert.IsType<EquipmentLootBox>(room.RoomLootActList[0].SpawnedLootBox);
            Assert.Contains(box, LootManager.LootMngIns.CurLootBoxThisGame);
            Assert.Same(room, box.RelativeDungRoom);
        }

        // The gear of the drop table (GenreTable.csv), a prefab each.
        static GameObject[] DropTableGear() => new[] { 1001610, 1001620, 1001730, 1001740, 1002720, 1002730, 1002820 }.Select(Gear<TutorialWeapon>)
            .Append(Gear<BasicArmor>(2000110)).Append(Gear<BasicEngine>(3000110)).Append(Gear<BasicCore>(4000110)).ToArray();

        // The loot panel's gear buttons and its recycle buttons.
        void LootPanel()
        {
            Info = Object.FindObjectOfType<LootManager>().LootInfoMng;
            var button = EngineLoop.CreatePrefab("ELootButton", typeof(RectTransform), typeof(ELootButton)).GetComponent<ELootButton>();
            Fill(button, 0);
            Info.WLootButtonPre = Info.ALootButtonPre = Info.ELootButtonPre = Info.CLootButtonPre = button.gameObject;
            Clickable(Info.EquipSellButton);
            Clickable(Info.Btn_ConfirmSell_ELoot);
        }

        // The robot walks up to the box and presses the interact key; the box's open clip and the panel's opening clip end.
        void Open(RoomLootBox box)
        {
            Robot.AssignNewPosition(box.transform.position);
            Frames(5);
            Press("Interact");
            box.MainSpAnimator.GetComponent<LootBoxAnimEvent>().OnExactlyOpened();
            Info.TotalELootUIAnim.OpenComplete();
        }

        [Fact]
        public void ClearedRoomsBoxListsItsGearTakingOneStoresItAndRecyclingOnePaysItsPrice()
        {
            LoadDungeon(LootPanel, DropTableGear());
            EnterLevel1();
            var room = Gen.MainPath1RoomList[0];
            WalkThroughDoor(Gen.OriginDungRoom, room);
            ClearWaves(room);
            var box = room.RoomLootActList[0].SpawnedLootBox;
            Robot.AssignNewPosition(box.transform.position);
            Frames(5);
            Press("Interact"); // before its appearing clip has ended
            Assert.Equal(0f, box.MainSpAnimator.GetFloat("OpenBox"));

            box.MainSpAnimator.GetComponent<LootBoxAnimEvent>().OnAppearEnd();
            Open(box);
            int gear = room.RoomLootActList[0].LootEquipmentIDList.Single();
            Assert.Equal(gear, Info.CurrentELootList.Single().MyEquipmentID);
            Click(Info.CurrentELootList[0]);
            Assert.True(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(gear));
            Frames(60);
            Info.TotalELootUIAnim.CloseBox(); // the panel's closing clip
            box.MainSpAnimator.GetComponent<LootBoxAnimEvent>().RecycleBox(); // the box's disappearing clip
            Assert.DoesNotContain(box, LootManager.LootMngIns.CurLootBoxThisGame);

            var other = LootManager.LootMngIns.CurLootBoxThisGame.OfType<EquipmentLootBox>().First();
            other.MainSpAnimator.GetComponent<LootBoxAnimEvent>().OnAppearEnd();
            Open(other);
            int recycled = Info.CurrentELootList.Single().MyEquipmentID;
            var price = CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(recycled).ToArray();
            Click(Info.EquipSellButton);
            Click(Info.Btn_ConfirmSell_ELoot);
            Assert.Equal(price[0], CurrencyMng.CurrencyMngIns.SynMetalNum);
            Assert.Equal(price[1], CurrencyMng.CurrencyMngIns.SecDataNum);
            Assert.True(price[0] > 0 && price[1] > 0);
            Assert.False(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(recycled));
        }
    }
}
