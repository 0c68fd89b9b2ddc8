// Stand-in for Unity's SceneManager and Scene: a load destroys what is not DontDestroyOnLoad and asks Engine.SceneBuilder for the new roots.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly bool loaded;
        internal Scene(string name, bool loaded) { sceneName = name; this.loaded = loaded; }

        public string name { get { return sceneName ?? ""; } }
        public bool isLoaded { get { return loaded; } }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        static string active = "";

        internal static void ResetScenes()
        {
            pending.Clear();
            active = "";
        }

        public static Scene GetActiveScene() { return new Scene(active, true); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // End of frame: loads whose activation is allowed run in order; a held one (progress 0.9) blocks the later ones.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.Value.allowSceneActivation) { p.Value.progressValue = 0.9f; return; }
                pending.RemoveAt(0);
                Load(p.Key);
                p.Value.done = true;
            }
        }

        static void Load(string sceneName)
        {
            // With Engine.BuildScenes empty any name passes this check, whereas Unity rejects
            // every scene missing from the build settings.
            if (Engine.SceneBuilder == null || Engine.BuildScenes.Count > 0 && !Engine.BuildScenes.Contains(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
            active = sceneName;
            if (!Engine.SceneBuilder(sceneName)) Debug.LogError("Scene '" + sceneName + "' has no content in the host.");
            // With BuildScenes empty the level argument is -1, not a build index as in Unity.
            Engine.Broadcast("OnLevelWasLoaded", Engine.BuildScenes.IndexOf(sceneName));
        }
    }
}
