using UnityEngine;

/// <summary>
/// The two cars of a split-screen race, for the loading screen.
/// </summary>
public class SplitCarsTexturesHolder {
    public static readonly SplitCarsTexturesHolder Instance = new SplitCarsTexturesHolder();

    public Texture carTextureLeft;
    public Texture carTextureRight;
    public string carNameLeft;
    public string carNameRight;
}
