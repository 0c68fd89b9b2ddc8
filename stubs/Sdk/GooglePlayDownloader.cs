// Stand-in for the Google Play OBB downloader plugin: only Android has expansion files. There they live in
// the device's shared storage (Android/obb/<package> in the data folder); the Play store's download writes
// the main file.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader {
    public static bool RunningOnAndroid() {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath() {
        if (!RunningOnAndroid()) {
            return null;
        }
        return Path.Combine(Application.persistentDataPath, Path.Combine("Android/obb", Application.bundleIdentifier));
    }

    public static string GetMainOBBPath(string expansionFilePath) {
        if (expansionFilePath == null) {
            return null;
        }
        string main = MainFile(expansionFilePath);
        return File.Exists(main) ? main : null;
    }

    public static void FetchOBB() {
        string main = MainFile(GetExpansionFilePath());
        Directory.CreateDirectory(Path.GetDirectoryName(main));
        File.WriteAllBytes(main, new byte[0]);
    }

    private static string MainFile(string expansionFilePath) {
        return Path.Combine(expansionFilePath, string.Format("main.{0}.{1}.obb", GetVersion(), Application.bundleIdentifier));
    }

    // The Android version code; there is none off Android.
    public static int GetVersion() {
        return 0;
    }
}
