using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage of a race (welcome, countdown, the run, ...); the stages manager's active children are
/// the current stages.
/// </summary>
public class StageBase : MonoBehaviour
{
    /// <summary>
    /// What a car does during a race that the HUD tells about.
    /// </summary>
    public enum StageEvent
    {
        GoodLaunch,
        PerfectLaunch,
        GoodShift,
        PerfectShift,
        RevShift,
        NearMiss
    }

    /// <summary>
    /// The race controls the person has while this stage runs.
    /// </summary>
    public List<Race.Controls> controls = new List<Race.Controls>();

    /// <summary>
    /// Ends this stage and starts the next one.
    /// </summary>
    protected void Next()
    {
        StagesManager.instance.NextStage(this);
    }
}
