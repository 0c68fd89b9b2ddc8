using UnityEngine;

/// <summary>
/// The engine starter sound when a race is chosen; it plays on through the loading of the race.
/// </summary>
public static class PlaySoundCarStarter
{
    static AudioSource source;

    /// <summary>
    /// The car's starter (Resources/Sounds/Starter_CAR), the current car's for an empty name.
    /// </summary>
    public static void Play(string carName)
    {
        if (!Settings.Instance.soundEnabled)
            return;
        if (string.IsNullOrEmpty(carName))
            carName = Settings.Instance.profile.CurrentCar;
        if (source == null)
        {
            var go = new GameObject("PlaySoundCarStarter");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        source.clip = Resources.Load<AudioClip>("Sounds/Starter_" + carName);
        source.Play();
    }
}
