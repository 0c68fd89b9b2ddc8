using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a countdown as h:mm:ss, reading the seconds left once a second.
/// </summary>
public class TimerContainer : MonoBehaviour
{
    public UILabel label;

    public event Action OnComplete;

    /// <summary>
    /// With completeOnZero the timer stops when no time is left and raises OnComplete; otherwise it
    /// keeps following secondsLeft, showing zero for negative values.
    /// </summary>
    public void StartTimer(Func<int> secondsLeft, bool completeOnZero)
    {
        StopAllCoroutines();
        StartCoroutine(Run(secondsLeft, completeOnZero));
    }

    /// <summary>
    /// Counts down from seconds.
    /// </summary>
    public void StartTimer(int seconds, bool completeOnZero)
    {
        float end = Time.unscaledTime + seconds;
        StartTimer(() => (int)(end - Time.unscaledTime), completeOnZero);
    }

    IEnumerator Run(Func<int> secondsLeft, bool completeOnZero)
    {
        while (true)
        {
            int seconds = secondsLeft();
            var span = TimeSpan.FromSeconds(Mathf.Max(0, seconds));
            label.text = string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
            if (completeOnZero && seconds <= 0)
            {
                if (OnComplete != null)
                    OnComplete();
                yield break;
            }
            yield return new WaitForSecondsRealtime(1f);
        }
    }
}
