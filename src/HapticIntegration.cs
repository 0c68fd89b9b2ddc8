using UnityEngine;

/// <summary>
/// Vibration during races: on only while the option is on and the device can vibrate.
/// </summary>
public static class HapticIntegration
{
    static bool vibraOn = true;
    static bool raceEffects;

    public static bool HasVibra()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static void UpdateVibraState(bool enabled)
    {
        vibraOn = enabled;
        if (!enabled)
            raceEffects = false;
    }

    /// <summary>
    /// Returns whether race effects were running.
    /// </summary>
    public static bool StopRaceEffects()
    {
        bool wasRunning = raceEffects;
        raceEffects = false;
        return wasRunning;
    }

    public static void RestoreRaceEffects()
    {
        raceEffects = vibraOn && HasVibra();
    }
}
