using UnityEngine;

/// <summary>
/// A part of a race car that acts while it is active: the car activates its controllers at the
/// start signal, deactivates them when it crosses the finish and activates them again once the race
/// is decided.
/// </summary>
public class CarController : MonoBehaviour
{
    CarDragRace _car;

    public bool isActive { get; private set; }

    public CarDragRace car
    {
        get
        {
            if (_car == null)
                _car = GetComponent<CarDragRace>();
            return _car;
        }
    }

    public RaceStats stats
    {
        get { return RaceStats.Instance; }
    }

    public virtual void Awake()
    {
    }

    public virtual void OnDestroy()
    {
    }

    public virtual void SetActive(bool state)
    {
        isActive = state;
    }

    public virtual void OnRaceStart()
    {
    }
}
