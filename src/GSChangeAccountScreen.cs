/*
 * Runs an account screen in one of three modes: signing in with another email and password, tying
 * the current login to an email and nickname, or registering a new account. The static Setup
 * stores the mode and visibility flags, and Init, which runs on each enable or Set call, reads
 * them to reset inputs, toggle panels, choose texts and record whether a connection existed. Done
 * validates the inputs and starts the mode's coroutine, which chains service calls through
 * callbacks and reports failures through the SetWarningText overloads. Cancel either pops the
 * screen or, after an account change attempt, logs back in and checks the last save before
 * leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using UnityEngine;
using Object = UnityEngine.Object;

public class GSChangeAccountScreen : IScreen
{
    [SerializeField] private UILabel WarningLabel;
    [SerializeField] private UILabel SuccessLabel;
    [SerializeField] private GameObject ConfirmEmailContainer;
    [SerializeField] private UILabel HeaderLabel;
    [SerializeField, Header("TopPanel")] private GameObject TopPanel;
    [SerializeField] private GameObject TopLabel;
    /// <summary>
    /// SetHeader uses the first entry whose Mode matches the current mode; if no entry matches, the
    /// header text stays as it was.
    /// </summary>
    [SerializeField] private List<TextByGSChngeAccountScreenMode> headerByMode = new List<TextByGSChngeAccountScreenMode>();
    [SerializeField, Header("nick name")] private UIInput NickNameInputField;
    [SerializeField] private GameObject NickNameContainer;
    [SerializeField, Header("email")] private UIInput EmailInputField;
    [SerializeField, Header("password")] private UIInput PasswordInputField;
    [SerializeField] private UIInput PasswordConfirmInputField;
    [SerializeField] private UIButton ButtonPasswordRestore;

    /// <summary>
    /// These defaults apply only until the inspector sets other values; every warning the screen
    /// shows comes from one of these strings.
    /// </summary>
    [SerializeField, Header("Help texts")] private string TextNotCorrectEmail = "NOT CORRECT EMAIL";
    [SerializeField] private string TextNotCorrecrUserNameOrPasswor = "INCORRECT EMAIL ADDRESS OR PASSWORD";
    [SerializeField] private string TextUnexpectedError = "AN UNEXPECTED ERROR HAS OCCURRED";
    [SerializeField] private string TextPasswordIsDifferent = "PASSWORD IS DIFFERENT";
    [SerializeField] private string TextPasswordDescription = "PASSWORD MUST CONTAIN AT LEAST ONE LETTER, AT LEAST ONE NUMBER, AND BE LONGER THAN SIX CHARATERS";
    [SerializeField] private string TextConnectionError = "CONNECTION ERROR";
    [SerializeField] private string TextDuplicationUserNameError = "CURRENT EMAIL ALLREADY IN USE";
    [SerializeField] private string TextNotCorrectNickName = "NICK NAME IS NOT ALLOW TO START FROM DIGIT. LENGTH MUST BE FROM 3 TO 20 CHARACTERS";
    [SerializeField] private string TextPleaseEnterEmail = "Please enter email";
    
    [SerializeField, Header("Submit")]
    private UIButton ButtonDone;
    [SerializeField] private UIButton ButtonCancel;
    [SerializeField] private GameObject LoadingContainer;
    [SerializeField, Header("create button texts")] private List<TextByGSChngeAccountScreenMode> createButtonByMode = new List<TextByGSChngeAccountScreenMode>();
    [SerializeField] private UILabel ButtonDoneText;
    [SerializeField] private UIButton ButtonEnter;

    /// <summary>
    /// Static, so the value outlives this instance; OnDisable sets it back to false, so the top
    /// panel shows again only after a new Setup or Set call asks for it.
    /// </summary>
    private static bool _isShowTopPanel;
    /// <summary>
    /// Captured in Init; Cancel uses it to decide whether there is an earlier session to restore.
    /// </summary>
    private bool _isConnectedBeforeShowScreen;
    /// <summary>
    /// Set once a change or registration attempt has reached the server; Cancel then logs in again
    /// and checks the save instead of just closing.
    /// </summary>
    private bool _isHaveAttempToChangeAccount;

    #region state Setters & Getters
    /// <summary>
    /// Static flags keep the last Setup values for every later showing; before the first Setup, the
    /// cancel button and top label are shown.
    /// </summary>
    private static bool _isShowCancelButton = true;
    private static bool _isShowToplabel = true;
    private static GSChangeAccountScreenMode _currentMode;
    public static GSChangeAccountScreenMode currentMode
    {
        get { return _currentMode; }
    }
    #endregion

    private void Awake()
    {
        // Handlers are registered once per instance; Enter and Done both run OnDoneClick, and Init
        // shows only one of the two.
        EmailInputField.onChange.Add(new EventDelegate(OnEmailInputFieldChange));
        PasswordConfirmInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        PasswordInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        ButtonDone.AddOnClick(new EventDelegate(OnDoneClick));
        ButtonCancel.AddOnClick(new EventDelegate(OnCancelClick));
        ButtonEnter.AddOnClick(new EventDelegate(OnDoneClick));
        ButtonPasswordRestore.AddOnClick(new EventDelegate(OnPasswordRestoreClick));
    }

    private void OnPasswordRestoreClick()
    {
        ScreenController.instance.PushScreen<GSRestorePasswordScreen>(true, true);
    }

    private void OnCancelClick()
    {
        // No connection existed when the screen opened, so there is no session to restore and the
        // screen only closes.
        if (!_isConnectedBeforeShowScreen)
        {
            ScreenController.instance.PopScreen(1);
            return;
        }
        // A connection existed but nothing was attempted, so that session is unchanged and closing
        // is enough.
        if (_isConnectedBeforeShowScreen && !_isHaveAttempToChangeAccount)
        {
            ScreenController.instance.PopScreen(1);
            return;
        }

        // An attempt may have switched the stored credentials, so the screen logs in again before
        // it closes.
        StartCoroutine(LoginLastAccount());

    }

    private IEnumerator LoginLastAccount()
    {
        ShowLoading();
        // Disconnect tracking stops before the login; if the login fails, Recconect runs instead
        // of the screen closing.
        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Login(delegate(LoginServiceResult result)
        {
            if (result == LoginServiceResult.Success)
            {
                StartCoroutine(CheckLastSave());
            }
            else
            {
                GSServerConnectionSceneManager.Recconect();
            }
        });
    }

    /// <summary>
    /// Closes the screen only if the server's last-save MD5 equals the cached MD5 of the last
    /// submitted save; a null response, a failed result or a different hash runs Recconect instead.
    /// </summary>
    private IEnumerator CheckLastSave()
    {
        GetMD5Response md5Response = null;
        yield return JcSaveServiceWorker.GetMD5lastSave(JcLoginServiceWorker.GetAccessToken(), delegate(GetMD5Response getMd5Result)
        {
            md5Response = getMd5Result;
        });
        if (md5Response != null && md5Response.Result == SaveServiceResult.Success &&
            NorviDexSaveUploader.SubmitedMD5Cache == md5Response.MD5)
        {
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            GSServerConnectionSceneManager.Recconect();
        }
    }

    private void OnDoneClick()
    {
        // Checks run in order and stop at the first failure: email, then, in the two create modes
        // only, nickname, password and confirmation. An email that contains the given substring is
        // rejected even if IsEmail accepts it.
        if (!EmailInputField.value.IsEmail() || EmailInputField.value.Contains("@fake.nns"))
        {
            SetWarningText(TextNotCorrectEmail);
            return;
        }
        if (IsCreateMode() && !NickNameInputField.value.IsNickName())
        {
            SetWarningText(TextNotCorrectNickName);
            return;
        }

        if (IsCreateMode() && !PasswordInputField.value.IsPassword())
        {
            SetWarningText(TextPasswordDescription);
            return;
        }

        if (IsCreateMode()&& PasswordInputField.value != PasswordConfirmInputField.value)
        {
            SetWarningText(TextPasswordIsDifferent);
            return;
        }

        // The mode's coroutine is started through CoroutineStarter, not through this component's
        // StartCoroutine.
        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                CoroutineStarter.StartCoroutine(TryChangeAccountAsync());
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                CoroutineStarter.StartCoroutine(TryTiedAccountAsync());
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                CoroutineStarter.StartCoroutine(TryCreateNewAccountAsync());
                break;
            default:
                throw new NotImplementedException("Haven't implementation for " + _currentMode);
        }
    }

    /// <summary>
    /// TiedAccount counts as a create mode here, so it gets the same nickname and password checks
    /// as CreateNewAccount; any other mode throws.
    /// </summary>
    private bool IsCreateMode()
    {
        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                return false;
            case GSChangeAccountScreenMode.TiedAccount:
                return true;
            case GSChangeAccountScreenMode.CreateNewAccount:
                return true;
            default:
                throw new NotImplementedException("Haven't implementation for " + _currentMode);
        }
    }

    /// <summary>
    /// Four steps, stopping at the first failure with a warning and the loading panel hidden:
    /// reserve the email with its password, register a new account under default credentials and
    /// the nickname, link that account to the email, then release the reservation, store the
    /// credentials and reconnect with the confirm-email screen.
    /// </summary>
    private IEnumerator TryCreateNewAccountAsync()
    {
        ShowLoading();
        bool completed = false;
        string loginToConfirm = EmailInputField.value;
        string loginToConfirmPass = PasswordInputField.value;
        // The new account is registered under these default credentials; the typed email only
        // waits for confirmation.
        string tempLogin = JcConnectionHelper.GetDefaultLogin();
        string tempPass = JcConnectionHelper.GetDefaultPass();
        string userName = NickNameInputField.value;

        completed = false;
        LoginServiceResult reservResult = LoginServiceResult.Fail;
        yield return JcConnectionHelper.ReserveUserName(loginToConfirm, loginToConfirmPass, result =>
                        {
                            reservResult = result;
                            completed = true;
                        });
        // Waits until the callback has set completed, whether it ran inside the awaited routine or
        // later.
        while (!completed)
        {
            yield return null;
        }

        if (reservResult == LoginServiceResult.Success)
        {
            SetWarningText();
        }
        else
        {
            SetWarningText(reservResult);
            HideLoading();
            yield break;
        }

        completed = false;
        LoginServiceResult registrationResult = LoginServiceResult.Fail;
        // Disconnect tracking stops before registration because the connection changes to the new
        // account.
        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Registration(tempLogin, tempPass, userName, result =>
                                      {
                                          registrationResult = result;
                                          completed = true;
                                      });
        while (!completed)
        {
            yield return null;
        }

        if (registrationResult == LoginServiceResult.Success)
        {
            // After registration succeeds, Cancel treats the session as changed, and the local
            // profile is cleared for the new account.
            _isHaveAttempToChangeAccount = true;
            Settings.Instance.ClearProfile();
            SetWarningText();
        }
        else
        {
            SetWarningText(registrationResult);
            HideLoading();
            yield break;
        }

        SendLoginToConfirmResponse response = null;
        completed = false;
        // The link request gets the hashed password, while ReserveUserName was given the plain
        // one.
        Championship.Instance.SendLoginToConfirm(tempLogin, loginToConfirm, JcConnectionHelper.ComputeHash(loginToConfirmPass), userName, result =>
                                                {
                                                    response = result;
                                                    completed = true;
                                                });
        while (!completed)
        {
            yield return null;
        }

        // On a failed link the warning stays and only the final HideLoading runs; nothing else is
        // undone.
        if (response.Result != SendLoginToConfirmResult.SUCCESS)
        {
            SetWarningText(response.Result);
        }
        else
        {
            completed = false;
            // The release result is ignored; only its completion is waited on.
            yield return JcConnectionHelper.ReleaseUserName(result => completed = true);
            while (!completed)
            {
                yield return null;
            }

            SetWarningText();

            // The pending-confirmation list is cleared before this email and password are added.
            JcConnectionHelper.JcLogin.ClearLoginToCofirm();
            JcConnectionHelper.JcLogin.AddLoginToWaitConfirm(loginToConfirm, loginToConfirmPass);

            // Saving the default credentials as the stored login makes the following reconnect use
            // the new account.
            JcConnectionHelper.JcLogin.Login = tempLogin;
            JcConnectionHelper.JcLogin.Password = tempPass;
            JcConnectionHelper.JcLogin.Save();

            GSServerConnectionSceneManager.StopTrackDisconnect();
            GSServerConnectionSceneManager.RecconectWithShowingCofirmEmailScreen();
        }
        HideLoading();
    }

    /// <summary>
    /// Links the current stored login to the typed email, hashed password and nickname, with no
    /// reservation or registration. It logs an AccountCreate event with the success flag. On
    /// success it queues the email for confirmation and swaps this screen for GSConfirmMailScreen.
    /// In both cases it then reconnects the championship.
    /// </summary>
    private IEnumerator TryTiedAccountAsync()
    {
        ShowLoading();
        bool completed = false;
        string loginToConfirm = EmailInputField.value;
        string loginToConfirmPass = PasswordInputField.value;
        string tempLogin = JcConnectionHelper.JcLogin.Login;
        string userName = NickNameInputField.value;
        SendLoginToConfirmResponse response = null;
        Championship.Instance.SendLoginToConfirm(tempLogin, loginToConfirm, JcConnectionHelper.ComputeHash(loginToConfirmPass), userName, result =>
                                                {
                                                    response = result;
                                                    completed = true;
                                                });
        while (!completed)
        {
            yield return null;
        }
        // The loading panel is hidden as soon as the reply arrives, before the result is checked.
        HideLoading();

        NorviDexGameEvents.LogEvent(GameEvents.Event.AccountCreate, response.Result == SendLoginToConfirmResult.SUCCESS);

        if (response.Result != SendLoginToConfirmResult.SUCCESS)
        {
            SetWarningText(response.Result);
        }
        else
        {
            SetWarningText();
            JcConnectionHelper.JcLogin.AddLoginToWaitConfirm(loginToConfirm, loginToConfirmPass);
            ScreenController.instance.PopScreen(1);
            ScreenController.instance.PushScreen<GSConfirmMailScreen>(true, true);
        }
        // Runs whether or not the link succeeded, and waits while the championship reports
        // Connecting.
        if (Championship.Instance)
        {
            Championship.Instance.Connect(true);
            while (Championship.Instance.Connecting)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Marks an attempt before logging in, so a Cancel after a failed login still restores the last
    /// account.
    /// </summary>
    private IEnumerator TryChangeAccountAsync()
    {
        ShowLoading();
        _isHaveAttempToChangeAccount = true;
        GSServerConnectionSceneManager.StopTrackDisconnect();
        bool completed = false;
        string email = EmailInputField.value, password = PasswordInputField.value;
        // Logs in with the typed email and password. On success they become the stored
        // credentials, and the session is dropped and reconnected. The callback sets completed and
        // hides the loading panel in both branches.
        yield return JcConnectionHelper.Login(result =>
                                      {
                                          if (result == LoginServiceResult.Success)
                                          {
                                              // change to new login and password 
                                              JcConnectionHelper.ChangeLoginAndPassword(email, password);
                                              SetWarningText();

                                              JcConnectionHelper.Disconnect();
                                              GSServerConnectionSceneManager.Recconect();
                                              if (Championship.Instance)
                                              {
                                                  Championship.Instance.Connect(true);
                                              }
                                          }
                                          else
                                          {
                                              SetWarningText(result);
                                          }
                                          completed = true;
                                          HideLoading();
                                      }, email, password);
        while (!completed)
        {
            yield return null;
        }
        // After the callback, the championship connection is requested again whatever the result,
        // and the coroutine waits while it is connecting.
        if (Championship.Instance)
        {
            Championship.Instance.Connect(true);
            while (Championship.Instance.Connecting)
            {
                yield return null;
            }
        }
    }

    private void ShowLoading()
    {
        LoadingContainer.SetActive(true);
    }

    private void HideLoading()
    {
        LoadingContainer.SetActive(false);
    }

    /// <summary>
    /// Checks passwords as they are typed, but only in TiedAccount; other modes just clear the
    /// warning. With password "abc123x", a partial confirmation "abc" gives no warning and "abd"
    /// shows the mismatch text.
    /// </summary>
    private void OnPasswordValueChange()
    {
        if (_currentMode != GSChangeAccountScreenMode.TiedAccount)
        {
            SetWarningText();
            return;
        }
        // Both fields empty, as after Init, means there is nothing to report yet.
        if (PasswordInputField.value.Length == 0 && PasswordConfirmInputField.value.Length == 0)
        {
            SetWarningText();
            return;
        }


        if (!PasswordInputField.value.IsPassword())
        {
            SetWarningText(TextPasswordDescription);
            return;
        }

        // An empty confirmation is not treated as a mismatch while the player is still typing.
        if (PasswordConfirmInputField.value.Length == 0)
        {
            SetWarningText();
        }
        else if (PasswordConfirmInputField.value.Length < PasswordInputField.value.Length)
        {
            // A shorter confirmation is compared with the password's prefix of the same length, so
            // a correct partial entry shows no warning.
            SetWarningText(PasswordInputField.value.Substring(0, PasswordConfirmInputField.value.Length) == PasswordConfirmInputField.value ? null : TextPasswordIsDifferent);
        }
        else
        {
            // A confirmation as long as the password or longer must match it exactly; any extra
            // characters count as different.
            SetWarningText(PasswordConfirmInputField.value != PasswordInputField.value ? TextPasswordIsDifferent : null);
        }
    }

    /// <summary>
    /// Warns only when the text is already an email candidate but not a valid email; other text
    /// clears the warning.
    /// </summary>
    private void OnEmailInputFieldChange()
    {
        if (EmailInputField.value.IsEmailCondidate())
        {
            if (EmailInputField.value.IsEmail())
            {
                SetWarningText();
            }
            else
            {
                SetWarningText(TextNotCorrectEmail);
            }
        }
        else
        {
            SetWarningText();
        }
    }

    /// <summary>
    /// Call before the screen is enabled; the values are applied by Init on the next OnEnable, or
    /// right away through Set.
    /// </summary>
    public static void Setup(GSChangeAccountScreenMode mode, bool isShowTopPanel = false, bool isShowCancelButton = true, bool isShowToplabel = true)
    {
        _currentMode = mode;
        _isShowTopPanel = isShowTopPanel;
        _isShowCancelButton = isShowCancelButton;
        _isShowToplabel = isShowToplabel;
        
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        // Recorded on every showing, together with resetting the attempt flag, so Cancel reflects
        // only this visit.
        _isConnectedBeforeShowScreen = JcConnectionHelper.IsConnected();
        _isHaveAttempToChangeAccount = false;

        SetWarningText();
        SuccessLabel.gameObject.SetActive(false);

        // The passwords are cleared on every showing; SetState sets the email and nickname fields.
        PasswordConfirmInputField.value = string.Empty;
        PasswordInputField.value = string.Empty;

        SetState(_currentMode);
        SetHeader();
        SetCreteButtonText();


        LoadingContainer.gameObject.SetActive(false);
        TopLabel.SetActive(_isShowToplabel);
        TopPanel.SetActive(_isShowTopPanel);
        // When the cancel button is hidden, Enter takes Done's place, so only one submit button is
        // ever visible.
        ButtonEnter.gameObject.SetActive(!_isShowCancelButton);
        ButtonDone.gameObject.SetActive(_isShowCancelButton);
        ButtonCancel.gameObject.SetActive(_isShowCancelButton);

    }

    /// <summary>
    /// For an instance that is already active: stores the new static settings and rebuilds the
    /// screen at once instead of waiting for OnEnable.
    /// </summary>
    public void Set(GSChangeAccountScreenMode mode, bool isShowTopPanel = false, bool isShowCancelButton = true, bool isShowToplabel = true)
    {
       Setup(mode, isShowTopPanel, isShowCancelButton, isShowToplabel);
        Init();
    }

    private void SetHeader()
    {
        var raw = headerByMode.FirstOrDefault(info => info.Mode == _currentMode);
        if (raw == null)
        {
            return;
        }
        HeaderLabel.text = raw.Text;
    }

    private void SetCreteButtonText()
    {
        var raw = createButtonByMode.FirstOrDefault(info => info.Mode == _currentMode);
        if (raw == null)
        {
            return;
        }
        ButtonDoneText.text = raw.Text;
    }

    #region setting methods
    private void SetState(GSChangeAccountScreenMode state)
    {
        
        switch (state)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                // In ChangeAccount, the email field gets the stored login unless it is a temporary
                // one; otherwise it gets the prompt text.
                EmailInputField.value = JcConnectionHelper.JcLogin.IsTempLogin() ? TextPleaseEnterEmail : JcConnectionHelper.JcLogin.Login;
                ConfirmEmailContainer.SetActive(false);
                NickNameContainer.SetActive(false);
                ButtonPasswordRestore.gameObject.SetActive(true);
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                NickNameContainer.SetActive(true);
                ConfirmEmailContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                NickNameInputField.value = GetPlayerNickName();
                ButtonPasswordRestore.gameObject.SetActive(false);
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                ConfirmEmailContainer.SetActive(true);
                NickNameContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                ButtonPasswordRestore.gameObject.SetActive(false);
                NickNameInputField.value = GetPlayerNickName();
                break;
            default:
                throw new NotImplementedException("Haven't implementation for " + state);
        }
    }

    /// <summary>
    /// Falls back to the default nickname when none is stored, and writes the result into the
    /// nickname field as well as returning it.
    /// </summary>
    private string GetPlayerNickName()
    {
        string result = JcConnectionHelper.NickName;
        if (string.IsNullOrEmpty(result))
        {
            result = JcConnectionHelper.GetDefaultNickName();
        }

        NickNameInputField.value = result;
        return result;
    }

    /// <summary>
    /// A null or empty value hides the label. Without a WarningLabel, every warning call does
    /// nothing.
    /// </summary>
    private void SetWarningText(string value = null)
    {
        if (WarningLabel == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(value))
        {
            WarningLabel.gameObject.SetActive(false);
        }
        else
        {
            WarningLabel.gameObject.SetActive(true);
            WarningLabel.text = value;
        }
    }

    /// <summary>
    /// Both an already registered email and one still waiting for confirmation show the
    /// duplicate-email text; any other result shows the unexpected-error text.
    /// </summary>
    private void SetWarningText(SendLoginToConfirmResult result)
    {
        switch (result)
        {
            case SendLoginToConfirmResult.ALREADY_REGISTERED:
            case SendLoginToConfirmResult.WAIT_CONFIRM:
                SetWarningText(TextDuplicationUserNameError);
                break;
            default:
                SetWarningText(TextUnexpectedError);
                break;
        }
    }

    /// <summary>
    /// Maps login service results to help texts; results not listed here show the unexpected-error
    /// text.
    /// </summary>
    private void SetWarningText(LoginServiceResult loginResult)
    {
        switch (loginResult)
        {
            case LoginServiceResult.DublicateUserName:
                SetWarningText(TextDuplicationUserNameError);
                break;
            case LoginServiceResult.NotCorrectUserNameOrPassword:
                SetWarningText(TextNotCorrecrUserNameOrPasswor);
                break;
            case LoginServiceResult.ConnectionError:
                SetWarningText(TextConnectionError);
                break;
            default:
                SetWarningText(TextUnexpectedError);
                break;
        }
    }

    /// <summary>
    /// Only the top panel flag is reset; the mode and the other static flags stay as the last Setup
    /// left them.
    /// </summary>
    private void OnDisable()
    {
        _isShowTopPanel = false;
    }
    #endregion
}
