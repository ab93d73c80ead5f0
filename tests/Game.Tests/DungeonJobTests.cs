// The dungeon's jobs on level 1 generated from the room prefabs the loading scene holds: generation, event rooms.
using System.Collections.Generic;
using System.Linq;
using GraphSpace;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    public class DungeonJobTests : DungeonTest
    {
        [Fact]
        public void LevelIndexGeneratesConnectedRoomsWithDoorsAndLinkedUnderRooms()
        {
            LoadDungeon();
            // Level index 7 generates nothing: after the coroutine's frames there is no origin
            // room and no placed room.
            Level.StartCoroutine(Level.GenerateLevelByLvIndex(7));
            Frames(40);
            Assert.Null(Gen.OriginDungRoom);
            Assert.Empty(Gen.PlacedUpperRoomsList);

            Level.StartCoroutine(Level.GenerateLevelByLvIndex(1));
            Frames(40);
            Assert.Equal(1, Gen.CurLevelIndex);
            // The origin room sits at coordinate (0, 0).
            Assert.Same(Gen.OriginDungRoom, Gen.GetARoomByCoordinate(new[] { 0, 0 }));
            // The main path is the origin, then main path 1's normal rooms in order, then the boss
            // room; 7 rooms in all means 5 normal ones. Each room must be linked from the one
            // before it.
            var path = new List<DungeonRoom> { Gen.OriginDungRoom };
            path.AddRange(Gen.MainPath1RoomList.Where(r => r.RoomClass == DungeonRoom.ClassOfRoom.Normal));
            path.Add(Gen.CurBossRoom);
            Assert.Equal(7, path.Count);
            for (int i = 1; i < path.Count; i++)
                Assert.Contains(path[i], path[i - 1].LinkedDungRoomArray);
            // The last normal room, path[^2], is the one linked to the boss room, and it holds the
            // boss room portal.
            Assert.Same(path[^2], Gen.NRoomLinkedBossRoom);
            Assert.NotNull(Gen.NRoomLinkedBossRoom.MyBossRoomPortal);
            Assert.Contains(Gen.TheMerchantRoom, Gen.MainPath1RoomList);
            // The number of normal rooms meets the level's target.
            Assert.Equal(Gen.AbdLabLvProp.NormalRoomTargetNum, Gen.TotalNormalRoomList.Count);
            // Every opened link, except a link to the boss room, is matched from the other side.
            // The door array runs up 0, down 1, left 2, right 3, so dir ^ 1 is the opposite side:
            // a right link (3) must be the neighbour's left link (3 ^ 1 = 2). The door at that
            // index faces the same way.
            foreach (var room in Gen.PlacedUpperRoomsList.Where(r => r != Gen.CurBossRoom))
                foreach (int dir in room.CurOpenedLinkIndex.Where(d => room.LinkedDungRoomArray[d] != Gen.CurBossRoom))
                {
                    Assert.Same(room, room.LinkedDungRoomArray[dir].LinkedDungRoomArray[dir ^ 1]);
                    Assert.Equal((Door.DirOfDoor)dir, new[] { room.UpDoor, room.DownDoor, room.LeftDoor, room.RightDoor }[dir].DoorDirectionType);
                }
            // Three under rooms are placed, and each portal leads to a room whose own portal leads
            // back.
            Assert.Equal(3, Gen.PlacedUnderRoomList.Count);
            foreach (var under in Gen.PlacedUnderRoomList)
                Assert.Same(under, under.URPortal.LinkedRoom.URPortal.LinkedRoom);

            // The map: a room-type icon for the origin, boss and merchant rooms, none left behind when it is made again.
            int TypeIcons() => Map.OriginRoomPos.GetComponentsInChildren<LittleMapRoom>().Sum(r => r.RoomTypeIconRootParent.childCount);
            Assert.Equal(3, TypeIcons());
            // Generating the map again must replace the icons rather than add to them: the count
            // stays 3, not 6.
            Map.GenerateLittleMap();
            Assert.Equal(3, TypeIcons());
        }

        [Fact]
        public void EngineerTalkInTheEventRoomStartsItsFacilityOnce()
        {
            LoadDungeon();
            EnterLevel1();
            var workRoom = Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 101);
            var engineer = (NPCStrangeEngineer)workRoom.RelativeNPCList[0];
            // A reward chance of 1 makes the engineer decide on giving the reward when the player
            // enters the room.
            engineer.RewardChance = 1f;
            workRoom.OnPlayerEnterRoom();
            Assert.Equal(NPCStrangeEngineer.TypeOfDecidedAct.GiveReward, engineer.DecideActType);
            // While the map scroll is the UI module, interacting opens no dialogue; with the Null
            // module the same interaction starts the talk.
            UI.CurUITotalModule = UIManager.TotalModuleOfUI.MapScroll;
            engineer.ActualInteractFunc();
            Assert.False(DialogManager.IsInDialog);

            UI.CurUITotalModule = UIManager.TotalModuleOfUI.Null;
            engineer.ActualInteractFunc();
            Frames(2);
            Assert.Equal("Step into my machine.", Box.Comment.text);
            Press("Submit");
            // Submit ends the first talk, hides the box and puts the facility in its Work state.
            Assert.False(Box.gameObject.activeSelf);
            Assert.True(engineer.WorkFacility.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Work"));
            // The work clip's end event, called by hand, brings up the reward talk, which is the
            // group's second.
            engineer.WorkFacility.MyAnimator.GetComponent<ER101FacilityAnimEvent>().OnWorkAnimCompleted();
            Frames(2);
            Assert.Equal("Here, all repaired.", Box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);

            // Room 102 holds the overload facility. The end of the talk puts it in the Overload
            // state, and its event brings up the third talk after the frames.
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
            // After that talk, the overload clip has played past its half.
            Assert.True(overload.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f);
        }

        [Fact]
        public void EnteringAnEventRoomCompletesOrStartsItsQuest()
        {
            LoadDungeon();
            EnterLevel1();
            var workRoom = Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 101);
            workRoom.OnPlayerEnterRoom();
            // Room 101 is cleared from its start, so entering it completes its quest and opens its
            // portal (the Open float is 1).
            Assert.Equal(UnderRoom.StateOfQuest.Completed, workRoom.QuestState);
            Assert.True(workRoom.IsCleared);
            Assert.True(workRoom.URPortal.MainSpAnimator.GetFloat("Open") == 1f);

            var doghouse = (UR_Doghouse)Gen.PlacedUnderRoomList.First(r => r.DungRoomID == 103);
            doghouse.OnPlayerEnterRoom();
            // The doghouse starts a fight on entering, so its quest is ongoing and its portal
            // closed; 100 frames later its door's OpenDoor float is 1.
            Assert.Equal(UnderRoom.StateOfQuest.OnGoing, doghouse.QuestState);
            Assert.Equal(UnderRoomPortal.StateOfTP.Closed, doghouse.URPortal.TPState);
            Frames(100);
            Assert.Equal(1f, doghouse.Door.GizAnimator.GetFloat("OpenDoor"));
        }
    }
}
