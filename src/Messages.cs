/*
 * Plays HUD message animations for one car's race events. Handlers registered with StagesManager
 * in Start react to launch, shift, over-rev and near-miss events, and act only when the event's
 * car has driverName equal to carName. Shift messages are also muted while the static gear state,
 * set through GearState, is false. Messages go through a queue so they play one at a time in
 * arrival order, with Update moving on to the next once the current animation stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class Messages : MonoBehaviour {
    public GameObject perfectLaunchMessage;
    public GameObject perfectShiftMessage;
    public GameObject goodLaunchMessage;
    public GameObject goodShiftMessage;
    public GameObject overRevShiftMessage;
    public GameObject pauseScreen;
	public GameObject nearMiss;

	StagesManager.EventProcessor nearMissProcessor;

    public string carName = "player";

    List<GameObject> messagesToPlay = new List<GameObject>();

    void ResolveDependencies()
    {
    }

    /// <summary>
    /// Static, so one call affects shift messages on every Messages instance.
    /// </summary>
    public static void GearState(bool state)
    {
        gearState = state;
    }

    private static bool gearState = true;

    // Use this for initialization
    void Start ()
    {
        ResolveDependencies();

        nearMissProcessor = new StagesManager.EventProcessor(onNearMiss);
        StagesManager.SetupProcessor(nearMissProcessor, StageBase.StageEvent.NearMiss);


        StagesManager.SetupProcessor(
            new StagesManager.EventProcessor(OnGoodLaunch), StageBase.StageEvent.GoodLaunch);
        StagesManager.SetupProcessor(
            new StagesManager.EventProcessor(OnPerfectLaunch), StageBase.StageEvent.PerfectLaunch);

        StagesManager.SetupProcessor(
            new StagesManager.EventProcessor(OnGoodShift), StageBase.StageEvent.GoodShift);
        StagesManager.SetupProcessor(
            new StagesManager.EventProcessor(OnPerfectShift), StageBase.StageEvent.PerfectShift);
        StagesManager.SetupProcessor(
            new StagesManager.EventProcessor(OnRevShift), StageBase.StageEvent.RevShift);
	}

	bool isGearEnabled()
	{
        return gearState;
	}

    bool OnGoodLaunch(CarDragRace car, StageBase.StageEvent e)
    {
        if (car.driverName == carName)
        {
            PlayMessage(goodLaunchMessage);
        }
        return false;
    }

    bool OnPerfectLaunch(CarDragRace car, StageBase.StageEvent e)
    {
        if (car.driverName == carName)
        {
            PlayMessage(perfectLaunchMessage);
        }
        return false;
    }

    bool OnGoodShift(CarDragRace car, StageBase.StageEvent e)
    {
        if (car.driverName == carName && isGearEnabled())
        {
            PlayMessage(goodShiftMessage);
        }
        return false;
    }

    bool OnPerfectShift(CarDragRace car, StageBase.StageEvent e)
    {
        if (car.driverName == carName && isGearEnabled())
        {
            PlayMessage(perfectShiftMessage);
        }
        return false;
    }

    bool OnRevShift(CarDragRace car, StageBase.StageEvent e)
	{
	   if (car.driverName == carName && isGearEnabled())
        {
            PlayMessage(overRevShiftMessage);
        }
        return false;
	}

    bool onNearMiss(CarDragRace car, StageBase.StageEvent evn)
    {
        if (car.driverName == carName)
        {
            PlayMessage(nearMiss);
        }
        return false;
    }

    void PlayMessage(GameObject message)
    {
        // If nothing is playing, the new message starts at once; otherwise it waits. For example,
        // with A playing and B added, B stays queued until Update sees A stopped.
        messagesToPlay.Add(message);
        if (!MessageIsPlaying())
            PlayMessage();
    }

    void PlayMessage()
    {
        if (messagesToPlay.Count > 0)
            messagesToPlay[0].GetComponent<Animation>().Play();
    }

    bool MessageIsPlaying()
    {
        // The head of the queue counts as playing only while its Animation component reports
        // isPlaying, so each message object needs an Animation.
        return messagesToPlay.Count > 0 && messagesToPlay[0].GetComponent<Animation>().isPlaying;
    }

	// Update is called once per frame
	void Update ()
    {
        if(messagesToPlay.Count > 0 && !MessageIsPlaying())
        {
            // Removes the finished head before starting the next, so the queue shrinks by one per
            // finished message.
            messagesToPlay.RemoveAt(0);
            PlayMessage();
        }
    }
}
