using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using com.selsario.services;

public class JcLoginServiceWorker : JcLoginServiceWorkerAbstract
{
    private class CancelationToken
    {
        private static int _numberBySession = 0;
        public int Number { get; private set; }
        public bool IsActive { get; private set; }

        public CancelationToken()
        {
            if (_numberBySession == Int32.MaxValue) _numberBySession = 0;
            Number = _numberBySession++;
            IsActive = true;
        }

        public void Cancel()
        {
            IsActive = false;
        }
    }

    protected static JcLoginServiceWorker _instance;
    private DateTime _lastPingTime;
    private static bool _forceStopPing;

#pragma warning disable 67
    public static event Action OnLoginConfirmedByPing;
    public static event Action OnBannedByPing;
#pragma warning restore 67
    private static bool _isPing = false;
    private static readonly List<CancelationToken> _cancelationTokens = new List<CancelationToken>();


    private static JcLoginServiceWorker Instance
    {
        get
        {
            Init();
            return _instance;
        }
    }

    public static bool IsConnected
    {
        get { return Instance._isConnected && _isPing; }
        private set { Instance._isConnected = value; }
    }

    public static string GetAccessToken()
    {
        return Instance._accessToken;
    }

    public static string GetUUID()
    {
        return Instance._userUUID;
    }

    public static string GetUserNickname()
    {
        if (Instance == null)
            return null;

        return IsConnected ? Instance._userNickName : null;
    }

    public static void Init()
    {
        if (_instance == null)
        {
            var go = new GameObject("JcLoginServiceWorker");
            go.transform.SetParent(JcServiceContainer.GameObject.transform);
            _instance = go.AddComponent<JcLoginServiceWorker>();
        }

        JcLoginServiceManager.Init();
    }

    public static void AddNickNameChangedListener(Action<string> onChanged)
    {
        Instance.OnNickNameChanged += onChanged;
    }


    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (_isConnectedBeforeFocusLost)
            {
                if (IsConnected)
                {
                    Debug.LogWarning("JcLoginServiceWorker is connected after focus return");
                }
                else
                {
                    Debug.LogWarning("JcLoginServiceWorker is disconnected after focus return");
                    Disconnect(true, true);
                }
            }
        }
        else
        {
            if (Instance == null)
            {
                _isConnectedBeforeFocusLost = false;
            }
            else
            {
                _isConnectedBeforeFocusLost = Instance._isConnected;
            }
        }
    }

    public static string ConfirmedLoginForUse { get; private set; }


    public static IEnumerator Login(string login, string password, Action<LoginServiceResult> onLoginResult)
    {
        if (Instance == null)
            throw new NullReferenceException("Worker is not inited");

        bool loading = true;
        Disconnect(true, false);
        LoginServiceResponse result = null;
        JcLoginServiceManager.InitSocket();
        var thread = new Thread(() =>
        {
            Thread.Sleep(10);
            result = JcLoginServiceManager.Login(login, password);
            if (result != null)
                JcConnectionHelper.InGamePopup = result.InGamePopup;
            if (result != null && result.LoginResult == LoginServiceResult.UseConfirmedLogin)
            {
                ConfirmedLoginForUse = result.ConfirmedLogin;
            }

            if (result != null && result.LoginResult == LoginServiceResult.BANNED)
            {
                if (result.BanInfo != null)
                    JcConnectionHelper.BanInfo = result.BanInfo;
                else
                    JcConnectionHelper.BanInfo = null;
            }
            if (result != null && result.LoginResult == LoginServiceResult.Success)
            {
                Instance._accessToken = result.AccessToken;
                Instance._userUUID = result.UUID;
                Instance._userNickName = result.NickName;

                #if UNITY_XBOX
                    Debug.LogError("User successfully logged");
                #else
                    Thread.Sleep(DelayForServerInitMs);
                #endif
                Instance.StartPingAsync();
                Instance._isConnected = true;
            }
            else
            {
                Instance._isConnected = false;
            }

            loading = false;
        });

        thread.Start();

        var timeOutThread = new Thread(() =>
        {
            Thread.Sleep(CustomTimeOut);
            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: Login timeout");
                thread.Abort();
            }
            else
                return;

            result = new LoginServiceResponse { LoginResult = LoginServiceResult.ConnectionError };
            loading = false;
        });
        timeOutThread.Start();

        while (loading)
            yield return null;

        if (timeOutThread.IsAlive)
            timeOutThread.Abort();

        onLoginResult?.Invoke(result?.LoginResult ?? LoginServiceResult.Fail);
    }

    public static IEnumerator Registration(string login, string password, string nickName, Action<LoginServiceResult> onLoginResult)
    {
        if (Instance == null)
            throw new NullReferenceException("Worker is not inited");

        bool loading = true;
        Disconnect(true, false);
        LoginServiceResponse result = null;
        JcLoginServiceManager.InitSocket();
        var thread = new Thread(() =>
        {
            result = JcLoginServiceManager.Registration(login, password, nickName);
            if (result != null && result.LoginResult == LoginServiceResult.Success)
            {
                Instance._accessToken = result.AccessToken;
                Instance._userUUID = result.UUID;
                Instance._userNickName = result.NickName;
                #if UNITY_XBOX
                    Debug.LogError("User successfully logged");
                #else
                    Thread.Sleep(DelayForServerInitMs);
                #endif
                Instance.StartPingAsync();
                Instance._isConnected = true;

            }
            else
            {
                Instance._isConnected = false;
            }

            loading = false;
        });

        thread.Start();

        var timeOutThread = new Thread(() =>
        {
            Thread.Sleep(CustomTimeOut);
            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: Registration timeout");
                thread.Abort();
            }
            else
                return;

            result = new LoginServiceResponse { LoginResult = LoginServiceResult.ConnectionError };
            loading = false;
        });
        timeOutThread.Start();

        while (loading)
            yield return null;

        if (timeOutThread.IsAlive)
            timeOutThread.Abort();

        onLoginResult?.Invoke(result?.LoginResult ?? LoginServiceResult.Fail);
    }


    public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
    {
        if (Instance == null)
            throw new NullReferenceException("Worker is not inited");

        bool loading = true;
        LoginServiceResponse result = null;
        var thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ReserveUserName(login, password);

            loading = false;
        });

        thread.Start();

        var timeOutThread = new Thread(() =>
        {
            Thread.Sleep(CustomTimeOut);
            if (thread.IsAlive && loading)
            {
                thread.Abort();
            }
            else
                return;

            result = new LoginServiceResponse { LoginResult = LoginServiceResult.ConnectionError };
            loading = false;
        });
        timeOutThread.Start();

        while (loading)
            yield return null;

        if (timeOutThread.IsAlive)
            timeOutThread.Abort();

        onReserveResult?.Invoke(result?.LoginResult ?? LoginServiceResult.Fail);
    }



    public static IEnumerator ReleaseUserName(string login, string password, Action<LoginServiceResult> onReleaseResult)
    {
        if (Instance == null)
            throw new NullReferenceException("Worker is not inited");

        bool loading = true;
        LoginServiceResponse result = null;
        var thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ReleaseUserName(login, password);

            loading = false;
        });

        thread.Start();

        var timeOutThread = new Thread(() =>
        {
            Thread.Sleep(CustomTimeOut);
            if (thread.IsAlive && loading)
            {
                thread.Abort();
            }
            else
                return;

            result = new LoginServiceResponse { LoginResult = LoginServiceResult.ConnectionError };
            loading = false;
        });
        timeOutThread.Start();

        while (loading)
            yield return null;

        if (timeOutThread.IsAlive)
            timeOutThread.Abort();

        onReleaseResult?.Invoke(result?.LoginResult ?? LoginServiceResult.Fail);
    }


    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPassword, string nickName, Action<LoginServiceResult> onChangeResult)
    {
        if (Instance == null)
            throw new NullReferenceException("Worker is not inited");

        bool loading = true;
        LoginServiceResponse result = null;
        var thread = new Thread(() =>
        {
            result = JcLoginServiceManager.ChangeUserNameOrPassword(newLogin, newPassword, lastPassword, nickName, GetAccessToken());
            if (result.LoginResult == LoginServiceResult.Success)
            {
                Instance._userNickName = result.NickName;
            }

            loading = false;
        });

        thread.Start();

        var timeOutThread = new Thread(() =>
        {
            Thread.Sleep(CustomTimeOut);
            if (thread.IsAlive && loading)
            {
                Debug.LogError("Obvato login: ChangeUserNameOrPassword timeout");
                thread.Abort();
            }
            else
                return;

            result = new LoginServiceResponse { LoginResult = LoginServiceResult.ConnectionError };
            loading = false;
        });
        timeOutThread.Start();

        while (loading)
            yield return null;

        if (timeOutThread.IsAlive)
            timeOutThread.Abort();

        onChangeResult?.Invoke(result?.LoginResult ?? LoginServiceResult.Fail);
    }

    private void StartPingAsync()
    {
        if (_isPing)
            StopAllPingThreads();

        _isPing = true;

        // The token is listed before the work is queued, so a stop that comes first cancels it too.
        var cancelationToken = new CancelationToken();
        lock (_cancelationTokens)
        {
            _cancelationTokens.Add(cancelationToken);
        }
        ThreadPool.QueueUserWorkItem((threadContext) =>
        {
            PingV2(cancelationToken);
        });
    }



    private void PingV2(CancelationToken cancelationToken)
    {
        PingResponse response = null;
        _forceStopPing = false;
        do
        {
            try
            {
                Thread.Sleep(PingSleepTimeMs);
                if (cancelationToken.IsActive == false) break;
                if (Instance == null)
                    throw new NullReferenceException("Worker is not inited");

                response = JcLoginServiceManager.PingV2();
                _lastPingTime = DateTime.Now;
                if (response != null && response.Result == PingResult.USE_CONFIRM_LOGIN)
                {
                    string confirmedLogin = response.ConfirmedLogin;
                    string confirmedNickName = response.ConfirmedNickName;
                    string confirmedPassword = JcConnectionHelper.JcLogin.TryGetPasswordFromWaitToConfirmLogin(confirmedLogin);
                    
                    if (!String.IsNullOrEmpty(confirmedPassword))
                    {
                        _instance._userNickName = confirmedNickName;
                        JcConnectionHelper.JcLogin.Login = confirmedLogin;
                        JcConnectionHelper.JcLogin.Password = confirmedPassword;
                        response.Result = PingResult.SUCCESS;
                        OnLoginConfirmedByPing?.SafetyInvoke();
                    }
                }
                if (response != null && response.Result == PingResult.BANNED)
                {
                    if (response.BanInfo != null)
                        JcConnectionHelper.BanInfo = response.BanInfo;
                    else
                        JcConnectionHelper.BanInfo = null;
                    OnBannedByPing?.SafetyInvoke();
                }
                if (response == null || response.Result != PingResult.SUCCESS)
                {
                    IsConnected = false;
                    Disconnect();
                    Debug.LogError("Ping service return error " + response?.Result);
                }
                else
                {
                    IsConnected = true;
                }                
            }
            catch (Exception e)
            {
                Debug.LogError("Can't ping service " + e.Message);
                response = null;
                Disconnect();
            }
        } while (cancelationToken.IsActive && !_forceStopPing && response != null && response.Result == PingResult.SUCCESS);

        lock (_cancelationTokens)
        {
            Debug.Log("Stop ping thread with cancelation token " + cancelationToken.Number);
            if (_cancelationTokens.Contains(cancelationToken))  _cancelationTokens.Remove(cancelationToken);
        }
    }

    public static void Disconnect(bool forceStopPing = true, bool needAutoRecconnect = false)
    {
        JcLoginServiceManager.Disconnect();
        IsConnected = false;
        OnDisconnect?.Invoke(needAutoRecconnect);
        StopAllPingThreads();
    }

    public static void LogOut()
    {
        StopAllPingThreads();
        JcLoginServiceManager.Disconnect();
        IsConnected = false;
        Instance._accessToken = null;
        Instance._isConnected = false;
    }

    private static void StopAllPingThreads()
    {
        lock (_cancelationTokens)
        {
            for (int i = 0; i < _cancelationTokens.Count; i++)
            {
                _cancelationTokens[i].Cancel();
            }

            _isPing = false;
;       }
    }
}
