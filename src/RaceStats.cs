using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The times of each car in the current race, counted from the start signal.
/// </summary>
public class RaceStats : MonoBehaviour
{
    public class CarStats
    {
        /// <summary>
        /// 1 for the first car over the finish; 0 while the car has not finished.
        /// </summary>
        public int place;

        /// <summary>
        /// From the start signal to the launch; below zero for a false start.
        /// </summary>
        public float reactionTime;

        /// <summary>
        /// From the start signal to the finish, or to now while the car runs.
        /// </summary>
        public float raceTime;
    }

    public static RaceStats Instance { get; private set; }

    readonly Dictionary<CarDragRace, CarStats> cars = new Dictionary<CarDragRace, CarStats>();
    List<CarDragRace> racing = new List<CarDragRace>();
    float startTime = -1f;
    int finished;

    /// <summary>
    /// Every car timed in the race, those of a team race's earlier legs too.
    /// </summary>
    public ICollection<CarDragRace> Cars
    {
        get { return cars.Keys; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// The start signal for the cars given; a team race gives it once for each leg, and a car of an
    /// earlier leg keeps its time.
    /// </summary>
    public void StartRace(List<CarDragRace> racers)
    {
        startTime = Time.time;
        racing = new List<CarDragRace>(racers);
        foreach (CarDragRace car in racers)
            GetCarStats(car);
    }

    void FixedUpdate()
    {
        if (startTime < 0f)
            return;
        foreach (CarDragRace car in racing)
        {
            CarStats stats = GetCarStats(car);
            if (stats.place == 0)
                stats.raceTime = Time.time - startTime;
        }
    }

    public void OnLaunch(CarDragRace car)
    {
        GetCarStats(car).reactionTime = startTime < 0f ? -1f : Time.time - startTime;
    }

    public void OnFinish(CarDragRace car)
    {
        CarStats stats = GetCarStats(car);
        stats.raceTime = Time.time - startTime;
        stats.place = ++finished;
    }

    public CarStats GetCarStats(CarDragRace car)
    {
        CarStats stats;
        if (!cars.TryGetValue(car, out stats))
            cars[car] = stats = new CarStats();
        return stats;
    }

    public CarStats GetCarStats(string name)
    {
        return GetCarStats(CarDragRace.holder.Resolve(name));
    }

    /// <summary>
    /// The sum of the race times of the person's cars, or of the opponents' cars, over a team race's
    /// legs.
    /// </summary>
    public float TotalTime(bool playerCars)
    {
        float total = 0f;
        foreach (KeyValuePair<CarDragRace, CarStats> car in cars)
        {
            if (car.Key.isPlayerCar == playerCars)
                total += car.Value.raceTime;
        }
        return total;
    }

    public float GetRaceTime(string name)
    {
        CarDragRace car = CarDragRace.holder.Resolve(name);
        return car ? GetCarStats(car).raceTime : 0f;
    }
}
