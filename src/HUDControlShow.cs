/*
 * Every frame, shows or hides one target object: it is shown only if the current race has the
 * chosen race type (when that test is on) and enables the chosen control (when that test is on).
 */
using UnityEngine;

public class HUDControlShow : MonoBehaviour
{
    Race race;

    public Transform target;
    public Race.Controls controlType;
    public bool showInSpecificRace;
    public Race.RaceType raceType;
    public bool isSpecificControl = true;

	// Use this for initialization
	void Start ()
    {
        race = Race.Instance;

        Check();
	}

    private void Check()
    {
        if (target!=null && target.gameObject!=null && race!=null)
        {
            bool show = true;

            if (showInSpecificRace)
                show &= race.raceType == raceType;
            if (isSpecificControl)
                show &= race.enabledControls.Contains(controlType);

            target.gameObject.SetActive(show);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        Check();	
	}
}
