using System;
using System.Collections.Generic;

namespace Soomla.Store {
    /// <summary>
    /// What SoomlaStoreWebGL asks of the game's web store: paid items, purchase links and prices.
    /// </summary>
    public interface IStoreWebGlLoader {
        void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult);

        void SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay);

        void GetStoreUrl(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult);

        void RefreshMarketItemsDeatils(Action<IEnumerable<MarketItem>> onResult);

        void OpenUrl(string url);
    }
}
