/*
 * Reuses the parent's digit display for the time reported by TimeLimit, and plays an alarm
 * animation once that time drops below alarmTime.
 */
using UnityEngine;

public class RaceTimeLimitLabel : RaceTimeLabel
{
    public float alarmTime = 15.0f;
    public AnimationClip alarmAnim;

    Animation _animation;

    void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    protected override void OnEnable()
    {
    }

    protected override float GetTime()
    {
        if (TimeLimit.instance)
            return TimeLimit.instance.GetTime();
        return 0;
    }

    protected override void Update()
    {
        base.Update();

        // The IsPlaying check keeps the clip from restarting every frame while it runs.
        if (alarmAnim != null && GetTime() < alarmTime && !_animation.IsPlaying(alarmAnim.name))
        {
            _animation.Play(alarmAnim.name);
        }
    }
}
