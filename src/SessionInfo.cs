/*
 * A lazily created singleton. The support address and port come from the ServerStandIn JSON
 * through FromJsonOverwrite, which fills the serialized fields by their names supportAddr and
 * supportPort. The player's id, name and social id are read from the helper classes at each call.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// The logged-in player as the game's services know them, and the support channel's address.
/// </summary>
public class SessionInfo
{
    [SerializeField]
    string supportAddr;
    [SerializeField]
    int supportPort;

    static SessionInfo _instance;

    public static SessionInfo Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SessionInfo();
                TextAsset asset = Resources.Load<TextAsset>("ServerStandIn");
                // Without the asset the fields keep their defaults, a null address and port 0.
                if (asset != null)
                    JsonUtility.FromJsonOverwrite(asset.text, _instance);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Null until the player is logged in.
    /// </summary>
    public static SessionInfo SafeInstance
    {
        // Checks the connection on every access, so a logout makes it null again.
        get { return JcConnectionHelper.IsConnected() ? Instance : null; }
    }

    public string ServiceAddr
    {
        get { return supportAddr; }
    }

    public int ServicePort
    {
        get { return supportPort; }
    }

    public PlayerId GetPlayerId()
    {
        PlayerId id = new PlayerId();
        id.Uuid = JcConnectionHelper.JcUUID;
        id.Name = JcConnectionHelper.NickName;
        return id;
    }

    public string SocialId()
    {
        // Unity's bool check gives an empty string when SocialHelper.instance is missing or
        // destroyed.
        return SocialHelper.instance ? SocialHelper.instance.userId : string.Empty;
    }
}
