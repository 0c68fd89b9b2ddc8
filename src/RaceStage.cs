using UnityEngine;

/// <summary>
/// Race stage of the run, from the start signal until every car has crossed the finish, or until a
/// while after the first one did; a team race's next leg runs the stages again.
/// </summary>
public class RaceStage : StageBase
{
    public float afterFirstFinish = 5f;

    float endAt;

    void OnEnable()
    {
        endAt = float.MaxValue;
        RaceStats.Instance.StartRace(Race.Instance.cars);
        foreach (CarDragRace car in Race.Instance.cars.ToArray())
            car.OnRaceStart();
    }

    void FixedUpdate()
    {
        bool allFinished = true;
        foreach (CarDragRace car in Race.Instance.cars.ToArray())
        {
            if (!car.finished && TrackControl.Instance.GetProgress(car) >= 1f)
            {
                car.Finish();
                endAt = Mathf.Min(endAt, Time.time + afterFirstFinish);
            }
            allFinished &= car.finished;
        }
        if (allFinished || Time.time >= endAt)
        {
            foreach (CarDragRace car in Race.Instance.cars)
            {
                if (!car.finished)
                    car.SetControllersActive(false);
            }
            if (Race.Instance.NextLeg())
                StagesManager.instance.RunAgain(this);
            else
                Next();
        }
    }
}
