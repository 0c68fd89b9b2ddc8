// Stand-in for Unity's SceneManager and Scene: a load destroys what is not DontDestroyOnLoad and asks Engine.SceneBuilder for the new roots.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name { get { return SceneManager.NameOf(handle); } }
        public bool isLoaded { get { return SceneManager.IsLoaded(handle); } }
        public int buildIndex { get { return Engine.BuildScenes.IndexOf(name); } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return Engine.objects.Where(g => !g.destroyed && g.sceneHandle == h && g.transform.parent == null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly HashSet<int> loaded = new HashSet<int>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        static int lastHandle;
        internal static int ActiveHandle { get; private set; }

        internal static string NameOf(int handle) { string n; return names.TryGetValue(handle, out n) ? n : ""; }
        internal static bool IsLoaded(int handle) { return loaded.Contains(handle); }

        // Before any load: one untitled scene that holds what the host builds.
        internal static void ResetScenes()
        {
            names.Clear();
            loaded.Clear();
            pending.Clear();
            ActiveHandle = ++lastHandle;
            names[ActiveHandle] = "";
            loaded.Add(ActiveHandle);
        }

        public static Scene GetActiveScene() { return new Scene(ActiveHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameAt(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameAt(sceneBuildIndex)); }

        static string NameAt(int index) { return index >= 0 && index < Engine.BuildScenes.Count ? Engine.BuildScenes[index] : "#" + index; }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            var op = new SceneLoad { mode = mode };
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        sealed class SceneLoad : AsyncOperation { public LoadSceneMode mode; }

        // End of frame: loads whose activation is allowed run, in order; a held one blocks the later ones.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.Value.allowSceneActivation) { p.Value.progressValue = 0.9f; return; }
                pending.RemoveAt(0);
                Load(p.Key, ((SceneLoad)p.Value).mode);
                p.Value.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (Engine.SceneBuilder == null || Engine.BuildScenes.Count > 0 && !Engine.BuildScenes.Contains(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
                loaded.Clear();
            }
            var handle = ++lastHandle;
            names[handle] = sceneName;
            var previous = ActiveHandle;
            ActiveHandle = handle;
            if (!Engine.SceneBuilder(sceneName)) Debug.LogError("Scene '" + sceneName + "' has no content in the host.");
            loaded.Add(handle);
            if (mode == LoadSceneMode.Single) Time.LevelLoaded();
            else ActiveHandle = previous;
            Engine.Broadcast("OnLevelWasLoaded", new Scene(handle).buildIndex);
        }
    }
}
