using System;

/// <summary>
/// Asks before the payment page opens; either answer closes the popup and goes to OnResult.
/// </summary>
public class ConfirmPayScreen : IScreen
{
    public Action<bool> OnResult;

    public UIButton yesButton;
    public UIButton noButton;

    void Awake()
    {
        yesButton.onClick.Add(new EventDelegate(() => Close(true)));
        noButton.onClick.Add(new EventDelegate(() => Close(false)));
    }

    void Close(bool pay)
    {
        ScreenController.instance.PopScreen(1);
        OnResult.SafetyInvoke(pay);
    }
}
