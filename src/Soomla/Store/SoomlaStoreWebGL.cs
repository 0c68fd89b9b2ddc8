/*
 * Connects the store to a WebGL loader that does the network work. Init stores the loader and
 * starts its recurring load of purchased items not yet granted, and each one found is given to the
 * player and reported as a market purchase. A purchase asks the loader for a store URL, then
 * either opens it and reports the purchase as started, or reports it as cancelled with the error.
 * A refresh delegates to the loader and reports finished or failed. Init must run before any buy
 * or refresh, because both use the loader it stores.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using Soomla.Store.WebGLCustomImpl;
using UnityEngine;

namespace Soomla.Store {
    public class SoomlaStoreWebGL : SoomlaStore {
        private IStoreWebGlLoader _loader;
        private static SoomlaStoreWebGL _instance;

        public SoomlaStoreWebGL() {
        }

        public static void PushEventOnItemPurchaseStarted(PurchasableVirtualItem pvi) {
        }

        public void Init(IStoreWebGlLoader loader) {
            _loader = loader;
            _loader.StartCycleLoadingNotGrabbedItems(OnNotGrabbedItemLoaded);
            _instance = this;
        }

        protected override void _buyMarketItem(string productId, string payload) {
            // Switches the loader's update cycle to its short delay as the purchase begins.
            _loader.SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay.ShortDelay);
            _loader.GetStoreUrl(productId, payload, result => {
                OnGetStoreUrl(productId, payload, result);
            });
        }


        protected override void _refreshMarketItemsDetails() {
            _loader.RefreshMarketItemsDeatils(OnMarketItemsDetailsLoaded);
            // Only the start is reported here; the outcome is reported through
            // OnMarketItemsDetailsLoaded.
            StoreEvents.Instance.onMarketItemsRefreshStarted("Started loading market items details");
        }

        private void OnMarketItemsDetailsLoaded(IEnumerable<MarketItem> marketItems) {
            // A null sequence means the load failed; an empty one still counts as finished, with
            // no items.
            if (marketItems == null) {
                StoreEvents.Instance.onMarketItemsRefreshFailed("{\"className\":\"Failed load market items details\"}");
            }
            else {
                StoreEvents.Instance.onMarketItemsRefreshFinished(marketItems.ToList());
            }
        }

        private void OnNotGrabbedItemLoaded(SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo> result) {
            // Null results and results carrying an error message are dropped and raise no event.
            if (result == null) return;
            if (string.IsNullOrEmpty(result.ErrorMessage)) {
                var pvi = StoreInfo.GetPurchasableItemWithProductId(result.Data.productId);

                var msg = new SoomlaStoreWebGlMessage() {
                    itemId = pvi.ID,
                    payload = result.Data.payload
                };

                // Grants one unit of the item, then reports the purchase with its id and payload
                // as JSON.
                pvi.Give(1);
                StoreEvents.Instance.onMarketPurchase(JsonUtility.ToJson(msg));
            }
        }

        private void OnGetStoreUrl(string productId, string payload, SoomlaStoreWebGlLoaderResultBase<string> result) {
            PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(productId);
            var msg = new SoomlaStoreWebGlMessage() {
                itemId = pvi.ItemId,
                payload = payload
            };

            // An empty error message means success, and Data holds the URL to open.
            if (string.IsNullOrEmpty(result.ErrorMessage)) {
                OpenPaidUrl(result.Data);
                StoreEvents.Instance.onMarketPurchaseStarted(JsonUtility.ToJson(msg));
            }
            else {
                // The error text goes into the cancel event's message field.
                msg.message = result.ErrorMessage;
                StoreEvents.Instance.onMarketPurchaseCancelled(JsonUtility.ToJson(msg));
            }
        }

        private void OpenPaidUrl(string url) {
            _loader.OpenUrl(url);
        }
    }
}
