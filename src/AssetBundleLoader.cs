using System.Collections;
using UnityEngine;
using UnityEngine.iOS;

/// <summary>
/// Fetches asset bundles before a scene needs them, as on-demand resources tagged with the bundle
/// names. instance is null in builds whose content ships in Resources, so scenes load without it.
/// </summary>
public class AssetBundleLoader : MonoBehaviour {
    public class LoadingOperation {
        public bool isDone;
        public float progress;
        public string error;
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
    /// Starts fetching bundles that later scenes need, without waiting for them.
    /// </summary>
    public void Prefetch(string[] bundles) {
        OnDemandResources.PreloadAsync(bundles);
    }

    /// <summary>
    /// Done once every bundle is on the device, or with the error that stopped the fetch.
    /// </summary>
    public LoadingOperation Require(string[] bundles) {
        var operation = new LoadingOperation();
        StartCoroutine(Fetch(OnDemandResources.PreloadAsync(bundles), operation));
        return operation;
    }

    IEnumerator Fetch(OnDemandResourcesRequest request, LoadingOperation operation) {
        while (!request.isDone) {
            operation.progress = request.progress;
            yield return null;
        }
        operation.error = request.error;
        operation.progress = 1f;
        operation.isDone = true;
    }
}
