/*
 * Provides the service endpoints and the base64 public key from a ScriptableObject asset in
 * Resources. Every static accessor goes through Instance, which loads the asset once from
 * "JCServices/JcSaveServiceSettings" and caches it. The fields are set in the inspector, grouped
 * under develop and production headers.
 */
using UnityEngine;

public class JcSaveServiceSettings : ScriptableObject
{
    private const string AssetName = "JcSaveServiceSettings";

    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "JCServices";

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
    /// Base64 certificate data that the managers decode with Convert.FromBase64String; the
    /// initializer is only what a new asset starts with.
    /// </summary>
    public string RSAB64PublicKey = "PUT_SERVICE_BASE64_PUBLIC_KEY";

    static JcSaveServiceSettings _instance;

    private static JcSaveServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // The path is the subfolder and the asset name without an extension, the form
                // Resources.Load expects.
                _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as JcSaveServiceSettings;
                // If no asset is found, an empty instance is created and cached: url fields are
                // null, ports are 0 and the key keeps its initializer. Resources is then not
                // searched again.
                if (_instance == null)
                {
                    _instance = ScriptableObject.CreateInstance<JcSaveServiceSettings>();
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
        get
        {
            return Instance.developServerUrl;
        }
    }

    public static int DevelopServerPort
    {
        get
        {
            return Instance.developServerPort;
        }
    }

    public static string DevelopServerHTTPUrl
    {
        get
        {
            return Instance.developServerHTTPUrl;
        }
    }

    public static string ProductionServerUrl
    {
        get
        {
            return Instance.productionServerUrl;
        }
    }

    public static int ProductionServerPort
    {
        get
        {
            return Instance.productionServerPort;
        }
    }

    public static string ProductionServerHTTPUrl
    {
        get
        {
            return Instance.productionServerHTTPUrl;
        }
    }
}
