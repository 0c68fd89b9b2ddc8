// Host face of the engine stand-in. NOT a Unity type: it does the part of Unity's player that the host
// (the player program or a test) drives. Reset, then set the folders and SceneBuilder, build objects
// (inactive, FillPlaceholders, then SetActive(true)), then Step/Wait/RunUntil to run frames.
// One frame: Start, FixedUpdate(s) each with its physics step, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines,
// delayed Destroy, pending scene load. Time advances 1/60 s per frame (scaled by Time.timeScale).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static string ResourcesPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        // Builds the named scene's root objects (fill placeholders, then activate); returns false if it knows no such scene.
        public static Func<string, bool> SceneBuilder { get; set; }
        // Scene names in build order: the level index OnLevelWasLoaded gets; when not empty, only these load.
        public static List<string> BuildScenes { get; } = new List<string>();
        public static TextWriter Log { get; set; } = Console.Error;
        public static bool Quitting { get; internal set; }
        // When set, Step waits so that game time does not run ahead of the wall clock.
        public static bool Paced { get; set; }
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string BundleIdentifier { get; set; } = "";
        // The device the game runs on (Application.platform).
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static Stopwatch clock = Stopwatch.StartNew();

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, rate; }

        // Destroys everything and clears time (unpaced), scenes, coroutines, input, the PlayerPrefs cache and the device
        // (platform, network, permissions, on-demand resources) (for tests).
        public static void Reset()
        {
            // What an OnDisable or OnDestroy makes while the rest goes is destroyed in the next round.
            for (int round = 0; round < 10 && objects.Count > 0; round++)
                foreach (var go in objects.ToArray())
                    if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Coroutines.running.Clear();
            Time.ResetClock();
            SceneManagement.SceneManager.ResetScenes();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            Input.Clear();
            AndroidJavaClass.granted.Clear();
            iOS.OnDemandResources.onDevice.Clear();
            Platform = RuntimePlatform.LinuxPlayer;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Quitting = false;
            Paced = false;
            clock = Stopwatch.StartNew();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            while (Time.NextFixedStep())
            {
                ForEachRunning("FixedUpdate");
                Rigidbody.Integrate(Time.fixedDeltaTime);
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
            }
            Time.EndFixedSteps();
            RunStarts();
            ForEachRunning("Update");
            RunInvokes();
            Coroutines.Resume(Coroutines.Phase.Update);
            ForEachRunning("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            RunDestroyQueue();
            SceneManagement.SceneManager.ProcessPending();
            RunDestroyQueue(); // what the new scene's Awake destroyed goes before its first frame
            if (Paced)
            {
                var ahead = Time.unscaledTime - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        // Steps until `seconds` of game time passed (of unscaled time when Time.timeScale is 0).
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds, uend = Time.unscaledTime + seconds;
            while (Time.time < end - 1e-5f && !(Time.timeScale <= 0f && Time.unscaledTime >= uend - 1e-5f)) Step();
        }

        // Steps until the condition holds or maxSeconds of unscaled time passed; returns the condition.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Step();
            }
            return true;
        }

        // Gives every MonoBehaviour under root blank stand-ins for its null serialized references (one level).
        public static void FillPlaceholders(GameObject root) { Placeholders.Fill(root); }

        // Prefab content the host knows: Resources.Load asks it by path before making a blank placeholder;
        // it returns a template made with NewPrefab (children parented under it), or null.
        public static Func<string, GameObject> PrefabBuilder { get; set; }
        // A prefab template: never in the scene, never runs; Instantiate clones it.
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        // The mouse as Input reports it (screen pixels, left button).
        public static void SetMouse(Vector3 position, bool pressed) { Input.Set(position, pressed); }
        // Input.GetKeyDown(key) holds during the next frame.
        public static void PressKey(KeyCode key) { Input.Press(key); }

        public static void SetFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        public static void SetPause(bool pause) { Broadcast("OnApplicationPause", pause); }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, message, arg);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                var pending = behaviours.Where(b => !b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    var routine = Send(b, "Start") as System.Collections.IEnumerator;
                    if (routine != null) b.StartCoroutine(routine);
                }
            }
        }

        static void ForEachRunning(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message);
        }

        // Unity messages: found by name on the script's own classes (public or private), at most one parameter.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methodCache.TryGetValue((type, name), out found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
            methodCache[(type, name)] = found;
            return found;
        }

        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            return m == null ? null : Invoke(mb, m, arg);
        }

        internal static object Invoke(Object mb, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // StartCoroutine(string) and Invoke: a method of any access with zero or one parameter.
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) { Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " couldn't be called."); return null; }
            return Invoke(mb, m, arg);
        }

        // Every script on an active object that has the method gets it, enabled or not.
        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!go.destroyed && go.activeInHierarchy)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    var m = FindMethod(mb.GetType(), name);
                    if (m == null || mb.destroyed) continue;
                    received = true;
                    Invoke(mb, m, value);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Activation: Awake then OnEnable per script, parents first; deactivation: OnDisable and coroutines stop.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) mb.AwakeAndEnable();
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                mb.Disable();
                mb.StopAllCoroutines();
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : -1f));
        }

        static void RunDestroyQueue()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.time).ToList();
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            var c = obj as Component;
            if (c == null) { obj.destroyed = true; return; }
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            DestroyComponent(c);
            c.go.components.Remove(c);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.Disable();
                if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => i.target == mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + Math.Max(0f, delay), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return invokes.Any(i => i.target == mb && (method == null || i.method == method)); }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
                if (!i.target.destroyed && i.target.gameObject.activeInHierarchy) Call(i.target, i.method, null);
            }
        }
    }
}
