// Stand-in for the Facebook SDK (Facebook.Unity): never logged in; app events are printed once FB.Init has run.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
    public static class FB {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Always false here, while the real SDK reports true once a login has left a current
        /// access token.
        /// </summary>
        public static bool IsLoggedIn {
            get { return false; }
        }

        public static void Init(Action onInitComplete = null) {
            IsInitialized = true;
            if (onInitComplete != null) {
                onInitComplete();
            }
        }

        private static void CheckInitialized() {
            if (!IsInitialized) {
                throw new InvalidOperationException("FB.Init() has not been called");
            }
        }

        public static void ActivateApp() {
            CheckInitialized();
            Debug.Log("FB activate app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
            CheckInitialized();
            Debug.Log("FB app event " + logEvent + " " + valueToSum + " " + Describe(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) {
            CheckInitialized();
            Debug.Log("FB purchase " + logPurchase + " " + currency + " " + Describe(parameters));
        }

        private static string Describe(Dictionary<string, object> parameters) {
            return parameters == null ? string.Empty : string.Join("; ", parameters.Select(p => p.Key + "=" + p.Value).ToArray());
        }
    }
}
