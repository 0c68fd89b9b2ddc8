// Stand-in for the Google Play OBB downloader plugin: only Android has expansion files, so off Android there are none.
using UnityEngine;

public class GooglePlayDownloader {
    public static bool RunningOnAndroid() {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath() {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath) {
        return null;
    }

    public static void FetchOBB() {
    }

    // The Android version code; there is none off Android.
    public static int GetVersion() {
        return 0;
    }
}
