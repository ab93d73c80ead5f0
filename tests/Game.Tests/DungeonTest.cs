// Test base for the dungeon: the room, door and portal prefabs the loading scene lists, the dungeon's managers, and
// level 1 entered by the robot installed in the hall, as the rocket launches it.
using System.Collections.Generic;
using System.Linq;
using GraphSpace;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public abstract class DungeonTest : HallTest
    {
        protected MMDungeonGenerator Gen;
        protected LittleMapManager Map;
        protected UIManager UI;
        protected DialogueContainer Box;

        // The loading scene, which the title loads before the main level: its DataPreLoad, kept over the scene loads.
        protected static void LoadingScene()
        {
            LoadScene(() => Make<DataPreLoad>(depth: 0));
            Frames(3);
        }

        // A room prefab as the editor holds it: the four closed and the four opened door areas (up, down, left, right of the
        // centre; the opened one's exit trigger at the wall, its entry point inside), the four door anchors.
        protected static T RoomPrefab<T>(string name, int id, DungeonRoom.ClassOfRoom roomClass = DungeonRoom.ClassOfRoom.Null) where T : DungeonRoom
        {
            var room = EngineLoop.CreatePrefab(name, typeof(T)).GetComponent<T>();
            Fill(room, 0);
            room.DungRoomID = id;
            room.RoomClass = roomClass;
            // Up, down, left, right: index i is cast to DirOfNewArea, and the tests pair opposite
            // sides by i ^ 1.
            var sides = new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right };
            for (int i = 0; i < 4; i++)
            {
                new GameObject("Ori" + i).AddComponent<ChangableRoomArea>().transform.SetParent(room.DoorOriAreaParent, false);
                var area = Part<RoomNewArea>(room.DoorNewAreaParent, name: "New" + i);
                area.NewAreaDir = (RoomNewArea.DirOfNewArea)i;
                // Each new area is 10 units out from the centre, its entry point 4 back inward:
                // the up area sits at (0, 10) and its entry at (0, 6).
                area.transform.localPosition = sides[i] * 10;
                area.PosForEnterRoom.localPosition = sides[i] * -4;
                area.ExitTriggerArea = Part<RoomExitTriggerArea>(area);
                // A trigger, so the robot's trigger colliders meet it as it walks out.
                area.ExitTriggerArea.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                new GameObject("Door" + i).transform.SetParent(room.DoorTransParent, false);
            }
            return room;
        }

        // The origin room: the drop cabin the robot lands in, its clip's event receiver.
        static OriginDungRoom OriginRoomPrefab()
        {
            var room = RoomPrefab<OriginDungRoom>("OriginRoom", 1);
            room.IfClearedAtBegin = true; // no fight in it
            room.PlayerCabin = Part<OriRoomCabin>(room);
            room.PlayerCabin.MyOriRoom = room;
            room.PlayerCabin.PlayerBornTrans.localPosition = new Vector3(-2, -1, 0);
            room.PoorRobot = null; // no little robot: the cabin drops in
            room.CabinFallingSEPre = room.CabinLandSEPre = Sound<SoundEffectObj>();
            room.PlayerCabin.BodyAnim.gameObject.AddComponent<OriRoomCabinAnimEvent>().MyCabin = room.PlayerCabin;
            return room;
        }

        // The merchant's room: the merchant (three goods), his talk (goods shown unless sold out) and his lines.
        static MerchantRoom MerchantRoomPrefab()
        {
            var room = RoomPrefab<MerchantRoom>("MerchantRoom", 2, DungeonRoom.ClassOfRoom.MerchantRoom);
            var npc = room.MyMerchantNPC = Part<MerchantNPC>(room);
            npc.MainTrigger = npc.gameObject.AddComponent<BoxCollider>();
            npc.MainTrigger.isTrigger = true;
            npc.TriggerActType = InteractiveObj.TypeOfTriggerAct.ActiveTrigger;
            npc.EquipmentLootNum = 3;
            var goods = Node<ReceiveNode>();
            goods.EventName = "WelcomeOrSaleOut";
            // The first value leads to the welcome (node 1), the second to "Sold out." (node 3),
            // by the order passed to Graph.
            goods.Values = new List<ReceiveValueClass> { new ReceiveValueClass { NextNode = 1 }, new ReceiveValueClass { NextNode = 3 } };
            var welcome = Node<DialogueNode>(2);
            welcome.Dialogue.Add("Have a look.");
            var show = Node<EventNode>();
            show.EventName = "ShowGoods";
            npc.RelDialogueGraph = Graph(goods, welcome, show, Talk("Sold out.").Nodes[0]);
            // One article entry for each TypeOfArticle value, its talk being the value's name.
            npc.MerChantNPCArticle = System.Enum.GetValues(typeof(MerchantNPC.TypeOfArticle)).Cast<MerchantNPC.TypeOfArticle>()
                .Select(a => new MerchantNPC.St_Arti_MerchantNPC { ArticleType = a, NodeIndexList = new List<DialogueGraph> { Talk(a.ToString()) } }).ToList();
            return room;
        }

        // A fight room: two waves of one breaker (table ID 1102) each at the wave's spawn point, and a third at wave level 2; its gear drop.
        protected static NormalDungRoom NormalRoomPrefab(int id)
        {
            var room = RoomPrefab<NormalDungRoom>("NormalRoom" + id, id);
            for (int w = 0; w < 3; w++)
            {
                var wave = Part<RoomActions.SpawnSpecificWaveEnemy>(room, name: "Wave" + w);
                // Waves 0 and 1 need wave level 1; wave 2 needs level 2.
                wave.NeedOfCurWaveLv = w < 2 ? RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv1 : RoomActions.SpawnSpecificWaveEnemy.LevelOfWave.Lv2;
                new GameObject("SpawnPos").transform.SetParent(wave.transform, false);
                wave.BaseWaveEnemyInfoList.Add(new RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo { IfFixedEnemyPrefab = true, EnemyID = 1102 });
                room.SpawnSpecWaveEActList.Add(wave);
            }
            var gear = Part<RActSpawnLoot>(room, name: "GearLoot");
            gear.OriginLootClass = LootManager.ClassOfLoot.Equipment;
            room.RoomLootActList.Add(gear);
            return room;
        }

        // A loot box prefab: its trigger, outline, the hologram lock reference and its clip's event receiver.
        protected static T LootBoxPrefab<T>() where T : RoomLootBox
        {
            var box = EngineLoop.CreatePrefab(typeof(T).Name, typeof(BoxCollider), typeof(T)).GetComponent<T>();
            Fill(box, 0);
            box.MainTrigger = box.GetComponent<BoxCollider>();
            box.MainTrigger.isTrigger = true;
            box.TriggerActType = InteractiveObj.TypeOfTriggerAct.ActiveTrigger;
            box.IfPlayerInvincibleDuringOpen = false; // its buffs' prefabs aren't built here
            box.InteractAreaSprite.AddComponent<SpriteCustomRender>();
            box.LockEffectPre = new UnityEngine.AddressableAssets.AssetReferenceGameObject("LockEffect");
            box.MainSpAnimator.gameObject.AddComponent<LootBoxAnimEvent>().RelativeBox = box;
            return box;
        }

        static GameObject PosTip<T>() where T : GenPosTip
        {
            var tip = EngineLoop.CreatePrefab(typeof(T).Name, typeof(RectTransform), typeof(T)).GetComponent<T>();
            Fill(tip, 0);
            return tip.gameObject;
        }

        // An under room's portal, the animation event receiver on its sprite.
        protected static UnderRoomPortal Portal(Component prefab)
        {
            var portal = Part<UnderRoomPortal>(prefab);
            portal.MainSpAnimator.gameObject.AddComponent<URPortalAnimEvent>();
            return portal;
        }

        // The strange engineer's event room (no fight: cleared at its start): the engineer, the facility he starts and its
        // animation events, his dialogue group (the first talk, the reward talk, the talk after the overload).
        static UnderRoom EngineerRoomPrefab(int id, bool overload)
        {
            var room = RoomPrefab<UnderRoom>("ER" + id, id, DungeonRoom.ClassOfRoom.UnderRoom);
            // Under rooms are reached through their portal.
            room.URPortal = Portal(room);
            room.IfClearedAtBegin = true;
            var npc = Part<NPCStrangeEngineer>(room, name: "StrangeEngineer");
            if (overload)
            {
                npc.OverloadFacility = Part<ER102Facility>(room);
                npc.OverloadFacility.MyEngineer = npc;
                npc.OverloadFacility.MyAnimator.gameObject.AddComponent<ER102FacilityAnimEvent>().MyFacility = npc.OverloadFacility;
            }
            else
            {
                npc.WorkFacility = Part<ER101Facility>(room);
                npc.WorkFacility.MyNPC = npc;
                npc.WorkFacility.MyAnimator.gameObject.AddComponent<ER101FacilityAnimEvent>().MyFaciclity = npc.WorkFacility;
            }
            // The group's order is the first talk, the reward talk, the talk after the overload;
            // the graph starts on the first.
            npc.DialogGroup = new[] { Talk("Step into my machine."), Talk("Here, all repaired."), Talk("Oops, it overloaded.") };
            npc.RelDialogueGraph = npc.DialogGroup[0];
            room.RelativeNPCList.Add(npc);
            return room;
        }

        // The doghouse: a fight room started on entering, its doghouse door, its wave.
        static UR_Doghouse DoghousePrefab(int id)
        {
            var room = RoomPrefab<UR_Doghouse>("UR" + id, id, DungeonRoom.ClassOfRoom.UnderRoom);
            room.URPortal = Portal(room);
            room.Door = Part<BasicGizmos>(room, name: "Doghouse");
            room.SpawnSpecWaveEActList.Add(Part<RoomActions.SpawnSpecificWaveEnemy>(room, name: "Wave"));
            return room;
        }

        // The hall with the loading scene's dungeon lists (rooms, doors, portals, enemies) and the dungeon's managers, the
        // hidden dialogue box among them; the rookie weapons among the gear.
        protected void LoadDungeon(System.Action more = null, params GameObject[] gear)
        {
            // A fixed seed makes generation repeat, and the counts the tests assert hold for seed
            // 3.
            Random.InitState(3);
            DataPreLoad.EnemyPreList = new List<GameObject> { BreakerPrefab() };
            DataPreLoad.FixedEnemyPreList = new List<GameObject>();
            DataPreLoad.DeadPieceList_BioSmall = DataPreLoad.DeadPieceList_BioLarge = new List<GameObject>();
            DataPreLoad.DeadPieceList_MacSmall = DataPreLoad.DeadPieceList_MacLarge = new List<GameObject>();
            DataPreLoad.OriginRoomPre = OriginRoomPrefab().gameObject;
            DataPreLoad.MerchantRoomPre = MerchantRoomPrefab().gameObject;
            // Four normal room prefabs, IDs 100 to 103.
            DataPreLoad.NormalRoomList = Enumerable.Range(100, 4).Select(i => NormalRoomPrefab(i).gameObject).ToList();
            var boss = RoomPrefab<BasicBossRoom>("BossRoom", 200, DungeonRoom.ClassOfRoom.BossRoom);
            boss.CabinToNextLv = Part<BossRoomCabin>(boss);
            DataPreLoad.BossRoomList = new List<GameObject> { boss.gameObject };
            DataPreLoad.GenUnderRoomGroup = new List<GameObject> { EngineerRoomPrefab(101, false).gameObject, EngineerRoomPrefab(102, true).gameObject, DoghousePrefab(103).gameObject };
            typeof(DataPreLoad).GetProperty("UnderRoomPortal_Event_Up").SetValue(null, Portal(EngineLoop.CreatePrefab("URPortal_Event_Up").transform).gameObject);
            for (int i = 0; i < 4; i++)
            {
                var door = EngineLoop.CreatePrefab("Door" + i, typeof(Door)).GetComponent<Door>();
                Fill(door, 0);
                door.DoorAnim.gameObject.AddComponent<DoorAnimEvent>();
                // Index i stands for one side, in the same order as the room's door anchors.
                DataPreLoad.NormalDoorGroup[i] = door.gameObject;
                DataPreLoad.BossRoomPortal[i] = Part<BossRoomDoorPortal>(EngineLoop.CreatePrefab("BossPortal" + i).transform).gameObject;
            }
            LoadHall(() =>
            {
                Gen = Object.FindObjectOfType<MMDungeonGenerator>();
                Fill(Gen, 1);
                var spawnEffect = EngineLoop.CreatePrefab("EnemySpawnEffect", typeof(EnemySpawnEffect)).GetComponent<EnemySpawnEffect>();
                Fill(spawnEffect, 0);
                spawnEffect.ArriveSFXPre = spawnEffect.OnceSFXPre = spawnEffect.LifeTimeSFXPre = null; // a silent effect
                spawnEffect.MyEffectAnimEvent = spawnEffect.MyAnimator.gameObject.AddComponent<EffectAnimEvent>();
                Gen.EnemySpawnEffectPre = spawnEffect.gameObject;
                UI = Object.FindObjectOfType<UIManager>();
                Map = UI.LMapManager;
                var lmRoom = EngineLoop.CreatePrefab("LMRoom", typeof(RectTransform), typeof(LittleMapRoom)).GetComponent<LittleMapRoom>();
                Fill(lmRoom, 1);
                for (int i = 0; i < 4; i++)
                    new GameObject("Link" + i).transform.SetParent(lmRoom.LinkObjParent, false);
                Map.LMRoomPre = lmRoom.gameObject;
                Make<LevelAdjuster>(depth: 0);
                Object.FindObjectOfType<AudioManager>().BGM_LevelGroup = new GameObject[4];
                var goods = Object.FindObjectOfType<LootManager>().LootInfoMng.GoodsPanel; // the merchant's panel, hidden
                Fill(goods.AddComponent<GoodsSellPanel>(), 1);
                Labels(goods.GetComponent<GoodsSellPanel>());
                // The goods panel stays hidden until the merchant shows his goods.
                goods.SetActive(false);
                var loot = Object.FindObjectOfType<LootManager>();
                // One equipment box prefab serves all three gear box kinds.
                loot.ELootBoxPre = loot.GearBoxPre_WeaponOnly = loot.GearBoxPre_ExcludeWeapon = LootBoxPrefab<EquipmentLootBox>().gameObject;
                loot.PAbLootBoxPre = LootBoxPrefab<PAbLootBox>().gameObject;
                loot.CurrLootBoxPre = LootBoxPrefab<CurrencyLootBox>().gameObject;
                // Each extra currency loot act drops its own currency.
                foreach (var (act, currency) in new[] { (loot.AdditHELootAct, CurrencyMng.TypeOfCurrency.HammondEmblem), (loot.AdditSDLootAct, CurrencyMng.TypeOfCurrency.SecrectData), (loot.AdditSMLootAct, CurrencyMng.TypeOfCurrency.SyntheticMetal) })
                {
                    act.OriginLootClass = LootManager.ClassOfLoot.Currency;
                    act.LootCurrencyList.Add(new RActSpawnLoot.LootCurrencyInfo { CurrencyType = currency });
                }
                loot.AdditGearLootAct.OriginLootClass = LootManager.ClassOfLoot.Equipment;
                Make<PlayerExtraData>(depth: 0); // the title scene's, kept over the scene loads
                var icons = Object.FindObjectOfType<IconManager>(); // the marks at the screen's edge pointing to enemies and doors
                icons.EnemyPosMarkUI = PosTip<EnemyPosTip>();
                icons.UpRoad = icons.DownRoad = icons.LeftRoad = icons.RightRoad = PosTip<GenPosTip>();
                icons.BossUpRoad = icons.BossDownRoad = icons.BossLeftRoad = icons.BossRightRoad = icons.UpRoad;
                var gain = EngineLoop.CreatePrefab("CurrencyInfo", typeof(RectTransform), typeof(CurrencyInfoTip)).GetComponent<CurrencyInfoTip>();
                Fill(gain, 0);
                Object.FindObjectOfType<BattleInfoShowMng>().CurrencyInfoPre = gain.gameObject; // the currency gained, shown where it came from
                icons.InterKeyObj = EngineLoop.CreatePrefab("InterKey", typeof(RectTransform), typeof(UnityEngine.UI.Image)); // the interact key over an object
                Box = Make<DialogueContainer>(depth: 0);
                Box.gameObject.SetActive(false);
                more?.Invoke();
            }, gear.Concat(new[] { Gear<TutorialWeapon>(GearData.OriginWeapon01), Gear<TutorialWeapon>(GearData.OriginWeapon02) }).ToArray());
        }

        // The robot walks onto the exit of the door between the rooms (its trigger sends it into the next room).
        protected static void WalkThroughDoor(DungeonRoom from, DungeonRoom to)
        {
            // Exactly one opened area of the room must lead to the target room.
            Robot.AssignNewPosition(from.ActivedNewAreaList.Single(a => a.LinkedRoom == to).ExitTriggerArea.transform.position);
            Frames(90); // the curtain falls and rises, the robot is let go
        }

        // The spawn effect of a room's wave plays: its clip's events spawn the enemy and end the effect.
        protected static Enemy SpawnFromEffect(DungeonRoom room)
        {
            // Only one spawn effect of the room may be playing; NoneParaFun01 spawns its enemy,
            // OnAnimEnd ends it.
            var effect = MainLevelScene.EffectPool.GetComponentsInChildren<EnemySpawnEffect>().Single(e => e.RelativeRoom == room);
            effect.MyEffectAnimEvent.NoneParaFun01();
            effect.MyEffectAnimEvent.OnAnimEnd();
            return room.CurRoomAliveEnemyList.Single();
        }

        // Each wave of the room spawned and killed in turn.
        protected static void ClearWaves(DungeonRoom room)
        {
            // The loop runs while a spawn effect of the room is left; 1000 structural damage kills
            // each enemy.
            while (MainLevelScene.EffectPool.GetComponentsInChildren<EnemySpawnEffect>().Any(e => e.RelativeRoom == room))
            {
                var enemy = SpawnFromEffect(room);
                Frames(10);
                enemy.GetHittedJudgement(room, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 1000, Vector3.zero, false);
                Frames(10);
            }
        }

        // Level 1 launched from the hall as the rocket launches it; the drop cabin lands in the origin room (its clip's event)
        // and opens.
        protected void EnterLevel1()
        {
            HideBattleInfo();
            Level.StartLevel();
            LandCabin();
        }

        // The settings that hide enemy HP bars and damage numbers (their UI isn't built here).
        protected static void HideBattleInfo()
        {
            TotalMMManager.TotalMMMng.EnemyHPBarDisplayType = TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF;
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
        }

        // The drop cabin lands in the origin room (its clip's event) and opens, the robot in it.
        protected void LandCabin()
        {
            // Time for the cabin's fall before its landing event is called, then for it to open.
            Frames(120);
            Gen.OriginDungRoom.PlayerCabin.BodyAnim.GetComponent<OriRoomCabinAnimEvent>().SpawnLandEffect();
            Frames(150);
            // The robot frame's body and base point colliders, which the triggers of boxes and traps meet.
            Robot.LogicCollider.AddComponent<CapsuleCollider>().isTrigger = true;
            Robot.BasePoint.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        }
    }
}
