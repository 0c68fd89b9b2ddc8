/*
 * Drives the server connection scene: it keeps the career object inactive, logs in, and only on
 * success activates career and starts listening for disconnects. Static state carries across scene
 * reloads. A disconnect can therefore reload this scene and have Start show an error popup first,
 * and an email-confirmation reconnect can have the post-login routine push the confirm screen.
 * Disconnect tracking stops before each login attempt and starts again after success, guarded so
 * the listener is registered at most once.
 */
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.Events;

public class GSServerConnectionSceneManager : MonoBehaviour
{
    [SerializeField]
    GameObject CareerPrefab;

    [SerializeField]
    string ClientVersionExpiredMsg;

    GameObject _careerGameObject;

    /// <summary>
    /// Static so the flags survive reloading the connection scene.
    /// </summary>
    static bool _isTrackDisconnect;
    static bool _isStartSceneLoaded;
    static bool _showErrorDisconnectBeforeLoading;
    static bool _needShowingConfirmEmailScreen;

    public static bool ShowErrorDisconnectBeforeLoading
    {
        get { return _showErrorDisconnectBeforeLoading; }
    }

    public static bool IsStartSceneLoaded
    {
        get { return _isStartSceneLoaded; }
        private set { _isStartSceneLoaded = value; }
    }

    void Start()
    {
        // Reuses a surviving career instance rather than creating a second one from the prefab.
        if (!Career.instance)
        {
            _careerGameObject = Instantiate(CareerPrefab);
        }
        else
        {
            _careerGameObject = Career.instance.gameObject;
        }

        _careerGameObject.SetActive(false);
        JcConnectionHelper.Init();

        if (_showErrorDisconnectBeforeLoading)
        {
            // Set by ShowDisconectError before the reload; login starts only after the player
            // dismisses the popup, and the flag is cleared so the next load connects directly.
            JcConnectionHelper.ShowDisconnectErrorPopup(() =>
            {
                StartCoroutine(ConnectToServerAndStart());
            });
            _showErrorDisconnectBeforeLoading = false;
        }
        else
        {
            StartCoroutine(ConnectToServerAndStart());
        }
    }

    IEnumerator ConnectToServerAndStart()
    {
        // Unhooked first so a drop during login does not trigger the reconnect handler.
        StopTrackDisconnect();
        yield return ActionButton.TryConnectToServer(result =>
        {
            switch (result)
            {
                case LoginServiceResult.VersionExpired:
                    // Closing the message box quits the application.
                    MsgBox.ShowMsgBox(ClientVersionExpiredMsg, ShowVersionExpiredMessageBoxCallback);
                    break;
                case LoginServiceResult.Success:
                    StartCoroutine(OnSuccessConnect());
                    break;
                case LoginServiceResult.NotCorrectUserNameOrPassword:
                    JcConnectionHelper.ShowNotCorrectUserNameOrPasswordErrorPopup();
                    break;
                case LoginServiceResult.BANNED:
                    JcConnectionHelper.ShowBannedPopup(JcConnectionHelper.BanInfo);
                    break;
                default:
                    // Any other result offers a retry by reloading the connection scene.
                    JcConnectionHelper.ShowConnectionErrorPopup(() =>
                    {
                        ActionButton.LoadScene("ConnectToServer", null, null);
                    });
                    break;
            }
        }, AfterConnectRoutine());
    }

    IEnumerator OnSuccessConnect()
    {
        // Deactivates the screen controller before the career object is activated.
        ObjectExtensions.SetActiveSafe(ScreenController.instance, false);
        StartTrackDisconnect();

        TutorialFirst.loadRequested = false;
        _careerGameObject.SetActive(true);
        yield return null;
    }

    static void ShowVersionExpiredMessageBoxCallback()
    {
        Application.Quit();
    }

    static IEnumerator AfterConnectRoutine()
    {
        // Stops when the connection is gone; otherwise waits for save data before refreshing mail
        // and support state.
        if (!JcConnectionHelper.IsConnected())
        {
            yield break;
        }

        yield return NorviDexSaveManager.InitSaveData();
        JcMailServiceHelper.Refresh();
        SupportRequest.CheckForSolution();

        // One-shot flag set by RecconectWithShowingCofirmEmailScreen; it is cleared before use so
        // later logins skip the screen.
        if (_needShowingConfirmEmailScreen)
        {
            _needShowingConfirmEmailScreen = false;
            CoroutineStarter.StartCoroutine(WaitScreenAndShowEmailConfirmScreen());
        }

        if (JcConnectionHelper.InGamePopup != null)
        {
            CoroutineStarter.StartCoroutine(WaitScreenAndShowMessageOnLoginScreen());
        }
    }

    static IEnumerator WaitScreenAndShowEmailConfirmScreen()
    {
        // Waits for scene loading to finish and for the end of frame before pushing the screen,
        // first freezing any running race with slow motion at zero.
        while (LoadingScreen.loadingInProgress)
        {
            yield return null;
        }
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f);
        }
        yield return new WaitForEndOfFrame();
        ScreenController.instance.PushScreen<GSConfirmMailScreen>(true, true);
    }

    static IEnumerator WaitScreenAndShowMessageOnLoginScreen()
    {
        while (LoadingScreen.loadingInProgress)
        {
            yield return null;
        }
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f);
        }
        yield return new WaitForEndOfFrame();
        ScreenController.instance.PushScreen<GSMessageOnLogin>(true, true);
    }

    public static void OnDisconnect(bool needAutoReconnect)
    {
        if(needAutoReconnect)
        {
            Recconect();
        }
        else
        {
            // The delegate is created once and cached, so every popup gets the same reconnect
            // action.
            if (reconnectAction == null)
            {
                reconnectAction = () => Recconect();
            }
            JcConnectionHelper.ShowDisconnectErrorPopup(reconnectAction);
        }

        Debug.LogError("Disconect from custom save service");
    }

    public static void StartTrackDisconnect()
    {
        // The guard keeps the static listener from being added twice or removed when absent.
        if (_isTrackDisconnect) return;

        JcConnectionHelper.OnDisconnect.AddListener(OnDisconnect);
        _isTrackDisconnect = true;
    }

    public static void StopTrackDisconnect()
    {
        if (!_isTrackDisconnect) return;

        JcConnectionHelper.OnDisconnect.RemoveListener(OnDisconnect);
        _isTrackDisconnect = false;
    }

    public static void RecconectWithShowingCofirmEmailScreen()
    {
        JcLoginServiceManager.Disconnect();
        _needShowingConfirmEmailScreen = true;
        StopTrackDisconnect();
        ActionButton.LoadScene("ConnectToServer", null, null);
    }

    public static void Recconect()
    {
        StopTrackDisconnect();
        ActionButton.LoadScene("ConnectToServer", null, null);
    }

    public static void ShowDisconectError()
    {
        _showErrorDisconnectBeforeLoading = true;
        Recconect();
    }

    static System.Action reconnectAction;
}
