using UnityEngine;

/// <summary>
/// A camera flight of a race stage over the scene, such as the one to the traffic light; it runs for
/// its duration from its enabling.
/// </summary>
public class CutSceneCameraFlyover : MonoBehaviour
{
    public StageCamera stageCamera;
    public float duration = 2f;

    float startedAt;

    void OnEnable()
    {
        startedAt = Time.time;
    }

    public bool isFinished()
    {
        return Time.time >= startedAt + duration;
    }
}
