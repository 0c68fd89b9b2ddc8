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

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The person drives the profile's current car; the opponents drive the cars the level names, in
    /// order.
    /// </summary>
    void Start()
    {
        LevelData level = Settings.Instance.levelData;
        int opponent = 0;
        foreach (CarDragRace car in cars)
        {
            if (car.isPlayerCar)
                car.carName = Settings.Instance.profile.CurrentCar;
            else if (level && opponent < level.opponentData.Count)
                car.carName = level.opponentData[opponent++].car;
        }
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
