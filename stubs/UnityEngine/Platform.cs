// Stand-in for Unity's Profiler, Social and AndroidJavaClass as a desktop player has them.
using System;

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

    // There is no Java VM off Android: making one throws, as the callers expect of a missing plugin.
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { throw new NotSupportedException("AndroidJavaClass " + className + ": no Java VM on this platform"); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
    }
}
