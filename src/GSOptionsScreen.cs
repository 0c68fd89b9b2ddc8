/*
 * Extends the options screen with an account tab next to the settings. OnAwake wires sound, music,
 * vibration, units and the language toggles, then hides the more-games and language objects in
 * every case. The account toggle switches between the account group and the settings group. Change
 * and Create first ask for confirmation with a dialog chosen by whether the login is temporary,
 * then set the change-account screen's mode and push it; Tie pushes it directly. A static flag
 * lets ShowCreateAccount open the screen on the account tab.
 */
using UnityEngine;

public class GSOptionsScreen : OptionsScreen
{
    [SerializeField]
    [Header("tabs buttons")]
    private UIToggle AccountToogle;

    [SerializeField]
    [Header("account group")]
    private GameObject AccountGroupContainer;
    
    [SerializeField] private UILabel AccountNameLabel;
    [SerializeField] private UIButton AccountChangeButton;
    [SerializeField] private UIButton AccountChangeButtonCentre;
    [SerializeField] private UIButton AccountTiedButtonCentre;
    [SerializeField] private UIButton AccountCreateButton;

    [SerializeField] private string AccountTempText = "ВРЕМЕННЫЙ";

    [SerializeField]
    [Header("Dialogs")]
    private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount;

    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfile;
    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfileForTempAccount;

    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfile;

    protected override void OnAwake()
    {
        // Stays false when no CarInfoDesk instance exists.
        isBankWasEnabled = CarInfoDesk.Instance && CarInfoDesk.Instance.bankButtonEnable;
        vibraState = vibration.GetComponent<AnimatorState>();
        vibraCollider = vibration.GetComponent<BoxCollider>();

        sound.onChange.Add(new EventDelegate(UpdateSound));
        music.onChange.Add(new EventDelegate(UpdateMusic));
        vibration.onChange.Add(new EventDelegate(UpdateVibration));

        settings.value = true;
        UIEventListener.Get(metric.gameObject).onClick += (g) =>
        {
            UpdateMetric();

        };
        UIEventListener.Get(imperial.gameObject).onClick += (g) =>
        {
            UpdateImperial();
        };

        // The version label is visible only on Android.
        version.gameObject.SetActive(Application.platform == RuntimePlatform.Android);

        // Language toggles get the current language and a shared OnLang delegate only in this
        // branch; langSelect records which branch ran.
        if (ScreenController.instance.ScreenInStack<GarageMenu>() && LocaleContainer.Instance)
        {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(!Settings.TvVersion);
            settings.gameObject.SetActive(true);
            EventDelegate eventDelegate = new EventDelegate(OnLang);
            for (int i = 0; i < langTouggles.Count; i++)
            {
                langTouggles[i].button.value = LocaleContainer.Instance.Current == langTouggles[i].lang;
                langTouggles[i].button.onChange.Add(eventDelegate);
            }
            langSelect = true;
        }
        else
        {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(false);
            settings.gameObject.SetActive(true);
            languages.gameObject.SetActive(false);
            langSelect = false;
        }

        // These lines run after both branches, so the more-games and language objects always end
        // up hidden, even when the toggles were wired above.
        moreGameButton.gameObject.SetActive(false);
        languages.gameObject.SetActive(false);

        AccountToogle.onChange.Add(new EventDelegate(OnToogleAccountChange));
        settings.value = true;
        AccountToogle.value = false;
        // Called directly after setting the value, so the groups start out matching it: settings
        // visible, account hidden.
        OnToogleAccountChange();

        AccountTiedButtonCentre.AddOnClick(OnButtonAccountTiedClick);
        AccountCreateButton.AddOnClick(OnButtonAccountCreateClick);
        AccountChangeButton.AddOnClick(OnButtonAccountChangeClick);
        AccountChangeButtonCentre.AddOnClick(OnButtonAccountChangeClick);
    }

    public void OnButtonAccountChangeClick()
    {
        // Temporary logins get their own warning text, but both dialogs lead to the same action.
        var dialog = JcConnectionHelper.JcLogin.IsTempLogin()
            ? DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount
            : DialogWarningYouLostProgressAndLoadOtherProfile;

        DialogBox.Show(dialog,
                       dialogResult =>
                       {
                           // Only a confirmed dialog continues; a cancel leaves the options screen
                           // as it is.
                           if (dialogResult)
                           {
                               // Setup runs before the push so the pushed screen finds its mode
                               // and flags already set.
                               GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false, true, true);
                               ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
                           }
                       },
               DialogBox.QuestionType.ChangeAccount);
    }

    private void OnButtonAccountCreateClick()
    {
        var dialog = JcConnectionHelper.JcLogin.IsTempLogin()
            ? DialogWarningYouLostProgressAndCreateNewProfileForTempAccount
            : DialogWarningYouLostProgressAndCreateNewProfile;


        DialogBox.Show(dialog,
                      dialogResult =>
                      {
                          if (dialogResult)
                          {
                              GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.CreateNewAccount, false, true, true);
                              ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
                          }
                      },
              DialogBox.QuestionType.ChangeAccount);
    }

    /// <summary>
    /// Tying an account shows no warning dialog and opens the change-account screen in TiedAccount
    /// mode right away.
    /// </summary>
    public void OnButtonAccountTiedClick()
    {
        GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.TiedAccount, false, true, true);
        ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
    }

    private void UpdateAccountText()
    {
        // A temporary login shows the placeholder text with the centre Tie button and the corner
        // Change button. A registered login shows its name with the centre Change button and the
        // corner Create button.
        if (JcConnectionHelper.JcLogin.IsTempLogin())
        {
            AccountNameLabel.text = AccountTempText;


            AccountTiedButtonCentre.gameObject.SetActive(true);
            AccountChangeButtonCentre.gameObject.SetActive(false);

            AccountChangeButton.gameObject.SetActive(true);
            AccountCreateButton.gameObject.SetActive(false);
        }
        else
        {
            AccountNameLabel.text = JcConnectionHelper.JcLogin.Login;

            AccountTiedButtonCentre.gameObject.SetActive(false);
            AccountChangeButtonCentre.gameObject.SetActive(true);

            AccountChangeButton.gameObject.SetActive(false);
            AccountCreateButton.gameObject.SetActive(true);
        }
    }

    private void OnToogleAccountChange()
    {
        if (AccountToogle.value)
        {
            AccountGroupContainer.SetActive(true);
            settingsGroup.SetActive(false);
        }
        else
        {
            AccountGroupContainer.SetActive(false);
            settingsGroup.SetActive(true);
        }
    }

    protected override void Init()
    {
        // The account label and buttons are refreshed after the base setup each time Init runs.
        base.Init();
        UpdateAccountText();
    }

    #region show on start

    /// <summary>
    /// Shared by all instances: ShowCreateAccount sets it, OnPush reads it and OnPop clears it, so
    /// it affects only the next display.
    /// </summary>
    private static bool showAccountOnStart;

    public override void OnPush()
    {
        base.OnPush();

        if (showAccountOnStart)
        {
            // Switching the toggle on shows the account group through the onChange handler wired
            // in OnAwake.
            AccountToogle.value = true;
        }
    }

    public override void OnPop()
    {
        base.OnPop();
        showAccountOnStart = false;
    }

    public static void ShowCreateAccount()
    {
        showAccountOnStart = true;
        // The flag only takes effect if the screen pushed for OptionsScreen is this subclass.
        ScreenController.instance.PushScreen<OptionsScreen>(true, true);
    }

    #endregion
}
