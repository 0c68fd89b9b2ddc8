using UnityEngine;

/// <summary>
/// A stage of a race (welcome, countdown, the run, ...); the stages manager's active children are
/// the current stages.
/// </summary>
public class StageBase : MonoBehaviour
{
}
