/*
 * Holds a loader callback's outcome: Data on success, ErrorMessage otherwise.
 */
namespace Soomla.Store {
    public class SoomlaStoreWebGlLoaderResultBase<T> {
        public T Data;

        public string ErrorMessage;
    }
}
