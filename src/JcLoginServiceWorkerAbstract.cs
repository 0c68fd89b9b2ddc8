/*
 * Base MonoBehaviour that keeps the login session state (connection flag, access token, UUID,
 * nickname) and the shared timings in milliseconds.
 */
using System;
using UnityEngine;

public abstract class JcLoginServiceWorkerAbstract : MonoBehaviour {
    protected bool _isConnected;
    protected const int CustomTimeOut = 15000;
    protected const int PingSleepTimeMs = 2500;
    protected const int DelayForServerInitMs = 50;
    protected string _accessToken;
    protected string _userUUID;
    public static JcDisconnectEvent OnDisconnect = new JcDisconnectEvent();
    private string __userNickName;
    public event Action<string> OnNickNameChanged;

    protected string _userNickName
    {
        get { return __userNickName; }
        set
        {
            // The value is stored before listeners run, and every assignment raises the event,
            // including null or an unchanged name.
            __userNickName = value;
            OnNickNameChanged?.SafetyInvoke(value);
        }
    }


    protected bool _isConnectedBeforeFocusLost;
}
