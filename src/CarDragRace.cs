using System;
using PelvaLix;
using UnityEngine;

/// <summary>
/// A car in a drag race, driven through its PelvaLix car with a manual gearbox: it waits at the start
/// in neutral until it launches, then runs until it crosses the finish. Cars are found by their
/// object's name ("player", "opponent1", ...).
/// </summary>
public class CarDragRace : MonoBehaviour
{
    public const float mileToMeter = 1609.344f;

    public static readonly ComponentHolder<CarDragRace> holder = new ComponentHolder<CarDragRace>();

    public bool isPlayerCar;
    /// <summary>
    /// The car's model, as the car table names it.
    /// </summary>
    public string carName;
    /// <summary>
    /// Engine torque is multiplied by this while a nitro charge burns.
    /// </summary>
    public float nitroTorque = 1.5f;
    public bool crashed;

    public event Action onNitro;

    float nitroEnd = -1f;
    float torque, torqueRpm;

    public Car pelvaLix { get; private set; }
    public CarRpmInterpolator rpmInterpolator { get; private set; }
    public bool onStart { get; private set; }
    public bool isFalseStart { get; private set; }
    public bool finished { get; private set; }

    public string driverName
    {
        get { return name; }
    }

    public bool IsNitroChargeActive
    {
        get { return Time.time < nitroEnd; }
    }

    void Awake()
    {
        pelvaLix = GetComponent<Car>();
        rpmInterpolator = GetComponent<CarRpmInterpolator>();
        onStart = true;
    }

    void OnEnable()
    {
        holder.Add(this);
        if (Race.Instance)
            Race.Instance.cars.Add(this);
    }

    void OnDisable()
    {
        holder.Remove(this);
        if (Race.Instance)
            Race.Instance.cars.Remove(this);
    }

    void Start()
    {
        pelvaLix.gearType = GearType.Manual;
        pelvaLix.autoClutch = true;
        pelvaLix.brake = 1f;
    }

    void FixedUpdate()
    {
        if (nitroEnd > 0f && !IsNitroChargeActive)
        {
            nitroEnd = -1f;
            pelvaLix.SetEngineMaxTorque(torque, torqueRpm);
        }
    }

    /// <summary>
    /// Before the launch the gas revs the engine in neutral; after the finish it does nothing.
    /// </summary>
    public void Gas(bool pressed)
    {
        if (!finished)
            pelvaLix.accelerate = pressed ? 1f : 0f;
    }

    /// <summary>
    /// Leaves the start in first gear. Before the race stage this is a false start.
    /// </summary>
    public void Launch()
    {
        if (!onStart)
            return;
        onStart = false;
        isFalseStart = !StagesManager.CurrentStages().Find(s => s is RaceStage);
        PushGrade(StageBase.StageEvent.GoodLaunch, StageBase.StageEvent.PerfectLaunch, null);
        pelvaLix.brake = 0f;
        pelvaLix.gear = 1;
        RaceStats.Instance.OnLaunch(this);
    }

    public void GearUp()
    {
        if (onStart || finished || pelvaLix.gear >= pelvaLix.numGears)
            return;
        PushGrade(StageBase.StageEvent.GoodShift, StageBase.StageEvent.PerfectShift, StageBase.StageEvent.RevShift);
        pelvaLix.GearUp();
    }

    /// <summary>
    /// The rpm at the moment of a launch or shift gives its message; a low one gives none, and so
    /// does an over-revved launch.
    /// </summary>
    void PushGrade(StageBase.StageEvent good, StageBase.StageEvent perfect, StageBase.StageEvent? overRev)
    {
        switch (rpmInterpolator.GetActionGrade())
        {
            case CarRpmInterpolator.ExtGrade.Good:
                StagesManager.PushEvent(this, good);
                break;
            case CarRpmInterpolator.ExtGrade.Perfect:
                StagesManager.PushEvent(this, perfect);
                break;
            case CarRpmInterpolator.ExtGrade.OverRev:
                if (overRev.HasValue)
                    StagesManager.PushEvent(this, overRev.Value);
                break;
        }
    }

    public void ApplyNitro(float duration)
    {
        if (!IsNitroChargeActive)
        {
            torque = pelvaLix.engineMaxTorque;
            torqueRpm = pelvaLix.engineRPMAtMaxTorque;
            pelvaLix.SetEngineMaxTorque(torque * nitroTorque, torqueRpm);
        }
        nitroEnd = Time.time + duration;
        if (onNitro != null)
            onNitro();
    }

    /// <summary>
    /// Crossing the finish: the gas is let go and the car brakes to a stop.
    /// </summary>
    public void Finish()
    {
        pelvaLix.accelerate = 0f;
        pelvaLix.brake = 1f;
        finished = true;
        RaceStats.Instance.OnFinish(this);
        SetControllersActive(false);
    }

    public void SetControllersActive(bool active)
    {
        foreach (CarController controller in GetComponents<CarController>())
            controller.SetActive(active);
    }

    public void OnRaceStart()
    {
        SetControllersActive(true);
        foreach (CarController controller in GetComponents<CarController>())
            controller.OnRaceStart();
    }
}
