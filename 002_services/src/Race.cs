using UnityEngine;

/// <summary>
/// The race running in the current scene, if any.
/// </summary>
public class Race : MonoBehaviour
{
    public static Race Instance { get; private set; }

    /// <summary>
    /// A test drive rather than a career race.
    /// </summary>
    public bool testRace;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public static bool IsRace()
    {
        return Instance;
    }

    public static bool IsTestRace()
    {
        return Instance && Instance.testRace;
    }

    /// <summary>
    /// The race sounds follow the time scale, so slow motion also lowers them.
    /// </summary>
    public static void UpdatePitch()
    {
        if (!Instance)
            return;
        foreach (AudioSource source in Instance.GetComponentsInChildren<AudioSource>())
            source.pitch = Time.timeScale;
    }
}
