// Test base for the hall: the main level with the managers the robot's install reaches, and the robot installed at the born place.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public abstract class HallTest : LevelTest
    {
        protected static Player Robot => MainLevelScene.PlayerSc;
        protected MachineLabUI Lab;
        // The frames the hall's load runs: the robot installed at the born place (a test that steps in on the way runs fewer).
        protected int HallFrames = 250;

        // A gear prefab of the gear prefabs (DataPreLoad.EquipmentPreList): its component with the table ID.
        protected static GameObject Gear<T>(int id) where T : Equipment
        {
            // The gear prefab's name joins its type and ID, so two IDs of one type give two
            // prefabs.
            var gear = EngineLoop.CreatePrefab(typeof(T).Name + id, typeof(BoxCollider), typeof(T)).GetComponent<T>();
            gear.EquipmentID = id;
            Fill(gear, 0);
            gear.MySprite.AddComponent<SpriteRenderer>();
            gear.MySprite.AddComponent<SpriteCustomRender>();
            if (gear is BodyEquipment) gear.MySprite.AddComponent<BodyEquipAnimEvent>();
            if (gear is Weapon.BasicWeapon weapon)
            {
                gear.MySprite.AddComponent<WeaponAnimEvent>();
                weapon.CanFireDetectArea = Part<FirePositionDetect>(gear); // at the muzzle
            }
            return gear.gameObject;
        }

        // A part of a panel or prefab: a child object holding the component, its own references filled, an interactive object's outline renderer.
        protected static T Part<T>(Component parent, int depth = 0, string name = null) where T : Component
        {
            // worldPositionStays is false, so the part sits at its parent's origin.
            var part = new GameObject(name ?? typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
            part.transform.SetParent(parent.transform, false);
            Fill(part, depth);
            if (part is InteractiveObj obj) obj.InteractAreaSprite.AddComponent<SpriteCustomRender>(); // its outline
            return part;
        }

        // The TextMesh Pro labels of a panel or prefab (TMP_Text fields hold a TextMeshProUGUI).
        protected static void Labels(Component owner)
        {
            // The owner must derive from MonoBehaviour, or the walk runs past the top of its
            // bases. Only fields typed exactly TMP_Text are filled, and only when empty.
            for (var t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(TMPro.TMP_Text) && f.GetValue(owner) == null) f.SetValue(owner, Part<TMPro.TextMeshProUGUI>(owner, name: f.Name));
        }

        // An audio prefab (a sound effect or a piece of music) with its clip.
        protected static GameObject Sound<T>() where T : BasicAudioObj
        {
            var sound = EngineLoop.CreatePrefab(typeof(T).Name, typeof(AudioSource), typeof(T)).GetComponent<T>();
            // The source is set on MyAS directly; the clip is an empty one.
            sound.MyAS = sound.GetComponent<AudioSource>();
            sound.MyAS.clip = new AudioClip();
            return sound.gameObject;
        }

        // A button of a panel: the game's button with the engine's Button and the listener it hears clicks through.
        protected static T Clickable<T>(T button) where T : BasicSingleButton
        {
            // The engine's Button and the listener are added on the game button's own object.
            button.gameObject.AddComponent<UnityEngine.UI.Button>();
            button.gameObject.AddComponent<UIEventListener>();
            return button;
        }

        // A left click on the object, as the event system sends it.
        protected static void Click(Component target) =>
            UnityEngine.EventSystems.ExecuteEvents.Execute(target.gameObject, new UnityEngine.EventSystems.PointerEventData(null) { pointerId = -1 },
                UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);

        // A mouse button (the left, or the right) pressed on the object and released after the frames, as the event system sends it.
        protected static void Hold(Component target, int frames, bool right = false)
        {
            // In Unity's event system, pointer ID -1 is the left mouse button and -2 the right
            // one. The button defaults to Left, so only the right press sets it.
            var pointer = new UnityEngine.EventSystems.PointerEventData(null) { pointerId = right ? -2 : -1 };
            if (right) pointer.button = UnityEngine.EventSystems.PointerEventData.InputButton.Right;
            UnityEngine.EventSystems.ExecuteEvents.Execute(target.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            Frames(frames);
            UnityEngine.EventSystems.ExecuteEvents.Execute(target.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            // One frame after the release lets what reacts to it run before the test checks.
            Frames(1);
        }

        // The talent pool's texts (the talent text asset, with the given talents), its info box, tags and sounds.
        protected void TalentPoolContent(params int[] talents)
        {
            // The asset is put on the TotalMMManager found in the scene, so this must run inside
            // the scene build.
            var text = ScriptableObject.CreateInstance<TalentTextData>();
            text.data = new Dictionary<int, TalentTextData.TalentTextContainer[]>();
            // Each talent gets nine entries, all the same container instance, with its name and
            // empty texts.
            foreach (int id in talents)
                text.data[id] = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new TalentTextData.TalentTextContainer { Name = "Talent" + id, Description = "", Lv1Value = "", Lv2Value = "", Lv3Value = "", Lv4Value = "", Lv5Value = "" }, 9));
            Set(Object.FindObjectOfType<TotalMMManager>(), "m_TalentTextData", text);
            var pool = Lab.TalentPoolManager;
            for (int i = 0; i < 4; i++) pool.PAbInfoBox.TextBoxList.Add(Part<UnityEngine.UI.Text>(pool.PAbInfoBox));
            for (int i = 0; i < 3; i++) pool.TotalTagManager.TagButtonList.Add(Part<BasicTagButton>(pool.TotalTagManager));
            // One sound prefab serves all three talent sounds.
            pool.TalentHoldSFXPre = pool.TalentAddSFXPre = pool.TalentRemoveSFXPre = Sound<SoundEffectObj>();
        }

        // A fixed talent's box in the talent pool's general group.
        protected BasicTalentPAbBoxUI FixedTalent(int id)
        {
            var pool = Lab.TalentPoolManager;
            // Each call adds a new group to the pool's fixed groups, holding the one talent box.
            var group = new GameObject("FixGroup_General", typeof(RectTransform)).GetComponent<RectTransform>();
            group.SetParent(pool.transform, false);
            pool.FixPAbGroupList.Add(group);
            var talent = Part<BasicTalentPAbBoxUI>(group);
            talent.RelativePAbID = id;
            return talent;
        }

        // The long-term progress saved on an earlier run (MMArchiveManager's file).
        protected static void SaveArchive(MMArchiveData data) => IOHelper.SetData(Application.persistentDataPath + "/Save/MMArchive.sav", data);

        // The main level with the robot frame, the origin armour and engine and the given gear; the robot installed as the born place does.
        protected void LoadHall(params GameObject[] gear) => LoadHall(null, gear);

        // The same, with what a test's scene adds.
        protected void LoadHall(System.Action more, params GameObject[] gear)
        {
            // The robot's body sprite takes a SpriteRenderer as its given part.
            var player = AvatarPrefab<Player>("PlayerRobotFrame", typeof(SpriteRenderer));
            var frame = player.gameObject;
            player.MyRadar = Part<RadarDetecter>(player);
            player.MyRadar.SearchCollider = player.MyRadar.gameObject.AddComponent<SphereCollider>();
            // Only the automaton prefabs among the given gear go into the automaton list.
            DataPreLoad.UAVPreList = new List<GameObject>(System.Array.FindAll(gear, g => g.GetComponent<Automata>())); // the automaton prefabs among them
            // All four icon lists share one empty list.
            DataPreLoad.TechIconList = DataPreLoad.StyleIconList = DataPreLoad.GrayStyleIconList = DataPreLoad.MechaCGList = new List<Sprite>();
            DataPreLoad.GenTransportEffect = EngineLoop.CreatePrefab("TransportEffect", typeof(EffectAnimObj));
            var bornPlace = EngineLoop.CreatePrefab("BornPlace", typeof(BornPlace)).GetComponent<BornPlace>();
            Fill(bornPlace, 0);
            bornPlace.PlayerBornTrans.localPosition = new Vector3(3, -2, 0);
            DataPreLoad.BornPlacePre = bornPlace.gameObject;
            MainLevelScene.IsFirstTimeToEnterGame = false; // back in the hall: the first visit goes on to the tutorial
            // The origin armour and engine always follow the test's own gear in the prefab list.
            var prefabs = new List<GameObject>(gear) { Gear<BasicArmor>(GearData.OriginArmor), Gear<BasicEngine>(GearData.OriginEngine) };
            LoadMainLevel(() =>
            {
                // What the build makes exists before any Awake runs, so the level sees the frame
                // and automaton manager at its start.
                Level.PlayerRobotFrame = frame;
                Level.PlayerAmManager = Make<AutomataManager>(depth: 0);
                var loot = Object.FindObjectOfType<LootManager>();
                Fill(loot, 1);
                Fill(loot.LootInfoMng, 1);
                Lab = Make<MachineLabUI>(depth: 1);
                var ui = new GameObject("UIManager").AddComponent<UIManager>();
                // References set before Fill(ui) are kept, since Fill only fills empty ones. That
                // is why the lab, tip box and scene's BattleInfoShowMng go in first.
                ui.MacLabUI = Lab;
                ui.ShieldActPanel = Lab.ShieldActManager.gameObject;
                ui.GeneralPureTextTipBox = Part<PureTextTipForMachineLab>(ui, 1);
                Clickable(ui.GeneralPureTextTipBox.ExitButton);
                Fill(ui.BattleInfoMng = Object.FindObjectOfType<BattleInfoShowMng>(), 1);
                Fill(ui, 1);
                Object.DestroyImmediate(ui.TestButtonGroup.gameObject); // the debug buttons, off in the shipped scene
                // Fill(ui, 1) leaves the children's own game components empty, so these managers
                // are filled one level further.
                Fill(ui.AAbStateBoxMng, 1);
                Fill(ui.WeaponStateBoxMng, 1);
                Fill(Lab.TalentPoolManager, 1);
                Fill(Lab.ShieldActManager, 1);
                Fill(Lab.ShieldActManager.MyShieldActionBox, 1);
                Clickable(Lab.ShieldActManager.MyShieldActionBox.ConfirmButton).FixFuncType = FixFuncButtonForComplexBox.TypeOfFixFunc.Confirm;
                // Fill adds no renderers, so these sprite objects get theirs here.
                foreach (var go in new[] { Lab.SceneMask, Lab.FakePlayerArmor.gameObject, Lab.FakePlayerEngine.gameObject, Lab.FakePlayerWeapon.gameObject })
                    go.AddComponent<SpriteRenderer>();
                foreach (var bar in new[] { Lab.CarryWeightBar, Lab.ShieldBar, Lab.StructBar, Lab.ElectricityBar })
                    Part<UnityEngine.UI.Image>(bar.transform, name: "FrontBar");
                Part<UnityEngine.UI.Text>(Lab.CarryWeightBar.transform, name: "Lab_ContentText");
                for (int i = 0; i < 2; i++) Lab.ModuleTagManager.TagButtonList.Add(Part<ModuleTagButton>(Lab.ModuleTagManager));
                // The first tag button keeps index 0; the second is set to 1.
                Lab.ModuleTagManager.TagButtonList[1].TagIndex = 1;
                Lab.WorkingSE.MyAS.clip = new AudioClip();
                var gearPanel = Lab.EquipGearPanle;
                Fill(gearPanel, 1);
                Fill(gearPanel.InventoryDetailPanel, 1);
                Fill(gearPanel.EquippedGearDetailPanel, 1);
                gearPanel.InventoryScrollRect.gameObject.AddComponent<InventoryPanel>();
                gearPanel.DecomposeGearHoldSFXPre = gearPanel.DecomposeGearCompSFXPre = Sound<SoundEffectObj>();
                gearPanel.DestroyEffectPre = EngineLoop.CreatePrefab("DestroyEffect", typeof(RectTransform), typeof(EffectAnimObj)).GetComponent<EffectAnimObj>();
                // Two weapon slots follow the armour, core and engine slots.
                foreach (var type in new[] { Equipment.EquipmentType.Armor, Equipment.EquipmentType.Core, Equipment.EquipmentType.Engine, Equipment.EquipmentType.Weapon, Equipment.EquipmentType.Weapon })
                    Part<EquippedGearBox>(gearPanel.EquippedEBoxParent).EType = type;
                var itemBox = EngineLoop.CreatePrefab("ESelectBoxUI", typeof(RectTransform), typeof(EquipmentSelectBoxUI)).GetComponent<EquipmentSelectBoxUI>();
                Fill(itemBox, 0);
                gearPanel.ESelectBoxUIPre = itemBox.gameObject;
                var scan = Lab.ScanInfoManager;
                Fill(scan, 1);
                for (int i = 0; i < 19; i++) scan.PropertiesHeader.Add(Part<UnityEngine.UI.Text>(scan));
                for (int i = 0; i < 14; i++) scan.TotalPropertyPanel.TextBoxList.Add(Part<UnityEngine.UI.Text>(scan.TotalPropertyPanel));
                foreach (var node in new[] { scan.FixedPAbParentNode, scan.RandomPAbParentNode, scan.ChipParentNode }) Part<ImageTextBox>(node);
                var styleBox = EngineLoop.CreatePrefab("BtnStyleUpgrade", typeof(RectTransform), typeof(BtnStyleUpgrade)).GetComponent<BtnStyleUpgrade>();
                Fill(styleBox, 0);
                Make<TechUpgradeManager>(depth: 0).StyleBoxPre = styleBox;
                // BornPlaceManager, TechUpgradeManager and the rest are the managers the robot's
                // install at the born place reaches.
                Make<BornPlaceManager>(depth: 0);
                var bgm = Sound<MusicObj>();
                var audio = new GameObject("AudioManager").AddComponent<AudioManager>(); // its sound effect prefabs left out
                audio.GlobalMusicPool = Part<PathologicalGames.SpawnPool>(audio);
                audio.ListenerTrans = new GameObject("Listener").transform;
                // The pool is made through the pool manager, so it is registered under its name.
                audio.SEPool_TitleScene = PathologicalGames.PoolManager.Pools.Create("SEPool_TitleScene"); // as the title scene leaves it
                Set(audio, "m_AudioData", ScriptableObject.CreateInstance<AudioDatabase>());
                audio.BGM_BornPlaceBGM = bgm;
                audio.BGM_BornPlaceSubBGM = new[] { bgm };
                Make<VirtualCursorManager>(depth: 0);
                Make<StandardInputModule>("EventSystem", depth: 0);
                Make<SettingRecordMng>(depth: 0);
                Make<SceneCurtainCtrl>(depth: 0);
                Make<MainPauseMenu>();
                Make<IconManager>(depth: 0);
                Make<MMDungeonGenerator>(depth: 0);
                Make<TutorialManager>(depth: 0);
                Level.MainCamera = Make<CameraController>(depth: 0).gameObject;
                more?.Invoke();
            }, prefabs.ToArray());
            // The frames run after the load, in which the born place installs the robot.
            Frames(HallFrames);
        }
    }
}
