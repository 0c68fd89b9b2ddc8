// Stand-in for Soomla's SoomlaStore, StoreInfo and IStoreAssets: the catalogue from the assets; market purchases answer unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store {
    public interface IStoreAssets {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class JcPurchaseValidationAndroidRequest {
        public string productId;
        public string token;
    }

    public class JcPurchaseValidationItunesRequest {
        public string productId;
        public string receiptData;
    }

    public static class StoreInfo {
        private static Dictionary<string, VirtualItem> itemsById = new Dictionary<string, VirtualItem>();
        private static Dictionary<string, PurchasableVirtualItem> itemsByProductId = new Dictionary<string, PurchasableVirtualItem>();

        internal static void SetStoreAssets(IStoreAssets assets) {
            itemsById.Clear();
            itemsByProductId.Clear();
            IEnumerable<VirtualItem> all = assets.GetCurrencies().Cast<VirtualItem>()
                .Concat(assets.GetGoods()).Concat(assets.GetCurrencyPacks());
            foreach (VirtualItem item in all) {
                itemsById[item.ID] = item;
                var pvi = item as PurchasableVirtualItem;
                var pwm = pvi != null ? pvi.PurchaseType as PurchaseWithMarket : null;
                if (pwm != null) {
                    itemsByProductId[pwm.MarketItem.ProductId] = pvi;
                }
            }
        }

        internal static IEnumerable<MarketItem> MarketItems {
            get {
                return itemsById.Values.OfType<PurchasableVirtualItem>().Select(pvi => pvi.PurchaseType)
                    .OfType<PurchaseWithMarket>().Select(pwm => pwm.MarketItem);
            }
        }

        public static VirtualItem GetItemByItemId(string itemId) {
            VirtualItem item;
            if (itemId == null || !itemsById.TryGetValue(itemId, out item)) {
                throw new VirtualItemNotFoundException("itemId", itemId);
            }
            return item;
        }

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId) {
            PurchasableVirtualItem item;
            if (productId == null || !itemsByProductId.TryGetValue(productId, out item)) {
                throw new VirtualItemNotFoundException("productId", productId);
            }
            return item;
        }
    }

    public class SoomlaStore {
        private static SoomlaStore instance;
        private static HashSet<string> paidProducts = new HashSet<string>();

        public static event Action<JcPurchaseValidationAndroidRequest> OnAndroidPurchaseValidated = delegate { };
        public static event Action<JcPurchaseValidationItunesRequest> OnItunesPurchaseValidated = delegate { };

        // A platform back-end the game makes (SoomlaStoreWebGL) takes over from the default one.
        public SoomlaStore() {
            instance = this;
        }

        private static SoomlaStore Instance {
            get { return instance ?? new SoomlaStore(); }
        }

        public static bool Initialized { get; private set; }

        public static bool Initialize(IStoreAssets storeAssets, string deviceId = null) {
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            StoreEvents.RaiseSoomlaStoreInitialized();
            return true;
        }

        public static void BuyMarketItem(string productId, string payload) {
            Instance._buyMarketItem(productId, payload);
        }

        public static void RefreshMarketItemsDetails() {
            Instance._refreshMarketItemsDetails();
        }

        // No billing service runs on this platform.
        public static void StartIabServiceInBg() {
        }

        public static void StopIabServiceInBg() {
        }

        // Test hook: the next market purchase of this product is paid.
        public static void TestMarkPaid(string productId) {
            paidProducts.Add(productId);
        }

        // The default back-end has no market: a purchase is cancelled unless a test marked it paid.
        protected virtual void _buyMarketItem(string productId, string payload) {
            PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(productId);
            string json = StoreEvents.ToJson(pvi.ItemId, payload, null);
            StoreEvents.Instance.onMarketPurchaseStarted(json);
            if (paidProducts.Remove(productId)) {
                pvi.Give(1);
                StoreEvents.Instance.onMarketPurchase(json);
            }
            else {
                StoreEvents.Instance.onMarketPurchaseCancelled(StoreEvents.ToJson(pvi.ItemId, payload, "not paid"));
            }
        }

        // The details are the prices the assets give.
        protected virtual void _refreshMarketItemsDetails() {
            StoreEvents.Instance.onMarketItemsRefreshStarted("Started loading market items details");
            StoreEvents.Instance.onMarketItemsRefreshFinished(StoreInfo.MarketItems.ToList());
        }
    }
}
