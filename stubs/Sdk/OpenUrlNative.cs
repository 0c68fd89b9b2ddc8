// Stand-in for the open-URL-in-new-tab WebGL plugin: hands the URL to Application.OpenURL.
using UnityEngine;

namespace Urlnative {
    public static class OpenUrlNative {
        public static void OpenUrlNativeInNewTab(string url) {
            Application.OpenURL(url);
        }
    }
}
