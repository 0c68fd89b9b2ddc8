using System;
using UnityEngine;

/// <summary>
/// One decal on a side of the car: the library decal, where it sits (x and y in shares of the
/// side, from 0 to 1), its scale, angle in degrees, mirror flip and tint.
/// </summary>
[Serializable]
public class CarDecalDesc {
    public string packId;
    public string decalId;
    public float x = 0.5f;
    public float y = 0.5f;
    public float scale = 1f;
    public float angle;
    public bool flipped;
    public Color32 color = new Color32(255, 255, 255, 255);

    public void CopyFrom(CarDecalDesc other) {
        packId = other.packId;
        decalId = other.decalId;
        x = other.x;
        y = other.y;
        scale = other.scale;
        angle = other.angle;
        flipped = other.flipped;
        color = other.color;
    }
}
