/*
 * Holds the develop and production login server URLs, ports, client versions and HTTP URLs as
 * serialized fields of a ScriptableObject asset, and exposes each through a static read-only
 * property. Every property reads through one cached instance that is loaded on first access, so no
 * setup call is needed before reading.
 */
using UnityEngine;

public class JcLoginServiceSettings : ScriptableObject
{
    private const string AssetName = "JcLoginServiceSettings";
    private const string subSettingsFolder = "JCServices";
    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private static JcLoginServiceSettings _instance;

    [Header("develop"), SerializeField]
    private string developServerUrl;

    [SerializeField]
    private int developServerPort;

    [SerializeField]
    private int developClientVersion;
    
    [SerializeField] 
    private string developServerHTTPUrl;

    [Header("production"), SerializeField]
    private string productionServerUrl;

    [SerializeField]
    private int productionServerPort;

    [SerializeField]
    private int productionClientVersion;
    
    [SerializeField] 
    private string productionServerHTTPUrl;




    private static JcLoginServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // The asset is looked up under Resources at the folder and asset name joined with
                // a slash, and it is found only if it sits at that path.
                _instance = Resources.Load(subSettingsFolder + "/" + AssetName) as JcLoginServiceSettings;
                if (_instance==null)
                {
                    // When no asset is found, an empty in-memory instance is used and cached, so
                    // every property returns null strings and zero numbers, and the load is not
                    // tried again.
                    _instance = CreateInstance<JcLoginServiceSettings>();
                }
            }
            return _instance;
        }
    }

    public static string DevelopServerUrl { get { return Instance.developServerUrl; } }
    public static int DevelopServerPort { get { return Instance.developServerPort; } }
    /// <summary>
    /// Unlike ProductionClientVersion, this widens the int field to long, so callers that need an
    /// int must cast it.
    /// </summary>
    public static long DevelopClientVersion { get { return Instance.developClientVersion; } }
    public static string DevelopServerHTTPUrl { get { return Instance.developServerHTTPUrl; } }

    public static string ProductionServerUrl { get { return Instance.productionServerUrl; } }
    public static int ProductionServerPort { get { return Instance.productionServerPort; } }
    public static int ProductionClientVersion { get { return Instance.productionClientVersion; } }
    public static string ProductionServerHTTPUrl { get { return Instance.productionServerHTTPUrl; } }
}
