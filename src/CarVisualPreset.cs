using System;

/// <summary>
/// One paint set of a car: body paint, wheel paint and decal set.
/// </summary>
[Serializable]
public class CarVisualPreset {
    public int Id;
    public int PaintId;
    public int WheelPaintId;
    public int DecalSetId;
    // Street presets offered in the shop.
    public bool Special;
    // Presets random opponents may get.
    public bool UseInRandom;
    // Presets only the race version has.
    public bool RaceOnly;
}
