// Stand-in for the Unbiased Time plugin (clock-cheat guard): a singleton that trusts the system clock.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour {
    private static UnbiasedTime instance;

    public static UnbiasedTime Instance {
        get {
            if (instance == null) {
                var go = new GameObject("UnbiasedTime");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnbiasedTime>();
            }
            return instance;
        }
    }

    public DateTime Now() {
        return DateTime.Now;
    }
}
