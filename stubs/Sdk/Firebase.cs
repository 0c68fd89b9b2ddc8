// Stand-in for the Firebase app and analytics SDK: dependencies are available, analytics calls are printed.
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase {
    /// <summary>
    /// Only two statuses exist here; the real SDK also reports cases such as missing or out-of-date
    /// Google Play services.
    /// </summary>
    public enum DependencyStatus {
        Available,
        UnavailableOther
    }

    public class FirebaseApp {
        // Nothing outside this process is needed here.
        public static DependencyStatus CheckDependencies() {
            // Always Available in this stub, while on Android the real SDK checks Google Play
            // services first.
            return DependencyStatus.Available;
        }

        public static Task FixDependenciesAsync() {
            return Task.FromResult(true);
        }
    }
}

namespace Firebase.Analytics {
    public class Parameter {
        public Parameter(string name, string value) {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public static class FirebaseAnalytics {
        public const string UserPropertySignUpMethod = "sign_up_method";

        private static bool collectionEnabled = true;

        private static void Print(string text) {
            if (collectionEnabled) {
                Debug.Log("FirebaseAnalytics " + text);
            }
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled) {
            collectionEnabled = enabled;
        }

        public static void SetUserProperty(string name, string property) {
            Print("user property " + name + "=" + property);
        }

        public static void SetUserId(string userId) {
            Print("user id " + userId);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) {
            Print("event " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters) {
            Print("event " + name + " " + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value).ToArray()));
        }
    }
}
