/*
 * Supplies the log store server address from a settings asset loaded from Resources and caches it
 * in a static field.
 */
using UnityEngine;

public class LogStoreSettings : ScriptableObject {
    private const string AssetName = "LogStoreServerSettingss";

    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "LogStoreServer";

    private static LogStoreSettings _instance;
    [SerializeField]
    private string productionAddr;
    [SerializeField]
    private string testAddr;

    /// <summary>
    /// Always returns productionAddr.
    /// </summary>
    public string ServerAddr {
        get {
            return productionAddr;
        }
    }

    /// <summary>
    /// On first use, loads LogStoreServer/LogStoreServerSettingss from Resources. If no such asset
    /// exists, a new in-memory instance is created instead, and later calls return the cached one.
    /// </summary>
    public static LogStoreSettings Instance {
        get {
            if (_instance == null) {
                if (_instance == null) {
                    _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as LogStoreSettings;
                    if (_instance == null) {
                        _instance = CreateInstance<LogStoreSettings>();
                    }
                }
                _instance.Load();
            }
            return _instance;
        }
    }

    private void Load() {
    }

}
