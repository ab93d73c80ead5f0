// Stand-in for Rewired's actions and controller maps (Rewired): not the vendor's code; only the members the game calls. Key maps are plain data.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
    public enum InputActionType { Axis, Button }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }

    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }

    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public string positiveDescriptiveName { get; internal set; }
        public string negativeDescriptiveName { get; internal set; }
        public InputActionType type { get; internal set; }
        public string categoryName { get; internal set; }
    }

    public class ActionElementMap
    {
        static int s_NextId;

        public int id { get; } = s_NextId++;
        public int actionId { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }
        public string elementIdentifierName => keyCode == KeyCode.None ? "Mouse Wheel" : keyCode.ToString();
        public string actionDescriptiveName => ReInput.mapping.GetAction(actionId)?.descriptiveName;

        public bool ShowInField(AxisRange range) =>
            range == AxisRange.Full || (range == AxisRange.Positive) == (axisContribution == Pole.Positive);
    }

    public class ControllerMap
    {
        readonly List<ActionElementMap> m_Maps = new List<ActionElementMap>();

        public ControllerType controllerType { get; internal set; }
        public string categoryName { get; internal set; }
        public string layoutName { get; internal set; }
        public bool enabled { get; set; } = true;
        public IList<ActionElementMap> AllMaps => m_Maps.AsReadOnly();
        internal Player player;

        /// <summary>
        /// Every key code outside the seven mouse buttons, joystick buttons included, counts as a
        /// keyboard key here, so a keyboard map can take them; Rewired keeps joystick elements out
        /// of keyboard maps.
        /// </summary>
        internal static ControllerType TypeOf(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse0 + 6 ? ControllerType.Mouse : ControllerType.Keyboard;

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) => m_Maps.FindAll(m => m.actionId == actionId);
        public ActionElementMap GetElementMap(int elementMapId) => m_Maps.Find(m => m.id == elementMapId);
        public bool ContainsElementMap(int elementMapId) => GetElementMap(elementMapId) != null;
        public bool DeleteElementMap(int elementMapId) => m_Maps.RemoveAll(m => m.id == elementMapId) > 0;

        internal ActionElementMap Add(int actionId, Pole pole, KeyCode key)
        {
            var m = new ActionElementMap { actionId = actionId, axisContribution = pole, keyCode = key, controllerMap = this };
            m_Maps.Add(m);
            return m;
        }

        // The default maps: from each action's default keys, those of this map's controller and category.
        internal void LoadDefaults()
        {
            m_Maps.Clear();
            foreach (var d in ReInput.mapping.defaults)
            {
                var action = ReInput.mapping.GetAction(d.action);
                bool wheel = d.key == KeyCode.None;
                if (action.categoryName == categoryName && (wheel ? ControllerType.Mouse : TypeOf(d.key)) == controllerType)
                {
                    Add(action.id, d.pole, d.key);
                }
            }
        }
    }
}
