// Stand-in for Rewired's ReInput entry point (Rewired): not the vendor's code; only the members the game calls.
// The input state is set by the host or a test (SetButton, SetAxis, or UnityEngine.Input keys read through the key maps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>
        /// Always true here, whereas in Rewired it stays false until the Rewired Input Manager has
        /// initialized.
        /// </summary>
        public static bool isReady => true;
        public static readonly MappingHelper mapping = new MappingHelper();
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly UserDataStore userDataStore = new UserDataStore();

        static ReInput()
        {
            EngineLoop.EndOfFrameHooks.Add(() => { foreach (var p in players.Players) p.EndFrame(); });
            EngineLoop.ResetHooks.Add(() => players.m_Players = null);
        }

        public static void SetButton(string actionName, bool down, ControllerType source = ControllerType.Keyboard)
        {
            players.GetPlayer(0).SetButton(actionName, down);
            controllers.lastActive = source;
        }

        public static void SetAxis(string actionName, float value, ControllerType source = ControllerType.Keyboard)
        {
            players.GetPlayer(0).SetAxis(actionName, value);
            controllers.lastActive = source;
        }

        public sealed class PlayerHelper
        {
            // Created on first use after a start, with their saved key maps.
            internal List<Player> m_Players;
            /// <summary>
            /// Only one player exists here, id 0 named Player0, and it is rebuilt on first use
            /// after a reset. Rewired instead takes its players from the Input Manager's
            /// configuration and keeps a system player outside this list.
            /// </summary>
            List<Player> Created => m_Players ??= new List<Player> { userDataStore.Load(new Player(0, "Player0")) };
            public IList<Player> Players => Created.AsReadOnly();
            public Player GetPlayer(int playerId) => Created.Find(p => p.id == playerId);
            public Player GetPlayer(string name) => Created.Find(p => p.name == name);
        }

        public sealed class ControllerHelper
        {
            internal ControllerType lastActive = ControllerType.Keyboard;
            /// <summary>
            /// Reports only the source passed to SetButton or SetAxis, starting at Keyboard, so
            /// keys read through UnityEngine.Input never change it. Rewired instead tracks
            /// whichever controller last produced input.
            /// </summary>
            public ControllerType GetLastActiveControllerType() => lastActive;
        }

        public sealed class MappingHelper
        {
            internal readonly List<(string action, Pole pole, KeyCode key)> defaults = new List<(string, Pole, KeyCode)>();
            readonly List<InputAction> m_Actions = new List<InputAction>();

            internal MappingHelper()
            {
                // The actions the game names, by category, with their default keys (KeyCode.None: the mouse wheel; no key: pad only).
                Add("Default", InputActionType.Axis, "Horizontal", KeyCode.D, KeyCode.A);
                Add("Default", InputActionType.Axis, "Vertical", KeyCode.W, KeyCode.S);
                Add("Default", InputActionType.Axis, "HorizontalR");
                Add("Default", InputActionType.Axis, "VerticalR");
                Add("Default", InputActionType.Axis, "MouseScrollWheel", KeyCode.None);
                var buttons = new (string, string, KeyCode)[]
                {
                    ("Default", "Fire", KeyCode.Mouse0), ("Default", "ActiveCool", KeyCode.Mouse1), ("Default", "Interact", KeyCode.E),
                    ("Default", "BodySkill", KeyCode.Space), ("Default", "EngineSkill", KeyCode.LeftShift), ("Default", "Map", KeyCode.Tab),
                    ("Default", "SwitchWeapon", KeyCode.Q), ("Default", "Armory", KeyCode.F), ("Default", "PropertyPanelInNonUI", KeyCode.C),
                    ("Default", "InstallEquipment", KeyCode.E), ("Default", "Unload", KeyCode.R), ("Default", "DestoryEquipment", KeyCode.X),
                    ("Default", "SwitchWeaponInfor", KeyCode.LeftAlt), ("Default", "ShowTutorBookInMLab", KeyCode.T), ("Default", "ResetCam", KeyCode.Mouse2),
                    ("Default", "RefreshRandomTalent", KeyCode.R), ("Default", "ChangeTalentSide", KeyCode.Tab),
                    ("UI", "Start", KeyCode.Escape), ("UI", "Cancel", KeyCode.Escape), ("UI", "Submit", KeyCode.Return), ("UI", "Select", KeyCode.Space),
                    ("UI", "DetailPanel", KeyCode.LeftAlt), ("UI", "PropertyPanel", KeyCode.C), ("UI", "L1", KeyCode.Q), ("UI", "R1", KeyCode.E),
                    ("UI", "L2", KeyCode.Alpha1), ("UI", "R2", KeyCode.Alpha3), ("UI", "DPadUp", KeyCode.UpArrow), ("UI", "DPadDown", KeyCode.DownArrow),
                    ("UI", "DPadLeft", KeyCode.LeftArrow), ("UI", "DPadRight", KeyCode.RightArrow),
                };
                foreach (var (category, name, key) in buttons)
                {
                    Add(category, InputActionType.Button, name, key);
                }
            }

            void Add(string category, InputActionType type, string name, params KeyCode[] keys)
            {
                m_Actions.Add(new InputAction { id = m_Actions.Count, name = name, descriptiveName = name, type = type, categoryName = category });
                for (int i = 0; i < keys.Length; i++)
                {
                    defaults.Add((name, i == 0 ? Pole.Positive : Pole.Negative, keys[i]));
                }
            }

            public IList<InputAction> Actions => m_Actions.AsReadOnly();
            public IEnumerable<InputAction> ActionsInCategory(string categoryName) => m_Actions.Where(a => a.categoryName == categoryName);
            public InputAction GetAction(int actionId) => m_Actions.Find(a => a.id == actionId);
            public InputAction GetAction(string actionName) => m_Actions.Find(a => a.name == actionName);
        }

        // Saves each player's key maps (a line an element: player, controller, category, action, pole, key) in the data folder;
        // a player created later reads its saved maps back (a map with no saved line keeps its defaults).
        public sealed class UserDataStore
        {
            internal static string FilePath => Path.Combine(Application.persistentDataPath, "Rewired", "UserData.txt");

            public void Save()
            {
                var lines = from p in players.Players
                            from m in p.controllers.maps.AllMaps
                            from e in m.AllMaps
                            select string.Join("|", p.id, m.controllerType, m.categoryName, mapping.GetAction(e.actionId).name, e.axisContribution, e.keyCode);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, lines);
            }

            internal Player Load(Player player)
            {
                if (!File.Exists(FilePath)) return player;
                var saved = File.ReadAllLines(FilePath).Select(l => l.Split('|')).Where(f => f.Length == 6 && f[0] == player.id.ToString()).ToList();
                foreach (var m in player.controllers.maps.AllMaps)
                {
                    var lines = saved.FindAll(f => f[1] == m.controllerType.ToString() && f[2] == m.categoryName);
                    if (lines.Count == 0) continue;
                    foreach (var e in m.AllMaps.ToList()) m.DeleteElementMap(e.id);
                    foreach (var f in lines)
                        m.Add(mapping.GetAction(f[3]).id, Enum.Parse<Pole>(f[4]), Enum.Parse<KeyCode>(f[5]));
                }
                return player;
            }
        }
    }
}
