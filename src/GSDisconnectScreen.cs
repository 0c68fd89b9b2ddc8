/*
 * Runs the static OnRetryClick callback, if one is assigned, when the retry button is clicked. The
 * static callback fields are shared by every instance of this screen.
 */
using System;
using UnityEngine;

public class GSDisconnectScreen : IScreen
{
    [SerializeField] UIButton buttonRetry;

    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;

    void Start()
    {
        buttonRetry.AddOnClick(new EventDelegate(ButtonRetryClick));
    }

    void ButtonSwitchAccountClick()
    {
        if (OnSwitchUserClick != null)
        {
            OnSwitchUserClick();
        }
    }

    void ButtonRetryClick()
    {
        if (OnRetryClick != null)
        {
            OnRetryClick();
        }
    }
}
