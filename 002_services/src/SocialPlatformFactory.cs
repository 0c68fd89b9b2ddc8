using UnityEngine;

public static class SocialPlatformFactory
{
    /// <summary>
    /// Always adds the GooglePlayTricolor component; the other Add helper is never called here.
    /// </summary>
    public static SocialBase AddPlatform(GameObject root)
    {
        SocialBase platform = null;
        platform = AddForTricolor(root);
        return platform;
    }

    static SocialBase AddForTricolor(GameObject root)
    {
        var platform = root.AddComponent<GooglePlayTricolor>();
        return platform;
    }
    
    static SocialBase Add(GameObject root)
    {
        var platform = root.AddComponent<GooglePlay>();
        return platform;
    }
}
