using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Starts the Facebook SDK and reports store purchases to it.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public static FacebookManager instance;

    private void Awake()
    {
        instance = this;
        if (!FB.IsInitialized)
        {
            FB.Init(FB.ActivateApp);
        }
    }

    public void NotifyTransaction(string productId, float price, string currency)
    {
        FB.LogPurchase(price, currency, new Dictionary<string, object> { { "productId", productId } });
    }
}
