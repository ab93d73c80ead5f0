// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): not Unity's code; scenes are build actions the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static Scene s_Active = new Scene { name = "", buildIndex = -1 };
        static string s_Pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// Every load here replaces the whole scene, so this is 0 before the first load and 1 after
        /// it. Unity always has a scene loaded and also counts each additively loaded scene.
        /// </summary>
        public static int sceneCount => s_Active.isLoaded ? 1 : 0;

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.name == name);
            s_Scenes.Add((name, build));
        }

        public static Scene GetActiveScene() => s_Active;

        // Loads at the end of the current frame (at once when called between frames), as Unity does on the next frame.
        public static void LoadScene(string sceneName)
        {
            if (Find(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered."); return; }
            if (EngineLoop.s_InFrame) s_Pending = sceneName; else Load(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Scenes.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded."); return; }
            LoadScene(s_Scenes[sceneBuildIndex].name);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (Find(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered."); return null; }
            return new AsyncOperation(() => Load(sceneName));
        }

        static int Find(string name) => s_Scenes.FindIndex(s => s.name == name);

        internal static void RunPendingLoad()
        {
            foreach (var op in EngineLoop.s_AsyncOps.ToArray())
                if (op.m_Activate != null && op.m_Frame < Time.s_Frame && op.allowSceneActivation) op.Complete();
            if (s_Pending == null) return;
            string name = s_Pending;
            s_Pending = null;
            Load(name);
        }

        static void Load(string name)
        {
            int index = Find(name);
            EngineLoop.DestroyScene();
            s_Active = new Scene { name = name, buildIndex = index, isLoaded = true };
            EngineLoop.Deferred(s_Scenes[index].build);
            var handlers = sceneLoaded;
            if (handlers != null) EngineLoop.Guard(() => handlers(s_Active, LoadSceneMode.Single));
        }
    }
}
