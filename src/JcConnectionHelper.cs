/*
 * Wraps the login-service worker for game code: it holds the stored credential record, wraps
 * login, registration, credential change and user-name reservation as coroutines, and turns worker
 * notifications into Unity events and screens. Worker callbacks for a disconnect, or for a login
 * confirmation or ban reported by ping, only set flags on one hidden component. Its Update then
 * raises OnDisconnect, saves credentials and queues popups, so those effects run inside the
 * component's frame loop. Init must run before Login or LoginOrCreateAccount, because both write
 * fields of _instnace directly. The popup helpers push onto ScreenController when it exists and
 * otherwise fall back to the generic disconnect error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.selsario.services;

public class JcConnectionHelper : MonoBehaviour
{
    #region Save
    /// <summary>
    /// Backing field for the JcLogin property; it stays null until the property is first read.
    /// </summary>
    private static JcLogin _jcLogin;
    public static JcLogin JcLogin
    {
        get
        {
            // Load receives a freshly generated login and password on each first access; once a
            // record is held, later reads return it without generating anything.
            if (_jcLogin == null)
                _jcLogin = JcLogin.Load(JcConnectionHelper.GetDefaultLogin(), JcConnectionHelper.GetDefaultPass());
            return _jcLogin;
        }
    }
    #endregion
    #region Events
    /// <summary>
    /// Raised only from Update, with the last auto-reconnect flag the worker reported, so listeners
    /// run on the helper's frame loop and not inside the worker's callback.
    /// </summary>
    public static JcDisconnectEvent OnDisconnect = new JcDisconnectEvent();
    #endregion
    #region Information
    public static BanInfo BanInfo { get; set; }
    public static InGamePopup InGamePopup { get; set; }
    /// <summary>
    /// Получить уникальный идентификатор игрока
    /// </summary>
    public static string JcUUID
    {
        get
        {
            return JcLoginServiceWorker.GetUUID();
        }
    }
    /// <summary>
    /// Получить текущий ник игрока
    /// </summary>
    public static string NickName
    {
        get
        {
            return JcLoginServiceWorker.GetUserNickname();
        }
    }
    #endregion
    #region Methods
    #region On Change Nickname
    /// <summary>
    /// Passes the listener straight to the worker; nothing is stored in this class.
    /// </summary>
    public static void AddNickNameChangedListener(Action<string> onChanged)
    {
        JcLoginServiceWorker.AddNickNameChangedListener(onChanged);
    }
    #endregion
    #region Nickname
    /// <summary>
    /// Tries three sources in order and keeps the first that is non-empty and passes IsNickName:
    /// the social user name, then the device name, then a generated NONAME name.
    /// </summary>
    public static string GetDefaultNickName()
    {
        var nickName = SocialHelper.instance.userName;
        if (string.IsNullOrEmpty(nickName) || !nickName.IsNickName())
            nickName = SystemInfo.deviceName;
        if (string.IsNullOrEmpty(nickName) || !nickName.IsNickName())
            nickName = GetRandomtNickName();
        return nickName;
    }
    private static string GetRandomtNickName()
    {
        // Converting the UTC ticks to a TimeSpan gives whole seconds since DateTime's zero point,
        // and the ulong cast drops the fraction; a TotalSeconds of 63800000000.7 yields
        // NONAME_63800000000, so two calls in the same second return the same name.
        return string.Format("NONAME_{0}", (ulong)TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds);
    }
    #endregion
    #region Login
    /// <summary>
    /// Overwrites and saves the stored credentials locally without contacting the server.
    /// </summary>
    public static void ChangeLoginAndPassword(string login, string password)
    {
        JcLogin.Login = login;
        JcLogin.Password = password;
        JcLogin.Save();
    }
    #endregion
    /// <summary>
    /// The single helper component, built by CreateInstance.
    /// </summary>
    private static JcConnectionHelper _instnace { get; set; }
    private static JcConnectionHelper Instance
    {
        get
        {
            if (_instnace == null)
                CreateInstance();
            return _instnace;
        }
    }
    /// <summary>
    /// Subscribes this instance's handlers to the worker's events; it runs once for each instance
    /// CreateInstance builds.
    /// </summary>
    private void _Init()
    {
        JcLoginServiceWorker.Init();
        JcLoginServiceWorkerAbstract.OnDisconnect.AddListener(OnDisconnectFromServer);
        JcLoginServiceWorker.OnLoginConfirmedByPing += OnLoginConfirmedByPingFromServer;
        JcLoginServiceWorker.OnBannedByPing += OnBannedByPingFromServer;
    }
    /// <summary>
    /// Pending-work flags: handlers subscribed in _Init set them, and Update clears each one after
    /// acting on it.
    /// </summary>
    private bool _needInvokeDisconnect = false;
    /// <summary>
    /// Last value reported with a disconnect; a ban also passes it on to OnDisconnect.
    /// </summary>
    private bool _needAutoReconnect = false;
    private bool _needInvokeConfirmLoginByPing = false;
    private bool _needInvokeBannedByPing = false;
    /// <summary>
    /// Set by Login when it retries with a confirmed login; LoginOrCreateAccount clears it and, on
    /// success, queues the confirmation handling.
    /// </summary>
    private bool _isTryToSwitchLoginToConfirmed = false;
    private static void CreateInstance()
    {
        GameObject go = new GameObject("JcConnectionHelper");
        // Parented under the service container's GameObject, so it is destroyed along with that
        // object.
        go.transform.SetParent(JcServiceContainer.GameObject.transform);
        _instnace = go.AddComponent<JcConnectionHelper>();
        _instnace._Init();
    }
    /// <summary>
    /// Creates the component only while none exists, so repeated calls do nothing.
    /// </summary>
    public static void Init()
    {
        if (_instnace == null)
            CreateInstance();
    }
    /// <summary>
    /// Records the request only. Two disconnects before the next Update produce a single
    /// OnDisconnect carrying the later flag.
    /// </summary>
    private void OnDisconnectFromServer(bool needAutoReconnect)
    {
        _needAutoReconnect = needAutoReconnect;
        _needInvokeDisconnect = true;
    }
    private void OnLoginConfirmedByPingFromServer()
    {
        _needInvokeConfirmLoginByPing = true;
    }
    private void OnBannedByPingFromServer()
    {
        _needInvokeBannedByPing = true;
    }
    /// <summary>
    /// The three flags are handled in a fixed order: disconnect, then confirmation, then ban. Each
    /// flag is cleared only after its actions finish, so if a listener throws, the flag stays set
    /// and the actions run again next frame.
    /// </summary>
    private void Update()
    {
        if (_needInvokeDisconnect)
        {
            OnDisconnect.Invoke(_needAutoReconnect);
            _needInvokeDisconnect = false;
        }
        if (_needInvokeConfirmLoginByPing)
        {
            // The current credentials are saved before the registration-complete screen is queued.
            JcLogin.Save();
            ShowLoginConfirmedPopup();
            _needInvokeConfirmLoginByPing = false;
        }
        if (_needInvokeBannedByPing)
        {
            JcLogin.Save();
            // A ban raises OnDisconnect with the last recorded auto-reconnect value, then queues
            // the banned screen.
            OnDisconnect.Invoke(_needAutoReconnect);
            ShowBannedPopup();
            _needInvokeBannedByPing = false;
        }
    }

    /// <summary>
    /// Вход в игру с использованием логина и пароля находящихся в JcLogin.login и JcLogin.password соответсвенно 
    /// </summary>
    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult)
    {
        // Fail is what the caller gets if the worker never invokes the callback.
        var result = LoginServiceResult.Fail;
        yield return JcLoginServiceWorker.Login(JcLogin.Login, JcLogin.Password, response => { result = response; });
        // UseConfirmedLogin means the worker holds a confirmed login to switch to. Its password is
        // looked up among credentials waiting for confirmation, and a miss is reported as
        // NotCorrectUserNameOrPassword.
        if (result == LoginServiceResult.UseConfirmedLogin)
        {
            var login = JcLoginServiceWorker.ConfirmedLoginForUse;
            var password = JcLogin.TryGetPasswordFromWaitToConfirmLogin(login);
            if (password == null)
                onLoginResult.SafetyInvoke(LoginServiceResult.NotCorrectUserNameOrPassword);
            else
            {
                // The switched credentials are saved before the second attempt, so they stay
                // stored even if that attempt fails.
                JcLogin.Login = login;
                JcLogin.Password = password;
                JcLogin.Save();
                _instnace._isTryToSwitchLoginToConfirmed = true;
                // The second attempt reports straight to the caller; a UseConfirmedLogin result
                // from it is not handled again.
                yield return JcLoginServiceWorker.Login(JcLogin.Login, JcLogin.Password, onLoginResult);
            }
        }
        else
        {
            onLoginResult(result);
        }
    }

    /// <summary>
    /// Registers with the credentials already stored and saves nothing.
    /// </summary>
    public static IEnumerator Registration(string nickName, Action<LoginServiceResult> onLoginResult)
    {
        yield return JcLoginServiceWorker.Registration(JcLogin.Login, JcLogin.Password, nickName, onLoginResult);
    }

    public static IEnumerator Registration(string userName, string password, string nickName, Action<LoginServiceResult> onLoginResult)
    {
        // loading stays true until the callback runs; the loop below keeps waiting even if the
        // worker's coroutine ends before it reports.
        var loading = true;
        // The previous credentials are kept so a refused registration can put them back.
        string lastLogin = JcLogin.Login, lastPassword = JcLogin.Password;
        JcLogin.Login = userName;
        JcLogin.Password = password;
        var loginResult = LoginServiceResult.Fail;
        yield return JcLoginServiceWorker.Registration(JcLogin.Login, JcLogin.Password, nickName, result =>
        {
            loginResult = result;
            loading = false;
        });
        while (loading)
            yield return null;
        // Only Success saves the new credentials.
        if (loginResult == LoginServiceResult.Success)
            JcLogin.Save();
        else
        {
            // A refused registration leaves the login that was in use.
            JcLogin.Login = lastLogin;
            JcLogin.Password = lastPassword;
        }
        onLoginResult.SafetyInvoke(loginResult);
    }

    /// <summary>
    /// Вход по логину и паролю в игру. В случае не верного ввода временного логина производится создание аккаунта на сервере.
    /// </summary>
    public static IEnumerator LoginOrCreateAccount(Action<LoginServiceResult> onLoginResult)
    {
        var loginResult = LoginServiceResult.Fail;
        yield return Login(result =>
        {
            loginResult = result;
        });
        // After a successful switch to a confirmed login, the flag is cleared and the confirmation
        // handler is called directly, so the next Update saves the credentials and shows the
        // popup.
        if(loginResult == LoginServiceResult.Success && _instnace._isTryToSwitchLoginToConfirmed)
        {
            _instnace._isTryToSwitchLoginToConfirmed = false;
            _instnace.OnLoginConfirmedByPingFromServer();
        }
        // Only a temporary login gets an account created automatically; a rejected permanent login
        // reaches the caller as NotCorrectUserNameOrPassword. The nickname comes from the worker,
        // or from GetDefaultNickName when it is empty.
        if (loginResult == LoginServiceResult.NotCorrectUserNameOrPassword && JcLogin.IsTempLogin())
        {
            var nickName = NickName;
            if (string.IsNullOrEmpty(nickName))
                nickName = GetDefaultNickName();
            yield return Registration(nickName, result =>
            {
                loginResult = result;
            });
        }
		// The result is reported only after the end of the current frame.
		yield return new WaitForEndOfFrame();
		onLoginResult(loginResult);
    }
    /// <summary>
    /// Сменить пароль или логин. Пароль и логин должны быть зарезервированны заранее через ReserveUserName
    /// </summary>
    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, string newNickName, Action<LoginServiceResult> onChangeResult)
    {
        var changeLoginResult = LoginServiceResult.Fail;
        // The stored password is sent as the old password, and the stored credentials change only
        // on Success.
        yield return JcLoginServiceWorker.ChangeUserNameOrPassword(newLogin, newPassword, JcLogin.Password, newNickName, result => changeLoginResult = result);
        if (changeLoginResult == LoginServiceResult.Success)
        {
            JcLogin.Login = newLogin;
            JcLogin.Password = newPassword;
            JcLogin.Save();
        }
        if (onChangeResult != null)
            onChangeResult(changeLoginResult);
    }
    /// <summary>
    /// Войти в игру по логину и паролю
    /// </summary>
    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult, string login, string password)
    {
        yield return JcLoginServiceWorker.Login(login, password, onLoginResult);
    }

    /// <summary>
    /// Remembered by ReserveUserName on success, so ReleaseUserName can release the same pair
    /// without taking arguments; both are cleared after a successful release.
    /// </summary>
    private static string _reservedUserName;
    private static string _reservedPassword;
    /// <summary>
    /// Зарезервировать логин и пароль, перед его сменой
    /// </summary>
    public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
    {
        yield return JcLoginServiceWorker.ReserveUserName(login, password, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = login;
                _reservedPassword = password;
            }
            onReserveResult.SafetyInvoke(result);
        });
    }
    /// <summary>
    /// Освободить логин или смену пароля
    /// </summary>
    public static IEnumerator ReleaseUserName(Action<LoginServiceResult> onReleaseResult)
    {
        // If nothing is reserved, nulls are passed to the worker.
        yield return JcLoginServiceWorker.ReleaseUserName(_reservedUserName, _reservedPassword, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = null;
                _reservedPassword = null;
            }
            onReleaseResult.SafetyInvoke(result);
        });
    }
    /// <summary>
    /// Проверка подключения к серверу
    /// </summary>
    public static bool IsConnected()
    {
        return JcLoginServiceWorker.IsConnected;
    }

#region Login generation
    /// <summary>
    /// Builds the login from a fresh GUID string followed by JcLogin.FakeLoginPostfix.
    /// </summary>
    public static string GetDefaultLogin()
    {
        return string.Format("{0}{1}", GuidUtil.GetNewGuidString(), JcLogin.FakeLoginPostfix);
    }
    public static string GetDefaultPass()
    {
        return GuidUtil.GetNewGuidString();
    }
#endregion

    public static string ComputeHash(string val)
    {
        return JcLoginServiceManagerAbstract.ComputeHash(val);
    }
    #region Show Popups
    /// <summary>
    /// Shows the banned screen with the given details, or the generic disconnect error when no
    /// ScreenController exists.
    /// </summary>
    public static void ShowBannedPopup(BanInfo banInfo)
    {
        if(ScreenController.instance != null)
        {
            var screen = ScreenController.instance.PushScreen<GSBannedScreen>(true, true);
            screen.Setup(banInfo);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }
    public static void ShowNotCorrectUserNameOrPasswordErrorPopup()
    {
        if(ScreenController.instance != null)
        {
            var screen = ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
            screen.Set(GSChangeAccountScreenMode.ChangeAccount, false, false, false);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }
    public static void ShowConnectionErrorPopup(Action onRetryClick)
    {
        if(ScreenController.instance != null)
        {
            // These static handlers are replaced on every call. Retry pops the error screen before
            // calling onRetryClick, and switching user opens the account-change screen on top of
            // it.
            GSConnectionErrorScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen(1);
                if (onRetryClick != null)
                    onRetryClick();
            };
            GSConnectionErrorScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false, true, true);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
            };
            ScreenController.instance.PushScreen<GSConnectionErrorScreen>(true, true);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }
    public static void ShowDisconnectErrorPopup(Action onRetryClick)
    {
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 0, true);
        if (ScreenController.instance != null)
        {
            // Same handler wiring as the connection-error popup, applied to the disconnect screen.
            GSDisconnectScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen(1);
                if (onRetryClick != null)
                    onRetryClick();
            };
            GSDisconnectScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false, true, true);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
            };
            ScreenController.instance.PushScreen<GSDisconnectScreen>(true, true);
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }
    public static void ShowLoginConfirmedPopup()
    {
        // Runs through CoroutineStarter because no component instance is available here; the
        // screen appears once a ScreenController with a non-empty stack exists.
        CoroutineStarter.StartCoroutine(WaitScreenControllerAndShowLoginConfirmedPopup());
    }
    public static void ShowBannedPopup()
    {
        CoroutineStarter.StartCoroutine(WaitScreenControllerAndShowBannedPopup());
    }
    #endregion
    public static void Disconnect()
    {
        // Closes the connection through the worker, passing true and false as its two flags.
        JcLoginServiceWorker.Disconnect(true, false);
    }
    #endregion
    private static IEnumerator WaitScreenControllerAndShowLoginConfirmedPopup()
    {
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 0, true);
        // Polls every frame until a ScreenController exists and has at least one screen on its
        // stack.
        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
            yield return null;
        // A GSConfirmMailScreen on top is popped first, so the result screen replaces it.
        if (ScreenController.instance.current != null && ScreenController.instance.current is GSConfirmMailScreen)
            ScreenController.instance.PopScreen(1);
        ScreenController.instance.PushScreen<GSRegistrationCompleteScreen>(true, true);
    }
    private static IEnumerator WaitScreenControllerAndShowBannedPopup()
    {
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 0, true);
        while (ScreenController.instance == null || ScreenController.instance.stackScreenCount == 0)
            yield return null;
        if (ScreenController.instance.current != null && ScreenController.instance.current is GSConfirmMailScreen)
            ScreenController.instance.PopScreen(1);
        // Unlike ShowBannedPopup(BanInfo), the screen is pushed without a Setup call.
        ScreenController.instance.PushScreen<GSBannedScreen>(true, true);
    }
}
