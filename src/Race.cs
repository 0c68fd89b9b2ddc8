using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race running in the current scene, if any: its cars and the controls the person may use.
/// </summary>
public class Race : MonoBehaviour
{
    /// <summary>
    /// The race controls of the HUD.
    /// </summary>
    public enum Controls
    {
        GAS,
        LAUNCH,
        GEAR_UP,
        NITRO
    }

    public enum RaceType
    {
        Drag
    }

    [Serializable]
    public class ControlList : List<Controls>
    {
        public List<Controls> GetList()
        {
            return this;
        }
    }

    public static Race Instance { get; private set; }

    public RaceType raceType;
    /// <summary>
    /// Those of the current stage, less what a lesson takes away.
    /// </summary>
    public ControlList enabledControls = new ControlList();

    /// <summary>
    /// The cars in the race, each added by itself.
    /// </summary>
    [NonSerialized]
    public List<CarDragRace> cars = new List<CarDragRace>();

    /// <summary>
    /// A test drive rather than a career race.
    /// </summary>
    public bool testRace;

    /// <summary>
    /// The launch lesson runs in this race.
    /// </summary>
    public bool TutorUndergroundLaunch;

    /// <summary>
    /// A team race's legs after the first, each the person's car and an opponent's, off the track
    /// until their leg.
    /// </summary>
    public List<GameObject> legs = new List<GameObject>();

    /// <summary>
    /// The leg of a team race that runs, from 0: the team's cars run one after another, each against
    /// the opponent of its place.
    /// </summary>
    public int leg { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        NameCars();
    }

    /// <summary>
    /// The person drives the profile's current car, or the team's car of the leg; the opponents drive
    /// the cars the level names, in order from the leg's.
    /// </summary>
    void NameCars()
    {
        LevelData level = Settings.Instance.levelData;
        int opponent = leg;
        foreach (CarDragRace car in cars)
        {
            if (car.isPlayerCar)
                car.carName = level && leg < level.playerData.Count ? level.playerData[leg].car : Settings.Instance.profile.CurrentCar;
            else if (level && opponent < level.opponentData.Count)
                car.carName = level.opponentData[opponent++].car;
        }
    }

    /// <summary>
    /// After a leg of a team race the next leg's cars take the start in place of its cars. False after
    /// the last leg, or when the person's car did not finish or started falsely or crashed: that ends
    /// the race.
    /// </summary>
    public bool NextLeg()
    {
        LevelData level = Settings.Instance.levelData;
        CarDragRace player = CarDragRace.holder.Resolve("player");
        if (!level || leg + 1 >= level.playerData.Count || leg >= legs.Count || !player || !player.finished || player.isFalseStart || player.crashed)
            return false;
        foreach (CarDragRace car in cars.ToArray())
            car.gameObject.SetActive(false);
        legs[leg++].SetActive(true);
        NameCars();
        return true;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public static bool IsRace()
    {
        return Instance;
    }

    public static bool IsTestRace()
    {
        return Instance && Instance.testRace;
    }

    /// <summary>
    /// The race sounds follow the time scale, so slow motion also lowers them.
    /// </summary>
    public static void UpdatePitch()
    {
        if (!Instance)
            return;
        foreach (AudioSource source in Instance.GetComponentsInChildren<AudioSource>())
            source.pitch = Time.timeScale;
    }
}
