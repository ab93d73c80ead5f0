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
        // The loading scene, which the title loads before the main level: its DataPreLoad, kept over the scene loads.
        static void LoadingScene()
        {
            LoadScene(() => Make<DataPreLoad>(depth: 0));
            Frames(3);
        }

        [Fact]
        public void EnteringTheTutorialWalksTheRobotInAndTheIntroTalkMovesThePhaseOn()
        {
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
                enter.Values = new List<ReceiveValueClass> { new ReceiveValueClass { NextNode = 1 }, new ReceiveValueClass { NextNode = -1 } };
                var welcome = Node<DialogueNode>(2);
                welcome.Dialogue.Add("Welcome, pilot.");
                var phase = Node<EventNode>();
                phase.EventName = "PhaseStartTalk_BaseIntro";
                rob.RelDialogueGraph = rob.MainEnter = Graph(enter, welcome, phase);
                var mech = Node<DialogueNode>(1);
                mech.Dialogue.Add("This is your mech.");
                var showBook = Node<EventNode>();
                showBook.EventName = "ShowTutorBook_BaseIntro";
                rob.PhaseStartTalk_BaseIntro = Graph(mech, showBook);
                rob.PhaseEndTalk_BaseIntro = Talk("Now go right.");
                tutorial.TutorialNPCPrefab = rob.gameObject;
                var tip = EngineLoop.CreatePrefab("ObjectiveTip", typeof(RectTransform), typeof(TutorialObjectiveTip)).GetComponent<TutorialObjectiveTip>();
                Fill(tip, 0);
                Set(tutorial, "m_objectiveTipPre", tip.gameObject);
                var book = Object.FindObjectOfType<UIManager>().TutorBookMng; // the tutorial book: its first tag (the base intro) and its page
                book.TagButtonList.Add(Part<TutorialBookTag>(book));
                book.DetailScrollRectList.Add(Part<UnityEngine.UI.ScrollRect>(book));
                book.Btn_Quit = Part<EventSingleButton>(book);
                var pre = RoomPrefab<TutorialPreRoom>("TutoPreRoom", 900);
                pre.TutoNPCStandPosList.Add(pre.PlayerStopPos);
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
            Assert.Equal(TutorialManager.PhaseOfTutorial.NotReady, tutorial.TutorialPhase);
            Assert.False(DialogManager.IsInDialog);

            // The walk-in ends at the stop point, where the robot's guide starts the intro talk.
            Frames(100);
            Assert.Equal(preRoom.PlayerStopPos.position, Robot.transform.position);
            Assert.Equal("Welcome, pilot.", Box.Comment.text);
            Press("Submit");
            Assert.Equal(TutorialManager.PhaseOfTutorial.BaseIntro, tutorial.TutorialPhase);
            Assert.Equal("This is your mech.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
            var tip = UI.TutorBookMng.GetComponentInChildren<TutorialObjectiveTip>(true); // spawned on the book's panel
            Assert.False(tip.gameObject.activeSelf);

            // The base intro's page of the book, closed by the player, brings the objective and the talk that ends the phase.
            Assert.True(UI.TutorBookMng.MainPart.activeSelf);
            Press("Start");
            Assert.False(UI.TutorBookMng.MainPart.activeSelf);
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("进入右侧的房间", tip.Lab_Objective.text); // the text table's 170808 in the game's first language
            Frames(2);
            Assert.Equal("Now go right.", Box.Comment.text);
        }
    }
}
