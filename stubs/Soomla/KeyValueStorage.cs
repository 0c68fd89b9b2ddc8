// Stand-in for Soomla's KeyValueStorage: plain string values kept in PlayerPrefs.
using UnityEngine;

namespace Soomla {
    public static class KeyValueStorage {
        private const string Prefix = "soomla.";

        public static string GetValue(string key) {
            return PlayerPrefs.HasKey(Prefix + key) ? PlayerPrefs.GetString(Prefix + key) : null;
        }

        public static void SetValue(string key, string val) {
            PlayerPrefs.SetString(Prefix + key, val);
            PlayerPrefs.Save();
        }

        public static void DeleteKeyValue(string key) {
            PlayerPrefs.DeleteKey(Prefix + key);
            PlayerPrefs.Save();
        }
    }
}
