using UnityEngine;

/// <summary>
/// Drives an opponent's car: full gas and the launch a reaction time after the start signal, then
/// each gear up once the engine reaches its share of the rev limiter.
/// </summary>
public class CarAI : CarController
{
    public float reactionTime = 0.4f;
    public float shiftAt = 0.85f;

    float launchAt = float.MaxValue;

    public override void OnRaceStart()
    {
        launchAt = Time.time + reactionTime;
    }

    void FixedUpdate()
    {
        if (!isActive || car.finished || Time.time < launchAt)
            return;
        if (car.onStart)
        {
            car.Gas(true);
            car.Launch();
        }
        else if (!car.pelvaLix.isShifting && car.pelvaLix.rpm >= shiftAt * car.pelvaLix.engineRevLimiter)
        {
            car.GearUp();
        }
    }
}
