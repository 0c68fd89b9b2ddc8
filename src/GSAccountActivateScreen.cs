/*
 * Asks a player on a temporary login to tie it to an account. Cancel raises OnSkip, while login
 * and create hand off to the options screen's account-change and account-tie handlers.
 */
using System;

public class GSAccountActivateScreen : IScreen
{
    private GSOptionsScreen _optionScreen;

    public event Action OnSkip;

    [UnityEngine.SerializeField]
    private UIButton cancelBtn;

    [UnityEngine.SerializeField]
    private UIButton loginBtn;

    [UnityEngine.SerializeField]
    private UIButton createBtn;

    private GSOptionsScreen optionScreen
    {
        get
        {
            // Fetched from ScreenController on first use and cached for every later click.
            if (_optionScreen == null)
            {
                _optionScreen = ScreenController.instance.GetScreen<GSOptionsScreen>(true);
           }
            return _optionScreen;
        }
    }

    private void Awake()
    {
        cancelBtn.AddOnClick(onCancelClick);
        loginBtn.AddOnClick(onLoginBtnClick);
        createBtn.AddOnClick(onCreateBtnClick);
    }

    private void onCancelClick()
    {
        if(OnSkip != null)
            OnSkip();
    }

    private void onCreateBtnClick()
    {
        optionScreen.OnButtonAccountTiedClick();
    }

    private void onLoginBtnClick()
    {
        optionScreen.OnButtonAccountChangeClick();
    }

    public override void Activate()
    {
        // A non-temporary login needs no prompt, so the screen pops itself and reports a skip
        // straight away.
        if (!JcConnectionHelper.JcLogin.IsTempLogin())
        {
            ScreenController.instance.PopScreen(1);
            if (OnSkip != null)
                OnSkip();
        }
    }
}
