// The hall: the machine lab, talents, gear unlock, enhance modules, tech upgrade, difficulty and launch, the archive, death and return.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Each test loads the hall through LoadHall, then drives it with hovers, key presses, clicks
    /// and pointer holds. It then checks the robot, currencies and unlock lists.
    /// </summary>
    public class HallTests : HallTest
    {
        /// <summary>
        /// Gear table IDs. Each test that uses one builds its prefab with Gear&lt;T&gt; before the
        /// load, so the level can generate that gear.
        /// </summary>
        const int Hammer = 1001740, ChargeBlade = 1002820, Saber = 1001610, Chainsaw = 1002720, Core = 4000110;

        /// <summary>
        /// Every read builds a new pointer event tied to the current event system.
        /// </summary>
        static PointerEventData Pointer => new PointerEventData(EventSystem.current);

        // The pointer on an equipped slot, then on an inventory item, then the key.
        void Equip(EquippedGearBox slot, int id)
        {
            // Hovering the slot first picks where the item goes. The inventory entry is keyed by
            // gear ID, and 70 frames pass before the caller checks the robot.
            slot.OnPointerEnter(Pointer);
            Lab.EquipGearPanle.InventoryEBoxDict[id].OnPointerEnter(Pointer);
            Press("InstallEquipment");
            Frames(70);
        }

        [Fact]
        public void MachineLabEquipsWithinTheMassLimitUnloadsScrapsAndSellsShieldPlates()
        {
            // The hall reads this saved working style and unlocked style list while it loads.
            SaveArchive(new MMArchiveData { WorkingStyle = "1007", UnlockedStyleList = { "1000", "1007" } });
            LoadHall(Gear<BasicArmor>(GearData.OriginArmor_Ninja), Gear<BasicEngine>(GearData.OriginEngine_Ninja),
                Gear<TutorialWeapon>(Hammer), Gear<TutorialCore>(Core), Gear<TutorialWeapon>(ChargeBlade), Gear<TutorialWeapon>(Saber));
            // Each ID is generated and added to the lab's inventory. This gives InventoryEBoxDict
            // an entry keyed by that ID for Equip to hover.
            foreach (var id in new[] { Hammer, Core, ChargeBlade, Saber })
                Lab.AddRecycledEquipment(Level.GenerateEquipmentByID(id), true);
            UIManager.UIMInstance.OpenMachineLabByBackpack();
            Frames(30);
            var panel = Lab.EquipGearPanle;
            // The starting mass counts the shield value along with the armour and engine. Every
            // later mass assert adds or removes from this running total.
            int mass = GearData.GetMass(GearData.OriginArmor_Ninja) + GearData.GetMass(GearData.OriginEngine_Ninja) + Robot.ShieldValue;
            Assert.Equal(mass, Robot.TotalMass);

            Equip(panel.EquippedWpBox01, Hammer);
            Equip(panel.EquippedCoreBox, Core);
            // Adding the charge blade would exceed CurMaxCarryWeight plus ShieldValue, so the
            // second weapon slot stays empty. The tip box is then closed before the saber goes in.
            Equip(panel.EquippedWpBox02, ChargeBlade);
            Assert.Equal(Hammer, Robot.Weapon01.EquipmentID);
            Assert.Equal(Core, Robot.CoreMode.EquipmentID);
            Assert.Null(Robot.Weapon02);
            Assert.Equal(mass += GearData.GetMass(Hammer) + GearData.GetMass(Core), Robot.TotalMass);
            Assert.True(mass + GearData.GetMass(ChargeBlade) > Robot.CurMaxCarryWeight + Robot.ShieldValue);
            Click(UIManager.UIMInstance.GeneralPureTextTipBox.ExitButton);
            Equip(panel.EquippedWpBox02, Saber);
            Assert.Equal(Saber, Robot.Weapon02.EquipmentID);
            Assert.Equal(mass += GearData.GetMass(Saber), Robot.TotalMass);

            // Unload takes the hovered slot's gear off the robot, and that gear's mass leaves the
            // total.
            panel.EquippedWpBox01.OnPointerEnter(Pointer);
            Press("Unload");
            Frames(70);
            Assert.Null(Robot.Weapon01);
            Assert.Equal(mass -= GearData.GetMass(Hammer), Robot.TotalMass);

            var currency = CurrencyMng.CurrencyMngIns;
            int metal = currency.SynMetalNum, data = currency.SecDataNum;
            panel.InventoryEBoxDict[Hammer].OnPointerEnter(Pointer);
            // Holding the scrap key for 160 frames removes the hovered item from the inventory. It
            // pays GetGearRecyclePrice: index 0 into SynMetalNum and index 1 into SecDataNum.
            Rewired.ReInput.SetButton("DestoryEquipment", true);
            Frames(160);
            Rewired.ReInput.SetButton("DestoryEquipment", false);
            Frames(2);
            Assert.False(panel.InventoryEBoxDict.ContainsKey(Hammer));
            Assert.Equal(metal += currency.GetGearRecyclePrice(Hammer)[0], currency.SynMetalNum);
            Assert.Equal(data + currency.GetGearRecyclePrice(Hammer)[1], currency.SecDataNum);

            var shields = Lab.ShieldActManager.MyShieldActionBox;
            int shield = Robot.ShieldValue;
            // Lowering the slider by 30 and confirming sells those 30 shield points. Mass drops by
            // 30 and SynMetalNum rises by 30 × Param_ShieldToSM on top of the scrap payout.
            Lab.ShieldActManager.EnterCustomShieldLoad();
            shields.AdjustSlider.value = shield - 30;
            Click(shields.ConfirmButton);
            Frames(70);
            Assert.Equal(shield - 30, Robot.ShieldValue);
            Assert.Equal(mass - 30, Robot.TotalMass);
            Assert.Equal(metal + 30 * currency.Param_ShieldToSM, currency.SynMetalNum);
        }

        [Fact]
        public void ArchiveKeepsUnlocksStylesCurrenciesAndPassedLevelsOverARestart()
        {
            LoadHall(Gear<BasicArmor>(GearData.OriginArmor_Ninja), Gear<BasicEngine>(GearData.OriginEngine_Ninja));
            // The list reference is kept so that it can be cleared after shutdown. After that,
            // only the reload can fill it again.
            var unlockedTalents = TalentData.Ins.CurAllUnlockedTalentIDList;
            LootManager.UnlockEquipment(ChargeBlade);
            unlockedTalents.Add(20002);
            TechUpgradeManager.TechUpgradeManagerIns.UnlockedStyleList.Add("1007");
            TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle = "1007";
            CurrencyMng.CurrencyMngIns.SynMetalNum = 120;
            CurrencyMng.CurrencyMngIns.SecDataNum = 34;
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 5;
            Level.PassLv = 2;
            // Shutdown then Reset end the session. Each value set above must come back from what
            // the first hall saved.
            EngineLoop.Shutdown();
            EngineLoop.Reset();
            unlockedTalents.Clear();

            LoadHall(Gear<BasicArmor>(GearData.OriginArmor_Ninja), Gear<BasicEngine>(GearData.OriginEngine_Ninja));
            Assert.Contains(ChargeBlade, LootManager.LootMngIns.CurUnlockedEIDList);
            Assert.Equal(new[] { 20002 }, unlockedTalents);
            Assert.Contains("1007", TechUpgradeManager.TechUpgradeManagerIns.UnlockedStyleList);
            // The working style set before the restart decides the armour the reloaded robot
            // wears.
            Assert.Equal(GearData.OriginArmor_Ninja, Robot.ArmorMode.EquipmentID);
            Assert.Equal((120, 34, 5), (CurrencyMng.CurrencyMngIns.SynMetalNum, CurrencyMng.CurrencyMngIns.SecDataNum, CurrencyMng.CurrencyMngIns.HammondEmblemNum));
            Assert.Equal(2, Level.PassLv);
        }

        [Fact]
        public void TechUpgradeUnlocksAStyleForEmblemsAndTheRebuiltRobotTakesItsArmourAndEngine()
        {
            // TechUpgradeUIData is initialised from an empty central module text asset, reusing
            // the existing instance when there is one.
            var text = ScriptableObject.CreateInstance<CentralModuleTextData>();
            text.data = new System.Collections.Generic.Dictionary<string, CentralModuleTextData.CentralModuleTextContainer[]>();
            (TechUpgradeUIData.InsTechData ?? new TechUpgradeUIData()).InitData(text); // as the title scene leaves it
            // With 1008 saved as the working style, the hall builds the robot from the warrior
            // origin armour and engine, as asserted below.
            SaveArchive(new MMArchiveData { WorkingStyle = "1008", UnlockedStyleList = { "1000", "1008" } });
            LoadHall(Gear<BasicArmor>(GearData.OriginArmor_Ninja), Gear<BasicEngine>(GearData.OriginEngine_Ninja),
                Gear<BasicArmor>(GearData.OriginArmor_Warrior), Gear<BasicEngine>(GearData.OriginEngine_Warrior));
            var tech = TechUpgradeManager.TechUpgradeManagerIns;
            Assert.Equal((GearData.OriginArmor_Warrior, GearData.OriginEngine_Warrior), (Robot.ArmorMode.EquipmentID, Robot.EngineMode.EquipmentID));
            // The style button whose StrID is 1007 costs 150 emblems.
            var ninja = tech.StyleBoxRoot.GetComponentsInChildren<BtnStyleUpgrade>().Single(b => b.StrID == "1007");
            Assert.Equal(150, ninja.UnlockCost);
            tech.OpenUnlockPanel();

            // A 60-frame hold with too few emblems leaves the style locked and out of
            // UnlockedStyleList, and opens the tip box.
            Hold(ninja, 60);
            Assert.Equal(BtnStyleUpgrade.StateOfUnlock.Locked, ninja.UnlockState);
            Assert.DoesNotContain("1007", tech.UnlockedStyleList);
            Click(UIManager.UIMInstance.GeneralPureTextTipBox.ExitButton);

            // With 200 emblems the same hold unlocks the style and leaves 50. The working style
            // stays 1008, so unlocking alone does not switch styles.
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 200;
            Hold(ninja, 60);
            Assert.Equal(BtnStyleUpgrade.StateOfUnlock.Unlocked, ninja.UnlockState);
            Assert.Contains("1007", tech.UnlockedStyleList);
            Assert.Equal(50, CurrencyMng.CurrencyMngIns.HammondEmblemNum);
            Assert.Equal("1008", tech.CurWorkingStyle);

            Frames(40);
            // After 40 frames, a short hold on the now unlocked button makes 1007 the working
            // style. The robot changes only through the NPC's animation events below.
            Hold(ninja, 2);
            Assert.Equal("1007", tech.CurWorkingStyle);
            var npc = new GameObject("MechaUpgradeNPC").AddComponent<MechaUpgradeNPC>(); // its door sounds left out
            Set(npc, "m_DoorAnim", npc.gameObject.AddComponent<Animator>());
            var clip = npc.gameObject.AddComponent<TFAnimEvent>();
            Set(clip, "m_RelNPC", npc);
            // The animation event methods are called by hand in order. Only after WorkAnimComplete
            // does the robot wear the ninja armour and engine.
            npc.ShowBuildChangeAnim();
            clip.ChangeMecha();
            clip.WorkAnimComplete();
            Assert.Equal(GearData.OriginArmor_Ninja, Robot.ArmorMode.EquipmentID);
            Assert.Equal(GearData.OriginEngine_Ninja, Robot.EngineMode.EquipmentID);
        }

        [Fact]
        public void HardLevelsUnlockWithPassedLevelsAndTheChosenOneLaunchesTheFirstLevel()
        {
            // select is assigned in the load callback and read after the hall has loaded.
            HardLevelSelect select = null;
            LoadHall(() =>
            {
                select = Make<HardLevelSelect>(depth: 1);
                Make<LevelAdjuster>(depth: 0);
            }, Gear<TutorialWeapon>(GearData.OriginWeapon01), Gear<TutorialWeapon>(GearData.OriginWeapon02));
            // With PassLv 1, neither Challenge nor HardCore is interactable. Clicking them leaves
            // CurSelectLv at 0 and CurLevel at -1.
            Level.PassLv = 1;
            BornPlaceManager.BornPlaceMIns.TheBornPlace.LaunchRocketAndEnterDungeon();
            select.ShowSelectPanel(); // the rocket clip's end

            Assert.False(select.Btn_Challenge.interactable);
            Assert.False(select.Btn_HardCore.interactable);
            Click(select.Btn_Challenge);
            Click(select.Btn_HardCore);
            Assert.Equal(0, Level.CurSelectLv);
            Assert.Equal(-1, Level.CurLevel);
            // A new PassLv takes effect only after UpdateLockState. At 2, Challenge opens and
            // HardCore stays locked.
            Level.PassLv = 2;
            select.UpdateLockState();
            Assert.True(select.Btn_Challenge.interactable);
            Assert.False(select.Btn_HardCore.interactable);

            // Choosing Hard sets CurSelectLv and CurHardLevel to 1. After 60 frames CurLevel is 1,
            // the dungeon type is AbdLab, and the robot keeps its first origin weapon.
            Click(select.Btn_Hard);
            Frames(60);
            Assert.Equal(1, Level.CurSelectLv);
            Assert.Equal(1, LevelAdjuster.InsLevelAdjuster.CurHardLevel);
            Assert.Equal(1, Level.CurLevel);
            Assert.Equal(MMDungeonGenerator.LevelOfDungeon.AbdLab, MMDungeonGenerator.MMDGIns.DungeonLevelType);
            Assert.Equal(GearData.OriginWeapon01, Robot.Weapon01.EquipmentID);
        }

        [Fact]
        public void LockedGearIsListedWithItsEmblemCostAndUnlocksWhenPaid()
        {
            // panel is set in the load callback and read after the hall has loaded.
            EquipmentUnlockPanel panel = null;
            LoadHall(() =>
            {
                panel = Object.FindObjectOfType<LootManager>().LootInfoMng.EUnlockPanel;
                Fill(panel, 1);
                Clickable(panel.Btn_Weapon);
                var box = EngineLoop.CreatePrefab("UnlockBox", typeof(RectTransform), typeof(UnlockBox)).GetComponent<UnlockBox>();
                Fill(box, 1);
                panel.UIBoxPre = box;
            });
            new GameObject("UnlockGearNPC").AddComponent<UnlockGearNPC>().ShowGearUnlockPanel(null); // its talk's event
            Click(panel.Btn_Weapon);
            // Opening the weapon tab lists locked gear under Root_OriLockParent. The chainsaw's
            // cost comes from GetGearUnlockPrice, here 6 emblems.
            var chainsaw = panel.Root_OriLockParent.GetComponentsInChildren<UnlockBox>().Single(b => b.RelID == Chainsaw);
            Assert.Equal(CurrencyMng.CurrencyMngIns.GetGearUnlockPrice(Chainsaw), chainsaw.UnlockCost);
            Assert.Equal(6, chainsaw.UnlockCost);
            Assert.Equal(UnlockBox.StateOfUnlock.Locked, chainsaw.UnlockState);

            // 5 emblems is below the cost of 6, so the hold leaves the chainsaw locked and in
            // CurLockedEIDList.
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 5;
            Hold(chainsaw, 60);
            Assert.Equal(UnlockBox.StateOfUnlock.Locked, chainsaw.UnlockState);
            Assert.Contains(Chainsaw, LootManager.LootMngIns.CurLockedEIDList);
            Click(UIManager.UIMInstance.GeneralPureTextTipBox.ExitButton);

            // With 10 emblems the hold pays 6, leaving 4, and moves the ID from the locked list to
            // the unlocked list.
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 10;
            Hold(chainsaw, 60);
            Assert.Equal(UnlockBox.StateOfUnlock.Unlocked, chainsaw.UnlockState);
            Assert.Equal(4, CurrencyMng.CurrencyMngIns.HammondEmblemNum);
            Assert.Contains(Chainsaw, LootManager.LootMngIns.CurUnlockedEIDList);
            Assert.DoesNotContain(Chainsaw, LootManager.LootMngIns.CurLockedEIDList);
        }

        [Fact]
        public void TalentsInstallForSecretDataLevelUpUninstallAndTheRerollPays()
        {
            // talent is assigned in the load callback and read after the hall has loaded.
            BasicTalentPAbBoxUI talent = null;
            LoadHall(() =>
            {
                TalentPoolContent(10001);
                talent = FixedTalent(10001);
                // With this install type, each further hold raises CurPAbLevel, as the asserts
                // below show.
                talent.PAbInstallType = BasicTalentPAbBoxUI.TypeOfPAbInstall.ByLevelUpdate;
                var pool = Lab.TalentPoolManager;
                // The refresh button's click is wired to RandomUpdateTalent here, so the reroll
                // can be clicked.
                Clickable(pool.RefreshButton).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(pool.RandomUpdateTalent);
            });
            UIManager.UIMInstance.OpenMachineLabByBackpack();
            Frames(30);
            // R1 switches the lab to its talent pool module.
            Press("R1");
            Assert.Equal(MachineLabUI.ModuleOfMachineLab.TalentPool, Lab.CurMachineLabModule);
            var currency = CurrencyMng.CurrencyMngIns;
            int mass = Robot.TotalMass;
            // 50 secret data is too little, so the hold installs nothing and opens the tip box.
            currency.SecDataNum = 50;
            Hold(talent, 60);
            Assert.False(talent.HasBeenInstalled);
            Click(UIManager.UIMInstance.GeneralPureTextTipBox.ExitButton);

            // Level 1 costs 100, taking SecDataNum from 300 to 200, and adds 100 mass. Level 2
            // costs 150 more, down to 50, and adds only 50 more mass.
            currency.SecDataNum = 300;
            Hold(talent, 60);
            Assert.Equal(1, talent.CurPAbLevel);
            Assert.Contains(10001, Lab.TalentPoolManager.ActivedPAbIDList);
            Assert.Equal(200, currency.SecDataNum);
            Assert.Equal(mass + 100, Robot.TotalMass);
            Hold(talent, 60);
            Assert.Equal(2, talent.CurPAbLevel);
            Assert.Equal(50, currency.SecDataNum);
            Assert.Equal(mass + 150, Robot.TotalMass);

            // Two right-button holds take the talent down a level each and then off. All 250
            // secret data comes back (50 to 300) and mass returns to its start.
            Hold(talent, 60, right: true);
            Hold(talent, 60, right: true);
            Assert.False(talent.HasBeenInstalled);
            Assert.DoesNotContain(10001, Lab.TalentPoolManager.ActivedPAbIDList);
            Assert.Equal(300, currency.SecDataNum);
            Assert.Equal(mass, Robot.TotalMass);

            // A reroll costs 50 secret data, from 300 to 250.
            Click(Lab.TalentPoolManager.RefreshButton);
            Assert.Equal(250, currency.SecDataNum);
        }

        // The loading scene's enhance module assets: one tree of two levels, the first opening the second once a node of it is unlocked.
        static void EnhanceModuleAssets()
        {
            // Every leaf node refers to this one enhancement prefab.
            var enhancement = EngineLoop.CreatePrefab("Enhancement", typeof(GamePlayEnhancement)).GetComponent<GamePlayEnhancement>();
            // Builds a leaf with the given install cost and a max level of 1. Its name and
            // description arrays have nine null entries.
            EnhanceModuleLeafNode Node(ushort cost) => new EnhanceModuleLeafNode
                { Name = new string[9], Description = new string[9], InstallCost = cost, NodeMaxLevel = 1, EffectValue = new float[0], RelEnhancement = new LevelEnhancement[] { enhancement } };
            var tree = ScriptableObject.CreateInstance<EnhanceModuleTree>();
            // Level 0 holds nodes costing 3 and 5, and level 1 one node costing 8.
            // NumToUnlockNextLv 1 means one unlocked node of level 0 opens level 1.
            tree.Levels = new[]
            {
                new EnhanceModuleTree.TreeLevel { TreeNode = new[] { Node(3), Node(5) }, NumToUnlockNextLv = 1, RewardGearID = new int[0] },
                new EnhanceModuleTree.TreeLevel { TreeNode = new[] { Node(8) }, NumToUnlockNextLv = 1, RewardGearID = new int[0] },
            };
            DataPreLoad.EnhanModuleData = ScriptableObject.CreateInstance<EnhanceModuleDatabase>();
            // The database's private m_Tree field is set through reflection, giving it exactly one
            // tree.
            Set(DataPreLoad.EnhanModuleData, "m_Tree", new[] { tree });

            var level = EngineLoop.CreatePrefab("LevelPanel", typeof(RectTransform), typeof(EnhanceModuleLevelPanel)).GetComponent<EnhanceModuleLevelPanel>();
            Fill(level, 0);
            // Two grid roots with auto layout on serve as the level panel's node button groups.
            var roots = new[] { Part<EnhanceModuleLevelPanelGridRoot>(level), Part<EnhanceModuleLevelPanelGridRoot>(level) };
            foreach (var root in roots) Set(root, "m_AutoLayout", true);
            Set(level, "NodeBtnRootGroup", roots);
            Labels(level);
            var node = EngineLoop.CreatePrefab("NodeBtn", typeof(RectTransform), typeof(EnhanceModuleNodeBtn)).GetComponent<EnhanceModuleNodeBtn>();
            Fill(node, 0);
            Labels(node);
            var point = EngineLoop.CreatePrefab("UnlockPoint", typeof(RectTransform), typeof(Effect_EnhanceModuleUnlockPoint)).GetComponent<Effect_EnhanceModuleUnlockPoint>();
            Fill(point, 0);
            var ui = DataPreLoad.EnhanceUIRes = ScriptableObject.CreateInstance<EnhanceModuleUIResources>();
            Set(ui, "m_LevelPanelBakImgGroup", new[] { new Sprite(), new Sprite() });
            Set(ui, "m_LevelPanelBakImgGroup_Locked", new[] { new Sprite() });
            Set(ui, "m_LevelPanelPre", level.gameObject);
            // NodeBtnPre and the unlock effect and sounds are properties, so their backing fields
            // are set directly.
            Set(ui, "<NodeBtnPre>k__BackingField", node.gameObject);
            Set(ui, "<LevelPanelUnlockEffect>k__BackingField", EngineLoop.CreatePrefab("UnlockEffect", typeof(RectTransform), typeof(CommonAnimEvent)));
            Set(ui, "<LevelPanelUnlockSFX>k__BackingField", Sound<SoundEffectObj>());
            Set(ui, "<NodeInstallSFX>k__BackingField", Sound<SoundEffectObj>());
            ui.m_UnlockPoint = point.gameObject;
            ui.m_IDToIcon = new System.Collections.Generic.Dictionary<string, (Sprite, Sprite)>
                { ["000"] = (new Sprite(), new Sprite()), ["001"] = (new Sprite(), new Sprite()), ["010"] = (new Sprite(), new Sprite()) };
        }

        [Fact]
        public void EnhanceNodePaysItsDatabaseCostInEmblemsAndOpensTheNextLevel()
        {
            EnhanceModulePanel panel = null;
            EnhanceModuleAssets();
            LoadHall(() =>
            {
                // The panel gets one tag button and one background image, set in the load
                // callback.
                panel = Make<EnhanceModulePanel>(depth: 1);
                Set(panel, "m_TagBtnList", new System.Collections.Generic.List<EnhanceModuleTagBtn> { Part<EnhanceModuleTagBtn>(panel) });
                Set(panel, "m_BakImgGroup", new[] { new Sprite() });
            });
            EnhanceModulePanel.OpenPanel(); // the enhance module NPC's interaction
            Frames(30);
            var nodes = panel.GetComponentsInChildren<EnhanceModuleNodeBtn>();
            // One button per node of the tree: 3. The first node of level 0 has TreeData zero.
            Assert.Equal(3, nodes.Length);
            var first = nodes.Single(n => n.TreeData == Vector3Int.zero);
            Assert.False(EnhanceModuleManager.IsLevelUnlocked(0, 1));

            // 2 emblems is below the node's cost of 3. Nothing is taken and the node's unlock
            // count stays 0.
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 2;
            Hold(first, 30);
            Assert.Equal(0, EnhanceModuleManager.GetNodeUnlockCount(0, 0, 0));
            Assert.Equal(2, CurrencyMng.CurrencyMngIns.HammondEmblemNum);
            Click(UIManager.UIMInstance.GeneralPureTextTipBox.ExitButton);

            // With 10 emblems the hold pays 3, leaving 7. One unlocked node meets
            // NumToUnlockNextLv, so IsLevelUnlocked(0, 1) turns true.
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 10;
            Hold(first, 30);
            Assert.Equal(1, EnhanceModuleManager.GetNodeUnlockCount(0, 0, 0));
            Assert.Equal(7, CurrencyMng.CurrencyMngIns.HammondEmblemNum);
            Assert.True(EnhanceModuleManager.IsLevelUnlocked(0, 1));
        }
    }
}
