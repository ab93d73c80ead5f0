// Stand-in for Rewired's Player (Rewired): not the vendor's code; only the members the game calls.
// An action is held when a test or the host set it (ReInput.SetButton/SetAxis) or a key of an enabled map is held (UnityEngine.Input);
// Down/Up hold only in the frame in which that changed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        readonly HashSet<string> m_Buttons = new HashSet<string>();
        readonly Dictionary<string, float> m_Axes = new Dictionary<string, float>();
        readonly HashSet<string> m_Held = new HashSet<string>();

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        internal void SetButton(string action, bool down)
        {
            if (down) m_Buttons.Add(action); else m_Buttons.Remove(action);
        }

        internal void SetAxis(string action, float value) => m_Axes[action] = value;

        internal void EndFrame()
        {
            m_Held.Clear();
            foreach (var a in ReInput.mapping.Actions)
            {
                if (GetButton(a.name)) m_Held.Add(a.name);
            }
            foreach (var a in m_Buttons)
            {
                m_Held.Add(a);
            }
        }

        // The sum of the held keys mapped to the action in the enabled maps: +1 a positive key, -1 a negative one.
        float Keys(string action, out bool any)
        {
            any = false;
            float sum = 0f;
            var act = ReInput.mapping.GetAction(action);
            if (act == null) return 0f;
            foreach (var map in controllers.maps.AllMaps)
            {
                if (!map.enabled) continue;
                foreach (var e in map.ElementMapsWithAction(act.id))
                {
                    if (e.keyCode == KeyCode.None || !Input.GetKey(e.keyCode)) continue;
                    any = true;
                    sum += e.axisContribution == Pole.Positive ? 1f : -1f;
                }
            }
            return sum;
        }

        public bool GetButton(string actionName)
        {
            Keys(actionName, out bool key);
            return key || m_Buttons.Contains(actionName);
        }

        public bool GetButtonDown(string actionName) => GetButton(actionName) && !m_Held.Contains(actionName);
        public bool GetButtonUp(string actionName) => !GetButton(actionName) && m_Held.Contains(actionName);

        public float GetAxis(string actionName)
        {
            m_Axes.TryGetValue(actionName, out float v);
            return Mathf.Clamp(v + Keys(actionName, out _), -1f, 1f);
        }

        /// <summary>
        /// Returns the same clamped sum as GetAxis here, whereas Rewired's GetAxisRaw skips the
        /// sensitivity, dead zone and smoothing that its GetAxis applies.
        /// </summary>
        public float GetAxisRaw(string actionName) => GetAxis(actionName);

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; }
            internal ControllerHelper(Player player) { maps = new MapHelper(player); }
        }

        public sealed class MapHelper
        {
            readonly List<ControllerMap> m_Maps = new List<ControllerMap>();

            internal MapHelper(Player player)
            {
                foreach (var type in new[] { ControllerType.Keyboard, ControllerType.Mouse })
                {
                    foreach (var category in new[] { "Default", "UI" })
                    {
                        m_Maps.Add(new ControllerMap { controllerType = type, categoryName = category, layoutName = "Default", player = player });
                    }
                    LoadDefaultMaps(type);
                }
            }

            public IList<ControllerMap> AllMaps => m_Maps.AsReadOnly();

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName) =>
                controllerId == 0 ? m_Maps.Find(m => m.controllerType == controllerType && m.categoryName == categoryName && m.layoutName == layoutName) : null;

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (var m in m_Maps)
                {
                    if (m.controllerType == controllerType) m.LoadDefaults();
                }
            }

            public void SetMapsEnabled(bool state, string categoryName)
            {
                foreach (var m in m_Maps)
                {
                    if (m.categoryName == categoryName) m.enabled = state;
                }
            }

            public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                var action = ReInput.mapping.GetAction(actionName);
                foreach (var m in m_Maps)
                {
                    if (action == null || m.controllerType != controllerType || (skipDisabledMaps && !m.enabled)) continue;
                    foreach (var e in m.ElementMapsWithAction(action.id)) return e;
                }
                return null;
            }
        }
    }
}
