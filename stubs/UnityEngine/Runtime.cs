// Stand-in for Unity's Time, Debug, Application, Screen and SystemInfo.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, fixedClock, unscaled, unscaledDelta, scaledDelta;
        static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float time { get { return inFixedStep ? fixedClock : frameTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledTime { get { return unscaled; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        /// <summary>
        /// A simulated clock here: it is the sum of Engine.FrameSeconds and stays fixed within a
        /// frame, whereas Unity's value is wall-clock time that advances during a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaled; } }

        internal static void ResetClock()
        {
            frameTime = fixedClock = unscaled = unscaledDelta = scaledDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDelta = Engine.FrameSeconds;
            scaledDelta = Engine.FrameSeconds * timeScale;
            unscaled += unscaledDelta;
            frameTime += scaledDelta;
        }
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedClock + fixedDeltaTime > frameTime + 1e-6f) return false;
            fixedClock += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }
        internal static void EndFixedSteps() { inFixedStep = false; }
    }

    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(string kind, object message)
        {
            var text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | ");
            lock (gate) Engine.Log.WriteLine(kind + text);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception)
        {
            var trace = exception.StackTrace ?? "";
            var nl = trace.IndexOf('\n');
            Write("Exception: ", exception.GetType().FullName + ": " + exception.Message + " " + (nl < 0 ? trace : trace.Substring(0, nl)).Trim());
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return Engine.Platform; } }
        public static string bundleIdentifier { get { return Engine.BundleIdentifier; } }
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }

        /// <summary>
        /// Only prints the address to standard output and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

        // Sends OnApplicationQuit, saves PlayerPrefs and sets Engine.Quitting; the host then stops stepping.
        public static void Quit()
        {
            if (Engine.Quitting) return;
            Engine.Quitting = true;
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
    }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 here whatever the host, whereas Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int systemMemorySize
        {
            get
            {
                const string info = "/proc/meminfo";
                if (File.Exists(info))
                    foreach (var line in File.ReadAllLines(info))
                        if (line.StartsWith("MemTotal:")) return (int)(long.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) / 1024);
                return 0;
            }
        }

        // A stable id kept in the data folder, made on first use.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(path)) return File.ReadAllText(path).Trim();
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, id);
                return id;
            }
        }
    }
}

namespace UnityEngine
{
    // Input as the host feeds it (Engine.SetMouse, Engine.PressKey); no touches, no joysticks.
    public static class Input
    {
        static Vector3 mouse;
        static bool mouseDown;
        static readonly System.Collections.Generic.HashSet<KeyCode> pressed = new System.Collections.Generic.HashSet<KeyCode>(), down = new System.Collections.Generic.HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0 is tracked and other buttons always read false, whereas Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static string[] GetJoystickNames() { return new string[0]; }

        // A key pressed by the host is "down" during the next frame.
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void Set(Vector3 position, bool button) { mouse = position; mouseDown = button; }
        internal static void Press(KeyCode key) { pressed.Add(key); }
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void Clear() { Set(Vector3.zero, false); pressed.Clear(); down.Clear(); }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine
{
    // Unity's key codes (the ones the scripts name).
    public enum KeyCode { None = 0, Escape = 27, JoystickButton0 = 330 }
}
