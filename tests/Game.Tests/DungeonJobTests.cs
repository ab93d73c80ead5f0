// The dungeon's jobs on a level generated from the room prefabs the loading scene holds: generation, event rooms, tutorial.
using System.Collections.Generic;
using System.Linq;
using GraphSpace;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DungeonJobTests : LevelTest
    {
        MMDungeonGenerator Gen;
        LittleMapManager Map;
        UIManager UI;
        DialogueContainer Box;

        // A room prefab as the editor holds it: the four closed and the four opened door areas, the four door anchors.
        static T RoomPrefab<T>(string name, int id, DungeonRoom.ClassOfRoom roomClass = DungeonRoom.ClassOfRoom.Null) where T : DungeonRoom
        {
            var room = EngineLoop.CreatePrefab(name, typeof(T)).GetComponent<T>();
            Fill(room, 0);
            room.DungRoomID = id;
            room.RoomClass = roomClass;
            for (int i = 0; i < 4; i++)
            {
                new GameObject("Ori" + i).AddComponent<ChangableRoomArea>().transform.SetParent(room.DoorOriAreaParent, false);
                var area = Part<RoomNewArea>(room.DoorNewAreaParent, "New" + i);
                area.NewAreaDir = (RoomNewArea.DirOfNewArea)i;
                new GameObject("Door" + i).transform.SetParent(room.DoorTransParent, false);
            }
            return room;
        }

        // A part of a prefab: a child holding the component, its references filled, an interactive object's outline renderer.
        static T Part<T>(Component prefab, string name = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.transform.SetParent(prefab.transform, false);
            var c = go.AddComponent<T>();
            Fill(c, 0);
            if (c is InteractiveObj obj) obj.InteractAreaSprite.AddComponent<SpriteCustomRender>();
            return c;
        }

        // A fight room: two waves of one breaker (table ID 1102) each, at the wave's spawn point.
        static NormalDungRoom NormalRoomPrefab(int id)
        {
            var room = RoomPrefab<NormalDungRoom>("NormalRoom" + id, id);
            for (int w = 0; w < 2; w++)
            {
                var wave = Part<RoomActions.SpawnSpecificWaveEnemy>(room, "Wave" + w);
                new GameObject("SpawnPos").transform.SetParent(wave.transform, false);
                wave.BaseWaveEnemyInfoList.Add(new RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo { IfFixedEnemyPrefab = true, EnemyID = 1102 });
                room.SpawnSpecWaveEActList.Add(wave);
            }
            return room;
        }

        // An under room's portal, the animation event receiver on its sprite.
        static UnderRoomPortal Portal(Component prefab)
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
            room.URPortal = Portal(room);
            room.IfClearedAtBegin = true;
            var npc = Part<NPCStrangeEngineer>(room, "StrangeEngineer");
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
            room.Door = Part<BasicGizmos>(room, "Doghouse");
            room.SpawnSpecWaveEActList.Add(Part<RoomActions.SpawnSpecificWaveEnemy>(room, "Wave"));
            return room;
        }

        static T Node<T>(int next = -1) where T : DialogueBaseNode
        {
            var n = ScriptableObject.CreateInstance<T>();
            n.NextNode = next;
            return n;
        }

        static DialogueGraph Graph(params DialogueBaseNode[] nodes)
        {
            var graph = ScriptableObject.CreateInstance<DialogueGraph>();
            graph.Nodes.AddRange(nodes);
            return graph;
        }

        static DialogueGraph Talk(string line)
        {
            var node = Node<DialogueNode>();
            node.Dialogue.Add(line);
            return Graph(node);
        }

        static void Press(string action)
        {
            ReInput.SetButton(action, true);
            Frames(1);
            ReInput.SetButton(action, false);
            Frames(1);
        }

        // The loading scene's lists (rooms, doors, portals) and the main level's managers, the hidden dialogue box among them.
        void LoadDungeon(System.Action more = null)
        {
            Random.InitState(3);
            DataPreLoad.TechIconList = new List<Sprite>();
            DataPreLoad.StyleIconList = new List<Sprite>();
            DataPreLoad.GrayStyleIconList = new List<Sprite>();
            DataPreLoad.MechaCGList = new List<Sprite>();
            DataPreLoad.EnemyPreList = new List<GameObject> { BreakerPrefab() };
            DataPreLoad.FixedEnemyPreList = new List<GameObject>();
            DataPreLoad.DeadPieceList_BioSmall = DataPreLoad.DeadPieceList_BioLarge = new List<GameObject>();
            DataPreLoad.DeadPieceList_MacSmall = DataPreLoad.DeadPieceList_MacLarge = new List<GameObject>();
            DataPreLoad.OriginRoomPre = RoomPrefab<OriginDungRoom>("OriginRoom", 1).gameObject;
            var merchant = RoomPrefab<MerchantRoom>("MerchantRoom", 2, DungeonRoom.ClassOfRoom.MerchantRoom);
            merchant.MyMerchantNPC = Part<MerchantNPC>(merchant);
            DataPreLoad.MerchantRoomPre = merchant.gameObject;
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
                DataPreLoad.NormalDoorGroup[i] = door.gameObject;
                DataPreLoad.BossRoomPortal[i] = Part<BossRoomDoorPortal>(EngineLoop.CreatePrefab("BossPortal" + i).transform).gameObject;
            }
            LoadMainLevel(() =>
            {
                Gen = Make<MMDungeonGenerator>(depth: 1);
                var spawnEffect = EngineLoop.CreatePrefab("EnemySpawnEffect", typeof(EnemySpawnEffect)).GetComponent<EnemySpawnEffect>();
                Fill(spawnEffect, 0);
                spawnEffect.ArriveSFXPre = spawnEffect.OnceSFXPre = spawnEffect.LifeTimeSFXPre = null; // a silent effect
                spawnEffect.MyEffectAnimEvent = spawnEffect.MyAnimator.gameObject.AddComponent<EffectAnimEvent>();
                Gen.EnemySpawnEffectPre = spawnEffect.gameObject;
                UI = Make<UIManager>(depth: 0);
                Map = UI.LMapManager = Make<LittleMapManager>(depth: 0);
                var lmRoom = EngineLoop.CreatePrefab("LMRoom", typeof(RectTransform), typeof(LittleMapRoom)).GetComponent<LittleMapRoom>();
                Fill(lmRoom, 1);
                for (int i = 0; i < 4; i++)
                    new GameObject("Link" + i).transform.SetParent(lmRoom.LinkObjParent, false);
                Map.LMRoomPre = lmRoom.gameObject;
                Make<IconManager>(depth: 0);
                Make<LevelAdjuster>(depth: 0);
                Make<MachineLabUI>(depth: 0).EquipGearPanle = Make<EquippedGearPanel>(depth: 0);
                var audio = Make<AudioManager>(depth: 0);
                Set(audio, "m_AudioData", ScriptableObject.CreateInstance<AudioDatabase>());
                audio.BGM_LevelGroup = new GameObject[4];
                // The camera, not following: its follow aims the installed robot.
                Level.MainCamControl = Make<CameraController>(depth: 0);
                Level.MainCamControl.enabled = false;
                var loot = Object.FindObjectOfType<LootManager>().LootInfoMng = Make<LootInfoListMng>(depth: 1);
                Fill(loot.GoodsPanel.AddComponent<GoodsSellPanel>(), 1);
                Box = Make<DialogueContainer>(depth: 0);
                Box.gameObject.SetActive(false);
                more?.Invoke();
            });
            Frames(2);
        }

        // Level 1 generated as the rocket from the base starts it, with the player (not its robot) in the level; the settings
        // that hide enemy HP bars and damage numbers (their UI isn't built here).
        void EnterLevel1()
        {
            TotalMMManager.TotalMMMng.EnemyHPBarDisplayType = TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF;
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            MainLevelScene.PlayerSc = Make<Player>(depth: 0);
            MainLevelScene.PlayerSc.gameObject.AddComponent<PlayerExtraData>();
            Level.CreateRelativePools();
            Level.StartCoroutine(Level.GenerateLevelByLvIndex(1));
            Frames(40);
        }

        [Fact]
        public void LevelIndexGeneratesConnectedRoomsWithDoorsAndLinkedUnderRooms()
        {
            LoadDungeon();
            Level.StartCoroutine(Level.GenerateLevelByLvIndex(7));
            Frames(40);
            Assert.Null(Gen.OriginDungRoom);
            Assert.Empty(Gen.PlacedUpperRoomsList);

            Level.StartCoroutine(Level.GenerateLevelByLvIndex(1));
            Frames(40);
            Assert.Equal(1, Gen.CurLevelIndex);
            Assert.Same(Gen.OriginDungRoom, Gen.GetARoomByCoordinate(new[] { 0, 0 }));
            var path = new List<DungeonRoom> { Gen.OriginDungRoom };
            path.AddRange(Gen.MainPath1RoomList.Where(r => r.RoomClass == DungeonRoom.ClassOfRoom.Normal));
            path.Add(Gen.CurBossRoom);
            Assert.Equal(7, path.Count);
            for (int i = 1; i < path.Count; i++)
                Assert.Contains(path[i], path[i - 1].LinkedDungRoomArray);
            Assert.Same(path[^2], Gen.NRoomLinkedBossRoom);
            Assert.NotNull(Gen.NRoomLinkedBossRoom.MyBossRoomPortal);
            Assert.Contains(Gen.TheMerchantRoom, Gen.MainPath1RoomList);
            Assert.Equal(Gen.AbdLabLvProp.NormalRoomTargetNum, Gen.TotalNormalRoomList.Count);
            foreach (var room in Gen.PlacedUpperRoomsList.Where(r => r != Gen.CurBossRoom))
                foreach (int dir in room.CurOpenedLinkIndex.Where(d => room.LinkedDungRoomArray[d] != Gen.CurBossRoom))
                {
                    Assert.Same(room, room.LinkedDungRoomArray[dir].LinkedDungRoomArray[dir ^ 1]);
                    Assert.Equal((Door.DirOfDoor)dir, new[] { room.UpDoor, room.DownDoor, room.LeftDoor, room.RightDoor }[dir].DoorDirectionType);
                }
            Assert.Equal(3, Gen.PlacedUnderRoomList.Count);
            foreach (var under in Gen.PlacedUnderRoomList)
                Assert.Same(under, under.URPortal.LinkedRoom.URPortal.LinkedRoom);

            // The map: a room-type icon for the origin, boss and merchant rooms, none left behind when it is made again.
            int TypeIcons() => Map.OriginRoomPos.GetComponentsInChildren<LittleMapRoom>().Sum(r => r.RoomTypeIconRootParent.childCount);
            Assert.Equal(3, TypeIcons());
            Map.GenerateLittleMap();
            Assert.Equal(3, TypeIcons());
        }

        // The spawn effect of a room's wave plays: its clip's events spawn the enemy and end the effect.
        static Enemy SpawnFromEffect(DungeonRoom room)
        {
            var effect = MainLevelScene.EffectPool.GetComponentsInChildren<EnemySpawnEffect>().Single(e => e.RelativeRoom == room);
            effect.MyEffectAnimEvent.NoneParaFun01();
            effect.MyEffectAnimEvent.OnAnimEnd();
            return room.CurRoomAliveEnemyList.Single();
        }

        // Clearing the room after its last wave drops its loot near the player: that needs the installed robot.
        [Fact]
        public void EnteredRoomSpawnsItsWavesOneAfterTheOther()
        {
            LoadDungeon();
            EnterLevel1();
            var room = Gen.MainPath1RoomList[0];
            room.OnPlayerEnterRoom();
            Frames(10);
            var first = SpawnFromEffect(room);
            Assert.Equal(1102, first.EnermyID);
            Assert.Equal(0, room.CurEnemyWaveIndex);
            Frames(10);
            Assert.Empty(MainLevelScene.EffectPool.GetComponentsInChildren<EnemySpawnEffect>());

            first.GetHittedJudgement(room, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 1000, Vector3.zero, false);
            Frames(10);
            Assert.Equal(1, room.CurEnemyWaveIndex);
            Assert.NotSame(first, SpawnFromEffect(room));
            Assert.False(room.IsCleared);
        }

        [Fact]
        public void EngineerTalkInTheEventRoomStartsItsFacilityOnce()
        {
            LoadDungeon();
            EnterLevel1();
            var workRoom = Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 101);
            var engineer = (NPCStrangeEngineer)workRoom.RelativeNPCList[0];
            engineer.RewardChance = 1f;
            workRoom.OnPlayerEnterRoom();
            Assert.Equal(NPCStrangeEngineer.TypeOfDecidedAct.GiveReward, engineer.DecideActType);
            UI.CurUITotalModule = UIManager.TotalModuleOfUI.MapScroll;
            engineer.ActualInteractFunc();
            Assert.False(DialogManager.IsInDialog);

            UI.CurUITotalModule = UIManager.TotalModuleOfUI.Null;
            engineer.ActualInteractFunc();
            Frames(2);
            Assert.Equal("Step into my machine.", Box.Comment.text);
            Press("Submit");
            Assert.False(Box.gameObject.activeSelf);
            Assert.True(engineer.WorkFacility.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Work"));
            engineer.WorkFacility.MyAnimator.GetComponent<ER101FacilityAnimEvent>().OnWorkAnimCompleted();
            Frames(2);
            Assert.Equal("Here, all repaired.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);

            var overloadRoom = Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 102);
            var overloader = (NPCStrangeEngineer)overloadRoom.RelativeNPCList[0];
            var overload = overloader.OverloadFacility.MyAnimator;
            overloadRoom.OnPlayerEnterRoom();
            overloader.ActualInteractFunc();
            Frames(2);
            Press("Submit");
            Assert.True(overload.GetCurrentAnimatorStateInfo(0).IsName("Overload"));
            overload.GetComponent<ER102FacilityAnimEvent>().TalkAfterOverload();
            Frames(40);
            Assert.Equal("Oops, it overloaded.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
            Assert.True(overload.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f);
        }

        [Fact]
        public void EnteringAnEventRoomCompletesOrStartsItsQuest()
        {
            LoadDungeon();
            EnterLevel1();
            var workRoom = Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 101);
            workRoom.OnPlayerEnterRoom();
            Assert.Equal(UnderRoom.StateOfQuest.Completed, workRoom.QuestState);
            Assert.True(workRoom.IsCleared);
            Assert.True(workRoom.URPortal.MainSpAnimator.GetFloat("Open") == 1f);

            var doghouse = (UR_Doghouse)Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 103);
            doghouse.OnPlayerEnterRoom();
            Assert.Equal(UnderRoom.StateOfQuest.OnGoing, doghouse.QuestState);
            Assert.Equal(UnderRoomPortal.StateOfTP.Closed, doghouse.URPortal.TPState);
            Frames(100);
            Assert.Equal(1f, doghouse.Door.GizAnimator.GetFloat("OpenDoor"));
        }

        [Fact]
        public void TutorialPlacesItsRoomsAndTheIntroTalkMovesThePhaseOn()
        {
            TutorialManager tutorial = null;
            LoadDungeon(() =>
            {
                tutorial = Make<TutorialManager>(depth: 0);
                var rob = EngineLoop.CreatePrefab("TutorialRob", typeof(TutorialNPC)).GetComponent<TutorialNPC>();
                Fill(rob, 0);
                rob.InteractAreaSprite.AddComponent<SpriteCustomRender>();
                var enter = Node<ReceiveNode>();
                enter.EventName = "OnPlayerEnterTutorial";
                enter.Values = new List<ReceiveValueClass> { new ReceiveValueClass { NextNode = 1 }, new ReceiveValueClass { NextNode = -1 } };
                var welcome = Node<DialogueNode>(2);
                welcome.Dialogue.Add("Welcome, pilot.");
                var phase = Node<EventNode>();
                phase.EventName = "PhaseStartTalk_BaseIntro";
                rob.RelDialogueGraph = rob.MainEnter = Graph(enter, welcome, phase);
                rob.PhaseStartTalk_BaseIntro = Talk("This is your mech.");
                tutorial.TutorialNPCPrefab = rob.gameObject;
                var pre = RoomPrefab<TutorialPreRoom>("TutoPreRoom", 900);
                pre.TutoNPCStandPosList.Add(pre.PlayerStopPos);
                pre.ExitArea = Part<LevelEntranceTriggerArea>(pre);
                Gen.TutorialPreRoomPre = pre.gameObject;
                var ware = RoomPrefab<TutorialWareHouse>("TutoWareHouse", 901);
                ware.TalentBox = Part<RActSpawnLoot>(ware);
                Gen.TutorialWareHousePre = ware.gameObject;
                var lab = RoomPrefab<TutorialLabRoom>("TutoLab", 902);
                lab.Mlm = Part<MachineLabMachine>(lab);
                lab.Mlm.MyAnimEvent = lab.Mlm.DoorAnimator.gameObject.AddComponent<TFAnimEvent>();
                Gen.TutorialLabRoomPre = lab.gameObject;
                Gen.TutorialRangeRoomPre = RoomPrefab<TutorialRangeRoom>("TutoRange", 903).gameObject;
                Gen.TutorialTrapRoomPre = RoomPrefab<TutorialTrapRoom>("TutoTrap", 904).gameObject;
            });
            MainLevelScene.PlayerSc = Make<Player>(depth: 0);
            Gen.GenerateTutorialLevel();
            var rooms = Gen.PlacedUpperRoomsList;
            Assert.Equal(new[] { 900, 901, 902, 903, 904 }, rooms.Select(r => r.DungRoomID));
            for (int i = 1; i < rooms.Count; i++)
            {
                Assert.Equal(new[] { i, 0 }, rooms[i].Coordinate);
                Assert.Same(rooms[i], rooms[i - 1].LinkedDungRoomArray[3]);
            }
            var rob = tutorial.TutorialRob;
            Assert.Equal(((TutorialPreRoom)rooms[0]).TutoNPCStandPosList[0].position, rob.transform.position);
            Assert.All(rooms, r => Assert.Same(rob, ((BasicTutorialRoom)r).TutorialRob));
            Assert.Equal(TutorialManager.PhaseOfTutorial.NotReady, tutorial.TutorialPhase);

            // The intro talk as the first room starts it once the player has walked in (the walk needs the installed robot).
            rob.ActualInteractFunc();
            Frames(2);
            Assert.Equal("Welcome, pilot.", Box.Comment.text);
            Press("Submit");
            Assert.Equal(TutorialManager.PhaseOfTutorial.BaseIntro, tutorial.TutorialPhase);
            Assert.Equal("This is your mech.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
        }
    }
}
