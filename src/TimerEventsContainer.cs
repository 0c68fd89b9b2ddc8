using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's day timers: they go on while the game is closed, so each one's end is kept in
/// PlayerPrefs as seconds since 1970.
/// </summary>
public static class TimerEventsContainer
{
    public class TimerAction
    {
        readonly string key;
        readonly double period;

        public TimerAction(TimerEvents type, double period)
        {
            key = "TimerEvents." + type;
            this.period = period;
        }

        static double now
        {
            get { return UnbiasedTime.Instance.Now().ToMilisecondsTimestamp() / 1000.0; }
        }

        double end
        {
            get
            {
                double value;
                return double.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            set { PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Seconds to the end; 0 once it has passed or before the timer has started.
        /// </summary>
        public float value
        {
            get { return Mathf.Max(0f, (float)(end - now)); }
        }

        /// <summary>
        /// Starts the timer, or moves an end that has passed on by whole periods, so the next end is
        /// set before anything waits on the old one.
        /// </summary>
        public void PreemptiveCheck()
        {
            double time = now, next = end;
            if (next <= 0)
                next = time + period;
            while (next <= time)
                next += period;
            end = next;
        }
    }

    const double day = 24 * 60 * 60;

    static readonly Dictionary<TimerEvents, TimerAction> timers = new Dictionary<TimerEvents, TimerAction>();

    public static TimerAction Get(TimerEvents type)
    {
        TimerAction timer;
        if (!timers.TryGetValue(type, out timer))
            timers.Add(type, timer = new TimerAction(type, day));
        return timer;
    }
}
