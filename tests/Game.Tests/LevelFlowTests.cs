// The level's flow: the boss room and the cabin to the next level, the minimap and its teleporters, the tutorial's entry.
using System.Collections.Generic;
using System.Linq;
using GraphSpace;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    public class LevelFlowTests : DungeonTest
    {
        // A boss room prefab: its boss at its spawn point, the cabin to the next level (its clip's event receiver, its sounds).
        static GameObject BossRoom<T>(int id, int nextLevel) where T : BasicBossRoom
        {
            // A boss room prefab with its boss at its spawn point and the cabin to the next level,
            // including the clip's event receiver and its sounds.
            var room = RoomPrefab<T>(typeof(T).Name, id, DungeonRoom.ClassOfRoom.BossRoom);
            room.BossPrefab = EnemyPrefab<BasicBoss>("Boss", 3401); // the Inquisitor's table ID
            room.NextLvIndex = nextLevel;
            // BeatTheBoss's frame waits rest on these short times; longer ones would need longer
            // waits there.
            room.WaitingTimeOnEnterRoom = 0.2f;
            room.BossStageShowCamMoveTime = 1f;
            room.CabinToNextLv = Part<BossRoomCabin>(room);
            // The receiver must point at this cabin, since BeatTheBoss raises the landing and door
            // events through it.
            room.CabinToNextLv.BodyAnim.gameObject.AddComponent<BossRoomCabinAnimEvent>().MyCabin = room.CabinToNextLv;
            // One sound object serves both the fall and the landing.
            room.CabinFallingSEPre = room.CabinToNextLv.SE_CabinLand = Sound<SoundEffectObj>();
            room.CabinToNextLv.gameObject.SetActive(false); // until it lands
            room.CabinToNextLv.ToNextLevelTip.SetActive(false);
            return room.gameObject;
        }

        // The robot takes the portal to the boss room (the portal's interaction): the boss shows itself (a hit then is ignored)
        // and fights; a lethal hit clears the room, the end of its death clip lands the cabin, whose landing (its clip's event) opens its door.
        BossRoomCabin BeatTheBoss()
        {
            var room = Gen.CurBossRoom;
            // The portal's interaction is called directly, without the interact input.
            Gen.NRoomLinkedBossRoom.MyBossRoomPortal.ActualInteractFunc();
            Frames(65);
            Assert.Same(room, Robot.RelativeDungRoom);
            var boss = Object.FindObjectOfType<BasicBoss>();
            Assert.Same(room, boss.RelativeBossRoom);
            Assert.Equal(BasicBossRoom.StateOfBossBattle.BossOnStageShow, room.BossBattleState);
            // This hit comes while the boss is still showing itself, and it is ignored: the room
            // stays uncleared.
            boss.GetHittedJudgement(Robot, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 100000, Vector3.zero, false);
            Assert.False(room.IsCleared);
            // These frames cover the show's camera move, until the battle starts.
            Frames(225);
            Assert.Equal(BasicBossRoom.StateOfBossBattle.InBattle, room.BossBattleState);
            boss.GetHittedJudgement(Robot, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 100000, Vector3.zero, false);
            Assert.True(room.IsCleared);
            var cabin = room.CabinToNextLv;
            Assert.False(cabin.gameObject.activeSelf);
            // The death clip's end event is raised by hand; the cabin shows only after it.
            boss.BaseSprite.GetComponent<EnemyAnimEvent>().OnEndDeath();
            Frames(140);
            Assert.True(cabin.gameObject.activeSelf);
            Assert.Equal(BasicBossRoom.StateOfBossBattle.BattleFinished, room.BossBattleState);
            // The landing event is raised by hand; the door opens in the frames after it.
            cabin.BodyAnim.GetComponent<BossRoomCabinAnimEvent>().SpawnLandEffect();
            Frames(125);
            Assert.True(cabin.DoorAnim.gameObject.activeSelf);
            Assert.Equal(-1, cabin.DoorSp.sortingOrder);
            cabin.BodyAnim.GetComponent<BossRoomCabinAnimEvent>().OnDoorOpenComplete();
            Assert.True(cabin.ToNextLevelTip.activeSelf);
            return cabin;
        }

        [Fact]
        public void TheBossOpensTheCabinToTheNextLevelAndTheLastOnesToTheEnding()
        {
            LoadingScene();
            LoadDungeon(() =>
            {
                // The first level's only boss room, leading to level 2.
                DataPreLoad.BossRoomList = new List<GameObject> { BossRoom<BasicBossRoom>(200, 2) };
                var audio = Object.FindObjectOfType<AudioManager>();
                // One music object serves as both the boss intro and the loop.
                audio.BGM_Boss_Intro = audio.BGM_Boss_Loop = Sound<MusicObj>();
                var bar = EngineLoop.CreatePrefab("BossStateBar", typeof(RectTransform), typeof(BossStateBar)).GetComponent<BossStateBar>();
                Fill(bar, 0);
                Object.FindObjectOfType<BattleInfoShowMng>().BossStateBarPre = bar.gameObject;
                // The last level's boss room readies this film.
                Level.EndCG = EngineLoop.CreatePrefab("EndCG", typeof(UnityEngine.Video.VideoPlayer));
                var curtain = Object.FindObjectOfType<SceneCurtainCtrl>();
                curtain.CautionMask = Part<CautionMaskAnimEvent>(curtain);
                // The mask stays hidden until the ending shows it.
                curtain.CautionMask.gameObject.SetActive(false);
                Make<MidwaySaveManager>(depth: 0);
            });
            // The special state buffs behind BuffPrefabBase's references (placeholder prefabs, answering for the buff's component).
            ((GameObject)BuffPrefabBase.Instance.UnstopableBuff.Asset).GetComponent<SpecialStateBuff>().SpecialStateType = SpecialStateBuff.TypeOfSpecialState.UnStoppable;
            ((GameObject)BuffPrefabBase.Instance.InviBuff_OT.Asset).GetComponent<SpecialStateBuff>();
            EnterLevel1();
            // This is a copy taken before the level changes, so the first level's rooms can be
            // checked once they are deactivated.
            var firstRooms = Gen.PlacedUpperRoomsList.ToList();
            // Level 2's lists are captured now, as copies, before the cabin's load can change
            // them. The origin, merchant and normal rooms are level 1's, and the boss room is a
            // new Inquisitor room.
            var level2 = (DataPreLoad.OriginRoomPre, DataPreLoad.MerchantRoomPre, DataPreLoad.NormalRoomList.ToList(), DataPreLoad.NormalDoorGroup[0],
                BossRoom<BossRoom_Inquisitor>(400, 10));
            var cabin = BeatTheBoss();

            // The cabin loads the next level's rooms and generates it; the robot lands in its origin room's cabin. (The stand-in's
            // Addressables hold no asset under the level's labels: the level's lists are handed in as its labels would load them.)
            cabin.ActualInteractFunc();
            // The lists are handed in after the cabin's load has begun, where its labels' load
            // would fill them, and before the level is generated.
            Frames(10);
            (DataPreLoad.OriginRoomPre, DataPreLoad.MerchantRoomPre, DataPreLoad.NormalRoomList, DataPreLoad.NormalDoorGroup[0], var last) = level2;
            // The Inquisitor's room is the second level's only boss room.
            DataPreLoad.BossRoomList = new List<GameObject> { last };
            Frames(130);
            Assert.Equal(2, Level.CurLevel);
            Assert.Equal(MMDungeonGenerator.LevelOfDungeon.Factory, Gen.DungeonLevelType);
            // The first level's rooms are deactivated, not destroyed.
            Assert.All(firstRooms, r => Assert.False(r.gameObject.activeSelf));
            Assert.IsType<BossRoom_Inquisitor>(Gen.CurBossRoom);
            var map = Map.OriginRoomPos.GetComponentsInChildren<LittleMapRoom>(); // the map holds only this level's rooms and type icons
            // The map icons match the placed rooms one to one; both sides are sorted by name
            // because their orders differ.
            Assert.Equal(Gen.PlacedUpperRoomsList.OrderBy(r => r.name), map.Select(m => m.RelativeDungRoom).OrderBy(r => r.name));
            // There are three type icons in all; an icon left over from the first level would
            // raise the count.
            Assert.Equal(3, map.Sum(m => m.RoomTypeIconRootParent.childCount));
            Assert.Same(Gen.OriginDungRoom, Robot.RelativeDungRoom); // its cabin falling

            // The last level's boss room readies the end film; its cabin runs the ending: the caution mask, at its full (its
            // clip's event) the film and the level counted as passed, at the film's end the run's metal cleared and the way back to the hall.
            BeatTheBoss().ActualInteractFunc();
            Frames(30);
            var mask = SceneCurtainCtrl.CurtainCtrlIns.CautionMask;
            Assert.True(mask.gameObject.activeSelf);
            // The ending does not advance the level.
            Assert.Equal(2, Level.CurLevel);
            // The pass count is read first, so the check below is relative to it.
            int passed = Level.PassLv;
            // A nonzero amount, so that clearing it to 0 shows.
            CurrencyMng.CurrencyMngIns.SynMetalNum = 30;
            // The mask's full event is raised by hand, as its clip would raise it.
            mask.MaskFull();
            Assert.Equal(passed + 1, Level.PassLv);
            // The film's end, which clears the metal, comes within these frames.
            Frames(2);
            Assert.Equal(0, CurrencyMng.CurrencyMngIns.SynMetalNum);
        }

        // A room's teleporter as the editor holds it: its pillar (render sorted), its bottom's clip event receiver, its arrival point.
        static TransportMachine Teleporter(DungeonRoom room)
        {
            var tpm = Part<TransportMachine>(room);
            tpm.PillarPart.AddComponent<BasicObj>();
            tpm.BottomAnim.gameObject.AddComponent<TPMachineAnimEvent>();
            // The arrival point is offset from the teleporter, so the position check after a
            // teleport shows the robot lands on this point and not on the machine.
            tpm.TransportTrans.localPosition = new Vector3(3, 2, 0);
            return tpm;
        }

        [Fact]
        public void TheMapFollowsTheRoomsEnteredAndAnExploredRoomsTeleporterTakesTheRobotThere()
        {
            LoadDungeon(() =>
            {
                var origin = DataPreLoad.OriginRoomPre.GetComponent<OriginDungRoom>();
                origin.MyTPM = Teleporter(origin);
                UI.GeneralPureTextTipBox.gameObject.SetActive(false); // shown only with a tip
            });
            EnterLevel1();
            var origin = Gen.OriginDungRoom;
            var next = Gen.MainPath1RoomList[0];
            // This is a room neither next to the origin nor next to the next room, so it stays
            // hidden. The generated level must hold one, or First throws.
            var far = Gen.PlacedUpperRoomsList.First(r => r != origin && !origin.LinkedDungRoomArray.Contains(r) && !next.LinkedDungRoomArray.Contains(r));
            // Inactive icons are included, so an icon on an inactive object is still found.
            LittleMapRoom Icon(DungeonRoom room) => Map.OriginRoomPos.GetComponentsInChildren<LittleMapRoom>(true).Single(m => m.RelativeDungRoom == room);
            Assert.Equal(LittleMapRoom.StateOfRoom.PlayerInside, Icon(origin).RoomState);
            Assert.Equal(LittleMapRoom.StateOfRoom.UnExplored, Icon(next).RoomState);
            Assert.Equal(LittleMapRoom.StateOfRoom.HideAll, Icon(far).RoomState);
            var teleporter = origin.MyTPM;
            Assert.Equal(TransportMachine.StateOfTP.Opening, teleporter.TPState);
            // Opening ends only on the bottom clip's event, raised here by hand.
            teleporter.BottomAnim.GetComponent<TPMachineAnimEvent>().EnterIdleState();

            // Through the door into the next room: its fight closes the teleporters, a click on the origin's is ignored.
            WalkThroughDoor(origin, next);
            Assert.Same(next, Robot.RelativeDungRoom);
            Assert.Equal(LittleMapRoom.StateOfRoom.PlayerInside, Icon(next).RoomState);
            Assert.Equal(LittleMapRoom.StateOfRoom.Normal, Icon(origin).RoomState);
            Assert.Equal(TransportMachine.StateOfTP.Closed, teleporter.TPState);
            // A click on a closed teleporter does nothing. Eighty frames are enough for a
            // teleport, as the later one shows.
            Icon(origin).MyLMTransfer.Button_OnClick();
            Frames(80);
            Assert.Same(next, Robot.RelativeDungRoom);

            // The room cleared, the origin's teleporter opens again (its clip's event); clicking it on the map takes the robot there.
            ClearWaves(next);
            Assert.True(next.IsCleared);
            Assert.Equal(TransportMachine.StateOfTP.Opening, teleporter.TPState);
            teleporter.BottomAnim.GetComponent<TPMachineAnimEvent>().EnterIdleState();
            Press("Map");
            Assert.True(Map.HasShownMap);
            // Clicking an icon closes the map before the robot moves.
            Icon(origin).MyLMTransfer.Button_OnClick();
            Assert.False(Map.HasShownMap);
            Frames(80);
            Assert.Same(origin, Robot.RelativeDungRoom);
            Assert.Equal(teleporter.TransportTrans.position, Robot.transform.position);
            Assert.Equal(LittleMapRoom.StateOfRoom.PlayerInside, Icon(origin).RoomState);
            Assert.Equal(LittleMapRoom.StateOfRoom.Normal, Icon(next).RoomState);

            // The next room has no teleporter: its click is ignored.
            Icon(next).MyLMTransfer.Button_OnClick();
            Frames(80);
            Assert.Same(origin, Robot.RelativeDungRoom);
        }

        [Fact]
        public void EnteringTheTutorialWalksTheRobotInAndTheIntroTalkMovesThePhaseOn()
        {
            // This is set inside the load callback, once the scene holds the manager.
            TutorialManager tutorial = null;
            LoadingScene();
            LoadDungeon(() =>
            {
                Make<UITextManager>(depth: 0);
                tutorial = Object.FindObjectOfType<TutorialManager>();
                var rob = EngineLoop.CreatePrefab("TutorialRob", typeof(TutorialNPC)).GetComponent<TutorialNPC>();
                Fill(rob, 0);
                rob.InteractAreaSprite.AddComponent<SpriteCustomRender>();
                var enter = Node<ReceiveNode>();
                enter.EventName = "OnPlayerEnterTutorial";
                // Node numbers are positions in the graph's Nodes. 1 is the welcome line, which
                // goes on to 2, the phase event; -1 ends the graph.
                enter.Values = new List<ReceiveValueClass> { new ReceiveValueClass { NextNode = 1 }, new ReceiveValueClass { NextNode = -1 } };
                var welcome = Node<DialogueNode>(2);
                welcome.Dialogue.Add("Welcome, pilot.");
                var phase = Node<EventNode>();
                phase.EventName = "PhaseStartTalk_BaseIntro";
                // The same graph is both the related graph and the main entry.
                rob.RelDialogueGraph = rob.MainEnter = Graph(enter, welcome, phase);
                // Here 1 points to the book event, the graph's second node.
                var mech = Node<DialogueNode>(1);
                mech.Dialogue.Add("This is your mech.");
                var showBook = Node<EventNode>();
                showBook.EventName = "ShowTutorBook_BaseIntro";
                rob.PhaseStartTalk_BaseIntro = Graph(mech, showBook);
                rob.PhaseEndTalk_BaseIntro = Talk("Now go right.");
                tutorial.TutorialNPCPrefab = rob.gameObject;
                var tip = EngineLoop.CreatePrefab("ObjectiveTip", typeof(RectTransform), typeof(TutorialObjectiveTip)).GetComponent<TutorialObjectiveTip>();
                Fill(tip, 0);
                // A private serialized field, set by name.
                Set(tutorial, "m_objectiveTipPre", tip.gameObject);
                var book = UI.TutorBookMng; // the tutorial book: its first tag (the base intro) and its page
                book.TagButtonList.Add(Part<TutorialBookTag>(book));
                book.DetailScrollRectList.Add(Part<UnityEngine.UI.ScrollRect>(book));
                book.Btn_Quit = Part<EventSingleButton>(book);
                var pre = RoomPrefab<TutorialPreRoom>("TutoPreRoom", 900);
                // The guide stands at the robot's stop point, as checked after entry.
                pre.TutoNPCStandPosList.Add(pre.PlayerStopPos);
                // The robot enters at x = -6 and stops at x = -2, a walk-in of 4 units.
                pre.PlayerEnterTrans.localPosition = new Vector3(-6, 0, 0);
                pre.PlayerStopPos.localPosition = new Vector3(-2, 0, 0);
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
            tutorial.EnterToTutorialLevel();
            Frames(180);
            var rooms = Gen.PlacedUpperRoomsList;
            // The five rooms are placed in ID order along x. Room i sits at (i, 0) and is link 3
            // of room i - 1.
            Assert.Equal(new[] { 900, 901, 902, 903, 904 }, rooms.Select(r => r.DungRoomID));
            for (int i = 1; i < rooms.Count; i++)
            {
                Assert.Equal(new[] { i, 0 }, rooms[i].Coordinate);
                Assert.Same(rooms[i], rooms[i - 1].LinkedDungRoomArray[3]);
            }
            var preRoom = (TutorialPreRoom)rooms[0];
            var rob = tutorial.TutorialRob;
            Assert.Equal(preRoom.TutoNPCStandPosList[0].position, rob.transform.position);
            Assert.All(rooms, r => Assert.Same(rob, ((BasicTutorialRoom)r).TutorialRob));
            Assert.Same(preRoom, Robot.RelativeDungRoom);
            // The phase stays NotReady until the intro talk's phase event.
            Assert.Equal(TutorialManager.PhaseOfTutorial.NotReady, tutorial.TutorialPhase);
            Assert.False(DialogManager.IsInDialog);

            // The walk-in ends at the stop point, where the robot's guide starts the intro talk.
            Frames(100);
            Assert.Equal(preRoom.PlayerStopPos.position, Robot.transform.position);
            Assert.Equal("Welcome, pilot.", Box.Comment.text);
            Press("Submit");
            // The phase event moves the phase on and starts its opening talk.
            Assert.Equal(TutorialManager.PhaseOfTutorial.BaseIntro, tutorial.TutorialPhase);
            Assert.Equal("This is your mech.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
            var tip = UI.TutorBookMng.GetComponentInChildren<TutorialObjectiveTip>(true); // spawned on the book's panel
            // The objective tip stays hidden until the book is closed.
            Assert.False(tip.gameObject.activeSelf);

            // The base intro's page of the book, closed by the player, brings the objective and the talk that ends the phase.
            Assert.True(UI.TutorBookMng.MainPart.activeSelf);
            Press("Start");
            Assert.False(UI.TutorBookMng.MainPart.activeSelf);
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("进入右侧的房间", tip.Lab_Objective.text); // the text table's 170808 in the game's first language
            // The phase's closing talk starts within these two frames.
            Frames(2);
            Assert.Equal("Now go right.", Box.Comment.text);
        }
    }
}
