// Stand-in for Unity's legacy UnityEngine.Input and KeyCode: not Unity's code; only the members the game calls.
// The state is set by the host or a test (SetKey, SetAxis, SetMousePosition); Down/Up hold for the frame in which the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        // The default buttons of Unity's input settings, as plain data: button name -> keys.
        static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
        {
            ["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 },
            ["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 },
            ["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 },
            ["Jump"] = new[] { KeyCode.Space },
            ["Submit"] = new[] { KeyCode.Return, KeyCode.Space },
            ["Cancel"] = new[] { KeyCode.Escape },
        };

        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_WasDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static bool s_Reset;

        public static Vector3 mousePosition { get; private set; }

        static Input()
        {
            EngineLoop.EndOfFrameHooks.Add(EndFrame);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Down.Add(key); else s_Down.Remove(key);
        }
        public static void SetAxis(string name, float v) { s_Axes[name] = v; }
        public static void SetMousePosition(Vector3 p) { mousePosition = p; }

        static void EndFrame()
        {
            s_WasDown.Clear();
            s_WasDown.UnionWith(s_Down);
            s_Reset = false;
        }

        public static bool GetKey(KeyCode key) => !s_Reset && s_Down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => !s_Reset && s_Down.Contains(key) && !s_WasDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Reset && !s_Down.Contains(key) && s_WasDown.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        static KeyCode[] Keys(string button) => s_Buttons.TryGetValue(button, out var keys) ? keys : System.Array.Empty<KeyCode>();
        /// <summary>
        /// A button name missing from s_Buttons has no keys, so it reads as not held; Unity throws
        /// ArgumentException for a button that is not set up.
        /// </summary>
        public static bool GetButton(string button) { foreach (var k in Keys(button)) if (GetKey(k)) return true; return false; }
        public static bool GetButtonDown(string button) => GetButton(button) && !WasHeld(button);
        public static bool GetButtonUp(string button) => !s_Reset && !GetButton(button) && WasHeld(button);
        static bool WasHeld(string button) { foreach (var k in Keys(button)) if (s_WasDown.Contains(k)) return true; return false; }

        /// <summary>
        /// An axis never set reads 0 here, where Unity throws ArgumentException; values come back
        /// exactly as set, unsmoothed, so GetAxisRaw gives the same number.
        /// </summary>
        public static float GetAxis(string name) => !s_Reset && s_Axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static void ResetInputAxes()
        {
            s_Axes.Clear();
            s_Reset = true;
        }
    }
}
