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

        // A room prefab as the editor holds it: the four closed and the four opened door areas, the four door anchors.
        protected static T RoomPrefab<T>(string name, int id, DungeonRoom.ClassOfRoom roomClass = DungeonRoom.ClassOfRoom.Null) where T : DungeonRoom
        {
            var room = EngineLoop.CreatePrefab(name, typeof(T)).GetComponent<T>();
            Fill(room, 0);
            room.DungRoomID = id;
            room.RoomClass = roomClass;
            for (int i = 0; i < 4; i++)
            {
                new GameObject("Ori" + i).AddComponent<ChangableRoomArea>().transform.SetParent(room.DoorOriAreaParent, false);
                Part<RoomNewArea>(room.DoorNewAreaParent, name: "New" + i).NewAreaDir = (RoomNewArea.DirOfNewArea)i;
                new GameObject("Door" + i).transform.SetParent(room.DoorTransParent, false);
            }
            return room;
        }

        // The origin room: the drop cabin the robot lands in, its clip's event receiver.
        static OriginDungRoom OriginRoomPrefab()
        {
            var room = RoomPrefab<OriginDungRoom>("OriginRoom", 1);
            room.PlayerCabin = Part<OriRoomCabin>(room);
            room.PlayerCabin.MyOriRoom = room;
            room.PlayerCabin.PlayerBornTrans.localPosition = new Vector3(-2, -1, 0);
            room.PoorRobot = null; // no little robot: the cabin drops in
            room.CabinFallingSEPre = room.CabinLandSEPre = Sound<SoundEffectObj>();
            room.PlayerCabin.BodyAnim.gameObject.AddComponent<OriRoomCabinAnimEvent>().MyCabin = room.PlayerCabin;
            return room;
        }

        // A fight room: two waves of one breaker (table ID 1102) each, at the wave's spawn point.
        protected static NormalDungRoom NormalRoomPrefab(int id)
        {
            var room = RoomPrefab<NormalDungRoom>("NormalRoom" + id, id);
            for (int w = 0; w < 2; w++)
            {
                var wave = Part<RoomActions.SpawnSpecificWaveEnemy>(room, name: "Wave" + w);
                new GameObject("SpawnPos").transform.SetParent(wave.transform, false);
                wave.BaseWaveEnemyInfoList.Add(new RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo { IfFixedEnemyPrefab = true, EnemyID = 1102 });
                room.SpawnSpecWaveEActList.Add(wave);
            }
            return room;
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

        protected static T Node<T>(int next = -1) where T : DialogueBaseNode
        {
            var n = ScriptableObject.CreateInstance<T>();
            n.NextNode = next;
            return n;
        }

        protected static DialogueGraph Graph(params DialogueBaseNode[] nodes)
        {
            var graph = ScriptableObject.CreateInstance<DialogueGraph>();
            graph.Nodes.AddRange(nodes);
            return graph;
        }

        protected static DialogueGraph Talk(string line)
        {
            var node = Node<DialogueNode>();
            node.Dialogue.Add(line);
            return Graph(node);
        }

        // The hall with the loading scene's dungeon lists (rooms, doors, portals, enemies) and the dungeon's managers, the
        // hidden dialogue box among them; the rookie weapons among the gear.
        protected void LoadDungeon(System.Action more = null, params GameObject[] gear)
        {
            Random.InitState(3);
            DataPreLoad.EnemyPreList = new List<GameObject> { BreakerPrefab() };
            DataPreLoad.FixedEnemyPreList = new List<GameObject>();
            DataPreLoad.DeadPieceList_BioSmall = DataPreLoad.DeadPieceList_BioLarge = new List<GameObject>();
            DataPreLoad.DeadPieceList_MacSmall = DataPreLoad.DeadPieceList_MacLarge = new List<GameObject>();
            DataPreLoad.OriginRoomPre = OriginRoomPrefab().gameObject;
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
                Fill(Object.FindObjectOfType<LootManager>().LootInfoMng.GoodsPanel.AddComponent<GoodsSellPanel>(), 1);
                Box = Make<DialogueContainer>(depth: 0);
                Box.gameObject.SetActive(false);
                more?.Invoke();
            }, gear.Concat(new[] { Gear<TutorialWeapon>(GearData.OriginWeapon01), Gear<TutorialWeapon>(GearData.OriginWeapon02) }).ToArray());
        }

        // Level 1 launched from the hall as the rocket launches it; the drop cabin lands in the origin room (its clip's event)
        // and opens; the settings that hide enemy HP bars and damage numbers (their UI isn't built here).
        protected void EnterLevel1()
        {
            TotalMMManager.TotalMMMng.EnemyHPBarDisplayType = TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF;
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            Level.StartLevel();
            Frames(120);
            Gen.OriginDungRoom.PlayerCabin.BodyAnim.GetComponent<OriRoomCabinAnimEvent>().SpawnLandEffect();
            Frames(150);
        }
    }
}
