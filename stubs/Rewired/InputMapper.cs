// Stand-in for Rewired's InputMapper (Rewired): not the vendor's code; only the members the game calls.
// Started on a map, it waits for a key of the map's controller (UnityEngine.Input) and binds it to the action, asking first about conflicts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class ElementAssignmentConflictInfo
    {
        public InputAction action;
        public ControllerMap controllerMap;
        public int elementMapId;
    }

    public class InputMapper
    {
        public enum ConflictResponse { Cancel, Replace, Add, Ignore }

        public class Options
        {
            public float timeout = 5f;
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public bool allowButtonsOnFullAxisAssignment = true;
        }

        public class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            public ActionElementMap actionElementMapToReplace;
        }

        public class InputMappedEventData { public ActionElementMap actionElementMap; }
        public class StoppedEventData { }

        public class ConflictFoundEventData
        {
            public IList<ElementAssignmentConflictInfo> conflicts;
            public Action<ConflictResponse> responseCallback;
        }

        public Options options { get; } = new Options();
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;

        static readonly List<InputMapper> s_Listening = new List<InputMapper>();
        Context m_Context;
        float m_Time;

        static InputMapper()
        {
            EngineLoop.UpdateHooks.Add(() => { foreach (var m in s_Listening.ToArray()) m.Poll(); });
        }

        public void Start(Context context)
        {
            if (m_Context == null) s_Listening.Add(this);
            m_Context = context;
            m_Time = 0f;
        }

        public void Stop()
        {
            if (m_Context == null) return;
            m_Context = null;
            s_Listening.Remove(this);
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            StoppedEvent = null;
            ConflictFoundEvent = null;
        }

        void Poll()
        {
            var ctx = m_Context;
            if (ctx == null) return;
            m_Time += Time.unscaledDeltaTime;
            if (options.timeout > 0f && m_Time >= options.timeout)
            {
                Stop();
                return;
            }
            // Only Unity key codes are polled, and TypeOf names only keyboard or mouse, so a map
            // of any other controller type just waits for the timeout here; Rewired also maps
            // joystick elements.
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key != KeyCode.None && ControllerMap.TypeOf(key) == ctx.controllerMap.controllerType && Input.GetKeyDown(key))
                {
                    // The mapper stays started after this, so a later key press before the timeout
                    // is mapped as well; Rewired's InputMapper stops once an element is mapped and
                    // raises StoppedEvent.
                    Assign(ctx, key);
                    return;
                }
            }
        }

        void Assign(Context ctx, KeyCode key)
        {
            var conflicts = new List<ElementAssignmentConflictInfo>();
            foreach (var map in ctx.controllerMap.player.controllers.maps.AllMaps)
            {
                foreach (var e in map.AllMaps)
                {
                    if (e.keyCode == key && e != ctx.actionElementMapToReplace && !(e.actionId == ctx.actionId && map == ctx.controllerMap))
                    {
                        conflicts.Add(new ElementAssignmentConflictInfo { action = ReInput.mapping.GetAction(e.actionId), controllerMap = map, elementMapId = e.id });
                    }
                }
            }
            if (conflicts.Count == 0 || ConflictFoundEvent == null)
            {
                Bind(ctx, key);
                return;
            }
            ConflictFoundEvent(new ConflictFoundEventData
            {
                conflicts = conflicts,
                responseCallback = response =>
                {
                    if (response == ConflictResponse.Replace)
                    {
                        foreach (var c in conflicts) c.controllerMap.DeleteElementMap(c.elementMapId);
                    }
                    if (response == ConflictResponse.Replace || response == ConflictResponse.Add)
                    {
                        Bind(ctx, key);
                    }
                },
            });
        }

        void Bind(Context ctx, KeyCode key)
        {
            if (ctx.actionElementMapToReplace != null) ctx.controllerMap.DeleteElementMap(ctx.actionElementMapToReplace.id);
            var pole = ctx.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            var map = ctx.controllerMap.Add(ctx.actionId, pole, key);
            InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = map });
        }
    }
}
