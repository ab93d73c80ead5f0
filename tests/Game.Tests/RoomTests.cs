// The dungeon's rooms on level 1 entered by the installed robot: waves and clearing, loot boxes, the merchant, traps and crates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class RoomTests : DungeonTest
    {
        LootInfoListMng Info;

        /// <summary>
        /// True while any EnemySpawnEffect under the effect pool names this room as its
        /// RelativeRoom. The first test uses it to check that no wave is still pending once its
        /// enemy has appeared.
        /// </summary>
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
            // The wave index stays at 0 while the first wave's enemy is alive. The next wave only
            // comes after that enemy dies.
            Assert.Equal(0, room.CurEnemyWaveIndex);
            Frames(10);
            Assert.False(Spawning(room));

            // Entering the room again while it is already occupied must not start another wave.
            // Ten frames later there is still no spawn effect, and the alive list holds only the
            // first enemy.
            room.OnPlayerEnterRoom(); // the room the robot is in
            Frames(10);
            Assert.False(Spawning(room));
            Assert.Same(first, room.CurRoomAliveEnemyList.Single());

            // A 1000-point structure hit kills the first enemy. This moves CurEnemyWaveIndex to 1
            // and spawns a second, different enemy, while the room stays uncleared.
            first.GetHittedJudgement(room, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 1000, Vector3.zero, false);
            Frames(10);
            Assert.Equal(1, room.CurEnemyWaveIndex);
            var second = SpawnFromEffect(room);
            Assert.NotSame(first, second);
            Assert.False(room.IsCleared);
            Frames(10);

            // Killing the enemy of the last wave clears the room and raises the
            // cleared-normal-room count to 1. It also spawns the first loot action's box, which is
            // an EquipmentLootBox listed in the game's current boxes and tied to this room.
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
            // The panel is read from the scene's LootManager, so this callback only works once
            // that object exists in the loaded dungeon.
            Info = Object.FindObjectOfType<LootManager>().LootInfoMng;
            var button = EngineLoop.CreatePrefab("ELootButton", typeof(RectTransform), typeof(ELootButton)).GetComponent<ELootButton>();
            Fill(button, 0);
            // One button object serves as the prefab for all four loot button kinds, so every
            // listed gear entry gets an ELootButton whatever its kind.
            Info.WLootButtonPre = Info.ALootButtonPre = Info.ELootButtonPre = Info.CLootButtonPre = button.gameObject;
            // Both selling buttons are made clickable so the recycle test's Click calls reach
            // them.
            Clickable(Info.EquipSellButton);
            Clickable(Info.Btn_ConfirmSell_ELoot);
        }

        // The robot walks up to the box and presses the interact key; the box's open clip and the panel's opening clip end.
        void Open(RoomLootBox box)
        {
            // Frames pass between the move and the key press so the new position is in effect when
            // the interaction is checked.
            Robot.AssignNewPosition(box.transform.position);
            Frames(5);
            Press("Interact");
            // The box's opened event comes before the panel's OpenComplete. The panel's
            // CurrentELootList is only read after both have run.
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
            // Interacting while the box's appearing clip still runs leaves the OpenBox parameter
            // at 0, so the box cannot be opened mid-appear.
            Press("Interact"); // before its appearing clip has ended
            Assert.Equal(0f, box.MainSpAnimator.GetFloat("OpenBox"));

            box.MainSpAnimator.GetComponent<LootBoxAnimEvent>().OnAppearEnd();
            Open(box);
            // The room's first loot action decided exactly one gear ID, and the opened panel lists
            // exactly that one.
            int gear = room.RoomLootActList[0].LootEquipmentIDList.Single();
            Assert.Equal(gear, Info.CurrentELootList.Single().MyEquipmentID);
            // Taking the entry stores the gear in the lab's inventory, keyed by its ID.
            Click(Info.CurrentELootList[0]);
            Assert.True(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(gear));
            Frames(60);
            Info.TotalELootUIAnim.CloseBox(); // the panel's closing clip
            // Recycling is what removes the box from the game's current box list; the panel closes
            // before that.
            box.MainSpAnimator.GetComponent<LootBoxAnimEvent>().RecycleBox(); // the box's disappearing clip
            Assert.DoesNotContain(box, LootManager.LootMngIns.CurLootBoxThisGame);

            // The test needs at least one other equipment box still listed after the first one is
            // recycled.
            var other = LootManager.LootMngIns.CurLootBoxThisGame.OfType<EquipmentLootBox>().First();
            other.MainSpAnimator.GetComponent<LootBoxAnimEvent>().OnAppearEnd();
            Open(other);
            int recycled = Info.CurrentELootList.Single().MyEquipmentID;
            // The price is read before selling. Since the totals afterwards equal price[0] and
            // price[1], both currencies start at zero here.
            var price = CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(recycled).ToArray();
            Click(Info.EquipSellButton);
            // Selling takes two clicks, the sell button and then its confirmation; the gear then
            // leaves the inventory.
            Click(Info.Btn_ConfirmSell_ELoot);
            Assert.Equal(price[0], CurrencyMng.CurrencyMngIns.SynMetalNum);
            Assert.Equal(price[1], CurrencyMng.CurrencyMngIns.SecDataNum);
            Assert.True(price[0] > 0 && price[1] > 0);
            Assert.False(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(recycled));
        }

        // The goods panel's three goods buttons; the boxes (weapon, armour, engine, core) of the goods' and the equipped gear's
        // detail panels, the goods' weapon box the merchant's; the loot box panel hidden until a box opens.
        void GoodsPanel()
        {
            Info = Object.FindObjectOfType<LootManager>().LootInfoMng;
            // Three goods buttons are made, matching the three goods the merchant test expects in
            // order.
            for (int i = 0; i < 3; i++) Info.GoodsButtonList.Add(Part<EGoodsButton>(Info.GoodsListNode));
            foreach (var panel in new[] { Info.MerDetailBoxRootNode, Info.EquippedEDteailPanel })
            {
                // Each panel gets four detail boxes. The tests use index 0 for the weapon and
                // index 1 for the armour.
                panel.DetailBoxList = Enumerable.Range(0, 4).Select(_ => Part<EquipmentDetailTextBox>(panel)).ToList();
                // Every box gets fresh, empty text lists.
                panel.DetailBoxList.ForEach(box => (box.TextList, box.PropCompareTextList) = (new List<Text>(), new List<Text>()));
                foreach (var text in new[] { panel.ElecCostTxt, panel.PerPointAbTile }) // each in its own row
                    text.transform.SetParent(Part<RectTransform>(panel), false);
            }
            // The merchant's weapon detail box is the first box of the merchant panel, which the
            // compare test checks is shown.
            Info.MerWLootDetailBox = Info.MerDetailBoxRootNode.DetailBoxList[0];
            Info.TotalELootPanel.SetActive(false);
        }

        [Fact]
        public void MerchantSellsUnlockedGearForMetalRefusesTooLittleAndRefreshesForItsPrice()
        {
            LoadDungeon(GoodsPanel, DropTableGear());
            EnterLevel1();
            var shop = Gen.TheMerchantRoom;
            // The door is taken from the first neighbour of the shop that is non-null and has an
            // active new area linking to the shop. The null check uses Unity's object-to-bool
            // conversion, which also skips destroyed rooms.
            WalkThroughDoor(shop.LinkedDungRoomArray.First(r => r && r.ActivedNewAreaList.Any(a => a.LinkedRoom == shop)), shop);
            var merchant = shop.MyMerchantNPC;
            var loot = LootManager.LootMngIns;
            // A copy is taken before the shop opens, because stocking goods removes their IDs from
            // HasnotDropedEIDList.
            var droppable = loot.HasnotDropedEIDList.ToList(); // the unlocked gear (the chainsaw, glaive and charge blade are locked)
            Assert.Equal(new[] { 1002720, 1002730, 1002820 }, loot.CurLockedEIDList.Intersect(loot.AllEIDList).OrderBy(id => id));
            // The droppable gear is exactly all gear minus the locked IDs, compared in sorted
            // order.
            Assert.Equal(loot.AllEIDList.Except(loot.CurLockedEIDList).OrderBy(id => id), droppable.OrderBy(id => id));
            Robot.AssignNewPosition(merchant.transform.position);
            Frames(5);
            Press("Interact");
            Frames(2);
            Assert.Equal("Have a look.", Box.Comment.text);
            Press("Submit");
            Info.MerchantUIEvent.OpenComplete(); // the panel's opening clip
            // The goods buttons list the merchant's remaining IDs in the same order. All three
            // come from the unlocked gear.
            var goods = merchant.LastTimeRemainedEIDList.ToList();
            Assert.Equal(goods, Info.GoodsButtonList.Select(b => b.MyEquipmentID));
            Assert.Equal(3, goods.Intersect(droppable).Count());
            Assert.Empty(goods.Intersect(loot.HasnotDropedEIDList)); // on sale, they no longer drop

            var first = Info.GoodsButtonList[0];
            // With one metal short of the cost, the purchase is refused with a message, the metal
            // is unchanged and nothing enters the inventory.
            CurrencyMng.CurrencyMngIns.SynMetalNum = first.Cost - 1;
            Click(first);
            Frames(2);
            Assert.Equal("NotEnoughCash", Box.Comment.text);
            Press("Submit");
            Assert.Equal(first.Cost - 1, CurrencyMng.CurrencyMngIns.SynMetalNum);
            Assert.False(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(goods[0]));

            CurrencyMng.CurrencyMngIns.SynMetalNum = 1000;
            int cost = first.Cost;
            Click(first);
            // A purchase deducts exactly the button's cost. The bought ID leaves the front of
            // LastTimeRemainedEIDList and the rest keep their order.
            Assert.Equal(1000 - cost, CurrencyMng.CurrencyMngIns.SynMetalNum);
            Assert.True(Lab.EquipGearPanle.InventoryEBoxDict.ContainsKey(goods[0]));
            Assert.Equal(goods.Skip(1), merchant.LastTimeRemainedEIDList);

            var panel = Info.GoodsSellPanelScript;
            Click(panel.WeaponRefreshButton);
            // The weapon refresh is paid at once: metal goes from 1000 − cost down by
            // RefreshGearBasePrice more.
            Assert.Equal(1000 - cost - CurrencyMng.CurrencyMngIns.RefreshGearBasePrice, CurrencyMng.CurrencyMngIns.SynMetalNum); // the base price times the weapons' factor 1
            panel.RefreshEvent.OpenComplete(); // the refresh clip's events
            panel.RefreshEvent.Recycle();
            Frames(2);
            Assert.Equal("Refresh", Box.Comment.text);
            Press("Submit");
            var refreshed = merchant.LastTimeRemainedEIDList;
            // After the refresh clip's events and the dialog, only interactable buttons show the
            // new stock. A weapon refresh yields only IDs whose GetGearType is 1, and the stock
            // differs from what was left before.
            Assert.Equal(refreshed, Info.GoodsButtonList.Where(b => b.interactable).Select(b => b.MyEquipmentID));
            Assert.All(refreshed, id => Assert.Equal(1, GearData.GetGearType(id)));
            Assert.NotEqual(goods.Skip(1), refreshed);
        }

        [Fact]
        public void MerchantsCompareKeyWithASecondWeaponUnloadedKeepsTheFirstShown()
        {
            LoadDungeon(GoodsPanel, DropTableGear());
            EnterLevel1();
            // The second weapon is unloaded through the lab in the origin room, so Robot.Weapon02
            // is null before the shop is entered.
            UIManager.UIMInstance.OpenMachineLabByBackpack(); // in the origin room
            Frames(30);
            Lab.EquipGearPanle.EquippedWpBox02.OnPointerEnter(new PointerEventData(EventSystem.current));
            Press("Unload");
            Frames(70);
            Press("Start");
            Frames(30);
            Assert.Null(Robot.Weapon02);
            var shop = Gen.TheMerchantRoom;
            WalkThroughDoor(shop.LinkedDungRoomArray.First(r => r && r.ActivedNewAreaList.Any(a => a.LinkedRoom == shop)), shop);
            Robot.AssignNewPosition(shop.MyMerchantNPC.transform.position);
            Frames(5);
            Press("Interact");
            Frames(2);
            Press("Submit");
            Info.MerchantUIEvent.OpenComplete();
            // Hovering the first weapon on sale shows both the merchant's weapon box and the first
            // box of the equipped panel.
            Info.GoodsButtonList.First(b => b.EType == Equipment.EquipmentType.Weapon).OnPointerEnter(new PointerEventData(EventSystem.current));
            var shown = Info.EquippedEDteailPanel.DetailBoxList[0];
            Assert.True(Info.MerWLootDetailBox.gameObject.activeInHierarchy && shown.gameObject.activeInHierarchy);

            var errors = new List<string>();
            // Exceptions thrown during frame updates reach the log as LogType.Exception instead of
            // failing the test, so they are collected here. The handler is removed right after the
            // press so that later messages are not gathered.
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text + "\n" + trace); };
            Application.logMessageReceived += log;
            Press("SwitchWeaponInfor"); // no second weapon to compare with
            Application.logMessageReceived -= log;
            Assert.Empty(errors);
            Assert.True(shown.gameObject.activeInHierarchy);

            // An armour on sale compared with the worn one: the worn armour's box (a loot-side box) fills its structure bar.
            var bar = Part<Image>(Info.EquippedEDteailPanel.DetailBoxList[1]);
            Info.EquippedEDteailPanel.DetailBoxList[1].FrontBarList.Add(bar);
            // 40 structure damage makes the robot's structure less than its maximum, so the
            // expected fill is below 1.
            Robot.GetHittedJudgement(Robot, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 40, Vector3.zero, false);
            CurrencyMng.CurrencyMngIns.SynMetalNum = 1000;
            // Refreshing the armour with enough metal puts an interactable armour on sale to
            // hover.
            Click(Info.GoodsSellPanelScript.ArmorRefreshButton);
            Info.GoodsSellPanelScript.RefreshEvent.OpenComplete(); // the refresh clip's events
            Info.GoodsSellPanelScript.RefreshEvent.Recycle();
            Info.GoodsButtonList.First(b => b.interactable && b.EType == Equipment.EquipmentType.Armor).OnPointerEnter(new PointerEventData(EventSystem.current));
            // The ratio is cast to float before dividing to avoid integer division; for example,
            // 60 of 100 gives 0.6 rather than 0.
            Assert.Equal((float)Robot.StructValue / Robot.MaxStructValue, bar.fillAmount);
            Assert.True(bar.fillAmount < 1);
        }

        // A hammer on the floor of each fight room, struck by what steps on it (its ability plays the strike, whose clip
        // launches the blow), and a crate that three hits break (its breaking clip ends it).
        void Traps()
        {
            // One blow prefab is shared by the launch action of every room's hammer.
            var blow = EngineLoop.CreatePrefab("HammerBlow", typeof(BoxCollider), typeof(Projectile.BasicProjectile)).GetComponent<Projectile.BasicProjectile>();
            Fill(blow, 0);
            blow.MySprite.AddComponent<SpriteRenderer>();
            blow.MySprite.AddComponent<ProjectileAnimEvent>();
            blow.ExtraOriDmg = 30;
            blow.ExtraOriProLifeTime = 1f;
            blow.GetComponent<BoxCollider>().isTrigger = true;
            blow.TriggerByHitTargetLayerList.Add(Part<Projectile.ProActOnHit>(blow)); // it hurts what it hits
            blow.HitTargetObjEffectPre = null;
            blow.OnceSFXPreOnSpawn = blow.LifeLoopSFXPre = blow.SpecificHitSFXPre = null; // a silent blow
            // Every normal room prefab gets one hammer at local x = 4 and one crate at local x =
            // −4. That is why the test finds exactly one of each in its room.
            foreach (var room in DataPreLoad.NormalRoomList.Select(r => r.GetComponent<NormalDungRoom>()))
            {
                var traps = new GameObject("Traps").transform;
                traps.SetParent(room.transform, false);
                room.TrapParentGroup.Add(traps);
                var hammer = Part<StepOnHammer>(traps);
                hammer.transform.localPosition = new Vector3(4, 0, 0);
                // The trigger collider together with CheckPlayer lets the robot standing on the
                // hammer set off its ability.
                hammer.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                hammer.CheckPlayer = true;
                var ability = Part<TrapAbility.BasicTrapAbility>(hammer);
                // This is the animator state the test expects while the ability is working.
                ability.TargetAnimStateName = "Strike";
                var launch = Part<AbActTrapLaunchProjectile>(ability);
                launch.ProPre = blow.gameObject;
                launch.LaunchEffectPre = launch.LaunchSFXPre = null; // no flash or sound
                ability.TrapActions.Add(launch);
                hammer.TrapAbilitiesList.Add(ability);
                // The animation event holds the launch action at index 0, which is the action
                // ExecuteAction(0) runs in the test.
                var strike = hammer.MyAnimator.gameObject.AddComponent<TrapAbility.TrapAnimEvent>();
                strike.ActionList.Add(launch);
                strike.AbilitiesList.Add(ability);
                var crate = Part<BasicBreakableTrap>(traps);
                crate.transform.localPosition = new Vector3(-4, 0, 0);
                crate.GizmosTotalType = BasicGizmos.TotalTypeOfGiz.BreakableObstacle;
                // With FixedTimes and 3 as the maximum, the test expects the crate to be Intact
                // after hit 1, Broken after hit 2 and Destroyed after hit 3.
                crate.DamageTakingType = BreakAbleGizmos.TypeOfDamageTaking.FixedTimes;
                crate.MaxTakeTimes = 3;
                crate.IfHasAnim = crate.IfHasBrokenProgress = true;
                crate.MyAnimator.gameObject.AddComponent<TrapAbility.BreakableTrapAnimEvent>();
            }
        }

        [Fact]
        public void EnteringArmsTheRoomsTrapsAHammerStrikesWhatStepsOnItACrateBreaksAfterItsHits()
        {
            LoadDungeon(Traps);
            EnterLevel1();
            var room = Gen.MainPath1RoomList[0];
            var hammer = room.RoomTrapList.OfType<StepOnHammer>().Single();
            var crate = room.RoomTrapList.OfType<BasicBreakableTrap>().Single();
            // Traps stay inactive until the robot enters the room; entering activates both the
            // hammer and the crate.
            Assert.Equal(BasicTrap.StateOfTrap.Inactived, hammer.TrapState);
            WalkThroughDoor(Gen.OriginDungRoom, room);
            Assert.Equal(BasicTrap.StateOfTrap.Actived, hammer.TrapState);
            Assert.Equal(BasicTrap.StateOfTrap.Actived, crate.TrapState);

            var ability = (TrapAbility.BasicTrapAbility)hammer.TrapAbilitiesList[0];
            // A rigidbody with a collider resting on the hammer leaves the ability Ready, so this
            // object does not set it off.
            var rubble = new GameObject("Rubble", typeof(Rigidbody), typeof(SphereCollider));
            rubble.transform.position = hammer.transform.position;
            Frames(5);
            Assert.Equal(TrapAbility.BasicTrapAbility.StateOfTrapAb.Ready, ability.TrapAbState);

            // With the robot on the hammer, the ability switches to Working and the animator plays
            // Strike.
            Robot.AssignNewPosition(hammer.transform.position);
            Frames(5);
            Assert.Equal(TrapAbility.BasicTrapAbility.StateOfTrapAb.Working, ability.TrapAbState);
            Assert.True(hammer.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Strike"));
            int shield = Robot.ShieldValue;
            // Running the strike's action spawns the blow with the hammer as its RelativeTrap.
            // Five frames later the blow has lowered the robot's shield.
            hammer.MyAnimator.GetComponent<TrapAbility.TrapAnimEvent>().ExecuteAction(0); // the strike's clip
            var blow = ((AbActTrapLaunchProjectile)ability.TrapActions[0]).SpawnedPro;
            Assert.Same(hammer, blow.RelativeTrap);
            Frames(5);
            Assert.True(Robot.ShieldValue < shield);

            for (int hit = 1; hit <= 3; hit++)
            {
                ((IBreakableObj)crate).TakeDamage(10); // a shot's hit on the crate
                Assert.Equal(hit < 2 ? BreakAbleGizmos.StateOfBreak.Intact : hit < 3 ? BreakAbleGizmos.StateOfBreak.Broken : BreakAbleGizmos.StateOfBreak.Destroyed, crate.BreakState);
            }
            // The crate only moves to local z = 20 once the destroyed-state event from its
            // breaking clip runs.
            crate.MyAnimator.GetComponent<TrapAbility.BreakableTrapAnimEvent>().EnterDestroyedState(); // the breaking clip
            Assert.Equal(20f, crate.transform.localPosition.z); // out of the shots' way
        }
    }
}
