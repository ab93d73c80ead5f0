// Stand-in for Unity's Resources and TextAsset: not Unity's code; a data file shipped under the Resources root, else a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) => m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        internal TextAsset(byte[] bytes) => m_Bytes = bytes;

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        // $GAME_RESOURCES_DIR, or the Resources folder beside the program.
        static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (s_Cache.TryGetValue(path + "|" + type.FullName, out var hit) && hit) return hit;
            Object asset = null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null) asset = new TextAsset(File.ReadAllBytes(file));
                else if (type == typeof(TextAsset)) asset = new TextAsset();
            }
            // Where Unity's Resources.Load returns null for a path with no asset, this stub
            // instead gives an empty TextAsset, a blank prefab GameObject (or a component got or
            // added on one), or a new instance of any type with a parameterless constructor.
            if (asset == null && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var go = PrefabAt(path);
                asset = type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
            }
            if (asset == null && !type.IsAbstract && type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                asset = type.IsSubclassOf(typeof(ScriptableObject)) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            if (asset == null) return null;
            asset.m_Name ??= Path.GetFileName(path);
            s_Cache[path + "|" + type.FullName] = asset;
            return asset;
        }

        static GameObject PrefabAt(string path)
        {
            if (s_Cache.TryGetValue(path + "|" + typeof(GameObject).FullName, out var o) && o) return (GameObject)o;
            var go = EngineLoop.CreatePrefab(Path.GetFileName(path));
            go.m_Blank = true;
            s_Cache[path + "|" + typeof(GameObject).FullName] = go;
            return go;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) return f;
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The asset is loaded at once, before the request is returned, where Unity loads it in the
        /// background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));

        /// <summary>
        /// Nothing is unloaded here, unlike Unity, which frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
