using UnityEngine;

/// <summary>
/// Race stage of the start countdown: the engines may rev, and a launch now is a false start.
/// </summary>
public class Countdown : StageBase
{
    public float counerInitialValue = 3f;

    /// <summary>
    /// Seconds left until the start signal.
    /// </summary>
    public float Counter { get; private set; }

    void OnEnable()
    {
        Counter = counerInitialValue;
    }

    void Update()
    {
        Counter = Mathf.Max(0f, Counter - Time.deltaTime);
        if (Counter <= 0f)
            Next();
    }
}
