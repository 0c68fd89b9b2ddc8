/*
 * Supplies the WebGL store server address, per-type loader delay times and a force-update length
 * from a settings asset in Resources. The static Instance loads the asset once, or creates an
 * empty one, and then runs Load. Load turns the serialized delay list into the dictionary that
 * GetDelaySecondsByDelayType reads.
 */
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// One inspector row that pairs a delay type with a duration in seconds.
/// </summary>
[System.Serializable]
public class WebGlDelaySecondsByType {
    public SoomlaStoreWebGlLoaderCircleUpdateDelay delayType;
    public float seconds;
}

public class WebGlServerSettings : ScriptableObject {
    private const string AssetName = "WebGlServerSettingss";

    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "WebGlServer";

    private static WebGlServerSettings _instance;
    [SerializeField]
    private string productionAddr;
    [SerializeField]
    private string testAddr;
    [SerializeField]
    private List<WebGlDelaySecondsByType> delaySecondsByTypeList;
    
    /// <summary>
    /// Built only by Load from the list and not serialized, so it exists only after the Instance
    /// getter has run Load.
    /// </summary>
    private Dictionary<SoomlaStoreWebGlLoaderCircleUpdateDelay, float> delaySecondsByTypeDict;
    [SerializeField]
    private float forceUpdateLengthSeconds;


    public string ServerAddr {
        get {
            return productionAddr;
        }
    }

    public static WebGlServerSettings Instance {
        get {
            if (_instance == null) {
                if (_instance == null) {
                    _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as WebGlServerSettings;
                    if (_instance == null) {
                        _instance = CreateInstance<WebGlServerSettings>();
                    }
                }
                _instance.Load();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when the type has no row in the list.
    /// </summary>
    public float GetDelaySecondsByDelayType(SoomlaStoreWebGlLoaderCircleUpdateDelay delayType) {
        return delaySecondsByTypeDict[delayType];
    }

    public float ForceUpdateLengthSeconds {
        get {
            // Reads the field from the shared Instance rather than from this object.
            return Instance.forceUpdateLengthSeconds;
        }
    }

    private void Load() {
        delaySecondsByTypeDict = new Dictionary<SoomlaStoreWebGlLoaderCircleUpdateDelay, float>();
        foreach (WebGlDelaySecondsByType entry in delaySecondsByTypeList) {
            // When a type appears twice, the first row wins and later rows are skipped.
            if (delaySecondsByTypeDict.ContainsKey(entry.delayType)) {
                continue;
            }
            delaySecondsByTypeDict.Add(entry.delayType, entry.seconds);
        }
    }
}
