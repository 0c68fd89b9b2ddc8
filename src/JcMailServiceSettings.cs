using UnityEngine;

/// <summary>
/// Settings asset loaded from Resources/JCServices; missing asset gives an empty in-memory instance
/// with default values.
/// </summary>
public class JcMailServiceSettings : ScriptableObject
{
    private const string AssetName = "JcMailServiceSettings";
    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "JCServices";
    private static JcMailServiceSettings _instance;

    [Header("develop")]
    [SerializeField]
    private string developServerUrl;

    [SerializeField]
    private int developServerPort;

    [SerializeField]
    private string developServerHTTPUrl;

    [Header("production")]
    [SerializeField]
    private string productionServerUrl;

    [SerializeField]
    private int productionServerPort;

    [SerializeField]
    private string productionServerHTTPUrl;

    /// <summary>
    /// Placeholder value until set in the asset; decoding it as base64 in Init would throw.
    /// </summary>
    public string RSAB64PublicKey = "PUT_SERVICE_BASE64_PUBLIC_KEY";

    private static JcMailServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // The loaded or created instance is cached, so later edits to the asset on disk
                // are not seen until reload.
                _instance = Resources.Load($"{subSettingsFolder}/{AssetName}") as JcMailServiceSettings;

                if (_instance == null)
                {
                    // Created instances are not saved, so all server fields stay empty or zero.
                    _instance = CreateInstance<JcMailServiceSettings>();
                }
            }

            return _instance;
        }
    }

    public static string GetRSAB64PublicKey()
    {
        return Instance.RSAB64PublicKey;
    }

    public static string DevelopServerUrl
    {
        get { return Instance.developServerUrl; }
    }

    public static int DevelopServerPort
    {
        get { return Instance.developServerPort; }
    }

    public static string DevelopServerHTTPUrl
    {
        get { return Instance.developServerHTTPUrl; }
    }

    public static string ProductionServerUrl
    {
        get { return Instance.productionServerUrl; }
    }

    public static int ProductionServerPort
    {
        get { return Instance.productionServerPort; }
    }

    public static string ProductionServerHTTPUrl
    {
        get { return Instance.productionServerHTTPUrl; }
    }
}
