// Stand-in for NGUI's UIInput: an edited text with a caret, fed by the host or the game's on-screen keyboard.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType
    {
        Standard,
        AutoCorrect,
        Password,
    }

    public static UIInput current;

    public InputType inputType = InputType.Standard;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    string mValue = "";
    int mCaret;

    public bool isSelected { get; private set; }

    /// <summary>Setting a different text moves the caret to its end and runs onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (mValue == value) return;
            mValue = value;
            mCaret = mValue.Length;
            Notify(onChange);
        }
    }

    public void Submit()
    {
        Notify(onSubmit);
    }

    // The editing calls below are public so the game's on-screen keyboard can drive the input.

    public void Insert(string text)
    {
        int caret = Mathf.Clamp(mCaret, 0, mValue.Length);
        value = mValue.Insert(caret, text ?? "");
        mCaret = caret + (text ?? "").Length;
    }

    public void ProcessLeftArrow(bool shift)
    {
        mCaret = Mathf.Clamp(mCaret - 1, 0, mValue.Length);
    }

    public void ProcessRightArrow(bool shift)
    {
        mCaret = Mathf.Clamp(mCaret + 1, 0, mValue.Length);
    }

    public void ProcessBackspace()
    {
        int caret = Mathf.Clamp(mCaret, 0, mValue.Length);
        if (caret == 0) return;
        value = mValue.Remove(caret - 1, 1);
        mCaret = caret - 1;
    }

    /// <summary>Drops the drawn caret and selection; nothing is drawn here.</summary>
    public void Cleanup()
    {
    }

    void OnSelect(bool selected)
    {
        isSelected = selected;
    }

    void Notify(List<EventDelegate> list)
    {
        UIInput prev = current;
        current = this;
        EventDelegate.Execute(list);
        current = prev;
    }
}
