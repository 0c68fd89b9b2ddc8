namespace Soomla.Store {
    /// <summary>
    /// A paid item the web store has not handed out yet.
    /// </summary>
    public struct WebGlPurchasedItemInfo {
        public string productId;

        public string payload;
    }
}
