/// <summary>
/// Textures unpacked from compressed data; after a scene change they are dropped and unpacked again
/// when next used. This build unpacks none, so there is nothing to drop.
/// </summary>
public static class CompressedTexture {
    public static void UnloadUnusedAssets() {
    }
}
