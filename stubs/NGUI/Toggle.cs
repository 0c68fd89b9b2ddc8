// Stand-in for NGUI's UIToggle: a checkbox or, with a group number, a radio button.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;
    bool mStarted;

    /// <summary>Before Start a set value only becomes the starting state.</summary>
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else Set(value);
        }
    }

    void OnEnable() { list.Add(this); }

    void OnDisable() { list.Remove(this); }

    /// <summary>As NGUI's: the starting state is set as a change, so onChange hears it.</summary>
    void Start()
    {
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    /// <summary>A click flips the toggle, but does not turn off the chosen one of a group unless optionCanBeNone.</summary>
    void OnClick()
    {
        if (!enabled) return;
        if (value && group != 0 && !optionCanBeNone) return;
        value = !value;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
                if (other != this && other.group == group && other.mIsActive) other.Set(false);
        }
        mIsActive = state;
        UIToggle prev = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = prev;
    }
}
