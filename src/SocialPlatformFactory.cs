/*
 * Attaches the GooglePlayTricolor platform component to the given object; AddPlatform always goes
 * through AddForTricolor.
 */
using UnityEngine;

public static class SocialPlatformFactory
{
    public static SocialBase AddPlatform(GameObject root)
    {
        return AddForTricolor(root);
    }

    static SocialBase AddForTricolor(GameObject root)
    {
        return root.AddComponent<GooglePlayTricolor>();
    }
    
    static SocialBase Add(GameObject root)
    {
        return root.AddComponent<GooglePlay>();
    }
}
