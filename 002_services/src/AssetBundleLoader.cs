using UnityEngine;

/// <summary>
/// Fetches asset bundles before a scene needs them; instance is null where the content ships in
/// Resources, as in this build, so scenes load without it.
/// </summary>
public class AssetBundleLoader : MonoBehaviour {
    public class LoadingOperation {
        public bool isDone;
        public float progress;
    }

    public static AssetBundleLoader instance;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }

    /// <summary>
    /// Done at once: every bundle's content is in Resources.
    /// </summary>
    public LoadingOperation Require(string[] bundles) {
        return new LoadingOperation { isDone = true, progress = 1f };
    }
}
