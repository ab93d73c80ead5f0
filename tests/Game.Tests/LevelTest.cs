// Test base for the main level: its data managers loaded as the scene holds them, plus what a test's scene adds.
using System;
using System.Collections.Generic;
using System.Reflection;
using GraphSpace;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public abstract class LevelTest : EngineTest
    {
        protected MainLevelScene Level;

        /// <summary>
        /// The gear prefabs become the equipment list before the scene loads, so the level can
        /// generate equipment by ID from them.
        /// </summary>
        protected void LoadMainLevel(Action more = null, params GameObject[] gearPrefabs)
        {
            var gearText = ScriptableObject.CreateInstance<GearTextData>();
            // The gear text table starts empty.
            gearText.data = new Dictionary<int, GearTextData.GearTextContainer[]>();
            DataPreLoad.EquipmentPreList = new List<GameObject>(gearPrefabs);
            LoadScene(() =>
            {
                Set(Make<TotalMMManager>(depth: 0), "m_GearTextData", gearText);
                Make<LootManager>(depth: 0);
                Make<BattleInfoShowMng>(depth: 0);
                Make<CurrencyMng>(depth: 0);
                Make<BuffPrefabBase>(depth: 0);
                Level = Make<MainLevelScene>(depth: 0);
                more?.Invoke();
            });
            // One frame lets the scene's components run before the test uses them.
            Frames(1);
        }

        // The main level with the machine lab, the weapon boxes and the player's weapon HUD; the player's robot frame spawned
        // from the pool as MainLevelScene.CustomInstallPlayerRobot does, and the rifle from the gear prefabs equipped in the first slot.
        protected Weapon.BasicWeapon EquipRifle()
        {
            var rifle = EngineLoop.CreatePrefab("OriginRifle", typeof(BoxCollider), typeof(TutorialWeapon)).GetComponent<TutorialWeapon>();
            // This ID must match the one the rifle is generated by below.
            rifle.EquipmentID = 1000310;
            Fill(rifle, 0);
            var frame = EngineLoop.CreatePrefab("PlayerRobotFrame", typeof(Rigidbody), typeof(Player));
            Fill(frame.GetComponent<Player>(), 1);
            frame.GetComponent<Player>().OverHeatSoundPre = null;
            LoadMainLevel(() =>
            {
                Make<MachineLabUI>(depth: 1);
                var ui = Make<UIManager>(depth: 0);
                ui.WeaponStateBoxMng = Make<WeaponStateBoxManager>(depth: 1);
                ui.BattleInfoMng = Object.FindObjectOfType<BattleInfoShowMng>();
                ui.BattleInfoMng.WeaponHUD = Make<PlayerWeaponBattleHUD>();
            }, rifle.gameObject);

            Level.PlayerObj = Level.PlayerPool.Spawn(frame).gameObject;
            var player = MainLevelScene.PlayerSc = Level.PlayerObj.GetComponent<Player>();
            // The player's property data is set up before the HUD reads it and before the rifle is
            // equipped.
            player.PreInitPropertyData();
            UIManager.UIMInstance.BattleInfoMng.InitExtraData(player);
            var weapon = (Weapon.BasicWeapon)Level.GenerateEquipmentByID(1000310);
            weapon.GetMyOwner(player.gameObject);
            // Slots count from 1; this is the first slot.
            weapon.BeEquippedByMechanical(1);
            return weapon;
        }

        // A key held down for one frame, as the player presses it.
        protected static void Press(string action)
        {
            // Releasing the button and waiting a frame lets the next Press count as a new press;
            // each call takes two frames.
            Rewired.ReInput.SetButton(action, true);
            Frames(1);
            Rewired.ReInput.SetButton(action, false);
            Frames(1);
        }

        // A dialogue graph's node, its graph, a talk of one line (as the graph editor holds them).
        protected static T Node<T>(int next = -1) where T : DialogueBaseNode
        {
            var n = ScriptableObject.CreateInstance<T>();
            // The default -1 makes the node the graph's last.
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

        // A serialized field the inspector sets.
        protected static void Set(object o, string field, object value)
        {
            // Base types are searched one by one because DeclaredOnly skips inherited fields, so a
            // base class's private field is still found. If no type declares the field, a
            // MissingFieldException is thrown.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(o, value); return; }
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }
    }
}
