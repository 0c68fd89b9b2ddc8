// Stand-in for the GameKit platform SDK (sign-in, device info): signed out unless the host or a test signs a user in.
using System;
using System.IO;

namespace NorviDexSdk {
    public class Account {
        public string account_id;
        public string name;
    }

    public static class GameKit {
        private static bool inited;
        private static Account deviceUser;
        private static Account currentUser;

        // The kind of device this runs on, as the platform reports it; a host or test may set it.
        public static string DeviceType = "consumer";

        // Host/test hook: the user whose account is on this device; Login signs it in.
        public static void SetDeviceUser(string accountId, string name) {
            deviceUser = new Account { account_id = accountId, name = name };
        }

        public static bool Init(string dataPath, string appId, string appKey) {
            inited = !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appKey) && Directory.Exists(dataPath);
            return inited;
        }

        private static void CheckInited() {
            if (!inited) {
                throw new InvalidOperationException("GameKit is not initialised");
            }
        }

        public static void Login() {
            CheckInited();
            currentUser = deviceUser;
        }

        public static Account GetCurrentUser() {
            CheckInited();
            if (currentUser == null) {
                throw new InvalidOperationException("No user is logged in");
            }
            return currentUser;
        }

        public static string GetDeviceType() {
            CheckInited();
            return DeviceType;
        }

        public static void Shutdown() {
            inited = false;
            currentUser = null;
        }
    }
}
