namespace Soomla.Store {
    /// <summary>
    /// How long the loader waits between two polls for paid items; the seconds are in WebGlServerSettings.
    /// </summary>
    public enum SoomlaStoreWebGlLoaderCircleUpdateDelay {
        LongDelay,
        ShortDelay,
        ImmediateDelay
    }
}
