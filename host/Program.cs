// The start: plays Unity's part for the game's scripts. It registers the scenes the code loads by name, each as the
// game's own manager components it holds, loads the title scene and runs frames; it acts for the player from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        static readonly Assembly s_Game = typeof(TotalMMManager).Assembly;

        // The scenes, each the GameObjects it holds, as "Component+Component...": the game's manager components that its code
        // reaches in that scene (through a static instance or FindObjectOfType), with the Unity components they sit beside.
        static readonly Dictionary<string, string[]> s_Scenes = new Dictionary<string, string[]>
        {
            [TotalMMManager.GameBaseScene.TitleScene.ToString()] = new[]
            {
                "TotalMMManager", "InputManager", "UITextManager", "SettingRecordMng", "AudioManager", "VirtualCursorManager", "StandardInputModule", "TitleInterfaceMng",
                "MidwaySaveManager", "PlayerExtraData",
            },
            ["LoadingScene"] = new[] { "DataPreLoad", "LoadingScene" },
            ["MainLevel"] = new[]
            {
                "LootManager", "MainLevelScene", "UIManager", "MainPauseMenu", "MachineLabUI", "EnhanceModulePanel", "SceneCurtainCtrl", "BattleInfoShowMng", "CurrencyMng",
                "MMDungeonGenerator", "Camera+CameraController", "TechUpgradeManager", "BornPlaceManager", "MidwaySaveManager", "IconManager", "LevelAdjuster",
            },
        };

        // The scenes' wiring that the code needs: a reference to another of the scene's objects.
        static readonly (string Field, string Target)[] s_Wiring = { ("MainLevelScene.MainCamera", "CameraController") };

        // The values a scene holds that the code reads before it sets them: MainLevel holds AbleToContinue true.
        static readonly (string Field, object Value)[] s_Values = { ("MainLevelScene.AbleToContinue", true) };

        // References that a scene's content leaves empty: the title's settings page has no HP-display dropdown.
        static readonly (string Scene, string Field)[] s_Empty = { (TotalMMManager.GameBaseScene.TitleScene.ToString(), "GamePlaySetting.HPDisplaySelector") };

        public static int Main(string[] args)
        {
            int maxFrames = int.MaxValue;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--frames") maxFrames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);

            foreach (var scene in s_Scenes)
                SceneManager.RegisterScene(scene.Key, () => BuildScene(scene.Value));
            SceneManager.LoadScene(TotalMMManager.GameBaseScene.TitleScene.ToString());

            int frames = 0;
            void Run(int n)
            {
                for (int i = 0; i < n && frames < maxFrames && !EngineLoop.QuitRequested; i++, frames++)
                    EngineLoop.RunFrame();
            }

            // Commands from standard input until it ends; with no input, frames until Application.Quit (or --frames).
            string line = Console.IsInputRedirected ? Console.ReadLine() : null;
            if (line == null)
                Run(int.MaxValue);
            for (; line != null && frames < maxFrames && !EngineLoop.QuitRequested; line = Console.ReadLine())
                Execute(line.Trim(), Run);

            EngineLoop.Shutdown();
            Console.WriteLine($"Host: stopped after {frames} frames.");
            return 0;
        }

        static void Execute(string line, Action<int> run)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            switch (words[0])
            {
                case "frames":
                    run(int.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "press":
                    Rewired.ReInput.SetButton(words[1], true);
                    run(1);
                    Rewired.ReInput.SetButton(words[1], false);
                    break;
                case "call":
                    Call(words[1], words.Skip(2).ToArray());
                    break;
                default:
                    Console.WriteLine("Host: unknown command '" + words[0] + "' (frames N, press ACTION, call Type.Method [args]).");
                    break;
            }
        }

        // Calls a public method of the live component of that type, as a button wired to it in the scene would.
        static void Call(string target, string[] args)
        {
            int dot = target.LastIndexOf('.');
            Type type = s_Game.GetType(target.Substring(0, dot));
            var component = type == null ? null : Object.FindObjectOfType(type);
            var method = type?.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length);
            if (component == null || method == null)
            {
                Debug.LogError("Host: no live " + target + " to call.");
                return;
            }
            var parameters = method.GetParameters();
            object[] values = args.Select((a, i) => Convert(a, parameters[i].ParameterType)).ToArray();
            Console.WriteLine($"Host: call {target}({string.Join(", ", args)}).");
            try { method.Invoke(method.IsStatic ? null : component, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static object Convert(string text, Type type) =>
            type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

        // Placeholders of the game's own component types, one per type in a scene, as a scene holds one of each panel or manager.
        static readonly Dictionary<Type, Component> s_Shared = new Dictionary<Type, Component>();
        const int MaxDepth = 4;

        static void BuildScene(string[] objects)
        {
            s_Shared.Clear();
            foreach (string names in objects)
            {
                string[] types = names.Split('+');
                var go = new GameObject(types[^1]);
                foreach (string name in types)
                {
                    var component = go.AddComponent(s_Game.GetType(name) ?? typeof(Object).Assembly.GetType("UnityEngine." + name));
                    s_Shared[component.GetType()] = component;
                }
            }
            // The wiring (to the scene's object of the target type, where it holds one) and the values, each on its owner "Type.Field".
            foreach (var (field, value) in s_Wiring.Select(w => (w.Field, (object)s_Shared.GetValueOrDefault(s_Game.GetType(w.Target)))).Concat(s_Values))
            {
                string owner = field.Substring(0, field.IndexOf('.'));
                if (value != null && s_Shared.TryGetValue(s_Game.GetType(owner), out var on))
                {
                    var info = on.GetType().GetField(field.Substring(owner.Length + 1));
                    info.SetValue(on, value is Component to && info.FieldType == typeof(GameObject) ? to.gameObject : value);
                }
            }
            foreach (var component in s_Shared.Values.ToList())
                if (component.GetType().Assembly == s_Game) FillSerializedFields(component, component.transform, 0);
            Console.WriteLine($"Host: scene '{SceneManager.GetActiveScene().name}' loaded: {string.Join(", ", objects)}.");
        }

        // The scene's content is not written: each empty serialized reference gets a blank placeholder of its type, whose own
        // references are filled the same way, a few levels deep. Of the UI stand-ins, the references a scene wires (a dropdown's
        // item text...) too. A [HideInInspector] field is left as the code sets it; an object holding UI objects is a RectTransform.
        static void FillSerializedFields(object owner, Transform parent, int depth)
        {
            for (Type t = owner.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(HideInInspector)) && (field.Attributes & FieldAttributes.NotSerialized) == 0 && !field.IsInitOnly && IsEmpty(field.GetValue(owner))
                        && Array.IndexOf(s_Empty, (SceneManager.GetActiveScene().name, t.Name + "." + field.Name)) < 0)
                    {
                        object value = Placeholder(field.FieldType, field.Name, parent, depth);
                        if (value != null) field.SetValue(owner, value);
                    }
            if (owner is UnityEngine.EventSystems.UIBehaviour)
                foreach (var property in owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (property.CanWrite && property.GetIndexParameters().Length == 0 && typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(property.DeclaringType)
                        && typeof(Component).IsAssignableFrom(property.PropertyType) && IsEmpty(property.GetValue(owner)))
                        property.SetValue(owner, Placeholder(property.PropertyType, property.Name, parent, depth));
            if (owner is Component c && c.transform.Cast<Transform>().Any(child => child is RectTransform))
                c.gameObject.AddComponent<RectTransform>();
        }

        static bool IsEmpty(object value) => value == null || value is Object o && o == null;

        static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (s_Shared.TryGetValue(type, out var shared)) return shared;
                if (depth >= MaxDepth && type.Assembly == s_Game) return null;
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                go.SetActive(type.Assembly != s_Game); // a blank of the game's own component stays inert until the game activates it
                var component = go.GetComponent(type) ?? go.AddComponent(type);
                if (type.Assembly == s_Game) s_Shared[type] = component;
                FillSerializedFields(component, go.transform, depth + 1);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var data = ScriptableObject.CreateInstance(type);
                FillSerializedFields(data, parent, depth + 1);
                return data;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            // An Odin-serialized asset's dictionary is empty, not null.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) ? Activator.CreateInstance(type) : null;
        }
    }
}
