/*
 * Resolves a conflict between the device save and a cloud save by asking the player and then
 * asking for confirmation. Show pushes the screen and stores the cloud timestamp and the callback.
 * Setting the state property picks which of three button groups is visible, repaints and raises
 * OnStateChanged. Yes in a confirmation group pops the screen and passes true to the callback if
 * the restore confirmation was accepted, or false for the overwrite one.
 */
using UnityEngine;
using System;
using System.Globalization;

public class SaveDataConflictScreen : IScreen
{
    public enum State
    {
        Question,
        ConfirmationRestore,
        ConfirmationOverwrite,
    }

    [Serializable]
    public class StateGroup
    {
        public State state;
        public GameObject group;
        public UIButton yes;
        public UIButton no;
    }

    State _state;
    public event Action OnStateChanged;

    public StateGroup saveConflictQuestion;
    public StateGroup saveFromCloud;
    public StateGroup saveFromDevice;

    public UILabel deviceSaveDate;
    public UILabel iCloudSaveDate;

    public State state  {
        get { return _state; }
        set { _state = value; Repaint(); if (OnStateChanged != null) OnStateChanged.Invoke(); }
    }

    public Action<bool> resultHandle;

    DateTime _lastTimeStamp;
    public DateTime lastTimeStamp
    {
        get { return _lastTimeStamp; }
        set { _lastTimeStamp = value; Repaint(); }
    }

    void Awake()
    {
        saveConflictQuestion.yes.onClick.Add(new EventDelegate(()=>{state = State.ConfirmationRestore;}));
        saveConflictQuestion.no.onClick.Add(new EventDelegate(()=>{state = State.ConfirmationOverwrite;}));

        saveFromCloud.yes.onClick.Add(new EventDelegate(Continue));
        saveFromCloud.no.onClick.Add(new EventDelegate(()=>{state = State.Question;}));
        saveFromDevice.yes.onClick.Add(new EventDelegate(Continue));
        saveFromDevice.no.onClick.Add(new EventDelegate(()=>{state = State.Question;}));
    }

    /// <summary>
    /// Every time the screen is enabled it goes back to the question step.
    /// </summary>
    void OnEnable()
    {
        state = State.Question;
    }

    void Repaint()
    {
        var format = CultureInfo.CurrentCulture.DateTimeFormat;
        deviceSaveDate.text = Settings.Instance.GetTimeStamp().ToLocalTime().ToString(format);
        iCloudSaveDate.text = lastTimeStamp.ToLocalTime().ToString(format);

        // Each group is shown only when its configured state equals the current one; the dates
        // above are refreshed in local time using the current culture's format.
        foreach(var g in new[]{saveConflictQuestion, saveFromCloud, saveFromDevice})
        {
            g.group.SetActive(g.state == state);
        }
    }

    void Continue()
    {
        if (_state == State.Question)
            return;

       
        if (ScreenController.instance != null)
            ScreenController.instance.PopScreen(1);

        // The callback is cleared after it runs, so it fires at most once per Show.
        resultHandle(_state == State.ConfirmationRestore);
        resultHandle = null;
    }

    void Back()
    {
        state = State.Question;
        Repaint();
    }

    public static void Show(DateTime lastTimeStamp, Action<bool> resultHandle)
    {
        var screen = ScreenController.instance.PushScreen<SaveDataConflictScreen>(transition: true, destroyPrevScreen: true);
        screen.lastTimeStamp = lastTimeStamp;
        screen.resultHandle = resultHandle;
    }
}
