/// <summary>
/// Paint textures made for the cars of a scene, shared by car and paint; a scene load drops them.
/// This build makes none, so there is nothing to drop.
/// </summary>
public static class CarStaticPaintMap {
    public static void Clear() {
    }
}
