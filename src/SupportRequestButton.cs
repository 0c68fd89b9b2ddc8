/*
 * Shows the pending support request code and throttles the request button, whose clicks send a
 * support request. The live instance is kept in a static, so SupportRequest can refresh it when a
 * new request id arrives.
 */
using System;
using NetworkModel;
using UnityEngine;

public class SupportRequestButton : MonoBehaviour
{
    public static SupportRequestButton Instance { get; private set; }

    private void Awake()
    {
        SupportRequestButton.Instance = this;
        this.request.onClick.Add(new EventDelegate(new EventDelegate.Callback(SupportRequest.OnSendRequestNoParams)));
    }

    private void OnEnable()
    {
        SupportRequestButton.OnServiceData(Settings.Instance.profile.ServiceData);
    }

    public static void OnServiceData(ServiceData sdata)
    {
        if (SupportRequestButton.Instance)
        {
            SupportRequestButton.Instance._OnServicerData(sdata);
        }
    }

    private void _OnServicerData(ServiceData sdata)
    {
        this.supportCodeRoot.SetActive(sdata.RequestId != null);
        double totalMinutes = UnbiasedTime.Instance.Now().Subtract(new DateTime(sdata.RequestTime)).TotalMinutes;
        // The button is enabled only after more than timeout_mins minutes have passed since
        // RequestTime. Example: with a timeout of 30 and a request made 10 minutes ago, it stays
        // disabled.
        this.request.enabled = (totalMinutes > (double)this.timeout_mins);
        if (sdata.RequestId != null)
        {
            this.supportCode.text = sdata.RequestId;
        }
    }

    private void OnDestroy()
    {
        SupportRequestButton.Instance = null;
    }

    [SerializeField]
    private UILabel supportCode;

    [SerializeField]
    private GameObject supportCodeRoot;

    [SerializeField]
    private UIButton request;

    [SerializeField]
    private int timeout_mins;
}
