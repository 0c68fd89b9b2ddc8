// Stand-in for Soomla's StoreEvents: the back-ends' JSON messages turned into the C# events the game listens to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store {
    public class StoreEvents {
        public static readonly StoreEvents Instance = new StoreEvents();

        public static event Action OnSoomlaStoreInitialized = delegate { };
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static event Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
        public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
        public static event Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
        public static event Action OnMarketItemsRefreshStarted = delegate { };
        public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
        public static event Action<string> OnMarketItemsRefreshFailed = delegate { };

        [Serializable]
        private class Message {
            public string itemId;
            public string payload;
            public string message;
        }

        internal static string ToJson(string itemId, string payload, string message) {
            return JsonUtility.ToJson(new Message { itemId = itemId, payload = payload, message = message });
        }

        private static PurchasableVirtualItem ItemOf(Message msg) {
            return (PurchasableVirtualItem) StoreInfo.GetItemByItemId(msg.itemId);
        }

        public void onMarketPurchaseStarted(string message) {
            OnMarketPurchaseStarted(ItemOf(JsonUtility.FromJson<Message>(message)));
        }

        public void onMarketPurchase(string message) {
            var msg = JsonUtility.FromJson<Message>(message);
            // The extra-info dictionary is always empty in this stub; Soomla fills it from the
            // extra fields of the purchase message.
            OnMarketPurchase(ItemOf(msg), msg.payload, new Dictionary<string, string>());
        }

        public void onMarketPurchaseCancelled(string message) {
            OnMarketPurchaseCancelled(ItemOf(JsonUtility.FromJson<Message>(message)));
        }

        public void onMarketItemsRefreshStarted(string message) {
            OnMarketItemsRefreshStarted();
        }

        // The refreshed details replace those of the store's items with the same product id.
        public void onMarketItemsRefreshFinished(List<MarketItem> marketItems) {
            foreach (MarketItem mi in marketItems) {
                foreach (MarketItem own in StoreInfo.MarketItems.Where(m => m.ProductId == mi.ProductId && m != mi)) {
                    own.Price = mi.Price;
                    own.MarketPriceAndCurrency = mi.MarketPriceAndCurrency;
                    own.MarketTitle = mi.MarketTitle;
                    own.MarketDescription = mi.MarketDescription;
                    own.MarketCurrencyCode = mi.MarketCurrencyCode;
                    own.MarketPriceMicros = mi.MarketPriceMicros;
                }
            }
            OnMarketItemsRefreshFinished(marketItems);
        }

        public void onMarketItemsRefreshFailed(string message) {
            OnMarketItemsRefreshFailed(message);
        }

        internal static void RaiseSoomlaStoreInitialized() {
            OnSoomlaStoreInitialized();
        }

        internal static void RaiseItemPurchased(PurchasableVirtualItem item, string payload) {
            OnItemPurchased(item, payload);
        }

        internal static void RaiseBalanceChanged(VirtualItem item, int balance, int amountAdded) {
            if (item is VirtualCurrency) {
                OnCurrencyBalanceChanged((VirtualCurrency) item, balance, amountAdded);
            }
            else if (item is VirtualGood) {
                OnGoodBalanceChanged((VirtualGood) item, balance, amountAdded);
            }
        }
    }
}
