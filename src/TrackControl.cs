using UnityEngine;

/// <summary>
/// The track of the race: a straight strip from the start line to the finish line.
/// </summary>
public class TrackControl : MonoBehaviour
{
    public static TrackControl Instance { get; private set; }

    public Transform start;
    public Transform finish;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// The share of the track behind the car, from 0 at the start line to 1 at the finish.
    /// </summary>
    public float GetProgress(CarDragRace car)
    {
        Vector3 track = finish.position - start.position;
        return Mathf.Clamp01(Vector3.Dot(car.transform.position - start.position, track) / Mathf.Max(track.sqrMagnitude, 1e-4f));
    }
}
