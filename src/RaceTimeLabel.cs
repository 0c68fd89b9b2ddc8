/*
 * Shows a race time as six single-digit labels: tens and units of minutes, seconds and hundredths.
 * Each frame, Update reads the overridable GetTime, which by default asks the RaceStats instance
 * cached in OnEnable for the player's time. Update then rewrites the labels only when that time
 * has moved by a hundredth or more.
 */
using UnityEngine;

public class RaceTimeLabel : MonoBehaviour
{
    public UILabel minutesLblL;
    public UILabel minutesLblH;
    public UILabel secondsLblL;
    public UILabel secondsLblH;
    public UILabel centisecondsLblL;
    public UILabel centisecondsLblH;

    float lastTime = 0f;
    RaceStats stats;

    protected virtual void OnEnable()
    {
        stats = RaceStats.Instance;
    }

    protected virtual float GetTime()
    {
        if (stats != null)
            return stats.GetRaceTime("player");
        return 0f;
    }

    protected virtual void Update()
    {
        float t = GetTime();
        // Skips redraws for changes under a hundredth; lastTime is set only after a redraw, so
        // slow drift still triggers one.
        if (Mathf.Abs(t - lastTime) < 0.01f)
            return;

        int m = Mathf.FloorToInt(t / 60);
        int s = Mathf.FloorToInt(t % 60);
        // Fractional part scaled to hundredths, e.g. t = 83.47 gives m = 1, s = 23, centiseconds = 47.
        int centiseconds = Mathf.FloorToInt(t % 1f * 100);

        minutesLblH.text = Mathf.FloorToInt(m / 10).ToString();
        minutesLblL.text = Mathf.FloorToInt(m % 10).ToString();

        secondsLblH.text = Mathf.FloorToInt(s / 10).ToString();
        secondsLblL.text = Mathf.FloorToInt(s % 10).ToString();

        centisecondsLblH.text = Mathf.FloorToInt(centiseconds / 10).ToString();
        centisecondsLblL.text = Mathf.FloorToInt(centiseconds % 10).ToString();

        lastTime = t;
    }

}
