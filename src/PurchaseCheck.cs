using System.Collections;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.store;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Verifies market purchases with the store service. Until the service confirms a purchase, what was
/// bought stays in the unchecked currency or good.
/// </summary>
public class PurchaseCheck : MonoBehaviour
{
    public void AfterPurchaseCheck(string id, string payload, Dictionary<string, string> extra)
    {
        StartCoroutine(Check(id, payload, extra));
    }

    private static IEnumerator Check(string id, string payload, Dictionary<string, string> extra)
    {
        PurchasableVirtualItem item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(id);
        string productId = ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId;
        string uuid = SessionInfo.Instance.GetPlayerId().Uuid;
        bool answered = false;
        bool paid = false;
#if IOS
        string receipt;
        extra.TryGetValue("receipt", out receipt);
        yield return LogStoreRequest.LogIOSPurchaseRequest(uuid, productId, receipt, response => {
            answered = response != null;
            paid = answered && response.Result == LogPurchaseResult.SUCCESS;
        });
#else
        string token;
        extra.TryGetValue("token", out token);
        yield return LogStoreRequest.LogGooglePlayPurchaseRequest(uuid, productId, token, response => {
            answered = response != null;
            paid = answered && response.Result == LogPurchaseResult.SUCCESS;
        });
#endif
        if (paid)
        {
            ShopDescription.ConsumeInternal(id, payload, item);
        }
        else if (answered)
        {
            // Rejected: the unchecked amount is taken back.
            item.Take(1);
            ShopDescription.OnFailPurchase(item, ShopDescription.ErrorReason.VerificationError);
        }
        else
        {
            ShopDescription.OnFailPurchase(item, ShopDescription.ErrorReason.NetworkError);
        }
    }

    // Special money products that were bought and verified are turned into money once the store is up.
    public static IEnumerator DelayedCheck(List<PurchasableVirtualItem> items)
    {
        while (!ShopDescription.IsInited())
        {
            yield return null;
        }
        foreach (PurchasableVirtualItem item in items)
        {
            for (int n = item.GetBalance(); n > 0; n--)
            {
                ShopDescription.ConsumeOne(item);
            }
        }
    }
}
