/*
 * Fields that JsonUtility serializes into the JSON sent with purchase events.
 */
namespace Soomla.Store.WebGLCustomImpl {
    public class SoomlaStoreWebGlMessage {
        public string itemId;
        public string message;
        public string payload;
    }
}
