using System;
using UnityEngine;

/// <summary>
/// Shows the time left of one of the game's timers as h:mm:ss.
/// </summary>
public class CustomTimer : MonoBehaviour
{
    public TimerEvents timerEvent;
    public UILabel label;

    TimerEventsContainer.TimerAction timer;

    /// <summary>
    /// True before Init and while the timer is not running.
    /// </summary>
    public bool IsNull
    {
        get { return timer == null || timer.value <= 0f; }
    }

    public void Init()
    {
        timer = TimerEventsContainer.Get(timerEvent);
    }

    void Update()
    {
        if (IsNull)
            return;
        var span = TimeSpan.FromSeconds(timer.value);
        label.text = string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
    }
}
