using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads game content from Resources.
/// </summary>
public static class ResourcesLoader {
    // Race scene (lower case) to the bundle group holding it; empty while no bundles are used.
    public static readonly Dictionary<string, string> sceneToGroup = new Dictionary<string, string>();

    public static Object Load(string path) {
        return Resources.Load(path);
    }

    public static T Load<T>(string path) where T : Object {
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// Frees a loaded asset; a later Load reads it again.
    /// </summary>
    public static void UnloadAsset(Object asset) {
        Object.DestroyImmediate(asset);
    }
}
