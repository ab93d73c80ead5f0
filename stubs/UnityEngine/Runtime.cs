// Stand-in for Unity's Time, Debug, Application, Screen, QualitySettings and Cursor: not Unity's code; only the members the game calls.
using System;
using System.IO;

namespace UnityEngine
{
    // A fixed step a frame: 1/60 s of unscaled time, times timeScale of game time.
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static int s_Frame;
        internal static double s_Time, s_Unscaled;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => Step * timeScale;
        /// <summary>
        /// Unity's fixedDeltaTime is a settable interval, 0.02 s by default; here it is read-only
        /// and always equals deltaTime.
        /// </summary>
        public static float fixedDeltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
        public static float fixedUnscaledDeltaTime => Step;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        /// <summary>
        /// Unity's realtimeSinceStartup is wall-clock time; here it only grows by 1/60 s per
        /// Advance, the same as unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static int frameCount => s_Frame;

        internal static void Advance()
        {
            s_Time += deltaTime;
            s_Unscaled += Step;
            s_Frame++;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception)
        {
            var lines = (exception.StackTrace ?? "").Split('\n');
            string trace = string.Join("\n", Array.FindAll(lines, l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")));
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, trace);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// These draw nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.WriteLine(stackTrace == null ? prefix + text : prefix + text + Environment.NewLine + stackTrace);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static bool s_InLog;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        // The folder of saves and settings: $GAME_DATA_DIR, or a folder under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MetalMind");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => EngineLoop.QuitRequested = true;
        /// <summary>
        /// The URL is only printed to the console, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        internal static void RaiseQuitting() => quitting?.Invoke();

        // A new start of the program: no handlers from the last one.
        internal static void ClearQuitting() => quitting = null;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_InLog || logMessageReceived == null) return;
            s_InLog = true;
            try { logMessageReceived(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception: " + e); }
            finally { s_InLog = false; }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// A fixed list of four resolutions, where Unity lists those the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
