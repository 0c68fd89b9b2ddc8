using UnityEngine;

/// <summary>
/// Grades the engine's rpm for a launch or a shift by where it lies between idle and the rev limiter.
/// </summary>
public class CarRpmInterpolator : MonoBehaviour
{
    public enum ExtGrade
    {
        Bad,
        Good,
        Perfect,
        OverRev
    }

    public float goodFrom = 0.7f;
    public float perfectFrom = 0.85f;
    public float overRevFrom = 0.95f;

    PelvaLix.Car car;

    void Awake()
    {
        car = GetComponent<PelvaLix.Car>();
    }

    public ExtGrade GetActionGrade()
    {
        float idle = car.engineIdleRPM;
        float share = (car.rpm - idle) / Mathf.Max(car.engineRevLimiter - idle, 1f);
        if (share >= overRevFrom)
            return ExtGrade.OverRev;
        if (share >= perfectFrom)
            return ExtGrade.Perfect;
        return share >= goodFrom ? ExtGrade.Good : ExtGrade.Bad;
    }
}
