// Stand-in for NGUI's UITweener: a factor moved from 0 to 1 (or back) over duration seconds, handed to the subclass each frame.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public static UITweener current;

    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection > 0f ? 0f : 1f;
        Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>
    /// Always runs once from where the factor stands, with no delay, no loop or ping-pong style and
    /// no animation curve, all of which NGUI's UITweener applies.
    /// </summary>
    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
        bool finished = mFactor >= 1f || mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor, finished);
        if (finished)
        {
            enabled = false;
            UITweener prev = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = prev;
        }
    }
}
