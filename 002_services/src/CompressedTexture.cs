using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Textures unpacked from compressed data; after a scene change they are dropped and unpacked again
/// when next used.
/// </summary>
public static class CompressedTexture {
    static readonly List<Texture2D> unpacked = new List<Texture2D>();

    public static void UnloadUnusedAssets() {
        foreach (var texture in unpacked) {
            Object.Destroy(texture);
        }
        unpacked.Clear();
    }
}
