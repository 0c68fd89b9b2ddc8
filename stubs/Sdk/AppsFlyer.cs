// Stand-in for the AppsFlyer attribution SDK: an install id made once and kept in PlayerPrefs; events are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer {
    private const string IdKey = "AppsFlyer.installId";

    public static string getAppsFlyerId() {
        if (!PlayerPrefs.HasKey(IdKey)) {
            long ms = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            PlayerPrefs.SetString(IdKey, ms + "-" + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(IdKey);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
        Debug.Log("AppsFlyer event " + eventName + " " + string.Join("; ", eventValues.Select(p => p.Key + "=" + p.Value).ToArray()));
    }
}
