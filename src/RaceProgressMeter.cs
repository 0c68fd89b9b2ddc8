/*
 * Moves one marker per race car along a line between the start and finish transforms, placing it
 * by the car's track progress on each physics step. Markers are taken in order from the player and
 * opponent pools the first time a car is seen, and stay bound to it until the component is enabled
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceProgressMeter: MonoBehaviour
{   
    TrackControl trackControl;
    Race race;

    public UnityEngine.Transform start;
    public UnityEngine.Transform finish;

    public Dictionary<CarDragRace, GameObject> markersBind = new Dictionary<CarDragRace, GameObject>();

    int playerCount;
    int opponentCount;

    public List<GameObject> playerMark;
    public List<GameObject> opponentMark;
       
    void Init(GameObject mark, Vector3 point, CarDragRace car)
    {
        mark.SetActive(true);
        mark.transform.localPosition = point;
        if (!markersBind.ContainsKey(car))
            markersBind[car] = mark;
    }

    void OnEnable()
    {
        race = Race.Instance;
        trackControl = TrackControl.Instance;
        playerCount = opponentCount = 0;
        foreach (var i in playerMark)
            i.SetActive(false);
        foreach (var i in opponentMark)
            i.SetActive(false);
        markersBind.Clear();
        // Runs one step at once so the markers are placed as soon as the meter is enabled.
        FixedUpdate();
    }

    void FixedUpdate()
    {
        if (!race)
            return;

        for (int i = 0; i < race.cars.Count; i++)
        {
            var car = race.cars[i];
            float progress = trackControl.GetProgress(car);

            Vector3 curTargetPos;
            curTargetPos = new Vector3(start.localPosition.x, start.localPosition.y, start.localPosition.z);
            // Only x moves: start x -100, finish x 100 and progress 0.25 give -50, and Mathf.Lerp
            // clamps progress to 0..1.
            curTargetPos.x = Mathf.Lerp(start.localPosition.x, finish.localPosition.x, progress);

            //если маркер еще не связывался с машиной, то возьмем новый из пула
            if (!markersBind.ContainsKey(car))
            {
                if (car.isPlayerCar)
                {
                    // Each pool must hold at least as many markers as there are cars of its kind.
                    Init(playerMark[playerCount], start.localPosition, car);
                    playerCount++;
                }
                else
                {
                    Init(opponentMark[opponentCount], start.localPosition, car);
                    opponentCount++;
                }
            }
            markersBind[car].transform.localPosition = curTargetPos;
        }
    }
}
