/*
 * A popup for earning one free unit of gas. Its state picks which of three groups (watch, get,
 * failed) is shown. Watching blocks input and shows a processing object; the result callback
 * restores both and starts a coroutine. On success the coroutine adds one unit and pops the popup
 * after a short input lock; on failure it switches to the failed state.
 */
using System;
using System.Collections;
using UnityEngine;

public class GetFreeGasPopup : IScreen {
    public enum State { Watch, Get, Failed }

    State _state;
    public State state {
        get {
            return _state;
        }
        // Every assignment repaints, so Show's state change becomes visible at once.
        set {
            _state = value;
            Repaint();
        }
    }

    public GameObject watchGroup;
    public UIButton watchButton;

    public GameObject getGroup;
    public UIButton getButton;

    public GameObject failedGroup;
    public UIButton failedButton;

    public GameObject processingObject;
    
    void Awake() {
        watchButton.onClick.Add(new EventDelegate(WatchAd));
        getButton.onClick.Add(new EventDelegate(GetGas));
        failedButton.onClick.Add(new EventDelegate(Back));
    }

    void OnEnable() {
        Repaint();
        // The processing indicator is optional and is hidden whenever the popup is enabled.
        if (processingObject) {
            processingObject.SetActive(false);
        }
    }

    void Repaint() {
        // Exactly one group and its button are active, matching the state.
        watchGroup.gameObject.SetActive(state == State.Watch);
        watchButton.gameObject.SetActive(state == State.Watch);

        getGroup.gameObject.SetActive(state == State.Get);
        getButton.gameObject.SetActive(state == State.Get);

        failedGroup.gameObject.SetActive(state == State.Failed);
        failedButton.gameObject.SetActive(state == State.Failed);
    }

    void WatchAd() {
        // Input stays blocked until the result callback runs.
        input.inputAccept = false;
        if (processingObject) {
            processingObject.SetActive(true);
        }

        Action<bool> onResult = (bool success) => {
            input.inputAccept = true;
            if (processingObject) {
                processingObject.SetActive(false);
            }

            StartCoroutine(WaitAndCheckResult(success));
        };

        onResult(true);
    }

    IEnumerator WaitAndCheckResult(bool result) {

        GameEvents.Push(GameEvents.Event.UnityVideoAds, new string[] { "Rusult", result.ToString() });

        if (result) {
            // Adds one unit, then blocks input for about 0.3s of unscaled time, so the wait also
            // runs when the game is paused. Input is unblocked before the popup pops itself.
            InfoCarData.instance.gasData.AddOne();

            input.inputAccept = false;

            float timer = 0.3f;
            while (timer > 0) {
                timer -= Time.unscaledDeltaTime;
                yield return null;
            }

            input.inputAccept = true;

            PopMe();
        } else {
            state = State.Failed;
        }
    }

    void GetGas() {
        ScreenController.instance.PopScreen(1);
    }

    void Back() {
        ScreenController.instance.PopScreen(1);
    }

    public static void Show(State st) {
        var instance = ScreenController.instance.PushScreen<GetFreeGasPopup>(true, showInAdvance: true);
        // Set after the push, so the state repaints the screen instance that was pushed.
        instance.state = st;
    }

    #region IScreen implementation

    public override void Activate()
    {
        base.Activate();
        // Disables the desk's gas button while this popup has focus; it is re-enabled when focus
        // is lost.
        CarInfoDesk.Instance.EnableGasButton(false);
    }
    
    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        CarInfoDesk.Instance.EnableGasButton(true);
    }

    #endregion
}
