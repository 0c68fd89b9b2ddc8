// Stand-in for Unity's Profiler, Social, AndroidJavaClass and iOS on-demand resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
    }

    // No social platform is signed in on this player.
    public static class Social
    {
        public static void ShowAchievementsUI() { Debug.Log("Social: no user is signed in, achievements UI not shown"); }
    }

    // There is no Java VM off Android: making one throws, as the callers expect of a missing plugin. On Android
    // the device has the game's permission plugin: CheckPermission says whether a permission is granted, and
    // GrantPermission asks the person, who allows; the answer goes back to the named object's method as
    // UnitySendMessage sends it.
    public class AndroidJavaClass
    {
        const string PermissionGranter = "com.selsario.permissions.PermissionGranter";
        internal static readonly HashSet<string> granted = new HashSet<string>();

        public AndroidJavaClass(string className)
        {
            if (Application.platform != RuntimePlatform.Android) throw new NotSupportedException("AndroidJavaClass " + className + ": no Java VM on this platform");
            if (className != PermissionGranter) throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        // GrantPermission(requestCode, objectName, methodName, permissions)
        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName != "GrantPermission") throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            granted.UnionWith((string[])args[3]);
            GameObject.Find((string)args[1]).SendMessage((string)args[2], "PERMISSION_GRANTED");
        }

        // CheckPermission(permission)
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (methodName != "CheckPermission") throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return (T)(object)granted.Contains((string)args[0]);
        }
    }
}

namespace UnityEngine.iOS
{
    // The store's on-demand resources: a tag not yet on the device is fetched over the network, which takes a
    // second; with no network the request fails as iOS says it. A fetched tag stays on the device.
    public static class OnDemandResources
    {
        internal static readonly HashSet<string> onDevice = new HashSet<string>();

        public static OnDemandResourcesRequest PreloadAsync(string[] tags) { return new OnDemandResourcesRequest(tags); }
    }

    public sealed class OnDemandResourcesRequest : AsyncOperation
    {
        const float fetchSeconds = 1f;
        readonly float start = Time.unscaledTime;
        readonly bool fetching;

        internal OnDemandResourcesRequest(string[] tags)
        {
            fetching = !tags.All(OnDemandResources.onDevice.Contains);
            if (fetching && Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "The Internet connection appears to be offline.";
                done = true;
            }
            else
                OnDemandResources.onDevice.UnionWith(tags);
        }

        public string error { get; private set; }
        public override bool isDone { get { return done || !fetching || Time.unscaledTime - start >= fetchSeconds; } }
        public override float progress { get { return isDone ? 1f : (Time.unscaledTime - start) / fetchSeconds; } }
    }
}
