/*
 * Shows a timed upgrade-offer button only on screens listed by name, and only while an offer is
 * running. CheckOffer runs again whenever the screen stack changes or the offer reports an update,
 * with both subscriptions held only while enabled. It either hides the button or shows it with a
 * countdown to the offer's end, and on screens in the popup list it opens the offer popup if it
 * has not been shown yet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradeCarLureButton : MonoBehaviour {
    public List<string> allowedScreens = new List<string>(); 
    public List<string> screensForShowPopup = new List<string>(); 
    public UIButton button;
    public TimerContainer timer;
    /// <summary>
    /// Kept so OnDisable removes the same delegate instance that OnEnable added.
    /// </summary>
    EventDelegate dlg;

    void Awake()
    {
        button.gameObject.SetActive(false);
        button.onClick.Add(new EventDelegate(ShowPopup));

        dlg = new EventDelegate(this.CheckOffer);
    }

    void OnEnable()
    {
        ScreenController.instance.onScreenStackChanged.Add(dlg);
        if (OfferManager.instance)
            OfferManager.instance.offerUpgradeCarLure.OnUpdateOfferLure += OnUpdateOfferLure;
    }

    void OnDisable()
    {
        ScreenController.instance.onScreenStackChanged.Remove(dlg);
        if (OfferManager.instance )
            OfferManager.instance.offerUpgradeCarLure.OnUpdateOfferLure -= OnUpdateOfferLure;
    }

    void OnUpdateOfferLure(OfferUpgradeCarLure lure)
    {
        CheckOffer();
    }

    void CheckOffer()
    {
        // The owning screen is the nearest IScreen up the hierarchy, and its object name is
        // matched against both lists.
        var screen = transform.GetComponentInParent<IScreen>();

        if (screen == null || !allowedScreens.Contains(screen.name))
        {
            button.gameObject.SetActive(false);
            return;
        }

        if (OfferManager.instance == null || OfferManager.instance.offerUpgradeCarLure == null)
        {
            button.gameObject.SetActive(false);
            return;
        }

        var data = OfferManager.instance.offerUpgradeCarLure.GetRunningLure();

        button.gameObject.SetActive(data != null);
        if (data != null)
        {
            // EndDate is read as ticks; the countdown compares it with the unbiased time in UTC,
            // and at zero or below it stops the timer and hides the button.
            var date = new DateTime(data.GetOfferData().EndDate);

            timer.StartTimer(() =>
            {
                var now = UnbiasedTime.Instance.Now().ToUniversalTime();
                double sec = (date - now).TotalSeconds;
                if (sec <= 0)
                {
                    timer.StopAllCoroutines();
                    button.gameObject.SetActive(false);
                }
                return (int)sec;
            }, false);

            if (screensForShowPopup.Contains(screen.name))
            {
                // The popup's OnPush sets wasShowed, so opening the popup automatically happens
                // once per offer.
                if (!data.wasShowed)
                    ShowPopup();
            }
        }
    }

    void ShowPopup()
    {
        ScreenController.instance.PushScreen<UpgradeCarLurePopup>(transition: true, destroyPrevScreen: true);
    }
}
