/*
 * Daily race pin that is locked while the daily race is inactive. Each frame it shows the
 * remaining cooldown as hours, minutes and seconds. Reading isAvailable has a side effect: the
 * first time the chapter is available, it marks the profile's daily race as activated and runs the
 * activation check.
 */
using UnityEngine;

public class MapPinDailyRace : MapPin
{
    #region MapPin
    public override bool isLocked
    {
        get { return !Settings.Instance.IsDailyRaceActive(); }
    }

    public override bool isAvailable
    {
        get
        {
            var available = base.isAvailable;

            var dr = Settings.Instance.profile.ProgressEvents.DailyRace;
            // Triggers only once, because Activated stays true after the first available read.
            if (available && !dr.Activated)
            {
                Settings.Instance.profile.ProgressEvents.DailyRace.Activated = true;
                NotificationEventsRunner.CheckDailyActivation();
            }

            return available;
        }
    }
    #endregion

    public UILabel timeLabelHours;
    public UILabel timeLabelMin;
    public UILabel timeLabelSec;

    public GameObject timerGroup;
    TimerEventsContainer.TimerAction timer;

    /// <summary>
    /// Splits a seconds count into labels. For example, 3725 gives 5 seconds, then 62 minutes, so
    /// the labels read "1", "02" and "05". Hours are not padded, and null labels are skipped.
    /// </summary>
    public static void SetEstimatedStr(int time, UILabel hoursT, UILabel minsT, UILabel secsT)
    {
        var timeSec = time % 60;

        time = time / 60;
        var timeMin = time % 60;
        var timeHours = time / 60;

        if (hoursT)
            hoursT.text = timeHours.ToString();

        if (minsT)
            minsT.text = timeMin >= 10 ? timeMin.ToString() : "0" + timeMin.ToString();

        if (secsT)
            secsT.text = timeSec >= 10 ? timeSec.ToString() : "0" + timeSec.ToString();

    }

    #region MonoBehaviours

    protected override void Awake()
    {
        base.Awake();
        timer = TimerEventsContainer.Get(TimerEvents.DailyRace);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

    }

    void Update()
    {
        // The cooldown is read before PreemptiveCheck. The timer group appears only while the race
        // is inactive and that cooldown is positive.
        var remainningCooldown = timer.value;
        timer.PreemptiveCheck();

        timerGroup.SetActive(!Settings.Instance.IsDailyRaceActive() && remainningCooldown > 0);
        if (remainningCooldown > 0)
        {
            SetEstimatedStr((int)remainningCooldown, timeLabelHours, timeLabelMin, timeLabelSec);
        }
    }
    #endregion
}
