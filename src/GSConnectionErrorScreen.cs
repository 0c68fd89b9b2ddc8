/*
 * Forwards the retry and switch-account clicks to the static OnRetryClick and OnSwitchUserClick
 * callbacks. A click does nothing while its callback is null. The callbacks are shared by all
 * instances.
 */
using System;
using UnityEngine;

public class GSConnectionErrorScreen : IScreen {
    [SerializeField] UIButton buttonRetry;
    [SerializeField] UIButton buttonSwitchAccount;

    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;

	void Start () {
        buttonRetry.AddOnClick(new EventDelegate(ButtonRetryClick));
        buttonSwitchAccount.AddOnClick(new EventDelegate(ButtonSwitchAccountClick));
	}

    void ButtonSwitchAccountClick() {
        if (OnSwitchUserClick != null) {
            OnSwitchUserClick();
        }
    }

    void ButtonRetryClick() {
        if (OnRetryClick != null) {
            OnRetryClick();
        }
    }
}
