using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paint textures made for the cars of a scene, shared by car and paint; a scene load drops them.
/// </summary>
public static class CarStaticPaintMap {
    static readonly Dictionary<string, Texture> maps = new Dictionary<string, Texture>();

    public static void Clear() {
        foreach (var map in maps.Values) {
            Object.Destroy(map);
        }
        maps.Clear();
    }
}
