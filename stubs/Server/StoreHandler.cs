// Stand-in for the game's server: the store service (market items from the settings, purchase URLs, waited purchases, purchase logs); nothing is paid unless MarkPaid says so.
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.store;

namespace ServerStandIn
{
    public class StoreHandler : StoreService.Iface
    {
        class Purchase
        {
            public string Id, Uuid, ItemId, Payload;
            public bool Paid, Delivered, Checked;
        }

        readonly ServerSettings settings;
        readonly List<Purchase> purchases = new List<Purchase>();
        readonly List<string> paidReceipts = new List<string>();  // "uuid/productId" marked paid for a purchase log

        public StoreHandler(ServerSettings settings)
        {
            this.settings = settings;
        }

        // The purchase page, served on the store's port.
        public string PayUrl { get { return new Uri(new Uri(settings.storeUrl), "/pay").ToString(); } }

        public WebGlStoreGetPurchaseUrlResponse getWebGlPurchaseUrl(WebGlStoreGetPurchaseUrlRequest request)
        {
            lock (this)
            {
                if (string.IsNullOrEmpty(request.UserUUID) || !settings.marketItems.Exists(i => i.ProductId == request.ItemStoreId))
                    return new WebGlStoreGetPurchaseUrlResponse { Status = WebGlStoreStatus.FAIL };
                Purchase purchase = new Purchase { Id = Guid.NewGuid().ToString("N"), Uuid = request.UserUUID, ItemId = request.ItemStoreId, Payload = request.Payload };
                purchases.Add(purchase);
                return new WebGlStoreGetPurchaseUrlResponse { Status = WebGlStoreStatus.SUCCESS, PurchaseUrl = PayUrl + "?id=" + purchase.Id };
            }
        }

        // Paid purchases not handed over yet; each is handed over once.
        public WebGlStoreGetWaitedPurchasesResponse getWebGlWaitedPurchases(WebGlStoreGetWaitedPurchasesRequest request)
        {
            lock (this)
            {
                List<WebGlStoreItemInfoWithStatus> items = new List<WebGlStoreItemInfoWithStatus>();
                foreach (Purchase p in purchases)
                {
                    if (p.Uuid != request.UserUUID || !p.Paid || p.Delivered) continue;
                    p.Delivered = true;
                    items.Add(new WebGlStoreItemInfoWithStatus { Status = WebGlStoreStatus.SUCCESS, ItemStoreInfo = new WebGlStoreItemInfo { ItemStoreId = p.ItemId }, Payload = p.Payload });
                }
                return new WebGlStoreGetWaitedPurchasesResponse { Status = WebGlStoreStatus.SUCCESS, ItemsStoreInfoList = items };
            }
        }

        public WebGlStoreMarketGetItemListResponse getWebGlMarketItemList(WebGlStoreMarketGetItemListRequest request)
        {
            return new WebGlStoreMarketGetItemListResponse { Status = WebGlStoreStatus.SUCCESS, MarketItemList = settings.marketItems };
        }

        public LogGooglePlayPurchaseResponse logGooglePlayPurchase(LogGooglePlayPurchaseRequest request)
        {
            return new LogGooglePlayPurchaseResponse { Result = Check(request.Uuid, request.ProductId) };
        }

        public LogIOSPurchaseResponse logIOSPurchase(LogIOSPurchaseRequest request)
        {
            return new LogIOSPurchaseResponse { Result = Check(request.Uuid, request.ProductId) };
        }

        public LogGameKitPurchaseResponse logGameKitPurchase(LogGameKitPurchaseRequest request)
        {
            return new LogGameKitPurchaseResponse { Result = Check(request.Uuid, request.ProductId) };
        }

        // No store here can take money: a receipt is valid only when marked paid, or for a web purchase paid
        // and handed over; each once.
        LogPurchaseResult Check(string uuid, string productId)
        {
            lock (this)
            {
                Purchase web = purchases.Find(p => p.Uuid == uuid && p.ItemId == productId && p.Delivered && !p.Checked);
                if (web != null) web.Checked = true;
                return web != null || paidReceipts.Remove(uuid + "/" + productId) ? LogPurchaseResult.SUCCESS : LogPurchaseResult.FAIL;
            }
        }

        // Marks the user's oldest unpaid purchase of that item paid, or else one app-store receipt of it valid.
        public void MarkPaid(string uuid, string productId)
        {
            lock (this)
            {
                Purchase purchase = purchases.Find(p => p.Uuid == uuid && p.ItemId == productId && !p.Paid);
                if (purchase != null) purchase.Paid = true;
                else paidReceipts.Add(uuid + "/" + productId);
            }
        }

        public string PayPage(string id)
        {
            lock (this)
            {
                Purchase purchase = purchases.Find(p => p.Id == id);
                if (purchase == null) return "unknown purchase";
                return "purchase " + purchase.Id + " of " + purchase.ItemId + ": " + (purchase.Paid ? "paid" : "not paid; this machine takes no payments");
            }
        }
    }
}
