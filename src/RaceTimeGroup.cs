/*
 * Shows either the race time label or the time limit label, depending on whether a TimeLimit
 * instance exists, and toggles them only when that changes.
 */
using UnityEngine;

public class RaceTimeGroup : MonoBehaviour
{

    public GameObject raceTimeLabel;
    public GameObject raceTimeLimitLabel;

    bool timeLimitIsActive
    {
        get { return TimeLimit.instance != null; }
    }

    bool prev = false;

    // Use this for initialization
    void Start()
    {
        // Starting from the opposite state forces the first Update to set both labels.
        prev = !timeLimitIsActive;
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        if (timeLimitIsActive != prev)
        {
            raceTimeLabel.SetActive(!timeLimitIsActive);
            raceTimeLimitLabel.SetActive(timeLimitIsActive);
            prev = timeLimitIsActive;
        }
    }
}
