using System.Collections;
using UnityEngine;

/// <summary>
/// Race stage before the countdown: the cars stand at the start while the camera flies over the
/// scene; then the stage waits until the person holds the gas, or for its duration.
/// </summary>
public class Welcome : StageBase
{
    public float duration = 2f;

    void OnEnable()
    {
        StartCoroutine(Show());
    }

    /// <summary>
    /// The stage's camera flight of the camera given.
    /// </summary>
    public CutSceneCameraFlyover StageFollower(StageCamera stageCamera)
    {
        return System.Array.Find(GetComponentsInChildren<CutSceneCameraFlyover>(), f => f.stageCamera == stageCamera);
    }

    IEnumerator Show()
    {
        while (LoadingScreen.loadingInProgress)
            yield return null;
        foreach (CutSceneCameraFlyover flyover in GetComponentsInChildren<CutSceneCameraFlyover>())
        {
            while (!flyover.isFinished())
                yield return null;
        }
        CarDragRace player = CarDragRace.holder.Resolve("player");
        for (float end = Time.time + duration; Time.time < end && !(player && player.pelvaLix.accelerate > 0f); )
            yield return null;
        Next();
    }
}
