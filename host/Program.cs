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

        // The scenes, each the manager components the game's code reaches in it (through a static instance or FindObjectOfType).
        static readonly Dictionary<string, string[]> s_Scenes = new Dictionary<string, string[]>
        {
            [TotalMMManager.GameBaseScene.TitleScene.ToString()] = new[]
            {
                "TotalMMManager", "InputManager", "UITextManager", "SettingRecordMng", "AudioManager", "VirtualCursorManager", "TitleInterfaceMng",
            },
            ["LoadingScene"] = new[] { "DataPreLoad", "LoadingScene" },
            ["MainLevel"] = new[] { "MainLevelScene", "UIManager", "LootManager", "CurrencyMng", "MMDungeonGenerator", "CameraController", "TechUpgradeManager", "BornPlaceManager" },
        };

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
            try { method.Invoke(method.IsStatic ? null : component, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static object Convert(string text, Type type) =>
            type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

        static void BuildScene(string[] managers)
        {
            foreach (string name in managers)
            {
                Type type = s_Game.GetType(name);
                var component = new GameObject(name).AddComponent(type);
                FillSerializedFields(component, component.transform);
            }
        }

        // The scene's content is not written: each empty serialized reference gets a blank placeholder of its type,
        // and each empty serialized list, array or string an empty one, as Unity's deserialization leaves them.
        static void FillSerializedFields(object owner, Transform parent)
        {
            for (Type t = owner.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsNotSerialized || field.IsInitOnly
                        || field.GetValue(owner) is object current && !(current is Object o && o == null))
                        continue;
                    object value = Placeholder(field.FieldType, field.Name, parent);
                    if (value != null) field.SetValue(owner, value);
                }
        }

        static object Placeholder(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return ScriptableObject.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type == typeof(string)) return "";
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            return null;
        }
    }
}
