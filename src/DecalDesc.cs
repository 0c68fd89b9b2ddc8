using System;

/// <summary>
/// A decal of the library. Shapes can be tinted; pictures keep their own colours.
/// </summary>
[Serializable]
public class DecalDesc {
    public enum DecalType {
        Picture,
        Shape
    }

    public string decalId;
    public DecalType decalType;
    // In premium money.
    public int price;
}
