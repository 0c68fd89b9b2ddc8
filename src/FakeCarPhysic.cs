using UnityEngine;

/// <summary>
/// The tyres' warmth at the start, from 0 (cold) to 1: gas held before the launch heats them with a
/// burnout, and they cool down otherwise.
/// </summary>
public class FakeCarPhysic : MonoBehaviour
{
    public float heatPerSecond = 0.5f;
    public float coolPerSecond = 0.1f;

    public float wheelTerm { get; private set; }

    CarDragRace car;

    void Awake()
    {
        car = GetComponent<CarDragRace>();
    }

    void FixedUpdate()
    {
        bool burnout = car.onStart && car.pelvaLix.accelerate > 0f;
        wheelTerm = Mathf.Clamp01(wheelTerm + (burnout ? heatPerSecond : -coolPerSecond) * Time.deltaTime);
    }
}
