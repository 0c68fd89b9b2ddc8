using UnityEngine;

/// <summary>
/// A race that must be finished within a time: the person's race time counts against the limit.
/// </summary>
public class TimeLimit : MonoBehaviour
{
    public static TimeLimit instance;

    public float limit = 60f;

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// The seconds left.
    /// </summary>
    public float GetTime()
    {
        return Mathf.Max(0f, limit - RaceStats.Instance.GetRaceTime("player"));
    }
}
